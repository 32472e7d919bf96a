/*
 * Lets the user pick a watermark image path from a combo box that holds a None entry, at most one
 * recent path and a Browse entry. Location is the chosen path, and an empty string means none.
 * Assigning Location through its CLR setter stores the value, updates the recent list and rebuilds
 * the items. Clicking an item assigns Location from the item's text, or for Browse from a file
 * picker.
 */
#region

using Components.UI.Config;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace Components.UI.Publishing;

public partial class AccountConfigurationWatermarkControl
{
    public static readonly DependencyProperty LocationProperty =
        DependencyProperty.Register(nameof(Location), typeof(string), typeof(AccountConfigurationWatermarkControl),
                                    new PropertyMetadata(string.Empty));

    /// <summary>
    /// Paths offered as recent. Only the first is shown, and the setter replaces the contents with
    /// the new path whenever no current item shows it.
    /// </summary>
    private readonly ObservableCollection<string> RecentWatermarks;

    /// <summary>
    /// The metadata has no change callback, so a binding or a direct SetValue changes the value
    /// without rebuilding the items. Only this setter and the load handler rebuild them.
    /// </summary>
    public string Location
    {
        get
        {
            return (string)GetValue(LocationProperty);
        }
        set
        {
            SetLocationPropertyValue(value);
        }
    }

    public AccountConfigurationWatermarkControl()
    {
        RecentWatermarks = [];

        if (!DesignerProperties.GetIsInDesignMode(this)) Loaded += OnLoaded;

        InitializeComponent();
    }

    #region Class Methods

    /// <summary>
    /// Rebuilds the list as None, then a separator and the first recent path if there is one, then
    /// a separator and Browse. The recent entry is selected when its text equals Location;
    /// otherwise None at index 0 is selected. For example, Location "logo.png" with recents
    /// ["logo.png"] gives five items with index 2 selected, and Location "" with no recents gives
    /// three items with None selected.
    /// </summary>
    private void UpdateWatermarkCombobox()
    {
        foreach (var item in WatermarkItems_cbb.Items)
            if (item is ComboBoxItem cbItem)
                cbItem.PreviewMouseLeftButtonDown -= OnComboBoxItemPreviewMouseDown;

        WatermarkItems_cbb.Items.Clear();

        var noneItem = new ComboBoxItem { Content = Framework.UI.Localization.LocalizedString.GetStringResource("None") };
        var browseItem = new ComboBoxItem { Content = "Browse ..." };
        var separatorItem = new ComboBoxItem { Style = FindResource("ComboBoxItemSeparator") as Style };
        var separatorItem2 = new ComboBoxItem { Style = FindResource("ComboBoxItemSeparator") as Style };
        var ItemFound = false;
        var PropertyValue = Location;

        noneItem.PreviewMouseLeftButtonDown += OnComboBoxItemPreviewMouseDown;
        browseItem.PreviewMouseLeftButtonDown += OnComboBoxItemPreviewMouseDown;

        WatermarkItems_cbb.Items.Add(noneItem);

        if (RecentWatermarks.Count > 0)
        {
            WatermarkItems_cbb.Items.Add(separatorItem);

            var recentItem = new ComboBoxItem { Content = RecentWatermarks[0] };
            recentItem.PreviewMouseDown += OnComboBoxItemPreviewMouseDown;
            WatermarkItems_cbb.Items.Add(recentItem);

            if (ItemFound == false)
                if (recentItem.Content as string == PropertyValue)
                {
                    WatermarkItems_cbb.SelectedItem = recentItem;
                    ItemFound = true;
                }
        }

        WatermarkItems_cbb.Items.Add(separatorItem2);
        WatermarkItems_cbb.Items.Add(browseItem);


        if (ItemFound == false)
            WatermarkItems_cbb.SelectedIndex = 0;
    }

    /// <summary>
    /// Stores the value, then looks for an item that shows it; an empty value maps to None at index
    /// 0. A value that no item shows becomes the only recent path, and choosing None empties the
    /// list. The rebuild then picks the selection again. Trace: setting "logo.png" when only None
    /// and Browse exist makes recents ["logo.png"] and selects that new entry.
    /// </summary>
    private void SetLocationPropertyValue(string value)
    {
        SetValue(LocationProperty, value);

        ComboBoxItem FoundItem = null;
        if (value != "")
        {
            foreach (var item in WatermarkItems_cbb.Items)
                if (item is ComboBoxItem)
                {
                    var itm = item as ComboBoxItem;
                    if (itm.Content as string == value)
                    {
                        FoundItem = itm;
                        break;
                    }
                }
        }
        else
        {
            FoundItem = WatermarkItems_cbb.Items.GetItemAt(0) as ComboBoxItem;
        }

        if (FoundItem == null)
        {
            RecentWatermarks.Clear();
            RecentWatermarks.Add(value);
        }
        else
        {
            if (value == string.Empty)
                RecentWatermarks.Clear();
            WatermarkItems_cbb.SelectedItem = FoundItem;
        }

        UpdateWatermarkCombobox();
    }

    private void SelectItemByName(string name)
    {
        ComboBoxItem FoundItem = null;
        foreach (var item in WatermarkItems_cbb.Items)
            if (item is ComboBoxItem)
            {
                var itm = item as ComboBoxItem;
                if (itm.Content as string == name)
                {
                    FoundItem = itm;
                    break;
                }
            }

        if (FoundItem != null) WatermarkItems_cbb.SelectedItem = FoundItem;
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Runs the setter logic for a value that arrived before loading, such as one from a binding,
    /// so the recent list includes it. The items are then built.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;

        if (!string.IsNullOrEmpty(Location))
            SetLocationPropertyValue(Location);

        UpdateWatermarkCombobox();
    }

    private void OnComboBoxItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is ComboBoxItem)
        {
            var itm = sender as ComboBoxItem;
            // Browse opens a single-selection file picker rooted at the graphics directory. Each
            // returned path is added to the recents and assigned to Location, so when several are
            // returned the last one wins. The assignment then resets the recents to that path
            // whenever no current item shows it.
            if (itm.Content as string == "Browse ...")
            {
                var rootmediadir = DirectoryProperties.ShortcutType.GraphicsDirectory;
                var filesSelected = FileBrowserHelper.XDFileBrowserController.StartFileBrowser(this,
                                                                                               SelectionMode.Single,
                                                                                               rootmediadir, rootmediadir);
                if (filesSelected != null && filesSelected.Count > 0)
                    foreach (var item in filesSelected)
                    {
                        RecentWatermarks.Add(item);
                        Location = item;
                    }
            }
            else
            {
                // This matches the localized None text used when the items are built; any other
                // text is set as a path.
                if (itm.Content as string == Framework.UI.Localization.LocalizedString.GetStringResource("None"))
                    Location = string.Empty;
                else
                    Location = itm.Content as string;
            }

            // Handling the preview event stops the matching mouse-down from reaching the item's
            // ordinary handlers. The selection shown comes from the rebuild that assigning
            // Location performs.
            e.Handled = true;
        }
    }
    #endregion
}
