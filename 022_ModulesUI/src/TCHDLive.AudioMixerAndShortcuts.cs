/*
 * Part of the main window class that wires the audio mixer into the rest of the UI and handles a
 * set of shortcut, lifecycle and context-menu callbacks. SetUpAudiomixer builds external-output
 * audio source controllers from the active preset's inputs and outputs, and pushes mixer
 * references to the output panel, top bar, LED control and SDI manager. It also hooks every preset
 * input and output so that preview windows' audio slider visuals follow fader and mute changes,
 * and it attaches OnDDRAudioSlider to each DDR input's delay shortcut. The shortcut handlers turn
 * ShortcutEventArgs values into datalink key changes, XML events sent over IP or NDI, HTTP GETs,
 * DDR delays and menu options. Closing works through m_ShuttingDown, which OnApplicationExit sets
 * and OnClosing reads to skip the exit prompt.
 */
using FrameWork.Communication3.CLR;
using Components.UI;
using static FrameWork.Data.AudioMixer.ui_configuration;
using Components.UI.AudioMixer;
using Components.UI.CG;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Components.UI.Shortcuts;
using System.Xml.Linq;
using System.Windows.Input;
using System.Linq;
using Components.UI.DDR;
using Components.UI.Config;
using Components.UI.VideoControls;
using Components.UI.StreamUpdate;
using Components.UI.Ext;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using FrameWork.Versions.CLR;
using System.Net;
using static FrameWork.Data.Switcher.display_settings;
using Framework.UI;
using Framework.UI.Admin;
using Components.UI.Controls;
using Framework.UI.Video;
using Framework.UI.Video.Switcher.DisplaySettings;
using Framework.UI.Graphics;
using FrameWork.Win32Utilities;
using WebSocketSharp;
using System.Xml;
using System.Windows.Threading;
using Framework.Licensing;
using Newtonsoft.Json.Converters;
using System.Data.Common;
using Framework.Publishing;
using System.Timers;
using Microsoft.Win32;
using Components.UI.Macros;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Visibility = System.Windows.Visibility;
using Brushes = System.Windows.Media.Brushes;
using Rectangle = System.Windows.Shapes.Rectangle;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services;
using Components.UI.IsoMonitors;
using static FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types;
using static Framework.UI.Video.Switcher.DisplaySettings.WindowSettings;
using Components.UI.Services.Interfaces.Services;
using System.Threading.Tasks.Sources;
using Components.UI.FileBrowsers;
using System.Runtime.Loader;
using Formatting = Newtonsoft.Json.Formatting;
using System.Windows.Shapes;
using Components.UI.PTZ;
using System.IO.Ports;
using System.Diagnostics.Eventing.Reader;
using System.Net.Http;

using CLR = FrameWork.Versions.CLR;
namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for TCHDLive.xaml
    /// </summary>
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, Components.UI.Services.Interfaces.Entities.IShortcutProvider, ITCHDLiveService, IExtApp, ControlsHelper.IHasSwitcherHwnd
    {
        /// <summary>
        /// Wires the audio mixer to the panels, previews and shortcuts that depend on it;
        /// OutputConfigPanel is written to below without a null check, so it must exist by the time
        /// this runs.
        /// </summary>
        private void SetUpAudiomixer()
        {
            // The hardware config request only opens the output panel when it exists; otherwise
            // the request is ignored.
            AudioMixer.RequestHardwareConfigPopup += (ss, ee) =>
            {
                if (OutputConfigPanel != null)
                {
                    OutputConfigPanel.OpenCenteredOnPrimaryDisplay();
                }
            };

            // The phones controller is only created when the setting is exactly "true", since
            // string.Equals is ordinal and case-sensitive.
            if (CLR.Access.Setting("/audio/uses_mobo_out_as_phones").Equals("true"))
            {
                m_ExternalOutputPhoneController = new ExternalOutputPhoneController(this);
            }

            // if either of these settings are true(the new setting, and the old one(for sound outputs)
            if (CLR.Access.Setting("/features/audio_inputs_out_to_ext").Equals("true") || CLR.Access.Setting("/features/audio_outputs_out_to_ext").Equals("true"))
            {

                // Builds one external-output controller per eligible preset input. Controller ids
                // come from the list's running count, so their order follows the order of Inputs.
                foreach (InputStream tees in AudioMixer.AudioMixerConfig.ActivePreset.Inputs)
                {

                    if (tees.InputType == FrameWork.Data.AudioMixer.ui_configuration.Types.input_type.TEE)
                    {
                        // TEE controllers take the current count as their id and copy the input's
                        // Index as TeeIndex; for example, with an empty list the first TEE gets id
                        // 0.
                        int extOutId = m_ExtOutputAudioSourceControllerList.Count;
                        var newExtMixStreamId = new ExternalOutputSourceController(this,  extOutId, tees.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.audio,false,true, true, tees.Id.ToLower());
                        newExtMixStreamId.TeeIndex = tees.Index;
                        m_ExtOutputAudioSourceControllerList.Add(newExtMixStreamId);
                    }
                    else if(tees.InputType == FrameWork.Data.AudioMixer.ui_configuration.Types.input_type.PROVIDER)
                    {
                        // Provider controllers take count plus one as their id: after one TEE has
                        // been added the count is 1, so the next provider gets id 2. Provider ids
                        // that start with none of the three prefixes below add nothing.
                        int extOutId = m_ExtOutputAudioSourceControllerList.Count + 1;
                        if (tees.Id.StartsWith("sound", StringComparison.OrdinalIgnoreCase))
                            m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, extOutId, tees.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.audio, false, true, true, tees.Id.ToLower()));
                        else if (tees.Id.StartsWith("effects", StringComparison.OrdinalIgnoreCase))
                            m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, extOutId, tees.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.audio, false, true, true, tees.Id.ToLower()));
                        else if (tees.Id.StartsWith("ddr", StringComparison.OrdinalIgnoreCase))
                        {
                            // For DDR providers the "ddr" prefix is stripped. When the remainder
                            // parses as an integer n, TeeIndex becomes n - 1; ids whose remainder
                            // does not parse get no controller.
                            var removeddr = ControlsHelper.RemoveStrFromBeginning(tees.Id.ToLower(), "ddr");
                            var intDdrNum = 0;
                            if (int.TryParse(removeddr, out intDdrNum))
                            {
                                intDdrNum--;

                                var newExtMixStreamId = new ExternalOutputSourceController(this, extOutId, tees.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.audio, false, true, true, tees.Id.ToLower());
                                newExtMixStreamId.TeeIndex = intDdrNum;
                                m_ExtOutputAudioSourceControllerList.Add(newExtMixStreamId);
                            }
                        }
                    }
                }

                // Output streams are added only under the output setting, after all input
                // controllers, each with count plus one as its id.
                if (CLR.Access.Setting("/features/audio_outputs_out_to_ext").Equals("true"))
                {
                    
                    foreach (OutputStream ou in AudioMixer.AudioMixerConfig.ActivePreset.Outputs)
                    {
                        int extOutId = m_ExtOutputAudioSourceControllerList.Count + 1;
                        m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, extOutId, ou.Id.ToLower(), ExternalOutputSourceController.ExtOutModelType.audio, false, true, true, ou.Id.ToLower()));
                    }
                    
                }

                // Runs once, after the full controller list has been built.
                HandleExtOutputAudioSourceChanges(); //must be called on changes as well
            }

            // Re-pushes every input display name to the output panel by position whenever the
            // mixer reports a name change.
            AudioMixer.DisplayNamesChanged += (ss, ee) =>
            {
                for (int i = 0; i < AudioMixer.InputNames.Count(); i++)
                {
                    OutputConfigPanel.SetAudioInputName(i, AudioMixer.InputNames[i]);
                }
            };

            // Initial push, so the panel shows the current names before any change event fires.
            for (int i = 0; i < AudioMixer.InputNames.Count(); i++)
            {
                OutputConfigPanel.SetAudioInputName(i, AudioMixer.InputNames[i]);
            }

            m_LowerTabPane.AudioMixer = AudioMixer;
            AudioMixer.TeeManager = m_TeeConfig.MainTeeMgr;

            // The engine's network output clones, which the panel's network rows label.
            OutputConfigPanel.NetoutOutputClones = NetoutOutputClones;
            OutputConfigPanel.AudioOutputMgr = AudioMixer;
            OutputConfigPanel.AudioMixer = AudioMixer; //MIGHT NEED FOR CLR: USED FOR DB OFFSET BEING REMEMBERED ON THE ROUTING CHANGER
            // Runs before processAutoPlay is read further down.
            CreateProcessAutoPlayIfNecessary();
            // Checks TopBarControl but assigns through ZennoNiaTopBar, so both names must refer to
            // the same record config for the check to guard the writes.
            if (TopBarControl.RecordConfig != null)
            {
                ZennoNiaTopBar.RecordConfig.AudioMixer = AudioMixer;
                ZennoNiaTopBar.RecordConfig.OutputConfigPanel = OutputConfigPanel;
            }
            if (TopBarControl.StreamingButton != null)
            {
                TopBarControl.StreamingButton.AudioMixer = AudioMixer;
            }
            TopBarControl.Audiomixer = AudioMixer;




            // The autoplay flag is stored inverted: the option being on means the Disabled flag is
            // false.
            processAutoPlay.IsOptionEnableAutoplayOutOnMEsDisabled = !TopBarControl.GetOption(MenuOption.EnableMeAutoplayOut);


            if (m_LEDControl != null)
            {
                m_LEDControl.AudioMixer = AudioMixer;
            }

            Switcher.TheColumnList.CountOfType(ColumnType.SDI_INPUT);

            // The SDI audio manager is sized from the count of SDI input columns.
            int numberOfSDIInputs = m_Columns.CountOfType(ColumnType.SDI_INPUT);
            SDIAudioManager sdiManager = new SDIAudioManager(numberOfSDIInputs);
            sdiManager.AudioMixer = AudioMixer;

            // Each active input gets a change handler that refreshes the slider visual of every
            // preview fed by that input.
            foreach (var input in m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs)
            {
                input.InputChanged += (sender, args) =>
                { //for all inputs
                    // Only fader and mute changes move the slider; other change types are ignored.
                    if (args.Type == AudioConfigChangedEventArgs.ChangedType.Fader || args.Type == AudioConfigChangedEventArgs.ChangedType.Mute)
                    {
                        foreach (var prev in m_PreviewRECTS)
                        {
                            if (prev.VideoSource != null)
                            {
                                // These source types are input-side: the preview's AudioRowNum is
                                // compared directly with the input's Index.
                                if (prev.VideoSource.AudioType == audio_source_enum.SDI ||
                                    prev.VideoSource.AudioType == audio_source_enum.UPSTREAM ||
                                    prev.VideoSource.AudioType == audio_source_enum.EXTERNAL ||
                                    prev.VideoSource.AudioType == audio_source_enum.IPServerSource ||
                                    prev.VideoSource.AudioType == audio_source_enum.Sound
                                )
                                {
                                    if (prev.VideoSource.AudioRowNum == input.Index)
                                    {
                                        prev.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(input.FaderLevelDb);
                                    }
                                }
                            }
                        }
                    }
                };
                // Lower-casing the id means a DDR input's delay shortcut is named after its
                // lower-cased id plus "_audio_delay". OnDDRAudioSlider receives it.
                if (input.Id.ToLower().StartsWith("ddr"))
                {
                    Shortcuts.GetShortcuts().AttachToShortcut(input.Id.ToLower() + "_audio_delay", OnDDRAudioSlider);
                }
            }

            // Output changes are matched differently: each preview's row is resolved to a logical
            // output id first.
            foreach (var output in m_AudioMixer.AudioMixerConfig.ActivePreset.Outputs)
            {
                output.OutputChanged += (sender, args) =>
                {
                    if (args.Type == AudioConfigChangedEventArgs.ChangedType.Fader || args.Type == AudioConfigChangedEventArgs.ChangedType.Mute)
                    {
                        foreach (var prev in m_PreviewRECTS)
                        {
                            // As in the input handler, previews without a source are skipped.
                            if (prev.VideoSource == null)
                            {
                                continue;
                            }
                            // These source types are output-side. Their AudioRowNum goes through
                            // GetLogicalOutput, which may yield either an output id or an input
                            // id.
                            if (prev.VideoSource.AudioType == audio_source_enum.SoundBus ||
                                prev.VideoSource.AudioType == audio_source_enum.SDI_FIRSTPARTY ||
                                prev.VideoSource.AudioType == audio_source_enum.SDIMIXEDOUT ||
                                prev.VideoSource.AudioType == audio_source_enum.MobileRemoteOutSource ||
                                prev.VideoSource.AudioType == audio_source_enum.AuxOut ||
                                prev.VideoSource.AudioType == audio_source_enum.DDR)
                            {
                                var outputId = m_AudioMixer.GetLogicalOutput(prev.VideoSource.AudioRowNum);
                                var matchedEntity = m_AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == outputId).FirstOrDefault();
                                // The output is matched by id, and its Index must also equal the
                                // index in the event, so only the stream that actually changed
                                // updates the preview.
                                if (matchedEntity != null && matchedEntity.Index == args.Index)
                                {
                                    prev.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(matchedEntity.FaderLevelDb);
                                }
                                else
                                {
                                    // When no output matches, the logical id is tried against the
                                    // inputs, with the same Index check against the event.
                                    var testInputEntity = m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == outputId).FirstOrDefault();
                                    if (testInputEntity != null && testInputEntity.Index == args.Index)
                                    {
                                        prev.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(testInputEntity.FaderLevelDb);
                                    }
                                }
                            }
                        }
                    }
                };
            }

            // Initial sync of every preview's slider to the current fader levels, so sliders are
            // correct before any change event arrives.
            foreach (OpenGLPreview prev in m_PreviewRECTS)
            {
                // Receives the count of active inputs, which sets SupportsAudioSlider for the
                // preview before it is read below.
                prev.UpdateSupportsAudioSlider(m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Count());
                if (prev.VideoSource.WindowSettings.SupportsAudioSlider == WindowSettings.AudioSliderType.INPUT)
                {
                    // INPUT sliders index Inputs by position with AudioRowNum, not by the Index
                    // property used in the change handler.
                    prev.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs[prev.VideoSource.AudioRowNum].FaderLevelDb);
                }
                else if (prev.VideoSource.WindowSettings.SupportsAudioSlider == WindowSettings.AudioSliderType.OUTPUT)
                {
                    // OUTPUT sliders use the same lookup as the output change handler, but with no
                    // event index to compare against: output by id first, then input.
                    var outputId = m_AudioMixer.GetLogicalOutput(prev.VideoSource.AudioRowNum);
                    var matchedEntity = m_AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == outputId).FirstOrDefault();
                    if (matchedEntity != null)
                    {
                        prev.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(matchedEntity.FaderLevelDb);
                    }
                    else
                    {
                        var testInputEntity = m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == outputId).FirstOrDefault();
                        if (testInputEntity != null)
                        {
                            prev.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(testInputEntity.FaderLevelDb);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles every DDR's audio-delay shortcut and forwards the delay to each DDR whose
        /// shortcut prefix starts the shortcut's name.
        /// </summary>
        private void OnDDRAudioSlider(object sender, ShortcutEventArgs e)
        {
            var val = e.Value;
            // Only double values are acted on; any other value type leaves every DDR unchanged.
            if (val is double)
            {
                double vd = (double)val; //delay
                // With no lower tab pane or DDR list the list is empty, so nothing is sent.
                var list = m_LowerTabPane == null || m_LowerTabPane.DdrList == null ? new List<DDR>() : m_LowerTabPane.DdrList.Select(x => x.Ddr).ToList();


                foreach (DDR ddr in list)
                {
                    if (ddr.Model != null && e != null && ddr.Model != null && e.ShortcutName.StartsWith(ddr.Model.ShortcutPrefix))
                    {
                        val = e.Value;
                        if (val is double)
                        {
                            var arg = (double)val;
                            // Sends the delay to the DDR, then records it as the shortcut's state
                            // so later GetState calls see the new value.
                            ddr.Model.NLESendAudioDelay(arg);
                            Shortcuts.GetShortcuts().SetState(e.ShortcutName, val);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a context menu may open. Elements with their own menu always open it;
        /// DDR areas with no menu suppress it over the tab background and the clip player, except
        /// over a timecode display.
        /// </summary>
        private void lti_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (e.Source is not FrameworkElement framework)
            {
                return;
            }
            if (framework.ContextMenu != null)
            {
                // The menu is made visible and Handled stays false, so WPF goes on to open it.
                framework.ContextMenu.Visibility = Visibility.Visible;
                e.Handled = false;
            }
            else
            {
                // Opens coming from inside a ScrollViewer are left to default handling.
                if (e.Source is DDR && e.OriginalSource is not ScrollViewer)
                {
                    ControlsHelper.FindSpecificParentIncludingSelfAndDoAction<Border>((FrameworkElement)e.OriginalSource, delegate (Border border)
                    {
                        // Setting Handled on ContextMenuOpening stops the menu from opening over
                        // the named tab background border.
                        if (border.Name.Equals("Tab_Background_Copy"))
                        {
                            e.Handled = true;
                        }
                    });
                    if (!e.Handled)
                    {
                        // Inside the clip player grid the menu is suppressed as well.
                        ControlsHelper.FindSpecificParentOrTemplatedParentByNameAndDoAction((FrameworkElement)e.OriginalSource, "Clip_Player", delegate (Grid grid)
                        {
                            e.Handled = true;
                        });
                        if (e.Handled)
                        {
                            // A timecode display under the clip player re-allows the menu by
                            // clearing Handled, so this check has to run after the clip player
                            // check.
                            ControlsHelper.FindSpecificParentAndDoAction((DependencyObject)(FrameworkElement)e.OriginalSource, delegate (TimeCodeDisplay nada)
                            {
                                e.Handled = false;
                            });
                        }
                    }
                }
            }
        }



        private void Master_Audio_Knob_ValueChanged(object sender, RangeAnimatorChangedEventArgs e)
        {
            // Passes the knob's new value straight to the mixer master volume.
            AudioMixer.SetMasterVolume(e.NewValue);
        }
        private void MonitorsPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ProcessMonitorsSizeChange();
        }


        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // The flag is set through a Normal-priority dispatcher call, so it only takes effect
            // once the UI thread processes that call; OnClosing then lets the window close without
            // prompting.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(delegate ()
                {
                    m_ShuttingDown = true;
                }
                ));
        }

        private void OnClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing order: skip everything if shutting down, otherwise ask the top bar, then show
        /// the exit dialog when a primary display mode exists. The window then either exits or the
        /// pending launch process is dropped.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (m_ShuttingDown)
            {
                e.Cancel = false;
                return;
            }
            // The display mode is read before RequestExit, and the dialog is shown only when one
            // was found.
            DisplayMode prCacheMode = null;
            if (DisplayManager.PrimaryDisplay != null)
            {
                prCacheMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
            }
            // A refusal from the top bar cancels the close before any dialog is shown.
            if (!ZennoNiaTopBar.RequestExit())
            {
                e.Cancel = true;
                return;
            }
            if (prCacheMode != null)
            {
                ExitDialog f = new ExitDialog();
                f.DialogTitle = CLR.Access.Setting("/product/verbose_name");

                // The switcher preview window handle is passed to the dialog opener together with
                // this window.
                nint _previewHwnd = (nint)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;

                // Any dialog result other than true, including null from a dismissed dialog,
                // cancels the close.
                e.Cancel = DialogModel.OpenDialog(f, this, ClickAwayMode.Off, null, false, _previewHwnd, true).DialogResult != true;

            }
            if (!e.Cancel)
            {
                ForceLiveExit();
            }
            else
            {
                // On cancel, any process queued to launch on exit is cleared, so a later close
                // does not launch it.
                m_ProcessToLaunchOnExit = null;
            }
        }

        /// <summary>
        /// Refreshes the panel's physical outputs on request and logs either the send or the
        /// missing panel under the "AUXoutUI" tag.
        /// </summary>
        private void OnHWOutRefreshRequested(object sender, EventArgs e)
        {
            if (OutputConfigPanel != null)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(" OnHWOutRefreshRequested: sending", "AUXoutUI");
                OutputConfigPanel.UpdatePhysicalOutputs();
            }
            else
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(" OnHWOutRefreshRequested: null detected!", "AUXoutUI");
            }
        }

        /// <summary>
        /// When the tabs-follow option is on and the switcher is loaded, opens the tab that matches
        /// a media delegate change.
        /// </summary>
        private void OnMediaDelegateChanged(object sender, FeedbackEventArgs e)
        {
            if (!TopBarControl.MenuController.GetOption(MenuOption.TabsFollowAllDelegates))
            {
                return;
            }
            if (!(e.Value is string))
            {
                return;
            }

            if( m_SwitcherLoaded == false) { return; }


            // Only the text before the first '|' names the source; for example "ddr1|x" gives
            // "ddr1".
            string f = ((string)e.Value).Split('|').First<string>();
            int columnNumber = m_Columns.GetColumnNumber(f);
            // "sound" opens the sound tab. The column lookup still runs, so a name that is also a
            // column opens both tabs.
            if (f.ToLower() == "sound")
            {
                OpenTabWithName("SoundTab");
            }
            // A negative column number means no input tab is opened.
            if (columnNumber >= 0)
            {
                OpenTabForInputNumber(columnNumber);
            }
        }

        public void OnPreviewLoaded(object sender, EventArgs e)
        {
            // The sender must be an OpenGLPreview; only visible previews are attached to OpenGL.
            OpenGLPreview previewRect = (OpenGLPreview)sender;
            if (previewRect.Visibility == Visibility.Visible)
            {
                AttachPreviewToOpenGL(previewRect);
            }
        }

        private void OnSurfaceConnected(object sender, ShortcutEventArgs e)
        {
            // A connected surface name that appears in the aged list, compared case-insensitively,
            // raises one critical notification and a log line. The loop stops at the first match.
            string strValue = e.Value as string;
            if (strValue != null)
            {
                NotificationSystem sys = NotificationSystem.Instance;
                foreach (var aBadInput in SupportedAgedSurfaces.GetListOfAgedSupportedSurfaces())
                {
                    if (string.Equals(strValue, aBadInput, StringComparison.OrdinalIgnoreCase))
                    {
                        var readableName = SurfaceLookupTable.GetHumanReadable(strValue);
                        var msg = $"Surface: {readableName} NON-SUPPORTED.";
                        sys.AddMessage(msg, PriorityLevel.CRITICAL, false, false);
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(msg, "SURFACE");
                        break;
                    }
                }

            }
            // Runs whatever the value is, so the tabs-follow option becomes available even for
            // unsupported surfaces.
            HandleSurfaceConnected(e.Value as string);
        }

        private void OnSurfaceDisconnected(object sender, ShortcutEventArgs e)
        {
            HandleSurfaceDisconnected(e.Value as string);
        }

        private void OnToggleTallyWatermark(object sender, ShortcutEventArgs e)
        {
            // The value is unboxed as bool, so the shortcut must carry a bool.
            ZennoNiaTopBar.MenuController.SetOption(MenuOption.TallyWatermarkSwitching, (bool)e.Value);
        }

        /// <summary>
        /// Logs the verbose product name, build number and session tag under the "VERS" tag.
        /// </summary>
        private void LogVersion()
        {
            string verboseProductNamess = CLR.Access.Setting("/product/verbose_name");
            string versionIDs = CLR.Access.Setting("/product/version_id");
            string VWs = String.Empty;
            VWs = SessionHandler.GetSessionHandler().GetSessionTag();

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(verboseProductNamess + " Build:  " + Framework.UI.Admin.BuildNumber.GetBuildNumber() + " " + VWs, "VERS");
        }


        private void OnDisplayVersion(object sender, ShortcutEventArgs e)
        {
            string verboseProduct = FrameWork.Versions.CLR.Access.Setting("/product/verbose_name");
            string VersionS = FrameWork.Versions.CLR.Access.Setting("/product/version_id");
            string VCS = String.Empty;
            VCS = SessionHandler.GetSessionHandler().GetSessionTag();

            // The shown text is the name, then "Build:", then version_id, a hyphen and the build
            // number, with the session tag on a new line.
            NotificationSystem.Instance.AddMessage(verboseProduct + " Build:  " + FrameWork.Versions.CLR.Access.Setting("/product/version_id") + "-" + BuildNumber.GetBuildNumber() + "\n" + VCS, PriorityLevel.HIGH, false, false);
        }

        private void OnDisplayHardwareVersion(object sender, ShortcutEventArgs e)
        {
            NotificationSystem.Instance.AddMessage(Framework.UI.Video.ZennoNiaProductInfo.VersionInfo, PriorityLevel.HIGH, false, false);
        }

        /// <summary>
        /// Sets a datalink key from the "datalink_key" and "datalink_value" arguments; it differs
        /// from ProcessDataLinkSetShortcut only in these argument names.
        /// </summary>
        private void ProcessSetDataLinkShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            string key = string.Empty;
            string val = string.Empty;
            if (e.HasValue("datalink_key"))
            {
                key = (string)e.GetValue("datalink_key");
            }
            // Strips every leading and every trailing '%', so "%name%" and "%%name%%" both become
            // "name".
            key = key.TrimStart('%');
            key = key.TrimEnd('%');

            if (e.HasValue("datalink_value"))
            {
                val = (string)e.GetValue("datalink_value");
            }

            // A missing or empty key does nothing; a null value is stored as an empty string.
            if (!string.IsNullOrEmpty(key))
            {
                m_TCHDCommand.DataLinkState.SetKey(key, val ?? "");
            }
        }


        /// <summary>
        /// Same as ProcessSetDataLinkShortcut, but it reads the "key" and "value" arguments.
        /// </summary>
        private void ProcessDataLinkSetShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            string key = string.Empty;
            string val = string.Empty;
            if (e.HasValue("key"))
            {
                key = (string)e.GetValue("key");
            }
            key = key.TrimStart('%');
            key = key.TrimEnd('%');

            if (e.HasValue("value"))
            {
                val = (string)e.GetValue("value");
            }

            if (!string.IsNullOrEmpty(key))
            {
                m_TCHDCommand.DataLinkState.SetKey(key, val ?? "");
            }
        }

        /// <summary>
        /// Removes a datalink key given as the shortcut value; the value must be a string or null
        /// for the cast.
        /// </summary>
        private void ProcessRemoveDataLinkKeyShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            string key = string.Empty;
            if (e.Value != null)
            {
                key = (string)e.Value;
            }
            key = key.TrimStart('%');
            key = key.TrimEnd('%');


            // A null value or an all-'%' key leaves the datalink state unchanged.
            if (!string.IsNullOrEmpty(key))
            {
                m_TCHDCommand.DataLinkState.RemoveKey(key);
            }
        }



        /// <summary>
        /// send over IP a string "event" of XML and attributes/datalink key values generated client side.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessExtShortcut(object sender, ShortcutEventArgs e)
        {
            // The type check is exact, so a class derived from Dictionary<string, object> is not
            // accepted.
            if (e.Value != null &&
                (e.Value.GetType() == typeof(Dictionary<string, object>)))
            {
                // Create an XML element with a tag name of your choosing
                XElement xEle = null;
                try
                {
                    // Each non-empty dictionary key becomes an attribute of the element. A key
                    // that is not a valid XML name throws while building it, which the catch below
                    // reports before returning.
                    xEle = new XElement("ixtezo_ext");

                    foreach (var item in (Dictionary<string, object>)e.Value)
                    {
                        if (!string.IsNullOrEmpty(item.Key))
                        {
                            xEle.SetAttributeValue(item.Key, item.Value);
                        }
                    }
                }
                catch
                {
                    NotificationSystem.Instance.AddMessage("XML attributes and macro keys must start with a letter.", PriorityLevel.CRITICAL, false, false);
                    return;
                }

                // Shortcut names starting with "net" are sent over NDI to a list of switcher
                // inputs; all other names go through Xml.Send.
                if (e.ShortcutName.ToLower().StartsWith("net"))
                {
                    var arr = new List<int>();

                    // "netpvw" targets every IP-source column currently on preview that has a
                    // switcher input number.
                    if (string.Equals(e.ShortcutName, "netpvw", StringComparison.OrdinalIgnoreCase))
                    {
                        //preview windows send to all previews.
                        foreach (var col in m_Columns.Where(col => col.IsIPSource))
                        {
                            if (m_inputsOnPreview.Contains(col.ColumnIndex))
                            {
                                if (col.SwitcherInputNumber.HasValue)
                                {
                                    arr.Add(col.SwitcherInputNumber.Value);
                                }
                            }
                        }
                    }
                    else
                    {//actual command NET1.
                        int inputVal = -1;
                        // Names like "net3" become "3", then input 3, then index 2. A name that
                        // does not parse leaves the value 0 from TryParse, so the target list
                        // stays empty.
                        int.TryParse(e.ShortcutName.ToLower().Replace("net", ""), out inputVal);

                        if (inputVal > 0)
                        {
                            arr.Add(inputVal - 1);
                        }
                    }

                    _TcModel.SendCommandNDI(xEle.ToString(), arr.ToArray());

                }
                else
                {
                    using (Xml xml = new Xml(xEle.ToString()))
                    {
                        if (string.Equals(e.ShortcutName, "ext", StringComparison.OrdinalIgnoreCase))
                        {
                            // The interpolation turns {0} into the literal 0, so the destinations
                            // are "tcpip|0:command" and "macroext|0:command".
                            xml.Send("tcpip|" + $"{0}:" + "command");
                            xml.Send("macroext|" + $"{0}:" + "command");
                        }
                        else
                        {
                            // "gpi" sends to the gpi destination; any other name that does not
                            // start with "net" builds the XML but sends nothing.
                            if (string.Equals(e.ShortcutName, "gpi", StringComparison.OrdinalIgnoreCase))
                            {
                                xml.Send("gpi|" + $"{0}:" + "command");
                            }
                        }
                    }
                }
            }
        }

        private void ProcessHttpRequestShortcut(object sender, ShortcutEventArgs e)
        {
            // Runs on the thread pool so a slow or failing URL does not block the UI thread. The
            // response body is discarded and failures are only logged.
            Task.Run(() =>
            {
                if (e.Value is string)
                {
                    using (var client = new WebClient())
                    {
                        try
                        {
                            client.DownloadString((string)e.Value);
                        }
                        catch (Exception ex)
                        {
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("HTTP Request Exception: " + ex.Message.ToString(), "HTTP");
                        }
                    }
                }
            });
        }

        private void HandleSurfaceConnected(string surfaceName)
        {
            // Connecting a surface makes the tabs-follow-delegates option available; disconnecting
            // makes it unavailable again.
            TopBarControl.MenuController.SetIsOptionAvailable(MenuOption.TabsFollowAllDelegates, true);
        }

        private void HandleSurfaceDisconnected(string surfaceName)
        {
            TopBarControl.MenuController.SetIsOptionAvailable(MenuOption.TabsFollowAllDelegates, false);
        }



        private void OnSaveForExit(object sender, EventArgs e)
        {
            if (m_Editor != null)
            {
                m_Editor.Close();
            }

            // Removes display windows from last to first, so each removal index stays valid, then
            // resets HwndToUse to 0.
            while (_TcModel.DisplaySettings.Windows.Count > 0)
            {
                _TcModel.DisplaySettings.RemoveFromList(_TcModel.DisplaySettings.Windows.Count - 1, nameof(_TcModel.DisplaySettings.Windows));
            }
            _TcModel.DisplaySettings.HwndToUse = 0;
        }

        private void OnMePreviewToggle(object sender, ShortcutEventArgs e)
        {
            // A string value is parsed with bool.TryParse, and unparseable text gives false; a
            // bool value is taken as is.
            bool isPreviewOn = false;
            if (e.Value is string)
            {
                _ = bool.TryParse((string)e.Value, out isPreviewOn);
            }
            else if (e.Value is bool)
            {
                isPreviewOn = (bool)e.Value;
            }
            // For the "external" sender, when the current preview state is a bool, the incoming
            // value is ignored and that state is inverted, so it acts as a toggle.
            if (e.SenderName != null && e.SenderName.ToLower() == "external")
            {
                if (Shortcuts.GetShortcuts().GetState("virtualinputs_me_preview_current") is bool)
                {
                    isPreviewOn = !(bool)Shortcuts.GetShortcuts().GetState("virtualinputs_me_preview_current");
                }
            }

            // The resulting flag is written to the TabsFollowAllDelegates menu option.
            TopBarControl.MenuController.SetOption(MenuOption.TabsFollowAllDelegates, isPreviewOn);


        }



    }
}
