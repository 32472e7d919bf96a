/*
 * Keeps the waveform and vectorscope settings for one chosen source and turns them into a
 * waveform_vectorscope XML element. A change to the source name, the output followed or either
 * ScopeDataSet rebuilds the element and raises the WFM_Element change notification. Once
 * SendXmlReady is true, each change also sends the element, wrapped in switcher_update, to the
 * command server. The source name and output followed are stored in the session under
 * WaveformVectorscope, and the source name is read back from there on construction.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Xml.Linq;
using Framework.UI;
using Components.UI.Config;
using FrameWork.Communication3.CLR;
using Framework.UI.Video.Switcher.DisplaySettings;

namespace Components.UI.IsoMonitors
{
    public class WaveformVectorscope : INotifyPropertyChanged
    {
        private string _sourceName;
        private string _outputFollowing;
        private string _commandServerName;
        private  XElement _wfmElement;
        /// <summary>
        /// Each settings object is saved under its own name and falls back to a brightness of 0.5
        /// for the vectorscope or 0.25 for the waveform when none is set.
        /// </summary>
        ScopeDataSet _vectorscopeSettings = new ScopeDataSet("vectorscope_settings", .5);
        ScopeDataSet _waveformSettings = new ScopeDataSet("waveform_settings", .25);
        private bool _sendXmlReady;
        private DisplaySettings _DisplaySettings;
        public event PropertyChangedEventHandler PropertyChanged;

        public ScopeDataSet VectorscopeSettings
        {
            get
            {
                return _vectorscopeSettings;
                
            }

        }
        public ScopeDataSet WaveformSettings
        {
            get
            {
                return _waveformSettings;
                
            }

        }
        public bool SendXmlReady
        {
            get
            {
                return _sendXmlReady;
            }
            // Until this is true, changes only rebuild the element. Setting it to true sends the
            // current element at once, and setting it true again resends it.
            set
            {
                _sendXmlReady = value;
                if (_sendXmlReady) { SendXmlMessage(); }
            }
        }

        public DisplaySettings DisplaySettings
        {
            get
            {
                return _DisplaySettings;
            }
            set
            {
                _DisplaySettings = value;
            }
        }
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));

            }
        }

        public XElement WFM_Element
        {
            get
            {
                return _wfmElement;
               
            }
        }

        /// <summary>
        /// Rebuilds the whole element from the source name and both settings objects, then notifies
        /// WFM_Element. WFM_Element stays null until this first runs.
        /// </summary>
        private void UpdateWFM()
        {
            // Colour channels are sent as fractions, e.g. R 255 becomes 1 and 128 becomes about
            // 0.50196. Like brightness, they are written in the invariant culture.
            var str = "<waveform_vectorscope source=\"" + System.Security.SecurityElement.Escape(_sourceName) + "\" ><waveform brightness=\"" + FixedConvert.ToString(WaveformSettings.Brightness) + "\" color=\"" + (!WaveformSettings.IsMonochrome).ToString().ToLower() + "\" r=\"" + FixedConvert.ToString(Convert.ToInt32(WaveformSettings.Col.R) / 255.0) + "\" g=\"" + FixedConvert.ToString(Convert.ToInt32(WaveformSettings.Col.G) / 255.0) + "\" b=\"" + FixedConvert.ToString(Convert.ToInt32(WaveformSettings.Col.B) / 255.0) + "\"/><vectorscope brightness=\"" + FixedConvert.ToString(VectorscopeSettings.Brightness) + "\" color=\"" + (!VectorscopeSettings.IsMonochrome).ToString().ToLower() + "\" r=\"" + FixedConvert.ToString(Convert.ToInt32(VectorscopeSettings.Col.R) / 255.0) + "\" g=\"" + FixedConvert.ToString(Convert.ToInt32(VectorscopeSettings.Col.G) / 255.0) + "\" b=\"" + FixedConvert.ToString(Convert.ToInt32(VectorscopeSettings.Col.B) / 255.0) + "\"/></waveform_vectorscope>";
            // The source name is escaped, so quotes, angle brackets and ampersands in it reach the
            // attribute as they are.
            _wfmElement = XElement.Parse(str);
            NotifyPropertyChanged("WFM_Element");

        }

        public string SourceName
        {
            get
            {
                return _sourceName;
            }
            set
            {
                // Only a real change rebuilds, sends, notifies and saves, in that order.
                if (_sourceName != value)
                { 
                    _sourceName = value;
                    SendXmlMessage();
                    NotifyPropertyChanged("SourceName");
                    SessionHandler.GetSessionHandler().SetAttribute("SourceName", _sourceName, "WaveformVectorscope",false);
                }
            }
        }

        public string OutputFollowing
        {
            get
            {
                return _outputFollowing;
            }
            set
            {
                // This follows the same sequence as SourceName. The output followed is not written
                // into the element, so the rebuilt content stays the same.
                if (_outputFollowing != value)
                {
                    _outputFollowing = value;
                    SendXmlMessage();
                    NotifyPropertyChanged("OutputFollowing");
                    SessionHandler.GetSessionHandler().SetAttribute("OutputFollowing", _outputFollowing, "WaveformVectorscope",false);
                }
            }
        }

        /// <summary>
        /// Leaves everything unset: no command server, no element and no handlers on the settings
        /// objects.
        /// </summary>
        public WaveformVectorscope()
        {
        }

        public WaveformVectorscope(string command_server_name)
        {
            // Outside a running application or in the designer, setup stops here, leaving the
            // object as bare as one built by the parameterless constructor.
            if (Application.Current == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow)) return;

            _commandServerName = command_server_name;
            // This is the default source, replaced below when the session holds a non-empty saved
            // name.
            _sourceName = "preview";
            String attr =SessionHandler.GetSessionHandler().GetAttribute("SourceName", "WaveformVectorscope");
            // Going through the setter rebuilds the element and writes the name back to the
            // session. Nothing is sent yet because SendXmlReady starts false.
            if (!String.IsNullOrEmpty(attr)) { SourceName = attr; }
            // Ensures the element exists when no saved name was applied or the saved name equalled
            // "preview", since the setter then does nothing.
            UpdateWFM();

            // Once subscribed, any later change to either settings object triggers SendXmlMessage.
            WaveformSettings.ScopeDataChanged+=new EventHandler(OnSettingsChanged);
            VectorscopeSettings.ScopeDataChanged+=new EventHandler(OnSettingsChanged);

        }

        void OnSettingsChanged(object sender, EventArgs e)
        {
            SendXmlMessage();
        }
        /// <summary>
        /// The element is rebuilt even when sending is not ready, so WFM_Element always reflects
        /// the current settings.
        /// </summary>
        public void SendXmlMessage()
        {
            UpdateWFM();
            if (SendXmlReady)
            {
                // The Xml message object is disposed as soon as Send returns.
                using (FrameWork.Communication3.CLR.Xml msg = new FrameWork.Communication3.CLR.Xml("<switcher_update>" + _wfmElement.ToString() + "</switcher_update>"))
                {
                    msg.Send(_commandServerName);
                }
            }
        }
    }
}
