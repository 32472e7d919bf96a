// Stand-in for Components.UI.Controls' EditableListView: the product's shared WPF controls are not here.
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A list whose items' names are edited in place (a text box in the item template).
    /// </summary>
    public class EditableListView : ListView
    {
        /// <summary>
        /// True while a text box inside the list has the keyboard focus, that is while an item is
        /// being renamed.
        /// </summary>
        public bool IsEditing
        {
            get { return IsKeyboardFocusWithin && Keyboard.FocusedElement is TextBox; }
        }
    }
}
