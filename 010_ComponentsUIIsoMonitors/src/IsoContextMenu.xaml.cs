/*
 * Builds and maintains a WPF context menu for one iso monitor. The constructor prunes and regroups
 * the XAML-declared source items. Each time the menu opens, OnOpened copies the bound
 * IsoMonitorData into check marks, enabled states and visibility. Click handlers write choices
 * back into that data and report them through SourceSelected, ScopesChanged, RequestPreviewRefresh
 * and RequestOpenConfig, so the owner must subscribe to apply them. Overlay and live panel preset
 * changes are broadcast as an "isomonitor_src_changed" shortcut, and "isomonitor_cm_changed"
 * shortcuts whose save_name matches this monitor are replayed as clicks. A static list of up to
 * five recent image paths is read from session attributes once and shared by every instance.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.PTZ.Models;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Constants = Components.UI.Switcher.Interfaces.Constants;

using Framework.UI.Video.Switcher.DisplaySettings;

using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Framework.UI;

namespace Components.UI.IsoMonitors
{
	/// <summary>
	/// Interaction logic for IsoContextMenu.xaml
	/// </summary>
	public partial class IsoContextMenu : SafeContextMenu
	{
        /// <summary>
        /// The string key is either a SourceMenuItem InternalName or a fixed key such as "image",
        /// "clock", "ptz_presets_enabled" or "isomonitor_macro_buttons_enabled"; the owner decides
        /// what each one does.
        /// </summary>
        public event EventHandler<IsoSourceChangedEventArgs>? SourceSelected;
        public event EventHandler<ScopeDataChangedEventArgs>? ScopesChanged;
        public event EventHandler? RequestPreviewRefresh;
        public event EventHandler? RequestOpenConfig;

        /// <summary>
        /// Compared with Access.ProductType() in EnableScopesMenus, and HlcTitlesMenuItem is shown
        /// only when they are equal.
        /// </summary>
        private const ProductType HlcTitlesProductType = (ProductType)70;

        private Components.UI.VideoControls.IHasCrosspointRows? _Crosspoints;
        public IsoMonitorLayout? IsoParent { get; set; }

        /// <summary>
        /// Setting a non-null value binds the header of each "crosspoint" item to the DisplayName
        /// of a row taken from the digits in its InternalName. For example, "crosspoint3" reads row
        /// GetRow(2), because the items are numbered from 1 and the rows from 0. Nothing is bound
        /// if the value is null or no menu items are left.
        /// </summary>
        public Components.UI.VideoControls.IHasCrosspointRows? Crosspoints
        {
            get => _Crosspoints;
            set
            {
                _Crosspoints = value;
                if (_Crosspoints == null || MonitorMenuItems == null || MonitorMenuItems.Count < 1)
                    return;
                        
                // ToList takes a snapshot, so the loop does not enumerate the live Where query
                // while SetBinding runs.
                foreach (var item in MonitorMenuItems.Where(item => item.InternalName.StartsWith("crosspoint")).ToList())
                {
                    if (item is not null && !string.IsNullOrEmpty(item.InternalName))
                    {
                        // Every digit in the name is joined, so "crosspoint12" gives 12 and row
                        // 11. A name with no digits fails TryParse and is skipped.
                        if (int.TryParse(new string(item.InternalName.ToCharArray().Where(c => char.IsDigit(c)).ToArray()), out var index))
                        {
                            var crosspointRow = _Crosspoints.GetRow(index - 1);
                            if (crosspointRow != null)
                                item.SetBinding(HeaderedItemsControl.HeaderProperty, new System.Windows.Data.Binding("DisplayName") { Source = crosspointRow, Mode = System.Windows.Data.BindingMode.OneWay });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True from ContextMenuOpening until the end of OnOpened, so Checked handlers fired while
        /// OnOpened restores check marks from the data do not clear IsIsoMonitorMacroButtons.
        /// </summary>
        private bool _ignoreMe;

        /// <summary>
        /// The extra work here runs only through this CLR setter; a value set through SetValue or a
        /// binding skips LivePanelSetup and the shortcut attach.
        /// </summary>
        public IsoMonitorData IsoMonitorData
        {
            get { return (IsoMonitorData)GetValue(IsoMonitorDataProperty); }
            set
            {
                SetValue(IsoMonitorDataProperty, value);
                if (value != null)
                {
                    LivePanelSetup();
                    // Lets a matching "isomonitor_cm_changed" shortcut drive this menu through
                    // OnIsoMonitorSrcChanged.
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("isomonitor_cm_changed", OnIsoMonitorSrcChanged);
                }
            }
        }

        /// <summary>
        /// Registered with a null default, so IsoMonitorData is null until the owner assigns it;
        /// OnOpened checks for this.
        /// </summary>
        public static readonly DependencyProperty IsoMonitorDataProperty =
            DependencyProperty.Register("IsoMonitorData", typeof(IsoMonitorData), typeof(IsoContextMenu), new UIPropertyMetadata(null));

        /// <summary>
        /// Shared by every instance and filled in the static constructor. It holds at most five
        /// distinct paths, most recent first after OnFileBrowserChanged.
        /// </summary>
        private static ObservableCollection<string> m_RecentImagePaths;

        public Framework.UI.Video.Switcher.DisplaySettings.ScopesWindow? CurrentScopesWindow
        { get; set; } = null;

        /// <summary>
        /// The source items that survive pruning, in logical-tree order. That order sets the flat
        /// indexes used by GetMenuItemIndex and SelectMenuItem(int).
        /// </summary>
        private List<SourceMenuItem> MonitorMenuItems;
        private List<MenuItem> ImageMenuItems;
        private List<MenuItem> ScopesMenuItems;
        /// <summary>
        /// Stays null until the first OnOpened. Until then, OptionClicked toggles VU items like any
        /// other item instead of treating them as exclusive.
        /// </summary>
        private List<MenuItem>? _VuMenuItems;
        /// <summary>
        /// Filled lazily by m_outputsList; the constructor only creates it empty so the getter can
        /// test Count.
        /// </summary>
        private List<SourceMenuItem> _outputsList;
        /// <summary>
        /// Every MenuItem anywhere in the menu, nested ones included. It is used only to hook
        /// Checked handlers for the live panel feature.
        /// </summary>
        private List<MenuItem> MotherOfAllMotherMenuItems;

        /// <summary>
        /// Order matters here: the lists are gathered after InitializeComponent has built the XAML
        /// tree, and then items are pruned, moved and filled before the open handlers are attached.
        /// </summary>
        public IsoContextMenu()
		{
            _outputsList = [];
            _outputsScopeList = [];

            InitializeComponent();

            // A cameras submenu with more than 16 visible items that have non-empty string headers
            // switches to the grid sub-menu style.
            if (CamerasMenu.Items.OfType<MenuItem>().Where(mi => mi.Visibility == Visibility.Visible && !string.IsNullOrEmpty(mi.Header as string)).Count() > 16)
            {
                CamerasMenu.Style = FindResource("MenuItemWithGridSubMenu") as System.Windows.Style;
            }

            // Later removals update MonitorMenuItems only. MotherOfAllMotherMenuItems and
            // ImageMenuItems keep every item found here.
            MotherOfAllMotherMenuItems = WpfUtilities.FindLogicalChildren<MenuItem>(this).ToList();
            ImageMenuItems = WpfUtilities.FindLogicalChildren<MenuItem>(ImagesMenu).ToList();
            MonitorMenuItems = WpfUtilities.FindLogicalChildren<SourceMenuItem>(this).ToList();
            ScopesMenuItems = [];

            // Removals and moves are queued and applied after the loop, because changing
            // MonitorMenuItems while foreach walks it would throw.
            Queue<SourceMenuItem> cRemove = [];
            Queue<SourceMenuItem> eConvert = [];

            // Only the exact string "false" hides these overlay items; any other value, including
            // an empty one, leaves them visible.
            if (Access.Setting("/features/dynamic_workspaces").Equals("false"))
            {
                SafeSquare.Visibility = Visibility.Collapsed;
                Safe916.Visibility = Visibility.Collapsed;
                CenterCross.Visibility = Visibility.Collapsed;
                IllegalColors.Visibility = Visibility.Collapsed;
                BlueOnlyMenuItem.Visibility = Visibility.Collapsed;
                ShowAlpha.Visibility = Visibility.Collapsed;
            }

            if (Access.Setting("/features/isomonitor_livepanel").Equals("true"))
            {
                foreach (MenuItem childmi in MotherOfAllMotherMenuItems)
                {
                    // Checking any checkable item outside OnOpened leaves macro-buttons mode,
                    // unless that item is itself a live panel preset.
                    if (childmi.IsCheckable)
                        childmi.Checked += (oo, ss) =>
                        {
                            MenuItem theechild = childmi;
                            if (!_ignoreMe)
                            {
                                // Expects every child of LivePanelPresetsMenu to be a MenuItem;
                                // Cast throws on any other child type.
                                List<MenuItem> items = LivePanelPresetsMenu.Items.Cast<MenuItem>().ToList();
                                if (IsoMonitorData.IsIsoMonitorMacroButtons && !items.Any(mi => mi == theechild))
                                {
                                    IsoMonitorData.IsIsoMonitorMacroButtons = false;
                                }
                            }
                        };
                }
            }
            else {
                // With the live panel feature off, the presets submenu is hidden and no Checked
                // hooks are added.
                LivePanelPresetsMenu.Visibility = Visibility.Collapsed;
            }

            // Used below to keep only the items whose InternalName names a configured column.
            var clist = ColumnList.GetColumnList();

            foreach (SourceMenuItem childmi in MonitorMenuItems)
            {
                // get a list of children to convert to scopes menu items
                if (childmi.InternalName.StartsWith("scope"))
                {
                    // Scope items are moved to ScopesMenuItems instead of being removed, so they
                    // stay in the menu but are left out of source selection and indexing.
                    eConvert.Enqueue(childmi);
                    continue;
                }

                // These names are always kept. "output" is matched with Contains, so any name
                // holding it survives, and names starting with "#" are color groups.
                if (childmi.InternalName.Equals("program") ||
                    childmi.InternalName.Equals("program_clean") ||
                    childmi.InternalName.Equals("preview") ||
                    childmi.InternalName.Equals("me_preview") ||
                    childmi.InternalName.Equals("me_follow") ||
                    childmi.InternalName.Contains("output") ||
                    childmi.InternalName.StartsWith("crosspoint") ||
                    childmi.InternalName.StartsWith("#"))
                    // dont remove
                    continue;

                // Any other item survives only if the column list has a column with that name. For
                // example, an input item with no matching column is queued for removal.
                if (clist.GetColumnByName(childmi.InternalName) is not null)
                {
                    continue;
                }

                // get a list of children to remove
                cRemove.Enqueue(childmi);
            }

            // clean clean and unused ones in imageMenuItems
            // we need to see how many files we have first

            int imagesIndx = 0;
            // Fills up to five image items from the recent paths: Tag holds the full path and
            // Header the file name. Items past the number of paths keep their XAML visibility.
            foreach (MenuItem childmi in ImageMenuItems)
            {
                if (imagesIndx < m_RecentImagePaths.Count() && imagesIndx < 5)
                {
                    childmi.Tag = m_RecentImagePaths[imagesIndx];
                    childmi.Header = Path.GetFileName(m_RecentImagePaths[imagesIndx]);
                    childmi.Visibility = Visibility.Visible;
                }

                // The separator is collapsed when there are no recent paths and shown otherwise.
                ImagesSeparator.Visibility = m_RecentImagePaths.Count() == 0 ? Visibility.Collapsed : Visibility.Visible;
                imagesIndx++;
            }

            foreach (SourceMenuItem childmi in cRemove)
            {
                (childmi.Parent as MenuItem)?.Items?.Remove(childmi);
                MonitorMenuItems.Remove(childmi);
            }

            // clean up redundant ones in ScopesMenu
            foreach (SourceMenuItem childmi in eConvert)
            {
                // The item stays where it is in the menu; only its list membership changes.
                MonitorMenuItems.Remove(childmi);
                ScopesMenuItems.Add(childmi);
            }

            var x = Access.Setting("/product/num_crosspoint_outputs");
            int countCP = 0;
            // A missing or non-numeric setting makes TryParse return 0, which hides the
            // crosspoints separator below.
            int.TryParse(x, out countCP);

            if (countCP == 0)
            {
                CrossspointsSeparator.Visibility = Visibility.Collapsed;
            }

            // ContextMenuOpening sets _ignoreMe and OnOpened clears it once syncing is done.
            ContextMenuOpening += IsoContextMenu_ContextMenuOpening;
            Opened += OnOpened;
        }

        /// <summary>
        /// Reads session attributes IsoMonitorImagePaths0 to IsoMonitorImagePaths4 once per
        /// process, skipping empty values and duplicates.
        /// </summary>
        static IsoContextMenu()
        {
            m_RecentImagePaths = new System.Collections.ObjectModel.ObservableCollection<string>();
            m_RecentImagePaths.Clear();
            for (int i = 0; i < 5; i++)
            {
                var imgPath = SessionHandler.GetSessionHandler().GetAttribute("IsoMonitorImagePaths" + i.ToString());
                if (!String.IsNullOrEmpty(imgPath) && !m_RecentImagePaths.Contains(imgPath))
                    m_RecentImagePaths.Add(imgPath);
            }
            m_RecentImagePaths = new System.Collections.ObjectModel.ObservableCollection<string>(m_RecentImagePaths.Distinct());
        }

        /// <summary>
        /// Returns the position of the checked item in one flat order: MonitorMenuItems, then
        /// ImageMenuItems, then the clock. It returns -1 if none is checked. For example, with 10
        /// source items and 5 image items, a checked third image gives 12 and a checked clock gives
        /// 15.
        /// </summary>
        public int GetMenuItemIndex()
        {
            int index = 0;
            foreach (SourceMenuItem childmi in MonitorMenuItems)
            {
                if (childmi.IsChecked)
                    return index;
                index++;
            }

            foreach (MenuItem childmi in ImageMenuItems)
            {
                if (childmi.IsChecked)
                    return index;
                index++;
            }

            if (ClockMenuItem is not null)
            {
                if (ClockMenuItem.IsChecked)
                    return index++;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Marks the start of the syncing window that OnOpened ends.
        /// </summary>
        private void IsoContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            _ignoreMe = true;
        }

        /// <summary>
        /// Brings every item in line with IsoMonitorData. OnIsoMonitorSrcChanged also calls it with
        /// null arguments to refresh the check marks before it replays a click. With no data, it
        /// only clears _ignoreMe.
        /// </summary>
        private void OnOpened(object sender, RoutedEventArgs e)
        {
            if (IsoMonitorData == null)
            {
                _ignoreMe = false;
                return;
            }

            // The 4:3 safe-area overlay is hidden when the switcher itself runs at 4:3.
            if (SwitcherProperties.AspectRatioX == 4 && SwitcherProperties.AspectRatioY == 3)
            {
                Safe43.Visibility = Visibility.Collapsed;
            }
            else
            {
                Safe43.Visibility = Visibility.Visible;
            }

            // VU items are shown by channel count: more than 0 for none, more than 1 for 2, more
            // than 3 for 4, more than 7 for 8, more than 15 for 16. For example, 8 channels shows
            // the none, 2, 4 and 8 items. Items shown here are never hidden again.
            if (AudioProperties.NoChannels > 0)
                VuMeter0Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 1)
                VuMeter2Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 3)
                VuMeter4Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 7)
                VuMeter8Ch.Visibility = Visibility.Visible;
            if (AudioProperties.NoChannels > 15)
                VuMeter16Ch.Visibility = Visibility.Visible;

            // Scope views are never counted as input, preview or program, and isInput also rules
            // out IsoType.Other.
            bool isInput = IsoMonitorData.IsoSource == IsoSource.Input && IsoMonitorData.ScopeType == ScopeType.NotScope && IsoMonitorData.IsoType != IsoType.Other;
            bool isPreview = IsoMonitorData.IsoSource == IsoSource.Preview && IsoMonitorData.ScopeType == ScopeType.NotScope;
            bool isProgram = (IsoMonitorData.IsoSource == IsoSource.Program || IsoMonitorData.IsoSource == IsoSource.ProgramClean) && IsoMonitorData.ScopeType == ScopeType.NotScope;

            // When the feature is on, the item is visible but enabled only for inputs.
            if (Access.Setting("/features/input_tracker").Equals("true") == false)
            {
                TrackingMarkers.Visibility = Visibility.Collapsed;
            }
            else
            {
                TrackingMarkers.IsEnabled = isInput;
            }

            if (Access.Setting("/features/livematte_hotspots").Equals("true") == false)
            {
                HotSpotMarkers.Visibility = Visibility.Collapsed;
            }
            else
            {
                HotSpotMarkers.IsEnabled = isInput;
            }

            Checkerboard.IsEnabled = isInput;

            // Timecode applies only to DDR inputs. Its check mark is forced off while it is
            // disabled, so a stored flag is not shown on an item that cannot be used.
            FullScreenTimecodeItem.IsEnabled = isInput && (IsoMonitorData.IsoType == IsoType.Ddr || IsoMonitorData.IsoType == IsoType.SilentDdr);
            FullScreenTimecodeItem.IsChecked = FullScreenTimecodeItem.IsEnabled && IsoMonitorData.IsFullScreenTimecode;

            if (Access.Setting("/features/iso_ptz_presets").Equals("true"))
            {
                var cl = ColumnList.GetColumnList();
                var column = cl.GetColumn(IsoMonitorData.SwitcherIoIndex);
                // Looks up PTZ camera config only for IP input columns whose SwitcherInputNumber
                // is a valid index into Cameras; otherwise c is null.
                var c = column?.Type == Constants.ColumnType.IpInput && column.SwitcherInputNumber != null && Components.UI.PTZ.Models.Config.Singleton.Cameras.Count > column.SwitcherInputNumber.Value ? Components.UI.PTZ.Models.Config.Singleton.Cameras[column.SwitcherInputNumber.Value] : null;

                var c1 = column?.Type == Constants.ColumnType.Menus;

                // The PTZ presets item appears if virtual PTZ is enabled, the camera has PTZ, or
                // the column is a Menus column.
                if (Access.Setting("/features/virtual_ptz").Equals("true") || (c?.PTZ ?? false) || c1)
                {
                    PtzPresetsItem.Visibility = Visibility.Visible;
                    PtzPresetsItem.IsEnabled = isInput || isPreview || isProgram;
                    PtzPresetsItem.IsChecked = PtzPresetsItem.IsEnabled && IsoMonitorData.IsPtzPresetsPane;
                }
                else
                {
                    PtzPresetsItem.Visibility = Visibility.Collapsed;
                    PtzPresetsItem.IsChecked = false;
                }
            }
            else
            {
                PtzPresetsItem.Visibility = Visibility.Collapsed;
                PtzPresetsItem.IsChecked = false;
            }

            FullScreenThumbnailItem.IsEnabled = isInput && (IsoMonitorData.IsoType == IsoType.Ddr || IsoMonitorData.IsoType == IsoType.SilentDdr);
            FullScreenThumbnailItem.IsChecked = FullScreenThumbnailItem.IsEnabled && IsoMonitorData.IsFullScreenThumbnail;

            if (Access.Setting("/iso_monitors/flip_horiz").Equals("true") == false)
            {
                FlipHorz.Visibility = Visibility.Collapsed;
                FlipHorzSeparator.Visibility = Visibility.Collapsed;
            }

            // A non-output source enables both the menu and Configure. An output of type Other or
            // Unknown enables Configure only when it follows the program or program-clean bus, and
            // leaves the menu's own IsEnabled unchanged.
            if (IsoMonitorData.IsoSource != IsoSource.Output)
            {
                ConfigureMenuItem.IsEnabled = true;
                IsEnabled = true;
            }
            else if (IsoMonitorData.IsoType == IsoType.Other || IsoMonitorData.IsoType == IsoType.Unknown)
            {
                ConfigureMenuItem.IsEnabled = (IsoMonitorData.BusFollowing == IsoBus.Program || IsoMonitorData.BusFollowing == IsoBus.ProgramClean);
            }
            else
            {
                IsEnabled = true;
                ConfigureMenuItem.IsEnabled = true;
            }

            
            // Overlays do not apply to clock or image content, so that menu is disabled in those
            // modes.
            OverlaysMenu.IsEnabled = IsoMonitorData.IsoMode != IsoMode.Clock && IsoMonitorData.IsoMode != IsoMode.Image;

            // ProcessVersioning runs after EnableScopesMenus, so the framebuffer setting has the
            // last word on FbMenu.
            EnableScopesMenus(IsoMonitorData.ScopeType != ScopeType.NotScope);
            ProcessVersioning();

            SelectSourceMenuItem();

            // Each assignment can fire a Checked event; _ignoreMe is still true here, so those
            // events leave macro-buttons mode alone.
            TallyBorders.IsChecked = IsoMonitorData.HasTallyBorders;
            Checkerboard.IsChecked = IsoMonitorData.HasCheckerboard;
            CenterCross.IsChecked = IsoMonitorData.HasCenterCross;
            IllegalColors.IsChecked = IsoMonitorData.ShowsIllegalColors;
            BlueOnlyMenuItem.IsChecked = IsoMonitorData.BlueOnly;
            ShowAlpha.IsChecked = IsoMonitorData.ShowsAlpha;
            Safe43.IsChecked = IsoMonitorData.Has43Safe;
            SafeSquare.IsChecked = IsoMonitorData.HasSquareSafe;
            Safe916.IsChecked = IsoMonitorData.Has916Safe;
            TitleSafe.IsChecked = IsoMonitorData.HasTitleSafe;
            MeClean.IsChecked = IsoMonitorData.ShowsMesClean;

            TrackingMarkers.IsChecked = IsoMonitorData.IsTrackingVisible;
            HotSpotMarkers.IsChecked = IsoMonitorData.AreHotSpotsVisible;
            FlipHorz.IsChecked = IsoMonitorData.IsHorizontalFlipped;

            // Colors are matched by exact equality with the same brushes WfmColorClicked sends,
            // and full color takes precedence over every fixed color.
            if (CurrentScopesWindow is not null)
            {
                FullColorMenuItem.IsChecked = CurrentScopesWindow.ShowSourceVideoColors;
                OrangeMenuItem.IsChecked = !CurrentScopesWindow.ShowSourceVideoColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.Orange.Color);
                WhiteMenuItem.IsChecked = !CurrentScopesWindow.ShowSourceVideoColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.White.Color);
                BlueMenuItem.IsChecked = !CurrentScopesWindow.ShowSourceVideoColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.DeepSkyBlue.Color);
                GreenMenuItem.IsChecked = !CurrentScopesWindow.ShowSourceVideoColors && CurrentScopesWindow.Color.NetColor.Equals(Brushes.Green.Color);
            }

            foreach (SourceMenuItem childmi in ScopesMenuItems)
            {
                // A scope item is checked when its InternalName without "scope_" equals
                // CurrentScopesSource, ignoring case. For example, "scope_preview" matches
                // "Preview".
                childmi.IsChecked = IsoMonitorData.CurrentScopesSource.Equals(childmi.InternalName.Replace("scope_", ""), StringComparison.OrdinalIgnoreCase);
            }

            VuMeter0Ch.IsChecked = IsoMonitorData.HasNoVU;
            // With fewer than three channels the 4-channel item is hidden, so a HasVuMeters
            // setting is shown on the 2-channel item instead.
            VuMeter2Ch.IsChecked = AudioProperties.NoChannels < 3 ? IsoMonitorData.HasVuMeters || IsoMonitorData.Has2VU : IsoMonitorData.Has2VU;
            VuMeter4Ch.IsChecked = IsoMonitorData.HasVuMeters;
            VuMeter8Ch.IsChecked = IsoMonitorData.HasExtraChannelsVuMeters;
            VuMeter16Ch.IsChecked = IsoMonitorData.Has16VU;

            // OptionClicked uses this list to make the VU items behave like radio buttons.
            _VuMenuItems = [VuMeter0Ch,VuMeter2Ch,VuMeter4Ch,VuMeter8Ch,VuMeter16Ch];

            _ignoreMe = false;
        }

        /// <summary>
        /// Clicking the source that is already checked just closes the menu. Otherwise the handler
        /// only raises SourceSelected with the item's InternalName, and the check mark follows on
        /// the next OnOpened once the owner has updated the data.
        /// </summary>
        private void OnSourceMenuItemClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Choosing any source leaves macro-buttons mode.
			IsoMonitorData.IsIsoMonitorMacroButtons = false;

			SourceMenuItem? menuItem = sender as SourceMenuItem;
            if (menuItem == null)
                return;
            if (menuItem.IsChecked)
            {
                e.Handled = true;
                IsOpen = false;
                return;
            }

            if (SourceSelected != null)
                SourceSelected(this,  new IsoSourceChangedEventArgs(menuItem.InternalName));

            e.Handled = true;
            IsOpen = false;
        }
		
		/// <summary>
		/// An image item sets ImagePath from its Tag, checks itself at once, and reports "image".
		/// An item with no Tag, meaning no recent path was loaded into it, does nothing more.
		/// </summary>
		protected void OnImageItemClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            IsoMonitorData.IsIsoMonitorMacroButtons = false;

            MenuItem? menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            if (menuItem.IsChecked)
            {
                e.Handled = true;
                IsOpen = false;
                return;
            }

            MenuItem? imageMenuItem = sender as MenuItem;
            if (imageMenuItem == null || imageMenuItem.Tag == null)
                return;

            IsoMonitorData.ImagePath = imageMenuItem.Tag as string;
            SelectMenuItem(imageMenuItem);
            
            if (SourceSelected != null)
                SourceSelected(this, new IsoSourceChangedEventArgs("image"));

            e.Handled = true;
            IsOpen = false;
        }
		
		/// <summary>
		/// Unlike the other pickers, clicking the clock when it is already checked marks the event
		/// handled but leaves the menu open. Otherwise the handler clears ImagePath, sets Clock
		/// mode, disables Configure, and reports "clock".
		/// </summary>
		protected void OnClockClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
            IsoMonitorData.IsIsoMonitorMacroButtons = false;

			MenuItem? menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            if (menuItem.IsChecked)
            {
                e.Handled = true;
                return;
            }

            IsoMonitorData.ImagePath = null;
            SelectMenuItem(ClockMenuItem);
            
            IsoMonitorData.IsoMode = IsoMode.Clock;
            ConfigureMenuItem.IsEnabled = false;

            if (SourceSelected != null)
                SourceSelected(this, new IsoSourceChangedEventArgs("clock"));

            e.Handled = true;
            IsOpen = false;
        }
		
		protected void OnSourceMenuItemChecked(object sender, System.Windows.RoutedEventArgs e)
		{
			// workaround for issue
			// http://stackoverflow.com/questions/502025/c-sharp-checkbox-in-context-menu-by-checking-the-radiobutton-has-been-triggered
		}
		
		/// <summary>
		/// Flips the item's check mark by hand, stores it as IsPtzPresetsPane, reports the enabled
		/// or disabled key, and clears every live panel preset check. The new state is read from
		/// PtzPresetsItem, not from sender, and e may be null when OnIsoMonitorSrcChanged replays
		/// the click.
		/// </summary>
		private void OnPtzPresetsClicked(object sender, System.Windows.RoutedEventArgs e)
		{
            IsoMonitorData.IsIsoMonitorMacroButtons = false;

			// workaround for issue
			if (sender is MenuItem)
			{
				(sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
			}

			IsoMonitorData.IsPtzPresetsPane = PtzPresetsItem.IsChecked;

            if (SourceSelected != null && IsoMonitorData.IsPtzPresetsPane)
                SourceSelected(this, new IsoSourceChangedEventArgs("ptz_presets_enabled"));
            else if (SourceSelected != null && !IsoMonitorData.IsPtzPresetsPane)
                SourceSelected(this, new IsoSourceChangedEventArgs("ptz_presets_disabled"));

            ControlsHelper.ForEach(LivePanelPresetsMenu.Items.Cast<MenuItem>(), mi => mi.IsChecked = false);

            if (e != null)
                e.Handled = true;

            IsOpen = false;
		}
		
		/// <summary>
		/// Uses the same toggle pattern for full-screen timecode. It sets e.Handled without a null
		/// check, so it expects real event arguments.
		/// </summary>
		private void FullScreenTimecodeClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			IsoMonitorData.IsIsoMonitorMacroButtons = false;

			// workaround for issue
			if (sender is MenuItem)
			{
				(sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
			}

			IsoMonitorData.IsFullScreenTimecode = FullScreenTimecodeItem.IsChecked;

            if (SourceSelected != null && IsoMonitorData.IsFullScreenTimecode)
                SourceSelected(this, new IsoSourceChangedEventArgs("full_timecode_enabled"));
            else if (SourceSelected != null && !IsoMonitorData.IsFullScreenTimecode)
                SourceSelected(this, new IsoSourceChangedEventArgs("full_timecode_disabled"));

            e.Handled = true;
			IsOpen = false;
		}
		
		/// <summary>
		/// Uses the same toggle pattern for the full-screen thumbnail, reporting
		/// "full_thumbnail_enabled" or "full_thumbnail_disabled".
		/// </summary>
		private void FullScreenThumbnailClicked(object sender, System.Windows.RoutedEventArgs e)
		{
            IsoMonitorData.IsIsoMonitorMacroButtons = false;

            // workaround for issue
            if (sender is MenuItem)
			{
				(sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
			}

			IsoMonitorData.IsFullScreenThumbnail = FullScreenThumbnailItem.IsChecked;

            if (SourceSelected != null && IsoMonitorData.IsFullScreenThumbnail)
                SourceSelected(this, new IsoSourceChangedEventArgs("full_thumbnail_enabled"));
            else if (SourceSelected != null && !IsoMonitorData.IsFullScreenThumbnail)
                SourceSelected(this, new IsoSourceChangedEventArgs("full_thumbnail_disabled"));

            e.Handled = true;
			IsOpen = false;
		}

        /// <summary>
        /// Replays a change arriving through the "isomonitor_cm_changed" shortcut. The payload uses
        /// the same keys OptionClicked sends: save_name, menu_item_name and menu_item_ischecked.
        /// Items are found by element Name in the overlays menu, the live panel presets and the
        /// top-level items, two levels deep. An item is acted on only when its check mark differs
        /// from the new value, so a change that is already applied is not toggled back.
        /// </summary>
        private void OnIsoMonitorSrcChanged(object? sender, ShortcutEventArgs e)
        {
            var name = e.GetValue("save_name") as string;
            if (name == null)
                return;

            // A change for a monitor with a different SaveName is ignored.
            if (ControlsHelper.FastNotEquals(IsoMonitorData.SaveName, name, true))
                return;

            var item = e.GetValue("menu_item_name") as string;

            if (item is null) return;

            var newvalue = e.GetValue("menu_item_ischecked");
            // A missing or non-bool menu_item_ischecked skips every lookup.
            if (newvalue is bool)
            {
                var newchecked = (bool)newvalue;

                foreach (var childmi in OverlaysMenu.Items.OfType<MenuItem>())
                {
                    if (ControlsHelper.FastEquals(childmi.Name, item, true) && childmi.IsChecked != newchecked)
                    {
                        // OnOpened runs first so the check marks reflect the data before
                        // OptionClicked flips the matched item and copies all marks back.
                        OnOpened(null,null);
                        OptionClicked(childmi, null);
                        break;
                    }
                    foreach (var grandchild in childmi.Items.OfType<MenuItem>())
                    {
                        if (ControlsHelper.FastEquals(grandchild.Name, item, true) && grandchild.IsChecked != newchecked)
                        {
                            OnOpened(null, null);
                            OptionClicked(grandchild, null);
                            break;
                        }
                    }
                }

                foreach (var childmi in LivePanelPresetsMenu.Items.OfType<MenuItem>())
                {
                    if (ControlsHelper.FastEquals(childmi.Name, item, true) && childmi.IsChecked != newchecked)
                    {
                        OnOpened(null, null);
                        MenuItem_IsoMonitorMacroButtonsPreset_Checked(childmi, null);
                        break;
                    }
                }

                // Because OptionClicked has already flipped a matched item, a later loop that
                // reaches the same item again finds its state equal to the new value and leaves it
                // alone.
                foreach (var childmi in this.Items.OfType<MenuItem>())
                {
                    if (ControlsHelper.FastEquals(childmi.Name, item, true) && childmi.IsChecked != newchecked)
                    {
                        OnOpened(null, null);
                        OptionClicked(childmi, null);
                        break;
                    }
                    foreach (var grandchild in childmi.Items.OfType<MenuItem>())
                    {
                        if (ControlsHelper.FastEquals(grandchild.Name, item, true) && grandchild.IsChecked != newchecked)
                        {
                            OnOpened(null, null);
                            OptionClicked(grandchild, null);
                            break;
                        }
                    }
                }

                // The PTZ presets item is toggled whenever it is named, without comparing its
                // current state to the new value.
                if (ControlsHelper.FastEquals(item, "PtzPresetsItem"))
                    this.OnPtzPresetsClicked(PtzPresetsItem, null);
            }
        }
		
		/// <summary>
		/// Toggles the clicked overlay or VU item, copies every overlay and VU check mark into
		/// IsoMonitorData, asks for a preview refresh, closes the menu, and broadcasts the item's
		/// name and new state under this monitor's SaveName.
		/// </summary>
		private void OptionClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			IsoMonitorData.IsIsoMonitorMacroButtons = false;

			MenuItem? existingIndependentMenuItem = sender as MenuItem;
            if (existingIndependentMenuItem == null)
                return;

            // VU items act as a radio group. For example, with 4ch checked, clicking 8ch clears
            // all five and checks 8ch. Clicking a VU item that is already checked leaves it
            // checked.
            if (_VuMenuItems is not null && _VuMenuItems.Contains(existingIndependentMenuItem))
            {
                if (!existingIndependentMenuItem.IsChecked)
                {
                    foreach (var mi in _VuMenuItems)
                        mi.IsChecked = false;
                    existingIndependentMenuItem.IsChecked = true;
                }
            }
            else
            {
                existingIndependentMenuItem.IsChecked = !existingIndependentMenuItem.IsChecked;
            }

			// Every flag is written, not only the one that changed, so the data ends up matching
			// the whole menu.
			IsoMonitorData.ShowsAlpha = ShowAlpha.IsChecked;
            IsoMonitorData.ShowsIllegalColors = IllegalColors.IsChecked;
            IsoMonitorData.BlueOnly = BlueOnlyMenuItem.IsChecked;
            IsoMonitorData.HasCheckerboard = Checkerboard.IsChecked;
            IsoMonitorData.HasTallyBorders = TallyBorders.IsChecked;
            IsoMonitorData.HasTitleSafe = TitleSafe.IsChecked;
            IsoMonitorData.Has43Safe = Safe43.IsChecked;
            IsoMonitorData.HasSquareSafe = SafeSquare.IsChecked;
            IsoMonitorData.Has916Safe = Safe916.IsChecked;
            IsoMonitorData.HasCenterCross = CenterCross.IsChecked;
            IsoMonitorData.ShowsMesClean = MeClean.IsChecked;
            IsoMonitorData.IsTrackingVisible = TrackingMarkers.IsChecked;
            IsoMonitorData.AreHotSpotsVisible = HotSpotMarkers.IsChecked;
            IsoMonitorData.IsHorizontalFlipped = FlipHorz.IsChecked;
            IsoMonitorData.HasNoVU = VuMeter0Ch.IsChecked;
            IsoMonitorData.Has2VU = VuMeter2Ch.IsChecked;
            IsoMonitorData.HasVuMeters = VuMeter4Ch.IsChecked;
            IsoMonitorData.HasExtraChannelsVuMeters = VuMeter8Ch.IsChecked;
            IsoMonitorData.Has16VU = VuMeter16Ch.IsChecked;

            // e is null when OnIsoMonitorSrcChanged replays the click.
            if (e != null)
                e.Handled = true;

            if (RequestPreviewRefresh != null)
                RequestPreviewRefresh.Invoke(this, EventArgs.Empty);

            IsOpen = false;


            // This payload has the shape OnIsoMonitorSrcChanged reads, under the shortcut name
            // "isomonitor_src_changed".
            var newArgs = new ShortcutEventArgs();
            newArgs.SetValue("save_name",IsoMonitorData.SaveName );
            newArgs.SetValue("menu_item_name", existingIndependentMenuItem.Name);
            newArgs.SetValue("menu_item_ischecked", existingIndependentMenuItem.IsChecked);
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("isomonitor_src_changed", newArgs);
        }
		
		/// <summary>
		/// Maps the clicked item to a waveform color, with white as the default, and raises
		/// ScopesChanged. Full color sends false as the first argument. For example, Orange sends
		/// (true, Orange) and full color sends (false, White).
		/// </summary>
		private void WfmColorClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			IsoMonitorData.IsIsoMonitorMacroButtons = false;

            MenuItem? item = sender as MenuItem;
            if (item == null)
                return;
            if (item.IsChecked)
            {
                IsOpen = false;
                e.Handled = true;
                return;
            }

            var oldColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
            bool isSigColor = false;
            if (sender == OrangeMenuItem)
                oldColor = Brushes.Orange.Color;
            else if (sender == BlueMenuItem)
                oldColor = Brushes.DeepSkyBlue.Color;
            else if (sender == GreenMenuItem)
                oldColor = Brushes.Green.Color;
            else if (sender == WhiteMenuItem)
                oldColor = Brushes.White.Color;
            else if (sender == FullColorMenuItem)
            {
                isSigColor = true;
            }

            if (ScopesChanged != null)
                ScopesChanged(this, new ScopeDataChangedEventArgs(!isSigColor, oldColor));

            e.Handled = true;
            IsOpen = false;
        }

        /// <summary>
        /// Only raises RequestOpenConfig; the owner opens the configuration.
        /// </summary>
        private void Configure_Input(object sender, EventArgs e)
        {
            if (RequestOpenConfig != null)
                RequestOpenConfig(this, EventArgs.Empty);
        }

        /// <summary>
        /// Makes the scope source items exclusive among themselves, then reports the chosen item's
        /// InternalName. The source items in MonitorMenuItems are not touched.
        /// </summary>
        private void WfmSourceClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			IsoMonitorData.IsIsoMonitorMacroButtons = false;

            SourceMenuItem? menuItem = sender as SourceMenuItem;
            if (menuItem == null)
                return;
            if (menuItem.IsChecked)
            {
                e.Handled = true;
                IsOpen = false;
                return;
            }

            foreach (SourceMenuItem childmi in ScopesMenuItems)
            {
                childmi.IsChecked = (childmi == menuItem);
            }

            if (SourceSelected != null)
                SourceSelected(this, new IsoSourceChangedEventArgs(menuItem.InternalName));

            e.Handled = true;
            IsOpen = false;
        }
		
		/// <summary>
		/// Checks only newSelection across the source items, the image items and the clock, and
		/// passing null unchecks all of them. Scope items are left unchanged.
		/// </summary>
		private void SelectMenuItem(MenuItem? newSelection)
		{
            foreach (SourceMenuItem childmi in MonitorMenuItems)
            {
                childmi.IsChecked = (childmi == newSelection);
            }

            foreach (MenuItem childmi in ImageMenuItems)
            {
                childmi.IsChecked = (childmi == newSelection);
            }

            if (ClockMenuItem is not null)
            {
                ClockMenuItem.IsChecked = (ClockMenuItem == newSelection);
            }
        }
		
		/// <summary>
		/// Uses the same flat order as GetMenuItemIndex for the source and image items. The clock
		/// is checked whenever index is 50 or more, regardless of the items before it.
		/// </summary>
		private void SelectMenuItem(int index)
		{
            int curr_index = 0;

            foreach (SourceMenuItem childmi in MonitorMenuItems)
            {
                childmi.IsChecked = (index == curr_index++);
            }

            foreach (MenuItem childmi in ImageMenuItems)
            {
                childmi.IsChecked = (index == curr_index++);
            }

            if (ClockMenuItem is not null)
            {
                ClockMenuItem.IsChecked = index >= 50;
            }
        }
		
		/// <summary>
		/// Chooses the item to check in this order: the image item for an existing ImagePath in
		/// Image mode, then the clock in Clock mode, then nothing in macro-buttons mode, and
		/// otherwise the source item that matches IsoSource. If the image path is not among the
		/// image items, no check mark changes.
		/// </summary>
		private void SelectSourceMenuItem()
		{
            if (!String.IsNullOrEmpty(IsoMonitorData.ImagePath) && File.Exists(IsoMonitorData.ImagePath) && IsoMonitorData.IsoMode == IsoMode.Image)
            {
                foreach (MenuItem childmi in ImageMenuItems)
                {
                    if ((string)childmi.Tag == IsoMonitorData.ImagePath)
                    {
                        SelectMenuItem(childmi);
                        return;
                    }
                }
            }
            else if (IsoMonitorData.IsoMode == IsoMode.Clock)
            {
                SelectMenuItem(ClockMenuItem);
            }
            else if (IsoMonitorData.IsIsoMonitorMacroButtons)
            {
                SelectMenuItem(null);
            }
			else
			{
                foreach (SourceMenuItem childmi in MonitorMenuItems)
                {
                    // If no column exists at SwitcherIoIndex, no source item is selected.
                    var column = ColumnList.GetColumnList().GetColumn(IsoMonitorData.SwitcherIoIndex);
                    if (column is not null)
                    {
                        if (IsoMonitorData.IsoSource == IsoSource.Output)
                        {
                            // Output names are 1-based, so IsoSourceIndex 0 matches "output1".
                            // Only outputs that IsOutputIndependent reports as independent are
                            // matched.
                            if (VideoControls.Interfaces.Constants.IsOutputIndependent(IsoMonitorData.IsoSourceIndex))
                                if (childmi.InternalName.Equals("output" + (IsoMonitorData.IsoSourceIndex + 1).ToString()))
                                    SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.Crosspoint)
                        {
                            if (childmi.InternalName.Equals("crosspoint" + (IsoMonitorData.IsoSourceIndex + 1).ToString()))
                                SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.Input)
                        {
                            // Input items are matched by the column's Id, ignoring case.
                            if (childmi.InternalName.Equals(column.Id, StringComparison.OrdinalIgnoreCase))
                                SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.Preview)
                        {
                            if (childmi.InternalName.Equals("preview", StringComparison.OrdinalIgnoreCase))
                                SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.Program)
                        {
                            if (childmi.InternalName.Equals("program", StringComparison.OrdinalIgnoreCase))
                                SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.ColorGroup)
                        {
                            // A color group item's InternalName without "#" is compared with the
                            // IsoColorGroup enum name that IsoSourceIndex casts to.
                            if (childmi.InternalName.Replace("#", "").Equals(((IsoColorGroup)IsoMonitorData.IsoSourceIndex).ToString(), StringComparison.OrdinalIgnoreCase))
                                SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.ProgramClean)
                        {
                            if (childmi.InternalName.Equals("program_clean", StringComparison.OrdinalIgnoreCase))
                                SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.MePreview)
                        {
                            if (childmi.InternalName.Equals("me_preview", StringComparison.OrdinalIgnoreCase))
                                SelectMenuItem(childmi);
                        }
                        else if (IsoMonitorData.IsoSource == IsoSource.MeFollow)
                        {
                            if (childmi.InternalName.Equals("me_follow", StringComparison.OrdinalIgnoreCase))
                                SelectMenuItem(childmi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works out every visibility first, then applies them. Later overrides win: scope mode
        /// hides the regular, framebuffer and ME menus, dynamic_workspaces set to "false" collapses
        /// the sources, and io-change-in-context then shows the sources again.
        /// </summary>
        private void EnableScopesMenus(bool enabled)
        {
            Visibility scopesSourceVisibility = Visibility.Collapsed;
            Visibility signalColorVisibility = Visibility.Collapsed;
            Visibility regularVisibility = Visibility.Visible;
            Visibility framebufferVisibility = Access.Setting("/features/supports_framebuffers").Equals("false") ? Visibility.Collapsed : Visibility.Visible;
            Visibility meVisibility = Access.Setting("/iso_monitors/mes").Equals("false") ? Visibility.Collapsed : Visibility.Visible;
            Visibility allOutputsVisibility = Access.Setting("/iso_monitors/all_outputs").Equals("false") ? Visibility.Collapsed : Visibility.Visible;
            Visibility hlcTitlesVisibility = Access.ProductType() == HlcTitlesProductType ? Visibility.Visible : Visibility.Collapsed;

            if (enabled)
            {
                signalColorVisibility = Visibility.Visible;
                regularVisibility = Visibility.Collapsed;
                framebufferVisibility = Visibility.Collapsed;
                meVisibility = Visibility.Collapsed;

                if (Access.Setting("/features/waveform_bus_selection").Equals("true", StringComparison.OrdinalIgnoreCase))
                    scopesSourceVisibility = Visibility.Visible;

                // Rewrites BusFollowing from CurrentScopesSource: "preview" or "program" selects
                // that bus and anything else sets None. This happens only when SwitcherIoIndex is
                // 2 or a bus is already followed.
                if (IsoMonitorData.SwitcherIoIndex == 2 || IsoMonitorData.BusFollowing != IsoBus.None)
                {
                    if (IsoMonitorData.CurrentScopesSource.Equals("preview"))
                        IsoMonitorData.BusFollowing = IsoBus.Preview;
                    else if (IsoMonitorData.CurrentScopesSource.Equals("program"))
                        IsoMonitorData.BusFollowing = IsoBus.Program;
                    else
                        IsoMonitorData.BusFollowing = IsoBus.None;
                }
                else if (IsoMonitorData.SwitcherIoIndex == 0 || IsoMonitorData.SwitcherIoIndex == 1)
                {
                    IsEnabled = true;
                }
            }
            else
            {
                IsEnabled = true;
            }

            Visibility sourcesVisibility = regularVisibility;
            if (Access.Setting("/features/dynamic_workspaces").Equals("false"))
            {
                sourcesVisibility = Visibility.Collapsed;
                framebufferVisibility = Visibility.Collapsed;
                meVisibility = Visibility.Collapsed;
            }

            // Configure and the lower separator are hidden only for program, program-clean or
            // output sources when the output panel is disabled.
            bool outputPanelDisabled = string.Equals(Access.Setting("/output_panel/enabled"), "false");
            bool isProgramOrOutput = IsoMonitorData.IsoSource == IsoSource.Program || IsoMonitorData.IsoSource == IsoSource.ProgramClean || IsoMonitorData.IsoSource == IsoSource.Output;
            Visibility configureVisibility = isProgramOrOutput && outputPanelDisabled ? Visibility.Collapsed : Visibility.Visible;
            Visibility lowerSeparatorVisibility = isProgramOrOutput && outputPanelDisabled ? Visibility.Collapsed : regularVisibility;
            ConfigureMenuItem.Visibility = configureVisibility;

            // Needs dynamic_workspaces set to "false" and iso_context_io_change not set to
            // "false". When both hold, the sources are shown while Follow and Images stay hidden.
            bool ioChangeInContext = !Access.Setting("/features/iso_context_io_change").Equals("false") && Access.Setting("/features/dynamic_workspaces").Equals("false");
            if (ioChangeInContext)
            {
                sourcesVisibility = Visibility.Visible;
                framebufferVisibility = Visibility.Collapsed;
                meVisibility = Visibility.Collapsed;
            }

            OutputsMenu.Visibility = sourcesVisibility;
            CamerasMenu.Visibility = sourcesVisibility;
            MediaMenu.Visibility = sourcesVisibility;
            FbMenu.Visibility = framebufferVisibility;
            MeMenu.Visibility = meVisibility;
            FollowMenu.Visibility = ioChangeInContext ? Visibility.Collapsed : sourcesVisibility;
            ImagesMenu.Visibility = ioChangeInContext ? Visibility.Collapsed : sourcesVisibility;
            ClockMenuItem.Visibility = sourcesVisibility;
            OverlaysMenu.Visibility = regularVisibility;
            RegSeparator1.Visibility = sourcesVisibility;
            RegSeparator2.Visibility = lowerSeparatorVisibility;

            HlcTitlesMenuItem.Visibility = hlcTitlesVisibility;
            MeItem.Visibility = allOutputsVisibility;
            MeFollowItem.Visibility = allOutputsVisibility;
            Output1.Visibility = allOutputsVisibility;
            Output2.Visibility = allOutputsVisibility;
            // Program clean is shown only when both the all-outputs setting and the sources allow
            // it.
            ProgClean.Visibility = allOutputsVisibility == Visibility.Visible && sourcesVisibility == Visibility.Visible ? Visibility.Visible : Visibility.Collapsed;
            ProgItem.Visibility = sourcesVisibility;
            PrevItem.Visibility = sourcesVisibility;
            MeItemScopes.Visibility = allOutputsVisibility;
            MeFollowItemScopes.Visibility = allOutputsVisibility;
            ProgCleanScopes.Visibility = allOutputsVisibility;

            // Bounded by both the network output count and the number of scope items found.
            for (int i = 0; i < VideoControls.Interfaces.Constants.NumberOfNetworkOutputs && i < m_outputsScopeList.Count; i++)
            {
                m_outputsScopeList[i].Visibility = allOutputsVisibility;
            }

            // Each row pairs an output source item with its scopes counterpart, for outputs 1 to
            // 8.
            MenuItem[,] outputItems =
            {
                { Output1, Output1Scopes },
                { Output2, Output2Scopes },
                { Output3, Output3Scopes },
                { Output4, Output4Scopes },
                { Output5, Output5Scopes },
                { Output6, Output6Scopes },
                { Output7, Output7Scopes },
                { Output8, Output8Scopes }
            };

            // Headers are filled from OutputList only while Output1 has no header yet, so once set
            // they are not refreshed here.
            if (Output1.Header == null || string.IsNullOrEmpty(Output1.Header.ToString()))
            {
                for (int i = 0; i < VideoControls.Interfaces.Constants.NumberOfNetworkOutputs && i < OutputList.Instance.Count; i++)
                {
                    if (i < m_outputsList.Count)
                        m_outputsList[i].Header = OutputList.Instance[i].DisplayName;
                    if (i < m_outputsScopeList.Count)
                        m_outputsScopeList[i].Header = OutputList.Instance[i].DisplayName;
                }
            }

            // Collapses both items of every row from NumberOfNetworkOutputs up to row 7. For
            // example, with 4 outputs, Output5 to Output8 and their scopes items are hidden.
            for (int row = VideoControls.Interfaces.Constants.NumberOfNetworkOutputs; row < outputItems.GetLength(0); row++)
            {
                for (int col = 0; col < outputItems.GetLength(1); col++)
                {
                    if (outputItems[row, col] != null)
                        outputItems[row, col].Visibility = Visibility.Collapsed;
                }
            }

            // The signal color menu is hidden for a preview scope even in scope mode.
            SignalColorMenu.Visibility = IsoMonitorData.ScopeType == ScopeType.ScopePreview ? Visibility.Collapsed : signalColorVisibility;
            ScopesSourceMenu.Visibility = scopesSourceVisibility;
            ScopesSeparator1.Visibility = scopesSourceVisibility;
        }

        /// <summary>
        /// Hides the framebuffer menu when framebuffers are not supported.
        /// </summary>
        private void ProcessVersioning()
        {
            if (Access.Setting("/features/supports_framebuffers").Equals("false"))
                FbMenu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Walks the logical tree depth first and yields each match before its descendants. It
        /// keeps searching inside matches, and a null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject? depObj) where T : DependencyObject
        {
            if (depObj == null) yield break;

            foreach (object rawChild in LogicalTreeHelper.GetChildren(depObj))
            {
                if (rawChild is DependencyObject)
                {
                    DependencyObject child = (DependencyObject)rawChild;
                    if (child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindLogicalChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up Output1 to OutputN by name, where N is OutputList.Instance.Count, and skips
        /// names that are not found. If nothing is found, the list stays empty and the lookup is
        /// repeated on the next access.
        /// </summary>
        private List<SourceMenuItem> m_outputsList
        {
            get
            {
                if (_outputsList.Count == 0)
                {
                    for (int i = 1; i <= OutputList.Instance.Count; i++)
                    {
                        var aMenuItem = this.FindName("Output" + i.ToString()) as SourceMenuItem;
                        if (aMenuItem != null)
                            _outputsList.Add(aMenuItem);
                    }
                }
                return _outputsList;
            }
        }
        private List<SourceMenuItem> _outputsScopeList;

        /// <summary>
        /// Does the same lookup for the "OutputNScopes" items.
        /// </summary>
        private List<SourceMenuItem> m_outputsScopeList
        {
            get
            {
                if (_outputsScopeList.Count == 0)
                {
                    for (int i = 1; i <= OutputList.Instance.Count; i++)
                    {
                        var aMenuItem = this.FindName("Output" + i.ToString() + "Scopes") as SourceMenuItem;
                        if (aMenuItem != null)
                            _outputsScopeList.Add(aMenuItem);
                    }
                }
                return _outputsScopeList;
            }
        }

        private void MenuItem_IsoMonitorMacroButtonsPreset(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Handles the file browser result. An error raises a critical notification but processing
        /// continues. Only a single-asset result that points to an existing file updates the recent
        /// list, and the main window gets focus back in every case.
        /// </summary>
        private void OnFileBrowserChanged(object s, XDFileBrowserController.FileBrowserChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.Error))
            {
                NotificationSystem.Instance.AddMessage(
                    "Unhandled Filebrowser Exception: " + e.Error,
                    PriorityLevel.Critical,
                    false, false);
            }

            if (e.ListOfAssets.Count() == 1)
            {
                Asset asset = e.ListOfAssets.FirstOrDefault();

                if (asset is not null)
                {
                    if (File.Exists(asset.Filename))
                    {
                        // The new path goes to the front and Distinct keeps its first occurrence.
                        // For example, [a,b,c,d,e] plus c gives [c,a,b,d,e], while adding f gives
                        // [f,a,b,c,d,e], which is trimmed to [f,a,b,c,d].
                        m_RecentImagePaths.Insert(0, asset.Filename);
                        var tmpList = m_RecentImagePaths.Distinct().ToList();
                        m_RecentImagePaths.Clear();
                        tmpList.ForEach(m_RecentImagePaths.Add);

                        while (m_RecentImagePaths.Count > 5)
                        {
                            m_RecentImagePaths.Remove(m_RecentImagePaths.Last());
                        }

                        // Saves the list back under the same attribute keys the static constructor
                        // reads.
                        for (int i = 0; i < m_RecentImagePaths.Count; i++)
                            SessionHandler.GetSessionHandler().SetAttribute("IsoMonitorImagePaths" + i.ToString(), m_RecentImagePaths[i], false);

                        // Make sure we don't have anything selected
                        SelectMenuItem(null);

                        // Reloads up to five image items, checks only the first one (the newly
                        // picked file), reports it as "image", and collapses the items beyond the
                        // list.
                        int index = 0;
                        foreach (MenuItem childmi in ImageMenuItems)
                        {
                            if (m_RecentImagePaths.Count() > index)
                            {
                                childmi.Tag = m_RecentImagePaths.ElementAt(index);
                                childmi.Header = Path.GetFileName(m_RecentImagePaths.ElementAt(index));
                                childmi.IsChecked = index == 0;
                                childmi.Visibility = Visibility.Visible;
                                if (childmi.IsChecked)
                                {
                                    IsoMonitorData.ImagePath = childmi.Tag as string;
                                    if (SourceSelected != null)
                                        SourceSelected(this, new IsoSourceChangedEventArgs("image"));
                                }
                            }
                            else
                            {
                                childmi.Visibility = Visibility.Collapsed;
                            }
                            if (++index >= 5)
                                break;
                        }
                        // and unhide
                        ImagesSeparator.Visibility = m_RecentImagePaths.Count() == 0 ? Visibility.Collapsed : Visibility.Visible;
                    }
                    
                }
            }

            Application.Current?.MainWindow?.Focus();
        }
        /// <summary>
        /// Unless the mode is NotScope, switches IsoMode to PreviewMonitor. The Checked handler is
        /// detached while IsChecked is forced to true, so a click alone does not run the
        /// preset-activation logic. The other presets are then unchecked.
        /// </summary>
        private void MenuItem_IsoMonitorMacroButtonsPreset_Click(object sender, RoutedEventArgs e)
        {
            if (IsoMonitorData.IsoMode != IsoMode.NotScope)
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;

            MenuItem menuItem = (MenuItem)sender;

            menuItem.Checked -= MenuItem_IsoMonitorMacroButtonsPreset_Checked;
            menuItem.IsChecked = true;
            menuItem.Checked += MenuItem_IsoMonitorMacroButtonsPreset_Checked;

            ControlsHelper.ForEach(FindLogicalChildren<MenuItem>(this.LivePanelPresetsMenu).Where(x => x != sender), x => x.IsChecked = false);
        }

        /// <summary>
        /// Binds the eight preset headers to Preset1Name through Preset8Name on TheLivePanelData,
        /// then raises Click on the stored LivePanelPresetSelection. Values 0 to 7 map to presets 1
        /// to 8, and any other value raises nothing.
        /// </summary>
        private void LivePanelSetup()
        {
            LivePanelPreset1.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset1Name") { Source = IsoMonitorData.TheLivePanelData });
            LivePanelPreset2.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset2Name") { Source = IsoMonitorData.TheLivePanelData });
            LivePanelPreset3.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset3Name") { Source = IsoMonitorData.TheLivePanelData });
            LivePanelPreset4.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset4Name") { Source = IsoMonitorData.TheLivePanelData });
            LivePanelPreset5.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset5Name") { Source = IsoMonitorData.TheLivePanelData });
            LivePanelPreset6.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset6Name") { Source = IsoMonitorData.TheLivePanelData });
            LivePanelPreset7.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset7Name") { Source = IsoMonitorData.TheLivePanelData });
            LivePanelPreset8.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("Preset8Name") { Source = IsoMonitorData.TheLivePanelData });

            switch (IsoMonitorData.LivePanelPresetSelection)
            {
                case 0:
                    LivePanelPreset1.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case 1:
                    LivePanelPreset2.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case 2:
                    LivePanelPreset3.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case 3:
                    LivePanelPreset4.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case 4:
                    LivePanelPreset5.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case 5:
                    LivePanelPreset6.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case 6:
                    LivePanelPreset7.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case 7:
                    LivePanelPreset8.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                default: break;
            }
        }

        /// <summary>
        /// When not in macro-buttons mode, clears every preset check and still raises
        /// "isomonitor_macro_buttons_enabled".
        /// </summary>
        private void SafeContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.IsoMonitorData.IsIsoMonitorMacroButtons)
            {
                ControlsHelper.ForEach(FindLogicalChildren<MenuItem>(this.LivePanelPresetsMenu), x => x.IsChecked = false);

                if (SourceSelected != null)
                    SourceSelected(this, new IsoSourceChangedEventArgs("isomonitor_macro_buttons_enabled"));
            }
        }

        /// <summary>
        /// Activates a live panel preset. A preset with no string header, or an empty one, is
        /// ignored. Otherwise the other presets are unchecked, macro-buttons mode is set, the
        /// active preset and its index are stored, the PTZ pane is turned off, and the change is
        /// reported and broadcast.
        /// </summary>
        private void MenuItem_IsoMonitorMacroButtonsPreset_Checked(object sender, RoutedEventArgs e)
        {
            MenuItem? mi = sender as MenuItem;
            if (mi != null)
            {
                var str = mi.Header as string;
                if (str != null && !string.IsNullOrEmpty(str))
                {
                    ControlsHelper.ForEach(FindLogicalChildren<MenuItem>(this.LivePanelPresetsMenu).Where(x => x != mi), x => x.IsChecked = false);

                    this.IsoMonitorData.IsIsoMonitorMacroButtons = true;

                    // IgnoreUpdating stays true while ActivePreset changes and SourceSelected is
                    // handled, and is cleared afterwards.
                    IsoMonitorData.TheLivePanelData.IgnoreUpdating = true;

                    IsoMonitorData.TheLivePanelData.ActivePreset = str;

                    // The index counts all items in LivePanelPresetsMenu. For example, the fourth
                    // item stores 3, which makes LivePanelSetup click LivePanelPreset4 the next
                    // time data is assigned.
                    var index = LivePanelPresetsMenu.Items.Cast<MenuItem>().ToList().IndexOf(mi);
                    this.IsoMonitorData.LivePanelPresetSelection = index;

                    if (PtzPresetsItem.IsChecked)
                    {
                        PtzPresetsItem.IsChecked = false;
                        this.IsoMonitorData.IsPtzPresetsPane = false;
                    }

                    if (SourceSelected != null)
                        SourceSelected(this, new IsoSourceChangedEventArgs("isomonitor_macro_buttons_enabled"));

                    IsoMonitorData.TheLivePanelData.IgnoreUpdating = false;

                    // The broadcast matches the one from OptionClicked, so another menu with the
                    // same SaveName can replay this preset selection.
                    var newArgs = new ShortcutEventArgs();
                    newArgs.SetValue("save_name", IsoMonitorData.SaveName);
                    newArgs.SetValue("menu_item_name", mi.Name);
                    newArgs.SetValue("menu_item_ischecked", mi.IsChecked);
                    Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("isomonitor_src_changed", newArgs);

                }
            }
        }
    }
}
