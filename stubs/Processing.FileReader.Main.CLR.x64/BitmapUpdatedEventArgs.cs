// Stand-in for the engine's frame event data (Processing.FileReader.Main.CLR.BitmapUpdatedEventArgs): the native video engine is not here.
using System;

namespace Processing.FileReader.Main.CLR
{
    /// <summary>
    /// A decoded frame: its size and its 32-bit BGRA pixels in native memory.
    /// </summary>
    public class BitmapUpdatedEventArgs : EventArgs
    {
        public uint Xres { get; set; }

        public uint Yres { get; set; }

        public uint Stride { get; set; }

        public IntPtr ImageData { get; set; }
    }
}
