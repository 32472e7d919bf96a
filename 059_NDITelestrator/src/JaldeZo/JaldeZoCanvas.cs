/*
 * Extends the WPF InkCanvas into a drawing surface. When tools are set, each finished stroke is
 * stored with the tool mode, fill and shadow that were current, and a live outline is shown while
 * a shape tool is dragged. Its dynamic renderer records the pointer-down point and, in shape
 * modes, calls PreviewDraw with that point and the latest point instead of drawing raw ink;
 * releasing the stylus, mouse or touch hides every outline. Once a send host is attached through
 * SetHost, rendering, layout updates and renderer draws call NeedRender on it. Static helpers run
 * an action on the application dispatcher from any thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Threading;

namespace JaldeZo
{
    public class JaldeZoCanvas : InkCanvas, NDI.ISendChild
    {
        /// <summary>
        /// Null until SetHost is called; every NeedRender call below checks it first, so the canvas
        /// works with no host attached.
        /// </summary>
        private NDI.ISendHost _sendHost;
        [System.Diagnostics.DebuggerStepThrough]
        public static void InvokeIfNecessary(Action action)
        {
            // With no running application, or with its dispatcher shutting down, the action is
            // dropped silently rather than queued on a dispatcher that will not run it.
            if (Application.Current == null || Application.Current.Dispatcher.HasShutdownStarted)
                return;
            // On the UI thread the action runs inline, because a synchronous Invoke from the
            // dispatcher's own thread would only add overhead.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                try {
                    // Blocks the calling thread until the UI thread has run the action. A
                    // TaskCanceledException from an aborted call is ignored, so the caller returns
                    // as if the action had been skipped.
                    Application.Current.Dispatcher.Invoke(action);
                }
                catch( System.Threading.Tasks.TaskCanceledException)
                {
                }
            }
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static void BeginInvokeIfNecessary(Action action)
        {
            if (Application.Current == null || Application.Current.Dispatcher.HasShutdownStarted)
                return;
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                try
                {
                    // Queues the action and returns at once, so, unlike InvokeIfNecessary, the
                    // caller does not wait and gets no sign of when or whether the action ran.
                    Application.Current.Dispatcher.BeginInvoke(action);
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Supplies the tool mode, fill and shadow settings. While it is null, strokes are not
        /// replaced, PreviewDraw does nothing and the renderer draws nothing.
        /// </summary>
        public JaldeZoTools JaldeZoTools { get; set; }

        private Pen pen = new Pen();

        /// <summary>
        /// Holds the three preview shapes, which are created once and reused for every drag instead
        /// of being rebuilt on each move.
        /// </summary>
        private Canvas previewCanvas = new Canvas();
        private Ellipse previewEllipse = new Ellipse();
        private Rectangle previewRectangle = new Rectangle();
        /// <summary>
        /// Serves both the arrow and the line preview, since both are drawn as filled outlines
        /// through a point list.
        /// </summary>
        private Polygon previewArrow = new Polygon();

        public JaldeZoCanvas( )
        {
            // Everything starts hidden, so nothing shows until PreviewDraw places a shape.
            previewCanvas.Visibility = System.Windows.Visibility.Hidden;
            previewRectangle.Visibility = System.Windows.Visibility.Hidden;
            previewEllipse.Visibility = System.Windows.Visibility.Hidden;
            previewArrow.Visibility = System.Windows.Visibility.Hidden;

            previewCanvas.Children.Add(previewEllipse);
            previewCanvas.Children.Add(previewRectangle);
            previewCanvas.Children.Add(previewArrow);
            // Adding the preview canvas as a child of the ink canvas lays the outlines over the
            // ink.
            this.Children.Add(previewCanvas);

            // Swapping in the custom renderer is what lets shape modes show an outline instead of
            // freehand ink while the pointer moves.
            this.DynamicRenderer = new JaldeZoRenderer(this);
            // Stylus, mouse and touch releases all go to the same handler, which takes its event
            // argument as object so that one method fits all three delegate types.
            this.StylusUp += new StylusEventHandler(PointerUp);
            this.MouseUp += new MouseButtonEventHandler(PointerUp);
            this.TouchUp += new EventHandler<TouchEventArgs>(PointerUp);
            this.LayoutUpdated += new EventHandler(OnLayoutUpdated);
        }
        public void SetHost(NDI.ISendHost host)
        {
            _sendHost = host;
            // The host is handed on to the renderer as well. The cast relies on DynamicRenderer
            // still holding the JaldeZoRenderer set in the constructor; any other renderer there
            // would throw InvalidCastException.
            if (DynamicRenderer != null)
            {
                ((JaldeZoRenderer)DynamicRenderer).SetHost(host);
            }
        }
        private void PointerUp(object sender, object e)
        {
            // Hides the canvas and all three shapes, so whichever preview the last drag showed
            // disappears once the pointer is released.
            previewCanvas.Visibility = System.Windows.Visibility.Hidden;
            previewRectangle.Visibility = System.Windows.Visibility.Hidden;
            previewEllipse.Visibility = System.Windows.Visibility.Hidden;
            previewArrow.Visibility = System.Windows.Visibility.Hidden;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (_sendHost != null)
            {
                // Tells the host the canvas has repainted, so the host can pick up the new look.
                _sendHost.NeedRender();
            }
        }
        void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (_sendHost != null)
            {
                // Layout changes such as a resize alter the picture without a drag, so they also
                // ask the host to render.
                _sendHost.NeedRender();
            }
        }


        protected override void OnStrokeCollected(InkCanvasStrokeCollectedEventArgs e)
        {
            if (JaldeZoTools==null)
            {
                // Returns before calling the base method, so the plain stroke stays in Strokes and
                // the base method is never told about it.
                return;
            }
            // The collected stroke is swapped for a JaldeZoStroke that keeps the mode, fill and
            // shadow that were active when it was drawn. Later changes to the tools do not restyle
            // it.
            Strokes.Remove(e.Stroke);
            // The new stroke reuses the collected stroke's stylus points, so its geometry matches
            // what the user drew.
            var inkCanvasStroke = new JaldeZoStroke(e.Stroke.StylusPoints, JaldeZoTools.ToolMode, JaldeZoTools.FillShapes, JaldeZoTools.HasShadow);
            inkCanvasStroke.DrawingAttributes = e.Stroke.DrawingAttributes;
            Strokes.Add(inkCanvasStroke);
            // The base method receives the replacement, so anything handling the collected stroke
            // sees the JaldeZoStroke and not the removed original.
            base.OnStrokeCollected(new InkCanvasStrokeCollectedEventArgs(inkCanvasStroke));
        }

        /// <summary>
        /// Places the preview for the current shape tool. startPt is the pointer-down point and
        /// endPt is the current point. Draw (freehand) mode has no preview.
        /// </summary>
        public void PreviewDraw(Point startPt, Point endPt)
        {
            if (JaldeZoTools == null)
            {
                return;
            }
            // Freehand mode needs no outline, because the renderer draws raw ink itself in that
            // mode.
            if (JaldeZoTools._toolMode == ToolModes.Draw)
            {
                return;
            }

            // The renderer calls this from its OnDraw, which may run off the UI thread. The
            // element updates therefore go through InvokeIfNecessary, and the renderer waits until
            // the preview is placed.
            InvokeIfNecessary(() => {
                // The preview canvas is sized again on every call, so it follows the ink canvas's
                // current size.
                previewCanvas.Width = ActualWidth;
                previewCanvas.Height = ActualHeight;

                switch (JaldeZoTools._toolMode)
                {
                    case ToolModes.Circle:
                        Vector length = Point.Subtract(endPt, startPt) / 2;
                        length.X = Math.Abs(length.X);
                        length.Y = Math.Abs(length.Y);
                        var r = Math.Sqrt(Math.Pow(length.X, 2) + Math.Pow(length.Y, 2));
                        // For start (0,0) and end (6,8), the half vector is (3,4) and r is 5, so
                        // the bounds are 10 wide. The circle below is then 20 across, with its
                        // left edge at -10: a circle centred on the start whose radius is the drag
                        // distance.
                        Rect tmpEllipsBounds = new Rect(new Point(startPt.X - r, startPt.Y - r), new Point(startPt.X + r, startPt.Y + r));
                        previewEllipse.Width = tmpEllipsBounds.Width * 2;
                        previewEllipse.Height = tmpEllipsBounds.Width * 2;
                        Canvas.SetLeft(previewEllipse, startPt.X - tmpEllipsBounds.Width);
                        Canvas.SetTop(previewEllipse, startPt.Y - tmpEllipsBounds.Width);
                        previewEllipse.Stroke = new SolidColorBrush(DefaultDrawingAttributes.Color);
                        previewEllipse.StrokeThickness = DefaultDrawingAttributes.Width;
                        previewEllipse.Visibility = System.Windows.Visibility.Visible;
                        break;

                    case ToolModes.Ellipse:
                        Vector offset = Point.Subtract(startPt, endPt);
                        // Rect(Point, Vector) spans from the start to the start plus offset, so
                        // its width and height are the absolute differences. For start (10,10) and
                        // end (14,13), the ellipse is 8 by 6 with its corner at (6,7), centred on
                        // the start.
                        Rect tmpEllipseBounds = new Rect(startPt, offset);
                        previewEllipse.Width = tmpEllipseBounds.Width * 2;
                        previewEllipse.Height = tmpEllipseBounds.Height * 2;
                        Canvas.SetLeft(previewEllipse, startPt.X - tmpEllipseBounds.Width);
                        Canvas.SetTop(previewEllipse, startPt.Y - tmpEllipseBounds.Height);
                        previewEllipse.Stroke = new SolidColorBrush(DefaultDrawingAttributes.Color);
                        previewEllipse.StrokeThickness = DefaultDrawingAttributes.Width;
                        previewEllipse.Visibility = System.Windows.Visibility.Visible;
                        break;

                    case ToolModes.Square:
                        Vector offsetSquare = Point.Subtract(endPt, startPt);
                        offsetSquare.X = Math.Abs(offsetSquare.X);
                        offsetSquare.Y = Math.Abs(offsetSquare.Y);
                        // The larger absolute offset is used as the half side. For a drag of
                        // (3,-5), R is 5, giving a 10 by 10 square centred on the start.
                        var R = Math.Max(offsetSquare.X, offsetSquare.Y);
                        Rect tmpRectangleBounds = new Rect(new Point(startPt.X - R, startPt.Y - R), new Point(startPt.X + R, startPt.Y + R));
                        previewRectangle.Width = tmpRectangleBounds.Width;
                        previewRectangle.Height = tmpRectangleBounds.Height;
                        Canvas.SetLeft(previewRectangle, tmpRectangleBounds.Left);
                        Canvas.SetTop(previewRectangle, tmpRectangleBounds.Top);
                        previewRectangle.Stroke = new SolidColorBrush(DefaultDrawingAttributes.Color);
                        previewRectangle.StrokeThickness = DefaultDrawingAttributes.Width;
                        previewRectangle.Visibility = Visibility.Visible;
                        break;

                    case ToolModes.Rectangle:
                        // Rect normalises the two corners, so dragging up or left still gives a
                        // positive width and height.
                        Rect tmpRBounds = new Rect(startPt, endPt);
                        previewRectangle.Width = tmpRBounds.Width;
                        previewRectangle.Height = tmpRBounds.Height;
                        Canvas.SetLeft(previewRectangle, tmpRBounds.Left);
                        Canvas.SetTop(previewRectangle, tmpRBounds.Top);
                        previewRectangle.Stroke = new SolidColorBrush(DefaultDrawingAttributes.Color);
                        previewRectangle.StrokeThickness = DefaultDrawingAttributes.Width;
                        previewRectangle.Visibility = System.Windows.Visibility.Visible;
                        break;

                    case ToolModes.Arrow:
                        double wArrow = DefaultDrawingAttributes.Width;
                        double hArrow = wArrow;
                        // The arrowhead's length along the shaft is four pen widths. The shaft's
                        // half-thickness and the head's extra spread beyond it are each one width.
                        double wArrowHead = wArrow * 4;
                        PointCollection pointsArrow = new PointCollection();
                        LinearGradientBrush brushArrow = new LinearGradientBrush { StartPoint = startPt, EndPoint = endPt };
                        brushArrow.MappingMode = BrushMappingMode.Absolute;
                        var angleArrow = Math.Atan2(endPt.Y - startPt.Y, endPt.X - startPt.X);
                        var lengthArrow = Math.Sqrt(Math.Pow(endPt.X - startPt.X, 2) + Math.Pow(endPt.Y - startPt.Y, 2));
                        // Each corner is the start moved one width along the perpendicular (angle
                        // minus or plus a quarter turn). The coordinates are rounded to whole
                        // units.
                        Point LeftUp = new Point(startPt.X + Math.Round(wArrow * Math.Cos(angleArrow - Math.PI / 2)), startPt.Y + Math.Round(wArrow * Math.Sin(angleArrow - Math.PI / 2)));
                        Point LeftUpArrowPoint = new Point(LeftUp.X + Math.Round((lengthArrow - wArrowHead) * Math.Cos(angleArrow)), LeftUp.Y + Math.Round((lengthArrow - wArrowHead) * Math.Sin(angleArrow)));
                        Point LUArrowHead = new Point(LeftUpArrowPoint.X + Math.Round(hArrow * Math.Cos(angleArrow - Math.PI / 2)), LeftUpArrowPoint.Y + Math.Round(hArrow * Math.Sin(angleArrow - Math.PI / 2)));

                        Point RightDown = new Point(startPt.X + Math.Round(wArrow * Math.Cos(angleArrow + Math.PI / 2)), startPt.Y + Math.Round(wArrow * Math.Sin(angleArrow + Math.PI / 2)));
                        Point RightDownArrowPoint = new Point(RightDown.X + Math.Round((lengthArrow - wArrowHead) * Math.Cos(angleArrow)), RightDown.Y + Math.Round((lengthArrow - wArrowHead) * Math.Sin(angleArrow)));
                        Point RDArrowHead = new Point(RightDownArrowPoint.X + Math.Round(hArrow * Math.Cos(angleArrow + Math.PI / 2)), RightDownArrowPoint.Y + Math.Round(hArrow * Math.Sin(angleArrow + Math.PI / 2)));

                        // For start (0,0), end (100,0) and width 5, the polygon runs (0,0),
                        // (0,-5), (80,-5), (80,-10), (100,0), (80,10), (80,5), (0,5) and then
                        // closes back to the start.
                        pointsArrow.Add(startPt);
                        pointsArrow.Add(LeftUp);
                        pointsArrow.Add(LeftUpArrowPoint);
                        pointsArrow.Add(LUArrowHead);
                        pointsArrow.Add(endPt);
                        pointsArrow.Add(RDArrowHead);
                        pointsArrow.Add(RightDownArrowPoint);
                        pointsArrow.Add(RightDown);
                        previewArrow.Points = pointsArrow;
                        previewArrow.Stroke = new SolidColorBrush(DefaultDrawingAttributes.Color);
                        previewArrow.Visibility = Visibility.Visible;
                        break;

                    case ToolModes.Line:
                        double wLine = DefaultDrawingAttributes.Width;
                        PointCollection pointsLine = new PointCollection();
                        LinearGradientBrush brushLine = new LinearGradientBrush { StartPoint = startPt, EndPoint = endPt };
                        brushLine.MappingMode = BrushMappingMode.Absolute;
                        var angleLine = Math.Atan2(endPt.Y - startPt.Y, endPt.X - startPt.X);
                        var lengthLine = Math.Sqrt(Math.Pow(endPt.X - startPt.X, 2) + Math.Pow(endPt.Y - startPt.Y, 2));
                        // The line is a band one width to each side of the segment. For start
                        // (0,0), end (100,0) and width 5, the corners are (0,-5), (100,-5),
                        // (100,5) and (0,5), with the start as an extra vertex.
                        Point StartPointUp = new Point(startPt.X + Math.Round(wLine * Math.Cos(angleLine - Math.PI / 2)), startPt.Y + Math.Round(wLine * Math.Sin(angleLine - Math.PI / 2)));
                        Point EndPointUp = new Point(StartPointUp.X + Math.Round((lengthLine) * Math.Cos(angleLine)), StartPointUp.Y + Math.Round((lengthLine) * Math.Sin(angleLine)));
                        Point StartPointDown = new Point(startPt.X + Math.Round(wLine * Math.Cos(angleLine + Math.PI / 2)), startPt.Y + Math.Round(wLine * Math.Sin(angleLine + Math.PI / 2)));
                        Point EndPointDown = new Point(StartPointDown.X + Math.Round((lengthLine) * Math.Cos(angleLine)), StartPointDown.Y + Math.Round((lengthLine) * Math.Sin(angleLine)));
                        pointsLine.Add(startPt);
                        pointsLine.Add(StartPointUp);
                        pointsLine.Add(EndPointUp);
                        pointsLine.Add(EndPointDown);
                        pointsLine.Add(StartPointDown);
                        previewArrow.Points = pointsLine;
                        previewArrow.Stroke = new SolidColorBrush(DefaultDrawingAttributes.Color);
                        previewArrow.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
                // Runs after every case, including default, so the container is shown even when no
                // shape was updated.
                previewCanvas.Visibility = System.Windows.Visibility.Visible;
            });

        }
    }

}
