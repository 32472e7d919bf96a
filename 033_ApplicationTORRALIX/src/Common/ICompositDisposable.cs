/*
 * A disposable contract that also exposes a Reactive CompositeDisposable for holding grouped
 * disposables.
 */
using System;
using System.Reactive.Disposables;

namespace Application.TORRALIX.Common;

public interface ICompositDisposable : IDisposable
{
    public CompositeDisposable Disposables { get; }
}
