// Framework.UI's PopupDragger, the product's own control, written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Framework.UI
{
    /// <summary>
    /// The strip of a popup that moves it: it takes the mouse over its whole area (a transparent
    /// background), and while the left button is held after a press on it, the popup it sits in
    /// follows the mouse.
    /// </summary>
    public class PopupDragger : Control
    {
        private Popup m_Popup;
        private Point m_GrabPoint;

        static PopupDragger()
        {
            BackgroundProperty.OverrideMetadata(typeof(PopupDragger), new FrameworkPropertyMetadata(Brushes.Transparent));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DependencyObject d = this;
            while (d != null && !(d is Popup))
                d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null);
            m_Popup = d as Popup;
            if (m_Popup == null)
                return;
            m_GrabPoint = e.GetPosition(this);
            e.Handled = CaptureMouse();
        }

        /// <summary>
        /// Moves the popup by how far the mouse is from the point grabbed, which puts that point
        /// back under the mouse.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsMouseCaptured || m_Popup == null)
                return;
            Vector delta = e.GetPosition(this) - m_GrabPoint;
            m_Popup.HorizontalOffset += delta.X;
            m_Popup.VerticalOffset += delta.Y;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }
    }
}
