/*
 * Reads XML messages that arrive on a communications point and turns them into application-wide UI
 * configuration for the parent TCHDLive window. An "exit" message closes the window and shuts down
 * the WPF dispatcher and the application. A "config" message is parsed section by section into
 * static configuration holders: inputs, switcher layout, hardware inputs, network outputs and
 * recorders, video and audio formats, surfaces, shortcuts, extensions, file browser, product
 * surface and tee mappings. Work that touches UI objects goes to the application dispatcher, and
 * some of it is queued with BeginInvoke, so it may still be pending when the method returns. After
 * a config message the class sets HasFinishedProcessing, raises OnConfigProcessed and tells
 * DirectoryProperties that directories are set; messages with any other root name are ignored.
 */
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.Network.Output;
using FrameWork.Versions.Base.CLR;
using Components.UI.Config;
using Components.UI.Macros.Input;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.VideoControls.AppDesktop;
using System;
using System.Linq;
using System.Windows;
using FrameWork.Win32Utilities;
using Framework.UI.Video.DataLink;

using Modules.UI.Shortcut_Delegates.NxGenCS;

namespace Modules.UI
{
    /// <summary>
    /// The config path uses m_par directly, so a non-null parent is a precondition for config
    /// messages; only the exit path checks it for null.
    /// </summary>
    public class TCHDCommand : CommunicationsServerInterface
    {
        private enum SurfConfigPathType
        {
            def,
            user
        }
        /// <summary>
        /// Raised once per config message, on the thread that called ProcessXml, after every
        /// section has been handled; work queued with BeginInvoke may not have run yet when
        /// handlers see it.
        /// </summary>
        public event EventHandler OnConfigProcessed;
        /// <summary>
        /// Raised on the UI dispatcher right after each AudioMixer4 is built, with the mixer as
        /// sender; a config with several audiomixer_config elements raises it once per element.
        /// </summary>
        public event EventHandler OnAudiomixerCreated;

        /// <summary>
        /// The Server created in the constructor with this object as its interface object, held for
        /// the lifetime of the instance.
        /// </summary>
        private Server m_server;
        /// <summary>
        /// Parent window that receives the parsed output and recorder lists and view models, and
        /// that owns AudioMixer and DelegateManager.
        /// </summary>
        private TCHDLive m_par;
        /// <summary>
        /// Set to true only at the end of the config branch and never cleared, so it stays true for
        /// every config message after the first.
        /// </summary>
        private bool m_hasFinishedProcessing;
        public bool HasFinishedProcessing { get { return m_hasFinishedProcessing; } }
        public DataLinkStateData DataLinkState { get { return _DataLinkState; } }
        /// <summary>
        /// Obtained once, when the instance is built, from DataLinkStateData.GetDataLinkStateData,
        /// and only exposed through DataLinkState here.
        /// </summary>
        private DataLinkStateData _DataLinkState = DataLinkStateData.GetDataLinkStateData(); 

        /// <summary>
        /// Builds the Server for CommPointName with this instance as its handler and stores the
        /// parent; no message parsing happens here.
        /// </summary>
        public TCHDCommand(string CommPointName, TCHDLive par)
        {
            m_server = new Server(CommPointName, this);
            m_par = par;
        }

        /// <summary>
        /// Branches on the root element name of the message. The locals declared first collect file
        /// names, directory kinds and channel names during the section loops, and are used only in
        /// the file-lookup phase at the end of the config branch.
        /// </summary>
        public override void ProcessXml(Xml p_msg)
        {

            string separateVgaHwnd = null;
            bool cfgXmlReceived = false;
            string uiInputResponse = null;
            string uiOutputCommand = null;
            string ShortcutsConfigFilename = null;
            string keyboardConfigFilename = null, extensionsConfigFilename = null, filebrowserConfigFilename = null, productSurfaceConfigFilename = null;
            Components.UI.Config.DirectoryProperties.ShortcutType shortcutsConfigType = Components.UI.Config.DirectoryProperties.ShortcutType.None;
            Components.UI.Config.DirectoryProperties.ShortcutType extensionsConfigType = Components.UI.Config.DirectoryProperties.ShortcutType.None;
            Components.UI.Config.DirectoryProperties.ShortcutType filebrowserConfigType = Components.UI.Config.DirectoryProperties.ShortcutType.None;
            Components.UI.Config.DirectoryProperties.ShortcutType productSurfaceConfigType = Components.UI.Config.DirectoryProperties.ShortcutType.None;
            // The whole payload must be one well-formed XML element; otherwise XElement.Parse
            // throws before any branch runs.
            XElement el = XElement.Parse(p_msg.GetDataString());


            if (el.Name == "exit")
            {
                //Exit the application
                if (m_par != null && !m_par.HasCleanedUp)
                {
                    // Dispatcher.Invoke blocks until the close has run on the UI thread, so the
                    // window is closed before the shutdown is queued below.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (m_par != null)
                        {
                            m_par.CloseWindowWithoutPrompt();
                        }
                    });
                }
                // The handler is attached before BeginInvokeShutdown so it is already in place
                // when dispatcher shutdown completes; it marks NetUtilities.ApplicationExited and
                // then asks the application to shut down.
                Application.Current.Dispatcher.ShutdownFinished += (sender, args) =>
                {
                    NetUtilities.ApplicationExited = true;
                    Application.Current.Shutdown();
                };
                // Send is the highest dispatcher priority, so the shutdown is processed ahead of
                // work queued at normal priority; this call returns without waiting for it.
                Application.Current.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Send);

            }
            else if (el.Name == "config")
            {
                // Gates the file-lookup phase further down; it is set here, at the start of the
                // config branch.
                cfgXmlReceived = true;

                // The optional separate_vga_hwnd text is held until the end of the section loops
                // and stored in Application.Current.Properties only when it is non-empty.
                if (el.HasAttribute("separate_vga_hwnd"))
                {
                    separateVgaHwnd = (string)el.Attribute("separate_vga_hwnd");
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Input Config", "STARTUP");
                // Each input_config is applied to both InputConfiguration and
                // KeyboardConfiguration; every call receives the first audiomixer_config element,
                // or null if there is none.
                foreach (XElement x in el.Elements("input_config"))
                {
                    InputConfiguration.SetupInputConfig(x, el.Element("audiomixer_config"));
                    KeyboardConfiguration.SetInputConfiguration(x);
                }
                /*
                * The audiomixer config must be stored for later, since it
                * can rely on data (e.g. number of inputs) that may not be
                * available until the input_configs are processed.
                */
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Audio Mixer Config", "STARTUP");
                foreach (XElement xe in el.Elements("audiomixer_config"))
                {
                    XElement xeudoMixerConfig = xe;
                    // Mixer construction is queued on the UI dispatcher, so it runs after this
                    // loop and reads m_par's audio source controller lists as they are when the
                    // delegate runs. Each audiomixer_config element builds a new mixer that
                    // replaces m_par.AudioMixer.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                    {
                        m_par.AudioMixer = new Components.UI.AudioMixer.AudioMixer4(xeudoMixerConfig, m_par.ExtInputAudioSourceControllerList, m_par.ExtOutputAudioSourceControllerList);
                        if (OnAudiomixerCreated != null)
                        {
                            OnAudiomixerCreated(m_par.AudioMixer, EventArgs.Empty);
                        }
                        // The mixer is handed to the delegate manager only when the
                        // /surface/uses_nxgencs setting is "true" in any case and a manager exists
                        // when the delegate runs; the manager is created later in this method, in
                        // the shortcuts step.
                        if (m_par.DelegateManager != null && string.Equals(FrameWork.Versions.CLR.Access.Setting("/surface/uses_nxgencs"), "true", StringComparison.OrdinalIgnoreCase))
                        {
                            m_par.DelegateManager.AudioMixer = m_par.AudioMixer;
                        }
                    }));
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Switcher Columns Config", "STARTUP");
                // Switcher column and cross-point button orders are applied once per element, in
                // document order.
                foreach (XElement sc_el in el.Elements("switcher_column_config"))
                {
                    InputConfiguration.SetupInputSwitcherBtnOrder(sc_el);
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Switcher Cross Point Config", "STARTUP");
                foreach (XElement sxp_el in el.Elements("switcher_cross_point_button_layout_config"))
                {
                    InputConfiguration.SetupCrossPointInputSwitcherBtnOrder(sxp_el);
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Mappable Hardware Config", "STARTUP");
                // All mappable_hardware_config elements are applied before the count is read, and
                // then the HwInputList count goes to AppModel; with no such element, the count is
                // whatever the list already holds.
                foreach (XElement hw_el in el.Elements("mappable_hardware_config"))
                {
                    Components.UI.Ext.HwInputList.Instance.InitializeWithConfig(hw_el);
                }
                AppModel.SetNumHWInputs(Components.UI.Ext.HwInputList.Instance.Count);

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Network Output Config", "STARTUP");
                foreach (XElement x in el.Elements("network_output_config"))
                {
                    // /output_hw/is_enabled decides whether connector flags may be set.
                    // bool.TryParse accepts only true/false text in any case, so a missing or
                    // unparsable value such as "yes" falls back to true; only "false" disables
                    // them.
                    var netoutHwEnabled = FrameWork.Versions.CLR.Access.Setting("/output_hw/is_enabled");
                    var isHardwareReady = true;
                    if (!bool.TryParse(netoutHwEnabled, out isHardwareReady))
                        isHardwareReady = true;

                    // The outputs view model is edited inside a ChangeBlock, and the do/while
                    // repeats the whole pass over the netout elements until
                    // Owner.ChangedAndSync(changeblock) returns true.
                    using (var changeblock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_par.NetworkOutputConfiguration))
                    {
                        do
                        {
                            int i = 0;
                            foreach (XElement y in x.Elements("netout"))
                            {
                                // Outputs are matched to netout elements by position, and the list
                                // is padded with default items until index i exists. Example: an
                                // empty list and three netout elements give three added defaults,
                                // filled as Outputs[0] to Outputs[2]; existing outputs beyond the
                                // element count are left untouched.
                                while (m_par.NetworkOutputConfiguration.Outputs.Count < i + 1)
                                {
                                    m_par.NetworkOutputConfiguration.AddDefaultItemToList("Outputs");
                                }

                                Output output = m_par.NetworkOutputConfiguration.Outputs[i];
                                output.Id = (string)y.Attribute("label") ?? "(i)";
                                var hasBnc = (string)y.Attribute("has_bnc");
                                var hasHdmi = (string)y.Attribute("has_hdmi");

                                // Each output gets at most one connector flag: when both has_bnc
                                // and has_hdmi are "true", the else-if leaves HasHdmi alone. When
                                // hardware is not ready, neither flag is set or cleared.
                                if (string.Equals(hasBnc, "true", StringComparison.OrdinalIgnoreCase) && isHardwareReady)
                                    output.HasBnc = true;
                                else if (string.Equals(hasHdmi, "true", StringComparison.OrdinalIgnoreCase) && isHardwareReady)
                                    output.HasHdmi = true;

                                // The type checks call Equals on the literal, so a missing type
                                // attribute just compares false. hardware_input hides the output
                                // and adds it to NetoutHwInputs, and every other type, including
                                // none, enables it; output_clone, ddr and buffer each add the
                                // output to their own list.
                                if ("hardware_input".Equals((string)y.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                {
                                    m_par.NetoutHwInputs.Add(output);
                                    output.IsEnabled = false; // Do not show this in the UI.
                                }
                                else
                                    output.IsEnabled = true;

                                if ("output_clone".Equals((string)y.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                {
                                    m_par.NetoutOutputClones.Add(output);
                                }
                                if ("ddr".Equals((string)y.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                {
                                    m_par.NetoutDdrInputs.Add(output);
                                }
                                if ("buffer".Equals((string)y.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                {
                                    m_par.NetoutBfrInputs.Add(output);
                                }
                                i++;
                            }
                        } while (!m_par.NetworkOutputConfiguration.Owner.ChangedAndSync(changeblock));
                    }

                    // A second pass over the same netout elements fills the recorder view model
                    // with the same index, so Recorders[i] pairs with Outputs[i]; it uses the same
                    // ChangeBlock and ChangedAndSync loop.
                    using (var changeblock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_par.RecordConfiguration))
                    {
                        do
                        {
                            int i = 0;
                            foreach (XElement y in x.Elements("netout"))
                            {
                                while (m_par.RecordConfiguration.Recorders.Count < i + 1)
                                {
                                    m_par.RecordConfiguration.AddDefaultItemToList("Recorders");
                                }

                                Recorder recorder = m_par.RecordConfiguration.Recorders[i];
                                // Only hardware_input and output_clone types are listed for
                                // recorders; ddr and buffer entries still get a Recorder slot but
                                // are not added to any list.
                                if ("hardware_input".Equals((string)y.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                {
                                    m_par.RecorderHwInputs.Add(recorder);
                                }
                                if ("output_clone".Equals((string)y.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                {
                                    m_par.RecorderOutputClones.Add(recorder);
                                }

                                i++;
                            }
                        } while (!m_par.RecordConfiguration.Owner.ChangedAndSync(changeblock));
                    }

                    // Set from the recorder hardware-input count after both passes; these parent
                    // lists are not cleared here, so several network_output_config elements add to
                    // the same lists.
                    SwitcherProperties.NumberOfHardwareInputs = m_par.RecorderHwInputs.Count;

                    // Service and grabber registration is queued on the UI dispatcher and reads
                    // the parent's lists when the delegate runs, not when it is queued.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                    {
                        // Register the recorders for the PublishService
                        Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier<Components.UI.Services.Interfaces.Services.IRecordService>((service) =>
                        {
                            // Output-clone recorders are capped at
                            // Constants.NumberOfNetworkOutputs with Take, while every
                            // hardware-input recorder is passed.
                            service.NetworkOutputRecorders = m_par.RecorderOutputClones.Take(Components.UI.VideoControls.Interfaces.Constants.NumberOfNetworkOutputs).ToArray();
                            service.NetworkInputRecorders = m_par.RecorderHwInputs.ToArray();
                            service.OutputRecordViewModel = m_par.RecordConfiguration;
                        });

                        // Register grabbers (recorders) for the RemoteStreaming plugin
                        Components.UI.Record.GrabConfigurationData.RegisterNetworkOutputs(m_par.NetoutOutputClones.ToArray(), m_par.NetoutHwInputs.ToArray());

                        // The switcher is notified only after both registrations above, inside the
                        // same queued delegate.
                        Components.UI.Switcher.Switcher.OnNetworkRecorderInitialized();

                    }));
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Output Formats Config", "STARTUP");
                foreach (XElement x in el.Elements("output_format"))
                {
                    // Only children named settings are read, and SetProperties is called once for
                    // each settings element whose resolution and frame rate pass the check below.
                    foreach (XElement settings_el in x.Elements())
                    {
                        if (settings_el.Name == "settings")
                        {
                            // Defaults before any attribute is read: zero sizes and rates,
                            // progressive scan, NTSC, and scope options with 75% saturation and
                            // pedestal both on.
                            int x_res = 0, y_res = 0, framerate_n = 0, framerate_d = 0, aspect_h = 0, aspect_v = 0;
                            bool interlaced = false, vectorscope_75_sat = true, waveform_pedestal = true, PAL = false;

                            if (settings_el.HasAttribute("xres"))
                            {
                                // Convert.ToInt32 throws on non-numeric text; nothing in this
                                // method catches it, so the rest of the config branch is
                                // abandoned.
                                x_res = Convert.ToInt32((string)settings_el.Attribute("xres"));
                            }

                            if (settings_el.HasAttribute("yres"))
                            {
                                y_res = Convert.ToInt32((string)settings_el.Attribute("yres"));
                            }

                            if (settings_el.HasAttribute("frame_rate_numerator"))
                            {
                                framerate_n = Convert.ToInt32((string)settings_el.Attribute("frame_rate_numerator"));
                            }

                            if (settings_el.HasAttribute("frame_rate_denominator"))
                            {
                                framerate_d = Convert.ToInt32((string)settings_el.Attribute("frame_rate_denominator"));
                            }

                            if (settings_el.HasAttribute("aspect_ratio_numerator"))
                            {
                                aspect_h = Convert.ToInt32((string)settings_el.Attribute("aspect_ratio_numerator"));
                            }

                            if (settings_el.HasAttribute("aspect_ratio_denominator"))
                            {
                                aspect_v = Convert.ToInt32((string)settings_el.Attribute("aspect_ratio_denominator"));
                            }

                            if (settings_el.HasAttribute("encoding_system"))
                            {
                                // The encoding system is lower-cased before comparison, so "PAL"
                                // and "pal" match. ntsc keeps 75% saturation and pedestal on, the
                                // three NTSC-J spellings turn the pedestal off, and pal sets PAL
                                // and turns both off; any other value keeps the defaults.
                                string enc_sys = ((string)settings_el.Attribute("encoding_system")).ToLower();
                                if (enc_sys == "ntsc")
                                {
                                    PAL = false;
                                    vectorscope_75_sat = true;
                                    waveform_pedestal = true;
                                }
                                if (enc_sys == "ntscj" || enc_sys == "ntsc-j" || enc_sys == "ntsc_j")
                                {
                                    PAL = false;
                                    vectorscope_75_sat = true;
                                    waveform_pedestal = false;
                                }
                                if (enc_sys == "pal")
                                {
                                    PAL = true;
                                    vectorscope_75_sat = false;
                                    waveform_pedestal = false;
                                }
                            }

                            // The explicit scope attributes are read after the encoding preset and
                            // override it; for example, encoding_system="pal" with
                            // waveform_pedestal="true" ends with PAL true, 75% saturation off and
                            // pedestal on.
                            if (settings_el.HasAttribute("vectorscope_75_sat"))
                            {
                                vectorscope_75_sat = Convert.ToBoolean((string)settings_el.Attribute("vectorscope_75_sat"));
                            }

                            if (settings_el.HasAttribute("waveform_pedestal"))
                            {
                                waveform_pedestal = Convert.ToBoolean((string)settings_el.Attribute("waveform_pedestal"));
                            }

                            // aspect_ratio is read after the numerator and denominator attributes
                            // and replaces them: "16:9" gives aspect_h 16 and aspect_v 9. A value
                            // without a colon is ignored, and any part after a second colon is not
                            // read.
                            if (settings_el.HasAttribute("aspect_ratio"))
                            {
                                string ar = (string)settings_el.Attribute("aspect_ratio");
                                if (ar.Contains(":"))
                                {
                                    aspect_h = Convert.ToInt32((ar.Split(':')[0]));
                                    aspect_v = Convert.ToInt32((ar.Split(':')[1]));
                                }
                            }

                            if (settings_el.HasAttribute("interlaced"))
                            {
                                // Convert.ToBoolean accepts only true/false text in any case and
                                // throws on anything else; without the attribute the format stays
                                // progressive.
                                interlaced = Convert.ToBoolean((string)settings_el.Attribute("interlaced"));
                            }

                            // A format is applied only when width, height and the frame-rate
                            // denominator are all positive; the denominator check also keeps the
                            // timecode division below from dividing by zero.
                            if (x_res > 0 && y_res > 0 && framerate_d > 0)
                            {
                                // If either aspect part is missing or zero, the resolution pair is
                                // passed to MathUtilities.Simplify and its two items become the
                                // aspect ratio.
                                if (aspect_v == 0 || aspect_h == 0)
                                {
                                    var intPair = new Tuple<int, int>(x_res, y_res);
                                    var rational = MathUtilities.Simplify(intPair);
                                    aspect_h = rational.Item1;
                                    aspect_v = rational.Item2;
                                }

                                SwitcherProperties.SetProperties(framerate_n, framerate_d, x_res, y_res, interlaced, aspect_h, aspect_v, 0/*TD doesn't generate cropped outputs*/, PAL, waveform_pedestal, vectorscope_75_sat);
                                // The master timecode rate is set on the UI thread as numerator
                                // divided by denominator in floating point; for example,
                                // 30000/1001 gives about 29.97.
                                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                                {
                                    Framework.UI.Video.MasterTimecode.CurrentMasterTimecode.Framerate = (double)(framerate_n) / (double)(framerate_d);
                                }));

                                // Have to log the activation info here now that we have the format
                                try
                                {
                                    // This block only logs; any exception from the registration or
                                    // product queries is caught and logged by type name, so it
                                    // never stops format setup.
                                    if (FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsAvTestMode())
                                    {
                                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("AV Test Mode.", "TCXDINFO");
                                    }

                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Product: " + FrameWork.Versions.CLR.Access.ProductName(), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("XRes: " + x_res.ToString(), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("YRes: " + y_res.ToString(), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Framerate: " + SwitcherProperties.Framerate.ToString(), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Interlaced: " + interlaced.ToString(), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("BroadcastFormat: " + (PAL ? "PAL" : "NTSC"), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Aspect: " + aspect_h.ToString() + "x" + aspect_v.ToString(), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Serial: " + FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().SerialNumber(), "TCXDINFO");
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("HardwareId: " + FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().HardwareId(), "TCXDINFO");

                                }
                                catch (Exception exc)
                                {
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(exc.GetType().ToString() + " Exception when printing TCXDINFO.", "TCXDINFO");
                                }
                            }
                        }
                    }
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Audio Formats Config", "STARTUP");
                foreach (XElement x in el.Elements("audio_format"))
                {
                    foreach (XElement settings_el in x.Elements())
                    {
                        if (settings_el.Name == "settings")
                        {
                            // Audio defaults are 48000 Hz and 4 channels for any attribute that is
                            // absent; the same Convert.ToInt32 exception rule applies to values
                            // that are present.
                            int sample_rate = 48000;
                            int no_channels = 4;

                            if (settings_el.HasAttribute("sample_rate"))
                            {
                                sample_rate = Convert.ToInt32((string)settings_el.Attribute("sample_rate"));
                            }

                            if (settings_el.HasAttribute("no_channels"))
                            {
                                no_channels = Convert.ToInt32((string)settings_el.Attribute("no_channels"));
                            }

                            AudioProperties.SetProperties(sample_rate, no_channels);
                        }
                    }
                }


                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Surface Config", "STARTUP");
                foreach (XElement x in el.Elements("surface_config"))
                {
                    // The all-surfaces flag is recomputed for each surface_config from
                    // /features/advanced_audio_configuration, with a case-sensitive comparison
                    // against "true".
                    SurfaceConfiguration.AreAllSurfacesSupported =
                        FrameWork.Versions.CLR.Access.Setting("/features/advanced_audio_configuration").Equals("true");

                    XElement surfs_el = x?.Element("supported_surfaces");
                    if (surfs_el != null)
                    {
                        // Surface names are collected in document order and passed on; entries
                        // with a missing or empty name attribute are skipped.
                        var supportedSurfaces = new System.Collections.Generic.List<string>();
                        foreach (var prim_el in surfs_el.Elements("surface"))
                        {
                            if (!string.IsNullOrEmpty((string)prim_el.Attribute("name")))
                            {
                                supportedSurfaces.Add((string)prim_el.Attribute("name"));
                            }
                        }
                        SurfaceConfiguration.SetSupportedSurfaces(supportedSurfaces);
                    }

                    // An extra per-user surface list is read only when /features/allow_aged_cses
                    // is exactly "true".
                    if (FrameWork.Versions.CLR.Access.Setting("/features/allow_aged_cses").Equals("true"))
                    {
                        ProductType type = FrameWork.Versions.CLR.Access.ProductType();
                        // The publisher and product folder names depend on whether /product/brand
                        // contains a fixed brand string. For that brand, the product folder is the
                        // ProductType name with its _SW suffix removed, so a type X_SW gives X,
                        // and a type without the suffix gives an empty folder name.
                        var isSelroTo = FrameWork.Versions.CLR.Access.Setting("/product/brand").ToLower().Contains("selroto");
                        var softwareVersion = isSelroTo && type.ToString().EndsWith("_SW") ? type.ToString().Replace("_SW", "") : "";
                        var productname = isSelroTo ? softwareVersion :"IxteZo";
                        var productPublisher = isSelroTo ? "Selroto" : "ZennoNia";

                        // The file is looked up under the user's LOCALAPPDATA folder, joined with
                        // the publisher and product folders and a fixed relative path.
                        string productCS_CfgFilePath =
                            System.IO.Path.Combine(
                                Environment.GetEnvironmentVariable("LOCALAPPDATA"),
                                productPublisher, productname, "Configuration\\Emeritus\\additional_css.xml");
                        if (System.IO.File.Exists(productCS_CfgFilePath))
                        {
                            // XElement.Load throws on malformed XML, and the is { } pattern only
                            // binds the non-null result. The whole element goes to
                            // SupportedAgedSurfaces, and its non-empty surface names go to
                            // SetAdditionalSupportedSurfaces.
                            if (XElement.Load(productCS_CfgFilePath) is { } agedProductSurfaces)
                            {
                                SupportedAgedSurfaces.LoadAgedSurfaces(agedProductSurfaces);

                                var supportedSurfaces = new System.Collections.Generic.List<string>();
                                foreach (var ageProdSurface in agedProductSurfaces.Elements("surface"))
                                {
                                    if (!string.IsNullOrEmpty((string)ageProdSurface.Attribute("name")))
                                    {
                                        supportedSurfaces.Add((string)ageProdSurface.Attribute("name"));
                                    }
                                }
                                SurfaceConfiguration.SetAdditionalSupportedSurfaces(supportedSurfaces);
                                // This break leaves the surface_config loop, so once the extra
                                // file is loaded, any further surface_config elements are not
                                // processed.
                                break;
                            }

                        }

                    }
                }


                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Keyboard Config", "STARTUP");
                // Only the keyboard file name is kept here, and a later keyboard_config with a
                // filename attribute replaces an earlier one.
                foreach (XElement keyboard_config in el.Elements("keyboard_config"))
                {
                    if (keyboard_config.HasAttribute("filename"))
                    {
                        keyboardConfigFilename = (string)keyboard_config.Attribute("filename");
                    }

                    if (keyboard_config.HasAttribute("dir"))
                    {
                        DirectoryProperties.GetShortcutType((string)keyboard_config.Attribute("dir"));
                    }
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Filename Extensions Config", "STARTUP");
                // The extensions, filebrowser and product_surface_config sections each record a
                // file name and a directory kind from GetShortcutType, and later elements
                // overwrite earlier values. The files themselves are searched for only after every
                // section has been read.
                foreach (XElement extensions_config in el.Elements("extensions"))
                {
                    if (extensions_config.HasAttribute("filename"))
                    {
                        extensionsConfigFilename = (string)extensions_config.Attribute("filename");
                    }

                    if (extensions_config.HasAttribute("dir"))
                    {
                        extensionsConfigType = DirectoryProperties.GetShortcutType((string)extensions_config.Attribute("dir"));
                    }
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Filebrowser Config", "STARTUP");
                foreach (XElement fb_cfg in el.Elements("filebrowser"))
                {
                    if (fb_cfg.HasAttribute("filename"))
                    {
                        filebrowserConfigFilename = (string)fb_cfg.Attribute("filename");
                    }

                    if (fb_cfg.HasAttribute("dir"))
                    {
                        filebrowserConfigType = DirectoryProperties.GetShortcutType((string)fb_cfg.Attribute("dir"));
                    }
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Product Surface Config", "STARTUP");
                foreach (XElement product_surface_cfg in el.Elements("product_surface_config"))
                {
                    if (product_surface_cfg.HasAttribute("filename"))
                    {
                        productSurfaceConfigFilename = (string)product_surface_cfg.Attribute("filename");
                    }

                    if (product_surface_cfg.HasAttribute("dir"))
                    {
                        productSurfaceConfigType = DirectoryProperties.GetShortcutType((string)product_surface_cfg.Attribute("dir"));
                    }
                }


                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Shortcuts Config", "STARTUP");
                // Besides its file name and directory kind, the shortcuts section names the UI
                // channels: a ui_input with type exactly "response" sets uiInputResponse, and a
                // ui_output with type exactly "command" sets uiOutputCommand. Both comparisons are
                // case-sensitive, and a matching child without a name sets the value back to null.
                foreach (XElement shortcuts_config in el.Elements("shortcuts_config"))
                {
                    if (shortcuts_config.HasAttribute("filename"))
                    {
                        ShortcutsConfigFilename = (string)shortcuts_config.Attribute("filename");
                    }

                    if (shortcuts_config.HasAttribute("dir"))
                    {
                        shortcutsConfigType = DirectoryProperties.GetShortcutType((string)shortcuts_config.Attribute("dir"));
                    }

                    foreach (XElement shortcut_child in shortcuts_config.Elements())
                    {
                        if (shortcut_child.Name == "ui_input")
                        {
                            bool supply_responses = false;
                            string name = null;
                            if (shortcut_child.HasAttribute("type") && "response".Equals((string)shortcut_child.Attribute("type")))
                            {
                                supply_responses = true;
                            }

                            if (shortcut_child.HasAttribute("name"))
                            {
                                name = (string)shortcut_child.Attribute("name");
                            }

                            if (supply_responses)
                            {
                                uiInputResponse = name;
                            }
                        }

                        if (shortcut_child.Name == "ui_output")
                        {
                            bool supply_cmds = false;
                            string name = null;
                            if (shortcut_child.HasAttribute("type") && "command".Equals((string)shortcut_child.Attribute("type")))
                            {
                                supply_cmds = true;
                            }

                            if (shortcut_child.HasAttribute("name"))
                            {
                                name = (string)shortcut_child.Attribute("name");
                            }
                            
                            if (supply_cmds)
                            {
                                uiOutputCommand = name;
                            }
                        }
                    }
                }

                // Check for 'tee' mappings, detach outputs from the switcher if found
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Tee Mappings Config", "STARTUP");
                // el.Element returns null when tee_mappings is absent, so in that case SetMappings
                // receives null.
                TeeManager.SetMappings(el.Element("tee_mappings"));

                if (!string.IsNullOrEmpty(separateVgaHwnd))
                {
                    Application.Current.Properties["SeparateVGAHwnd"] = separateVgaHwnd.ToString();
                }


                // The file-lookup phase runs for every config message, because the flag is set at
                // the top of this branch.
                if (cfgXmlReceived)
                {
                    bool foundConfig = false;
                    // should find a keyboard config file from the directories shortcutConfig has given us...
                    if (!string.IsNullOrEmpty(ShortcutsConfigFilename) && !string.IsNullOrEmpty(uiInputResponse) && !string.IsNullOrEmpty(uiOutputCommand))
                    {
                        // Shortcuts are set up only when the file name and both channel names are
                        // present. Each candidate path is a directory string joined to the file
                        // name with no separator added, so directory strings must end in one; the
                        // first existing file wins.
                        foreach (string directory in DirectoryProperties.GetDirectories(shortcutsConfigType).Select(dir => dir + ShortcutsConfigFilename))
                        {
                            if (System.IO.File.Exists(directory))
                            {
                                foundConfig = true;
                                // InitShortcuts runs on this thread, and then the shortcut hook
                                // and the delegate manager are created synchronously on the UI
                                // thread, so DelegateManager is set before the product surface
                                // step below reads it.
                                Shortcuts.GetShortcuts().InitShortcuts(uiInputResponse, uiOutputCommand, directory);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Shortcuts.GetShortcuts().AttachToShortcut("virtualinputs_delegate_flags", m_par.HandleVirtualInputDelegateShortcut);
                                    m_par.DelegateManager = XDDelegateManager.InitXDDelegateManager();
                                });
                                // read this file to the UI...
                                XElement ShortcutXElement = XElement.Load(directory);
                                m_par.UpdatePage("shortcuts_config", ShortcutXElement.ToString());
                                break;
                            }
                        }
                    }

                    if (foundConfig)
                    {
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Shortcut Config Found", "STARTUP");
                    }
                    else
                    {
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Shortcuts config not found", "WPF");
                        // When no shortcuts file is found, a modal message box is shown, and this
                        // thread waits for it to be dismissed before going on to the remaining
                        // files.
                        System.Windows.MessageBox.Show("Shortcuts config not found");
                    }

                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Macros Keyboard Config", "STARTUP");
                    if (!string.IsNullOrEmpty(keyboardConfigFilename))
                    {
                        // Only the file name is handed to KeyboardConfiguration; no directory
                        // search is made for it here.
                        KeyboardConfiguration.KeyboardCfgFilename = keyboardConfigFilename;
                    }

                    if (!string.IsNullOrEmpty(extensionsConfigFilename))
                    {
                        // Extension and file-browser configs use the same first-match search over
                        // their directory kind; if no directory holds the file, nothing is parsed
                        // and no message is shown.
                        foreach (string directory in DirectoryProperties.GetDirectories(extensionsConfigType))
                        {
                            string ExtConfigPath = directory + extensionsConfigFilename;
                            if (System.IO.File.Exists(ExtConfigPath))
                            {
                                ExtensionHandler.GetExtensionHandler().ParseExtensionsXML(ExtConfigPath);
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(filebrowserConfigFilename))
                    {
                        foreach (string directory in DirectoryProperties.GetDirectories(filebrowserConfigType))
                        {
                            string fbConfigPath = directory + filebrowserConfigFilename;
                            if (System.IO.File.Exists(fbConfigPath))
                            {
                                FileBrowserHandler.GetFileBrowserHandler().ParseExtensionsXML(fbConfigPath);
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(productSurfaceConfigFilename))
                    {
                        // This step is skipped when the shortcuts step has not created the
                        // DelegateManager.
                        if (m_par.DelegateManager?.ProductSurfaceDelegate is {} vsDelegate)
                        {
                            // Every candidate directory is logged and then passed with the file
                            // name to the delegate's lookup initialisation; whether the file
                            // exists is not checked here.
                            var dirs = DirectoryProperties.GetDirectories(productSurfaceConfigType);
                            foreach (var tmp in dirs)
                            {
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(tmp, "config_files.received");
                            }
                            vsDelegate.InitLookupDictionary(productSurfaceConfigFilename, dirs);

                            // The flex config scan runs only when /surface/uses_nxgencs is "true"
                            // in any case.
                            bool nxGenCS = string.Equals(FrameWork.Versions.CLR.Access.Setting(
                                    "/surface/uses_nxgencs"),
                                    "true",
                                    StringComparison.OrdinalIgnoreCase);
                            if (nxGenCS)
                            {
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                                        string.Format("{0}:{1}", "/surface/uses_nxgencs", nxGenCS.ToString()), "FlexCS");

                                bool foundFlexConfigFilePath = false;
                                foreach (var dir in dirs)
                                {
                                    if (System.IO.Directory.Exists(dir))
                                    {
                                        // Each existing directory is scanned without recursion for
                                        // *config.xml, and only names starting with
                                        // flexdual_config or nxgencs.config are kept.
                                        foreach (var filePath in System.IO.Directory.GetFiles(dir, "*config.xml", System.IO.SearchOption.TopDirectoryOnly))
                                        {
                                            string fileName = System.IO.Path.GetFileName(filePath);
                                            if (fileName != null && 
                                                (fileName.StartsWith("flexdual_config") || fileName.StartsWith("nxgencs.config"))
                                            )
                                            {
                                                // TryAdd keys by file name, so the first directory
                                                // holding a given file keeps it and later duplicates
                                                // are ignored. The bank name list is filled from the
                                                // delegate only while it is null or empty.
                                                if (AbstractFlex.FlexCSesConfigPath.TryAdd(fileName, dir))
                                                {                                      
                                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                                                        string.Format("{0}", "AbstractFlex.FlexConfigFilePath set"), 
                                                        "FlexCS");

                                                    if (AbstractFlex.OutListOfNamesPerBanks == null || AbstractFlex.OutListOfNamesPerBanks.Count == 0)
                                                    {
                                                        AbstractFlex.OutListOfNamesPerBanks = vsDelegate.GetGeminiLookupDictList3("strip1_out", "gemini");
                                                    }

                                                    // Scanning stops once exactly two file names are
                                                    // recorded and both have non-empty directories, for
                                                    // example flexdual_config.xml in one directory and
                                                    // nxgencs.config.xml in another. The break here
                                                    // leaves the file loop, and the flag check below
                                                    // leaves the directory loop.
                                                    if (AbstractFlex.FlexCSesConfigPath.Count == 2 && //at least two of them indenpendently
                                                        AbstractFlex.FlexCSesConfigPath.Values.All(v => !string.IsNullOrEmpty(v)))
                                                    {
                                                        foundFlexConfigFilePath = true;
                                                        break;
                                                    }

                                                }
                                            }
                                        }

                                        if (foundFlexConfigFilePath)
                                        {
                                            break;
                                        }
                                    }

                                }

                            }
                        }
                    }
                }

                // These completion steps run even when the shortcut or other files were not found,
                // so HasFinishedProcessing reads true after any config message that did not throw.
                m_hasFinishedProcessing = true;
                if (OnConfigProcessed != null)
                {
                    OnConfigProcessed(this, EventArgs.Empty);
                }
                // DirectoryProperties is notified only after every OnConfigProcessed handler has
                // returned.
                DirectoryProperties.InvokeDirectoriesSet(this);
            }

        }
    }
}
