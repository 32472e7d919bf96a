using System;
using System.Windows;
using System.Windows.Input;
using Components.UI.LiveSetControls;

namespace Components.UI.Holoset
{
    /// <summary>
    /// Turns a mouse drag over a holoset preview into a new view. While a button is held the
    /// cursor is hidden and put back where the drag began after each move, so every move is
    /// measured from there: the left button pans (X) and tilts (Y, kept within ±90°) by the
    /// distance moved, the right button zooms in when moved up. Both steps follow the zoom as the
    /// mouse wheel's does: the pan gets finer and the zoom coarser the further in the view is.
    /// </summary>
    public static class HolosetPanAndZoomControl
    {
        /// <summary>
        /// Radians of pan or tilt for one pixel at zoom 0.
        /// </summary>
        public const double PanPerPixel = 0.005;

        /// <summary>
        /// Zoom for one pixel at zoom 0.
        /// </summary>
        public const double ZoomPerPixel = 0.001;

        /// <summary>
        /// Does nothing when no button is down, there is no preview or the cursor has not moved;
        /// otherwise changes offset or scale (never below minimumScale, 0 when null, nor above
        /// maximumScale when given) and calls applied.
        /// </summary>
        public static void DragDelta(MouseButton? mouseDown, System.Drawing.Point dragStart, HolosetPreview preview,
            ref Point offset, ref double scale, double? minimumScale, double? maximumScale, Action applied)
        {
            if (mouseDown == null || preview == null)
            {
                return;
            }

            System.Drawing.Point position = System.Windows.Forms.Cursor.Position;
            int dx = position.X - dragStart.X;
            int dy = position.Y - dragStart.Y;
            if (dx == 0 && dy == 0)
            {
                return;
            }
            System.Windows.Forms.Cursor.Position = dragStart;

            double zoomFactor = 1.0 + scale * 3;
            if (mouseDown == MouseButton.Left)
            {
                offset.X -= dx * PanPerPixel / zoomFactor;
                offset.Y = Math.Max(-Math.PI / 2, Math.Min(Math.PI / 2, offset.Y - dy * PanPerPixel / zoomFactor));
            }
            else
            {
                scale = Math.Max(minimumScale ?? 0, scale - dy * ZoomPerPixel * zoomFactor);
                if (maximumScale.HasValue)
                {
                    scale = Math.Min(maximumScale.Value, scale);
                }
            }

            applied?.Invoke();
        }
    }
}
