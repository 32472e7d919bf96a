// Stand-in for Components.UI.Controls' TimePicker: the product's shared WPF controls are not here.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A time of day that the user sets; the stand-in is a plain control holding the value.
    /// </summary>
    public class TimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(TimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TimePicker)d).TimeChanged?.Invoke(d, EventArgs.Empty)));

        /// <summary>Raised whenever the time changes.</summary>
        public event EventHandler TimeChanged;

        /// <summary>Raised when the user enters a time; the stand-in has no editor, so never.</summary>
        public event EventHandler TimeSetByUser;

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>The time the picker shows: the same value as Value.</summary>
        public TimeSpan Time
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
