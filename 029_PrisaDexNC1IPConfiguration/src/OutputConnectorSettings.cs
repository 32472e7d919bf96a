/*
 * Holds the send settings of each output connector and keeps them in the user attribute store. The
 * base class fills the default destination port tables and provides setters that skip equal
 * values, raise PropertyChanged and write the value as text under SaveName. The video subclass
 * sets label, SaveName and Index, then loads each stored string, parses it to the property type
 * and assigns it or a default through those setters. ResetSettings runs the loader with stored
 * values ignored.
 */
using System;
using Components.UI.Config;
using System.ComponentModel;
using System.Collections.Generic;

#nullable enable

namespace PrisaDex.NC1IPConfiguration
{
   public class OutputConnectorSettings : INotifyPropertyChanged
   {

      /// <summary>
      /// All fields start at zero, false or null, so a fresh load that yields the defaults 0 or
      /// false for a property writes nothing for it.
      /// </summary>
      private bool _EnableFlow;
      private long _RTPSyncSourceIdentifier;
      private long _TypeOfServiceDSCP;
      private long _TypeOfServiceECN;
      private long _TimeToLiveInSeconds;

      private int _SrcUDPPort;
      private string? _DstIPv4Address;
      private int _DstUDPport;
      private int _RTPPayloadID;
      private string? _ConnectorLabel;

      /// <summary>
      /// Compared with the input connector tables, these start at 7002, so output Index 0 defaults
      /// to 7002 while input Index 0 defaults to 5002.
      /// </summary>
      private List<int> _DefaultVideoDstUDPPorts = new List<int>();
      private List<int> _DefaultAudioDstUDPPorts = new List<int>();

      /// <summary>
      /// The loops pair entries by position, so the video and audio tables must keep the same
      /// length.
      /// </summary>
      public OutputConnectorSettings()
      {
         int[] VideoConnectors = { 7002, 8002, 5002, 6002 };
         int[] AudioConnectors = { 7003, 8003, 5003, 6003 };

         for (int i = 0; i < VideoConnectors.Length; i++)
         {
            _DefaultVideoDstUDPPorts.Add(VideoConnectors[i]);
            _DefaultAudioDstUDPPorts.Add(AudioConnectors[i]);
         }
      }


      public bool EnableFlow

      {
         get
         {
            return _EnableFlow;
         }

         set
         {
            if (_EnableFlow == value)
            {
               return;
            }

            _EnableFlow = value;
            NotifyPropertyChanged(nameof(EnableFlow));
            UserHandler.GetUserHandler().SetAttribute("EnableFlow", _EnableFlow.ToString(), SaveName, true);
         }
      }

      public long RTPSyncSourceIdentifier
      {
         get
         {
            return _RTPSyncSourceIdentifier;
         }

         set
         {
            if (_RTPSyncSourceIdentifier == value)
            {
               return;
            }

            _RTPSyncSourceIdentifier = value;
            NotifyPropertyChanged(nameof(RTPSyncSourceIdentifier));
            // The long values are stored with ToString and read back with Convert.ToInt64, so any
            // long survives a round trip.
            UserHandler.GetUserHandler().SetAttribute("RTPSyncSourceIdentifier", _RTPSyncSourceIdentifier.ToString(), SaveName, true);
         }
      }

      public long TypeOfServiceDSCP
      {
         get
         {
            return _TypeOfServiceDSCP;
         }

         set
         {
            if (_TypeOfServiceDSCP == value)
            {
               return;
            }

            _TypeOfServiceDSCP = value;
            NotifyPropertyChanged(nameof(TypeOfServiceDSCP));
            UserHandler.GetUserHandler().SetAttribute("TypeOfServiceDSCP", _TypeOfServiceDSCP.ToString(), SaveName, true);
         }
      }

      public long TypeOfServiceECN
      {
         get
         {
            return _TypeOfServiceECN;
         }

         set
         {
            if (_TypeOfServiceECN == value)
            {
               return;
            }

            _TypeOfServiceECN = value;
            NotifyPropertyChanged(nameof(TypeOfServiceECN));
            UserHandler.GetUserHandler().SetAttribute("TypeOfServiceECN", _TypeOfServiceECN.ToString(), SaveName, true);
         }
      }

      public long TimeToLiveInSeconds
      {
         get
         {
            return _TimeToLiveInSeconds;
         }

         set
         {
            if (_TimeToLiveInSeconds == value)
            {
               return;
            }

            _TimeToLiveInSeconds = value;
            NotifyPropertyChanged(nameof(TimeToLiveInSeconds));
            UserHandler.GetUserHandler().SetAttribute("TimeToLiveInSeconds", _TimeToLiveInSeconds.ToString(), SaveName, true);
         }
      }

      public int SrcUDPPort
      {
         get
         {
            return _SrcUDPPort;
         }

         set
         {
            if (_SrcUDPPort == value)
            {
               return;
            }

            _SrcUDPPort = value;
            NotifyPropertyChanged(nameof(SrcUDPPort));
            UserHandler.GetUserHandler().SetAttribute("SrcUDPPort", _SrcUDPPort.ToString(), SaveName, true);
         }
      }

      public string? DstIPv4Address
      {
         get
         {
            return _DstIPv4Address;
         }

         set
         {
            if (_DstIPv4Address == value)
            {
               return;
            }

            _DstIPv4Address = value;
            NotifyPropertyChanged(nameof(DstIPv4Address));
            UserHandler.GetUserHandler().SetAttribute("DstIPv4Address", _DstIPv4Address!, SaveName, true);
         }
      }

      public int DstUDPport
      {
         get
         {
            return _DstUDPport;
         }

         set
         {
            if (_DstUDPport == value)
            {
               return;
            }

            _DstUDPport = value;
            NotifyPropertyChanged(nameof(DstUDPport));
            UserHandler.GetUserHandler().SetAttribute("DstUDPport", _DstUDPport.ToString(), SaveName, true);
         }
      }

      public int RTPPayloadID
      {
         get
         {
            return _RTPPayloadID;
         }

         set
         {
            if (_RTPPayloadID == value)
            {
               return;
            }

            _RTPPayloadID = value;
            NotifyPropertyChanged(nameof(RTPPayloadID));
            // Writes through the property getter rather than the field; both hold the value just
            // assigned.
            UserHandler.GetUserHandler().SetAttribute("RTPPayloadID", RTPPayloadID.ToString(), SaveName, true);
         }
      }

      public string? ConnectorLabel
      {
         get
         {
            return _ConnectorLabel;
         }

         set
         {
            if (_ConnectorLabel == value)
            {
               return;
            }

            // The label is announced but never stored; each reload gets it from the subclass
            // constructor instead.
            _ConnectorLabel = value;
            NotifyPropertyChanged(nameof(ConnectorLabel));
         }
      }

      /// <summary>
      /// Picks the default destination port and must be 0 to 3 when a default is used.
      /// </summary>
      public int Index { get; set; }

      #region Collections

      public List<int> DefaultVideoDstUDPPorts
      {
         get
         {
            return _DefaultVideoDstUDPPorts;
         }
      }

      public List<int> DefaultAudioDstUDPPorts
      {
         get
         {
            return _DefaultAudioDstUDPPorts;
         }
      }

      #endregion

      /// <summary>
      /// Group name for every attribute read and write, set by the subclass constructor before
      /// loading.
      /// </summary>
      public string? SaveName { get; set; }

      public event PropertyChangedEventHandler? PropertyChanged;

      /// <summary>
      /// Raises PropertyChanged with the given property name when a handler is attached.
      /// </summary>
      protected void NotifyPropertyChanged(string info)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
         }
      }
   }

   public class VideoOutputConnectorSettings : OutputConnectorSettings
   {
      /// <summary>
      /// Label V1 gives the group VideoOutputConnectorV1; Index is set before LoadSettings so the
      /// default port lookup sees it.
      /// </summary>
      public VideoOutputConnectorSettings(string label, int idx)
      {
         ConnectorLabel = label;
         SaveName = String.Format("VideoOutputConnector{0}", label);
         Index = idx;
         LoadSettings();
      }

      /// <summary>
      /// Nine properties are loaded in turn; each one uses its stored text when reset is false and
      /// that text is non-empty, otherwise its default.
      /// </summary>
      private void LoadSettings(bool reset = false)
      {
         string? tmp = UserHandler.GetUserHandler().GetAttribute("EnableFlow", SaveName);
         // Boolean.Parse throws on text it cannot read as True or False, so a corrupt stored flag
         // stops the load.
         EnableFlow = (!String.IsNullOrEmpty(tmp) && !reset ? Boolean.Parse(tmp) : false);

         tmp = UserHandler.GetUserHandler().GetAttribute("RTPSyncSourceIdentifier", SaveName);
         RTPSyncSourceIdentifier = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt64(tmp) : 0L);

         tmp = UserHandler.GetUserHandler().GetAttribute("TypeOfServiceDSCP", SaveName);
         TypeOfServiceDSCP = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt64(tmp) : 0L);

         tmp = UserHandler.GetUserHandler().GetAttribute("TypeOfServiceECN", SaveName);
         TypeOfServiceECN = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt64(tmp) : 0L);

         tmp = UserHandler.GetUserHandler().GetAttribute("TimeToLiveInSeconds", SaveName);
         // With nothing stored, this sets 128, which differs from the field's 0 and is therefore
         // written to the store at once.
         TimeToLiveInSeconds = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt64(tmp) : 128L);

         tmp = UserHandler.GetUserHandler().GetAttribute("SrcUDPPort", SaveName);
         SrcUDPPort = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt32(tmp) : 0);

         tmp = UserHandler.GetUserHandler().GetAttribute("DstIPv4Address", SaveName);
         DstIPv4Address = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "0.0.0.0");

         tmp = UserHandler.GetUserHandler().GetAttribute("DstUDPport", SaveName);
         // With nothing stored, Index 3 gets 6002 from this table.
         DstUDPport = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt32(tmp) : DefaultVideoDstUDPPorts[Index]);

         tmp = UserHandler.GetUserHandler().GetAttribute("RTPPayloadID", SaveName);
         // Like the time-to-live, the default 96 differs from the initial 0 and is stored when
         // nothing was stored before.
         RTPPayloadID = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt32(tmp) : 96);
      }
      /// <summary>
      /// After a reset, RTPSyncSourceIdentifier stored as 5 goes back to 0 and 0 is written, while
      /// a property already at its default stays untouched.
      /// </summary>
      public void ResetSettings()
      {
         LoadSettings(true);
      }
   }
}
