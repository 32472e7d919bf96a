// Stand-in for FrameWork.Communication4.CLR's shared state: the engine's frame controller is not here.
using System;
using System.Linq;
using Google.ProtocolBuffers;

namespace FrameWork.Communication4.CLR
{
    /// <summary>
    /// A local builder bound to a named state. Within this process every StateData of the same name
    /// shares what is published: <see cref="ChangedAndSync"/> publishes the builder, <see cref="Sync"/>
    /// reads the last published state back into it. Nothing arrives from outside the process.
    /// </summary>
    public class StateData<T> : IDisposable where T : IBuilderLite
    {
        private readonly string m_name;
        private readonly IBuilderLite m_data;
        private readonly ICallbackInterface m_callback;
        private readonly bool m_requiresRestoreDefaults;
        private long m_version;
        private byte[] m_syncedBytes = new byte[0];

        public StateData(string name, IBuilderLite data)
            : this(name, data, null)
        {
        }

        /// <summary>Reads the state already published under the name, if any, into the builder.</summary>
        public StateData(string name, IBuilderLite data, ICallbackInterface callback)
        {
            m_name = name;
            m_data = data;
            m_callback = callback;
            lock (SharedState.Lock)
            {
                SharedState.Entry entry = SharedState.Get(m_name);
                m_requiresRestoreDefaults = entry.Bytes == null;
                if (m_callback != null)
                {
                    entry.Callbacks.Add(new WeakReference<ICallbackInterface>(m_callback));
                }
                Pull(entry);
            }
        }

        /// <summary>The builder given to the constructor; <see cref="Sync"/> changes it in place.</summary>
        public T GetData()
        {
            return (T)m_data;
        }

        public ICallbackInterface GetCallback()
        {
            return m_callback;
        }

        /// <summary>True when nothing had been published under the name when this object was made.</summary>
        public bool RequiresRestoreDefaults()
        {
            return m_requiresRestoreDefaults;
        }

        /// <summary>True when another holder of the name published since this one last read or wrote.</summary>
        public bool SyncNeeded()
        {
            lock (SharedState.Lock)
            {
                return SharedState.Get(m_name).Version != m_version;
            }
        }

        /// <summary>Reads the last published state into the builder; local changes not yet published are dropped.</summary>
        public bool Sync()
        {
            lock (SharedState.Lock)
            {
                Pull(SharedState.Get(m_name));
            }
            return true;
        }

        /// <summary>
        /// Publishes the builder when it changed. When another holder published first, nothing is
        /// published: the builder is read back from the shared state and false tells the caller to
        /// make its change again.
        /// </summary>
        public bool ChangedAndSync()
        {
            lock (SharedState.Lock)
            {
                SharedState.Entry entry = SharedState.Get(m_name);
                if (entry.Version != m_version)
                {
                    Pull(entry);
                    return false;
                }
                byte[] bytes = m_data.WeakBuildPartial().ToByteArray();
                if (entry.Bytes != null && bytes.SequenceEqual(m_syncedBytes))
                {
                    return true;
                }
                Publish(entry, bytes);
                return true;
            }
        }

        /// <summary>
        /// Publishes the builder as the latest state, over what another holder may have published.
        /// </summary>
        public void Changed()
        {
            lock (SharedState.Lock)
            {
                Publish(SharedState.Get(m_name), m_data.WeakBuildPartial().ToByteArray());
            }
        }

        private void Publish(SharedState.Entry entry, byte[] bytes)
        {
            entry.Bytes = bytes;
            entry.Version++;
            m_version = entry.Version;
            m_syncedBytes = bytes;
            foreach (WeakReference<ICallbackInterface> reference in entry.Callbacks.ToList())
            {
                if (!reference.TryGetTarget(out ICallbackInterface callback))
                {
                    entry.Callbacks.Remove(reference);
                }
                else if (callback != m_callback)
                {
                    (callback as ManagedEvent)?.Signal();
                }
            }
        }

        /// <summary>
        /// Lets go of the state: this holder's callback is told of no more changes. What was
        /// published stays for the other holders of the name.
        /// </summary>
        public void Dispose()
        {
            if (m_callback == null)
            {
                return;
            }
            lock (SharedState.Lock)
            {
                SharedState.Get(m_name).Callbacks.RemoveAll(reference => !reference.TryGetTarget(out ICallbackInterface callback) || callback == m_callback);
            }
        }

        private void Pull(SharedState.Entry entry)
        {
            m_version = entry.Version;
            if (entry.Bytes == null)
            {
                return;
            }
            m_data.WeakClear();
            m_data.WeakMergeFrom(ByteString.CopyFrom(entry.Bytes));
            m_syncedBytes = entry.Bytes;
        }
    }
}
