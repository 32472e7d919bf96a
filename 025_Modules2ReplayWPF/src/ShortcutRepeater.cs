using System;
using System.Threading;
using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Triggers a shortcut again and again while a control-surface button is held: first after the
    /// delay, then at every interval, until it is cancelled. The triggers run on the thread that
    /// started it when that thread has a synchronization context (the UI thread).
    /// </summary>
    public class ShortcutRepeater : IDisposable
    {
        private readonly ShortcutEventArgs m_Args;
        private readonly TimeSpan m_Delay;
        private readonly TimeSpan m_Interval;
        private readonly object m_Lock = new object();
        private Timer m_Timer;
        private SynchronizationContext m_Context;
        private bool m_Cancelled;

        public ShortcutRepeater(string name, ShortcutEventArgs args, TimeSpan delay, TimeSpan interval)
        {
            Name = name;
            m_Args = args ?? new ShortcutEventArgs();
            m_Delay = delay;
            m_Interval = interval > TimeSpan.Zero ? interval : TimeSpan.FromMilliseconds(100);
        }

        public string Name { get; private set; }

        /// <summary>
        /// The value that each trigger carries.
        /// </summary>
        public object Value
        {
            get { return m_Args.Value; }
        }

        public void Start()
        {
            lock (m_Lock)
            {
                if (m_Cancelled || m_Timer != null)
                    return;
                m_Context = SynchronizationContext.Current;
                m_Timer = new Timer(OnTick, null, m_Delay, m_Interval);
            }
        }

        public void Cancel()
        {
            lock (m_Lock)
            {
                m_Cancelled = true;
                m_Timer?.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                m_Cancelled = true;
                m_Timer?.Dispose();
                m_Timer = null;
            }
        }

        private void OnTick(object state)
        {
            if (m_Cancelled)
                return;
            if (m_Context != null)
                m_Context.Post(s => Trigger(), null);
            else
                Trigger();
        }

        private void Trigger()
        {
            if (!m_Cancelled)
                Shortcuts.GetShortcuts().TriggerShortcut(Name, m_Args);
        }
    }
}
