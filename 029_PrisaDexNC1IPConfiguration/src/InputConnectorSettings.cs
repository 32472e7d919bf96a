/*
 * Holds the per-connector receive settings for video and audio input flows and keeps them in the
 * user attribute store. The base class fills the join-type list and the default destination port
 * tables and supplies the notifying, persisting setters; it loads nothing itself. Each subclass
 * constructor sets the label, Index and a SaveName built from the label before calling its own
 * LoadSettings, which reads stored strings, parses them, and assigns them or defaults through the
 * setters. ResetSettings calls the same loader with stored values ignored.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Components.UI.Config;

#nullable enable

namespace PrisaDex.NC1IPConfiguration
{
   public class InputConnectorSettings : INotifyPropertyChanged
   {

      /// <summary>
      /// Fields start at false, null and 0, so a loaded false or port 0 matches them and is neither
      /// raised nor written.
      /// </summary>
      private bool _EnableFlow;
      private string? _DstIPv4Address;
      private int _DstUDPport;
      private string? _MulticastJoinType;
      private string? _ConnectorLabel;
      private ObservableCollection<string> _MulticastJoinTypesList = new ObservableCollection<string>();
      /// <summary>
      /// Default ports are indexed by connector Index, from 0 to 3; an audio port is always the
      /// video port at the same index plus one.
      /// </summary>
      private List<int> _DefaultVideoDstUDPPorts = new List<int>();
      private List<int> _DefaultAudioDstUDPPorts = new List<int>();

      /// <summary>
      /// Runs before any subclass constructor body, so the port tables are filled by the time the
      /// subclass loader indexes them.
      /// </summary>
      public InputConnectorSettings()
      {
         string[] MulticastJoinTypesList = { "None", "IGMPv2" };
         for (int i = 0; i < MulticastJoinTypesList.Length; i++)
         {
            _MulticastJoinTypesList.Add(MulticastJoinTypesList[i]);
         }
         int[] VideoConnectors = { 5002, 6002, 7002, 8002 };

         int[] AudioConnectors = { 5003, 6003, 7003, 8003 };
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
            // bool.ToString writes True or False, which Boolean.Parse in the loaders reads back.
            UserHandler.GetUserHandler().SetAttribute("EnableFlow", _EnableFlow.ToString(), SaveName, true);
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
            // The address is stored as whatever text is assigned; no format check happens here.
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
            // Stored as decimal text so the loaders can read it back with Convert.ToInt32.
            UserHandler.GetUserHandler().SetAttribute("DstUDPport", _DstUDPport.ToString(), SaveName, true);
         }
      }

      #region Collections

      public ObservableCollection<string> MulticastJoinTypesList
      {
         get
         {
            return _MulticastJoinTypesList;
         }
      }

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

      public string? MulticastJoinType
      {
         get
         {
            return _MulticastJoinType;
         }

         set
         {
            if (_MulticastJoinType == value)
            {
               return;
            }

            _MulticastJoinType = value;
            NotifyPropertyChanged(nameof(MulticastJoinType));
            UserHandler.GetUserHandler().SetAttribute("MulticastJoinType", _MulticastJoinType!, SaveName, true);
         }
      }

      public string? ConnectorLabel
      {
         get
         {
            return _ConnectorLabel;
         }

         // The label is only kept in memory and announced; unlike the other setters it writes
         // nothing to the store.
         set
         {
            if (_ConnectorLabel == value)
            {
               return;
            }

            _ConnectorLabel = value;
            NotifyPropertyChanged(nameof(ConnectorLabel));
         }
      }

      /// <summary>
      /// Index selects the default port from the tables and must lie between 0 and 3 whenever a
      /// default is needed.
      /// </summary>
      public int Index { get; set; }
      /// <summary>
      /// Set by each subclass constructor before loading; every persisting setter writes under this
      /// group name.
      /// </summary>
      public string? SaveName { get; set; }
      public event PropertyChangedEventHandler? PropertyChanged;
      protected void NotifyPropertyChanged(string info)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
         }
      }
   }

   public class VideoInputConnectorSettings : InputConnectorSettings
   {
      /// <summary>
      /// Index and SaveName are set before LoadSettings because the loader keys its reads by
      /// SaveName and picks the default port by Index; label A gives the group
      /// VideoInputConnectorA.
      /// </summary>
      public VideoInputConnectorSettings(string label, int idx)
      {
         ConnectorLabel = label;
         Index = idx;
         SaveName = String.Format("VideoInputConnector{0}", label);
         LoadSettings();
      }

      /// <summary>
      /// Each stored string is parsed back to its property type; a value that Boolean.Parse or
      /// Convert.ToInt32 cannot read throws instead of falling back to the default.
      /// </summary>
      private void LoadSettings(bool reset = false)
      {
         string? tmp = UserHandler.GetUserHandler().GetAttribute("EnableFlow", SaveName);
         EnableFlow = (!String.IsNullOrEmpty(tmp) && !reset ? Boolean.Parse(tmp) : false);

         tmp = UserHandler.GetUserHandler().GetAttribute("DstIPv4Address", SaveName);
         DstIPv4Address = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "0.0.0.0");

         tmp = UserHandler.GetUserHandler().GetAttribute("DstUDPport", SaveName);
         // With nothing stored, connector Index 2 gets port 7002 from the video table.
         DstUDPport = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt32(tmp) : DefaultVideoDstUDPPorts[Index]);

         tmp = UserHandler.GetUserHandler().GetAttribute("MulticastJoinType", SaveName);
         MulticastJoinType = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "None");

      }
      /// <summary>
      /// Returns every property to its default; for Index 1 the port becomes 6002 and the address
      /// 0.0.0.0.
      /// </summary>
      public void ResetSettings()
      {
         LoadSettings(true);
      }
   }

   public class AudioInputConnectorSettings : InputConnectorSettings
   {
      private string? _AudioPacketDuration;
      private bool _UseTrackCount;
      private string? _TrackCount;

      private ObservableCollection<string> _AudioPacketDurationList = new ObservableCollection<string>();
      private ObservableCollection<string> _TrackCountList = new ObservableCollection<string>();

      /// <summary>
      /// SaveName and Index must be set, and the lists filled, before the final LoadSettings call;
      /// label 2 gives the group AudioInputConnector2.
      /// </summary>
      public AudioInputConnectorSettings(string label, int idx)
      {
         ConnectorLabel = label;
         SaveName = String.Format("AudioInputConnector{0}", label);
         Index = idx;
         string[] AudioPacketDurationList = { "125us", "1ms" };
         for (int i = 0; i < AudioPacketDurationList.Length; i++)
         {
            _AudioPacketDurationList.Add(AudioPacketDurationList[i]);
         }
         string[] TrackCountList = { "2", "4", "6", "8", "10", "12", "14", "16" };
         for (int i = 0; i < TrackCountList.Length; i++)
         {
            _TrackCountList.Add(TrackCountList[i]);
         }

         LoadSettings();
      }
      #region Collections

      public ObservableCollection<string> AudioPacketDurationList
      {
         get
         {
            return _AudioPacketDurationList;
         }
      }

      public ObservableCollection<string> TrackCountList
      {
         get
         {
            return _TrackCountList;
         }
      }

      #endregion

      public string? AudioPacketDuration
      {
         get
         {
            return _AudioPacketDuration;
         }

         set
         {
            if (_AudioPacketDuration == value)
            {
               return;
            }

            _AudioPacketDuration = value;
            NotifyPropertyChanged(nameof(AudioPacketDuration));
            UserHandler.GetUserHandler().SetAttribute("AudioPacketDuration", _AudioPacketDuration!, SaveName, true);
         }
      }

      // UseTrackCount should be false by default
      public bool UseTrackCount
      {
         get
         {
            return _UseTrackCount;
         }

         // The flag and TrackCount are stored independently; this setter does not touch TrackCount
         // when the flag changes.
         set
         {
            if (_UseTrackCount == value)
            {
               return;
            }

            _UseTrackCount = value;
            NotifyPropertyChanged(nameof(UseTrackCount));
            UserHandler.GetUserHandler().SetAttribute("UseTrackCount", _UseTrackCount.ToString(), SaveName, true);
         }
      }

      // The default value for track count is 2
      public string? TrackCount
      {
         get
         {
            return _TrackCount;
         }

         // The count is offered as text from TrackCountList, but any string assigned is stored as
         // is.
         set
         {
            if (_TrackCount == value)
            {
               return;
            }

            _TrackCount = value;
            NotifyPropertyChanged(nameof(TrackCount));
            UserHandler.GetUserHandler().SetAttribute("TrackCount", _TrackCount!, SaveName, true);
         }
      }

      /// <summary>
      /// Repeats the video loader for the shared fields but takes the default port from the audio
      /// table, then loads the three audio-only values.
      /// </summary>
      private void LoadSettings(bool reset = false)
      {
         string? tmp = UserHandler.GetUserHandler().GetAttribute("EnableFlow", SaveName);
         EnableFlow = (!String.IsNullOrEmpty(tmp) && !reset ? Boolean.Parse(tmp) : false);

         tmp = UserHandler.GetUserHandler().GetAttribute("DstIPv4Address", SaveName);
         DstIPv4Address = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "0.0.0.0");

         tmp = UserHandler.GetUserHandler().GetAttribute("DstUDPport", SaveName);
         // With nothing stored, Index 0 gets port 5003.
         DstUDPport = (!String.IsNullOrEmpty(tmp) && !reset ? Convert.ToInt32(tmp) : DefaultAudioDstUDPPorts[Index]);

         tmp = UserHandler.GetUserHandler().GetAttribute("MulticastJoinType", SaveName);
         MulticastJoinType = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "None");

         tmp = UserHandler.GetUserHandler().GetAttribute("AudioPacketDuration", SaveName);
         AudioPacketDuration = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "125us");

         tmp = UserHandler.GetUserHandler().GetAttribute("UseTrackCount", SaveName);
         UseTrackCount = (!String.IsNullOrEmpty(tmp) && !reset ? Boolean.Parse(tmp) : false);

         tmp = UserHandler.GetUserHandler().GetAttribute("TrackCount", SaveName);
         TrackCount = (!String.IsNullOrEmpty(tmp) && !reset ? tmp : "2");

      }
      /// <summary>
      /// Resets all seven properties, both shared and audio-only, through their setters.
      /// </summary>
      public void ResetSettings()
      {
         LoadSettings(true);
      }
   }
}
