// Replacement for MIConvexHull's triangulation vertex (the package is not served here), written from its callers.
using System.Windows;
using System.Windows.Media;

namespace MIConvexHull
{
    /// <summary>
    /// A point of the launchers' animated backdrop mesh: its place, colour, drift, dot size and flash.
    /// </summary>
    public class Vertex
    {
        public Vertex(double x, double y, int id)
        {
            X = x;
            Y = y;
            Id = id;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public int Id { get; }

        public Color PointColor { get; set; }

        /// <summary>How far the point drifts each frame.</summary>
        public Vector PointVector { get; set; }

        public double PointRadius { get; set; }

        public double PointFlash { get; set; }

        /// <summary>
        /// Moves the point one step along its vector; on crossing an edge of the area between min
        /// and max the drift turns back on that axis.
        /// </summary>
        public void MoveByVector(Vector max, Vector min)
        {
            X += PointVector.X;
            Y += PointVector.Y;
            if (X < min.X || X > max.X)
                PointVector = new Vector(-PointVector.X, PointVector.Y);
            if (Y < min.Y || Y > max.Y)
                PointVector = new Vector(PointVector.X, -PointVector.Y);
        }
    }
}
