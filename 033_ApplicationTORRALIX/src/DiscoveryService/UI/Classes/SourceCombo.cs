/*
 * Menu-based source picker. One root menu item shows the current selection and, when opened, lists
 * discovered sources in submenus by machine name and then by each parsed sub-name.
 * PopulateDevicesMenu rebuilds that tree from the FinderService source list on construction, on
 * mouse enter and after SelectedItem changes. Clicking a source or the None entry writes
 * SelectedItem and raises SelectedItemChangedEvent. SearchText changes run InitSourceSearch, which
 * collapses items whose header does not match and records them in _listOfHiddenSrc so they can be
 * made visible again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Services;
using Application.TORRALIX.DiscoveryService.UI.Models;
using Application.TORRALIX.DiscoveryService.UI.PInvoke;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;
using DynamicData;
using Microsoft.Extensions.DependencyInjection;

namespace Application.TORRALIX.DiscoveryService.UI.Classes;

public class SourceCombo : Menu
{
    /// <summary>
    /// Holds the chosen source's FullName, or empty for None; the change callback updates the root
    /// header and, for a non-empty value, rebuilds the menu.
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(string),
        typeof(SourceCombo), new PropertyMetadata(SelectedItemChanged));

    /// <summary>
    /// Any change, clearing included, is passed on to InitSourceSearch.
    /// </summary>
    public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(nameof(SearchText), typeof(string), typeof(SourceCombo),
        new PropertyMetadata(string.Empty, OnSearchTextChanged));

    private const string _default = "Select Source";

    private const string _none = "None";

    /// <summary>
    /// The None, root and search items are kept across rebuilds and re-added each time; the root is
    /// the Menu's only direct child.
    /// </summary>
    private readonly MenuItem _noneMenuItem = new();

    private readonly MenuItem _rootMenu = new();

    private readonly MenuItem _searchMenuItem = new();

    /// <summary>
    /// Machine name to top-level submenu, cleared on every rebuild.
    /// </summary>
    private readonly ConcurrentDictionary<string, MenuItem> _menus = new();

    /// <summary>
    /// Items collapsed by the current search; the restore paths make exactly these visible again.
    /// </summary>
    private readonly ObservableCollection<MenuItem> _listOfHiddenSrc = new();

    /// <summary>
    /// Re-entrancy guard: PopulateDevicesMenu returns at once while it is set, and clears it on
    /// both of its exits.
    /// </summary>
    private bool _alreadyBuilding;

    /// <summary>
    /// Search already applied, compared case-insensitively; empty means no filter is active.
    /// </summary>
    private string _currentSrcSearchStr = string.Empty;

    /// <summary>
    /// Both styles are looked up in the constructor and stay null when no main window exists.
    /// </summary>
    private readonly Style _searchMenuStyle;

    private readonly Style _menuStyle;

    public string SelectedItem
    {
        get => (string)GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public string SearchText
    {
        get => (string)GetValue(SearchTextProperty);
        set => SetValue(SearchTextProperty, value);
    }

    public event EventHandler<string> SelectedItemChangedEvent;

    public SourceCombo()
    {
        PopulateDevicesMenu();
        if (System.Windows.Application.Current.MainWindow != null)
        {
            Style menuComboBox_RootMenu_Style = System.Windows.Application.Current.MainWindow.FindResource("MenuComboBox_RootMenu_Style") as Style;
            base.Style = menuComboBox_RootMenu_Style;
            // The variable is reused: from here it holds the style for the root item, not for the
            // Menu itself.
            menuComboBox_RootMenu_Style = System.Windows.Application.Current.MainWindow.FindResource("MenuComboBox_MenuItemAsComboBox_Style") as Style;
            // FindResource throws when a key is missing, so all four keys must be present whenever
            // a main window exists.
            _menuStyle = (Style)System.Windows.Application.Current.MainWindow.FindResource("MenuComboBox_MenuItem_Style");
            _searchMenuStyle = (Style)System.Windows.Application.Current.MainWindow.FindResource("MenuComboBox_Search_MenuItem_Style");
            _rootMenu.Style = menuComboBox_RootMenu_Style;
        }

        _rootMenu.Header = "Select Source";
        base.Items.Add(_rootMenu);
        MouseEnter += SourceCombo_MouseEnter;
        _alreadyBuilding = false;
    }

    /// <summary>
    /// A null or empty selection only resets the header and skips the rebuild; any other value
    /// becomes the header text and triggers PopulateDevicesMenu.
    /// </summary>
    public static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (!(d is SourceCombo { } sourceCombo))
        {
            return;
        }

        if (string.IsNullOrEmpty(sourceCombo.SelectedItem))
        {
            sourceCombo._rootMenu.Header = "Select Source";
            return;
        }

        sourceCombo._rootMenu.Header = sourceCombo.SelectedItem;
        sourceCombo.PopulateDevicesMenu();
    }

    /// <summary>
    /// Returns the direct child MenuItem of baseMenu whose header text equals the name, so repeated
    /// sub-names reuse one submenu; children that are not MenuItem are skipped.
    /// </summary>
    private MenuItem GetOrCreateBridgeItem(MenuItem baseMenu, string bridgeMachineName)
    {
        MenuItem menuItem = null;
        foreach (object item in baseMenu.Items)
        {
            if (item is MenuItem childItem && childItem.Header.ToString() == bridgeMachineName)
            {
                menuItem = childItem;
                return menuItem;
            }
        }

        // Reached only when no child matched; the new styled item is appended to baseMenu.
        if (menuItem == null)
        {
            menuItem = new MenuItem
            {
                Header = bridgeMachineName,
                Style = _menuStyle
            };
        }

        baseMenu.Items.Add(menuItem);
        return menuItem;
    }

    /// <summary>
    /// The new value is passed on as is, so null or whitespace clears an active filter.
    /// </summary>
    private static void OnSearchTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        string searchString = e.NewValue as string;
        if (!(dependencyObject is SourceCombo { } sourceCombo))
        {
            return;
        }

        sourceCombo.InitSourceSearch(searchString);
    }

    private void SourceCombo_MouseEnter(object sender, MouseEventArgs e)
    {
        PopulateDevicesMenu();
    }

    /// <summary>
    /// Rebuilds the whole tree from scratch: root items, machine submenus and one new
    /// SourceItemControl per source.
    /// </summary>
    private void PopulateDevicesMenu()
    {
        if (_alreadyBuilding)
        {
            return;
        }

        _alreadyBuilding = true;
        // Hidden items are restored only when no search is active; a live search is applied
        // again to the rebuilt items.
        if (string.IsNullOrEmpty(SearchText))
        {
            UpdateVisibilityForSources(visible: true);
            ClearListOfHiddenSrc();
        }

        // Machine submenus are recreated each time; the search and None items are the same
        // instances re-added.
        _menus.Clear();
        _rootMenu.Items.Clear();
        // A missing host or service leaves the root empty, without even the search and None
        // entries.
        List<SourceViewModel> sources = NDIApplication._Host?.Services.GetService<FinderService>()?.Sources;
        if (sources == null)
        {
            _alreadyBuilding = false;
            return;
        }

        _rootMenu.Items.Add(_searchMenuItem);
        _searchMenuItem.Header = "search_item";
        _searchMenuItem.Style = _searchMenuStyle;
        _rootMenu.Items.Add(_noneMenuItem);
        _noneMenuItem.Style = _menuStyle;
        _noneMenuItem.Header = "None";
        // The handler is removed before it is added, so the kept item holds it only once.
        _noneMenuItem.Click -= NoneMenuItem_Click;
        _noneMenuItem.Click += NoneMenuItem_Click;
        // Sources with a null MachineName are skipped entirely.
        foreach (SourceViewModel curSource in sources)
        {
            if (curSource.MachineName == null)
            {
                continue;
            }

            if (!_menus.TryGetValue(curSource.MachineName, out var machineMenu))
            {
                MenuItem menuItem = new MenuItem
                {
                    Header = curSource.MachineName,
                    Style = _menuStyle
                };
                // machineMenu is always null on this branch, so nothing is added here; the new item is
                // only stored in _menus.
                machineMenu?.Items.Add(menuItem);
                machineMenu = _menus.GetOrAdd(curSource.MachineName, menuItem);
            }

            SourceItemControl sourceItemControl = new SourceItemControl(curSource);
            // Example: machine "M" with ParsedSubNames ["X", "Y"] places the control under M, then
            // X, then Y, creating X and Y if missing; a null or empty array puts it directly under
            // M.
            if (curSource.ParsedSubNames?.Length > 0)
            {
                MenuItem baseMenu = machineMenu;
                string[] parsedSubNames = curSource.ParsedSubNames;
                foreach (string bridgeMachineName in parsedSubNames)
                {
                    baseMenu = GetOrCreateBridgeItem(baseMenu, bridgeMachineName);
                }
                baseMenu.Items.Add(sourceItemControl);
            }
            else
            {
                machineMenu.Items.Add(sourceItemControl);
            }
            // A null FullName selects empty, which the change callback treats as no selection.
            // Setting an unchanged value runs no callback, but the event is still raised.
            sourceItemControl.Click += delegate
            {
                SelectedItem = curSource.FullName ?? string.Empty;
                this.SelectedItemChangedEvent?.Invoke(this, SelectedItem);
            };
        }

        // Appended after the search and None entries, ordered by machine name with the default
        // string comparer; a key such as "A/B" splits into two parts and is not added to the root.
        foreach (var menu in _menus.OrderBy(x => x.Key))
        {
            if (menu.Key.Split('/').Length == 1)
            {
                _rootMenu.Items.Add(menu.Value);
            }
        }
        _alreadyBuilding = false;
        // Reapplies the live search to the new items; clearing _currentSrcSearchStr first stops
        // InitSourceSearch from returning early on an unchanged string and forces a full pass
        // rather than the narrowing one.
        if (!string.IsNullOrEmpty(SearchText))
        {
            _currentSrcSearchStr = string.Empty;
            InitSourceSearch(SearchText);
        }
    }

    /// <summary>
    /// Clears the selection, so the callback restores the default header without a rebuild; the
    /// event is raised even if nothing was selected.
    /// </summary>
    private void NoneMenuItem_Click(object sender, RoutedEventArgs e)
    {
        SelectedItem = string.Empty;
        this.SelectedItemChangedEvent?.Invoke(this, SelectedItem);
    }

    /// <summary>
    /// Filters root items case-insensitively. When the new string extends the old one ("cam" after
    /// "ca"), hidden items stay hidden and only visible ones are searched; otherwise every recorded
    /// item is shown and the list emptied first.
    /// </summary>
    private void InitSourceSearch(string searchString)
    {
        if (string.IsNullOrEmpty(searchString) || string.IsNullOrWhiteSpace(searchString))
        {
            if (!string.IsNullOrEmpty(_currentSrcSearchStr))
            {
                _currentSrcSearchStr = string.Empty;
                UpdateVisibilityForSources(visible: true);
                _listOfHiddenSrc.Clear();
            }

            return;
        }

        if (searchString.Equals(_currentSrcSearchStr, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        bool existingVisibility = false;
        if (!string.IsNullOrEmpty(_currentSrcSearchStr) && searchString.StartsWith(_currentSrcSearchStr, StringComparison.OrdinalIgnoreCase))
        {
            existingVisibility = true;
        }

        _currentSrcSearchStr = searchString;
        if (!existingVisibility)
        {
            UpdateVisibilityForSources(visible: true);
            _listOfHiddenSrc.Clear();
        }
        else
        {
            UpdateVisibilityForSources(visible: false);
        }

        // Only items visible at root level are searched, so narrowing builds on earlier results.
        List<MenuItem> itemsToUpdate = SrcSearchHelper(searchString, _rootMenu.Items.OfType<MenuItem>().Where((MenuItem x) => x.Visibility == Visibility.Visible).ToList());
        // Root-level hiding happens only while the root submenu is open and this search is still
        // current; nested children may already have been collapsed inside SrcSearchHelper.
        if (!_rootMenu.IsSubmenuOpen || !_currentSrcSearchStr.Equals(searchString, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Recorded before collapsing, so a later clear or new search can restore them.
        _listOfHiddenSrc.AddRange(itemsToUpdate);
        UpdateVisibilityForSources(visible: false, itemsToUpdate);
    }

    /// <summary>
    /// With a list, changes those items; without one, changes the items in _listOfHiddenSrc. The
    /// item headed "search_item" is never touched, so the search box stays visible.
    /// </summary>
    private void UpdateVisibilityForSources(bool visible, List<MenuItem> listOfItems = null)
    {
        if (listOfItems != null)
        {
            foreach (MenuItem menuItem in listOfItems)
            {
                if (!((string)menuItem.Header == "search_item"))
                {
                    if (visible && menuItem.Visibility != Visibility.Visible)
                    {
                        menuItem.Visibility = Visibility.Visible;
                    }
                    else if (!visible && menuItem.Visibility == Visibility.Visible)
                    {
                        menuItem.Visibility = Visibility.Collapsed;
                    }
                }
            }

            return;
        }

        foreach (MenuItem item in _listOfHiddenSrc)
        {
            if (!((string)item.Header == "search_item"))
            {
                if (visible && item.Visibility != Visibility.Visible)
                {
                    item.Visibility = Visibility.Visible;
                }
                else if (!visible && item.Visibility == Visibility.Visible)
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
        }
    }

    /// <summary>
    /// Returns the items in itemsToSearch to hide for the search. Items already not visible, items
    /// with empty or non-string headers and non-matching leaves are hidden. A non-matching submenu
    /// is searched among its visible children: it is hidden and closed if none match, otherwise its
    /// non-matching children are collapsed and recorded here. A matching header keeps the whole
    /// item, children included.
    /// </summary>
    private List<MenuItem> SrcSearchHelper(string localSearchString, List<MenuItem> itemsToSearch)
    {
        // A search that is no longer current yields an empty list, so nothing gets hidden.
        if (!localSearchString.Equals(_currentSrcSearchStr, StringComparison.OrdinalIgnoreCase))
        {
            return new List<MenuItem>();
        }

        List<MenuItem> itemsToHide = new List<MenuItem>();
        List<MenuItem> alreadyHidden = new List<MenuItem>();
        foreach (MenuItem menuItem in itemsToSearch)
        {
            if (menuItem.Visibility != Visibility.Visible)
            {
                itemsToHide.Add(menuItem);
                alreadyHidden.Add(menuItem);
                continue;
            }

            string itemTitle = string.Empty;
            if (menuItem.Header is string header)
            {
                itemTitle = header;
            }

            if (string.IsNullOrEmpty(itemTitle))
            {
                if (!_currentSrcSearchStr.Equals(localSearchString, StringComparison.OrdinalIgnoreCase))
                {
                    return new List<MenuItem>();
                }

                itemsToHide.Add(menuItem);
                continue;
            }

            if (!localSearchString.IsSubstringMatch(itemTitle, int.MaxValue))
            {
                // submenu with no match
                if (!menuItem.HasItems)
                {
                    itemsToHide.Add(menuItem);
                    continue;
                }

                List<MenuItem> visibleChildren = menuItem.Items.OfType<MenuItem>().Where((MenuItem x) => x.Visibility == Visibility.Visible)
                    .ToList();
                if (visibleChildren.Count == 0)
                {
                    itemsToHide.Add(menuItem);
                    continue;
                }

                // The recursive call gets only visible children, so its already-hidden list is
                // always empty.
                List<MenuItem> childrenToHide = SrcSearchHelper(localSearchString, visibleChildren);
                // submenu has no further matches
                if (childrenToHide.Count == visibleChildren.Count)
                {
                    itemsToHide.Add(menuItem);
                    menuItem.IsSubmenuOpen = false;
                    continue;
                }

                // submenu has some matches
                if (childrenToHide.Count != 0)
                {
                    if (!_currentSrcSearchStr.Equals(localSearchString, StringComparison.OrdinalIgnoreCase))
                    {
                        return new List<MenuItem>();
                    }

                    // Nested children are collapsed here and not by the caller, which handles only
                    // the items this method returns.
                    _listOfHiddenSrc.AddRange(childrenToHide);
                    UpdateVisibilityForSources(visible: false, childrenToHide);
                }
            }
        }

        // Example: 3 items with 1 already hidden and 2 new misses: the hidden one is made visible
        // again, yet all 3 are still returned for the caller to collapse.
        if (alreadyHidden.Count != 0 && itemsToHide.Count == itemsToSearch.Count)
        {
            UpdateVisibilityForSources(visible: true, alreadyHidden);
        }

        return itemsToHide;
    }

    /// <summary>
    /// Only empties the list and changes no visibility; PopulateDevicesMenu restores visibility
    /// before calling it.
    /// </summary>
    private void ClearListOfHiddenSrc()
    {
        if (_listOfHiddenSrc.Count != 0)
        {
            _listOfHiddenSrc.Clear();
        }
    }
}
