/*
 * Runs the main window of a multi-input video switcher UI on WPF. The constructor gathers shared
 * state from the App: view models, the audio controller, workspaces, LCD and tally models. It then
 * hooks app-level events and signals a named Win32 event when it finishes. OnLoaded installs a
 * static window-procedure hook, records the native handle and lays the containers out across the
 * attached displays through SetWindowMode, AdjustDisplaySizes and SetupLayoutContainers. The hook
 * turns raw mouse messages over preview windows into routed WPF mouse events. OnClosing runs
 * OnSaveForExit, which writes workspace choices, folders and per-input names back to session and
 * serialized settings; format combos write registry values that apply only after a restart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using Components.UI.Config;
using Components.UI.RemoteCapture;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.Services.Interfaces.Entities;
using FrameWork.Data.Launcher;
using FrameWork.Data.Switcher;
using FrameWork.Communication4.CLR;
using Framework.UI.Converters;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video;
using Framework.UI.Graphics;
using FrameWork.Versions.Base.CLR;
using Framework.UI;
using System.Linq;

namespace TalkShow2
{
    /// <summary>
    /// Class used for controlling the main viewer window for use by the VS switcher.
    /// </summary>
    public partial class MainWindow : TeldeFenWindow
    {

        #region Public Methods

        /// <summary>
        /// Both session properties return an empty string unconditionally, so any binding or caller
        /// reading them gets "" rather than a per-session value.
        /// </summary>
        public string SessionTag
        {
            get { return ""; }
        }

        public string SessionName
        {
            get { return ""; }
        }
        #endregion

        #region Constructor(s)
        /// <summary>
        /// The order matters: everything before InitializeComponent builds data that the XAML binds
        /// against (settings, tally view model, LCD, input config view models, audio controller).
        /// Everything after it touches named XAML elements such as ProductName, VgaContainer, the
        /// launch buttons and DisplayMonitor1, which do not exist until InitializeComponent has
        /// run.
        /// </summary>
        public MainWindow( App theApp )
        {
            // Kept at zero until the very end of the constructor creates the named event, so a
            // partly built window never holds a handle.
            m_UIConfiguredEvent = IntPtr.Zero;

            m_App = theApp;

            // The shared SynchronizationControl configuration is filled only when it is still
            // null, so the first window built wins and later constructions leave it alone.
            if( ( m_App != null ) && ( m_App.NetworkOutputConfiguration != null ) && ( SynchronizationControl.NetworkOutputConfiguration == null ) )
            {
                SynchronizationControl.NetworkOutputConfiguration = m_App?.NetworkOutputConfiguration;
            }

            if( m_App != null )
            {
                m_SwitcherDisplaySettings = m_App.SwitcherDisplaySettings;

                // switch to windowed, just in case we crashed while being in fullscreen
                // this will save trouble for the user (back to window) in that case.
                if( m_SwitcherDisplaySettings != null )
                {
                    ClearWindows();
                }
            }

            // The machine URL is the plain scheme prefix plus the local IP string, with no port or
            // path appended.
            _MachineUrl = "http://" + NetUtilities.GetLocalIPAddressString();

            // From here on m_App is dereferenced with no null check, so the constructor needs a
            // non-null App. The serialized settings are sized by the input count it reports.
            m_SerializedSettings = new SerializedSettings( m_App.NumInputs );

            InitTallyStates();

            TSCallerTallyViewModel = new CallerTallyViewModel( m_App );

            TSCallerTallyViewModel.Load();

            // The LCD is constructed with the negation of the YRYB colour-coding test, so any
            // other colour coding passes true.
            bool isYRYB = m_App.LauncherConfiguration.VideoSettings.ColorCoding == configuration.Types.video_settings_type.Types.e_color_coding.E_COLOR_YRYB;
            FrontPanelLCD = new Framework.UI.Video.Lcd( !isYRYB );

            //Initialize configuration for the input preview windows.
            InitInputConfigViewModels();

            m_MachineInfo = new MachineInfo();

            //Need this here to load the VU settings before hooking their update events.
            //NOTE: as ton of USB stuff listens to the audio controller, we can't initialize it for just the switcher.
            if( m_AudioController == null )
                m_AudioController = new AudioController();

            InitPhoneVolumeController();

            HandlePopupActions();

            InitializeComponent();

            // Branding override: it applies to the eSwitcher product type, and to eTalkShow4000
            // only when the verbose name matches case-insensitively. The title text is replaced
            // and the online-resources and hardware-version elements are hidden. The about-popup
            // name is rewritten only if it starts with the given prefix.
            if( ( m_App.ProductType == ProductType.eSwitcher ) || ( (m_App.ProductType == ProductType.eTalkShow4000) && (m_App.VerboseName.Equals( "VS4000 Software", StringComparison.OrdinalIgnoreCase) )) )
            {
                ProductName.Text = "Galvavik TalkShow VS-4000";
                if( Online_Resources != null && Online_Resources.Visibility == Visibility.Visible )
                    Online_Resources.Visibility = Visibility.Hidden;

                if( Product_name_about_popup != null && Product_name_about_popup.Text.StartsWith( "Zennonia", StringComparison.OrdinalIgnoreCase ) )
                    Product_name_about_popup.Text = ProductName.Text;

                if( Product_hardware_version_about_popup != null && Product_hardware_version_about_popup.Visibility == Visibility.Visible )
                    Product_hardware_version_about_popup.Visibility = Visibility.Hidden;
            }
            // The VGA screen object is created whenever secondary monitors are supported, but it
            // is attached to the visual tree only at run time, not in the designer.
            if( m_App.SupportSecondaryMonitor )
            {
                m_VgaScreen = new VGAScreen( this );
                if( !System.ComponentModel.DesignerProperties.GetIsInDesignMode( this ) )
                {
                    this.VgaContainer.Children.Add( m_VgaScreen );
                }
            }

            // The feature value must equal "true" exactly (ordinal, case-sensitive); any other
            // value, including "True", leaves the analog audio grid visible.
            if( FrameWork.Versions.CLR.Access.Setting("/features/no_xlr_audio" ).Equals("true"))
            {
                AnalogAudioOutput_grid.Visibility = Visibility.Hidden;
            }

            if( m_App.HardwareOutputResponseServer != null )
            {
                m_App.HardwareOutputResponseServer.GenlockFrameLockedChanged += OnExtGenlockFrameLockedChanged;
            }

            // mouse timer stuff
            m_MouseTimer = new System.Windows.Threading.DispatcherTimer();
            // Every 2 seconds OnMouseTimerTick checks system idle time to hide the cursor during
            // full-frame preview, and OnPreviewMouseMove brings it back on movement.
            m_MouseTimer.Interval = TimeSpan.FromSeconds( 2 );
            m_MouseTimer.Tick += new EventHandler( OnMouseTimerTick );
            m_MouseTimer.Start();

            // An empty path means the external controller executable was not found. Both launch
            // buttons are then disabled; the second button may be absent in some layouts, hence
            // its null check.
            _SkypeTXExePath = GetSkypeTXInstallPath();
            if( string.IsNullOrEmpty( _SkypeTXExePath ) )
            {
                SkypeTXButton.IsEnabled = false;
                if( SkypeTXButton2 != null )
                    SkypeTXButton2.IsEnabled = false;
            }

            // Activation hides the taskbar (when on the primary screen) and deactivation shows it
            // again, both through HideTaskBar.
            this.Activated += OnMainWindowActivated;
            this.Deactivated += OnMainWindowDeactivated;

            m_SetupConfigPopup = Configuration_panel_popup;

            // Workspaces must be populated before the buttons are initialised.
            // InitWorkspacesButtons selects a saved workspace through OnSelectWorkspace, which
            // matches button tags against workspace tags, and empty lists would leave nothing
            // selected.
            InitWorkspaces();
            InitWorkspacesButtons();

            m_PrimaryInputContainer = InputsContainer;

            if( m_App.SupportsFullFramePreview )
                InitFullFrameWorkspaces();

            //This is expensive and creates quite a bit of UI latency so we don't want to call it more than we have to.
            DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

            SetUpRecordFolders();
            SetMediaControllerMediaAddedEvents();

            HandleExtInputVideoSourceChanges();
            HandleExtInputAudioSourceChanges();

            // The current talkback source is applied once right away, then later changes arrive
            // through OnAudioSourceChanged.
            if (TalkShowApp.TalkbackAudioSourceController != null)
            {
                ProcessAudioSourceChanged(TalkShowApp.TalkbackAudioSourceController);
                TalkShowApp.TalkbackAudioSourceController.SelectedSourceChanged += OnAudioSourceChanged;
            }

            HandleExtOutputVideoSourceChanges();

            if( m_App.SwitcherInputSettings != null && m_App.SwitcherInputSettings.SyncSetting != null )
                m_App.SwitcherInputSettings.SyncSetting.NDIGenlockFrameLockedChanged += OnNDIGenlockFrameLockedChanged;

            // A manual-reset, initially non-signalled named event is created and set only after
            // every step above succeeds. Any process waiting on that name is released only once
            // the UI is fully constructed.
            m_UIConfiguredEvent = NativeMethods.CreateEvent( IntPtr.Zero, true, false, "TALKSHOW_UI_STARTED" );
            NativeMethods.SetEvent( m_UIConfiguredEvent );
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Looks for the controller executable in a fixed subfolder of the 32-bit Program Files
        /// folder and returns the first match or an empty string.
        /// </summary>
        private string GetSkypeTXInstallPath()
        {
            string path = Environment.GetFolderPath( System.Environment.SpecialFolder.ProgramFilesX86 );
            if( !string.IsNullOrEmpty( path ) )
                path += @"\Skype TX\Controller";

            try
            {
                // GetFiles throws when the folder does not exist, or when the path is empty
                // because the special folder was unavailable. The catch turns both cases into an
                // empty string, which the constructor reads as "not installed".
                string[] files = Directory.GetFiles( path, @"SkypeTX.exe" );
                if( files.Count() > 0 && File.Exists( files[ 0 ] ) )
                    return files[ 0 ];
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Optimistic update of the shared "Switcher.input_priority" state: each pass pads the
        /// input list and increments DisplayRefCount for every input in [start, start + count). The
        /// whole pass repeats until ChangedAndSync returns true. Each successful call adds one more
        /// reference per input, so repeated calls accumulate.
        /// </summary>
        public void AdjustQualityForCallerReturn( int switcher_in_start, int count )
        {
            var pChange = new StateDataNonblocking<input_priority.Builder>( "Switcher.input_priority", input_priority.CreateBuilder() );

            // Exclusive upper bound. For example, start 4 and count 4 give x_max 8, so inputs 4 to
            // 7 are touched.
            var x_max = switcher_in_start + count;

            do
            {
                // Pads with default input entries so GetInputs(x) is valid for every x below
                // x_max. A list of 5 entries with x_max 8 gets 3 new ones.
                while( pChange.GetData().InputsCount < x_max )
                {
                    pChange.GetData().AddInputs( input_priority.Types.input_type.CreateBuilder() );
                }

                for( var x = switcher_in_start; x < x_max; x++ )
                {
                    // Need a copy of the immutable object in order to edit it.
                    var input = pChange.GetData().GetInputs( x ).ToBuilder();
                    // A padded entry starts at the builder's default count, so after this pass it
                    // holds one reference more than that default.
                    input.DisplayRefCount = input.DisplayRefCount + 1;

                    // make sure we're putting the object shared out set spot; it should be a separate object by now (super paranoid since this is codec code)
                    pChange.GetData().SetInputs( x, input );
                }
                // redo in the presence of conflict
            } while( !pChange.ChangedAndSync() );
        }

        /// <summary>
        /// Wires each input's config view model to the upper half of the controller lists and to
        /// the lower half of the audio-processing lists. The controller and VU lists must therefore
        /// hold at least 2 × NumInputs entries.
        /// </summary>
        public void InitInputConfigViewModels()
        {
            //Create the 'Normal' decode V/A sources.
            //NOTE: these are transparently replaced if the decoder type changes.
            //NOTE: this must happen BEFORE we create the configuration view models so they point to the right source controllers.
            SetupExtConfigViewModels();

            var audioController = TalkShowApp.TSAudioController;

            // Registers one display reference for inputs NumInputs through 2 × NumInputs − 1, the
            // same upper-half indices the loop below binds to.
            AdjustQualityForCallerReturn( m_App.NumInputs, m_App.NumInputs );
            
            for( int inputNum = 0; inputNum < m_App.NumInputs; inputNum++ )
            {
                // The offset maps view model i to controller i + NumInputs. With 4 inputs, view
                // model 2 gets controllers 6, while its EQ, compressors, gain and gates below come
                // from index 2.
                m_ExternalInputViewModels[ inputNum ].ExtInputVideoSourceController = m_App.ExtInputVideoSourceControllerList[ inputNum + m_App.NumInputs ];
                m_ExternalInputViewModels[ inputNum ].ExtInputAudioSourceController = m_App.ExtInputAudioSourceControllerList[ inputNum + m_App.NumInputs ];

                //Currently we have to have an input configuration view model per input while only updating the 1st.
                InputConfigViewModel configViewModel = m_ExternalInputViewModels[inputNum] as InputConfigViewModel;
                // The return VU meter uses the same upper-half offset as the controllers.
                configViewModel.ReturnVULevel = m_App.VuMeterSettings.Input[ inputNum +m_App.NumInputs ];
                configViewModel.InputEQ = audioController.InputEQs [ inputNum ];

                configViewModel.InputCompressor = audioController.InputCompressors[ inputNum ];

                configViewModel.ReturnCompressor = audioController.ReturnCompressors[ inputNum ];

                configViewModel.TSAudioGain = audioController.AudioGains[inputNum];

                configViewModel.InputNoiseGate = audioController.InputNoiseGates[inputNum];
                configViewModel.ReturnNoiseGate = audioController.ReturnNoiseGates[ inputNum ];

                // A two-way binding on the indexed path ReturnAGCEnabledList[i], so toggling AGC
                // on the view model writes back into the audio controller's list and controller
                // changes flow back to the view model.
                var movieVolumeBinding = new System.Windows.Data.Binding( string.Format( "ReturnAGCEnabledList[{0}]", inputNum ) ) { Source = audioController, Mode = System.Windows.Data.BindingMode.TwoWay };
                System.Windows.Data.BindingOperations.SetBinding( configViewModel, InputConfigViewModel.ReturnAGCEnabledProperty, movieVolumeBinding );
            }
        }


        /// <summary>
        /// Creates a configuration presentation model for each input preview window.
        /// </summary>
        protected override ExtInputConfigViewModel CreateExtConfigViewModel( int index )
        {
            // The factory always returns the derived type and ignores the index; the as-cast in
            // InitInputConfigViewModels depends on this to get a non-null InputConfigViewModel.
            return new InputConfigViewModel();
        }

        /// <summary>
        /// Return all children of depObj that are of type T. T must be of type DependencyObject. Only works for defined WPF content objects.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>( DependencyObject depObj ) where T : DependencyObject
        {
            // A lazy, depth-first, pre-order walk. A null root yields nothing, and the children of
            // a match are still searched, so nested matches come out too. The yield order is the
            // visual-tree order, which InitWorkspacesButtons turns into the button index saved
            // between sessions.
            if( depObj != null )
            {
                for( int i = 0; i < VisualTreeHelper.GetChildrenCount( depObj ); i++ )
                {
                    DependencyObject child = VisualTreeHelper.GetChild( depObj, i );
                    // The child != null test is redundant with the is-check but harmless, since
                    // is-tests are false for null.
                    if( child != null && child is T )
                    {
                        yield return ( T )child;
                    }

                    foreach( T childOfChild in FindVisualChildren<T>( child ) )
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the workspace radio buttons of each monitor panel in tree order and selects the
        /// saved workspace. A saved index outside [0, Count) falls back to 0; a saved 7 with 5
        /// buttons selects button 0. Single-channel layouts use a different panel and never fill
        /// the secondary list.
        /// </summary>
        protected void InitWorkspacesButtons()
        {
            if( TalkShowApp.IsSingleChannel )
            {
                if( DisplayMonitor1_VS1000 == null )
                    return;

                foreach( RadioButton child in FindVisualChildren<RadioButton>( DisplayMonitor1_VS1000 ) )
                {
                    m_PrimaryMonitorButtons.Add( child );
                }

                if( m_PrimaryMonitorButtons.Count > 0 )
                {
                    var primaryIndex = SerializedSettings.PrimaryMonitorWorkspace;
                    // -1 is what OnSaveForExit stores when no button was checked, and this range
                    // test sends that value to the first workspace.
                    var index = ( primaryIndex >= 0 && primaryIndex < m_PrimaryMonitorButtons.Count ) ? primaryIndex : 0;
                    OnSelectWorkspace( m_PrimaryMonitorButtons[ index ], null );
                }
            }
            else
            {
                if( DisplayMonitor1 == null )
                    return;

                foreach( RadioButton child in FindVisualChildren<RadioButton>( DisplayMonitor1 ) )
                {
                    m_PrimaryMonitorButtons.Add( child );
                }

                if( m_PrimaryMonitorButtons.Count > 0 )
                {
                    var primaryIndex = SerializedSettings.PrimaryMonitorWorkspace;
                    var index = ( primaryIndex >= 0 && primaryIndex < m_PrimaryMonitorButtons.Count ) ? primaryIndex : 0;
                    OnSelectWorkspace( m_PrimaryMonitorButtons[ index ], null );
                }

                // A missing DisplayMonitor2 returns early, which skips only the secondary
                // selection; the primary selection above has already happened.
                if( m_App.SupportSecondaryMonitor )
                {
                    if( DisplayMonitor2 == null )
                        return;

                    foreach( RadioButton child in FindVisualChildren<RadioButton>( DisplayMonitor2 ) )
                    {
                        m_SecondaryMonitorButtons.Add( child );
                    }

                    if( m_SecondaryMonitorButtons.Count > 0 )
                    {
                        var secondaryIndex = SerializedSettings.SecondaryMonitorWorkspace;
                        var index = ( secondaryIndex >= 0 && secondaryIndex < m_SecondaryMonitorButtons.Count ) ? secondaryIndex : 0;
                        OnSelectWorkspace( m_SecondaryMonitorButtons[ index ], null );
                    }
                }
            }
        }

        protected void InitWorkspaces()
        {
            if( m_InputWorkspaces != null )
            {
                PopulateTalkShowWorkSpaces( m_InputWorkspaces );
            }
            // The VGA workspace list is filled only when secondary monitors are supported;
            // otherwise it stays as created, and OnSelectWorkspace finds no tag match for it.
            if( ( m_VgaWorkspaces != null ) && m_App.SupportSecondaryMonitor )
            {
                PopulateTalkShowWorkSpaces( m_VgaWorkspaces );
            }

        }

        /// <summary>
        /// Applies the NDI genlock lock state to the clock resource on the UI thread, inside a
        /// change block on the switcher input settings. The body reruns until the owner's
        /// ChangedAndSync accepts the change.
        /// </summary>
        private void OnNDIGenlockFrameLockedChanged( object sender, EventArgs e )
        {
            NetUtilities.BeginInvokeIfNecessary( () =>
            {
                using( var change = new RootViewModel.ChangeBlock( (RootViewModel)m_App.SwitcherInputSettings ) )
                {
                    do
                    {
                        // FindResource throws when the key is missing entirely; the null check
                        // only covers a resource of another type.
                        TimeClient theClock = ( FindResource( "TheClockUpdater" ) as TimeClient );

                        if(theClock != null)
                        {
                            theClock.IsGenlockFrameLocked = m_App.SwitcherInputSettings.SyncSetting.NdiGenlockLocked;
                        }
                        // redo in the presence of conflict
                    } while( !( (ViewModel)m_App.SwitcherInputSettings ).Owner.ChangedAndSync( change ) );
                }
            } );
        }

        private void OnPreviewKeyDown( object sender, KeyEventArgs e )
        {
            if( e.Key == Key.Escape )
            {
                CloseAllOpenedPopups();

                // Escape leaves full-frame preview: each selected full-frame workspace returns its
                // monitor to its normal display workspace, and the full-frame flag is cleared.
                foreach( WorkspaceBase work in m_FullFrameWorkspaces )
                {
                    FullFrameWorkspace workspace = work as FullFrameWorkspace;
                    if( ( workspace != null ) && ( workspace.IsSelected ) )
                    {
                        SetDisplayWorkspace( workspace.IsPrimaryWorkspace );
                        ShowFullFramePreview = false;
                    }
                }
            }
        }

        protected void OnPreviewMouseMove( object sender, MouseEventArgs e )
        {
            // Shows the cursor again once input is recent (idle under 2000 ms). The flag keeps the
            // Windows Forms Show and Hide calls balanced, since those calls are counted.
            if( NativeMethods.GetIdleTime() < 2000 && m_CursorHidden )
            {
                System.Windows.Forms.Cursor.Show();
                m_CursorHidden = false;
            }
        }

        protected void OnMouseTimerTick( object sender, EventArgs e )
        {
            // Hides the cursor only in full-frame preview after more than 2000 ms without input;
            // the timer's 2-second interval means hiding can lag by up to another tick.
            if ( NativeMethods.GetIdleTime() > 2000 && ShowFullFramePreview && !m_CursorHidden )
            {
                System.Windows.Forms.Cursor.Hide();
                m_CursorHidden = true;
            }
        }

        /// <summary>
        /// For caller previews (preview number below NumCallers), this wires the picture-in-picture
        /// tag and a two-way talkback binding, then always defers to the base handler.
        /// </summary>
        public override void OnInputPreviewLoaded( object sender, RoutedEventArgs e )
        {
            InputVideoPreview view = sender as InputVideoPreview;

            if( view != null )
            {
                // Sets the Preview's VideoSource to the corresponding InputPreview class
                // in the server.
                string tag = view.Tag as string;

                if( !string.IsNullOrEmpty( tag ) )
                {
                    int switcherPreviewNum = view.GetSwitcherPreviewNum( tag );

                    int callers = TalkShowApp.NumCallers;

                    if( switcherPreviewNum < callers )      //Right now we can only toggle talkback to callers.
                    {
                        // The PIP tag points at the matching return input. With 4 callers, preview
                        // 1 gets "5". An existing tag is never overwritten.
                        if( view.PIPVideoSource != null && view.PIPTag == null )
                            view.PIPTag = (switcherPreviewNum + callers).ToString( );

                        var dp = InputVideoPreview.TalkbackEngagedProperty;

                        // The IsDataBound guard keeps a preview that loads again (for example
                        // after a workspace switch) from getting a second binding.
                        if( !BindingOperations.IsDataBound( view, dp ) )
                        {
                            var audioController = TalkShowApp.TSAudioController;
                            // The binding is set between StartChanges and FinishChanges, so any
                            // write-back it causes reaches the mixer as one batch.
                            audioController.Mixer.StartChanges();

                            var talkbackBinding = new System.Windows.Data.Binding( string.Format( "TalkbackToCaller[{0}]", switcherPreviewNum ) ) { Source = audioController.TalkbackVM, Mode = System.Windows.Data.BindingMode.TwoWay };
                            view.SetBinding( dp, talkbackBinding );

                            audioController.Mixer.FinishChanges();
                        }
                    }
                }
            }

            base.OnInputPreviewLoaded( sender, e );
        }

        /// <summary>
        /// Scopes previews get the same PIP-tag and talkback wiring as input previews, then the
        /// scopes base handler runs.
        /// </summary>
        public override void OnScopesPreviewLoaded( object sender, RoutedEventArgs e )
        {
            InputVideoPreview view = sender as InputVideoPreview;

            if( view != null )
            {
                // Sets the Preview's VideoSource to the corresponding InputPreview class
                // in the server.
                string tag = view.Tag as string;

                if( !string.IsNullOrEmpty( tag ) )
                {
                    int switcherPreviewNum = view.GetSwitcherPreviewNum( tag );

                    int callers = TalkShowApp.NumCallers;

                    if( switcherPreviewNum < callers )      //Right now we can only toggle talkback to callers.
                    {
                        if( view.PIPVideoSource != null && view.PIPTag == null )
                            view.PIPTag = ( switcherPreviewNum + callers ).ToString( );

                        var dp = InputVideoPreview.TalkbackEngagedProperty;

                        if( !BindingOperations.IsDataBound( view, dp ) )
                        {
                            var audioController = TalkShowApp.TSAudioController;
                            audioController.Mixer.StartChanges();

                            var talkbackBinding = new System.Windows.Data.Binding( string.Format( "TalkbackToCaller[{0}]", switcherPreviewNum ) ) { Source = audioController.TalkbackVM, Mode = System.Windows.Data.BindingMode.TwoWay };
                            view.SetBinding( dp, talkbackBinding );

                            audioController.Mixer.FinishChanges();
                        }
                    }
                }
            }

            base.OnScopesPreviewLoaded( sender, e );
        }

        /// <summary>
        /// Only caller-return previews react: they refresh their source. Other senders are ignored,
        /// and the base handler is not called.
        /// </summary>
        public override void OnOtherPreviewLoaded( object sender, RoutedEventArgs e )
        {
            var other = sender as CallerReturnVideoPreview;
            if( other == null )
                return;
            
            other.UpdatePreviewSource();
        }

        /// <summary>
        /// Does nothing, and the base implementation is not invoked.
        /// </summary>
        public override void OnSkypeTXExternalLoaded( object sender, RoutedEventArgs e )
        {
            return;
        }
        
        /// <summary>
        /// Reports whether a native window overlaps the container on both axes. The container is
        /// mapped to layout-root coordinates and offset by the window's Left/Top, then compared
        /// with the native window rectangle.
        /// </summary>
        private bool PartOfAppIsWithinWindow( IntPtr windowHandle, Grid container )
        {
            if( windowHandle == IntPtr.Zero )
                return false;

            //Converting container Actual Height and Width to LayoutRoot coordinates
            var transform = container.TransformToVisual( this.LayoutRoot );
            // The container's margin is used as the rectangle origin, and the transform then maps
            // it into layout-root space.
            var rect = new Rect( new Point( container.Margin.Left, container.Margin.Top ), container.RenderSize );
            var layout_relative_rect = transform.TransformBounds( rect );

            //Getting position & size information about the loading popup (extSkype)
            var rect2 = new WindowManager.RECT();
            WindowManager.GetWindowRect( windowHandle, ref rect2 );

            // An axis overlaps when the container straddles the native window's near edge with at
            // least the tolerance inside it, or straddles the far edge with more than the
            // tolerance inside it. For example, a container spanning x 0 to 1920 and a window with
            // LEFT 100 gives 1920 ≥ 130 and 0 ≤ 100, which is true.
            return ( ( ( ( this.Left + layout_relative_rect.Left + container.Width ) >= rect2.LEFT + _ScreenBorderTolerance ) && ( this.Left + layout_relative_rect.Left ) <= rect2.LEFT ) || ( ( this.Left + layout_relative_rect.Left ) < ( rect2.RIGHT - _ScreenBorderTolerance ) ) && ( this.Left + layout_relative_rect.Left + container.Width ) > rect2.RIGHT )
                  && ( ( ( ( this.Top  + layout_relative_rect.Top  + container.Height ) >= rect2.TOP  + _ScreenBorderTolerance ) && ( this.Top  + layout_relative_rect.Top  ) <= rect2.TOP ) || ( ( this.Top  + layout_relative_rect.Top  ) < ( rect2.BOTTOM - _ScreenBorderTolerance ) ) && ( this.Top  + layout_relative_rect.Top + container.Height  ) > rect2.BOTTOM );
        }

        private void MoveSkypeTX( Button button, Process process )
        {
            try
            {
                // Brings the external app's main window onto the container that matches the
                // clicked button, unless it already overlaps it. Any exception is swallowed, so a
                // failed move leaves the window where it was.
                if( button == null || process == null || process.MainWindowHandle == IntPtr.Zero )
                    return;

                //Figure out where App is (x,y)

                if( !string.IsNullOrEmpty( button.Name ) )
                {
                    // The maximized state is read before SW_SHOWNORMAL un-maximizes the window, so
                    // it can be put back after the move.
                    bool isMaximized = (WindowManager.GetWindowLong( process.MainWindowHandle, WindowManager.GWL_STYLE ) & WS_MAXIMIZE) == WS_MAXIMIZE;

                    //Is this the VGA monitor SKYPE button (then VGA CONTAINER will be popup container) or is it the INPUT MONITOR SKYPE button instead (then MAIN GRID))
                    if( !button.Name.Equals( @"SkypeTXButton" ) )
                    {
                        // Any button not named exactly SkypeTXButton targets the VGA container,
                        // and only while that container is visible; the named button targets
                        // MainGrid.
                        if( VgaContainer != null && VgaContainer.Visibility == Visibility.Visible )
                        {
                            if( !PartOfAppIsWithinWindow( process.MainWindowHandle, VgaContainer ) )
                            {
                                //Make sure that the SkypeTX pops up as Always on Top
                                WindowManager.ShowWindow( process.MainWindowHandle, WindowManager.SW_SHOWNORMAL );
                                Rect VGAField = VgaContainer.TransformToVisual( this.LayoutRoot ).TransformBounds( new Rect( new Point( VgaContainer.Margin.Left, VgaContainer.Margin.Top ), VgaContainer.RenderSize ) );

                                // Moves the window topmost to the container's top-left corner.
                                // SWP_NOSIZE keeps its current size, so the zero width and height
                                // are ignored.
                                WindowManager.SetWindowPos( process.MainWindowHandle, WindowManager.HWND_TOPMOST, (int)(Left + VGAField.Left), (int)(Top + VGAField.Top), 0, 0,
                                     WindowManager.SWP_NOSIZE | WindowManager.SWP_SHOWWINDOW );
                                if( isMaximized )
                                    WindowManager.ShowWindow( process.MainWindowHandle, SW_SHOWMAXIMIZED );
                            }
                        }
                    }
                    else
                    {
                        if( !PartOfAppIsWithinWindow( process.MainWindowHandle, MainGrid ) )
                        {
                            WindowManager.ShowWindow( process.MainWindowHandle, WindowManager.SW_SHOWNORMAL );
                            Rect MWField = MainGrid.TransformToVisual( this.LayoutRoot ).TransformBounds( new Rect( new Point( MainGrid.Margin.Left, MainGrid.Margin.Top ), MainGrid.RenderSize ) );

                            WindowManager.SetWindowPos( process.MainWindowHandle, WindowManager.HWND_TOPMOST, (int)(Left + MWField.Left), (int)(Top + MWField.Top), 0, 0,
                                 WindowManager.SWP_NOSIZE | WindowManager.SWP_SHOWWINDOW );
                            if( isMaximized )
                                WindowManager.ShowWindow( process.MainWindowHandle, SW_SHOWMAXIMIZED );
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void OnSkypeTXButtonClicked( object sender, RoutedEventArgs e )
        {
            Button button = sender as Button;

            if( button == null || string.IsNullOrEmpty( _SkypeTXExePath ) )
                return;

            // Looks the process up by name before the open flag is checked, so a copy started
            // outside this window is reused instead of a second one being launched.
            Process process = GetRunningProcess( @"SkypeTX" );

            try
            {
                //If Skype TX is already open then MOVE (If needed) and FOCUS
                //NOTE: If SKYPE TX is up we DO NOT check the click location. All we do is move the Skype TX to the appropriate monitor upon button click.
                if( _IsSkypeTXProcessOpen )
                {
                    if( process != null )
                    {
                        if( process.MainWindowHandle != IntPtr.Zero )
                        {
                            var style = WindowManager.GetWindowLong( process.MainWindowHandle, WindowManager.GWL_STYLE );

                            // A minimized window is restored first, so the move and topmost change
                            // below act on a visible window.
                            if( ( ( WindowManager.GetWindowLong( process.MainWindowHandle, WindowManager.GWL_STYLE ) ) & WindowManager.WS_MINIMIZE ) == WindowManager.WS_MINIMIZE )
                                WindowManager.ShowWindow( process.MainWindowHandle, SW_RESTORE );

                            WindowManager.SetWindowTopmost( process.MainWindowHandle );

                            MoveSkypeTX( button, process );
                        }
                    }

                    return;
                }

                //Start the app now
                Process skypeTXProcess = ( process == null ) ? Process.Start( _SkypeTXExePath ) : process;
                // The flag is set before the background task starts, so a second click during
                // start-up takes the "already open" branch instead of launching again.
                _IsSkypeTXProcessOpen = true;
                IntPtr thisWinHandle = new WindowInteropHelper( this ).Handle;

                // The background task polls for the main window handle every 50 ms for at most
                // 1000 ms (20 polls). It makes the window topmost, marshals the move back to the
                // UI thread and blocks until the process exits, then clears the open flag.
                System.Threading.Tasks.Task.Run( () => 
                {
                    if( skypeTXProcess != null )
                    {
                        var handle = skypeTXProcess.MainWindowHandle;
                        int sleepTime = 50;
                        int maxTimeout = 1000;
                        int currentTimeout = 0;

                        // A process that has not shown a window within the timeout leaves the
                        // handle at zero. MoveSkypeTX then returns early on the zero handle.
                        while( handle == IntPtr.Zero && currentTimeout < maxTimeout )
                        {
                            System.Threading.Thread.Sleep( sleepTime );
                            currentTimeout += sleepTime;
                            handle = skypeTXProcess.MainWindowHandle;
                        }
                        WindowManager.SetWindowTopmost( handle );

                        NetUtilities.BeginInvokeIfNecessary( () => { MoveSkypeTX( button, skypeTXProcess ); } );

                        // This blocks a thread-pool thread for the external app's whole lifetime;
                        // the open flag stays true until it returns.
                        skypeTXProcess.WaitForExit();
                        _IsSkypeTXProcessOpen = false;
                    }
                } );
            }
            catch
            {
            }
        }

        private Process GetRunningProcess( string name )
        {
            Process[] processes = Process.GetProcesses();

            foreach( Process p in processes )
            {
                // ProcessName carries no ".exe" suffix, and the comparison is ordinal and
                // case-sensitive. The first match wins, and null is returned when none matches.
                if( p.ProcessName.Equals( name ) )
                    return p;
            }

            return null;
        }

        /// <summary>
        /// Builds the workspace list: one full-screen workspace per input, tagged "0" to "N-1",
        /// then extras chosen by input count. OnSelectWorkspace matches these Tag strings against
        /// the button Tags, so each tag must equal a radio button Tag in the XAML.
        /// </summary>
        private void PopulateTalkShowWorkSpaces( List<WorkspaceBase> workspaces )
        {
            if( workspaces == null )
                return;

            for( int inputNum = 0; inputNum < m_App.NumInputs; inputNum++ )
            {
                var input = new InputWorkspace_FullScreen( this );
                input.Tag = inputNum.ToString();
                input.SetInputPreviewTag( inputNum );
                workspaces.Add( input );
            }

            // Four inputs add the return quad, quad, scopes and external-app workspaces. Input
            // counts other than 4 or 1 get only the per-input workspaces.
            if( m_App.NumInputs == 4 )
            {
                var returnQuad = new CallerReturnInputWorkspace_1_4( this );
                returnQuad.Tag = "ReturnQuad";
                workspaces.Add( returnQuad );

                var quad = new InputWorkspace_1_4( this );
                quad.Tag = "Quad";
                workspaces.Add( quad );

                var vector = new VectorscopeWorkspace( this );
                vector.Tag = "Scopes";
                workspaces.Add( vector );

                var skype = new SkypeTXWorkspace( this );
                skype.Tag = "SkypeTX";
                workspaces.Add( skype );
            }
            else if( m_App.NumInputs == 1 )
            {
                // With one input, the full-screen caller return takes tag "1", right after input
                // workspace "0", followed by dual, single-channel scopes and the external-app
                // workspace.
                var returnFull = new CallerReturnInputWorkspace_Fullscreen(this);
                returnFull.Tag = "1";
                workspaces.Add(returnFull);

                var returnDual = new CallerReturnInputWorkspace_1_2( this );
                returnDual.Tag = "Dual";
                workspaces.Add( returnDual );

                var vectorSingleChannel = new VectorscopeWorkspace_SingleChannel( this );
                vectorSingleChannel.Tag = "Scopes";
                workspaces.Add( vectorSingleChannel );

                var skype = new SkypeTXWorkspace( this );
                skype.Tag = "SkypeTX";
                workspaces.Add( skype );
            }
        }

        /// <summary>
        /// Forces a synchronous measure and arrange so that RenderSize and TransformToVisual, which
        /// SetupLayoutContainers reads, reflect the current window size.
        /// </summary>
        private void AdjustDisplaySizes()
        {
            // Force recalculation of the layout before laying out the display containers.
            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();
            SetupLayoutContainers();
        }

        private void SetWindowMode( bool windowMode )
        {
            // Both size handlers are detached while the window is reconfigured, so the resizes
            // made here trigger neither DeferRefresh nor the MainGrid resize. Removing before
            // adding also prevents duplicate subscriptions across repeated calls.
            SizeChanged -= OnSizeChanged;
            SizeChanged -= OnWindowModeSizeChanged;

            //Ugly hack to get screen resize to appropriately resize everything
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Every call forces a borderless, non-resizable, normal-state window with manual
            // placement, whatever the argument; the argument only decides which handlers are
            // attached afterwards.
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Normal;

            AdjustDisplaySizes();

            //Restore SizeChanged eventhandlers
            SizeChanged += OnSizeChanged;

            // Only window mode attaches the handler that stretches MainGrid to the window's size.
            if (windowMode)
            {
                SizeChanged += OnWindowModeSizeChanged;
            }

            //Kludgy way to force visual refresh
            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();
            // The extra refresh after the second layout pass is deferred by 100 ms, like the
            // OnSizeChanged path.
            DeferRefresh( 100 );

            // The secondary-display selector is enabled only when a second display is attached,
            // reports display modes and the window style is None; otherwise it is dimmed to half
            // opacity.
            bool isDisplay2Enabled = DisplayManager.SecondaryDisplay.IsAttached && DisplayManager.SecondaryDisplay.SupportedDisplayModes != null && !IsInWindowMode();
            DisplayMonitor2.IsEnabled = isDisplay2Enabled;
            DisplayMonitor2.Opacity = isDisplay2Enabled ? 1.0 : 0.5;
        }

        private bool IsInWindowMode()
        {
            return WindowStyle != WindowStyle.None;
        }

        //NOTE: this is somewhat complicated - because in reality we don't want to store display size height; we want to store text height.
        //So - what we do here is to store the original size, no matter what it is (including 0 in XAML), and then allow the phsyical component
        //to have something that the user can actually use as expected.
        private double GetPopupHeight( double numOfDisplays )
        {
            // Height for the display-widget popup given the number of displays. Each display needs
            // a button block (the initial size minus the top margin) plus a text line, with
            // dividers between blocks and a bottom margin. With initial size 100, top margin 10,
            // text 30, divider 5 and two displays: 2 × (90 + 30) + 1 × 5 + bottom margin, which is
            // 245 plus the bottom margin.
            double buttonCalc = ( _DisplayWidgetPopupInitialSize - ( DisplayMonitor1StackPanel1.Margin.Top ) ); //To create margin between the text and button this is needed.

            double result = ( ( numOfDisplays ) * ( buttonCalc + _Display_widget_popup_text_height ) ) + ( ( numOfDisplays - 1 ) * _Display_widget_popup_divider_margin ) + _Display_widget_popup_bottom_margin; 
        
            return result;
        }

        /// <summary>
        /// Spans the window over every used display and places each container (MainGrid for the
        /// primary display, VgaContainer for the secondary one) at its display's offset. Display
        /// coordinates are divided by Display.PrimaryDpi / 100. A PrimaryDpi of 125 gives a divider
        /// of 1.25, so a 1920-pixel-wide display becomes 1536 units.
        /// </summary>
        private void SetupLayoutContainers()
        {
            //Get the the dpi/100 as the increment since it's the actual rendered size.  It is the coordinate system the Wpf uses to render
            //everything.  Different DPI means different scale factors (e.g. 125% == 1.25 and 150% == 1.5 and 175% == 1.75) all relative to 96 = 100% but the Wpf coordinate
            //system which always renders one "UI" pixel is lower resolution for the GPU than the actual pixel size.
            var sizeDivider = Display.PrimaryDpi / 100d;

            // The secondary slot is filled only when a second display is attached, four inputs are
            // present and secondary monitors are supported. Otherwise it is null, and the loop
            // below hides VgaContainer. The array's indices line up with the containers array.
            Display[] allDisplays = new Display[]
            {
                DisplayManager.PrimaryDisplay,
                (DisplayManager.SecondaryDisplay.IsAttached && m_App.HasFourInputs && m_App.SupportSecondaryMonitor) ? DisplayManager.SecondaryDisplay : null
            };

            Grid[] containers = new Grid[]
            {
                MainGrid,
                VgaContainer,
            };

            #region Display Monitor Checks
            // Nulls sort with key 0 and are removed right after, so each list holds only the
            // present displays, ordered by left edge, top edge, right edge or bottom edge.
            var horizontalOrder = allDisplays.OrderBy(display => ((display == null) ? 0 : display.CurrentDisplayMode.Left)).ToList();
            var verticalOrder = allDisplays.OrderBy(display => ((display == null) ? 0 : display.CurrentDisplayMode.Top)).ToList();
            var horRightOrder = allDisplays.OrderBy(display => ((display == null) ? 0 : display.CurrentDisplayMode.Left + display.CurrentDisplayMode.Width)).ToList();
            var verBottomOrder = allDisplays.OrderBy(display => ((display == null) ? 0 : display.CurrentDisplayMode.Top + display.CurrentDisplayMode.Height)).ToList();

            horizontalOrder.RemoveAll(item => item == null);
            verticalOrder.RemoveAll(item => item == null);
            horRightOrder.RemoveAll(item => item == null);
            verBottomOrder.RemoveAll(item => item == null);

            // The window origin is the smallest left and top edge among the displays. Indexing [0]
            // needs the primary display, which is always present in the array.
            Left = horizontalOrder[ 0 ].CurrentDisplayMode.Left / sizeDivider;
            Top = verticalOrder[ 0 ].CurrentDisplayMode.Top / sizeDivider;
            // The extent is computed from raw display coordinates and then divided once.
            Width = (horRightOrder.Last( ).CurrentDisplayMode.Left + horRightOrder.Last( ).CurrentDisplayMode.Width - horizontalOrder[ 0 ].CurrentDisplayMode.Left) / sizeDivider;
            // Width and height span from the smallest near edge to the largest far edge. With a
            // primary display at x 0, 1920 wide, a secondary at x 1920, 1280 wide and a divider of
            // 1, Left is 0 and Width is 3200.
            Height = (verBottomOrder.Last( ).CurrentDisplayMode.Top + verBottomOrder.Last( ).CurrentDisplayMode.Height - verticalOrder[ 0 ].CurrentDisplayMode.Top) / sizeDivider;

            IntPtr parent;
            WindowManager.RECT parentRect = default, rect = default;
            
            // With more than one display, a native parent window smaller than the computed extent
            // is moved and resized to cover it, starting at this window's screen origin.
            if( horizontalOrder.Count > 1 )
            {
                parent = NativeMethods.GetParent( m_WpfWindowHwnd );
                WindowManager.GetWindowRect( m_WpfWindowHwnd, ref rect );
                WindowManager.GetWindowRect( parent, ref parentRect );

                if( parent != IntPtr.Zero )
                {
                    // The parent is only ever grown: a parent already large enough keeps its size
                    // and position.
                    if( ( ( parentRect.RIGHT - parentRect.LEFT ) < Width ) || ( ( parentRect.BOTTOM - parentRect.TOP ) < Height ) )
                    {
                        var point = PointToScreen( new Point( 0, 0 ) );
                        WindowManager.MoveWindow( parent, (int)( point.X ), (int)( point.Y ), (int)( Width ), (int)( Height ), true );
                    }
                }

                #region Height - Second Monitor
                // Zero marks "not captured yet". The popup's initial size is taken once, on the
                // first multi-display layout, and GetPopupHeight relies on it afterwards.
                if( _DisplayWidgetPopupInitialSize == 0 )   //This will really only happen on startup
                {
                    _DisplayWidgetPopupInitialSize = Display_widget_popup_grid.Height - _Display_widget_popup_bottom_margin;
                }
                #endregion
            }

            // Index 0 is the primary display with MainGrid, index 1 the secondary with
            // VgaContainer. A null display hides its container; a present one gets its column,
            // alignment, margin and size.
            for( int i = 0; i < (allDisplays.Count( )); ++i )
            {
                if( allDisplays[ i ] == null )
                {
                    // Hide container, there is no display on which to show it.
                    containers[ i ].Visibility = Visibility.Hidden;
                }
                else if( (i == 0 || m_App.SupportSecondaryMonitor) )
                {
                    // Only the secondary display gets here with i > 0; it turns on the secondary
                    // workspace selector and, once, widens the first monitor selector and resizes
                    // the popup.
                    if( i > 0 )
                    {
                        ShowSecondaryMonitorWorkspaceSelector = true;

                        #region Button Row Span - Second Monitor
                        //For the first loading
                        if( _DisplayWidgetPopupInitialSize > 0 )
                        {
                            // The row-span check makes this a one-time change. The popup is sized
                            // for i + 1, that is 2, displays.
                            if( Grid.GetRowSpan( DisplayMonitor1 ) != 2 )
                            {
                                Grid.SetRowSpan( DisplayMonitor1, 2 );

                                Display_widget_popup_grid.Height = GetPopupHeight( ( i + 1 ) );
                            }
                        }
                        #endregion
                    }

                    // The grid column is the display's position in left-edge order, so a secondary
                    // placed left of the primary gets column 0.
                    Grid.SetColumn( containers[ i ], horizontalOrder.IndexOf( allDisplays[ i ] ) );

                    containers[ i ].Visibility = Visibility.Visible;
                    containers[ i ].VerticalAlignment = VerticalAlignment.Top;
                    containers[ i ].HorizontalAlignment = HorizontalAlignment.Left;

                    Thickness margin = new Thickness(0);
                    // The top margin is the display's top edge relative to the window's Top,
                    // divided by the DPI divider.
                    margin.Top = ( allDisplays[ i ].CurrentDisplayMode.Top - Top ) / sizeDivider;
                    double leftOffset = 0;
                    int marginIndex = horizontalOrder.IndexOf( allDisplays[ i ] );
                    // The left margin is the horizontal gap to the previous display's right edge,
                    // in raw display units. Displays at 0–1920 and 1920–3200 give a gap of 0, and
                    // the leftmost display always gets 0.
                    if( marginIndex > 0 )
                        leftOffset = horizontalOrder[ marginIndex ].CurrentDisplayMode.Left - ( horizontalOrder[ marginIndex - 1 ].CurrentDisplayMode.Left + horizontalOrder[ marginIndex - 1 ].CurrentDisplayMode.Width );

                    double width = allDisplays[ i ].CurrentDisplayMode.Width / sizeDivider;
                    double height = allDisplays[ i ].CurrentDisplayMode.Height / sizeDivider;

                    margin.Left = leftOffset;
                    containers[i].Margin = margin;

                    //Minor adjustment to make sure everything renders correctly
                    containers[ i ].Width = ( containers[ i ].Width == width ) ? width + 0.01 : width;
                    // When the size is unchanged, 0.01 is added so the assignment still counts as
                    // a change and forces the layout to update.
                    containers[ i ].Height = ( containers[ i ].Height == height ) ? height + 0.01 : height;
                }
            }
            #endregion
            }

        #region Talkback Controls

        private void OnTalkbackMouseDown( object sender, MouseButtonEventArgs e )
        {
            // Hold mode is used for any button other than left, and for left without Ctrl;
            // Ctrl+left leaves the toggle to the button's own click handling. In hold mode the
            // button stays checked only while pressed.
            m_holdingTalkback =  e.ChangedButton != MouseButton.Left || !( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control );
            if( m_holdingTalkback )
            {
                TalkBackButton.IsChecked = true;
                // Capturing the mouse makes the release reach OnTalkbackMouseUp even when the
                // pointer has left the button.
                Mouse.Capture( TalkBackButton );
            }
        }

        /// <summary>
        /// Unchecks and releases capture only if the matching mouse-down entered hold mode.
        /// </summary>
        private void OnTalkbackMouseUp( object sender, MouseButtonEventArgs e )
        {
            if(m_holdingTalkback)
            {
                TalkBackButton.IsChecked = false;   
                Mouse.Capture( null );
            }
        }

        #endregion

        #region VGA Config Popup Event Handlers

        /// <summary>
        /// Intentionally empty; selection changes in this combo have no effect.
        /// </summary>
        private void OnExtOutputSourcesComboSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
           //VGA is not availiable
        }
        #endregion

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        protected override void ProcessVideoSourceChanged( ExternalInputSourceController controller )
        {
            base.ProcessVideoSourceChanged( controller );
        }

        /// <summary>
        /// Rebuilds the talkback return meter binding for the selected channel. The meter reads the
        /// channel's level and the return gain, combined by MultiMultiplyConverterFloat.
        /// </summary>
        private void OnTalkbackChannelSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            ComboBox box = sender as ComboBox;

            if( box == null )
                return;

            AudioTalkbackViewModel model = box.DataContext as AudioTalkbackViewModel;
            if( model == null )
                return;

            if( TalkbackReturnVUMeter == null )
                return;

            var multiConverter = new MultiMultiplyConverterFloat();
            var multiBinding = new MultiBinding { Converter = multiConverter };

            // The channel number is formatted into the indexed path; channel 1 gives
            // "TalkbackReturnVULevel.Level[1]". SetBinding replaces any binding from an earlier
            // selection.
            multiBinding.Bindings.Add( new System.Windows.Data.Binding( string.Format( "TalkbackReturnVULevel.Level[{0}]", model.TalkbackChannel ) ) { Source = model } );
            multiBinding.Bindings.Add( new System.Windows.Data.Binding( "TalkbackReturnGain" ) { Source = model } );

            multiBinding.NotifyOnSourceUpdated = true;

            TalkbackReturnVUMeter.SetBinding( HorizontalVuMeter.VUBothChannelsProperty, multiBinding );
        }

        /// <summary>
        /// Shows the workspace whose Tag equals the button's Tag, on the monitor given by the
        /// button's group name. Whether or not a match is found, full-frame preview is turned off,
        /// a refresh is deferred and the display popup is closed.
        /// </summary>
        private void OnSelectWorkspace( object sender, RoutedEventArgs e )
        {
            RadioButton btn = sender as RadioButton;

            if( btn != null )
            {
                // Only the group name "DisplayMonitor1" counts as primary; every other group
                // addresses the VGA workspace list.
                bool isPrimaryMonitor = btn.GroupName == "DisplayMonitor1";
                List<WorkspaceBase> workspaces = ( isPrimaryMonitor ) ? m_InputWorkspaces : m_VgaWorkspaces;

                if( workspaces == null )
                    return;

                foreach( WorkspaceBase workspace in workspaces )
                {
                    // Tags are compared as strings, and the first match wins; the loop stops
                    // there.
                    if( btn.Tag.ToString( ) == workspace.Tag.ToString( ) )
                    {
                        btn.IsChecked = true;
                        workspace.IsPrimaryWorkspace = isPrimaryMonitor;
                        if( isPrimaryMonitor )
                        {
                            InputsContainer.Content = workspace;
                            break;
                        }
                        else
                        {
                            m_VgaScreen.Workspace = workspace;
                            break;
                        }
                    }
                }
            }

            ShowFullFramePreview = false;
            DeferRefresh( 100 );

            Display_widget_popup.IsOpen = false;
        }

        /// <summary>
        /// In window mode MainGrid follows the window's client size on every resize.
        /// </summary>
        void OnWindowModeSizeChanged( object sender, SizeChangedEventArgs e )
        {
            if( IsInWindowMode() )
            {
                MainGrid.Width = e.NewSize.Width;
                MainGrid.Height = e.NewSize.Height;
            }
        }

        /// <summary>
        /// Re-runs the full layout whenever display settings change, keeping the current
        /// window-mode state.
        /// </summary>
        void OnDisplaySettingsChanged( object sender, EventArgs e )
        {
            SetWindowMode( IsInWindowMode() );
        }

        /// <summary>
        /// Copies the hardware genlock lock state into the clock resource on the UI thread.
        /// </summary>
        private void OnExtGenlockFrameLockedChanged( object sender, EventArgs e )
        {
            NetUtilities.BeginInvokeIfNecessary( () =>
            {
                TimeClient theClock = ( FindResource( "TheClockUpdater" ) as TimeClient );

                if(theClock != null)
                {
                    theClock.IsGenlockFrameLocked = m_App.HardwareOutputResponseServer.IsGenlockFrameLocked;
                }
            } );
        }

        /// <summary>
        /// Enter commits the machine name only when the text is non-empty and the reboot warning
        /// returns true, then applies it to the computer at once. Any other outcome, or Escape,
        /// reverts to the bound value. Both keys close the editor; all other keys pass through.
        /// </summary>
        private void OnMachineDisplayNamePreviewKeyDown( object sender, KeyEventArgs e )
        {
            TextBox box = sender as TextBox;
            if( box == null )
                return;

            BindingExpression expr = BindingOperations.GetBindingExpression( box, TextBox.TextProperty );
            if( expr == null )
                return;

            if( e.Key == Key.Return )
            {
                // Comparing with true treats a null (dismissed) dialog result as a refusal.
                if( !string.IsNullOrEmpty( box.Text ) && ( ShowRebootWarningDialog( ) == true ) )
                {
                    expr.UpdateSource();

                    //NOTE: we don't use the property for this because we need to set it immediately in this case.
                    MachineInfo.SetComputerName( box.Text );
                }
                else
                    expr.UpdateTarget();

                //Close the editor so that the user knows that they must hit enter to set it.
                m_MachineInfo.IsMachineEditable = false;
            }
            else if( e.Key == Key.Escape )
            {
                expr.UpdateTarget();

                //Close the editor so that the user knows that they must hit enter to set it.
                m_MachineInfo.IsMachineEditable = false;
            }
        }

        /// <summary>
        /// The sender only has to be a FrameworkElement; the editor that opens is always
        /// MachineDisplayNameText, focused with its text fully selected.
        /// </summary>
        private void OnMachineDisplayNameMouseDown( object sender, MouseButtonEventArgs e )
        {
            if( !(sender is FrameworkElement) )
                return;

            FrameworkElement elem = MachineDisplayNameText; 
            if( elem == null )
                return;

            if( m_MachineInfo != null )
                m_MachineInfo.IsMachineEditable = true;
            elem.Focus();

            TextBox box = elem as TextBox;
            if( box != null )
                box.SelectAll();
        }

        //NOTE: left to ensure it closes when losing the keyboard focus.
        private void OnMachineDisplayNameLostFocus( object sender, RoutedEventArgs e )
        {
            // Losing focus closes the editor and clears keyboard focus without committing or
            // reverting the binding explicitly.
            m_MachineInfo.IsMachineEditable = false;
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// Resets the input compressor of the view model behind the clicked button; a DataContext
        /// of another type does nothing.
        /// </summary>
        private void OnResetInputCompressorButtonClicked( object sender, RoutedEventArgs e )
        {
            Button button = ( Button )sender;

            if( button == null )
                return;

            InputConfigViewModel inputVM = button.DataContext as InputConfigViewModel;

            if( inputVM != null )
                inputVM.InputCompressor.Reset();
        }

        /// <summary>
        /// Resets the input EQ of the view model behind the clicked button.
        /// </summary>
        private void OnResetInputEQsClicked( object sender, RoutedEventArgs e )
        {
            Button button = ( Button )sender;

            if( button == null )
                return;

            InputConfigViewModel inputVM = button.DataContext as InputConfigViewModel;

            if( inputVM != null )
                inputVM.InputEQ.Reset();
        }

        /// <summary>
        /// Resets the input noise gate of the view model behind the clicked button.
        /// </summary>
        private void OnResetInputNoiseGateButtonClicked( object sender, RoutedEventArgs e )
        {
            Button button = sender as Button;

            if( button == null )
                return;

            InputConfigViewModel inputVM = button.DataContext as InputConfigViewModel;

            if( inputVM != null )
                inputVM.InputNoiseGate.Reset();
        }

        /// <summary>
        /// Besides resetting the return noise gate, this turns return AGC back on, which the
        /// two-way binding in InitInputConfigViewModels passes to the audio controller.
        /// </summary>
        private void OnResetReturnNoiseGateButtonClicked( object sender, RoutedEventArgs e )
        {
            Button button = sender as Button;

            if( button == null )
                return;

            InputConfigViewModel inputVM = button.DataContext as InputConfigViewModel;

            if( inputVM != null )
            {
                inputVM.ReturnNoiseGate.Reset();
                inputVM.ReturnAGCEnabled = true;
            }
        }

        /// <summary>
        /// Picks a record folder for an input whose InputNum is non-negative. The dialog starts at
        /// the last folder used, if it still exists. On OK, the folder is stored for the window and
        /// for the input, and the recorder gets the full file path. Dialog or path errors are
        /// swallowed.
        /// </summary>
        private void OnSetRecordPathButtonClicked( object sender, RoutedEventArgs e )
        {
            Button button = ( Button ) sender;

            if( button == null )
                return;

            ExtInputConfigViewModel configModel = button.DataContext as ExtInputConfigViewModel;

            if( ( configModel != null ? configModel.InputNum : -1 ) < 0 )
                return;

            string folderPath = string.Empty;

            try
            {
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

                fbd.Description = "Select the directory that you want to use for recording."; // uppper-right of dialog box
                fbd.RootFolder = Environment.SpecialFolder.MyComputer; // doesn't appear to have any effect (expected 'MyComputer' as starting folder)

                // set default BrowseFolder to last used folder, show if valid
                if( !string.IsNullOrEmpty(m_RecordFolder) )
                    fbd.SelectedPath = System.IO.Directory.Exists( m_RecordFolder ) ? m_RecordFolder : string.Empty;

                // check to make sure the user didn't click "Cancel"
                if( fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK )
                {
                    // The chosen folder becomes the window-wide default; OnSaveForExit saves it as
                    // the record folder.
                    folderPath = fbd.SelectedPath;  // complete directory path to where user wants to save recording
                    //now the full path to be used is before the filename is added, so, we are saving this full path
                    m_RecordFolder = folderPath;

                    configModel.RecordFolder = fbd.SelectedPath;
                    // The file name is appended to the folder, and ".mov" is added only when there
                    // is no extension. A folder C:\Rec with the name "show" gives C:\Rec\show.mov,
                    // while "show.avi" is left as is.
                    folderPath = Path.Combine( fbd.SelectedPath, configModel.RecordFileName );
                    if( string.IsNullOrEmpty( Path.GetExtension( folderPath ) ) )
                    {
                        folderPath += ".mov";
                    }
                    configModel.NDIRecorder.SetRecordPath( folderPath );
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same flow as the record-path picker, but only the folder is stored, for the window and
        /// for the input, since snapshot file names are resolved later.
        /// </summary>
        private void OnSetGrabPathButtonClicked( object sender, RoutedEventArgs e )
        {
            Button button = ( Button )sender;

            if( button == null )
                return;

            ExtInputConfigViewModel configModel = button.DataContext as ExtInputConfigViewModel;

            if( ( configModel != null ? configModel.InputNum : -1 ) < 0 )
                return;

            try
            {
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

                fbd.Description = "Select the directory that you want to use for recording."; // uppper-right of dialog box
                fbd.RootFolder = Environment.SpecialFolder.MyComputer; // doesn't appear to have any effect (expected 'MyComputer' as starting folder)

                // set default BrowseFolder to last used folder, show if valid
                if (!string.IsNullOrEmpty(m_GrabFolder))
                    fbd.SelectedPath = System.IO.Directory.Exists( m_GrabFolder ) ? m_GrabFolder : string.Empty;

                // check to make sure the user didn't click "Cancel"
                if( fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK )
                { 
                    // complete directory path to where user wants to save recording
                    m_GrabFolder = fbd.SelectedPath;
                    configModel.GrabFolder = fbd.SelectedPath;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mouse-up focuses the box and selects all its text, so typing replaces the whole name.
        /// </summary>
        private void OnRecordTextPreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            TextBox box = sender as TextBox;
            if( box != null )
            {
                box.Focus();
                box.SelectAll();
            }
        }

        /// <summary>
        /// Enter appends ".mov" to whatever text is present (for example "show" becomes "show.mov")
        /// and clears focus; Escape empties the box.
        /// </summary>
        private void OnRecordPathPreviewKeyDown( object sender, KeyEventArgs e )
        {
            TextBox box = sender as TextBox;

            if( box != null )
            {
                if( e.Key == Key.Return )
                {
                    // get text from filename, then add '.mov' as an extension.
                    string currFilename = box.Text;
                    box.Text = string.Format( "{0}.mov", currFilename );
                    Keyboard.ClearFocus();
                }
                if( e.Key == Key.Escape )
                {
                    // when you hit the 'Escape' key, it will remove information/filename from txtbox
                    box.Clear();
                }
            }
        }

        /// <summary>
        /// Takes a network snapshot of the clicked preview. The file name is resolved, then the
        /// grab path, warning when it is unset; the source host and stream name are then chosen
        /// from the input's current external source.
        /// </summary>
        public override void OnNetworkSnapShotClicked( object sender, EventArgs e )
        {
            InputVideoPreview previewWndw = sender as InputVideoPreview;
            if( previewWndw == null )
                return;

            string tag = previewWndw.Tag as string;
            if( string.IsNullOrEmpty( tag ) )
                return;

            int switcherPreviewNum = previewWndw.GetSwitcherPreviewNum( tag );

            Output networkOutputSettings = previewWndw.NetworkOutputConfig;

            // A blank per-input grab name falls back to the network output's Id as text.
            string grabFileName = m_ExternalInputViewModels[ switcherPreviewNum ].GrabFileName;
            if( string.IsNullOrEmpty( grabFileName ) )
                grabFileName = networkOutputSettings.Id.ToString( );

            // An empty result from GetGrabPath means no grab folder is set, so the user is warned
            // and nothing is captured.
            string grabFileNamePath = GetGrabPath( switcherPreviewNum, grabFileName, false );

            if( string.IsNullOrEmpty( grabFileNamePath ) )
            {
                ShowGrabPathNotSetWarningDialog( networkOutputSettings.Id );

                return;
            }

            // use external if available defaulting to internal
            string sourceHost = string.Empty;
            string connectToName = string.Empty;
            // This list is indexed by the preview number itself, without the NumInputs offset used
            // in InitInputConfigViewModels.
            object extSource = m_App.ExtInputVideoSourceControllerList[ switcherPreviewNum ].CurrentExternalSource;
            if( extSource != null )
            {
                if( extSource.GetType() == typeof(NDISourceModel) )
                {
                    var ndiSourceModel = extSource as NDISourceModel;

                    sourceHost = ndiSourceModel.Type == TypeEnum.EXTERNAL ? ndiSourceModel.URL : @"127.0.0.1" + ":" + networkOutputSettings.PortNum.ToString( );
                    connectToName = ndiSourceModel.Type == TypeEnum.EXTERNAL ? ndiSourceModel.Name : networkOutputSettings.Name;
                }
                else if( extSource.GetType() == typeof(ExternalInputModel) )
                {
                    sourceHost = @"127.0.0.1" + ":" + networkOutputSettings.PortNum.ToString( );
                    connectToName = networkOutputSettings.Name;
                }

                // Runs for any non-null source. Exact type checks mean a source of another type,
                // or a subclass, reaches this call with an empty host and name.
                SetNetworkSnapShotFC4Settings( sourceHost, connectToName, grabFileNamePath );
            }
        }

        private void HideTaskBar( bool? hide )
        {
            // Screen.FromRectangle picks the screen that holds most of the window. The taskbar is
            // hidden only when that screen is primary and the argument is true or null; false
            // always shows it.
            if( System.Windows.Forms.Screen.FromRectangle( new System.Drawing.Rectangle( (int)Left, (int)Top, (int)Width, (int)Height ) ).Primary && ( hide ?? true ) )
            {
                API.Taskbar.Hide();
            }
            else
            {
                API.Taskbar.Show();
            }
        }

        #region Backup's Are Now Popups Event Handlers
        private void OnConfigPanelPopupOpened( object sender, EventArgs e )
        {
            Popup popup = sender as Popup;
            if( popup == null )
                return;

            // Get preview
            PreviewWindow preview = popup.PlacementTarget as PreviewWindow;
            // The preview comes from the popup's placement target, falling back to its Tag. Its
            // tag string gives the preview number used to pick the popup's data context.
            if( preview == null )
            {
                preview = popup.Tag as PreviewWindow;
            }
            if( preview == null )
                return;

            string nameTag = preview.Tag as string;
            if( string.IsNullOrEmpty( nameTag ) )
                return;
            int switcherPreviewNum = preview.GetSwitcherPreviewNum( nameTag );

            SetupConfigPopupDataContext( popup, switcherPreviewNum );
            
            // sees whether it the window is active and whether or not it has focus
            SetFocusOnConnectWindow( true );
        }

        private void OnConfigPanelPopupClosed( object sender, EventArgs e )
        {
            Popup popup = sender as Popup;
            if( popup == null )
                return;

            var view_model = popup.DataContext;
            // Clearing the DataContext on close detaches the popup from the input's view model
            // until the next opening supplies one.
            if( popup.DataContext != null )
                popup.DataContext = null;
        }

        private void OnSetupButtonToggled( object sender, RoutedEventArgs e )
        {
            ToggleButton button = sender as ToggleButton;
            // An indeterminate (null) toggle state is ignored; only checked or unchecked drives
            // the popup.
            if( ( button == null ) || ( button.IsChecked == null ) )
                return;

            UiUtils.BindPopupToToggleButton( button, AppSetup_panel_popup );
        }

        /// <summary>
        /// Called when the Close button of the any popup window is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosePopupClicked( object sender, RoutedEventArgs e )
        {
            // Does nothing while the popup helper reports no popup open.
            if( !PopupHelper.IsPopupOpened )
            {
                return;
            }

            UiUtils.CloseParentPopup( sender as DependencyObject );
        }

        /// <summary>
        /// Enter commits a valid, non-empty name and otherwise reverts it. A box tagged "Record"
        /// then always updates the network output record path, even after a revert. Escape reverts
        /// but leaves focus where it is.
        /// </summary>
        private void DisplayNameEditModeKeyPress( object sender, KeyEventArgs e )
        {
            TextBox displayName = sender as TextBox;
            //Closing editors and finishing editing names 
            if( displayName == null )
                return;

            var dataContext = displayName.DataContext as ExtInputConfigViewModel;
            BindingExpression expr = BindingOperations.GetBindingExpression( displayName, TextBox.TextProperty );

            if( expr == null )
                return;

            if( e.Key == Key.Return )
            {
                // ValidateInputPreviewNames runs before the empty-text test, so it is called even
                // for empty input.
                if( ValidateInputPreviewNames( displayName ) && !string.IsNullOrEmpty( displayName.Text ) )
                    expr.UpdateSource();
                else
                    expr.UpdateTarget();

                // plays into "SetNetworkOutputRecordPath" if displayName has "Tag" with "Record"
                if( displayName.Tag != null && displayName.Tag.ToString( ) == "Record" )
                {
                    SetNetworkOutputRecordPath( dataContext );
                }

                Keyboard.ClearFocus();
            }
            else if( e.Key == Key.Escape )
            {
                expr.UpdateTarget();
            }
        }

        /// <summary>
        /// Losing focus mirrors Enter: a valid, non-empty name is committed and clears focus;
        /// anything else reverts. "Record" boxes update the record path either way.
        /// </summary>
        private void DisplayNameEditModeLostFocus( object sender, RoutedEventArgs e )
        {
            // loseing the focus should work just like if they press enter.
            TextBox displayName = sender as TextBox;
            if( displayName == null )
                return;

            bool valid = ValidateInputPreviewNames( displayName );

            var dataContext = displayName.DataContext as ExtInputConfigViewModel;
            BindingExpression expr = BindingOperations.GetBindingExpression( displayName, TextBox.TextProperty );
            if( expr == null )
                return;

            if( valid && !string.IsNullOrEmpty( displayName.Text ) )
            {
                expr.UpdateSource();
                Keyboard.ClearFocus();
            }
            else
            {
                expr.UpdateTarget();
            }

            // plays into "SetNetworkOutputRecordPath" if displayName has "Tag" with "Record"
            if( displayName.Tag != null && displayName.Tag.ToString( ) == "Record" )
            {
                SetNetworkOutputRecordPath( dataContext );
            }
        }
        #endregion

        /// <summary>
        /// Start-up after the native window exists. It installs the message hook, stores the
        /// handle, sets the window mode and runs the video-format initialisation last. Designer
        /// instances skip all of it.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            // Only the first input's source list is refreshed here; other inputs refresh when
            // their source menu opens.
            if (m_ExternalInputViewModels != null && m_ExternalInputViewModels.Count > 0)
            {
                m_ExternalInputViewModels[0].ExtInputVideoSourceController?.RefreshSourceList();
            }

            Components.UI.Config.NotificationSystem.Instance.ProductName = "TalkShow";

            if( !string.IsNullOrEmpty( FrameWork.Versions.CLR.Access.Setting( "/product/brand" ) ) )
                Components.UI.Config.NotificationSystem.Instance.Branding = FrameWork.Versions.CLR.Access.Setting( "/product/brand" );

            var startMarker = DateTime.Now;
            Components.UI.Config.NotificationSystem.Instance.StartBootTimer(startMarker);

            // The hook routes native messages through the static WndProc. The delegate is kept in
            // a field so OnClosing can remove the same instance.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

            m_hwndSourceHook = new HwndSourceHook(WndProc);
            if (source != null)
                source.AddHook(m_hwndSourceHook);

            // The handle must be stored before SetWindowMode. The multi-display layout reads its
            // parent from it, and the minimize and click-to-focus paths walk up from it.
            m_WpfWindowHwnd = new WindowInteropHelper(this).Handle;

            // possible enhancement for in-system UI warnings
            if (!NativeMethods.DwmIsCompositionEnabled())
            {
                ShowAeroWarningDialog();
            }

            SetupSwitcherVuXML();

            if ( m_SwitcherDisplaySettings != null )
            {
                m_SwitcherDisplaySettings.HwndToUse = m_WpfWindowHwnd.ToInt64();
            }

            // Window mode is on only when the session's "dev_mode" attribute is exactly "on".
            SetWindowMode(SessionHandler.GetSessionHandler().GetAttribute( "dev_mode" ) == "on" );

            // Runs last, so the combo selection handlers see the initialising flag while the
            // combos are set from the launcher configuration.
            InitializeVideoFormatSelection();
        }

        private void OnSourcesDropDownOpened( object sender, EventArgs e )
        {
            ExtSourcesMenu menu = sender as ExtSourcesMenu;

            if( menu == null )
                return;

            var controller = menu.DataContext as ExternalInputSourceController;

            if( controller == null )
                return;

            //Refresh the selection.
            controller?.RefreshSourceList();
        }
        
        /// <summary>
        /// Every size change schedules one deferred refresh 100 ms later.
        /// </summary>
        private void OnSizeChanged( object sender, SizeChangedEventArgs  e )
        {
            DeferRefresh( 100 );
        }

        /// <summary>
        /// Writes a debug line with the number of distinct images that changed size since the last
        /// opening, then starts a fresh count.
        /// </summary>
        void OnOpened( object sender, EventArgs e )
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput( "Images Loaded = " + m_ImagesLoaded.Count.ToString(), "CFGPANEL" );
            m_ImagesLoaded.Clear();
        }

        void OnImageSizeChanged( object sender, EventArgs e )
        {
            // The set keeps each image once. A sender that is not an Image is added as null and
            // counted once.
            if( !m_ImagesLoaded.Contains( sender as Image ) )
                m_ImagesLoaded.Add( sender as Image );
        }

        HashSet<Image> m_ImagesLoaded = new HashSet<Image>();

        /// <summary>
        /// Closing is never blocked by command state.
        /// </summary>
        void OnCanExecuteSystemCommand( object sender, System.Windows.Input.CanExecuteRoutedEventArgs e )
        {
            //we always allow users to quit
            e.CanExecute = true;
        }

        /// <summary>
        /// SystemCommands.CloseWindow posts the system close command, so the usual Closing path,
        /// including OnClosing, runs rather than a direct Close().
        /// </summary>
        void OnExecutedCloseCommand( object sender, System.Windows.Input.ExecutedRoutedEventArgs e )
        {
            //we use this to indirectly cause the closing of our app (vs. a direct Close() call)
            SystemCommands.CloseWindow( this );
        }

        /// <summary>
        /// Minimizes the outermost native ancestor of this window. With no parent, the walk stops
        /// at this window's own handle and minimizes it.
        /// </summary>
        void OnMinimizeButtonClicked( object sender, RoutedEventArgs e )
        {
            if( ( sender as Button ) == null ) 
                return;

            IntPtr parent = m_WpfWindowHwnd;
            IntPtr nextParent = IntPtr.Zero;

            while( ( nextParent = NativeMethods.GetParent( parent ) ) != IntPtr.Zero )
                parent = nextParent;

            if( parent != IntPtr.Zero )
            {
                NativeMethods.ShowWindow( parent, NativeMethods.ShowWindowEnum.Minimize );
            }
        }
    
        /// <summary>
        /// Removes the message hook, saves all state, brings the taskbar back and notifies the
        /// launcher that the window is closing.
        /// </summary>
        private new void OnClosing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            HwndSource source = HwndSource.FromHwnd( new WindowInteropHelper( this ).Handle );
            if( source != null && m_hwndSourceHook != null )
            {
                source.RemoveHook( m_hwndSourceHook );
          }    
            
            // Saving happens after the hook is removed, so no mouse messages reach the preview
            // handler while settings are written.
            OnSaveForExit(SessionHandler.GetSessionHandler(), EventArgs.Empty);

            HideTaskBar( false );

            //NOTE: At least for now - we don't want to shut down, just go back to UDP mode.
            m_App.Controllers.Launcher.Closing();
        }

        private void OnMainWindowDeactivated( object sender, EventArgs e )
        {
            HideTaskBar( false );
        }

        private void OnMainWindowActivated( object sender, EventArgs e )
        {
            HideTaskBar( true );
        }

        private void OnSaveForExit(object sender, EventArgs e)
        {
            // switch to windowed, just in case we crashed while being in fullscreen
            // this will save trouble for the user (back to window) in that case.
            if( m_SwitcherDisplaySettings != null )
            {
                // Display settings are cleared and then dropped, so a second save skips this block
                // and does not reset the windows again.
                ClearWindows();
                m_SwitcherDisplaySettings.HwndToUse = 0;

                m_SwitcherDisplaySettings = null;
            }

            // Media sources are serialized for every controller in the list, not just the first
            // NumInputs.
            for( int inputIndex = 0; inputIndex < m_App.ExtInputVideoSourceControllerList.Count; inputIndex++ )
            {
                m_App.ExtInputVideoSourceControllerList[ inputIndex ].SerializeMediaSources();
            }

            SerializePreviewWindowSettings();

            // save the workspace index
            if( ( InputsContainer != null ) && ( InputsContainer.Content != null ) && ( m_InputWorkspaces != null ) )
                SerializedSettings.PrimaryMonitorWorkspace = m_PrimaryMonitorButtons.FindIndex( v => v.IsChecked.GetValueOrDefault( ) );

            // FindIndex returns -1 when no button is checked; InitWorkspacesButtons turns that
            // into workspace 0 on the next start.
            if( ( m_VgaScreen != null ) && ( m_VgaScreen.Workspace != null ) && ( m_VgaWorkspaces != null ) && ( m_SecondaryMonitorButtons != null ) && ( m_SecondaryMonitorButtons.Count > 0 ) )
                SerializedSettings.SecondaryMonitorWorkspace = m_SecondaryMonitorButtons.FindIndex( v => v.IsChecked.GetValueOrDefault( ) );

            // save to registry for next instance of app
            for( int i = 0; i < m_ExternalInputViewModels.Count; i++ )
            {
                // Each input stores four session attributes keyed by its index, such as
                // "GrabInput_0" and "RecordPathInput_0". Only the last call passes true as the
                // final argument.
                string idString = "GrabInput_" + i.ToString();
                SessionHandler.GetSessionHandler().SetAttribute( "Path", m_ExternalInputViewModels[ i ].GrabFolder, idString, false );

                idString = "RecordPathInput_" + i.ToString(); // need an ID string that corresponds to the input
                SessionHandler.GetSessionHandler().SetAttribute( "Path", m_ExternalInputViewModels[ i ].RecordFolder, idString, false ); // serialize the record path out for saving next time

                idString = "GrabFileNameInput_" + i.ToString(); // need an ID string that corresponds to the input
                SessionHandler.GetSessionHandler().SetAttribute( "Name", m_ExternalInputViewModels[ i ].GrabFileName, idString, false ); // serialize the record path out for saving next time

                idString = "RecordFileNameInput_" + i.ToString();
                SessionHandler.GetSessionHandler().SetAttribute( "Name", m_ExternalInputViewModels[ i ].RecordFileName, idString, true );
            }

            // serialize the record & grab folders out for saving next time
            if( !string.IsNullOrEmpty( m_RecordFolder ) )
                SerializedSettings.RecordFolder = m_RecordFolder;

            // Folders are written only when set this session, so an empty value leaves the
            // previously saved folder alone.
            if( !string.IsNullOrEmpty(m_GrabFolder) )
                SerializedSettings.GrabFolder = m_GrabFolder;

            if (TalkShowApp.TSAudioController != null)
                TalkShowApp.TSAudioController.Save();

            TSCallerTallyViewModel.Save();

            // The serialized settings are saved last, after the workspace indices and folders
            // above have been written into them.
            m_SerializedSettings.Save();
        }

        /// <summary>
        /// Close the Help dialog.
        /// </summary>
        private void OnHelpDialogCloseClicked( object sender, RoutedEventArgs e )
        {
            // Unchecking the toggle closes the help dialog.
            Help_toggle.IsChecked = false;
        }

        /// <summary>
        /// Click event handler for the online store link.
        /// </summary>
        private void VisitZennoNiaStore( object sender, RoutedEventArgs e )
        {
            // UseShellExecute lets the shell open the link in the default browser; without it,
            // Process.Start would try to run the URL as an executable.
            Process.Start( new ProcessStartInfo( "https://store.vendor.example" ) { UseShellExecute = true } );
        }

        /// <summary>
        /// Click event handler for the online updates link.
        /// </summary>
        private void VisitCheckForUpdatesPage( object sender, RoutedEventArgs e )
        {
            Process.Start( new ProcessStartInfo( "http://www.vendor.example/downloads.html" ) { UseShellExecute = true } );
        }

        /// <summary>
        /// Click event handler for the online technical support link.
        /// </summary>
        protected void VisitSupport( object sender, RoutedEventArgs e )
        {
            Process.Start( new ProcessStartInfo( "http://support.vendor.example/help" ) { UseShellExecute = true } );
        }

        /// <summary>
        /// Click event handler for the local web viewer link.
        /// </summary>
        private void VisitNDIWebViewer( object sender, RoutedEventArgs e )
        {
            Process.Start( new ProcessStartInfo( "http://localhost" ) { UseShellExecute = true } );
        }

        public void OnUrlClicked( object sender, RoutedEventArgs e )
        {
            Process.Start( new ProcessStartInfo( "http://media.example" ) { UseShellExecute = true } );
        }

        private IntPtr OnPreviewWindowPosChangingMessage( int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled )
        {
            // Each position change defers a refresh by 50 ms; zero is returned and handled is left
            // unchanged, so default processing continues.
            DeferRefresh( 50 );

            return IntPtr.Zero;
        }

        private IntPtr OnPreviewWindowMouseMessage( int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled )
        {
            // Turns a raw mouse message into routed WPF mouse events on the preview window under
            // the pointer. The window is resolved through the application instead of this, because
            // the static WndProc reaches here through the app's window.
            MainWindow window = ( System.Windows.Application.Current as RemoteCaptureApp ).Window as MainWindow;

            if( window == null )
                return IntPtr.Zero;

            //Scaling the Mouse Coordinates.
            var sizeDivider = Display.PrimaryDpi / 100d;
            // lParam carries physical client pixels, which are divided by the DPI divider to get
            // layout units before hit-testing; x 300 at a divider of 1.5 becomes 200.
            var pos = new Point( NativeMethods.GET_X_LPARAM( lParam ) / sizeDivider, NativeMethods.GET_Y_LPARAM( lParam ) / sizeDivider );

            // get the preview windows at given pos
            PreviewWindow view = UiUtils.GetVisualParentFromPoint<PreviewWindow>( window, pos );

            // perform actions for Preview Mouse Events
            if( msg == NativeMethods.WM_MOUSEMOVE )
            {
                // Storyboards are toggled on every move, including when no preview is under the
                // pointer (a null view).
                TogglePreviewWindowStoryboards( view );
            }

            // perform "preview mouse" event when over preview area only
            if( ( view == null ) || ( Mouse.DirectlyOver != null ) )
            {
                // With no preview under the pointer, or a WPF element already directly under it,
                // normal WPF handling proceeds. The exception is a move whose wParam reaches
                // MK_PREVIEW_BUTTONS, which is swallowed by returning 1.
                if( msg == NativeMethods.WM_MOUSEMOVE )
                {
                    if( ( int )wParam >= MK_PREVIEW_BUTTONS )
                    {
                        handled = true;
                        return new IntPtr( 1 );
                    }
                }

                return IntPtr.Zero;
            }

            // Each recognised message yields a preview and bubble event pair. The flags record
            // whether it counts as a click and whether to route through the input manager or raise
            // directly on the view.
            List<MouseEventArgs> args = new List<MouseEventArgs>();
            MouseEventArgs mouseEventArgs = null;
            bool isClick = false;
            bool useMouseDevice = true;

            // The timestamp is only the millisecond part of the current time (0 to 999), not a
            // running tick count.
            int ticks = new TimeSpan( DateTime.Now.Ticks ).Milliseconds;

            switch( msg )
            {
                case NativeMethods.WM_MOUSEMOVE:
                    view.MouseCoords = pos;

                    args.Add( new MouseEventArgs( Mouse.PrimaryDevice, ticks ) { RoutedEvent = Mouse.PreviewMouseMoveEvent } );
                    args.Add( new MouseEventArgs( Mouse.PrimaryDevice, ticks ) { RoutedEvent = Mouse.MouseMoveEvent } );
                    break;
                case NativeMethods.WM_LBUTTONDOWN:
                    isClick = true;

                    args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Left ) { RoutedEvent = Mouse.PreviewMouseDownEvent } );
                    args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Left ) { RoutedEvent = Mouse.MouseDownEvent } );
                    break;
                case NativeMethods.WM_RBUTTONDOWN:
                    isClick = true;

                    args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Right ) { RoutedEvent = Mouse.PreviewMouseDownEvent } );
                    args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Right ) { RoutedEvent = Mouse.MouseDownEvent } );
                    break;
                // A delayed left-up within the system double-click time of the previous delayed
                // left-up becomes a double-click, raised directly on the view; otherwise it is a
                // plain up. With a 500 ms limit, ups 300 ms apart give a double-click.
                case WM_DELAYED_LBUTTONUP:
                    /* Up events are delayed a bit to allow double-click events to process first */
                    DateTime lastClickTime = DateTime.Now;
                    if( ( lastClickTime.Subtract( window.m_LastWin32MouseDown ) ) < TimeSpan.FromMilliseconds( NativeMethods.GetDoubleClickTime() ) )
                    {
                        if( !window.IsActive || !window.IsFocused )
                        {
                            SetFocusOnConnectWindow( false );
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput( "Focusing this window due to config open", "UIWIND" );
                        }

                        // Double-click events are raised on the view directly instead of through
                        // the input manager.
                        useMouseDevice = false;
                        isClick = true;

                        args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Left ) { RoutedEvent = Control.PreviewMouseDoubleClickEvent } );
                        args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Left ) { RoutedEvent = Control.MouseDoubleClickEvent } );
                    }
                    else
                    {
                        args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Left ) { RoutedEvent = Mouse.PreviewMouseUpEvent } );
                        args.Add( new MouseButtonEventArgs( Mouse.PrimaryDevice, ticks, MouseButton.Left ) { RoutedEvent = Mouse.MouseUpEvent } );
                    }

                    // The timestamp is updated on every delayed up, so a third quick up is
                    // measured against the second.
                    window.m_LastWin32MouseDown = lastClickTime;

                    break;
                case NativeMethods.WM_LBUTTONUP:
                    break;

                case NativeMethods.WM_LBUTTONDBLCLK:
                    break;

                case WM_DELAYED_MOUSEMOVE:
                    break;

                default:
                    break;
            }

            // Plain left-up, double-click and delayed-move messages add no events and return here
            // unhandled.
            if( args.Count == 0 )
                return IntPtr.Zero;

            // click on a preview to select it
            if( ( isClick == true ) && ( Keyboard.FocusedElement != view ) )
            {
                // A click on a preview that lacks keyboard focus brings the outermost native
                // ancestor to the foreground.
                IntPtr parent = m_WpfWindowHwnd;
                IntPtr nextParent = IntPtr.Zero;

                while( ( nextParent = NativeMethods.GetParent( parent ) ) != IntPtr.Zero )
                    parent = nextParent;

                if( parent != IntPtr.Zero )
                {
                    NativeMethods.SetForegroundWindow( parent );
                }
            }

            // perform raising of appropriate events
            for( int i = 0; i < args.Count; i++ )
            {
                mouseEventArgs = args[ i ];
                // Every synthesized event is sourced from the preview's PreviewArea, so handlers
                // see it as coming from the preview surface.
                mouseEventArgs.Source = view.PreviewArea;

                if( useMouseDevice )
                {
                    // When routing through the input manager, each event's result overwrites
                    // handled, so the last event decides.
                    handled = InputManager.Current.ProcessInput( mouseEventArgs );
                }
                else
                {
                    view.RaiseEvent(mouseEventArgs);
                    if (mouseEventArgs.Handled) handled = true;
                }
            }

            if( msg == NativeMethods.WM_MOUSEMOVE )
            {
                // When the pointer moves from one preview to another, the previous preview gets
                // one more MouseMove carrying the current position.
                if( ( _lastPreview != view ) && ( _lastPreview != null ) )
                {
                    _lastPreview.MouseCoords = pos;

                    mouseEventArgs = new MouseEventArgs( Mouse.PrimaryDevice, ticks ) { RoutedEvent = Mouse.MouseMoveEvent };
                    mouseEventArgs.Source = _lastPreview.PreviewArea;

                    if( useMouseDevice )
                        handled = InputManager.Current.ProcessInput( mouseEventArgs );
                    else
                    {
                        _lastPreview.RaiseEvent(mouseEventArgs);
                        if (mouseEventArgs.Handled) handled = true;
                    }
                }

                _lastPreview = view;

                // Moves with wParam at or above MK_PREVIEW_BUTTONS are marked handled and return
                // 1, so default processing does not see them.
                if( ( int )wParam >= MK_PREVIEW_BUTTONS )
                {
                    handled = true;
                    return new IntPtr( 1 );
                }
            }

            return IntPtr.Zero;
        }

        static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            // Every message starts unhandled. Only the six listed mouse messages and
            // WM_WINDOWPOSCHANGING go to instance handlers; all others, or any message before the
            // app and main window exist, return zero.
            handled = false;

            // verify that app is running
            if (System.Windows.Application.Current == null || System.Windows.Application.Current.MainWindow == null)
            {
                return IntPtr.Zero;
            }

            // verify window
            MainWindow window = ( System.Windows.Application.Current as RemoteCaptureApp ).Window as MainWindow;

            // The hook is static, so the target window is resolved through the application; a
            // different window type ends processing here.
            if (window == null)
            {
                return IntPtr.Zero;
            }

            // run our handler
            if( ( msg == NativeMethods.WM_MOUSEMOVE ) ||
                ( msg == NativeMethods.WM_LBUTTONDOWN ) ||
                ( msg == WM_DELAYED_LBUTTONUP ) ||
                ( msg == NativeMethods.WM_LBUTTONDBLCLK ) ||
                ( msg == NativeMethods.WM_RBUTTONDOWN ) ||
                ( msg == WM_DELAYED_MOUSEMOVE )
            )
            {
                return window.OnPreviewWindowMouseMessage(msg, wParam, lParam, ref handled);
            }
            if (msg == NativeMethods.WM_WINDOWPOSCHANGING)
            {
                return window.OnPreviewWindowPosChangingMessage(msg, wParam, lParam, ref handled);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Empty virtual hooks for logo hover; derived windows may override them.
        /// </summary>
        public virtual void OnLogoMouseLeave( object sender, MouseEventArgs e )
        {
        }

        public virtual void OnLogoMouseEnter( object sender, MouseEventArgs e )
        {
        }

        /// <summary>
        /// Enter commits the grab path only if the directory exists and otherwise reverts it; empty
        /// text and lookup errors leave the box as typed. Escape reverts.
        /// </summary>
        private void OnGrabPathPreviewKeyDown( object sender, KeyEventArgs e )
        {
            TextBox box = sender as TextBox;
            if( box == null )
                return;

            BindingExpression expr = BindingOperations.GetBindingExpression( box, TextBox.TextProperty );
            if( expr == null )
                return;

            if( e.Key == Key.Return )
            {
                string grabPath = box.Text;

                if( string.IsNullOrEmpty(grabPath) )
                    return;

                try
                {
                    if( System.IO.Directory.Exists( grabPath ) )
                    {
                        expr.UpdateSource( );
                    }
                    else
                    {
                        expr.UpdateTarget( );
                        return;
                    }
                }
                catch
                {
                    return;
                }
            }
            else if( e.Key == Key.Escape )
                expr.UpdateTarget( );
        }

        private void OnGrabPathLostFocus( object sender, RoutedEventArgs e )
        {
            FrameworkElement element = sender as FrameworkElement;
            if( element == null )
                return;

            BindingExpression expr = BindingOperations.GetBindingExpression( element, TextBox.TextProperty );
            if( expr == null )
                return;

            // Losing focus commits whatever text is present, without the directory check that
            // Enter applies.
            expr.UpdateSource( );
            Keyboard.ClearFocus( ); 
        }


        #region Video Format Selection
        private void InitializeVideoFormatSelection()
        {
            // The flag makes OnVideoFormatSelectionChanged return early while the combos are set,
            // so no registry writes or restart notices come from start-up.
            _initializingVideoFormatSelection = true;

            // Initialize the video standard combox.
            var isNtsc = m_App.LauncherConfiguration.VideoSettings.ColorCoding == configuration.Types.video_settings_type.Types.e_color_coding.E_COLOR_YRYB;

            // Index 0 is chosen for YRYB colour coding and index 1 for any other.
            VideoStandardCombo.SelectedIndex = isNtsc ? 0 : 1;

            // Initialize the output format combo.
            var outputFormatIndex = -1;

            // A YRes other than 480, 576, 720 or 1080 leaves the index at -1, which shows no
            // selection.
            switch( m_App.LauncherConfiguration.VideoSettings.YRes )
            {
            case 480:
            case 576:
                // For the lower resolutions, an aspect ratio above the fixed threshold picks index
                // 1, and anything at or below it picks index 0.
                outputFormatIndex = ( m_App.LauncherConfiguration.VideoSettings.AspectRatio > 1.3666666666666665 ) ? 1 : 0;
                break;

            case 720:
                // At 720 lines, a numerator of 50000 or more picks index 3, below that index 2.
                outputFormatIndex = m_App.LauncherConfiguration.VideoSettings.FrameRate.N >= 50000 ? 3 : 2;
                break;

            case 1080:
                // At 1080 lines, fielded picks 5; otherwise a numerator above 30000 picks 6 and
                // any other picks 4. A progressive 60000 numerator gives 6.
                outputFormatIndex = ( ( m_App.LauncherConfiguration.VideoSettings.Fielded ) ? 5 : ( m_App.LauncherConfiguration.VideoSettings.FrameRate.N > 30000 ? 6 : 4 ) );
                //We look for this because the Switcher ONLY switches in 1080i5994 or 1080p30 (not even 1080p5994)
                if( m_App.NumInputs > 1 && Microsoft.Win32.Registry.GetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"SwitFrD", null ) == null )
                {
                    // These switcher frame values are written only when SwitFrD is absent, because
                    // GetValue returns null then, and only with more than one input. An existing
                    // value is never overwritten here.
                    Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"SwitFrD", "1" ); 
                    Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"SwitFrN", "5" ); 
                }
                break;
            }

            OutputFormatCombo.SelectedIndex = outputFormatIndex;

            _initializingVideoFormatSelection = false;
        }

        private void OnVideoFormatSelectionChanged( object sender, SelectionChangedEventArgs args )
        {
            // User changes write the whole format to the session registry key; nothing takes
            // effect until the application restarts.
            if( _initializingVideoFormatSelection )
                return;

            // The standard is NTSC unless the second item is selected.
            var isNtsc = VideoStandardCombo.SelectedIndex != 1;

            // Set default values before applying other changes.
            var isFielded = false;
            // Defaults apply to an unknown index such as -1: progressive 1280×720 with 60000 or
            // 50000 and 16:9. A standard index of -1 also counts as NTSC, since only index 1
            // selects the other standard.
            var xRes = 1280;
            var yRes = 720;
            var fieldRate = isNtsc ? 60000 : 50000;
            var aspect = "16:9";

            // Cases 0 and 1 differ only in aspect: case 1 keeps the 16:9 default.
            switch( OutputFormatCombo.SelectedIndex )
            {
            case 0:
                isFielded = true;
                xRes = 720;
                yRes = isNtsc ? 480 : 576;
                fieldRate = isNtsc ? 30000 : 25000;
                aspect = "4:3";
                break;

            case 1:
                isFielded = true;
                xRes = 720;
                yRes = isNtsc ? 480 : 576;
                fieldRate = isNtsc ? 30000 : 25000;

                break;

            case 2:
                isFielded = false;
                xRes = 1280;
                yRes = 720;
                fieldRate = isNtsc ? 30000 : 25000;
                break;

            case 3:
                isFielded = false;
                xRes = 1280;
                yRes = 720;
                fieldRate = isNtsc ? 60000 : 50000;
                break;

            case 4:
                isFielded = false;
                xRes = 1920;
                yRes = 1080;
                fieldRate = isNtsc ? 30000 : 25000;
                break;

            case 5:
                isFielded = true;
                xRes = 1920;
                yRes = 1080;
                fieldRate = isNtsc ? 30000 : 25000;
                break;

            case 6:
                isFielded = false;
                xRes = 1920;
                yRes = 1080;
                fieldRate = isNtsc ? 60000 : 50000;
                break;
            }

            // Fielded formats double the frame rate. Case 5 with NTSC has a field rate of 30000,
            // giving a frame rate of 60000; progressive formats use the field rate as is.
            var frameRate                       = ( isFielded ) ? fieldRate * 2 : fieldRate;
            var frameRateString                 = "";
            var fieldRateString                 = "";

            var aspectString                    = aspect;
            var YRes                            = "";
            var dataStandardString              = isNtsc ? @"ntsc" : @"pal";

            // The denominator is 1001 for NTSC and 1000 otherwise, while the numerator is the
            // field rate. NTSC 30000/1001 and PAL 25000/1000 come out this way.
            var frDenominatorString             = isNtsc ? @"1001" : @"1000";
            var frNumeratorString               = fieldRate.ToString();
            var inputVidResString               = "";
            var interlacedString                = isFielded ? @"true" : @"false";

            var xResString                      = xRes.ToString();

            // Set other values and update other controls.
            frameRateString                     = ( frameRate / 1000 ).ToString();
            // Integer division by 1000 gives whole-number rates: 30000 becomes "30", and 60000
            // becomes "60".
            fieldRateString                     = ( fieldRate / 1000 ).ToString();
            YRes                                = yRes.ToString();

            // The tag is lines, slash, frame rate, then i or p. Case 5 NTSC gives "1080/60i", case
            // 3 PAL gives "720/50p".
            inputVidResString                   = YRes + @"/";
            inputVidResString                   += frameRateString;
            inputVidResString                   += isFielded ? @"i" : @"p";

            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"Aspect", aspectString );
            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"FrDen", frDenominatorString );
            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"FrNum", frNumeratorString );
            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"Interlaced", interlacedString );

            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"XRes", xResString );
            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"YRes", YRes );
            // At 1080 lines with more than one input, the switcher frame values are pinned to the
            // same fixed pair as at start-up; otherwise they copy the output numerator and
            // denominator.
            if( yRes == 1080 && m_App.NumInputs > 1 ) //The >1 was set because the MiniVS doesn't really listen to any of this, different output format for MVS and VS4K is working fine
            {
                Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"SwitFrD", "1" ); 
                Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"SwitFrN", "5" ); 
            }
            else
            {
                Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"SwitFrD", frDenominatorString );
                Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"SwitFrN", frNumeratorString );
            }

            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"Tag", inputVidResString );

            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"VFormat", dataStandardString );

            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"HWInVRate", fieldRateString );
            Microsoft.Win32.Registry.SetValue( @"HKEY_CURRENT_USER\Software\ZennoNia\VS4000\Session", @"HWInVSignal", YRes + ( isFielded ? @"i" : @"p" ) );

            // A notification tells the user the new format needs a restart, matching the
            // registry-only update above.
            Components.UI.Config.NotificationSystem.Instance.AddMessage( string.Format("You must restart the application for the changes to take effect." ) );
        }

        #endregion Video Format Selection
        #endregion

        #region Native Constants
        /// <summary>
        /// Standard Win32 values: the maximized window style bit and the ShowWindow commands for
        /// maximize and restore.
        /// </summary>
        private const long WS_MAXIMIZE = 0x01000000;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_RESTORE = 9;
        /// <summary>
        /// Custom message numbers that WndProc sends to the preview mouse handler alongside the
        /// standard mouse messages.
        /// </summary>
        private const int WM_DELAYED_MOUSEMOVE = 3024;
        private const int WM_DELAYED_LBUTTONUP = 3026;
        /// <summary>
        /// Threshold compared against wParam of mouse moves; values at or above it are swallowed
        /// over preview areas.
        /// </summary>
        private const int MK_PREVIEW_BUTTONS = 0x4000;
        #endregion

        #region Private Fields
        /// <summary>
        /// Handle of the named start-up event, zero until the constructor's last steps create it.
        /// </summary>
        private nint  m_UIConfiguredEvent;
        /// <summary>
        /// Set on mouse-down and read on mouse-up, so only a press that entered hold mode unchecks
        /// the talkback button.
        /// </summary>
        private bool m_holdingTalkback;
        /// <summary>
        /// True only while InitializeVideoFormatSelection sets the combos.
        /// </summary>
        private bool _initializingVideoFormatSelection;
        #endregion

        #region Properties
        /// <summary>
        /// Null when the running App is not this project's App type.
        /// </summary>
        public TalkShow2.App TalkShowApp
        {
            get { return m_App as TalkShow2.App; }
        }

        public CallerTallyViewModel TSCallerTallyViewModel { get; private set; }
        public Framework.UI.Video.Lcd FrontPanelLCD { get; private set; }
        private SkypeTXAppHost TXAppHost { get; set; }
        
        /// <summary>
        /// Empty means the external executable was not found, which disables the launch buttons and
        /// makes the click handler return early.
        /// </summary>
        private string _SkypeTXExePath = String.Empty;
        /// <summary>
        /// Set on the UI thread at launch and cleared from the background task when the process
        /// exits.
        /// </summary>
        protected bool _IsSkypeTXProcessOpen = false;
        private string _MachineUrl = string.Empty;
        /// <summary>
        /// Raises a change notification only on an actual change; assigning the same URL does
        /// nothing.
        /// </summary>
        public string MachineUrl
        {
            get { return _MachineUrl; }
            set
            {
                if( _MachineUrl == value )
                    return;

                _MachineUrl = value;
                NotifyPropertyChanged( "MachineUrl" );
            }
        }
        /// <summary>
        /// The preview that received the last synthesized move; it gets a final move when the
        /// pointer moves to another preview.
        /// </summary>
        private PreviewWindow _lastPreview;
        /// <summary>
        /// Zero means not captured yet; SetupLayoutContainers fills it on the first multi-display
        /// layout.
        /// </summary>
        private double _DisplayWidgetPopupInitialSize = 0;
        private double _Display_widget_popup_text_height = 30.0;
        private double _Display_widget_popup_divider_margin = 5.0;
        /// <summary>
        /// Overlap in native pixels that PartOfAppIsWithinWindow requires before it treats an edge
        /// as covered.
        /// </summary>
        private int _ScreenBorderTolerance = 30;
        private bool _ShowSecondaryMonitorWorkspaceSelector = false;

        public bool ShowSecondaryMonitorWorkspaceSelector
        {
            get { return _ShowSecondaryMonitorWorkspaceSelector; }
            set
            {
                if( _ShowSecondaryMonitorWorkspaceSelector == value )
                    return;

                _ShowSecondaryMonitorWorkspaceSelector = value;
                NotifyPropertyChanged( "ShowSecondaryMonitorWorkspaceSelector" );
            }
        }

        /// <summary>
        /// Derived from the live popup grid height minus two top margins and two button-grid
        /// heights. A 200-high grid with margin 10 and button grid 60 gives 200 − (20 + 120) = 60.
        /// It changes whenever SetupLayoutContainers resizes the grid.
        /// </summary>
        private double _Display_widget_popup_bottom_margin
        {
            get { return Display_widget_popup_grid.Height - ( (DisplayMonitor1StackPanel1.Margin.Top * 2 ) + (DisplayMonitor1Grid1.Height * 2 ) ); }
        }
        #endregion
    }
}
