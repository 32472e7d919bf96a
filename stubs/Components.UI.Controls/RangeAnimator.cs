// Stand-in for Components.UI.Controls' RangeAnimator: the product's shared WPF controls are not here.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A slider that tells when the user has finished moving it (thumb released, or a click or
    /// key on the track).
    /// </summary>
    public class RangeAnimator : Slider
    {
        public event EventHandler ValueChangeFinished;

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            ValueChangeFinished?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            ValueChangeFinished?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            ValueChangeFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
