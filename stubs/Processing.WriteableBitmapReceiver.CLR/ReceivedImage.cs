// Stand-in for Processing.WriteableBitmapReceiver.CLR's ReceivedImage: the engine's native frame receiver is not here.
using System;
using System.Windows.Media.Imaging;

namespace Processing.WriteableBitmapReceiver.CLR
{
    /// <summary>
    /// Receives the frames that the engine sends to a named destination into a bitmap and calls
    /// back on each new frame. No engine sends frames here, so the bitmap stays empty and the
    /// callback is never called.
    /// </summary>
    public class ReceivedImage : IDisposable
    {
        public ReceivedImage(string destination, Delegate onNewFrame)
        {
        }

        public WriteableBitmap Bitmap { get; private set; }

        public void Dispose()
        {
        }
    }
}
