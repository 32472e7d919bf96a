// Components.UI.Controls' TimeCodeDisplay event data, the product's own, written from its callers.
using System;

namespace Components.UI.Controls
{
    public class TimeDisplayChangedEventArgs : EventArgs
    {
    }
}
