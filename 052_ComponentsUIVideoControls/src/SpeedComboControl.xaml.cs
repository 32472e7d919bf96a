/*
 * Backs a WPF control that picks a transition duration in seconds. The duration comes either from
 * four presets (slow, medium, fast, cut), chosen through menu items, SetRate or NextPresetSpeed,
 * or from the embedded HeaderTransitionSpeedSlider, whose time changes are copied into
 * DisplaySeconds and forwarded as TimeChanged. Each preset action writes Seconds and then raises
 * RatePresetSelected with a lowercase preset name. Changes to Seconds, the speeds,
 * DisplayMultiplier, FrameRate or the IsSlow/IsMedium/IsFast/IsCut flags run OnPropertyChanged,
 * which rebuilds the preset labels and keeps each flag equal to whether Seconds matches its speed.
 * HasCut, TimeCodeShowCut, HasReverse, HasAutoPlay and HasPingPong run OnOptionChanged, while the
 * IsReversed, IsAutoPlay, IsPingPong and IsApplyToTransitionsEntry toggles only raise their
 * matching events.
 */
using Components.UI.Controls;

using Framework.UI;

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for SpeedComboControl.xaml
    /// </summary>
    public partial class SpeedComboControl : UserControl
    {
        #region DP init

        /// <summary>
        /// Single-character labels for the four presets; they have no change callback, so nothing
        /// in this class reacts when they change.
        /// </summary>
        public static readonly DependencyProperty SlowCharProperty = DependencyProperty.Register("SlowChar", typeof(string), typeof(SpeedComboControl), new PropertyMetadata("S"));
        public static readonly DependencyProperty MediumCharProperty = DependencyProperty.Register("MediumChar", typeof(string), typeof(SpeedComboControl), new PropertyMetadata("M"));
        public static readonly DependencyProperty FastCharProperty = DependencyProperty.Register("FastChar", typeof(string), typeof(SpeedComboControl), new PropertyMetadata("F"));
        public static readonly DependencyProperty CutCharProperty = DependencyProperty.Register("CutChar", typeof(string), typeof(SpeedComboControl), new PropertyMetadata("C"));
        /// <summary>
        /// Minimum is not read here. Maximum is read only by OnPropertyChanged, as the limit
        /// TrimTimeString uses to decide how many leading time-code digits to blank. It has no
        /// callback, so a new Maximum shows in the labels only at the next recompute.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(10.0));
        /// <summary>
        /// Current duration in seconds. Every change reruns OnPropertyChanged, which leaves an Is*
        /// flag true only when Seconds equals that preset's speed exactly.
        /// </summary>
        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(1.0, OnPropertyChanged));

        /// <summary>
        /// Factor applied to each preset speed before it is formatted into a label; Seconds itself
        /// is not scaled. With SlowSpeed 2.0 and a multiplier of 1.5, SlowText is built from 3.0
        /// seconds.
        /// </summary>
        public static readonly DependencyProperty DisplayMultiplierProperty = DependencyProperty.Register("DisplayMultiplier", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(1.0, OnPropertyChanged));

        public static readonly DependencyProperty TextSpanColumnsProperty = DependencyProperty.Register("TextSpanColumns", typeof(int), typeof(SpeedComboControl), new UIPropertyMetadata(2));
        public static readonly DependencyProperty HaveAStrokeProperty = DependencyProperty.Register("HaveAStroke", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false));
        public static readonly DependencyProperty TransparentProperty = DependencyProperty.Register("Transparent", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Written only by the slider's TimeChanged handler in the constructor, mirroring
        /// HeaderTransitionSpeedSlider.DisplaySeconds; it has no callback.
        /// </summary>
        public static readonly DependencyProperty DisplaySecondsProperty = DependencyProperty.Register("DisplaySeconds", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(1.0));

        /// <summary>
        /// Preset durations in seconds, so by default the slow preset holds the largest value (2.0,
        /// 1.0, 0.5, 0.0). Each change reruns OnPropertyChanged so labels and flags follow; every
        /// comparison against Seconds uses exact double equality.
        /// </summary>
        public static readonly DependencyProperty SlowSpeedProperty = DependencyProperty.Register("SlowSpeed", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(2.0, OnPropertyChanged));
        public static readonly DependencyProperty MediumSpeedProperty = DependencyProperty.Register("MediumSpeed", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(1.0, OnPropertyChanged));
        public static readonly DependencyProperty FastSpeedProperty = DependencyProperty.Register("FastSpeed", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(0.5, OnPropertyChanged));
        public static readonly DependencyProperty CutSpeedProperty = DependencyProperty.Register("CutSpeed", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(0.0, OnPropertyChanged));

        /// <summary>
        /// Turns the cut preset on: OnOptionChanged shows CutItem and manages the 0.0 override, and
        /// NextPresetSpeed steps from fast to cut only while this is true.
        /// </summary>
        public static readonly DependencyProperty HasCutProperty = DependencyProperty.Register("HasCut", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false, OnOptionChanged));

        /// <summary>
        /// Matters only while HasCut is true. It chooses between the ShowCUT and ShowCut elements
        /// and decides whether the slider keeps its 0.0-to-CUT override.
        /// </summary>
        public static readonly DependencyProperty TimeCodeShowCutProperty = DependencyProperty.Register("TimeCodeShowCut", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(true, OnOptionChanged));

        /// <summary>
        /// Frames per second passed to TimeCodeUtilities.ConvertSecondsToString when the labels are
        /// built; a change rebuilds them.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(SpeedComboControl), new UIPropertyMetadata(29.97, OnPropertyChanged));

        /// <summary>
        /// HasReverse only feeds OnOptionChanged, where it helps decide EnableSeparator. IsReversed
        /// is the toggle whose changes raise ReversedChanged. The auto-play and ping-pong pairs
        /// below follow the same split.
        /// </summary>
        public static readonly DependencyProperty HasReverseProperty = DependencyProperty.Register("HasReverse", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public static readonly DependencyProperty IsReversedProperty = DependencyProperty.Register("IsReversed", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false, DP_IsReversedChange));
        /// <summary>
        /// WPF calls this only when the value really differs, so ReversedChanged fires for each
        /// change in either direction. The plain EventArgs carry no value, so the new state has to
        /// be read from IsReversed.
        /// </summary>
        private static void DP_IsReversedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpeedComboControl sc = d as SpeedComboControl;
            if (sc != null)
            {
                if (sc.ReversedChanged != null)
                {
                    sc.ReversedChanged(d, new EventArgs());
                }
            }
        }

        public static readonly DependencyProperty HasAutoPlayProperty = DependencyProperty.Register("HasAutoPlay", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public static readonly DependencyProperty IsAutoPlayProperty = DependencyProperty.Register("IsAutoPlay", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false, DP_IsAutoPlayChange));
        /// <summary>
        /// Same pattern as DP_IsReversedChange, raising AutoPlayChanged on each real change of
        /// IsAutoPlay.
        /// </summary>
        private static void DP_IsAutoPlayChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpeedComboControl sc = d as SpeedComboControl;
            if (sc != null)
            {
                if (sc.AutoPlayChanged != null)
                {
                    sc.AutoPlayChanged(d, new EventArgs());
                }
            }
        }

        public static readonly DependencyProperty HasPingPongProperty = DependencyProperty.Register("HasPingPong", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public static readonly DependencyProperty IsPingPongProperty = DependencyProperty.Register("IsPingPong", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false, DP_IsPingPongChange));
        /// <summary>
        /// Same pattern again, raising PingPongChanged on each real change of IsPingPong.
        /// </summary>
        private static void DP_IsPingPongChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpeedComboControl sc = d as SpeedComboControl;
            if (sc != null)
            {
                if (sc.PingPongChanged != null)
                {
                    sc.PingPongChanged(d, new EventArgs());
                }
            }
        }

        /// <summary>
        /// OnOptionChanged overwrites this with true when any of HasReverse, HasPingPong or
        /// HasAutoPlay is true, so a value set directly lasts only until the next option change.
        /// </summary>
        public static readonly DependencyProperty EnableSeparatorProperty = DependencyProperty.Register("EnableSeparator", typeof(bool), typeof(SpeedComboControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Preset labels. OnPropertyChanged rebuilds SlowText, MediumText and FastText from the
        /// speeds; the "00.00" default stands until that first runs.
        /// </summary>
        public static readonly DependencyProperty SlowTextProperty = DependencyProperty.Register("SlowText", typeof(string), typeof(SpeedComboControl), new UIPropertyMetadata("00.00"));
        public static readonly DependencyProperty MediumTextProperty = DependencyProperty.Register("MediumText", typeof(string), typeof(SpeedComboControl), new UIPropertyMetadata("00.00"));
        public static readonly DependencyProperty FastTextProperty = DependencyProperty.Register("FastText", typeof(string), typeof(SpeedComboControl), new UIPropertyMetadata("00.00"));
        public static readonly DependencyProperty CutTextProperty = DependencyProperty.Register("CutText", typeof(string), typeof(SpeedComboControl), new UIPropertyMetadata("00.00"));

        /// <summary>
        /// Preset flags kept in step with Seconds by OnPropertyChanged. Setting one true moves
        /// Seconds to its speed. Setting one false is undone if Seconds still equals that speed.
        /// Two presets with equal speeds are both true at once.
        /// </summary>
        public static readonly DependencyProperty IsSlowProperty = DependencyProperty.Register("IsSlow", typeof(bool), typeof(SpeedComboControl), new PropertyMetadata(false, OnPropertyChanged));
        public static readonly DependencyProperty IsMediumProperty = DependencyProperty.Register("IsMedium", typeof(bool), typeof(SpeedComboControl), new PropertyMetadata(false, OnPropertyChanged));
        public static readonly DependencyProperty IsFastProperty = DependencyProperty.Register("IsFast", typeof(bool), typeof(SpeedComboControl), new PropertyMetadata(false, OnPropertyChanged));
        public static readonly DependencyProperty IsCutProperty = DependencyProperty.Register("IsCut", typeof(bool), typeof(SpeedComboControl), new PropertyMetadata(false, OnPropertyChanged));

        public static readonly DependencyProperty ContentAlignmentProperty = DependencyProperty.Register("ContentAlignment", typeof(HorizontalAlignment), typeof(SpeedComboControl), new UIPropertyMetadata(HorizontalAlignment.Center));

        /// <summary>
        /// Has no change callback and is not read anywhere in this class.
        /// </summary>
        public static readonly DependencyProperty HasApplyToTransitionsEntryProperty = DependencyProperty.Register("HasApplyToTransitionsEntry",
                                                                                                       typeof(bool), 
                                                                                                       typeof(SpeedComboControl),
                                                                                                       new PropertyMetadata(false));
        public static readonly DependencyProperty IsApplyToTransitionsEntryProperty = DependencyProperty.Register("IsApplyToTransitionsEntry",
                                                                                                                    typeof(bool),
                                                                                                                    typeof(SpeedComboControl),
                                                                                                                    new UIPropertyMetadata(false, DP_IsApplyToTransitionsEntry));
        /// <summary>
        /// Raises ApplyToTransitionsEntryChanged on each real change of IsApplyToTransitionsEntry,
        /// like the other toggle callbacks.
        /// </summary>
        private static void DP_IsApplyToTransitionsEntry(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpeedComboControl sc = d as SpeedComboControl;
            if (sc != null)
            {
                if (sc.ApplyToTransitionsEntryChanged != null)
                {
                    sc.ApplyToTransitionsEntryChanged(d, new EventArgs());
                }
            }
        }

        #endregion DP init

        #region the Rest
        /// <summary>
        /// Set on the first Loaded so that OnLoaded's full recompute runs only once, because WPF
        /// can raise Loaded again when the control re-enters the visual tree.
        /// </summary>
        private bool m_initialized = false;

        /// <summary>
        /// Forwarded from the slider with the slider's own event args, but with this control as the
        /// sender.
        /// </summary>
        public event EventHandler<TimeDisplayChangedEventArgs> TimeChanged;
        /// <summary>
        /// Raised only by OnSpeedClicked, SetRate and NextPresetSpeed, after Seconds is set.
        /// Changing an Is* flag or assigning Seconds directly does not raise it.
        /// </summary>
        public event EventHandler<RatePresetChangedEventArgs> RatePresetSelected;

        #region property members ---
        public string SlowChar
        {
            get { return (string)GetValue(SlowCharProperty); }
            set { SetValue(SlowCharProperty, value); }
        }
        public string MediumChar
        {
            get { return (string)GetValue(MediumCharProperty); }
            set { SetValue(MediumCharProperty, value); }
        }
        public string FastChar
        {
            get { return (string)GetValue(FastCharProperty); }
            set { SetValue(FastCharProperty, value); }
        }
        public string CutChar
        {
            get { return (string)GetValue(CutCharProperty); }
            set { SetValue(CutCharProperty, value); }
        }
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

        public double Seconds
        {
            get { return (double)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        public double DisplayMultiplier
        {
            get { return (double)GetValue(DisplayMultiplierProperty); }
            set { SetValue(DisplayMultiplierProperty, value); }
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

        public double DisplaySeconds
        {
            get { return (double)GetValue(DisplaySecondsProperty); }
            set { SetValue(DisplaySecondsProperty, value); }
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
        public double CutSpeed
        {
            get { return (double)GetValue(CutSpeedProperty); }
            set { SetValue(CutSpeedProperty, value); }
        }

        public bool HasCut
        {
            get { return (bool)GetValue(HasCutProperty); }
            set { SetValue(HasCutProperty, value); }
        }

        public bool TimeCodeShowCut
        {
            get { return (bool)GetValue(TimeCodeShowCutProperty); }
            set { SetValue(TimeCodeShowCutProperty, value); }
        }

        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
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
        public bool EnableSeparator
        {
            get { return (bool)GetValue(EnableSeparatorProperty); }
            set { SetValue(EnableSeparatorProperty, value); }
        }

        public string SlowText
        {
            get { return (string)GetValue(SlowTextProperty); }
            set { SetValue(SlowTextProperty, value); }
        }
        public string MediumText
        {
            get { return (string)GetValue(MediumTextProperty); }
            set { SetValue(MediumTextProperty, value); }
        }
        public string FastText
        {
            get { return (string)GetValue(FastTextProperty); }
            set { SetValue(FastTextProperty, value); }
        }
        public string CutText
        {
            get { return (string)GetValue(CutTextProperty); }
            set { SetValue(CutTextProperty, value); }
        }

        public bool IsSlow
        {
            get { return (bool)GetValue(IsSlowProperty); }
            set { SetValue(IsSlowProperty, value); }
        }
        public bool IsMedium
        {
            get { return (bool)GetValue(IsMediumProperty); }
            set { SetValue(IsMediumProperty, value); }
        }
        public bool IsFast
        {
            get { return (bool)GetValue(IsFastProperty); }
            set { SetValue(IsFastProperty, value); }
        }
        public bool IsCut
        {
            get { return (bool)GetValue(IsCutProperty); }
            set { SetValue(IsCutProperty, value); }
        }

        public HorizontalAlignment ContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(ContentAlignmentProperty); }
            set { SetValue(ContentAlignmentProperty, value); }
        }

        public bool HasApplyToTransitionsEntry
        {
            get { return (bool)GetValue(HasApplyToTransitionsEntryProperty); }
            set { SetValue(HasApplyToTransitionsEntryProperty, value); }
        }
        public bool IsApplyToTransitionsEntry
        {
            get { return (bool)GetValue(IsApplyToTransitionsEntryProperty); }
            set { SetValue(IsApplyToTransitionsEntryProperty, value); }
        }

        /// <summary>
        /// Toggle events raised by the DP_Is*Change callbacks with empty EventArgs.
        /// </summary>
        public event EventHandler ReversedChanged;
        public event EventHandler PingPongChanged;
        public event EventHandler AutoPlayChanged;
        public event EventHandler ApplyToTransitionsEntryChanged;
        #endregion property members ---

        public SpeedComboControl()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so it sees HasCut and TimeCodeShowCut as set by
            // then. Later changes go through OnOptionChanged, which builds the same single-entry
            // override.
            if (HasCut)
            {
                if (TimeCodeShowCut)
                {
                    Dictionary<double, string> newTimeCodeOverrides = new Dictionary<double, string>();
                    newTimeCodeOverrides.Add(0.0, "CUT");
                    HeaderTransitionSpeedSlider.TimeCodeOverrides = newTimeCodeOverrides;
                }
            }

            HeaderTransitionSpeedSlider.TimeChanged += new EventHandler<TimeDisplayChangedEventArgs>(delegate (object ss, TimeDisplayChangedEventArgs ee)
            {
                // DisplaySeconds is copied before forwarding, so TimeChanged handlers already see
                // the updated value on this control.
                DisplaySeconds = HeaderTransitionSpeedSlider.DisplaySeconds;

                if (TimeChanged != null)
                {
                    TimeChanged(this, ee);
                }
               
            });
        }

        /// <summary>
        /// The clicked MenuItem's Name selects the preset, so item names must be exactly SlowItem,
        /// MediumItem, FastItem or CutItem. Any other sender or name does nothing.
        /// </summary>
        public void OnSpeedClicked(Object sender, EventArgs e)
        {
            MenuItem sc = sender as MenuItem;
            if (sc == null) return;

            if (sc.Name == "SlowItem")
            {
                // Setting Seconds first runs OnPropertyChanged, so the Is* flags are already
                // updated when RatePresetSelected fires.
                Seconds = this.SlowSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("slow"));
                }
            }
            else if (sc.Name == "MediumItem")
            {
                Seconds = this.MediumSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if (sc.Name == "FastItem")
            {
                Seconds = this.FastSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("fast"));
                }
            }
            else if (sc.Name == "CutItem")
            {
                Seconds = this.CutSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                }
            }
        }

        private void OnLoaded(Object sender, EventArgs e)
        {
            if (!m_initialized)
            {
                m_initialized = true;
                // Empty args make args.Property null, so no Is* branch moves Seconds. This pass
                // only builds the labels and syncs the flags, which covers a control whose
                // properties all kept their defaults and so never triggered a callback.
                OnPropertyChanged(this, new DependencyPropertyChangedEventArgs());
            }
        }

        public void SetRate(string newRate)
        {
            // Matching is case-insensitive through ToLower, and newRate must not be null because
            // ToLower is called on it. An unrecognised name leaves Seconds unchanged and raises
            // nothing. HasCut is not checked, so cut can be chosen by name even while CutItem is
            // hidden.
            if (newRate.ToLower() == "slow")
            {
                Seconds = this.SlowSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("slow"));
                }
            }
            else if (newRate.ToLower() == "medium")
            {
                Seconds = this.MediumSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if (newRate.ToLower() == "fast")
            {
                Seconds = this.FastSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("fast"));
                }
            }
            else if ((newRate.ToLower() == "cut") || (newRate.ToLower() == "zero"))
            {
                // Reached for both cut and zero; in either case the event reports cut.
                Seconds = this.CutSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                }
            }
        }

        public void NextPresetSpeed()
        {
            // Cycles slow, medium, fast, then cut when HasCut is true, and back to slow, testing
            // Seconds exactly against each speed in that order. With the defaults, Seconds 1.0
            // goes to fast (0.5). From 0.5 with HasCut false, from 0.0, or from a value matching
            // no preset such as 1.3, it goes to slow (2.0). If two presets share a speed, the
            // earlier test wins.
            if (this.Seconds == this.SlowSpeed)
            {
                Seconds = this.MediumSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if (this.Seconds == this.MediumSpeed)
            {
                Seconds = this.FastSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("fast"));
                }
            }
            else if ((this.Seconds == this.FastSpeed) && this.HasCut)
            {
                Seconds = this.CutSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                }
            }
            else
            {
                Seconds = this.SlowSpeed;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("slow"));
                }
            }
        }

        // method to set the timecode display 
        public void SetSpeed(string speed)
        {
            // Passes the string straight to the slider; Seconds is not changed and
            // RatePresetSelected is not raised here.
            HeaderTransitionSpeedSlider.SetSpeed(speed);
        }

        #region Functions related to managing the Dependancy Properties
        /// <summary>
        /// Shared callback for HasCut, TimeCodeShowCut, HasReverse, HasAutoPlay and HasPingPong. It
        /// rebuilds its outputs from the current values of all of them, not just from the property
        /// that changed.
        /// </summary>
        private static void OnOptionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SpeedComboControl sc = sender as SpeedComboControl;
            if (sc == null) return;

            // CutItem is collapsed whenever HasCut is false.
            sc.CutItem.Visibility = (sc.HasCut ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);

            // check for separator
            sc.EnableSeparator = (sc.HasReverse || sc.HasPingPong || sc.HasAutoPlay);

            // as for the cut speed timecode
            if (sc.HasCut)
            {
                if (sc.TimeCodeShowCut)
                {
                    sc.ShowCUT.Visibility = Visibility.Visible;
                    sc.ShowCut.Visibility = Visibility.Collapsed;

                    // set the overridden timecode and load into speed time code control
                    Dictionary<double, string> newTimeCodeOverrides = new Dictionary<double, string>();
                    newTimeCodeOverrides.Add(0.0, "CUT");
                    // A fresh dictionary replaces any earlier overrides, leaving 0.0 mapped to CUT
                    // as the only entry.
                    sc.HeaderTransitionSpeedSlider.TimeCodeOverrides = newTimeCodeOverrides;
                }
                else
                {
                    sc.ShowCUT.Visibility = Visibility.Collapsed;
                    sc.ShowCut.Visibility = Visibility.Visible;

                    // Here the existing dictionary is edited in place: the int 0 converts to the
                    // key 0.0, and any other entries stay.
                    sc.HeaderTransitionSpeedSlider.TimeCodeOverrides.Remove(0);
                }
            }
            else
            {
                // Without a cut preset, all overrides are dropped by assigning an empty
                // dictionary.
                sc.HeaderTransitionSpeedSlider.TimeCodeOverrides = new Dictionary<double, string>();
            }
        }

        /// <summary>
        /// Shared callback for Seconds, DisplayMultiplier, FrameRate, the four speeds and the four
        /// Is* flags. Its own writes to Seconds and the flags re-enter it, but WPF calls back only
        /// on real value changes, so the nesting stops once the flags match Seconds. With defaults,
        /// setting IsFast true sets Seconds to 0.5, the nested call clears IsMedium if it was set,
        /// and the outer pass finds nothing left to change.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SpeedComboControl sc = sender as SpeedComboControl;
            if (sc == null) return;

            double multiplier = sc.DisplayMultiplier;
            double fr = sc.FrameRate;
            // Each label is its speed times DisplayMultiplier, converted at FrameRate, with
            // leading digits blanked by TrimTimeString against Maximum and then left-trimmed of
            // those blanks.
            sc.SlowText = TrimTimeString(sc.Maximum, TimeCodeUtilities.ConvertSecondsToString(sc.SlowSpeed * multiplier, fr)).TrimStart(' ');
            sc.MediumText = TrimTimeString(sc.Maximum, TimeCodeUtilities.ConvertSecondsToString(sc.MediumSpeed * multiplier, fr)).TrimStart(' ');
            sc.FastText = TrimTimeString(sc.Maximum, TimeCodeUtilities.ConvertSecondsToString(sc.FastSpeed * multiplier, fr)).TrimStart(' ');

            // Only a flag turning true moves Seconds; a flag turning false falls through to the
            // resync below.
            if (args.Property == SpeedComboControl.IsSlowProperty)
            {
                if (sc.IsSlow) sc.Seconds = sc.SlowSpeed;
            }
            else if (args.Property == SpeedComboControl.IsMediumProperty)
            {
                if (sc.IsMedium) sc.Seconds = sc.MediumSpeed;
            }
            else if (args.Property == SpeedComboControl.IsFastProperty)
            {
                if (sc.IsFast) sc.Seconds = sc.FastSpeed;
            }
            else if (args.Property == SpeedComboControl.IsCutProperty)
            {
                if (sc.IsCut) sc.Seconds = sc.CutSpeed;
            }

            // Resyncs every flag from Seconds. This clears the other flags after a preset is
            // chosen, and sets a just-cleared flag back on if Seconds still equals its speed.
            sc.IsSlow = sc.Seconds == sc.SlowSpeed;
            sc.IsMedium = sc.Seconds == sc.MediumSpeed;
            sc.IsFast = sc.Seconds == sc.FastSpeed;
            sc.IsCut = sc.Seconds == sc.CutSpeed;
        }
        #endregion Functions related to managing the Dependancy Properties

        /// <summary>
        /// Blanks the leading time-code digits that Maximum makes unneeded. A max between 0 and 60
        /// removes four digits, and one from 60 up to just under 3600 removes two. A max of 3600 or
        /// more, or of zero or below, removes none. The string must hold at least that many digits,
        /// since reading past its end throws.
        /// </summary>
        static public string TrimTimeString(double maxValue, string timecodeString)
        {
            StringBuilder sb = new StringBuilder(timecodeString);

            int numCols;
            if ((maxValue < 60.0) && (maxValue > 0))
                numCols = 4;
            else if ((maxValue < 3600.0) && (maxValue > 0))
                numCols = 2;
            else
                numCols = 0;

            //remove all the unneeded time digits
            while (numCols > 0)
            {
                // Each outer pass restarts at the front and skips non-digits, including blanks
                // from an earlier pass, until it reaches the next digit.
                int index = 0;
                char c = sb[index];
                while (c < '0' || c > '9')
                {
                    index++;
                    c = sb[index];
                }
                // Blanks digits and the separators between them but counts only digits. Tracing
                // 00:00:02.00 with four columns, indices 0 to 4 are blanked, including one
                // uncounted colon, and the loop stops at the second colon with numCols 0.
                while ((c >= '0' && c <= '9' || c == ' ' || c == ':' || c == '.') && numCols > 0)
                {
                    sb[index] = ' ';
                    if (c >= '0' && c <= '9')
                    {
                        numCols -= 1;
                    }
                    index++;
                    c = sb[index];
                }
                // Blanks the separator that would now lead the remainder, so 00:00:02.00 ends as
                // six blanks followed by 02.00, which the caller's TrimStart turns into 02.00.
                if (c == ':' || c == '.')
                    sb[index] = ' ';
            }

            //return the trimmed string
            return sb.ToString();
        }
        #endregion the Rest

    }
}
