// Stand-in for FrameWork.Communication4.CLR's change event: the engine's shared state is not here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Google.ProtocolBuffers;

namespace FrameWork.Communication4.CLR
{
    /// <summary>
    /// The event a <see cref="StateData{T}"/> sets when another holder of its name publishes a
    /// change; a subclass reacts in <see cref="Changed{T}"/>.
    /// </summary>
    public class ManagedEvent : ICallbackInterface
    {
        private readonly IntPtr m_handle = NativeUtilities.CreateEvent(IntPtr.Zero, false, false, null);

        public IntPtr GetEventHandle()
        {
            return m_handle;
        }

        /// <summary>True when the event was set within the time (and resets it).</summary>
        public bool Wait(int milliseconds)
        {
            return NativeUtilities.GetEvent(m_handle).WaitOne(milliseconds);
        }

        public virtual void Changed<T>(StateData<T> data) where T : IBuilderLite
        {
        }

        internal void Signal()
        {
            NativeUtilities.SetEvent(m_handle);
        }

        /// <summary>
        /// The index of the event that was set; events.Count when the cancel event was set, and
        /// events.Count + 1 when the time ran out.
        /// </summary>
        public static int WaitForMultipleEvents(List<IntPtr> events, IntPtr cancelEvent, uint milliseconds)
        {
            List<WaitHandle> handles = events.Concat(new[] { cancelEvent }).Select(h => (WaitHandle)NativeUtilities.GetEvent(h)).ToList();
            int timeout = milliseconds == UInt32.MaxValue ? Timeout.Infinite : (int)Math.Min(milliseconds, (uint)int.MaxValue);
            int index = WaitHandle.WaitAny(handles.ToArray(), timeout);
            return index == WaitHandle.WaitTimeout ? events.Count + 1 : index;
        }
    }
}
