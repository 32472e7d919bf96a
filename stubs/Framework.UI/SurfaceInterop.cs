// Stand-in for the native control-surface probe and remote-surface client (Surface3.x64): the surfaces and their native library are not here, so no surface is ever found and no client is made.
using System;

namespace Framework.UI
{
    public static class SurfaceInterop
    {
        /// <summary>
        /// Called by the remote-surface client with the state of its connection.
        /// </summary>
        public delegate void SurfaceConnStatusCallback(bool connected);

        public static IntPtr SurfaceProbeCreate()
        {
            return IntPtr.Zero;
        }

        public static void SurfaceProbeDestroy(IntPtr probe)
        {
        }

        public static void SurfaceProbeDiscover(IntPtr probe)
        {
        }

        /// <summary>
        /// No surface answers the probe.
        /// </summary>
        public static int SurfaceProbeCount(IntPtr probe)
        {
            return 0;
        }

        public static long SurfaceProbeGetMacAddress(IntPtr probe, int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        public static long SurfaceProbeGetIpAddress(IntPtr probe, int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>
        /// No client can be made, so the handle is zero.
        /// </summary>
        public static IntPtr SurfaceConnectClientCreate()
        {
            return IntPtr.Zero;
        }

        public static void SurfaceConnectClient(IntPtr client, int port, int address, SurfaceConnStatusCallback callback)
        {
        }

        public static void SurfaceConnectClientDisconnect(IntPtr client)
        {
        }

        public static void SurfaceConnectClientResetSocket(IntPtr client)
        {
        }

        /// <summary>
        /// The message is dropped.
        /// </summary>
        public static void SurfaceConnectClientInfo(IntPtr client, string tag, string info)
        {
        }
    }
}
