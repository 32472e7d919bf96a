// Replacement for Components.UI.Controls' MouseCaptureHandler, written from its callers: which element holds the mouse capture of the pane's t-bar.
using System.Windows;
using System.Windows.Input;

namespace Components.UI.Controls
{
    public static class MouseCaptureHandler
    {
        private static UIElement _capturedElement;

        /// <summary>The element that captured the mouse, while it still holds the capture.</summary>
        public static UIElement GetCapturedElement()
        {
            if (_capturedElement != null && !_capturedElement.IsMouseCaptured)
                _capturedElement = null;
            return _capturedElement;
        }

        /// <summary>Captures the mouse for the element; null releases the capture.</summary>
        public static void SetCapturedElement(UIElement element)
        {
            if (element == null)
            {
                _capturedElement?.ReleaseMouseCapture();
                _capturedElement = null;
                return;
            }
            if (element.CaptureMouse())
                _capturedElement = element;
        }
    }
}
