// Stand-in for Components.UI.Controls' TimeCodeDisplay event data: the product's shared WPF controls are not here.
using System;

namespace Components.UI.Controls
{
    public class TimeDisplayChangedEventArgs : EventArgs
    {
    }
}
