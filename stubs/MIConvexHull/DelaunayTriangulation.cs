// Replacement for MIConvexHull's DelaunayTriangulation (the package is not served here), written from its callers.
using System;
using System.Collections.Generic;

namespace MIConvexHull
{
    /// <summary>
    /// The Delaunay triangulation of a set of points in the plane (Bowyer-Watson): no point lies
    /// inside any triangle's circumcircle.
    /// </summary>
    public class DelaunayTriangulation<TVertex, TCell> where TVertex : Vertex where TCell : Cell, new()
    {
        public IEnumerable<TCell> Cells { get; private set; }

        /// <summary>
        /// Triangulates the points; a point closer than planeDistanceTolerance to a circumcircle
        /// counts as outside it.
        /// </summary>
        public static DelaunayTriangulation<TVertex, TCell> Create(IList<TVertex> data, double planeDistanceTolerance)
        {
            var result = new DelaunayTriangulation<TVertex, TCell>();
            var cells = new List<TCell>();
            result.Cells = cells;
            if (data == null || data.Count < 3)
                return result;

            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (TVertex v in data)
            {
                minX = Math.Min(minX, v.X); minY = Math.Min(minY, v.Y);
                maxX = Math.Max(maxX, v.X); maxY = Math.Max(maxY, v.Y);
            }
            double size = Math.Max(maxX - minX, maxY - minY) + 1;
            double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;
            // A triangle far around every point; its corners and their triangles go at the end.
            var super = new[]
            {
                new Vertex(midX - 20 * size, midY - size, -1),
                new Vertex(midX, midY + 20 * size, -2),
                new Vertex(midX + 20 * size, midY - size, -3),
            };
            var triangles = new List<Vertex[]> { super };

            foreach (TVertex point in data)
            {
                var bad = triangles.FindAll(t => InCircumcircle(t, point, planeDistanceTolerance));
                // The hole's boundary: the sides of the removed triangles that no other removed triangle shares.
                var boundary = new List<(Vertex, Vertex)>();
                foreach (Vertex[] t in bad)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Vertex a = t[i], b = t[(i + 1) % 3];
                        int shared = boundary.FindIndex(e => (e.Item1 == b && e.Item2 == a) || (e.Item1 == a && e.Item2 == b));
                        if (shared >= 0)
                            boundary.RemoveAt(shared);
                        else
                            boundary.Add((a, b));
                    }
                }
                triangles.RemoveAll(t => bad.Contains(t));
                foreach (var (a, b) in boundary)
                    triangles.Add(new[] { a, b, (Vertex)point });
            }

            foreach (Vertex[] t in triangles)
            {
                if (Array.Exists(t, v => Array.IndexOf(super, v) >= 0))
                    continue;
                cells.Add(new TCell { Vertices = t });
            }
            return result;
        }

        private static bool InCircumcircle(Vertex[] t, Vertex p, double tolerance)
        {
            double ax = t[0].X - p.X, ay = t[0].Y - p.Y;
            double bx = t[1].X - p.X, by = t[1].Y - p.Y;
            double cx = t[2].X - p.X, cy = t[2].Y - p.Y;
            double det = (ax * ax + ay * ay) * (bx * cy - cx * by)
                       - (bx * bx + by * by) * (ax * cy - cx * ay)
                       + (cx * cx + cy * cy) * (ax * by - bx * ay);
            double orientation = (t[1].X - t[0].X) * (t[2].Y - t[0].Y) - (t[1].Y - t[0].Y) * (t[2].X - t[0].X);
            return orientation > 0 ? det > tolerance : det < -tolerance;
        }
    }
}
