/*
 * Carries one value of any type with an event; it is set only at construction.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class EventArgs<T> : System.EventArgs
    {
        public T ItemChanged { get; private set; }

        public EventArgs(T val)
        {
            ItemChanged = val;
        }
    }
}
