/*
 * Turns updates from the shared master timecode into display state for a WPF element. On each
 * TimecodeChanged event it picks the timecode brush from the genlock and lock flags, reads the
 * current time of day and the start and end milestones, and works out a signed offset and a label
 * for the milestone to show. The same handler then pushes formatted date and time keys to an
 * optional data link, at most once per change of the master's seconds. It also raises
 * PropertyChanged for the bound text no more often than about 15 times a second. The constructor
 * subscribes to the master, and the Loaded and Unloaded handlers keep that to a single handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Framework.UI.Video.DataLink;

namespace Framework.UI.Video
{
    public class TimeClient : FrameworkElement, INotifyPropertyChanged
    {
        // Timecode display possibilities
        const int PT_NONE = 0;
        /// <summary>
        /// PT_START and PT_END are separate bits, so OR-ing them in OnTimecodeChanged yields
        /// PT_BOTH (3) when both milestones are present.
        /// </summary>
        const int PT_START = 1;
        const int PT_END = 2;
        const int PT_BOTH = 3;

        // TimerDelta use
        const int USE_NONE = 0;
        const int USE_START = 1;
        const int USE_END = 2;

        // Maximum rate at which the GUI will update to display timer values.  It doesn't matter that data
        // comes in faster, this limit is a performance optimization.  Concievably, this should be lowered for more
        // complex and expensive screens.
        const int DisplayUpdateHz = 15;

        private bool _IsGenlockFrameLocked = false;
        private DataLinkStateData _DataLinkState = null;

        /// <summary>
        /// When true, OnTimecodeChanged paints the timecode with the genlock brush whatever the
        /// master's lock state is.
        /// </summary>
        public bool IsGenlockFrameLocked
        {
            get => _IsGenlockFrameLocked;
            set => _IsGenlockFrameLocked = value;
        }

        /// <summary>
        /// Null turns off data-link publishing; UpdateDataLink checks it on every event.
        /// </summary>
        public DataLinkStateData DataLinkState { get => _DataLinkState; set => _DataLinkState = value; }

        ////////////////
        // properties //
        ////////////////

        public System.Windows.Media.Brush TimecodeColor
        {
            // Backed by ColorProperty, so it reads as the white default until the first timecode
            // event sets a brush.
            get => (System.Windows.Media.Brush)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public TimeSpan CurrentTS => TimeSpan.FromTicks(m_curr);
        public TimeSpan MilestoneTS => TimeSpan.FromTicks(m_show);
        /// <summary>
        /// TimeDelta1 wraps the offset into roughly ±12 hours; TimeSpan.MinValue signals that no
        /// start milestone is set.
        /// </summary>
        public TimeSpan FromStartTS => m_start > Int64.MinValue ? TimeSpan.FromTicks(TimeDelta1(m_start)) : TimeSpan.MinValue;
        public TimeSpan FromEndTS => m_end > Int64.MinValue ? TimeSpan.FromTicks(TimeDelta1(m_end)) : TimeSpan.MinValue;
        public string TimeUntilNextMilestoneString 
        { 
            get
            {
                // Blank when no milestone exists. Otherwise the prefix is a space while m_show is
                // negative (milestone still ahead) and '+' once it has passed, followed by the
                // magnitude as hh:mm:ss; e.g. an m_show of -90 minutes gives " 01:30:00".
                if (m_label == PT_NONE) return "";
                TimeSpan showTS = TimeSpan.FromTicks(Math.Abs(m_show));
                string thing = (m_show < 0) ? " " : "+";
                return String.Format("{0}{1:00}:{2:00}:{3:00}", thing, showTS.Hours, showTS.Minutes, showTS.Seconds);
            }
        }

        public string IndicatorLabel { 
            get
            {
                // Follows m_label as last set by DetermineTimecodeFormat and looks the text up as
                // a localized resource.
                if (m_label == PT_START)
                {
                    return Framework.UI.Localization.LocalizedString.GetStringResource("ProductionStart");
                }
                else if (m_label == PT_END)
                {
                    return Framework.UI.Localization.LocalizedString.GetStringResource("ProductionEnd");
                }
                else
                {
                    return "";
                }
            }
                
        }
        public string CurrentTimecode => m_master?.CurrentTimecode;        
        
        //////////////
        // privates //
        //////////////

        DateTime _LastTimeCodeUpdate = DateTime.MinValue;
        /// <summary>
        /// Shared master instance captured once at construction; every subscription and every value
        /// read goes through it.
        /// </summary>
        MasterTimecode m_master = MasterTimecode.CurrentMasterTimecode;
        /// <summary>
        /// The milestones and current time are ticks since midnight; Int64.MinValue means the value
        /// is not set.
        /// </summary>
        long m_start = Int64.MinValue;
        long m_end = Int64.MinValue;
        long m_curr = Int64.MinValue;
        /// <summary>
        /// Signed offset of the current time from the chosen milestone, or the raw current time
        /// when there is no milestone.
        /// </summary>
        long m_show = Int64.MinValue;
        /// <summary>
        /// 864,000,000,000 ticks, one day at 10,000,000 ticks per second; m_12hrs is half of that
        /// and is the wrap threshold in TimeDelta1.
        /// </summary>
        long m_24hrs = (long)24 * 60 * 60 * 10000000;
        long m_12hrs = (long)12 * 60 * 60 * 10000000;

        /// <summary>
        /// 61 can never equal a real second (0–59), and -1 can never equal a real minute, hour,
        /// day, month or year, so the first publish includes every key.
        /// </summary>
        int m_DatalinkLastSeconds = 61;
        int m_DatalinkLastMinute = -1;
        int m_DatalinkLastHour = -1;
        int m_DatalinkLastDay = -1;
        int m_DatalinkLastMonth = -1;
        int m_DatalinkLastYear = -1;

        ///////////////////
        // Initialization
        ///////////////////

        public TimeClient(string start_lbl, string end_lbl)
        {
            Init();
        }

        public TimeClient()
        {
            Init();
        }

        private void Init()
        {
            // In the designer the element gets no brushes and no subscription, so it keeps the
            // white default.
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null && DesignerProperties.GetIsInDesignMode(System.Windows.Application.Current.MainWindow))
                return;

            // FindResource throws when a key is not found in the resource lookup chain, so these
            // brush keys must be reachable from the element or the application.
            m_lockedBrush = this.FindResource("TimeLockedBrush") as System.Windows.Media.SolidColorBrush;
            m_unlockedBrush = this.FindResource("TimeUnlockedBrush") as System.Windows.Media.SolidColorBrush;
            m_genlockFrameLockedBrush = this.FindResource("GenlockFrameLockedBrush") as System.Windows.Media.SolidColorBrush;
            m_lockedBrush.Freeze();
            m_unlockedBrush.Freeze();

            // Any time a new time update happens, update timecode display

            m_master.TimecodeChanged += OnTimecodeChanged;
            // Removing before adding leaves exactly one subscription, both on first load after the
            // constructor subscribed and on any reload after Unloaded.
            Loaded += (s, e) =>
            {
                m_master.TimecodeChanged -= OnTimecodeChanged;
                m_master.TimecodeChanged += OnTimecodeChanged;
            };
            // Dropping the handler stops the shared master from updating an element that is no
            // longer loaded.
            Unloaded += (s, e) => m_master.TimecodeChanged -= OnTimecodeChanged;
        }

        private void OnTimecodeChanged(object sender, EventArgs e)
        {
            if (IsGenlockFrameLocked)
            {
                TimecodeColor = m_genlockFrameLockedBrush;
            }
            else
            {
                TimecodeColor = m_master.IsLocked ? m_lockedBrush : m_unlockedBrush;
            }

            // Only the time-of-day part is kept, so all milestone arithmetic happens within one
            // 24-hour cycle.
            m_curr = m_master.CurrentTimeData.TimeOfDay.Ticks;
            m_start = m_master.StartTime.Ticks;
            m_end = m_master.EndTime.Ticks;
            int ptFormat = PT_NONE;

            if (m_start > Int64.MinValue)
                ptFormat |= PT_START;
            if (m_end > Int64.MinValue)
                ptFormat |= PT_END;

            // Must run before UpdateDataLink and the notifications, which read m_label and m_show
            // through IndicatorLabel and TimeUntilNextMilestoneString.
            DetermineTimecodeFormat(ptFormat);


            // Called on every event; it limits itself to one publish per change of the master's
            // seconds value.
            UpdateDataLink();
            DateTime RightNow = DateTime.Now;
            // 1000 / 15 is integer division, so a batch goes out only when more than 66 ms have
            // passed since the last one. The MinValue start makes the first event always notify,
            // and between batches the values are still computed while only the binding refresh is
            // skipped.
            if (RightNow.Subtract(_LastTimeCodeUpdate).TotalMilliseconds > (1000 / DisplayUpdateHz))
            {
                NotifyPropertyChanged("IndicatorLabel");
                NotifyPropertyChanged("TimeUntilNextMilestoneString");
                NotifyPropertyChanged("CurrentTimecode");
                _LastTimeCodeUpdate = RightNow;
            }
        }

        private void UpdateDataLink()
        {
            // Data link will track current time, current date and time of next milestone
            int SecondsNow = m_master.CurrentTimeData.Second;
            // Keyed on the master clock's seconds value rather than on elapsed time, so any
            // change, including a jump, triggers a publish.
            if (DataLinkState != null && SecondsNow != m_DatalinkLastSeconds)
            {
                m_DatalinkLastSeconds = SecondsNow;
                DateTime RightNow = DateTime.Now;
                CultureInfo culture = CultureUtil.GetSystemCulture();

                // Prepare current values of most time keys.
                Dictionary<string, string> newKeyValues = new Dictionary<string, string>();
                // This key uses the installed UI culture's long time pattern, while the other keys
                // use the system culture from CultureUtil.
                newKeyValues.Add("Time", m_master.CurrentTimeData.ToString("T", System.Globalization.CultureInfo.InstalledUICulture));
                newKeyValues.Add("Time (filename)", m_master.CurrentTimeData.ToString("hhmmss tt", culture));
                // A lone custom specifier such as s needs the % prefix, or .NET would read it as a
                // standard format string.
                newKeyValues.Add("Seconds (short)", m_master.CurrentTimeData.ToString("%s", culture));
                newKeyValues.Add("Seconds (long)", m_master.CurrentTimeData.ToString("ss", culture));

                // Some time-related key values rarely change
                if (m_master.CurrentTimeData.Minute != m_DatalinkLastMinute)
                {
                    // Each nested level is checked only when the level above it changed, so
                    // minute, hour, date, month and year keys are sent only on the pass where that
                    // unit rolled over, plus all of them on the first publish.
                    m_DatalinkLastMinute = m_master.CurrentTimeData.Minute;
                    newKeyValues.Add("Minutes (short)", m_master.CurrentTimeData.ToString("%m", culture));
                    newKeyValues.Add("Minutes (long)", m_master.CurrentTimeData.ToString("mm", culture));

                    if (m_master.CurrentTimeData.Hour != m_DatalinkLastHour)
                    {
                        m_DatalinkLastHour = m_master.CurrentTimeData.Hour;
                        newKeyValues.Add("Hours (short)", m_master.CurrentTimeData.ToString("%h", culture));
                        newKeyValues.Add("Hours (long)", m_master.CurrentTimeData.ToString("hh", culture));
                        newKeyValues.Add("Hours (short, 24h)", m_master.CurrentTimeData.ToString("%H", culture));
                        newKeyValues.Add("Hours (long, 24h)", m_master.CurrentTimeData.ToString("HH", culture));
                        newKeyValues.Add("AM/PM (short)", m_master.CurrentTimeData.ToString("%t", culture));
                        newKeyValues.Add("AM/PM (long)", m_master.CurrentTimeData.ToString("tt", culture));

                        // Date stuff is quite static, no need to update it more than once a day.
                        if (RightNow.Date.Day != m_DatalinkLastDay)
                        {
                            // Date keys come from the system clock (DateTime.Now), not from the
                            // master time, and are reconsidered only when the master's hour
                            // changes; the comparison uses the day of the month alone.
                            m_DatalinkLastDay = RightNow.Date.Day;

                          newKeyValues.Add("Date", RightNow.ToString("MM/dd/yyyy", culture));
                            newKeyValues.Add("Date (filename)", RightNow.ToString("yyyy-MM-dd", culture));
                            newKeyValues.Add("Date (MM/DD/YY)", RightNow.ToString("MM/dd/yy", culture));
                            newKeyValues.Add("Date (MM/DD/YYYY)", RightNow.ToString("MM/dd/yyyy", culture));
                            newKeyValues.Add("Date (DD/MM/YY)", RightNow.ToString("dd/MM/yy", culture));
                            newKeyValues.Add("Date (DD/MM/YYYY)", RightNow.ToString("dd/MM/yyyy", culture));
                            // The pattern comes from the current culture, but month and day names
                            // are rendered with the system culture.
                            newKeyValues.Add("SystemDate", RightNow.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, culture));

                            newKeyValues.Add("Day (short, numeric)", RightNow.ToString("%d", culture));
                            newKeyValues.Add("Day (long, numeric)", RightNow.ToString("dd", culture));
                            newKeyValues.Add("Day (short)", RightNow.ToString("ddd", culture));
                            newKeyValues.Add("Day (long)", RightNow.ToString("dddd", culture));

                            // Month/Year changes rarely.
                            if (RightNow.Month != m_DatalinkLastMonth)
                            {
                                m_DatalinkLastMonth = RightNow.Month;

                                newKeyValues.Add("Month (short, numeric)", RightNow.ToString("%M", culture));
                                newKeyValues.Add("Month (long, numeric)", RightNow.ToString("MM", culture));
                                newKeyValues.Add("Month (short)", RightNow.ToString("MMM", culture));
                                newKeyValues.Add("Month (long)", RightNow.ToString("MMMM", culture));
                                newKeyValues.Add("DayMonth (short, long)", RightNow.ToString("d MMMM", culture));
                                newKeyValues.Add("MonthDay (long, short)", RightNow.ToString("MMMM d", culture));


                                if (RightNow.Year != m_DatalinkLastYear)
                                {
                                    m_DatalinkLastYear = RightNow.Year;
                                    newKeyValues.Add("Year (short)", RightNow.ToString("yy", culture));
                                    newKeyValues.Add("Year (full)", RightNow.ToString("yyyy", culture));
                                }
                            }
                        }
                    }
                }

                // These must be updated more fequently.
                newKeyValues.Add("Next Event", IndicatorLabel);
                // The milestone keys are sent on every publish because the countdown changes each
                // second.
                newKeyValues.Add("Time Until Next Event", TimeUntilNextMilestoneString);

                // Receives only the keys built on this pass.
                DataLinkState.SetKeys(newKeyValues);
            }

        }

        ////////////
        // Events //
        ////////////
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                // Handlers run synchronously on the thread that raised TimecodeChanged, because
                // this is called from that handler.
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Registered under the name TimecodeColor, which the TimecodeColor wrapper property uses;
        /// the white default brush is shared by every instance that has no value set.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = 
            DependencyProperty.Register("TimecodeColor", typeof(Brush), typeof(TimeClient),
            new UIPropertyMetadata(new SolidColorBrush(Colors.White)));

        System.Windows.Media.SolidColorBrush m_unlockedBrush;
        System.Windows.Media.SolidColorBrush m_lockedBrush;
        System.Windows.Media.SolidColorBrush m_genlockFrameLockedBrush;

        /// <summary>
        /// Returns m_curr minus the milestone, wrapped so that a milestone across midnight reads as
        /// near rather than almost a day away. E.g. a current time of 23:00 and a milestone of
        /// 01:00 give 22h; that is positive and exceeds 12h, so the result is 22h - 24h = -2h, two
        /// hours to go.
        /// </summary>
        Int64 TimeDelta1(Int64 Tp)
        {
            long td = m_curr - Tp;

            if (Math.Abs(td) < m_12hrs)
            {
                return td;
            }
            else if (td < 0)
            {
                return m_24hrs + td;
            }
            return td - m_24hrs;
        }

        int m_label = PT_NONE;

        /// <summary>
        /// Used when start is at or after end, e.g. end 06:00, start 22:00, Thw 14:00. Before Thw
        /// it measures from end (03:00 gives -3h). Between Thw and start it counts to start (16:00
        /// gives -6h). After start it counts to tomorrow's end (23:00 gives 23h - 30h = -7h).
        /// </summary>
        Int64 TimeDeltaCase1(Int64 Thw)
        {
            if (m_curr < Thw)
            {
                m_label = PT_END;
                return m_curr - m_end;
            }
            if (m_curr < m_start)
            {
                m_label = PT_START;
                return m_curr - m_start;
            }
            m_label = PT_END;
            return m_curr - (m_end + m_24hrs);
        }

        /// <summary>
        /// Used when start is before end and the halfway point falls within the same day, e.g.
        /// start 02:00, end 10:00, Thw 18:00. 01:00 gives START -1h, 12:00 gives END +2h, and 20:00
        /// counts to tomorrow's start, 20h - 26h = -6h.
        /// </summary>
        Int64 TimeDeltaCase2(Int64 Thw)
        {
            if (m_curr < m_start)
            {
                m_label = PT_START;
                return m_curr - m_start;
            }
            if (m_curr < Thw)
            {
                m_label = PT_END;
                return m_curr - m_end;
            }
            m_label = PT_START;
            return m_curr - (m_start + m_24hrs);
        }

        /// <summary>
        /// Used when the halfway point after end wraps past midnight, with Thw already brought
        /// below 24h, e.g. start 08:00, end 18:00, Thw 01:00. 00:30 reads as time since yesterday's
        /// end, 0.5h + 24h - 18h = +6.5h; 05:00 gives START -3h; 12:00 gives END -6h.
        /// </summary>
        Int64 TimeDeltaCase3(Int64 Thw)
        {
            if (m_curr < Thw)
            {
                m_label = PT_END;
                return m_curr + m_24hrs- m_end;
            }
            if (m_curr < m_start)
            {
                m_label = PT_START;
                return m_curr - m_start;
            }
            m_label = PT_END;
            return m_curr - m_end;
        }

        // Do everything necessary to determine timecode format, next milestone, etc.
        //
        void DetermineTimecodeFormat(int ptFormat)
        {
            if (ptFormat == PT_NONE)
            {
                // The label stays PT_NONE, so the countdown string is blank even though m_show
                // holds the current time.
                m_show = m_curr;
                m_label = PT_NONE;
            }
            else if (ptFormat == PT_START)
            {
                m_show = TimeDelta1(m_start);
                m_label = PT_START;
            }
            else if (ptFormat == PT_END)
            {
                m_show = TimeDelta1(m_end);
                m_label = PT_END;
            }
            else
            {
                Int64 hw, delta;
                if (m_end >= m_start)
                {
                    // hw is halfway through the gap from end round to the next start, and the
                    // shown milestone switches from end to start there. With end >= start the gap
                    // crosses midnight: start 08:00 and end 18:00 give (24h - 10h) / 2 = 7h, so hw
                    // = 25h.
                    delta = (m_24hrs - (m_end - m_start)) / 2;
                }
                else
                {
                    // Here the gap lies within the day: end 06:00 and start 22:00 give 8h, so hw =
                    // 14:00.
                    delta = (m_start - m_end) / 2;
                }
                hw = m_end + delta;

                // Equal start and end take the else branch, going to Case1 with hw 12 hours after
                // end.
                if (m_start < m_end)
                {
                    // An hw past 24h is brought back into the day before Case3.
                    if (hw > m_24hrs)
                    {
                        hw -= m_24hrs;
                        m_show = TimeDeltaCase3(hw);
                        return;
                    }
                    m_show = TimeDeltaCase2(hw);
                }
                else
                {
                    m_show = TimeDeltaCase1(hw);
                }
            }
        }
    }
}
