// Replacement for Framework.UI's DeferAction of two values, written from its callers.
using System;
using System.Windows.Threading;

namespace Framework.UI
{
    /// <summary>
    /// As <see cref="DeferAction{T}"/>, for an action of two values: it runs once calls have
    /// stopped for the given time, with the values of the last call.
    /// </summary>
    public class DeferAction<T1, T2> : IDisposable
    {
        private readonly DeferAction<Tuple<T1, T2>> m_deferAction;

        public DeferAction(Action<T1, T2> action, DispatcherPriority priority, bool useCurrentIndexer)
        {
            m_deferAction = new DeferAction<Tuple<T1, T2>>(values => action(values.Item1, values.Item2), priority, useCurrentIndexer);
        }

        public void Defer(TimeSpan delay, T1 value1, T2 value2)
        {
            m_deferAction.Defer(delay, Tuple.Create(value1, value2));
        }

        public void Dispose()
        {
            m_deferAction.Dispose();
        }
    }
}
