/*
 * Event data with one public, mutable virtual index field.
 */
using System;

namespace Components.UI.Switcher
{
    public class SwitcherSwappedArgs : EventArgs
    {
        public int VirtualIndex;
    }
}
