/*
 * Connects a DSK keyer panel's child controls (fade, positioning, crop, offset, scale and
 * transition speed) to a DSKViewModel that is built once, on the control's first load. OnLoaded
 * raises change notifications for OutputIndex and OutputModel, builds the view model from the
 * application model's overlays and the current OutputIndex, then calls InitBindings before asking
 * the view model to refresh from the model. Each control is bound two-way by property name, and
 * the crop sliders also go through a percentage converter. The model is reached through the main
 * window for OutputModel and through the App instance for the view model.
 */
using Components.UI.Controls;
using Components.UI.Styles;
using System;
using System.Windows;
using System.Windows.Controls;
using Components.UI.VideoControls;
using System.Windows.Data;
using System.ComponentModel.Design;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Modules2.Replay.WPF.PTZ;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for DSKControl.xaml
    /// </summary>

    public partial class DSKControl : UserControl, INotifyPropertyChanged
    {
        public DSKControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// In this class it is raised only from OnLoaded, so bindings to the computed OutputIndex
        /// and OutputModel properties re-read them once the control is loaded.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stays null until the first successful OnLoaded; later loads reuse it, so bindings are
        /// created only once.
        /// </summary>
        private DSKViewModel m_ViewModel = null;

        public DSKViewModel ViewModel{ get { return m_ViewModel; } }

        /// <summary>
        /// Reads the setting on every get; it is true only when the value equals "true" exactly, so
        /// "True", any other text or a null setting gives false.
        /// </summary>
        public bool SupportReverseKey { get { return String.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_reverse_keying"), "true") == 0; } }

        /// <summary>
        /// Returns null when there is no current application or its main window is not a
        /// MainWindow; otherwise it reads the model from MainWindow.Instance.
        /// </summary>
        public MainModel theModel
        {
            get
            {
                if (System.Windows.Application.Current?.MainWindow is MainWindow mw)
                {
                    return MainWindow.Instance.theModel;
                }
                else
                {
                    return null;
                }
            }
        }

        private double m_aspect_ratio = 1.0;

        /// <summary>
        /// Equal assignments return early; the setter only stores the value and raises no change
        /// notification.
        /// </summary>
        public double AspectRatio
        {
            get => m_aspect_ratio;
            set
            {
                if (m_aspect_ratio == value)
                {
                    return;
                }
                m_aspect_ratio = value;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("OutputIndex");
            OnPropertyChanged("OutputModel");
            if (m_ViewModel == null)
            {
                // The view model is built from the App's Model, not from theModel, so it depends
                // on Application.Current being this App type.
                if (System.Windows.Application.Current as App is App app1)
                {
                    if (app1.Model is MainModel theModel1)
                    {
                        // OutputIndex is read once here; changing it later does not rebuild the
                        // view model or retarget its overlays.
                        m_ViewModel = new DSKViewModel(theModel1.GetOverlays(), OutputIndex);
                    }
                }
                // If the App or its Model is missing, nothing is bound and the controls keep their
                // XAML values until a later load succeeds.
                if (m_ViewModel != null)
                {
                    InitBindings();
                    // Runs after the bindings exist, so the values refreshed from the model reach
                    // the controls.
                    m_ViewModel.RefreshBindingsToModel();
                }
            }
        }

        /// <summary>
        /// Walks up from the sender to the nearest Popup, through ordinary or templated parents,
        /// and closes it.
        /// </summary>
        private void Positioning_Close(object sender, EventArgs e)
        {
            ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Popup>((FrameworkElement)sender, (pop) =>
            {
                pop.IsOpen = false;
            });
        }

        private void OnScaleSpinnerPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Selects which entry of OutputModels this panel edits; it defaults to the first output.
        /// </summary>
        public static readonly DependencyProperty OutputIndexProperty = DependencyProperty.Register("OutputIndex", typeof(int), typeof(DSKControl), new PropertyMetadata(0));

        public int OutputIndex
        {
            get { return (int)GetValue(OutputIndexProperty); }
            set { SetValue(OutputIndexProperty, value); }
        }

        public static readonly DependencyProperty DSKLabelProperty = DependencyProperty.Register("DSKLabel", typeof(string), typeof(DSKControl), new PropertyMetadata("DSK"));

        public string DSKLabel
        {
            get { return (string)GetValue(DSKLabelProperty); }
            set { SetValue(DSKLabelProperty, value); }
        }

        private void InitBindings()
        {
            // The three speeds are copied once rather than bound, so later changes on the view
            // model do not reach the slider.
            TransitionSpeedSlider.SlowSpeed = m_ViewModel.SlowFXSpeed;
            TransitionSpeedSlider.MediumSpeed = m_ViewModel.MediumFXSpeed;
            TransitionSpeedSlider.FastSpeed = m_ViewModel.FastFXSpeed;

            InitBinding(TransitionSpeedSlider, SpeedComboControl.SecondsProperty, "LengthMultiplier");
            InitBinding(TransitionSpeedSlider, SpeedComboControl.DisplayMultiplierProperty, "DefaultLength");

            InitBinding(Fade_CheckBox, ToggleButton.IsCheckedProperty, "IsFadeOn");
            InitBinding(Positioner_CheckBox, ToggleButton.IsCheckedProperty, "EnablePositioning");
            InitBinding(Edges_CheckBox, ToggleButton.IsCheckedProperty, "EnableCrop");

            InitBinding(Position_Spinner, QuadSpinner.XValueProperty, "OffsetX");
            InitBinding(Position_Spinner, QuadSpinner.YValueProperty, "OffsetY");

            InitBinding(Scale_Spinner, QuadSpinner.XValueProperty, "ScaleX");
            InitBinding(Scale_Spinner, QuadSpinner.YValueProperty, "ScaleY");

            // Crop values use their own helper because they need a converter and immediate
            // updates.
            InitCropBindings(CropLeft, TextSlider.ValueProperty, "CropLeft");
            InitCropBindings(CropRight, TextSlider.ValueProperty, "CropRight");
            InitCropBindings(CropTop, TextSlider.ValueProperty, "CropTop");
            InitCropBindings(CropBottom, TextSlider.ValueProperty, "CropBottom");

            Reset_Posn_Btn.Command = m_ViewModel.ResetPosCmd;
            Reset_Crop_Btn.Command = m_ViewModel.ResetCropCmd;
        }

        /// <summary>
        /// Two-way binding to the named view-model property, using the target property's default
        /// update trigger.
        /// </summary>
        private void InitBinding(FrameworkElement control, DependencyProperty property, string path)
        {
            Binding binding = new()
            {
                Mode = BindingMode.TwoWay,
                Source = m_ViewModel,
                Path = new PropertyPath(path),
            };
            control.SetBinding(property, binding);
        }

        /// <summary>
        /// UpdateSourceTrigger.PropertyChanged writes every slider change to the view model at
        /// once, and FloatToPercentageConverter converts between the view model's value and the
        /// slider's value.
        /// </summary>
        private void InitCropBindings(FrameworkElement control, DependencyProperty property, string path)
        {
            Binding binding = new()
            {
                Mode = BindingMode.TwoWay,
                Source = m_ViewModel,
                Path = new PropertyPath(path),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new FloatToPercentageConverter(),
            };
            control.SetBinding(property, binding);
        }

        /// <summary>
        /// Evaluated on each read, so it needs theModel to be non-null and OutputIndex to be a
        /// valid index into OutputModels.
        /// </summary>
        public OutputModel OutputModel
        {
            get { return theModel.OutputModels[OutputIndex]; }
        }
    }
}
