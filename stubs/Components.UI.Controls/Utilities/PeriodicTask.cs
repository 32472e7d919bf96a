// Replacement for Components.UI.Controls' PeriodicTask, written from its callers.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Components.UI.Controls.Utilities
{
    public static class PeriodicTask
    {
        /// <summary>Runs the actions one after another, waiting the interval before each; a cancellation stops the rest.</summary>
        public static async Task RunSuccessive(TimeSpan interval, CancellationToken cancellationToken, params Action[] actions)
        {
            foreach (Action action in actions)
            {
                await Task.Delay(interval, cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                action();
            }
        }
    }
}
