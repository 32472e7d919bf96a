// NDI 4KViewer
// File: MainWindow.xaml.cs
// Description: Defines main process of the 4kViewer

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.WebBrowser;
using Framework;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.AlphaCompose;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;


namespace ZalroZa
{
    using Utilities = Components.UI.WebBrowser.Utilities;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RemoteCaptureWindow
    {
        #region Methods

        /// <summary>
        /// Load Genlock Settings from session file
        /// </summary>
        private void LoadGenlockSettings()
        {
            // An empty or missing attribute leaves the current value. Assigning through the
            // property, not the field, runs its setter, which only acts when the value differs: it
            // pushes the value to the external output settings and writes it straight back to the
            // session. bool.Parse throws on anything other than a true/false string.
            string strVal = SessionHandler.GetSessionHandler().GetAttribute("Enabled", "GenlockSettings");
            if (!string.IsNullOrEmpty(strVal))
            {
                GenlockEnabled = bool.Parse(strVal);
            }

            strVal = SessionHandler.GetSessionHandler().GetAttribute("Offset", "GenlockSettings");
            if (!string.IsNullOrEmpty(strVal))
            {
                // Convert.ToUInt64 throws on negative or non-numeric text, so a bad stored offset
                // aborts the rest of this method.
                GenlockOffset = Convert.ToUInt64(strVal);
            }

            // The status and timeout handlers are attached only when both the external output
            // settings and their genlock type exist. Calling this method again attaches them a
            // second time.
            if (m_App.ExtOutputSettings != null && m_App.ExtOutputSettings.GenlockType != null)
            {
                m_App.ExtOutputSettings.GenlockType.GenlockStatusChanged += OnGenlockTypeGenlockStatusChanged;
            }

            if (m_App.ExtOutputSettings != null && m_App.ExtOutputSettings.GenlockType != null)
            {
                m_App.ExtOutputSettings.GenlockType.GenlockTimoutChanged += OnGenlockTypeGenlockWaitChanged;
            }

            // The positions come from the "card_a_genlock" element. TryParse leaves the current
            // position unchanged when an attribute is missing or does not parse.
            if (m_App.HasMatroxLE5Card)
            {
                System.Xml.Linq.XElement genlockSessionData = SessionHandler.GetSessionHandler().GetXmlElement("card_a_genlock");
                // Currently Vertical & Horizontal position only for Card A
                if (double.TryParse(ControlsHelper.GetAttributeValue(genlockSessionData, "vert_pos"), out double verticalPosition))
                {
                    VerticalPositionCardA = verticalPosition;
                }

                if (double.TryParse(ControlsHelper.GetAttributeValue(genlockSessionData, "horz_pos"), out double horizontalPosition))
                {
                    HorizontalPositionCardA = horizontalPosition;
                }
            }
        }

        /// <summary>
        /// Copies the backing fields, not the properties, to the external output genlock type.
        /// Nothing is pushed while ExtOutputSettings is null.
        /// </summary>
        private void SetExtOutputGenlockSettings()
        {
            if (m_App.ExtOutputSettings != null)
            {
                m_App.ExtOutputSettings.GenlockType.GenlockEnabled = _GenlockEnabled;
                m_App.ExtOutputSettings.GenlockType.GenlockOffset = _GenlockOffset;
            }
        }

        /// <summary>
        /// Opens the license agreement as a read-only modal dialog: the accept button is hidden and
        /// the exit button is relabelled Close.
        /// </summary>
        private void NDIToolsLicenseLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                EULA eulaWindow = new EULA(EulaType.EULA_NDI_tools, null, false);

                eulaWindow.SetMaskEnabled(false);
                eulaWindow.AcceptButton.Visibility = Visibility.Hidden;
                eulaWindow.ExitButton.Content = Strings.Close;

                eulaWindow.ShowDialog();
            }
            catch (Exception)
            {
            }

            // Marks the navigation handled so it does not bubble further, even when the dialog
            // fails to open.
            e.Handled = true;
        }

        private void UpdateAppReturnWindowsDriverTee(int oldChannel, int currChannel)
        {
            // Each output is cleared before it is routed, so it is fed only by the selected
            // channel. The input is an offset from INPUT_1: channel 2 maps to INPUT_1 + 2, the
            // third input. Audio follows the same channel onto OUTPUT_1.
            m_App.TeeConfig.Clear(TeeOutID_Video.OUTPUT_WINDOWS_DRIVER);
            TeeInID_Video inID = TeeInID_Video.INPUT_1 + currChannel;
            TeeOutID_Video outID = TeeOutID_Video.OUTPUT_WINDOWS_DRIVER;
            m_App.TeeConfig.Route(inID, outID);

            m_App.TeeConfig.Clear(TeeOutID_Audio.OUTPUT_1);
            TeeInID_Audio inAudioID = TeeInID_Audio.INPUT_1 + currChannel;
            TeeOutID_Audio outAudioID = TeeOutID_Audio.OUTPUT_1;
            m_App.TeeConfig.Route(inAudioID, outAudioID);
        }

        private void UpdateAppReturnServers(int oldChannel, int currChannel, bool saveSession = false)
        {
            UpdateAppReturnWindowsDriverTee(oldChannel, currChannel);

            // Only callers that pass saveSession = true persist the channel under "AppReturn".
            // Routing is applied either way.
            if (saveSession)
            {
                SessionHandler.GetSessionHandler().SetAttribute("Channel", currChannel.ToString(), "AppReturn", true);
            }
        }

        #endregion Methods

        #region Properties

        public bool GenlockEnabled
        {
            get
            {
                return _GenlockEnabled;
            }

            set
            {
                // Equal values return early, so reloading an unchanged setting causes no output
                // update, session write or change notification.
                if (_GenlockEnabled == value)
                {
                    return;
                }

                _GenlockEnabled = value;
                // Order matters: the field is set first because SetExtOutputGenlockSettings and
                // the session write read the new value.
                SetExtOutputGenlockSettings();
                SessionHandler.GetSessionHandler().SetAttribute("Enabled", GenlockEnabled.ToString(), "GenlockSettings", true);
                NotifyPropertyChanged("GenlockEnabled");
            }
        }

        public ulong GenlockOffset
        {
            get
            {
                return _GenlockOffset;
            }

            set
            {
                if (_GenlockOffset == value)
                {
                    return;
                }

                _GenlockOffset = value;
                // Same sequence as GenlockEnabled: the field is set, the value is pushed to the
                // output, then persisted and announced.
                SetExtOutputGenlockSettings();
                SessionHandler.GetSessionHandler().SetAttribute("Offset", GenlockOffset.ToString(), "GenlockSettings", true);
                NotifyPropertyChanged("GenlockOffset");
            }
        }

        public string WindowTitle
        {
            get
            {
                return _WindowTitle;
            }

            set
            {
                // Notifies bindings only on an actual change.
                if (_WindowTitle == value)
                {
                    return;
                }

                _WindowTitle = value;
                NotifyPropertyChanged("WindowTitle");
            }
        }

        public string BuildMark
        {
            get
            {
                return _BuildMark;
            }

            set
            {
                // Notifies bindings only on an actual change.
                if (_BuildMark == value)
                {
                    return;
                }

                _BuildMark = value;
                NotifyPropertyChanged("BuildMark");
            }
        }

        private bool IsUrlAllowed(string url)
        {
            // Accepts only absolute URIs whose host ends with _allowedOverlayURL, ignoring case.
            // Relative, unparsable, null or empty strings are rejected.
            if (string.IsNullOrEmpty(url))
                return false;

            return Uri.TryCreate(url, UriKind.Absolute, out Uri result)
                && result.Host.EndsWith(_allowedOverlayURL, StringComparison.OrdinalIgnoreCase);
        }

        private void AddOverlayBtn_Click(object sender, RoutedEventArgs e)
        {
            Button addOverlayBtn = sender as Button;

            if (addOverlayBtn == null)
            {
                return;
            }

            bool isEnabled = false;

            ExternalInputSourceController extIoVM = addOverlayBtn.DataContext as ExternalInputSourceController;

            if (extIoVM == null)
            {
                return;
            }

            Framework.UI.Video.AlphaCompose.Input compositeInput = null;

            // The alpha-compose slot for this source follows the physical inputs. With 4 physical
            // inputs and SwitcherIn 1, index 5 is used. A list shorter than that index counts as
            // disabled, so the button adds an overlay.
            if (AlphaComposeConfiguration.Inputs.Count > extIoVM.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count)
            {
                compositeInput = AlphaComposeConfiguration.Inputs[extIoVM.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count];

                if (compositeInput != null)
                {
                    isEnabled = compositeInput.Enabled;
                }
            }

            if (!isEnabled)
            {
                string url = m_App.FlowicsDefaultUrl;
                // Positive XRes or YRes values from the slot replace the full-HD defaults. Zero or
                // negative values keep them.
                int width = 1920, height = 1080; // Default to full HD

                if (compositeInput != null)
                {
                    if (compositeInput.XRes > 0) width = compositeInput.XRes;
                    if (compositeInput.YRes > 0) height = compositeInput.YRes;
                }

                // The browser starts at the default URL with the slot's size, flags portrait when
                // width is less than height, and caps at 3840x2160. It returns the URL to use.
                url = Components.UI.WebBrowser.Controller.OpenWebBrowser(
               this,
                    -1,
                    url,
                    width,
                    height,
                    (width < height),
                    true,
                    true,
                    m_App.FlowicsHasMaxResolution,
                    3840,
                    2160, false, true, true, _allowedOverlayURL);

                // A rejected URL ends the handler before any source is added or the button text or
                // composite input is changed.
                if (!IsUrlAllowed(url))
                    return;

                // The source is registered with the same size and portrait flag passed to the
                // browser. The button then offers removal.
                extIoVM.AddOrUpdateHtmlSource(url, true, m_App.SwitcherInputSettings.PhysicalInputs.Count, new Tuple<int, int, bool>(width, height, width < height));
                isEnabled = true;
                addOverlayBtn.Content = Strings.RemoveOverlay;

                 }
            else
            {
                // The HTML host at the same composite index is shut down first.
                Utilities.ShutdownHtmlHost(extIoVM.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count);

                // The matches are copied with ToList, so sources can be removed from
                // ExtInSourceList while iterating the copy. Only entries whose overlay index
                // equals this SwitcherIn are removed. The overlay index filter keeps only entries
                // at zero or above.
                List<ExternalSourceModel> sourceModels = extIoVM.ExtInputVM.ExtInSourceList.Where(src => src.URL != null &&
                    src is HtmlSourceModel &&
                    (src as HtmlSourceModel).IsFlowicsOverlayForInd >= 0).ToList();


                if (sourceModels.Count > 0)
                {
                    sourceModels.ForEach(x => {
                        if (x is HtmlSourceModel && (x as HtmlSourceModel).IsFlowicsOverlayForInd == extIoVM.SwitcherIn)
                        {
                            extIoVM.RemoveSource(x);
                        }
                    });
                }

              
                addOverlayBtn.Content = Strings.AddOverlay;
                isEnabled = false;
            }

            using (var s = new RootViewModel.ChangeBlock(AlphaComposeConfiguration))
            {
                // The slot is re-read on every pass and its Enabled flag set to match the new
                // button state. The loop repeats until ChangedAndSync reports success.
                do
                {
                    Framework.UI.Video.AlphaCompose.Input input = null;

                    if (AlphaComposeConfiguration.Inputs.Count > extIoVM.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count)
                    {
                        input = AlphaComposeConfiguration.Inputs[extIoVM.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count];
                    }

                    if (input == null)
                    {
                        // If the slot does not exist, returning here leaves the using block and
                        // disposes the change block without applying a change.
                        return;
                    }

                    input.Enabled = isEnabled;


                } while (!m_App.AlphaComposeConfiguration.Owner.ChangedAndSync(s));
            }
        }

        private void SourceComboAppReturn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // A selection equal to the current channel does nothing, which avoids re-routing and a
            // session write.
            if (cb.SelectedIndex != AppReturnChannel)
            {
                int currChannel = cb.SelectedIndex;
                int oldChannel = AppReturnChannel;
                // AppReturnChannel is updated before routing, and the new channel is persisted.
                AppReturnChannel = currChannel;
                UpdateAppReturnServers(oldChannel, currChannel, true);
            }
        }

        #endregion Properties

    }
}
