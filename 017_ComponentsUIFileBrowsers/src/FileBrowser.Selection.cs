using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Components.UI.WindowedControls;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// Shift selection: every file from the anchor to the item clicked, across the folders'
    /// lists in the order they are shown.
    /// </summary>
    public partial class FileBrowser : ModalWindow
    {
        /// <summary>
        /// Selects the range between the two ends kept in _dictSelectedListBoxIndex (the anchor,
        /// then the new end); when the end comes before the anchor the files are listed from the
        /// end backwards (from the anchor). Without both ends only the item itself is selected.
        /// </summary>
        private void DoMultiSelect(ListBoxItem item)
        {
            ListBoxItem first = ReturnListBoxItem(true);
            ListBoxItem last = ReturnListBoxItem(false);
            var firstListBox = ItemsControl.ItemsControlFromItemContainer(first) as ListBox;
            var lastListBox = ItemsControl.ItemsControlFromItemContainer(last) as ListBox;
            var listBoxes = _listOfExpanders.Select(ex => ex.Content as ListBox).ToList();
            int firstBox = firstListBox == null ? -1 : listBoxes.IndexOf(firstListBox);
            int lastBox = lastListBox == null ? -1 : listBoxes.IndexOf(lastListBox);

            if (firstBox < 0 || lastBox < 0)
            {
                bSelectionIsInReverse = false;
                var itemListBox = ItemsControl.ItemsControlFromItemContainer(item) as ListBox;
                if (itemListBox != null && item.Content is FileIconSource single)
                {
                    SelectListBoxItems(itemListBox, new List<FileIconSource> { single });
                }
                return;
            }

            int firstIndex = firstListBox.ItemContainerGenerator.IndexFromContainer(first);
            int lastIndex = lastListBox.ItemContainerGenerator.IndexFromContainer(last);
            bool reverse = lastBox < firstBox || (lastBox == firstBox && lastIndex < firstIndex);
            bSelectionIsInReverse = reverse;
            if (reverse)
            {
                (firstBox, lastBox) = (lastBox, firstBox);
                (firstIndex, lastIndex) = (lastIndex, firstIndex);
            }

            for (int box = firstBox; box <= lastBox; box++)
            {
                ListBox listBox = listBoxes[box];
                if (listBox == null || _listOfExpanders[box].Visibility != System.Windows.Visibility.Visible)
                {
                    continue;
                }
                List<FileIconSource> files = listBox.Items.OfType<FileIconSource>().ToList();
                int from = box == firstBox ? System.Math.Max(firstIndex, 0) : 0;
                int to = box == lastBox ? System.Math.Min(lastIndex, files.Count - 1) : files.Count - 1;
                if (from > to)
                {
                    continue;
                }
                // In reverse, SelectListBoxItems puts each file first in the selection, so the
                // selection lists the files from the anchor backwards.
                SelectListBoxItems(listBox, files.GetRange(from, to - from + 1));
            }
        }
    }
}
