// Stand-in for Components.UI.Controls' ClickAwayTextBox: the product's shared WPF controls are not here.
using System;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A text box that ends its edit on a click elsewhere; the stand-in is a plain text box.
    /// </summary>
    public class ClickAwayTextBox : TextBox
    {
        public event EventHandler<FinishedEditingEventArgs> FinishedEditing;
    }
}
