// Components.UI.Controls' QuadSpinner event data, the product's own, written from its callers.
using System;

namespace Components.UI.Controls
{
    public class QuadChangedEventArgs : EventArgs
    {
    }
}
