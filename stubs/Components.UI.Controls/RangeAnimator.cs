// Stand-in for Components.UI.Controls' RangeAnimator (the styled knob and slider): the product's shared WPF controls are not here.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A slider that tells when its value moves (DeltaChanged) and when the user has finished moving
    /// it (thumb released, or a click or key on the track); a double click puts its default value
    /// back and asks its owner for the default (RequestDefault).
    /// </summary>
    public class RangeAnimator : Slider
    {
        public event EventHandler DeltaChanged;

        public event EventHandler FinishedEditing;

        public event EventHandler RequestDefault;

        /// <summary>
        /// The value moved; the arguments carry the new value.
        /// </summary>
        public new event EventHandler<RangeAnimatorChangedEventArgs> ValueChanged;

        /// <summary>
        /// How far the value moves for a pixel of mouse travel; the plain slider keeps it only.
        /// </summary>
        public double MouseSensitivity { get; set; } = 1.0;

        /// <summary>
        /// The value a double click puts back.
        /// </summary>
        public double DefaultValue { get; private set; }

        /// <summary>
        /// Makes the value the one a double click puts back.
        /// </summary>
        public void ChangeDefault(double value)
        {
            DefaultValue = value;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            ValueChanged?.Invoke(this, new RangeAnimatorChangedEventArgs { NewValue = newValue });
            DeltaChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Value = DefaultValue;
            FinishedEditing?.Invoke(this, EventArgs.Empty);
            RequestDefault?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The arguments of a RangeAnimator's change (010's scope brightness handler takes them).
    /// </summary>
    public class RangeAnimatorChangedEventArgs : EventArgs
    {
        /// <summary>The slider's new value.</summary>
        public double NewValue { get; set; }
    }
}
