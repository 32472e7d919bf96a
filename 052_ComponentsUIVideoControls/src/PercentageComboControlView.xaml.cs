/*
 * Shows a playback rate as a percentage and ties it to a Duration value, with slow, medium, fast
 * and cut presets offered through menu items and public methods. DisplaySpeed and Duration are two
 * views of one setting: a change to either one recomputes the other in the property-changed
 * callbacks, and m_ManualChange stops the recomputed write from converting back. A preset change
 * from a menu click, SetRate or NextPresetSpeed writes DisplaySpeed first and then raises
 * RatePresetSelected with a lowercase preset name. The HasReverse, HasAutoPlay and HasPingPong
 * flags together decide EnableSeparator, while IsReversed, IsAutoPlay and IsPingPong each forward
 * their changes through a plain event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for PercentageComboControl.xaml
    /// </summary>
    public partial class PercentageComboControl : UserControl
    {
        #region Member Variables

        /// <summary>
        /// Set by the first OnLoaded call so that its work is not repeated when the control is
        /// unloaded and loaded again.
        /// </summary>
        bool m_initialized = false;

        /// <summary>
        /// Re-entrance guard shared by OnDurationChanged and OnDisplaySpeedChanged: it is true
        /// while one of them writes the other property, so the callback that write triggers returns
        /// at once instead of converting back again.
        /// </summary>
        bool m_ManualChange = false;

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(PercentageComboControl), new UIPropertyMetadata(0.0));
        /// <summary>
        /// Maximum is the fallback in both conversions: it becomes DisplaySpeed when Duration is 0,
        /// and becomes Duration when DisplaySpeed is 0 or negative.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(PercentageComboControl), new UIPropertyMetadata(10.0));
        /// <summary>
        /// The Duration and DisplaySpeed defaults agree: Duration 1.0 maps to 1.0 / 1.0 * 100 =
        /// 100, the DisplaySpeed default.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(double), typeof(PercentageComboControl), new PropertyMetadata(1.0, OnDurationChanged));
        public static readonly DependencyProperty DisplaySpeedProperty = DependencyProperty.Register("DisplaySpeed", typeof(double), typeof(PercentageComboControl), new UIPropertyMetadata(100.0, OnDisplaySpeedChanged));
        public static readonly DependencyProperty TextSpanColumnsProperty = DependencyProperty.Register("TextSpanColumns", typeof(int), typeof(PercentageComboControl), new UIPropertyMetadata(2));
        public static readonly DependencyProperty HaveAStrokeProperty = DependencyProperty.Register("HaveAStroke", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty TransparentProperty = DependencyProperty.Register("Transparent", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false));
        /// <summary>
        /// Preset values copied into DisplaySpeed by the slow, medium and fast choices;
        /// DisplaySpeed is a percentage, so the default slow preset of 0.5 sets Duration to 1.0 /
        /// (0.5 / 100) = 200.
        /// </summary>
        public static readonly DependencyProperty SlowSpeedProperty = DependencyProperty.Register("SlowSpeed", typeof(double), typeof(PercentageComboControl), new UIPropertyMetadata(0.5, OnPropertyChanged));
        public static readonly DependencyProperty MediumSpeedProperty = DependencyProperty.Register("MediumSpeed", typeof(double), typeof(PercentageComboControl), new UIPropertyMetadata(1.0, OnPropertyChanged));
        public static readonly DependencyProperty FastSpeedProperty = DependencyProperty.Register("FastSpeed", typeof(double), typeof(PercentageComboControl), new UIPropertyMetadata(2.0, OnPropertyChanged));

        /// <summary>
        /// The three Has* flags share OnOptionChanged, which recomputes EnableSeparator from all
        /// three whenever any one of them changes.
        /// </summary>
        public static readonly DependencyProperty HasReverseProperty = DependencyProperty.Register("HasReverse", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        /// <summary>
        /// Each Is* flag has its own callback that raises a matching event: ReversedChanged,
        /// AutoPlayChanged or PingPongChanged.
        /// </summary>
        public static readonly DependencyProperty IsReversedProperty = DependencyProperty.Register("IsReversed", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false, DP_IsReversedChange));
        public static readonly DependencyProperty HasAutoPlayProperty = DependencyProperty.Register("HasAutoPlay", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public static readonly DependencyProperty IsAutoPlayProperty = DependencyProperty.Register("IsAutoPlay", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false, DP_IsAutoPlayChange));
        public static readonly DependencyProperty HasPingPongProperty = DependencyProperty.Register("HasPingPong", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public static readonly DependencyProperty IsPingPongProperty = DependencyProperty.Register("IsPingPong", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false, DP_IsPingPongChange));
        public static readonly DependencyProperty EnableSeparatorProperty = DependencyProperty.Register("EnableSeparator", typeof(bool), typeof(PercentageComboControl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ContentAlignmentProperty = DependencyProperty.Register("ContentAlignment", typeof(HorizontalAlignment), typeof(PercentageComboControl), new UIPropertyMetadata(HorizontalAlignment.Center));
        //Events
        public event EventHandler<RatePresetChangedEventArgs> RatePresetSelected;

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// Rate as a percentage of normal; writing it also rewrites Duration unless the write came
        /// from OnDurationChanged.
        /// </summary>
        public double DisplaySpeed
        {
            get { return (double)GetValue(DisplaySpeedProperty); }
            set { SetValue(DisplaySpeedProperty, value); }
        }

        public int TextSpanColumns
        {
            get { return (int)GetValue(TextSpanColumnsProperty); }
            set { SetValue(TextSpanColumnsProperty, value); }
        }

        public bool HaveAStroke
        {
            get { return (bool)GetValue(HaveAStrokeProperty); }
            set { SetValue(HaveAStrokeProperty, value); }
        }

        public bool Transparent
        {
            get { return (bool)GetValue(TransparentProperty); }
            set { SetValue(TransparentProperty, value); }
        }

        public double SlowSpeed
        {
            get { return (double)GetValue(SlowSpeedProperty); }
            set { SetValue(SlowSpeedProperty, value); }
        }

        public double MediumSpeed
        {
            get { return (double)GetValue(MediumSpeedProperty); }
            set { SetValue(MediumSpeedProperty, value); }
        }

        public double FastSpeed
        {
            get { return (double)GetValue(FastSpeedProperty); }
            set { SetValue(FastSpeedProperty, value); }
        }

        public bool HasReverse
        {
            get { return (bool)GetValue(HasReverseProperty); }
            set { SetValue(HasReverseProperty, value); }
        }

        public bool IsReversed
        {
            get { return (bool)GetValue(IsReversedProperty); }
            set { SetValue(IsReversedProperty, value); }
        }

        public event EventHandler ReversedChanged;
        /// <summary>
        /// Raises ReversedChanged with the control as sender on every effective change of
        /// IsReversed, whether set in code, by a binding or by a style; nothing happens when no
        /// handler is attached.
        /// </summary>
        private static void DP_IsReversedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PercentageComboControl pcc = d as PercentageComboControl;

            if (pcc != null)
            {
                if (pcc.ReversedChanged != null)
                {
                    pcc.ReversedChanged(d, new EventArgs());
                }
            }
        }

        public bool HasAutoPlay
        {
            get { return (bool)GetValue(HasAutoPlayProperty); }
            set { SetValue(HasAutoPlayProperty, value); }
        }

        public bool IsAutoPlay
        {
            get { return (bool)GetValue(IsAutoPlayProperty); }
            set { SetValue(IsAutoPlayProperty, value); }
        }

        public event EventHandler AutoPlayChanged;
        /// <summary>
        /// Same pattern as DP_IsReversedChange, for IsAutoPlay and AutoPlayChanged.
        /// </summary>
        private static void DP_IsAutoPlayChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PercentageComboControl pcc = d as PercentageComboControl;

            if (pcc != null)
            {
                if (pcc.AutoPlayChanged != null)
                {
                    pcc.AutoPlayChanged(d, new EventArgs());
                }
            }
        }

        public bool HasPingPong
        {
            get { return (bool)GetValue(HasPingPongProperty); }
            set { SetValue(HasPingPongProperty, value); }
        }

        public bool IsPingPong
        {
            get { return (bool)GetValue(IsPingPongProperty); }
            set { SetValue(IsPingPongProperty, value); }
        }

        public event EventHandler PingPongChanged;
        /// <summary>
        /// Same pattern again, for IsPingPong and PingPongChanged.
        /// </summary>
        private static void DP_IsPingPongChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PercentageComboControl pcc = d as PercentageComboControl;

            if(pcc != null)
            {
                if(pcc.PingPongChanged != null)
                {
                    pcc.PingPongChanged(d, new EventArgs());
                }
            }
        }

        public bool EnableSeparator
        {
            get { return (bool)GetValue(EnableSeparatorProperty); }
            set { SetValue(EnableSeparatorProperty, value); }
        }

        public HorizontalAlignment ContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(ContentAlignmentProperty); }
            set { SetValue(ContentAlignmentProperty, value); }
        }

        #endregion


        #region Constructor

        public PercentageComboControl()
        {
            InitializeComponent();
        }        

        #endregion


        #region Event Handlers

        /// <summary>
        /// Handler for the rate menu items: the clicked item's Name picks the preset, which is
        /// written to DisplaySpeed before RatePresetSelected is raised, so listeners already see
        /// the new rate and the recomputed Duration. A sender that is not a MenuItem, or an item
        /// with any other name, changes nothing.
        /// </summary>
        public void OnSpeedClicked(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;

            if (item == null)
            {
                return;
            }
            
            if (item.Name == "SlowItem")
            {
                DisplaySpeed = SlowSpeed;

                if (this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("slow"));
                }
            }
            else if (item.Name == "MediumItem")
            {
                DisplaySpeed = MediumSpeed;

                if (this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if (item.Name == "FastItem")
            {
                DisplaySpeed = FastSpeed;

                if (this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("fast"));
                }
            }
            else if (item.Name == "CutItem")
            {
                // Cut sets the rate to 0, which OnDisplaySpeedChanged turns into Duration =
                // Maximum instead of dividing by zero.
                DisplaySpeed = 0;

                if (this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                }
            }
        }

        /// <summary>
        /// The body runs once per instance; later Loaded events find m_initialized already true.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (!m_initialized)
            {
                m_initialized = true;
                OnPropertyChanged(this, new DependencyPropertyChangedEventArgs());
            }
        }

        #endregion

        #region Public Methods

        //For external control setting the rate.
        public void SetRate(string newRate)
        {
            // Matching is case-insensitive through ToLower, so "Fast" and "FAST" both pick the
            // fast preset; newRate must not be null, and an unrecognised name leaves the rate
            // unchanged and raises no event.
            if(newRate.ToLower() == "slow")
            {
                DisplaySpeed = SlowSpeed;

                if(this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("slow"));
                }
            }
            else if(newRate.ToLower() == "medium")
            {
                DisplaySpeed = MediumSpeed;

                if(this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if(newRate.ToLower() == "fast")
            {
                DisplaySpeed = FastSpeed;

                if(this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("fast"));
                }
            }
            else if(newRate.ToLower() == "cut" || newRate.ToLower() == "zero")
            {
                // Both "cut" and "zero" land here and report the preset as "cut", the same name
                // the menu's cut item reports.
                DisplaySpeed = 0;

                if(this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                }
            }
        }

        /// <summary>
        /// Cycles slow to medium to fast and back to slow by comparing DisplaySpeed with the
        /// presets using exact double equality. Any rate that equals neither of the first two, such
        /// as 0 after cut, the fast rate, or a value set directly or derived from Duration, goes to
        /// slow. If two presets hold the same value, the earlier branch wins.
        /// </summary>
        public void NextPresetSpeed()
        {
            if(DisplaySpeed == SlowSpeed)
            {
                DisplaySpeed = MediumSpeed;

                if(this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if(DisplaySpeed == MediumSpeed)
            {
                DisplaySpeed = FastSpeed;

                if(this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("fast"));
                }
            }
            else
            {
                DisplaySpeed = SlowSpeed;

                if (this.RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("slow"));
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// EnableSeparator becomes true when at least one of HasReverse, HasPingPong or HasAutoPlay
        /// is true and false when all three are false; the sender is type-checked because the
        /// callback takes an object.
        /// </summary>
        private static void OnOptionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PercentageComboControl ctrl = sender as PercentageComboControl;

            if (ctrl == null)
            {
                return;
            }

            ctrl.EnableSeparator = ctrl.HasReverse || ctrl.HasPingPong || ctrl.HasAutoPlay;
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {

        }

        /// <summary>
        /// Converts Duration into DisplaySpeed as 100 / Duration, so Duration 2 gives 50 and
        /// Duration 0.5 gives 200. A Duration of exactly 0 would divide by zero, so DisplaySpeed
        /// takes Maximum instead.
        /// </summary>
        private static void OnDurationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            PercentageComboControl ctrl = sender as PercentageComboControl;

            if(ctrl == null)
            {
                return;
            }

            // True when OnDisplaySpeedChanged is the writer of Duration; returning here keeps each
            // change converting in one direction only.
            if(ctrl.m_ManualChange == true)
            {
                return;
            }

            if(ctrl.Duration == 0.0)
            {
                ctrl.m_ManualChange = true;
                ctrl.DisplaySpeed = ctrl.Maximum;
                ctrl.m_ManualChange = false;
                return;
            }

            double secondsPerFrame = 1.0 / ctrl.Duration;
            // The flag is raised around the write so that OnDisplaySpeedChanged sees it and leaves
            // Duration as it is.
            ctrl.m_ManualChange = true;
            ctrl.DisplaySpeed = secondsPerFrame * 100.0;
            ctrl.m_ManualChange = false;
        }

        /// <summary>
        /// Inverse of OnDurationChanged, giving Duration = 100 / DisplaySpeed: DisplaySpeed 200
        /// gives secondsPerFrame 2 and Duration 0.5. Zero or negative speeds, including the cut
        /// preset, set Duration to Maximum.
        /// </summary>
        private static void OnDisplaySpeedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            PercentageComboControl ctrl = sender as PercentageComboControl;

            if(ctrl == null)
            {
                return;
            }

            if(ctrl.m_ManualChange == true)
            {
                return;
            }

            // Raised before Duration is written so OnDurationChanged returns early, and cleared
            // once the write is done.
            ctrl.m_ManualChange = true;

            double secondsPerFrame = ctrl.DisplaySpeed / 100.0;

            if(secondsPerFrame <= 0.0)
            {
                ctrl.Duration = ctrl.Maximum;
            }
            else
            {
                ctrl.Duration = 1.0 / secondsPerFrame;
            }

            ctrl.m_ManualChange = false;
        }


        #endregion
    }
}
