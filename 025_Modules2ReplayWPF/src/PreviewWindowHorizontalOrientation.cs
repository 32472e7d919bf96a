/*
 * Whether the preview window is shown normally or flipped horizontally.
 */
using System.Runtime.ExceptionServices;

namespace Modules2.Replay.WPF
{
    public enum PreviewWindowHorizontalOrientation
    {
        Normal,
        Flipped
    }
}
