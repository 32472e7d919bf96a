/*
 * A volume strip that pairs a two-channel level meter with a slider and a mute button driven by an
 * IVolumeController. Callers push decibel levels through UpdateVU and then call UpdateRender,
 * which draw through a VUVisual cover found by name on load. Slider and mute events raise
 * VolumeChanged. While the controller reports a drag in progress, per-step changes are held back,
 * and one event is raised when the drag ends with a changed value. Dependency properties are
 * registered in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Components.UI.Controls;

namespace Modules2.Replay.WPF
{
    public partial class VolumeControl : UserControl
    {
        /// <summary>
        /// This field is assigned in the static constructor; the bound controller supplies current,
        /// default and in-progress volume state to the slider handlers.
        /// </summary>
        public static readonly DependencyProperty ControllerProperty;
        public IVolumeController Controller
        {
            get { return (IVolumeController)GetValue(ControllerProperty); }
            set { SetValue(ControllerProperty, value); }
        }

        public static readonly DependencyProperty ScaleColorsProperty;
        public ObservableCollection<Brush> ScaleColors
        {
            get { return (ObservableCollection<Brush>)GetValue(ScaleColorsProperty); }
            set { SetValue(ScaleColorsProperty, value); }
        }

        /// <summary>
        /// The four visibility properties default to Visible and have no change callbacks.
        /// </summary>
        public static readonly DependencyProperty VuMeterVisibilityProperty;
        public Visibility VuMeterVisibility
        {
            get { return (Visibility)GetValue(VuMeterVisibilityProperty); }
            set { SetValue(VuMeterVisibilityProperty, value); }
        }

        public static readonly DependencyProperty SliderVisibilityProperty;
        public Visibility SliderVisibility
        {
            get { return (Visibility)GetValue(SliderVisibilityProperty); }
            set { SetValue(SliderVisibilityProperty, value); }
        }

        public static readonly DependencyProperty MuteVisibilityProperty;
        public Visibility MuteVisibility
        {
            get { return (Visibility)GetValue(MuteVisibilityProperty); }
            set { SetValue(MuteVisibilityProperty, value); }
        }

        public static readonly DependencyProperty TextVisibilityProperty;
        public Visibility TextVisibility
        {
            get { return (Visibility)GetValue(TextVisibilityProperty); }
            set { SetValue(TextVisibilityProperty, value); }
        }

        private VUVisual m_VuCover = null;
        private List<DateTime> m_LastUpdates = new List<DateTime>();
        /// <summary>
        /// Holds the volume read when a drag starts, for comparison when it ends; it stays
        /// double.MinValue until the first drag.
        /// </summary>
        private double m_ValueBeforeDrag = double.MinValue;
        private const int m_NumChannels = 2;
        private const int m_NumMaxChannels = 4;

        // An eventhandler
        public event RoutedEventHandler VolumeChanged;

        // Id of mixer and vu number on the mixer that this numeric display represents
        public int MixerVuNum { get; set; }
        public AudioMixer.MixerVuType MixerVuType { get; set; }

        public VolumeControl()
        {
            // Both start as -1 and UnknownVuType until a caller sets them.
            this.MixerVuNum = -1;
            this.MixerVuType = AudioMixer.MixerVuType.UnknownVuType;

            // Sets five default brushes; unlike VUMeterControl, none of them is replaced from
            // resources here.
            ScaleColors = new ObservableCollection<Brush>()
            {
                Brushes.Red,
            Brushes.Red,
                (Brush)new BrushConverter().ConvertFrom("#FFFACB92"),
                (Brush)new BrushConverter().ConvertFrom("#FFB3C9FC"),
                (Brush)new BrushConverter().ConvertFrom("#FF3E79FF")
            };

            this.InitializeComponent();

            // Sizes the timestamp list to two entries.
            ResizeChannels();
        }

        /// <summary>
        /// This runs before the first instance or static member access, so the readonly property
        /// fields are set before the constructor and the property wrappers use them.
        /// </summary>
        static VolumeControl()
        {
            PropertyMetadata ControllerMetadata = new PropertyMetadata(null);
            ControllerProperty = DependencyProperty.Register("Controller", typeof(IVolumeController), typeof(VolumeControl), ControllerMetadata);

            PropertyMetadata ScaleColorsMetadata = new PropertyMetadata(null);
            ScaleColorsProperty = DependencyProperty.Register("ScaleColors", typeof(ObservableCollection<Brush>), typeof(VolumeControl), ScaleColorsMetadata);

            PropertyMetadata VuMeterVisibilityMetadata = new PropertyMetadata(Visibility.Visible);
            VuMeterVisibilityProperty = DependencyProperty.Register("VuMeterVisibility", typeof(Visibility), typeof(VolumeControl), VuMeterVisibilityMetadata);

            PropertyMetadata SliderVisibilityMetadata = new PropertyMetadata(Visibility.Visible);
            SliderVisibilityProperty = DependencyProperty.Register("SliderVisibility", typeof(Visibility), typeof(VolumeControl), SliderVisibilityMetadata);

            PropertyMetadata MuteVisibilityMetadata = new PropertyMetadata(Visibility.Visible);
            MuteVisibilityProperty = DependencyProperty.Register("MuteVisibility", typeof(Visibility), typeof(VolumeControl), MuteVisibilityMetadata);

            PropertyMetadata TextVisibilityMetadata = new PropertyMetadata(Visibility.Visible);
            TextVisibilityProperty = DependencyProperty.Register("TextVisibility", typeof(Visibility), typeof(VolumeControl), TextVisibilityMetadata);
        }

        public int NumChannels
        {
            get { return m_NumChannels; }
        }

        /// <summary>
        /// This is the public entry point for a level in dB; nothing is drawn until UpdateRender is
        /// called, and the timestamp is recorded even when drawing is skipped.
        /// </summary>
        public void UpdateVU(int index, double value)
        {
            if (index < m_LastUpdates.Count)
            {
                m_LastUpdates[index] = DateTime.Now;
            }

            // Skips channels 2 and above, a hidden control, and a cover not yet found.
            if (index >= m_NumChannels || !IsVisible || m_VuCover == null)
            {
                return;
            }

            if (value <= -59.8)
            {  // Assume disconnect
                m_VuCover.SetVu(index, 1.0);
                return;
            }

            double ratio = 0.0;
            // Above 20 dB the ratio is 1; from -60 to 20 dB it is linear over 80 dB, so -30 dB
            // gives 30/80 = 0.375 and the cover receives 0.625.
            if (value > 25.0)
                ratio = 1.0;
            else if (value > 20.0)
                ratio = 1.0f;
            else if (value > -60.0)
                ratio = (value - -60.0) / 80.0;
            else if (value > -65)
                ratio = 0.0;

            m_VuCover.SetVu(index, 1.0 - ratio);
        }

        /// <summary>
        /// Sends -59.8, the disconnect level, to both channels, so each one receives 1.0.
        /// </summary>
        public void ResetVU()
        {
            for (int i = 0; i < m_NumChannels; ++i)
            {
                UpdateVU(i, -59.8);
            }
        }

        /// <summary>
        /// Returns RenderRectangle's result, or 0 when there is no cover.
        /// </summary>
        public int UpdateRender()
        {
            if (m_VuCover == null)
            {
                return 0;
            }

            return m_VuCover.RenderRectangle();
        }






        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The cover is looked up only once; until then UpdateVU and UpdateRender do nothing.
            if (m_VuCover == null)
            {
                m_VuCover = this.FindName("VuCover") as VUVisual;
                if (m_VuCover != null)
                {
                    m_VuCover.NumChannels = m_NumChannels;
                }
            }
        }

        /// <summary>
        /// Pads or trims the timestamp list to exactly m_NumChannels entries.
        /// </summary>
        private void ResizeChannels()
        {
            // Expand
            if (m_LastUpdates.Count < m_NumChannels)
            {
                while (m_LastUpdates.Count < m_NumChannels)
                {
                    m_LastUpdates.Add(DateTime.Now);
                }
            }
            // Collapse
            else if (m_LastUpdates.Count > m_NumChannels)
            {
                m_LastUpdates.RemoveRange(m_NumChannels, m_LastUpdates.Count - m_NumChannels);
            }
        }
        private void OnSliderDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Controller == null)
                return;

            // Only Shift plus a double-click resets the volume, and it does so by setting the
            // controller's CurrentVolume to its DefaultVolume.
            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                return;

            Controller.CurrentVolume = Controller.DefaultVolume;
        }

        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // During a drag the controller's IsVolumeChanging is true, so intermediate values
            // raise nothing; without a controller every change is reported.
            if (Controller != null && Controller.IsVolumeChanging)
                return;

            if (VolumeChanged != null)
                VolumeChanged(this, e);
        }

        private void OnSliderDraggingStarted(object sender, DragStartedEventArgs e)
        {
            if (Controller == null)
                return;

            // The flag is set at drag start so that OnSliderValueChanged holds back the slider
            // changes made during the drag.
            Controller.IsVolumeChanging = true;
            this.m_ValueBeforeDrag = Controller.CurrentVolume;
        }

        private void OnSliderDraggingCompleted(object sender, DragCompletedEventArgs e)
        {
            if (Controller == null)
                return;

            // The flag is cleared first, and one event is raised only if the volume differs from
            // the value saved at drag start; a drag that returns to its start value raises
            // nothing.
            Controller.IsVolumeChanging = false;

            if (this.m_ValueBeforeDrag != Controller.CurrentVolume && VolumeChanged != null)
                VolumeChanged(this, e);
        }

        private void OnMuteClicked(object sender, RoutedEventArgs e)
        {
            // This is raised with the click's event args, so subscribers receive different
            // argument types depending on the source: a slider value change, a drag completion or
            // a mute click.
            if (VolumeChanged != null)
                VolumeChanged(this, e);
        }

    }
}
