// Stand-in for Components.UI.Controls' QuadSpinner event data: the product's shared WPF controls are not here.
using System;

namespace Components.UI.Controls
{
    public class QuadChangedEventArgs : EventArgs
    {
    }
}
