/*
 * Edits the styling of the tag cells selected in the main window's tags grid from a popup: text
 * alignment, font size, bold, italic, underline, the tag name, and a reset of styles or column and
 * row layout. Each editing handler copies m_MainWindow.SelectedTagData into a new list and writes
 * the chosen value to every item in it. The Force and Clear selection methods let other code set
 * this panel's radio buttons to match a selection, and the Force methods detach the Checked
 * handler so nothing is written back to the tags. Keyboard navigation treats the grid as one flat
 * index, row * Tags.NO_TAGS_COL + column, and moves or extends the grid selection with wraparound.
 * Loading inside an open popup switches the grid to CellOrRowHeader selection and selects the
 * first cell; unloading restores Cell mode.
 */
using Components.UI.Ext;
using Components.UI.Styles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Modules2.Replay.WPF.Controls;

/// <summary>
/// Interaction logic for TaggingButtonPropertyPanel.xaml
/// </summary>
public partial class TaggingButtonPropertyPanel : System.Windows.Controls.UserControl, INotifyPropertyChanged
{
    /// <summary>
    /// Static, so it is resolved once for the type and shared by every panel. It is null unless the
    /// application's main window is already a MainWindow when the type is first used, and nearly
    /// every handler here dereferences it without a check.
    /// </summary>
    private static MainWindow m_MainWindow = (Application.Current as App)?.MainWindow as MainWindow;
    private string m_LabelText;

    /// <summary>
    /// When false, OnLoaded skips selecting the first cell and sets this back to true, so a false
    /// value suppresses only one load.
    /// </summary>
    public bool SelectFirstCellOnOpened { get; set; } = true;
    /// <summary>
    /// Held false while TexInputOnPreviewKeyDown changes the grid selection and set back to true
    /// afterwards.
    /// </summary>
    public bool UpdateLastSelectedIndex { get; set; } = true;
    /// <summary>
    /// -1 means no cached index yet; the LastSelectedIndex getter then derives one from the grid.
    /// </summary>
    private int m_lastSelectedIndex = -1;

    public TaggingButtonPropertyPanel()
    {
        InitializeComponent();
        // Bindings in the XAML resolve against this panel's own properties, such as LabelText.
        DataContext = this;

        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Undoes OnLoaded: clears the grid selection and returns to plain Cell selection mode.
        m_MainWindow.TagsDataGrid.UnselectAllCells();
        m_MainWindow.TagsDataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var parentPopup = Parent as Popup;

        // Selection only happens when this panel is the direct child of a Popup that is open at
        // load time.
        if (parentPopup != null && parentPopup.IsOpen && SelectFirstCellOnOpened)
        {
            m_MainWindow.TagsDataGrid.SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;
            // Needs at least one row and one column in the grid, otherwise Items[0] or Columns[0]
            // throws.
            m_MainWindow.TagsDataGrid.SelectedCells.Add(new DataGridCellInfo(m_MainWindow.TagsDataGrid.Items[0], m_MainWindow.TagsDataGrid.Columns[0]));
            m_MainWindow.TagsDataGrid.ScrollIntoView(m_MainWindow.TagsDataGrid.Items[0]);
        }
        else
        {
            SelectFirstCellOnOpened = true;
        }
    }

    private void NotifyPropertyChanged(string property)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }

    public int LastSelectedIndex
    {
        get
        {
            // Once set, the cached value is returned from here on and the grid is not consulted
            // again.
            if (m_lastSelectedIndex >= 0)
            {
                return m_lastSelectedIndex;
            }

            // Uses the most recently added selected cell, so the grid must have at least one
            // selected cell; TexInputOnPreviewKeyDown checks this before reading. With 4 columns
            // per row, row 2 and display column 1 give 2 * 4 + 1 = 9.
            var cell = m_MainWindow.TagsDataGrid.SelectedCells[m_MainWindow.TagsDataGrid.SelectedCells.Count - 1];
            int cellIndex = m_MainWindow.TagsDataGrid.Items.IndexOf(cell.Item) * Tags.NO_TAGS_COL + cell.Column.DisplayIndex;

            // IndexOf returns -1 for an item not in Items, which normally makes the index
            // negative; that case falls back to 0.
            if (cellIndex >= 0)
            {
                m_lastSelectedIndex = cellIndex;
            }
            else
            {
                m_lastSelectedIndex = 0;
            }

            return m_lastSelectedIndex;
        }

        set
        {
            // Negative input clamps to 0, so the setter can never restore the -1 state that makes
            // the getter recompute.
            if (value >= 0)
            {
                m_lastSelectedIndex = value;
            }
            else
            {
                m_lastSelectedIndex = 0;
            }
        }
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        // Only acts when the panel is hosted directly in a Popup.
        var parentPopup = Parent as Popup;

        if (parentPopup != null)
        {
            parentPopup.IsOpen = false;
            m_MainWindow.TagsDataGrid.UnselectAllCells();
        }
    }

    #region TabStyling Events

    #region Text Alignment Events

    private void HorizontalTextAlignmentRadioButton_Checked(object sender, RoutedEventArgs e)
    {
        var button = sender as RadioButton;

        if (button == null)
        {
            return;
        }

        // The button's Tag holds the enum member name, such as "Left"; an empty Tag or a name that
        // does not parse leaves the tags unchanged.
        var alignmentName = button.Tag as string;

        if (string.IsNullOrEmpty(alignmentName) ||
            Enum.TryParse(alignmentName, out HorizontalAlignment align) == false)
        {
            return;
        }

        // Loops over a snapshot copy, so any change to SelectedTagData caused by the assignments
        // does not affect the loop.
        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].HorizontalTextAlignment = align;
        }
    }

    private void VerticalTextAlignmentRadioButton_Checked(object sender, RoutedEventArgs e)
    {
        var button = sender as RadioButton;

        if (button == null)
        {
            return;
        }

        var alignmentName = button.Tag as string;

        // Same rule as the horizontal handler, parsed as VerticalAlignment.
        if (string.IsNullOrEmpty(alignmentName) ||
            Enum.TryParse(alignmentName, out VerticalAlignment align) == false)
        {
            return;
        }

        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].VerticalTextAlignment = align;
        }
    }

    #endregion // Text Alignment Events

    private void TextSizeSlider_ValueChanged(object sender, Components.UI.Controls.TextSliderValueChangedEventArgs e)
    {
        var textSlider = sender as Components.UI.Controls.TextSlider;

        if (textSlider == null)
        {
            return;
        }

        double size = textSlider.Value;

        // Zero or negative slider values are ignored.
        if (size <= 0.0)
        {
            return;
        }

        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].FontSize = size;
        }
    }


    private void TextSize_Checked(object sender, RoutedEventArgs e)
    {
        RadioButton button = sender as RadioButton;

        if (button is null || button.Tag is null)
        {
            return;
        }

        // The Tag can be any IConvertible, such as a double or a numeric string; a string is
        // parsed with the current culture and a non-numeric one throws.
        var iConvertable = button.Tag as IConvertible;

        if (iConvertable is null)
        {
            return;
        }

        double size = iConvertable.ToDouble(null);

        if (size <= 0)
        {
            return;
        }

        // The preview text shows the chosen size.
        TextSizeTextBlock.FontSize = size;

        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].FontSize = size;
        }
    }

    /// <summary>
    /// Bold is applied on check; the Unchecked handler sets Normal instead of restoring earlier
    /// weights.
    /// </summary>
    private void TextBoldToggleButton_Checked(object sender, RoutedEventArgs e)
    {
        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].FontWeight = FontWeights.Bold;
        }
    }

    public void TextBoldToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].FontWeight = FontWeights.Normal;
        }
    }

    /// <summary>
    /// Italic on check, Normal on uncheck, for every selected tag.
    /// </summary>
    private void TextItalicToggleButton_Checked(object sender, RoutedEventArgs e)
    {
        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].FontStyle = FontStyles.Italic;
        }
    }

    public void TextItalicToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].FontStyle = FontStyles.Normal;
        }
    }

    private void TextUnderlineToggleButton_Checked(object sender, RoutedEventArgs e)
    {
        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            selectedTagData[i].TextDecoration = TextDecorations.Underline;
        }
    }

    public void TextUnderlineToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            // An empty collection removes the underline.
            selectedTagData[i].TextDecoration = new TextDecorationCollection();
        }
    }

    public void ClearSizeSelection()
    {
        // The size radio buttons only matter while TextSizeToggleButton is visible; otherwise the
        // slider is the size control.
        if (TextSizeToggleButton.Visibility != Visibility.Visible)
        {
            return;
        }

        foreach (var item in TextSizeRadioButtons.Children)
        {
            RadioButton button = item as RadioButton;

            if (button is null)
            {
                continue;
            }

            button.IsChecked = false;
        }
    }

    public void ForceSizeSelection(double size)
    {
        // With the radio buttons hidden, the slider gets the value directly, and its ValueChanged
        // handler may then apply it.
        if (TextSizeToggleButton.Visibility != Visibility.Visible)
        {
            TextSizeSlider.Value = size;
            return;
        }

        // A size of zero or less means no shared size, so every size button is unchecked.
        if (size <= 0.0)
        {
            ClearSizeSelection();
            return;
        }

        foreach (var item in TextSizeRadioButtons.Children)
        {
            RadioButton button = item as RadioButton;

            if (button is null || button.Tag is null)
            {
                continue;
            }

            var iConvertable = button.Tag as IConvertible;

            if (iConvertable is null)
            {
                continue;
            }

            // Exact double comparison: a size of 14.5 matches only a button whose Tag converts to
            // exactly 14.5. When no button matches, the existing check is left as it was.
            if (iConvertable.ToDouble(null) != size)
            {
                continue;
            }

            // Detaching TextSize_Checked makes the check only a display change, so the size is not
            // written back to every selected tag.
            button.Checked -= TextSize_Checked;
            button.IsChecked = true;
            button.Checked += TextSize_Checked;
            break;
        }
    }

    #region Text Alignment Selection

    public void ClearHorizontalTextAlignmentSelection()
    {
        foreach (var item in HorizontalAlignmentGrid.Children)
        {
            RadioButton button = item as RadioButton;

            // Only buttons in the horizontal alignment group are touched; other children of the
            // grid are skipped.
            if (button is null || button.GroupName != "TabHorizontalTextAlignmentOptions")
            {
                continue;
            }

            button.IsChecked = false;
        }
    }

    public void ForceHorizontalAlignmentSelection(HorizontalAlignment horizontalAlignment)
    {
        foreach (var item in HorizontalAlignmentGrid.Children)
        {
            var button = item as RadioButton;

            if (button is null)
            {
                continue;
            }

            var align = button.Tag as string;

            // A button matches only when it is in the horizontal group and its Tag parses to the
            // requested value; the first match is checked and the loop stops.
            if (string.IsNullOrEmpty(align) ||
                button.GroupName != "TabHorizontalTextAlignmentOptions" ||
                Enum.TryParse(align, out HorizontalAlignment result) == false ||
                result != horizontalAlignment)
            {
                continue;
            }

            // Handler detached so showing the selection's alignment does not re-apply it to all
            // selected tags.
            button.Checked -= HorizontalTextAlignmentRadioButton_Checked;
            button.IsChecked = true;
            button.Checked += HorizontalTextAlignmentRadioButton_Checked;
            break;
        }
    }

    public void ClearVerticalTextAlignmentSelection()
    {
        foreach (var item in VerticalAlignmentGrid.Children)
        {
            RadioButton button = item as RadioButton;

            // Only buttons in the vertical alignment group are cleared.
            if (button is null || button.GroupName != "TabVerticalTextAlignmentOptions")
            {
                continue;
            }

            button.IsChecked = false;
        }
    }

    public void ForceVerticalAlignmentSelection(VerticalAlignment verticalAlignment)
    {
        foreach (var item in VerticalAlignmentGrid.Children)
        {
            var button = item as RadioButton;

            if (button is null)
            {
                continue;
            }

            var align = button.Tag as string;

            if (string.IsNullOrEmpty(align) ||
                button.GroupName != "TabVerticalTextAlignmentOptions" ||
                Enum.TryParse(align, out VerticalAlignment result) == false ||
                result != verticalAlignment)
            {
                continue;
            }

            // Handler detached for the same reason as the horizontal version.
            button.Checked -= VerticalTextAlignmentRadioButton_Checked;
            button.IsChecked = true;
            button.Checked += VerticalTextAlignmentRadioButton_Checked;
            break;
        }
    }

    #endregion // Text Alignment Selection

    #endregion // Styling Events

    /// <summary>
    /// Runs on every text change and renames each selected tag's collection item; tags without one
    /// are skipped.
    /// </summary>
    public void ButtonNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        var textBox = sender as TextBox;
        if (textBox == null)
        {
            return;
        }

        var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

        for (int i = 0; i < selectedTagData.Count; i++)
        {
            if (selectedTagData[i].TagItemFromCollection != null)
            {
                selectedTagData[i].TagItemFromCollection.Name = textBox.Text;
            }
        }
    }


    /// <summary>
    /// Moves the grid selection from the text inputs while the popup is open: Tab and Shift+Tab
    /// step one cell, Down or Return step one row down, Up or Shift+Return one row up, all wrapping
    /// around. Holding Ctrl extends or shrinks the selection instead of replacing it.
    /// </summary>
    public void TexInputOnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if ((e.Key != Key.Return &&
             e.Key != Key.Tab &&
             e.Key != Key.Up &&
             e.Key != Key.Down) ||
            !(Parent is Popup popup) ||
            !popup.IsOpen ||
            m_MainWindow.TagsDataGrid.SelectedCells.Count == 0)
        {
            return;
        }

        // Read before moving; the getter may derive the value from the grid's last selected cell.
        int lastSelectedIndex = LastSelectedIndex;
        int currentIndex;

        if (e.Key == Key.Tab && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
        {
            currentIndex = lastSelectedIndex - 1;
            // With 4 columns and 3 rows, Shift+Tab from index 0 gives -1 and wraps to the last
            // cell, 3 * 4 - 1 = 11.
            currentIndex = currentIndex < 0 ? m_MainWindow.TagsDataGrid.Items.Count * Tags.NO_TAGS_COL - 1 : currentIndex;
        }
        else if (e.Key == Key.Tab)
        {
            currentIndex = lastSelectedIndex + 1;
            // Tab from 11 in the same grid gives 12, which wraps to 0.
            currentIndex = currentIndex >= m_MainWindow.TagsDataGrid.Items.Count * Tags.NO_TAGS_COL ? 0 : currentIndex;
        }
        else if ((e.Key == Key.Return && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) ||
                 e.Key == Key.Up)
        {
            currentIndex = lastSelectedIndex - Tags.NO_TAGS_COL;
            // Moving up from the top row jumps to the same column in the last row: from 1, 1 - 4 =
            // -3 becomes (3 - 1) * 4 + 1 % 4 = 9.
            currentIndex = currentIndex < 0 ? (m_MainWindow.TagsDataGrid.Items.Count - 1) * Tags.NO_TAGS_COL + lastSelectedIndex % Tags.NO_TAGS_COL : currentIndex;
        }
        else
        {
            currentIndex = lastSelectedIndex + Tags.NO_TAGS_COL;
            // Moving down from the last row wraps to the same column in the first row: from 9, 9 +
            // 4 = 13 becomes 13 % 4 = 1.
            currentIndex = currentIndex >= m_MainWindow.TagsDataGrid.Items.Count * Tags.NO_TAGS_COL ? currentIndex % Tags.NO_TAGS_COL : currentIndex;
        }

        LastSelectedIndex = currentIndex;
        // Both cells map the flat index back with row = index / NO_TAGS_COL and column = index %
        // NO_TAGS_COL.
        var lastCell = new DataGridCellInfo(m_MainWindow.TagsDataGrid.Items[lastSelectedIndex / Tags.NO_TAGS_COL], m_MainWindow.TagsDataGrid.Columns[lastSelectedIndex % Tags.NO_TAGS_COL]);
        var currentCell = new DataGridCellInfo(m_MainWindow.TagsDataGrid.Items[currentIndex / Tags.NO_TAGS_COL], m_MainWindow.TagsDataGrid.Columns[currentIndex % Tags.NO_TAGS_COL]);

        UpdateLastSelectedIndex = false;

        // Ctrl only extends from a cell that is still selected. Stepping onto an already selected
        // cell removes the cell being left, so reversing direction shrinks the selection;
        // otherwise the new cell is added.
        if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
            m_MainWindow.TagsDataGrid.SelectedCells.Contains(lastCell))
        {
            if (m_MainWindow.TagsDataGrid.SelectedCells.Contains(currentCell) == true)
            {
                m_MainWindow.TagsDataGrid.SelectedCells.Remove(lastCell);
            }
            else
            {
                m_MainWindow.TagsDataGrid.SelectedCells.Add(currentCell);
            }
        }
        else
        {
            // Without Ctrl, the selection becomes just the new cell.
            m_MainWindow.TagsDataGrid.UnselectAllCells();
            m_MainWindow.TagsDataGrid.SelectedCells.Add(currentCell);
        }

        UpdateLastSelectedIndex = true;
        // Marks the key handled so the text box does not also act on Tab, Return or the arrow
        // keys.
        e.Handled = true;
        m_MainWindow.TagsDataGrid.ScrollIntoView(m_MainWindow.TagsDataGrid.Items[currentIndex / Tags.NO_TAGS_COL]);

        // Keeps keyboard focus in the editor so repeated key presses keep navigating.
        if (sender is TextBox currentTextBox)
        {
            currentTextBox.Focus();
        }
        else
        {
            ButtonNameTextBox.Focus();
        }
    }

    private void ResetMenuItem_Click(object sender, RoutedEventArgs e)
    {
        // Resets column widths and row heights for the rows and columns that hold the selected
        // tags.
        void ResetLayout()
        {
            List<int> rowsIndexList = new List<int>();
            List<int> colsIndexList = new List<int>();

            var selectedTagData = new List<MainWindow.TagData>(m_MainWindow.SelectedTagData);

            for (int i = 0; i < selectedTagData.Count; i++)
            {
                if (selectedTagData[i].TagItemFromCollection != null &&
                    selectedTagData[i].TagItemFromCollection.ID >= 0)
                {
                    // A tag ID is a flat cell index: ID / NO_TAGS_COL is its row and ID %
                    // NO_TAGS_COL its column. Each row and column is recorded once.
                    if (!rowsIndexList.Contains(selectedTagData[i].TagItemFromCollection.ID / Tags.NO_TAGS_COL))
                    {
                        rowsIndexList.Add(selectedTagData[i].TagItemFromCollection.ID / Tags.NO_TAGS_COL);
                    }

                    if (!colsIndexList.Contains(selectedTagData[i].TagItemFromCollection.ID % Tags.NO_TAGS_COL))
                    {
                        colsIndexList.Add(selectedTagData[i].TagItemFromCollection.ID % Tags.NO_TAGS_COL);
                    }
                }
            }

            MainModel model = (Application.Current as App)?.Model;
            if (model == null)
            {
                return;
            }

            int tabIndex = model.TagsCollection.IndexOf(m_MainWindow.CurrentTag);
            if (tabIndex < 0 && !m_MainWindow.TagsDataTables.ContainsKey(tabIndex))
            {
                return;
            }

            // assign sizes
            List<DataGridLength> colsWidthsList = new List<DataGridLength>();
            double otherColSumWidth = 0;

            // Find sum width of selected columns
            for (int colIndex = 0; colIndex < Tags.NO_TAGS_COL; colIndex++)
            {
                if (colsIndexList.Contains(colIndex))
                {
                    otherColSumWidth += m_MainWindow.TagsDataGrid.Columns[colIndex].Width.Value;
                }
            }

            // Calculate the other columns width
            if (colsIndexList.Count > 0)
            {
                // Each selected column shrinks to star width 1, and the width given up is shared
                // evenly among the other columns. With 4 columns and columns 0 and 2 at widths 2
                // and 3, the sum is 5 and (5 - 2) / (4 - 2) = 1.5 is added to columns 1 and 3,
                // keeping the total unchanged.
                otherColSumWidth = (otherColSumWidth - colsIndexList.Count) / (Tags.NO_TAGS_COL - colsIndexList.Count);
            }

            for (int colIndex = 0; colIndex < Tags.NO_TAGS_COL; colIndex++)
            {
                double colWidth = 1;
                if (!colsIndexList.Contains(colIndex))
                {
                    colWidth = m_MainWindow.TagsDataGrid.Columns[colIndex].Width.Value + otherColSumWidth;
                }
                colsWidthsList.Add(new DataGridLength(colWidth, DataGridLengthUnitType.Star));
            }

            // A fresh TagData supplies the default height applied to every cell of each affected
            // row.
            var newTagData = new MainWindow.TagData();
            // Edits a copy of the current tab's table, then binds the grid to it and stores it in
            // place of the old one.
            DataTable currentCollectionTable = m_MainWindow.TagsDataTables[tabIndex].Copy();

            for (int rowIndex = 0; rowIndex < rowsIndexList.Count; rowIndex++)
            {
                // Row indexes beyond the table's row count are skipped.
                if (rowsIndexList[rowIndex] < currentCollectionTable.Rows.Count)
                {
                    DataRow rowItem = currentCollectionTable.Rows[rowsIndexList[rowIndex]];

                    for (int tagIndex = 0; tagIndex < rowItem.ItemArray.Length; tagIndex++)
                    {
                        var tagData = rowItem.ItemArray[tagIndex] as MainWindow.TagData;

                        if (tagData != null)
                        {
                            tagData.Height = newTagData.Height;
                        }
                    }
                }
            }

            m_MainWindow.TagsDataGrid.ItemsSource = currentCollectionTable.DefaultView;
            m_MainWindow.TagsDataTables[tabIndex] = currentCollectionTable;

            for (int colIndex = 0; colIndex < Tags.NO_TAGS_COL; colIndex++)
            {
                // Widths are set after the grid is rebound to the copied table.
                m_MainWindow.TagsDataGrid.Columns[colIndex].Width = colsWidthsList[colIndex];
            }

            for (int i = 0; i < selectedTagData.Count; i++)
            {
                var tagData = selectedTagData[i];

                if (tagData.TagItemFromCollection == null || tagData.TagItemFromCollection.ID < 0)
                {
                    continue;
                }

                // The selected tags are selected again by mapping each ID back to its row and
                // column; tags without a collection item or with a negative ID are skipped.
                m_MainWindow.TagsDataGrid.SelectedCells.Add(new DataGridCellInfo(m_MainWindow.TagsDataGrid.Items[tagData.TagItemFromCollection.ID / Tags.NO_TAGS_COL],
                    m_MainWindow.TagsDataGrid.Columns[tagData.TagItemFromCollection.ID % Tags.NO_TAGS_COL]));
            }
        }

        void ResetStyles()
        {
            // Defaults are whatever a new TagData holds. Only styling properties are copied, so
            // height and name stay as they are.
            var tagData = new MainWindow.TagData();

            foreach (var item in new List<MainWindow.TagData>(m_MainWindow.SelectedTagData))
            {
                item.TextDecoration = tagData.TextDecoration;
                item.TextColor = tagData.TextColor;
                item.BgColor = tagData.BgColor;
                item.FontSize = tagData.FontSize;
                item.FontStyle = tagData.FontStyle;
                item.FontWeight = tagData.FontWeight;
                item.HorizontalTextAlignment = tagData.HorizontalTextAlignment;
                item.VerticalTextAlignment = tagData.VerticalTextAlignment;
            }

            // Refreshes the edit panel so its controls show the reset values.
            m_MainWindow.UpdataEditTagsPanelState();
        }

        var menuItem = sender as MenuItem;

        if (menuItem == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(menuItem.Tag as string))
        {
            return;
        }

        // The menu item's Tag picks the scope; any other value resets nothing but still unchecks
        // the reset toggle.
        var option = menuItem.Tag as string;
        switch (option)
        {
            case "All":
                ResetStyles();
                ResetLayout();
                break;
            case "Styling":
                ResetStyles();
                break;
            case "Layout":
                ResetLayout();
                break;
            default:
                break;
        }

        // Closes the reset toggle after every handled click.
        ResetToggleButton.IsChecked = false;
    }


    public string LabelText
    {
        get { return m_LabelText; }
        set
        {
            // PropertyChanged is raised only when the text actually changes.
            if (m_LabelText != value)
            {
                m_LabelText = value;
                NotifyPropertyChanged(nameof(LabelText));
            }
        }
    }
}
