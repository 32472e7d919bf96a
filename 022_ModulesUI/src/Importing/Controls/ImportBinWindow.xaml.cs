/*
 * Drives a WPF window where the user collects media files into an import list, chooses destination
 * bins for clips, stills and audio, and starts or stops a normal or fast import. The
 * ImportConfiguration view model is created in OnInitialized and becomes the DataContext, and the
 * button handlers are wired once the window has loaded. Two things feed back into the button and
 * menu states: changes to the item collection, and ImportConfiguration's static ImportStateChanged
 * event. Bin selections live in ImportConfiguration's static bin lists. The bin menu mirrors them,
 * and it is built lazily the first time its popup opens. Closing only hides the window and saves
 * the view model.
 */
using Components.UI.Controls;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Switcher;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Modules.UI.Importing.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Modules.UI.Importing.Controls
{
    /// <summary>
    /// ImportBinWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportBinWindow : Window
    {
        #region Properties

        #region ViewModel

        /// <summary>
        /// Stays null in design mode because OnInitialized skips its creation there, which is why
        /// the handlers test it before use.
        /// </summary>
        public ImportConfiguration ViewModel { get; private set; } = null;

        #endregion

        #region ListBoxScrollViewer Item

        /// <summary>
        /// Caches the ScrollViewer inside the import list box so added items can be scrolled into
        /// view; it is found once on load and stays null if the template has none.
        /// </summary>
        protected static readonly DependencyProperty ListBoxScrollViewerProperty = DependencyProperty.Register("ListBoxScrollViewer", typeof(ScrollViewer), typeof(ImportBinWindow), new PropertyMetadata());

        protected ScrollViewer ListBoxScrollViewer
        {
            get { return (ScrollViewer)GetValue(ListBoxScrollViewerProperty); }
            private set { SetValue(ListBoxScrollViewerProperty, value); }
        }

        #endregion

        #endregion

        #region Clips Drop Down
        /// <summary>
        /// Holds every menu item built for the bin popup, across all three groups: the root
        /// entries, the Clear All entries and each bin entry. It is used for Clear All sibling
        /// lookups, header refreshes and enabling or disabling during processing, and it is null
        /// until the popup is first opened.
        /// </summary>
        private List<MenuItem> ClipsMenuItemsCollection;
        private List<MenuItem> StillMenuItemsCollection;

        #endregion


        #region Constructors

        public ImportBinWindow()
            : base()
        {
            // The Loaded hookup is skipped in the designer so no runtime wiring runs there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Loaded += OnLoaded;
            }

            InitializeComponent();
        }
        #endregion

        #region overrides

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The same instance is both the binding source and the view model the handlers
                // drive, so the two always agree.
                DataContext = ViewModel = new ImportConfiguration();
                this.ViewModel.ImportItemCollection.CollectionChanged += OnImportItemCollectionChanged;
                // ImportStateChanged is static, so this window reacts to state changes raised
                // through the ImportConfiguration type, not only to changes from its own instance.
                ImportConfiguration.ImportStateChanged += OnImportConfigurationStateChanged;
                this.AddToConfiguration.IsPopupOpenedChanged += OnAddClipsPopupChanged;
                this.Loaded += OnWindowLoaded;
            }
        }

        /// <summary>
        /// Runs once because it detaches itself, then brings the window to the front and positions
        /// it relative to the main application window's display.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnWindowLoaded;
            this.Activate();
            this.Focus();

            if (Application.Current.MainWindow is TCHDLive mainWindow)
            {
                // Reads the native handle of the switcher preview window from the main window's
                // model; a zero handle skips the owner assignment below.
                nint handle = (nint)(mainWindow._TcModel.DisplaySettings.SwitcherWindows.HwndPreviews); 

                // Sets WPF's non-public _ownerHandle field on Window by reflection, so a native
                // window handle can own this window without a WPF Window instance.
                if (handle != default)
                    typeof(Window).InvokeMember("_ownerHandle", System.Reflection.BindingFlags.SetField | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, this, new object[] { handle });

                if (DisplayManager.PrimaryDisplay != null)
                {
                    var displayMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    if (displayMode != null && this.Owner != null)
                    {
                        // Converts the primary display's pixel bounds to window units by dividing
                        // by PrimaryDpi / 100; for example, a PrimaryDpi of 150 gives a factor of
                        // 1.5, so a 2880-pixel width becomes 1920.
                        float scaleFactor     = (float)Display.PrimaryDpi / 100.0f;
                        float mainX           = (float)displayMode.Left / scaleFactor;
                        float mainY           = (float)displayMode.Top / scaleFactor;
                        float displayWidth    = (float)displayMode.Width / scaleFactor;
                        float displayHeight   = (float)displayMode.Height / scaleFactor;
                        // Takes the midpoint of the display's left edge and its scaled width, then
                        // subtracts half the window size. With Left 0, width 1920 and ActualWidth
                        // 800, Left becomes 960 - 400 = 560.
                        this.Left             = ((mainX + displayWidth) / 2f) - (this.ActualWidth / 2.0);
                        this.Top              = ((mainY + displayHeight) / 2f) - (this.ActualHeight / 2.0);
                    }
                }
                else
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
        #endregion

        #region New 2024 Beta Layout

        /// <summary>
        /// Handles the bin drop-down opening. The first open, when the combo is still empty, builds
        /// a root entry and a Clear All entry for each of Clips, Stills and Audio, then one
        /// checkable entry per available bin. Later opens do not rebuild the menu; they only
        /// refresh each entry's header from the user column list.
        /// </summary>
        private void OnAddClipsPopupChanged(object sender, EventArgs e)
        {
            if (sender is HierarchicalCombo combo)
            {
                if (combo != null && combo.IsPopupOpen)
                {
                    if (combo.Items.Count() == 0)
                    {
                        ClipsMenuItemsCollection = new List<MenuItem>();

                        // The root entries are not checkable; they act as group headings that the
                        // Clear All and bin entries hang under.
                        MenuItem clipsRootItem = this.AddToConfiguration.Combo.AddMenuItem(LocalizedString.GetStringResource("Clips"),
                                                                                           true);
                        clipsRootItem.IsChecked = false;
                        clipsRootItem.IsCheckable = false;
                        clipsRootItem.IsEnabled = true;

                        ClipsMenuItemsCollection.Add(clipsRootItem);


                        MenuItem clipsClearAllItem = this.AddToConfiguration.Combo.AddMenuItem(LocalizedString.GetStringResource("ClearAll"),
                                                                                               clipsRootItem,
                                                                                               LocalizedString.GetStringResource("ClearAll"));
                        clipsClearAllItem.IsChecked = false;
                        // Clear All is wired to the Checked event, so checking it runs
                        // OnClipsMenuClear, which also unchecks the Clear All item itself so it
                        // can be used again.
                        clipsClearAllItem.Checked += OnClipsMenuClear;

                        ClipsMenuItemsCollection.Add(clipsClearAllItem);

                        
                        MenuItem stillsRootItem = this.AddToConfiguration.Combo.AddMenuItem(LocalizedString.GetStringResource("Stills"),
                                                                                            true);
                        stillsRootItem.IsChecked = false;
                        stillsRootItem.IsCheckable = false;
                        stillsRootItem.IsEnabled = true;

                        ClipsMenuItemsCollection.Add(stillsRootItem);


                        MenuItem stillsClearAllItem = this.AddToConfiguration.Combo.AddMenuItem(LocalizedString.GetStringResource("ClearAll"),
                                                                                                stillsRootItem,
                                                                                                LocalizedString.GetStringResource("ClearAll"));
                        stillsClearAllItem.IsChecked = false;
                        stillsClearAllItem.IsCheckable = true;
                        stillsClearAllItem.Checked += OnClipsMenuClear;

                        ClipsMenuItemsCollection.Add(stillsClearAllItem);


                        MenuItem audioRootItem = this.AddToConfiguration.Combo.AddMenuItem(LocalizedString.GetStringResource("Audio"),
                                                                                           true);
                        audioRootItem.IsChecked = false;
                        audioRootItem.IsCheckable = false;

                        ClipsMenuItemsCollection.Add(audioRootItem);


                        MenuItem audioClearAllItem = this.AddToConfiguration.Combo.AddMenuItem(LocalizedString.GetStringResource("ClearAll"),
                                                                                               audioRootItem,
                                                                                               LocalizedString.GetStringResource("ClearAll"));
                        audioClearAllItem.IsChecked = false;
                        audioClearAllItem.IsCheckable = true;
                        audioClearAllItem.Checked += OnClipsMenuClear;

                        ClipsMenuItemsCollection.Add(audioClearAllItem);


                        foreach (ImportBin clipItem in ImportConfiguration.AvailableClipBins)
                        {
                            MenuItem newItem = this.AddToConfiguration.Combo.AddMenuItem(clipItem.DisplayName, clipsRootItem);
                            // IsChecked is restored from the bin's saved selection before the
                            // Checked and Unchecked handlers are attached, so building the menu
                            // does not run them or change any import flags.
                            newItem.IsChecked = clipItem.IsSelected;
                            newItem.Checked += OnClipsMenuItemChecked;
                            newItem.Unchecked += OnClipsMenuItemUnchecked;
                            // The bin ID is stored in Tag; the check handlers use it to find the
                            // matching bin, and the header refresh uses it to match a column.
                            newItem.Tag = clipItem.ID;

                            ClipsMenuItemsCollection.Add(newItem);
                        }

                        foreach (ImportBin stillItem in ImportConfiguration.AvailableStillBins)
                        {
                            MenuItem newItem = this.AddToConfiguration.Combo.AddMenuItem(stillItem.DisplayName, stillsRootItem);
                            newItem.IsChecked = stillItem.IsSelected;
                            newItem.Checked += OnStillsMenuItemChecked;
                            newItem.Unchecked += OnStillsMenuItemUnchecked;
                            newItem.Tag = stillItem.ID;

                            ClipsMenuItemsCollection.Add(newItem);
                        }

                        foreach (ImportBin audioItem in ImportConfiguration.AvailableAudioBins)
                        {
                            MenuItem newItem = this.AddToConfiguration.Combo.AddMenuItem(audioItem.DisplayName, audioRootItem);
                            newItem.IsChecked = audioItem.IsSelected;
                            newItem.Checked += OnAudioMenuItemChecked;
                            newItem.Unchecked += OnAudioMenuItemUnchecked;
                            newItem.Tag = audioItem.ID;

                            ClipsMenuItemsCollection.Add(newItem);
                        }
                    }
                    else
                    {
                        // Only user columns flagged IsUserDdr are considered when headers are
                        // refreshed. A menu item whose Tag matches a column's Id takes that
                        // column's CustomShortName, and items with no match keep their current
                        // header.
                        List<Column> columnList = ColumnList.GetColumnList().Where(item => item.IsUserDdr == true).ToList();

                        foreach (MenuItem item in ClipsMenuItemsCollection)
                        {
                            Column selectedColumn = columnList.Where(columnItem => columnItem.Id == (item.Tag as string)).FirstOrDefault();

                            if (selectedColumn != null)
                                item.Header = selectedColumn.CustomShortName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks every item that shares the sender's menu parent, including the sender. Each bin
        /// entry's Unchecked handler clears that bin's IsSelected, so the queries below see the
        /// cleared state.
        /// </summary>
        private void OnClipsMenuClear(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem senderItem)
            {
                foreach (MenuItem item in ClipsMenuItemsCollection.Where(item => item.Parent == senderItem.Parent).ToList())
                {
                    item.IsChecked = false;
                }

                // Each import flag follows its own group's remaining selection.
                ImportConfiguration.AllowImportClipToLocations = ImportConfiguration.AvailableClipBins.Any(x => x.IsSelected);
                ImportConfiguration.AllowImportStillToLocations = ImportConfiguration.AvailableStillBins.Any(x => x.IsSelected);
                ImportConfiguration.AllowImportAudioToLocations = ImportConfiguration.AvailableAudioBins.Any(x => x.IsSelected);
                // The gear indicator is shown whenever at least one bin in any of the three groups
                // is still selected.
                this.AddToConfiguration.ShowGearInBlue = ImportConfiguration.AvailableAudioBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableClipBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableStillBins.Any(x => x.IsSelected);
            }
        }

        /// <summary>
        /// Marks the bin behind the checked entry as selected. A bin is now chosen, so clip import
        /// to locations is allowed and the gear is shown without recounting.
        /// </summary>
        private void OnClipsMenuItemChecked(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem senderItem)
            {
                string ID = senderItem.Tag as string;

                // An ID with no matching bin leaves the bin lists untouched, but the flags below
                // are still set.
                ImportBin clipItem = ImportConfiguration.AvailableClipBins.Where(clipItem => clipItem.ID == ID).FirstOrDefault();

                if (clipItem != null)
                    clipItem.IsSelected = true;

                ImportConfiguration.AllowImportClipToLocations = true;
                this.AddToConfiguration.ShowGearInBlue = true;
            }

        }

        /// <summary>
        /// Clears the bin's selection, then recomputes the clip flag and the gear indicator from
        /// what is still selected.
        /// </summary>
        private void OnClipsMenuItemUnchecked(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem senderItem)
            {
                string ID = senderItem.Tag as string;

                ImportBin clipItem = ImportConfiguration.AvailableClipBins.Where(clipItem => clipItem.ID == ID).FirstOrDefault();

                if (clipItem != null)
                    clipItem.IsSelected = false;

                // This checks every entry in the shared menu list, so a checked still or audio
                // entry also keeps this flag true.
                ImportConfiguration.AllowImportClipToLocations = ClipsMenuItemsCollection.Exists(p => p.IsChecked == true);
                this.AddToConfiguration.ShowGearInBlue = ImportConfiguration.AvailableAudioBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableClipBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableStillBins.Any(x => x.IsSelected);
            }
        }

        /// <summary>
        /// Same as the clip case, but it looks in the still bins and sets the still import flag.
        /// </summary>
        private void OnStillsMenuItemChecked(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem senderItem)
            {
                string ID = senderItem.Tag as string;

                ImportBin stillItem = ImportConfiguration.AvailableStillBins.Where(clipItem => clipItem.ID == ID).FirstOrDefault();

                if (stillItem != null)
                    stillItem.IsSelected = true;

                ImportConfiguration.AllowImportStillToLocations = true;
                this.AddToConfiguration.ShowGearInBlue = true;
            }

        }

        /// <summary>
        /// Clears the still bin's selection and recomputes only the gear indicator.
        /// </summary>
        private void OnStillsMenuItemUnchecked(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem senderItem)
            {
                string ID = senderItem.Tag as string;

                ImportBin stillItem = ImportConfiguration.AvailableStillBins.Where(clipItem => clipItem.ID == ID).FirstOrDefault();

                if (stillItem != null)
                    stillItem.IsSelected = false;

                this.AddToConfiguration.ShowGearInBlue = ImportConfiguration.AvailableAudioBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableClipBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableStillBins.Any(x => x.IsSelected);

            }
        }

        /// <summary>
        /// Same as the clip case, but it looks in the audio bins and sets the audio import flag.
        /// </summary>
        private void OnAudioMenuItemChecked(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem senderItem)
            {
                string ID = senderItem.Tag as string;

                ImportBin audioItem = ImportConfiguration.AvailableAudioBins.Where(clipItem => clipItem.ID == ID).FirstOrDefault();

                if (audioItem != null)
                    audioItem.IsSelected = true;

                ImportConfiguration.AllowImportAudioToLocations = true;
                this.AddToConfiguration.ShowGearInBlue = true;
            }

        }

        /// <summary>
        /// Clears the audio bin's selection and recomputes only the gear indicator.
        /// </summary>
        private void OnAudioMenuItemUnchecked(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is MenuItem senderItem)
            {
                string ID = senderItem.Tag as string;

                ImportBin audioItem = ImportConfiguration.AvailableAudioBins.Where(clipItem => clipItem.ID == ID).FirstOrDefault();

                if (audioItem != null)
                    audioItem.IsSelected = false;

                this.AddToConfiguration.ShowGearInBlue = ImportConfiguration.AvailableAudioBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableClipBins.Any(x => x.IsSelected) ||
                                                         ImportConfiguration.AvailableStillBins.Any(x => x.IsSelected);
            }
        }

        #endregion

        /// <summary>
        /// Keeps the import buttons in step with the list's contents whenever items are added or
        /// removed.
        /// </summary>
        private void OnImportItemCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // An emptied list stops any running import and disables both buttons. Otherwise
                // the full state rules in OnImportConfigurationStateChanged are reapplied.
                if (this.ViewModel.ImportItemCollection.Count == 0)
                {
                    this.ViewModel.StopProcessing();
                    FastImport_btn.IsEnabled = false;
                    Import_btn.IsEnabled = false;
                }
                else
                    OnImportConfigurationStateChanged(this.ViewModel, EventArgs.Empty);
            }

        }

        /// <summary>
        /// Runs once on the first Loaded event, wiring the buttons and keys only after the named
        /// controls exist.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;

            Add_btn.Click += OnAddButtonClicked;
            Trim_btn.Click += OnTrimButtonClicked;
            Remove_btn.Click += OnRemoveButtonClicked;
            Duplicate_btn.Click += OnDuplicateButtonClicked;
            FastImport_btn.Click += OnFastImportButtonClicked;
            Import_btn.Click += OnImportButtonClicked;
            Close_btn.Click += OnCloseButtonClicked;

            this.KeyDown += OnKeyDown;

            // Searches the list box's visual tree breadth-first for its first ScrollViewer; this
            // needs the template to be applied, which it is by Loaded.
            if (this.ListBoxScrollViewer == null)
            {
                this.ListBoxScrollViewer = this.ImportList_lb.GetFirstDescendantBreadthFirst<ScrollViewer>();
            }

            // Until a state event arrives, the buttons are enabled only when the list already
            // holds items.
            FastImport_btn.IsEnabled = this.ViewModel.ImportItemCollection.Count > 0;
            Import_btn.IsEnabled = this.ViewModel.ImportItemCollection.Count > 0;

            // The gear starts from the clip flag alone, even though later updates consider all
            // three bin groups.
            this.AddToConfiguration.ShowGearInBlue = ImportConfiguration.AllowImportClipToLocations;

            // Centers the window on the primary display through the display manager helper.
            Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(this);
        }

        #region Action Stack

        /// <summary>
        /// Turns each asset returned by the file browser into an import item with an empty Guid,
        /// using the file name as both location and title.
        /// </summary>
        private void OnFileBrowserChanged(object browser, XDFileBrowserController.FileBrowserChangedEventArgs args)
        {
            List<ImportItem> newImportItems = new List<ImportItem>();

            foreach (Asset asset in args.ListOfAssets)
            {
                ImportItem newImportItem = new ImportItem(Guid.Empty)
                {
                    FileLocation = asset.Filename,
                    Title = asset.Filename
                };
                newImportItems.Add(newImportItem);

                // Each Add raises CollectionChanged, so the button states are updated item by item
                // during the loop.
                this.ViewModel.ImportItemCollection.Add(newImportItem);
            }

            // The whole batch is then also handed to ImportConfiguration.AddItems with the flag
            // set to true.
            ImportConfiguration.AddItems(newImportItems, true);

            // Scrolls to the end of the list when its ScrollViewer was found on load.
            if (ListBoxScrollViewer != null)
            {
                ListBoxScrollViewer.ScrollToBottom();
            }
        }

        private void OnAddButtonClicked(object sender, RoutedEventArgs e)
        {
            // The chosen files come back through OnFileBrowserChanged.
            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += OnFileBrowserChanged;
            controller.OpenFileBrowser(this, SelectionMode.Multiple, Components.UI.Config.DirectoryProperties.ShortcutType.VideoClip | Components.UI.Config.DirectoryProperties.ShortcutType.Still | Components.UI.Config.DirectoryProperties.ShortcutType.AudioClip, Components.UI.Config.DirectoryProperties.ShortcutType.VideoClip);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Delete does what the Remove button does.
            if (e.Key == Key.Delete)
            {
                ImportConfiguration.DeleteSelections();
                // Marking the key handled stops the Delete press from being processed further
                // after the selections are removed.
                e.Handled = true;
            }
        }

        private void OnTrimButtonClicked(object sender, RoutedEventArgs e)
        {
        }

        private void OnRemoveButtonClicked(object sender, RoutedEventArgs e)
        {
            // Selection deletion is delegated to static ImportConfiguration members, not to this
            // window's view model instance.
            ImportConfiguration.DeleteSelections();
        }

        private void OnDuplicateButtonClicked(object sender, RoutedEventArgs e)
        {
            ImportConfiguration.DuplicateSelections();
        }

        /// <summary>
        /// One button toggles fast import: it stops a run that is in progress, otherwise it starts
        /// fast processing.
        /// </summary>
        private void OnFastImportButtonClicked(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                if (this.ViewModel.IsProcessing)
                {
                    this.ViewModel.StopProcessing();
                }
                else
                {
                    this.ViewModel.BeginFastProcessing();
                }
            }

            // Handled is set even when there is no view model, so the click does not bubble
            // further.
            e.Handled = true;
        }


        /// <summary>
        /// Same toggle for a normal import, which starts through BeginProcessing.
        /// </summary>
        private void OnImportButtonClicked(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                if (this.ViewModel.IsProcessing)
                {
                    this.ViewModel.StopProcessing();
                }
                else
                {
                    this.ViewModel.BeginProcessing();
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Hides the window instead of closing it, so the window object and its view model remain;
        /// the view model's settings are then saved.
        /// </summary>
        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;

            if (this.ViewModel != null)
            {
                this.ViewModel.Save();
            }
        }

        #endregion

        /// <summary>
        /// If the splitter that was released holds keyboard focus, it is made unfocusable for now.
        /// A thread-pool task then waits about 10 ms and asks the dispatcher, at ApplicationIdle
        /// priority, to set Focusable back to true on the element that had focus.
        /// </summary>
        private void OnGridsplitterMouseUp(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                var focusElement = Keyboard.FocusedElement;

                if (focusElement == element)
                {
                    focusElement.Focusable = false;
                }

                Task.Run(() =>
                {
                    Thread.Sleep(10);
                    // Focusable belongs to a UI object, so it must be set through the dispatcher,
                    // not from the background thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        focusElement.Focusable = true;
                    }), DispatcherPriority.ApplicationIdle, null);
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Derives both import buttons' checked and enabled states from the view model's
        /// processing, fast-processing, loading and item-count values.
        /// </summary>
        private void OnImportConfigurationStateChanged(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                bool processing = ViewModel.IsProcessing;
                bool loading = !ViewModel.IsLoadingComplete;
                bool hasItems = ViewModel.ImportItemCollection.Count > 0;
                bool fastImport = ViewModel.IsFastProcessing;

                // Only the button for the mode that is running shows as checked; for example,
                // during a fast run only FastImport_btn is checked.
                Import_btn.IsChecked = processing && !fastImport;
                FastImport_btn.IsChecked = processing && fastImport;

                // While loading, both buttons are disabled. When idle, a button is enabled only if
                // there are items. During a run, only the running mode's button stays enabled so
                // it can stop the run; during a normal run Import_btn is enabled and
                // FastImport_btn is not.
                Import_btn.IsEnabled = !loading && ((!processing && hasItems) || (processing && !fastImport));
                FastImport_btn.IsEnabled = !loading && ((!processing && hasItems) || (processing && fastImport));

                // The bin menu exists only after the popup has been opened once. While processing,
                // every menu entry is disabled so bin choices cannot change mid-import.
                if (this.ClipsMenuItemsCollection != null)
                {
                    foreach (MenuItem item in this.ClipsMenuItemsCollection)
                    {
                        item.IsEnabled = !processing;
                    }
                }

                if (this.StillMenuItemsCollection != null)
                {
                    foreach (MenuItem item in this.StillMenuItemsCollection)
                    {
                        item.IsEnabled = !processing;
                    }
                }

            }
        }

        public static void TriggerScrollViewerChange(ImportItem item)
        {
        }
    }
}
