using System;

namespace Modules.UI
{
    /// <summary>
    /// substitute for generic if there is a need for complex events
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            // Sets the value once. The private setter keeps it fixed afterwards.
            Value = value;
        }

        public T Value { get; private set; }
    }
}
