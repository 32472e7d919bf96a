/*
 * A dialog for editing a region capture preset. The user can list the preset's regions, draw or
 * adjust a region over the target application's window, and, for browser presets, exchange
 * commands and addresses with a region browser over named pipes. The constructor chooses or
 * creates the preset, resolves the target process, reads the input limit and shows a RegionPreview
 * window. Loaded pins that preview directly beneath the editor and, for browser presets, starts a
 * pipe listener. Actions that need the application running pass through MakeSureAppIsRunning,
 * which launches it and replays the action from AppStartupHandler once it reports running. Closing
 * cancels the listener, removes the hook and closes the region tool and the preview.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Commands;

namespace Components.UI.VideoControls.AppDesktop.RegionCapture
{
    /// <summary>
    /// Interaction logic for RegionEditorWindow.xaml
    /// </summary>
    public partial class RegionEditorWindow : Window, IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to 44. The constructor overwrites it only when the num_video_inputs setting
        /// parses as an integer.
        /// </summary>
        public static readonly DependencyProperty MaxInputCountProperty =
           DependencyProperty.Register("MaxInputCount", typeof(int),
           typeof(RegionEditorWindow), new PropertyMetadata(44));

        /// <summary>
        /// Stays false until Loaded copies the application's IsRegionBrowser flag. From then on it
        /// gates the URL-required warning and the launch enabling in MakeSureAppIsRunning.
        /// </summary>
        public static readonly DependencyProperty IsBrowserPresetProperty =
           DependencyProperty.Register("IsBrowserPreset", typeof(bool),
           typeof(RegionEditorWindow), new PropertyMetadata(false));

        /// <summary>
        /// Has no default value, so it is null until the constructor picks the first region or the
        /// user selects one.
        /// </summary>
        public static readonly DependencyProperty SelectedRegionProperty =
           DependencyProperty.Register("SelectedRegion", typeof(CaptureRegion),
           typeof(RegionEditorWindow));

        #endregion

        #region Properties

        public RegionPresetViewModel EditorPreset { get; set; }

        public int MaxInputCount
        {
            get { return (int)GetValue(MaxInputCountProperty); }
            set { SetValue(MaxInputCountProperty, value); }
        }

        public bool IsBrowserPreset
        {
            get { return (bool)GetValue(IsBrowserPresetProperty); }
            set { SetValue(IsBrowserPresetProperty, value); }
        }

        public CaptureRegion SelectedRegion
        {
            get { return (CaptureRegion)GetValue(SelectedRegionProperty); }
            set { SetValue(SelectedRegionProperty, value); }
        }

        /// <summary>
        /// AppStartupHandler restores the launched application to this size only when the width is
        /// above zero. Adding or updating a region through the region tool resets both values to 0,
        /// so that restore is skipped afterwards.
        /// </summary>
        public int StoredWindowWidth { get; set; }
        public int StoredWindowHeight { get; set; }

        /// <summary>
        /// Becomes true only when OKButton_Click gets past its checks. Cancel, the close button or
        /// any other close leaves it false.
        /// </summary>
        public bool ShowResult { get; private set; } = false;

        public System.Windows.Input.ICommand EditRegionCommand
        {
            get
            {
                // Each read of the property builds a new command object that forwards to
                // EditRegion.
                return new DelegateCommand<CaptureRegion>(EditRegion);
            }
        }

        public System.Windows.Input.ICommand SelectRegionCommand
        {
            get
            {
                return new DelegateCommand<CaptureRegion>(r =>
                {
                    // While the region tool is open, the tool's rectangle jumps to the chosen
                    // region and the IsEditing flag moves from the old selection to the new one.
                    // The selection itself changes in every case.
                    if (m_activeRegionTool?.IsVisible == true)
                    {
                        m_activeRegionTool.UpdateRegion(r.Name, new Rect(r.Left, r.Top, r.Width, r.Height), true);
                        if (SelectedRegion != null)
                        {
                            SelectedRegion.IsEditing = false;
                        }
                        r.IsEditing = true;
                    }
                    SelectedRegion = r;
                });
            }
        }

        #endregion

        #region Environment Members

        /// <summary>
        /// Holds the one open region tool. Its Closed handler sets this back to null.
        /// </summary>
        private RegionTool m_activeRegionTool = null;
        private RegionPreview m_regionPreview = null;
        /// <summary>
        /// Kept in a field so that Closing can remove the same delegate it added.
        /// </summary>
        private HwndSourceHook m_regionPreviewHook;
        private bool m_disposed = false;
        /// <summary>
        /// Created only for browser presets in Loaded and stays null otherwise, which is why
        /// Closing and Dispose use null-conditional access.
        /// </summary>
        private CancellationTokenSource m_pipeServerCancellationToken;
        /// <summary>
        /// Set whenever the browser reports an address. OK then compares BrowserUrl against
        /// m_startingUrl, which is captured in Loaded.
        /// </summary>
        private bool m_needToConfirmUrlUpdate = false;
        private string m_startingUrl = string.Empty;
        private AppDesktopWindow m_appDesktopWindow;
        /// <summary>
        /// The work to replay once a launch finishes. It usually calls the original handler again,
        /// which then finds the application running and carries on.
        /// </summary>
        private Action m_postLaunchAction = null;

        #endregion

        #region Constructor

        public RegionEditorWindow(AppDesktopWindow adw, RegionPresetViewModel preset = null, string exePath = null)
        {
            m_appDesktopWindow = adw;
            if (preset == null)
            {
                EditorPreset = new RegionPresetViewModel();
            }
            else
            {
                EditorPreset = preset;
            }

            if (exePath != null)
            {
                // Chooses the first process that is a region-capture application shown in the
                // taskbar and whose executable path ends with the file name part of exePath,
                // ignoring case. When nothing matches, FirstOrDefault yields a default pair and
                // Application is left null.
                EditorPreset.Application = ProcessOrchestrator.GetProcesses().FirstOrDefault(kv =>
                    kv.Value.IsRegionCaptureApp &&
                    kv.Value.ShowInTaskbar &&
                    (kv.Value.ExePath?.EndsWith(Path.GetFileName(exePath), StringComparison.OrdinalIgnoreCase) ?? false)
                ).Value;
            }

            // 44 mirrors the property default. The parsed value is written to the preset and to
            // the window only when TryParse succeeds.
            int n_max_num_inputs = 44;
            if (!String.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/external_inputs/num_video_inputs")))
            {
                if (Int32.TryParse(FrameWork.Versions.CLR.Access.Setting("/external_inputs/num_video_inputs"), out n_max_num_inputs))
                {
                    EditorPreset.MaxInputCount = MaxInputCount = n_max_num_inputs;
                }
            }

            // The preview is created and shown before InitializeComponent, using the preset's own
            // region collection. Its SelectRegionCommand makes a click in the preview change the
            // selection the same way the list does.
            m_regionPreview = new RegionPreview(EditorPreset.Application, EditorPreset.Regions);
            m_regionPreview.SelectRegionCommand = SelectRegionCommand;
            m_regionPreview.Show();

            InitializeComponent();

            if (!String.IsNullOrEmpty(EditorPreset.Application?.DisplayName))
            {
                Title = EditorPreset.Application.DisplayName + " - Capture Preset Editor";
            }

            if(EditorPreset.Regions.Any())
            {
                SelectedRegion = EditorPreset.Regions.First();
            }
            // Both handlers are attached only after all state above is set up.
            Loaded += RegionEditorWin_Loaded;
            Closing += RegionEditorWin_Closing;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here. Only the cancellation source is released; the windows
            // are closed in Closing instead.
            if (m_disposed)
            {
                return;
            }

            if (disposing)
            {
                m_pipeServerCancellationToken?.Dispose();
            }

            m_disposed = true;
        }

        #endregion

        #region App Startup

        // Registered action to call when a target app is notified it has finished startup
        // and is ready to be accessed
        void AppStartupHandler(object sender, bool isRunning)
        {
            // Ignores senders that are not an AppModel and events that report the application
            // stopping. On the first running event it unsubscribes itself, so the startup work
            // below runs once per launch.
            AppModel app = sender as AppModel;
            if (app == null || !isRunning)
                return;

            app.IsRunningChanged -= AppStartupHandler;
            // The event may arrive off the UI thread. The size restore, the URL send and the
            // replayed action run through InvokeIfNecessary.
            NetUtilities.InvokeIfNecessary(() =>
            {
                if (StoredWindowWidth > 0)
                {
                    app.RestorePresetSize(StoredWindowWidth, StoredWindowHeight);
                }
                if (app.IsRegionBrowser && !String.IsNullOrEmpty(EditorPreset.BrowserUrl))
                {
                    SendRegionBrowserUrl(EditorPreset.BrowserUrl);
                }
                if (m_postLaunchAction != null)
                {
                    m_postLaunchAction();
                }
            });
        }

        private bool MakeSureAppIsRunning(Action postLaunchAction = null)
        {
            // Returns true only when the application is already running. False means either there
            // is no application or a launch has just started, and callers must stop and rely on
            // postLaunchAction to resume.
            if (EditorPreset.Application == null)
            {
                return false;
            }

            if (EditorPreset.Application.IsRunning)
            {
                return true;
            }

            if (IsBrowserPreset)
            {
                EditorPreset.Application.AppLaunchIsEnabled = true;
            }
            m_postLaunchAction = postLaunchAction;
            // Removing the handler before adding it keeps a single subscription when this is
            // called again before startup completes.
            EditorPreset.Application.IsRunningChanged -= AppStartupHandler;
            EditorPreset.Application.IsRunningChanged += AppStartupHandler;
            // The launch runs with the window that hosts m_appDesktopWindow as owner.
            EditorPreset.Application.LaunchNormalizeOrMinimize(Window.GetWindow(m_appDesktopWindow), true);

            return false;
        }

        #endregion

        #region Region and Preset Editing

        private void EditRegion(CaptureRegion region)
        {
            // A browser preset needs a URL before any region work. EditRegion passes itself as the
            // retry, so after a launch it runs again with the same region.
            if (IsBrowserPreset && !BrowserUrlWarning())
            {
                return;
            }
            if (!MakeSureAppIsRunning(() => { EditRegion(region); }))
            {
                return;
            }
            OpenRegionTool(region);
        }

        private IntPtr RegionPreviewWndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Whenever the preview window is about to change its Z-order (SWP_NOZORDER not set),
            // hwndInsertAfter is rewritten to the editor's handle and the structure is written
            // back into lParam. The move therefore places the preview directly beneath this
            // editor.
            if (msg == NATIVE_UTIL.WM_WINDOWPOSCHANGING)
            {
                NATIVE_UTIL.WINDOWPOS wndPos = (NATIVE_UTIL.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(NATIVE_UTIL.WINDOWPOS));
                if ((wndPos.flags & NATIVE_UTIL.SWP_NOZORDER) == 0)
                {
                    IntPtr thisHandle = new WindowInteropHelper(this).Handle;
                    wndPos.hwndInsertAfter = thisHandle;
                    Marshal.StructureToPtr(wndPos, lParam, true);
                }
            }

            // Let the window proc handle the message as well
            return IntPtr.Zero;
        }

        #endregion

        #region Pipe Comms, Shortcuts

        /// <summary>
        /// Each pass creates a single-instance message-mode server, waits for a client, reads until
        /// the client closes and hands the full text to msgHandler. The pipe is then disposed and a
        /// new one created. Cancellation and other exceptions are swallowed and the loop re-checks
        /// the token.
        /// </summary>
        private async Task PipeServerRunner(string pipeName, PipeDirection dir, Action<string> msgHandler)
        {
            string message = String.Empty;
            while (!m_pipeServerCancellationToken.IsCancellationRequested)
            {
                try
                {
                    using (NamedPipeServerStream thisPipe = new NamedPipeServerStream(pipeName, dir, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                    {
                        await thisPipe.WaitForConnectionAsync(m_pipeServerCancellationToken.Token);
                        using (StreamReader sr = new StreamReader(thisPipe))
                        {
                            message = await sr.ReadToEndAsync();
                        }
                        msgHandler(message);
                    }
                }
                catch
                {
                }
            }
        }

        private void HandleResponseMsg(string message)
        {
            try
            {
                // Only "URL:" messages longer than 10 characters, meaning at least 7 after the
                // prefix, are used, and any mentioning about:blank are dropped. The prefix and
                // surrounding whitespace are stripped, so "URL: addr\n" stores "addr".
                if (message.StartsWith("URL:") && message.Length > 10)
                {
                    if (message.Contains("about:blank"))
                    {
                        return;
                    }
                    // The handler runs on the listener's task, so the preset is changed on the UI
                    // thread through the Dispatcher.
                    this.Dispatcher.Invoke(() =>
                    {
                        EditorPreset.BrowserUrl = message.Substring(4).Trim();
                        m_needToConfirmUrlUpdate = true;
                    });
                }
            }
            catch
            {
                return;
            }
        }

        private void RequestCurrentUrl()
        {
            // This runs fire-and-forget. The answer comes back as a "URL:" message on the response
            // pipe handled by HandleResponseMsg.
            Task.Run(() => { return SendBrowserCmd("GETURL"); });
        }

        public static void SendRegionBrowserUrl(string url)
        {
            // Static, so AppStartupHandler and OpenBrowserWithUrl can both use it. The command
            // sent is "GO:" followed by the address.
            Task.Run(() => { return SendBrowserCmd("GO:" + url); });
        }

        private static async Task SendBrowserCmd(string cmd)
        {
            try
            {
                // Connects as a write-only client with a one-second timeout and sends a single
                // line. A timeout or a missing browser ends in the empty catch, and the command is
                // dropped.
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "selroto.regionbrowser.cmds", PipeDirection.Out))
                {
                    await pipe.ConnectAsync(1000);
                    using (StreamWriter sw = new StreamWriter(pipe))
                    {
                        await sw.WriteLineAsync(cmd);
                        await sw.FlushAsync();
                    }
                }
            }
            catch
            {
                return;
            }
        }

        #endregion

        #region Window Handlers

        private void RegionEditorWin_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once so this setup runs only for the first Loaded.
            Loaded -= RegionEditorWin_Loaded;

            // The region preview is kept directly beneath this editor (see RegionPreviewWndProc).
            HwndSource previewSource = HwndSource.FromHwnd(new WindowInteropHelper(m_regionPreview).Handle);
            if (previewSource != null)
            {
                m_regionPreviewHook = RegionPreviewWndProc;
                previewSource.AddHook(m_regionPreviewHook);
            }

            // IsBrowserPreset is decided only here, so before Loaded it reads false.
            IsBrowserPreset = EditorPreset.Application?.IsRegionBrowser ?? false;
            if (!IsBrowserPreset)
            {
                return;
            }

            // A browser preset listens for the region browser's answers ("URL:<address>"), and asks
            // for the open address whenever the editor comes back to the front, so OK can tell
            // whether the user browsed away from the preset's address.
            m_startingUrl = EditorPreset.BrowserUrl;
            m_pipeServerCancellationToken = new CancellationTokenSource();
            // The task is discarded on purpose. It loops until Closing cancels the token.
            _ = PipeServerRunner("selroto.regionbrowser.resp", PipeDirection.In, HandleResponseMsg);
            Activated += RegionEditorWin_Activated;
        }

        private void RegionEditorWin_Activated(object sender, EventArgs e)
        {
            // An address is requested only while the application is running.
            if (EditorPreset.Application?.IsRunning == true)
            {
                RequestCurrentUrl();
            }
        }

        private void RegionEditorWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cleanup undoes in turn each subscription and window created by the constructor,
            // Loaded and OpenRegionTool.
            Activated -= RegionEditorWin_Activated;
            m_pipeServerCancellationToken?.Cancel();
            if (EditorPreset.Application != null)
            {
                EditorPreset.Application.IsRunningChanged -= AppStartupHandler;
            }

            if (m_activeRegionTool?.IsVisible == true)
            {
                m_activeRegionTool.Close();
            }

            if (m_regionPreviewHook != null)
            {
                // The hook is removed before the preview window it is attached to is closed.
                HwndSource.FromHwnd(new WindowInteropHelper(m_regionPreview).Handle)?.RemoveHook(m_regionPreviewHook);
                m_regionPreviewHook = null;
            }
            m_regionPreview.Close();
        }

        #endregion

        #region Dialog Button Controls

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseLeftButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            // Lets the custom title bar move the window. DragMove works only while the left mouse
            // button is held down.
            DragMove();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // OK does nothing while the preset has no regions.
            if (!EditorPreset.Regions.Any())
            {
                return;
            }

            if (m_needToConfirmUrlUpdate && m_startingUrl != EditorPreset.BrowserUrl)
            {
                // The labels are swapped on purpose: "Use Original" is the OK button, so a true
                // result restores m_startingUrl. "Update" is the cancel button and keeps the
                // address the browser reported. For example, starting at address A and browsing to
                // B, choosing Use Original stores A again.
                bool? dialogModelResult = DialogModel.OpenDialog(new DisplayWarningDialog("Change URL?", "The open URL doesn't match the URL stored in the preset. Update the preset URL to match?")
                {
                    CancelLabel = "Update",
                    OkLabel = "Use Original"
                }, this).DialogResult;

                if (dialogModelResult == true)
                {
                    EditorPreset.BrowserUrl = m_startingUrl;
                }
            }

            ShowResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Other Controls Handlers

        // Define new region for current app
        private void DefineNewRegionButton_Click(object sender, RoutedEventArgs e)
        {
            // The same pattern as EditRegion: warn when the URL is missing, launch if needed and
            // replay this click once the application runs.
            if (IsBrowserPreset && !BrowserUrlWarning())
            {
                return;
            }
            if (!MakeSureAppIsRunning(() => { DefineNewRegionButton_Click(sender, e); }))
            {
                return;
            }
            OpenRegionTool();
        }

        private void OpenRegionTool(CaptureRegion initialRegion = null)
        {
            // For an existing region, that region becomes the selection and is marked as being
            // edited before the tool opens.
            if (initialRegion != null)
            {
                SelectedRegion = initialRegion;
                SelectedRegion.IsEditing = true;
            }

            // Open window with rect on top of app

            // initialize rect to parent app
            int initial_left = 0;
            int initial_top = 0;
            int initial_width = 320;
            int initial_height = 240;

            // When the application is not running, or its coordinates are unavailable, the tool
            // starts at 0,0 with a size of 320 by 240.
            if (EditorPreset.Application != null && EditorPreset.Application.IsRunning)
            {
                Dictionary<string, int> rawAppCoords = EditorPreset.Application.GetWindowCoords(0, largerThanParent: true, clipToScreen: true);
                if (rawAppCoords != null)
                {
                    RunningProcess proc = EditorPreset.Application.GetRunningProcess();
                    if (proc != null)
                    {
                        // A minimized window is shown again and its coordinates are read a second
                        // time without clipping to the screen. Otherwise the window is only
                        // brought to the foreground.
                        if (rawAppCoords.ContainsKey("minimized") && rawAppCoords["minimized"] != 0)
                        {
                            NATIVE_UTIL.ShowWindow(proc.TargetWindow, 1);
                            rawAppCoords = EditorPreset.Application.GetWindowCoords(0, largerThanParent: true, clipToScreen: false);
                        }
                        else
                        {
                            NATIVE_UTIL.SetForegroundWindow(proc.TargetWindow);
                        }
                    }

                    // The dpi entry is a percentage. Example: dpi 150, left 300, right 1260 gives
                    // a scale of 1.5, left 200 and width |840 - 200| = 640. A missing dpi means a
                    // scale of 1, and width and height never drop below 64.
                    double dpi = rawAppCoords.GetValueOrDefault("dpi", 100) / 100.0;
                    initial_left = (int)(rawAppCoords.GetValueOrDefault("left", 0) / dpi);
                    initial_top = (int)(rawAppCoords.GetValueOrDefault("top", 0) / dpi);
                    initial_width = (int)Math.Max(Math.Abs(rawAppCoords.GetValueOrDefault("right", 320) / dpi - initial_left), 64);
                    initial_height = (int)Math.Max(Math.Abs(rawAppCoords.GetValueOrDefault("bottom", 240) / dpi - initial_top), 64);
                }
            }

            // Open pop-up to let user define location/size of a new region
            if (m_activeRegionTool?.IsVisible == true)
            {
                // Only one tool is open at a time. Closing the old one fires its Closed handler,
                // which clears the field and restores opacity before the new tool is assigned.
                m_activeRegionTool.Close();
            }

            if (initialRegion != null)
            {
                // An existing region opens with its own rectangle and name, together with the
                // application's bounds.
                m_activeRegionTool = new RegionTool(EditorPreset.Application, new Rect(initialRegion.Left, initialRegion.Top, initialRegion.Width, initialRegion.Height), initial_left, initial_top, initial_width, initial_height, initialRegion.Name);
            }
            else
            {
                m_activeRegionTool = new RegionTool(EditorPreset.Application, initial_left, initial_top, initial_width, initial_height);
            }

            m_activeRegionTool.Owner = this;
            m_activeRegionTool.AddRegionCommand = new DelegateCommand<Int32Rect>(rect =>
            {
                // The region is added through the preset's command. The tool then learns the name
                // of the region that was appended last, and the stored window size is cleared.
                EditorPreset.AddRegionCommand.Execute(rect);
                if (EditorPreset.Regions.Any())
                {
                    m_activeRegionTool.NewRegionName = EditorPreset.Regions.Last().Name;
                }
                StoredWindowWidth = 0;
                StoredWindowHeight = 0;
            });

            m_activeRegionTool.UpdateRegionCommand = new DelegateCommand<Int32Rect>(rect =>
            {
                // Each value is written to its coordinate box and pushed through that box's
                // binding, if one exists, so the bound source updates as if the user had typed it.
                LeftCoordTextBox.SetCurrentValue(TextBox.TextProperty, rect.X.ToString());
                LeftCoordTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                TopCoordTextBox.SetCurrentValue(TextBox.TextProperty, rect.Y.ToString());
                TopCoordTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                WidthCoordTextBox.SetCurrentValue(TextBox.TextProperty, rect.Width.ToString());
                WidthCoordTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                HeightCoordTextBox.SetCurrentValue(TextBox.TextProperty, rect.Height.ToString());
                HeightCoordTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                StoredWindowWidth = 0;
                StoredWindowHeight = 0;
                if (SelectedRegion != null)
                {
                    SelectedRegion.IsEditing = false;
                }
            });

            // Step backwards and forwards through the preset's regions while the region tool is open
            m_activeRegionTool.GoToPreviousRegionCommand = new DelegateCommand(() =>
            {
                // Steps back and wraps around. With 3 regions, index 0 goes to 2, and with no
                // selection (-1) the result -2 also wraps to the last region. With no regions the
                // index stays -1 and nothing happens.
                int newIndex = RegionListView.SelectedIndex - 1;
                if (newIndex < 0)
                {
                    newIndex = EditorPreset.Regions.Count - 1;
                }

                if (newIndex >= 0)
                {
                    if (SelectedRegion != null)
                    {
                        SelectedRegion.IsEditing = false;
                    }
                    SelectedRegion = EditorPreset.Regions[newIndex];

                    m_activeRegionTool.UpdateRegion(SelectedRegion.Name, new Rect(
                        SelectedRegion.Left, SelectedRegion.Top, SelectedRegion.Width, SelectedRegion.Height));
                    SelectedRegion.IsEditing = true;
                }
            });

            m_activeRegionTool.GoToNextRegionCommand = new DelegateCommand(() =>
            {
                // Steps forward and wraps around. The last index goes to 0, and no selection (-1)
                // goes to 0. With no regions the index 0 fails the bounds check.
                int newIndex = RegionListView.SelectedIndex + 1;
                if (newIndex >= EditorPreset.Regions.Count)
                {
                    newIndex = 0;
                }

                if (newIndex < EditorPreset.Regions.Count)
                {
                    if (SelectedRegion != null)
                    {
                        SelectedRegion.IsEditing = false;
                    }
                    SelectedRegion = EditorPreset.Regions[newIndex];

                    m_activeRegionTool.UpdateRegion(SelectedRegion.Name, new Rect(
                        SelectedRegion.Left, SelectedRegion.Top, SelectedRegion.Width, SelectedRegion.Height));
                    SelectedRegion.IsEditing = true;
                }
            });

            m_activeRegionTool.Closed += (s, ev) => {
                // After closing, the field is cleared, the editor is made visible again, a
                // selection is guaranteed whenever regions exist, and every IsEditing flag is
                // cleared.
                m_activeRegionTool = null;
                this.Opacity = 1;
                if (SelectedRegion == null && EditorPreset.Regions.Any())
                {
                    SelectedRegion = EditorPreset.Regions.Last();
                }

                EditorPreset.Regions.Where(x => x.IsEditing).ForEach(r => r.IsEditing = false);
            };

            // The editor is hidden by opacity rather than closed, so it keeps running and owns the
            // tool.
            this.Opacity = 0;
            m_activeRegionTool.Show();
        }

        private void AssignRegionsToInputsButton_Click(object sender, RoutedEventArgs e)
        {
            // regCount counts every region, including those skipped, so the name uses the region's
            // 1-based position. For example, the second region assigned to input 3 triggers
            // "input3_video_source" with source "Region Capture (Region 2)".
            int regCount = 0;
            foreach (var reg in EditorPreset.Regions)
            {
                ++regCount;
                if (reg.AutoAssignable && reg.AssignedInput >= 1)
                {
                    string sourceName = String.Format("Region Capture (Region {0})", regCount);
                    string shortcut_name = String.Format("input{0}_video_source", reg.AssignedInput);
                    ShortcutEventArgs args = new ShortcutEventArgs();
                    args.ShortcutName = shortcut_name;
                    args.SetValue("source_name", sourceName);
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args, false);
                }
            }
        }

        private void TextBox_KeyDownFocusChange(object sender, KeyEventArgs e)
        {
            // Only Enter, Return and Tab are taken over. All other keys reach the TextBox
            // normally.
            if (e.Key != Key.Return && e.Key != Key.Enter && e.Key != Key.Tab)
            {
                return;
            }

            TextBox tbox = sender as TextBox;
            if (tbox == null)
            {
                return;
            }

            // Marking the key handled stops the TextBox from processing it. Shift+Tab moves focus
            // backwards and every other case moves forwards.
            e.Handled = true;

            FocusNavigationDirection direction = e.Key == Key.Tab && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) ?
                FocusNavigationDirection.Previous : FocusNavigationDirection.Next;
            tbox.MoveFocus(new TraversalRequest(direction));
        }

        #endregion

        #region Browser mode handlers

        private bool BrowserUrlWarning()
        {
            // An empty URL shows a warning, moves focus to the address box and returns false.
            // Callers then abandon their action.
            if (String.IsNullOrEmpty(EditorPreset.BrowserUrl))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("URL Required",
                    "Please enter a URL first."), this);
                WebAddressTextBox.Focus();
                return false;
            }
            return true;
        }

        private void OpenBrowserWithUrl()
        {
            if (!BrowserUrlWarning())
            {
                return;
            }

            if (!EditorPreset.BrowserUrl.Contains("://"))
            {
                EditorPreset.BrowserUrl = "https://" + EditorPreset.BrowserUrl;
            }

            string url = EditorPreset.BrowserUrl.Trim();

            // When a launch is needed, the address is sent later by AppStartupHandler from
            // EditorPreset.BrowserUrl, not from this trimmed copy.
            if (!MakeSureAppIsRunning())
            {
                return;
            }

            SendRegionBrowserUrl(url);
        }

        private void OpenBrowserButton_Click(object sender, RoutedEventArgs e)
        {
            OpenBrowserWithUrl();
        }

        private void WebAddressTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox_KeyDownFocusChange(sender, e);
            // The address is opened only when the key was Enter, Return or Tab, the keys that
            // TextBox_KeyDownFocusChange marks handled.
            if (!e.Handled)
            {
                return;
            }

            OpenBrowserWithUrl();
        }

        #endregion

        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            // Maximizes now if the application is running; otherwise the same call is replayed
            // after the launch.
            if (IsBrowserPreset && !BrowserUrlWarning())
            {
                return;
            }
            if (!MakeSureAppIsRunning(() => { EditorPreset.Application?.PseudoMaximize(true); }))
            {
                return;
            }
            EditorPreset.Application?.PseudoMaximize(true);
        }
    }
}
