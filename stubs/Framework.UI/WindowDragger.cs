// Framework.UI's WindowDragger, the product's own control, written from its callers.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Framework.UI
{
    /// <summary>
    /// The strip of a borderless window's title bar that moves the window: it takes the mouse over
    /// its whole area (a transparent background), and a left-button press drags its window.
    /// </summary>
    public class WindowDragger : Control
    {
        static WindowDragger()
        {
            BackgroundProperty.OverrideMetadata(typeof(WindowDragger), new FrameworkPropertyMetadata(Brushes.Transparent));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Window window = Window.GetWindow(this);
            if (window == null || e.ButtonState != MouseButtonState.Pressed)
                return;
            e.Handled = true;
            window.DragMove();
        }

        /// <summary>
        /// Redraws a window, or the given rectangle or region of it (user32's RedrawWindow, with
        /// its RDW_ flags; Windows only).
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);
    }
}
