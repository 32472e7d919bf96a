/*
 * Startup and preview wiring for the main switcher window. InitFC3Servers points directory
 * shortcuts at ProgramData and launcher-supplied paths, then creates the command and response
 * servers. OnContentRendered runs once after the first render: it signals a named system event,
 * re-shares folders on a background task, and binds DDR decks and timecode displays into each
 * workspace. AfterCompletelyLoaded sets m_completelyLoaded, which ProcessMonitorsSizeChange waits
 * for, then restores workspaces, starts the page-update thread and hooks the audio mixer.
 * AttachPreviewToOpenGL pairs each OpenGL preview with a display-settings window entry and keeps
 * its audio slider and the mixer faders in step in both directions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.CG;
using Components.UI.DDR;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.AudioMixer;
using Components.UI.Ext;
using Components.UI.VideoControls;
using Components.UI.VideoControls.AppDesktop;
using Components.UI.Services;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Graphics;
using Modules.UI.Common;
using Framework.UI.Admin;
using Framework.UI.Video;
using Components.UI.PTZ.Models;
using Components.UI.Switcher;
using Components.UI;
using Components.UI.RemoteStreaming;
using static FrameWork.Data.Launcher.configuration;
using static FrameWork.Data.Launcher.configuration.Types;
using FrameWork.Win32Utilities;
using Processing.Ndi;
using FrameWork.Versions.CLR;
using VizEngineNotificationServer = Components.UI.Ext.GalvavikEngineNotificationServer;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for TCHDLive.xaml
    /// </summary>
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService, IExtApp, ControlsHelper.IHasSwitcherHwnd
    {
        #region Methods

        /// <summary>
        /// Preview i in m_PreviewRECTS is paired with DisplaySettings.Windows[i]. For example, when
        /// a third preview is attached, Count becomes 3, Windows is padded to at least 3 entries,
        /// and the control gets Windows[2].
        /// </summary>
        public void AttachPreviewToOpenGL(OpenGLPreview prevControl)
        {
            prevControl.Crosspoints = _CrosspointModel;
            // This assignment and the crosspoint model run on every call, including repeat calls
            // for a control that is already attached.
            _TcModel.DisplaySettings.HwndToUse = new WindowInteropHelper(Application.Current.MainWindow).Handle.ToInt64();
            // The Contains guard makes a repeat call for the same control skip all pairing and
            // event wiring, so each preview's handlers are added once.
            if (!m_PreviewRECTS.Contains(prevControl))
            {
                m_PreviewRECTS.Add(prevControl);
                // Adds default entries until there is one per attached preview. A Windows list
                // that is already longer is left as it is.
                while (_TcModel.DisplaySettings.Windows.Count < m_PreviewRECTS.Count)
                {
                    _TcModel.DisplaySettings.AddDefaultItemToList("Windows");
                }
                // Count - 1 is the index of the control just added, which keeps the
                // preview-to-window pairing positional.
                prevControl.VideoSource = _TcModel.DisplaySettings.Windows[m_PreviewRECTS.Count - 1];
                // Every attached preview re-runs its video selection, not only the new one.
                for (int i = 0; i < m_PreviewRECTS.Count; i++)
                {
                    m_PreviewRECTS[i].HandleVideoSelection();
                }
                // When the preview's audio row changes, the slider display is refreshed from the
                // mixer. BeginInvoke queues that refresh on the application dispatcher, so the
                // handler returns before the slider is updated.
                prevControl.VideoSource.AudioRowNumChanged += delegate
                {
                    if (m_AudioMixer != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke((Action)delegate
                        {
                            // Previews that are not placed on a display are left untouched.
                            if (prevControl.ParentDisplay != null)
                            {
                                switch (prevControl.VideoSource.WindowSettings.SupportsAudioSlider)
                                {
                                    // For a video-input slider, AudioRowNum is used directly as an
                                    // index into the active preset's Inputs, so it must be a valid
                                    // index there.
                                    case Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.VideoInput:
                                        prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs[prevControl.VideoSource.AudioRowNum].FaderLevelDb);
                                        break;
                                    // For a destination or bus slider, the row is mapped to a
                                    // logical output id. That id is looked up first among Outputs
                                    // and then among Inputs. If neither list has it, the slider
                                    // display keeps its current value.
                                    case Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.DestinationOrBus:
                                        var outputId = m_AudioMixer.GetLogicalOutput(prevControl.VideoSource.AudioRowNum);

                                        var foundOutput = m_AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == outputId).FirstOrDefault();

                                        if (foundOutput != null)
                                        {
                                            prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(foundOutput.FaderLevelDb);
                                        }
                                        else
                                        {
                                            var foundInput = m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == outputId).FirstOrDefault();

                                            if (foundInput != null)
                                            {
                                                prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(foundInput.FaderLevelDb);
                                            }
                                        }

                                        break;

                                    default:
                                        break;
                                }
                            }
                        });
                    }
                };
                // Initial sync when the preview is attached. It uses the same lookups as the
                // row-change handler above, but runs at once on the calling thread instead of
                // through the dispatcher.
                if (m_AudioMixer != null)
                {
                    // The slider type is recalculated from the input count before the switch below
                    // reads SupportsAudioSlider.
                    prevControl.UpdateSupportsAudioSlider(m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Count());
                    switch (prevControl.VideoSource.WindowSettings.SupportsAudioSlider)
                    {
                        case Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.VideoInput:
                            prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs[prevControl.VideoSource.AudioRowNum].FaderLevelDb);
                            break;
                        case Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.DestinationOrBus:
                            var logicalOutputId = m_AudioMixer.GetLogicalOutput(prevControl.VideoSource.AudioRowNum);

                            var currentOutput = m_AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == logicalOutputId).FirstOrDefault();

                            if (currentOutput != null)
                            {
                                prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(currentOutput.FaderLevelDb);
                            }
                            else
                            {
                                var currentInput = m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == logicalOutputId).FirstOrDefault();

                                if (currentInput != null)
                                {
                                    prevControl.VideoSource.WindowSettings.UpdateAudioSliderDbVisual(currentInput.FaderLevelDb);
                                }
                            }

                            break;

                        default:
                            break;
                    }
                }
                // The reverse direction: moving the preview's slider writes its dB value into the
                // matching mixer fader.
                prevControl.VideoSource.WindowSettings.AudioSliderDbChanged += delegate
                {
                    // This path also checks that the config and the active preset are present,
                    // while the other two paths check only m_AudioMixer.
                    if (m_AudioMixer != null && m_AudioMixer.AudioMixerConfig != null && m_AudioMixer.AudioMixerConfig.ActivePreset != null)
                    {
                        switch (prevControl.VideoSource.WindowSettings.SupportsAudioSlider)
                        {
                            case Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.VideoInput:
                                m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs[prevControl.VideoSource.AudioRowNum].FaderLevelDb = prevControl.VideoSource.WindowSettings.AudioSliderDbVisual;
                                break;
                            case Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.DestinationOrBus:
                                // A preset with no outputs but at least one input routes the
                                // slider to MasterContainer. For example, Outputs.Count 0 and
                                // Inputs.Count 4 sets the master level.
                                if (m_AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Count == 0 && m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Count > 0)
                                {
                                    var foundInput = m_AudioMixer.AudioMixerConfig.ActivePreset.MasterContainer;
                                    if (foundInput != null)
                                    {
                                        foundInput.FaderLevelDb = prevControl.VideoSource.WindowSettings.AudioSliderDbVisual;
                                    }
                                }
                                else
                                {
                                    // Otherwise the slider uses the same output-then-input lookup
                                    // by logical output id. If no match is found, the move is
                                    // dropped.
                                    var outputId = m_AudioMixer.GetLogicalOutput(prevControl.VideoSource.AudioRowNum);

                                    var foundOutput = m_AudioMixer.AudioMixerConfig.ActivePreset.Outputs.Where(outp => outp.Id == outputId).FirstOrDefault();

                                    if (foundOutput != null)
                                    {
                                        foundOutput.FaderLevelDb = prevControl.VideoSource.WindowSettings.AudioSliderDbVisual;
                                    }
                                    else
                                    {
                                        var foundInput = m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Where(inp => inp.Id == outputId).FirstOrDefault();

                                        if (foundInput != null)
                                        {
                                            foundInput.FaderLevelDb = prevControl.VideoSource.WindowSettings.AudioSliderDbVisual;
                                        }
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                };
                // The position of the preview's display in AttachedDisplays is stored as the
                // procamp number of the window entry paired with this preview.
                var iWin = DisplayManager.AttachedDisplays.IndexOf(prevControl.ParentDisplay);
                _TcModel.DisplaySettings.Windows[m_PreviewRECTS.Count - 1].WindowProcampNumber = iWin;
                // When the output rows do not exist yet, the re-call is deferred to RowsCreated.
                // The re-call finds the control already in m_PreviewRECTS, so it only reapplies
                // the crosspoint model and HwndToUse.
                if (OutputConfigPanel != null)
                {
                    if (OutputConfigPanel.Rows == null)
                    {
                        OutputConfigPanel.RowsCreated += delegate
                        {
                            AttachPreviewToOpenGL(prevControl);
                        };
                    }
                    else
                    {
                        AttachPreviewToOpenGL(prevControl);
                    }
                }
            }

        }

        /// <summary>
        /// Logs the time of day, then sends an "&lt;exit /&gt;" XML message to the
        /// "Application.Launcher" endpoint. The using block disposes the message object after
        /// sending.
        /// </summary>
        private static void ExitFromLauncher()
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Exit sent: " + DateTime.Now.TimeOfDay);
            using (FrameWork.Communication3.CLR.Xml launcher = new FrameWork.Communication3.CLR.Xml("<exit />"))
            {
                launcher.Send("Application.Launcher");
            }
        }

        /// <summary>
        /// Depth-first search that tests each direct child before descending into it. For children
        /// [Border containing Button B1, Button B2], the Border is not a button, so the search
        /// descends and returns B1 without reaching B2. A null parent, or a tree with no Button,
        /// returns null.
        /// </summary>
        public static Button FindButton(DependencyObject parent)
        {
            if (parent == null)
            {
                return null;
            }

            Button temphit = null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                temphit = child as Button;

                if (temphit != null)
                {
                    return temphit;
                }

                temphit = FindButton(child);

                // A hit from a subtree stops the loop, and temphit carries it out as the result.
                if (temphit != null)
                {
                    break;
                }
            }

            return temphit;
        }

        /// <summary>
        /// Sets up directory shortcuts before creating the servers. Data points at the vendor
        /// folder under ProgramData, and SoundFx points at a subfolder named after the product
        /// family.
        /// </summary>
        private void InitFC3Servers()
        {
            var programpath = Environment.GetEnvironmentVariable("ProgramData");
            programpath = System.IO.Path.Combine(programpath, "ZennoNia");

            DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.Data, programpath);

            var programpath2 = Environment.GetEnvironmentVariable("ProgramData");
            programpath2 = System.IO.Path.Combine(programpath2, "ZennoNia");
            var branding = Access.Setting("/product/family_name");
            // An empty family name falls back to the product name for the SoundFx subfolder.
            if (string.IsNullOrEmpty(branding))
            {
                branding = Access.Setting("/product/name");
            }

            programpath2 = System.IO.Path.Combine(programpath2, branding);
            DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.SoundFx, programpath2);

            // Each non-empty path from the launcher's directory pairs is registered under the
            // shortcut type derived from its tag. Paths whose tag maps to Audio are skipped.
            foreach (directory_pair_type curDir in _TcModel.LauncherFc4.GetData().DirectoryPairList)
            {
                DirectoryProperties.ShortcutType st = DirectoryProperties.GetShortcutType(curDir.Tag);
                foreach (string path in curDir.PathsList)
                {
                    if (!string.IsNullOrEmpty(path) && st != DirectoryProperties.ShortcutType.Audio)
                        DirectoryProperties.SetProperties(st, path);
                }
            }

            // _StartupTime is taken right after the command server exists. AfterCompletelyLoaded
            // receives a startup time that it passes to the notification boot timer.
            m_TCHDCommand = new TCHDCommand("UI:command", this);
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Created TCHDCommand Server: " + DateTime.Now.Second + " " + DateTime.Now.Millisecond, "STARTUP");
            this._StartupTime = DateTime.Now;
            // OnConfigProcessed may be raised more than once. HasConfigBeenProcessed makes the
            // macro-name check run only on the first raise.
            m_TCHDCommand.OnConfigProcessed += delegate (object s, EventArgs e)
            {
                if (HasConfigBeenProcessed)
                    return;
                HasConfigBeenProcessed = true;
                DelegateManager.ProductSurfaceDelegate.CheckMacroNamesForUtility();
            };

            // Hardware-output refresh requests from this server are routed to
            // OnHWOutRefreshRequested.
            m_HWOutResponseServer = new HardwareOutResponseServer("UI|hw_output:response", this);
            m_HWOutResponseServer.RefreshRequested += new EventHandler(OnHWOutRefreshRequested);

            m_AudioEffectsResponseServer = new AudioEffectsResponseServer("UI|audioeffects|1:response");

            // The optional servers are created only when the setting string equals "true" exactly,
            // since Equals is case-sensitive. Any other value leaves the field unassigned.
            if (Access.Setting("/features/viz_engine_input").Equals("true"))
                m_VizEngineNotificationServer = new VizEngineNotificationServer("UI|viz_engine_notification|response");

            if (Access.Setting("/features/html_in_buffers").Equals("true"))
                m_htmlHostResponseServer = new HtmlHostResponseServer("UI|htmlhost:response", true);

            // This server's Can_notify is switched on only at the end of AfterCompletelyLoaded.
            m_ExtIONotificationServer = new ExtIONotificationServer();
            // Other programs' notifications ("ui:notification_messages") join the window's list.
            m_NotificationSystemServer = new NotificationSystemServer();
        }

        /// <summary>
        /// The tab name goes to both the lower tab pane and the ME pane. Each pane gets the
        /// request, whichever one holds the tab.
        /// </summary>
        public void OpenTabWithName(string tabname)
        {
            m_LowerTabPane.OpenTabWithName(tabname);
            MePane.OpenTabWithName(tabname);
        }

        /// <summary>
        /// Same fan-out as OpenTabWithName, keyed by input number.
        /// </summary>
        public void OpenTabForInputNumber(int input)
        {
            m_LowerTabPane.OpenTabForInputNumber(input);
            MePane.OpenTabForInputNumber(input);
        }

        /// <summary>
        /// In design mode the method returns before unsubscribing. Otherwise it unsubscribes first,
        /// so its body runs once per window.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            this.ContentRendered -= OnContentRendered;
            // The named event is created manual-reset and unsignaled, then set at once. It stays
            // signaled for any process that waits on that name later.
            m_ConfiguredEvent = NativeMethods.CreateEvent(IntPtr.Zero, true, false, "NTK_UI_CONFIGURED");
            var retval = NativeMethods.SetEvent(m_ConfiguredEvent);
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("NTK_UI_CONFIGURED SetEvent returned " + retval);
            SessionHandler.GetSessionHandler();

            UserHandler.GetUserHandler();

            _TcWndProc = new TcWndproc(this);

            // Shares are removed and re-created on the thread pool, so rendering does not wait on
            // them. The Livesets share is made only when max_liveset_sources is set and not "0".
            // The FrameBuffer share is made only when animation buffers are "true". The Animations
            // share is always made.
            Task.Run(() =>
            {
                ShareUtilities.UnshareShareName(TCHDLive.ANIM_SHARE_NAME);                // possibly exposed in old session
                ShareUtilities.UnshareShareName(TCHDLive.LIVESET_SHARE_NAME);             // possibly exposed in old session
                ShareUtilities.UnshareShareName(TCHDLive.FBANIM_SHARE_NAME);

                string numLivesetSourcesStr = Access.Setting("/switcher/max_liveset_sources");
                if (!string.IsNullOrEmpty(numLivesetSourcesStr) && !string.Equals(numLivesetSourcesStr, "0"))
                {
                    ShareUtilities.SharePath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Livesets), TCHDLive.LIVESET_SHARE_NAME);
                }

                if (Access.Setting("/animation_buffers/enabled").Equals("true"))
                {
                    ShareUtilities.SharePath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.FrameBuffer), TCHDLive.FBANIM_SHARE_NAME);
                }

                ShareUtilities.SharePath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Animations), TCHDLive.ANIM_SHARE_NAME);
            });

            // bottom block -- for rows/cols/ret
            List<int> ColIndexList = new List<int>();
            // The DDR list is empty when the lower pane or its list is missing.
            List<DDR> DDRList = m_LowerTabPane == null || m_LowerTabPane.DdrList == null ? new List<DDR>() : m_LowerTabPane.DdrList.Select(x => x.Ddr).ToList();

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP OnContentRendered DDR Columns", "STARTUP");
            foreach (Column curCol in Components.UI.Switcher.Switcher.TheColumnList)
            {
                if (curCol != null && curCol.IsUserDdr)
                    ColIndexList.Add(curCol.ColumnIndex);
            }

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP OnContentRendered DDR Workspaces", "STARTUP");

            foreach (DDR curDDR in DDRList)
            {
                // DDRIndex is used as an index into the lower pane's DdrList, so it must fall
                // within that list.
                if (curDDR != null && m_LowerTabPane.DdrList[curDDR.DDRIndex] != null)
                {
                    var delayNum = $"DdrVideoDelay_{curDDR.DDRIndex}";
                    var ddrVideoDelay = SessionHandler.GetSessionHandler().GetAttribute("Delay", delayNum);
                    // The stored delay is parsed with the invariant culture, and -1 means no
                    // stored value. For example, "0.5" sends 0.5, "0" sends 0 because -1 < 0, and
                    // an empty attribute sends nothing.
                    double delay = !string.IsNullOrEmpty(ddrVideoDelay) ? double.Parse(ddrVideoDelay, NumberStyles.Any, CultureInfo.InvariantCulture) : -1;
                    if (curDDR.Model != null)
                    {
                        if (-1 < delay)
                        {
                            curDDR.Model.NLESendVideoDelay(delay);
                        }
                    }

                    // Each workspace gets this DDR's deck and timecode display at the index of the
                    // column whose id equals the DDR name. If no such column exists, the binding
                    // is skipped.
                    foreach (WorkspaceManager curSlot in Workspaces)
                    {
                        if (curSlot != null)
                        {
                            var column = ColumnList.GetColumnList()?.GetColumnById(curDDR.Name);
                            if (column != null)
                            {
                                curSlot.SetDeckOverlord(curDDR, column.ColumnIndex);
                                curSlot.SetTimecodeControlOverlord(curDDR.GetTimeCodeDisplay(), column.ColumnIndex);
                            }
                        }
                    }
                }
            }

            // Virtual DDRs are bound in the same way, matching columns by ShortcutsPrefix instead
            // of name. The count is 0 when the panel or its list is missing.
            var vddr_len = InputConfigPanel != null && InputConfigPanel.ListOfDDRHLC != null ? InputConfigPanel.ListOfDDRHLC.Count : 0;

            for (int i = 0; i < vddr_len; i++)
            {
                foreach (WorkspaceManager curSlot in Workspaces)
                {
                    if (curSlot != null && InputConfigPanel != null && InputConfigPanel.ListOfDDRHLC != null)
                    {
                        var column = ColumnList.GetColumnList()?.GetColumnById(InputConfigPanel.ListOfDDRHLC[i]?.ShortcutsPrefix);
                        if (column != null)
                        {
                            curSlot.SetDeckOverlord(InputConfigPanel.ListOfDDRHLC[i], column.ColumnIndex);
                            curSlot.SetTimecodeControlOverlord(InputConfigPanel.ListOfDDRHLC[i].GetTimeCodeDisplay(), column.ColumnIndex);
                        }
                    }
                }
            }

            Shortcuts.GetShortcuts().AttachToShortcut("virtualinputs_me_preview_current", OnMePreviewToggle);

            //Need to attach all popups to AltTab Handler
            ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<Popup>(this, (popup) =>
            {
                // Only popups already in this window's tree at this point are attached. Popups
                // created later are not covered by this pass.
                PopupHelper.SetAttach(popup, true);
            });

            //adds an event that when the launcher is ready to hide it will call Hide
            m_HideEvent = NativeMethods.CreateEvent(IntPtr.Zero, true, false, "ZennoNia_Hide_Launcher");
            // The hide event is created unsignaled and is not set here. SetSwitcherLoaded is the
            // last startup step of this handler.
            Components.UI.Switcher.Switcher.SetSwitcherLoaded();
        }

        public void ProcessMonitorsSizeChange()
        {
            // Does nothing until AfterCompletelyLoaded has set m_completelyLoaded.
            if (!m_completelyLoaded) { return; }
            if (Application.Current.MainWindow != null && Application.Current.Dispatcher.CheckAccess())
            {
                if (Application.Current == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                {
                    return;
                }
            }
            // ContextIdle priority lets pending layout and input work run first. m_ShuttingDown is
            // checked when the delegate runs, not when it is queued.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)delegate
            {
                if (!m_ShuttingDown)
                {
                    // Inside one ChangeBlock, every preview re-applies its rectangle and slider
                    // type. The pass repeats until ChangedAndSync reports true for this block.
                    using (var _ = new Framework.UI.Video.RootViewModel.ChangeBlock(_TcModel.DisplaySettings))
                    {
                        do
                        {
                            foreach (OpenGLPreview glprev in m_PreviewRECTS)
                            {
                                glprev.SetRect();
                                if (m_AudioMixer != null)
                                {
                                    glprev.UpdateSupportsAudioSlider(m_AudioMixer.AudioMixerConfig.ActivePreset.Inputs.Count());
                                }
                            }
                        }
                        while (!_TcModel.DisplaySettings.Owner.ChangedAndSync(_));
                    }
                }
            });
        }

        public void SendXMLPreviewClippingsState()
        {
        }

        /// <summary>
        /// Builds a binding with the given path and mode that pushes target changes to the source
        /// on every property change, instead of the default trigger.
        /// </summary>
        private Binding SetAndGetBinding(string BindingName, BindingMode bMode)
        {
            var binding = new Binding(BindingName);
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Mode = bMode;
            return binding;
        }

        private void SetupDynamicDDRsAndVirtualInputs()
        {
            ContextMenu ctx = new ContextMenu();
            MenuItem properties = new MenuItem();
            properties.Header = LocalizedString.GetStringResource("Properties_Ell");
            MenuItem removeMenuItem = properties; ctx.Items.Add(removeMenuItem);
            removeMenuItem.Click += RemoveMenuItem_Clicked;
        }

        /// <summary>
        /// A one-way binding on the source's Value path.
        /// </summary>
        private Binding SetVirtualBinding()
        {
            Binding vid_src_binding = new Binding("Value");
            vid_src_binding.Mode = BindingMode.OneWay;
            vid_src_binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            return vid_src_binding;
        }

        /// <summary>
        /// Returns null when the checkbox is unchecked or indeterminate. Otherwise it keeps only
        /// the digits of the formatted time, up to six. If the formatted text were "01:02:03.04",
        /// the result would be "010203".
        /// </summary>
        private string TimeXMLStr(TimeSpan tmspn, CheckBox cb)
        {
            if (cb.IsChecked == null || cb.IsChecked == false)
                return null;

            string fakeTimeSpan = Framework.UI.TimeUtilities.ConvertTimeSpanToString(tmspn);

            StringBuilder sb = new StringBuilder();
            foreach (char c in fakeTimeSpan)
            {
                if (char.IsDigit(c))
                    sb.Append(c);

                if (sb.Length == 6)
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Saves the editor's left, top, width and height under the "TitleEditWindow_Settings"
        /// session section before closing it. Nothing happens when no editor is open.
        /// </summary>
        private void CloseTitleEditWindow()
        {
            if (m_TitleEditor != null)
            {
                SessionHandler.GetSessionHandler().SetAttribute("WindowLeft", FixedConvert.ToString(m_TitleEditor.Left),
                    "TitleEditWindow_Settings", false);
                SessionHandler.GetSessionHandler().SetAttribute("WindowTop", FixedConvert.ToString(m_TitleEditor.Top),
                    "TitleEditWindow_Settings", false);
                SessionHandler.GetSessionHandler().SetAttribute("WindowWidth", FixedConvert.ToString(m_TitleEditor.Width),
                        "TitleEditWindow_Settings", false);
                SessionHandler.GetSessionHandler().SetAttribute("WindowHeight", FixedConvert.ToString(m_TitleEditor.Height),
                        "TitleEditWindow_Settings", false);

                m_TitleEditor.Close();
            }
        }

        /// <summary>
        /// Refreshes the display list, then adjusts the display settings, refocuses the main window
        /// and notifies the app desktop launcher, in that order.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            DisplayManager.UpdateDisplays();
            AdjustDisplaySettings();

            FocusIxteZoWindow();
            AppDesktopLauncher.InvokeTCHDLiveUpdated();
        }

        /// <summary>
        /// The title buttons of the compact keyer rows open their titles in this window's title
        /// editor.
        /// </summary>
        private void SetupTitleEditOnButtons()
        {
            // Only CompactDSK controls present in the visual tree at call time get the owner. This
            // is why AfterCompletelyLoaded defers the call to RowsCreated when the output rows do
            // not exist yet.
            foreach (var compactDsk in Framework.UI.WpfUtilities.FindVisualChildren<Components.UI.Switcher.CompactDSK>(this))
            {
                compactDsk.TitleEditOwner = this;
            }
        }

        /// <summary>
        /// Hooks the output rows' color board buttons; no output row carries such a button, so
        /// there is nothing to hook.
        /// </summary>
        private void SetupColorBoardOnButtons()
        {
        }

        /// <summary>
        /// Hooks the output rows' video preset buttons; no output row carries such a button, so
        /// there is nothing to hook.
        /// </summary>
        private void SetupVideoPresetOnButtons()
        {
        }

        private void AfterCompletelyLoaded(DateTime startupTime)
        {
            // Setting this flag first lets ProcessMonitorsSizeChange act from here on.
            m_completelyLoaded = true;
            // After 3333 ms the switcher is flagged as fully loaded and the window is refocused.
            // The continuation runs on the thread pool, so the focus call goes through
            // Dispatcher.Invoke.
            Task.Delay(3333).ContinueWith(_ =>
                 {
                     Components.UI.Switcher.Switcher.CompletelyLoaded = true;
                     if (Application.Current != null)
                     {
                         Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             if (Application.Current.MainWindow != null)
                             {
                                 FocusIxteZoWindow();
                             }
                         }));
                     }
                 });

            // CheckBlackenState is cleared about 33 seconds after load.
            Task.Delay(33333).ContinueWith(_ => Components.UI.Switcher.Switcher.CheckBlackenState = false);

            m_ErrorServer = new ErrorServer();

            if (Application.Current != null)
            {
                // Immediate refocus, in addition to the delayed one above. Invoke waits for the
                // dispatcher to run it.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (Application.Current.MainWindow != null)
                    {
                        FocusIxteZoWindow();
                    }
                }));
            }

            // Each workspace restores its saved slot, after the deck bindings made in
            // OnContentRendered.
            foreach (WorkspaceManager curSlot in Workspaces)
            {
                curSlot.LoadSavedSlot();
            }

            // If the output rows do not exist yet, the setup is attached to RowsCreated; otherwise
            // it runs now. The same pattern is used for colour board and video preset setup below.
            if (OutputConfigPanel != null)
            {
                if (OutputConfigPanel.Rows == null)
                {
                    OutputConfigPanel.RowsCreated += (s, args) =>
                    {
                        SetupTitleEditOnButtons();
                    };
                }
                else
                {
                    SetupTitleEditOnButtons();
                }
            }

            if (m_LEDControl != null)
            {
                // The LED control gets the DDRs whose content types include "Clips", or null when
                // the lower pane or its list is missing. The class handlers apply to every Window
                // in the application and are registered each time this runs.
                m_LEDControl.DDRs = LowerTabsPane == null || LowerTabsPane.DdrList == null ? null : LowerTabsPane.DdrList.Where(x => x.Ddr.ContentTypes.Contains("Clips")).Select(x => x.Ddr).ToArray();
                EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(OnPreviewMouseDown));
                EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseMoveEvent, new MouseEventHandler(OnPreviewMouseMove));
            }

            UpdateWebMessages();

            // The version string joins version_id and build number with a dash. For example, "7.1"
            // and 123 give "7.1-123".
            NotificationSystem.Instance.StartBootTimer(startupTime, Access.Setting("/product/verbose_name"), Access.Setting("/product/version_id") + "-" + BuildNumber.GetBuildNumber(), NDIMeta.GetNDIVersion(), Access.Setting("/product/brand"));

            // Session saving is enabled and the session is saved at once, so the loaded state is
            // written right away.
            SessionHandler.GetSessionHandler().SuppressSaving = false;
            SessionHandler.GetSessionHandler().SaveSession();

            // Shortcut states are published to the page dictionary now and again on each full
            // state change.
            Shortcuts.GetShortcuts().FullStateChanged += new EventHandler(OnFullStateChanged);
            _pgDict.UpdatePage("shortcut_states", Shortcuts.GetShortcuts().GetShortcutStatesInfo().ToString());

            //Init json update page.
            this._tallyCollections = new BlockingCollection<object>[2] { this._ShortcutStatesFc4Queue, this._TallyPageQueue };
            // The background thread drains the two queues in _tallyCollections through
            // UpdatePageThreadProc. IsBackground means it does not keep the process alive at exit.
            var updator = new Thread(new ThreadStart(UpdatePageThreadProc))
            {
                Name = "Modules.UI.UpdatePageProcessor",
                Priority = ThreadPriority.Normal,
                IsBackground = true
            };
            updator.Start();

            if (OutputConfigPanel != null)
            {
                if (OutputConfigPanel.Rows == null)
                {
                    OutputConfigPanel.RowsCreated += (s, args) =>
                    {
                        SetupColorBoardOnButtons();
                    };
                }
                else
                {
                    SetupColorBoardOnButtons();
                }
            }

            Config.Singleton.PageDictionary = _pgDict;

            // Subscribes first, then calls the handler once so the current render tier is applied
            // immediately.
            RenderCapability.TierChanged += OnRenderCapabilityTierChanged;
            OnRenderCapabilityTierChanged(this, EventArgs.Empty);

            //All processing done, ask DDR to show thumbnails and initial preview
            if (m_LowerTabPane != null)
            {
                // LateInit runs only when the lower pane implements IAutomationLateInit.
                if (m_LowerTabPane is IAutomationLateInit)
                {
                    var late_init = m_LowerTabPane as IAutomationLateInit;
                    if (late_init != null) late_init.LateInit();
                }
            }

            // m_AudioMixer is used here without a null check, unlike the preview code above:
            // TCHDCommand queued the config's mixer on this thread before the window loaded.
            // SetUpAudiomixer hands it to the lower pane, the output panel, the top bar and its
            // record panel, autoplay and the LEDs.
            SetUpAudiomixer();
            // Changes to NeedsTsdMixMinus toggle the mix-minus NDI output. The direct call
            // afterwards applies the current state without waiting for a change.
            this.m_AudioMixer.StartWatchingInputChanges();
            this.m_AudioMixer.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == "NeedsTsdMixMinus")
                {
                    ToggleMixMinusNdiOutput();
                }
            };
            ToggleMixMinusNdiOutput();

            if (OutputConfigPanel != null)
            {
                if (OutputConfigPanel.Rows == null)
                {
                    OutputConfigPanel.RowsCreated += (s, args) =>
                    {
                        SetupVideoPresetOnButtons();
                    };
                }
                else
                {
                    SetupVideoPresetOnButtons();
                }
            }


            if (m_LEDControl != null)
            {
                // The LED control is marked loaded only after its DDRs and mouse handlers are set
                // above.
                m_LEDControl.SystemLoaded = true;
            }

            // External IO notifications are enabled only once the rest of loading has finished.
            m_ExtIONotificationServer.Can_notify = true;

            // The detector is created through the application dispatcher, so it is built on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                m_UiBlockDetector = new UiBlockDetector(400);
            });
        }

        /// <summary>
        /// Two brand checks can return early, one on the brand and family-name settings and one on
        /// the branding setting. Both compare lowercased setting text. Otherwise a single
        /// notification is added with a QR thumbnail, localized text and a link.
        /// </summary>
        private void UpdateWebMessages()
        {
            if (!string.IsNullOrEmpty(Access.Setting("/product/brand")) &&
             Access.Setting("/product/brand").ToLower().Contains("selroto") &&
                !Access.Setting("/product/family_name").ToLower().Contains("ixtezo"))
            {
                //Skip the message for vendors that don't have IxteZo as their family name
                return;
            }

            if (!string.IsNullOrEmpty(Access.Setting("/product/branding")) && Access.Setting("/product/branding").ToLower().Contains("lorvolin"))
            {
                return;
            }

            Thumbnail thumb = new Thumbnail();
            thumb.IconImageSource = new BitmapImage(new Uri("pack://application:,,,/Modules.UI;component/QRCode_FlowicsLink.png", UriKind.RelativeOrAbsolute));
            var text = LocalizedString.GetStringResource("VizFlowics_notification");
            var FlowicsLink = "https://www.selroto.example/campaign/ixtezo-and-flowics/";

            NotificationSystem.Instance.AddMessage(text, null, thumb, FlowicsLink, "Free Flowics trial", false, false, true);
        }

        /// <summary>
        /// Reads the FrequencyCheck value from a UserInfo subkey beneath the UserInfo key in HKLM,
        /// creating the keys if they are missing. A missing value is written as 1, so the first run
        /// returns true. The result is true only when the value is 1. Any exception, such as no
        /// write access to HKLM, returns false.
        /// </summary>
        private static bool showFrequencyWarning()
        {
            try
            {
                RegistryKey UserInfo = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZennoNia\\UserInfo", true);
                if (UserInfo == null)
                {
                    UserInfo = Registry.LocalMachine.CreateSubKey("SOFTWARE\\ZennoNia\\UserInfo", true);
                    if (UserInfo == null)
                    {
                        return false;
                    }
                }
                RegistryKey warn = UserInfo.OpenSubKey("UserInfo", true);
                if (warn == null)
                {
                    warn = UserInfo.CreateSubKey("UserInfo", true);
                    if (warn == null)
                    {
                        return false;
                    }
                }
                object frequencyCheck = warn.GetValue("FrequencyCheck");
                if (frequencyCheck == null)
                {
                    warn.SetValue("FrequencyCheck", 1);
                    frequencyCheck = warn.GetValue("FrequencyCheck");
                }

                // A value stored as a non-Int32 type fails the cast, and the catch returns false.
                if (frequencyCheck != null && (Int32)frequencyCheck == 1)
                    return true;
                else
                    return false;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes 0 to FrequencyCheck so later calls to showFrequencyWarning return false. Any
        /// exception is swallowed and leaves the value unchanged.
        /// </summary>
        private static void disableFrequencyWarning()
        {
            try
            {
                RegistryKey UserInfo = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZennoNia\\UserInfo", true);
                RegistryKey warn = UserInfo.OpenSubKey("UserInfo", true);

                if (warn == null)
                {
                    warn = UserInfo.CreateSubKey("UserInfo", true);
                }

                warn.SetValue("FrequencyCheck", 0);
            }
            catch
            {
            }
        }

        #endregion Methods
    }
}
