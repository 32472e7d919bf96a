// Stand-in for Components.UI.Controls' edit event data: the product's shared WPF controls are not here.
using System;
using System.Windows.Input;

namespace Components.UI.Controls
{
    public class FinishedEditingEventArgs : EventArgs
    {
        /// <summary>Where the focus goes on leaving the editor (Next unless the user went back).</summary>
        public FocusNavigationDirection Direction { get; set; } = FocusNavigationDirection.Next;
    }
}
