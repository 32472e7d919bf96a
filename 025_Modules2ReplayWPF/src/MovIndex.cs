/*
 * Index entry shapes: IIndexItem is comparable and exposes PTS and timecode; MovItem2 pins its
 * four fields at byte offsets 0, 8, 16 and 24.
 */
using System;
using System.Runtime.InteropServices;

namespace Modules2.Replay.WPF;

internal interface IIndexItem : IComparable, IComparable<IIndexItem>
{
    long PTS { get; }
    long TimeCode { get; }
}


[StructLayout(LayoutKind.Explicit, Pack = 1)]
public struct MovItem2
{
    [FieldOffset(0)]
    public ulong offset;                // offset into file

    [FieldOffset(8)]
    ulong frame_no;

    [FieldOffset(16)]
    long timecode;

    [FieldOffset(24)]
    uint size;                          // bytes in frame
}
