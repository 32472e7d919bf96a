/*
 * Runs a teleprompter screen that shows a Word script in a scrolling rich-text view and mirrors it
 * to a PrompterNdiOutput, whose events drive an AutomationEngine, DDR pause handling and datalink
 * keys. The constructor wires the engine and the per-frame render hook, and LateInit must run
 * after it to restore the saved settings and then either reload the saved script through a
 * shortcut or create an empty output. While playing, the output reports its position through
 * OnTimeUpdated, and RenderCallback scrolls the local view to that position each frame. While
 * paused, the local scroll viewer drives the output position instead. Most property setters push
 * the new value to the output, persist it in the "word_automation" session element once
 * initialized, and mirror some values into shortcut states.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Components.UI.AudioMixer;
using Components.UI.Config;
using Components.UI.CG;
using Components.UI.CG.GDI;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video.DataLink;
using MappedFont = Processing.Text.CLR.MappedFont;

namespace Components.UI.LiveStory
{
    using Shortcuts = Components.UI.Shortcuts.Shortcuts;

    public partial class PrompterDisplay : UserControl, INotifyPropertyChanged, IAutomationLateInit
    {
        #region public members
        #region observable properties
        /// <summary>
        /// Full path of the loaded script, or empty when none is loaded; LateInit restores it from
        /// the "current_script" session attribute and Reload reads it.
        /// </summary>
        private string _docxFilename = string.Empty;
        public string DocxFilename
        {
            get { return _docxFilename; }
            set
            {
                if (value != _docxFilename)
                {
                    _docxFilename = value;
                    NotifyPropertyChanged();
                }
                // The shortcut state is written on every assignment, including repeats of the same
                // value, while the change notification above fires only on a real change.
                Shortcuts.GetShortcuts().SetState("livestory_script_name", _docxFilename);
            }
        }

        private AudioMixer4 _audioMixer;
        /// <summary>
        /// Holds the mixer so that CreateNdiOutput and Reload can copy it into any output created
        /// later; setting it here also updates the output that exists now.
        /// </summary>
        public AudioMixer4 AudioMixer
        {
            get { return _audioMixer; }
            set
            {
                // Pass the audio mixer on to the NDI output
                if (_ndiPrompter != null)
                {
                    _ndiPrompter.AudioMixer = value;
                }
                _audioMixer = value;
            }
        }

        private bool _isDocLoaded = false;
        public bool IsDocLoaded
        {
            get { return _isDocLoaded; }
            set
            {
                if (value != _isDocLoaded)
                {
                    _isDocLoaded = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _isEyelineOnRight = false;
        public bool IsEyelineOnRight
        {
            get { return _isEyelineOnRight; }
            set
            {
                if (value != _isEyelineOnRight)
                {
                    _isEyelineOnRight = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _isPlaying = false;
        /// <summary>
        /// Playback flag for the local view and the output. A real change cancels any pending DDR
        /// pause, clears the output's wait bar, and copies the flag to both the output and the
        /// automation engine.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (value != _isPlaying)
                {
                    _isPlaying = value;

                    DdrPauseIndex = -1;

                    // Sync the NDI cursor movement to the same state
                    // as the local display
                    if (_ndiPrompter != null)
                    {
                        _ndiPrompter.WaitProgress = 0;
                        _ndiPrompter.IsWaitProgressVisible = false;
                        _ndiPrompter.IsPlaying = _isPlaying;
                    }

                    // Sync the automation piggy to the same state
                    if (_automationEngine != null)
                    {
                        _automationEngine.IsPlaying = _isPlaying;
                    }

                    if (_isPlaying)
                    {
                        // If the user has the play button on but no speed set
                        // then set it to a default to give the script
                        // momentum
                        if ((ScrollSpeed <= DeadZoneValue) && (ScrollSpeed >= -DeadZoneValue))
                        {
                            ScrollSpeed = DefaultSpeed;
                        }

                        IsScrollLocked = true; // always start with sync true
                    }
                    NotifyPropertyChanged();
                }

                // Written on every assignment, even when the value did not change.
                Shortcuts.GetShortcuts().SetState("livestory_is_playing", _isPlaying);

                // Queued through BeginInvoke, so the DDR bar is shown only when a DDR is playing,
                // comments are enabled and the script is playing; this setter may therefore be
                // called from a non-UI thread.
                NetUtilities.BeginInvokeIfNecessary(() => DdrProgressBar.Visibility = IsAnyDdrPlaying() && DoComments && _isPlaying ? Visibility.Visible : Visibility.Hidden);
            }
        }

        /// <summary>
        /// Returns true as soon as any tracked DDR index has a true play state; with all entries
        /// false, or none, it returns false.
        /// </summary>
        public bool IsAnyDdrPlaying()
        {
            foreach (var kvp in _ddrPlayStates)
            {
                if (kvp.Value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Last known play state per DDR index. The constructor seeds indices 0 to 4 with false,
        /// and SetDdrPlayState overwrites entries.
        /// </summary>
        private Dictionary<int, bool> _ddrPlayStates = new Dictionary<int, bool>();

        /// <summary>
        /// Records a DDR's play state and, while the script plays with comments enabled, pauses or
        /// resumes the output for the DDR that automation asked to wait on. The branch compares the
        /// new state against the stored old state, so an index that never received a state cannot
        /// be read here; only the seeded indices 0 to 4 are present from the start.
        /// </summary>
        public void SetDdrPlayState(int ddrIndex, bool playState)
        {
            if (_ndiPrompter != null)
            {
                // Despite its name, this holds the new state; the stored dictionary value is the
                // old one.
                bool previous = playState;
                if (IsPlaying && DoComments)
                {
                    // Only the DDR that automation named through OnPauseForDdr controls the pause.
                    // A stored true with a new false resumes the output, and a stored false with a
                    // new true pauses it.
                    if (ddrIndex == DdrPauseIndex)
                    {
                        if (_ddrPlayStates[ddrIndex] && !previous)
                        {
                            // Track just stopped playing, so unpause
                            // the script
                            _ndiPrompter.IsPlaying = true;
                            DdrPauseIndex = -1;
                        }
                        else if (!_ddrPlayStates[ddrIndex] && previous)
                        {
                            // Track just started playing, so pause
                            // the script
                            _ndiPrompter.IsPlaying = false;
                        }
                    }

                    // Send a notification that the DDR stopped
                    if (!playState && _ddrPlayStates[ddrIndex])
                    {
                        _automationEngine.OnDdrStopped(ddrIndex);
                    }
                }
            }

            // Stored after the comparisons above, because they need the previous value.
            _ddrPlayStates[ddrIndex] = playState;

            if (_ndiPrompter is not null)
                _ndiPrompter.IsClipProgressVisible = IsAnyDdrPlaying();
            NetUtilities.BeginInvokeIfNecessary(() => DdrProgressBar.Visibility = IsAnyDdrPlaying() && DoComments && IsPlaying ? Visibility.Visible : Visibility.Hidden);
        }

        private bool _isFileChanged = false;
        /// <summary>
        /// Set by the file watcher and by a failed load, and cleared by RemoveFileWatcher. Like the
        /// other shortcut-backed flags, it is mirrored to its shortcut state on every set.
        /// </summary>
        public bool IsFileChanged
        {
            get { return _isFileChanged; }
            set
            {
                if (value != _isFileChanged)
                {
                    _isFileChanged = value;
                    NotifyPropertyChanged();
                }
                Shortcuts.GetShortcuts().SetState("livestory_script_changed", _isFileChanged);
            }
        }

        private bool _doHeadings = true;
        /// <summary>
        /// Enables heading handling in the automation engine. Before LateInit finishes, changes are
        /// not written back to the session, so restoring values does not re-save them.
        /// </summary>
        public bool DoHeadings
        {
            get { return _doHeadings; }
            set
            {
                if (value != _doHeadings)
                {
                    _doHeadings = value;

                    if (_automationEngine != null)
                    {
                        _automationEngine.DoHeadings = _doHeadings;
                    }
                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("DoHeadings", _doHeadings.ToString(), "word_automation", true);
                }
            }
        }

        private bool _doComments = true;
        /// <summary>
        /// Enables comment handling in the automation engine, and also gates DDR pausing in
        /// SetDdrPlayState and the visibility of the DDR progress bar.
        /// </summary>
        public bool DoComments
        {
            get { return _doComments; }
            set
            {
                if (value != _doComments)
                {
                    _doComments = value;
                    if (_automationEngine != null)
                    {
                        _automationEngine.DoComments = _doComments;
                    }
                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("DoComments", _doComments.ToString(), "word_automation", true);
                }
            }
        }

        private bool _isScrollLocked = true;
        /// <summary>
        /// When true and playing, RenderCallback forces the local view to follow the output. Manual
        /// scrolling during playback clears it, and the mouse-up handler or the sync button sets it
        /// again.
        /// </summary>
        public bool IsScrollLocked
        {
            get { return _isScrollLocked; }
            set
            {
                if (value != _isScrollLocked)
                {
                    _isScrollLocked = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Speed applied when play starts inside the dead zone, by ResetSpeed, and as the fallback
        /// value.
        /// </summary>
        private const double DefaultSpeed = 0.3;
        private double _scrollSpeed;
        public double ScrollSpeed
        {
            get { return _scrollSpeed; }
            set
            {
                if (value != _scrollSpeed)
                {
                    // The output receives the speed immediately. Once initialized, any speed
                    // outside the dead zone, in either direction, also starts playback, so
                    // changing the speed doubles as a play command.
                    _scrollSpeed = value;

                    if (_ndiPrompter != null)
                    {
                        _ndiPrompter.Speed = _scrollSpeed;
                    }

                    if (_isInitialized)
                    {
                        if ((_scrollSpeed < -DeadZoneValue) || (_scrollSpeed > DeadZoneValue))
                        {
                            IsPlaying = true;
                        }
                    }
                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("ScrollSpeed", FixedConvert.ToString(_scrollSpeed), "word_automation", false);
                }
                // The shortcut state is refreshed on every assignment, including unchanged values.
                Shortcuts.GetShortcuts().SetState("livestory_teleprompter_speed", _scrollSpeed, string.Empty, true);
            }
        }

        private int _xres = 1280;
        /// <summary>
        /// Output width in pixels. The margin setters, LateInit and Reload use it to size
        /// ScrollStack, as Xres minus both margins.
        /// </summary>
        public int Xres
        {
            get { return _xres; }
            set
            {
                if (value != _xres)
                {
                    _xres = value;
                    
                    NotifyPropertyChanged();
                }
            }
        }

        private int _yres = 720;
        /// <summary>
        /// Output height in pixels. UpdateSpacing and OnScrollContentSizeChanged read it.
        /// </summary>
        public int Yres
        {
            get { return _yres; }
            set
            {
                if (value != _yres)
                {
                    _yres = value;
                    
                    NotifyPropertyChanged();
                }
            }
        }

        private int _leftMargin = 50;
        /// <summary>
        /// Left text margin in pixels. A change recomputes spacing, updates the output, resizes
        /// ScrollStack on the UI thread, and stops playback through LayoutChanged.
        /// </summary>
        public int LeftMargin
        {
            get { return _leftMargin; }
            set
            {
                if (value != _leftMargin)
                {
                    _leftMargin = value;
                    
                    UpdateSpacing();
                    
                    if (_ndiPrompter != null)
                    {
                        _ndiPrompter.LeftMargin = _leftMargin;
                    }

                    NetUtilities.InvokeIfNecessary(
                        () => 
                        {
                            var m = ScrollStack.Margin;
                            m.Left = _leftMargin;
                            // With the defaults, 1280 - 50 - 50 gives a stack width of 1180.
                            ScrollStack.Width = Xres - _leftMargin - _rightMargin; // this fixes the first-paragraph-is-cut-off issue
                            ScrollStack.Margin = m;
                        });

                    // LayoutChanged sets IsPlaying to false, so any margin change stops a running
                    // script.
                    LayoutChanged();
                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("LeftMargin", _leftMargin.ToString(), "word_automation", false);
                }
            }
        }

        private int _rightMargin = 50;
        /// <summary>
        /// Mirror of LeftMargin for the right side, with the same resize, output update and
        /// playback stop.
        /// </summary>
        public int RightMargin
        {
            get { return _rightMargin; }
            set
            {
                if (value != _rightMargin)
                {
                    _rightMargin = value;
                    
                    UpdateSpacing();
                    
                    if (_ndiPrompter != null)
                    {
                        _ndiPrompter.RightMargin = _rightMargin;
                    }

                    NetUtilities.InvokeIfNecessary(
                        () => 
                        {
                            var m = ScrollStack.Margin;
                            m.Right = _rightMargin;
                            ScrollStack.Width = Xres - _leftMargin - _rightMargin; // this fixes the first-paragraph-is-cut-off issue
                            ScrollStack.Margin = m;
                        });

                    LayoutChanged();
                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("RightMargin", _rightMargin.ToString(), "word_automation", false);
                }
            }
        }

        /// <summary>
        /// Fonts offered for selection, filled once in the constructor from FontHandler and only
        /// when word automation is supported. LateInit scans this list to restore the saved font.
        /// </summary>
        public ObservableCollection<MappedFont> allfonts;

        private MappedFont _selectedFont;
        /// <summary>
        /// The font is applied to the loaded document and to the output on the UI thread. Only a
        /// font with a non-empty GDI name is applied or persisted.
        /// </summary>
        public MappedFont SelectedFont
        {
            get { return _selectedFont; }
            set
            {
                if (value != _selectedFont)
                {
                    _selectedFont = value;

                    UpdateSpacing();
                    string gdiName = string.Empty;

                    NetUtilities.InvokeIfNecessary(
                        () => 
                        {
                            // A null font or one without a GDI name leaves the document and output
                            // fonts unchanged, and leaves gdiName empty, which also skips the
                            // session write below.
                            if (_selectedFont != null && !string.IsNullOrEmpty(_selectedFont.GDIName))
                            {
                                gdiName = _selectedFont.GDIName;
                                if (_wordDoc != null && _wordDoc.Document != null)
                                {
                                    _wordDoc.Document.FontFamily = new System.Windows.Media.FontFamily(_selectedFont.WPFName);
                                    _wordDoc.Document.FontStyle = SelectedFont.Style;
                                }

                                if (_ndiPrompter != null)
                                {
                                    _ndiPrompter.PrompterFontFamily = new System.Windows.Media.FontFamily(_selectedFont.WPFName);
                                    _ndiPrompter.PrompterFontStyle = _selectedFont.Style;
                                }
                            }
                        });

                    LayoutChanged();
                    NotifyPropertyChanged();
                    if (_isInitialized && !string.IsNullOrEmpty(gdiName))
                    {
                        SessionHandler.GetSessionHandler().SetAttribute("SelectedFont", gdiName, "word_automation", true);
                    }
                }
            }
        }

        private int _prompterFontSize = 80;
        /// <summary>
        /// Font size in points, used for both the document and the output. It also feeds
        /// UpdateSpacing, which places the top spacing at the eyeline plus one font height.
        /// </summary>
        public int PrompterFontSize
        {
            get { return _prompterFontSize; }
            set
            {
                if (value != _prompterFontSize)
                {
                    _prompterFontSize = value;
                    
                    UpdateSpacing();

                    NetUtilities.InvokeIfNecessary(
                        () => 
                        {
                            // The FlowDocument is touched only on the UI thread; the output is
                            // updated afterwards from the calling thread.
                            if (_wordDoc != null && _wordDoc.Document != null)
                            {
                                _wordDoc.Document.FontSize = _prompterFontSize;
                            }
                        });

                    if (_ndiPrompter != null)
                    {
                        _ndiPrompter.PrompterFontSize = _prompterFontSize;
                    }
                    
                    LayoutChanged();
                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("PrompterFontSize", _prompterFontSize.ToString(), "word_automation", false);
                }
            }
        }

        private bool _isFlippedHorizontally = false;
        /// <summary>
        /// Horizontal mirroring of the output image; only the output receives it here.
        /// </summary>
        public bool IsFlippedHorizontally
        {
            get { return _isFlippedHorizontally; }
            set
            {
                if (value != _isFlippedHorizontally)
                {
                    _isFlippedHorizontally = value;

                    if (_ndiPrompter != null)
                    {
                        _ndiPrompter.IsFlippedHorizontally = _isFlippedHorizontally;
                    }

                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("IsFlippedHorizontally", _isFlippedHorizontally.ToString(), "word_automation", true);
                }
            }
        }

        private bool _isFlippedVertically = false;
        /// <summary>
        /// Vertical mirroring of the output image; only the output receives it here.
        /// </summary>
        public bool IsFlippedVertically
        {
            get { return _isFlippedVertically; }
            set
            {
                if (value != _isFlippedVertically)
                {
                    _isFlippedVertically = value;

                    if (_ndiPrompter != null)
                    {
                        _ndiPrompter.IsFlippedVertically = _isFlippedVertically;
                    }

                    NotifyPropertyChanged();
                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("IsFlippedVertically", _isFlippedVertically.ToString(), "word_automation", true);
                }
            }
        }

        private double _eyelineIndicatorPosition = 237;
        /// <summary>
        /// Vertical pixel position of the eyeline marker. Navigation adds it to the output position
        /// to find which section sits at the eyeline, and the automation engine receives time
        /// values offset by it.
        /// </summary>
        public double EyelineIndicatorPosition
        {
            get { return _eyelineIndicatorPosition; }
            set
            {
                if (value != _eyelineIndicatorPosition)
                {
                    _eyelineIndicatorPosition = value;

                    if (_ndiPrompter != null)
                    {
                        // The output takes whole pixels, so 237.8 becomes 237.
                        _ndiPrompter.CursorPosition = (int)_eyelineIndicatorPosition;
                    }
                    // Stops playback and marks the layout as changed before recomputing the
                    // spacing from the new eyeline.
                    LayoutChanged();
                    UpdateSpacing();
                    NotifyPropertyChanged();

                    if (_isInitialized)
                        SessionHandler.GetSessionHandler().SetAttribute("EyelineIndicatorPosition", FixedConvert.ToString(_eyelineIndicatorPosition), "word_automation", false);
                }
            }
        }

        private int _topSpacing = 720;
        /// <summary>
        /// Derived by UpdateSpacing; other code should not set it directly, or it falls out of step
        /// with BottomSpacing.
        /// </summary>
        public int TopSpacing
        {
            get { return _topSpacing; }
            set
            {
                if (value != _topSpacing)
                {
                    _topSpacing = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int _bottomSpacing = 720;
        /// <summary>
        /// Always the remainder Yres - TopSpacing, as set by UpdateSpacing.
        /// </summary>
        public int BottomSpacing
        {
            get { return _bottomSpacing; }
            set
            {
                if (value != _bottomSpacing)
                {
                    _bottomSpacing = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private bool _isLoading = false;
        /// <summary>
        /// True from the start of Reload until the output's load progress reports that it is done,
        /// or until an early exit or error.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (value != _isLoading)
                {
                    _isLoading = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private int _loadProgress = 0;
        /// <summary>
        /// Load percentage reported by the output through OnPrompterLoadProgress; reset to 0 by
        /// Reload and UnloadScript.
        /// </summary>
        public int LoadProgress
        {
            get { return _loadProgress; }
            set
            {
                if (value != _loadProgress)
                {
                    _loadProgress = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double ClipProgress
        {
            get
            {
                if (_ndiPrompter == null)
                    return 0;
                return _ndiPrompter.ClipProgress;
            }
            set
            {
                DdrProgressBar.Value = value;
                if (_ndiPrompter != null)
                {
                    _ndiPrompter.ClipProgress = (float)value;
                }
            }
        }

        public double ShuttleSpeed
        {
            get
            {
                return _ndiPrompter.ShuttleSpeed;
            }
            set
            {
                _ndiPrompter.ShuttleSpeed = (float)value;
            }
        }

        public ObservableCollection<Components.UI.Switcher.FrameBufferItem> FrameBuffers
        {

            get { return (ObservableCollection<Components.UI.Switcher.FrameBufferItem>)GetValue(FrameBuffersProperty); }
            set { SetValue(FrameBuffersProperty, value); }
        }

        /// <summary>
        /// A dependency property so XAML can bind the switcher frame buffers;
        /// OnPrompterLayoutUpdated copies the list into each layout update.
        /// </summary>
        public static readonly DependencyProperty FrameBuffersProperty =
            DependencyProperty.Register("FrameBuffers", typeof(ObservableCollection<Components.UI.Switcher.FrameBufferItem>), typeof(PrompterDisplay), new PropertyMetadata(new ObservableCollection<Components.UI.Switcher.FrameBufferItem>()));

        /// <summary>
        /// Taken from the word document after a load; reset by Reload and UnloadScript.
        /// </summary>
        public bool Error { get; set; }
        /// <summary>
        /// Index of the DDR that automation asked the script to wait on, or -1 for none.
        /// </summary>
        public int DdrPauseIndex { get; set; } = -1;
        /// <summary>
        /// Speeds between -0.15 and 0.15 count as stopped, both when starting play and when
        /// deciding whether a speed change should start play.
        /// </summary>
        public static double DeadZoneValue = 0.15;
        #endregion observable properties

        #endregion public members
        #region private members

        #region init

        /// <summary>
        /// Created with the control and released in OnSaveForExit, after which code that checks for
        /// null treats it as gone.
        /// </summary>
        private AutomationEngine _automationEngine = new AutomationEngine();

        /// <summary>
        /// Builds the XAML tree and seeds five DDR slots. It hooks the engine events
        /// unconditionally. Only when the word_automation feature is enabled does it load fonts and
        /// hook per-frame rendering.
        /// </summary>
        public PrompterDisplay()
        {
            InitializeComponent();

            for (int i = 0; i < 5; ++i)
            {
                _ddrPlayStates[i] = false;
            }

            // These subscriptions are made before the feature check, so they exist even when
            // automation is disabled; OnSaveForExit removes them.
            _automationEngine.PauseForDdr += OnPauseForDdr;
            _automationEngine.WaitProgress += OnWaitProgressChanged;

            if (!_supports_automation )
                return;

            allfonts = new ObservableCollection<MappedFont>();
            foreach (MappedFont mf in FontHandler.Instance.FontCollection())
            {
                allfonts.Add(mf);
            }

            // RenderCallback then runs once per WPF frame for the life of the control.
            CompositionTarget.Rendering += RenderCallback;

            AttachToShortcuts();
        }

        /// <summary>
        /// Renaming any column marks the script as changed, just as a disk change does.
        /// </summary>
        private void OnColumnNameChanged(object sender, EventArgs e)
        {
            IsFileChanged = true;
        }

        private bool _isInitialized = false;
        /// <summary>
        /// Restores the saved state once. _isInitialized is set only at the very end, so while the
        /// setters below run they neither write back to the session nor let the ScrollSpeed setter
        /// start playback.
        /// </summary>
        public void LateInit()
        {
            if (_isInitialized)
                return;
            if ( !_supports_automation )
                return;

            // Listens to every column in the shared list for long and short name changes.
            foreach (Column column in ColumnList.GetColumnList())
            {
                column.LongNameChanged += OnColumnNameChanged;
                column.ShortNameChanged += OnColumnNameChanged;
            }

            SessionHandler sh = SessionHandler.GetSessionHandler();
            // On application exit, OnSaveForExit tears down the output, the watcher and the
            // engine.
            sh.SaveForExit += OnSaveForExit;

            string fontName = sh.GetAttribute("SelectedFont", "word_automation");
            if (string.IsNullOrEmpty(fontName))
            {
                // Used when no font was saved.
                fontName = "Arial";
            }

            // The mapped font collection has to be loaded before doing this.
            // Unfortunately it only loads when you first pull one out, so we need to do
            // something sneaky here to load them.
            foreach (var font in allfonts)
            {
                // Matches by GDI name; if nothing matches, SelectedFont stays null until the
                // SelectedFont attribute is read below.
                if (font.GDIName == fontName) // really only reliable way to do this
                {
                    this.SelectedFont = font;
                    break;
                }
            }

            // Scratch values shared by the Deserialize calls; each is only used when its call
            // returns true.
            int val = 0;
            bool b = false;
            double d = 0;
            string s = string.Empty;

            if (DeserializeInt("PrompterFontSize", "word_automation", ref val))
                PrompterFontSize = val;
            if (DeserializeBool("DoComments", "word_automation", ref b))
                DoComments = b;
            if (DeserializeBool("DoHeadings", "word_automation", ref b))
                DoHeadings = b;
            if (DeserializeBool("IsFlippedHorizontally", "word_automation", ref b))
                IsFlippedHorizontally = b;
            if (DeserializeBool("IsFlippedVertically", "word_automation", ref b))
                IsFlippedVertically = b;
            if (DeserializeInt("LeftMargin", "word_automation", ref val))
                LeftMargin = val;
            if (DeserializeInt("RightMargin", "word_automation", ref val))
                RightMargin = val;
            if (DeserializeDouble("EyelineIndicatorPosition", "word_automation", ref d))
                EyelineIndicatorPosition = d;
            // Looks up the saved font a second time through GDIFontHandler. When the attribute
            // exists, this mapping replaces the one found in the list scan above.
            if (DeserializeString("SelectedFont", "word_automation", ref s))
                SelectedFont = GDIFontHandler.GetHandler().GetMapped(s);
            if (DeserializeInt("PrompterFontSize", "word_automation", ref val))
                PrompterFontSize = val;

            DocxFilename = sh.GetAttribute("current_script", "word_automation");

            // Sizes the scroll stack directly here, because the margin setters may not have run if
            // the restored values equal the defaults.
            ScrollStack.Width = Xres - LeftMargin - RightMargin; // this fixes the first-paragraph-is-cut-off issue
            var margin = ScrollStack.Margin;
            margin.Right = RightMargin;
            margin.Left = LeftMargin;
            ScrollStack.Margin = margin;

            // The reload shortcut is expected to end in Reload, which creates the output itself;
            // otherwise an empty output is made here. Both paths need SelectedFont to be set,
            // since CreateNdiOutput reads its WPF name.
            if (!string.IsNullOrEmpty(DocxFilename))
            {
                // Load script
                Shortcuts.GetShortcuts().TriggerShortcutNoLog("livestory_reload_script");
            }
            else
            {
                // Need an instance even if there's no script loaded
                // So create an NDI sender without having loaded a script
                CreateNdiOutput();
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Clicking the text during playback unlocks the scroll so the user can move freely.
        /// </summary>
        private void TheScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ManualScroll();
        }

        /// <summary>
        /// Releasing the mouse re-locks only while paused. During playback the lock stays off until
        /// the sync button is pressed.
        /// </summary>
        private void TheScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsPlaying)
            {
                IsScrollLocked = true;
            }
        }

        private void TheScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ManualScroll();
        }

        /// <summary>
        /// Touch gestures that start far enough to the right count as manual scrolling, like a
        /// click or the mouse wheel.
        /// </summary>
        private void TheScrollViewer_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Cancel if the user has tried to tap on the left margin lines
            if (e.ManipulationOrigin.X < 70)
            {
                e.Cancel();
            }
            else
            {
                ManualScroll();
            }
        }

        /// <summary>
        /// Only matters during playback; when paused, the view already drives the output through
        /// ScrollChanged.
        /// </summary>
        private void ManualScroll()
        {
            if (IsPlaying)
            {
                IsScrollLocked = false;
            }
        }

        /// <summary>
        /// Set by LayoutChanged to swallow exactly one following ScrollChanged, the one caused by
        /// re-layout, so it is not pushed to the output as a user scroll.
        /// </summary>
        private bool _ignoreScrollEvents = false;

        /// <summary>
        /// While paused, the view's offset becomes the output position, so dragging or scrolling
        /// the view scrubs the output. While playing, the output leads and this handler only
        /// consumes the skip flag.
        /// </summary>
        private void TheScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_ignoreScrollEvents)
            {
                _ignoreScrollEvents = false;
                return;
            }

            if (!_isPlaying)
            {
                SetOutputPosition(e.VerticalOffset);
            }
        }

        /// <summary>
        /// Truncates to whole pixels and does nothing when no output exists.
        /// </summary>
        private void SetOutputPosition(double position)
        {
            if (_ndiPrompter != null)
            {
                _ndiPrompter.Position = (int)position;
            }
        }

        /// <summary>
        /// Sets DefaultSpeed; once initialized, this also starts playback, because 0.3 lies outside
        /// the dead zone.
        /// </summary>
        public void ResetSpeed()
        {
            ScrollSpeed = DefaultSpeed;
        }

        /// <summary>
        /// Drops the current script and resets the view, datalink keys, filename and saved
        /// "current_script". It then creates a fresh empty output, so an output still exists after
        /// unloading. All of this runs on the UI thread.
        /// </summary>
        public void UnloadScript()
        {
            if (! _supports_automation)
                return;

            // Also clears IsFileChanged.
            RemoveFileWatcher();

            NetUtilities.InvokeIfNecessary(
                () => 
                {
                    LoadProgress = 0;
                    IsLoading = false;
                    Error = false;
                            
                    TheScrollViewer.ScrollToVerticalOffset(0);
                        
                    DestroyNdiOutput();
                            
                    _wordDoc = null;
                            
                    // An empty FlowDocument replaces the script in the view.
                    TheRichTextBox.Document = new System.Windows.Documents.FlowDocument();

                    // reset datalink values to indicate no doc is loaded
                    dataLinkState.SetKey("SCRIPT_ShowTitle", "");
                    dataLinkState.SetKey("SCRIPT_Title", "");
                    dataLinkState.SetKey("SCRIPT_ShowDescription", "");
                    dataLinkState.SetKey("SCRIPT_Heading1", "");

                    DocxFilename = string.Empty;
                            
                    IsDocLoaded = false;
                            
                    // Persists the empty filename so the next LateInit does not reload the script.
                    SessionHandler.GetSessionHandler().SetAttribute("current_script", DocxFilename, "word_automation", true);
                            
                    // Start up a new NDI output
                    CreateNdiOutput();
                });
        }

        /// <summary>
        /// Shutdown order: output first, then the watcher, then the engine is exited, unhooked and
        /// released.
        /// </summary>
        private void OnSaveForExit(object sender, EventArgs e)
        {
            DestroyNdiOutput();

            RemoveFileWatcher();

            if (_automationEngine != null)
            {
                _automationEngine.Exit();

                _automationEngine.PauseForDdr -= OnPauseForDdr;
                _automationEngine.WaitProgress -= OnWaitProgressChanged;

                _automationEngine = null;
            }
        }

        /// <summary>
        /// The DDR index arrives as the sender; a sender that is not an int is ignored.
        /// </summary>
        private void OnPauseForDdr(object sender, EventArgs e)
        {
            if (sender is int)
            {
                int ddrIndex = (int)sender;

                DdrPauseIndex = ddrIndex;
            }
        }

        /// <summary>
        /// Forwards the automation wait state to the output, then updates the local wait bar
        /// through a queued UI call. It does nothing when there is no output.
        /// </summary>
        public void OnWaitProgressChanged(object o, WaitProgressEventArgs e)
        {
            if (_ndiPrompter == null)
                return;

            _ndiPrompter.IsWaitProgressVisible = e.WaitVisible;
            _ndiPrompter.WaitProgress = e.ProgressValue;

            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                WaitProgressBar.Visibility =
                    e.WaitVisible ? Visibility.Visible : Visibility.Hidden;
                WaitProgressBar.Value = e.ProgressValue;
            });
        }

        /// <summary>
        /// Returns false and leaves val untouched when the attribute is missing or empty.
        /// </summary>
        private bool DeserializeString(string attribute, string element, ref string val)
        {
            string v = SessionHandler.GetSessionHandler().GetAttribute(attribute, element);
            if (!string.IsNullOrEmpty(v))
            {
                val = v;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts only text that bool.TryParse understands; anything else returns false without
        /// changing val.
        /// </summary>
        private bool DeserializeBool(string attribute, string element, ref bool val)
        {
            bool v = false;
            string str = SessionHandler.GetSessionHandler().GetAttribute(attribute, element);
            if (!string.IsNullOrEmpty(str) && bool.TryParse(str, out v))
            {
                val = v;
                return true;
            }
            return false;
        }

        /// <summary>
        /// For example, "80" sets val to 80 and returns true, while "abc" or an empty value returns
        /// false and keeps the caller's value.
        /// </summary>
        private bool DeserializeInt(string attribute, string element, ref int val)
        {
            int v = 0;
            string str = SessionHandler.GetSessionHandler().GetAttribute(attribute, element);
            if (!string.IsNullOrEmpty(str) && int.TryParse(str, out v))
            {
                val = v;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses through FixedConvert, which ScrollSpeed and EyelineIndicatorPosition also use
        /// when they save their values.
        /// </summary>
        private bool DeserializeDouble(string attribute, string element, ref double val)
        {
            double v = 0.0;
            string str = SessionHandler.GetSessionHandler().GetAttribute(attribute, element);
            if (!string.IsNullOrEmpty(str) && FixedConvert.ToDoubleTry(str, ref v))
            {
                val = v;
                return true;
            }
            return false;
        }

        private bool _shortcutsAttached = false;
        private void AttachToShortcuts()
        {
            if (_shortcutsAttached || !_supports_automation)
                return;

            if (Shortcuts.GetShortcuts() == null)
                return;

            _shortcutsAttached = true;
        }

        #endregion init

        #region ndi output

        /// <summary>
        /// Shared datalink state; the script title and description keys are written on load and
        /// cleared on unload or error.
        /// </summary>
        DataLinkStateData dataLinkState = DataLinkStateData.GetDataLinkStateData();
        /// <summary>
        /// The current output. CreateNdiOutput replaces it, DestroyNdiOutput disposes it, and most
        /// members check it for null.
        /// </summary>
        private PrompterNdiOutput _ndiPrompter = null;
        /// <summary>
        /// Last position reported by the output; RenderCallback copies it into the view.
        /// </summary>
        private double _scrollPosition = 0;

        /// <summary>
        /// Grab offset inside the eyeline indicator while it is dragged; null when no drag is in
        /// progress.
        /// </summary>
        private System.Windows.Point? _indicatorClickPosition;

        /// <summary>
        /// Handles the output's position reports. It passes the eyeline-adjusted position to the
        /// automation engine, stops playback at either end of the script, and stores the position
        /// for RenderCallback.
        /// </summary>
        public void OnTimeUpdated(object sender, PrompterUpdateEventArgs e)
        {
            // Adds the eyeline offset so automation reacts to the content under the eyeline, not
            // at the top of the frame.
            _automationEngine.UpdateTime(e.Time + (int)_eyelineIndicatorPosition);

            if (_isPlaying)
            {
                // Stops only when moving toward the end being passed. For example, with a previous
                // position of 12 and a new position of -3 at speed -0.3, playback stops at the
                // top; scrolling forward past _maxScroll stops in the same way at the bottom.
                if (e.Time <= 0 && _scrollPosition > e.Time && _scrollSpeed < 0)
                {
                    ScrollSpeed = 0;
                    IsPlaying = false;
                }
                else if (e.Time >= _maxScroll && _scrollPosition < e.Time && _scrollSpeed > 0)
                {
                    ScrollSpeed = 0;
                    IsPlaying = false;
                }
            }

            // Updated even when not playing, so the next report can tell which way the position
            // moved.
            _scrollPosition = e.Time;
        }

        public void OnPrompterLoadProgress(object sender, PrompterLoadProgressEventArgs e)
        {
            IsLoading = e.IsLoading;
            LoadProgress = e.Progress;
            IsDocLoaded = !e.IsLoading;

            if (!e.IsLoading)
            {
                if (_ndiPrompter != null)
                {
                    _ndiPrompter.IsCursorOnRight = e.IsRightToLeft;
                }

                IsEyelineOnRight = e.IsRightToLeft;
            }
        }

        public void OnToolTipsUpdate(object sender, ToolTipsUpdateEventArgs e)
        {
            if (_wordDoc != null)
            {
                _wordDoc.ToolTipText = new Dictionary<int, string>(e.ToolTipTextList);
                _wordDoc.StateErrors = new Dictionary<int, bool>(e.ParseErrors);

                _wordDoc.UpdateToolTips();
            }
        }

        /// <summary>
        /// Updated callback for when the layout of the teleprompter changes.
        /// Hands the frame buffers of this display to the layout, passes the
        /// layout on to the automation engine and keeps its section offsets.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnPrompterLayoutUpdated(object sender, PrompterLayoutUpdateEventArgs e)
        {
            // XAML can't bind to events passed into the underlying C++
            // code. So it copies over the buffers into this datastructure.
            NetUtilities.InvokeIfNecessary(() =>
            {
                // FrameBuffers is a dependency property, which can only be read on the UI thread,
                // so this runs through the dispatcher.
                if (FrameBuffers != null)
                {
                    e.Buffers = FrameBuffers.ToList();
                }
            });

            if (_automationEngine != null)
            {
                _automationEngine.SetCommandList(e);
            }

            // The whole list is replaced. NextSection and PreviousSection take the first match in
            // list order, so they rely on these offsets being ascending.
            _sectionOffests = e.SectionLocations;
        }

        #endregion ndi output

        #region scroll window control
        /// <summary>
        /// Read once per instance from the version settings; only a value equal to "true", ignoring
        /// case, enables loading, unloading and LateInit.
        /// </summary>
        private bool _supports_automation = FrameWork.Versions.CLR.Access.Setting("/features/word_automation").ToLower().Equals("true");
        /// <summary>
        /// Largest scroll position before playback stops. OnScrollContentSizeChanged recomputes it
        /// as the content height minus Yres.
        /// </summary>
        private int _maxScroll = 8591;
        private List<int> _sectionOffests = new List<int>();

        /// <summary>
        /// Content height from the last size change; the initial value minus 720 truncates to the
        /// initial _maxScroll of 8591.
        /// </summary>
        double _scrollHeight = 9311.706666666667;
        /// <summary>
        /// Starts at -1 so the first locked frame always scrolls.
        /// </summary>
        private double _lastScrollPosition = -1;

        /// <summary>
        /// Moves the view only while playing and locked, and only when the output position changed
        /// since the last scroll, so frames without movement make no calls.
        /// </summary>
        private void RenderCallback(object sender, EventArgs e)
        {
            if (IsPlaying && IsScrollLocked)
            {
                if (_scrollHeight > 0 && _lastScrollPosition != _scrollPosition)
                {
                    _lastScrollPosition = _scrollPosition;
                    TheScrollViewer.ScrollToVerticalOffset(_scrollPosition);
                }
            }
        }

        #endregion scroll window control

        #region ndi output
        private const string _scutPrefix = "livestory";

        /// <summary>
        /// Replaces any existing output with a new one, subscribes the four event handlers, and
        /// copies the current display settings into it. SelectedFont must not be null here, because
        /// its WPF name is read.
        /// </summary>
        private void CreateNdiOutput()
        {
            if (_ndiPrompter != null)
            {
                DestroyNdiOutput();
            }

            // Start up a new NDI output
            _ndiPrompter = new PrompterNdiOutput("Teleprompter", null);
            _ndiPrompter.AudioMixer = _audioMixer;
            _ndiPrompter.PrompterUpdate += OnTimeUpdated;
            _ndiPrompter.PrompterLayoutUpdate += OnPrompterLayoutUpdated;
            _ndiPrompter.PrompterLoadProgress += OnPrompterLoadProgress;
            _ndiPrompter.ToolTipsUpdate += OnToolTipsUpdate;

            _ndiPrompter.CursorPosition = (int)_eyelineIndicatorPosition;
            _ndiPrompter.IsCursorVisible = true;
            _ndiPrompter.IsFlippedHorizontally = IsFlippedHorizontally;
            _ndiPrompter.IsFlippedVertically = IsFlippedVertically;
            _ndiPrompter.LeftMargin = LeftMargin;
            _ndiPrompter.RightMargin = RightMargin;
            _ndiPrompter.PrompterFontSize = PrompterFontSize;
            // Starts with the progress bar matching the current DDR states.
            _ndiPrompter.IsClipProgressVisible = IsAnyDdrPlaying();

            _ndiPrompter.PrompterFontFamily = new System.Windows.Media.FontFamily(SelectedFont.WPFName);
        }

        private void DestroyNdiOutput()
        {
            if (_ndiPrompter != null)
            {
                _ndiPrompter.PrompterUpdate -= OnTimeUpdated;
                _ndiPrompter.PrompterLayoutUpdate -= OnPrompterLayoutUpdated;
                _ndiPrompter.PrompterLoadProgress -= OnPrompterLoadProgress;
                _ndiPrompter.ToolTipsUpdate -= OnToolTipsUpdate;

                _ndiPrompter.Dispose();
                _ndiPrompter = null;
            }
        }

        #endregion ndi output

        #region Navigation

        /// <summary>
        /// WPF-side copy of the script shown in TheRichTextBox; null when nothing is loaded.
        /// </summary>
        private SimpleWordDoc _wordDoc;
        /// <summary>
        /// Loads DocxFilename into a fresh output and a fresh SimpleWordDoc. The file work runs on
        /// a background task, and the results are applied back on the UI thread. A missing file
        /// posts a high-priority notification and stops after clearing IsLoading.
        /// </summary>
        public void Reload()
        {
            if (! _supports_automation)
                return;

            LoadProgress = 0;
            IsLoading = true;
            Error = false;

            if (!File.Exists(DocxFilename))
            {
                NotificationSystem.Instance.AddMessage("File does not exist: " + DocxFilename, PriorityLevel.High, false, false);
                IsLoading = false;
                return;
            }

            // Must come before GoToStart, which returns early when no output exists.
            CreateNdiOutput();
            GoToStart();

            NetUtilities.InvokeIfNecessary(
                () => 
                {
                    // The document object is created on the UI thread before the background task
                    // starts, so the task finds _wordDoc set.
                    _wordDoc = new SimpleWordDoc(AudioMixer);
                    _wordDoc.AudioMixer = _audioMixer;
                });

            // The task uses this local copy, so a later change to DocxFilename does not affect a
            // load already in progress.
            var docxFile = DocxFilename;

            Task.Run( () => 
                {
                    // The output and the document both load the same file on this background
                    // thread, before any UI work runs.
                    _ndiPrompter.AudioMixer = _audioMixer; // need to refresh the audio mixer before the load
                    _ndiPrompter.Load(docxFile);

                    _wordDoc.Load(docxFile, true);

                    // Runs on the background thread; it also pushes the new top spacing to the
                    // output.
                    UpdateSpacing();
                    
                    Dispatcher.Invoke(
                        () => 
                        {
                            Error = _wordDoc.Error;
                            
                            if (!Error)
                            {
                                _wordDoc.Document.FontSize = PrompterFontSize;
                                _wordDoc.Document.FontFamily = new System.Windows.Media.FontFamily(SelectedFont.WPFName);
                                _wordDoc.Document.FontStyle = SelectedFont.Style;
                                
                                TheRichTextBox.Document = _wordDoc.Document;
                                ScrollStack.Width = Xres - LeftMargin - RightMargin; // this fixes the first-paragraph-is-cut-off issue
                                // Forces measure, arrange and layout of the stack before the
                                // output is told that the layout changed, then resets both the
                                // view and the output to the top.
                                ScrollStack.Measure(new Size(ScrollStack.ActualWidth, ScrollStack.ActualHeight));
                                ScrollStack.Arrange(new Rect(0, 0, ScrollStack.ActualWidth, ScrollStack.ActualHeight));
                                ScrollStack.UpdateLayout();
                                _ndiPrompter.LayoutChanged();
                                TheScrollViewer.ScrollToVerticalOffset(0);
                                SetOutputPosition(0);
                            }
                            if (Error)
                            {
                                // A failed load raises the changed flag and clears the datalink
                                // keys. On success, the keys are filled from the document and the
                                // watcher starts on the loaded file.
                                IsFileChanged = true;
                                IsLoading = false;

                                dataLinkState.SetKey("SCRIPT_ShowTitle", "");
                                dataLinkState.SetKey("SCRIPT_Title", "");
                                dataLinkState.SetKey("SCRIPT_ShowDescription", "");
                                dataLinkState.SetKey("SCRIPT_Heading1", "");
                            }
                            else
                            {
                                dataLinkState.SetKey("SCRIPT_ShowTitle", _wordDoc.ShowTitle);
                                // Both title keys get ShowTitle, and both description keys get
                                // ShowDescription.
                                dataLinkState.SetKey("SCRIPT_Title", _wordDoc.ShowTitle);
                                dataLinkState.SetKey("SCRIPT_ShowDescription", _wordDoc.ShowDescription);
                                dataLinkState.SetKey("SCRIPT_Heading1", _wordDoc.ShowDescription);
                                
                                // Reapplies the current speed, because the output was recreated at
                                // the start of Reload.
                                _ndiPrompter.Speed = ScrollSpeed;
                                
                                CreateFileWatcher(docxFile);
                            }
                        });
                });
        }

        /// <summary>
        /// Jumps to the first section that starts below the eyeline. For example, with position
        /// 1000 and eyeline 237 the reference is 1237; with sections [0, 900, 1500] the view and
        /// output move to 1500 - 237 = 1263. Without a later section, nothing moves.
        /// </summary>
        public void NextSection()
        {
            if (_ndiPrompter == null) return;

            long offset = _ndiPrompter.Position + (int)_eyelineIndicatorPosition;

            foreach (int sectionOffset in _sectionOffests)
            {
                if (sectionOffset > offset)
                {
                    offset = sectionOffset - (int)_eyelineIndicatorPosition;
                    NetUtilities.InvokeIfNecessary(() => 
                        {
                            TheScrollViewer.ScrollToVerticalOffset(offset);
                            SetOutputPosition(offset);
                        });
                    break;
                }
            }

            // Every jump clears the wait bar. If playback is waiting on a DDR, the output resumes
            // and the pause index is cleared.
            _ndiPrompter.WaitProgress = 0;
            _ndiPrompter.IsWaitProgressVisible = false;

            if (IsPlaying)
            {
                if (DdrPauseIndex > -1)
                {
                    if (!_ndiPrompter.IsPlaying)
                    {
                        DdrPauseIndex = -1;
                        _ndiPrompter.IsPlaying = true;
                    }
                }
            }
        }

        /// <summary>
        /// Jumps to a section by index, clamped into range; for example, 7 with three sections
        /// becomes 2, and -1 becomes 0. The section start is then placed on the eyeline. An empty
        /// offset list does nothing.
        /// </summary>
        public void GoToSegment(int sectionNum)
        {
            if (_ndiPrompter == null) return;
            if (_sectionOffests == null || _sectionOffests.Count == 0)
            {
                return;
            }

            sectionNum = Math.Max(0, Math.Min(sectionNum, _sectionOffests.Count - 1));
            int sectionOffset = _sectionOffests[sectionNum];

            long offset = _ndiPrompter.Position + (int)_eyelineIndicatorPosition;

            offset = sectionOffset - (int)_eyelineIndicatorPosition;
            NetUtilities.InvokeIfNecessary(() => 
                {
                    TheScrollViewer.ScrollToVerticalOffset(offset);
                    SetOutputPosition(offset);
                });

            _ndiPrompter.WaitProgress = 0;
            _ndiPrompter.IsWaitProgressVisible = false;

            if (IsPlaying)
            {
                if (DdrPauseIndex > -1)
                {
                    if (!_ndiPrompter.IsPlaying)
                    {
                        DdrPauseIndex = -1;
                        _ndiPrompter.IsPlaying = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stops playback, clears any wait or DDR pause, and returns the view and the output to
        /// position 0. It does nothing until an output exists.
        /// </summary>
        public void GoToStart()
        {
            if (_ndiPrompter == null) return;

            if (IsPlaying)
            {
                IsPlaying = false;   
            }

            _ndiPrompter.WaitProgress = 0;
            _ndiPrompter.IsWaitProgressVisible = false;
            DdrPauseIndex = -1;

            NetUtilities.InvokeIfNecessary(() => 
                {
                    TheScrollViewer.ScrollToVerticalOffset(0);
                    SetOutputPosition(0);
                });
        }


        /// <summary>
        /// Walks the sections from the end to find the last one that starts above the eyeline. With
        /// position 1000, eyeline 237 and sections [0, 900, 1500], it lands on 900 - 237 = 663.
        /// </summary>
        public void PreviousSection()
        {
            if (_ndiPrompter == null) return;

            long offset = _ndiPrompter.Position + (int)_eyelineIndicatorPosition;

            foreach (int sectionOffset in _sectionOffests.AsEnumerable().Reverse())
            {
                if (sectionOffset < offset)
                {
                    // A section at offset 0 maps to position 0 rather than a negative position.
                    offset = sectionOffset == 0 ? 0 : sectionOffset - (int)_eyelineIndicatorPosition;
                    NetUtilities.InvokeIfNecessary(() => 
                        {
                            TheScrollViewer.ScrollToVerticalOffset(offset);
                            SetOutputPosition(offset);
                        });

                    break;
                }
            }

            _ndiPrompter.WaitProgress = 0;
            _ndiPrompter.IsWaitProgressVisible = false;
            if (IsPlaying)
            {
                if (DdrPauseIndex > -1)
                {
                    if (!_ndiPrompter.IsPlaying)
                    {
                        DdrPauseIndex = -1;
                        _ndiPrompter.IsPlaying = true;
                    }
                }
            }
        }

        #endregion Navigation

        /// <summary>
        /// Falls back to 8 once the automation engine has been released, and drops any value set
        /// after that.
        /// </summary>
        public int TitleDefaultDuration
        {
            get
            {
                if (_automationEngine == null)
                    return 8;
                return _automationEngine.TitleDefaultDuration;
            }
            set
            {
                if (_automationEngine != null)
                    _automationEngine.TitleDefaultDuration = value;
            }
        }

        // this is just debugging code
        private static bool RenderCanvasPng(ref Canvas canvas, string fileName, int xres, int yres)
        {
            try
            {
                canvas.Measure(new Size(xres, yres));
                canvas.Arrange(new Rect(0, 0, xres, yres));
                canvas.UpdateLayout();

                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(xres, yres, 96d, 96d, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(canvas);

                PngBitmapEncoder bitmapEncoder = new PngBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                using (FileStream fileStream = File.Create(fileName))
                    bitmapEncoder.Save(fileStream);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion private members

        #region event handlers

        /// <summary>
        /// Shift with a double-click puts the eyeline back at its initial position of 237.
        /// </summary>
        private void OnEyelineIndicatorMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                EyelineIndicatorPosition = 237;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Places the top spacing one font height below the eyeline, clamped to 1 through Yres - 1,
        /// and gives the rest to the bottom. For example, eyeline 237 and size 80 give top 317 and
        /// bottom 403 at Yres 720, while eyeline 700 gives 780, clamped to top 719 and bottom 1.
        /// </summary>
        private void UpdateSpacing()
        {
            int bottom = ((int)EyelineIndicatorPosition) + PrompterFontSize;
            TopSpacing = Math.Max(1, Math.Min(Yres - 1, bottom));
            BottomSpacing = Yres - TopSpacing;

            if (_ndiPrompter != null)
            {
                _ndiPrompter.TopSpacing = TopSpacing;
            }
        }

        /// <summary>
        /// Any layout change stops playback, skips the one scroll event the re-layout triggers, and
        /// asks the output to re-layout.
        /// </summary>
        private void LayoutChanged()
        {
            IsPlaying = false;
            
            _ignoreScrollEvents = true;

            if (_ndiPrompter != null)
            {
                _ndiPrompter.LayoutChanged();
            }
        }

        /// <summary>
        /// Recomputes the scroll limit whenever the content resizes; a height shorter than Yres
        /// gives 0.
        /// </summary>
        private void OnScrollContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _scrollHeight = e.NewSize.Height;
            _maxScroll = (int)Math.Max(0, _scrollHeight - _yres);
        }

        #endregion event handlers

        #region observable boilerplate

        /// <summary>
        /// Stores where inside the indicator the press landed and captures the mouse, so moves keep
        /// arriving even when the pointer leaves the indicator.
        /// </summary>
        void OnIndicatorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            _indicatorClickPosition = e.GetPosition(element);
            element.CaptureMouse();
        }

        /// <summary>
        /// Ending the drag clears the grab offset and releases the capture.
        /// </summary>
        void OnIndicatorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            _indicatorClickPosition = null;
            element.ReleaseMouseCapture();
        }

        /// <summary>
        /// Only acts when the sender is a Grid sitting directly in a Canvas, and only while a grab
        /// offset exists and the left button is held.
        /// </summary>
        void OnIndicatorMouseMove(object sender, MouseEventArgs e)
        {
            if ((sender is not Grid container) || (container.Parent is not Canvas parent)) return;

            if (this._indicatorClickPosition.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Point position =
                    e.GetPosition(parent);

                // Keeps the grab point under the pointer. For example, grabbed 10 px into the
                // indicator with the pointer at Y 300 in the canvas, the top becomes 290.
                Canvas.SetTop(container,
                    position.Y - _indicatorClickPosition.Value.Y);
            }
        }

        /// <summary>
        /// Button to resynchronize the prompter scrolling with
        /// the current state of the user scrub wheel or the prompter
        /// play/pause wheel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnScrollSyncButtonClick(object sender, RoutedEventArgs e)
        {
            IsScrollLocked = true;
        }

        #region file watcher

        /// <summary>
        /// Watches the loaded script file for outside changes; null when nothing is watched.
        /// </summary>
        private FileSystemWatcher _watcher = null;

        /// <summary>
        /// Watches only the one file name in its directory. Creating, renaming, deleting or
        /// rewriting it sets IsFileChanged. Any failure while setting up leaves no watcher instead
        /// of throwing.
        /// </summary>
        private void CreateFileWatcher(string path)
        {
            RemoveFileWatcher();

            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                var dir = Path.GetDirectoryName(path);
                var filename = Path.GetFileName(path);

                _watcher = new FileSystemWatcher();
                _watcher.Filter = filename;
                _watcher.Path = dir;
                // Watching the file name as well lets renames and deletes of the script be seen.
                _watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
                _watcher.Changed += OnFileChanged;
                _watcher.Created += OnFileChanged;
                _watcher.Renamed += OnFileChanged;
                _watcher.Deleted += OnFileChanged;

                _watcher.EnableRaisingEvents = true;
            }
            catch
            {
                _watcher = null;
            }
        }

        /// <summary>
        /// Stops and disposes the watcher if there is one, and always clears IsFileChanged, even
        /// when no watcher existed.
        /// </summary>
        private void RemoveFileWatcher()
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
            }

            IsFileChanged = false;
        }

        /// <summary>
        /// FileSystemWatcher events arrive on a thread-pool thread, so IsFileChanged and its
        /// shortcut state are set off the UI thread.
        /// </summary>
        private void OnFileChanged(object source, FileSystemEventArgs e)
        {
            IsFileChanged = true;
        }


        #endregion file watcher


        /// <summary>
        /// Unloads the currently loaded script
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnLoadScriptButtonClicked(object sender, RoutedEventArgs e)
        {
            // Goes through the shortcut system rather than calling UnloadScript directly.
            Shortcuts.GetShortcuts().TriggerShortcut("livestory_unload_script");
        }

        /// <summary>
        /// Reload the currently loaded prompter file if any
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReloadButtonClicked(object sender, RoutedEventArgs e)
        {
            // Uses the same shortcut that LateInit triggers, without logging, to load the saved
            // script.
            Shortcuts.GetShortcuts().TriggerShortcut("livestory_reload_script");
        }

        #endregion observable boilerplate

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this without
        /// arguments.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Marking the manipulation handled keeps it from reaching handlers further up the route
        /// that do not ask for handled events.
        /// </summary>
        private void IndicatorSlider_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
