/*
 * Keeps the genlock choices for one settings group, offers the allowed values as bindable lists,
 * and mirrors every change into the user attribute store. The constructor fills the option lists,
 * sets SaveName and only then calls LoadSettings, because each property setter writes under the
 * current SaveName. LoadSettings reads each stored attribute and pushes it, or a default, through
 * the public setters, so a load raises change events and writes the value back. ResetSettings
 * reuses the same path with stored values ignored, which returns every property to its default.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Components.UI.Config;

#nullable enable

namespace PrisaDex.NC1IPConfiguration
{
   public class GenlockSettings : INotifyPropertyChanged
   {
      /// <summary>
      /// Backing fields start as null, so the first load always differs from them and every
      /// property is raised and persisted once.
      /// </summary>
      private string? _GenlockType;
      private string? _BestMasterSA;
      private string? _Width;
      private string? _Height;
      private string? _Framerate;
      private string? _Frametype;

      /// <summary>
      /// The option lists are filled once in the constructor and exposed through getter-only
      /// properties, so callers always receive these same instances.
      /// </summary>
      private ObservableCollection<string> _GenlockTypesList = new ObservableCollection<string>();
      private ObservableCollection<string> _BestMasterSAList = new ObservableCollection<string>();
      private ObservableCollection<string> _WidthList = new ObservableCollection<string>();
      private ObservableCollection<string> _HeightList = new ObservableCollection<string>();
      private ObservableCollection<string> _FramerateList = new ObservableCollection<string>();
      private ObservableCollection<string> _FrametypeList = new ObservableCollection<string>();

      /// <summary>
      /// sdiOnly picks which external reference appears: true yields Internal and Blackburst, false
      /// yields Internal and Smpte2059, so Internal is present in both cases and can serve as the
      /// load fallback.
      /// </summary>
      public GenlockSettings(bool sdiOnly = false)
      {
         string[] GenlockTypesList = { "Internal", "Blackburst", "Smpte2059" };
         for (int i = 0; i < GenlockTypesList.Length; i++)
         {
            if (sdiOnly && GenlockTypesList[i] == "Smpte2059")
            {
               continue;
            }

            if (!sdiOnly && GenlockTypesList[i] == "Blackburst")
            {
               continue;
            }

            _GenlockTypesList.Add(GenlockTypesList[i]);
         }
         string[] BestMasterSAList = { "Automatic", "SfpLabelA", "SfpLabelB" };
         for (int i = 0; i < BestMasterSAList.Length; i++)
         {
            _BestMasterSAList.Add(BestMasterSAList[i]);
         }
         string[] WidthList = { "720", "1280", "1920" };
         for (int i = 0; i < WidthList.Length; i++)
         {
            _WidthList.Add(WidthList[i]);
         }
         string[] HeightList = { "486", "576", "720", "1080" };
         for (int i = 0; i < HeightList.Length; i++)
         {
            _HeightList.Add(HeightList[i]);
         }
         string[] FramerateList = { "25", "29.97", "30", "50", "59.94", "60" };
         for (int i = 0; i < FramerateList.Length; i++)
         {
            _FramerateList.Add(FramerateList[i]);
         }
         string[] FrametypeList = { "First field top line", "Second field top line", "Progressive" };
         for (int i = 0; i < FrametypeList.Length; i++)
         {
            _FrametypeList.Add(FrametypeList[i]);
         }
         // SaveName must be set before LoadSettings, since both the reads and the writes triggered
         // by the setters are keyed by it.
         SaveName = "GenlockSettings";
         LoadSettings();
      }

      #region Collections

      public ObservableCollection<string> GenlockTypesList
      {
         get
         {
            return _GenlockTypesList;
         }
      }

      public ObservableCollection<string> BestMasterSAList
      {
         get
         {
            return _BestMasterSAList;
         }
      }

      public ObservableCollection<string> WidthList
      {
         get
         {
            return _WidthList;

         }
      }

      public ObservableCollection<string> HeightList
      {
         get
         {
            return _HeightList;
         }
      }

      public ObservableCollection<string> FramerateList
      {
         get
         {
            return _FramerateList;

         }
      }

      public ObservableCollection<string> FrametypeList
      {
         get
         {
            return _FrametypeList;
         }
      }

      #endregion

      public string? GenlockType
      {
         get
         {
            return _GenlockType;
         }
         set
         {
            // Equal values return early, so no change event fires and nothing is written to the
            // store; the same guard appears in every setter here.
            if (_GenlockType == value)
            {
               return;
            }

            _GenlockType = value;
            NotifyPropertyChanged(nameof(GenlockType));

            // Persists the new value under the GenlockType key in the SaveName group, after
            // listeners have been notified.
            UserHandler.GetUserHandler().SetAttribute("GenlockType", _GenlockType, SaveName, true);
         }
      }

      public string? BestMasterSA
      {
         get
         {
            return _BestMasterSA;
         }

         set
         {
            if (_BestMasterSA == value)
            {
               return;
            }

            _BestMasterSA = value;
            NotifyPropertyChanged(nameof(BestMasterSA));
            UserHandler.GetUserHandler().SetAttribute("BestMasterSA", _BestMasterSA, SaveName, true);
         }
      }

      public string? Width
      {
         get
         {
            return _Width;
         }

         set
         {
            if (_Width == value)
            {
               return;
            }

            _Width = value;
            NotifyPropertyChanged(nameof(Width));
            UserHandler.GetUserHandler().SetAttribute("Width", _Width, SaveName, true);
         }
      }

      public string? Height
      {
         get
         {
            return _Height;
         }

         set
         {
            if (_Height == value)
            {
               return;
            }

            _Height = value;
            NotifyPropertyChanged(nameof(Height));
            UserHandler.GetUserHandler().SetAttribute("Height", _Height, SaveName, true);
         }
      }

      public string? Framerate
      {
         get
         {
            return _Framerate;
         }

         set
         {
            if (_Framerate == value)
            {
               return;
            }

            _Framerate = value;
            NotifyPropertyChanged(nameof(Framerate));
            UserHandler.GetUserHandler().SetAttribute("Framerate", _Framerate, SaveName, true);
         }
      }

      public string? Frametype
      {
         get
         {
            return _Frametype;
         }

         set
         {
            if (_Frametype == value)
            {
               return;
            }
            _Frametype = value;
            NotifyPropertyChanged(nameof(Frametype));
            UserHandler.GetUserHandler().SetAttribute("Frametype", _Frametype, SaveName, true);
         }
      }

      /// <summary>
      /// Names the attribute group used by every read and write; changing it later sends further
      /// setter writes to another group without reloading.
      /// </summary>
      public string? SaveName { get; set; }

      /// <summary>
      /// With reset false, a stored value is used when it is non-empty; otherwise, or with reset
      /// true, the hard-coded default is assigned.
      /// </summary>
      private void LoadSettings(bool reset = false)
      {
         string? tmp = UserHandler.GetUserHandler().GetAttribute("GenlockType", SaveName);
         // Only GenlockType is checked against its list: with sdiOnly true a stored Smpte2059 is
         // not in the list, so Internal is chosen instead.
         GenlockType = (!String.IsNullOrEmpty(tmp) && !reset && _GenlockTypesList!.Contains(tmp) ? tmp : "Internal");

         tmp = UserHandler.GetUserHandler().GetAttribute("BestMasterSA", SaveName);
         // From here on stored values are taken as they are, without checking the option lists; a
         // stored Width of 640 would be kept although WidthList lacks it.
         BestMasterSA = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "Automatic");

         tmp = UserHandler.GetUserHandler().GetAttribute("Width", SaveName);
         Width = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "1920");

         tmp = UserHandler.GetUserHandler().GetAttribute("Height", SaveName);
         Height = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "1080");

         tmp = UserHandler.GetUserHandler().GetAttribute("Framerate", SaveName);
         Framerate = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "29.97");

         tmp = UserHandler.GetUserHandler().GetAttribute("Frametype", SaveName);
         Frametype = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "First field top line");

      }
      /// <summary>
      /// Forces defaults through the setters; a property already at its default is left alone and
      /// not rewritten.
      /// </summary>
      public void ResetSettings()
      {
         LoadSettings(true);
      }

      public event PropertyChangedEventHandler? PropertyChanged;

      /// <summary>
      /// Raises PropertyChanged with the given property name, and does nothing when no handler is
      /// attached.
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
