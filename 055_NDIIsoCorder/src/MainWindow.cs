/*
 * Runs the main window of a multi-input video recording UI. It builds preview workspaces for
 * either 16 or 2 inputs, and radio buttons pick which workspace fills the primary monitor.
 * Workspaces and scope inputs are grouped into display groups, which a dependency property
 * switches. Recordings are started and stopped per input through a RecordingController after the
 * record paths are checked, and configuration writes are wrapped in change blocks that retry until
 * the change syncs. A static window hook turns raw Win32 mouse messages over preview windows into
 * WPF input events. On closing, the window saves workspace choices, folders and file names to the
 * serialized settings and the session.
 */
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Input;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing.Imaging;
using API;
using Framework.UI;
using Framework.UI.Video;
using Components.UI.RemoteCapture;
using Components.UI;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Config;
using static Framework.UI.Graphics.Display;
using static Framework.UI.Graphics.DisplayManager;
using static System.Runtime.InteropServices.Marshal;
using ComboBox = System.Windows.Controls.ComboBox;
using static Components.UI.RemoteCapture.NativeMethods;
using Framework.UI.Video.Network.Output;
using InfoWidget = Components.UI.WindowedControls.InfoWidget;
using WindowDragger = Framework.UI.WindowDragger;
using static System.Environment;
using Framework.UI.Video.Network;
using Components.UI.VideoControls;
using Components.UI.Services;

namespace NDIIsoCorder
{
    #region MainWindow

    public partial class MainWindow : TeldeFenWindow
    {
        #region Fields

        /// <summary>
        /// Zero-based display group with a default of 0. Every change runs
        /// DisplayGroupNumChangedCallback, which moves the primary workspace selection and the
        /// scope inputs into the new group while keeping their position inside the group.
        /// </summary>
        public static readonly DependencyProperty DisplayGroupNumProperty =
            DependencyProperty.Register(
                "DisplayGroupNum",
                typeof(int),
                typeof(MainWindow),
                new UIPropertyMetadata(0, DisplayGroupNumChangedCallback));

        /// <summary>
        /// Created in the constructor from the app's record configuration and the external input
        /// view models. Every start or stop of a recording in this window goes through it, whether
        /// from a single input toggle or from StartStopRecording.
        /// </summary>
        protected RecordingController m_recordingController;

        /// <summary>
        /// Count of workspace buttons in one display group. A button index maps to its group by
        /// dividing by 6 and to its slot in the group by taking the remainder: index 14 is group 2,
        /// slot 2.
        /// </summary>
        protected static readonly int m_numWorkspacesPerGroup = 6;
        /// <summary>
        /// Count of inputs in one display group, used to shift scope inputs between groups. Input 5
        /// sits at position 5 % 4 = 1, so under group 2 it becomes 2 * 4 + 1 = 9.
        /// </summary>
        protected static readonly int m_numInputsPerGroup = 4;

        protected bool m_IsSourceManagerOpen;
        /// <summary>
        /// Filled by InitWorkspacesButtons only when the app has four inputs.
        /// GetSelectedDisplayGroupOffset reads which of these buttons is checked.
        /// </summary>
        protected List<RadioButton> m_DisplayGroupButtons = new List<RadioButton>();

        /// <summary>
        /// Set by SetWindowMode. When true, OnWindowModeSizeChanged makes the main grid follow the
        /// window's own size instead of the display size.
        /// </summary>
        private bool m_IsInWindowMode = false;

        /// <summary>
        /// Handle of the named Win32 event that the constructor creates and signals once the window
        /// is built.
        /// </summary>
        private IntPtr m_UIConfiguredEvent = IntPtr.Zero;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Builds state in a fixed order. The settings, tally states and ext config view models
        /// come first, because the RecordingController is handed ExternalInputViewModels.
        /// Workspaces are built after InitializeComponent, because they are placed into named
        /// elements of the markup.
        /// </summary>
        public MainWindow(App theApp)
        {
            m_App = theApp;
            if (m_App != null)
            {
                m_SwitcherDisplaySettings = m_App.SwitcherDisplaySettings;
                if (m_SwitcherDisplaySettings != null)
                {
                    // ClearWindows runs only when the app supplies switcher display settings.
                    // OnSaveForExit makes the same call before releasing them.
                    ClearWindows();
                }
            }

            // Sized by the app's input count. Later code reads and writes PrimaryMonitorWorkspace,
            // SecondaryMonitorWorkspace and the folders on this object.
            m_SerializedSettings = new SerializedSettings(m_App.NumInputs);

            InitTallyStates();
            SetupExtConfigViewModels();

            m_recordingController = new RecordingController("UI|record_config:response", m_App.RecordConfiguration, ExternalInputViewModels);
            m_MachineInfo = new MachineInfo();
            
            HandlePopupActions();

            this.InitializeComponent();
            
            // Polls every two seconds. OnMouseTimerTick hides the cursor while the full-frame
            // preview is shown and GetIdleTime reports more than 2000.
            m_MouseTimer = new System.Windows.Threading.DispatcherTimer();
            m_MouseTimer.Interval = TimeSpan.FromSeconds(2);
            m_MouseTimer.Tick += new EventHandler(OnMouseTimerTick);
            m_MouseTimer.Start();

            // Activation hides the taskbar if the window is on the primary screen, and
            // deactivation shows it again; see HideTaskBar.
            this.Activated += new EventHandler(OnMainWindowActivated);
            this.Deactivated += new EventHandler(OnMainWindowDeactivated);

            m_SetupConfigPopup = Configuration_panel_popup;

            // InitWorkspaces must run before InitWorkspacesButtons. The button step selects a
            // workspace by matching button tags against m_InputWorkspaces, so with no workspaces
            // in the list nothing would be shown.
            InitWorkspaces();
            InitWorkspacesButtons();

            m_PrimaryInputContainer = InputsContainer;

            // Full-frame workspaces exist only when the app supports full-frame preview.
            // OnPreviewKeyDown walks them when Escape is pressed.
            if (m_App.SupportsFullFramePreview)
            {
                InitFullFrameWorkspaces();
            }
           
            // Each display change re-applies the current window mode, so the window and grid are
            // resized to the new primary display mode.
            Framework.UI.Graphics.DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

            SetUpRecordFolders();
            SetMediaControllerMediaAddedEvents();

            HandleExtInputVideoSourceChanges();
            HandleExtOutputVideoSourceChanges();

            // Creates a manual-reset event that starts unsignaled and sets it at once. Because it
            // is manual-reset, it stays signaled, and any process that opens the same name sees it
            // set once construction has finished.
            m_UIConfiguredEvent = CreateEvent(IntPtr.Zero, true, false, "ISOCORDER_UI_STARTED");
            SetEvent(m_UIConfiguredEvent);
        }

        #endregion // Constructors

        /// <summary>
        /// Walks the visual tree depth first and yields lazily every descendant of type T, not
        /// depObj itself. A child is yielded before its own descendants. A null root yields
        /// nothing. Matching does not stop the descent, so a RadioButton nested inside another
        /// RadioButton is also returned.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
        /// <summary>
        /// Collects the primary monitor's workspace radio buttons and then restores the saved
        /// workspace. Four-input apps take every RadioButton under DisplayMonitor1 and one per
        /// DisplayGroup child. Other apps take one button per direct child of SoloMonitor.
        /// </summary>
        protected void InitWorkspacesButtons()
        {
            // Both named elements must exist even on the SoloMonitor path; otherwise no buttons
            // are collected and no workspace is selected.
            if ( DisplayMonitor1 == null || DisplayGroup == null ) return;

            if (m_App.HasFourInputs)
            {
                // Find all the radio buttons for the main preview - select the active one later
                foreach (RadioButton rb in FindVisualChildren<RadioButton>(DisplayMonitor1))
                {
                    m_PrimaryMonitorButtons.Add(rb);
                }

                // Find all the radio buttons that select the source group for the main preview
                foreach (UIElement el in DisplayGroup.Children.Cast<UIElement>())
                {
                    // Takes the RadioButton found inside each group child. Children without one
                    // are skipped, so list positions count only real buttons.
                    RadioButton groupButton = el.GetVisualChild<RadioButton>();
                    if (groupButton != null)
                    {
                        m_DisplayGroupButtons.Add(groupButton);
                    }
                }
            }
            else
            {
                foreach (UIElement el in SoloMonitor.Children.Cast<UIElement>())
                {
                    RadioButton btn = el.GetVisualChild<RadioButton>();
                    if (btn != null)
                    {
                        m_PrimaryMonitorButtons.Add(btn);
                    }
                }
            }

            // With no buttons, nothing is selected and DisplayGroupNum keeps its current value.
            if (m_PrimaryMonitorButtons.Count > 0)
            {
                // activate the selected workspace for the current display group
                int activeWorkspace = SerializedSettings.PrimaryMonitorWorkspace;
                // A saved index outside the list falls back to the first workspace. Examples are
                // -1, saved when no button was checked at exit, or 20 when there are 16 buttons.
                int activeWorkspaceIndex = (activeWorkspace >= 0 && activeWorkspace < m_PrimaryMonitorButtons.Count ) ? activeWorkspace : 0;

                OnSelectWorkspace(m_PrimaryMonitorButtons[activeWorkspaceIndex], null);
                // The group follows from the button index: index 14 gives 14 / 6 = 2. Setting the
                // group runs the changed callback, which computes 2 * 6 + 14 % 6 = 14, finds that
                // it is already checked and only syncs the scopes. If the group stays 0, the
                // property does not change and no callback runs.
                DisplayGroupNum = activeWorkspaceIndex / m_numWorkspacesPerGroup;
            }
        }

        #region SetupWorkspaces

        /// <summary>
        /// m_InputWorkspaces is created elsewhere. When it is null, no workspaces are added and
        /// OnSelectWorkspace later returns early.
        /// </summary>
        protected void InitWorkspaces()
        {
            if (m_InputWorkspaces != null)
            {
                PopulateIsocorderWorkSpaces(m_InputWorkspaces);
            }
        }

        /// <summary>
        /// Builds the workspace list for exactly two input counts, 16 and 2; any other count leaves
        /// the list unchanged. Each Tag is the key OnSelectWorkspace compares with a button's Tag
        /// text, so a button without a workspace of the same tag selects nothing.
        /// </summary>
        private void PopulateIsocorderWorkSpaces(List<WorkspaceBase> workspaces)
        {
            // For 16 inputs the order is 16 full-screen workspaces tagged "0" to "15", then four
            // quads starting at inputs 0, 4, 8 and 12, then four scope workspaces with the same
            // starts, 24 workspaces in all.
            if (m_App.NumInputs == 16)
            {
                for (int i = 0; i < m_App.NumInputs; i++)
                {
                    // Each full-screen workspace gets the input number as its text tag and as its
                    // preview tag, so the button tagged "3" shows input 3.
                    InputWorkspace_FullScreen ws = new InputWorkspace_FullScreen(this);
                    ws.Tag = i.ToString();
                    ws.SetInputPreviewTag(i);
                    workspaces.Add(ws);
                }

                InputWorkspace_1_4 quad_1_4 = new InputWorkspace_1_4(this);
                quad_1_4.Tag = "Quad";
                workspaces.Add(quad_1_4);

                quad_1_4 = new InputWorkspace_1_4(this, 4);
                quad_1_4.Tag = "Quad_5_8";
                workspaces.Add(quad_1_4);

                quad_1_4 = new InputWorkspace_1_4(this, 8);
                quad_1_4.Tag = "Quad_9_12";
                workspaces.Add(quad_1_4);

                quad_1_4 = new InputWorkspace_1_4(this, 12);
                quad_1_4.Tag = "Quad_13_16";
                workspaces.Add(quad_1_4);
                
                VectorscopeWorkspace vectorScopeWs = new VectorscopeWorkspace(this);
                vectorScopeWs.Tag = "Scopes";
                workspaces.Add(vectorScopeWs);

                vectorScopeWs = new VectorscopeWorkspace(this,4);
                vectorScopeWs.Tag = "Scopes_5_8";
                workspaces.Add(vectorScopeWs);

                vectorScopeWs = new VectorscopeWorkspace(this, 8);
                vectorScopeWs.Tag = "Scopes_9_12";
                workspaces.Add(vectorScopeWs);

                vectorScopeWs = new VectorscopeWorkspace(this, 12);
                vectorScopeWs.Tag = "Scopes_13_16";
                workspaces.Add(vectorScopeWs);
            }
            else if( m_App.NumInputs == 2 )
            {
                // For two inputs the order is "Dual", "Landscape", then the full-screen workspaces
                // "0" and "1".
                InputWorkSpace_1_2 DualWs = new InputWorkSpace_1_2(this);
                DualWs.Tag = "Dual";
                workspaces.Add(DualWs);

                InputWorkspace_1_2_LandScape LandscapeWs = new InputWorkspace_1_2_LandScape(this);
                LandscapeWs.Tag = "Landscape";
                workspaces.Add(LandscapeWs);

                for (int i = 0; i < m_App.NumInputs; i++)
                {
                    InputWorkspace_FullScreen ws = new InputWorkspace_FullScreen(this);
                    ws.Tag = i.ToString();
                    ws.SetInputPreviewTag(i);
                    workspaces.Add(ws);
                }
            }
        }

        #endregion // SetupWorkspaces

        /// <summary>
        /// Invalidates and forces a synchronous layout pass, so the layout is current before
        /// SetupLayoutContainers sets the window and grid sizes.
        /// </summary>
        private void AdjustDisplaySizes()
        {
            InvalidateMeasure();
            InvalidateVisual();

            UpdateLayout();

            SetupLayoutContainers();
        }

        /// <summary>
        /// Puts the window into a borderless, non-resizable, normal state sized to the primary
        /// display. Both size handlers are detached first, so the synchronous layout done here does
        /// not raise them. Calling this again, as OnDisplaySettingsChanged does, re-subscribes them
        /// only once. Removing a handler that was never added does nothing.
        /// </summary>
        private void SetWindowMode(bool windowMode)
        {
            m_IsInWindowMode = windowMode;

            // Remove all event handlers
            this.SizeChanged -= OnSizeChanged;
            this.SizeChanged -= OnWindowModeSizeChanged;

            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.None;
            this.WindowState = WindowState.Normal;

            AdjustDisplaySizes();

            // OnSizeChanged is attached in both modes, so later resizes always schedule a refresh.
            this.SizeChanged += OnSizeChanged;

            if (windowMode)
            {
                // Only in window mode does the grid track the window's size.
                this.SizeChanged += OnWindowModeSizeChanged;
            }

            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();

            // Need to wait till the rest of the UI elements are laid out
            DeferRefresh(100);
        }

        private bool IsInWindowMode()
        {
            return m_IsInWindowMode;
        }

        /////////////////////////////////////////////////////////////////

        #region Properties

        public RecordingController TheRecordingController
        {
            get { return m_recordingController; }
        }

        public int DisplayGroupNum
        {
            get { return (int)GetValue(DisplayGroupNumProperty); }
            set { SetValue(DisplayGroupNumProperty, value); }
        }

        #endregion  // Properties

        /// <summary>
        /// Keeps the same slot inside the group when the group changes. With 6 workspaces per
        /// group, moving from workspace 8 (group 1, slot 2) to group 3 selects 3 * 6 + 2 = 20. That
        /// happens only if that many buttons exist and the index differs from the current one;
        /// otherwise the selection stays. The scope sync runs in every case.
        /// </summary>
        private static void DisplayGroupNumChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            MainWindow win = sender as MainWindow;
            // The callback is static, so the instance comes from the sender. A sender of any other
            // type is ignored.
            if (win == null) return;

            int newDisplayGroupNum = (int)e.NewValue;

            // my current workspace
            int currentWorkspaceIndex = win.m_PrimaryMonitorButtons.FindIndex(v => v.IsChecked.GetValueOrDefault());
            int inputIndex = currentWorkspaceIndex % m_numWorkspacesPerGroup;

            // set preview buttons for group
            int groupWorkspaceIndex = (newDisplayGroupNum * m_numWorkspacesPerGroup) + inputIndex;

            if (groupWorkspaceIndex > -1 &&
                groupWorkspaceIndex < win.m_PrimaryMonitorButtons.Count &&
                groupWorkspaceIndex != currentWorkspaceIndex)
            {
                win.OnSelectWorkspace(win.m_PrimaryMonitorButtons[groupWorkspaceIndex], null);
            }

            // Switch scope inputs to the new group if different from the current group
            win.SyncScopeSelectionToCurrentDisplayGroup();
        }

        /// <summary>
        /// Moves each scope window to the same position in the current input group. A scope on
        /// input 6 keeps position 6 % 4 = 2: under group 0 it moves to input 2, and under group 3
        /// to input 14. Windows already on the computed input are left as they are.
        /// </summary>
        private void SyncScopeSelectionToCurrentDisplayGroup()
        {
            // scope preview are attached to inputs only, so adjust their inputs to match the current input group
            foreach (PreviewWindow win in m_ScopesPreviewWindows)
            {
                int prevInput = win.PreviousScopeInput;
                int prevInputIndex = prevInput % m_numInputsPerGroup;

                int newInput = (DisplayGroupNum * m_numInputsPerGroup) + prevInputIndex;
                if (prevInput != newInput)
                {
                    SyncScopeSelectionToCurrentDisplayGroup(win, newInput);
                }
            }
        }

        /// <summary>
        /// Moves one scope window to an input of the current group: it remembers the input and,
        /// when it follows the selection (its tag is no input number, as the waveform's and the
        /// vectorscope's), shows that input.
        /// </summary>
        private void SyncScopeSelectionToCurrentDisplayGroup(PreviewWindow scopesWindow, int input)
        {
            // The input is stored before the tag check, so windows whose tag is an input number
            // still record the group-adjusted input, even though their source is not refreshed.
            // The title changes only when the input has a matching network output; otherwise the
            // old title stays.
            scopesWindow.PreviousScopeInput = input;

            int tagNum;
            if (int.TryParse(scopesWindow.Tag as string, out tagNum))
            {
                return;
            }

            WaveformVectorscopeControl scopes = scopesWindow as WaveformVectorscopeControl;
            if (scopes != null && input < m_App.NetworkOutputConfiguration.Outputs.Count)
            {
                scopes.Title = m_App.NetworkOutputConfiguration.Outputs[input].Id;
            }
            scopesWindow.UpdatePreviewSource();
        }

        /// <summary>
        /// Hidden windows and non-preview senders are ignored before the base call. The count of
        /// registered scope windows is compared before and after the base call, so the group sync
        /// runs only when that call added a new window.
        /// </summary>
        public override void OnScopesPreviewLoaded(object sender, RoutedEventArgs e)
        {
            PreviewWindow win = sender as PreviewWindow;
            if (win == null || !win.IsVisible) return;

            int winCount = m_ScopesPreviewWindows.Count;

            base.OnScopesPreviewLoaded(sender, e);

            if (m_ScopesPreviewWindows.Count > winCount) SyncScopeSelectionToCurrentDisplayGroup();
        }

        /// <summary>
        /// Converts the primary display mode from pixels to WPF units by dividing by PrimaryDpi /
        /// 100. With PrimaryDpi 150 the scaling is 1.5, so a 1920 x 1080 mode at 0,0 gives a window
        /// of 1280 x 720 at 0,0. The grid is pinned top-left at the same size.
        /// </summary>
        private void SetupLayoutContainers()
        {
            double scaling = Framework.UI.Graphics.Display.PrimaryDpi / 100.0;
            Framework.UI.Graphics.Display display = Framework.UI.Graphics.DisplayManager.PrimaryDisplay;
            this.Left = display.CurrentDisplayMode.Left / scaling;
            this.Top = display.CurrentDisplayMode.Top / scaling;
            Width = display.CurrentDisplayMode.Width / scaling;
            Height = display.CurrentDisplayMode.Height / scaling;

            this.MainGrid.Visibility = Visibility.Visible;
            this.MainGrid.VerticalAlignment = VerticalAlignment.Top;   
            this.MainGrid.HorizontalAlignment = HorizontalAlignment.Left;
            double width = display.CurrentDisplayMode.Width / scaling;
            double height = display.CurrentDisplayMode.Height / scaling;
            /* Setting the width to the same size it already is causes bizarreness */
            this.MainGrid.Width = this.MainGrid.Width == width ? width + 0.01 : width;
            this.MainGrid.Height = this.MainGrid.Height == height ? height + 0.01 : height;
        }

        /// <summary>
        /// Any toggle click of a mute button rebuilds the VU configuration; senders that are not
        /// toggle buttons are ignored.
        /// </summary>
        private void OnAudioMuteToggledClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == null)
            {
                return;
            }

            // we need to refresh the Vu for muted inputs
            SetupSwitcherVuXML();
        }

        private void OnExtOutputSourcesComboSelectionChanged( object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the first input index of the checked display group, four inputs per group. With
        /// the third button checked it returns 2 * 4 = 8. With no button checked, or no buttons at
        /// all, it returns 0.
        /// </summary>
        private int GetSelectedDisplayGroupOffset()
        {
            int selectedIndex = 0;

            if (m_DisplayGroupButtons != null)
            {
                for (int i = 0; i < m_DisplayGroupButtons.Count; ++i)
                {
                    if (m_DisplayGroupButtons[i].IsChecked.Value)
                    {
                        selectedIndex = i;
                        break;
                    }
                }
            }

            return selectedIndex * 4;
        }

        /// <summary>
        /// Only buttons in the "DisplayMonitor1" or "SoloMonitor" groups swap workspaces. The first
        /// workspace whose Tag text equals the button's Tag is marked primary and becomes the
        /// content of InputsContainer, and the button is checked, which unchecks the others in its
        /// group. Every call, even one with no match, turns off the full-frame preview, schedules a
        /// refresh and closes the display widget popup.
        /// </summary>
        private void OnSelectWorkspace(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;

            if (radioButton != null)
            {
                bool isPrimaryMonitor =
                    radioButton.GroupName == "DisplayMonitor1" ||
                    radioButton.GroupName == "SoloMonitor";

                if (isPrimaryMonitor)
                {
                    List<WorkspaceBase> workspaces = m_InputWorkspaces;
                    if (workspaces == null) return;

                    foreach (WorkspaceBase w in workspaces)
                    {
                        // WorkSpaces
                        if (radioButton.Tag.ToString() == ((FrameworkElement)w).Tag.ToString())
                        {
                            radioButton.IsChecked = true;
                            w.IsPrimaryWorkspace = isPrimaryMonitor;

                            InputsContainer.Content = w;
                            break;
                        }
                    }
                }
            }

            ShowFullFramePreview = false;
            DeferRefresh();
            Display_widget_popup.IsOpen = false;
        }

        /// <summary>
        /// Escape closes every open popup. For each selected full-frame workspace, it then calls
        /// SetDisplayWorkspace with whether that workspace was primary and leaves the full-frame
        /// preview. Other keys pass through untouched.
        /// </summary>
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseAllOpenedPopups();

                // setup for fullscreen workspace
                foreach (WorkspaceBase ws in m_FullFrameWorkspaces)
                {
                    FullFrameWorkspace fs = ws as FullFrameWorkspace;
                    if (fs != null && fs.IsSelected)
                    {
                        SetDisplayWorkspace(fs.IsPrimaryWorkspace);
                        ShowFullFramePreview = false;
                    }
                }
            }
        }

        /// <summary>
        /// Attached only in window mode, and it also checks the flag. The grid takes the window's
        /// new size, so resizing the window to 800 x 600 makes the grid 800 x 600.
        /// </summary>
        private void OnWindowModeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsInWindowMode())
            {
                MainGrid.Width = e.NewSize.Width;
                MainGrid.Height = e.NewSize.Height;
            }
        }

        /// <summary>
        /// Re-applies the current mode, which resizes the window and grid to the primary display's
        /// new mode.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            SetWindowMode(IsInWindowMode());
        }

        #region MachineConfigurationTab

        /// <summary>
        /// Enter commits a non-empty name only when the reboot warning dialog returns true: the
        /// binding source is updated and the computer name is set. An empty name, or any other
        /// answer, restores the displayed text from the source. Escape also restores it. Both keys
        /// leave edit mode; other keys are ignored.
        /// </summary>
        private void OnMachineDisplayNamePreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null) return;

            BindingExpression textBinding = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            if (textBinding == null) return;

            if (e.Key == Key.Enter)
            {
                if (!String.IsNullOrEmpty(textBox.Text) && ShowRebootWarningDialog() == true)
                {
                    textBinding.UpdateSource();
                    MachineInfo.SetComputerName(textBox.Text);
                }
                else
                {
                    textBinding.UpdateTarget();
                }

                m_MachineInfo.IsMachineEditable = false;
            }
            else if (e.Key == Key.Escape)
            {
                textBinding.UpdateTarget();
                m_MachineInfo.IsMachineEditable = false;
            }
        }

        /// <summary>
        /// A click on any framework element enters edit mode. Focus goes to the named
        /// MachineDisplayNameText rather than to the sender, and all of its text is selected when
        /// it is a TextBox.
        /// </summary>
        private void OnMachineDisplayNameMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is FrameworkElement))
            {
                return;
            }

            FrameworkElement textControl = this.MachineDisplayNameText;
            if (textControl == null)
            {
                return;
            }

            if (m_MachineInfo != null)
            {
                m_MachineInfo.IsMachineEditable = true;
            }

            textControl.Focus();

            TextBox textBox = textControl as TextBox;

            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Ends edit mode and drops keyboard focus from the field.
        /// </summary>
        private void OnMachineDisplayNameLostFocus(object sender, RoutedEventArgs e)
        {
            m_MachineInfo.IsMachineEditable = false;
            Keyboard.ClearFocus();            
        }

        #endregion // MachineConfigurationTab

        #region RecorderConfigTab

        /// <summary>
        /// The recorder index is the InputNum of the row's view model, and rows without one are
        /// ignored. Recorders are indexed by input number, so each input needs a recorder at that
        /// position. The dialog starts at the last chosen record folder if that folder still
        /// exists. Any exception, including one from the dialog, ends the handler without a
        /// message.
        /// </summary>
        private void OnSetRecordPathButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button == null)
            {
                return;
            }

            ExtInputConfigViewModel configVM = button.DataContext as ExtInputConfigViewModel;
            int recorderIndex = (configVM != null) ? configVM.InputNum : -1;
            if (recorderIndex < 0)
            {
                return;
            }
            
            string defaultFileName = string.Empty;

            try
            {
                var dlgFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
                dlgFolderBrowser.Description = "Select the directory that you want to use for recording.";
                dlgFolderBrowser.RootFolder = System.Environment.SpecialFolder.MyComputer;
                if (!String.IsNullOrEmpty(m_RecordFolder))
                {
                    dlgFolderBrowser.SelectedPath = System.IO.Directory.Exists(m_RecordFolder) ? m_RecordFolder : string.Empty;
                }

                if (dlgFolderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    defaultFileName = dlgFolderBrowser.SelectedPath;
                    m_RecordFolder = defaultFileName;

                    // Inside a change block, the view model's folder and the recorder's Path are
                    // set to the folder plus the record file name. ".mov" is added when the name
                    // has no extension, so D:\Rec with "cam1" gives D:\Rec\cam1.mov. The body runs
                    // again until ChangedAndSync reports success.
                    using (var changes = new RootViewModel.ChangeBlock(m_App.RecordConfiguration))
                    {
                        do
                        {
                            int recordIndex = recorderIndex;
                            configVM.RecordFolder = dlgFolderBrowser.SelectedPath;
                            defaultFileName = Path.Combine(dlgFolderBrowser.SelectedPath, configVM.RecordFileName);

                            if (string.IsNullOrEmpty(System.IO.Path.GetExtension(defaultFileName)))
                            {
                                defaultFileName += ".mov";
                            }
                            m_App.RecordConfiguration.Recorders[recordIndex].Path = defaultFileName;
                        }
                        while (!m_App.RecordConfiguration.Owner.ChangedAndSync(changes));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Works like OnSetRecordPathButtonClicked but stores only the folder, in m_GrabFolder and
        /// on the view model. It uses no change block and builds no file path. Exceptions are
        /// swallowed in the same way.
        /// </summary>
        private void OnSetGrabPathButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button == null)
            {
                return;
            }

            ExtInputConfigViewModel configVM = button.DataContext as ExtInputConfigViewModel;
            int recorderIndex = (configVM != null) ? configVM.InputNum : -1;
            if (recorderIndex < 0)
            {
                return;
            }

            try
            {
                var dlgFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
                dlgFolderBrowser.Description = "Select the directory that you want to use for recording.";
                dlgFolderBrowser.RootFolder = System.Environment.SpecialFolder.MyComputer;
                if (!String.IsNullOrEmpty(m_GrabFolder))
                {
                    dlgFolderBrowser.SelectedPath = System.IO.Directory.Exists(m_GrabFolder) ? m_GrabFolder : string.Empty;
                }

                if (dlgFolderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    m_GrabFolder = dlgFolderBrowser.SelectedPath;
                    configVM.GrabFolder = dlgFolderBrowser.SelectedPath;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A click in a record text box focuses it and selects all of its text, so typing replaces
        /// the whole value.
        /// </summary>
        private void OnRecordTextPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Enter appends ".mov" to whatever text is present, so "take1" becomes "take1.mov", and
        /// then clears keyboard focus. Escape empties the box.
        /// </summary>
        private void OnRecordPathPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                if (e.Key == Key.Enter)
                {
                    string str = textBox.Text;
                    textBox.Text = string.Format("{0}.mov", str);
                    Keyboard.ClearFocus();
                }
                else if (e.Key == Key.Escape)
                {
                    textBox.Clear();
                }
            }
        }

        /// <summary>
        /// The Tag is the input index as text. With a recorder path set, checking starts a delayed
        /// recording into the input's record folder and unchecking stops it. With an empty path, a
        /// warning is shown, and a true or null answer opens the configuration panel. The toggle is
        /// then reset to unchecked, so it never stays on for an input without a path.
        /// </summary>
        private void OnRecordToggleClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == null)
            {
                return;
            }

            int index = System.Int32.Parse(tb.Tag.ToString());

            if (m_App.RecordConfiguration.Recorders[index].Path != string.Empty)
            {
                if (tb.IsChecked.Value)
                {
                    m_recordingController.StartRecordingDelayed(index, ExternalInputViewModels[index].RecordFolder);
                }
                else
                {
                    m_recordingController.StopRecording(index);
                }
            }
            else
            {
                if (ShowRecordPathNotSetWarningDialog(index).GetValueOrDefault(true))
                {
                    Configuration_panel_popup.IsOpen = true;
                }

                // turn off toggle
                tb.IsChecked = false;
            }
        }

        /// <summary>
        /// A button tagged "Record" starts recording on every input that can record, and any other
        /// tag stops them. Only the first NumInputs recorders are checked for a missing path.
        /// </summary>
        private void OnStartStopRecordingClicked(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) return;

            if (btn.Tag.ToString() == "Record")
            {
                bool startRecording = true;
                int inputWithoutPath = -1;
                // Any input with an empty path triggers the warning, which names the first such
                // input. Only an explicit false answer cancels; true or null go on to record.
                for (int i = 0; i < m_App.NumInputs; ++i)
                {
                    if (String.IsNullOrEmpty(m_App.RecordConfiguration.Recorders[i].Path))
                    {
                        startRecording = false;
                        inputWithoutPath = i;
                        break;
                    }
                }

                if (!startRecording && ShowRecordPathNotSetWarningDialog(inputWithoutPath) == false)
                    return;

                StartStopRecording(true);
            }
            else
            {
                StartStopRecording(false);
            }
        }

        /// <summary>
        /// Acts only on recorders that can record and have a non-empty path; the rest are skipped.
        /// The whole pass runs inside a change block and is repeated until ChangedAndSync succeeds,
        /// so the start or stop calls are issued again on each retry.
        /// </summary>
        private void StartStopRecording(bool record)
        {
            using (var patchChanged = new RootViewModel.ChangeBlock(m_App.RecordConfiguration))
            {
                do
                {
                    for (int i = 0; i < m_App.RecordConfiguration.Recorders.Count; ++i)
                    {
                        if(m_App.RecordConfiguration.Recorders[i].CanRecord &&
                            m_App.RecordConfiguration.Recorders[i].Path != string.Empty)
                        { 
                            if (record)
                            {
                                m_recordingController.StartRecordingDelayed(i, ExternalInputViewModels[i].RecordFolder);
                            }
                            else
                            {
                                m_recordingController.StopRecording(i);
                            }
                        }
                    }
                }
                while (!m_App.RecordConfiguration.Owner.ChangedAndSync(patchChanged));
            }
        }
        #endregion // RecorderConfigTab


        /// <summary>
        /// The preview's tag is mapped by GetSwitcherPreviewNum to an input number, which indexes
        /// both the external input view models and the app's source controllers. Without a grab
        /// path, a warning naming the output id is shown and nothing else happens. The snapshot
        /// settings are sent only when the input has a current source.
        /// </summary>
        public override void OnNetworkSnapShotClicked(object sender, EventArgs e)
        {
            // Get the output id to get the customized serverName and portNum
            InputVideoPreview win = sender as InputVideoPreview;
            if (win == null)
            {
                return;
            }

            string outputId = win.Tag as string;
            if (string.IsNullOrEmpty(outputId))
            {
                return;
            }

            // Get the corresponding input preview id
            int previewId = win.GetSwitcherPreviewNum(outputId);

            // Get the customized serverName, portNum, and grabFileName
            var outputConfig = win.NetworkOutputConfig;
            string grabFileName = ExternalInputViewModels[previewId].GrabFileName;
            if (string.IsNullOrEmpty(grabFileName))
            {
                // Default don't set the grab filename, use the output
                grabFileName = outputConfig.Id;
            }

            // Get the full grab path with grabFolderPath and grabFileName
            string grabPath = GetGrabPath(previewId, grabFileName, false);
            if (string.IsNullOrEmpty(grabPath))
            {
                ShowGrabPathNotSetWarningDialog(outputConfig.Id);
                return;
            }

            // Set the settings that needed when we use FreshChrome4Grab
            // 1 - serverName
            // 2 - serverPort
            // 3 - SnapshotFolderPath and FileName
            string serverName = string.Empty;
            string serverPort = string.Empty;
            var source = m_App.ExtInputVideoSourceControllerList[previewId].CurrentExternalSource;
            if (source != null)
            {
                // For a URLBURL NDISourceModel, the source's URL and Name are used. Other
                // NDISourceModel types, and ExternalInputModel sources, use a local host string
                // with the output's port and the output's name. Any other source type sends empty
                // server name and port strings together with the grab path.
                if (source.GetType() == typeof(NDISourceModel))
                {
                    var ndiSource = source as NDISourceModel;
                    serverName = ndiSource.Type == Components.UI.Services.Interfaces.Entities.TypeEnum.URLBURL
                        ? ndiSource.URL
                        : "127.0.0.1:" + outputConfig.PortNum.ToString();
                    serverPort = ndiSource.Type == Components.UI.Services.Interfaces.Entities.TypeEnum.URLBURL
                        ? ndiSource.Name
                        : outputConfig.Name;
                }
                else if (source.GetType() == typeof(ExternalInputModel))
                {
                    serverName = "127.0.0.1:" + outputConfig.PortNum.ToString();
                    serverPort = outputConfig.Name;
                }

                // set the network snapshot setting
                SetNetworkSnapShotFC4Settings(serverName, serverPort, grabPath);
            }
        }

        #region VgaWorkSpaces

        /// <summary>
        /// Hides the taskbar only when the screen containing the window's bounds is the primary
        /// screen and hide is true or null. Otherwise it shows the taskbar, so a window on a second
        /// screen never hides it.
        /// </summary>
        private void HideTaskBar(bool? hide)
        {
            if (System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)Left, (int)Top, (int)Width, (int)Height)).Primary == true &&
                    hide.GetValueOrDefault(true))
            {
                API.Taskbar.Hide();
            }
            else
            {
                API.Taskbar.Show();
            }
        }

        #endregion // VgaWorkSpaces

        #region OverlayEventHandling
        /// <summary>
        /// Only the Browse action is handled. m_MediaBrowser doubles as a guard, so a second browse
        /// while one is open returns at once. The finally block clears it on every exit, including
        /// the early return and exceptions.
        /// </summary>
        private void OnBrowseMediaClicked(object sender, ComboActionEventArgs e)
        {
            if (e.Action == ComboAction.Browse)
            {
                ExtSourcesMenu panel = sender as ExtSourcesMenu;
                if (panel == null) return;

                ExternalInputSourceController source = panel.DataContext as ExternalInputSourceController;
                if (source == null) return;

                if (m_MediaBrowser != null)
                {
                    // can only have one file dialog at a time
                    return;
                }

                m_MediaBrowser = new MediaBrowser(this);
                try
                {
                    m_MediaBrowser.AllowMultiple = false;
                    m_MediaBrowser.Clips = true;
                    m_MediaBrowser.Stills = true;
                    if (m_MediaBrowser.Show())
                    {
                        if (m_MediaBrowser.SelectedClips.Count > 0)
                        {
                            string fileName = m_MediaBrowser.SelectedClips[0] as string;

                            // When the input has no source list, the chosen file is dropped.
                            if (source.ExtInputVM.ExtInSourceList == null)
                            {
                                return;
                            }

                            var player = m_App.PlaybackSettings.Players[source.SwitcherIn];
                            // The first selected clip is added to the input's source list as a
                            // MediaFileModel and made the current source.
                            // RemoveMediaFileIfNecessary then runs on the list.
                            source.ExtInputVM.ExtInSourceList.Add(new MediaFileModel(fileName));

                            if (source.ExtInputVM.ExtInSourceList.Last() is MediaFileModel)
                            {
                                source.CurrentExternalSource = source.ExtInputVM.ExtInSourceList.Last();
                                RemoveMediaFileIfNecessary(source.ExtInputVM.ExtInSourceList);
                            }
                        }
                    }
                }
                finally
                {
                    m_MediaBrowser = null;
                }
            }
        }
        #endregion // OverlayEventHandling

        #region ConfigPanel

        /// <summary>
        /// Finds the preview window from the popup's placement target, or failing that from its
        /// tag. It maps the window's tag to an input number and sets the popup's data context for
        /// that input. For waveform and vectorscope windows, the color balance tab is selected.
        /// </summary>
        private void OnConfigPanelPopupOpened(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null) return;

            PreviewWindow win = popup.PlacementTarget as PreviewWindow;
            if (win == null) win = popup.Tag as PreviewWindow;

            if (win == null) return;

            string outputId = win.Tag as string;
            if (string.IsNullOrEmpty(outputId)) return;

            int inputId = win.GetSwitcherPreviewNum(outputId);
            SetupConfigPopupDataContext(popup, inputId);

            if (win as WaveformVectorscopeControl != null)
            {
                ColorBalanceTab.IsSelected = true;
            }
        }

        /// <summary>
        /// The data context is cleared on close; the next open assigns a new one in
        /// OnConfigPanelPopupOpened.
        /// </summary>
        private void OnConfigPanelPopupClosed(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null) return;

            var ctx = popup.DataContext;
            if (popup.DataContext != null)
            {
                popup.DataContext = null;
            }
        }

        /// <summary>
        /// The configuration popup is bound to the toggled button, unless the button is in the
        /// indeterminate state, where IsChecked has no value.
        /// </summary>
        private void OnSetupButtonToggled(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn == null || !btn.IsChecked.HasValue) return;

            btn.BindPopupToToggleButton(Configuration_panel_popup);
        }

        /// <summary>
        /// Does nothing unless PopupHelper reports an open popup. Otherwise it closes the popup
        /// that contains the clicked element.
        /// </summary>
        private void OnClosePopupClicked(object sender, RoutedEventArgs e)
        {
            if (!Components.UI.Controls.PopupHelper.IsPopupOpened) return;

            var element = sender as DependencyObject;
            element.CloseParentPopup<DependencyObject>();
        }

        #endregion // ConfigPanel

        /// <summary>
        /// Enter commits the name only when ValidateInputPreviewNames accepts it and it is not
        /// empty. Otherwise it restores the text from the source. Focus is cleared in both cases.
        /// Escape restores the text but keeps focus.
        /// </summary>
        private void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if( textBox == null) return;

            BindingExpression textBinding = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            if (textBinding == null) return;

            if (e.Key == Key.Enter)
            {
                if ( ValidateInputPreviewNames(textBox) && !String.IsNullOrEmpty( textBox.Text) )
                {
                    textBinding.UpdateSource();
                }
                else
                {
                    textBinding.UpdateTarget();
                }
                Keyboard.ClearFocus();
            }
            else if (e.Key == Key.Escape)
            {
                textBinding.UpdateTarget();
            }
        }
        

        /// <summary>
        /// Validation runs before the binding lookup. A valid, non-empty name is committed and
        /// focus cleared; anything else is reverted to the source value.
        /// </summary>
        private void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null) return;

            bool valid = ValidateInputPreviewNames(textBox);
            BindingExpression textBinding = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            if (textBinding == null) return;

            if ( valid && !String.IsNullOrEmpty(textBox.Text) )
            {
                textBinding.UpdateSource();
                Keyboard.ClearFocus();
            }
            else
            {
                textBinding.UpdateTarget();
            }
        }

        #region MainWindowEvents

        /// <summary>
        /// Does nothing in the designer. It refreshes the first input's source list and starts the
        /// boot timer. It then installs WndProc on the window's HwndSource, which needs the window
        /// handle that exists by the time the window has loaded.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (m_ExternalInputViewModels != null && m_ExternalInputViewModels.Count > 0)
            {
                m_ExternalInputViewModels[0].ExtInputVideoSourceController?.RefreshSourceList();
            }

            DateTime now = DateTime.Now;
            NotificationSystem.Instance.ProductName = "IsoCorder";
            NotificationSystem.Instance.StartBootTimer(now );

            var hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            // The delegate is kept in a field so OnClosing can remove the same hook instance.
            m_hwndSourceHook = new HwndSourceHook(WndProc);
            hwndSource.AddHook(m_hwndSourceHook);
            m_WpfWindowHwnd = new WindowInteropHelper(this).Handle;
            // A warning dialog is shown when desktop composition is off.
            if (DwmIsCompositionEnabled() == false)
            {
                ShowAeroWarningDialog();
            }

            SetupSwitcherVuXML();

            if (m_SwitcherDisplaySettings != null)
            {
                // The switcher display settings receive the window handle as a long. OnSaveForExit
                // sets it back to 0.
                m_SwitcherDisplaySettings.HwndToUse = (long)m_WpfWindowHwnd;
            }
            // Window mode is on only when the session attribute "dev_mode" is exactly "on"; any
            // other value, including none, sets full display mode.
            SetWindowMode(SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on");
        }

        /// <summary>
        /// Opening a source drop-down refreshes the list of the input it belongs to, so the choices
        /// are current when they are shown.
        /// </summary>
        private void OnSourcesDropDownOpened(object sender, EventArgs e)
        {
            ExtSourcesMenu panel = sender as ExtSourcesMenu;
            if (panel == null) return;

            ExternalInputSourceController viewModel = panel.DataContext as ExternalInputSourceController;
            viewModel?.RefreshSourceList();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            DeferRefresh();
        }

        /// <summary>
        /// Image elements that changed size since the configuration panel last opened. The set
        /// ignores repeats, and OnOpened logs its count and then empties it.
        /// </summary>
        HashSet<Image> m_ImagesLoaded = new HashSet<Image>();

        private void OnOpened(object sender, EventArgs e)
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Images Loaded = " + m_ImagesLoaded.Count(), "CFGPANEL");
            m_ImagesLoaded.Clear();
        }

        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            if (!m_ImagesLoaded.Contains(sender as Image))
            {
                m_ImagesLoaded.Add(sender as Image);
            }
        }

        /// <summary>
        /// Every system command bound to this handler is always allowed.
        /// </summary>
        private void OnCanExecuteSystemCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnExecutedCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// Climbs GetParent from this window's handle to its top-level ancestor and minimizes that
        /// one. When the window is hosted in another window, the whole host is minimized, not just
        /// the child.
        /// </summary>
        private void OnMinimizeButtonClicked(object sender, RoutedEventArgs e)
        {
            Button minimizeButton = sender as Button;
            if (minimizeButton == null)
            {
                return;
            }

            IntPtr windowHandle = m_WpfWindowHwnd;
            IntPtr parentWindow = IntPtr.Zero;
            while ((parentWindow = GetParent(windowHandle)) != IntPtr.Zero)
            {
                windowHandle = parentWindow;
            }

            if (windowHandle != IntPtr.Zero)
            {
                ShowWindow(windowHandle, Components.UI.RemoteCapture.NativeMethods.ShowWindowEnum.ShowMinimized);
            }
        }

        /// <summary>
        /// The hook is removed first, so no mouse messages are forwarded while settings are saved.
        /// Then the settings are saved, the taskbar is shown, and the launcher is told the window
        /// is closing.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (m_hwndSourceHook != null)
            {
                hwndSource.RemoveHook(m_hwndSourceHook);
            }

            OnSaveForExit(SessionHandler.GetSessionHandler(), EventArgs.Empty);
            HideTaskBar(false);

            m_App.Controllers.Launcher.Closing();
        }

        private void OnMainWindowDeactivated(object sender, EventArgs e)
        {
            HideTaskBar(false);
        }

        private void OnMainWindowActivated(object sender, EventArgs e)
        {
            HideTaskBar(true);
        }

        /// <summary>
        /// The switcher display settings are released only once, because the field is nulled after
        /// the windows are cleared and the handle is reset. Media sources are serialized for every
        /// input, and then preview window settings.
        /// </summary>
        private void OnSaveForExit(object sender, EventArgs e)
        {
            if (m_SwitcherDisplaySettings != null)
            {
                ClearWindows();
                m_SwitcherDisplaySettings.HwndToUse = 0;
                m_SwitcherDisplaySettings = null;
            }

            for (int i = 0; i < m_App.ExtInputVideoSourceControllerList.Count; ++i)
            {
                m_App.ExtInputVideoSourceControllerList[i].SerializeMediaSources();
            }

            SerializePreviewWindowSettings();

            if (InputsContainer != null && InputsContainer.Content != null && m_InputWorkspaces != null)
            {
                // Stores the index of the checked primary button, or -1 when none is checked. On
                // the next start, InitWorkspacesButtons turns -1 into the first workspace.
                SerializedSettings.PrimaryMonitorWorkspace = 
                    m_PrimaryMonitorButtons.FindIndex(v => v.IsChecked.GetValueOrDefault());
            }

            if (m_VgaScreen != null && m_VgaScreen.Workspace != null && m_VgaWorkspaces != null)
            {
                // Stores the index of the VGA screen's workspace in the VGA list, or -1 when it is
                // not there.
                SerializedSettings.SecondaryMonitorWorkspace =
                    m_VgaWorkspaces.FindIndex(w => w == m_VgaScreen.Workspace);
            }

            for (int i = 0; i < ExternalInputViewModels.Count; ++i)
            {
                // Each input writes four session entries with ids ending in its index, such as
                // "GrabInput_0" and "RecordPathInput_0".
                string xmlId = "GrabInput_" + i.ToString();

                // We need to make sure we don't update the "Time_Stamp"
                // attribute because of the way this is used by the ExternalConnect
                // server. In general, updates must set 'changed' value to false.
                
                SessionHandler.GetSessionHandler().SetAttribute("Path",
                    ExternalInputViewModels[i].GrabFolder, xmlId, false);

                xmlId = "RecordPathInput_" + i.ToString();
                SessionHandler.GetSessionHandler().SetAttribute("Path",
                    ExternalInputViewModels[i].RecordFolder, xmlId, false);

                xmlId = "GrabFileNameInput_" + i.ToString();
                SessionHandler.GetSessionHandler().SetAttribute("Name",
                    ExternalInputViewModels[i].GrabFileName, xmlId, false);

                xmlId = "RecordFileNameInput_" + i.ToString();
                SessionHandler.GetSessionHandler().SetAttribute("Name",
                    ExternalInputViewModels[i].RecordFileName, xmlId);
            }

            // Folders are saved only when non-empty, so an empty folder keeps the value saved
            // before.
            if (!String.IsNullOrEmpty(m_RecordFolder))
            {
                SerializedSettings.RecordFolder = m_RecordFolder;
            }

            if (!String.IsNullOrEmpty(m_GrabFolder))
            {
                SerializedSettings.GrabFolder = m_GrabFolder;
            }

            SerializedSettings.Save();
        }

        #endregion MainWindowEvents

        /// <summary>
        /// Closing the help dialog unchecks its toggle, which is what keeps the dialog's open
        /// state.
        /// </summary>
        private void OnHelpDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            Help_toggle.IsChecked = false;
        }

        /// <summary>
        /// Closing the system configuration dialog unchecks the gear toggle in the same way.
        /// </summary>
        private void SystemConfigDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            SystemConfigurationGear_toggle.IsChecked = false;
        }

        #region External Web Site Links

        /// <summary>
        /// Opens the store page in the default browser through shell execute.
        /// </summary>
        private void VisitZennoNiaStore(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo procStart = new ProcessStartInfo();
            procStart.FileName = @"https://store.vendor.example";
            procStart.UseShellExecute = true;
            Process.Start(procStart);
        }

        /// <summary>
        /// Opens the support help page in the default browser through shell execute.
        /// </summary>
        protected void VisitSupport(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo procStart = new ProcessStartInfo();
            procStart.FileName = @"http://support.vendor.example/help";
            procStart.UseShellExecute = true;
            Process.Start(procStart);
        }

        /// <summary>
        /// Opens a web page served on the local machine in the default browser.
        /// </summary>
        private void VisitNDIWebViewer(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo procStart = new ProcessStartInfo();
            procStart.FileName = @"http://localhost";
            procStart.UseShellExecute = true;
            Process.Start(procStart);
        }

        /// <summary>
        /// Opens the main web site in the default browser through shell execute.
        /// </summary>
        public void OnUrlClicked(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo procStart = new ProcessStartInfo();
            procStart.FileName = @"http://www.vendor.example";
            procStart.UseShellExecute = true;
            Process.Start(procStart);
        }

        #endregion // External Web Site Links

        #region Event Handling

        /// <summary>
        /// Hides the cursor once GetIdleTime exceeds 2000 while the full-frame preview is shown.
        /// m_CursorHidden keeps each Hide paired with exactly one later Show, since WinForms counts
        /// these calls.
        /// </summary>
        protected void OnMouseTimerTick(object sender, EventArgs e)
        {
            if (GetIdleTime() > 2000 && ShowFullFramePreview)
            {
                if (!m_CursorHidden)
                {
                    System.Windows.Forms.Cursor.Hide();
                    m_CursorHidden = true;
                }
            }
        }

        /// <summary>
        /// A mouse move with idle time below 2000 shows the cursor again, but only if the timer hid
        /// it.
        /// </summary>
        protected void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (GetIdleTime() < 2000 && m_CursorHidden)
            {
                System.Windows.Forms.Cursor.Show();
                m_CursorHidden = false;
            }
        }

        /// <summary>
        /// Turns a raw mouse message over a preview window into WPF events. The signed client
        /// coordinates from lParam are divided by the DPI scaling, so x = 300 at PrimaryDpi 150
        /// hit-tests at 200. Every move updates the preview storyboards.
        /// </summary>
        private IntPtr OnPreviewWindowMouseMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            MainWindow outer = ((RemoteCaptureApp)Application.Current).Window as MainWindow;
            if (outer == null)
            {
                return IntPtr.Zero;
            }

            double scaling = Framework.UI.Graphics.Display.PrimaryDpi / 100.0;
            Point hitTestPoint = new Point(GET_X_LPARAM(lParam) / scaling, GET_Y_LPARAM(lParam) / scaling);
            
            PreviewWindow visualPreviewTarget = outer.GetVisualParentFromPoint<PreviewWindow>(hitTestPoint);
            if (Win32Messages.WM_MOUSEMOVE == msg)
            {
                TogglePreviewWindowStoryboards(visualPreviewTarget);
            }

            // With no preview window under the point, or with WPF already tracking an element
            // under the mouse, WPF's own handling is left in place. The one exception is a move
            // with a key-state value at or above MK_CONTROL, which is marked handled with result
            // 1.
            if (visualPreviewTarget == null || Mouse.DirectlyOver != null)
            {
                if (Win32Messages.WM_MOUSEMOVE == msg &&
                    (int)wParam >= (int)Win32Messages.MK_CONTROL)
                {
                    handled = true;
                    return new IntPtr(1);
                }

                return IntPtr.Zero;
            }

            var events = new List<MouseEventArgs>();
            MouseEventArgs current = null;
            bool commandRequested = false;
            bool handleInput = true;
            // Each message becomes a pair of WPF events: the tunneling preview event first, then
            // the bubbling one.
            int timestamp = new TimeSpan(DateTime.Now.Ticks).Milliseconds;

            switch (msg)
            {
                case Win32Messages.WM_MOUSEMOVE:
                    events.Add(new MouseEventArgs(Mouse.PrimaryDevice, timestamp)
                    { RoutedEvent = Mouse.PreviewMouseMoveEvent });
                    events.Add(new MouseEventArgs(Mouse.PrimaryDevice, timestamp)
                    { RoutedEvent = Mouse.MouseMoveEvent });
                    break;
                case Win32Messages.WM_LBUTTONDOWN:
                    commandRequested = true;
                    events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left)
                    { RoutedEvent = Mouse.PreviewMouseDownEvent });
                    events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left)
                    { RoutedEvent = Mouse.MouseDownEvent });
                    break;
                case Win32Messages.WM_RBUTTONDOWN:
                    commandRequested = true;
                    events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Right)
                    { RoutedEvent = Mouse.PreviewMouseDownEvent });
                    events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Right)
                    { RoutedEvent = Mouse.MouseDownEvent });
                    break;
                // A left button up that comes within the system double-click time of the previous
                // left up becomes a double-click. With 500 ms, two ups 300 ms apart give a
                // double-click. The time is stored on every left up, so a third quick up counts as
                // a double-click too.
                case Win32Messages.WM_LBUTTONUP:
                    DateTime now = DateTime.Now;
                    if (now.Subtract(outer.m_LastWin32MouseDown) < TimeSpan.FromMilliseconds(GetDoubleClickTime()))
                    {
                        if (outer.IsActive == false || outer.IsFocused == false )
                        {
                            SetFocusOnConnectWindow();
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Focusing this window due to config open", "UIWIND");
                        }

                        // Double-click events are raised directly on the preview window instead of
                        // through InputManager, and only a handler marking them handled sets
                        // handled.
                        handleInput = false;
                        commandRequested = true;
                        events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left)
                        { RoutedEvent = System.Windows.Controls.Control.PreviewMouseDoubleClickEvent });
                        events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left)
                        { RoutedEvent = System.Windows.Controls.Control.MouseDoubleClickEvent });
                    }
                    else
                    {
                        events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left)
                        { RoutedEvent = Mouse.PreviewMouseUpEvent });
                        events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left)
                        { RoutedEvent = Mouse.MouseUpEvent });
                    }

                    outer.m_LastWin32MouseDown = now;
                    break;
                // Right button up and double-click messages add no events, so the method returns
                // zero below and the message goes on to normal handling.
                case Win32Messages.WM_RBUTTONUP:
                case Win32Messages.WM_LBUTTONDBLCLK:
                case Win32Messages.WM_RBUTTONDBLCLK:
                default:
                    break;
            }

            if (events.Count == 0)
            {
                return IntPtr.Zero;
            }

            // Button presses and double-clicks bring the top-level ancestor window to the
            // foreground, unless keyboard focus is already on the target preview window.
            if (commandRequested)
            {
                if (Keyboard.FocusedElement != visualPreviewTarget )
                {
                    IntPtr rootHandle = base.m_WpfWindowHwnd;
                    IntPtr parentWindow = IntPtr.Zero;
                    while ((parentWindow = GetParent(rootHandle)) != IntPtr.Zero)
                    {
                        rootHandle = parentWindow;
                    }

                    if (rootHandle != IntPtr.Zero)
                    {
                        SetForegroundWindow(rootHandle);
                    }
                }
            }

            for (int i = 0; i < events.Count; ++i)
            {
                current = events[i];
                // Events get the preview's PreviewArea as their source. handled takes the result
                // of each event in turn, so the last event decides it.
                current.Source = visualPreviewTarget.PreviewArea;
                if ( handleInput ) handled = InputManager.Current.ProcessInput(current);
                else
                {
                    visualPreviewTarget.RaiseEvent(current);
                    if ( current.Handled )
                        handled = true;
                }
            }
            
            if (Win32Messages.WM_MOUSEMOVE == msg &&
                (int)wParam >= (int)Win32Messages.MK_CONTROL)
            {
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The static hook reaches the instance through the application object and returns zero
        /// when no app, main window or MainWindow exists. It forwards six message kinds. Right
        /// button up is not among them, and double-click messages are forwarded but produce no
        /// events. handled is reset first, so every other message goes on unchanged.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;

            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return IntPtr.Zero;
            }

            MainWindow window = ((RemoteCaptureApp)Application.Current).Window as MainWindow;
            if (window == null)
            {
                return IntPtr.Zero;
            }

            if (Win32Messages.WM_MOUSEMOVE == msg
                || Win32Messages.WM_LBUTTONDOWN == msg
                || Win32Messages.WM_LBUTTONDBLCLK == msg
                || Win32Messages.WM_LBUTTONUP == msg
                || Win32Messages.WM_RBUTTONDOWN == msg
                || Win32Messages.WM_RBUTTONDBLCLK == msg)
            {
                return window.OnPreviewWindowMouseMessage(msg, wParam, lParam, ref handled);
            }

            return IntPtr.Zero;
        }

        #endregion Event Handling

        #region DwmIndexColorAction

        /// <summary>
        /// Empty virtual handler; derived windows may override it to react when the mouse leaves
        /// the logo.
        /// </summary>
        public virtual void OnLogoMouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Empty virtual handler; derived windows may override it to react when the mouse enters
        /// the logo.
        /// </summary>
        public virtual void OnLogoMouseEnter(object sender, MouseEventArgs e)
        {
        }

        #endregion // DwmIndexColorAction

    }
    #endregion MainWindow
}
