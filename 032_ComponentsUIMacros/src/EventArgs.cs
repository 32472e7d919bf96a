/*
 * Event arguments carrying two values of independent generic types, set once through the
 * constructor.
 */
namespace Components.UI.Macros
{
    public class EventArgs<T, U> : System.EventArgs
    {
        public T TValue { get; private set; }
        public U UValue { get; private set; }

        public EventArgs(T tVal, U uVal)
        {
            TValue = tVal;
            UValue = uVal;
        }
    }
}
