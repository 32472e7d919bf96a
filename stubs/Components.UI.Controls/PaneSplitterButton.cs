// Stand-in for the product's styled pane splitter button (the switcher window's M/E and media pane handles): the product's shared WPF controls are not here.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    /// <summary>
    /// A grid splitter that tells when a drag starts and ends; StopDragging ends a drag in
    /// progress.
    /// </summary>
    public class PaneSplitterButton : GridSplitter
    {
        public event EventHandler StartedDragging;

        public event EventHandler FinishedDragging;

        public PaneSplitterButton()
        {
            DragStarted += (sender, e) => StartedDragging?.Invoke(this, EventArgs.Empty);
            DragCompleted += (sender, e) => FinishedDragging?.Invoke(this, EventArgs.Empty);
        }

        public void StopDragging()
        {
            CancelDrag();
        }
    }
}
