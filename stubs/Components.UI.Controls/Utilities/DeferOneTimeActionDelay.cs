// Replacement for Components.UI.Controls' DeferOneTimeActionDelay, written from its callers.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Components.UI.Controls.Utilities
{
    /// <summary>Runs an action once after a delay; a new request before then replaces the pending one.</summary>
    public static class DeferOneTimeActionDelay
    {
        private static CancellationTokenSource _pending;
        private static readonly object _lock = new object();

        public static void DoDelayAction<T>(Action<T> action, T value, TimeSpan delay)
        {
            CancellationTokenSource cancellation = new CancellationTokenSource();
            lock (_lock)
            {
                _pending?.Cancel();
                _pending = cancellation;
            }
            Task.Delay(delay, cancellation.Token).ContinueWith(task =>
            {
                if (!task.IsCanceled)
                    action(value);
            }, TaskScheduler.Default);
        }
    }
}
