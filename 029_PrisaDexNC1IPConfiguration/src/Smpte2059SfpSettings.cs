/*
 * Holds the SMPTE 2059 settings of one SFP and persists them in the user attribute store under a
 * group named from its label. The constructor fills the join-type and IP-mode option lists, sets
 * SfpLabel, derives SaveName from it, and only then loads, because the loader and the setters are
 * keyed by SaveName. Loading assigns each stored value, parsed where needed, or its default
 * through the setters, which raise PropertyChanged and write the value back.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Components.UI.Config;

#nullable enable

namespace PrisaDex.NC1IPConfiguration
{
   public class Smpte2059SfpSettings : INotifyPropertyChanged
   {
      private string? _IpMode;
      private int _MasterClockDomainNumber;
      private string? _JoinType;
      private string? _SfpLabel;
      private ObservableCollection<string> _IpModeList = new ObservableCollection<string>();
      private ObservableCollection<string> _JoinTypeList = new ObservableCollection<string>();

      public Smpte2059SfpSettings(string label)
      {
         string[] JoinTypeList = { "None", "IGMPv2" };
         for (int i = 0; i < JoinTypeList.Length; i++)
         {
            _JoinTypeList.Add(JoinTypeList[i]);
         }
         string[] IpModeList = { "Multicast", "Unicast", "Hybrid" };
         for (int i = 0; i < IpModeList.Length; i++)
         {
            _IpModeList.Add(IpModeList[i]);
         }
         // The label goes through the SfpLabel setter first, so _SfpLabel is filled when SaveName
         // is built; label A gives smpte2059SfpA.
         SfpLabel = label!;
         SaveName = String.Format("smpte2059Sfp{0}", _SfpLabel);
         LoadSettings();
      }

      #region Collections

      public ObservableCollection<string> IpModeList
      {
         get
         {
            return _IpModeList;

         }
      }

      public ObservableCollection<string> JoinTypeList
      {
         get
         {
            return _JoinTypeList;
         }
      }


      #endregion


      public string? IpMode
      {
         get
         {
            return _IpMode;
         }

         set
         {
            if (_IpMode == value)
            {
               return;
            }

            _IpMode = value;
            NotifyPropertyChanged(nameof(IpMode));
            UserHandler.GetUserHandler().SetAttribute("IpMode", _IpMode!, SaveName, true);
         }
      }

      public int MasterClockDomainNumber
      {
         get
         {
            return _MasterClockDomainNumber;
         }

         set
         {
            if (_MasterClockDomainNumber == value)
            {
               return;
            }

            _MasterClockDomainNumber = value;
            NotifyPropertyChanged(nameof(MasterClockDomainNumber));
            // Stored as decimal text and parsed back with Convert.ToInt32 when loading.
            UserHandler.GetUserHandler().SetAttribute("MasterClockDomainNumber", _MasterClockDomainNumber.ToString(), SaveName, true);
         }
      }

      public string? JoinType
      {
         get
         {
            return _JoinType;
         }

         set
         {
            if (_JoinType == value)
            {
               return;
            }

            _JoinType = value;
            NotifyPropertyChanged(nameof(JoinType));
            UserHandler.GetUserHandler().SetAttribute("JoinType", _JoinType!, SaveName, true);
         }
      }
      public string? SfpLabel
      {
         get
         {
            return _SfpLabel;
         }

         // Only notifies; the label is not stored, and changing it later does not rename SaveName.
         set
         {
            if (_SfpLabel == value)
            {
               return;
            }

            _SfpLabel = value;

            NotifyPropertyChanged(nameof(SfpLabel));
         }
      }

      public string? SaveName { get; set; }

      /// <summary>
      /// The option lists are not consulted, so any stored IpMode or JoinType text is accepted as
      /// it is.
      /// </summary>
      private void LoadSettings(bool reset = false)
      {
         string? tmp = UserHandler.GetUserHandler().GetAttribute("IpMode", SaveName);
         IpMode = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "Multicast");

         tmp = UserHandler.GetUserHandler().GetAttribute("MasterClockDomainNumber", SaveName);
         // With nothing stored, the default 42 differs from the initial 0 and is written; text
         // that Convert.ToInt32 cannot parse throws.
         MasterClockDomainNumber = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt32(tmp) : 42);

         tmp = UserHandler.GetUserHandler().GetAttribute("JoinType", SaveName);
         JoinType = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "IGMPv2");
      }
      /// <summary>
      /// Sets Multicast, 42 and IGMPv2 through the setters; those already at that value are not
      /// rewritten.
      /// </summary>
      public void ResetSettings()
      {
         LoadSettings(true);
      }

      public event PropertyChangedEventHandler? PropertyChanged;

      /// <summary>
      /// Raises PropertyChanged for the named property, and is a no-op with no handler attached.
      /// </summary>
      protected void NotifyPropertyChanged(string info)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
         }
      }
   }
}
