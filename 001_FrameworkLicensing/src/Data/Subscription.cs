/*
 * Wraps a callback for one payload type so values can be posted through the non-generic
 * ISubscription interface. Post ignores values not assignable to T. When a Dispatcher was
 * supplied, Post runs the callback synchronously on that dispatcher's thread. Dispose asks the
 * host to unsubscribe using the Guid generated at construction.
 */
namespace Framework.Licensing.Data;
using System;
using System.Windows.Threading;

public interface ISubscription : IDisposable {
    Type ForType { get; }
    Guid SubscriptionId { get; }
    internal void Post(object value);
}

internal sealed class Subscription<T> : ISubscription where T : Data.LicenseObject {
    public Type ForType { get; init; } = typeof(T);
    public Guid SubscriptionId { get; init; } = Guid.NewGuid();

    private readonly Action<T>? m_callback;
    private readonly Dispatcher? m_dispatcher;
    private readonly LicensingCommunicationServer? m_host;

    public Subscription(LicensingCommunicationServer host, Action<T> callback, Dispatcher? dispatcher = null) {
        this.m_host = host;
        this.m_callback = callback;
        this.m_dispatcher = dispatcher;
    }

    public void Dispose() {
        if (m_host == null) return;
        m_host.Unsubscribe(SubscriptionId);
    }

    void ISubscription.Post(object value) {
        if (m_callback == null) return;
        // Assignability lets base types match subtypes; for example, a LicenseWarning reaches a
        // LicenseMessage subscriber but not a LicenseException one.
        if (!value.GetType().IsAssignableTo(ForType)) return;

        if (m_dispatcher != null) {
            m_dispatcher.Invoke(() => m_callback((T)value));
        } else {
            m_callback((T)value);
        }
    }
}
