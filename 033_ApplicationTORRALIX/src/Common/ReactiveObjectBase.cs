using System.Reactive.Disposables;
using System.Text.Json.Serialization;
using ReactiveUI;

namespace Application.TORRALIX.Common;

/// <summary>
/// A ReactiveObject that owns its subscriptions and releases them when it is disposed.
/// </summary>
public abstract class ReactiveObjectBase : ReactiveObject, ICompositDisposable
{
    [JsonIgnore]
    public CompositeDisposable Disposables { get; } = new();

    public virtual void Dispose()
    {
        Disposables.Dispose();
    }
}
