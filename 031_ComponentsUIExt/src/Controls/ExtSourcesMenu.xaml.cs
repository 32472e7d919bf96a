/*
 * A WPF user control that shows external input sources as a drop-down menu, hosted in HostMenu
 * under one root item whose header displays SelectedItem. A mouse press on the closed root raises
 * DropDownOpened and rebuilds the whole tree from the grouped InputSources view. The tree has one
 * item per group, then subcategory and participant-subgroup submenus, then leaf items, and
 * add-source action items are appended to the group named by the localized "Local" string. Check
 * marks are computed during a rebuild by ShouldBeChecked and IsSelectedBy, and updated in place by
 * SelectedItemChanged when SelectedItem changes. Leaf clicks set SelectedItem and raise
 * SelectionChangedByUser, close buttons remove media and HTML sources, and action items raise
 * Action or AddFlowicsSelected or open managers. SearchText filters the built tree by collapsing
 * items that do not match and recording them in m_listOfHiddenSrc so they can be shown again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI.Shortcuts;
using FrameWork.Versions.CLR;
using System.Linq;
using System;
namespace Components.UI.Ext.Controls
{

    public partial class ExtSourcesMenu : UserControl
    {

        /// <summary>
        /// Raised from OnMenuPreviewMouseDown just before the menu is rebuilt, so handlers run
        /// while the old tree is still in place, and the rebuild reads InputSources only after they
        /// return.
        /// </summary>
        public event EventHandler DropDownOpened;
        /// <summary>
        /// Raised by OnActionButtonClicked for each action its switch does not handle itself, such
        /// as ComboAction.AddMedia, carrying the action read from the clicked item's Tag.
        /// </summary>
        public event EventHandler<ComboActionEventArgs> Action;

        /// <summary>
        /// Raised after a click on a leaf item or a group item has already assigned SelectedItem,
        /// so handlers read the new value from the property; assignments made in code do not raise
        /// it.
        /// </summary>
        public event EventHandler<EventArgs> SelectionChangedByUser;

        /// <summary>
        /// Raised instead of Action for ComboAction.AddFlowics; the args carry the clicked item's
        /// DataContext when that is an ExternalInputSourceController, otherwise null.
        /// </summary>
        public event EventHandler<ExternalInputSourceControllerArgs> AddFlowicsSelected;

        /// <summary>
        /// The menu item HostMenu shows, whose header displays SelectedItem. InitializeRootMenu
        /// swaps in a new instance on every rebuild, so SelectedItemChanged, the search code and
        /// OnMenuPreviewMouseDown work on the newest tree through this field.
        /// </summary>
        private MenuItem RootMenuItem;
        /// <summary>
        /// Name of the last ExternalSourceModel assigned to SelectedItem, which
        /// OnViewCollectionChanged compares against the remaining sources. It starts empty and is
        /// not reset when SelectedItem becomes null.
        /// </summary>
        private string _lastSelectedSourceName = string.Empty;
        /// <summary>
        /// Read once when the type is first used, and true only when the setting equals "true"
        /// ignoring case. When true, opening the remote connection manager or the IP source manager
        /// also sends a matching shortcut to the macro system.
        /// </summary>
        private static readonly bool _supportsMacros = Access.Setting("/features/enable_macros").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Changing InputSources runs InputSourcesChanged, which moves the CollectionChanged
        /// subscription to the new view and rebuilds the menu unless it is open.
        /// </summary>
        public static readonly DependencyProperty InputSourcesProperty =
            DependencyProperty.Register("InputSources", typeof(ListCollectionView), typeof(ExtSourcesMenu), new PropertyMetadata(null, InputSourcesChanged));

        /// <summary>
        /// Builds the shell of the control: HostMenu is emptied and given a fresh root item that
        /// opens and rebuilds the menu on mouse down. Group and source items are not created here;
        /// they appear on the first UpdateSourceList.
        /// </summary>
        public ExtSourcesMenu()
        {
            InitializeComponent();
            foreach (MenuItem item in HostMenu.Items)
            {
                HostMenu.Items.Remove(item);
            }
            RootMenuItem = new MenuItem();
            RootMenuItem.PreviewMouseDown += OnMenuPreviewMouseDown;
            // Header, template and style are applied here only if SelectedItem already has a
            // value; otherwise the root starts bare until InitializeRootMenu applies them on the
            // first rebuild.
            if (SelectedItem != null)
            {
                RootMenuItem.Header = SelectedItem;
                AssignMissingAutomationIdFromHeader(RootMenuItem, 0);
                RootMenuItem.HeaderTemplate = (DataTemplate)FindResource("ExtSourcesMenuRootTemplate");
                RootMenuItem.Style = (Style)FindResource("ExtSourcesRootMenuStyle");
            }
            HostMenu.Items.Add(RootMenuItem);
        }

        /// <summary>
        /// UpdateSourceListInternal walks Groups and casts each group item to ExternalSourceModel,
        /// so the view is expected to be grouped and to hold such models. CloseSource removes
        /// entries from this view directly.
        /// </summary>
        public ListCollectionView InputSources
        {
            get { return (ListCollectionView)GetValue(InputSourcesProperty); }
            set { SetValue(InputSourcesProperty, value); }
        }

        #region AccessibilityHelperMethod
        /// <summary>
        /// Assigns an automation id derived from the header text of a menu item
        /// when the item has none yet.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="unnamedItemIndex"></param>
        private static void AssignMissingAutomationIdFromHeader(MenuItem item, int unnamedItemIndex)
        {
            // A null item, or one that already has an automation id, is left alone, so ids set in
            // markup or by an earlier call take precedence.
            if (item == null || !string.IsNullOrEmpty(AutomationProperties.GetAutomationId(item)))
            {
                return;
            }
            // The text is taken from the first non-empty of the NDISourceModel name, the
            // ExternalInputModel name and the group name. Any other header type, such as a plain
            // string, yields nothing and no id is set.
            string headerString = string.Empty;
            NDISourceModel ndiModel = item.Header as NDISourceModel;
            if (ndiModel != null && !string.IsNullOrEmpty(ndiModel.Name))
            {
                headerString = ndiModel.Name;
            }
            if (string.IsNullOrEmpty(headerString)) 
            {
                ExternalInputModel extInputModel = item.Header as ExternalInputModel;
                if (extInputModel != null && !string.IsNullOrEmpty(extInputModel.Name))
                {
                    headerString = extInputModel.Name;
                }
            }
            if (string.IsNullOrEmpty(headerString))
            {
                CollectionViewGroup grp = item.Header as CollectionViewGroup;
                if (grp != null)
                {
                    if (!string.IsNullOrEmpty(grp.Name?.ToString()))
                    {
                        headerString = grp.Name.ToString();
                    }
                }
            }
            if (!string.IsNullOrEmpty(headerString))
            {
                //This is a menu with items. Strip out the bracketed suffix
                if (item.Items.Count > 0)
                {
                    // For an item with children, whitespace followed by a bracketed tail at the
                    // end is removed, so "Local Computer (3)" becomes "Local Computer". If that
                    // leaves nothing, no id is set.
                    Regex ArrayBrackets = new Regex(@"\s+\(.*\)$");
                    headerString = ArrayBrackets.Replace(headerString, "");
                }
                if (!string.IsNullOrEmpty(headerString))
                {
                    // Every character outside ASCII letters and digits is dropped, so "Local
                    // Computer" gives "LocalComputer" and "Cam-1 HD" gives "Cam1HD".
                    Regex r = new Regex(@"[^a-zA-Z0-9]");
                    headerString = r.Replace(headerString, "");
                    if (!string.IsNullOrEmpty(headerString))
                    {
                        item.SetValue(AutomationProperties.AutomationIdProperty, headerString);
                    }
                    else
                    {
                        // Reached when the header had text but none of it was a letter or digit;
                        // for example "---" with index 0 gives "UnnamedMenuItem0".
                        item.SetValue(AutomationProperties.AutomationIdProperty, "UnnamedMenuItem" + unnamedItemIndex);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Setting this runs SelectedItemChanged. Only ExternalSourceModel values update the root
        /// header and check marks; null or other types leave both as they were.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(ExtSourcesMenu), new PropertyMetadata(null, SelectedItemChanged));

        /// <summary>
        /// Read only by CreateActionButtons, so a change shows up on the next rebuild of the menu,
        /// not in a tree already built. ShowMediaButton and ShowIpButton behave the same way.
        /// </summary>
        public bool SupportsFlowics
        {
            get { return (bool)GetValue(SupportsFlowicsProperty); }
            set { SetValue(SupportsFlowicsProperty, value); }
        }

        public static readonly DependencyProperty SupportsFlowicsProperty =
            DependencyProperty.Register("SupportsFlowics", typeof(bool), typeof(ExtSourcesMenu), new PropertyMetadata(false));

        #region Show Buttons booleans

        public bool ShowMediaButton
        {
            get { return (bool)GetValue(ShowMediaButtonProperty); }
            set { SetValue(ShowMediaButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowMediaButtonProperty =
            DependencyProperty.Register("ShowMediaButton", typeof(bool), typeof(ExtSourcesMenu), new UIPropertyMetadata(false));

        public bool ShowIpButton
        {
            get { return (bool)GetValue(ShowIpButtonProperty); }
            set { SetValue(ShowIpButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowIpButtonProperty =
            DependencyProperty.Register("ShowIpButton", typeof(bool), typeof(ExtSourcesMenu), new UIPropertyMetadata(false));

        public bool ShowConfigureRemoteButton
        {
            get { return (bool)GetValue(ShowConfigureRemoteButtonProperty); }
            set { SetValue(ShowConfigureRemoteButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowConfigureRemoteButtonProperty =
            DependencyProperty.Register("ShowConfigureRemoteButton", typeof(bool), typeof(ExtSourcesMenu), new PropertyMetadata(false));
        #endregion

        /// <summary>
        /// Setting this runs OnSearchTextChanged, which filters the currently built tree; null and
        /// empty both mean no filter.
        /// </summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(ExtSourcesMenu), new PropertyMetadata(string.Empty, OnSearchTextChanged));

        #region Selected Item Changed and Update Source List
        /// <summary>
        /// Updates check marks in place on the built tree so they match the new selection without a
        /// rebuild. It reaches group items, their children and, under children that have a
        /// SubDisplayCategory, one more level. Its tests overlap ShouldBeChecked and IsSelectedBy,
        /// which set the marks during a rebuild; the two are separate code that decide the same
        /// marks.
        /// </summary>
        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var origin = d as ExtSourcesMenu;

            // origin is checked only after the type test, so a null or non-model value returns
            // without touching anything.
            if (e.NewValue is ExternalSourceModel selectedItem)
            {
                if (origin == null) return;
                origin.RootMenuItem.Header = selectedItem;
                origin._lastSelectedSourceName = selectedItem.Name;

                string selectedItemDisplayCategory = selectedItem.DisplayCategory;
                string selectedItemSubDisplayCategory = selectedItem.SubDisplayCategory;
                string selectedItemDisplayItemlabel = selectedItem.DisplayItemLabel;
                // Path is used only when the selection's runtime type is exactly MediaFileModel;
                // for anything else it is empty, which turns off the path comparisons below.
                string selectedItemPath = selectedItem.GetType() == typeof(MediaFileModel) ? (selectedItem as MediaFileModel)?.Path : string.Empty;

                for (int bLoop = 0; bLoop < origin.RootMenuItem.Items.Count; bLoop++)
                {
                    var baseMenuItem = origin.RootMenuItem.Items[bLoop] as MenuItem;
                    if (baseMenuItem == null)
                        continue;

                    if (!(baseMenuItem.Header is CollectionViewGroup group))
                        continue;

                    // Group names are compared as strings with the selection's DisplayCategory.
                    // The matching group item is checked and its children are re-evaluated; every
                    // other group is cleared in the else branch.
                    if ((string)group.Name == selectedItemDisplayCategory)
                    {
                        baseMenuItem.IsChecked = true; //The right top level for the selected item. Mark as checked and progress to find the target....

                        for (int sLoop = 0; sLoop < baseMenuItem.Items.Count; sLoop++)
                        {
                            var subCategoryItem = baseMenuItem.Items[sLoop] as MenuItem;
                            var subCategoryItemHeader = subCategoryItem?.Header as ExternalSourceModel;
                            if (subCategoryItemHeader == null)
                                continue;

                            // Children with a null SubDisplayCategory, the flat items, are skipped
                            // here and keep their current mark.
                            if (subCategoryItemHeader.SubDisplayCategory != null)
                            {
                                if (subCategoryItemHeader.SubDisplayCategory == selectedItemSubDisplayCategory) //sub menu has children. Check each for selector
                                {
                                    subCategoryItem.IsChecked = true;

                                    for (int mLoop = 0; mLoop < subCategoryItem.Items.Count; mLoop++) //Check all items in child
                                    {
                                        var subMenuItem = subCategoryItem.Items[mLoop] as MenuItem;
                                        var sourceModel = (ExternalSourceModel)subMenuItem?.Header;
                                        if (sourceModel == null)
                                            return;

                                        // A non-media child matches on DisplayItemLabel alone. A
                                        // media child also needs a non-empty path equal to the
                                        // selection's, so two files with the same label in
                                        // different folders are told apart.
                                        if (sourceModel.DisplayItemLabel == selectedItemDisplayItemlabel && sourceModel.GetType() != typeof(MediaFileModel))
                                        {
                                            subMenuItem.IsChecked = true;
                                        }
                                        else if (sourceModel.DisplayItemLabel == selectedItemDisplayItemlabel &&
                                                 sourceModel.GetType() == typeof(MediaFileModel) && !string.IsNullOrEmpty(selectedItemPath))
                                        {
                                            string pathToMatch = (sourceModel as MediaFileModel).Path;

                                            subMenuItem.IsChecked = !string.IsNullOrEmpty(pathToMatch) && pathToMatch == selectedItemPath;
                                        }
                                        else
                                        {
                                            subMenuItem.IsChecked = false;
                                        }
                                    }
                                }
                                else if (subCategoryItemHeader.GetType() == typeof(HtmlSourceModel) &&
                                    subCategoryItemHeader.DisplayItemLabel == selectedItemDisplayItemlabel &&
                                    subCategoryItemHeader.URL == selectedItem.URL &&
                                    subCategoryItemHeader.SubDisplayCategory == selectedItemSubDisplayCategory)
                                {
                                    subCategoryItem.IsChecked = true; //sub menu has no children 2nd use to check HTMLSourceModel with Subdisplaycategory
                                }
                                else if (subCategoryItemHeader.DisplayItemLabel == selectedItemDisplayItemlabel &&
                                    subCategoryItemHeader.SubDisplayCategory == selectedItemSubDisplayCategory
                                    && subCategoryItemHeader.GetType() != typeof(MediaFileModel))
                                {
                                    subCategoryItem.IsChecked = true; //sub menu has no children
                                }
                                else if (subCategoryItemHeader.DisplayItemLabel == selectedItemDisplayItemlabel &&
                                         subCategoryItemHeader.GetType() == typeof(MediaFileModel) &&
                                         !string.IsNullOrEmpty(selectedItemPath))
                                {
                                    // A media item in another subcategory can still be checked
                                    // when label and path both match; with an empty selection path
                                    // this branch is skipped and the item is cleared.
                                    string pathToMatch = (subCategoryItemHeader as MediaFileModel).Path;

                                    subCategoryItem.IsChecked = !string.IsNullOrEmpty(pathToMatch) && pathToMatch == selectedItemPath;
                                }
                                else
                                {
                                    subCategoryItem.IsChecked = false;
                                }

                            }
                        }
                    }
                    else
                    {
                        baseMenuItem.IsChecked = false; //wrong top level deselected all items below.
                        for (int sLoop = 0; sLoop < baseMenuItem.Items.Count; sLoop++)
                        {
                            var subCategoryItem = baseMenuItem.Items[sLoop] as MenuItem;
                            if (subCategoryItem == null)
                                continue;

                            var sourceModel = subCategoryItem.Header as ExternalSourceModel;
                            if (sourceModel == null)
                                continue;

                            subCategoryItem.IsChecked = false;

                            // Direct children are cleared only under entries that have a
                            // SubDisplayCategory; deeper levels keep their marks.
                            if (sourceModel.SubDisplayCategory != null)
                            {
                                for (int mLoop = 0; mLoop < subCategoryItem.Items.Count; mLoop++) //Check all items in child
                                {
                                    var subMenuItem = subCategoryItem.Items[mLoop] as MenuItem;
                                    if (subMenuItem == null)
                                        continue;
                                    subMenuItem.IsChecked = false;
                                }
                            }

                        }

                    }
                }

            }
        }

        #endregion

        public string ConfigSelectedSource
        {
            get { return (string)GetValue(ConfigSelectedSourceProperty); }
            set { SetValue(ConfigSelectedSourceProperty, value); }
        }

        public static readonly DependencyProperty ConfigSelectedSourceProperty =
            DependencyProperty.Register("ConfigSelectedSource", typeof(string), typeof(ExtSourcesMenu), new PropertyMetadata(null));

        /// <summary>
        /// Runs the rebuild through NetUtilities.InvokeIfNecessary; OnMenuPreviewMouseDown and
        /// InputSourcesChanged both rebuild through here.
        /// </summary>
        public void UpdateSourceList()
        {
            NetUtilities.InvokeIfNecessary(UpdateSourceListInternal);
        }

        /// <summary>
        /// Discards the whole tree and builds it again from InputSources, so expanded submenus and
        /// search visibility are lost; new items start visible apart from disabled sources. Check
        /// marks are recomputed from SelectedItem as items are created.
        /// </summary>
        private void UpdateSourceListInternal()
        {
            InitializeRootMenu();
            var actionButtons = CreateActionButtons();

            // With no view, the menu is left with just an empty root item.
            if (InputSources == null)
            {
                return;
            }

            for (int index = 0; index < InputSources.Groups.Count; index++)
            {
                var group = InputSources.Groups[index] as CollectionViewGroup;
                var items = group.Items.Cast<ExternalSourceModel>().ToList();
                var baseMenuItem = CreateBaseMenuItem(group);
                // A group item is checked when any of its sources would itself be checked, so the
                // path to the selection is marked from the top.
                baseMenuItem.IsChecked = items.Any(ShouldBeChecked);

                for (int source = 0; source < items.Count; source++)
                {
                    var sourceModel = items[source];
                    HandleSourceItem(baseMenuItem, sourceModel);

                    // Add actions only to Local Computer group
                    if (group.Name.ToString() == LocalizedString.GetStringResource("Local") &&
                        source == group.ItemCount - 1 &&
                        actionButtons.Count > 0)
                    {
                        // After the last source of the group whose name equals the localized
                        // "Local" string, a separator and the action items are appended; for a
                        // group of 3 items this happens when source is 2. A group with no items
                        // gets no actions.
                        baseMenuItem.Items.Add(new Separator());
                        foreach (var button in actionButtons)
                        {
                            baseMenuItem.Items.Add(button);
                        }
                    }
                }

                // Each group item is added to the root only after all its children are built.
                RootMenuItem.Items.Add(baseMenuItem);
            }
        }

        private void InitializeRootMenu()
        {
            // Assumes the root sits at index 0 of HostMenu, as placed by the constructor or the
            // previous call; it is removed and replaced rather than cleared.
            HostMenu.Items.RemoveAt(0);
            RootMenuItem = new MenuItem
            {
                Header = SelectedItem,
                HeaderTemplate = (DataTemplate)FindResource("ExtSourcesMenuRootTemplate"),
                Style = (Style)FindResource("ExtSourcesRootMenuStyle")
            };

            // The new root has no children yet, so its id comes from the header text without the
            // bracket stripping.
            AssignMissingAutomationIdFromHeader(RootMenuItem, 0);
            RootMenuItem.PreviewMouseDown += OnMenuPreviewMouseDown;
            HostMenu.Items.Add(RootMenuItem);
        }
        /// <summary>
        /// Action items are created fresh on every rebuild in a fixed order, HTML then media then
        /// IP source, each only when its flag is set; an empty list means no separator is added
        /// either.
        /// </summary>
        private List<MenuItem> CreateActionButtons()
        {
            var actionButtons = new List<MenuItem>();

            if (SupportsFlowics)
                actionButtons.Add(CreateActionButton(Strings.AddHTML, "AddFlowicsMenuItem", ComboAction.AddFlowics));

            if (ShowMediaButton)
                actionButtons.Add(CreateActionButton(Strings.AddMedia, "AddMediaMenuItem", ComboAction.AddMedia));

            if (ShowIpButton)
                actionButtons.Add(CreateActionButton(Strings.AddIPSource, "AddIPSourceMenuItem", ComboAction.AddIpCamera));

            return actionButtons;
        }

        /// <summary>
        /// The ComboAction is kept in Tag, which OnActionButtonClicked reads back to decide what to
        /// raise.
        /// </summary>
        private MenuItem CreateActionButton(string header, string automationId, ComboAction action)
        {
            var menuItem = new MenuItem
            {
                Header = header,
                Template = (ControlTemplate)FindResource("ExtSourcesAddItemTemplate"),
                Tag = action
            };
            menuItem.SetValue(AutomationProperties.AutomationIdProperty, automationId);
            menuItem.Click += OnActionButtonClicked;
            return menuItem;
        }

        /// <summary>
        /// Top-level item for one group; it gets a Click handler only when HandleFlatSource adds
        /// MenuItem_Click for an excluded source.
        /// </summary>
        private MenuItem CreateBaseMenuItem(CollectionViewGroup group)
        {
            return new MenuItem
            {
                Header = group,
                Template = (ControlTemplate)FindResource("MenuItemGroupTemplate")
            };
        }

        #region Sub category and flat items
        /// <summary>
        /// Sources with a non-empty SubDisplayCategory go into nested submenus; the rest are added
        /// directly under the group item.
        /// </summary>
        private void HandleSourceItem(MenuItem baseMenuItem, ExternalSourceModel sourceModel)
        {
            if (!string.IsNullOrEmpty(sourceModel.SubDisplayCategory))
            {
                HandleSubcategorySource(baseMenuItem, sourceModel);
            }
            else
            {
                HandleFlatSource(baseMenuItem, sourceModel);
            }
        }

        private void HandleSubcategorySource(MenuItem baseMenuItem, ExternalSourceModel sourceModel)
        {
            // For example, a source with SubDisplayCategory "A" and ParticipantSubgroup "P" ends
            // up under the group, then "A", then "P"; without a subgroup it sits directly under
            // "A".
            var subCategory = FindOrCreateSubCategory(baseMenuItem, sourceModel);
            var subMenuItem = CreateSubMenuItem(sourceModel);

            // A source whose DisplayItemLabel already appears in this submenu is not added again,
            // so the first one in view order is kept.
            if (!SubMenuItemExists(subCategory, sourceModel))
            {
                subCategory.Items.Add(subMenuItem);
            }

            // Disabled sources are collapsed instead of skipped; SrcSearchHelper treats collapsed
            // items as already hidden.
            if (sourceModel.IsDisabled)
            {
                subMenuItem.Visibility = Visibility.Collapsed;
            }
        }

        private void HandleFlatSource(MenuItem baseMenuItem, ExternalSourceModel sourceModel)
        {
            // An internal source labelled with the localized "None" text gets no item of its own;
            // instead, clicking the group item selects the group's first source through
            // MenuItem_Click.
            if (!ShouldIncludeFlatItem(sourceModel))
            {
                baseMenuItem.Click += MenuItem_Click;
                return;
            }

            if (FlatItemExists(baseMenuItem, sourceModel))
                return;

            var menuItem = CreateSubMenuItem(sourceModel);
            if (sourceModel.IsDisabled)
            {
                menuItem.Visibility = Visibility.Collapsed;
            }
            baseMenuItem.Items.Add(menuItem);
        }

        /// <summary>
        /// Finds the submenu for the source's SubDisplayCategory among the group's children, or
        /// creates one whose header is this source model, so the first source seen for a
        /// subcategory supplies the submenu's header.
        /// </summary>
        private MenuItem FindOrCreateFirstSubCategory(MenuItem baseMenuItem, ExternalSourceModel sourceModel)
        {
            foreach (var existingCategory in baseMenuItem.Items.OfType<MenuItem>())
            {
                // Items with other header types, such as action items with string headers, give
                // null here and never match, because the source's SubDisplayCategory is non-empty
                // on this path.
                if ((existingCategory.Header as ExternalSourceModel)?.SubDisplayCategory == sourceModel.SubDisplayCategory)
                {
                    return existingCategory;
                }
            }

            var newCategory = new MenuItem
            {
                Header = sourceModel,
                HeaderTemplate = (DataTemplate)FindResource("ExtSourcesSubCatergoryHeaderTemplate"),
                Template = (ControlTemplate)FindResource("ExtSourcesSubMenuTemplate")
            };

            baseMenuItem.Items.Add(newCategory);
            // A new submenu is checked when the selection has the same SubDisplayCategory;
            // submenus that already exist are not re-evaluated.
            newCategory.IsChecked = IsSelectedBy(sourceModel, x => x.SubDisplayCategory);
            return newCategory;
        }

        /// <summary>
        /// Adds a second level for ParticipantSubgroup under the subcategory submenu when the
        /// source has one, using the same find-or-create pattern.
        /// </summary>
        private MenuItem FindOrCreateSubCategory(MenuItem baseMenuItem, ExternalSourceModel sourceModel)
        {
            var category = FindOrCreateFirstSubCategory(baseMenuItem, sourceModel);
            var subcategoryName = sourceModel.ParticipantSubgroup;
            // With no subgroup, the source is placed straight into the subcategory submenu.
            if (string.IsNullOrEmpty(subcategoryName))
            {
                return category;
            }

            foreach (var existingSubCategory in category.Items.OfType<MenuItem>())
            {
                if ((existingSubCategory.Header as ExternalSourceModel)?.ParticipantSubgroup == sourceModel.ParticipantSubgroup)
                {
                    return existingSubCategory;
                }
            }

            var newCategory = new MenuItem
            {
                Header = sourceModel,
                HeaderTemplate = (DataTemplate)FindResource("ExtSourcesSubSubCatergoryHeaderTemplate"),
                Template = (ControlTemplate)FindResource("ExtSourcesSubMenuTemplate")
            };

            category.Items.Add(newCategory);
            // Checked when the selection's ParticipantSubgroup equals this one under default
            // string equality.
            newCategory.IsChecked = IsSelectedBy(sourceModel, x => x.ParticipantSubgroup);
            return newCategory;
        }

        /// <summary>
        /// Builds a selectable leaf item; clicking it runs SubMenuItem_Click, which makes its
        /// source the SelectedItem.
        /// </summary>
        private MenuItem CreateSubMenuItem(ExternalSourceModel sourceModel)
        {
            var menuItem = new MenuItem
            {
                Header = sourceModel,
                HeaderTemplate = (DataTemplate)FindResource("ExtSourcesMenuHeaderTemplate"),
                Template = (ControlTemplate)FindResource("ExtSourcesSubMenuTemplate")
            };

            menuItem.Click += SubMenuItem_Click;
            if (ShouldBeChecked(sourceModel))
            {
                menuItem.IsChecked = true;
            }

            // Tag "ShowCloseBtn" is set for media and HTML sources, the two types CloseSource can
            // remove.
            if (sourceModel is MediaFileModel || sourceModel is HtmlSourceModel)
            {
                menuItem.Tag = "ShowCloseBtn";
            }

            if (sourceModel is HtmlSourceModel && !string.IsNullOrEmpty(sourceModel.URL))
            {
                menuItem.ToolTip = sourceModel.URL;
            }

            return menuItem;
        }

        /// <summary>
        /// Duplicates inside a submenu are judged by DisplayItemLabel only, unlike flat items,
        /// which also compare URL.
        /// </summary>
        private static bool SubMenuItemExists(MenuItem subCategory, ExternalSourceModel sourceModel)
        {
            return subCategory.Items.OfType<MenuItem>()
                .Any(item => (item.Header as ExternalSourceModel)?.DisplayItemLabel == sourceModel.DisplayItemLabel);
        }

        private static bool FlatItemExists(MenuItem baseMenuItem, ExternalSourceModel sourceModel)
        {
            // An HTML source with IsFlowicsOverlayForInd at 0 or above is reported as present, so
            // it never gets a flat item of its own.
            if (sourceModel is HtmlSourceModel htmlSourceModel && htmlSourceModel.IsFlowicsOverlayForInd >= 0)
            {
                return true;
            }

            // Otherwise a flat item counts as existing when an item with the same DisplayItemLabel
            // and URL is already under the group; two sources with equal labels but different URLs
            // both get items.
            return baseMenuItem.Items.OfType<MenuItem>()
                .Any(item => (item.Header as ExternalSourceModel) is ExternalSourceModel existingModel &&
                             existingModel.DisplayItemLabel == sourceModel.DisplayItemLabel &&
                             existingModel.URL == sourceModel.URL);
        }

        /// <summary>
        /// True for every source except one of type Internal whose label equals the localized
        /// "None" string.
        /// </summary>
        private static bool ShouldIncludeFlatItem(ExternalSourceModel model)
        {
            return model.Type != TypeEnum.Internal ||
                   !string.Equals(model.DisplayItemLabel, LocalizedString.GetStringResource("None"));
        }
        #endregion

        #region Bool checking helper methods 
        /// <summary>
        /// False when SelectedItem is not an ExternalSourceModel; otherwise compares the selected
        /// key with the candidate's key using the default equality comparer, so two null keys count
        /// as equal.
        /// </summary>
        private bool IsSelectedBy<T>(ExternalSourceModel sourceModel, Func<ExternalSourceModel, T> selector)
        {
            return SelectedItem is ExternalSourceModel selected &&
                   EqualityComparer<T>.Default.Equals(selector(selected), selector(sourceModel));
        }

        /// <summary>
        /// Decides whether a leaf or group item starts checked during a rebuild. Label and
        /// SubDisplayCategory must match first. Media files then compare paths, other sources need
        /// the same non-empty URL, and when the selection has no URL any candidate with a Name
        /// matches.
        /// </summary>
        private bool ShouldBeChecked(ExternalSourceModel sourceModel)
        {
            if (!(SelectedItem is ExternalSourceModel selected))
                return false;

            if (selected.DisplayItemLabel == sourceModel.DisplayItemLabel &&
                selected.SubDisplayCategory == sourceModel.SubDisplayCategory)
            {
                // When both are media files, the path alone decides. If only one side is a media
                // file, the URL tests below apply.
                if (selected is MediaFileModel selectedMedia &&
                    sourceModel is MediaFileModel sourceMedia)
                {
                    return selectedMedia.Path == sourceMedia.Path;
                }

                if (!string.IsNullOrEmpty(selected.URL) && selected.URL == sourceModel.URL)
                    return true;

                // For example, a selection labelled "Cam 1" with no URL matches a candidate
                // labelled "Cam 1" in the same subcategory that has a non-empty Name. A selection
                // with URL "a" does not match a candidate with URL "b".
                if (string.IsNullOrEmpty(selected.URL) && !string.IsNullOrEmpty(sourceModel.Name))
                    return true;
            }
            return false;
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Expects sender to be a Button whose DataContext is an ExternalInputSourceController and
        /// whose TemplatedParent is the menu item to close. It searches InputSources for the
        /// matching source, by Name for media files and by URL for HTML sources.
        /// </summary>
        private void CloseSource(object sender, RoutedEventArgs e)
        {
            ExternalInputSourceController exDataContext = (sender as Button).DataContext as ExternalInputSourceController;
            MenuItem mItem = (sender as Button).TemplatedParent as MenuItem;

            // When the controller supports invalidating shared sources, the loop only finds the
            // match and removal happens after it through the controller; otherwise the source is
            // removed inside the loop.
            bool exDataSupportsClickGrabMode = exDataContext.SupportsInvalidatingSharingSources;
            bool itemMatchesClickInv = false;
            string comparNameCheckClickInv = string.Empty;

            object candidate = null;

            // Walks the view in its current order; only entries of the same runtime type as the
            // item's header are compared.
            for (int curSourceIndex = 0; curSourceIndex < InputSources.Count; curSourceIndex++)
            {
                candidate = InputSources.GetItemAt(curSourceIndex);

                if (((mItem.Header).GetType() != candidate.GetType()))//Ensure the item hasn't changed since the click
                    continue;
                
                // For media files, the key is the Name of the item's header.
                if (candidate is MediaFileModel)
                {
                    comparNameCheckClickInv = (mItem.Header as MediaFileModel)?.Name;
                   
                    if (!(candidate as MediaFileModel).Name.Equals(comparNameCheckClickInv))
                    {
                        continue;
                    }

                    if (exDataSupportsClickGrabMode)
                    {
                        itemMatchesClickInv = true;
                        break;
                    }

                    // If the closed source is the one the controller currently shows,
                    // ForceSetToBlack runs first, before the source leaves both lists.
                    if (exDataContext.SelectedSourceDisplayName.Equals(comparNameCheckClickInv))
                    {
                        exDataContext.ForceSetToBlack();
                    }
                    // Removed from the view model's list and from the view; the loop breaks at
                    // once, so it never continues over a collection it has just changed.
                    exDataContext.ExtInputVM.ExtInSourceList.Remove(candidate as ExternalSourceModel);
                    InputSources.Remove(candidate);
                    mItem.Visibility = Visibility.Collapsed;
                    break;
                }
                if (candidate is HtmlSourceModel)
                {
                    // For HTML sources the key is the URL. That URL is also what is compared with
                    // SelectedSourceDisplayName and later passed on as the name to remove.
                    comparNameCheckClickInv = (mItem.Header as HtmlSourceModel)?.URL;
                    if ((candidate as HtmlSourceModel).URL.Equals(comparNameCheckClickInv))
                    {
                        if (exDataSupportsClickGrabMode)
                        {
                            itemMatchesClickInv = true;
                            break;
                        }

                        if (exDataContext.SelectedSourceDisplayName.Equals(comparNameCheckClickInv))
                        {
                            exDataContext.ForceSetToBlack();
                        }
                        exDataContext.ExtInputVM.ExtInSourceList.Remove(candidate as ExternalSourceModel);
                        InputSources.Remove(candidate);
                        mItem.Visibility = Visibility.Collapsed;
                        break;
                    }
                }
            }

            if (exDataSupportsClickGrabMode && itemMatchesClickInv)// persist the object like screen shares and removetags
            {
                // The key, a Name or a URL, is removed from the view model list, and then the
                // controller resets every input that used it.
                RemoveSourceFromExternalSourceModelList(exDataContext.ExtInputVM, comparNameCheckClickInv);
                exDataContext.ResetAllInputsUsingRemovedSource(comparNameCheckClickInv);
                mItem.Visibility = Visibility.Collapsed;
            }
            // Marked handled so the button click does not keep routing up through the menu item.
            e.Handled = true;
        }

        /// <summary>
        /// Removes the first entry whose key matches, by Name for media files and by URL for HTML
        /// sources; other types are never removed. Does nothing for a null view model or when
        /// nothing matches.
        /// </summary>
        private void RemoveSourceFromExternalSourceModelList(ExternalInputViewModel viewModel, string sourceToRemove)
        {
            if (viewModel != null)
            {
                for (int c = 0; c < viewModel.ExtInSourceList.Count; c++)
                {
                    var source = viewModel.ExtInSourceList[c];
                    if (source is MediaFileModel)
                    {
                        if ((source as MediaFileModel).Name.Equals(sourceToRemove))
                        {
                            viewModel.ExtInSourceList.RemoveAt(c);
                            return;
                        }
                    }
                    else if (source is HtmlSourceModel && (source as HtmlSourceModel).URL.Equals(sourceToRemove))
                    {
                        viewModel.ExtInSourceList.RemoveAt(c);
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// If the root is closed, raises DropDownOpened, rebuilds, then opens the new root's
        /// submenu. Marking the event handled keeps the default mouse handling from acting on the
        /// same press. When the root is already open, the press is left to normal handling.
        /// </summary>
        private void OnMenuPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (RootMenuItem != null && !RootMenuItem.IsSubmenuOpen)//show sources menu also close the menu on click, there isn't a tap argument
            {
                DropDownOpened?.Invoke(this, EventArgs.Empty);
                UpdateSourceList();
                RootMenuItem.IsSubmenuOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old view to the new one when the new
        /// value is non-null. It then rebuilds unless the root's submenu is open, so the tree is
        /// not replaced while in use; an open menu is refreshed on its next opening.
        /// </summary>
        public static void InputSourcesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var origin = d as ExtSourcesMenu;
            if (origin.InputSources != null)
            {
                if (e.OldValue is INotifyCollectionChanged oldValue)
                {
                    oldValue.CollectionChanged -= origin.OnViewCollectionChanged;
                }

                if (e.NewValue is INotifyCollectionChanged newValue)
                {
                    newValue.CollectionChanged += origin.OnViewCollectionChanged;
                }
            }

            if (origin != null && (origin.RootMenuItem == null || !origin.RootMenuItem.IsSubmenuOpen))
            {
                origin.UpdateSourceList();
            }
        }

        /// <summary>
        /// Clears SelectedItem when a Remove or Reset leaves no source with the last selected name.
        /// For example, if "Cam 1" was selected and is removed, no remaining Name equals "Cam 1"
        /// and the selection becomes null. Adds and replaces leave the selection alone.
        /// </summary>
        private void OnViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (this.InputSources != null && !this.InputSources.Cast<ExternalSourceModel>().Any(x => x.Name == this._lastSelectedSourceName))
                {
                    this.SelectedItem = null;
                }
            }
        }
        /// <summary>
        /// Handler added to a group item by HandleFlatSource. It selects the first source of the
        /// group and reports it as a user change; an empty or non-group header does nothing.
        /// </summary>
        protected void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var source = ((sender as MenuItem).Header as CollectionViewGroup);
            if (source != null && source.Items != null && source.Items.Count > 0)
            {
                var item = source.Items[0] as ExternalSourceModel;
                SelectedItem = item;
                SelectionChangedByUser?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Makes the clicked leaf's source the selection. SelectedItemChanged updates the header
        /// and check marks before SelectionChangedByUser is raised.
        /// </summary>
        protected void SubMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var source = ((sender as MenuItem).Header as ExternalSourceModel);
            SelectedItem = source;

            SelectionChangedByUser?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turns the clicked item's Tag into a ComboAction; a Tag that is neither a ComboAction nor
        /// an int leaves the args' default action. AddFlowics, ConfigureRemoteSources and
        /// AddIpCamera are handled here, and every other action goes out through the Action event.
        /// </summary>
        protected virtual void OnActionButtonClicked(object sender, RoutedEventArgs e)
        {
            ComboActionEventArgs evnt = new ComboActionEventArgs();
            if (sender is MenuItem)
            {
                var tag = (sender as MenuItem).Tag;
                if (tag is ComboAction || tag is int)
                {
                    evnt.Action = (ComboAction)(sender as MenuItem).Tag;
                }
            }
            switch (evnt.Action)
            {
                case ComboAction.AddFlowics:
                    if (AddFlowicsSelected != null)
                    {
                        var extArgs = new ExternalInputSourceControllerArgs
                        {
                            ExternalInputSourceController = (sender as MenuItem).DataContext as ExternalInputSourceController
                        };

                        AddFlowicsSelected(this, extArgs);
                    }
                    break;
                case ComboAction.ConfigureRemoteSources:
                    ExternalInputSourceController.OpenRemoteConnectionManager();
                    // The manager is opened first; the macro shortcut is sent only when the macros
                    // feature setting is on.
                    if (_supportsMacros)
                    {
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("open_remote_connection_manager", null);
                    }
                    break;
                case ComboAction.AddIpCamera:
                    ExternalInputSourceController.OpenIpSourceManager(sender, e);
                    if (_supportsMacros)
                    {
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("open_ip_source_manager", null);
                    }
                    break;
                default:
                    Action?.Invoke(this, evnt);
                    break;
            }
        }

        #endregion

        #region source search
        /// <summary>
        /// Search term most recently applied to the tree, compared ignoring case and kept in step
        /// with SearchText by InitSourceSearch.
        /// </summary>
        private string m_currentSrcSearchStr = string.Empty;
        /// <summary>
        /// Items the current search has collapsed, kept so they can be shown again when the search
        /// is cleared or broadened.
        /// </summary>
        private ObservableCollection<MenuItem> m_listOfHiddenSrc = new ObservableCollection<MenuItem>();

        /// <summary>
        /// Applies a new search term. Narrowing, where the new term starts with the old one, keeps
        /// what is hidden and searches only visible items; any other change shows everything hidden
        /// so far and searches from scratch. For example, "ca" to "cam" narrows, while "cam" to
        /// "ca" restarts.
        /// </summary>
        private void InitSourceSearch(string searchString)
        {
            //This is to handle if Clear Source search is clicked
            if (string.IsNullOrEmpty(searchString))
            {
                // Clearing does work only if a search was active. Items are made visible again
                // only while the root submenu is open, and the record is dropped either way.
                if (!string.IsNullOrEmpty(m_currentSrcSearchStr))
                {
                    m_currentSrcSearchStr = string.Empty;
                    if (RootMenuItem != null && RootMenuItem.IsSubmenuOpen)
                    {
                        UpdateVisibilityForSources(true);
                    }
                    m_listOfHiddenSrc.Clear();
                }
                return;
            }

            // The same term in a different case is treated as unchanged.
            if (searchString.Equals(m_currentSrcSearchStr, StringComparison.OrdinalIgnoreCase))
                return;

            // if old str is empty or if old search term is substring of new search term
            bool IsSubStr = false;
            if (!string.IsNullOrEmpty(m_currentSrcSearchStr) && searchString.StartsWith(m_currentSrcSearchStr, StringComparison.OrdinalIgnoreCase))
            {
                IsSubStr = true;
            }

            m_currentSrcSearchStr = searchString;
            if (IsSubStr)
            {
                // Collapses the recorded items again before searching what is still visible.
                UpdateVisibilityForSources(false);
            }
            else
            {
                UpdateVisibilityForSources(true);
                m_listOfHiddenSrc.Clear();
            }

            // Only visible top-level items are searched; the result is the top-level items that
            // should be hidden.
            List<MenuItem> mList = SrcSearchHelper(searchString, RootMenuItem.Items.OfType<MenuItem>().
                                                            Where(x => x.Visibility == Visibility.Visible).ToList());
            
            // If the menu was closed or the term changed during the search, the result is dropped
            // and nothing more is hidden.
            if (RootMenuItem == null || !RootMenuItem.IsSubmenuOpen)
                return;
            
            if (!m_currentSrcSearchStr.Equals(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // Items are recorded first, then collapsed, so a later clear or broadening can restore
            // them.
            m_listOfHiddenSrc.AddRange(mList);
            UpdateVisibilityForSources(false, mList);

        }

        //This is to toggle the visibility of source list
        private void UpdateVisibilityForSources(bool visible, List<MenuItem> listOfItems = null)
        {
            //Once we visit an item we don't have to visit it again,
            //This will also save us from iterating repeated items in a list
            //Initially we make use of local var to work with items
            if (listOfItems != null)
            {
                // With an explicit list, only those items change and nothing is recorded; callers
                // add them to m_listOfHiddenSrc themselves when needed.
                foreach (MenuItem item in listOfItems)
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
                return;
            }

            // Without a list, the recorded hidden items are shown or hidden together; items
            // already in the wanted state are skipped.
            foreach (MenuItem item in m_listOfHiddenSrc)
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

        /// <summary>
        /// Returns the items in itemsToSearch that should be hidden for the term, collapsing deeper
        /// matches along the way. An item whose header contains the term, ignoring case, stays
        /// visible and its children are left as they are. A non-matching item with visible children
        /// is searched recursively and hidden only when none of them remain.
        /// </summary>
        private List<MenuItem> SrcSearchHelper(string localSearchString, List<MenuItem> itemsToSearch)
        {
            //Even if we select the Clear button in the search source we exit out of the recursive call,
            if (!localSearchString.Equals(m_currentSrcSearchStr, StringComparison.OrdinalIgnoreCase))
            {
                return new List<MenuItem>();
            }

            List<MenuItem> mlistOfItems = new List<MenuItem>();
            List<MenuItem> mlistOfVisibleItems = new List<MenuItem>();

            foreach (MenuItem item in itemsToSearch)
            {
                // Items that arrive collapsed are counted as hidden and also kept in
                // mlistOfVisibleItems for the check at the end.
                if (item.Visibility != Visibility.Visible)
                {
                    mlistOfItems.Add(item);
                    mlistOfVisibleItems.Add(item);
                    continue;
                }

                // Header text comes from a string, a group name or an ISourceBase name; any other
                // header type leaves it empty.
                string header = string.Empty;
                if (item.Header is string)
                {
                    header = (item.Header as string);
                }
                else if (item.Header is CollectionViewGroup)
                {
                    header = (item.Header as CollectionViewGroup).Name?.ToString();
                }
                else if (item.Header is ISourceBase)
                {
                    header = (item.Header as ISourceBase).Name?.ToString();
                }

                //This condition is if the ISourceBase has an empty Name string,
                //If so add it to the list regardless of Cancel btn click
                if (string.IsNullOrEmpty(header))
                {
                    // Items with no header text are hidden, unless the term has changed meanwhile,
                    // in which case the whole call is abandoned.
                    if (!m_currentSrcSearchStr.Equals(localSearchString, StringComparison.OrdinalIgnoreCase))
                    {
                        return new List<MenuItem>();
                    }
                    mlistOfItems.Add(item);
                    continue;
                }

                //Hide the source if it doesn't contain current search str
                if (!header.Contains(localSearchString, StringComparison.OrdinalIgnoreCase))
                {
                    // A non-matching item with no children is simply hidden.
                    if (!item.HasItems)//This is to go one step further only if the source has items
                    {
                        mlistOfItems.Add(item);
                        continue;
                    }
                    // Only children that are still visible are searched; children already
                    // collapsed are counted in the test below.
                    List<MenuItem> visibleItems = item.Items.OfType<MenuItem>().Where(x => x.Visibility == Visibility.Visible).ToList();
                    if (visibleItems.Count == 0)
                    {
                        mlistOfItems.Add(item);
                        continue;
                    }

                    // For example, searching "cam" under a "Local" group with children "Cam 1" and
                    // "Screen": "Local" does not contain the term, and the recursion returns only
                    // "Screen". Since 1 + 0 is not 2, "Screen" is collapsed and recorded here
                    // while the group stays visible.
                    List<MenuItem> hiddenItems = SrcSearchHelper(localSearchString, visibleItems);

                    // Hidden-by-this-search plus already-collapsed children equal to the total child
                    // count means nothing under this item matches, so the whole item is hidden and
                    // its submenu is closed. For example, with 3 children where 2 are
                    // returned as hidden and 1 was already collapsed, 2 + 1 == 3 and the parent is
                    // hidden.
                    if (hiddenItems.Count + item.Items.OfType<MenuItem>().Where(x => x.Visibility != Visibility.Visible).Count() == item.Items.OfType<MenuItem>().Count())
                    {
                        mlistOfItems.Add(item);
                        item.IsSubmenuOpen = false;
                    }
                    else if (hiddenItems.Count != 0) // Only set visiblity to hidden if there are items to set
                    {
                        if (!m_currentSrcSearchStr.Equals(localSearchString, StringComparison.OrdinalIgnoreCase))
                        {
                            return new List<MenuItem>();
                        }
                        // Children of a partly matching item are collapsed and recorded right away
                        // at this level, while fully hidden items go back to the caller in the
                        // returned list.
                        m_listOfHiddenSrc.AddRange(hiddenItems);
                        UpdateVisibilityForSources(false, hiddenItems);
                    }

                }
            }

            //This is to check if any child items are hidden when one of the source names contain search string,
            //In that case we want to restore all the child items
            if (mlistOfVisibleItems.Count != 0 && mlistOfItems.Count == itemsToSearch.Count)
            {
                // When every item at this level ends up hidden and some of them arrived collapsed,
                // those are made visible again; they stay in the returned list.
                UpdateVisibilityForSources(true, mlistOfVisibleItems);
            }

            return mlistOfItems;

        }

        //This is to clear the list if the window is closed
        private void ClearListOfHiddenSrc(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Subscribed to this list's own CollectionChanged while the popup is closed, so
            // anything added then is cleared at once. The count check stops the Reset raised by
            // Clear from clearing again.
            if (m_listOfHiddenSrc.Count == 0)
                return;
            m_listOfHiddenSrc.Clear();
        }

        /// <summary>
        /// Runs when the popup opens or closes. The self-clearing handler is detached on open and
        /// attached on close, and the search is reset in both cases.
        /// </summary>
        private void PART_Popup_IsOpenChanged(object sender, EventArgs e)
        {
            if (!(sender is System.Windows.Controls.Primitives.Popup popup))
                return;

            // Don't clear the search string only if popup opens and closes while ObservableCollection has changed
            // as it could have a problem if user expands a source and so the m_listOfHiddenSrc will be changed to size 0.
            // we won't reapply the hidden visiblity to the new expanded sources.
            if (popup.IsOpen)
            {
                m_listOfHiddenSrc.CollectionChanged -= ClearListOfHiddenSrc;
                
            }
            else
            {
                m_listOfHiddenSrc.CollectionChanged += ClearListOfHiddenSrc;
                
            }
            // Resetting SearchText first lets InitSourceSearch restore the recorded items while
            // the menu is open; the list is cleared afterwards, because clearing it first would
            // leave nothing to restore.
            SearchText = string.Empty;
            m_listOfHiddenSrc.Clear();
        }

        /// <summary>
        /// Clearing goes through SearchText, so OnSearchTextChanged takes the same empty-term path
        /// as any other reset.
        /// </summary>
        private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
        {
            SearchText = string.Empty;
        }

        /// <summary>
        /// Forwards the new text to InitSourceSearch, which treats a null value like an empty
        /// string.
        /// </summary>
        private static void OnSearchTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            string localSearchString = (e.NewValue as string);
            var extSrcMenu = dependencyObject as ExtSourcesMenu;
            if (extSrcMenu == null)
                return;
            extSrcMenu.InitSourceSearch(localSearchString);
        }
        #endregion
    }
}
