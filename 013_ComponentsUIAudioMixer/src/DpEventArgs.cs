/*
 * Event arguments that carry one WPF dependency property, set by the constructor, to the handlers
 * of an event.
 */
using System;

namespace Components.UI.AudioMixer
{
    public class DpEventArgs : EventArgs
    {
        public System.Windows.DependencyProperty Property;

        public DpEventArgs(System.Windows.DependencyProperty dp)
        {
            Property = dp;
        }
    }
}
