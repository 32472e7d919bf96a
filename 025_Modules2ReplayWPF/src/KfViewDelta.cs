/*
 * Bundles a source rectangle with its pixel bytes and the stride, the byte length of one row.
 */
using System.Windows;

namespace Modules2.Replay.WPF
{
    public struct KfViewDelta
    {
        public readonly int Stride;
        public readonly byte[] Data;
        public readonly Int32Rect SrcRect;

        public KfViewDelta(Int32Rect rect, byte[] data, int stride)
        {
            Data = data;
            SrcRect = rect;
            Stride = stride;
        }
    }
}
