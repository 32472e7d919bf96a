using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using Components.UI.Controls;
using Framework.UI;
using Components.UI.Styles;
using Components.UI.Config;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Interop;
using static Components.UI.Controls.ControlsHelper;
using FrameWork.Versions.CLR;
using Framework.UI.Graphics;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// This class represents a MemPresetDock containing controls to display and manipulated memory presets.
    /// <para>The memory presets are displayed in an ItemsControl, with the number of rows and columns contolled by the NumRows and NumColumns properties, respectively.</para>
    /// <para>Memory presets can be manipulated (re-name, import, export, save, load, clear) by using the Context Menu and the Save button.</para>
    /// </summary>
    public partial class MemPresetDock : UserControl
    {
        /// <summary>Delay time for closing a MemPresetDock.</summary>
        public static readonly TimeSpan CloseDelay = TimeSpan.FromMilliseconds(300);

        /// <summary>Delay time for opening a MemPresetDock.</summary>
        public static readonly TimeSpan OpenDelay = TimeSpan.FromMilliseconds(150);

        /// <summary>Distance (in pixels) a user must touch, on a touch enabled monitor, in order to trigger the MemPresetDock to open.</summary>
        public const double SlidingPresetsTriggerDistance = 310;

        /// <summary>Dependency property for the MemPresetDockModel.</summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MemPresetDockModel), typeof(MemPresetDock),
             new PropertyMetadata(null, new PropertyChangedCallback(OnModelChanged)));

        /// <summary>The MemPresetDockModel for this MemPresetDock.</summary>
        public MemPresetDockModel Model
        {
            get { return (MemPresetDockModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>Occurs when the Dock is either opened or closed.</summary>
        public event EventHandler DockOpenChanged;

        /// <summary>Dependency property for the NumRows setting.</summary>
        public static readonly DependencyProperty NumRowsProperty = DependencyProperty.Register("NumRows", typeof(int),
            typeof(MemPresetDock), new PropertyMetadata(3));

        /// <summary>Gets or sets the number of rows displayed by the internal ItemsControl.</summary>
        public int NumRows
        {
            get { return (int)GetValue(NumRowsProperty); }
            set { SetValue(NumRowsProperty, value); }
        }

        /// <summary>Dependency property for the NumColumns setting.</summary>
        public static readonly DependencyProperty NumColumnsProperty = DependencyProperty.Register("NumColumns", typeof(int),
            typeof(MemPresetDock), new PropertyMetadata(3));

        /// <summary>Gets or sets the number of columns displayed by the internal ItemsControl.</summary>
        public int NumColumns
        {
            get { return (int)GetValue(NumColumnsProperty); }
            set { SetValue(NumColumnsProperty, value); }
        }

        /// <summary>Dependency property for the HasContextMenu setting.</summary>
        public static readonly DependencyProperty HasContextMenuProperty = DependencyProperty.Register("HasContextMenu", typeof(bool),
            typeof(MemPresetDock), new PropertyMetadata(true));

        /// <summary>Gets or sets that value that determines whether this MemPresetDock has a Context Menu.</summary>
        public bool HasContextMenu
        {
            get { return (bool)GetValue(HasContextMenuProperty); }
            set { SetValue(HasContextMenuProperty, value); }
        }

        /// <summary>Dependency property for the HasGear.</summary>
        public static readonly DependencyProperty HasGearProperty = DependencyProperty.Register("HasGear", typeof(bool),
            typeof(MemPresetDock), new PropertyMetadata(false));

        /// <summary>Determines whether the MemPresetDocks should have a Cog (Gear) icon.</summary>
        public bool HasGear
        {
            get { return (bool)GetValue(HasGearProperty); }
            set { SetValue(HasGearProperty, value); }
        }

        /// <summary>Dependency property for the HasSnapshot.</summary>
        public static readonly DependencyProperty HasSnapshotProperty = DependencyProperty.Register("HasSnapshot", typeof(bool),
            typeof(MemPresetDock), new PropertyMetadata(true));

        /// <summary>Determines whether the MemPresetDocks should have a camera icon for snapshots.</summary>
        public bool HasSnapshot
        {
            get { return (bool)GetValue(HasSnapshotProperty); }
            set { SetValue(HasSnapshotProperty, value); }
        }

        /// <summary>Dependency properties for the bin size and the saved view state name that the hosts' XAML sets (040's SimpleSwitcherPaneView).</summary>
        public static readonly DependencyProperty DockBinWidthProperty = DependencyProperty.Register("DockBinWidth", typeof(double), typeof(MemPresetDock), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty DockBinHeightProperty = DependencyProperty.Register("DockBinHeight", typeof(double), typeof(MemPresetDock), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ViewStateNameProperty = DependencyProperty.Register("ViewStateName", typeof(string), typeof(MemPresetDock));

        public double DockBinWidth { get { return (double)GetValue(DockBinWidthProperty); } set { SetValue(DockBinWidthProperty, value); } }
        public double DockBinHeight { get { return (double)GetValue(DockBinHeightProperty); } set { SetValue(DockBinHeightProperty, value); } }
        public string ViewStateName { get { return (string)GetValue(ViewStateNameProperty); } set { SetValue(ViewStateNameProperty, value); } }

        /// <summary>Determines whether the context menu has an option to export a zalviria profile.</summary>
        public bool SupportsExportToZalviria
        {
            // Exact, case-sensitive match against "true". Keep this in step with the static
            // constructor, which decides whether the dialog exists at all.
            get { return string.Compare(Access.Setting("/features/support_export_to_zalviria"), "true") == 0; }
        }
      
        #region PresetSlippage Fields & Properties
        private DispatcherTimer m_OpenTimer = null;
        private DispatcherTimer m_OpenTimerForContextMenu = null;
        private AnimatingState m_AnimatingState = AnimatingState.NotAnimating;
        private DispatcherTimer m_SlideOffTimer = null;
        private bool m_IsTextBoxOpen = false;
        private bool m_IsComboBoxOpen = false;
        #endregion
        #region Export To Zalviria Static Window
        private static ExportToZalviria m_ExportToZalviriaWindow = null;
        private static bool m_ExportToZalviriaWinSet = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Static constructor for memory preset dock.
        /// </summary>
        static MemPresetDock()
        {
            // Runs once per process, before the first dock is created. The comparison is
            // case-sensitive, so only the exact value "true" builds the dialog, and the dialog's
            // absence disables Export to Zalviria for every dock.
            if (FrameWork.Versions.CLR.Access.Setting("/features/support_export_to_zalviria").Equals("true"))
            {
                InitializeExportToZalviriaWindow();
            }
        }
        /// <summary>
        /// Creates an instance of MemPresetDock.
        /// </summary>
        public MemPresetDock()
        {
            // Skipping the touch hookup in design mode avoids wiring manipulation events inside
            // the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Initialized += new EventHandler(OnPresetDockInitialized);
            }

            InitializeComponent();
        }
        /// <summary>
        /// Initialize Preset Dock to handle touch movements.
        /// </summary>
        /// <param name="sender">This Mem Preset Dock.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnPresetDockInitialized(object sender, EventArgs e)
        {
            if (Preset_Dock != null)
            {
                // Completion is handled only for Preset_Dock, which has IsManipulationEnabled set
                // in the XAML.
                Preset_Dock.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(OnPresetDockManipulationCompleted);
            }
        }
        #endregion

        #region Touch Manipulation

        private void OnPresetDockManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Unlike the Zalviria setting, this flag is compared ignoring case. Any other value,
            // including a missing one, disables touch opening.
            if (!String.Equals(Access.Setting("iso_touch_support"), "true", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The translation length is the straight-line distance of the whole gesture, so a 300
            // px swipe does nothing and 310 px or more opens the dock. A pending open timer is
            // never replaced, which means at most one open is queued at a time.
            if ((e.TotalManipulation.Translation.Length >= SlidingPresetsTriggerDistance) && (m_OpenTimer == null))
            {
                m_OpenTimer = new DispatcherTimer();
                m_OpenTimer.Interval = OpenDelay;
                m_OpenTimer.Tick += (timerSender, timerArgs) =>
                    {
                        OpenDock();

                        // The tick clears the field so the next move or swipe can schedule another
                        // open.
                        if (m_OpenTimer != null)
                        {
                            m_OpenTimer.Stop();
                        }

                        m_OpenTimer = null;
                    };
                m_OpenTimer.Start();
            }
        }

        #endregion
        
        #region Timer Functionality
        
        /// <summary>Gets whether either sub-control is open.</summary>
        public bool IsSubControlOpen
        {
            get { return m_IsTextBoxOpen || m_IsComboBoxOpen; }
        }
        /// <summary>Gets or sets the value that determines whether the TextBox is covering this MemPresetDock.</summary>
        public bool IsTextBoxOpen
        {
            get { return m_IsTextBoxOpen; }
            set
            {
                // Only a change in the combined state of the text box and context menu animates
                // anything. Closing one of them while the other is still open leaves the dock
                // open.
                bool priorOpen = IsSubControlOpen;

                m_IsTextBoxOpen = value;

                if (priorOpen != IsSubControlOpen)
                {
                    if (IsSubControlOpen)
                    {
                        OpenDock();
                    }
                    else
                    {
                        ClearDockAnim();
                    }
                }
            }
        }
        /// <summary>Gets or sets the value that determines whether the ContextMenu is covering this MemPresetDock.</summary>
        public bool IsContextMenuOpen
        {
            get { return m_IsComboBoxOpen; }
            set
            {
                bool priorOpen = IsSubControlOpen;

                m_IsComboBoxOpen = value;

                if (priorOpen != IsSubControlOpen)
                {
                    if (IsSubControlOpen)
                    {
                        OpenDock();
                    }
                    else
                    {
                        // Unlike the text box path, closing the menu starts the close only when
                        // the pointer has left the control. Otherwise the later MouseLeave handles
                        // it.
                        if (!IsMouseOver)
                        {
                            ClearDockAnim();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Opens the memory preset dock.
        /// </summary>
        public void OpenDock()
        {
            // A new open cancels any pending close, so the dock cannot fade out just after being
            // reopened.
            if (m_SlideOffTimer != null)
            {
                m_SlideOffTimer.Stop();
                m_SlideOffTimer = null;
            }

            // The storyboard runs and DockOpenChanged fires only on a real transition to On.
            // Closing never raises the event.
            if (m_AnimatingState != AnimatingState.On)
            {
                m_AnimatingState = AnimatingState.On;
                object res = FindResource("SlideOn");

                if (res is Storyboard)
                {
                    (res as Storyboard)?.Begin();
                }

                OnDockOpenChanged(EventArgs.Empty);
            }
        }

        /// <summary>Raises the DockOpenChanged event.</summary>
        /// <param name="e">Event arguments.</param>
        private void OnDockOpenChanged(EventArgs e)
        {
            DockOpenChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Closes the memory preset dock.
        /// </summary>
        public void ClearDockAnim()
        {
            // Any queued open is cancelled first, so leaving before OpenDelay (150 ms) expires
            // never opens the dock.
            if (m_OpenTimer != null)
            {
                m_OpenTimer.Stop();
                m_OpenTimer = null;
            }

            // While a close is already pending, a second request does not restart the CloseDelay
            // countdown.
            if (IsSubControlOpen || m_SlideOffTimer != null)
            {
                return;
            }

            if (m_AnimatingState != AnimatingState.Off)
            {
                m_SlideOffTimer = new DispatcherTimer();

                m_SlideOffTimer.Interval = CloseDelay;

                m_SlideOffTimer.Tick += (sndr, ee) =>
                {
                    // Sub-controls can open during the 300 ms delay. The dock then stays open, and
                    // the timer is still discarded so that a later leave can queue a fresh close.
                    if (!IsSubControlOpen)
                    {
                        ProcessClearDock();
                    }

                    if (sndr is DispatcherTimer)
                    {
                        (sndr as DispatcherTimer)?.Stop();
                    }

                    m_SlideOffTimer = null;
                };
                m_SlideOffTimer.Start();
            }
        }


        /// <summary>
        /// Processes a request (from ClearDockAnim) to Close/Collapse this preset dock.
        /// </summary>
        public void ProcessClearDock()
        {
            // Checked again at close time because the pointer may have returned during the delay.
            // Closing fades the dock to 0.5 opacity instead of hiding it.
            if (IsSubControlOpen || Preset_Dock.IsMouseOver)
            {
                return;
            }

            if (m_AnimatingState != AnimatingState.Off)
            {
                m_AnimatingState = AnimatingState.Off;
                object res = FindResource("SlideOff");

                if (res is Storyboard)
                {
                    (res as Storyboard)?.Begin();
                }
            }
        }

        #endregion
        #region Export To Zalviria Process Methods
        /// <summary>
        /// Sets the owner of this child window to the OwnerHandle. This Mem Preset Dock is pinned in the Operator Window,
        /// however to make sure our export to zalviria dialog shows over the other windows, we must set the owner to the
        /// desired main window/child window.
        /// </summary>
        /// <param name="handle">Handle of the desired owner.</param>
        /// <param name="window">This Export to Zalviria dialog.</param>
        private void SetWindowOwner(IntPtr handle, Window window)
        {
            if (handle != IntPtr.Zero)
            {
                // Writes the Window's private owner-handle field by reflection so the dialog is
                // owned by a native window handle rather than a WPF Window object, which keeps it
                // stacked above that handle's window. A zero handle leaves the ownership
                // unchanged.
                typeof(Window).InvokeMember("_ownerHandle", System.Reflection.BindingFlags.Instance
                    | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetField, null,
                    window, new object[] { handle });

                var testI = window.Owner;
            }
        }
        /// <summary>
        /// Call once to initialize the Export To Zalviria dialog to the middle of the screen in an off-screen location, so the first
        /// time we bring it up to the user, it pops in the middle.
        /// </summary>
        private static void InitializeExportToZalviriaWindow()
        {
            if (m_ExportToZalviriaWindow == null)
            {
                int monitorTop = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
                int monitorLeft = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;

                int windowHeight = 141;
                int windowWidth = 380;

                // Centres the dialog on the primary display. For a 1920x1080 mode at 0,0 the
                // centre is 960,540, and after subtracting half of 380x141 the window lands at
                // Left 770, Top 469.5.
                float centerOfScreenY = monitorTop + (DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2f);
                float centerOfScreenX = monitorLeft + (DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width / 2f);

                centerOfScreenY -= (windowHeight / 2f);
                centerOfScreenX -= (windowWidth / 2f);

                Point p = new Point(centerOfScreenX, centerOfScreenY);

                // The dialog is created once here and reused by every dock. Model and MemPreset
                // are overwritten on each export.
                m_ExportToZalviriaWindow = new ExportToZalviria()
                {
                    Left = p.X,
                    Top = p.Y,
                    Width = windowWidth,
                    Height = windowHeight,
                    AllowsTransparency = false,
                    Topmost = false
                };
            }
        }
        #endregion

        #region Event Handlers

        #region MouseMove and MouseLeave

        /// <summary>MouseMove event handler for this MemPresetDock.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        public void OnPresetBinMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Every mouse move inside the dock arms at most one open timer. The dock opens 150 ms
            // after the first move unless MouseLeave cancels it.
            if (m_OpenTimer == null)
            {
                m_OpenTimer = new DispatcherTimer();

                m_OpenTimer.Interval = OpenDelay;
                m_OpenTimer.Tick += (timerSender, timerArgs) =>
                    {
                        OpenDock();

                        if (m_OpenTimer != null)
                        {
                            m_OpenTimer.Stop();
                        }

                        m_OpenTimer = null;
                    };
                m_OpenTimer.Start();
            }
        }

        /// <summary>MouseLeave event handler for this MemPresetDock.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnPresetBinMouseLeave(object sender, MouseEventArgs e)
        {
            ClearDockAnim();
        }

        #endregion

        #region Button Click Callbacks

        #region MemPreset Save/Gear Button Callbacks

        /// <summary>Click event handler for the Save MemPreset Button.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSaveClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            (DataContext as MemPresetDockModel).ProcessSaveRequested(memPreset);

            // Marking the click handled stops it from reaching the slot underneath as another load
            // or save.
            e.Handled = true;
        }

        /// <summary>Click event handler for the Gear MemPreset Button.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGearClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            if (memPreset == null)
            {
                return;
            }

            (DataContext as MemPresetDockModel).ProcessGearRequested(memPreset);
            

            e.Handled = true;
        }

        private void OnDefaultPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            (DataContext as MemPresetDockModel).ProcessDefaultRequested(memPreset);
            e.Handled = true;
        }

        #endregion

        #region MemPreset Context Menu Callbacks

        private void OnImportPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            (DataContext as MemPresetDockModel).ProcessImportRequested(memPreset);

            e.Handled = true;
        }

        private void OnExportPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            (DataContext as MemPresetDockModel).ProcessExportRequested(memPreset);

            e.Handled = true;
        }

        /// <summary>
        /// One possible export location is Zalviria's memory preset folder. When this option is requested, we basically
        /// export this memory preset, but with it renamed to the next available profile location (the one with a zero index).
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Event.</param>
        private void OnExportZalviriaPresetClicked(object sender, RoutedEventArgs e)
        {   
            if (!(sender is FrameworkElement) || ((sender as FrameworkElement) == null) || (sender as FrameworkElement).DataContext == null)
            {
                return;
            }

            // Container of this memory preset..
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            // This Mem Preset Dock Model.
            MemPresetDockModel presetDockModel = DataContext as MemPresetDockModel;

            // Invalid Params.
            if (memPreset == null || presetDockModel == null)
            {
                return;
            }

            // No profile, can't export.
            if (!System.IO.File.Exists(memPreset.SavedXmlFilename))
            {
                return;
            }

            // The dialog exists only when the Zalviria feature setting was "true" at startup.
            if (m_ExportToZalviriaWindow == null)
            {
                return;
            }

            // Keyboard mods (Ctrl or Shift) make this a fast export.
            // If Ctrl or Shift is pressed while a preset is clicked in context menu, this will export immediately to the NEXT
            // open slot in the zalviria memory preset path.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                m_ExportToZalviriaWindow.SetNextAvailableIndexSlot();

                // The destination is the shared preset folder plus the slot index and ".emem", for
                // example index 4 gives "4.emem".
                string destPath = System.IO.Path.Combine(MemPresetDockModel.GlobalMemPresetFolder, (m_ExportToZalviriaWindow.IndexName.ToString() + ".emem"));

                presetDockModel.ProcessExportToZalviriaRequested(destPath, memPreset);

                NotificationSystem.Instance.AddMessage("The '" + m_ExportToZalviriaWindow.IndexName.ToString() +
                    ".emem' preset has been succesfully exported.", PriorityLevel.MEDIUM, false, false);
            }
            else // This launches a dialog box that lets the user decide the slot to export the preset to.
            {
                try
                {
                    // Model.
                    m_ExportToZalviriaWindow.Model = presetDockModel;
                    // Memory Preset.
                    m_ExportToZalviriaWindow.MemPreset = memPreset;
                    // Default Index.
                    m_ExportToZalviriaWindow.SetNextAvailableIndexSlot();

                    // The WPF Owner is reassigned on every export before the one-time native owner
                    // is set below. This order means the handle from the first export is the last
                    // ownership applied.
                    m_ExportToZalviriaWindow.Owner = Application.Current.MainWindow;

                    // The native owner is applied only once, because the dialog is one static
                    // instance shared by every dock. The flag stays set for the rest of the
                    // process.
                    if (!m_ExportToZalviriaWinSet)
                    {
                        IntPtr hWndTopLevel = IntPtr.Zero;
                        IHasSwitcherHwnd ihssh = Application.Current.MainWindow as IHasSwitcherHwnd;
                        if (ihssh != null)
                        {
                            hWndTopLevel = ihssh.GetSwitcherHandle();
                        }
                        else
                        {
                            hWndTopLevel = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                        }
                        SetWindowOwner(hWndTopLevel, m_ExportToZalviriaWindow);

                        m_ExportToZalviriaWinSet = true;
                    }

                    m_ExportToZalviriaWindow.Visibility = Visibility.Visible;
                    // Focus the textbox so we can start editing the index.
                    m_ExportToZalviriaWindow.IndexNumberTextBox.Focus();
                    // Select all on focus.
                    m_ExportToZalviriaWindow.SelectAllOnFocus = true;
                }
                catch
                {
                    // After any failure the shared dialog is dropped. It is only built in the
                    // static constructor, so the null check above makes every later dialog or fast
                    // export return early.
                    m_ExportToZalviriaWindow = null;
                }
            }
        }

        private void OnClearPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            (DataContext as MemPresetDockModel).ProcessClearRequested(memPreset);

            e.Handled = true;
        }

        /// <summary>Left MouseDown event handler for a MemPreset.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMemPresetMouseDown(object sender, MouseButtonEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            if (memPreset == null)
            {
                return;
            }


            // A click on a slot loads it when its saved file exists. Otherwise an empty slot is
            // filled by saving, but only when snapshots are enabled; with snapshots off the click
            // does nothing.
            if (System.IO.File.Exists(memPreset.SavedXmlFilename))
            {
                (DataContext as MemPresetDockModel).ProcessLoadRequested(memPreset);
            }
            else if (HasSnapshot)
            {
                (DataContext as MemPresetDockModel).ProcessSaveRequested(memPreset);
            }

            e.Handled = true;
        }

        /// <summary>Right MouseDown event handler for a MemPreset.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMemPresetRightMouseDown(object sender, MouseButtonEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            if (memPreset == null)
            {
                return;
            }

            // Both the dock and the item are flagged before the context menu opens, so the dock
            // stays open while the menu covers it.
            IsContextMenuOpen = true;

            memPreset.IsContextMenuOpen = true;

            e.Handled = true;
        }

        #endregion


        #region ClickAwayTextbox Callbacks

        private void OnRenamePresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            ClickAwayTextBox textBox = GetClickAwayTextBoxForMemPreset(memPreset);

            if (textBox != null)
            {
                // Setting IsTextBoxOpen keeps the dock open while the name is being typed.
                textBox.Visibility = Visibility.Visible;
                IsTextBoxOpen = true;

                textBox.Focus();

                Keyboard.Focus(textBox);

                textBox.LostFocus += (lostFocusSender, lostFocusArgs) => { Model.SpoofRenameShortcut(memPreset); };

                e.Handled = true;
            }
        }

        #endregion

        #region Context Menu Callbacks

        /// <summary>
        /// Handles context menu opened event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Args.</param>
        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            IsContextMenuOpen = true;

            if (m_OpenTimerForContextMenu != null)
            {
                m_OpenTimerForContextMenu.Stop();
            }

            m_OpenTimerForContextMenu = new DispatcherTimer();

            // Re-forcing the open state after 200 ms covers the case where the window was
            // deactivated when the menu opened and the flag was cleared in the meantime.
            m_OpenTimerForContextMenu.Interval = TimeSpan.FromMilliseconds(200); // 200ms before the dock is forced open again.

            m_OpenTimerForContextMenu.Tick += delegate(object sndr, EventArgs ee)
            {
                IsContextMenuOpen = true; // Force this to always be open (even after the window deactivate).

                OpenDock(); // Make sure (in case the click happened during a non-activated mode, like a Broadcast Switcher source change).

                m_OpenTimerForContextMenu.Stop();
            };

            m_OpenTimerForContextMenu.Start();
        }

        /// <summary>
        /// Handles context menu closed event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            IsContextMenuOpen = false;
        }

        #endregion

        #region TextBox Finished Editing

        private ClickAwayTextBox GetClickAwayTextBoxForMemPreset(MemPreset memPreset)
        {
            ClickAwayTextBox textBox = null;

            // ContainerFromItem returns null for an item whose container has not been generated.
            // Rename then does nothing because no text box is found.
            ContentPresenter icPreset = TheItemsControl.ItemContainerGenerator.ContainerFromItem(memPreset) as ContentPresenter;

            if (icPreset != null)
            {
                IEnumerable<ClickAwayTextBox> textBoxes = WpfUtilities.FindVisualChildren<ClickAwayTextBox>(icPreset);

                if (textBoxes.Count() > 0)
                {
                    textBox = textBoxes.First<ClickAwayTextBox>();
                }
            }

            return textBox;
        }

        public void OnTextEntryFinishedEditing(object sender, FinishedEditingEventArgs e)
        {
            if (sender is ClickAwayTextBox)
            {
                (sender as ClickAwayTextBox).Visibility = Visibility.Collapsed;
                IsTextBoxOpen = false;
            }

            return;
        }

        #endregion

        #endregion

        #endregion

        #region Dependency Property Change Callbacks

        private static void OnModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as MemPresetDock).DataContext = (sender as MemPresetDock).Model;
        }

        #endregion
    }
}
