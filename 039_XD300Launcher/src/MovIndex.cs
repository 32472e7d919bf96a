/*
 * Binary layouts of a MOV index: a 24-byte header and 24-byte entries, one per video or audio
 * frame. Explicit offsets fix each field's position so the structures match the packed bytes
 * exactly. Flags, sizes and timestamps packed into single integers are pulled out through
 * IndexLoader.GetBitField. Entries order by TimeCode through both IComparable interfaces, so they
 * can be sorted or searched by time.
 */
using System.Runtime.InteropServices;

namespace XD300_Launcher
{
    //
    // Structure for MOV integrated index header
    //
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct MovHeader
    {
        [FieldOffset(0)]
        public ulong StartTimeOffset;

        [FieldOffset(8)]
        public uint DataFormat;

        [FieldOffset(12)]
        public ushort xRes;

        [FieldOffset(14)]
        public ushort yRes;

        /// <summary>
        /// Packed flags; the (start, width) pairs used below cover bits 0 to 12: aspect ratio,
        /// chroma format, frame-rate code, then one bit each for progressive, intra-only and
        /// fractured audio.
        /// </summary>
        [FieldOffset(16)]
        private ushort InformationFields;

        [FieldOffset(18)]
        public ushort FrameDuration;

        [FieldOffset(20)]
        private uint Reserved;

        public ushort AspectRatioInformation { get { return IndexLoader.GetBitField(this.InformationFields, 0, 4); } }

        public ushort ChromaFormat { get { return IndexLoader.GetBitField(this.InformationFields, 4, 2); } }

        public FrameRateValueType FrameRateValue { get { return (FrameRateValueType)IndexLoader.GetBitField(this.InformationFields, 6, 4); } }

        public bool Progressive { get { return IndexLoader.GetBitField(this.InformationFields, 10, 1) != 0; } }

        public bool IntraOnly { get { return IndexLoader.GetBitField(this.InformationFields, 11, 1) != 0; } }

        public bool FracturedAudio { get { return IndexLoader.GetBitField(this.InformationFields, 12, 1) != 0; } }

        /// <summary>
        /// The exactness flag from GetFrameRate is discarded; only the numeric rate is returned.
        /// </summary>
        public double FrameRate { get { bool isexact; return IndexLoader.GetFrameRate(this.FrameRateValue, out isexact); } }
    }

    //
    // Structure for index item, entries for an individual video or audio frame
    //
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct MovItem : IIndexItem, System.IComparable, System.IComparable<IIndexItem>
    {
        [FieldOffset(0)]
        public long FileOffset;

        /// <summary>
        /// Bits 0 to 27 hold the frame size and the next 36 bits the 90 kHz PTS, filling the 64
        /// bits.
        /// </summary>
        [FieldOffset(8)]
        private long TimeStampSizeFields;

        [FieldOffset(16)]
        private long m_TimeCode;

        /// <summary>
        /// Sets only the time code and zeroes the other fields, which is enough for the
        /// comparisons, since they read only TimeCode.
        /// </summary>
        public MovItem(long timeCode)
        {
            this.FileOffset = 0;
            this.TimeStampSizeFields = 0;
            this.m_TimeCode = timeCode;
        }

        public long Size { get { return IndexLoader.GetBitField(this.TimeStampSizeFields, 0, 28); } }

        /// <summary>
        /// Multiplying by 1000/9 turns 90 kHz ticks into 100 ns units: 90,000 ticks (one second)
        /// gives 10,000,000.
        /// </summary>
        public long PTS { get { return IndexLoader.GetBitField(this.TimeStampSizeFields, 28, 36) * 1000 / 9; } } // Convert from 90kHz to 100 ns units

        public long TimeCode { get { return this.m_TimeCode; } }

        /// <summary>
        /// Casts other to IIndexItem, so a null or a value of another type throws instead of
        /// comparing.
        /// </summary>
        int System.IComparable.CompareTo(object other) { return (this.TimeCode.CompareTo(((IIndexItem)other).TimeCode)); }

        int System.IComparable<IIndexItem>.CompareTo(IIndexItem other) { return (this.TimeCode.CompareTo(other.TimeCode)); }
    }
}
