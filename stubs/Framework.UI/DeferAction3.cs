// Replacement for Framework.UI's DeferAction of three values, written from its callers.
using System;
using System.Windows.Threading;

namespace Framework.UI
{
    /// <summary>
    /// As <see cref="DeferAction{T}"/>, for an action of three values: it runs once calls have
    /// stopped for the given time, with the values of the last call.
    /// </summary>
    public class DeferAction<T1, T2, T3> : IDisposable
    {
        private readonly DeferAction<Tuple<T1, T2, T3>> m_deferAction;

        public DeferAction(Action<T1, T2, T3> action, DispatcherPriority priority)
        {
            m_deferAction = new DeferAction<Tuple<T1, T2, T3>>(values => action(values.Item1, values.Item2, values.Item3), priority);
        }

        public void Defer(TimeSpan delay, T1 value1, T2 value2, T3 value3)
        {
            m_deferAction.Defer(delay, Tuple.Create(value1, value2, value3));
        }

        public void Dispose()
        {
            m_deferAction.Dispose();
        }
    }
}
