/*
 * Hosts a lower pane of tabs split over a left, a right and an audio tab control, which concrete
 * subclasses supply. InitLowerTabPane must run first: it binds "show_…" shortcuts, registers each
 * DDR-bearing tab in DdrList and fills each tab's SourcesList so program and preview tallies can
 * light the tabs. Startup Selected events mark each tab control as loaded, and once all three have
 * reported, LoadSavedTab restores the selections saved in the session. Later selections keep one
 * tab selected on each side, with the inactive side flagged as background. The audio control is in
 * front exactly when its z-index is 99. TabSelectionChanged writes those indices and the z-index
 * back to the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Components.UI.AudioMixer;
using Components.UI.CG;
using Components.UI.VideoControls;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.Config;
using Components.UI.Styles;
using Components.UI.Services.Views;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Publishing;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using Components.UI;
using Framework.UI.Localization;
using Components.UI.Ext;

namespace Modules.UI
{
    public abstract class LowerTabPane : UserControl
    {
        public const int MinLowerTabPaneHeight = 187;

        #region public properties

        /// <summary>
        /// Dependency property behind AudioMixer, registered with a null default so it can be bound
        /// from markup.
        /// </summary>
        public static readonly DependencyProperty AudioMixerProperty = DependencyProperty.Register("AudioMixer", typeof(AudioMixer4), typeof(LowerTabPane), new PropertyMetadata(null));

        public AudioMixer4 AudioMixer
        {
            get { return (AudioMixer4)GetValue(AudioMixerProperty); }
            set { SetValue(AudioMixerProperty, value); }
        }

        #region Localization

        /// <summary>
        /// Compared with the audio mixer tab's header on its first startup selection; when they
        /// match, the audio mixer is restored in front.
        /// </summary>
        public string GhostButtonSelectionHeader { get; set; }

        #endregion

        /// <summary>
        /// Must be called before ManuallyRegisterDDR or any tab event that reads DdrList, because
        /// it creates that list; a second call replaces the list and attaches every shortcut and
        /// GotFocus handler again.
        /// </summary>
        public void InitLowerTabPane()
        {
            ColumnList colList = ColumnList.GetColumnList();
            Shortcuts shortcuts = Shortcuts.GetShortcuts();

            // Register all show tab shortcuts.
            colList.Where(col => col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR).ToList().ForEach(column =>
            {
                // The shortcut name is built from the lowercased column Id, e.g. Id "DDR1" gives
                // "show_ddr1_tab", which ShowTabShortcut turns back into "ddr1" and matches
                // case-insensitively against tab Tags.
                shortcuts.AttachToShortcut(@"show_" + column.Id.ToLower() + @"_tab", ShowTabShortcut);
            }
            );
            // Audio mixer shortcuts do not end in "_tab", so ShowTabShortcut handles them in its
            // separate audio branch.
            shortcuts.AttachToShortcut(@"show_external_audiomixer", ShowTabShortcut);
            shortcuts.AttachToShortcut(@"show_internal_audiomixer", ShowTabShortcut);
            shortcuts.AttachToShortcut(@"show_sound_tab", ShowTabShortcut);
            shortcuts.AttachToShortcut(@"show_ptz_tab", ShowTabShortcut);
            shortcuts.AttachToShortcut(@"show_buffers_tab", ShowTabShortcut);
            // The live story tab shortcut is bound only when the word automation feature flag was
            // "true" when this object was built.
            if (m_automationEnabled)
            {
                shortcuts.AttachToShortcut(@"show_livestory_tab", ShowTabShortcut);
            }

            // The lookup is by name, so the result is null if the markup has no LowerTabViewPanel
            // called "AudioViewPanel".
            viewPanel = FindName("AudioViewPanel") as LowerTabViewPanel;

            DdrList = new List<DdrData>();
            // Each tab's Tag must hold the x:Name of the DDR inside it; tabs whose Tag names no
            // DDR are skipped.
            foreach (OnyxLowerTabItem tabItemToInit in AllTabItems)
            {
                // register DDRs we found
                string tabItemName = tabItemToInit.Tag as string;
                Components.UI.DDR.DDR ddr = FindName(tabItemName) as Components.UI.DDR.DDR;
                if (ddr != null)
                {
                    ddr.Tag = tabItemName; // for shortcut commands
                                           // attach gotFocus
                    ddr.GotFocus += (sender, e) =>
                    {
                        // Focusing a DDR makes it the current one and marks its own tab, the audio
                        // mixer tab and the buffers tab as shortcut-focused, so shortcuts reach
                        // those three while every other tab is cleared.
                        CurrentSelectedDdr.Value = ddr;

                        foreach (OnyxLowerTabItem availableTab in AllTabItems)
                        {
                            availableTab.IsShortcutFocused = (availableTab == tabItemToInit ||
                                                             availableTab == AudioMixerTabControl ||
                                                             availableTab == BuffersTabControl);
                        }
                    };

                    // The column is looked up by the DDR's element name, so a DDR without a
                    // matching column gets no DdrData and no tally source.
                    Column ddrCol = colList.GetColumnByName(ddr.Name);
                    if (ddrCol != null)
                    {
                        DdrData newDdr = new DdrData(ddr, ddrCol.ColumnIndex);
                        DdrList.Add(newDdr);
                        // A non-negative switcher index is added to the tab's SourcesList, which
                        // ProcessNewProgramSelection and ProcessNewPreviewSelection check to mark
                        // the tab as on program or preview.
                        if (newDdr.SwitIndex >= 0)
                        { tabItemToInit.SourcesList.Add(newDdr.SwitIndex); }
                    }

                    // The Configure… menu item is added only when a column exists for the tab name
                    // with a non-negative index; clicking it asks the switcher to configure that
                    // input for this DDR.
                    Column colDDR = ColumnList.GetColumnList().GetColumnByName(tabItemName);
                    if ((colDDR != null) && (colDDR.ColumnIndex >= 0))
                    {
                        tabItemToInit.ContextMenu = new ContextMenu();
                        MenuItem mnuConfigure = new MenuItem() { Header = Strings.Configure_Ell };
                        mnuConfigure.Click += (s, e) =>
                        {
                            Switcher.RequestInputConfig(colDDR, ddr);
                        };
                        tabItemToInit.ContextMenu.Items.Add(mnuConfigure);
                    }
                }
            }

            // The PTZ tab is found by its Tag, ignoring case, and is shown only when the
            // "/features/ptz" setting is exactly "true"; otherwise it is collapsed.
            OnyxLowerTabItem ptzTab = AllTabItems.Where(item => "PTZ".Equals(item.Tag as string, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (ptzTab != null)
            {
                ptzTab.Visibility = Access.Setting("/features/ptz").Equals("true") ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Registers one DDR found by element name against a given tab, using the same focus, tally
        /// and menu steps as InitLowerTabPane. It appends to DdrList, so it must run after
        /// InitLowerTabPane has created that list.
        /// </summary>
        protected void ManuallyRegisterDDR(OnyxLowerTabItem tabItemToInit, String name)
        {
            ColumnList colList = ColumnList.GetColumnList();
            String tabItemName = string.Empty;
            Components.UI.DDR.DDR ddr = FindName(name) as Components.UI.DDR.DDR;
            if (ddr != null)
            {

                ddr.Tag = tabItemName; // for shortcut commands
                                       // attach gotFocus
                ddr.GotFocus += (sender, e) =>
                {
                    CurrentSelectedDdr.Value = ddr;
                    foreach (OnyxLowerTabItem availableTab in AllTabItems)
                    {
                        availableTab.IsShortcutFocused = (availableTab == tabItemToInit ||
                                                         availableTab == AudioMixerTabControl ||
                                                         availableTab == BuffersTabControl);
                    }
                };

                Column ddrCol = colList.GetColumnByName(ddr.Name);
                if (ddrCol != null)
                {
                    DdrData newDdr = new DdrData(ddr, ddrCol.ColumnIndex);
                    DdrList.Add(newDdr);
                    if (newDdr.SwitIndex >= 0)
                    { tabItemToInit.SourcesList.Add(newDdr.SwitIndex); }
                }

                Column colDDR = ColumnList.GetColumnList().GetColumnByName(tabItemName);
                if ((colDDR != null) && (colDDR.ColumnIndex >= 0))
                {
                    tabItemToInit.ContextMenu = new ContextMenu();
                    MenuItem mnuConfigure = new MenuItem() { Header = Strings.Configure_Ell };
                    mnuConfigure.Click += (s, e) =>
                    {
                        Switcher.RequestInputConfig(colDDR, ddr);
                    };
                    tabItemToInit.ContextMenu.Items.Add(mnuConfigure);
                }
            }
        }

        /// <summary>
        /// Collected on first access and cached, so tabs added to the left control later are not
        /// picked up.
        /// </summary>
        public List<OnyxLowerTabItem> LeftTabItems
        {
            get
            {
                if (_LeftTabItems == null)
                {
                    _LeftTabItems = TabControlLeft.FindAllChildren<OnyxLowerTabItem>().ToList();
                }
                return _LeftTabItems;
            }
        }
        private List<OnyxLowerTabItem> _LeftTabItems = null;

        public List<OnyxLowerTabItem> RightTabItems
        {
            get
            {
                if (_RightTabItems == null)
                {
                    _RightTabItems = TabControlRight.FindAllChildren<OnyxLowerTabItem>().ToList();
                }
                return _RightTabItems;
            }
        }
        private List<OnyxLowerTabItem> _RightTabItems = null;

        /// <summary>
        /// Builds a new list on each call; Union drops a tab that appears in both collections, and
        /// the left tabs come first.
        /// </summary>
        public List<OnyxLowerTabItem> AllTabItems { get { return LeftTabItems.Union(RightTabItems).ToList(); } }

        /// <summary>
        /// The setter writes the selected DDR's name to the framework debug output. Most callers
        /// change CurrentSelectedDdr.Value instead, which does not pass through this setter.
        /// </summary>
        public DdrInfo CurrentSelectedDdr
        {
            get { return _CurrentSelectedDdr; }
            set
            {
                _CurrentSelectedDdr = value;
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(_CurrentSelectedDdr == null ? "(empty)" : _CurrentSelectedDdr.Value.Name, "CurrentSelectedDdr");
            }
        }
        private DdrInfo _CurrentSelectedDdr = new DdrInfo();

        /// <summary>
        /// Raised by OpenTabWithName with the tab control whose selection it just changed.
        /// </summary>
        public event EventHandler<TabControl> TabChangedTCS;
        #endregion

        #region public methods
        /// <summary>
        /// Selects the named tab in whichever TabControl is its parent and remembers it for
        /// CheckIfTabIsSelected; tabs that are missing or not directly inside a TabControl are
        /// ignored.
        /// </summary>
        public void OpenTabWithName(string name)
        {
            OnyxLowerTabItem openedTab = FindName(name) as OnyxLowerTabItem;
            if (openedTab != null)
            {
                if (openedTab.Parent is TabControl)
                {
                    selectedTCSTab = openedTab;
                    (openedTab.Parent as TabControl).SelectedItem = openedTab;
                    TabChangedTCS?.Invoke(this, openedTab.Parent as TabControl);
                }
            }
        }

        /// <summary>
        /// True only for the tab last opened through OpenTabWithName; selections made by clicks or
        /// shortcuts do not update selectedTCSTab.
        /// </summary>
        public Boolean CheckIfTabIsSelected(string name)
        {
            OnyxLowerTabItem tab = FindName(name) as OnyxLowerTabItem;
            if (tab != null)
            {
                if (tab.Parent is TabControl)
                {
                    if (selectedTCSTab == tab)
                    { return true; }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a switcher input to its tab: the tab whose Tag equals the column Id, or the buffers
        /// tab for any FB column. When both sides match, the left control wins.
        /// </summary>
        public void OpenTabForInputNumber(Int32 input)
        {
            Column col = ColumnList.GetColumnList().GetColumn(input);
            if (col != null)
            {
                OnyxLowerTabItem leftTabToSelect = LeftTabItems.Where(tab => col.Id.Equals(tab.Tag as string, StringComparison.OrdinalIgnoreCase) || (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.FB && tab == BuffersTabControl)).FirstOrDefault();
                OnyxLowerTabItem rightTabToSelect = RightTabItems.Where(tab => col.Id.Equals(tab.Tag as string, StringComparison.OrdinalIgnoreCase) || (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.FB && tab == BuffersTabControl)).FirstOrDefault();

                if (leftTabToSelect != null)
                {
                    TabControlLeft.SelectedItem = leftTabToSelect;
                }
                else if (rightTabToSelect != null)
                {
                    TabControlRight.SelectedItem = rightTabToSelect;
                }
            }
        }

        /// <summary>
        /// Flags every tab whose SourcesList holds the program index; e.g. program 3 sets IsProgram
        /// on the tab whose DDR registered SwitIndex 3 and clears the flag on all others.
        /// </summary>
        public void ProcessNewProgramSelection(Int32 program)
        {
            AllTabItems.ForEach((tabItem) => { tabItem.IsProgram = tabItem.SourcesList.Contains(program); });
        }

        public void ProcessNewPreviewSelection(Int32 preview)
        {
            AllTabItems.ForEach((tabItem) => { tabItem.IsPreview = tabItem.SourcesList.Contains(preview); });
        }

        /// <summary>
        /// Reports the left tab control only.
        /// </summary>
        public int SelectedIndex
        {
            get { return TabControlLeft.SelectedIndex; }
        }

        /// <summary>
        /// Restores the left, right and audio tab state saved by TabSelectionChanged. It runs from
        /// OnTabControlInitialized once all three controls have loaded.
        /// </summary>
        protected void LoadSavedTab()
        {
            SessionHandler session = SessionHandler.GetSessionHandler();

            String leftTabIndex = session.GetAttribute("lower_tab_index_left");
            String rightTabIndex = session.GetAttribute("lower_tab_index_right");
            String audioTabIndex = session.GetAttribute("audiomixer_tab_z_index");

            Int32 tempInt = -1;

            if (!string.IsNullOrEmpty(leftTabIndex))
            {
                // When parsing fails, TryParse sets tempInt to 0, so a non-numeric saved value
                // restores tab 0 rather than keeping -1.
                Int32.TryParse(leftTabIndex, out tempInt);
                if (tempInt >= 0)
                {
                    m_LeftTabIndex = tempInt;
                }
            }

            if (!string.IsNullOrEmpty(rightTabIndex))
            {
                Int32.TryParse(rightTabIndex, out tempInt);
                if (tempInt >= 0)
                {
                    m_RightTabIndex = tempInt;
                }
            }

            // A saved audio z-index of 99, or the audio tab chosen at startup, restores the audio
            // mixer in front with both side controls unselected. The remembered indices are reset
            // to the last right tab and the first left tab for the next switch back.
            if ((!string.IsNullOrEmpty(audioTabIndex) && Int32.TryParse(audioTabIndex, out tempInt) && tempInt == 99) || m_IsAudiomixerTabselected)
            {
                TabControlAudio.SelectedIndex = 0;
                TabControlRight.SelectedIndex = -1;
                TabControlLeft.SelectedIndex = -1;
                Panel.SetZIndex(TabControlAudio, 99);
                Panel.SetZIndex(TabControlRight, 1);
                Panel.SetZIndex(TabControlLeft, 1);
                m_RightTabIndex = TabControlRight.Items.Count - 1;
                m_LeftTabIndex = 0;
            }
            else
            {
                TabControlAudio.SelectedIndex = -1;
                Panel.SetZIndex(TabControlAudio, 1);
                Panel.SetZIndex(TabControlRight, 99);
                Panel.SetZIndex(TabControlLeft, 99);

                // The saved left index is used only while it is in range and that tab is visible;
                // otherwise the first visible left tab is chosen.
                if (m_LeftTabIndex >= 0 && m_LeftTabIndex < TabControlLeft.Items.Count && (TabControlLeft.Items[m_LeftTabIndex] as FrameworkElement)?.Visibility == Visibility.Visible)
                {
                    TabControlLeft.SelectedIndex = m_LeftTabIndex;
                }
                else
                {
                    for (Int32 i = 0; i < TabControlLeft.Items.Count; i++)
                    {
                        if ((TabControlLeft.Items[i] as FrameworkElement)?.Visibility == Visibility.Visible)
                        {
                            if (TabControlLeft.SelectedIndex == -1)
                            {
                                m_LeftTabIndex = i;
                                TabControlLeft.SelectedIndex = i;
                            }
                            // If the right side has no saved index but its control selected its
                            // first item by default, the last right tab is chosen instead.
                            if (m_RightTabIndex == -1 && TabControlRight.SelectedIndex == 0)
                            {
                                m_RightTabIndex = TabControlRight.Items.Count - 1;
                                TabControlRight.SelectedIndex = TabControlRight.Items.Count - 1;
                            }
                            break;
                        }
                    }
                }

                // The saved right index is used only while it is in range and visible; otherwise
                // the scan runs from the end and picks the last visible right tab.
                if (m_RightTabIndex >= 0 && m_RightTabIndex < TabControlRight.Items.Count && (TabControlRight.Items[m_RightTabIndex] as FrameworkElement)?.Visibility == Visibility.Visible)
                {
                    TabControlRight.SelectedIndex = m_RightTabIndex;
                }
                else
                {
                    for (Int32 i = RightTabItems.Count - 1; i >= 0; i--)
                    {
                        FrameworkElement tab = TabControlRight.Items[i] as FrameworkElement;
                        if (tab.Visibility == Visibility.Visible)
                        {
                            if (TabControlRight.SelectedIndex == -1)
                            {
                                m_RightTabIndex = i;
                                TabControlRight.SelectedIndex = i;
                            }
                            // Once a right tab is chosen with no left index yet, the left control
                            // falls back to its first tab so both sides hold a selection.
                            if (m_LeftTabIndex == -1)
                            {
                                m_LeftTabIndex = 0;
                                TabControlLeft.SelectedIndex = 0;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Intentionally empty; loading is driven by the tab Selected events instead.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Restores saved tabs only after the left, right and audio controls have each raised their
        /// first Selected event, whatever order they arrive in.
        /// </summary>
        public void OnTabControlInitialized()
        {
            if (m_IsAudiomixerTabLoaded && m_IsLeftTabLoaded && m_IsRightTabLoaded)
            {
                LoadSavedTab();
            }
        }

        #endregion //public methods

        #region event handlers

        // event handlers for buttons to open dialog boxes to configure inputs
        public List<DdrData> DdrList { get; set; }

        /// <summary>
        /// Forwards a buffer configuration request to RequestBufferConfig subscribers, if any.
        /// </summary>
        public virtual void OnRequestBufferConfig(object sender, RequestConfigArgs args)
        {
            if (RequestBufferConfig != null)
            {
                RequestBufferConfig(sender, args);
            }
        }
        /// <summary>
        /// Handles every shortcut bound in InitLowerTabPane. A "show_x_tab" name selects the tab
        /// tagged "x" on either side, ignoring case, while an audio mixer name selects the audio
        /// mixer tab.
        /// </summary>
        private void ShowTabShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName.StartsWith(@"show_") && e.ShortcutName.EndsWith(@"_tab"))
            {
                // Strips the prefix and suffix, e.g. "show_ptz_tab" becomes "ptz".
                String tabToFind = e.ShortcutName.Replace(@"show_", "").Replace(@"_tab", "");
                OnyxTabItem leftTabToSelect = LeftTabItems.Where(tb => tabToFind.Equals(tb.Tag as string, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                OnyxTabItem rightTabToSelect = RightTabItems.Where(tb => tabToFind.Equals(tb.Tag as string, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (leftTabToSelect != null)
                {
                    TabControlLeft.SelectedItem = leftTabToSelect;
                }
                if (rightTabToSelect != null)
                {
                    TabControlRight.SelectedItem = rightTabToSelect;
                }
            }

            // Any shortcut other than the two audio mixer names clears the audio control's
            // selection.
            if (@"show_external_audiomixer".Equals(e.ShortcutName, StringComparison.OrdinalIgnoreCase) ||
                @"show_internal_audiomixer".Equals(e.ShortcutName, StringComparison.OrdinalIgnoreCase))
            {
                TabControlAudio.SelectedItem = AudioMixerTabControl;
            }
            else
            {
                TabControlAudio.SelectedItem = null;
            }

            // A shortcut value of "false", ignoring case, hides the media pane; any other value,
            // or none, shows it.
            if (e != null && e.Value != null && e.Value.ToString().ToLower() == "false")
            {
                HideMediaPane?.Invoke(this, null);
            }
            else
            {
                ShowMediaPane?.Invoke(this, null);
            }

        }
        /// <summary>
        /// Copies each side tab's real selection into IsSelectedInBackground.
        /// </summary>
        protected void RefreshBackgroundStates()
        {
            foreach (OnyxLowerTabItem item in TabControlRight.Items)
            {
                item.IsSelectedInBackground = item.IsSelected;
            }
            foreach (OnyxLowerTabItem item in TabControlLeft.Items)
            {
                item.IsSelectedInBackground = item.IsSelected;
            }
        }
        /// <summary>
        /// Clears the background flag on every side tab; OnTabSelected calls it before setting the
        /// flag on the newly chosen background tab.
        /// </summary>
        protected void ClearBackgroundStates()
        {
            foreach (OnyxLowerTabItem item in TabControlRight.Items)
            {
                item.IsSelectedInBackground = false;
            }
            foreach (OnyxLowerTabItem item in TabControlLeft.Items)
            {
                item.IsSelectedInBackground = false;
            }
        }

        /// <summary>
        /// Forwards a PTZ configuration request to RequestPtzConfig subscribers, if any.
        /// </summary>
        protected void OnRequestPtzConfig(object sender, EventArgs e)
        {
            if (RequestPtzConfig != null)
            {
                RequestPtzConfig(sender, e);
            }
        }

        /// <summary>
        /// Treats a click on the header of the tab that is already selected as a request to hide
        /// the media pane. Clicks inside the content, on an unselected tab, or with no
        /// HideMediaPane subscriber only update shortcut focus, or are ignored.
        /// </summary>
        protected void OnTabClicked(object sender, MouseButtonEventArgs args)
        {
            OnyxLowerTabItem tab = sender as OnyxLowerTabItem;
            // With no HideMediaPane subscriber, or when the pointer is not over the tab, the click
            // is ignored entirely, including the shortcut focus update.
            if (tab == null || !tab.IsMouseOver || HideMediaPane == null)
            {
                return;
            }

            foreach (OnyxLowerTabItem item in AllTabItems)
            {
                item.IsShortcutFocused = (item == sender ||
                                         item == AudioMixerTabControl ||
                                         item == BuffersTabControl);
            }

            // If the pointer is over the tab's content, the click was inside the page and not on
            // its header.
            UIElement tabContent = tab.Content as UIElement;
            if ((tabContent == null) || (tabContent.IsMouseOver == true))
            {
                return;
            }

            TabControl tabControl = tab.Parent as TabControl;
            // A click that is selecting a different tab leaves the pane alone; only a repeat click
            // on the current tab hides it.
            if ((tabControl == null) || (tabControl.SelectedItem != tab))
            {
                return;
            }
            else
            {
                // Z-index 99 on the audio control means the audio mixer is in front. The audio tab
                // hides the pane only when it is in front and marks the click handled; side tabs
                // hide it only when the audio mixer is behind.
                bool showingAudiomixer = Panel.GetZIndex(TabControlAudio) == 99;
                if (tabControl == TabControlAudio)
                {
                    if (showingAudiomixer)
                    {
                        HideMediaPane(this, null);
                        args.Handled = true;
                    }
                }
                else
                {
                    if (!showingAudiomixer)
                    {
                        HideMediaPane(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// A header click on the DDR that is already current hides the media pane while the audio
        /// mixer is behind. In every case the DDR inside the tab becomes current and its tab
        /// shortcut-focused.
        /// </summary>
        protected void OnDdrTabClicked(object sender, MouseButtonEventArgs args)
        {
            ContentControl tab = sender as ContentControl;
            bool tabClicked = false;

            if (tab != null)
            {
                if (tab.Content is UIElement)
                {
                    // The click counts as a header click only when the pointer is over the tab but
                    // not over its content.
                    tabClicked = tab.IsMouseOver && !(tab.Content as UIElement).IsMouseOver;
                }
            }

            Components.UI.DDR.DDR ddr = sender.FindAllChildren<Components.UI.DDR.DDR>().FirstOrDefault();
            if (ddr != null)
            {
                // The comparison uses the current DDR from before this click, so the first click
                // on a DDR tab selects it and a second header click hides the pane.
                if ((HideMediaPane != null) && (CurrentSelectedDdr.Value == ddr) && !(Panel.GetZIndex(TabControlAudio) == 99)
                    && tabClicked)
                {
                    HideMediaPane(this, null);
                }

                if (ddr != null)
                {
                    CurrentSelectedDdr.Value = ddr;

                    foreach (OnyxLowerTabItem availableTab in AllTabItems)
                    {
                        availableTab.IsShortcutFocused = (availableTab == sender ||
                                                         availableTab == AudioMixerTabControl ||
                                                         availableTab == BuffersTabControl);
                    }
                }
            }
        }

        /// <summary>
        /// Hands a drop on a tab header to the first DDR inside that tab and reports the effect it
        /// returns; tabs without a DDR ignore the drop.
        /// </summary>
        protected void TabItem_Drop(object sender, DragEventArgs e)
        {
            Components.UI.DDR.DDR ddr = (sender as DependencyObject).FindAllChildren<Components.UI.DDR.DDR>().FirstOrDefault();
            if (ddr != null)
            {
                e.Effects = ddr.Drop(e.Data, e.AllowedEffects);
            }
        }

        protected void TabItem_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Runs for every tab Selected event. A tab's first event on each side only marks that
        /// control loaded; later events bring the chosen side to the front and give the other side
        /// a background selection.
        /// </summary>
        protected void OnTabSelected(object sender, RoutedEventArgs e)
        {
            // Guards against re-entry: selections changed below can raise this handler again, and
            // those nested calls return at once.
            if (m_IsProcessingTabSelection)
            {
                return;
            }
            m_IsProcessingTabSelection = true;

            // Stores the sender's index on its own side and returns the index to select on the
            // other side. For example, choosing left tab 2 with no right index yet records 2 and
            // selects right tab 0.
            Func<Boolean, Int32> showNewTabSelected = (on_left) =>
            {
                if (on_left)
                {
                    m_LeftTabIndex = TabControlLeft.Items.IndexOf(sender);
                    return m_RightTabIndex >= 0 ? m_RightTabIndex : 0;
                }
                else
                {
                    m_RightTabIndex = TabControlRight.Items.IndexOf(sender);
                    return m_LeftTabIndex >= 0 ? m_LeftTabIndex : 0;
                }
            };

            // Both side branches use the same first-event check, so a side's very first Selected
            // event does no focus, DDR or macro work.
            if (LeftTabItems.Contains(sender))
            {
                if (m_IsLeftTabLoaded == true)
                {
                    // Moving to a side tab sends the audio mixer behind both side controls and
                    // clears its selection.
                    ClearBackgroundStates();
                    TabControlAudio.SelectedIndex = -1;
                    Panel.SetZIndex(TabControlRight, 99);
                    Panel.SetZIndex(TabControlLeft, 99);
                    Panel.SetZIndex(TabControlAudio, 1);
                    // The other side's selected tab is shown as a background selection without
                    // shortcut focus, so only the chosen side reacts to tab shortcuts.
                    TabControlRight.SelectedIndex = showNewTabSelected(true);
                    (TabControlRight.SelectedItem as OnyxLowerTabItem).IsSelectedInBackground = true;
                    (TabControlRight.SelectedItem as OnyxLowerTabItem).IsShortcutFocused = false;

                    // A tab without a DDR clears the current DDR, so DDR actions no longer target
                    // the previous tab.
                    Components.UI.DDR.DDR ddr = sender.FindAllChildren<Components.UI.DDR.DDR>().FirstOrDefault();
                    if (ddr != null)
                    {
                        CurrentSelectedDdr.Value = ddr;
                    }
                    else
                    {
                        CurrentSelectedDdr.Value = null;
                    }
                    // Tagged tabs report their matching "show_<tag>_tab" shortcut to the macro
                    // system, so the change can be recorded like the shortcut itself.
                    if ((sender is FrameworkElement) && (!string.IsNullOrEmpty((sender as FrameworkElement).Tag as string)))
                    {
                        Shortcuts.GetShortcuts().SendShortcutToMacro(@"show_" + ((sender as FrameworkElement).Tag as string) + @"_tab");
                    }
                }
                else //startup tab loading
                {
                    // A side's first Selected event comes from startup loading: the side is marked
                    // loaded and saved tabs are restored once all three controls are ready.
                    m_IsLeftTabLoaded = true;
                    OnTabControlInitialized();
                }

            }

            if (RightTabItems.Contains(sender))
            {
                if (m_IsRightTabLoaded == true)
                {
                    ClearBackgroundStates();
                    TabControlAudio.SelectedIndex = -1;
                    Panel.SetZIndex(TabControlRight, 99);
                    Panel.SetZIndex(TabControlLeft, 99);
                    Panel.SetZIndex(TabControlAudio, 1);
                    TabControlLeft.SelectedIndex = showNewTabSelected(false);
                    (TabControlLeft.SelectedItem as OnyxLowerTabItem).IsSelectedInBackground = true;
                    (TabControlLeft.SelectedItem as OnyxLowerTabItem).IsShortcutFocused = false;

                    Components.UI.DDR.DDR ddr = sender.FindAllChildren<Components.UI.DDR.DDR>().FirstOrDefault();
                    if (ddr != null)
                    {
                        CurrentSelectedDdr.Value = ddr;
                    }
                    else
                    {
                        CurrentSelectedDdr.Value = null;
                    }
                    if ((sender is FrameworkElement) && (!string.IsNullOrEmpty((sender as FrameworkElement).Tag as string)))
                    {
                        Shortcuts.GetShortcuts().SendShortcutToMacro(@"show_" + ((sender as FrameworkElement).Tag as string) + @"_tab");
                    }
                }
                else //startup tab loading
                {
                    m_IsRightTabLoaded = true;
                    OnTabControlInitialized();
                }
            }

            // Selecting the audio mixer tab gives shortcut focus to that tab and the buffers tab
            // only.
            if (sender == AudioMixerTabControl)
            {
                ClearBackgroundStates();
                AudioMixerTabControl.IsShortcutFocused = true;

                foreach (OnyxLowerTabItem availableTab in AllTabItems)
                {
                    availableTab.IsShortcutFocused = (availableTab == sender ||
                                                     availableTab == AudioMixerTabControl ||
                                                     availableTab == BuffersTabControl);
                }
                // After startup, the audio mixer is brought above both side controls and its
                // shortcut is reported to macros.
                if (m_IsAudiomixerTabLoaded == true)
                {
                    m_IsAudiomixerTabselected = true;
                    Panel.SetZIndex(TabControlAudio, 99);
                    Panel.SetZIndex(TabControlRight, 1);
                    Panel.SetZIndex(TabControlLeft, 1);

                    Shortcuts.GetShortcuts().SendShortcutToMacro(@"show_external_audiomixer");
                }
                else //startup tab loading
                {
                    m_IsAudiomixerTabLoaded = true;
                    // On the first startup event the audio mixer is flagged selected only when its
                    // header matches GhostButtonSelectionHeader, which makes LoadSavedTab restore
                    // it in front.
                    if (GhostButtonSelectionHeader != null && GhostButtonSelectionHeader.Equals(AudioMixerTabControl.Header.ToString()))
                    {
                        m_IsAudiomixerTabselected = true;
                    }
                    OnTabControlInitialized();
                }
                // Deferred to the dispatcher so it runs after the current selection change
                // finishes: whichever layer ends up behind loses its selection.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Panel.GetZIndex(TabControlAudio) < 99)
                    {
                        TabControlAudio.SelectedIndex = -1;
                    }
                    else
                    {
                        TabControlLeft.SelectedIndex = -1;
                        TabControlRight.SelectedIndex = -1;
                    }
                }));
            }
            // Cleared only here, so every path above falls through to reset the re-entry guard.
            m_IsProcessingTabSelection = false;
        }

        /// <summary>
        /// Each selection change starts its own one-shot timer at Background priority. It fires
        /// about 100 ms later and stops after its first tick, so layout can settle before focus
        /// moves.
        /// </summary>
        protected void TabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DispatcherTimer re_layout_timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(100) };
            re_layout_timer.Tick += (tickSender, args) =>
            {
                // Only an item whose type is exactly OnyxLowerTabItem, not a subclass, gets DDR
                // list focus and triggers the session save.
                if (e.AddedItems.Count > 0 && e.AddedItems[0].GetType() == typeof(OnyxLowerTabItem))
                {
                    OnyxLowerTabItem tab = e.AddedItems[0] as OnyxLowerTabItem;
                    if (tab != null && tab.Content is Grid)
                    {
                        foreach (UIElement child in (tab.Content as Grid).Children)
                        {
                            if (((tab.Content as Grid != null) && (child.GetType() == typeof(Components.UI.DDR.DDR))))
                            {
                                (child as Components.UI.DDR.DDR)?.FocusListBox();
                            }
                        }
                    }
                    // Saves both side indices and the audio control's z-index; LoadSavedTab reads
                    // these three attributes on the next start.
                    SessionHandler.GetSessionHandler().SetAttribute("lower_tab_index_left", m_LeftTabIndex.ToString());
                    SessionHandler.GetSessionHandler().SetAttribute("lower_tab_index_right", m_RightTabIndex.ToString());
                    SessionHandler.GetSessionHandler().SetAttribute("audiomixer_tab_z_index", Panel.GetZIndex(TabControlAudio).ToString());
                    SessionHandler.GetSessionHandler().SaveSession();
                }
                (tickSender as DispatcherTimer).Stop();
            };
            re_layout_timer.Start();
        }

        #endregion

        #region SHORTCUTS

        /// <summary>
        /// Parent and prefix are stored through ShortcutsManager against this control, not in
        /// fields.
        /// </summary>
        public IShortcutProvider ParentShortcutsProvider
        {
            get { return ShortcutsManager.GetParent(this); }
            set { ShortcutsManager.SetParent(this, value); }
        }

        public String ShortcutPrefix
        {
            get { return ShortcutsManager.GetPrefix(this); }
            set { ShortcutsManager.SetPrefix(this, value); }
        }

        public IShortcutsService ShortcutsService { get; set; }

        /// <summary>
        /// This pane exposes no child shortcut providers and no commands, so both arrays are always
        /// empty.
        /// </summary>
        public IShortcutProvider[] ShortcutProviderChildren
        {
            get { return new IShortcutProvider[] { }; }
        }

        public Components.UI.Services.Interfaces.Entities.ICommand[] Commands
        {
            get { return new Components.UI.Services.Interfaces.Entities.ICommand[] { }; }
        }

        /// <summary>
        /// Both hooks are no-ops; shortcuts are bound directly in InitLowerTabPane.
        /// </summary>
        public void ShortcutsRegisterBegin()
        {
        }
        public void ShortcutsRegisterEnd()
        {
        }

        #endregion

        #region VIEWSTATE MANAGEMENT

        /// <summary>
        /// Parent and name are stored through ViewStateManager against this control; the view state
        /// hooks below are no-ops.
        /// </summary>
        public IViewStateRequester ParentViewStateRequester
        {
            get { return ViewStateManager.GetParent(this); }
            set { ViewStateManager.SetParent(this, value); }
        }

        public virtual String ViewStateElementName
        {
            get { return ViewStateManager.GetName(this); }
            set { ViewStateManager.SetName(this, value); }
        }

        /// <summary>
        /// A new empty array on every read; this pane has no view state children.
        /// </summary>
        public IViewStateRequester[] ViewStateRequesterChildren
        {
            get { return new IViewStateRequester[] { }; }
        }

        public IViewStateElement ViewState { get; set; }

        public void ViewStateInitializeBegin()
        {
        }
        public void ViewStateInitializeEnd()
        {
        }

        #endregion

        #region VIRTUALINPUT MANAGEMENT

        /// <summary>
        /// Always an empty array; this pane exposes no virtual inputs.
        /// </summary>
        public IVirtualInput[] VirtualInputs
        {
            get { return new IVirtualInput[] { }; }
        }

        #endregion

        #region event raisers

        public event EventHandler<RequestConfigArgs> RequestBufferConfig;
        public event EventHandler<EventArgs> RequestPtzConfig;
        /// <summary>
        /// Hide and show requests for the media pane, raised by tab clicks and shortcuts; several
        /// click paths do nothing while HideMediaPane has no subscribers.
        /// </summary>
        public event EventHandler HideMediaPane;
        public event EventHandler ShowMediaPane;

        #endregion

        #region Non-Public Members

        /// <summary>
        /// Set only by OpenTabWithName and read only by CheckIfTabIsSelected.
        /// </summary>
        private OnyxLowerTabItem selectedTCSTab;
        /// <summary>
        /// Last chosen index on each side, or -1 when none is known yet; saved to the session and
        /// used to give the other side its background selection.
        /// </summary>
        protected Int32 m_LeftTabIndex = -1;
        protected Int32 m_RightTabIndex = -1;
        protected Boolean m_IsProcessingTabSelection = false;
        /// <summary>
        /// Each loaded flag turns true on its control's first Selected event, and all three must be
        /// true before LoadSavedTab runs.
        /// </summary>
        protected Boolean m_IsAudiomixerTabLoaded = false;
        public Boolean m_IsAudiomixerTabselected = false;
        protected Boolean m_IsLeftTabLoaded = false;
        protected Boolean m_IsRightTabLoaded = false;

        /// <summary>
        /// Read once when the object is created, so later changes to the setting are not seen.
        /// </summary>
        protected Boolean m_automationEnabled = Access.Setting("/features/word_automation").Equals("true");

        /// <summary>
        /// Subclasses provide the three tab controls and the special tabs; the audio control's
        /// z-index of 99 or 1 decides which layer is in front.
        /// </summary>
        public abstract TabControl TabControlLeft { get; }
        public abstract TabControl TabControlRight { get; }
        public abstract TabControl TabControlAudio { get; }
        public abstract OnyxLowerTabItem AudioMixerTabControl { get; }
        public abstract OnyxLowerTabItem BuffersTabControl { get; }
        public abstract FrameBufferBin BuffersControl { get; }

        /// <summary>
        /// The audio tab's views, as tabs (viewPane): the audio mixer's surface. A PTZ
        /// configuration request with the audio tab open selects the last of them.
        /// InitLowerTabPane takes the pane's own panel, named "AudioViewPanel".
        /// </summary>
        public LowerTabViewPanel viewPanel { get; protected set; }

        #endregion
    }

    /// <summary>
    /// A lower pane's views, as tabs: the panel is its own view pane.
    /// </summary>
    public class LowerTabViewPanel : TabControl
    {
        /// <summary>
        /// Returns the panel itself, so the panel and its view pane are one control.
        /// </summary>
        public TabControl viewPane => this;
    }
}
