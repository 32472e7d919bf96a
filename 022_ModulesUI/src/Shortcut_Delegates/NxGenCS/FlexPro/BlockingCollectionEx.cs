/*
 * Awaits an item from a BlockingCollection by polling TryTake with short delays until one arrives
 * or the token is cancelled.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

public static class BlockingCollectionEx
{
    public static async Task<T> TakeAsync<T>(this BlockingCollection<T> bc, CancellationToken token,
        int inner_delay = 10)
    {
        while (token.IsCancellationRequested == false)
        {
            if (bc.TryTake(out var result))
                return result;

            // The delay ignores the token, so a cancellation is only noticed after the current
            // wait ends.
            await Task.Delay(inner_delay).ConfigureAwait(false);
        }

        throw new OperationCanceledException();
    }
}
