using System;

namespace Application.TORRALIX.Common;

public static class DisposableExtensions
{
    /// <summary>
    /// Hands the subscription or command to its owner, which disposes it with itself.
    /// </summary>
    public static T AddToDisposables<T>(this T disposable, ICompositDisposable owner) where T : IDisposable
    {
        owner.Disposables.Add(disposable);
        return disposable;
    }
}
