// Stand-in for Components.UI.Controls' UserChangedComboBox: the product's shared WPF controls are not here.
using System;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A combo box that tells a selection made by the user through its drop-down from one made in code.
    /// </summary>
    public class UserChangedComboBox : ComboBox
    {
        private object m_lastSelection;

        /// <summary>
        /// Raised when the drop-down closes on another item than it opened on.
        /// </summary>
        public event EventHandler<EventArgs> SelectionChangedByUser;

        protected override void OnDropDownOpened(EventArgs e)
        {
            m_lastSelection = SelectedItem;
            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            if (m_lastSelection != SelectedItem)
                SelectionChangedByUser?.Invoke(this, EventArgs.Empty);
            m_lastSelection = null;
            base.OnDropDownClosed(e);
        }
    }
}
