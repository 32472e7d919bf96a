/*
 * Runs a control surface's menu system. Each menu holds an ordered set of submenus, and each
 * submenu shows up to eight LCD-labelled option buttons per page. SurfaceMenu owns the menu list
 * and tracks the current and default menu. It reacts to shortcut events for button presses,
 * paging, cycling, the volume knob and the joystick, writes the current submenu's labels to the
 * LCD panel, and publishes which buttons are lit as a bitmask. Refresh requests travel upward: a
 * submenu raises one, its Menu forwards it only if that submenu is current, and SurfaceMenu
 * redraws only if that Menu is current. Wrapping past a menu's last or first submenu sends the
 * surface back to the default menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Components.UI.Config;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;

namespace Modules.UI {
    /// <summary>
    /// Owns all surface menus and connects shortcut events to them. Several members assume
    /// CurrentMenu and its CurrentSubMenu are set, which the constructor ensures by selecting the
    /// default menu before it attaches the scroll and knob handlers.
    /// </summary>
    public class SurfaceMenu {
        public enum ButtonType {
            Push,
            Toggle
        }

        /// <summary>
        /// Count acts as a "no mode" value: SelectMenu(string) starts from it and SelectMenu(Mode)
        /// refuses it. The values declared after it are still real menu modes.
        /// </summary>
        public enum Mode {
            CfgAudio,
            CfgInput,
            SelTrans,
            PtzPreset,
            Ptz,
            Count,
            Pip,
            TitlePreset,
            Osd,


        }

        public const string LcdShortcut = "lcd_panel_hlc";
        /// <summary>
        /// Page size for every submenu: the number of option buttons and LCD panels shown at once,
        /// used for paging and for converting button bits to option indices.
        /// </summary>
        public const int NumLcdOptions = 8;
        public const int NumPtzOptions = 8;

        private List<Menu> _Menus = new List<Menu>();

        private Menu _CurrentMenu;
        /// <summary>
        /// Single LCD panel device, initialised and blanked at the end of the constructor. The
        /// constructor arguments are passed to ControlSurfaceLCDPanels unchanged.
        /// </summary>
        private readonly ControlSurfaceLCDPanels _lcdPanel = new ControlSurfaceLCDPanels(1, 1, LcdShortcut);
        /// <summary>
        /// When set, this overrides the focus light so the joystick blink sequence can run. When
        /// null, the light mirrors the ptzs_set_auto_focus state.
        /// </summary>
        protected bool? _FocusLightBlink;
        protected System.Windows.Threading.DispatcherTimer _JoystickZeeModeBlinker;
        protected int _ZeeModeBlinks;

        public SurfaceMenu() {
            // When the session saves for exit, a fixed text replaces the menu labels on strip 1,
            // panel 0 and is sent to the hardware.
            SessionHandler.GetSessionHandler().SaveForExit += (sender, args) => {
                _lcdPanel.FillByStripAndPanel(1, 0, "               AV-HLC100                        Live Production Center");
                _lcdPanel.SendLCDStateForAll();
            };

            // The order of this list matters: Menus[0], the PTZ menu, becomes the default menu
            // further down.
            Menus.Add(new Menu(Mode.Ptz,
                new PtzSubMenu(0, ButtonType.Toggle, "IN 1 PTZ", "IN 2 PTZ", "IN 3 PTZ", "IN 4 PTZ", "IN 5 PTZ", "IN 6 PTZ", "IN 7 PTZ", "IN 8 PTZ")));

            Menus.Add(new Menu(Mode.PtzPreset,
                new PtzPresetSubMenu(0, ButtonType.Push)));

            Menus.Add(new Menu(Mode.Pip,
                new PipSubMenu(0, ButtonType.Toggle, "IN 1", "IN 2", "IN 3", "IN 4", "IN 5", "IN 6", "IN 7", "IN 8", "CLIP", "STIL")));

            Menus.Add(new Menu(Mode.TitlePreset,
                new TitlePresetMenu(0, ButtonType.Push, "TTL 1", "TTL 2", "TTL 3", "TTL 4", "TTL 5", "TTL 6", "TTL 7", "TTL 8", "IN 1", "IN 2", "IN 3", "IN 4", "IN 5", "IN 6", "IN 7", "IN 8", "CLIP", "STIL", "TITL")));

            Menus.Add(new Menu(Mode.SelTrans,
                new TransPresetMenu(0, ButtonType.Push, "TRNS 1", "TRNS 2", "TRNS 3", "TRNS 4", "TRNS 5", "TRNS 6", "TRNS 7", "TRNS 8")));

            Menus.Add(new AudioMenu(Mode.CfgAudio,
                new AudioMenu.ConfigMenu(0, ButtonType.Toggle),
                new AudioMenu.GainMenu(0, ButtonType.Toggle),
                new AudioMenu.MachineMenu(0, ButtonType.Toggle),
                new AudioMenu.SrcMenu(0, ButtonType.Toggle),
                new AudioMenu.ConnectionMenu(0, ButtonType.Toggle)));

            Menus.Add(new VideoMenu(Mode.CfgInput,
                new VideoMenu.ConfigMenu(0, ButtonType.Toggle),
                new VideoMenu.ColorMenu(0, ButtonType.Toggle),
                new VideoMenu.ColorAdjMenu(0, ButtonType.Toggle, "-5 {unit}", "-1 {unit}", "+1 {unit}", "+5 {unit}"),
                new VideoMenu.MachineMenu(0, ButtonType.Toggle),
                new VideoMenu.SrcMenu(0, ButtonType.Toggle),
                new VideoMenu.ConnectionMenu(0, ButtonType.Toggle)));

            Menus.Add(new OsdMenu(Mode.Osd, 
                new OsdSubMenu(0, ButtonType.Push)));


            // Any menu that wraps past its ends returns to whatever DefaultMenu is at that moment.
            // Refreshes from a menu that is not current are ignored, so a background menu never
            // overwrites the LCD.
            foreach (var menu in Menus) {
                menu.RequestExit += (sender, args) => {
                    CurrentMenu = DefaultMenu;
                };

                menu.RequestRefresh += (sender, args) => {
                    if (sender == CurrentMenu) {
                        SendToLcd();
                        RefreshOptionLights();
                    }
                };
            }

            // A button press carries a bitmask of pressed buttons on the current page. Submenus
            // with fewer than 64 options first receive every pressed option as one long bitmask.
            // Then the lowest pressed button goes to HandleOptionPressed, and a true result moves
            // to the next submenu. The base SubMenu always returns true, so plain submenus advance
            // on every press.
            Shortcuts.GetShortcuts().AttachToShortcut("surface_menu_option_flags", (sender, args) => {
                if (CurrentMenu != null && CurrentMenu.CurrentSubMenu != null && args.Value is int) {
                    if (CurrentMenu.CurrentSubMenu.Options.Count < 64) {
                        long optionFlags = CurrentMenu.CurrentSubMenu.ConvertButtonFlagsToOptionFlags((int)args.Value);
                        CurrentMenu.CurrentSubMenu.HandleOptionFlagsPressed(optionFlags);
                    }

                    int optionIndex = CurrentMenu.CurrentSubMenu.ConvertButtonFlagsToOptionIndex((int)args.Value);
                    if (CurrentMenu.CurrentSubMenu.HandleOptionPressed(optionIndex)) {
                        CurrentMenu.AdvanceToNextSubMenu();
                    }
                }
            });

            // Selecting the mode that is already current toggles back to the default menu. Mode
            // names are compared without regard to case.
            Shortcuts.GetShortcuts().AttachToShortcut("surface_menu_select_menu", (sender, args) => {
                if (string.Equals(CurrentMenu.Mode.ToString(), args.Value as string, StringComparison.OrdinalIgnoreCase)) {
                    CurrentMenu = DefaultMenu;
                } else {
                    SelectMenu(args.Value as string);
                }
            });

            // The focus light follows auto-focus changes and is set once now from the current
            // state.
            Shortcuts.GetShortcuts().AttachToStateChange("ptzs_set_auto_focus", (sender, args) => {
                SendFocusLight();
            });
            SendFocusLight();

            // Pressing the joystick button starts a blink every 80 ms; releasing it stops the
            // blink and restores the normal focus light. Stopping any earlier timer first keeps
            // repeated presses from running two timers at once.
            Shortcuts.GetShortcuts().AttachToStateChange("hlc_joystick_button_down", (sender, args) => {
                _JoystickZeeModeBlinker?.Stop();
                if (args.Value is bool && (bool)args.Value) {
                    _ZeeModeBlinks = 0;
                    _JoystickZeeModeBlinker = new System.Windows.Threading.DispatcherTimer();
                    _JoystickZeeModeBlinker.Interval = TimeSpan.FromMilliseconds(80);
                    // Ticks 1 to 6 toggle the light, and the first tick turns it on. Tick 7 clears
                    // the override, restores the auto-focus state and stops the timer. That gives
                    // six toggles in about 480 ms.
                    _JoystickZeeModeBlinker.Tick += (tsender, targs) => {
                        _ZeeModeBlinks++;
                        if (_ZeeModeBlinks > 6) {
                            _FocusLightBlink = null;
                            SendFocusLight();
                            _JoystickZeeModeBlinker.Stop();
                        } else {
                            if (!_FocusLightBlink.HasValue) {
                                _FocusLightBlink = true;
                            } else {
                                _FocusLightBlink = !_FocusLightBlink.Value;
                            }
                            SendFocusLight();
                        }
                    };
                    _JoystickZeeModeBlinker.Start();
                } else {
                    _FocusLightBlink = null;
                    SendFocusLight();
                }
            });

            Shortcuts.GetShortcuts().AttachToShortcut("surface_menu_cycle", OnCycle);
            Shortcuts.GetShortcuts().AttachToShortcut("surface_menu_volume_knob_click", OnVolumeKnobClick);

            // DefaultMenu must be set before CurrentMenu is assigned below, and before any menu
            // raises RequestExit.
            DefaultMenu = Menus[0];

            // A joystick delegate name containing "ptzs", "dsk1" or "dsk2" selects the matching
            // menu and also makes it the default, so later exits return there. The first match in
            // that order wins.
            Shortcuts.GetShortcuts().AttachToStateChange("joystick_delegate", (sender, args) => {
                if (args.Value is string delegateFunc) {
                    if (delegateFunc.Contains("ptzs")) {
                        SelectMenu(Mode.Ptz);
                        DefaultMenu = CurrentMenu;
                    } else if (delegateFunc.Contains("dsk1")) {
                        SelectMenu(Mode.Pip);
                        DefaultMenu = CurrentMenu;
                    } else if (delegateFunc.Contains("dsk2")) {
                        SelectMenu(Mode.TitlePreset);
                        DefaultMenu = CurrentMenu;
                    }
                }
            });

            CurrentMenu = DefaultMenu;

            // The panel is initialised and blanked before the first draw, so the first frame only
            // shows the default menu's labels.
            _lcdPanel.Init();
            _lcdPanel.BlankAllLCDs();
            SendToLcd();
            RefreshOptionLights();

            Shortcuts.GetShortcuts().AttachToShortcut("surface_menu_scroll", OnScroll);
            Shortcuts.GetShortcuts().AttachToShortcut("surface_menu_volume_knob", OnVolumeKnobTwist);
        }

        /// <summary>
        /// Changing menus publishes the new mode name and redraws before the old menu's ExitMenu
        /// runs. ExitMenu resets the old menu's submenu, which raises a refresh from the old menu.
        /// Because CurrentMenu has already changed, that refresh is ignored and does not overwrite
        /// the new display.
        /// </summary>
        public Menu CurrentMenu {
            get => _CurrentMenu;
            set {
                if (_CurrentMenu != value) {
                    var oldMenu = _CurrentMenu;
                    _CurrentMenu = value;
                    Shortcuts.GetShortcuts().SetState("surface_menu_select_menu", _CurrentMenu.Mode.ToString());
                    SendToLcd();
                    RefreshOptionLights();
                    oldMenu?.ExitMenu();
                    _CurrentMenu?.EnterMenu();
                }
            }
        }

        public Menu DefaultMenu { get; set; }

        public List<Menu> Menus {
            get => _Menus;
            set => _Menus = value;
        }

        /// <summary>
        /// Parses the mode name without regard to case and does nothing if it does not parse.
        /// </summary>
        public void SelectMenu(string menuModeStr) {
            Mode menuMode = Mode.Count;
            if (Enum.TryParse(menuModeStr, true, out menuMode)) {
                SelectMenu(menuMode);
            }
        }

        /// <summary>
        /// Does nothing if no menu has that mode or if the mode is Count.
        /// </summary>
        public void SelectMenu(Mode menuMode) {
            var newMenu = Menus.Where(menu => menu.Mode == menuMode).FirstOrDefault();
            if (newMenu != null && menuMode != Mode.Count) {
                CurrentMenu = newMenu;
            }
        }

        /// <summary>
        /// A non-null override string is written as one text to strip 1, panel 0. Otherwise the
        /// visible page of labels fills the panels in order. Both paths end by pushing the state to
        /// the device.
        /// </summary>
        public void SendToLcd() {
            if (CurrentMenu.CurrentSubMenu.LcdOutputOverride != null) {
                _lcdPanel.FillByStripAndPanel(1, 0, CurrentMenu.CurrentSubMenu.LcdOutputOverride);
            } else {
                _lcdPanel.FillAllPanelsFromList(CurrentMenu.CurrentSubMenu.LcdOutput);
            }
            _lcdPanel.SendLCDStateForAll();
        }

        /// <summary>
        /// Unlike SendToLcd, this does nothing when there is no current menu or submenu.
        /// </summary>
        public void RefreshOptionLights() {
            if (CurrentMenu != null && CurrentMenu.CurrentSubMenu != null) {
                CurrentMenu.CurrentSubMenu.RefreshOptionLights();
            }
        }

        /// <summary>
        /// Ordered sequence of submenus shown one at a time, with events that let SurfaceMenu
        /// redraw or leave the menu.
        /// </summary>
        public class Menu {
            private SubMenu _CurrentSubMenu;

            private List<SubMenu> _SubMenus = new List<SubMenu>();

            public event EventHandler RequestExit;

            public event EventHandler RequestRefresh;

            /// <summary>
            /// Arguments that are not SubMenu are skipped. Each submenu's refresh is passed on only
            /// while it is the current submenu, so hidden submenus cannot redraw the LCD. The first
            /// submenu becomes current.
            /// </summary>
            public Menu(Mode mode, params object[] subMenus) {
                Mode = mode;
                foreach (var subMenu in subMenus) {
                    if (subMenu is SubMenu) {
                        SubMenus.Add(subMenu as SubMenu);
                        (subMenu as SubMenu).RequestRefresh += (sender, args) => {
                            if (subMenu == CurrentSubMenu && RequestRefresh != null) {
                                RequestRefresh(this, EventArgs.Empty);
                            }
                        };
                    }
                }
                if (SubMenus.Count() > 0) {
                    CurrentSubMenu = SubMenus[0];
                }
            }

            public Mode Mode {
                get; set;
            }

            public SubMenu CurrentSubMenu {
                get => _CurrentSubMenu;
                set {
                    // Null and unchanged values are ignored. The old submenu's ExitSubMenu runs
                    // before the refresh request, so its cleanup happens before the new submenu is
                    // drawn.
                    if (_CurrentSubMenu != value && value != null) {
                        var oldSubMenu = _CurrentSubMenu;
                        _CurrentSubMenu = value;
                        oldSubMenu?.ExitSubMenu();
                        if (RequestRefresh != null) {
                            RequestRefresh(this, EventArgs.Empty);
                        }
                    }
                }
            }

            public List<SubMenu> SubMenus {
                get => _SubMenus;
                set => _SubMenus = value;
            }

            public virtual void EnterMenu() {
            }

            /// <summary>
            /// Every exit resets the menu to its first submenu, so the next visit starts there.
            /// </summary>
            public virtual void ExitMenu() {
                if (SubMenus.Count() > 0) {
                    CurrentSubMenu = SubMenus[0];
                }
            }

            /// <summary>
            /// Wraps at the end and requests exit. Example with five submenus: from index 4, the
            /// next index is 5, which is at least 5, so submenu 0 becomes current and RequestExit
            /// fires. A current submenu that is not in the list does nothing.
            /// </summary>
            public virtual void AdvanceToNextSubMenu() {
                if (CurrentSubMenu != null) {
                    int curSubMenuIndex = SubMenus.IndexOf(CurrentSubMenu);
                    if (curSubMenuIndex >= 0) {
                        curSubMenuIndex++;
                        if (curSubMenuIndex >= SubMenus.Count()) {
                            CurrentSubMenu = SubMenus[0];
                            if (RequestExit != null) {
                                RequestExit(this, EventArgs.Empty);
                            }
                        } else {
                            CurrentSubMenu = SubMenus[curSubMenuIndex];
                        }
                    }
                }
            }

            /// <summary>
            /// Mirrors AdvanceToNextSubMenu: stepping back from index 0 selects the last submenu
            /// and requests exit.
            /// </summary>
            public virtual void RetreatToPreviousSubMenu() {
                if (CurrentSubMenu != null) {
                    int curSubMenuIndex = SubMenus.IndexOf(CurrentSubMenu);
                    if (curSubMenuIndex >= 0) {
                        curSubMenuIndex--;
                        if (curSubMenuIndex < 0) {
                            CurrentSubMenu = SubMenus[SubMenus.Count() - 1];
                            if (RequestExit != null) {
                                RequestExit(this, EventArgs.Empty);
                            }
                        } else {
                            CurrentSubMenu = SubMenus[curSubMenuIndex];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Base page of options with default handlers that subclasses override. Option bitmasks use
        /// bit n for option n, and button bitmasks use bit i for the i-th button on the visible
        /// page.
        /// </summary>
        public class SubMenu {
            private int _SelectedIndexFlags;

            private int _DisplayOffset;

            private List<Option> _Options = new List<Option>();

            protected Dictionary<string, string> _emptyReplacementTable = new Dictionary<string, string>();

            /// <summary>
            /// Non-string arguments are skipped, but the position counter still advances.
            /// Option.Index is therefore the position in the argument list, not in Options.
            /// </summary>
            public SubMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options) {
                for (int i = 0; i < options.Count(); i++) {
                    if (options[i] is string) {
                        Options.Add(new Option(i, (string)options[i]));
                    }
                }

                ButtonType = buttonType;
                SelectedIndexFlags = selectedIndexFlags;
                DisplayOffset = 0;
            }

            /// <summary>
            /// The accessors discard handlers, so a subclass that does not override this event can
            /// never ask its menu to redraw.
            /// </summary>
            public virtual event EventHandler RequestRefresh {
                add {
                }
                remove {
                }
            }

            public int SelectedIndexFlags {
                get => _SelectedIndexFlags;
                set {
                    if (_SelectedIndexFlags != value) {
                        _SelectedIndexFlags = value;
                    }
                }
            }

            /// <summary>
            /// A negative offset jumps to the start of the last page, so paging back from the first
            /// page wraps. Example with 19 options: 19 % 8 = 3, so the offset becomes 16. An offset
            /// at or past the option count, or still negative, becomes 0. Example: 16 + 8 = 24 and
            /// 24 ≥ 19, so the offset wraps to 0.
            /// </summary>
            public int DisplayOffset {
                get => _DisplayOffset;
                set {
                    if (_DisplayOffset != value) {
                        if (value < 0) {
                            int div = Options.Count() % NumLcdOptions;
                            if (div == 0) {
                                div = NumLcdOptions;
                            }
                            _DisplayOffset = Options.Count() - div;
                        } else {
                            _DisplayOffset = value;
                        }
                        if (_DisplayOffset >= Options.Count() || _DisplayOffset < 0) {
                            _DisplayOffset = 0;
                        }
                    }
                }
            }

            public List<Option> Options {
                get => _Options;
                set => _Options = value;
            }

            public ButtonType ButtonType { get; set; }

            /// <summary>
            /// Builds the visible page: up to eight display names from DisplayOffset, with each key
            /// of the replacement table substituted, for example a "{unit}" token. The base table
            /// is empty, so names pass through unchanged.
            /// </summary>
            public List<string> LcdOutput {
                get {
                    List<string> output = new List<string>();
                    int index = DisplayOffset;
                    for (int i = 0; i < NumLcdOptions; i++) {
                        index = DisplayOffset + i;
                        if (index >= Options.Count()) {
                            break;
                        }
                        string displayName = Options[index].DisplayName;
                        var replacementTable = GetReplacementTable();
                        foreach (string key in replacementTable.Keys) {
                            displayName = displayName.Replace(key, replacementTable[key]);
                        }
                        output.Add(displayName);
                    }
                    return output;
                }
            }

            /// <summary>
            /// A subclass returns a non-null text here to replace the option labels on the LCD.
            /// </summary>
            public virtual string LcdOutputOverride { get => null; }

            /// <summary>
            /// Each scroll step moves one whole page. The DisplayOffset setter handles wrapping at
            /// both ends.
            /// </summary>
            public virtual bool HandleScroll(int scrollValue) {
                DisplayOffset += (scrollValue * NumLcdOptions);
                return true;
            }

            /// <summary>
            /// Returning false from these handlers means the input was not used, so SurfaceMenu
            /// applies its fallback: master volume for the knob and submenu stepping for cycle.
            /// </summary>
            public virtual bool HandleVolumeKnobTwist(double scrollValue) {
                return false;
            }

            public virtual bool HandleCycle(int cycleValue) {
                return false;
            }

            public virtual bool HandleVolumeKnobClick() {
                return false;
            }

            public virtual int GetSelectedOptionFlags() {
                return 0;
            }

            public virtual void HandleOptionFlagsPressed(long newOptionFlags) {
            }

            /// <summary>
            /// The true result makes the surface move to the next submenu after any press.
            /// </summary>
            public virtual bool HandleOptionPressed(int optionIndex) {
                return true;
            }

            public virtual Dictionary<string, string> GetReplacementTable() {
                return _emptyReplacementTable;
            }

            public virtual void ExitSubMenu() {
            }

            /// <summary>
            /// Maps pressed page buttons to absolute option bits. Example: DisplayOffset 8 and
            /// button flags 0b101 (buttons 0 and 2) give options 8 and 10, so the result is 2^8 +
            /// 2^10 = 1280. Buttons past the last option are ignored.
            /// </summary>
            public long ConvertButtonFlagsToOptionFlags(int buttonFlags) {
                long optionFlags = 0;

                for (int i = 0; i < NumLcdOptions; i++) {
                    int optionIndex = DisplayOffset + i;
                    if (optionIndex >= Options.Count()) {
                        break;
                    }

                    long buttonIndexFlag = (long)Math.Pow(2, i);
                    long optionIndexFlag = (long)Math.Pow(2, optionIndex);
                    if ((buttonFlags & buttonIndexFlag) == buttonIndexFlag) {
                        optionFlags += optionIndexFlag;
                    }
                }

                return optionFlags;
            }

            /// <summary>
            /// Returns the absolute index of the lowest pressed button that has an option, or -1.
            /// Example: offset 8 with flags 0b110 returns 9.
            /// </summary>
            public int ConvertButtonFlagsToOptionIndex(int buttonFlags) {
                for (int i = 0; i < NumLcdOptions; i++) {
                    int optionIndex = DisplayOffset + i;
                    if (optionIndex >= Options.Count()) {
                        break;
                    }

                    long buttonIndexFlag = (long)Math.Pow(2, i);
                    if ((buttonFlags & buttonIndexFlag) == buttonIndexFlag) {
                        return optionIndex;
                    }
                }

                return -1;
            }

            /// <summary>
            /// With exactly one option, it is pressed automatically and the handler's result is
            /// returned. With no options the result is true, otherwise false.
            /// </summary>
            public bool CheckIfEmptyMenu() {
                if (Options.Count == 1) {
                    return HandleOptionPressed(0);
                } else if (Options.Count == 0) {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The reverse of ConvertButtonFlagsToOptionFlags: it keeps the selected options that
            /// lie on the visible page and shifts them to button bits. Example: offset 8 with
            /// selected option 10 gives button bit 2, which is 4.
            /// </summary>
            public void RefreshOptionLights() {
                int buttonFlags = 0;
                int curSelectedOptionFlags = GetSelectedOptionFlags();

                for (int i = 0; i < NumLcdOptions; i++) {
                    int optionIndex = DisplayOffset + i;
                    if (optionIndex >= Options.Count()) {
                        break;
                    }

                    int buttonIndexFlag = (int)Math.Pow(2, i);
                    int optionIndexFlag = (int)Math.Pow(2, optionIndex);
                    if ((curSelectedOptionFlags & optionIndexFlag) == optionIndexFlag) {
                        buttonFlags += buttonIndexFlag;
                    }
                }

                // Publishes the button bitmask on the same shortcut name that delivers button
                // presses.
                Shortcuts.GetShortcuts().SetAndSendState("surface_menu_option_flags", buttonFlags);
            }

            /// <summary>
            /// Throws IndexOutOfRangeException for an index outside Options. Only the label
            /// changes; Id keeps its value.
            /// </summary>
            public void SetOptionDisplayName(int index, string displayname) {
                if (index >= 0 && index < Options.Count() && Options[index] != null) {
                    Options[index].DisplayName = displayname;
                } else {
                    throw new IndexOutOfRangeException("No SurfaceMenu Option at this index.");
                }
            }
        }

        /// <summary>
        /// Id defaults to the display name given at construction, so code that matches on Id still
        /// works after the label is renamed.
        /// </summary>
        public class Option {
            public Option(int index, string displayName, string id = null) {
                Index = index;
                DisplayName = displayName;
                Id = id;
                if (Id == null) {
                    Id = displayName;
                }
            }

            public int Index { get; set; }
            public string DisplayName { get; set; }
            public string Id { get; set; }
        }

        #region EventHandling

        /// <summary>
        /// The result of HandleScroll is ignored, and the LCD and lights are always redrawn after a
        /// scroll.
        /// </summary>
        protected virtual void OnScroll(object sender, ShortcutEventArgs args) {
            if (args.Value is int) {
                CurrentMenu.CurrentSubMenu.HandleScroll((int)args.Value);
                SendToLcd();
                RefreshOptionLights();
            }
        }

        /// <summary>
        /// Twists the current submenu does not use are re-raised as a delegated
        /// master_adjust_volume shortcut with the same value.
        /// </summary>
        protected virtual void OnVolumeKnobTwist(object sender, ShortcutEventArgs args) {
            if (args.Value is double && !CurrentMenu.CurrentSubMenu.HandleVolumeKnobTwist((double)args.Value)) {
                ShortcutEventArgs delegateEvent = new ShortcutEventArgs("master_adjust_volume", (double)args.Value);
                delegateEvent.Delegated = true;
                Shortcuts.GetShortcuts().TriggerShortcut(delegateEvent.ShortcutName, delegateEvent);
            }
        }

        /// <summary>
        /// If the submenu does not use the cycle input, a positive value moves to the next submenu,
        /// a negative value to the previous one, and zero does nothing.
        /// </summary>
        private void OnCycle(object sender, ShortcutEventArgs args) {
            if (!CurrentMenu.CurrentSubMenu.HandleCycle((int)args.Value)) {
                if (args.Value is int && (int)args.Value > 0) {
                    CurrentMenu.AdvanceToNextSubMenu();
                } else if (args.Value is int && (int)args.Value < 0) {
                    CurrentMenu.RetreatToPreviousSubMenu();
                }
            }
        }

        private void OnVolumeKnobClick(object sender, ShortcutEventArgs args) {
            CurrentMenu.CurrentSubMenu.HandleVolumeKnobClick();
        }

        #endregion

        /// <summary>
        /// An active blink value takes precedence. Otherwise the light copies the auto-focus state,
        /// and a state that is not a bool leaves the light as it is.
        /// </summary>
        protected void SendFocusLight() {
            if (_FocusLightBlink != null) {
                Shortcuts.GetShortcuts().SetState("hlc_focus_light", _FocusLightBlink);
            } else {
                bool? focusState = Shortcuts.GetShortcuts().GetState("ptzs_set_auto_focus") as bool?;
                if (focusState != null) {
                    Shortcuts.GetShortcuts().SetState("hlc_focus_light", focusState);
                }
            }
        }
    }

    /// <summary>
    /// Submenu that mixes title preset buttons, whose Id starts with "TTL", with source buttons
    /// after them. Its lit buttons are the selected source plus one briefly flashed preset. Every
    /// constructor option must be a string, because each one is cast when counting the title
    /// options.
    /// </summary>
    internal class TitlePresetMenu : SurfaceMenu.SubMenu {

        public enum PresetMode {
            Store,
            Recall
        }

        protected int _numberOfTitleOptions = 0;
        protected int _numberOfNonTitleOptions = 0;

        /// <summary>
        /// Overriding the no-op base event gives this submenu a real event, which Menu subscribes
        /// to, so HandleLights can trigger redraws.
        /// </summary>
        public override event EventHandler RequestRefresh;

        /// <summary>
        /// -1 means no preset button is flashing and no source is known. These values change
        /// through shortcut state handlers and through a delayed task.
        /// </summary>
        protected int _presetButtonToFlash = -1;
        protected int _sourceSelected = -1;
        protected int _titlesPresetSelected = -1;
        protected PresetMode _presetMode = PresetMode.Recall;

        public TitlePresetMenu(int selectedIndexFlags, SurfaceMenu.ButtonType buttonType, params object[] options) :
            base(selectedIndexFlags, buttonType, options) {

            // An "alt" value of "true", in any case, makes title buttons store presets; any other
            // value returns them to recall.
            Shortcuts.GetShortcuts().AttachToShortcut("cs_alt_changed", (sender, args) => {
                if (string.Equals(args.Value as string, "true", StringComparison.OrdinalIgnoreCase)) {
                    _presetMode = PresetMode.Store;
                }
                else {
                    _presetMode = PresetMode.Recall;
                }
            });

            // With the options passed in SurfaceMenu there are 8 title options and 11 others.
            _numberOfTitleOptions = options.Count(o => ((string)o).StartsWith("TTL"));
            _numberOfNonTitleOptions = options.Count() - _numberOfTitleOptions;

            // The selected source and title preset arrive as int state values and are reflected in
            // the lights at once.
            Shortcuts.GetShortcuts().AttachToStateChange("main_dsk2_select", (sender, args) => {
                _sourceSelected = (int)args.Value;
                HandleLights();
            });

            Shortcuts.GetShortcuts().AttachToStateChange("titlesbin_select", (sender, args) => {
                _titlesPresetSelected = (int)args.Value;
                HandleLights();
            });
        }

        /// <summary>
        /// Holds the option bitmask reported as selected. HandleLights sets it, and it is
        /// republished only when it changes.
        /// </summary>
        public int PipSourceFlags { get; set; }

        public override int GetSelectedOptionFlags() {
            return PipSourceFlags;
        }

        /// <summary>
        /// Title buttons recall or store the preset at their own index. They then select the last
        /// non-title source, which is 10 with 11 non-title options, and flash the button for about
        /// 75 ms. Source buttons subtract the title count, so "IN 1" at index 8 selects source 0.
        /// An out-of-range index returns false, so the menu does not advance.
        /// </summary>
        public override bool HandleOptionPressed(int optionIndex) {

            if (optionIndex >= 0 && optionIndex < Options.Count) {

                if (Options[optionIndex].Id.StartsWith("TTL")) {
                    Shortcuts.GetShortcuts().TriggerShortcut(_presetMode == PresetMode.Recall ? "titlesbin_select" 
                        : "titlesbin_save", optionIndex);

                    Shortcuts.GetShortcuts().TriggerShortcut("main_dsk2_select", _numberOfNonTitleOptions - 1);

                    _presetButtonToFlash = optionIndex;
                    HandleLights();
                    Task.Delay(75).ContinueWith(_ => {
                        _presetButtonToFlash = -1;
                        HandleLights();
                    });
                } else {
                    Shortcuts.GetShortcuts().TriggerShortcut("main_dsk2_select", optionIndex - _numberOfTitleOptions);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the lit option mask from the selected source, offset past the title buttons, plus
        /// the flashing preset. Example: source 0 and flashing preset 3 give 2^8 | 2^3 = 264. A
        /// refresh is requested only when the mask changes.
        /// </summary>
        protected void HandleLights() {

            int outputFlags = 0;
            if (_sourceSelected >= 0 && _sourceSelected < _numberOfNonTitleOptions) {
                outputFlags = (int)Math.Pow(2, (_sourceSelected + _numberOfTitleOptions));
            }

            if (_presetButtonToFlash >= 0) {
                outputFlags |= (int)Math.Pow(2, _presetButtonToFlash);
            }

            if (PipSourceFlags != outputFlags) {
                PipSourceFlags = outputFlags;
                if (RequestRefresh != null) {
                    RequestRefresh(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Sends a transition preset press to every delegated target rather than handling it locally.
    /// </summary>
    internal class TransPresetMenu : SurfaceMenu.SubMenu {
        public TransPresetMenu(int selectedIndexFlags, SurfaceMenu.ButtonType buttonType, params object[] options) :
            base(selectedIndexFlags, buttonType, options) {
        }

        /// <summary>
        /// main_delegate holds target names separated by '|'. Each target gets a delegated
        /// "&lt;name&gt;_select_index" shortcut with the 1-based option index, so option 2 sends 3.
        /// Without a string state nothing is sent and false is returned, so the menu stays on this
        /// submenu.
        /// </summary>
        public override bool HandleOptionPressed(int optionIndex) {
            var surfaceDelegate = Shortcuts.GetShortcuts().GetState("main_delegate") as string;
            if (surfaceDelegate == null) {
                return false;
            }
            var surfaceDelegates = surfaceDelegate.Split('|');

            foreach (var delegateFunc in surfaceDelegates) {
                var shortcutName = delegateFunc + "_select_index";
                ShortcutEventArgs args = new ShortcutEventArgs(shortcutName, optionIndex + 1);
                args.Delegated = true;
                Shortcuts.GetShortcuts().TriggerShortcut(shortcutName, args);
            }
            return true;
        }
    }
}
