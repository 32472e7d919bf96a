/*
 * Runs the replay telestrator window, which drives two output panels, each a SharedViewboxControl
 * with its own ink canvas, NDI sender and viewbox model. The constructor builds the panels and
 * copies their canvases, senders and models into index-aligned lists. InitializeAll then loads the
 * XAML and restores the saved tool, stamp, color and size settings. SwitchVideoPreview picks the
 * active panel and rebinds NdiCanvas, NdiSendContainer and ViewboxModel to it, while most tool
 * handlers apply their change to every canvas in the list. Settings persist through the
 * application settings object, and a dispatcher timer started on load keeps source selections and
 * shortcut TCP clients reconnecting with a growing interval.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

using Framework.UI.Localization;
using System.Linq;
using System.ComponentModel;

using ZennoNia;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace NDI_Telestrator.Replay
{
    /// <summary>
    /// WPF Window
    /// Constructors, Setup and event handlers
    /// </summary>

    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {
        private App                                     _App;
        /// <summary>
        /// One control per output, created in the constructor; SetupInputContainer places index 0
        /// in InputsContainer_A and index 1 in InputsContainer_B, so at least two must exist before
        /// InitializeAll runs.
        /// </summary>
        private List<SharedViewboxControl>              _sharedViewboxCtrls = new List<SharedViewboxControl>();

        private int                                     _activeOutput;
        private bool                                    _isStylusSquare;
        private bool                                    _fitToCurve;
        private bool                                    _ishighlighter;
        private DispatcherTimer                         m_connectionTimer;                  // handles connecting feedback and tcp client
        private static double[]                         m_connect_intervals = new double[] { 500, 500, 1000, 5000, 10000 }; // 0.5s, 0.5s, 1s, 5s, 10s
        /// <summary>
        /// Index into m_connect_intervals that picks the next timer interval;
        /// OnReplayTelestratorLoaded resets it to 0 and each tick advances it up to the last entry,
        /// where it stays.
        /// </summary>
        private int                                     m_connect_num;
        private double                                  _imageWidth;

        /// <summary>
        /// Per output, true when that output's feedback reports a NetInputs key set to one of this
        /// machine's NDI full names; it holds two entries, and the constructor writes one entry per
        /// control.
        /// </summary>
        private bool[]                                  _IsReplayConnected = new bool[2];
        private JaldeZo.JaldeZoTools                _jaldeZoTools;
        private NDI.NdiSendContainer                    _ndiSendContainer;
        private ViewboxModel                            _viewboxModel;
        private JaldeZo.JaldeZoCanvas               _ndiCanvas;
        /// <summary>
        /// The host name followed by the output's NDI name in parentheses, built by SetNdiFullNames
        /// and compared against DskNetSelection in OnFeedbackModelPropertyChanged.
        /// </summary>
        private string                                  _ndiFullNameA = string.Empty;
        private string                                  _ndiFullNameB = string.Empty;

        /// <summary>
        /// These three lists are filled together in the constructor from each control's
        /// ViewboxModel, so index i in each one refers to output i as long as every control has a
        /// model.
        /// </summary>
        private List<JaldeZo.JaldeZoCanvas>         _NdiCanvasList = new List<JaldeZo.JaldeZoCanvas>();
        private List<NDI.NdiSendContainer>              _NdiContainerList = new List<NDI.NdiSendContainer>();
        private List<ViewboxModel>                      _ViewboxModelList = new List<ViewboxModel>();

        /// <summary>
        /// Stamp images offered in the stamp list: the built-in images, with any slot replaced by a
        /// file path saved at the same position in StampImageList.
        /// </summary>
        private ObservableCollection<ImageSource>       _stampImageSourceList;
        /// <summary>
        /// One slot per preset index, sized by App.NumStampPresets; a slot stays null until a file
        /// is chosen or restored from StampPresetList.
        /// </summary>
        private ObservableCollection<ImageSource>       _stampPresetList;

        /// <summary>
        /// Index of the output being drawn on. SwitchVideoPreview writes the backing field
        /// directly, so an output switch made there raises no ActiveOutput change notification.
        /// </summary>
        public int ActiveOutput
        {
            get { return _activeOutput; }
            set
            {
                if (_activeOutput == value)
                {
                    return;
                }

                _activeOutput = value;
                NotifyPropertyChanged("ActiveOutput");
            }
        }

        /// <summary>
        /// The active output's canvas, rebound by SwitchVideoPreview; the tool handlers below still
        /// change every canvas through _NdiCanvasList, so both outputs share brush settings.
        /// </summary>
        public JaldeZo.JaldeZoCanvas NdiCanvas
        {
            get
            {
                return _ndiCanvas;
            }
            set
            {
                if (_ndiCanvas == value)
                {
                    return;
                }
                _ndiCanvas = value;
                NotifyPropertyChanged("NdiCanvas");
            }
        }

        public NDI.NdiSendContainer NdiSendContainer
        {
            get
            {
                return _ndiSendContainer;
            }
            set
            {
                if (_ndiSendContainer == value)
                {
                    return;
                }
                _ndiSendContainer = value;
                NotifyPropertyChanged("NdiSendContainer");
            }
        }

        /// <summary>
        /// The active output's model, taken from _ViewboxModelList by SwitchVideoPreview.
        /// </summary>
        public ViewboxModel ViewboxModel 
        { 
            get 
            {
                return _viewboxModel;
            }
            set 
            {
                if (_viewboxModel == value)
                { 
                    return;
                }
                _viewboxModel = value;
                NotifyPropertyChanged("ViewboxModel");
            }
        }

        public bool IsStylusSquare
        {
            get { return _isStylusSquare; }
            set
            {
                if (_isStylusSquare == value)
                {
                    return;
                }
                _isStylusSquare = value;
                NotifyPropertyChanged("IsStylusSquare");
            }
        }

        public JaldeZo.JaldeZoTools JaldeZoTools
        {
            get { return _jaldeZoTools; }
            set
            {
                if (_jaldeZoTools == value)
                {
                    return;
                }
                _jaldeZoTools = value;
                NotifyPropertyChanged("JaldeZoTools");
            }
        }

        /// <summary>
        /// Setting FitToCurve pushes the value to every canvas and saves it as the bool.ToString
        /// text, which LoadToggleModes reads back with bool.Parse; the equality guard keeps a
        /// repeated value from rewriting and saving settings.
        /// </summary>
        public bool FitToCurve
        {
            get
            {
                return _fitToCurve;
            }
            set
            {
                if (_fitToCurve == value)
                {
                    return;
                }
                _fitToCurve = value;
                NotifyPropertyChanged("FitToCurve");
                _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.FitToCurve = _fitToCurve);
                NDI_Telestrator.Replay.Properties.Settings.Default.FitToCurve = _fitToCurve.ToString();
                NDI_Telestrator.Replay.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Stamp width shared by all outputs: a change is copied to each ViewboxModel and saved as
        /// ImageResizerWidth, which LoadToggleModes restores, falling back to 100 when the stored
        /// value is not positive.
        /// </summary>
        public double ImageWidth
        {
            get { return _imageWidth; }
            set 
            { 
                if (_imageWidth != value)
                {
                    _imageWidth = value;
                    NotifyPropertyChanged("ImageWidth");

                    _ViewboxModelList.ForEach(x => x.ImageWidth = _imageWidth);

                    NDI_Telestrator.Replay.Properties.Settings.Default.ImageResizerWidth = _imageWidth;
                    NDI_Telestrator.Replay.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Same pattern as FitToCurve: every canvas gets the highlighter flag and the value is
        /// saved as text under HighlighterMode.
        /// </summary>
        public bool IsHighlighter
        {
            get
            {
                return _ishighlighter;
            }
            set
            {
                if (_ishighlighter == value)
                {
                    return;
                }
                _ishighlighter = value;
                NotifyPropertyChanged("IsHighlighter");
                _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.IsHighlighter = _ishighlighter);
                NDI_Telestrator.Replay.Properties.Settings.Default.HighlighterMode = _ishighlighter.ToString();
                NDI_Telestrator.Replay.Properties.Settings.Default.Save();
            }
        }

        public ObservableCollection<ImageSource> StampImageSourceList
        {
            get { return _stampImageSourceList; }
            set
            {
                if (_stampImageSourceList == value)
                {
                    return;
                }
                _stampImageSourceList = value;
                NotifyPropertyChanged("StampImageSourceList");
            }
        }

        public ObservableCollection<ImageSource> StampPresetList
        {
            get { return _stampPresetList; }
            set
            {
                if (_stampPresetList == value)
                {
                    return;
                }
                _stampPresetList = value;
                NotifyPropertyChanged("StampPresetList");
            }
        }

        /// <summary>
        /// Builds the window without an App, so no output controls, stamp lists or full names are
        /// created before InitializeAll runs.
        /// </summary>
        public MainWindow()
        {
            InitializeAll();
        }

        public MainWindow(App theApp)
        {
            // Stored first because LoadStampPresets reads NumStampPresets from it.
            _App = theApp;

            if (_jaldeZoTools == null)
            {
                _jaldeZoTools = new JaldeZo.JaldeZoTools();
            }

            if (_sharedViewboxCtrls == null)
            {
                _sharedViewboxCtrls = new List<SharedViewboxControl>();
            }

            // Creates one panel per output, all sharing the same tool object, so tool mode, stamp
            // image, fill state and alternate colors are common to every output.
            for (int i = 0; i < theApp.NumOutputs; i++)
            {
                var svc = new SharedViewboxControl(this, _jaldeZoTools, i);
                _sharedViewboxCtrls.Add(svc);

                // Only panels with a model join the three lists; a panel without one would leave
                // the lists shorter than _sharedViewboxCtrls and shift their indexes.
                if (svc.ViewboxModel != null)
                {
                    _ViewboxModelList.Add(svc.ViewboxModel);
                    _NdiCanvasList.Add(svc.ViewboxModel.NdiCanvas);
                    _NdiContainerList.Add(svc.ViewboxModel.NdiSendContainer);
                }
            }

            // Subscribes every panel so feedback changes and source selections from either output
            // reach the handlers below; each replay flag starts false until feedback for that
            // output arrives.
            for (int i = 0; i < _sharedViewboxCtrls.Count; i++)
            {
                _sharedViewboxCtrls[i].FeedbackModel.PropertyChanged += OnFeedbackModelPropertyChanged;
                _sharedViewboxCtrls[i].SelectedSourceChanged += OnComboSelectedSourceChanged;
                _IsReplayConnected[i] = false;
            }

            // These run before InitializeAll: the full names are needed once feedback events
            // arrive, and the stamp collections are filled before InitializeComponent loads the
            // XAML.
            SetNdiFullNames();
            LoadStampPresets();
            LoadDefaultStampList();
            InitializeAll();
        }


        private void InitializeAll()
        {
            // InitializeComponent must come first because SetupInputContainer and the Load methods
            // set named XAML elements such as InputsContainer_A, StampList and ShapesList.
            InitializeComponent();
            SetupInputContainer();

            // If we allow transparency the window will not be movable, and can't display NDI®.
            if (AllowsTransparency)
            {
                System.Windows.MessageBox.Show("Window AllowsTransparency enabled. Exiting.");
                this.Close();
            }

            PaintGrid.Margin = new Thickness(0, 0, 0, -159);

            // Get the NDI DLL library and check to make sure it is the correct version.
            // The AnyCPU link will make this just work.
            if (!NDIlib.initialize())
            {
                System.Windows.MessageBox.Show("Cannot run NDI");
                this.Close();
            }

            // Restore order: shape, stamp index, alternate colors, then toggles; LoadToggleModes
            // assigns through the properties, whose setters push values to the canvases and save
            // the settings again.
            LoadShapeType();
            LoadStampIndex();
            LoadAltColorType();
            LoadToggleModes();
        }

        private void LoadDefaultStampList()
        {
            // Built-in stamps, one per slot; saved file paths in StampImageList override these
            // slots by position.
            _stampImageSourceList = new ObservableCollection<ImageSource>
            {
                new BitmapImage(new Uri("pack://application:,,,/Images/football.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Images/Gold_Ring.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Images/Danger_Warning.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Images/Blurred_Circle.png", UriKind.Absolute)),
                new BitmapImage(new Uri("pack://application:,,,/Images/Star.png", UriKind.Absolute))
            };

            // First run: the setting is created with one empty entry per built-in stamp, so
            // OnStampPresetButtonClick can later write a path into the selected slot.
            if (NDI_Telestrator.Replay.Properties.Settings.Default.StampImageList == null)
            {
                NDI_Telestrator.Replay.Properties.Settings.Default.StampImageList = new System.Collections.Specialized.StringCollection();
                for (int j = 0; j < _stampImageSourceList.Count; ++j)
                {
                    NDI_Telestrator.Replay.Properties.Settings.Default.StampImageList.Add(null);
                }
            }
            else
            {
                // Each non-empty saved path replaces the slot at the same index, so entry 2
                // replaces the third built-in image. A path that fails to load, or an index past
                // the built-in count, ends in the empty catch and the built-in image stays.
                for (int k = 0; k < NDI_Telestrator.Replay.Properties.Settings.Default.StampImageList.Count; ++k)
                {
                    string imageSource = NDI_Telestrator.Replay.Properties.Settings.Default.StampImageList[k];
                    if (!string.IsNullOrEmpty(imageSource))
                    {
                        try
                        {
                            Uri uri = new Uri(imageSource);
                            BitmapImage bmp = new BitmapImage();
                            bmp.BeginInit();
                            // OnLoad decodes the whole file during EndInit, so the file is not
                            // held open afterward and any load error is thrown inside this try.
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            bmp.UriSource = uri;
                            bmp.EndInit();

                            _stampImageSourceList[k] = bmp;
                        }
                        catch
                        { 
                        
                        }
                    }
                }
            }
        }

        private void LoadStampPresets()
        {
            // Adds NumStampPresets null slots on each call; after the single constructor call the
            // list holds one slot per preset index.
            if (_stampPresetList == null)
            {
                _stampPresetList = new ObservableCollection<ImageSource>();    
            }

            for (int k = 0; k < _App.NumStampPresets; ++k)
            {
                _stampPresetList.Add(null);
            }

            // First run: one empty path per preset, so OnLoadStampButtonClicked can store a chosen
            // file at the button's index.
            if (NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList == null)
            {
                NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList = new System.Collections.Specialized.StringCollection();
                for (int j = 0; j < _App.NumStampPresets; ++j)
                {
                    NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList.Add(null);
                }
            }
            else
            {
                // Saved preset paths are loaded by position into the null slots; a failure leaves
                // the slot null, and SetStampImageSource ignores null.
                for (int k = 0; k < NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList.Count; ++k)
                {
                    string imageSource = NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList[k];
                    if (!string.IsNullOrEmpty(imageSource))
                    {
                        try
                        {
                            Uri uri = new Uri(imageSource);
                            BitmapImage bmp = new BitmapImage();
                            bmp.BeginInit();
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            bmp.UriSource = uri;
                            bmp.EndInit();

                            _stampPresetList[k] = bmp;
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        public void StartConnectionTimer()
        {
            // Reuses a single timer. The first interval comes from m_connect_intervals at the
            // current index, which OnReplayTelestratorLoaded resets to 0, so the first tick comes
            // after 500 ms. Each call attaches OnDispatchTimerTick to Tick.
            if (m_connectionTimer == null)
            {
                m_connectionTimer = new DispatcherTimer();
            }

            m_connectionTimer.Interval = TimeSpan.FromMilliseconds(m_connect_intervals[m_connect_num]);
            m_connectionTimer.Tick += OnDispatchTimerTick;
            m_connectionTimer.Start();
        }

        private void SetupInputContainer()
        {
            // Defaults to output 0 when ActiveOut is empty or not an integer, since TryParse
            // leaves 0 on failure; a saved "1" restores output B.
            int lastActiveOutput = 0;
            string lastActiveOut = (string)NDI_Telestrator.Replay.Properties.Settings.Default["ActiveOut"];
            if (!string.IsNullOrEmpty(lastActiveOut))
            {
                int.TryParse(lastActiveOut, out lastActiveOutput);
            }

            // Panels go into fixed slots: index 0 in the A container and index 1 in the B
            // container.
            InputsContainer_A.Content = _sharedViewboxCtrls[0];
            InputsContainer_B.Content = _sharedViewboxCtrls[1];
            SwitchVideoPreview(lastActiveOutput);
        }

        private void SetNdiFullNames()
        {
            // Only the first two panels get full names; each is the host name, a space and the
            // panel's NdiOutName in parentheses, the same text compared against DskNetSelection.
            for (int i = 0; i < _sharedViewboxCtrls.Count; ++i)
            {
                if (i==0)
                {
                    _ndiFullNameA = string.Format("{0} ({1})", Dns.GetHostName(), _sharedViewboxCtrls[i].ViewboxModel.NdiOutName);
                }
                else if (i == 1)
                {
                    _ndiFullNameB = string.Format("{0} ({1})", Dns.GetHostName(), _sharedViewboxCtrls[i].ViewboxModel.NdiOutName);
                }
            }
        }

        private void LoadToggleModes()
        {
            // A missing FitToCurve defaults to true and a missing HighlighterMode to false; the
            // values are assigned through the properties so they reach every canvas and are saved
            // again.
            string fitToCurve = (string)NDI_Telestrator.Replay.Properties.Settings.Default["FitToCurve"];
            FitToCurve = !string.IsNullOrEmpty(fitToCurve) ? bool.Parse(fitToCurve) : true;

            string highlighterMode = (string)NDI_Telestrator.Replay.Properties.Settings.Default["HighlighterMode"];
            IsHighlighter = !string.IsNullOrEmpty(highlighterMode) ? bool.Parse(highlighterMode) : false;

            double wImage = Convert.ToDouble(NDI_Telestrator.Replay.Properties.Settings.Default["ImageResizerWidth"]);
            ImageWidth = wImage > 0 ? wImage : 100;
        }

        private void LoadAltColorType()
        {
            // Each alternate color is parsed from its setting. An empty setting gets a default,
            // and a string that converts to something other than a Color leaves the current value
            // unchanged.
            if (_jaldeZoTools == null)
            {
                return;
            }

            string altColor1 = NDI_Telestrator.Replay.Properties.Settings.Default.AltColor1;
            if (!string.IsNullOrEmpty(altColor1))
            {
                var startColorConverter = ColorConverter.ConvertFromString(altColor1);
                if (startColorConverter is Color)
                {
                    Color color = (Color)startColorConverter;
                    _jaldeZoTools.AltColor1 = color;
                }
            }
            else
            {
                _jaldeZoTools.AltColor1 = Colors.Yellow;
            }

            string altColor2 = NDI_Telestrator.Replay.Properties.Settings.Default.AltColor2;
            if (!string.IsNullOrEmpty(altColor2))
            {
                var startColorConverter = ColorConverter.ConvertFromString(altColor2);
                if (startColorConverter is Color)
                {
                    Color color = (Color)startColorConverter;
                    _jaldeZoTools.AltColor2 = color;
                }
            }
            else 
            {
                // The default for the second alternate color is a fixed hex string, parsed the
                // same way as stored values.
                var startColorConverter = ColorConverter.ConvertFromString("#FF00FF17");
                if (startColorConverter is Color)
                {
                    Color color = (Color)startColorConverter;
                    _jaldeZoTools.AltColor2 = color;
                }
            }

            string altColor3 = NDI_Telestrator.Replay.Properties.Settings.Default.AltColor3;
            if (!string.IsNullOrEmpty(altColor3))
            {
                var startColorConverter = ColorConverter.ConvertFromString(altColor3);
                if (startColorConverter is Color)
                {
                    Color color = (Color)startColorConverter;
                    _jaldeZoTools.AltColor3 = color;
                }
            }
            else
            {
                _jaldeZoTools.AltColor3 = Colors.White;
            }

            // The saved main drawing color, written by colorClick, is applied to every canvas;
            // with no saved color the canvases keep their own defaults.
            if (_NdiCanvasList != null)
            {
                string color = NDI_Telestrator.Replay.Properties.Settings.Default.Color;
                if (!string.IsNullOrEmpty(color))
                {
                    var startColorConverter = ColorConverter.ConvertFromString(color);
                    if (startColorConverter is Color)
                    {    
                        Color color1 = (Color)startColorConverter;
                        for (int i = 0; i < _NdiCanvasList.Count; i++)
                        {
                            var canvas = _NdiCanvasList[i];
                            if (canvas != null)
                            {
                                canvas.DefaultDrawingAttributes.Color = color1;
                            }
                        }
                    }
                }
            }
        }

        private void LoadStampIndex()
        {
            // Restores the stamp list selection saved by OnStampButtonClick and falls back to the
            // first stamp.
            string lastStampSelected = (string)NDI_Telestrator.Replay.Properties.Settings.Default["LastSelectedStamp"];
            if (!string.IsNullOrEmpty(lastStampSelected))
            {
                int stampIndex = Convert.ToInt32(lastStampSelected);
                StampList.SelectedIndex = stampIndex;
            }
            else
            {
                StampList.SelectedIndex = 0;
            }
        }

        private void LoadShapeType()
        {
            // A non-empty LastSelectedShape is a ShapesList index saved by ShapeButtonClick, so
            // changing the item order in ShapesList changes which tool a saved index restores.
            if (!string.IsNullOrEmpty((string)NDI_Telestrator.Replay.Properties.Settings.Default["LastSelectedShape"]))
            {
                int lastShape = Convert.ToInt32((string)NDI_Telestrator.Replay.Properties.Settings.Default["LastSelectedShape"]);
                ShapesList.SelectedIndex = lastShape;

                // Indexes 0 to 5 map to shape tools; any other index selects the item but leaves
                // ToolMode as it was.
                switch (ShapesList.SelectedIndex)
                {
                    case 0:
                        _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Circle;
                        break;

                    case 1:
                        _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Ellipse;
                        break;

                    case 2:
                        _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Square;
                        break;

                    case 3:
                        _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Rectangle;
                        break;

                    case 4:
                        _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Line;
                        break;

                    case 5:
                        _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Arrow;
                        break;
                }
            }
            else
            {
                // No saved shape, which BrushClick produces by storing an empty string: start in
                // freehand draw mode with both brush toggles checked and ink editing on every
                // canvas.
                ShapesList.SelectedIndex = -1;
                this.BrushModeToggleButton.IsChecked = true;
                this.OuterBrushModeToggleButton.IsChecked = true;
                _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Draw;
                
                _NdiCanvasList.ForEach(x => x.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink);
            }
        }

        public void SwitchVideoPreview(int activeOut)
        {
            // Any value other than 0 shows grid B, but activeOut also indexes the panel and model
            // lists, so it has to be 0 or 1.
            if (activeOut == 0)
            {
                VidGridA.Visibility = Visibility.Visible;
                VidGridB.Visibility = Visibility.Collapsed;
            }
            else
            {
                VidGridA.Visibility = Visibility.Collapsed;
                VidGridB.Visibility = Visibility.Visible;
            }

            // A panel with no source selected refreshes its NDI finder list and reselects the
            // source name remembered in its model.
            if (_sharedViewboxCtrls[activeOut].SourcesComboBox.SelectedItem == null)
            {
                _sharedViewboxCtrls[activeOut].NdiFinderController.UpdateFindList(null);
                _sharedViewboxCtrls[activeOut].SourcesComboBox.SelectedItem = _sharedViewboxCtrls[activeOut].ViewboxModel.ComboSelect;
            }

            // The field is set directly, skipping the ActiveOutput setter; the three properties
            // below raise change notifications so their bindings move to the chosen output.
            _activeOutput = activeOut;
            NdiCanvas = _NdiCanvasList[activeOut];
            NdiSendContainer = _NdiContainerList[activeOut];
            ViewboxModel = _ViewboxModelList[activeOut];
            _sharedViewboxCtrls[activeOut].ImageSizer.Visibility = Visibility.Collapsed;

            // Checks the panel's own A or B toggle so the panel shows which output is active.
            if (activeOut == 0)
            {
                _sharedViewboxCtrls[activeOut].SourceAToggleButton.IsChecked = true;
            }
            else
            {
                _sharedViewboxCtrls[activeOut].SourceBToggleButton.IsChecked = true;
            }
        }


        public void SwapBGSources()
        {
            // Every panel's counterpart source is collected before any is changed, so all reads
            // see the old values: with A on X and B on Y, the list becomes Y, X and the panels
            // trade sources.
            List<string> comboStrings = new List<string>();

            for (int i = 0; i < _sharedViewboxCtrls.Count; i++)
            {
                // Pairs 0 with 1 and every other index with the one before it, so only the first
                // two panels trade with each other.
                var otherViewboxIndex = i == 0 ? (i + 1) : (i - 1);
                var otherViewboxSourceString = _sharedViewboxCtrls[otherViewboxIndex].ViewboxModel.ComboSelect;
                comboStrings.Add(otherViewboxSourceString);
            }

            for (int i = 0; i < comboStrings.Count; ++i)
            {
                // An empty counterpart source leaves this panel's selection unchanged.
                if (!string.IsNullOrEmpty(comboStrings[i]))
                {
                    _sharedViewboxCtrls[i].SourcesComboBox.SelectedItem = comboStrings[i];
                }
            }

            // After the sources trade places, the preview moves to the other output.
            SwitchVideoPreview(ActiveOutput == 0 ? 1 : 0);
        }

        public void SwapNdiCanvasesOnTake()
        {
            // simple swap strokes on take out
            var strokes_A = _sharedViewboxCtrls[0].ndiCanvas.Strokes;
            var strokes_B = _sharedViewboxCtrls[1].ndiCanvas.Strokes;

            var ndiA = _sharedViewboxCtrls[0].NDI_Send;
            var ndiB = _sharedViewboxCtrls[1].NDI_Send;

            // Each canvas gets a fresh collection filled with the other canvas's previous strokes.
            // The old collections stay untouched, so strokes_A still holds A's strokes when B is
            // filled; clearing in place would empty strokes_A before it was copied.
            _sharedViewboxCtrls[0].ndiCanvas.Strokes = new StrokeCollection();
            _sharedViewboxCtrls[0].ndiCanvas.Strokes.Add(strokes_B);

            _sharedViewboxCtrls[1].ndiCanvas.Strokes = new StrokeCollection();
            _sharedViewboxCtrls[1].ndiCanvas.Strokes.Add(strokes_A);         
        }
       
        private void AnimateImageResizerToCollapse()
        {
            // Plays the animate_image_resizer storyboard on the active panel's image sizer; it is
            // called after size steps and slider changes in image mode.
            var image = _sharedViewboxCtrls[_activeOutput].ImageSizer;
            if (image == null)
            {
                return;
            }

            Storyboard storyboard = FindResource("animate_image_resizer") as Storyboard;
            if (storyboard != null)
            {
                storyboard.Begin(image);
            }
        }

        // changes the source image that the JaldeZoCanvas will use if in image mode.  Stamp mode.
        // Function used in OnStampModeToggleClicked and OnStampPresetButtonClick
        private void SetStampImageSource(ImageSource imgSource)
        {
            // A null image, such as an empty preset slot, changes nothing.
            if (imgSource == null)
            {
                return;
            }

            // Only the selected stamp item is updated: its RadioButton's Image gets the new source
            // and the shared tool takes the same source. With no selected item, or an item without
            // a RadioButton child, the tool image stays as it was.
            foreach (ListViewItem currentItem in StampList.Items)
            {
                if (currentItem != null && currentItem.IsSelected)
                {
                    RadioButton child = UiUtils.GetVisualChild<RadioButton>(currentItem);
                    if (child == null)
                    {
                        return;
                    }
                    Image image = child.Content as Image;
                    if (image != null)
                    {
                        AnimatedImage.SetImageSource(image, imgSource);
                        _jaldeZoTools.ImageSource = imgSource;
                        break;
                    }
                }
            }
        }

        // When a "Clean Out" source is selected, select the matching clean outputs of that machine and show its channel
        private void OnComboSelectedSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewboxCtrl = sender as SharedViewboxControl;
            if (viewboxCtrl == null || viewboxCtrl.SourcesComboBox.SelectedItem == null)
            {
                return;
            }

            string selectedSource = viewboxCtrl.SourcesComboBox.SelectedItem.ToString();
            if (string.IsNullOrEmpty(selectedSource) || !selectedSource.Contains("Clean Out"))
            {
                return;
            }

            // Takes the text before the opening parenthesis minus the separating space, so a
            // source shaped like "NAME (Clean Out 2)" gives the machine name NAME.
            string machineName = selectedSource.Substring(0, selectedSource.IndexOf('(') - 1);
            if (string.IsNullOrEmpty(machineName))
            {
                return;
            }

            // Finds every clean output from the same machine; more matches than outputs stops the
            // handler before any panel changes.
            List<string> cleanOutSources = viewboxCtrl.NdiFinderController.SourceNames
                .Where(x => x != null && x.Contains(machineName) && x.Contains("Clean Out"))
                .ToList();
            if (cleanOutSources == null || cleanOutSources.Count > _App.NumOutputs)
            {
                return;
            }

            Dictionary<int, string> outputSources = new Dictionary<int, string>();
            // Names containing Clean Out 1 or A map to output 0, and Clean Out 2 or B to output 1;
            // other clean outputs are dropped.
            for (int i = 0; i < cleanOutSources.Count; i++)
            {
                string source = cleanOutSources[i];
                int outputIndex = -1;
                if (source.Contains("Clean Out 1") || source.Contains("Clean Out A"))
                {
                    outputIndex = 0;
                }
                else if (source.Contains("Clean Out 2") || source.Contains("Clean Out B"))
                {
                    outputIndex = 1;
                }

                if (outputIndex >= 0)
                {
                    outputSources.Add(outputIndex, source);
                }
            }

            // A mapped panel is switched only when its model does not already hold that source, so
            // panels that already match are left alone.
            foreach (KeyValuePair<int, string> outputSource in outputSources)
            {
                int outputIndex = outputSource.Key;
                if (_sharedViewboxCtrls[outputIndex].ViewboxModel.ComboSelect != outputSource.Value)
                {
                    _sharedViewboxCtrls[outputIndex].SetComboSelectedItem(outputSource.Value);
                }
            }

            // The channel is the text inside the first parentheses, and its last character is the
            // channel number: "NAME (Clean Out 2)" gives "2", which becomes output index 1 after
            // the decrement. A letter there, such as A, fails TryParse and ends the handler
            // without switching the preview.
            string channelName = Regex.Match(selectedSource, "\\(([^)]*)\\)").Groups[1].Value;
            if (string.IsNullOrEmpty(channelName))
            {
                return;
            }

            string channelNumber = channelName.Substring(channelName.Length - 1);
            int channelIndex = -1;
            if (!int.TryParse(channelNumber, out channelIndex))
            {
                return;
            }

            channelIndex--;
            SwitchVideoPreview(channelIndex);
        }


        // Sets the canvases to ink mode with the pen and clears the shape and stamp selections.
        // Called from each brush toggle button.
        private void BrushClick(object sender, MouseButtonEventArgs e)
        {
            // Ink editing is set on every canvas, while the pen cursor goes only to the active
            // one.
            _NdiCanvasList.ForEach(x => x.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink);
            OuterBrushModeToggleButton.IsChecked = true;
            BrushModeToggleButton.IsChecked = true;
            EraseModeToggleButton.IsChecked = false;
            StampModeToggleButton.IsChecked = false;
            StampModeToggleButton_Outer.IsChecked = false;
            StampPresetPopup.IsOpen = false;
            _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Draw;
            NdiCanvas.Cursor = System.Windows.Input.Cursors.Pen;
            ShapesList.SelectedIndex = -1;
            // Clearing LastSelectedShape makes LoadShapeType start in draw mode on the next start.
            NDI_Telestrator.Replay.Properties.Settings.Default.LastSelectedShape = string.Empty;
            NDI_Telestrator.Replay.Properties.Settings.Default.Save();
            // Marks the mouse event handled so it stops routing to other handlers.
            e.Handled = true;
        }

        // Alternate colors for preset coloring.
        // Called from each alternate color button.
        private void AltColorClick1(object sender, RoutedEventArgs e)
        {
            // These buttons only apply a stored alternate color; they do not rotate the alternates
            // the way colorClick does.
            _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Color = _jaldeZoTools.AltColor1);
        }
        private void AltColorClick2(object sender, RoutedEventArgs e)
        {
            _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Color = _jaldeZoTools.AltColor2);
        }
        private void AltColorClick3(object sender, RoutedEventArgs e)
        {
            _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Color = _jaldeZoTools.AltColor3);
        }

        // Clear ink strokes and images from the active view
        private void clearStrokes(object sender, RoutedEventArgs e)
        {
            // Clears only the active output's strokes and the elements on its image canvas; the
            // other output keeps its drawing.
            this._NdiCanvasList[_activeOutput].Strokes.Clear();
            var imageCanvas = _sharedViewboxCtrls[_activeOutput].ImageCanvas;
            if (imageCanvas != null)
            { 
                imageCanvas.Children.Clear();
            }
        }
        //when either raiser is clicked close the paint help and the stamp preset popup
        private void outerRaiseClick(object sender, RoutedEventArgs e)
        {
            PaintHelpToggleButton.IsChecked = false;
            StampPresetPopup.IsOpen = false;
        }

        // Sets the drawing color from the clicked palette button and shifts the alternate colors.
        // The colors are saved to the user settings.
        private void colorClick(object sender, RoutedEventArgs e)
        {
            // The rotation happens once, before the loop: with alternates a, b, c and a new color
            // n, they become n, a, b, and c is dropped.
            _NdiCanvasList.ForEach(x => x.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink);
            _jaldeZoTools.AltColor3 = _jaldeZoTools.AltColor2;
            _jaldeZoTools.AltColor2 = _jaldeZoTools.AltColor1;

            for (int i = 0; i < _NdiCanvasList.Count; i++)
            {
                // The clicked button's Background must be a SolidColorBrush; its color becomes
                // every canvas's drawing color and the first alternate.
                _NdiCanvasList[i].DefaultDrawingAttributes.Color = ((SolidColorBrush)((Button)sender).Background).Color;
                _jaldeZoTools.AltColor1 = _NdiCanvasList[i].DefaultDrawingAttributes.Color;
                EraseModeToggleButton.IsChecked = false;


                // Settings are written and saved on each pass; every pass stores the same values,
                // so the saved result does not depend on the canvas count.
                NDI_Telestrator.Replay.Properties.Settings.Default["Color"] = _NdiCanvasList[i].DefaultDrawingAttributes.Color.ToString();
                NDI_Telestrator.Replay.Properties.Settings.Default["AltColor1"] = _jaldeZoTools.AltColor1.ToString();
                NDI_Telestrator.Replay.Properties.Settings.Default["AltColor2"] = _jaldeZoTools.AltColor2.ToString();
                NDI_Telestrator.Replay.Properties.Settings.Default["AltColor3"] = _jaldeZoTools.AltColor3.ToString();

                NDI_Telestrator.Replay.Properties.Settings.Default.Save();
            }
        }

        private void eraseMode(object sender, RoutedEventArgs e)
        {
            // Brush toggles go off while erasing. Each canvas flips between ink and
            // erase-by-stroke from its own current mode, so the canvases stay in step only while
            // every handler sets them together.
            BrushModeToggleButton.IsChecked = false;
            OuterBrushModeToggleButton.IsChecked = false;
            NdiCanvas.Cursor = System.Windows.Input.Cursors.Pen;

            for (int i = 0; i < _NdiCanvasList.Count; i++)
            {
                if (_NdiCanvasList[i].EditingMode == System.Windows.Controls.InkCanvasEditingMode.EraseByStroke)
                {
                    _NdiCanvasList[i].EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                }
                else
                {
                    _NdiCanvasList[i].EditingMode = System.Windows.Controls.InkCanvasEditingMode.EraseByStroke;
                }
            }
        }

        private void OnStampButtonClick(object sender, MouseButtonEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb == null)
            {
                return;
            }

            _NdiCanvasList.ForEach(x => x.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink);
            EraseModeToggleButton.IsChecked = false;
            ListViewItem item = (ListViewItem)((RadioButton)sender).Parent;
            if (item == null)
            {
                return;
            }

            // The item's Tag is the index into _stampImageSourceList and is also saved as
            // LastSelectedStamp.
            int value = int.Parse(item.Tag.ToString());
            ListView list = (ListView)item.Parent;
            // Resetting SelectedIndex before selecting the item leaves only this item selected.
            list.SelectedIndex = -1;
            item.IsSelected = true;
            _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Image;
            Image img = rb.Content as Image;
            if (img != null)
            {
                _jaldeZoTools.ImageSource = _stampImageSourceList[value];
                // LastSelectedStamp is set without saving here; the Save in the closing handler
                // writes it.
                NDI_Telestrator.Replay.Properties.Settings.Default.LastSelectedStamp = item.Tag.ToString();
            }
        }

        private void OnStampModeToggleClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == null)
            {
                return;
            }

            // Unchecked: return to freehand drawing and clear the shape selection.
            if (!tb.IsChecked.Value)
            {
                ShapesList.SelectedIndex = -1;
                this.BrushModeToggleButton.IsChecked = true;
                this.OuterBrushModeToggleButton.IsChecked = true;
                this.StampModeToggleButton.IsChecked = false;
                this.StampModeToggleButton_Outer.IsChecked = false;
                _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Draw;
                _NdiCanvasList.ForEach(x => x.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink);
                NdiCanvas.Cursor = System.Windows.Input.Cursors.Pen;
            }
            else
            {
                this.BrushModeToggleButton.IsChecked = false;
                this.OuterBrushModeToggleButton.IsChecked = false;
                this.StampModeToggleButton.IsChecked = true;
                this.StampModeToggleButton_Outer.IsChecked = true;
                _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Image;

                // Checked: switch to image mode, select the first stamp when none is selected, and
                // load that stamp's image into the tool through SetStampImageSource.
                if (StampList.SelectedIndex < 0)
                {
                    StampList.SelectedIndex = 0;
                }

                ImageSource imageSource = _stampImageSourceList[StampList.SelectedIndex];
                SetStampImageSource(imageSource);
            }
        }

        private void ShapeButtonClick(object sender, MouseButtonEventArgs e)
        {
            // Leaves erase and stamp modes, then selects the clicked shape's ListViewItem; the
            // index it gets is saved as LastSelectedShape for LoadShapeType.
            _NdiCanvasList.ForEach(x => x.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink);
            EraseModeToggleButton.IsChecked = false;
            StampModeToggleButton.IsChecked = false;
            StampModeToggleButton_Outer.IsChecked = false;
            StampPresetPopup.IsOpen = false;

            NdiCanvas.Cursor = System.Windows.Input.Cursors.Pen;
            ListViewItem item = (ListViewItem)((RadioButton)sender).Parent;
            ListView list = (ListView)item.Parent;
            list.SelectedIndex = -1;
            item.IsSelected = true;
            // The Tag text chooses the case; a Tag matching none of them leaves the tool mode and
            // fill state unchanged.
            var type = (string)((RadioButton)sender).Tag;
            var shapeIsChecked = ((RadioButton)sender).IsChecked.Value;
            NDI_Telestrator.Replay.Properties.Settings.Default.LastSelectedShape = list.SelectedIndex.ToString();
            NDI_Telestrator.Replay.Properties.Settings.Default.Save();

            switch (type)
            {
                case "ShapeType:Circle":
                BrushModeToggleButton.IsChecked = false;
                OuterBrushModeToggleButton.IsChecked = false;

                // Clicking a new shape selects that tool; clicking the shape already active
                // inverts the button's checked state. FillShapes follows the checked state, so
                // repeated clicks on the active shape switch filled drawing on and off.
                if (_jaldeZoTools.ToolMode != JaldeZo.ToolModes.Circle)
                {
                    _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Circle;
                }
                else
                {
                    if (_jaldeZoTools.ToolMode == JaldeZo.ToolModes.Circle)
                    {
                        ((RadioButton)sender).IsChecked = !shapeIsChecked;
                    }
                }

                _jaldeZoTools.FillShapes = ((RadioButton)sender).IsChecked.Value;
                e.Handled = true;
                break;

                // Same select-or-toggle-fill pattern as the circle case.
                case "ShapeType:Square":
                BrushModeToggleButton.IsChecked = false;
                OuterBrushModeToggleButton.IsChecked = false;

                if (_jaldeZoTools.ToolMode != JaldeZo.ToolModes.Square)
                {
                    _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Square;
                }
                else
                {
                    if (_jaldeZoTools.ToolMode == JaldeZo.ToolModes.Square)
                    {
                        ((ToggleButton)sender).IsChecked = !shapeIsChecked;
                    }
                }

                _jaldeZoTools.FillShapes = ((ToggleButton)sender).IsChecked.Value;
                e.Handled = true;
                break;

                // Same select-or-toggle-fill pattern as the circle case.
                case "ShapeType:Rectangle":
                BrushModeToggleButton.IsChecked = false;
                OuterBrushModeToggleButton.IsChecked = false;

                if (_jaldeZoTools.ToolMode != JaldeZo.ToolModes.Rectangle)
                {
                    _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Rectangle;
                }
                else
                {
                    if (_jaldeZoTools.ToolMode == JaldeZo.ToolModes.Rectangle)
                    {
                        ((RadioButton)sender).IsChecked = !shapeIsChecked;
                    }
                }

                _jaldeZoTools.FillShapes = ((RadioButton)sender).IsChecked.Value;
                e.Handled = true;
                break;

                // Same select-or-toggle-fill pattern as the circle case.
                case "ShapeType:Arrow":
                BrushModeToggleButton.IsChecked = false;
                OuterBrushModeToggleButton.IsChecked = false;

                if (_jaldeZoTools.ToolMode != JaldeZo.ToolModes.Arrow)
                {
                    _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Arrow;
                }
                else
                {
                    if (_jaldeZoTools.ToolMode == JaldeZo.ToolModes.Arrow)
                    {
                        ((RadioButton)sender).IsChecked = !shapeIsChecked;
                    }
                }

                _jaldeZoTools.FillShapes = ((RadioButton)sender).IsChecked.Value;
                e.Handled = true;
                break;

                // Same select-or-toggle-fill pattern as the circle case.
                case"ShapeType:Line":
                BrushModeToggleButton.IsChecked = false;
                OuterBrushModeToggleButton.IsChecked = false;
                
                if (_jaldeZoTools.ToolMode != JaldeZo.ToolModes.Line)
                {
                    _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Line;
                }
                else
                {
                    if (_jaldeZoTools.ToolMode == JaldeZo.ToolModes.Line)
                    {
                        ((RadioButton)sender).IsChecked = !shapeIsChecked;
                    }
                }

                _jaldeZoTools.FillShapes = ((RadioButton)sender).IsChecked.Value;
                e.Handled = true;
                break;

                // Same pattern, though only the inner brush toggle is cleared here.
                case "ShapeType:Ellipse":
                BrushModeToggleButton.IsChecked = false;

                if (_jaldeZoTools.ToolMode != JaldeZo.ToolModes.Ellipse)
                {
                    _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Ellipse;
                }
                else
                {
                    if (_jaldeZoTools.ToolMode == JaldeZo.ToolModes.Ellipse)
                    {
                        ((RadioButton)sender).IsChecked = !shapeIsChecked;
                    }
                }

                _jaldeZoTools.FillShapes = ((RadioButton)sender).IsChecked.Value;
                e.Handled = true;
                break;
            }
        }

        private void OnLoadStampButtonClicked(object sender, RoutedEventArgs e)
        {
            Button rb = sender as Button;
            if (rb == null)
            {
                return;
            }

            // The preset popup is closed while the file dialog is open and reopened at the end,
            // also after a cancelled dialog.
            StampPresetPopup.IsOpen = false;

            OpenFileDialog dlg = new OpenFileDialog();

            // Set title and filter for file extension
            dlg.Title = LocalizedString.GetStringResource("SelectAPicture");
            dlg.Filter = "All supported graphics|*.jpg;*.jpeg;*.png;*.gif|" + "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" + "Portable Network Graphic (*.png)|*.png";

            // Display OpenFileDialog by calling ShowDialog method
            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                // A missing file returns without reopening the popup, as does a load failure in
                // the catch below.
                if (string.IsNullOrEmpty(dlg.FileName) || !File.Exists(dlg.FileName))
                {
                    return;
                }

                // Open image
                try
                {
                    Uri uri = new Uri(dlg.FileName);
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = uri;
                    bmp.EndInit();

                    // The button's Tag is the preset slot; the path is stored in StampPresetList
                    // only when that slot exists, and it reaches disk through a later Save such as
                    // the one in the closing handler.
                    int stampImageIndex = int.Parse(rb.Tag.ToString());
                    _stampPresetList[stampImageIndex] = bmp;

                    if (NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList != null)
                    {
                        if (stampImageIndex < NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList.Count)
                        {
                            NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList[stampImageIndex] = dlg.FileName;
                        }
                    }
                }
                catch
                {
                    return;
                }
            }

            StampPresetPopup.IsOpen = true;
        }

        private void OnStampPresetButtonClick(object sender, RoutedEventArgs e)
        {
            var rb = sender as System.Windows.Controls.Button;
            if (rb == null)
            {
                return;
            }

            // Switches to image mode and shows the preset's image in the selected stamp item.
            int stampPresetIndex = int.Parse(rb.Tag.ToString());
            _jaldeZoTools.ToolMode = JaldeZo.ToolModes.Image;
            SetStampImageSource(_stampPresetList[stampPresetIndex]);

            // The preset's path is copied into StampImageList at the selected stamp's position, or
            // slot 0 when none is selected, so LoadDefaultStampList loads this file into that
            // stamp slot on the next start.
            string stampPresetUri = NDI_Telestrator.Replay.Properties.Settings.Default.StampPresetList[stampPresetIndex];
            if (!string.IsNullOrEmpty(stampPresetUri))
            {
                int lastSelectedIndex = StampList.SelectedIndex;
                if (lastSelectedIndex < 0)
                {
                    lastSelectedIndex = 0;
                }
                NDI_Telestrator.Replay.Properties.Settings.Default.StampImageList[lastSelectedIndex] = stampPresetUri;
            }
        }

        // Text Event, Scroll Event
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            if (textBox == null)
            {
                return;
            }

            // A typed brush size is clamped to 1 through 50 and used for both width and height: 75
            // becomes 50 and 0.5 becomes 1. An empty box sets the size to 1.
            var textBoxvalue = textBox.Text;

            if (!string.IsNullOrEmpty(textBoxvalue))
            {
                double tDub = Convert.ToDouble(textBoxvalue);
                if (tDub > 50)
                {
                    tDub = 50;
                }
                else if (tDub < 1)
                {
                    tDub = 1;
                }

                _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Width = tDub);
                _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Height = tDub);
            }
            else if (string.IsNullOrEmpty(textBoxvalue))
            {
                _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Width = 1);
                _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Height = 1);
            }
        }

        // Pen Tip icons activities.  Brush Detent Click for adjusting size regardless by increments
        private void OnDetentButtonPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rb = sender as Button;
            if (rb == null)
            {
                return;
            }

            if (NdiCanvas == null)
            {
                return;
            }

            // check brush or image mode
            // check account for user settings value
            string offsetValue = _jaldeZoTools._toolMode == JaldeZo.ToolModes.Image ? NDI_Telestrator.Replay.Properties.Settings.Default.ImageResizerOffset :
                NDI_Telestrator.Replay.Properties.Settings.Default.BrushResizerOffset;
            // The step size comes from the image or the brush offset setting, depending on the
            // tool, and defaults to 5.
            int incrementValue = !string.IsNullOrEmpty(offsetValue) ? int.Parse(offsetValue) : 5;

            // Add: in image mode below the slider maximum, ImageWidth grows, and its setter
            // propagates and saves it. Otherwise the brush grows while its height is under 50; the
            // limit is tested before the step, so 48 with a step of 5 becomes 53.
            if (rb.Tag.ToString() == "add")
            {
                if (_jaldeZoTools._toolMode == JaldeZo.ToolModes.Image && ImageWidth < ImageResizerSlider.Maximum)
                {
                    ImageWidth += incrementValue;
                }
                else if (NdiCanvas.DefaultDrawingAttributes.Height < 50)
                {
                    NdiCanvas.DefaultDrawingAttributes.Height = NdiCanvas.DefaultDrawingAttributes.Width = NdiCanvas.DefaultDrawingAttributes.Width + incrementValue;
                }
            }
            else
            {
                // Subtract: the image width shrinks only while it is above the minimum plus one
                // step, so the result stays above the minimum; with minimum 10 and step 5, width
                // 16 becomes 11 and 15 stays. The brush follows the same rule against the canvas
                // MinHeight.
                if (_jaldeZoTools._toolMode == JaldeZo.ToolModes.Image && ImageWidth > ImageResizerSlider.Minimum + incrementValue)
                {
                    ImageWidth -= incrementValue;
                }
                else if (NdiCanvas.DefaultDrawingAttributes.Height > NdiCanvas.MinHeight + incrementValue)
                {
                    NdiCanvas.DefaultDrawingAttributes.Height = NdiCanvas.DefaultDrawingAttributes.Width = NdiCanvas.DefaultDrawingAttributes.Width - incrementValue;
                }
            }

            // In image mode each step also plays the resizer animation on the active panel.
            if (_jaldeZoTools._toolMode == JaldeZo.ToolModes.Image)
            { 
                AnimateImageResizerToCollapse();
            }
        }

        // Slider Events
        private void OnImageSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // bring the image resizer to the front whenever the image slider value changes in image mode
            if (_jaldeZoTools.ToolMode != JaldeZo.ToolModes.Image)
            {
                return;
            }

            if (_sharedViewboxCtrls[_activeOutput].ImageCanvas == null)
            {
                return;
            }

            var image = _sharedViewboxCtrls[_activeOutput].ImageSizer;
            if (image == null)
            {
                return;
            }

            // Raises the image sizer above its siblings with z-index 99 before playing the
            // collapse animation.
            Panel.SetZIndex(image, 99);
            AnimateImageResizerToCollapse();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Sets brush height and the detent selectors in the lists
            double sliderval = (double)e.NewValue;
            // Only height is set from the slider. Exact values 5, 10, 25 and 50 select the
            // matching brush preset in both lists for an ellipse tip; for a rectangle tip only
            // BrushesList changes, to 4 through 6 for 10 through 50, and 5 clears it.
            _NdiCanvasList.ForEach(x => x.DefaultDrawingAttributes.Height = sliderval);
            if (sliderval == 5)
            {
                if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Ellipse)
                {
                    BrushesList.SelectedIndex = 3;
                    BrushesListOuter.SelectedIndex = 2;
                }
                else if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Rectangle)
                {
                    BrushesList.SelectedIndex = -1;
                }
            }
            else if (sliderval == 10)
            {
                if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Ellipse)
                {
                    BrushesList.SelectedIndex = 2;
                    BrushesListOuter.SelectedIndex = 1;
                }
                else if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Rectangle)
                {
                    BrushesList.SelectedIndex = 4;
                }
            }
            else if (sliderval == 25)
            {
                if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Ellipse)
                {
                    BrushesList.SelectedIndex = 1;
                    BrushesListOuter.SelectedIndex = 0;
                }
                else if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Rectangle)
                {
                    BrushesList.SelectedIndex = 5;
                }
            }
            else if (sliderval == 50)
            {
                if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Ellipse)
                {
                    BrushesList.SelectedIndex = 0;
                }
                else if (NdiCanvas.DefaultDrawingAttributes.StylusTip == StylusTip.Rectangle)
                {
                    BrushesList.SelectedIndex = 6;
                }
            }
            else
            {
                // Any other value clears both preset selections.
                BrushesList.SelectedIndex = -1; // just to be sure
                BrushesListOuter.SelectedIndex = -1;
            }
        }

        // Input gestures with event handlers on XAML
        // only allow numeric for the text box 'textBox1' and not letters nor characters
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            double typedValue;
            // Rejects each typed chunk that does not parse as a number: typing 7 passes, while a
            // letter is blocked.
            if (!double.TryParse(e.Text, out typedValue))
            {
                e.Handled = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String info)
        {
            // Raises PropertyChanged for the named property; each property setter above passes its
            // own name.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        // handle closing, minimizing, and maxi
        private void OnReplayTelestratorLoaded(object sender, RoutedEventArgs e)
        {
            // Clamps the size to the virtual screen, moves the window back when its center is past
            // the bottom or right edge, then pulls top and left to at least zero. A 1200-high
            // window at Top 600 on a 1080 screen becomes 1080 high, and since 600 + 540 is past
            // 1080, Top becomes 0.
            if (this.Height > SystemParameters.VirtualScreenHeight)
            {
                this.Height = SystemParameters.VirtualScreenHeight;
            }

            if (this.Width > SystemParameters.VirtualScreenWidth)
            {
                this.Width = SystemParameters.VirtualScreenWidth;
            }

            if ((this.Top + this.Height / 2) > SystemParameters.VirtualScreenHeight)
            {
                this.Top = SystemParameters.VirtualScreenHeight - this.Height;
            }

            if ((this.Left + this.Width / 2) > SystemParameters.VirtualScreenWidth)
            {
                this.Left = SystemParameters.VirtualScreenWidth - this.Width;
            }

            if (this.Top < 0)
            {
                this.Top = 0;
            }

            if (this.Left < 0)
            {
                this.Left = 0;
            }

            // Restarts the connection timer at its shortest interval.
            m_connect_num = 0;
            StartConnectionTimer();
        }

        private void OnReplayTelestratorClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Persists settings before teardown, including values set without saving, such as
            // LastSelectedStamp and preset paths.
            NDI_Telestrator.Replay.Properties.Settings.Default.Save();

            // Each panel's shortcut TCP client and NDI objects are released before NDIlib.destroy
            // shuts down the library they use.
            for (int i = 0; i < _sharedViewboxCtrls.Count; i++)
            {
                if (_sharedViewboxCtrls[i].ShortcutClient != null)
                {
                    _sharedViewboxCtrls[i].ShortcutClient.DestroyTcpClientConnection();
                }
                _sharedViewboxCtrls[i].DestroyNDIlib();
            }

            NDIlib.destroy();
        }

        private void OnCloseClicked(object sender, RoutedEventArgs args)
        {
            // ActiveOut is written only here, so closing the window by another route keeps the
            // previously saved output.
            NDI_Telestrator.Replay.Properties.Settings.Default.ActiveOut = _activeOutput.ToString();
            NDI_Telestrator.Replay.Properties.Settings.Default.Save();
            // Close raises the Closing handler, which saves again and tears down NDI.
            this.Close();
        }

        private void OnMinimizeClicked(object sender, RoutedEventArgs args)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void OnMaxiClicked(object sender, RoutedEventArgs e)
        {
            // Toggles between normal and maximized and keeps the maximize toggle button's check
            // state in line with the window.
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
                Max_Toggle_Button.IsChecked = true;
            }
            else
            {
                this.WindowState = WindowState.Normal;
                Max_Toggle_Button.IsChecked = false;
            }
        }

        private void OnHeaderGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles maximize the same way as the maximize button; a single press
            // starts a window drag through DragMove, which needs the left button held down.
            if (e.ClickCount == 2)
            {
                // Header is double clicked. Deal with resizing here
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                    Max_Toggle_Button.IsChecked = true;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                    Max_Toggle_Button.IsChecked = false;
                }
            }
            else
            {
                this.DragMove();
            }
        }

        private void OnFeedbackModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var feedback = sender as FeedbackModel;
            if (feedback == null)
            {
                return;
            }

            // Reacts only to the key source, net selection and take properties.
            if (e.PropertyName == "DskSourceType" || e.PropertyName == "DskNetSelection" || e.PropertyName == "MainTake")
            {
                bool isNetInputs = feedback.DskSourceType.Equals("NetInputs", StringComparison.OrdinalIgnoreCase);
                // An output counts as connected when its key source is NetInputs and the selected
                // net source is one of this machine's two full names.
                _IsReplayConnected[feedback.OutputNum] = isNetInputs &&
                    (feedback.DskNetSelection.Equals(_ndiFullNameA) || feedback.DskNetSelection.Equals(_ndiFullNameB));

                // A take swaps the active preview only when every output is connected, and the
                // swap is queued on the dispatcher. MainTake is cleared on both paths, so each
                // take is acted on once.
                if (_IsReplayConnected.All(x => x) && isNetInputs && feedback.MainTake)
                {
                    feedback.MainTake = false;
                    try
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SwitchVideoPreview(ActiveOutput == 0 ? 1 : 0);
                        }));
                    }
                    catch (TaskCanceledException)
                    {
                     //  ignore ie closed already
                    }
                }
                else
                {
                    feedback.MainTake = false;
                }
            }
        }

        private void OnDispatchTimerTick(object sender, EventArgs e)
        {
            try
            {
                // For each panel, a connected panel reselects the source stored in its model, and
                // a panel whose shortcut client is missing or disconnected gets a new one.
                for (int i = 0; i < _sharedViewboxCtrls.Count; i++)
                {
                    if (_sharedViewboxCtrls[i].ConnectionStatus == ConnectionStatus.Connected)
                    {
                        var comboString = _ViewboxModelList[i].ComboSelect;
                        _sharedViewboxCtrls[i].SetComboSelectedItem(comboString);
                    }

                    var sc = _sharedViewboxCtrls[i].ShortcutClient;
                    if (sc == null || !sc.IsConnected())
                    {
                        _sharedViewboxCtrls[i].CreateShortcutClient();
                    }
                }

                // The next interval is the entry at the current index, after which the index
                // advances but stops at the last entry. From load, the gaps between ticks run 500,
                // 500, 500, 1000 and 5000 ms, then 10000 ms for every later tick.
                double interval = m_connect_intervals[m_connect_num];
                m_connect_num = Math.Min(m_connect_num + 1, m_connect_intervals.Length - 1);
                // Set m_connectionTimer.Interval so that the timer is faster at first.
                m_connectionTimer.Interval = TimeSpan.FromMilliseconds(interval);
            }
            catch
            {

            }
        } 
    }
}
