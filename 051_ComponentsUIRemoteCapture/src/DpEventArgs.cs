/*
 * Event arguments that carry one dependency property, set by the constructor.
 */
using System;
using System.Windows;

namespace Components.UI.RemoteCapture
{
    public class DpEventArgs : EventArgs
    {
        public DependencyProperty Property;

        public DpEventArgs(DependencyProperty dp)
        {
            Property = dp;
        }
    }
}
