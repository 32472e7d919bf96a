// Stand-in for Components.UI.Controls' RangeAnimator (the styled knob and slider): the product's shared WPF controls are not here.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A value within a range that the user drags, a plain slider: DeltaChanged while the value
    /// moves, FinishedEditing when the thumb is let go, RequestDefault on a double click.
    /// </summary>
    public class RangeAnimator : Slider
    {
        public event EventHandler DeltaChanged;

        public event EventHandler FinishedEditing;

        public event EventHandler RequestDefault;

        /// <summary>
        /// How far the value moves for a pixel of mouse travel; the plain slider keeps it only.
        /// </summary>
        public double MouseSensitivity { get; set; } = 1.0;

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            DeltaChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            RequestDefault?.Invoke(this, EventArgs.Empty);
        }
    }
}
