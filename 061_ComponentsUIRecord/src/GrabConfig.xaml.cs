/*
 * Two WPF user controls for setting up grabs. GrabConfig lets the user choose a folder for a
 * GrabSourceItem with a WinForms folder dialog that is owned by the main window, and keeps any
 * enclosing popup open while the dialog is up. GrabConfiguration builds its menus from the
 * GrabConfigurationData held in its dependency property. One is a source menu (mix outputs, image
 * stores, user DDRs, gfx stores, Program and Preview) whose item positions index GrabSources; the
 * others are destination menus whose checks mirror CurrentSelected. Click handlers write into that
 * shared data, call Serialize, and ChecksChanged refreshes the destination combo label. The
 * "set_grab_destination" shortcut carries a '|' separated id list in both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using System.ComponentModel;
using System.Windows.Shell;
using System.Windows.Interop;


namespace Components.UI.Record
{
    public partial class GrabConfig : UserControl
    {
        public GrabConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set to true just before the modal folder dialog is shown and back to false after
        /// ShowDialog returns, so it reads true only while the dialog is up.
        /// </summary>
        public bool HasFolderDialogOpen { get; set; }
        
        /// <summary>
        /// Needs the sender's DataContext to be a GrabSourceItem, and returns quietly otherwise;
        /// only an OK result writes the chosen path back to gitem.Folder.
        /// </summary>
        private void GrabBrowseFolderClicked(object sender, EventArgs e)
        {
            if (!(sender is FrameworkElement))
            {
                return;
            }

            GrabSourceItem gitem = (sender as FrameworkElement).DataContext as GrabSourceItem;

            if (gitem == null)
            {
                return;
            }

            // The main window handle becomes the dialog owner; when it is IntPtr.Zero the dialog
            // is never shown, though a missing folder may still have been created above.
            IntPtr mainHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                dialog.Description = "Select the directory that you want to use for grab.";
                // A stored folder that does not exist yet is created so the dialog can preselect
                // it; any failure is swallowed and SelectedPath is still set.
                if (!string.IsNullOrEmpty(gitem.Folder))
                {
                    try
                    {
                        if (!Directory.Exists(gitem.Folder))
                        {
                            Directory.CreateDirectory(gitem.Folder);
                        }
                    }
                    catch { }

                    dialog.SelectedPath = gitem.Folder;
                }

                // The hosting popup is made to stay open while focus moves to the dialog, then
                // reset to StaysOpen false afterwards.
                var parentPopup = UI.Controls.ControlsHelper.FindSpecificParent<Popup>(this);
                if (parentPopup != null)
                {
                    parentPopup.StaysOpen = true;
                }

                if (mainHandle != IntPtr.Zero)
                {
                    HasFolderDialogOpen = true;
                    // Show our folder select dialog
                    var hwndWrap = new Components.UI.FileBrowsers.OldWindow(mainHandle);
                    if (dialog.ShowDialog(hwndWrap) == System.Windows.Forms.DialogResult.OK)
                    {
                        gitem.Folder = dialog.SelectedPath;
                    }
                    HasFolderDialogOpen = false;
                }

                if (parentPopup != null)
                {
                    parentPopup.StaysOpen = false;
                }
            }
        }
    }

    /// <summary>
    /// Interaction logic for GrabConfiguration.xaml
    /// </summary>
    public partial class GrabConfiguration : UserControl
    {
        #region Dependency Properites

        /// <summary>
        /// The GrabConfigurationData that is used to feed the window.
        /// </summary>
        public static readonly DependencyProperty ConfigurationDataProperty = DependencyProperty.Register("ConfigurationData", typeof(GrabConfigurationData), typeof(GrabConfiguration), new UIPropertyMetadata(new GrabConfigurationData()));

        /// <summary>
        /// The metadata default is one GrabConfigurationData object that every GrabConfiguration
        /// shares until its own value is assigned.
        /// </summary>
        public GrabConfigurationData ConfigurationData
        {
            get { return (GrabConfigurationData)GetValue(ConfigurationDataProperty); }
            set { SetValue(ConfigurationDataProperty, value); }
        }
        #endregion

        /// <summary>
        /// Handlers are attached to whichever ConfigurationData is current when they subscribe;
        /// assigning a new ConfigurationData later does not move them.
        /// </summary>
        public event EventHandler GrabHappening
        {
            add { ConfigurationData.GrabHappening += value; }
            remove { ConfigurationData.GrabHappening -= value; }
        }

        /// <summary>
        /// The "Buffers" category created in OnInitialized, under which the frame buffer
        /// destination items are added.
        /// </summary>
        private MenuItem bufferItems;
        /// <summary>
        /// Creates a Switcher.ColumnListSource for header bindings, which index ColumnList by
        /// column Id to show each column's custom long name.
        /// </summary>
        private ObjectDataProvider _columnListSource = new ObjectDataProvider() { ObjectType = typeof(Switcher.ColumnListSource) };
        /// <summary>
        /// Items built by InitGrabMenu, kept so the shortcut handler can re-check them when the
        /// selection arrives from outside.
        /// </summary>
        private List<MenuItem> _DestinationItems = new List<MenuItem>();

        public GrabConfiguration()
        {
            // Saving on unload is hooked up only at run time, not in the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Unloaded += OnUnloaded;
            }

            InitializeComponent();
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Dont do anything on Blend Studio, as it will cause problems.
                return;
            }

            // The shortcut value is a '|' separated list of column ids, matched against
            // ColumnCollection without regard to case. For example, "cam1|ddr2" selects the
            // columns with ids Cam1 and DDR2, in ColumnCollection order. Any exception is
            // swallowed, and only the items built by InitGrabMenu are re-checked.
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("set_grab_destination", (s, e) =>
                {
                    if (ConfigurationData == null || ConfigurationData.CurrentSelected == null || ConfigurationData.ColumnCollection == null)
                    {
                        return;
                    }

                    try
                    {
                        var dsts = e.Value.ToString().Split('|');
                        // Clearing first makes the incoming list replace the selection; ids not
                        // found in ColumnCollection simply drop out.
                        ConfigurationData.CurrentSelected.Clear();
                        ConfigurationData.CurrentSelected.AddRange(ConfigurationData.ColumnCollection.Where(x => dsts.Any(dst => string.Compare(x.Id, dst, true) == 0)));
                        ConfigurationData.Serialize();

                        foreach (var elt in _DestinationItems)
                        {
                            elt.IsChecked = ConfigurationData.CurrentSelected.Contains(elt.Tag as Switcher.Column);
                        }
                    }
                    catch
                    {

                    }
                });
        }

        /// <summary>
        /// Rebuilds the given menu with one checkable item per column, checked from
        /// CurrentSelected. _DestinationItems is cleared too, so the shortcut handler only touches
        /// the items of the latest menu.
        /// </summary>
        public void InitGrabMenu(Menu menu)
        {
            menu.Items.Clear();
            _DestinationItems.Clear();
            foreach (var column in ConfigurationData.ColumnCollection)
            {
                MenuItem menuItem = new MenuItem { IsCheckable = true, IsChecked = ConfigurationData.CurrentSelected.Contains(column), Tag = column };
                menuItem.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding($"ColumnList[{column.Id}].CustomLongName") { Source = _columnListSource });
                menuItem.HeaderStringFormat = "Insert Grabs into '{0}'";
                menuItem.Click += MenuItem_Clicked;
                menuItem.FontSize = 14.667;
                menu.Items.Add(menuItem);
                _DestinationItems.Add(menuItem);
            }
        }


        /// <summary>
        /// Because the items are checkable, WPF has already flipped IsChecked when this runs, so
        /// the new state decides between adding and removing.
        /// </summary>
        private void MenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = sender as MenuItem;

            if (mitem == null)
            {
                return;
            }

            var col = mitem.Tag as Switcher.Column;

            if (col == null)
            {
                return;
            }

            if (mitem.IsChecked)
            {
                if (!ConfigurationData.CurrentSelected.Contains(col))
                {
                    ConfigurationData.CurrentSelected.Add(col);
                }
            }
            else
            {
                // Removes every occurrence of the column. The index advances only when nothing was
                // removed, so the element that shifts into slot i is still checked.
                for (int i = 0; i < ConfigurationData.CurrentSelected.Count; )
                {
                    if (ConfigurationData.CurrentSelected[i] == col)
                    {
                        ConfigurationData.CurrentSelected.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            ConfigurationData.Serialize();
            // Aggregate passes the accumulator as the first argument (named t here), so the ids
            // come out reversed: selected Cam1 then DDR2 gives "cam1", then "ddr2|cam1". An empty
            // selection sends an empty string.
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("set_grab_destination", ConfigurationData.CurrentSelected.Count > 0
                ? ConfigurationData.CurrentSelected.Select(x => x.Id.ToLower()).Aggregate((t, seed) => seed + "|" + t).TrimStart('|')
                : string.Empty);
        }

        /// <summary>
        /// Builds the grab source menu. Each item's tag is the combo's ItemsCount just before it is
        /// added, and the loop below reads Items by that same index. This pairs every item with the
        /// GrabSources entry at its own position; for example, mix outputs get tags 0 to N-1.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            
            for (int i = 0; i < Components.UI.VideoControls.Interfaces.Constants.NumberOfNetworkOutputs; i++)
            {
                MenuItem menuItem = grabSourcesCombobox.Combo.AddMenuItem("MIX " + (i + 1), null, true, tag: i);
                // The output list is grown to index i before the header binds to Item[i], so the
                // indexer has an entry to bind to.
                Switcher.OutputList.Instance.GrowToIndex(i);

                // The "(0)" in the path is filled in with i, so each header shows
                // Item[i].DisplayName one way.
                menuItem.SetBinding(MenuItem.HeaderProperty, new Binding("")
                {
                    Path = new PropertyPath("Item[(0)].DisplayName", i),
                    Source = Switcher.OutputList.Instance,
                    Mode = BindingMode.OneWay
                });
            }

            grabSourcesCombobox.Combo.AddSeperator();

            int imageStoreIndex = grabSourcesCombobox.Combo.ItemsCount;
            var ddrs = Switcher.ColumnList.GetColumnList().GetColumnByType(Switcher.Interfaces.Constants.ColumnType.ImageStore);
            for (int x = 0; x < ddrs.Count; ++x)
            {
                var ddr = ddrs[x];
                var menuItem = grabSourcesCombobox.Combo.AddMenuItem(ddr.DefaultName, null, true, tag: x + imageStoreIndex);

                
                menuItem.SetBinding(MenuItem.HeaderProperty, new Binding($"ColumnList[{ddr.Id}].CustomLongName") { Source = _columnListSource });
            }

            grabSourcesCombobox.Combo.AddSeperator();

            int userDDRIndex = grabSourcesCombobox.Combo.ItemsCount;
            var userDDRs = Switcher.ColumnList.GetColumnList().Where(col => col.IsUserDdr).ToList();
            for (int x = 0; x < userDDRs.Count; ++x)
            {
                var ddr = userDDRs[x];
                var menuItem = grabSourcesCombobox.Combo.AddMenuItem(ddr.DefaultName, null, true, tag: x + userDDRIndex);


                menuItem.SetBinding(MenuItem.HeaderProperty, new Binding($"ColumnList[{ddr.Id}].CustomLongName") { Source = _columnListSource });
            }

            grabSourcesCombobox.Combo.AddSeperator();

            int gfxStoreIndex = grabSourcesCombobox.Combo.ItemsCount;
            var gfxDDRs = Switcher.ColumnList.GetColumnList().GetColumnByType(Switcher.Interfaces.Constants.ColumnType.GfxStore);
            for (int x = 0; x < gfxDDRs.Count; ++x)
            {
                var ddr = gfxDDRs[x];
                var menuItem = grabSourcesCombobox.Combo.AddMenuItem(ddr.DefaultName, null, true, tag: x + gfxStoreIndex);
                menuItem.SetBinding(MenuItem.HeaderProperty, new Binding($"ColumnList[{ddr.Id}].CustomLongName") { Source = _columnListSource });
            }

            grabSourcesCombobox.Combo.AddSeperator();

            var programIndex = grabSourcesCombobox.Combo.ItemsCount;
            grabSourcesCombobox.Combo.AddMenuItem("Program", null, true, tag: programIndex);
            grabSourcesCombobox.Combo.AddMenuItem("Preview", null, true, tag: programIndex + 1);

            for (int i = 0; i < grabSourcesCombobox.Combo.ItemsCount; ++i)
            {
                // The pattern variable is new for each iteration, so each PropertyChanged lambda
                // updates its own menu item.
                if (!(grabSourcesCombobox.Combo.Items[i] is MenuItem item)) continue;
                if (ConfigurationData.GrabSources != null && ConfigurationData.GrabSources.Length > i)
                {
                    // Keeps the menu item in step when IsSelected changes in the data. It writes
                    // and serializes only when the check differs, which stops a click's own
                    // IsSelected update from serializing a second time here.
                    ConfigurationData.GrabSources[i].PropertyChanged += (s, args) =>
                    {
                        if (!(s is GrabSourceItem))
                        {
                            return;
                        }

                        if (args.PropertyName == nameof(GrabSourceItem.IsSelected))
                        {
                            if (item.IsChecked != (s as GrabSourceItem).IsSelected)
                            {
                                item.IsChecked = (s as GrabSourceItem).IsSelected;
                                ConfigurationData.Serialize();
                            }
                        }
                    };

                    item.IsChecked = ConfigurationData.GrabSources[i].IsSelected;
                }

                // Attached to every source item. Items past the end of GrabSources change nothing,
                // but the data is still serialized.
                item.Click += (s, args) =>
                {
                    if (!(s is MenuItem) || !((s as MenuItem).Tag is int))
                    {
                        return;
                    }

                    int index = (int)(s as MenuItem).Tag;

                    if (ConfigurationData.GrabSources != null && ConfigurationData.GrabSources.Length > index)
                    {
                        ConfigurationData.GrabSources[index].IsSelected = (s as MenuItem).IsChecked;
                    }

                    ConfigurationData.Serialize();
                };
            }


            // Destination combo: one item per column, with its header bound to the custom long
            // name and its check taken from CurrentSelected when one exists.
            foreach (var column in ConfigurationData.ColumnCollection)
            {
                var item = addGrabToComboBox.AddMenuItem(column.DefaultName, false);
                item.SetBinding(MenuItem.HeaderProperty, new Binding($"ColumnList[{column.Id}].CustomLongName") { Source = _columnListSource });
                item.Tag = column;
                item.Click += OnCurrentItemClicked;
                if (ConfigurationData.CurrentSelected != null)
                {
                    item.IsChecked = ConfigurationData.CurrentSelected.Contains(column);
                }
            }

            // A separate ColumnListSource instance used only for the buffer item headers.
            var columnSource = new Switcher.ColumnListSource();
            
            addGrabToComboBox.AddSeperator();
            bufferItems = addGrabToComboBox.AddCategory("Buffers");
            bufferItems.IsCheckable = false;
            // Buffer items are added only for non-null columns, and only when CurrentSelected
            // exists. Each gets two click handlers that both call UpdateCurrentSelected with the
            // same column and state; the second also refreshes the label and serializes.
            foreach (var fb in ConfigurationData.FBColumnCollection)
            {
                if (ConfigurationData.CurrentSelected != null && fb != null)
                {
                    var isChecked = ConfigurationData.CurrentSelected.Contains(fb);
                    // The -1 tag is replaced by the column itself just below, and the handlers
                    // read that column back.
                    var mitem = addGrabToComboBox.AddMenuItem(fb.Id, bufferItems, false, tag: -1);
                    mitem.IsCheckable = true;
                    mitem.IsChecked = isChecked;
                    mitem.Tag = fb;
                    mitem.Click += (object sender, RoutedEventArgs e2) =>
                    {
                        if (!(sender is MenuItem))
                        {
                            return;
                        }

                        ConfigurationData.UpdateCurrentSelected((sender as MenuItem).Tag as Switcher.Column,(sender as MenuItem).IsChecked);
                    };

                    var title = new Binding($"ColumnList[{fb.Id}].CustomLongNameWithLeadingSpace") { Source = columnSource };
                    mitem.SetBinding(MenuItem.HeaderProperty, title);
                    // Keeps the Buffers submenu open so several buffers can be toggled in one
                    // visit.
                    mitem.StaysOpenOnClick = true;
                    mitem.Click += OnFBColumnItemClicked;
                }
            }

            addGrabToComboBox.AddSeperator();
            // The Export entry stands for AddToShare rather than a column, and its handler reads
            // only IsChecked.
            var mi = addGrabToComboBox.AddMenuItem(" Export", null, false, tag: 0);
            mi.IsChecked = ConfigurationData.AddToShare;
            mi.Click += publishQueueItemClicked;
           
            
            AutoCompleteBaseName_textbox.DataProvider = ConfigurationData.AutoCompleteDataProvider;
            Comment_TextBox.DataProvider = ConfigurationData.AutoCompleteDataProvider;       
            // Sets the initial label without touching the checkbox or serializing during start-up.
            ChecksChanged(false);            
        }

        private void publishQueueItemClicked(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                var mitem = sender as MenuItem;
                ConfigurationData.AddToShare = mitem.IsChecked;
            }

            ChecksChanged();
        }

        private void OnCurrentItemClicked(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                var mitem = sender as MenuItem;
                var column = mitem.Tag as Switcher.Column;
                if (column == null)
                {
                    return;
                }

                ConfigurationData.UpdateCurrentSelected(column, mitem.IsChecked);
                
                ChecksChanged();
            }

        }

        private void OnFBColumnItemClicked(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                var mitem = sender as MenuItem;

                var column = mitem.Tag as Switcher.Column;
                if (column != null)
                {
                    ConfigurationData.UpdateCurrentSelected(column, mitem.IsChecked);
                }

                ChecksChanged();
            }
        }

        /// <summary>
        /// Closes the hosting popup if there is one and saves. e may be null when this is called
        /// directly.
        /// </summary>
        private void OnClosedClicked(object sender, RoutedEventArgs e)
        {
            Popup myControl = UI.Controls.ControlsHelper.FindSpecificParent<Popup>(this);
            if (myControl != null)
            {
                myControl.IsOpen = false;
            }

            if (e != null)
            {
                e.Handled = true;
            }

            ConfigurationData.Serialize();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ConfigurationData.Serialize();
        }
        #region Private Methods
        /// <summary>
        /// Looks only at top-level items; the buffer entries sit under the Buffers category and are
        /// not inspected here.
        /// </summary>
        private bool AnyDestinationIsChecked()
        {           
            return addGrabToComboBox.Items.OfType<MenuItem>().Any(x => x.IsChecked);
        }

        /// <summary>
        /// The label depends on the number of selected columns, plus one if Export is on. A total
        /// of 0 shows "Select Target", and 1 shows that column's name or " Export". Anything
        /// higher, such as one column plus Export (2), shows " [Multiple]".
        /// </summary>
        private void ChecksChanged(bool serialize = true)
        {
            if (serialize)
            {
                addGrabToCheckBox.IsChecked = AnyDestinationIsChecked();
            }

            if (ConfigurationData.CurrentSelected.Count() + (ConfigurationData.AddToShare ? 1 : 0) <= 1)
            {
                if (ConfigurationData.CurrentSelected.Count() > 0)
                {
                    // The other branches assign FormatString directly, and that local value
                    // replaces this binding with a fixed string.
                    addGrabToComboBox.SetBinding(HierarchicalCombo.FormatStringProperty, new System.Windows.Data.Binding($"ColumnList[{ConfigurationData.CurrentSelected.First().Id}].CustomLongNameWithLeadingSpace") { Source = _columnListSource });
                }
                else if (ConfigurationData.AddToShare)
                {
                    addGrabToComboBox.FormatString = " Export";
                }
                else
                {
                    addGrabToComboBox.FormatString = "Select Target";
                }
            }
            else
            {
                addGrabToComboBox.FormatString = " [Multiple]";
            }

            if (serialize)
            {
                ConfigurationData.Serialize();
            }
        }
        #endregion

        /// <summary>
        /// The null checks cover the event firing while the XAML is still loading, before the named
        /// fields are set. Checking the box with no destination checked selects the first combo
        /// item and runs the click handler as if it had been clicked; that item is the first
        /// column's entry when ColumnCollection is not empty.
        /// </summary>
        private void addToPlaylistCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (addGrabToCheckBox == null || addGrabToComboBox == null)
            {
                return;
            }

            if (addGrabToCheckBox.IsChecked == true)
            {
                if (!addGrabToComboBox.Items.OfType<MenuItem>().Any(x => x.IsChecked))
                {
                    ((MenuItem)addGrabToComboBox.Items[0]).IsChecked = true;
                    OnCurrentItemClicked(addGrabToComboBox.Items[0], null);
                }
            }
        }
    }
}
