// Replacement for MIConvexHull's triangulation cell (the package is not served here), written from its callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MIConvexHull
{
    /// <summary>A triangle of the mesh: its three vertices and its edges.</summary>
    public class Cell
    {
        public Vertex[] Vertices { get; set; }

        /// <summary>The three sides, each from one vertex to the next.</summary>
        public IEnumerable<Edge> GetEdges()
        {
            for (int i = 0; i < Vertices.Length; i++)
                yield return new Edge(Vertices[i], Vertices[(i + 1) % Vertices.Length]);
        }

        /// <summary>
        /// The three sides, each starting at its left (then upper) end, so a side that two cells
        /// share comes out the same from both.
        /// </summary>
        public IEnumerable<Edge> GetSortedEdges()
        {
            foreach (Edge edge in GetEdges())
            {
                Vertex a = edge.StartVertex, b = edge.EndVertex;
                bool ordered = a.X < b.X || (a.X == b.X && a.Y <= b.Y);
                yield return ordered ? edge : new Edge(b, a);
            }
        }
    }

    /// <summary>A side of a cell.</summary>
    public class Edge
    {
        public Edge(Vertex start, Vertex end)
        {
            StartVertex = start;
            EndVertex = end;
        }

        public Vertex StartVertex { get; }

        public Vertex EndVertex { get; }

        /// <summary>A new line from the start vertex to the end vertex as they stand now.</summary>
        public LineGeometry EdgeLine
        {
            get { return new LineGeometry(new Point(StartVertex.X, StartVertex.Y), new Point(EndVertex.X, EndVertex.Y)); }
        }
    }
}
