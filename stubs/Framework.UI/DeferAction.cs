// Replacement for Framework.UI's DeferAction, written from its callers.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Framework.UI
{
    /// <summary>
    /// Runs an action once calls have stopped for the given time, with the value of the last call:
    /// each Defer restarts the wait. The action runs on the application's dispatcher at the given
    /// priority, or on a timer thread when there is no application.
    /// </summary>
    public class DeferAction<T> : IDisposable
    {
        private readonly Action<T> m_action;
        private readonly DispatcherPriority m_priority;
        private readonly object m_lock = new object();
        private System.Threading.Timer m_timer;
        private T m_value;
        private bool m_disposed;
        private bool m_pending;

        /// <summary>useCurrentIndexer is an option of the product's framework; here every call is deferred alike.</summary>
        public DeferAction(Action<T> action, DispatcherPriority priority, bool useCurrentIndexer)
        {
            m_action = action;
            m_priority = priority;
        }

        public DeferAction(Action<T> action, DispatcherPriority priority) : this(action, priority, false)
        {
        }

        /// <summary>
        /// Drops a pending run; later calls to Defer do nothing.
        /// </summary>
        public void Dispose()
        {
            lock (m_lock)
            {
                m_disposed = true;
                m_pending = false;
                m_timer?.Dispose();
                m_timer = null;
            }
        }

        public void Defer(TimeSpan delay, T value)
        {
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                m_value = value;
                m_pending = true;
                if (m_timer == null)
                {
                    m_timer = new System.Threading.Timer(_ => Run());
                }
                m_timer.Change(delay, System.Threading.Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>Defers again with the value of the last call (default(T) before any).</summary>
        public void Defer(TimeSpan delay)
        {
            T value;
            lock (m_lock)
            {
                value = m_value;
            }
            Defer(delay, value);
        }

        /// <summary>True while a run is waiting for its delay to pass.</summary>
        public bool IsCurrentlyDeferring()
        {
            lock (m_lock)
            {
                return m_pending;
            }
        }

        private void Run()
        {
            T value;
            lock (m_lock)
            {
                value = m_value;
                m_pending = false;
            }
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                m_action(value);
            }
            else
            {
                dispatcher.BeginInvoke(m_priority, m_action, value);
            }
        }
    }
}
