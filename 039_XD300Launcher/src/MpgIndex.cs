/*
 * Binary layouts of an MPG index: a 16-byte header and 24-byte entries, one per video or audio
 * frame. Explicit offsets fix each field's position so the structures match the packed bytes. The
 * header's flag word has the same bit layout as the MOV header and is decoded the same way through
 * IndexLoader.GetBitField. Entries store their timestamp in 90 kHz ticks, convert it to 100 ns
 * units on read, and order by that value.
 */
using System.Runtime.InteropServices;

namespace XD300_Launcher
{
    //
    // Structure for MPG integrated index header
    //
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct MpgHeader
    {
        [FieldOffset(0)]
        public ulong StartTimeOffset;

        [FieldOffset(8)]
        public ushort xRes;

        [FieldOffset(10)]
        public ushort yRes;

        /// <summary>
        /// Same flag layout as MovHeader: bits 0 to 12 hold aspect ratio, chroma format, frame-rate
        /// code, progressive, intra-only and fractured audio.
        /// </summary>
        [FieldOffset(12)]
        private ushort InformationFields;

        [FieldOffset(14)]
        private ushort Reserved;

        public ushort AspectRatioInformation { get { return IndexLoader.GetBitField(this.InformationFields, 0, 4); } }

        public ushort ChromaFormat { get { return IndexLoader.GetBitField(this.InformationFields, 4, 2); } }

        public FrameRateValueType FrameRateValue { get { return (FrameRateValueType)IndexLoader.GetBitField(this.InformationFields, 6, 4); } }

        public bool Progressive { get { return IndexLoader.GetBitField(this.InformationFields, 10, 1) != 0; } }

        public bool IntraOnly { get { return IndexLoader.GetBitField(this.InformationFields, 11, 1) != 0; } }

        public bool FracturedAudio { get { return IndexLoader.GetBitField(this.InformationFields, 12, 1) != 0; } }

        public double FrameRate { get { bool isexact; return IndexLoader.GetFrameRate(this.FrameRateValue, out isexact); } }
    }

    //
    // Structure for index item, entries for an individual video or audio frame
    //
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct MpgItem : IIndexItem, System.IComparable, System.IComparable<IIndexItem>
    {
        /// <summary>
        /// Only the low 8 bits are read, as StreamID.
        /// </summary>
        [FieldOffset(0)]
        private uint StreamIDFields;

        [FieldOffset(4)]
        public uint Size;

        [FieldOffset(8)]
        public ulong FileOffset;

        [FieldOffset(16)]
        private long m_PTS;

        /// <summary>
        /// The constructor converts the other way to the stored 90 kHz value, with integer
        /// division: 10,000,000 gives 90,000, while 1,000,001 gives 9,000 and reads back as
        /// 1,000,000.
        /// </summary>
        public MpgItem(long timeCode) //TimeCode in 100 ns units
        {
            this.StreamIDFields = 0;
            this.Size = 0;
            this.FileOffset = 0;
            this.m_PTS = (timeCode * 9 / 1000); //Convert to 90kHz
        }

        public byte StreamID { get { return (byte)IndexLoader.GetBitField(this.StreamIDFields, 0, 8); } }

        public long PTS { get { return this.m_PTS * 1000 / 9; } } //Convert from 90kHz to 100 ns units

        /// <summary>
        /// Same value as PTS, so entries sort by presentation time.
        /// </summary>
        public long TimeCode { get { return this.m_PTS * 1000 / 9; } } //Convert from 90kHz to 100 ns units

        /// <summary>
        /// Casts other to IIndexItem, so a null or a value of another type throws instead of
        /// comparing.
        /// </summary>
        int System.IComparable.CompareTo(object other) { return (this.TimeCode.CompareTo(((IIndexItem)other).TimeCode)); }

        int System.IComparable<IIndexItem>.CompareTo(IIndexItem other) { return (this.TimeCode.CompareTo(other.TimeCode)); }
    }
}
