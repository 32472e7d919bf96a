/*
 * Hosts one live set model in a WPF control and keeps the control's preview position in step with
 * that model. Setting Model runs DP_ModelChanged, which moves the InfoChanged subscription to the
 * new model and binds PreviewValues and IsActive one way from it. IsActive attaches the control's
 * OpenGL preview to the live service or detaches it. PreviewValues flows into Scale, XOffset and
 * YOffset through ConvertOffset, and user edits to those three flow back through OnPresetChanged.
 * A static lock flag and a 200 ms time window stop the two directions from feeding each other.
 * Browse opens a file browser and sends the chosen file as a "set_liveset" command.
 */
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Point = System.Windows.Point;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services;

namespace Components.UI.LiveSetControls
{
    public partial class LiveSet_Control : UserControl
    {
        
        /// <summary>
        /// Remembers the model whose InfoChanged event this control is subscribed to, so that
        /// subscription can be removed when Model is replaced.
        /// </summary>
        private LiveSetModel _previousModel;

        public LiveSet_Control()
        {
            InitializeComponent();
        }

        #region Dependency Properties

        /// <summary>
        /// Every change runs DP_ModelChanged, which rebinds PreviewValues and IsActive to the new
        /// model.
        /// </summary>
        public static readonly DependencyProperty ModelProperty
            = DependencyProperty.Register("Model",
                                          typeof(LiveSetModel),
                                          typeof(LiveSet_Control),
                                          new UIPropertyMetadata(DP_ModelChanged));
        public LiveSetModel Model
        {
            get => (LiveSetModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Has no CLR wrapper. It gets its value only through the one-way binding made in
        /// DP_ModelChanged, and each change reaches DP_Changed as the model-to-control direction.
        /// </summary>
        public static readonly DependencyProperty PreviewValuesProperty
            = DependencyProperty.Register("PreviewValues",
                                          typeof(LiveSetModel.PreviewValues),
                                          typeof(LiveSet_Control),
                                          new PropertyMetadata(DP_Changed));

        public static readonly DependencyProperty ContentOnlyProperty
            = DependencyProperty.Register("ContentOnly",
                                          typeof(bool),
                                          typeof(LiveSet_Control),
                                          new PropertyMetadata(false, DP_ContentOnlyChanged));
        public bool ContentOnly
        {
            get => (bool)GetValue(ContentOnlyProperty);
            set => SetValue(ContentOnlyProperty, value);
        }

        public bool ShowAnimationIndicator { get; set; }

        public OpenGLPreview OpenGLPreview
        {
            get { return this.openGLPreview; }
        }

        public event RoutedEventHandler SetClicked;

        /// <summary>
        /// Holding Ctrl chooses DelegateAction.Add, and any other modifier state chooses
        /// LoadAndPlay. Nothing happens while Model is null.
        /// </summary>
        public void Delegate()
        {
            if (Model != null)
            {
                Model.Delegate((Keyboard.Modifiers == ModifierKeys.Control)
                    ? DelegateAction.Add
                    : DelegateAction.LoadAndPlay);
            }
        }
        /// <summary>
        /// Bound one way from the model's IsActive. Its change callback decides whether this
        /// control's OpenGL preview is attached to the live service.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty
            = DependencyProperty.Register("IsActive",
                                          typeof(bool),
                                          typeof(LiveSet_Control),
                                          new PropertyMetadata(DP_IsActiveChanged));

        /// <summary>
        /// Resolves the live service on every change and returns without doing anything if none is
        /// registered. True attaches the preview element and false removes it, so the attach and
        /// remove calls follow the model's active state.
        /// </summary>
        private static void DP_IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tchd = ServiceResolver.ResolveService<ITCHDLiveService>();
            if (tchd == null)
                return;

            var newValue = (bool)e.NewValue;
            var ctrl = d as LiveSet_Control;
            if (ctrl == null)
                return;

            if(newValue)
            {
                tchd.AttachPreviewToOpenGL(ctrl.openGLPreview);
            }
            else
            {
                tchd.RemovePreviewFromOpenGL(ctrl.openGLPreview);
            }
                
        }


        /// <summary>
        /// The element assigned here is shown as the only child of CompComboGrid, as
        /// DP_CompComboChanged enforces.
        /// </summary>
        public static readonly DependencyProperty CompComboProperty
            = DependencyProperty.Register("CompCombo",
                                          typeof(FrameworkElement),
                                          typeof(LiveSet_Control),
                                          new PropertyMetadata(DP_CompComboChanged));

        public FrameworkElement CompCombo
        {
            get { return (FrameworkElement)GetValue(CompComboProperty); }
            set { SetValue(CompComboProperty, value); }
        }

        /// <summary>
        /// Screen-side offset. DP_Changed converts it to and from the model's offset with
        /// Model.ConvertOffset.
        /// </summary>
        public static readonly DependencyProperty XOffsetProperty
            = DependencyProperty.Register("XOffset",
                                          typeof(double),
                                          typeof(LiveSet_Control),
                                          new PropertyMetadata(DP_Changed));

        public double XOffset
        {
            get => (double)GetValue(XOffsetProperty);
            set => SetValue(XOffsetProperty, value);
        }

        public static readonly DependencyProperty YOffsetProperty
            = DependencyProperty.Register("YOffset",
                                          typeof(double),
                                          typeof(LiveSet_Control),
                                          new PropertyMetadata(DP_Changed));
        
        public double YOffset
        {
            get => (double)GetValue(YOffsetProperty);
            set => SetValue(YOffsetProperty, value);
        }

        public static readonly DependencyProperty ScaleProperty
           = DependencyProperty.Register("Scale", typeof(double), typeof(LiveSet_Control), new PropertyMetadata(DP_Changed));

        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        /// <summary>
        /// Read straight from the model each time and returns null when no model is set.
        /// </summary>
        public BitmapImage Icon
        {
            get
            {
                if (Model != null)
                    return Model.Icon;
                return null;
            }
        }

        public event RoutedEventHandler FTBPressed;

        public static readonly DependencyProperty FTBProperty
            = DependencyProperty.Register("FTB",
                                          typeof(bool),
                                          typeof(LiveSet_Control));

        public bool FTB
        {
            get { return (bool)GetValue(FTBProperty); }
            set { SetValue(FTBProperty, value); }
            
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Opens a single-selection browser for the live set shortcut type at a default point of
        /// (0,0). When the browser requests close, focus returns to the main window.
        /// </summary>
        public void Browse()
        {
            var shortcutType = DirectoryProperties.ShortcutType.LiveSet;
            SelectionMode selectationMode = SelectionMode.Single;
            System.Drawing.Point point = new System.Drawing.Point();
            var window = System.Windows.Application.Current.MainWindow;
            var fileController = new XDFileBrowserController();
            XDFileBrowserController.RequestClose += (object s, EventArgs o) =>
            {
                System.Windows.Application.Current.MainWindow.Focus();
            };
            fileController.FileBrowserFinished += (s, ee) =>
            {
                // A browser error is shown as a critical notification, but the asset list below is
                // still checked.
                if (!string.IsNullOrEmpty(ee.Error))
                {
                    var message = "Unhandled Filebrowser Exception: " + ee.Error;
                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.Critical_Message, false, false);
                }
                // Only a selection of exactly one asset triggers the command. Zero or several
                // assets leave the live set unchanged.
                if (ee.ListOfAssets.Count() == 1 && Model != null)
                {
                    var path = ee.ListOfAssets.FirstOrDefault().Filename;
                    Model.ShortcutsService.TriggerCommand(Model, "set_liveset", path, true);
                }
            };
            fileController.OpenFileBrowser(window, selectationMode, shortcutType, shortcutType, point, -1);

        }

        /// <summary>
        /// The old subscription is removed through _previousModel rather than e.OldValue. A null
        /// new model leaves the control unsubscribed and skips the rebinding.
        /// </summary>
        private static void DP_ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as LiveSet_Control;

            if (ctrl == null)
                return;

            var oldValue = e.OldValue as LiveSetModel;
            var newValue = e.NewValue as LiveSetModel;

            if (ctrl._previousModel != null)
            {
                ctrl._previousModel.InfoChanged -= ctrl.model_InfoChanged;
            }

            ctrl._previousModel = newValue;
            if (newValue == null)
                return;

            // SuspendChanges and ResumeChanges bracket the rebinding. The finally block resumes
            // changes even if a binding or the thumbnail lookup throws.
            try
            {
                newValue.SuspendChanges();
                ctrl.SetBinding(
                   PreviewValuesProperty,
                       new System.Windows.Data.Binding("PreviewValues")
                       {
                           Source = newValue,
                           Mode = System.Windows.Data.BindingMode.OneWay,
                       });

                // Runs once by hand so the control matches the new model's current info before
                // later InfoChanged events arrive.
                ctrl.model_InfoChanged(null, null);
                newValue.InfoChanged += ctrl.model_InfoChanged;

                ctrl.SetBinding(
                    IsActiveProperty,
                        new System.Windows.Data.Binding("IsActive")
                        {
                            Source = newValue,
                            Mode = System.Windows.Data.BindingMode.OneWay,
                        }
                    );
            }
            finally
            {
                newValue.ResumeChanges();
            }
        }

        /// <summary>
        /// Looks for a PNG with the same base name next to the model's file. For example,
        /// C:\sets\show.xml gives C:\sets\show.png. If the file or its info is missing, it falls
        /// through to the default live set thumbnail.
        /// </summary>
        private void model_InfoChanged(object sender, EventArgs e)
        {
            if (Model.Info != null && !string.IsNullOrEmpty(Model.Info.FilePath)
                && File.Exists(Model.Info.FilePath))
            {
                var thumbnail = Path.Combine(Path.GetDirectoryName(Model.Info.FilePath),
                    Path.GetFileNameWithoutExtension(Model.Info.FilePath) + ".png");
                if (File.Exists(thumbnail))
                {
                    new BitmapImage(new Uri(thumbnail, UriKind.Absolute));
                    return;
                }
            }
            _ = Onyx_Preset.DefaultLivesetThumbnailSource;
        }

        private static void DP_ContentOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (bool)e.NewValue;
        }

        private void VSE_Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A SetClicked subscriber replaces the built-in behaviour. Browse runs only when nobody
        /// handles SetClicked.
        /// </summary>
        private void BrowseClicked(object sender, RoutedEventArgs e)
        {
            
            if(SetClicked != null)
            {
                SetClicked(this, e);
                return;
            }
            Browse();  
        }

        /// <summary>
        /// Shift-click on the icon acts like the browse button. Marking the event handled stops it
        /// from reaching other mouse handlers.
        /// </summary>
        private void IconMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                BrowseClicked(this, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A null new value returns early and leaves the current child in place. Otherwise the grid
        /// is cleared before the add, so it never holds more than one element.
        /// </summary>
        private static void DP_CompComboChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as LiveSet_Control;
            var newValue = e.NewValue as FrameworkElement;

            if (ctrl == null || newValue == null)
                return;

            if (newValue == null || ctrl.CompComboGrid.Children.Count > 0)
            {
                ctrl.CompComboGrid.Children.Clear();
            }

            ctrl.CompComboGrid.Children.Add(newValue);
        }

        /// <summary>
        /// Static, and set only while DP_Changed writes Scale and the offsets from the model. Those
        /// writes then return early here instead of being pushed back to the model as user edits.
        /// </summary>
        private static bool _lockPosUpdate;

        /// <summary>
        /// Handles both directions. A PreviewValues change copies the model's position into Scale
        /// and the offsets. A Scale or offset change pushes the converted position back to the
        /// model.
        /// </summary>
        private static void DP_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_lockPosUpdate)
                return;

            var ctrl = sender as LiveSet_Control;
            if (ctrl == null)
                return;
            if (ctrl.Model == null)
                return;

            // Uses the incoming value when PreviewValues itself changed, and the stored value
            // otherwise. A missing value becomes offset (0,0) with scale 0.
            var newPreview = ((e.Property == PreviewValuesProperty) ? e.NewValue : ctrl.GetValue(PreviewValuesProperty)) as LiveSetModel.PreviewValues;
            if (newPreview == null)
                newPreview = new LiveSetModel.PreviewValues(new Point(0, 0), 0);

            // not the most optimal, but it's not currently possible to make the binding twoway with PreviewValues
            // due to the conversion between the absolute and screen-size independent offsets
            if ((DateTime.Now - ctrl._lastPosChange).TotalMilliseconds > 200 && e.Property == PreviewValuesProperty)
            {
                // Model values are applied only if no local edit happened in the last 200 ms. This
                // way the binding's echo of a user's own drag does not overwrite it. For example,
                // an edit at t=0 followed by a model update at t=50 ms ignores the update, while
                // one at t=300 ms applies it.
                _lockPosUpdate = true;
                try
                {
                    // Scale is assigned first because both offset conversions below read
                    // ctrl.Scale.
                    ctrl.Scale = newPreview.Scale;
                    // The third argument differs between X and Y. The fourth is true here and
                    // false in the reverse path below.
                    ctrl.XOffset = ctrl.Model.ConvertOffset(ctrl.Scale, newPreview.Offset.X, false, true);
                    ctrl.YOffset = ctrl.Model.ConvertOffset(ctrl.Scale, newPreview.Offset.Y, true, true);
                }
                finally
                {
                    _lockPosUpdate = false;
                }
            }
            else if (e.Property == XOffsetProperty || e.Property == YOffsetProperty || e.Property == ScaleProperty)
            {
                // Stamps the local edit so that model updates arriving within the next 200 ms are
                // ignored.
                ctrl._lastPosChange = DateTime.Now;
                ctrl.Model.OnPresetChanged(ctrl.Scale, new Point(
                    ctrl.Model.ConvertOffset(ctrl.Scale, ctrl.XOffset, false, false),
                    ctrl.Model.ConvertOffset(ctrl.Scale, ctrl.YOffset, true, false)), true, true);
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first PreviewValues update always passes the 200 ms
        /// check.
        /// </summary>
        private DateTime _lastPosChange;

        /// <summary>
        /// The old values are captured before OnPresetChanged resets the model to scale 0 at (0,0).
        /// If the scale was already 0 but an offset was not, SetPreview(0,0,0) is also called. For
        /// example, scale 0 with X=10 makes both calls, while scale 1.5 makes only the first.
        /// </summary>
        private void PositioningResetClicked(object sender, EventArgs e)
        {
            if (Model == null)
                return;

            var oldScale = Scale;
            var oldXOffset = XOffset;
            var oldYOffset = YOffset;

            Model.OnPresetChanged(0, new Point(0, 0), true, true);
            
            if (oldScale == 0 && (oldXOffset != 0 || oldYOffset != 0))
                Model.SetPreview(0, 0, 0);
            
        }
        /// <summary>
        /// Resets the "Fade to black" button and raises <see cref="FTBPressed"/>
        /// </summary>
        private void FTBClick(object sender, RoutedEventArgs e)
        {
            // The click is consumed before the sender check, so it never bubbles further, even
            // when the sender is not a PulseButton.
            e.Handled = true;

            var btn = sender as PulseButton;
            if (btn == null)
                return;

            // Unchecking keeps the button from staying toggled. Subscribers get a fresh
            // RoutedEventArgs, not the click's arguments.
            btn.IsChecked = false;
            FTBPressed?.Invoke(this, new RoutedEventArgs());
        }

        #endregion

        /// <summary>
        /// Same modifier rule as Delegate. The click is marked handled only when a model exists to
        /// act on.
        /// </summary>
        private void DelegateClicked(object sender, MouseButtonEventArgs e)
        {
            if (Model == null)
                return;
            e.Handled = true;

            Model.Delegate((Keyboard.Modifiers == ModifierKeys.Control)
                    ? DelegateAction.Add
                    : DelegateAction.LoadAndPlay);
        }
    }

}
