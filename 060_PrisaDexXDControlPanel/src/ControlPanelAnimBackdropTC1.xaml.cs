/*
 * Animates a backdrop of drifting points joined by a Delaunay mesh. StartBackgroundAnimations
 * loads two gradient brushes, seeds pCount random points inside the screenMin–screenMax box on the
 * first start only, and starts a timer that ticks about 15 times a second. Each tick moves every
 * point, sometimes swaps a random point for one at the mouse cursor, then rebuilds the
 * triangulation and the whole frozen drawing from scratch and assigns it to triangleDrawing. Each
 * vertex's radius and flash values are shared between the two drawing passes: the mesh pass sets
 * the radius from the vertex's edge count, and the dot pass reads it and decays the flash.
 */
using MIConvexHull;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using FrameworkObject = System.Windows.FrameworkElement;
using WindowsPoint = System.Windows.Point;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Interaction logic for ControlPanelAnimBackdropTC1.xaml
    /// </summary>
    public partial class ControlPanelAnimBackdropTC1 : UserControl
    {
        /// <summary>
        /// Scale applied to the radii of every dot, glow and flare in DrawMeshGeometry; being
        /// static, it is shared by every instance.
        /// </summary>
        public static double dotMagnifier = 1.5;

        private DispatcherTimer animTime;
        public Canvas aCanvas;
        public Canvas bCanvas;
        public Random randomized = new Random();
        public int pCount = 150;
        public List<Vertex> animPoints = new List<Vertex>();
        public DelaunayTriangulation<Vertex, Cell> theMesh;
        /// <summary>
        /// Bounds for seeding and moving points; they extend well past the region where dots are
        /// drawn (about x -10..1950, y -10..1200), so the mesh reaches beyond the visible edges.
        /// </summary>
        public Vector screenMin = new Vector(-500, -500);
        public Vector screenMax = new Vector(2420, 1680);
        /// <summary>
        /// Ticks since the last cursor point was inserted; it is reset when it passes 30.
        /// </summary>
        public int mouseCount = 0;
        public bool drawPoints;
        public bool IsBCanvas = false;
        /// <summary>
        /// Loaded from resources and frozen in StartBackgroundAnimations; while null,
        /// GeometryDrawing leaves the flare and glow ellipses unfilled.
        /// </summary>
        public RadialGradientBrush flareBrush;
        public RadialGradientBrush glowBrush;
        public int goneThru = 0;
        /// <summary>
        /// Base colour that each new point's colour is derived from; ChangeColors replaces it,
        /// which affects only points created afterwards.
        /// </summary>
        public Color targetColor = Color.FromRgb(0, 64, 119);

        public ControlPanelAnimBackdropTC1()
        {
            InitializeComponent();
        }

        private int removeRandomPoint()
        {
            // Picks an index in 0..Count-1 and returns it so the replacement point can reuse it as
            // its id, keeping the point count constant.
            var removeID = randomized.Next(animPoints.Count);
            animPoints.RemoveAt(removeID);
            return removeID;
        }

        private void createNewPoint(Point point, int newID)
        {
            var maximum = .3;
            var minimum = -.3;
            var tempPoint = new Vertex(point.X, point.Y, newID);
            // NextDouble is in [0,1), so value falls in (-1,1]; after halving, the brightness
            // factor lies in (-0.5,0.5]. For example, a draw of 0.2 gives value 0.6 and factor
            // 0.3.
            var value = (randomized.NextDouble() * -2 + 1);
            tempPoint.PointColor = ChangeColorBrightness(targetColor, (float) value * .5f);
            // Each velocity component is uniform in [-0.3,0.3).
            tempPoint.PointVector = new Vector((randomized.NextDouble() * (maximum - minimum) + minimum), (randomized.NextDouble() * (maximum - minimum) + minimum));

            // Starting radius only; on the next frame DrawMeshGeometry overwrites it from the
            // point's edge count.
            tempPoint.PointRadius = .7;

            // New points start fully flashed, so a point inserted at the cursor fades out over its
            // next 20 drawn frames.
            tempPoint.PointFlash = 1;
            animPoints.Add(tempPoint);
        }

        /// <summary>
        /// Appends one random velocity per point to pointVecs, in the same range as createNewPoint;
        /// animPoints is used only for its count.
        /// </summary>
        private void CreateVectors(List<Vector> pointVecs, List<Vertex> animPoints)
        {
            var maximum = .3;
            var minimum = -.3;
            for (int i = 0; i < animPoints.Count; i++)
            {
                var tempVec = new Vector((randomized.NextDouble() * (maximum - minimum) + minimum), (randomized.NextDouble() * (maximum - minimum) + minimum));
                pointVecs.Add(tempVec);
            }
        }

        private void AnimTime_Tick(object? sender, EventArgs e)
        {
            mouseCount++;
            // Runs on every 31st tick, which is roughly every two seconds at 66 ms per tick.
            if (mouseCount > 30)
            {
                var currentMouse = Mouse.GetPosition(this);
                // A zero X or Y coordinate skips the insertion, but the counter still resets.
                if (currentMouse.X != 0 && currentMouse.Y != 0)
                {
                    var removeID = removeRandomPoint();
                    createNewPoint(Mouse.GetPosition(this), removeID);
                }
                mouseCount = 0;
            }

            // Points move before the mesh is rebuilt, so each frame triangulates the current
            // positions.
            goneThru += 1;
            MovePoints();
            DrawMeshGeometry();
        }

        /// <summary>
        /// A negative factor scales each channel toward black by 1+factor; a positive factor moves
        /// it toward 255 by that fraction. Alpha is kept. For (0,64,119), -0.25 gives (0,48,89) and
        /// 0.5 gives (127,159,187), because the byte casts truncate.
        /// </summary>
        public static Color ChangeColorBrightness(Color color, float correctionFactor)
        {
            float red = (float)color.R;
            float green = (float)color.G;
            float blue = (float)color.B;

            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            return Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue);
        }

        public void ChangeColors(SolidColorBrush toBrush)
        {
            // Uses the same (-0.5,0.5] brightness spread as createNewPoint, so the new base colour
            // is a random shade of toBrush.
            var value = (randomized.NextDouble() * -2 + 1);
            targetColor = ChangeColorBrightness(toBrush.Color, (float)value * .5f);
        }

        public void MovePoints()
        {
            for (int i = 0; i < animPoints.Count; i++)
            {
                // Passes the movement bounds to each vertex; how a vertex stays within them is
                // decided by MoveByVector.
                animPoints[i].MoveByVector(screenMax, screenMin);
            }
        }
        public void CreatePoints(List<Vertex> animPoints)
        {
            for (int i = 0; i < pCount; i++)
            {
                // Seeds points uniformly over the whole movement box, with ids 0..pCount-1.
                createNewPoint(new Point(randomized.NextDouble() * (screenMax.X - screenMin.X) + screenMin.X, randomized.NextDouble() * (screenMax.Y - screenMin.Y) + screenMin.Y), i);
            }
        }

        void DrawMeshGeometry()
        {
            // The triangulation is rebuilt from scratch every frame; 1e-10 is the tolerance handed
            // to the library.
            theMesh = DelaunayTriangulation<Vertex, Cell>.Create(animPoints, 1e-10);
            DrawingGroup drawingGroup = new DrawingGroup();
            var linesGotten = new List<Rect>();

            // Two 10-unit-wide red vertical lines just outside the left and right bounds bring the
            // full horizontal movement range into the drawing's bounds.
            var lG1 = new LineGeometry(new Point(screenMin.X - 10, screenMin.Y-10), new Point(screenMin.X - 10, screenMax.Y + 10));
            var lG2 = new LineGeometry(new Point(screenMax.X + 10, screenMin.Y-10), new Point( screenMax.X + 10, screenMax.Y + 10));
            var gD1 = new GeometryDrawing();
            var gD2 = new GeometryDrawing();
            gD1.Geometry = lG1;
            gD2.Geometry = lG2;
            gD1.Pen = new Pen(Brushes.Red, 10);
            gD2.Pen = new Pen(Brushes.Red, 10);

            drawingGroup.Children.Add(gD1);
            drawingGroup.Children.Add(gD2);

            // Radii are zeroed so the edge pass below can rebuild them from the number of edges
            // drawn at each vertex.
            for (int i = 0; i < animPoints.Count; i++)
            {
                animPoints[i].PointRadius = 0;
            }
            foreach (var cell in theMesh.Cells)
            {
                foreach (var edge in cell.GetSortedEdges())
                {
                    var edgeLG = edge.EdgeLine;
                    var intersected = false;

                    // A Rect built from two points is normalised, so an edge and its reverse
                    // produce the same Rect, and an edge shared by two triangles is drawn once.
                    if (linesGotten.Contains(new Rect(edge.EdgeLine.StartPoint, edge.EdgeLine.EndPoint)))
                    {
                        intersected = true;
                    }
                    if (!intersected)
                    {
                        linesGotten.Add(new Rect(edge.EdgeLine.StartPoint, edge.EdgeLine.EndPoint));
                        var color1 = cell.Vertices[0].PointColor;
                        var color2 = cell.Vertices[1].PointColor;

                        // Each drawn edge enlarges its end dots: 0.4 for the start vertex and 0.5
                        // for the end, so dots with more edges are drawn larger.
                        edge.StartVertex.PointRadius += .4;
                        edge.EndVertex.PointRadius +=  .5;

                        // The gradient runs between the colours of the cell's first two vertices
                        // and is laid along the edge in absolute coordinates.
                        LinearGradientBrush drawingBrush = new LinearGradientBrush(cell.Vertices[0].PointColor, cell.Vertices[1].PointColor, edge.EdgeLine.StartPoint, edge.EdgeLine.EndPoint);

                        drawingBrush.MappingMode = BrushMappingMode.Absolute;

                        GeometryDrawing geometryDrawing = new GeometryDrawing();

                        edgeLG.Freeze();

                        geometryDrawing.Geometry = edgeLG;
                        geometryDrawing.Pen = new Pen(drawingBrush, 1.5);


                        drawingGroup.Children.Add(geometryDrawing);
                    }
                }
            }


            drawPoints = true;

            if (drawPoints)
            {
                foreach (var point in animPoints)
                {
                    var tempDG = new DrawingGroup();
                    // Dots are drawn only inside about x -10..1950 and y -10..1200; points outside
                    // that area keep their flash value unchanged.
                    if (point.X > (0 - 10) && point.X < 1930 + 20 && point.Y > (0 - 10) && point.Y < ((1080 + 120)))
                    {
                        var geometryDrawingShad = new GeometryDrawing();
                        var geometryDrawingBorder = new GeometryDrawing();
                        var geometryDrawingFlare = new GeometryDrawing();
                        var geometryDrawingGlow = new GeometryDrawing();

                        // About one frame in a hundred, a visible dot restarts its flash.
                        if (randomized.NextDouble() > .99)
                        {
                            point.PointFlash = 1;
                        }

                        // The coloured disc is added straight to the frame group, so unlike the
                        // white core, flare and glow, it is not faded by PointFlash.
                        var pointCenterShad = new EllipseGeometry(new Point(point.X, point.Y), point.PointRadius * .7 * dotMagnifier, point.PointRadius * .7 * dotMagnifier);
                        geometryDrawingShad.Brush = new SolidColorBrush(point.PointColor);
                        pointCenterShad.Freeze();
                        geometryDrawingShad.Geometry = pointCenterShad;
                        drawingGroup.Children.Add(geometryDrawingShad);

                        var pointCenter = new EllipseGeometry(new Point(point.X, point.Y), point.PointRadius * .6 * dotMagnifier, point.PointRadius * .6 * dotMagnifier);
                        // The flare is a horizontal streak, 13 radii wide but only 0.4 tall; flare
                        // and glow shrink to nothing as PointFlash reaches 0. For example, radius
                        // 2 and flash 1 give a 39 by 1.2 streak.
                        var flare = new EllipseGeometry(new Point(point.X, point.Y), point.PointRadius * 13 * point.PointFlash *dotMagnifier, point.PointRadius * .4 * point.PointFlash * dotMagnifier);
                        var glow = new EllipseGeometry(new Point(point.X, point.Y), point.PointRadius * 2 * point.PointFlash *dotMagnifier, point.PointRadius * 2 * point.PointFlash *dotMagnifier);

                        pointCenter.Freeze();
                        flare.Freeze();
                        glow.Freeze();

                        geometryDrawingBorder.Geometry = pointCenter;
                        geometryDrawingFlare.Geometry = flare;
                        geometryDrawingGlow.Geometry = glow;

                        geometryDrawingBorder.Brush = Brushes.White;
                        geometryDrawingFlare.Brush = flareBrush;
                        geometryDrawingGlow.Brush = glowBrush;


                        // Flash drops by 0.05 per drawn frame and is clamped at 0, so a full flash
                        // fades out in 20 frames.
                        point.PointFlash = point.PointFlash - .05;
                        if (point.PointFlash < 0)
                            point.PointFlash = 0;

                        tempDG.Children.Add(geometryDrawingFlare);
                        tempDG.Children.Add(geometryDrawingBorder);
                        tempDG.Children.Add(geometryDrawingGlow);

                        // The group opacity uses the flash value after this frame's decrement.
                        tempDG.Opacity = point.PointFlash;


                        drawingGroup.Children.Add(tempDG);
                    }
                    
                }
            }



            // Freezing makes the finished group unmodifiable, so WPF skips change tracking for a
            // drawing that is replaced on the next tick.
            drawingGroup.Freeze();
            triangleDrawing.Drawing = drawingGroup;
        }

        public void StartBackgroundAnimations()
        {
            flareBrush = this.FindResource("FlareGrad") as RadialGradientBrush;
            glowBrush = this.FindResource("FlareGlow") as RadialGradientBrush;
            flareBrush?.Freeze();
            glowBrush?.Freeze();
            // Points are seeded only on the first start, so a stop followed by a start resumes the
            // existing field.
            if (animPoints.Count == 0)
            {
                CreatePoints(animPoints);
            }


            animTime = new DispatcherTimer();
            // 1000 / 15 is integer division, giving 66 ms per tick.
            animTime.Interval = TimeSpan.FromMilliseconds(1000 / 15);
            // Each call creates and starts a new timer; StopBackgroundAnimations stops only the
            // one currently held in animTime.
            animTime.Tick += AnimTime_Tick;
            animTime.Start();
        }

        public void StopBackgroundAnimations()
        {
            // After the timer stops and the handler is detached, no further frames are drawn; the
            // points keep their positions for the next start.
            animTime.Stop();
            animTime.Tick -= AnimTime_Tick;
        }


    }
}
