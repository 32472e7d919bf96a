// Replacement for Components.UI.Controls' DebounceDispatcher, written from its callers.
using System;
using System.Windows.Threading;

namespace Components.UI.Controls.Utilities
{
    /// <summary>
    /// Runs an action once calls have stopped arriving for a given time: each call restarts the
    /// wait and replaces the pending action.
    /// </summary>
    public class DebounceDispatcher
    {
        private DispatcherTimer timer;

        /// <summary>
        /// Runs the action with the parameter <paramref name="interval"/> milliseconds after the
        /// last call, on the dispatcher given (else the calling thread's). With
        /// <paramref name="omit"/> the pending action is dropped and nothing new is queued.
        /// </summary>
        public void Debounce(int interval, Action<object> action, object param = null,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null, bool omit = false)
        {
            Debounce<object, object>(interval, action == null ? null : (first, second) => action(first), param, null, priority, disp, omit);
        }

        /// <summary>
        /// The same with two parameters handed to the action.
        /// </summary>
        public void Debounce<T1, T2>(int interval, Action<T1, T2> action, T1 param1, T2 param2,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null, bool omit = false)
        {
            timer?.Stop();
            timer = null;

            if (omit || action == null)
            {
                return;
            }

            timer = new DispatcherTimer(TimeSpan.FromMilliseconds(interval), priority, (sender, e) =>
            {
                DispatcherTimer elapsed = (DispatcherTimer)sender;
                elapsed.Stop();
                if (timer == elapsed)
                {
                    timer = null;
                }
                action(param1, param2);
            }, disp ?? Dispatcher.CurrentDispatcher);
            timer.Start();
        }
    }
}
