// Replacement for Framework.UI's AbortableTask, written from its callers.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Framework.UI
{
    /// <summary>
    /// Work that runs in the background and is stopped through the cancellation token it is given:
    /// Abort cancels the token, and the work ends where it next looks at it. When the work has
    /// returned, completed runs (if given).
    /// </summary>
    public class AbortableTask
    {
        private readonly Action<CancellationToken> m_work;
        private readonly Action m_completed;
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private Task m_task;

        public AbortableTask(Action<CancellationToken> work, Action completed = null)
        {
            m_work = work;
            m_completed = completed;
        }

        public void StartVoid()
        {
            CancellationToken token = m_cancel.Token;
            m_task = Task.Run(() =>
            {
                m_work(token);
                m_completed?.Invoke();
            });
        }

        /// <summary>
        /// True from StartVoid until the work (and completed) has returned.
        /// </summary>
        public bool IsAlive
        {
            get { return m_task != null && !m_task.IsCompleted; }
        }

        public void Abort()
        {
            m_cancel.Cancel();
        }
    }

    /// <summary>
    /// Work on a background thread that is handed a state when started. Abort gives the work up:
    /// .NET cannot stop a thread from outside, so the work runs to its end.
    /// </summary>
    public class AbortableTask<T>
    {
        private readonly Action<T> m_work;

        public AbortableTask(Action<T> work)
        {
            m_work = work;
        }

        public void StartVoid(T state)
        {
            new Thread(() => m_work(state)) { IsBackground = true }.Start();
        }

        public void Abort()
        {
        }
    }
}
