/*
 * A two-channel level meter: its channel dependency properties carry levels in decibels, and a
 * VUVisual cover element, found by name, does the drawing. A change to any channel property runs
 * OnVuLevelChanged, which maps that channel's level to a cover value through UpdateVU and then
 * asks the cover to render. The named bars and the cover are looked up once the control has
 * loaded. Levels are pushed again on load and whenever the control becomes visible, because
 * UpdateVU skips a hidden control. IsGrayscale swaps the two scale brushes between normal and
 * disabled resources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Components.UI.Controls;


namespace Modules2.Replay.WPF
{
    public partial class VUMeterControl : UserControl
    {
        /// <summary>
        /// This drawing element is looked up by name after load; while it is null, UpdateVU and
        /// UpdateRender do nothing.
        /// </summary>
        private VUVisual m_VuCover = null;
        /// <summary>
        /// Holds one timestamp per channel, sized by ResizeChannels, recording when each channel
        /// last received a level.
        /// </summary>
        private List<DateTime> m_LastUpdates = new List<DateTime>();
        private const int m_NumChannels = 2;
        private const int m_NumMaxChannels = 4;
        /// <summary>
        /// Holds the bars named VU_1 and VU_2, filled in by HandleSizeChange; entries stay null
        /// until then.
        /// </summary>
        private Border[] m_VUs = new Border[m_NumChannels];

        // Dependency properties

        // -------------------------------------------------------------------

        public static readonly DependencyProperty ScaleColorsProperty =
            DependencyProperty.Register("ScaleColors", typeof(ObservableCollection<Brush>), typeof(VUMeterControl), new PropertyMetadata(null));

        // -------------------------------------------------------------------

        public static readonly DependencyProperty Ch0Property =
            DependencyProperty.Register("Ch0", typeof(double), typeof(VUMeterControl), new UIPropertyMetadata(-60.0, OnVuLevelChanged));

        public static readonly DependencyProperty Ch1Property =
            DependencyProperty.Register("Ch1", typeof(double), typeof(VUMeterControl), new UIPropertyMetadata(-60.0, OnVuLevelChanged));

        public static readonly DependencyProperty Ch2Property =
            DependencyProperty.Register("Ch2", typeof(double), typeof(VUMeterControl), new UIPropertyMetadata(-60.0, OnVuLevelChanged));

        /// <summary>
        /// Ch2 and Ch3 map to indexes 2 and 3, which UpdateVU skips because only m_NumChannels (2)
        /// channels are drawn; changing them still triggers a render.
        /// </summary>
        public static readonly DependencyProperty Ch3Property =
            DependencyProperty.Register("Ch3", typeof(double), typeof(VUMeterControl), new UIPropertyMetadata(-60.0, OnVuLevelChanged));

        /// <summary>
        /// Changing this flag swaps the brushes in ScaleColors through OnIsGrayscaleChanged.
        /// </summary>
        public static readonly DependencyProperty IsGrayscaleProperty =
            DependencyProperty.Register("IsGrayscale", typeof(bool), typeof(VUMeterControl), new UIPropertyMetadata(false, OnIsGrayscaleChanged));



        public VUMeterControl()
        {
            // The collection starts with two fixed brushes, and then both entries are replaced by
            // the normal-state brushes. FindResource runs before InitializeComponent and before
            // the control is in a tree, so it finds application or theme resources, and it throws
            // if a key is missing.
            ScaleColors = new ObservableCollection<Brush>(){
                Brushes.Red,
                (Brush)new BrushConverter().ConvertFrom("#FFFACB92")
            };


            if (ScaleColors != null && ScaleColors.Count >= 2)
            {
                ScaleColors[0] = (Brush)FindResource("AudiomixerFaderVuTopBrush");
                ScaleColors[1] = (Brush)FindResource("AudiomixerFaderVuBottomBrush");

            }

            this.InitializeComponent();
            // In the designer the timestamp list is left empty.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            ResizeChannels();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            HandleSizeChange();
            // Becoming visible pushes again the levels that UpdateVU skipped while the control was
            // hidden.
            this.IsVisibleChanged += VuMeterCtrlIsVisibleChanged;
        }

        private void HandleSizeChange()
        {       // Find VU Bars
            // FindName returns null for a missing name, which leaves the entry null; an element of
            // another type makes the cast throw.
            for (int i = 0; i < m_VUs.Length; ++i)
            {
                string grayName = ("VU_" + (i + 1).ToString());
                m_VUs[i] = (Border)FindName(grayName);
            }

            // The cover is looked up only once, and its channel count is set to match the bars.
            if (m_VuCover == null)
            {
                m_VuCover = this.FindName("VuCover") as VUVisual;
                if (m_VuCover != null)
                {
                    m_VuCover.NumChannels = m_NumChannels;
                }
            }

            // Force a redraw
            HandleVUValueChanged(Ch0Property);
            // Only Ch0 and Ch1 are pushed, and no render is requested here.
            HandleVUValueChanged(Ch1Property);
        }

        public double Ch0
        {
            get { return (double)GetValue(Ch0Property); }
            set { SetValue(Ch0Property, value); }
        }

        public double Ch1
        {
            get { return (double)GetValue(Ch1Property); }
            set { SetValue(Ch1Property, value); }
        }

        public double Ch2
        {
            get { return (double)GetValue(Ch2Property); }
            set { SetValue(Ch2Property, value); }
        }

        public double Ch3
        {
            get { return (double)GetValue(Ch3Property); }
            set { SetValue(Ch3Property, value); }
        }

        public ObservableCollection<Brush> ScaleColors
        {
            get { return (ObservableCollection<Brush>)GetValue(ScaleColorsProperty); }
            set { SetValue(ScaleColorsProperty, value); }
        }

        public bool IsGrayscale
        {
            get { return (bool)GetValue(IsGrayscaleProperty); }
            set { SetValue(IsGrayscaleProperty, value); }
        }

        /// <summary>
        /// This is always 2, fixed by the constant.
        /// </summary>
        public int NumChannels
        {
            get { return m_NumChannels; }
        }

        void VuMeterCtrlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                HandleVUValueChanged(Ch0Property);
                HandleVUValueChanged(Ch1Property);
            }
        }

        private static void OnIsGrayscaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VUMeterControl ctrl = o as VUMeterControl;
            if (ctrl == null)
            {
                return;
            }

            // Entries 0 and 1 are replaced in place, so ScaleColors must be non-null with at least
            // two items; in-place replacement lets bindings on the observable collection see the
            // new brushes.
            if (ctrl.IsGrayscale)
            {
                ctrl.ScaleColors[0] = (Brush)ctrl.FindResource("AudiomixerFaderVuTopBrushDisabled");
                ctrl.ScaleColors[1] = (Brush)ctrl.FindResource("AudiomixerFaderVuBottomBrushDisabled");
            }
            else
            {
                ctrl.ScaleColors[0] = (Brush)ctrl.FindResource("AudiomixerFaderVuTopBrush");
                ctrl.ScaleColors[1] = (Brush)ctrl.FindResource("AudiomixerFaderVuBottomBrush");
            }
        }

        private static void OnVuLevelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VUMeterControl ctrl = o as VUMeterControl;
            if (ctrl != null)
            {
                // Pushes the new level and then renders, so each level change costs one render
                // call.
                ctrl.HandleVUValueChanged(e.Property);
                ctrl.UpdateRender();
            }
        }

        /// <summary>
        /// Maps the channel property to its index; any other property is ignored.
        /// </summary>
        private void HandleVUValueChanged(DependencyProperty dp)
        {
            int index = -1;
            if (dp == Ch0Property)
            {
                index = 0;
            }
            else if (dp == Ch1Property)
            {
                index = 1;
            }
            else if (dp == Ch2Property)
            {
                index = 2;
            }
            else if (dp == Ch3Property)
            {
                index = 3;
            }
            else
            {
                return;
            }

            // Channel properties hold a level in decibels (-60 by default), as AudioMixer gives
            // its meters, which goes straight to the meter's dB mapping.
            double value = (double)GetValue(dp);
            this.UpdateVU(index, value);
        }

        private Border GetVuAtChannel(int channelNum)
        {
            if (m_VUs == null)
            {
                return null;
            }
            // channelNum must be 0 or 1, the bounds of m_VUs.
            return m_VUs[channelNum];

        }

        private void UpdateVU(int index, double value)
        {
            // The timestamp is recorded even when the drawing below is skipped.
            if (index < m_LastUpdates.Count)
            {
                m_LastUpdates[index] = DateTime.Now;
            }

            // Drawing is skipped for channels beyond those drawn, a missing cover, a hidden
            // control, and a bar not yet laid out (width under 0.1).
            if (index >= m_NumChannels || m_VuCover == null || !IsVisible)
            {
                return;
            }

            Border curVu = GetVuAtChannel(index);
            if (curVu == null || curVu.ActualWidth < 0.1)
            {
                return;
            }

            // A level at or below -59.8 dB sends 1.0, the same value a -60 dB level would map to.
            if (value <= -59.8)
            {  // Assume disconnect
                m_VuCover.SetVu(index, 1.0);
                return;
            }

            // Above 20 dB the ratio is capped at 1; from -60 to 20 dB it rises linearly over the
            // 80 dB span, so -20 dB gives 40/80 = 0.5 and 0 dB gives 0.75. The cover receives 1 -
            // ratio, so 0 dB sends 0.25 and a louder level sends a smaller number.
            double ratio = 0.0;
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

        private int UpdateRender()
        {
            if (m_VuCover == null)
            {
                return 0;
            }

            // Returns the cover's RenderRectangle result, or 0 when there is no cover.
            return m_VuCover.RenderRectangle();
        }

        private void ResetVU()
        {
            for (int i = 0; i < m_NumChannels; ++i)
            {
                // -59.8 takes the disconnect branch, so each drawn channel receives 1.0.
                UpdateVU(i, -59.8);
            }
        }
        /// <summary>
        /// Pads the timestamp list with the current time, or trims it, so that it holds exactly
        /// m_NumChannels entries; starting from empty, two are added.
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
    }
}
