/*
 * Defines drawing modes and an ink stroke that renders itself as a shape built from its stylus
 * points. WPF calls DrawCore with the stroke's DrawingAttributes. DrawCore builds a solid brush
 * from the attribute colour, a half-opacity black shadow brush, an opaque outline pen and a
 * half-opacity fill brush, then switches on the mode chosen at construction. The shape modes use
 * only the first and last stylus points, while freehand Draw uses the base stroke geometry. Every
 * drawing mode can first draw a shadow, shifted down and right by half the pen width, and then
 * draws the shape over it.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

#pragma warning disable CS0108

namespace JaldeZo
{
    /// <summary>
    /// Selects how a JaldeZoStroke turns its stylus points into a shape; the value is fixed when
    /// the stroke is constructed.
    /// </summary>
    public enum ToolModes
    {
        Draw,
        Line,
        Arrow,
        Rectangle,
        Square,
        Ellipse,
        Circle,
        /// <summary>
        /// Has no case in DrawCore, so a stroke in this mode draws nothing there.
        /// </summary>
        Image
    }

    /// <summary>
    /// Ink stroke that keeps its drag points like any Stroke but replaces the rendering with a
    /// shape chosen by ToolModes, optionally filled and shadowed.
    /// </summary>
    class JaldeZoStroke : Stroke
    {
        /// <summary>
        /// Read only by DrawCore's switch and set once by the constructor.
        /// </summary>
        private ToolModes _toolMode = ToolModes.Draw;
        /// <summary>
        /// Opacity of the black shadow brush used by the shapes and by freehand strokes; the
        /// gradient shadows of Arrow and Line take only the brush's colour, not this value.
        /// </summary>
        private double _shadowOpacity = 0.5;

        /// <summary>
        /// When true, circles, ellipses and boxes are filled with the half-opacity colour and
        /// arrows and lines get a solid gradient; when false, those shapes are outlines only and
        /// arrows and lines fade in from the start point.
        /// </summary>
        public bool Fill { get; set; } = false;
        /// <summary>
        /// When true, each mode draws a black copy under the shape, offset by half the stroke
        /// width.
        /// </summary>
        public bool HasShadow { get; set; } = false;

        /// <summary>
        /// Passes the points to the base Stroke, which exposes them as StylusPoints; the mode and
        /// flags are stored for DrawCore.
        /// </summary>
        public JaldeZoStroke(StylusPointCollection stylusPoints, ToolModes toolMode = ToolModes.Draw, bool fill = false, bool shadow = false) : base(stylusPoints)
        {
            _toolMode = toolMode;
            Fill = fill;
            HasShadow = shadow;
        }

        /// <summary>
        /// Called by WPF to render the stroke; drawingAttributes supplies the colour and the Width
        /// that serves as both pen thickness and shadow offset. Any shape mode returns early with
        /// nothing drawn when there are fewer than two points.
        /// </summary>
        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            SolidColorBrush brush;
            SolidColorBrush shadowBrush;
            SolidColorBrush selectionBrush;
            SolidColorBrush pointsFillBrush;

            // Fill Brush
            brush = new SolidColorBrush(drawingAttributes.Color);
            // Freezing makes the brush read-only; Clone below returns a modifiable copy, which is
            // why the clones can still take a new opacity before being frozen.
            brush.Freeze();

            // Shadow Brush
            shadowBrush = new SolidColorBrush(Colors.Black);
            shadowBrush.Opacity = _shadowOpacity;
            shadowBrush.Freeze();

            // Outline Around Strokes for Highlighting
            selectionBrush = brush.Clone();
            // The outline pen uses the attribute colour at full opacity.
            selectionBrush.Opacity = 1.0;
            selectionBrush.Freeze();

            // Gradient for Points Marking
            pointsFillBrush = brush.Clone();
            // The fill for circles, ellipses and boxes is the attribute colour at half opacity.
            pointsFillBrush.Opacity = 0.5;
            pointsFillBrush.Freeze();

            // Color carries the attribute colour's own alpha, while Opacity is separate, so these
            // gradient stops do not inherit the 0.5 set above. leftColor is fully transparent when
            // unfilled and opaque when filled, and rightColor is always opaque, so Arrow and Line
            // fade from start to end only in outline mode.
            var leftColor = pointsFillBrush.Color;
            if (Fill)
            {
                leftColor.A = (byte)255;
            }
            else
            {
                leftColor.A = (byte)0;
            }
            var rightColor = pointsFillBrush.Color;
            rightColor.A = (byte)255;


            // Same pattern for the shadow gradient: transparent at the start unless filled, while
            // the end stop keeps black's full alpha.
            var shadowleftColor = shadowBrush.Color;
            if (!Fill)
            {
                shadowleftColor.A = (byte)0;
            }
            var shadowrightColor = shadowBrush.Color;


            // pen.Thickness equals drawingAttributes.Width. The shape cases inset by half of it
            // because a WPF pen is centred on the geometry edge, so the outer edge of the stroke
            // lands on the dragged extent.
            Pen pen = new Pen(selectionBrush, drawingAttributes.Width);
            Pen shadowPen = new Pen(shadowBrush, drawingAttributes.Width);

            // Each case draws the shadow first, inside PushTransform/Pop so the offset touches
            // only the shadow, and then draws the shape on top.
            switch (_toolMode)
                
            {
                case ToolModes.Circle:
                    // The circle is centred on the first point, with a radius equal to the
                    // distance to the last point less half the pen. Example: start (0,0), end
                    // (30,40) and thickness 4 give 50 - 2 = 48.
                    if (StylusPoints.Count < 2) return;
                    Point circleStart = (Point)StylusPoints[0];
                    Point circleEnd = (Point)StylusPoints[StylusPoints.Count - 1];

                    Vector circleVector = Point.Subtract(circleStart, circleEnd);
                    circleVector.X = Math.Abs(circleVector.X);
                    circleVector.Y = Math.Abs(circleVector.Y);
                    double circlex = Math.Sqrt(Math.Pow(circleVector.X, 2) + Math.Pow(circleVector.Y, 2)) - pen.Thickness / 2.0;
                    if (HasShadow)
                    {
                        // Shifts by half the width on both axes; every Push needs its Pop, or
                        // later drawing would inherit the offset.
                        drawingContext.PushTransform(new TranslateTransform(drawingAttributes.Width / 2.0, drawingAttributes.Width / 2.0));
                        drawingContext.DrawEllipse((Fill) ? shadowBrush : null, shadowPen, circleStart, circlex, circlex);
                        drawingContext.Pop();
                    }
                    drawingContext.DrawEllipse((Fill) ? pointsFillBrush : null, pen, circleStart, circlex, circlex);
                    break;
                case ToolModes.Ellipse:
                    // Centred on the first point, with radii taken separately from the horizontal
                    // and vertical drag distances. Example: a drag of 60 by 20 with thickness 4
                    // gives radii 58 and 18.
                    if (StylusPoints.Count < 2) return;
                    Point ellipseStart = (Point)StylusPoints[0];
                    Point ellipseEnd = (Point)StylusPoints[StylusPoints.Count - 1];
                    Vector ellipseV = Point.Subtract(ellipseStart, ellipseEnd);
                    ellipseV.X = Math.Abs(ellipseV.X);
                    ellipseV.Y = Math.Abs(ellipseV.Y);
                    double ellipsex = ellipseV.X - pen.Thickness / 2.0;
                    double ellipsey = ellipseV.Y - pen.Thickness / 2.0;
                    if (HasShadow)
                    {
                        drawingContext.PushTransform(new TranslateTransform(drawingAttributes.Width / 2.0, drawingAttributes.Width / 2.0));
                        drawingContext.DrawEllipse((Fill) ? shadowBrush : null, shadowPen, ellipseStart, ellipsex, ellipsey);
                        drawingContext.Pop();
                    }
                    drawingContext.DrawEllipse((Fill) ? pointsFillBrush : null, pen, ellipseStart, ellipsex, ellipsey);
                    break;
                case ToolModes.Square:
                    // Centred on the first point, with a half side equal to the larger drag
                    // distance less half the pen. Example: first (100,100), last (130,110) and
                    // thickness 4 give delta 30, half side 28, and a square from (72,72) to
                    // (128,128).
                    if (StylusPoints.Count < 2) return;
                    Point squareFirst = (Point)StylusPoints[0];
                    Vector squareVector = Point.Subtract((Point)StylusPoints[StylusPoints.Count - 1], squareFirst);
                    squareVector.X = Math.Abs(squareVector.X);
                    squareVector.Y = Math.Abs(squareVector.Y);
                    double squaredelta = Math.Max(squareVector.X, squareVector.Y);
                    Rect square = new Rect(new Point(squareFirst.X - (squaredelta - pen.Thickness / 2.0), squareFirst.Y - (squaredelta - pen.Thickness / 2.0)), new Point(squareFirst.X + (squaredelta - pen.Thickness / 2.0), squareFirst.Y + (squaredelta - pen.Thickness / 2.0)));
                    if (HasShadow)
                    {
                        drawingContext.PushTransform(new TranslateTransform(drawingAttributes.Width / 2.0, drawingAttributes.Width / 2.0));
                        drawingContext.DrawRectangle((Fill) ? shadowBrush : null, shadowPen, square);
                        drawingContext.Pop();
                    }
                    drawingContext.DrawRectangle((Fill) ? pointsFillBrush : null, pen, square);
                    break;
                case ToolModes.Rectangle:
                    // Unlike Square, the rectangle spans from the first point to the last point
                    // instead of being centred.
                    if (StylusPoints.Count < 2) return;
                    Point rectStart = (Point)StylusPoints[0];
                    Point rectEnd = (Point)StylusPoints[StylusPoints.Count - 1];
                    Vector rectVector = Point.Subtract(rectEnd, rectStart);
                    // Each corner moves half the pen toward the other on every axis, and the sign
                    // of the drag picks the direction so the inset is always inward. Example:
                    // start (0,0), end (100,50) and thickness 10 become (5,5) and (95,45); for a
                    // leftward drag to (-100,50), the X values become -5 and -95.
                    if (rectVector.X < 0)
                    {
                        rectStart.X -= pen.Thickness / 2.0;
                        rectEnd.X += pen.Thickness / 2.0;
                    }
                    else
                    {
                        rectStart.X += pen.Thickness / 2.0;
                        rectEnd.X -= pen.Thickness / 2.0;
                    }
                    if (rectVector.Y < 0)
                    {
                        rectStart.Y -= pen.Thickness / 2.0;
                        rectEnd.Y += pen.Thickness / 2.0;
                    }
                    else
                    {
                        rectStart.Y += pen.Thickness / 2.0;
                        rectEnd.Y -= pen.Thickness / 2.0;
                    }

                    // Rect accepts its corners in either order and normalises them.
                    Rect rectangle = new Rect(rectStart, rectEnd);
                    if (HasShadow)
                    {
                        drawingContext.PushTransform(new TranslateTransform(drawingAttributes.Width / 2.0, drawingAttributes.Width / 2.0));
                        drawingContext.DrawRectangle((Fill) ? shadowBrush : null, shadowPen, rectangle);
                        drawingContext.Pop();
                    }
                    drawingContext.DrawRectangle((Fill) ? pointsFillBrush : null, pen, rectangle);
                    break;
                case ToolModes.Arrow:
                    if (StylusPoints.Count < 2) return;

                    // Arrow specific Code

                    var widthForArrow = pen.Thickness;
                    // The shaft reaches one pen thickness each side of the centre line, the head
                    // one more thickness beyond that, and the head is four thicknesses long.
                    var arrowheadWidth = widthForArrow;
                    var arrowheadLength = widthForArrow * 4;

                    PointCollection rectPoints = new PointCollection();

                    Point arrowStart = (Point)StylusPoints[0];
                    Point arrowEnd = (Point)StylusPoints[StylusPoints.Count - 1];

                    // Absolute mapping places the gradient stops at the actual start and end
                    // points, so the colour runs along the arrow whichever way it was drawn.
                    var pointsMarkingBrush = new LinearGradientBrush();
                    pointsMarkingBrush.GradientStops.Add(new GradientStop(leftColor, 0));
                    pointsMarkingBrush.GradientStops.Add(new GradientStop(rightColor, 1));
                    pointsMarkingBrush.StartPoint = arrowStart;
                    pointsMarkingBrush.EndPoint = arrowEnd;
                    pointsMarkingBrush.MappingMode = BrushMappingMode.Absolute;

                    var shadowBrushForArrow = new LinearGradientBrush();
                    shadowBrushForArrow.GradientStops.Add(new GradientStop(shadowleftColor, 0));
                    shadowBrushForArrow.GradientStops.Add(new GradientStop(shadowrightColor, 1));
                    shadowBrushForArrow.StartPoint = arrowStart;
                    shadowBrushForArrow.EndPoint = arrowEnd;
                    shadowBrushForArrow.MappingMode = BrushMappingMode.Absolute;

                    // theta is the direction from start to end; adding or subtracting a quarter
                    // turn gives the two perpendicular sides, and Math.Round snaps each offset to
                    // whole units.
                    var theta = Math.Atan2(arrowEnd.Y - arrowStart.Y, arrowEnd.X - arrowStart.X);

                    var length = Math.Sqrt(Math.Pow(arrowEnd.X - arrowStart.X, 2) + Math.Pow(arrowEnd.Y - arrowStart.Y, 2));

                    // p2..p4 trace one side (shaft corner at the start, shaft corner at the head
                    // base, head barb), and p7..p5 mirror them on the other side. Example: start
                    // (0,0), end (100,0) and thickness 5 give p2 (0,-5), p3 (80,-5), p4 (80,-10),
                    // p5 (80,10), p6 (80,5) and p7 (0,5).
                    var p2 = new Point(
                        arrowStart.X + Math.Round(widthForArrow * Math.Cos(theta - Math.PI / 2)),
                        arrowStart.Y + Math.Round(widthForArrow * Math.Sin(theta - Math.PI / 2))
                    );

                    // When the drag is shorter than four thicknesses, length - arrowheadLength is
                    // negative and the head base falls behind the start point.
                    var p3 = new Point(
                        p2.X + Math.Round((length - arrowheadLength) * Math.Cos(theta)),
                        p2.Y + Math.Round((length - arrowheadLength) * Math.Sin(theta))
                    );

                    var p4 = new Point(
                        p3.X + Math.Round(arrowheadWidth * Math.Cos(theta - Math.PI / 2)),
                        p3.Y + Math.Round(arrowheadWidth * Math.Sin(theta - Math.PI / 2))
                    );

                    var p7 = new Point(
                        arrowStart.X + Math.Round(widthForArrow * Math.Cos(theta + Math.PI / 2)),
                        arrowStart.Y + Math.Round(widthForArrow * Math.Sin(theta + Math.PI / 2))
                    );

                    var p6 = new Point(
                        p7.X + Math.Round((length - arrowheadLength) * Math.Cos(theta)),
                        p7.Y + Math.Round((length - arrowheadLength) * Math.Sin(theta))
                    );

                    var p5 = new Point(
                        p6.X + Math.Round(arrowheadWidth * Math.Cos(theta + Math.PI / 2)),
                        p6.Y + Math.Round(arrowheadWidth * Math.Sin(theta + Math.PI / 2))
                    );

                    // The order walks the outline once around: start, one side, the tip at the end
                    // point, the other side, and back toward the start.
                    rectPoints.Add(arrowStart);
                    rectPoints.Add(p2);
                    rectPoints.Add(p3);
                    rectPoints.Add(p4);
                    rectPoints.Add(arrowEnd);
                    rectPoints.Add(p5);
                    rectPoints.Add(p6);
                    rectPoints.Add(p7);
                    
                    StreamGeometry arrowGeometry = new StreamGeometry();
                    using (StreamGeometryContext ctx = arrowGeometry.Open())
                    {
                        // The figure is filled and closed, so the last point joins back to the
                        // first; the geometry is drawn with no pen, only the gradient fill.
                        ctx.BeginFigure(rectPoints[0], true/* is filled */, true/* is closed */);
                        ctx.PolyLineTo(rectPoints, true, true);
                    }
                    arrowGeometry.Freeze();
                    if (HasShadow)
                    {
                        drawingContext.PushTransform(new TranslateTransform(drawingAttributes.Width / 2.0, drawingAttributes.Width / 2.0));
                        drawingContext.DrawGeometry(shadowBrushForArrow, null, arrowGeometry);
                        drawingContext.Pop();
                    }
                    drawingContext.DrawGeometry(pointsMarkingBrush, null, arrowGeometry);
                    break;
                case ToolModes.Line:
                    // Line is drawn as a filled band rather than a pen stroke, so it can take the
                    // same start-to-end gradient as the arrow.
                    if (StylusPoints.Count < 2) return;

                    var arrowheadWidthForLine = 25.0;
                    var lineWidth = pen.Thickness;
                    arrowheadWidthForLine = lineWidth;

                    PointCollection linePoints = new PointCollection();

                    Point lineStart = (Point)StylusPoints[0];
                    Point lineEnd = (Point)StylusPoints[StylusPoints.Count - 1];

                    var linepointsMarkingBrush = new LinearGradientBrush();
                    linepointsMarkingBrush.GradientStops.Add(new GradientStop(leftColor, 0));
                    linepointsMarkingBrush.GradientStops.Add(new GradientStop(rightColor, 1));
                    linepointsMarkingBrush.StartPoint = lineStart;
                    linepointsMarkingBrush.EndPoint = lineEnd;
                    linepointsMarkingBrush.MappingMode = BrushMappingMode.Absolute;

                    var shadowBrushForLine = new LinearGradientBrush();
                    shadowBrushForLine.GradientStops.Add(new GradientStop(shadowleftColor, 0));
                    shadowBrushForLine.GradientStops.Add(new GradientStop(shadowrightColor, 1));
                    shadowBrushForLine.StartPoint = lineStart;
                    shadowBrushForLine.EndPoint = lineEnd;
                    shadowBrushForLine.MappingMode = BrushMappingMode.Absolute;


                    // Same perpendicular construction as the arrow, without a head: fp1 and fp4
                    // sit one thickness either side of the start, and fp2 and fp3 take the same
                    // offsets at the end. Example: start (0,0), end (0,50) and thickness 3 give
                    // fp1 (3,0), fp2 (3,50), fp3 (-3,50) and fp4 (-3,0).
                    var thetaForLine = Math.Atan2(lineEnd.Y - lineStart.Y, lineEnd.X - lineStart.X);


                    var lineLength = Math.Sqrt(Math.Pow(lineEnd.X - lineStart.X, 2) + Math.Pow(lineEnd.Y - lineStart.Y, 2));

                    var fp1 = new Point(
                        lineStart.X + Math.Round(arrowheadWidthForLine * Math.Cos(thetaForLine - Math.PI / 2)),
                        lineStart.Y + Math.Round(arrowheadWidthForLine * Math.Sin(thetaForLine - Math.PI / 2))
                    );

                    var fp2 = new Point(
                        fp1.X + Math.Round(lineLength * Math.Cos(thetaForLine)),
                        fp1.Y + Math.Round(lineLength * Math.Sin(thetaForLine))
                    );

                    var fp4 = new Point(
                        lineStart.X + Math.Round(arrowheadWidthForLine * Math.Cos(thetaForLine + Math.PI / 2)),
                        lineStart.Y + Math.Round(arrowheadWidthForLine * Math.Sin(thetaForLine + Math.PI / 2))
                    );

                    var fp3 = new Point(
                        fp4.X + Math.Round(lineLength * Math.Cos(thetaForLine)),
                        fp4.Y + Math.Round(lineLength * Math.Sin(thetaForLine))
                    );


                    // Starting at lineStart keeps the edge from fp4 through the start to fp1
                    // straight, since the start lies midway between them.
                    linePoints.Add(lineStart);
                    linePoints.Add(fp1);
                    linePoints.Add(fp2);
                    linePoints.Add(fp3);
                    linePoints.Add(fp4);

                    StreamGeometry lineGeometry = new StreamGeometry();
                    using (StreamGeometryContext ctx = lineGeometry.Open())
                    {
                        ctx.BeginFigure(linePoints[0], true/* is filled */, true/* is closed */);
                        ctx.PolyLineTo(linePoints, true, true);
                    }
                    lineGeometry.Freeze();
                    if (HasShadow)
                    {
                        drawingContext.PushTransform(new TranslateTransform(drawingAttributes.Width / 2.0, drawingAttributes.Width / 2.0));
                        drawingContext.DrawGeometry(shadowBrushForLine, null, lineGeometry);
                        drawingContext.Pop();
                    }
                    drawingContext.DrawGeometry(linepointsMarkingBrush, null, lineGeometry);

                    break;

                case ToolModes.Draw:
                    // Freehand uses the outline geometry the base Stroke builds from its points
                    // and attributes, filled solid, with the half-opacity shadow brush for the
                    // shadow.
                    Geometry geo = GetGeometry(drawingAttributes);
                    if (HasShadow)
                    {
                        drawingContext.PushTransform(new TranslateTransform(drawingAttributes.Width / 2.0, drawingAttributes.Width / 2.0));
                        drawingContext.DrawGeometry(shadowBrush, null, geo);
                        drawingContext.Pop();
                    }
                    drawingContext.DrawGeometry(brush, null, geo);
                    break;
            }

        }
    }
}
