/*
 * Adapts the TCHDLive main window to the TCS layout and drives its shared selector-bar popup.
 * OverrideUI_TCS calls SetupTcs and rearranges the visual tree so that the main switcher area, the
 * media pane and the ME pane sit in one stack. It also wires tab clicks and visibility-change
 * handlers that hide the other panes when one becomes visible, and records the layout in session
 * attributes. Shortcut callbacks registered in SetupTcs open TheSelectorBarPopup with one of three
 * view models as the list's data context, and preselect the item given by the matching
 * delegate-flags shortcut state. The popup is closed by delay, by debounce or by toggle, and
 * _tcsPopupGen stops a delayed close from closing a newer open.
 */
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static Components.UI.Controls.ControlsHelper;
using static Framework.UI.NetUtilities;

namespace Modules.UI
{
    public partial class TCHDLive : Window, Components.UI.VideoControls.I_PreviewHandler, ITitleEditOwner,
        IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService, IExtApp, ControlsHelper.IHasSwitcherHwnd, IDisposable
    {
        /// <summary>
        /// Generation counter for opens made by ShowTCSPopup. It is incremented only when that
        /// method opens the popup, so a delayed close that captured an older value sees a mismatch
        /// and does nothing.
        /// </summary>
        private int _tcsPopupGen;

        /// <summary>
        /// Opens the LED configuration window and passes it the preview window handle from the
        /// display settings of the TCHDLive found by FindSpecificParent. Without an LED control
        /// nothing happens.
        /// </summary>
        private void OnConfigureLEDDisplays(object sender, RoutedEventArgs e)
        {
            if (m_LEDControl != null)
            {
                IntPtr prevHwnd =
                    (IntPtr)
                    this.FindSpecificParent<TCHDLive>().TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
                m_LEDControl.OpenLEDConfigWindow(prevHwnd);
            }
        }
        
        /// <summary>
        /// Event handlers here are added with +=, so a repeated call would subscribe them again.
        /// </summary>
        void OverrideUI_TCS()
        {
            // Maps each bottom tab to the name of the lower-pane tab it opens. Simple_Tab maps to
            // null, so SetCurrentTab skips opening a lower-pane tab for it and shows the main
            // switcher area instead.
            megaTabTabs.Add(Simple_Tab, null);
            megaTabTabs.Add(AudioMixer_Tab, "AudiomixerTab");
            megaTabTabs.Add(DDRs_Tab, "DDRsTab");
            megaTabTabs.Add(Buffers_Tab, "BuffersTab");

            Standard_Tab.Visibility = Visibility.Collapsed;
            SimpleBorders_grid.Visibility = Visibility.Collapsed;
            var fake_cp_tabs = ME_Pane_Expander_Button.Template.FindName("Fake_CP_Tabs",ME_Pane_Expander_Button) as UIElement;
            if (fake_cp_tabs != null)
                fake_cp_tabs.Visibility = Visibility.Collapsed;
            
            // Each element is removed from its old parent before it is added to a new one, because
            // a WPF element can have only one parent and adding a still-attached element throws.
            // Afterwards TabStack holds the main switcher area, the media pane and the ME tabs
            // grid, and Media_grid is moved inside the ME tabs grid and stretched to fill it.
            TabStack.Children.Clear();
            Media_grid.Children.Remove(MediaPane);
            Main_Switcher_Area.Children.Remove(Media_grid);
            TabStack.Children.Add(Main_Switcher_Area);
            TabStack.Children.Add(MediaPane);
            TabStack.Children.Add(MEPane_Tabs_grid);
            MEPane_Tabs_grid.Children.Add(Media_grid);
            Media_grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            Media_grid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            DDRs_Tab.Visibility = Visibility.Visible;
            Buffers_Tab.Visibility = Visibility.Visible;
            AudioMixer_Tab.Visibility = Visibility.Visible;

            // Detaching the drag handler stops the ME pane expander and collapser from resizing
            // the pane by dragging; the arrow cursors set below drop the resize look to match.
            ME_Pane_Expander_Button.DragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnGridSplitterDragDelta);
            ME_Pane_Collapser_Button.DragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnGridSplitterDragDelta);

            // Their IsVisibleChanged handlers, attached after SetupTcs, collapse both buttons
            // again whenever their visibility changes.
            MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;
            MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;

            // Clicks are caught on PreviewMouseDown so each handler decides the selection itself;
            // the DDR, Buffers and AudioMixer handlers mark the event handled.
            DDRs_Tab.PreviewMouseDown += DDRs_Tab_PreviewMouseDown;
            Buffers_Tab.PreviewMouseDown += Buffers_Tab_PreviewMouseDown_TCS;
            AudioMixer_Tab.PreviewMouseDown += AudioMixer_Tab_PreviewMouseDown_TCS;
            Simple_Tab.PreviewMouseDown += Simple_Tab_PreviewMouseDown_TCS;

            Simple_Tab.Margin = new Thickness(0);

            Main_Switcher_Area.IsVisibleChanged += Main_Switcher_Area_IsVisibleChanged_TCS;
            MediaPane.IsVisibleChanged += MediaPane_IsVisibleChanged_TCS;
            ME_Pane_Collapser_Button.IsVisibleChanged += ME_Pane_Collapser_Button_IsVisibleChanged_TCS;

            ME_Pane_Collapser_Button.Cursor = Cursors.Arrow;
            ME_Pane_Expander_Button.Cursor = Cursors.Arrow;

            // SetupTcs creates the three view models and registers the shortcut callbacks that use
            // them.
            SetupSelectorBar();
            SetupTcs();

            MEDIA_Pane_Expander_Button.IsVisibleChanged += MEDIA_Pane_Expander_Button_IsVisibleChanged_TCS;
            MEDIA_Pane_Collapser_Button.IsVisibleChanged += MEDIA_Pane_Collapser_Button_IsVisibleChanged_TCS;

            //Check if first time running
            if (string.IsNullOrEmpty(SessionHandler.m_SessionHandlerSingleton.GetAttribute("tcs_first_run")))
            {
                //TCS shouldn't have viewport bkgs (shows the Black background logo) by default set for new installs
                ZennoNiaTopBar.MenuController.SetOption(MenuOption.ViewportBkgdSwitching, false);
                // Any non-empty value makes the check above fail on later runs, so the viewport
                // background option is switched off only once and a later user choice is kept.
                SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_first_run", "0");
            }

            TheSelectorBarPopup.IsOpen = false;
        }

        /// <summary>
        /// The view models are created before the callbacks that reference their fields are
        /// registered.
        /// </summary>
        private void SetupTcs()
        {
            _tcsAudioBarViewModel = new TcsAudioBarViewModel(AudioMixer);
            _tcsMAMEBarViewModel = new TcsMAMEBarViewModel();
            _tcsJoystockDelViewModel = new TcsJoystickDelegateModel();

            // The shortcut value is passed through unchanged; ShowTCSPopup opens only for the
            // string "true".
            Shortcuts.GetShortcuts().AttachToShortcut("cs_tcs_stripe_changed", (sender, args) => 
            {
                ShowTCSPopup(args.Value);
            });

            // ShowTCSAudioPopup opens only for a boolean true.
            Shortcuts.GetShortcuts().AttachToShortcut("tcs_audio_source_selector_popup", (sender, args) => 
            {
                ShowTCSAudioPopup(args.Value);
            });

            Shortcuts.GetShortcuts().AttachToShortcut("tcs_joystick_delegate_popup", (sender, args) => 
            {
                // Joystick popup requests are ignored until
                // Switcher.bLoadedAllSwitcherPresetSpecial is set.
                if (Switcher.bLoadedAllSwitcherPresetSpecial == false) return;

                if (args.Value is bool)
                {
                    bool value = (bool)args.Value;
                    // A sender named "ComingFromUI" sets IgnoreAutoJoystickPopupClosing, so the
                    // next debounced auto-close in ShowTCSJoystickDelPopup leaves the popup open.
                    if (args.SenderName != null && args.SenderName.Equals("ComingFromUI"))
                        IgnoreAutoJoystickPopupClosing = true;
                    ShowTCSJoystickDelPopup(value);
                }
            });

            // Closes the popup after a selection only while the list's data context is a
            // TcsMAMEBarViewModel. Because the handler runs on the UI thread, the await resumes
            // there and the later IsOpen change needs no dispatch.
            TheSelectorBar.SelectorBarListView.SelectionChanged += async (o, e) =>
            {
                var selectedCount = e.AddedItems.Count;

                var sender = o as ListView;
                if (sender != null && sender.DataContext is TcsMAMEBarViewModel)
                {
                    var popup = TheSelectorBarPopup;

                    // Selections made while TheSelectorBar.IsLoading is true, or while the popup
                    // is closed, leave the popup as it is.
                    if (popup.IsOpen && !TheSelectorBar.IsLoading)
                    {
                        await Task.Delay(333);// Wait a little bit so you can see the selection on the ListView.
                        
                        popup.IsOpen = false;
                    } 
                }
            };
        }


        /// <summary>
        /// Opens the surface-delegate list when arg is the string "true"; any other value schedules
        /// a close 333 ms later. gen is captured on entry. For example, a call with "false" at gen
        /// 4 queues a close; if a "true" call within 333 ms raises the counter to 5, the queued
        /// close compares 4 with 5 and is skipped.
        /// </summary>
        protected void ShowTCSPopup(object arg)
        {
            int gen = _tcsPopupGen;
            if (TheSelectorBarPopup != null && TheSelectorBarPopup.IsOpen)
            {
                // The close is delayed and dispatched back to the UI thread, because the
                // continuation runs on a pool thread. A close queued before a later open is
                // skipped.
                Task.Delay(333).ContinueWith(t => 
                    InvokeIfNecessary(() => 
                    { if (gen == _tcsPopupGen) TheSelectorBarPopup.IsOpen = false; }));
            }

            if (TheSelectorBarPopup == null)
            {
                TheSelectorBarPopup = new Components.UI.Controls.PopupNonTopmost();
            }
            else if (TheSelectorBarPopup.IsOpen)
            {
                Task.Delay(333).ContinueWith(t => 
                    InvokeIfNecessary(() => 
                    { if (gen == _tcsPopupGen) TheSelectorBarPopup.IsOpen = false; }));
            }

            if (arg is string && (string)arg == "true")
            {
                TheSelectorBar.SelectorBarLabel = "Surface Delegates";
                _tcsMAMEBarViewModel.IsActive = true;
                _tcsAudioBarViewModel.IsActive = false;
                _tcsJoystockDelViewModel.IsActive = false;
                
                // The base-2 logarithm of the flags value gives the list index. 8 gives 3 and 1
                // gives 0, while 12 gives about 3.58, which the cast truncates to 3, the highest
                // set bit. A state that is not an Int64 clears the selection with -1.
                if (Shortcuts.GetShortcuts().GetState("tcs_delegate_flags") is Int64 shortcutVal)
                {
                    TheSelectorBar.CurrentItemIndex = (int)Math.Log(shortcutVal, 2);
                }
                else
                {
                    TheSelectorBar.CurrentItemIndex = -1;
                }

                if (TheSelectorBar.SelectorBarListView.DataContext == null || TheSelectorBar.SelectorBarListView.DataContext != _tcsMAMEBarViewModel || TheSelectorBar.SelectorBarListView.DataContext != _tcsJoystockDelViewModel)
                    TheSelectorBar.SelectorBarListView.DataContext = _tcsMAMEBarViewModel;

                TheSelectorBarPopup.Placement = PlacementMode.MousePoint;
                // The counter is raised just before opening, so any delayed close queued earlier,
                // including one queued above in this same call, sees a stale generation and the
                // popup stays open.
                _tcsPopupGen++;
                TheSelectorBarPopup.IsOpen = true;
            }
            else
            {
                // No increment happens on this path, so this close fires unless another open
                // happens within the 333 ms.
                Task.Delay(333).ContinueWith(t => 
                    InvokeIfNecessary(() => 
                    { if (gen == _tcsPopupGen) TheSelectorBarPopup.IsOpen = false; }));
            }
        }

        /// <summary>
        /// Opens the joystick delegate list at the mouse point, or closes the popup when IsOpen is
        /// false. The preselected item comes from "joystickmode_delegate_flags", read the same way
        /// as the other flags.
        /// </summary>
        protected void ShowTCSJoystickDelPopup(bool IsOpen)
        {
            if (TheSelectorBarPopup != null && !IsOpen)
            {
                TheSelectorBarPopup.IsOpen = false;
                return;
            }

            if (TheSelectorBarPopup == null)
            {
                TheSelectorBarPopup = new Components.UI.Controls.PopupNonTopmost();
            }

            TheSelectorBar.SelectorBarLabel = "Surface Delegates";
            _tcsJoystockDelViewModel.IsActive = true;
            _tcsMAMEBarViewModel.IsActive = false;
            _tcsAudioBarViewModel.IsActive = false;

            if (Shortcuts.GetShortcuts().GetState("joystickmode_delegate_flags") is Int64 shortcutVal)
            {
                TheSelectorBar.CurrentItemIndex = (int)Math.Log(shortcutVal, 2);
            }
            else
            {
                TheSelectorBar.CurrentItemIndex = -1;
            }

            if (TheSelectorBar.SelectorBarListView.DataContext == null || TheSelectorBar.SelectorBarListView.DataContext != _tcsMAMEBarViewModel || TheSelectorBar.SelectorBarListView.DataContext != _tcsAudioBarViewModel)
                TheSelectorBar.SelectorBarListView.DataContext = _tcsJoystockDelViewModel;

            TheSelectorBarPopup.Placement = PlacementMode.MousePoint;
            TheSelectorBarPopup.IsOpen = true;

            // Schedules the auto-close through JoystickDelPopupThrottle 3333 ms later. The close
            // runs only if the joystick list is still active and the UI flag is not set, and the
            // flag is cleared each time, so it spares just one close.
            JoystickDelPopupThrottle.Debounce(3333, o =>
            {
                if (_tcsJoystockDelViewModel.IsActive && !IgnoreAutoJoystickPopupClosing)
                    ShowTCSJoystickDelPopup(false);
                IgnoreAutoJoystickPopupClosing = false;
            });
        }

        /// <summary>
        /// Toggles the audio list. If the popup is open showing the audio list, it only closes. If
        /// it is open with another list, it closes and, for a true arg, reopens with the audio
        /// list. Any other arg leaves it closed.
        /// </summary>
        protected void ShowTCSAudioPopup(object arg)
        {
            if (TheSelectorBarPopup != null && TheSelectorBarPopup.IsOpen) 
            {
                TheSelectorBarPopup.IsOpen = false;
                if (TheSelectorBar.SelectorBarListView.DataContext is TcsAudioBarViewModel)
                    return;
            }

            if (TheSelectorBarPopup == null)
            {
                TheSelectorBarPopup = new Components.UI.Controls.PopupNonTopmost();
            }
            else if (TheSelectorBarPopup.IsOpen)
            {
                TheSelectorBarPopup.IsOpen = false;
                return;
            }

            if (arg is bool && (bool)arg)
            {
                TheSelectorBar.SelectorBarLabel = "Audio Delegates";
                _tcsAudioBarViewModel.IsActive = true;
                _tcsMAMEBarViewModel.IsActive = false;
                _tcsJoystockDelViewModel.IsActive = false;

                // Same index rule as for the surface flags, read from "tcs_audio_delegate_flags".
                if (Shortcuts.GetShortcuts().GetState("tcs_audio_delegate_flags") is Int64 shortcutVal)
                {
                    TheSelectorBar.CurrentItemIndex = (int)Math.Log(shortcutVal, 2);
                }
                else
                {
                    TheSelectorBar.CurrentItemIndex = -1;
                }

                if (TheSelectorBar.SelectorBarListView.DataContext == null || TheSelectorBar.SelectorBarListView.DataContext != _tcsAudioBarViewModel || TheSelectorBar.SelectorBarListView.DataContext != _tcsJoystockDelViewModel)
                    TheSelectorBar.SelectorBarListView.DataContext = _tcsAudioBarViewModel;

                TheSelectorBarPopup.Placement = PlacementMode.MousePoint;
                TheSelectorBarPopup.IsOpen = true;
            }
            else
                TheSelectorBarPopup.IsOpen = false;
        }

        /// <summary>
        /// The DDR tab goes through SetCurrentTab, and the event is marked handled so the default
        /// tab click does not change the selection.
        /// </summary>
        void DDRs_Tab_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetCurrentTab(DDRs_Tab);
            e.Handled = true;
        }

        /// <summary>
        /// IsVisibleChanged also fires when the area hides, so only a visible main area hides the
        /// ME pane.
        /// </summary>
        void Main_Switcher_Area_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Main_Switcher_Area.Visibility == Visibility.Visible)
            {
                HideMEPane();
            }
        }

        /// <summary>
        /// Second click on an open tab toggles: if the tab's lower-pane tab is already selected and
        /// the media pane is visible, it deselects the tab, collapses the media pane, stores "true"
        /// and an empty tcs_tab_selection, and returns. Otherwise it opens the lower-pane tab,
        /// selects only this tab among the megaTabTabs keys and stores its name. A non-Simple tab
        /// then shows the media pane and hides the main area; Simple_Tab does the reverse.
        /// </summary>
        void SetCurrentTab(OnyxLowerTabItem tab)
        {
            if (!tab.Name.Equals(Simple_Tab.Name))
                Simple_Tab.IsSelected = false;
            // -1 clears the selection in both tab controls so that no earlier tab stays
            // highlighted.
            MePane.ParentTabControl.SelectedIndex = -1;
            ParentTabControl_SimpleTabs.SelectedIndex = -1;

            //was MediaPane already open with this tab selected? if so - collapse it automatically.
            if (!string.IsNullOrEmpty(megaTabTabs[tab]) && LowerTabsPane.CheckIfTabIsSelected(megaTabTabs[tab]) && MediaPane.Visibility == Visibility.Visible)
            {
                tab.IsSelected = false;
                MediaPane.Visibility = Visibility.Collapsed;
                SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "true");
                SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", "");
                return;
            }
            if (!string.IsNullOrEmpty(megaTabTabs[tab]))
            {
                LowerTabsPane.OpenTabWithName(megaTabTabs[tab]);
                SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "false");
                ControlsHelper.ForEach(megaTabTabs.Keys, Tab =>
                {
                    if (Tab == tab)
                        tab.IsSelected = true;
                    else
                        Tab.IsSelected = false;
                });
                SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", tab.Name);
            }
            if (!tab.Name.Equals(Simple_Tab.Name))
            {
                // Showing the media pane also triggers MediaPane_IsVisibleChanged_TCS, which hides
                // the ME pane.
                MediaPane.Visibility = Visibility.Visible;
                Main_Switcher_Area.Visibility = Visibility.Collapsed;
                SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true");
                MediaPane.InvalidateArrange();
            }
            else
            {
                MediaPane.Visibility = Visibility.Collapsed;
                Main_Switcher_Area.Visibility = Visibility.Visible;
                SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "false");
            }
            MediaPane.InvalidateArrange();
    }

        /// <summary>
        /// When the collapser button becomes visible, both the media pane and the main switcher
        /// area collapse and the Simple tab selections are cleared, leaving only the ME tabs grid
        /// shown in the stack.
        /// </summary>
        void ME_Pane_Collapser_Button_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ME_Pane_Collapser_Button.Visibility == Visibility.Visible)
            {
                MediaPane.Visibility = Visibility.Collapsed;
                Main_Switcher_Area.Visibility = Visibility.Collapsed;
                Simple_Tab.IsSelected = false;
                ParentTabControl_SimpleTabs.SelectedIndex = -1;
            }
        }

        void AudioMixer_Tab_PreviewMouseDown_TCS(object sender, MouseButtonEventArgs e)
        {
            SetCurrentTab(AudioMixer_Tab);
            e.Handled = true;
        }

        void Buffers_Tab_PreviewMouseDown_TCS(object sender, MouseButtonEventArgs e)
        {
            SetCurrentTab(Buffers_Tab);
            e.Handled = true;
        }

        /// <summary>
        /// A media pane that becomes visible hides the ME pane and the main switcher area and
        /// records the collapsed area.
        /// </summary>
        void MediaPane_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MediaPane.Visibility == Visibility.Visible)
            {
                HideMEPane();
                Main_Switcher_Area.Visibility = Visibility.Collapsed;
                SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true");
            }
        }

        /// <summary>
        /// Keeps both media pane buttons collapsed. Setting Collapsed on an already collapsed
        /// button changes nothing and raises no further event, so this does not loop.
        /// </summary>
        void MEDIA_Pane_Collapser_Button_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
        {
            MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;
            MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;
        }

        void MEDIA_Pane_Expander_Button_IsVisibleChanged_TCS(object sender, DependencyPropertyChangedEventArgs e)
        {
            MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;
            MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Toggles the main switcher area. If it is visible, it collapses, the tab is deselected
        /// and the event is handled. If it is hidden, it is shown with the media pane collapsed,
        /// and the event is left unhandled so the tab click proceeds normally.
        /// </summary>
        void Simple_Tab_PreviewMouseDown_TCS(object sender, MouseButtonEventArgs e)
        {
            if (Main_Switcher_Area.Visibility == Visibility.Visible)
            {
                Main_Switcher_Area.Visibility = Visibility.Collapsed;
                SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true");
                SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", "");
                Simple_Tab.IsSelected = false;
                e.Handled = true;
            }
            else
            {
                MediaPane.Visibility = Visibility.Collapsed;
                Main_Switcher_Area.Visibility = Visibility.Visible;
                SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "false");
                SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "true");
                SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", Simple_Tab.Name);
            }
        }

        /// <summary>
        /// The saved value is 1-based: "1" selects index 0 and "2" selects index 1. An empty value,
        /// or one that ControlsHelper.ToInteger does not read as 1 or 2, selects index 0.
        /// </summary>
        internal void LoadSimpleTab()
        {
            //Loads SessionHandler Saved Tab
            var index = SessionHandler.GetSessionHandler().GetAttribute("simple_tab_index");
            if (!string.IsNullOrEmpty(index))
            {
                if ((ControlsHelper.ToInteger(index) > 0) && (ControlsHelper.ToInteger(index) < 3))
                {
                    ParentTabControl_SimpleTabs.SelectedIndex = Int16.Parse(index) - 1;
                }
                else
                {
                    ParentTabControl_SimpleTabs.SelectedIndex = 0;
                }
            }
            else
            {
                ParentTabControl_SimpleTabs.SelectedIndex = 0;
            }
        }

        //TCS FIX:
        //For some reason the tabs are not forwarding the "Clicked" event when the header
        //is wrapped inside a custom style, so we pass it again so we can get the numbering and saving
        private void SpoofTabShortcutII(object sender, RoutedEventArgs e)
        {
            SimpleTabHandler(sender);
        }

        //TCS FIX:
        //Similar behavior can be found at SimpleTabHandler but slightly customized for the TCS Tabs
        //because of the way they behaved differently on the Window Handler
        private void OnSelectorClickedII(object sender, RoutedEventArgs e)
        {
            // Stores a 1-based position among the visible tabs only. With the first tab hidden,
            // clicking the third item stores "2". A sender that is not visible gives IndexOf -1,
            // which stores "0".
            if (Versioning.SimpleUI && sender is TabItem)
            {
                var shortcutIndex = ParentTabControl_SimpleTabs.Items.OfType<TabItem>()
                    .Where(ti => ti.Visibility == Visibility.Visible)
                    .ToList()
                    .IndexOf((TabItem)sender) + 1;
                //save last selected Simple UI Tab
                SessionHandler.GetSessionHandler().SetAttribute("simple_tab_index", shortcutIndex.ToString());
            }
            var theSender = sender as OnyxLowerTabItem;
            // Tabs headed "SCENE" skip the layout toggle. Other tabs act only when already
            // selected or when the main area is collapsed, and only if Media_grid is not inside
            // MEPane_Tabs_grid.
            if (theSender != null && !((TabItem)sender).Header.Equals("SCENE"))
            {
                if (theSender.IsSelected || Main_Switcher_Area.Visibility == Visibility.Collapsed)
                {
                    if (!MEPane_Tabs_grid.Children.Contains(Media_grid))
                    {
                        if (theSender.IsSelected)
                        {
                            //Dis-select the tab otherwise when we bring back the main area it will refocus that tab on the click
                            //also, clearing this selection will make it so that you can still select that same tab and re-open the media
                            Dispatcher.BeginInvoke(
                                new Action(() => ParentTabControl_SimpleTabs.SelectedIndex = -1));
                        }

                        // A collapsed main switcher area is brought back with RestoreUI; otherwise
                        // HideUI runs.
                        if (Main_Switcher_Area.Visibility == Visibility.Collapsed)
                        {
                            RestoreUI();
                        }
                        else
                        {
                            HideUI();
                        }
                    }
                }
            }
        }
    }
}
