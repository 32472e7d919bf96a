// Replacement for Components.UI.Controls' throttled task runner (Utilities.ThrottleSemaphoreSlimTask), written from its callers.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Components.UI.Controls.Utilities
{
    public static class ThrottleSemaphoreSlimTask
    {
        /// <summary>
        /// Runs the action on every item, at most concurrencyLevel at a time, and ends when all have
        /// ended. Once the source is cancelled no further item starts, and OperationCanceledException
        /// is thrown.
        /// </summary>
        public static async Task ForEachAsyncConcurrent<T>(IEnumerable<T> source, Func<T, Task> action, CancellationTokenSource cancellationTokenSource = null, int concurrencyLevel = 1)
        {
            CancellationToken token = cancellationTokenSource == null ? CancellationToken.None : cancellationTokenSource.Token;
            SemaphoreSlim throttle = new SemaphoreSlim(Math.Max(1, concurrencyLevel));
            List<Task> running = new List<Task>();

            async Task Run(T item)
            {
                try
                {
                    await action(item);
                }
                finally
                {
                    throttle.Release();
                }
            }

            foreach (T item in source)
            {
                await throttle.WaitAsync(token);
                running.Add(Run(item));
            }

            await Task.WhenAll(running);
        }
    }
}
