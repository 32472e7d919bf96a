/*
 * A user control for picking an optional start time and end time, each with an AM/PM radio pair
 * kept in step with its time control. The times are exposed as digit-only strings of at most six
 * characters, or as null when the matching Use checkbox is off. Every handler returns early until
 * m_Loaded is set, and OnLoaded then aligns the radios once. The AM/PM radios are hidden when the
 * current culture has no PM designator.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace XD300_Launcher
{
    /// <summary>
    /// Interaction logic for TimecodeConfig.xaml
    /// </summary>
    public partial class TimecodeConfig : UserControl
    {
        public TimecodeConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set once in OnLoaded. The change and radio handlers do nothing until it is set, so
        /// events raised during initialization do not move the times.
        /// </summary>
        private bool m_Loaded;

        public bool IsStartAM
        {
            // A time counts as AM when it is before 12:00. For example, 11:59 is AM and 12:00 is
            // PM.
            get { return this.StartTime.Time < TimeSpan.FromHours(12); }
        }

        public bool IsEndAM
        {
            get { return this.EndTime.Time < TimeSpan.FromHours(12); }
        }

        public bool IsTimeCodeOffsetBy12
        {
            get { return AdvanceCheckbox.IsChecked.Value; }
        }

        public string StartTimeXMLReady
        {
            get
            {
                // Unchecked means no start time, so null is returned and not an empty string.
                if (!UseStartCheckbox.IsChecked.Value) return null;
                var time = Framework.UI.TimeUtilities.ConvertTimeSpanToString(StartTime.Time);
                var sb = new StringBuilder();
                // Keeps only digits and stops at six. For example, a formatted value such as
                // 13:05:30 would give 130530. A value with fewer digits yields a shorter string.
                foreach (var ch in time)
                {
                    if (Char.IsDigit(ch)) sb.Append(ch);
                    if (sb.Length == 6) break;
                }
                return sb.ToString();
            }
        }

        public string EndTimeXMLReady
        {
            get
            {
                // Same digit extraction as StartTimeXMLReady, applied to the end time.
                if (!UseEndCheckbox.IsChecked.Value) return null;
                var time = Framework.UI.TimeUtilities.ConvertTimeSpanToString(EndTime.Time);
                var sb = new StringBuilder();
                foreach (var ch in time)
                {
                    if (Char.IsDigit(ch)) sb.Append(ch);
                    if (sb.Length == 6) break;
                }
                return sb.ToString();
            }
        }

        public void SetFrameRate(double frameRate)
        {
            // Writes to the shared current master timecode, so anything else reading that object
            // sees the new rate.
            Framework.UI.Video.MasterTimecode.CurrentMasterTimecode.Framerate = frameRate;
        }

        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // The flag must be set before the two calls below, or they would return immediately
            // and the radios would not be synced.
            m_Loaded = true;
            this.StartTimeChanged(sender, EventArgs.Empty);
            this.EndTimeChanged(sender, EventArgs.Empty);
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;

            if (
                ci != null && 
                ci.DateTimeFormat != null && 
                string.IsNullOrEmpty(ci.DateTimeFormat.PMDesignator))
            {
                // if we are in a language without morning/afternoon
                // hide the am/pm choices.
                StartAM.Visibility = Visibility.Hidden;
                StartPM.Visibility = Visibility.Hidden;
                EndAM.Visibility = Visibility.Hidden;
                EndPM.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Checks the radio that matches the current start time; OnLoaded also calls it directly.
        /// </summary>
        private void StartTimeChanged(Object sender, EventArgs e)
        {
            if (!m_Loaded) return;

            if (this.IsStartAM)
            {
                StartAM.IsChecked = true;
                StartPM.IsChecked = false;
            }
            else
            {
                StartAM.IsChecked = false;
                StartPM.IsChecked = true;
            }
        }

        private void EndTimeChanged(Object sender, EventArgs e)
        {
            if (!m_Loaded) return;
            if (this.IsEndAM)
            {
                EndAM.IsChecked = true;
                EndPM.IsChecked = false;
            }
            else
            {
                EndAM.IsChecked = false;
                EndPM.IsChecked = true;
            }
        }

        /// <summary>
        /// Editing the time ticks its Use checkbox, so the edited value is included in
        /// StartTimeXMLReady.
        /// </summary>
        private void StartTimeSetByUser(Object sender, EventArgs e)
        {
            if (!UseStartCheckbox.IsChecked.Value)
            {
                UseStartCheckbox.IsChecked = true;
            }
        }

        private void EndTimeSetByUser(Object sender, EventArgs e)
        {
            if (!UseEndCheckbox.IsChecked.Value)
            {
                UseEndCheckbox.IsChecked = true;
            }
        }

        private void AdvanceChecked(Object sender, RoutedEventArgs e)
        {
        }

        private void AdvanceUnchecked(Object sender, RoutedEventArgs e)
        {
        }

        private void StartAMChecked(Object sender, RoutedEventArgs e)
        {
            if (!m_Loaded) return;

            // Makes the checked radio unclickable and the other one clickable, so only a switch to
            // PM can be clicked.
            StartPM.IsHitTestVisible = true;
            StartPM.IsChecked = false;
            StartAM.IsHitTestVisible = false;

            if (!this.IsStartAM)
            {
                // Moves a PM time back into the morning. For example, 14:30 becomes 02:30, while a
                // time that is already AM is left unchanged.
                this.StartTime.Time = this.StartTime.Time.Subtract(TimeSpan.FromHours(12));
            }
        }

        /// <summary>
        /// Mirrors StartAMChecked for the end time.
        /// </summary>
        private void EndAMChecked(Object sender, RoutedEventArgs e)
        {
            if (!m_Loaded) return;
            EndPM.IsHitTestVisible = true;
            EndPM.IsChecked = false;
            EndAM.IsHitTestVisible = false;

            if (!this.IsEndAM)
            {
                this.EndTime.Time = this.EndTime.Time.Subtract(TimeSpan.FromHours(12));
            }
        }

        private void StartPMChecked(Object sender, RoutedEventArgs e)
        {
            if (!m_Loaded) return;
            StartAM.IsHitTestVisible = true;
            StartAM.IsChecked = false;
            StartPM.IsHitTestVisible = false;

            if (this.IsStartAM)
            {
                // Moves an AM time into the afternoon. For example, 09:15 becomes 21:15.
                this.StartTime.Time = this.StartTime.Time.Add(TimeSpan.FromHours(12));
            }
        }

        /// <summary>
        /// Mirrors StartPMChecked for the end time.
        /// </summary>
        private void EndPMChecked(Object sender, RoutedEventArgs e)
        {
            if (!m_Loaded) return;
            EndAM.IsHitTestVisible = true;
            EndAM.IsChecked = false;
            EndPM.IsHitTestVisible = false;

            if (this.IsEndAM)
            {
                this.EndTime.Time = this.EndTime.Time.Add(TimeSpan.FromHours(12));
            }
        }
    }
}
