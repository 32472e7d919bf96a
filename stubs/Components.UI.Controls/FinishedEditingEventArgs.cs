// Stand-in for Components.UI.Controls' edit event data: the product's shared WPF controls are not here.
using System;

namespace Components.UI.Controls
{
    public class FinishedEditingEventArgs : EventArgs
    {
    }
}
