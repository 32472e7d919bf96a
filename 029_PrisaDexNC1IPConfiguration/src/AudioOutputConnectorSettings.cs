/*
 * Keeps the settings of one audio output connector, stored under a section name built from its
 * label. The constructor fills the fixed choice lists, sets the name and index, and then loads
 * every value. The three audio-only setters notify listeners and write the new value back through
 * SetAttribute, so loading takes the same path as a user edit. ResetSettings reruns the loader
 * while ignoring stored values, so each property falls back to its default.
 */
using Components.UI.Config;
using System;
using System.Collections.ObjectModel;

namespace PrisaDex.NC1IPConfiguration
{
    public class AudioOutputConnectorSettings : OutputConnectorSettings
    {
        private string _AudioPacketDuration = default;
        private bool _UseTrackCount = default;
        private string _TrackCount = default;

        private ObservableCollection<string> _AudioPacketDurationList = new();
        private ObservableCollection<string> _TrackCountList = new();

        public AudioOutputConnectorSettings (string label, int idx)
        {
            this.ConnectorLabel = label;
            // Section name for every read and write: a label of "1" gives "AudioOutputConnector1",
            // so two connectors with the same label share stored values.
            this.SaveName = string.Format("AudioOutputConnector{0}", label);
            // Must be set before LoadSettings, which uses it to pick the default destination UDP
            // port.
            this.Index = idx;

            // Choices offered for the packet duration; a stored value outside this list is still
            // loaded as it is.
            string[] d = { "125us", "1ms" };
            for (var i = 0; i < d.Length; i++)
            {
                _AudioPacketDurationList.Add(d[i]);
            }

            string[] t = { "2", "4", "6", "8", "10", "12", "14", "16" };
            for (var i = 0; i < t.Length; i++)
            {
                _TrackCountList.Add(t[i]);
            }

            // Runs last because it needs SaveName and Index from above.
            LoadSettings();
        }

        public ObservableCollection<string> AudioPacketDurationList
        {
            get { return _AudioPacketDurationList; }
        }

        public ObservableCollection<string> TrackCountList
        {
            get { return _TrackCountList; }
        }

        public string AudioPacketDuration
        {
            get
            {
                return _AudioPacketDuration;
            }
            set
            {
                // Equal values return here, so nothing is notified or written; for example, a load
                // that yields "125us" when the field already holds "125us" leaves storage
                // untouched.
                if (_AudioPacketDuration == value)
                {
                    return;
                }

                _AudioPacketDuration = value;
                NotifyPropertyChanged("AudioPacketDuration");

                UserHandler.GetUserHandler().SetAttribute("AudioPacketDuration", _AudioPacketDuration, SaveName, true);
            }
        }

        public bool UseTrackCount
        {
            get
            {
                return _UseTrackCount;
            }
            set
            {
                if (_UseTrackCount == value)
                {
                    return;
                }

                _UseTrackCount = value;
                NotifyPropertyChanged("UseTrackCount");

                UserHandler.GetUserHandler().SetAttribute("UseTrackCount", _UseTrackCount.ToString(), SaveName, true);
            }
        }

        public string TrackCount
        {
            get
            {
                return _TrackCount;
            }
            set
            {
                if (_TrackCount == value)
                {
                    return;
                }

                _TrackCount = value;
                NotifyPropertyChanged("TrackCount");

                UserHandler.GetUserHandler().SetAttribute("TrackCount", _TrackCount, SaveName, true);
            }
        }

        /// <summary>
        /// For each key, a null or empty stored value, or reset set to true, gives the default;
        /// otherwise the string is parsed, and bool.Parse or Convert throw on text they cannot
        /// read.
        /// </summary>
        private void LoadSettings(bool reset = false)
        {
            string xresult = default(string);

            xresult = UserHandler.GetUserHandler().GetAttribute("EnableFlow", SaveName);
            EnableFlow = (!string.IsNullOrEmpty(xresult) && !reset) ? bool.Parse(xresult) : false;

            xresult = UserHandler.GetUserHandler().GetAttribute("RTPSyncSourceIdentifier", SaveName);
            RTPSyncSourceIdentifier = (!string.IsNullOrEmpty(xresult) && !reset) ? Convert.ToInt64(xresult) : 0;

            xresult = UserHandler.GetUserHandler().GetAttribute("TypeOfServiceDSCP", SaveName);
            TypeOfServiceDSCP = (!string.IsNullOrEmpty(xresult) && !reset) ? Convert.ToInt64(xresult) : 0;

            xresult = UserHandler.GetUserHandler().GetAttribute("TypeOfServiceECN", SaveName);
            TypeOfServiceECN = (!string.IsNullOrEmpty(xresult) && !reset) ? Convert.ToInt64(xresult) : 0;

            xresult = UserHandler.GetUserHandler().GetAttribute("TimeToLiveInSeconds", SaveName);
            // Unlike the zero defaults above, the time-to-live default is 128.
            TimeToLiveInSeconds = (!string.IsNullOrEmpty(xresult) && !reset) ? Convert.ToInt64(xresult) : 128;

            xresult = UserHandler.GetUserHandler().GetAttribute("SrcUDPPort", SaveName);
            SrcUDPPort = (!string.IsNullOrEmpty(xresult) && !reset) ? Convert.ToInt32(xresult) : 0;

            xresult = UserHandler.GetUserHandler().GetAttribute("DstIPv4Address", SaveName);
            DstIPv4Address = (!string.IsNullOrEmpty(xresult) && !reset) ? xresult : "0.0.0.0";

            xresult = UserHandler.GetUserHandler().GetAttribute("DstUDPport", SaveName);
            // With no stored port, the default comes from DefaultAudioDstUDPPorts at this
            // connector's Index.
            DstUDPport = (!string.IsNullOrEmpty(xresult) && !reset) ? Convert.ToInt32(xresult) : DefaultAudioDstUDPPorts[Index];

            xresult = UserHandler.GetUserHandler().GetAttribute("RTPPayloadID", SaveName);
            RTPPayloadID = (!string.IsNullOrEmpty(xresult) && !reset) ? Convert.ToInt32(xresult) : 97;

            xresult = UserHandler.GetUserHandler().GetAttribute("AudioPacketDuration", SaveName);
            AudioPacketDuration = (!string.IsNullOrEmpty(xresult) && !reset) ? xresult : "125us";

            xresult = UserHandler.GetUserHandler().GetAttribute("UseTrackCount", SaveName);
            // _UseTrackCount starts false, so loading false is stopped by the setter's equality
            // check and writes nothing.
            UseTrackCount = (!string.IsNullOrEmpty(xresult) && !reset) ? bool.Parse(xresult) : false;

            xresult = UserHandler.GetUserHandler().GetAttribute("TrackCount", SaveName);
            TrackCount = (!string.IsNullOrEmpty(xresult) && !reset) ? xresult : "2";
        }

        /// <summary>
        /// Sets each property to its default, and the audio-only setters persist those defaults
        /// whenever the value changes.
        /// </summary>
        public void ResetSettings()
        {
            LoadSettings(reset: true);
        }
    }
}
