/*
 * Models a square grid of live-panel slots as a flat, row-major list of elements, each linked to
 * its right-hand and lower neighbour. Construction builds the grid and the links. After that,
 * callers pass a slot number to get the indexes that slot would cover: either the rectangle given
 * by its stored spans, or the run of cells to its right or below it. Spans persist on the
 * elements, so a span set through a setter or the three-argument query changes what later
 * single-argument queries return.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.VideoControls.LivePanel
{
    public class LivePanelMatrix
    {
        /// <summary>
        /// Slots are in row-major order, with slot = y * side + x. On the default 4x4 grid, x 2, y
        /// 1 is slot 6.
        /// </summary>
        private List<MatrixElement> TheMatrix = new List<MatrixElement>();

        private int _matrixCapacity;

        /// <summary>
        /// sets up a 4x4 matrix
        /// </summary>
        public LivePanelMatrix()
        {
            SetupMatrix(4);
        }

        public LivePanelMatrix(int matrix)
        {
            SetupMatrix(matrix);
        }

        /// <summary>
        /// Adds side * side elements, then sets neighbour links using the sixteen indexes 0 to 15
        /// of a 4x4 grid. ElementAt throws for any side below 4, since those indexes would not
        /// exist.
        /// </summary>
        private void SetupMatrix(int matrix)
        {
            _matrixCapacity = matrix;

            for (int y = 0; y < matrix; y++)
            {
                for (int x = 0; x < matrix; x++)
                {
                    var newElement = new MatrixElement(x, y);
                    TheMatrix.Add(newElement);
                    // IndexOf finds the element just added at the end of the list, because
                    // MatrixElement keeps reference equality. The result equals y * side + x.
                    newElement.Index = TheMatrix.IndexOf(newElement);
                }
            }

            /** identify the xy's horizontal and vertical */

            // horizontal sets
            List<MatrixElement> h1 = new List<MatrixElement>() { TheMatrix.ElementAt(0), TheMatrix.ElementAt(1), TheMatrix.ElementAt(2), TheMatrix.ElementAt(3 )};
            List<MatrixElement> h2 = new List<MatrixElement>() { TheMatrix.ElementAt(4), TheMatrix.ElementAt(5), TheMatrix.ElementAt(6), TheMatrix.ElementAt(7) };
            List<MatrixElement> h3= new List<MatrixElement>() { TheMatrix.ElementAt(8), TheMatrix.ElementAt(9), TheMatrix.ElementAt(10), TheMatrix.ElementAt(11) };
            List<MatrixElement> h4 = new List<MatrixElement>() { TheMatrix.ElementAt(12), TheMatrix.ElementAt(13), TheMatrix.ElementAt(14), TheMatrix.ElementAt(15) };

            // vertical sets
            List<MatrixElement> v1 = new List<MatrixElement>() { TheMatrix.ElementAt(0), TheMatrix.ElementAt(4), TheMatrix.ElementAt(8), TheMatrix.ElementAt(12) };
            List<MatrixElement> v2 = new List<MatrixElement>() { TheMatrix.ElementAt(1), TheMatrix.ElementAt(5), TheMatrix.ElementAt(9), TheMatrix.ElementAt(13) };
            List<MatrixElement> v3 = new List<MatrixElement>() { TheMatrix.ElementAt(2), TheMatrix.ElementAt(6), TheMatrix.ElementAt(10), TheMatrix.ElementAt(14) };
            List<MatrixElement> v4 = new List<MatrixElement>() { TheMatrix.ElementAt(3), TheMatrix.ElementAt(7), TheMatrix.ElementAt(11), TheMatrix.ElementAt(15) };

            // Gives each element in the row the next element of that row as Lateral. The last one
            // (position 3 when side is 4) fails Index + 1 < matrix and keeps a null Lateral, which
            // is what ends the walk in GetIndexexForSpanningCol.
            foreach (var a_value in h1.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix) 
                { 
                    TheMatrix.ElementAt(a_value.Value.Index).Lateral = h1.ElementAt(a_value.Index + 1);
                }
            }

            foreach (var a_value in h2.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix)
                {
                    TheMatrix.ElementAt(a_value.Value.Index).Lateral = h2.ElementAt(a_value.Index + 1);
                }
            }

            foreach (var a_value in h3.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix)
                {
                    TheMatrix.ElementAt(a_value.Value.Index).Lateral = h3.ElementAt(a_value.Index + 1);
                }
            }

            foreach (var a_value in h4.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix)
                {
                    TheMatrix.ElementAt(a_value.Value.Index).Lateral = h4.ElementAt(a_value.Index + 1);
                }
            }

            // The same linking runs down each column: slot 0 gets 4 as Vertical, 4 gets 8, 8 gets
            // 12, and 12 keeps null.
            foreach (var a_value in v1.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix)
                {
                    TheMatrix.ElementAt(a_value.Value.Index).Vertical = v1.ElementAt(a_value.Index + 1);
                }
            }

            foreach (var a_value in v2.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix)
                {
                    TheMatrix.ElementAt(a_value.Value.Index).Vertical = v2.ElementAt(a_value.Index + 1);
                }
            }

            foreach (var a_value in v3.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix)
                {
                    TheMatrix.ElementAt(a_value.Value.Index).Vertical = v3.ElementAt(a_value.Index + 1);
                }
            }

            foreach (var a_value in v4.Select((x, i) => new { Index = i, Value = x }))
            {
                if (a_value.Index + 1 < matrix)
                {
                    TheMatrix.ElementAt(a_value.Value.Index).Vertical = v4.ElementAt(a_value.Index + 1);
                }
            }
        }

        /// <summary>
        /// Collects every slot inside the rectangle that starts at this slot and covers its stored
        /// SpanCol columns and SpanRow rows, the slot itself included. Skipping earlier slots loses
        /// nothing, since in row-major order they lie above or to the left of the start. For
        /// example, slot 5 (x 1, y 1) with both spans 2 gives 5, 6, 9, 10; with the default spans
        /// it gives just 5.
        /// </summary>
        public List<int> GetIndexexForSpanningColRow(int slot)
        {
            List<int> indexes = new List<int>();

            var currentElement = TheMatrix.ElementAt(slot);

            var toExamine = TheMatrix.Skip(slot);

            foreach (var element in toExamine)
            {
                if ((element.Y >= currentElement.Y && element.Y <= currentElement.Y 
                        + currentElement.SpanRow - 1) 
                    && (element.X >= currentElement.X && element.X <= currentElement.X 
                        + currentElement.SpanCol - 1))
                {
                    indexes.Add(element.Index);
                }
            }

            return indexes;
        }


        /// <summary>
        /// Stores the given spans on the slot before collecting, so the change persists for later
        /// calls. A span of 0 puts the upper bound one below the lower, and the list comes back
        /// empty.
        /// </summary>
        public List<int> GetIndexexForSpanningColRow(int slot, int spanCol, int spanRow)
        {
            TheMatrix.ElementAt(slot).SpanCol = spanCol;
            TheMatrix.ElementAt(slot).SpanRow = spanRow;

            List<int> indexes = new List<int>();
           
            var currentElement = TheMatrix.ElementAt(slot);

            var toExamine = TheMatrix.Skip(slot);

            foreach (var element in toExamine)
            {
                if ((element.Y >= currentElement.Y && element.Y <= currentElement.Y
                        + currentElement.SpanRow - 1)
                    && (element.X >= currentElement.X && element.X <= currentElement.X
                        + currentElement.SpanCol - 1))
                {
                    indexes.Add(element.Index);
                }
            }

            return indexes;
        }

        /// <summary>
        /// Follows Lateral links to the end of the row, whatever the slot's SpanCol. It returns the
        /// slots to the right of the given one but not the slot itself: slot 5 gives 6 and 7, and
        /// slot 7 gives an empty list.
        /// </summary>
        public List<int> GetIndexexForSpanningCol(int slot)
        {
            List<int> indexes = new List<int>();

            var currentElement = TheMatrix.ElementAt(slot);

            while (currentElement.Lateral != null)
            {
                indexes.Add(currentElement.Lateral.Index);
                currentElement = currentElement.Lateral;
            }

            return indexes;
        }

        /// <summary>
        /// The same walk through Vertical links: slot 5 gives 9 and 13, and a bottom-row slot gives
        /// an empty list.
        /// </summary>
        public List<int> GetIndexexForSpanningRow(int slot)
        {
            List<int> indexes = new List<int>();

            var currentElement = TheMatrix.ElementAt(slot);

            while (currentElement.Vertical != null)
            {
                indexes.Add(currentElement.Vertical.Index);
                currentElement = currentElement.Vertical;
            }

            return indexes;
        }

        /// <summary>
        /// Only records the span; a later GetIndexexForSpanningColRow call is what reads it.
        /// </summary>
        public void SetMatrixSlotColumnSpan(int slot, int spanCol)
        {
            TheMatrix.ElementAt(slot).SpanCol = spanCol;
        }

        public void SetMatrixSlotRowSpan(int slot, int spanRow)
        {
            TheMatrix.ElementAt(slot).SpanRow = spanRow;
        }
       
    }

    public class MatrixElement
    {
        public MatrixElement(int x, int y)
        {
            X = x;
            Y = y;

            // Each slot starts out covering only itself.
            SpanRow = 1;
            SpanCol = 1;
        }

        public int Index { get; set; }

        public int X { get; private set; }
        public int Y { get; private set; }

        public int SpanRow { get; set; }
        public int SpanCol { get; set; }

        private MatrixElement _lateral;
        /// <summary>
        /// Holds the next element to the right in the same row, or null at the right edge.
        /// </summary>
        public MatrixElement Lateral { 
            
            get {
                return _lateral;
            }

            set
            {
                _lateral = value;
            }
        }

        private MatrixElement _vertical;
        public MatrixElement Vertical
        {
            get
            {
                return _vertical;
            }

            set
            {
                _vertical = value;
            }
        }
    }
}
