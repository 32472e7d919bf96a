using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;

namespace Modules2.Replay.WPF
{
    public partial class MainWindow
    {
        /// <summary>
        /// Selects the tags grid's cells that hold the given tags (what SelectedTagData gave
        /// before the grid was rebuilt); with focus, the first of them becomes the current cell.
        /// </summary>
        public void SetSelectedTags(List<TagData> tagData, bool focus)
        {
            if (TagsDataGrid == null || tagData == null)
                return;

            TagsDataGrid.SelectedCells.Clear();
            DataGridCellInfo first = default(DataGridCellInfo);
            bool found = false;
            foreach (object item in TagsDataGrid.Items)
            {
                DataRowView rowView = item as DataRowView;
                if (rowView == null)
                    continue;
                foreach (DataGridColumn column in TagsDataGrid.Columns)
                {
                    int index = column.DisplayIndex;
                    if (index < 0 || index >= rowView.Row.ItemArray.Length)
                        continue;
                    if (rowView.Row.ItemArray[index] is TagData data && tagData.Contains(data))
                    {
                        DataGridCellInfo cell = new DataGridCellInfo(rowView, column);
                        TagsDataGrid.SelectedCells.Add(cell);
                        if (!found)
                        {
                            first = cell;
                            found = true;
                        }
                    }
                }
            }

            if (focus && found)
            {
                TagsDataGrid.CurrentCell = first;
                TagsDataGrid.ScrollIntoView(first.Item, first.Column);
                TagsDataGrid.Focus();
            }
        }
    }
}
