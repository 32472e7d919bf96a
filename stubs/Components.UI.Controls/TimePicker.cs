// Components.UI.Controls' TimePicker, the product's own control, written from its callers.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A time of day that the user types as hh:mm:ss (PART_TextBox, taken on Enter or when the box
    /// loses the focus; text that is no time puts the shown one back). TimeChanged is raised whenever
    /// the time changes, TimeSetByUser when the user entered it.
    /// </summary>
    public class TimePicker : Control
    {
        static TimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata(typeof(TimePicker)));
        }

        private TextBox m_TextBox;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(TimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) =>
                {
                    ((TimePicker)d).ShowTime();
                    ((TimePicker)d).TimeChanged?.Invoke(d, EventArgs.Empty);
                }));

        /// <summary>Raised whenever the time changes.</summary>
        public event EventHandler TimeChanged;

        /// <summary>Raised when the user has entered a time.</summary>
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

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_TextBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (m_TextBox != null)
            {
                m_TextBox.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter || e.Key == Key.Return)
                    {
                        TakeText();
                        e.Handled = true;
                    }
                };
                m_TextBox.LostKeyboardFocus += (s, e) => TakeText();
            }
            ShowTime();
        }

        private void ShowTime()
        {
            if (m_TextBox != null)
                m_TextBox.Text = Value.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
        }

        private void TakeText()
        {
            if (!TimeSpan.TryParse(m_TextBox.Text, CultureInfo.InvariantCulture, out TimeSpan typed))
            {
                ShowTime();
                return;
            }
            SetCurrentValue(ValueProperty, typed);
            ShowTime();
            TimeSetByUser?.Invoke(this, EventArgs.Empty);
        }
    }
}
