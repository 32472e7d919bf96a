// Replacement for Components.UI.Controls' PeriodicTaskFactory, written from its callers.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Components.UI.Controls.Utilities
{
    /// <summary>
    /// Runs an action again and again on a pool thread, an interval apart, until its token is
    /// cancelled.
    /// </summary>
    public static class PeriodicTaskFactory
    {
        /// <summary>
        /// The first run comes at once with <paramref name="runImmediately"/>, else after one
        /// interval; each run waits for the one before it. The task ends, without an exception,
        /// when the token is cancelled.
        /// </summary>
        public static Task PeriodicAsync(Func<Task> action, TimeSpan interval, CancellationToken cancellationToken, bool runImmediately = false)
        {
            TimeSpan wait = interval < TimeSpan.Zero ? TimeSpan.Zero : interval;
            return Task.Run(async () =>
            {
                try
                {
                    if (!runImmediately)
                    {
                        await Task.Delay(wait, cancellationToken);
                    }
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        await action();
                        await Task.Delay(wait, cancellationToken);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
        }
    }
}
