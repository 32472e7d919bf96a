// Stand-in for Components.UI.Controls' TimeCodeDisplay: the product's shared WPF controls are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A time code field.
    /// </summary>
    public class TimeCodeDisplay : Control
    {
        public static readonly DependencyProperty TimecodeProperty =
            DependencyProperty.Register(nameof(Timecode), typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(nameof(Duration), typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(0.0));

        /// <summary>
        /// The time shown, in seconds.
        /// </summary>
        public double Timecode
        {
            get { return (double)GetValue(TimecodeProperty); }
            set { SetValue(TimecodeProperty, value); }
        }

        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
    }
}
