/*
 * Partial class members covering display refresh-rate validation, a graphics-tier warning, forcing
 * the main window to the foreground, background publishing of tally and shortcut-state pages, and
 * the exit sequence. OnUpdateStateWebPage queues feedback events on _ShortcutStatesFc4Queue, while
 * a worker loop in UpdatePageThreadProc blocks on _tallyCollections and hands each item to
 * _pgDict, and for shortcut state also to a persisted configuration guarded by
 * _ShortcutStatesFc4Lock. Shutdown goes through CleanUpForExit, either from
 * CloseWindowWithoutPrompt, which first sets m_ShuttingDown so the worker loop stops, or from
 * ForceLiveExit, which then leaves through the launcher on a background task and can start a
 * follow-up process registered by SetProcessToLaunchOnExit.
 */
using Framework.Licensing;
using Framework.Publishing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using static Framework.UI.NativeProcess;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using CG = Components.UI.CG;
using Common = Modules.UI.Common;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.RemoteStreaming;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.StreamUpdate;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;

namespace Modules.UI;

/// <summary>
///     Interaction logic for TCHDLive.xaml
/// </summary>
public partial class TCHDLive :
    Window,
    I_PreviewHandler,
    CG.ITitleEditOwner,
    IMacroVarsDatalink,
    IShortcutProvider,
    ITCHDLiveService,
    IExtApp,
    ControlsHelper.IHasSwitcherHwnd,
    IDisposable
{
    /// <summary>
    /// Warns about displays whose refresh rate does not fit the session frame rate and can offer to
    /// change them.
    /// </summary>
    private void validateFreq()
    {
        // The framerate is rounded to whole hertz, e.g. 59.94 becomes 60.
        int targetFreq = (int)Math.Round(SwitcherProperties.Framerate);
        // A display counts as wrong only when it differs by 2 Hz or more and is not close to an
        // integer multiple: with a 60 Hz target, 59 Hz passes (difference 1), 120 Hz passes (ratio
        // 2.0), 144 Hz passes (ratio 2.4), but 50 Hz is flagged (difference 10, ratio 0.83). The
        // query is deferred, so it is re-evaluated each time it is enumerated below.
        IEnumerable<Display> wrongFreqDisplays = DisplayManager.ActiveDisplays.Where(x =>
            Math.Abs(x.CurrentDisplayMode.Frequency - targetFreq) >= 2 &&
            (float)x.CurrentDisplayMode.Frequency / (float)targetFreq < 1.95);

        // When the prompt is turned off, mismatches are still reported, but only as a
        // notification, with no offer to fix them.
        if (!showFrequencyWarning())
        {
            if (wrongFreqDisplays.Any())
            {
                NotificationSystem.Instance.AddMessage($"One or more display frequencies do not match the session's target frequency of {targetFreq}Hz.", PriorityLevel.Critical, false, true);
            }
            return;
        }

        if (wrongFreqDisplays.Any())
        {
            // The dialog is parented to the switcher's preview window handle so it opens over that
            // window.
            IntPtr handle = (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
            OkCancelDialogLong vm = new(String.Empty, "Display Frequency Validation",
                $"One or more display frequencies do not match the session's target frequency of {targetFreq}Hz. This means that video playback will likely not look smooth.",
                $"Would you like to change your monitor refresh rate to {targetFreq}Hz?", true, "Yes", "No");
            DialogModel dialog = DialogModel.OpenDialog(vm, null, ClickAwayMode.Normal, null, true, handle, true, false);

            // DialogResult is nullable; only an explicit true counts as consent to change the
            // displays.
            if (dialog.DialogResult != null && dialog.DialogResult.Value)
            {
                foreach (Display display in wrongFreqDisplays)
                {
                    // Resolution is kept and only the frequency changes; each display that refuses
                    // gets its own notification.
                    if (!display.SetResolutionAndFrequency(display.CurrentDisplayMode.Width, display.CurrentDisplayMode.Height, targetFreq))
                    {
                        NotificationSystem.Instance.AddMessage($"Unable to adjust the display's frequency ({display.CurrentDisplayMode.Frequency}Hz) to match the session's target frequency ({targetFreq}Hz).", PriorityLevel.Critical, false, true);
                    }
                }
            }
            else
            {
                NotificationSystem.Instance.AddMessage($"One or more display frequencies do not match the session's target frequency of {targetFreq}Hz.", PriorityLevel.Critical, false, true);
            }

            // The opt-out is honoured whichever button was pressed.
            if (vm.DontBotherMe)
            {
                disableFrequencyWarning();
            }
        }
    }

    private void OnRenderCapabilityTierChanged(object sender, EventArgs e)
    {
        // The rendering tier sits in the high word of RenderCapability.Tier, so shifting by 16
        // gives 0, 1 or 2, and anything below 2 lacks full hardware acceleration; a process forced
        // to software rendering is warned about as well.
        if ((RenderCapability.Tier >> 16) < 2 ||
            RenderOptions.ProcessRenderMode == RenderMode.SoftwareOnly)
        {
            NotificationSystem.Instance.AddMessage("Graphics card performance insufficient.", PriorityLevel.Error, false, false);
        }
    }

    private void FocusIxteZoWindowOnPopupClose(object sender, EventArgs e)
    {
        FocusIxteZoWindow();
    }

    /// <summary>
    /// Brings the application's main window to the foreground; evilly forces this even when that
    /// window or its parent already holds focus.
    /// </summary>
    public void FocusIxteZoWindow(bool evilly = false)
    {
        // Nothing to focus during startup or teardown when there is no application or main window
        // yet.
        if (Application.Current == null || Application.Current.MainWindow == null)
        {
            return;
        }

        IntPtr forgroundWindow = Common.NativeMethods.GetActiveWindow();
        if (forgroundWindow != IntPtr.Zero)
        {
            StringBuilder buff = new StringBuilder(Common.NativeMethods.GetWindowTextLength(forgroundWindow) + 1);
            Common.NativeMethods.GetWindowText(forgroundWindow, buff, buff.Capacity);
        }
        IntPtr handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

        // && binds tighter than ||, so the forced path runs when evilly is set or when the active
        // window is neither the main window nor its parent.
        if (evilly || forgroundWindow != handle && forgroundWindow != GetParentHwnd())
        {
            // Alt-key handling in the switcher is suppressed while focus is being forced, and the
            // debounced callback turns it back on afterwards.
            Switcher.IgnorePgrGenKBAlt = true;
            FrameWork.Display.CLR.Utilities.SetForegroundWindowEvil(handle);
            DebounceSetForegroundWindowEvil.Debounce(GoodWillPrevail, (o) =>
            {
                Switcher.IgnorePgrGenKBAlt = false;
            });
        }

        // Activate and Focus run on every call, forced or not.
        Activate();
        Focus();
    }

    /// <summary>
    /// Worker loop; each pass is wrapped so an exception is logged without ending the thread, and
    /// m_ShuttingDown is only checked again after a blocking take returns.
    /// </summary>
    private void UpdatePageThreadProc()
    {
        while (!m_ShuttingDown)
        {
            ExceptionLogger.PerformActionAndLogExceptions(UpdatePageProcessor);
        }
    }

    private void UpdatePageProcessor()
    {
        object o;
        // Blocks until any collection in _tallyCollections yields an item.
        BlockingCollection<object>.TakeFromAny(_tallyCollections, out o);
        // Feedback events refresh shortcut state; strings replace the tally page; any other item
        // is dropped.
        if (o is FeedbackEventArgs )
        {
       
            ProcessUpdateStateWebPage((FeedbackEventArgs)o);
            return;
        }

        if (o is string)
        {
            _pgDict.UpdatePage("tally", (string)o);
        }
    }

    public void UpdatePage(string url, string content)
    {
        _pgDict.UpdatePage(url, content);
    }

    private void OnUpdateStateWebPage(object sender, FeedbackEventArgs fargs)
    {
       _ShortcutStatesFc4Queue.Add(fargs);
    }

    private void ProcessUpdateStateWebPage(FeedbackEventArgs fargs) 
    { 
        // Each shortcut gets its own page key, e.g. "state.record_toggle".
        _pgDict.UpdatePage("state." + fargs.ShortcutName, ShortcutsServer.GenerateShortcutStateTag(fargs));
        // The lock serialises the lazy creation and the edit of the shared configuration.
        lock (_ShortcutStatesFc4Lock)
        {
            // Check if _shortcutStateConfiguration is null and initialize if necessary
            if (_shortcutStateConfiguration == null)
            {
                _shortcutStateConfiguration = new ShortcutStateConfiguration("ShortcutState.configuration");
            }

            // The body reruns until ChangedAndSync accepts the change block, so each pass must
            // rebuild the entry from scratch.
            using (var block = new RootViewModel.ChangeBlock(_shortcutStateConfiguration))
            {
                do
                {
                    // Only the first entry with a matching name is removed, so repeated passes
                    // replace one entry rather than piling up copies.
                    var entry = _shortcutStateConfiguration.Entries.ToList().Where(entry => entry != null && entry.Name != null && entry.Name.Equals(fargs.ShortcutName)).FirstOrDefault();
                    if (entry != null)
                    {
                        _shortcutStateConfiguration.Entries.Remove(entry);
                    }

                    // New entries come from the list's default item and are appended, so Last() is
                    // the one just added.
                    _shortcutStateConfiguration.AddDefaultItemToList("Entries");
                    entry = _shortcutStateConfiguration.Entries.Last();

                    entry.Name = fargs.ShortcutName;
                    // A null sender is stored as the text "null", while a null value gives empty
                    // Type and Value strings.
                    entry.Sender = fargs.SenderName == null ? "null" : fargs.SenderName;

                    entry.Type = fargs.Value == null ? "" : fargs.Value.GetType().ToString();
                    entry.Value = fargs.Value == null ? "" : fargs.Value.ToString();
                }
                while (!_shortcutStateConfiguration.Owner.ChangedAndSync(block));
            }
        }
    }

    /// <summary>
    /// Rebuilds the shortcut_states page one second after a full state change; the timer is created
    /// once and reused.
    /// </summary>
    private void OnFullStateChanged(object sender, EventArgs e)
    {
        if (_UpdateStateTimer == null)
        {
            _UpdateStateTimer = new DispatcherTimer();
            _UpdateStateTimer.Interval = TimeSpan.FromMilliseconds(1000);
            _UpdateStateTimer.Tick += (s, args) =>
                                      {
                                          // Stopping inside the tick makes each Start produce a
                                          // single refresh.
                                          _UpdateStateTimer.Stop();
                                          _pgDict.UpdatePage("shortcut_states", Shortcuts.GetShortcuts().GetShortcutStatesInfo().ToString());
                                      };
        }
        _UpdateStateTimer.Start();
    }

    /// <summary>
    /// Tears the application down in order; m_HasCleanedUp is set only if every step finishes
    /// without throwing.
    /// </summary>
    private void CleanUpForExit()
    {
        // Tells the configuration macro listener that the application is exiting.
        using (FrameWork.Communication3.CLR.Xml xmlCmd = new FrameWork.Communication3.CLR.Xml("<exit />"))
        {
            xmlCmd.Send("Macro|listener:Configuration");
        }

        DisplayManager.DisplaySettingChanged -= OnDisplaySettingsChanged;

        // Stop any recordings/stream - Some preset Q/A tweaks may depend upon this method
        
        Shortcuts.GetShortcuts()
            .TriggerShortcut( "record_toggle", new ShortcutEventArgs() { 
                    ShortcutName = "record_toggle",
                    Value = 0
            } 
            , ShortcutProcessing.SingleThreaded );
        
        // Value 0 switches streaming off just as the previous call does for recording.
        Shortcuts.GetShortcuts()
            .TriggerShortcut( "streaming_toggle", new ShortcutEventArgs() { 
                    ShortcutName = "streaming_toggle",
                    Value = 0
            }
            , ShortcutProcessing.SingleThreaded );

        // Shortcuts are shut down only after the two toggles above, which go through them.
        Shortcuts.GetShortcuts().Shutdown();


        // let's announce to NDIMachina that an exit is on the way.
        if ( string.Equals(FrameWork.Versions.CLR.Access.Setting("/surface/uses_nxgencs"), "true", StringComparison.OrdinalIgnoreCase) )
        {
            // Every output in FlexCSList is flagged and told that exit is under way.
            NDItoSurfaceConnection thisnxgen = LazySingleton<NDItoSurfaceConnection>.Instance;

            thisnxgen.IsMatando = true;
            foreach ( IFlexCS ndiout in thisnxgen.FlexCSList.Keys )
            {
                ndiout.IsExiting = true;
                ndiout.Exiting();
            }
        }
        // The setting is compared case-insensitively, so "True" also enables this branch.
        m_LEDControl?.Shutdown();

        // The wait cursor stays until ForceLiveExit resets it.
        TopBarControl.ClipToPrimary(false);
        Mouse.OverrideCursor = Cursors.Wait;

        // This must be done before closing the switcher because this
        // cleans up things that home in the switcher.
        _TcWndProc.CleanUpForExit();

        // Pane layout and scope settings are saved as string session attributes before the window
        // is hidden and the session is saved.
        SessionHandler.GetSessionHandler().SetAttribute("media_pane_height", MediaPane.Height.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("me_pane_collapsed", (MePane.Visibility == Visibility.Collapsed).ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_brightness", _TcModel.DisplaySettings.Scopes.Waveform.Brightness.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_show_source_video_colors", _TcModel.DisplaySettings.Scopes.Waveform.ShowSourceVideoColors.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_color_r", _TcModel.DisplaySettings.Scopes.Waveform.Color.Red.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_color_g", _TcModel.DisplaySettings.Scopes.Waveform.Color.Green.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_waveform_color_b", _TcModel.DisplaySettings.Scopes.Waveform.Color.Blue.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_brightness", _TcModel.DisplaySettings.Scopes.Vectorscope.Brightness.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_show_source_video_colors", _TcModel.DisplaySettings.Scopes.Vectorscope.ShowSourceVideoColors.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_color_r", _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Red.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_color_g", _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Green.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_vectorscope_color_b", _TcModel.DisplaySettings.Scopes.Vectorscope.Color.Blue.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_row_number", _TcModel.DisplaySettings.Scopes.ScopesRowNumber.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_source_type", _TcModel.DisplaySettings.Scopes.ScopesType.ToString(), false);
        SessionHandler.GetSessionHandler().SetAttribute("scopes_output_num", _TcModel.DisplaySettings.Scopes.OutputNum.ToString(), false);
        _serializeOnExit = false;

        // Hidden before the slow save and switcher shutdown so the user does not keep interacting
        // with it.
        Hide();

        SessionHandler.GetSessionHandler().TriggerSaveForExit();
        UserHandler.GetUserHandler().TriggerSaveForExit();

        // Latency delays are keyed by controller index, e.g. "VideoLatencySetting_0",
        // "AudioLatencySetting_1".
        for ( int i = 0; i < ExtInputVideoSourceControllerList.Count; i++ )
        {
            string extsourceName = "VideoLatencySetting_" + i;
            SessionHandler.GetSessionHandler().SetAttribute("Delay", ExtInputVideoSourceControllerList[i].VideoDelay.ToString(), extsourceName);
        }

        for ( int i = 0; i < ExtInputAudioSourceControllerList.Count; i++ )
        {
            string extsourceName = "AudioLatencySetting_" + i;
            SessionHandler.GetSessionHandler().SetAttribute("Delay", ExtInputAudioSourceControllerList[i].AudioDelay.ToString(), extsourceName);
        }

        m_TitleEditor?.Close();

        // Signals m_HideEvent once the window is hidden and saves have been triggered.
        Common.NativeMethods.SetEvent(m_HideEvent);

        
        // Switcher exit is followed by a cut to black.
        Switcher.SwitcherExit();
        Switcher.CutToBlack();
        if ( string.Equals(FrameWork.Versions.CLR.Access.Setting("/surface/uses_nxgencs"), "true", StringComparison.OrdinalIgnoreCase) )
        {
            LazySingleton<NDItoSurfaceConnection>.Instance.SendOutSignalWeClosingDown();
            LazySingleton<NDItoSurfaceConnection>.Instance.Dispose();
        }
        // The keyboard hook and the log are released last, after every step that may still log or
        // take input.
        _KeyboardHook?.Dispose();
        Log.Close();
        

        m_HasCleanedUp = true;
    }

    /// <summary>
    /// Exits without asking; the shutdown flag is set before cleanup so the update worker stops
    /// looping.
    /// </summary>
    public void CloseWindowWithoutPrompt()
    {
        m_ShuttingDown = true;
        CleanUpForExit();
        Close();
    }

    /// <summary>
    /// Records a program to start after ForceLiveExit; null arguments are allowed.
    /// </summary>
    public void SetProcessToLaunchOnExit(string processToLaunchOnExit, string exitArgs = null)
    {
        m_ProcessToLaunchOnExit = processToLaunchOnExit;
        m_ExitProcessArgs = exitArgs;
    }

    /// <summary>
    /// Cleanup runs on the calling thread, while leaving via the launcher and any follow-up launch
    /// happen on a task so the caller is not blocked.
    /// </summary>
    private void ForceLiveExit()
    {
        CleanUpForExit();

        Task.Run(() =>
                 {
                     if ( FrameWork.Versions.CLR.Access.Setting("/dwm_manager/is_enabled") == "true" )
                     {
                         // When the DWM Manager changes the Desktop Compositor, this operation blocks other actions.
                         // Pausing here guarantees Live has enough time to finish cleaning up first
                         Thread.Sleep(2000);
                     }

                     ExitFromLauncher();

                     try
                     {
                         if ( m_ProcessToLaunchOnExit != null )
                         {
                             // A foreground thread (IsBackground false) keeps the process alive
                             // until the delayed launch has been attempted.
                             new Thread(() =>
                                        {
                                            try
                                            {
                                                Thread.Sleep(2500);

                                                PROCESS_INFORMATION processInfo = new PROCESS_INFORMATION();
                                                STARTUPINFOEX startupInfo = new STARTUPINFOEX();
                                                // 0x01000000 is CREATE_BREAKAWAY_FROM_JOB, which
                                                // lets the new process outlive a job this process
                                                // belongs to; if breakaway is refused, the launch is
                                                // retried with no flags.
                                                if ( !CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs, IntPtr.Zero, IntPtr.Zero, false, 0x01000000, IntPtr.Zero, null, ref startupInfo, ref processInfo) )
                                                {
                                                    CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref startupInfo, ref processInfo);
                                                }
                                            }
                                            catch { }
                                        })
                             { IsBackground = false, Name = "LiveTab Exit Thread" }.Start();
                         }
                     }
                     catch { }
                 });

        // Runs as soon as the task has been queued, without waiting for it.
        Mouse.OverrideCursor = null;

        m_licenseMonitor?.Dispose();

    }
}
