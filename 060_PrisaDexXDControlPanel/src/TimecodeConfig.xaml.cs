/*
 * Edits an optional start and end time, each with a use-checkbox and an AM/PM pair, and exposes
 * them as digit-only strings for XML output. The m_Loaded flag keeps the change handlers idle
 * until OnLoaded, which then syncs both AM/PM pairs from the current times. Checking AM or PM
 * shifts the time by 12 hours when needed and makes the checked button non-clickable, so each pair
 * acts like a radio group. Editing a time ticks its use-checkbox, and an unchecked use-checkbox
 * makes that time's XML string null.
 */
using Framework.UI;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Globalization;
using Components.UI.Controls;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Interaction logic for TimecodeConfig.xaml
    /// </summary>
    public partial class TimecodeConfig : UserControl
    {
        /// <summary>
        /// Stays false until OnLoaded; handlers fired before that, such as while
        /// InitializeComponent sets initial values, return at once.
        /// </summary>
        private bool m_Loaded = false;

        public TimecodeConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Noon itself counts as PM: 12:00 is not below 12 hours, while 11:59 counts as AM.
        /// </summary>
        public bool IsStartAM
        {
            get
            {
                return StartTime.Time < TimeSpan.FromHours(12);
            }
        }

        public bool IsEndAM
        {
            get
            {
                return EndTime.Time < TimeSpan.FromHours(12);
            }
        }
        public bool IsTimeCodeOffsetBy12
        {
            // Nullable .Value throws if the checkbox is indeterminate, so this checkbox and the
            // use-checkboxes must stay two-state.
            get{ return AdvanceCheckbox.IsChecked.Value;}
        }

        /// <summary>
        /// Returns null when the start time is unused; otherwise it keeps the first six digit
        /// characters of the formatted time and drops separators. For example, a string of 14:30:00
        /// gives 143000, and fewer than six digits yield a shorter result.
        /// </summary>
        public string StartTimeXMLReady
        {
            get
            {
                if (!UseStartCheckbox.IsChecked.Value)
                    return null;
                
                string startTime = TimeUtilities.ConvertTimeSpanToString(StartTime.Time);

                StringBuilder sb = new StringBuilder();
                
                foreach (char c in startTime)
                {   
                    if (Char.IsDigit(c))
                        sb.Append(c);

                    if (sb.Length == 6)
                        break;
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Same digit extraction as StartTimeXMLReady, applied to the end time and its
        /// use-checkbox.
        /// </summary>
        public string EndTimeXMLReady
        {
            get
            {
                if (!UseEndCheckbox.IsChecked.Value)
                    return null;
                
                string endTime = TimeUtilities.ConvertTimeSpanToString(EndTime.Time);

                StringBuilder sb = new StringBuilder();
                
                foreach (char c in endTime)
                {   
                    if (Char.IsDigit(c))
                        sb.Append(c);

                    if (sb.Length == 6)
                        break;
                }

                return sb.ToString();
            }
        }

        public void SetFrameRate(double frameRate)
        {
        }

        #region Event Handling

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_Loaded = true;

            // Syncs the AM/PM buttons with times set before loading, which the m_Loaded guard kept
            // these handlers from doing.
            StartTimeChanged(sender, EventArgs.Empty);
            EndTimeChanged(sender, EventArgs.Empty);

            // Check if the CultureInfo has a PMDesignator, if it doesn't then disable AM/PM clickies
            // because XD time is in 24hr format.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Hidden rather than Collapsed keeps the buttons' layout space.
            if ((culture != null) && (culture.DateTimeFormat != null) && (string.IsNullOrEmpty(culture.DateTimeFormat.PMDesignator)))
            {
                StartAM.Visibility = System.Windows.Visibility.Hidden;
                StartPM.Visibility = System.Windows.Visibility.Hidden;
                EndAM.Visibility = System.Windows.Visibility.Hidden;
                EndPM.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void StartTimeChanged(object sender, EventArgs e)
        {
            if (!m_Loaded)
                return;

            if (IsStartAM)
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

        private void EndTimeChanged(object sender, EventArgs e)
        {
            if (!m_Loaded)
                return;

            if (IsEndAM)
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
        /// Any user edit opts the start time in, so StartTimeXMLReady stops returning null.
        /// </summary>
        private void StartTimeSetByUser(object sender, EventArgs e)
        {
            if (!UseStartCheckbox.IsChecked.Value)
                UseStartCheckbox.IsChecked = true;
        }

        private void EndTimeSetByUser(object sender, EventArgs e)
        {
            if (!UseEndCheckbox.IsChecked.Value)
                UseEndCheckbox.IsChecked = true;
        }

        private void AdvanceChecked(object sender, RoutedEventArgs e)
        {
        }

        private void AdvanceUnchecked(object sender, RoutedEventArgs e)
        {
        }


        private void StartAMChecked(object sender, RoutedEventArgs e)
        {
            if (!m_Loaded)
                return;

            // The other button is re-enabled and unchecked, and the just-checked one stops taking
            // clicks, so it can only be cleared by checking its partner.
            StartPM.IsHitTestVisible = true;
            StartPM.IsChecked = false;
            StartAM.IsHitTestVisible = false;


            // For example, 14:30 becomes 02:30; a time already before noon is left as is.
            if(!IsStartAM)
                StartTime.Time = StartTime.Time.Subtract(TimeSpan.FromHours(12));
        }

        /// <summary>
        /// Mirrors StartAMChecked for the end time's pair.
        /// </summary>
        private void EndAMChecked(object sender, RoutedEventArgs e)
        {
            if (!m_Loaded)
                return;

            EndPM.IsHitTestVisible = true;
            EndPM.IsChecked = false;
            EndAM.IsHitTestVisible = false;

            if (!IsEndAM)
                EndTime.Time = EndTime.Time.Subtract(TimeSpan.FromHours(12));
        }

        private void StartPMChecked(object sender, RoutedEventArgs e)
        {
            if (!m_Loaded)
                return;

            StartAM.IsHitTestVisible = true;
            StartAM.IsChecked = false;
            StartPM.IsHitTestVisible = false;

            // For example, 09:15 becomes 21:15; a time at or past noon is left as is.
            if (IsStartAM)
                StartTime.Time = StartTime.Time.Add(TimeSpan.FromHours(12));
        }

        private void EndPMChecked(object sender, RoutedEventArgs e)
        {
            if (!m_Loaded)
                return;

            EndAM.IsHitTestVisible = true;
            EndAM.IsChecked = false;
            EndPM.IsHitTestVisible = false;

            if(IsEndAM)
                EndTime.Time = EndTime.Time.Add(TimeSpan.FromHours(12));
        }

        #endregion
    }
}
