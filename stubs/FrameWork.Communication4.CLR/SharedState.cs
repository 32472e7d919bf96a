// Stand-in for the engine's shared-state server: the frame controller that holds the states is not here.
using System;
using System.Collections.Generic;

namespace FrameWork.Communication4.CLR
{
    /// <summary>
    /// The states of this process by name: the bytes last published under each name and how many
    /// times it was published. It holds what it is given and nothing else.
    /// </summary>
    internal static class SharedState
    {
        internal sealed class Entry
        {
            public byte[] Bytes;
            public long Version;
            public readonly List<WeakReference<ICallbackInterface>> Callbacks = new List<WeakReference<ICallbackInterface>>();
        }

        private static readonly Dictionary<string, Entry> ms_entries = new Dictionary<string, Entry>(StringComparer.Ordinal);

        internal static readonly object Lock = new object();

        /// <summary>The entry of the name, made empty (version 0, no bytes) on first use.</summary>
        internal static Entry Get(string name)
        {
            if (!ms_entries.TryGetValue(name, out Entry entry))
            {
                entry = new Entry();
                ms_entries[name] = entry;
            }
            return entry;
        }
    }
}
