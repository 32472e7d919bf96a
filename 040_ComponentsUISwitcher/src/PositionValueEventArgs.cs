/*
 * Read-only event data that pairs a new double value with the old value it replaced, so handlers
 * can compare them.
 */
using System;

namespace Components.UI.Switcher
{
    public class PositionValueEventArgs : EventArgs
    {
        public readonly double dNewValue;
        public readonly double dOldValue;
        public PositionValueEventArgs(double newValue, double oldValue)
        {
            dNewValue = newValue;
            dOldValue = oldValue;
        }
    }
}
