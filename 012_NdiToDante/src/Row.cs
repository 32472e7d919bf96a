/*
 * Holds one NDI source's grid of mapping cells, eight channels by 64 mappings, and converts each
 * channel's enabled flags to and from a 64-bit mask for saving; rows sort by source name.
 */
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;

namespace NdiToDante
{
    public enum RowContext
    {
        Stereo = 2,
        Quad = 4,
        EightChannel = 8
    }

    // Each row is one NDI input/output
    public class Row : IComparable<Row>
    {
        public MatrixView ParentMatrix { get; set; }

        public const int NumMappingsPerChannel = 64;
        public const int NumChannels = 8;

        /// <summary>
        /// Indexed [channel, mapping]; every cell is created in the constructor, so none is null.
        /// </summary>
        private Mapping[,] _Mappings;

        public Row(string ndiSource, MatrixView parentMatrix)
        {
            ParentMatrix = parentMatrix;
            NdiSource = ndiSource;

            // Create mappings
            _Mappings = new Mapping[NumChannels, NumMappingsPerChannel];
            for (int c = 0; c < NumChannels; c++)
            {
                for (int i = 0; i < NumMappingsPerChannel; i++)
                {
                    _Mappings[c, i] = new Mapping(c, i, ndiSource);
                }
            }
        }

        // Number of Dante groups visible in UI
        public static int NumDanteGroups => NumChannels;
        public Mapping[,] Mappings => _Mappings;

        public string NdiSource { get; set; }

        /// <summary>
        /// Bit i is set when mapping i is enabled; e.g. mappings 0 and 3 give 1 + 8 = 9.
        /// </summary>
        public ulong SaveToUlong(int channelNum)
        {
            ulong flags = 0;
            for (int i = 0; i < NumMappingsPerChannel; i++)
            {
                if (_Mappings[channelNum, i].IsEnabled == true)
                {
                    flags += (ulong)BigInteger.Pow(2, i);
                }
            }
            return flags;
        }

        /// <summary>
        /// Each of the 64 cells is set to true or false, so a null flag becomes false; a mask of 9
        /// enables mappings 0 and 3 only.
        /// </summary>
        public void LoadFromUlong(int channelNum, ulong flags)
        {
            for (int i = 0; i < NumMappingsPerChannel; i++)
            {
                ulong index = (ulong)BigInteger.Pow(2, i);

                _Mappings[channelNum, i].IsEnabled = (flags & index) > 0;
            }
        }

        public int CompareTo(Row that)
        {
            return this.NdiSource.CompareTo(that.NdiSource);
        }
    }
}
