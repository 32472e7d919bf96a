/*
 * Implements a WPF duration picker that pairs a time slider with short, medium and long preset
 * menu items, an optional cut item at zero seconds, and flags for reverse, ping-pong and
 * auto-play. Choosing a preset through a menu click, SetRate or NextPresetSpeed writes the
 * matching duration into Seconds and raises RatePresetSelected with a preset name. Slider movement
 * is copied into DisplaySeconds and re-raised as TimeChanged. Changes to the preset durations,
 * DisplayMultiplier or FrameRate rebuild the three preset labels as time code strings shortened by
 * TrimTimeString, and the first OnLoaded call builds them once for values that never fired a
 * callback. Toggling HasCut, HasReverse, HasPingPong or HasAutoPlay runs OnOptionChanged, which
 * shows or hides the cut item, sets EnableSeparator and swaps the slider's zero-seconds override
 * text.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows;
using System.Windows.Controls;


namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for DurationComboControl.xaml
    /// </summary>


    public partial class DurationComboControl : UserControl
    {
        /// <summary>
        /// Raised from the slider's own TimeChanged after DisplaySeconds has been updated; the
        /// sender is this control and the arguments are the slider's, passed through unchanged.
        /// </summary>
        public event EventHandler<Components.UI.Controls.TimeDisplayChangedEventArgs> TimeChanged;
        /// <summary>
        /// Raised after Seconds has been set by a preset choice. Menu clicks report slow, medium,
        /// fast or cut; SetRate and NextPresetSpeed report long, medium, short or cut.
        /// </summary>
        public event EventHandler<RatePresetChangedEventArgs> RatePresetSelected;

        public static readonly DependencyProperty ShortCharProperty = DependencyProperty.Register("ShortChar", typeof(string),
            typeof(DurationComboControl), new PropertyMetadata("SD"));
        public string ShortChar
        {
            get { return (string)GetValue(ShortCharProperty); }
            set { SetValue(ShortCharProperty, value); }
        }

        public static readonly DependencyProperty MediumCharProperty = DependencyProperty.Register("MediumChar", typeof(string),
            typeof(DurationComboControl), new PropertyMetadata("MD"));

        public string MediumChar
        {
            get { return (string)GetValue(MediumCharProperty); }
            set { SetValue(MediumCharProperty, value); }

        }
        public static readonly DependencyProperty LongCharProperty = DependencyProperty.Register("LongChar", typeof(string),
            typeof(DurationComboControl), new PropertyMetadata("LD"));

        public string LongChar
        {
            get { return (string)GetValue(LongCharProperty); }
            set { SetValue(LongCharProperty, value); }

        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(0.0));
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Maximum also decides how many leading time code digits TrimTimeString blanks from the
        /// preset labels. Changing it does not rerun OnPropertyChanged, so the labels pick up a new
        /// Maximum only on the next duration, multiplier or frame-rate change, or on the first
        /// OnLoaded call.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(10.0));
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Current duration in seconds, set by every preset choice; its default of 1.0 equals the
        /// default MediumDuration, so a first NextPresetSpeed call moves to short.
        /// </summary>
        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(1.0));
        
        public double Seconds
        {
            get { return (double)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        /// <summary>
        /// Scales only the preset label text in OnPropertyChanged; Seconds still receives the
        /// unscaled duration. With MediumDuration 1.0 and a multiplier of 2, the medium label shows
        /// the time code for 2 seconds while choosing it sets Seconds to 1.0.
        /// </summary>
        public static readonly DependencyProperty DisplayMultiplierProperty = DependencyProperty.Register("DisplayMultiplier", typeof(double),
            typeof(DurationComboControl), new UIPropertyMetadata(1.0, OnPropertyChanged));
        
        public double DisplayMultiplier
        {
            get { return (double)GetValue(DisplayMultiplierProperty); }
            set { SetValue(DisplayMultiplierProperty, value); }
        }

        public static readonly DependencyProperty TextSpanColumnsProperty = DependencyProperty.Register("TextSpanColumns", typeof(Int32), typeof(DurationComboControl), new UIPropertyMetadata(2));

        public Int32 TextSpanColumns
        {
            get { return (Int32)GetValue(TextSpanColumnsProperty); }
            set { SetValue(TextSpanColumnsProperty, value); }
        }

        public static readonly DependencyProperty HaveAStrokeProperty = DependencyProperty.Register("HaveAStroke", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false));
        public bool HaveAStroke
        {
            get { return (bool)GetValue(HaveAStrokeProperty); }
            set { SetValue(HaveAStrokeProperty, value); }
        }
        public static readonly DependencyProperty TransparentProperty = DependencyProperty.Register("Transparent", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false));
        public bool Transparent
        {
            get { return (bool)GetValue(TransparentProperty); }
            set { SetValue(TransparentProperty, value); }
        }
        
        /// <summary>
        /// Copied from the slider's DisplaySeconds each time the slider raises TimeChanged.
        /// </summary>
        public static readonly DependencyProperty DisplaySecondsProperty = DependencyProperty.Register("DisplaySeconds", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(1.0));
        public double DisplaySeconds
        {
            get { return (double)GetValue(DisplaySecondsProperty); }
            set { SetValue(DisplaySecondsProperty, value); }
        }

        /// <summary>
        /// The three preset durations in seconds each rerun OnPropertyChanged to rebuild the
        /// labels. NextPresetSpeed compares Seconds to them with exact equality, so if two are
        /// equal the earlier check there wins and the cycle skips a preset.
        /// </summary>
        public static readonly DependencyProperty LongDurationProperty = DependencyProperty.Register("LongDuration", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(2.0, OnPropertyChanged));
        public double LongDuration
        {
            get { return (double)GetValue(LongDurationProperty); }
            set { SetValue(LongDurationProperty, value); }
        }

        public static readonly DependencyProperty MediumDurationProperty = DependencyProperty.Register("MediumDuration", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(1.0, OnPropertyChanged));
        public double MediumDuration
        {
            get { return (double)GetValue(MediumDurationProperty); }
            set { SetValue(MediumDurationProperty, value); }
        }
        public static readonly DependencyProperty ShortDurationProperty = DependencyProperty.Register("ShortDuration", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(0.50, OnPropertyChanged));
        public double ShortDuration
        {
            get { return (double)GetValue(ShortDurationProperty); }
            set { SetValue(ShortDurationProperty, value); }
        }

        /// <summary>
        /// HasCut, HasReverse, HasPingPong and HasAutoPlay share OnOptionChanged, so a change to
        /// any one of them refreshes the cut item, the separator and the slider's overrides
        /// together.
        /// </summary>
        public static readonly DependencyProperty HasCutProperty = DependencyProperty.Register("HasCut", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public bool HasCut
        {
            get { return (bool)GetValue(HasCutProperty); }
            set { SetValue(HasCutProperty, value); }
        }
        
        /// <summary>
        /// Passed with each scaled duration to the time code conversion when the labels are
        /// rebuilt.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(DurationComboControl), new UIPropertyMetadata(29.97, OnPropertyChanged));
        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }
        public static readonly DependencyProperty HasReverseProperty = DependencyProperty.Register("HasReverse", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public bool HasReverse
        {
            get { return (bool)GetValue(HasReverseProperty); }
            set { SetValue(HasReverseProperty, value); }
        }

        /// <summary>
        /// Each Is flag has its own callback that raises the matching plain event; WPF calls it
        /// only when the effective value changes, so setting the same value again raises nothing.
        /// </summary>
        public static readonly DependencyProperty IsReversedProperty = DependencyProperty.Register("IsReversed", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false, new PropertyChangedCallback(DP_IsReversedChange)));

        public bool IsReversed
        {
            get { return (bool)GetValue(IsReversedProperty); }
            set { SetValue(IsReversedProperty, value); }
        }

        static void DP_IsReversedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast guard skips any object that is not this control; the event carries empty
            // arguments, so handlers read IsReversed from the sender for the new value.
            DurationComboControl c = d as DurationComboControl;
            if (c != null)
            {
                if (c.ReversedChanged != null)
                {
                    c.ReversedChanged(d, new EventArgs());
                }
            }
        }

        public static readonly DependencyProperty HasAutoPlayProperty = DependencyProperty.Register("HasAutoPlay", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false, OnOptionChanged));

        public bool HasAutoPlay
        {
            get { return (bool)GetValue(HasAutoPlayProperty); }
            set { SetValue(HasAutoPlayProperty, value); }
        }

        public static readonly DependencyProperty IsAutoPlayProperty = DependencyProperty.Register("IsAutoPlay", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false, new PropertyChangedCallback(DP_IsAutoPlayChange)));

        public bool IsAutoPlay
        {
            get { return (bool)GetValue(IsAutoPlayProperty); }
            set { SetValue(IsAutoPlayProperty, value); }
        }

        static void DP_IsAutoPlayChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same pattern as the reverse flag: raises AutoPlayChanged with the control as sender
            // and empty arguments.
            DurationComboControl c = d as DurationComboControl;
            if (c != null)
            {
                if (c.AutoPlayChanged != null)
                {
                    c.AutoPlayChanged(d, new EventArgs());
                }
            }
        }

        public static readonly DependencyProperty HasPingPongProperty = DependencyProperty.Register("HasPingPong", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false, OnOptionChanged));
        public bool HasPingPong
        {
            get { return (bool)GetValue(HasPingPongProperty); }
            set { SetValue(HasPingPongProperty, value); }
        }

        public static readonly DependencyProperty IsPingPongProperty = DependencyProperty.Register("IsPingPong", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false, new PropertyChangedCallback(DP_IsPingPongChange)));

        public bool IsPingPong
        {
            get { return (bool)GetValue(IsPingPongProperty); }
            set { SetValue(IsPingPongProperty, value); }
        }

        static void DP_IsPingPongChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same pattern again, raising PingPongChanged for each change of IsPingPong.
            DurationComboControl c = d as DurationComboControl;
            if (c != null)
            {
                if (c.PingPongChanged != null)
                {
                    c.PingPongChanged(d, new EventArgs());
                }
            }
        }


        public event EventHandler ReversedChanged;
        public event EventHandler PingPongChanged;
        public event EventHandler AutoPlayChanged;

        /// <summary>
        /// Set by OnOptionChanged to true when any of HasReverse, HasPingPong or HasAutoPlay is
        /// true; HasCut does not affect it.
        /// </summary>
        public static readonly DependencyProperty EnableSeparatorProperty = DependencyProperty.Register("EnableSeparator", typeof(bool), typeof(DurationComboControl), new UIPropertyMetadata(false));
        public bool EnableSeparator
        {
            get { return (bool)GetValue(EnableSeparatorProperty); }
            set { SetValue(EnableSeparatorProperty, value); }
        }

        public DurationComboControl()
        {
            InitializeComponent();

            // Installs the override that shows CUT for a zero time on the slider; OnOptionChanged
            // repeats the same step whenever HasCut changes afterwards.
            if (HasCut)
            {
                Dictionary<double, string> displayOverrides = new Dictionary<double, string>();
                displayOverrides.Add(0.0, "CUT");
                HeaderTransitionSpeedSlider.TimeCodeOverrides = displayOverrides;
            }

            HeaderTransitionSpeedSlider.TimeChanged += (ss, ee) =>
            {
                // DisplaySeconds is updated before TimeChanged is re-raised, so handlers that read
                // DisplaySeconds on this control see the new value.
                DisplaySeconds = HeaderTransitionSpeedSlider.DisplaySeconds;
                if (TimeChanged != null)
                {
                    TimeChanged(this, ee);
                };
            };
        }
        /// <summary>
        /// Preset label strings rebuilt by OnPropertyChanged. The 00.00 default stays until the
        /// first OnLoaded call or a duration, multiplier or frame-rate change, because a registered
        /// default value does not fire the change callback.
        /// </summary>
        public static readonly DependencyProperty LongTextProperty = DependencyProperty.Register("LongText", typeof(string), typeof(DurationComboControl), new UIPropertyMetadata("00.00"));

        public string LongText
        {
            get { return (string)GetValue(LongTextProperty); }
            set { SetValue(LongTextProperty, value); }
        }
        public static readonly DependencyProperty MediumTextProperty = DependencyProperty.Register("MediumText", typeof(string), typeof(DurationComboControl), new UIPropertyMetadata("00.00"));

        public string MediumText
        {
            get { return (string)GetValue(MediumTextProperty); }
            set { SetValue(MediumTextProperty, value); }
        }
        public static readonly DependencyProperty ShortTextProperty = DependencyProperty.Register("ShortText", typeof(string), typeof(DurationComboControl), new UIPropertyMetadata("00.00"));

        public string ShortText
        {
            get { return (string)GetValue(ShortTextProperty); }
            set { SetValue(ShortTextProperty, value); }
        }



        public static readonly DependencyProperty ContentAlignmentProperty = DependencyProperty.Register("ContentAlignment", typeof(HorizontalAlignment),
          typeof(DurationComboControl), new UIPropertyMetadata(HorizontalAlignment.Center));
        public HorizontalAlignment ContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(ContentAlignmentProperty); }
            set { SetValue(ContentAlignmentProperty, value); }
        }


        /// <summary>
        /// Picks the preset by the clicked MenuItem's Name. A sender that is not a MenuItem, or a
        /// name outside the four, changes nothing and raises no event. The cut branch sets Seconds
        /// to 0 without checking HasCut; the cut item itself is collapsed by OnOptionChanged when
        /// HasCut is false.
        /// </summary>
        public void OnSpeedClicked(object sender, EventArgs e)
        {
            MenuItem i = sender as MenuItem;
            if (i != null)
            {
                if (i.Name == "LongItem")
                {
                    Seconds = LongDuration;
                    if (RatePresetSelected !=null)
                    {
                        RatePresetSelected(this, new RatePresetChangedEventArgs("slow"));
                    }
                }
                else if (i.Name == "MediumItem")
                {
                    Seconds = MediumDuration;
                    if (RatePresetSelected != null)
                    {
                        RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                    }
                }
                else if (i.Name == "ShortItem")
                {
                    Seconds = ShortDuration;
                    if (RatePresetSelected != null)
                    {
                        RatePresetSelected(this, new RatePresetChangedEventArgs("fast"));
                    }
                }
                else if (i.Name == "CutItem")
                {
                    Seconds = 0.0;
                    if (RatePresetSelected != null)
                    {
                        RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                    }
                }
            }
        }

        /// <summary>
        /// Makes OnLoaded do its work once per instance, so a later repeated call leaves the labels
        /// to the property callbacks.
        /// </summary>
        private bool m_initialized = false;
        private void OnLoaded(object sender, EventArgs e)
        {
            if (!m_initialized)
            {
                m_initialized = true;
                // Passes a default arguments object because OnPropertyChanged ignores its
                // arguments and reads every value from the control.
                OnPropertyChanged(this, new DependencyPropertyChangedEventArgs());
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Long, medium and short pick the matching
        /// duration, and cut or zero set 0 whether or not HasCut is true. Any other string changes
        /// nothing and raises no event, and a null string throws on the ToLower call.
        /// </summary>
        public void SetRate(string newRate)
        {
            if (newRate.ToLower() == "long")
            {
                Seconds = LongDuration;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("long"));
                }
            }
            else if (newRate.ToLower()== "medium")
            {
                Seconds = MediumDuration;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if (newRate.ToLower() == "short")
            {
                Seconds = ShortDuration;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("short"));
                }
            }
            else if (newRate.ToLower() == "cut" || newRate.ToLower() == "zero")
            {
                Seconds = 0.0;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                }
            }
        }

        /// <summary>
        /// Steps long to medium to short, then to cut only when HasCut is true, and otherwise back
        /// to long. Matching uses exact double equality, so a Seconds value from the slider that
        /// equals no preset, and the 0 of cut, both fall to the last branch and jump to long. With
        /// the defaults 2.0, 1.0 and 0.5, Seconds 1.0 becomes 0.5, and with HasCut false, 0.5
        /// becomes 2.0.
        /// </summary>
        public void NextPresetSpeed()
        {
            if (Seconds == LongDuration)
            {
                Seconds = MediumDuration;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("medium"));
                }
            }
            else if (Seconds == MediumDuration)
            {
                Seconds = ShortDuration;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("short"));
                }
            }
            else if (Seconds == ShortDuration && HasCut)
            {
                Seconds = 0.0;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("cut"));
                }
            }
            else
            {
                Seconds = LongDuration;
                if (RatePresetSelected != null)
                {
                    RatePresetSelected(this, new RatePresetChangedEventArgs("long"));
                }
            }
        }

        private static void OnOptionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads all four option flags from the control rather than from the event arguments,
            // so the result is the same whichever flag triggered the call.
            DurationComboControl c = sender as DurationComboControl;
            if (c != null)
            {
                c.CutItem.Visibility = c.HasCut ? Visibility.Visible : Visibility.Collapsed;
                // For example, HasPingPong true with the other two false still enables the
                // separator.
                c.EnableSeparator = c.HasReverse || c.HasPingPong || c.HasAutoPlay;

                if (c.HasCut)
                {
                    Dictionary<double, string> displayOverrides = new Dictionary<double, string>();
                    displayOverrides.Add(0.0, "CUT");
                    c.HeaderTransitionSpeedSlider.TimeCodeOverrides = displayOverrides;
                }
                else
                {
                    // An empty dictionary removes the CUT text, so a zero time on the slider shows
                    // as an ordinary time code again.
                    c.HeaderTransitionSpeedSlider.TimeCodeOverrides = new Dictionary<double, string>();
                }

            }
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Rebuilds all three preset labels whichever property changed. Each duration is scaled
            // by DisplayMultiplier, converted to a time code at FrameRate, shortened by
            // TrimTimeString according to Maximum, and stripped of the leading spaces that
            // trimming leaves.
            DurationComboControl c = sender as DurationComboControl;
            if (c != null)
            {
                double multiplier = c.DisplayMultiplier;
                double frameRate = c.FrameRate;
                c.LongText = TrimTimeString(c.Maximum, Framework.UI.TimeCodeUtilities.ConvertSecondsToString(c.LongDuration * multiplier, frameRate)).TrimStart(' ');
                c.MediumText = TrimTimeString(c.Maximum, Framework.UI.TimeCodeUtilities.ConvertSecondsToString(c.MediumDuration * multiplier, frameRate)).TrimStart(' ');
                c.ShortText = TrimTimeString(c.Maximum, Framework.UI.TimeCodeUtilities.ConvertSecondsToString(c.ShortDuration * multiplier, frameRate)).TrimStart(' ');
            }
        }

        /// <summary>
        /// Blanks leading digits of a time code to suit the slider range. It blanks four digits
        /// when Maximum is above 0 and below 60, two when Maximum is from 60 up to below 3600, and
        /// none otherwise, including a Maximum of 0 or less. Blanked characters become spaces
        /// rather than being removed, so the caller trims them.
        /// </summary>
        static private string TrimTimeString(double maxValue, string timecodeString)
        {
            StringBuilder sb = new StringBuilder(timecodeString);

            int zeroCount = 0;
            if (maxValue < 60 && maxValue > 0)
            {
                zeroCount = 4;
            }
            else if (maxValue < 3600 && maxValue > 0)
            {
                zeroCount = 2;
            }
            // For an input such as 00:01:02.15 with a Maximum of 30, one pass blanks 0, 0, the
            // colon, 0 and 1, then the colon after them, leaving six spaces before 02.15. The
            // outer loop runs again only if some character other than a digit, space, colon or
            // period stops the blanking before enough digits are removed.
            while (zeroCount > 0)
            {
                int i = 0;
                char c = sb[i];
                // The string must contain a digit, and a character must follow the last digit
                // blanked; otherwise the index runs past the end and the StringBuilder indexer
                // throws.
                while (c < '0' || c > '9') // skips everything non-numeric
                {
                    i++;
                    c = sb[i];
                }
                while ((c == ':' || c == ' ' || c == '.' || (c >= '0' && c <= '9')) && zeroCount > 0) // blank out leading digits and separators until enough digits are removed
                {
                    sb[i] = ' ';
                    if (c >= '0' && c <= '9')
                    {
                        zeroCount--;
                    }
                    i++;
                    c = sb[i];
                }
                if (c == ':' || c == '.') // blank out a separator left in front of the remaining digits
                {
                    sb[i] = ' ';
                }
            }

            return sb.ToString();

        }
    }
}
