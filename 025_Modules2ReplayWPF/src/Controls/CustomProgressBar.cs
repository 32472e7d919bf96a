/*
 * Progress bar that sets the width of its template's PART_Indicator itself on each value change,
 * reading the value as a fraction of the bar.
 */
using System.Windows;
using System.Windows.Controls;

namespace Modules2.Replay.WPF.Controls
{
    public class CustomProgressBar : ProgressBar
    {
        private FrameworkElement indicator;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            indicator = GetTemplateChild("PART_Indicator") as FrameworkElement;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (indicator != null)
            {
                // A value of 0.5 on a bar 200 pixels wide gives an indicator 100 pixels wide.
                indicator.Width = (int)(newValue * ActualWidth);
                UpdateLayout();
            }
        }
    }
}
