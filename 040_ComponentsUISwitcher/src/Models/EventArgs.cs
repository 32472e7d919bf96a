/*
 * Carries one value of type T to handlers through the UiSpeedChanged property.
 */
using System;

namespace Components.UI.Switcher.Models
{
    public class EventArgs<T> : EventArgs
    {
        public T UiSpeedChanged
        {
            get; private set;
        }

        public EventArgs(T val)
        {
            UiSpeedChanged = val;
        }
    }
}
