// Stand-in for FrameWork.Communication4.CLR's native event helpers: the engine's Win32 events are not here.
using System;
using System.Collections.Generic;
using System.Threading;

namespace FrameWork.Communication4.CLR
{
    /// <summary>
    /// Events of this process, named by handle as the native ones are; a handle is valid only
    /// inside this process.
    /// </summary>
    public static class NativeUtilities
    {
        private static readonly Dictionary<IntPtr, EventWaitHandle> ms_events = new Dictionary<IntPtr, EventWaitHandle>();
        private static long ms_lastHandle;

        public static IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name)
        {
            IntPtr handle = new IntPtr(Interlocked.Increment(ref ms_lastHandle));
            lock (ms_events)
            {
                ms_events[handle] = new EventWaitHandle(initialState, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset);
            }
            return handle;
        }

        public static bool SetEvent(IntPtr handle)
        {
            EventWaitHandle waitHandle = GetEvent(handle);
            return waitHandle != null && waitHandle.Set();
        }

        internal static EventWaitHandle GetEvent(IntPtr handle)
        {
            lock (ms_events)
            {
                ms_events.TryGetValue(handle, out EventWaitHandle waitHandle);
                return waitHandle;
            }
        }
    }
}
