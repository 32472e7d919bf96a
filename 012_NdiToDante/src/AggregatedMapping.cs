using System.Collections.Generic;
using System.Linq;

namespace NdiToDante
{
    /// <summary>
    /// Presents a block of a row's individual mappings as one checkbox: on when every diagonal cell
    /// is set, off when none are set, null (mixed) otherwise.
    /// </summary>
    public class AggregatedMapping : IMapping
    {
        /* Individual mappings stored per */
        private Mapping[,] _Mappings;

        public Row Row { get; set; }

        /* Dante destination begins at 0. (Although displayed as 1 in UI.) */
        /* If rowChannelNum == -1, binds to all row channels (i.e., all NdiOutputs). */
        public AggregatedMapping(Row row, int rowChannelNum, int danteChannelStart, int danteChannelEnd)
        {
            Row = row;
            var binderList = new List<int>();
            if (rowChannelNum < 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    binderList.Add(i);
                }
            }
            else
            {
                binderList.Add(rowChannelNum);
            }
            // End is inclusive, so start 8 and end 15 give 8 channels; start and end equal give a
            // single column.
            int danteChannelSize = 1 + danteChannelEnd - danteChannelStart;
            // First dimension is 8 when all row channels are bound (rowChannelNum below 0),
            // otherwise 1.
            _Mappings = new Mapping[binderList.Count, danteChannelSize];
            int index1 = 0;
            foreach (int binderNum in binderList)
            {
                for(int danteChannel = 0; danteChannel < danteChannelSize; danteChannel++)
                {
                    // Holds references into row.Mappings, not copies, so setting IsEnabled here
                    // changes the row's own state.
                    _Mappings[index1, danteChannel] = row.Mappings[binderNum, danteChannelStart + danteChannel];
                }
                index1++;
            }
        }

        public bool? IsEnabled
        {
            get
            {
                var hasEnabledMapping = false;
                var allDiagonalsSet = true;
                /* Because this is "aggregated", mapping will always square only. */
                for (int i = 0; i < _Mappings.GetLength(0); i++)
                {
                    for (int j = 0; j < _Mappings.GetLength(1); j++)
                    {
                        if (_Mappings[i,j].IsEnabled == true)
                        {
                            hasEnabledMapping = true;
                        }
                        // The diagonal pairs binder i with Dante channel start + i; cells off the
                        // diagonal never count toward "all set".
                        if (i == j && _Mappings[i, j].IsEnabled != true)
                        {
                            allDiagonalsSet = false;

                            /* Because we are only returning three
                             * values (on (1), off (0), mixed (null)),
                             * bail now, since we know it's mixed.
                             * ... these are already checked, so add
                             * this logic. */
                            if (hasEnabledMapping == true)
                            {
                                return null;
                            }
                        }
                    }
                }
                // With a 1x1 block the only cell is the diagonal, so the result is just true or
                // false.
                return (hasEnabledMapping) ? (allDiagonalsSet) ? true : null : false;
            }
            set
            {
                for (int i = 0; i < _Mappings.GetLength(0); i++)
                {
                    for (int j = 0; j < _Mappings.GetLength(1); j++)
                    {
                        // Setting true enables only the diagonal and clears every other cell;
                        // false or null clears the whole block.
                        _Mappings[i, j].IsEnabled = value == true && i == j;
                    }
                }
            }
        }
    }
}
