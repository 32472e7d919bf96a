/*
 * A disposable contract that exposes a CompositeDisposable, which groups items so they are
 * disposed together.
 */
using System;
using System.Reactive.Disposables;

namespace Application.TORRALIX.Common
{
    public interface ICompositDisposable : IDisposable
    {
        CompositeDisposable Disposables { get; }
    }
}
