// Stand-in for Components.UI.Controls' RangeAnimator: the product's shared WPF controls are not here.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A slider that tells when the user has finished moving it (thumb released, or a click or
    /// key on the track); a double click puts its default value back.
    /// </summary>
    public class RangeAnimator : Slider
    {
        public event EventHandler FinishedEditing;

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

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Value = DefaultValue;
            FinishedEditing?.Invoke(this, EventArgs.Empty);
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
}
