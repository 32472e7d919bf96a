/*
 * Read-only event data that holds an X and Y pair of doubles, both set once in the constructor.
 */
using System;

namespace Components.UI.Switcher
{
    public class PositionPointValueEventArgs : EventArgs
    {
        public readonly double X;
        public readonly double Y;
        public PositionPointValueEventArgs(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
