// Stand-in for the native USB control-surface probe (Surface3.x64's COM-port probe): the surfaces and their native library are not here, so the probe names no port.
using System;

namespace Framework.UI
{
    public static class SurfaceInterop3
    {
        public static IntPtr SurfaceComProbeCreate()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// The COM port number of the surface at that index, or -1 when the probe knows none (the
        /// caller then tries every port).
        /// </summary>
        public static int SurfaceComProbeGetComPort(IntPtr probe, int index)
        {
            return -1;
        }

        public static void SurfaceComProbeDestroy(IntPtr probe)
        {
        }
    }
}
