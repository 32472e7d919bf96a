using System;
using System.Windows.Controls;
using Components.UI.Controls;
using Components.UI.WindowedControls;
using Framework.UI.Localization;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// The name filter: each folder's list shows only the files whose name holds the filter text
    /// (FilterByFileName); the "Filter" placeholder filters nothing.
    /// </summary>
    public partial class FileBrowser : ModalWindow
    {
        /// <summary>
        /// Applies the current filter text to the expander's list.
        /// </summary>
        private void eh(Expander expander)
        {
            if (!(expander?.Content is ListBox listBox))
            {
                return;
            }
            string filter = _filterText.ToString();
            bool isFiltering = filter.Length > 0 && ControlsHelper.FastNotEquals(filter, LocalizedString.GetStringResource("Filter"));
            listBox.Items.Filter = isFiltering ? FilterByFileName : (Predicate<object>)null;
        }

        /// <summary>
        /// Shows all of the list's files again once the filter text is cleared.
        /// </summary>
        private bool OnFilterClearedListBox(ListBox listBox)
        {
            if (listBox != null)
            {
                listBox.Items.Filter = null;
            }
            return true;
        }
    }
}
