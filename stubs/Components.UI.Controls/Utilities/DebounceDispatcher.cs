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
        /// The same with one typed parameter handed to the action.
        /// </summary>
        public void Debounce<T>(int interval, Action<T> action, T param,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null, bool omit = false)
        {
            Schedule(interval, action == null ? null : () => action(param), priority, disp, omit);
        }

        /// <summary>
        /// The same with two parameters handed to the action.
        /// </summary>
        public void Debounce<T1, T2>(int interval, Action<T1, T2> action, T1 param1, T2 param2,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null, bool omit = false)
        {
            Schedule(interval, action == null ? null : () => action(param1, param2), priority, disp, omit);
        }

        /// <summary>
        /// The same with five parameters handed to the action.
        /// </summary>
        public void Debounce<T1, T2, T3, T4, T5>(int interval, Action<T1, T2, T3, T4, T5> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null, bool omit = false)
        {
            Schedule(interval, action == null ? null : () => action(param1, param2, param3, param4, param5), priority, disp, omit);
        }

        private DateTime timerStarted = DateTime.MinValue;

        /// <summary>
        /// Runs the action at most once every <paramref name="interval"/> milliseconds: a call
        /// inside the window of the first one replaces the pending action without moving the time
        /// it runs.
        /// </summary>
        public void Throttle(int interval, Action<object> action, object param = null,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher disp = null)
        {
            DateTime now = DateTime.UtcNow;
            double elapsed = (now - timerStarted).TotalMilliseconds;
            if (timer != null && elapsed < interval)
            {
                interval -= (int)elapsed;
            }
            else
            {
                timerStarted = now;
            }
            Schedule(interval, action == null ? null : () => action(param), priority, disp, false);
        }

        private void Schedule(int interval, Action run, DispatcherPriority priority, Dispatcher disp, bool omit)
        {
            timer?.Stop();
            timer = null;

            if (omit || run == null)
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
                run();
            }, disp ?? Dispatcher.CurrentDispatcher);
            timer.Start();
        }
    }
}
