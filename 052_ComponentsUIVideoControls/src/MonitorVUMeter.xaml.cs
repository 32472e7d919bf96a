/*
 * Two-channel level meter that maps its VU1Value and VU2Value dependency properties from a -60 to
 * 20 scale to a fraction passed to a VUVisual cover element. A meter can act as master for other
 * IVUControl instances. It forwards each value change to its slaves and adds their render counts
 * to its own. A meter marked as slave ignores its own property changes and shows only what its
 * master sends. Element references are looked up on load and on each resize. Values are re-applied
 * then and whenever the meter becomes visible, since UpdateVU drops values while the meter is
 * hidden or unsized.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Contract shared by masters and slaves: ind selects channel 0 or 1, and UpdateRender returns
    /// a count summed across a master and its slaves.
    /// </summary>
    public interface IVUControl
    {
        void UpdateVU(int ind, double val);
        void AddSlave(IVUControl slave);
        void RemoveSlave(IVUControl slave);
        void ClearSlaves();
        void ClearVU();
        int UpdateRender();
        bool IsSlave { get; set; }
    }


    /// <summary>
    /// Interaction logic for MonitorVUMeter.xaml
    /// </summary>
    public partial class MonitorVUMeter : UserControl, IVUControl
    {
        /// <summary>
        /// Cover element named in XAML; it stays null until HandleSizeChange runs, and UpdateVU and
        /// UpdateRender do nothing without it.
        /// </summary>
        private Components.UI.Controls.VUVisual m_VUCover;
        bool m_Loaded = false;
        bool m_IsSlave = false;

        #region DependencyProperties
        public static DependencyProperty VU1ValueProperty;
        public static DependencyProperty VU2ValueProperty;
        public static DependencyProperty MaximumProperty;
        public static DependencyProperty MinimumProperty;
        #endregion

        #region DependencyProperty Accessors
        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("VU1Value")]
        public double VU1Value
        {
            get { return (double)GetValue(VU1ValueProperty); }
            set { SetValue(VU1ValueProperty, value); }
        }

        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("VU2Value")]
        public double VU2Value
        {
            get { return (double)GetValue(VU2ValueProperty); }
            set { SetValue(VU2ValueProperty, value); }
        }


        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("Maximum value of slider")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("Minimum value of slider")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Plain flag set by a master's AddSlave and cleared by RemoveSlave or ClearSlaves; while
        /// it is true, this meter's own VU property changes are ignored.
        /// </summary>
        public bool IsSlave
        {
            get { return m_IsSlave; }
            set { m_IsSlave = value; }
        }

        #endregion

        #region Property Value Changers
        /// <summary>
        /// Both VU levels default to -60, the bottom of the scale, so a fresh meter starts at
        /// silence. Both VU properties share one callback, which chooses the channel from
        /// e.Property.
        /// </summary>
        static MonitorVUMeter()
        {
            PropertyMetadata maxMetadata = new PropertyMetadata(20.0);
            MonitorVUMeter.MaximumProperty =
                DependencyProperty.Register("Maximum", typeof(double), typeof(MonitorVUMeter), maxMetadata);

            PropertyMetadata minMetadata = new PropertyMetadata(-60.0);
            MonitorVUMeter.MinimumProperty =
                DependencyProperty.Register("Minimum", typeof(double), typeof(MonitorVUMeter), minMetadata);

            PropertyMetadata vu1Metadata = new PropertyMetadata(-60.0, new PropertyChangedCallback(OnVUValueChanged));
            MonitorVUMeter.VU1ValueProperty =
                DependencyProperty.Register("VU1Value", typeof(double), typeof(MonitorVUMeter), vu1Metadata);

            PropertyMetadata vu2Metadata = new PropertyMetadata(-60.0, new PropertyChangedCallback(OnVUValueChanged));
            MonitorVUMeter.VU2ValueProperty =
                DependencyProperty.Register("VU2Value", typeof(double), typeof(MonitorVUMeter), vu2Metadata);
        }

        /// <summary>
        /// A slave returns early, so its own bound values do not overwrite what its master
        /// forwards.
        /// </summary>
        protected static void OnVUValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MonitorVUMeter vu = o as MonitorVUMeter;
            if (vu == null)
                return;

            if (!vu.IsSlave)
            {
                vu.HandleVUValueChanged(e.Property);
            }
        }

        /// <summary>
        /// Values set while hidden were dropped by UpdateVU; re-applying the current property
        /// values on becoming visible brings the display up to date.
        /// </summary>
        private void MonitorVUMeter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == true)
            {
                // refresh this when we become visible
                HandleVUValueChanged(MonitorVUMeter.VU1ValueProperty);
                HandleVUValueChanged(MonitorVUMeter.VU2ValueProperty);
            }
        }

        /// <summary>
        /// Left and right channel grids; UpdateVU reads only their ActualWidth, to skip drawing
        /// before layout has sized them.
        /// </summary>
        private Grid[] m_VUs = new Grid[2];
        /// <summary>
        /// Looks up elements and applies current values, then hooks resize and visibility handlers;
        /// this runs each time Loaded fires.
        /// </summary>
        public void OnLoaded(object sender, EventArgs e)
        {
            HandleSizeChange();
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(MonitorVUMeter_SizeChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MonitorVUMeter_IsVisibleChanged);

            if (m_Loaded == false)
            {
                m_Loaded = true;
            }
        }

        private void MonitorVUMeter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleSizeChange();
        }
        #endregion

        /// <summary>
        /// Per-channel time of the last applied update, written by UpdateVU.
        /// </summary>
        DateTime[] m_LastUpdates = new DateTime[2];
        List<IVUControl> m_SlaveList = new List<IVUControl>();

        public MonitorVUMeter()
        {
            InitializeComponent();
            for (int i = 0; i < 2; i++)
            {
                m_LastUpdates[i] = DateTime.MinValue;
            }
        }


        /// <summary>
        /// Update VU, called when the dependency property changed on the user control
        /// </summary>
        /// <param name="ind"></param>
        /// <param name="val"></param>
        /// 
        public void UpdateVU(int ind, double val)
        {
            // Channel indexes above 1 are ignored; the next checks drop the value while the meter
            // is hidden, unsized or has no cover.
            if (ind > 1)
                return;

            if (!this.IsVisible)
                return;

            if (m_VUs == null || m_VUs[ind] == null || m_VUs[ind].ActualWidth < .1)
                return;

            if (m_VUCover == null)
                return;

            // Levels at or below -59.8 count as silence and set the cover to 1; ClearVU passes
            // exactly -59.8 to reach this branch.
            if (val <= -59.8)
            {
                m_VUCover.SetVu(ind, 1);
            }
            else
            {
                if (val > 20.0)
                    val = 20.0;

                // Maps -60..20 onto 0..1, and the cover receives one minus that fraction. For
                // example, -20 gives (−20+60)/80 = 0.5, so the cover gets 0.5; 0 gives 0.75, so it
                // gets 0.25; 20 or more gives 0.
                double inverseVal = ((val - -60.0) / 80.0);
                m_VUCover.SetVu(ind, 1.0 - inverseVal );
            }

            m_LastUpdates[ind] = DateTime.Now;
        }

        public void AddSlave(IVUControl slave)
        {
            // A meter already marked as a slave is not added, so each slave has at most one
            // master.
            if (!m_SlaveList.Contains(slave) && !slave.IsSlave)
            {
                m_SlaveList.Add(slave);
                slave.IsSlave = true;
            }
        }

        public void ClearSlaves()
        {
            if (m_SlaveList != null)
            {
                foreach (var slave in m_SlaveList)
                {
                    slave.IsSlave = false;
                }
                m_SlaveList.Clear();
            }
        }

        /// <summary>
        /// A removed slave is cleared to silence, because its master no longer feeds it values.
        /// </summary>
        public void RemoveSlave(IVUControl slave)
        {
            if (slave == null || m_SlaveList == null)
                return;

            if (m_SlaveList.Contains(slave))
            {
                m_SlaveList.Remove(slave);
                slave.IsSlave = false;
                slave.ClearVU();
            }
        }

        public void ClearVU()
        {
            UpdateVU(0, -59.8);
            UpdateVU(1, -59.8);
        }

        /// <summary>
        /// Returns 0 without rendering slaves when this meter has no cover yet; otherwise its own
        /// count plus every slave's.
        /// </summary>
        public int UpdateRender()
        {
            if (m_VUCover == null)
                return 0;

            int counts = 0;
            
            if (m_VUCover != null) { counts += m_VUCover.RenderRectangle(); }

            foreach (IVUControl slave in m_SlaveList)
            {
                counts += slave.UpdateRender();
            }
            return counts;
        }

        /// <summary>
        /// Called when the dependency property is changed on this
        /// user control
        /// </summary>
        /// 
        private void HandleVUValueChanged(DependencyProperty dp)
        {
            // Only the two VU properties map to a channel, and any other property is ignored. The
            // current value is read back, applied locally, then forwarded unchanged to every slave
            // on the same channel.
            int ind = -1;
            if (dp == MonitorVUMeter.VU1ValueProperty)
                ind = 0;
            else if (dp == MonitorVUMeter.VU2ValueProperty)
                ind = 1;
            else
                return;

            double val = (double)GetValue(dp);

            UpdateVU(ind, val);
            foreach (IVUControl slave in m_SlaveList)
            {
                slave.UpdateVU(ind, val);
            }
        }

        /// <summary>
        /// Re-fetches the named elements on each resize, then re-applies both values, since
        /// UpdateVU skips a channel whose grid was too narrow.
        /// </summary>
        private void HandleSizeChange()
        {
            m_VUs[0] = (Grid)FindName("Left_VU");
            m_VUs[1] = (Grid)FindName("Right_VU");
            m_VUCover = (Components.UI.Controls.VUVisual)FindName("VU_Cover");

            HandleVUValueChanged(MonitorVUMeter.VU1ValueProperty);
            HandleVUValueChanged(MonitorVUMeter.VU2ValueProperty);
        }
    }
}
