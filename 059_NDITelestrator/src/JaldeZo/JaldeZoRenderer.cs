using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;

namespace JaldeZo
{
    /// <summary>
    /// Dynamic renderer that draws normal ink itself but sends shape modes to the canvas preview.
    /// </summary>
    internal class JaldeZoRenderer : DynamicRenderer, NDI.ISendChild
    {
        private NDI.ISendHost _sendHost;
        JaldeZoCanvas _parentCanvas;
        Point mouseDownPoint;
        public JaldeZoRenderer(JaldeZoCanvas parent)
        {
            _parentCanvas = parent;
        }

        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            // Negative infinity marks "no down point yet" when the down event carries no points.
            // OnDraw then uses its first point instead.
            mouseDownPoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
            var points = rawStylusInput.GetStylusPoints();
            if (points.Count > 0)
            {
                mouseDownPoint = (Point)points[0];
            }
            base.OnStylusDown(rawStylusInput);
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            // The base move processing runs on the stylus thread, in order with down and up.
            base.OnStylusMove(rawStylusInput);
        }
        public void SetHost(NDI.ISendHost host)
        {
            _sendHost = host;
        }
        protected override void OnDraw(System.Windows.Media.DrawingContext drawingContext, System.Windows.Input.StylusPointCollection stylusPoints, System.Windows.Media.Geometry geometry, System.Windows.Media.Brush fillBrush)
        {
            if (_parentCanvas.JaldeZoTools == null)
            {
                return;
            }

            if (_parentCanvas.JaldeZoTools._toolMode == ToolModes.Draw)
            {
                base.OnDraw(drawingContext, stylusPoints, geometry, fillBrush);
            }
            else
            {
                // A shape needs a start and an end, so a single point draws nothing without a known start.
                if (stylusPoints.Count == 0 || (stylusPoints.Count < 2 && (double.IsNegativeInfinity(mouseDownPoint.X) || double.IsNegativeInfinity(mouseDownPoint.Y))))
                {
                    return;
                }

                if (double.IsNegativeInfinity(mouseDownPoint.X) || double.IsNegativeInfinity(mouseDownPoint.Y))
                {
                    mouseDownPoint = (Point)stylusPoints[0];
                }

                Point curMousePoint = (Point)stylusPoints[stylusPoints.Count - 1];
                _parentCanvas.PreviewDraw(mouseDownPoint, curMousePoint);
            }

            // Reached in normal mode and for shape previews, but not when tools are missing or a
            // shape has no start and end yet.
            if (_sendHost != null)
            {
                _sendHost.NeedRender();
            }
        }

    }
}
