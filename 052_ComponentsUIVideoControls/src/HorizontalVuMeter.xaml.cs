/*
 * Drives a two-channel level meter in which a single cover element is positioned from decibel
 * values, so the visible bar reflects the louder of the two channels. Channel values arrive
 * through the VU1Value and VU2Value dependency properties and pass through HandleVUValueChanged
 * into UpdateVU. They are also mirrored to any follower controls registered with AddSlave, and a
 * follower ignores its own bound channel values while it follows. VUBothChannels instead takes a
 * linear ratio, converts it to decibels for both channels and renders at once. UpdateVU does
 * nothing until OnLoaded or a size change has located the named visual parts and the control is
 * visible, so those events replay the current values.
 */
namespace Components.UI.VideoControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Components.UI.Controls;
    using System.Collections.Generic;

    /// <summary>
    /// Interaction logic for HorizontalVuMeter.xaml
    /// </summary>

    public partial class HorizontalVuMeter : System.Windows.Controls.UserControl, IVUControl
    {
        #region Constructors...

        /// <summary>
        /// Registers the range and channel properties. Every channel value starts at -60, the
        /// bottom of the fixed -60 to 20 dB scale that UpdateVU maps onto.
        /// </summary>
        static HorizontalVuMeter()
        {
            HorizontalVuMeter.MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(HorizontalVuMeter), new PropertyMetadata(20.0));
            HorizontalVuMeter.MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(HorizontalVuMeter), new PropertyMetadata(-60.0));
            HorizontalVuMeter.VU1ValueProperty = DependencyProperty.Register("VU1Value", typeof(double), typeof(HorizontalVuMeter), new PropertyMetadata(-60.0, new PropertyChangedCallback(OnVUValueChanged)));
            HorizontalVuMeter.VU2ValueProperty = DependencyProperty.Register("VU2Value", typeof(double), typeof(HorizontalVuMeter), new PropertyMetadata(-60.0, new PropertyChangedCallback(OnVUValueChanged)));
            HorizontalVuMeter.VUBothChannelsProperty = DependencyProperty.Register("VUBothChannels", typeof(double), typeof(HorizontalVuMeter), new PropertyMetadata(-60.0, new PropertyChangedCallback(OnVUBothChannelsChanged)));
        }

        public HorizontalVuMeter()
        {
            this.InitializeComponent();

            // One timestamp per channel, matching the two channel indices UpdateVU accepts.
            for (int i = 0; i < 2; i++)
            {
                this.m_LastUpdates[i] = DateTime.MinValue;
            }
        }

        #endregion
        #region Interface Implementation...

        /// <summary>
        /// Must run before any level can show, because HandleSizeChange resolves the named parts
        /// that UpdateVU needs. The subscriptions keep those parts resolved and replay values on
        /// later size and visibility changes.
        /// </summary>
        public void OnLoaded(object sender, EventArgs e)
        {
            this.HandleSizeChange();
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.HorizontalVuMeter_SizeChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.HorizontalVuMeter_IsVisibleChanged);

            if (this.m_Loaded == false)
            {
                this.m_Loaded = true;
            }
        }
        private void HorizontalVuMeter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Updates are dropped while the control is hidden, so the current bound values are
            // replayed once it becomes visible.
            if (this.IsVisible)
            {
                this.HandleVUValueChanged(HorizontalVuMeter.VU1ValueProperty);
                this.HandleVUValueChanged(HorizontalVuMeter.VU2ValueProperty);
            }
        }
        private void HorizontalVuMeter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.HandleSizeChange();
        }
        protected static void OnVUValueChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HorizontalVuMeter c = o as HorizontalVuMeter;

            if (c is null) return;

            // A follower gets its levels from its leader through UpdateVU, so changes to its own
            // bound channel values are ignored here.
            if (c.IsSlave == true) return;

            c.HandleVUValueChanged(e.Property);
        }
        protected static void OnVUBothChannelsChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HorizontalVuMeter c = o as HorizontalVuMeter;

            if (c is null) return;

            // The same ratio drives both channels. Unlike the per-channel path, this ignores
            // IsSlave and renders straight away, including any followers.
            c.UpdateVU(0, AudioUtilities.RatioToDB((double)e.NewValue));
            c.UpdateVU(1, AudioUtilities.RatioToDB((double)e.NewValue));
            c.UpdateRender();
        }

        /// <summary>
        /// Indices above 1 are ignored. The value is not stored when the call returns early, so a
        /// hidden or not yet laid out control loses it until the bound values are replayed.
        /// </summary>
        public void UpdateVU(int ind, double val)
        {
            if (ind > 1) return;

            if (this.IsVisible == false) return;

            // The grid must also have been laid out with some height before the cover is touched.
            if (m_VU == null || m_VU.ActualHeight < 0.1) return;

            if (m_VUCover == null) return;

            // m is the other channel: index 0 gives 1 and index 1 gives 0.
            int m = Math.Abs(ind - 1);

            // At or below -59.8 dB, the cover is set to 1.0 for either channel unless the other
            // channel is louder, in which case its level is shown. ClearVU sends exactly -59.8 so
            // that it lands on this branch.
            if (val <= -59.8)
            {
                if (this.m_LastValues[m] <= -59.8)
                    this.m_VUCover.SetVu(0, 1.0);
                else
                    this.m_VUCover.SetVu(0, 1.0 - (this.m_LastValues[m] - -60.0) / 80.0);
            }
			else
			{
                // The value is clamped to the top of the scale so the computed cover fraction
                // cannot go below zero.
                if (val > 20.0)
                    val = 20.0;

                // Above the floor, only a channel 1 update moves the cover. A channel 0 value is
                // just stored and takes effect through Math.Max on the next channel 1 update.
                // Example: val -20 with channel 0 at -30 gives max -20, then (-20+60)/80 = 0.5, so
                // the cover is 0.5; val 20 gives a cover of 0. The scale is fixed and does not
                // read Minimum or Maximum.
                if (ind == 1)
                {
                    double temp = Math.Max(val, this.m_LastValues[m]);

                    temp = (temp - -60.0) / 80.0;

                    double value = 1.0 - temp;

                    this.m_VUCover.SetVu(0, value);
                }
			}

            // The stored value is the clamped one, and it is what the other channel compares
            // against.
            this.m_LastUpdates[ind] = DateTime.Now;
            this.m_LastValues[ind] = val;
        }

        /// <summary>
        /// A control that already follows some leader is refused, so it cannot be added twice, nor
        /// to a second leader, through this method.
        /// </summary>
        public void AddSlave(IVUControl slave)
        {
            if ((this.m_SlaveList.Contains(slave) == false) && (slave.IsSlave == false))
            {
                this.m_SlaveList.Add(slave);
                slave.IsSlave = true;
            }
        }

        /// <summary>
        /// IsSlave is reset on the removed followers, so they show their own bound values again.
        /// </summary>
        public void ClearSlaves()
        {
            foreach (IVUControl slave in this.m_SlaveList)
            {
                slave.IsSlave = false;
            }
            this.m_SlaveList.Clear();
        }

        public void RemoveSlave(IVUControl slave)
        {
            if (this.m_SlaveList.Contains(slave) == true)
            {
                this.m_SlaveList.Remove(slave);
                slave.IsSlave = false;
                // Clearing drops the follower's bar to the floor. Its own bound values show again
                // only when they next change or are replayed.
                slave.ClearVU();
            }
        }

        public void ClearVU()
        {
            // The first call may still show channel 1's stored level. The second call then sees
            // channel 0 stored at the floor and sets the cover to 1.0.
            this.UpdateVU(0, -59.8);
            this.UpdateVU(1, -59.8);
        }

        public int UpdateRender()
        {
            // Without a resolved cover nothing is drawn, and followers are not rendered either.
            if (this.m_VUCover == null) return 0;

            int rendered = 0;

            if (this.m_VUCover != null)
                rendered += m_VUCover.RenderRectangle();

            // Followers are rendered after this meter, and the total adds up what each of them
            // returns.
            foreach (IVUControl slave in m_SlaveList)
            {
                rendered += slave.UpdateRender();
            }

            return rendered;
        }

        #endregion
        #region Properties...

        public System.Windows.Media.Brush CoverBrush
        {
            get
            {
                return (System.Windows.Media.Brush)this.GetValue(HorizontalVuMeter.CoverBrushProperty);
            }

            set
            {
                this.SetValue(HorizontalVuMeter.CoverBrushProperty, value);
            }
        }

        /// <summary>
        /// The default brush is built once from a colour string and shared by every instance
        /// through the property metadata.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CoverBrushProperty = System.Windows.DependencyProperty.Register("CoverBrush", typeof(System.Windows.Media.Brush), typeof(HorizontalVuMeter), new System.Windows.PropertyMetadata((System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF520000")));

        public static readonly DependencyProperty IsGrayscaleProperty = DependencyProperty.Register("IsGrayscale", typeof(bool), typeof(HorizontalVuMeter), new PropertyMetadata(false,
            new PropertyChangedCallback(OnIsGrayscaleChanged)));

        /// <summary>
        /// Fills come from resources looked up by key from this control upward. Only a change of
        /// the property triggers this, so the initial fills are whatever the markup sets.
        /// </summary>
        protected static void OnIsGrayscaleChanged(System.Windows.DependencyObject o, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HorizontalVuMeter c = o as HorizontalVuMeter;

            if (c is null) return;

            if (c.IsGrayscale)
            {
                c.VuRect1.Fill = (Brush)c.FindResource("AudiomixerFaderVuLeftBrushDisabled");
                c.VuRect2.Fill = (Brush)c.FindResource("AudiomixerFaderVuRightBrushDisabled");
            }
            else
            {
                c.VuRect1.Fill = (Brush)c.FindResource("AudiomixerFaderVuLeftBrush");
                c.VuRect2.Fill = (Brush)c.FindResource("AudiomixerFaderVuRightBrush");
            }
        }

        public static DependencyProperty VU1ValueProperty;
        public static DependencyProperty VU2ValueProperty;
        public static DependencyProperty VUBothChannelsProperty;

        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("VU1Value")]
        public double VU1Value
        {
            get
            {
                return (double)base.GetValue(HorizontalVuMeter.VU1ValueProperty);
            }
            set
            {
                base.SetValue(HorizontalVuMeter.VU1ValueProperty, value);
            }
        }

        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("VU2Value")]
        public double VU2Value
        {
            get
            {
                return (double)base.GetValue(HorizontalVuMeter.VU2ValueProperty);
            }
            set
            {
                base.SetValue(HorizontalVuMeter.VU2ValueProperty, value);
            }
        }

        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("VUBothChannels")]
        public double VUBothChannels
        {
            get
            {
                return (double)base.GetValue(HorizontalVuMeter.VUBothChannelsProperty);
            }
            set
            {
                base.SetValue(HorizontalVuMeter.VUBothChannelsProperty, value);
            }
        }

        public static DependencyProperty MaximumProperty;
        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("Maximum value of slider")]
        public double Maximum
        {
            get
            {
                return (double)base.GetValue(HorizontalVuMeter.MaximumProperty);
            }
            set
            {
                base.SetValue(HorizontalVuMeter.MaximumProperty, value);
            }
        }

        public static DependencyProperty MinimumProperty;
        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("Minimum value of slider")]
        public double Minimum
        {
            get
            {
                return (double)base.GetValue(HorizontalVuMeter.MinimumProperty);
            }
            set
            {
                base.SetValue(HorizontalVuMeter.MinimumProperty, value);
            }
        }

        public bool IsGrayscale
        {
            get
            {
                return (bool)base.GetValue(HorizontalVuMeter.IsGrayscaleProperty);
            }
            set
            {
                base.SetValue(HorizontalVuMeter.IsGrayscaleProperty, value);
            }
        }

        public bool IsSlave { get => m_IsSlave; set => m_IsSlave = value; }

        #endregion
        #region Fields...

        private Grid m_VU;

        private VUVisual m_VUCover;

        private bool m_Loaded;

        private bool m_IsSlave;

        /// <summary>
        /// Written by UpdateVU on each accepted update, one slot per channel.
        /// </summary>
        private DateTime[] m_LastUpdates = new DateTime[2];

        /// <summary>
        /// Both channels start at the -59.8 floor, so the first floor-level update on either
        /// channel fully covers the meter.
        /// </summary>
        private double[] m_LastValues = new double[] { -59.8, -59.8 };
        
        /// <summary>
        /// Followers driven by this meter; each one is marked IsSlave while it is listed.
        /// </summary>
        private List<IVUControl> m_SlaveList = new List<IVUControl>();         

        #endregion
        #region Private Methods...

        /// <summary>
        /// Reads the current property value rather than the value carried by the change event, so
        /// the size and visibility handlers can call this to replay values. Any property other than
        /// the two channel properties is ignored.
        /// </summary>
        private void HandleVUValueChanged(DependencyProperty dp)
        {
            int channel = -1;

            if ((dp == HorizontalVuMeter.VU1ValueProperty))
            {
                channel = 0;
            }
			else if ((dp == HorizontalVuMeter.VU2ValueProperty))
            {
                channel = 1;
            }
			else
            {
                    return;
            }

            double newvalue = (double)this.GetValue(dp);

            this.UpdateVU(channel, newvalue);

            foreach (IVUControl slave in m_SlaveList)
            {
                slave.UpdateVU(channel, newvalue);
            }
        }

        /// <summary>
        /// Looks up the named parts from the markup; until this runs both fields are null and
        /// UpdateVU returns early. The values are then replayed because earlier updates were
        /// dropped.
        /// </summary>
        private void HandleSizeChange()
        {
            this.m_VU = (Grid)this.FindName("Left_VU");
            this.m_VUCover = (VUVisual)this.FindName("VU_Cover");

            this.HandleVUValueChanged(HorizontalVuMeter.VU1ValueProperty);
            this.HandleVUValueChanged(HorizontalVuMeter.VU2ValueProperty);
        }

        #endregion

    }
}
