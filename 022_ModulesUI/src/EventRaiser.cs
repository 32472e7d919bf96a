using System;

namespace Modules.UI
{
    /// <summary>
    /// Utility class so the caller code doesnt need to do it's own null checks. <br></br>
    /// EventHandler fooChanged = null;<br></br>
    /// ... fooChanged.raise(this); <br></br>
    /// will never throw a null ref exception
    /// </summary>
    public static class EventRaiser
    {
        /// <summary>
        /// Calls the handler only when it is non-null, so unsubscribed events can be raised without
        /// a null check.
        /// </summary>
        public static void Raise(this EventHandler handler, object sender)
        {
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Wraps the value in a new EventArgs&lt;T&gt; for each raise.
        /// </summary>
        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            if (handler != null)
                handler(sender, new EventArgs<T>(value));
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T value)
            where T : EventArgs
        {
            if (handler != null)
                handler(sender, value);
        }

        /// <summary>
        /// Passes an existing EventArgs&lt;T&gt; through unchanged instead of wrapping it again.
        /// </summary>
        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, EventArgs<T> value)
        {
            if (handler != null)
                handler(sender, value);
        }
    }
}
