/*
 * Runs an action once on the WPF application's dispatcher thread after a delay, using a
 * thread-pool timer whose callback hands the work back to the UI thread. Defer arms or re-arms the
 * single-shot timer and Cancel disarms it. The pending and cancelled flags let a callback that was
 * queued before Cancel skip the action.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace Modules2.Replay.WPF
{
    public class DeferredAction : IDisposable
    {
        public static DeferredAction Create(Action action)
        {
            if (action == null) { throw new ArgumentNullException("action"); }

            return new DeferredAction(action);
        }

        #region Properties

        public bool Pending { get { return m_Pending; } }

        #endregion Properties

        #region Public Methods

        public void Defer(TimeSpan delay)
        {
            // A delay of -1 ms is the infinite timeout, which leaves the timer disarmed, so
            // nothing is pending; any other delay restarts the countdown, so repeated calls push
            // the run further out.
            m_Pending = delay != TimeSpan.FromMilliseconds(-1);
            m_Cancelled = false;

            m_Timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        public void Cancel()
        {
            if (!m_Pending) { return; }

            m_Pending = false;
            // The flag catches a callback already queued on the dispatcher, because the timer
            // change below only stops future ticks.
            m_Cancelled = true;

            m_Timer.Change(TimeSpan.FromMilliseconds(-1), TimeSpan.FromMilliseconds(-1));
        }

        public void Dispose()
        {
            if (m_Timer != null)
            {
                m_Timer.Dispose();
                m_Timer = null;
            }
        }

        #endregion Public Methods

        #region private Constructor


        private DeferredAction(Action action)
        {
            m_Pending = false;
            m_Cancelled = false;

            m_Timer = new Timer(delegate
            {
                if (System.Windows.Application.Current == null) { return; }

                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {

                    m_Pending = false;

                    if (m_Cancelled)
                    {
                        m_Cancelled = false;
                        return;
                    }
                    else
                    {
                        action();
                    }
                }));
            });
        }

        #endregion Constructor

        #region Members

        private Timer m_Timer;
        private bool m_Pending;
        private bool m_Cancelled;

        #endregion Members
    }
}
