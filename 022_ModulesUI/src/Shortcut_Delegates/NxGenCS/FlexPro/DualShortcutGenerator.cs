/*
 * Turns events from a two-row control surface into shortcut triggers and local surface state
 * changes. The constructor hooks the surface loader's analog, button and rotary events. Each
 * active handler first initialises the shared UI-change state if needed, then passes the changed
 * item to ShortcutHandler.HWHasChanged. PartialShortCutProcessing expands one mapping into a full
 * shortcut per active stripe or media bin delegate and hands each one to ShortCutProcessing, which
 * dispatches on mapping type and name. Hold-to-use buttons keep state in instance fields from the
 * beginning press call to the ending one. The static bank-to-column table must be filled by
 * SetBankToSwitcherButtonMappings before any index lookup reads it.
 */
using Components.UI.AudioMixer;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.FileBrowsers;
using Components.UI.LiveStory;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Framework.UI;
using Framework.UI.Localization;
using LocalisationHandler = Components.UI.Controls.ControlsHelper;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    /// <summary>
    /// Dual Shortcut Generator
    /// </summary>
    internal class DualShortcutGenerator : AbstractShortcutGenerator, IShortcutGenerator
    {
        #region Common

        /// <summary>
        /// Cap on the run of repeated zero speeds that TriggerJoyRockShortcut still sends for one
        /// shortcut name. Each repeat of the same zero raises the count by one, and the repeat that
        /// finds the count already at this value is dropped, as are all later ones. With 3, a zero
        /// that follows a non-zero value is sent, the next three identical zeros are also sent, and
        /// the fifth zero in a row and every one after it are skipped.
        /// </summary>
        private const int _iZEROCounterMax = 3;
        /// <summary>
        /// Should be 500ms but 333.53ms is more tolerant
        /// </summary>
        public const double ToleranceButtonDuration = 333.53;

        #endregion

        #region Private

        // ==============
        // Implementation
        // ==============
        // 1) On the first button PRESS of a layer, the keyer data is copied.
        // 2) On the second button PRESS, the keyer data is pasted and set to live.
        // 1) On the first button PRESS of a key bank, the current keyer bank is stored and devices are blanked out.
        // 2) On the second button PRESS, the keyer bank is reverted to what it was previously.
        private (string, bool) _alreadyInsideCopyKeyer;
        // ===============
        // Implementation
        // ===============
        // Special Bank requires a simple check inside the shortcut and nothing more.
        private bool? _specialBank = null;

        /// <summary>
        /// Press duration captured on the beginning call of a hold-capable button: a transition
        /// delegate, a bank, a utility delegate or a mappable utility delegate. The ending call
        /// compares it with ToleranceButtonDuration to tell a tap from a hold. Each ending call of
        /// those branches sets it back to null, so a release with no captured beginning finds no
        /// value and counts as neither a tap nor a hold.
        /// </summary>
        private double? _btnDuration = null;

        /// <summary>
        /// A special variable cos a double punch call is made in Special Bank already. Just need to capture the current bank and store it temporarily.
        /// </summary>
        private bool _preventMultipleCalls = false;

        /// <summary>
        /// Special Variablesto store the existing type of utility delegate mode
        /// </summary>
        StripeRow.UtilDelMode _tempUtilDelMode = StripeRow.UtilDelMode.none;

        /// <summary>
        /// Special Variablesto store the existing type of mappable utility delegate mode
        /// </summary>
        private MappableUtil.MapUtilDelOptions _tempMapUtilDelMode = MappableUtil.MapUtilDelOptions.None;

        /// <summary>
        /// Last T-bar value forwarded for flex_value. It starts at MaxValue, so the first real
        /// reading always differs and is sent. A reading exactly equal to the stored one is
        /// dropped. One field serves both stripe rows, so each reading is compared with whichever
        /// row sent last.
        /// </summary>
        private double _prvTBarValue = double.MaxValue;

        /// <summary>
        /// Nullable talkback latch for double punch talkback. An ending call sets it to true when
        /// the button was left blinking and to null otherwise. On the next double punch call a
        /// non-null value turns talkback off, and null turns it on.
        /// </summary>
        private bool? global_is_skype_talkback = null;


        /// <summary>
        /// Last speed sent for each joystick or rocker shortcut name. TriggerJoyRockShortcut uses
        /// it to decide whether an incoming value is a change, which is always sent, or a repeat,
        /// which is subject to the zero-run filter.
        /// </summary>
        private Dictionary<string, double> _previousJoystickPanTiltZoomSpeeds = null;

        /// <summary>
        /// Static table from bank to the ordered column ids of that bank's switcher buttons. A
        /// button's InternalIndex is a position in one of these lists. All instances share it, and
        /// it stays null until SetBankToSwitcherButtonMappings first runs.
        /// </summary>
        private static ConcurrentDictionary<NxGenCS.Bank, List<string>> _defaultSwitcherButtonMappings;

        /// <summary>
        /// Static record of keyer ids, each made from the stripe mode text and the button name,
        /// that are marked during a keyer copy. A new copy clears it and marks only its own source.
        /// Each later release marks its target, so a target is pasted to at most once per copy and
        /// the source never pastes onto itself.
        /// </summary>
        private static Dictionary<string, bool> _dictCopiedKeyers;

        /// <summary>
        /// Shortcut name and length of the current run of repeated zero speeds. An empty or null
        /// key means no run is being counted. It holds one name at a time, so a zero repeat on
        /// another name restarts the count for that name.
        /// </summary>
        private (string key, int value) _KeyZeroCounter = new(string.Empty, 0);

        /// <summary>
        /// Joystick delegate flags assembled by joystick_delegate_flags from the held keyer and
        /// layer buttons. The value survives between calls, and each call sets or clears the bits
        /// of the group it reads and clears the bits of every other group.
        /// </summary>
        private JoystickMode.JoystickRockerDelegates _incJrd = JoystickMode.JoystickRockerDelegates.None;

        /// <summary>
        /// Bank the stripe row was on when a hold-capable bank button first went down. BankNone
        /// means no bank is waiting to be restored, which is also the case when striperow was
        /// neither 1 nor 2.
        /// </summary>
        private NxGenCS.Bank _tempBank = NxGenCS.Bank.BankNone;

        #endregion

        #region Public

        /// <summary>
        /// Returns a new Dictionary on each read, but the List values inside are the same instances
        /// as in the static table, so changing a list changes the shared mapping. Reading this
        /// before the table exists throws, because ToDictionary is called on a null source.
        /// </summary>
        public Dictionary<NxGenCS.Bank, List<string>> SwitcherButtonMappings => _defaultSwitcherButtonMappings.ToDictionary(kv => kv.Key, kv => kv.Value);

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once for the type, before the first instance is built, so every generator reads,
        /// clears and adds to the same copied-keyer dictionary.
        /// </summary>
        static DualShortcutGenerator()
        {
            _dictCopiedKeyers = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Binds one surface to this generator. Every analog, button and rotary change raised by
        /// the surface's control loader from here on reaches the handlers below.
        /// </summary>
        public DualShortcutGenerator(IFlexCS iflexcs)
        {
            // Stored as FlexDual because the shortcut code reads FlexDual members such as
            // StripeRowTop, StripeRowBot and DDRMediaMode. A surface of any other IFlexCS type
            // fails here with InvalidCastException before any event is hooked.
            this.TheIflexCS = (FlexDual)iflexcs;
            _prvTBarValue = Double.MaxValue;
            // Observe analog change shortcuts.
            this.TheIflexCS.SurfaceCntrlLoader.AnyAnalogHasChanged += _nXgENcs_AnalogHasChanged;

            // Observe btn change shortcuts.
            this.TheIflexCS.SurfaceCntrlLoader.AnyButtonPressedChanged += _nXgENcs_ButtonPressedChanged1;
            this.TheIflexCS.SurfaceCntrlLoader.AnyButtonPressedChanged += _nxGenCS_ButtonPressedChanged3;
            this.TheIflexCS.SurfaceCntrlLoader.AnyButtonPressedDurationChanged += _nXgENcs_ButtonPressedDurationChanged;

            // Observe rotary change shortcuts.
            this.TheIflexCS.SurfaceCntrlLoader.AnyRotaryHasChanged += _nXgENcs_RotaryHasChanged;

            // Shortcut registry that every TriggerShortcut and GetState call below goes through.
            // It must be set before the first shortcut is processed.
            TheShortcuts = Shortcuts.GetShortcuts();

            // Starts empty, so the first speed seen for each joystick or rocker name counts as a
            // change and is always sent.
            _previousJoystickPanTiltZoomSpeeds = new Dictionary<string, double>();
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Hardware observer method that handles changes in the rotary hardware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _nXgENcs_RotaryHasChanged(object sender, EventArgs<Rotary> e)
        {
            // The shared UI-change state is set up on the first hardware event of any kind rather
            // than in the constructor. All three forwarding handlers repeat this check, so
            // whichever event fires first does the initialisation.
            if (!TheIflexCS.TheStateUIChanges.IsInitStateUIChanges)
            {
                TheIflexCS.TheStateUIChanges.InitStateUIChanges();
            }

            // Rotary items are forwarded with double as the value type. Buttons use bool and
            // analogs use int in the handlers below.
            ShortcutHandler.HWHasChanged<double>(TheIflexCS, e.ItemChanged);
        }

        /// <summary>
        /// Hardware observer method that handles changes in the button hardware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _nXgENcs_ButtonPressedDurationChanged(object sender, EventArgs<ButtonCS> e)
        {
            return;
        }

        /// <summary>
        /// Hardware observer method that handles changes in the button hardware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _nXgENcs_ButtonPressedChanged1(object sender, EventArgs<ButtonCS> e)
        {
            if (!TheIflexCS.TheStateUIChanges.IsInitStateUIChanges)
            {
                TheIflexCS.TheStateUIChanges.InitStateUIChanges();
            }

            // Buttons are forwarded with bool as the value type, after the same lazy
            // initialisation as the other handlers.
            ShortcutHandler.HWHasChanged<bool>(TheIflexCS, e.ItemChanged);
        }

        /// <summary>
        /// Hardware observer method that handles changes in the analog hardware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _nXgENcs_AnalogHasChanged(object sender, EventArgs<Analog> e)
        {
            if (!TheIflexCS.TheStateUIChanges.IsInitStateUIChanges)
            {
                TheIflexCS.TheStateUIChanges.InitStateUIChanges();
            }

            // Analog controls are forwarded with int as the value type, after the same lazy
            // initialisation.
            ShortcutHandler.HWHasChanged<int>(TheIflexCS, e.ItemChanged);
        }

        /// <summary>
        /// Additional observer of button changes; takes no action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _nxGenCS_ButtonPressedChanged3(object sender, EventArgs<ButtonCS> e)
        {
            _ = e.ItemChanged;
        }

        #endregion

        #region Shortcut Delegate Methods (IShortcutGenerator implementation)

        /// <summary>
        /// Find the shortcut that's been concerned then dicards the rest
        /// </summary>
        /// <param name="ihw"></param>
        /// <param name="config_Entry"></param>
        /// <param name="shortcut_Map"></param>
        public void PartialShortCutProcessing<T>(IHardware<T> ihw, SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, BtnProcess btnProcess = NxGenCS.BtnProcess.ProcessBeginningBtnPress) where T : struct
        {
            var ihwmode = ihw.HWMode;
            var surfaceMode = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot.SurfaceMode : ((FlexDual)TheIflexCS).StripeRowTop.SurfaceMode;
            var stripeMode = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot.StripeMode : ((FlexDual)TheIflexCS).StripeRowTop.StripeMode;
            var bankMode = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot.BankMode : ((FlexDual)TheIflexCS).StripeRowTop.BankMode;

            bool ignoreDskKey = false;
            StringBuilder shortcut = new StringBuilder();
            // Each non-empty prefix gets the mapping's suffix appended and is processed as its own
            // complete shortcut. For example, with two stripe flags set and the suffix _cut,
            // ShortCutProcessing runs once for each stripe name followed by _cut. Empty yields,
            // which the generator returns for utility-row stripes that have no suffix, are
            // skipped.
            foreach (string temp in GenerateLoopWithYield(ihw, config_Entry, shortcut_Map, ignoreDskKey))
            {
                if (!string.IsNullOrEmpty(temp))
                {
                    shortcut.Append(temp).Append(shortcut_Map.suffix_shortcut);
                    ShortCutProcessing(ihw, config_Entry, shortcut_Map, shortcut.ToString(), btnProcess);
                    // Resetting the builder lets it be reused for the next prefix. Without the
                    // reset, each shortcut would also carry every earlier prefix and suffix.
                    shortcut.Length = 0;
                }
            }
        }

        /// <summary>
        /// Yields the shortcut prefixes for every active stripe, or for every active media bin delegate on the media player.
        /// </summary>
        /// <param name="ihw"></param>
        /// <param name="config_Entry"></param>
        /// <param name="shortcut_Map"></param>
        /// <param name="ignoreDskKey"></param>
        private IEnumerable<string> GenerateLoopWithYield<T>(IHardware<T> ihw, SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, bool ignoreDskKey = false) where T : struct
        {
            var stripeMode = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot.StripeMode : ((FlexDual)TheIflexCS).StripeRowTop.StripeMode;
            DDRDelegates mediabin = TheIflexCS.TheDDrDelegate;
            // Resolves to null when the hardware sits on neither the top nor the bottom row.
            // utirow stripes then get no suffix and yield empty strings, which the caller skips.
            StripeRow stripeRow = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot : (ihw.StripeRow == StripeRow.StripeRowType.Top) ? ((FlexDual)TheIflexCS).StripeRowTop : null;

            StringBuilder shortcut = new StringBuilder();
            // Media player controls fan out over the media bin delegates selected on the surface
            // instead of over stripes. Each selected delegate yields the lower-cased Id of its
            // column from DDRColumnByDelegates.
            if (config_Entry.group.FastEquals("mediaplayer"))
            {
                foreach (DDRDelegates ddrDelegate in Enum.GetValues(typeof(DDRDelegates)))
                {
                    // Zero is skipped because it passes every mask test. A value passes only when
                    // all of its bits are set in the selection. For example, with bits 1 and 4
                    // set, the members with values 1 and 4 are yielded, and so is a member with
                    // value 5 if the enum has one.
                    if (ddrDelegate != 0 && (ddrDelegate & mediabin) == ddrDelegate)
                    {
                        shortcut.Append(TheIflexCS.DDRColumnByDelegates[ddrDelegate].Id.ToLower());
                        yield return shortcut.ToString();
                        shortcut.Length = 0;
                    }
                }
            }
            else
            {
                // Stripes are scanned in ascending enum value order, so prefixes come out in that
                // order whatever order the stripes were selected in.
                foreach (Stripe stripe in Enum.GetValues(typeof(Stripe)))
                {
                    if (stripe != 0 && (stripeMode & stripe) == stripe)
                    {
                        // Named-input mappings carry a row letter after the stripe name: the
                        // prgrow scope gets _a and the prvrow scope gets _b. Any other suffix with
                        // these scopes falls through to the branches below.
                        if (config_Entry.group_scope.FastEquals("prgrow") && shortcut_Map.suffix_shortcut.FastEquals("_row_named_input"))
                        {
                            string rowSuffix = "_a";
                            shortcut.Append(stripe.ToString()).Append(rowSuffix);
                            yield return string.IsNullOrEmpty(rowSuffix) ? string.Empty : shortcut.ToString();
                            shortcut.Length = 0;
                        }
                        else if (config_Entry.group_scope.FastEquals("prvrow") && shortcut_Map.suffix_shortcut.FastEquals("_row_named_input"))
                        {
                            string rowSuffix = "_b";
                            shortcut.Append(stripe.ToString()).Append(rowSuffix);
                            yield return string.IsNullOrEmpty(rowSuffix) ? string.Empty : shortcut.ToString();
                            shortcut.Length = 0;
                        }
                        else if (config_Entry.group_scope.FastEquals("utirow"))
                        {
                            string rowSuffix = string.Empty;
                            if (stripeRow != null)
                            {
                                // The suffix comes from this stripe's own entry in
                                // LayerModePerStripe, not from the row-wide utility delegate mode.
                                // The modes c and d give _c_row and _d_row, and key1 to key4 give
                                // _dsk1_select to _dsk4_select. Any other mode leaves the suffix
                                // empty, and that stripe yields nothing usable.
                                if (stripeRow.LayerModePerStripe[stripe] == StripeRow.UtilDelMode.c)
                                {
                                    rowSuffix = "_c_row";
                                }
                                else if (stripeRow.LayerModePerStripe[stripe] == StripeRow.UtilDelMode.d)
                                {
                                    rowSuffix = "_d_row";
                                }
                                else if (stripeRow.LayerModePerStripe[stripe] == StripeRow.UtilDelMode.key1)
                                {
                                    rowSuffix = "_dsk1_select";
                                }
                                else if (stripeRow.LayerModePerStripe[stripe] == StripeRow.UtilDelMode.key2)
                                {
                                    rowSuffix = "_dsk2_select";
                                }
                                else if (stripeRow.LayerModePerStripe[stripe] == StripeRow.UtilDelMode.key3)
                                {
                                    rowSuffix = "_dsk3_select";
                                }
                                else if (stripeRow.LayerModePerStripe[stripe] == StripeRow.UtilDelMode.key4)
                                {
                                    rowSuffix = "_dsk4_select";
                                }
                            }
                            shortcut.Append(stripe.ToString()).Append(rowSuffix);
                            yield return string.IsNullOrEmpty(rowSuffix) ? string.Empty : shortcut.ToString();
                            shortcut.Length = 0;
                        }
                        else
                        {
                            // Every other scope yields the bare stripe name, and the caller adds
                            // the mapping suffix to it.
                            shortcut.Append(stripe.ToString());
                            yield return shortcut.ToString();
                            shortcut.Length = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaying of clips now follows this logic
        /// 1. Select X Number of clips <- These are ALL VALID ADDED CLIPS TO REPLAY BUFFER IN ORDER IN WHICH THEY ARE ADDED/REMOVED AND NOT SELECTED
        /// 2. Enable Show On Access Surcace
        /// 3. Press REPLAY
        /// 4. After the clips on the access appear, disable the Show On Access
        /// </summary>
        /// <param name="shortcut_Map"></param>
        /// <param name="config_Entry"></param>
        /// <param name="btnProcess"></param>
        public void ShortCutProcessing<T>(IHardware<T> ihw, SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, string inc_shortcut = "", BtnProcess btnProcess = NxGenCS.BtnProcess.ProcessBeginningBtnPress) where T : struct
        {
            var ihwmode = ihw.HWMode;
            var surfaceMode = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot.SurfaceMode : ((FlexDual)TheIflexCS).StripeRowTop.SurfaceMode;
            var stripeMode = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot.StripeMode : ((FlexDual)TheIflexCS).StripeRowTop.StripeMode;
            // bankMode picks the list in the switcher button table for every index-to-column
            // lookup below. Hardware on the top row, or on no row at all, reads the top row's
            // bank, because only Bottom selects the bottom row.
            var bankMode = (ihw.StripeRow == StripeRow.StripeRowType.Bottom) ? ((FlexDual)TheIflexCS).StripeRowBot.BankMode : ((FlexDual)TheIflexCS).StripeRowTop.BankMode;

            // A prefix built by PartialShortCutProcessing replaces the mapping's own name; a call
            // with no prefix uses the mapping name. Some branches below test shortcut_Map.shortcut
            // and others test this resolved name, so a prefixed call can still match a branch
            // keyed on the bare mapping name.
            string shortcut = (string.IsNullOrEmpty(inc_shortcut)) ? shortcut_Map.shortcut : inc_shortcut;
            // In Plus media mode the paste, movel and mover entries do nothing at all, whatever
            // their mapping type.
            if (((FlexDual)TheIflexCS).DDRMediaMode == SurfaceModes.Plus)
            {
                if (config_Entry.name == "paste" || config_Entry.name == "movel" || config_Entry.name == "mover")
                {
                    return;
                }
            }
            // Custom mappings are matched by name or by surface state, in order, and the first
            // matching branch wins. A matching branch whose precondition fails, such as a missing
            // button, column or index, ends the call without trying the later branches.
            if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Custom)
            {
                if (shortcut_Map.shortcut == "select_mame")
                {
                    FlexDual variableFlex = TheIflexCS as FlexDual;
                    if (variableFlex != null)
                    {
                        variableFlex.SetStripe(config_Entry.InternalIndex, false);
                        return;
                    }
                }
                else if (shortcut == "follow_preview")
                {
                    FlexDual variableFlex = TheIflexCS as FlexDual;
                    if (variableFlex != null)
                    {
                        variableFlex.SetFollowPreview();
                        return;
                    }
                }
                else if (shortcut == "ddr_follow_preview")
                {
                    FlexDual variableFlex = TheIflexCS as FlexDual;
                    if (variableFlex != null)
                    {
                        // This branch acts only on the ending call. In Plus mode a double punch
                        // release while a file transfer runs closes the transfer, and any other
                        // Plus mode release does nothing. In other modes the release flips DDR
                        // follow preview, saves it to the session and applies it.
                        if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                        {
                            if (variableFlex.DDRMediaMode == SurfaceModes.Plus)
                            {
                                if (shortcut_Map.double_punch && variableFlex.TheMediaHandler.IsTransferring)
                                {
                                    MediaHandler.CloseFileTransfer(variableFlex);
                                    return;
                                }
                            }
                            else
                            {
                                variableFlex.IsDdrFollowPreview = !variableFlex.IsDdrFollowPreview;

                                // The session key includes the surface id, so each surface keeps
                                // its own follow-preview setting.
                                if (variableFlex.IsDdrFollowPreview)
                                    SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{variableFlex.SurfaceID}_ddr_follow_preview", "on", false);
                                else
                                    SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{variableFlex.SurfaceID}_ddr_follow_preview", "off", false);

                                variableFlex.ProcessDdrFollowPreview();
                                return;
                            }
                        }
                    }
                }
                else if (shortcut == "select_input")
                {
                    // A button index past the bank's mapping count selects nothing.
                    if (config_Entry.InternalIndex >= _defaultSwitcherButtonMappings[bankMode].Count)
                        return;
                    // The entry is the column id at this button's position in the current bank's
                    // list.
                    string selectId = _defaultSwitcherButtonMappings[bankMode].ElementAt(config_Entry.InternalIndex);

                    // An id with no matching column ends the branch without selecting anything.
                    Column col = ColumnList.GetColumnList().GetColumnById(selectId);

                    if (col != null)
                    {
                        FlexDual variableFlex = TheIflexCS as FlexDual;
                        if (variableFlex != null)
                        {
                            // Selection goes ahead only when the surface has a select_cam button.
                            // The surface then leaves stripe, main camera, follow preview and
                            // shuttle modes, makes the column the joystick and rocker source, and
                            // refreshes the button colours.
                            var tempHW = TheIflexCS.SurfaceCntrlLoader.GetBtnCS("select_cam", StripeRow.StripeRowType.None);
                            if (tempHW != null)
                            {
                                TheIflexCS.IsSelectInput = true;
                                TheIflexCS.TheStateUIChanges.SetSelectCamBtnBlink(true);
                                variableFlex.StripeMode = Stripe.None;
                                TheIflexCS.IsSelectCamSetToMain = false;
                                TheIflexCS.IsFollowPreview = false;
                                TheIflexCS.IsShuttle = false;
                                variableFlex.SetJoyRockSource(col);
                                TheIflexCS.BtnColourScheme.ProcessSelectSrc(true);
                                TheIflexCS.BtnColourScheme.UpdateButtonStatesFromLayer();
                                return;
                            }
                        }
                    }
                }
                // Show all clips on the Access Window

                else if (TheIflexCS.IsReplayPressed)
                {
                    // While replay is held, any custom mapping not caught by the earlier name
                    // checks picks an instant replay source by button index instead of doing its
                    // normal action. An empty source list or an index past its end ends the call
                    // without sending.
                    List<string> sourceList = TheIflexCS.GetListOfEnabledInstantReplaySources();

                    if (sourceList.Count > 0)
                    {
                        bool _isDoublePunch = shortcut_Map.double_punch;

                        // Boolean.Parse requires the mapping value to be exactly true or false in
                        // any letter case; anything else, null included, throws.
                        bool value = Boolean.Parse(shortcut_Map.shortcut_value);

                        string _cch = string.Empty;
                        if (config_Entry.InternalIndex < sourceList.Count)
                        {
                            _cch = sourceList.ElementAt(config_Entry.InternalIndex).ToLower().RemoveWhitespaceFast();

                            // The source name is lower-cased and stripped of whitespace. For
                            // example, index 1 over the sources Cam A and Cam B with value true
                            // sends name:camb|replay:true, and a double punch mapping adds
                            // |dur_factor:2.
                            string shortcut_data = $"name:{_cch}|replay:{value}" + ((_isDoublePunch) ? "|dur_factor:2" : string.Empty);
                            TheShortcuts.TriggerShortcut(shortcut, shortcut_data);
                            return;
                        }
                    }
                }
                else if (shortcut_Map.suffix_shortcut == "_show_on_switcher")
                {
                    // Requires the replay_clip_destination state to be a string. That string with
                    // _show_on_switcher appended is triggered with the event args and false as its
                    // third argument. Any other state ends the call.
                    if (TheShortcuts.GetState("replay_clip_destination") is string _data)
                    {
                        ShortcutEventArgs sea = new ShortcutEventArgs();
                        sea.ShortcutName = _data + "_show_on_switcher";
                        TheShortcuts.TriggerShortcut(sea.ShortcutName, sea, false);
                        return;
                    }
                }
                else if (TheIflexCS.IsGrabPressed)
                {
                    string stripeTypeRow = String.Empty;

                    bool flg = true;
                    // Without a mapping value, the source comes from the bank table at the button
                    // index; an index past the list end sends nothing. With a mapping value, that
                    // value is the source.
                    if (string.IsNullOrEmpty(shortcut_Map.shortcut_value))
                    {
                        if (config_Entry.InternalIndex < _defaultSwitcherButtonMappings[bankMode].Count)
                            stripeTypeRow = _defaultSwitcherButtonMappings[bankMode].ElementAt(config_Entry.InternalIndex);
                        else
                            flg = false;
                    }
                    else
                    {
                        stripeTypeRow = shortcut_Map.shortcut_value;
                    }

                    if (flg)
                    {
                        ShortcutEventArgs sea = new ShortcutEventArgs();
                        sea.ShortcutName = shortcut;
                        // The source id is rewritten before it is sent. Every V becomes me, so V2
                        // gives me2 and the text is not lower-cased. Otherwise every BFR becomes
                        // framebuffer, so BFR1 gives framebuffer1. Anything else is lower-cased,
                        // so Cam3 gives cam3.
                        sea.SetValue("sources", (stripeTypeRow.StartsWith("V")) ? stripeTypeRow.Replace("V", "me") : (stripeTypeRow.StartsWith("BFR")) ? stripeTypeRow.Replace("BFR", "framebuffer") : stripeTypeRow.ToLower());
                        TheShortcuts.TriggerShortcut(sea.ShortcutName, sea);
                        return;
                    }
                }
                else
                {
                    ButtonCS _curButton = ihw as ButtonCS;
                    // Utility-row buttons act on the row's current utility delegate mode.
                    // striperow 1 selects the bottom row and any other value selects the top row.
                    if ((_curButton != null) && (_curButton.GroupScope == "utirow"))
                    {
                        FlexDual variableFlex = TheIflexCS as FlexDual;
                        if (variableFlex != null)
                        {
                            StripeRow _stripeRow = (config_Entry.striperow == 1) ? variableFlex.StripeRowBot : variableFlex.StripeRowTop;
                            if (_stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.macro && shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Custom)
                            {
                                var _swvm = (config_Entry.striperow == 1) ? variableFlex.StripeRowBot.GetActiveSwitcherModel().First() : variableFlex.StripeRowTop.GetActiveSwitcherModel().First();
                                // The macro name is the surface name, then the first active
                                // switcher model in upper case, then the one-based button number.
                                // For example, button index 2 gives a name ending in Btn 3.
                                var stg = $"{FlexDual.GetSurFaceName()} {_swvm.Item1.ToString().ToUpper()} Btn {config_Entry.InternalIndex + 1}";

                                TriggerMacroShortcut(stg);
                                _curButton.TreatAsButton = true;

                                if (config_Entry.striperow == 1)
                                {
                                    // The keyer row colours are refreshed for the row the macro
                                    // came from. A striperow other than 1 or 2 skips the refresh
                                    // and falls through to the mode checks below, none of which
                                    // match macro mode.
                                    variableFlex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Bottom);
                                    return;

                                }
                                else if (config_Entry.striperow == 2)
                                {
                                    variableFlex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Top);
                                    return;
                                }

                            }

                            if (_stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.c ||
                                _stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.d ||
                                _stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.key1 ||
                                _stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.key2 ||
                                _stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.key3 ||
                                _stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.key4)
                            {
                                // These six modes send the column id at the button index from the
                                // current bank. An index past the list end calls
                                // AbstractFlex.DebuggerBreak and sends nothing.
                                if (config_Entry.InternalIndex < _defaultSwitcherButtonMappings[bankMode].Count)
                                {
                                    string platformIPAddressId = _defaultSwitcherButtonMappings[bankMode].ElementAt(config_Entry.InternalIndex);
                                    TriggerShortcut(shortcut, platformIPAddressId);
                                    return;
                                }
                                AbstractFlex.DebuggerBreak();
                                return;
                            }
                            else if (_stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.stripe && shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Custom)
                            {
                                // c counts program inputs, plus one, plus one more when the previz
                                // tab is shown. The button index is then shifted down by 24 minus
                                // c. For example, 8 program inputs with previz shown give c = 10
                                // and a shift of 14, so index 16 sets stripe 2.
                                int c = ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.program_input).Count;
                                c++;
                                if (Versioning.ShowPrevizTab)
                                    ++c;
                                int pass_first_c = 24 - c;

                                _stripeRow.SetStripe(config_Entry.InternalIndex - pass_first_c);
                                return;
                            }
                        }
                    }
                    else if (shortcut == "flex_value")
                    {
                        Analog analogHw = ihw as Analog;
                        if (analogHw != null)
                        {
                            FlexDual variableFlex = TheIflexCS as FlexDual;
                            if (variableFlex != null)
                            {
                                // The T-bar is ignored until every switcher preset has loaded.
                                // Until then a reading changes nothing, not even the stored last
                                // value.
                                if (Switcher.bLoadedAllSwitcherPresetSpecial)
                                {
                                    StripeRow _stripeRow = (config_Entry.striperow == 1) ? variableFlex.StripeRowBot : variableFlex.StripeRowTop;
                                    double _curValue = analogHw.GetShortCutDoubleValue();
                                    // Values are compared exactly as doubles, so any change at
                                    // all, however small, is forwarded to the row's T-bar handler.
                                    if (_prvTBarValue != _curValue)
                                    {
                                        _prvTBarValue = _curValue;
                                        _stripeRow.TbarHandler.ProcessFlexTbarValueAsync(_curValue);
                                        return;

                                    }
                                }
                            }
                        }
                    }
                    else if (shortcut == $"joystick_position_x")
                    {
                        // Both joystick axes and the rocker go through TriggerJoyRockShortcut.
                        // Only the rocker passes true, which marks its events with the external
                        // sender name.
                        TriggerJoyRockShortcut(shortcut);
                        return;
                    }
                    else if (shortcut == $"joystick_position_y")
                    {
                        TriggerJoyRockShortcut(shortcut);
                        return;
                    }
                    else if (shortcut == $"rocker_position_z")
                    {
                        TriggerJoyRockShortcut(shortcut, true);
                        return;
                    }
                    else if (shortcut == $"joystick_delegate_flags")
                    {
                        TheIflexCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out string camId, out Column col);

                        // Works only when follow preview has a selected camera id or main is
                        // selected, and only when that source already allows some joystick
                        // delegate, shown by a fourth tuple item other than None.
                        if (!string.IsNullOrEmpty(camId) || TheIflexCS.IsSelectCamSetToMain)
                        {
                            var tuple = TheIflexCS.TheJoystickMode.GetJoystickDelegateAndMode((TheIflexCS.IsSelectCamSetToMain) ? "Main" : camId);
                            if (tuple.Item4 != JoystickMode.JoystickRockerDelegates.None)
                            {
                                FlexDual variableFlex = TheIflexCS as FlexDual;
                                if (variableFlex != null)
                                {
                                    // The mapping value decides which buttons feed the flags. A
                                    // held ptz button replaces all flags with Bkgd. A value
                                    // containing a comma reads the four dsk buttons, and any other
                                    // value reads the four layer buttons.
                                    var iDelta = shortcut_Map.shortcut_value;

                                    var PTZ_HW = variableFlex.SurfaceCntrlLoader.GetBtnCS("ptz", StripeRow.StripeRowType.None);

                                    Analog joy_right_left = variableFlex.SurfaceCntrlLoader.GetAnalog("joystick_right_left", StripeRow.StripeRowType.None);

                                    Analog joy_up_down = variableFlex.SurfaceCntrlLoader.GetAnalog("joystick_top_bottom", StripeRow.StripeRowType.None);

                                    Analog joy_in_out = variableFlex.SurfaceCntrlLoader.GetAnalog("rocker_position_z", StripeRow.StripeRowType.None);

                                    if (PTZ_HW != null && PTZ_HW.IsBtnPressed)
                                    {
                                        _incJrd = JoystickMode.JoystickRockerDelegates.Bkgd;

                                    }
                                    else if (iDelta.Contains(','))
                                    {
                                        // With main selected, the dsk buttons drive Dsk1 to Dsk4;
                                        // otherwise the same buttons drive Key1 to Key4. A pressed
                                        // button sets its bit, and a released or missing button
                                        // clears it. Every bit of the other groups is then
                                        // cleared, so only one group can remain set.
                                        if (TheIflexCS.IsSelectCamSetToMain)
                                        {
                                            var dsk1key1 = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk1key1", StripeRow.StripeRowType.None);

                                            if (dsk1key1 != null && dsk1key1.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk1;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk1;

                                            var dsk2key2 = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk2key2", StripeRow.StripeRowType.None);

                                            if (dsk2key2 != null && dsk2key2.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk2;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk2;

                                            var dsk3key3 = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk3key3", StripeRow.StripeRowType.None);

                                            if (dsk3key3 != null && dsk3key3.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk3;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk3;

                                            var dsk4key4 = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk4key4", StripeRow.StripeRowType.None);

                                            if (dsk4key4 != null && dsk4key4.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk4;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk4;

                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key1;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key2;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key3;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key4;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerA;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerB;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerC;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerD;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Bkgd;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Matte;
                                        }
                                        else
                                        {
                                            var keyVar = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk1key1", StripeRow.StripeRowType.None);

                                            if (keyVar != null && keyVar.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Key1;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key1;

                                            var rVar = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk2key2", StripeRow.StripeRowType.None);

                                            if (rVar != null && rVar.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Key2;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key2;

                                            var xVar = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk3key3", StripeRow.StripeRowType.None);

                                            if (xVar != null && xVar.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Key3;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key3;

                                            var qVar = variableFlex.SurfaceCntrlLoader.GetBtnCS("dsk4key4", StripeRow.StripeRowType.None);

                                            if (qVar != null && qVar.IsBtnPressed)
                                            {
                                                _incJrd |= JoystickMode.JoystickRockerDelegates.Key4;
                                            }
                                            else
                                                _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key4;

                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk1;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk2;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk3;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk4;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerA;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerB;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerC;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerD;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Bkgd;
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Matte;
                                        }
                                    }
                                    else
                                    {
                                        // Layer buttons a to d set LayerA to LayerD by the same
                                        // rule, and every dsk, key, Bkgd and Matte bit is cleared.
                                        var layerAVAr = variableFlex.SurfaceCntrlLoader.GetBtnCS("layera", StripeRow.StripeRowType.None);

                                        if (layerAVAr != null && layerAVAr.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.LayerA;
                                        }
                                        else
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerA;

                                        var LayerB = variableFlex.SurfaceCntrlLoader.GetBtnCS("layerb", StripeRow.StripeRowType.None);

                                        if (LayerB != null && LayerB.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.LayerB;
                                        }
                                        else
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerB;

                                        var LayerC = variableFlex.SurfaceCntrlLoader.GetBtnCS("layerc", StripeRow.StripeRowType.None);

                                        if (LayerC != null && LayerC.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.LayerC;
                                        }
                                        else
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerC;

                                        var LayerD = variableFlex.SurfaceCntrlLoader.GetBtnCS("layerd", StripeRow.StripeRowType.None);

                                        if (LayerD != null && LayerD.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.LayerD;
                                        }
                                        else
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.LayerD;

                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk1;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk2;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk3;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk4;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key1;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key2;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key3;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Key4;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Bkgd;
                                        _incJrd &= ~JoystickMode.JoystickRockerDelegates.Matte;
                                    }

                                    // The new flags are applied only when the source allows each
                                    // single flag in them. If the source also allows Bkgd and the
                                    // first tuple item equals the new flags, Bkgd is chosen
                                    // instead; for example, pressing the layer that is already
                                    // selected switches to Bkgd. When SetJoystickModeDelegates
                                    // returns true, the mode becomes PosScale.
                                    if ((_incJrd.DeconstructFlagsV().All(jrd => tuple.Item4.HasFlag(jrd))))
                                    {
                                        if
                                        (
                                                _incJrd != JoystickMode.JoystickRockerDelegates.Bkgd &&
                                                tuple.Item4.HasFlag(JoystickMode.JoystickRockerDelegates.Bkgd) &&
                                                tuple.Item1 == _incJrd
                                        )
                                        {
                                            _incJrd = JoystickMode.JoystickRockerDelegates.Bkgd;
                                        }
                                        if (TheIflexCS.TheJoystickMode.SetJoystickModeDelegates(_incJrd, true))
                                        {
                                            TheIflexCS.TheJoystickMode.SetJoystickMode(JoystickMode.Mode.PosScale);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    else if (shortcut_Map.suffix_shortcut == "_ftb_auto")
                    {
                        // The paired state name is made by replacing auto with blink, so
                        // x_ftb_auto reads x_ftb_blink. If that state is true the auto shortcut
                        // fires, and if it is false the surface blinks shift instead. A missing or
                        // non-bool state does nothing.
                        var val = TheShortcuts.GetState(shortcut.Replace("auto", "blink"));
                        if (val is bool)
                        {
                            bool blink_val = (bool)val;
                            if (blink_val == true)
                            {
                                TheShortcuts.TriggerShortcut(shortcut);
                            }
                            else
                            {
                                TheIflexCS.BtnColourScheme.BlinkShift();
                            }
                        }

                        return;
                    }
                    else if (config_Entry.group == "transdelegates")
                    {
                        ButtonCS curHW = ihw as ButtonCS;
                        if (curHW != null)
                        {
                            {
                                if (TheIflexCS is FlexDual variableFlex)
                                {
                                    // Key for the copied-keyer record, made from the stripe mode
                                    // text and the button name. The running copy itself is keyed
                                    // by the first stripe delegate name and the button name.
                                    string tempId = $"{stripeMode}_{curHW.Name}";
                                    switch (btnProcess)
                                    {
                                        case BtnProcess.ProcessBeginningBtnPress:
                                            {
                                                // Copy Data
                                                _btnDuration = curHW.BtnPressedDuration;

                                                // A beginning call with a duration past the
                                                // tolerance starts a copy, unless one is already
                                                // running. The button is treated as a plain button
                                                // and the positioning and crop copy shortcut fires
                                                // for the first stripe delegate and this button.
                                                if (_btnDuration.HasValue && _btnDuration.Value > ToleranceButtonDuration)
                                                {
                                                    if (!_alreadyInsideCopyKeyer.Item2)
                                                    {
                                                        curHW.TreatAsButton = true;
                                                        // Only the first entry of DeconstructFlagsIII is
                                                        // used. With several stripes active, the copy is
                                                        // tied to one of them.
                                                        string curDel = stripeMode.DeconstructFlagsIII()[0];

                                                        _alreadyInsideCopyKeyer = new(curDel + "_" + curHW.Name, true);

                                                        string verb = "_positioning_and_crop_copy";

                                                        string mixed_shortcut = curDel + "_" + curHW.Name + verb;

                                                        TheShortcuts.TriggerShortcut(mixed_shortcut);

                                                        // Clearing before adding drops the marks of the
                                                        // previous copy, so every other keyer can be pasted
                                                        // to again. Marking the source stops its own release
                                                        // from pasting onto itself.
                                                        _dictCopiedKeyers.Clear();

                                                        _dictCopiedKeyers.Add(tempId, true);

                                                        Trace.WriteLine(mixed_shortcut);
                                                    }
                                                }
                                                else
                                                {
                                                    // A shorter beginning call cancels a running copy
                                                    // only when the stored copy key equals this button's
                                                    // key.
                                                    if (_alreadyInsideCopyKeyer.Item1.FastEquals(tempId))
                                                    {
                                                        _alreadyInsideCopyKeyer = default;
                                                    }
                                                }
                                                break;
                                            }
                                        case BtnProcess.ProcessEndingBtnPress:
                                            {
                                                // Paste Data
                                                if (!_alreadyInsideCopyKeyer.Item2 && _btnDuration.HasValue && _btnDuration.Value < ToleranceButtonDuration)
                                                {
                                                    // Unmake and make as original
                                                    ProcessTransDelegates(config_Entry, shortcut);
                                                }
                                                else
                                                {
                                                    string curDel = stripeMode.DeconstructFlagsIII()[0];

                                                    // A target not yet marked is marked first, so each
                                                    // keyer is pasted to at most once per copy. A mark
                                                    // made while no copy runs lasts until the next copy
                                                    // clears the record.
                                                    if (!_dictCopiedKeyers.TryGetValue(tempId, out var result) || !result)
                                                    {
                                                        _dictCopiedKeyers.AddOrUpdate(tempId, true);

                                                        if (_alreadyInsideCopyKeyer.Item2)
                                                        {
                                                            // While a copy runs, every dsk transition delegate
                                                            // button on both rows is switched to plain-button
                                                            // handling before the paste shortcut for this button
                                                            // fires.
                                                            IEnumerable<ButtonCS> ihw_selected_button_array =
                                                            variableFlex.
                                                            SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "transdelegates", StripeRow.StripeRowType.Top);

                                                            foreach (var ibtn in ihw_selected_button_array)
                                                            {
                                                                if (ibtn.Name.StartsWith("dsk"))
                                                                {
                                                                    if (!ibtn.TreatAsButton)
                                                                    {
                                                                        ibtn.TreatAsButton = true;
                                                                    }
                                                                }
                                                            }

                                                            foreach (var ibtn in variableFlex.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "transdelegates", StripeRow.StripeRowType.Bottom))
                                                            {
                                                                if (ibtn.Name.StartsWith("dsk") && !ibtn.TreatAsButton)
                                                                {
                                                                    ibtn.TreatAsButton = true;
                                                                }
                                                            }

                                                            string verb = "_positioning_and_crop_paste";
                                                            string full_shortcut = curDel + "_" + curHW.Name + verb;
                                                            Trace.WriteLine(full_shortcut);
                                                            TheShortcuts.TriggerShortcut(full_shortcut);
                                                        }
                                                    }

                                                    // Releasing the button that started the copy ends
                                                    // it. The dsk buttons on both rows go back to
                                                    // delegate handling, and both rows refresh their
                                                    // transition delegates.
                                                    if (_alreadyInsideCopyKeyer.Item1.FastEquals(curDel + "_" + curHW.Name))
                                                    {
                                                        _alreadyInsideCopyKeyer = default;

                                                        // Unmake and revert

                                                        foreach (var ibtn in variableFlex.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "transdelegates", StripeRow.StripeRowType.Top))
                                                        {
                                                            if (ibtn.Name.StartsWith("dsk") && ibtn.TreatAsButton)
                                                            {
                                                                ibtn.TreatAsButton = false;
                                                            }
                                                        }

                                                        foreach (var ibtn in variableFlex.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "transdelegates", StripeRow.StripeRowType.Bottom))
                                                        {
                                                            if (ibtn.Name.StartsWith("dsk") && ibtn.TreatAsButton)
                                                            {
                                                                ibtn.TreatAsButton = false;
                                                            }
                                                        }
                                                        // Updates the button states of the transition delegates after a short delay
                                                        Task.Delay(135).ContinueWith(_ =>
                                                        {
                                                            variableFlex.StripeRowTop.TheStateUIChanges.UpdateTransitionDelegates("");
                                                            variableFlex.StripeRowBot.TheStateUIChanges.UpdateTransitionDelegates("");
                                                        });

                                                    }
                                                }

                                                _btnDuration = null;

                                                break;
                                            }
                                    }


                                    // While a copy is running, the transition delegate colours are
                                    // refreshed after every beginning or ending call on these
                                    // buttons.
                                    if (_alreadyInsideCopyKeyer.Item2)
                                    {
                                        variableFlex.BtnColourScheme.UpdateTransDelegates(string.Empty);
                                    }

                                }

                            }

                        }
                    }
                    else if (config_Entry.group_scope == "ddr_delegate")
                    {
                        // Choosing a media bin delegate turns DDR follow preview off, saves off to
                        // the session, updates its button colour and selects the delegate at the
                        // button index. A null mapping value does nothing.
                        if (shortcut_Map.shortcut_value != null)
                        { 
                            ((FlexDual)TheIflexCS).IsDdrFollowPreview = false;
                            SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{TheIflexCS.SurfaceID}_ddr_follow_preview", "off", false);
                            ((DualButtonsColorScheme)this.TheIflexCS.BtnColourScheme).UpdateDdrFollowPreview(((FlexDual)TheIflexCS).IsDdrFollowPreview);

                            TheIflexCS.SetMediaBinDelegates(config_Entry.InternalIndex);

                        }
                    }
                    else if (shortcut.EndsWith("_copy_selected"))
                    {
                        TheShortcuts.TriggerShortcut(shortcut);
                        // The copy always fires. With shift held, the text before the first
                        // underscore is kept in IsMediaCut; for example, ddr1_copy_selected stores
                        // ddr1 and then fires ddr1_cache_currently_selected_clips. Without shift,
                        // IsMediaCut is cleared.
                        TheIflexCS.IsMediaCut = TheIflexCS.IsShiftPressed ? shortcut.Split('_')[0] : string.Empty;

                        if (!string.IsNullOrEmpty(TheIflexCS.IsMediaCut))
                        {
                            string? deligate = shortcut.Split("_")[0];
                            if(deligate is not null)
                            {
                                string cachecurrentlyselectedclips = deligate + "_cache_currently_selected_clips";

                                TheShortcuts.TriggerShortcut(cachecurrentlyselectedclips);
                                return;
                            }
                        }
                    }
                    else if (shortcut.EndsWith("_paste_selected"))
                    {
                        TheShortcuts.TriggerShortcut(shortcut);

                        // After a shift copy, the cut source's cached clips are removed 135 ms
                        // after the paste, on the caller's synchronization context.
                        // FromCurrentSynchronizationContext throws InvalidOperationException if
                        // the calling thread has none.
                        if (!string.IsNullOrEmpty(TheIflexCS.IsMediaCut))
                        {
                            Task.Delay(135)
                            .ContinueWith(RemoveCachedClips<T>,
                            TaskScheduler.FromCurrentSynchronizationContext());

                        }
                    }
                    else if (config_Entry.group == "mediaplayer")
                    {
                        // Autoplay shortcuts carry the hardware value. Every other media player
                        // shortcut fires without a value.
                        if (shortcut.Contains("autoplay"))
                        {
                            T value = ihw.GetShortCutValue();
                            TheShortcuts.TriggerShortcut(shortcut, value);
                        }
                        else
                        {
                            TheShortcuts.TriggerShortcut(shortcut);
                        }
                    }
                    else if (shortcut_Map.shortcut == "select_bank")
                    {
                        if (shortcut_Map.shortcut_value != null)
                        {
                            ButtonCS _bcs = ihw as ButtonCS;

                            if (_bcs != null)
                            {
                                FlexDual _flex = TheIflexCS as FlexDual;

                                if (_flex != null)
                                {
                                    // A mapping that acts on the beginning press only switches the
                                    // bank by button index and row. A mapping that handles both
                                    // press and release temporarily switches the bank and may
                                    // restore it when the button is let go.
                                    if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBeginningBtnPress)
                                    {
                                        TheIflexCS.SetBank(config_Entry.InternalIndex, config_Entry.striperow);
                                    }
                                    else if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                                    {
                                        if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                                        {
                                            // Copy Data
                                            if (!_preventMultipleCalls)
                                            {
                                                if (config_Entry.striperow == 1)
                                                {
                                                    _tempBank = _flex.StripeRowBot.BankMode;
                                                }
                                                else if (config_Entry.striperow == 2)
                                                {
                                                    _tempBank = _flex.StripeRowTop.BankMode;
                                                }

                                                _preventMultipleCalls = true;
                                                _specialBank = TheIflexCS.SetBank(config_Entry.InternalIndex, config_Entry.striperow);
                                            }

                                            _btnDuration = _bcs.BtnPressedDuration;
                                            return;
                                        }
                                        else if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                                        {
                                            // Paste Data
                                            // Revert Bank to be SpecialBank
                                            if (_tempBank != NxGenCS.Bank.BankNone)
                                            {
                                                // && binds tighter than ||, so the stored bank
                                                // returns after a hold past the tolerance or
                                                // whenever the switch returned null. For example,
                                                // holding bank 3 for 500 ms from bank 1 returns to
                                                // bank 1, while a quick tap stays on bank 3.
                                                if (_btnDuration.HasValue && _btnDuration.Value > ToleranceButtonDuration || !_specialBank.HasValue)
                                                {
                                                    if (config_Entry.striperow == 1)
                                                    {
                                                        _flex.StripeRowBot.SetBank(_tempBank, true);
                                                    }
                                                    else if (config_Entry.striperow == 2)
                                                    {
                                                        _flex.StripeRowTop.SetBank(_tempBank, true);
                                                    }

                                                }
                                            }

                                            // These resets run on every ending call, even when
                                            // nothing was stored, so each release ends the hold.
                                            // The bank, utility and mappable branches share this
                                            // guard and the duration field, so only one of these
                                            // holds is tracked at a time.
                                            _preventMultipleCalls = false;
                                            _btnDuration = null;
                                            _tempBank = NxGenCS.Bank.BankNone;
                                            return;
                                        }

                                    }


                                }
                            }
                        }
                    }
                    else if (shortcut_Map.shortcut == "utility_delegates")
                    {
                        ButtonCS _btn = ihw as ButtonCS;

                        if (_btn != null)
                        {
                            FlexDual _flex = TheIflexCS as FlexDual;

                            if (_flex != null)
                            {
                                // Enum.TryParse ignores case, so Key1 and key1 both give
                                // UtilDelMode.key1. A value that names no member skips the whole
                                // branch.
                                if (!string.IsNullOrEmpty(shortcut_Map.shortcut_value) && Enum.TryParse(shortcut_Map.shortcut_value, true, out StripeRow.UtilDelMode _utilDel))
                                {

                                    if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                                    {
                                        if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                                        {
                                            // Copy Data
                                            if (!_preventMultipleCalls)
                                            {
                                                // On the first beginning call the row's util buttons
                                                // are untoggled, its current utility delegate mode
                                                // and mappable selection are saved, and the
                                                // mapping's mode is applied. The keyer row colours
                                                // are then refreshed for that row.
                                                if (config_Entry.striperow == 1)
                                                {
                                                    // Unmake all Util Buttons to be not toggled
                                                    _flex.StripeRowBot.TheMappableUtil.UtilRow.UnToggleAllBtns();

                                                    // Grab the current delegate
                                                    _tempUtilDelMode = _flex.StripeRowBot.TheUtilDelegateMode;

                                                    // Grab the current mappable utility delegate (like OK, Remove etc.)
                                                    _tempMapUtilDelMode = _flex.StripeRowBot.TheMappableUtil.MapUtilDelSelected;

                                                    _flex.StripeRowBot.UtilDel_ButtonPressedChanged(_utilDel);

                                                    _flex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Bottom);
                                                }
                                                else if (config_Entry.striperow == 2)
                                                {
                                                    // Unmake all Util Buttons to be not toggled
                                                    _flex.StripeRowTop.TheMappableUtil.UtilRow.UnToggleAllBtns();

                                                    // Grab the current delegate
                                                    _tempUtilDelMode = _flex.StripeRowTop.TheUtilDelegateMode;

                                                    // Grab the current mappable utility delegate (like OK, Remove etc.)
                                                    _tempMapUtilDelMode = _flex.StripeRowTop.TheMappableUtil.MapUtilDelSelected;

                                                    _flex.StripeRowTop.UtilDel_ButtonPressedChanged(_utilDel);

                                                    _flex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Top);
                                                }

                                                _preventMultipleCalls = true;
                                            }

                                            _btnDuration = _btn.BtnPressedDuration;

                                            return;
                                        }
                                        else if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                                        {
                                            // Paste Data

                                            // Revert Util Delegate Action
                                            if (_btnDuration.HasValue && _btnDuration.Value > ToleranceButtonDuration)
                                            {
                                                // A release after a hold restores the saved state.
                                                // An ordinary saved mode is reapplied. A saved
                                                // mappable mode restores the mappable selection
                                                // instead. A saved none restores nothing, and a
                                                // quick tap keeps the new mode.
                                                if (_tempUtilDelMode != StripeRow.UtilDelMode.none && _tempUtilDelMode != StripeRow.UtilDelMode.mappable_util_delegates)
                                                {
                                                    if (config_Entry.striperow == 1)
                                                    {
                                                        // Unmake all Util Buttons to be not toggled
                                                        _flex.StripeRowBot.TheMappableUtil.UtilRow.UnToggleAllBtns();

                                                        _flex.StripeRowBot.UtilDel_ButtonPressedChanged(_tempUtilDelMode);
                                                        _flex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Bottom);
                                                    }
                                                    else if (config_Entry.striperow == 2)
                                                    {
                                                        // Unmake all Util Buttons to be not toggled
                                                        _flex.StripeRowTop.TheMappableUtil.UtilRow.UnToggleAllBtns();

                                                        _flex.StripeRowTop.UtilDel_ButtonPressedChanged(_tempUtilDelMode);
                                                        _flex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Top);
                                                    }
                                                }
                                                else if (_tempUtilDelMode == StripeRow.UtilDelMode.mappable_util_delegates)
                                                {
                                                    if (config_Entry.striperow == 1)
                                                    {
                                                        // Unmake all Util Buttons to be not toggled
                                                        _flex.StripeRowBot.TheMappableUtil.UtilRow.UnToggleAllBtns();
                                                        _flex.StripeRowBot.TheMappableUtil.SetMapUtilDelSelected(_tempMapUtilDelMode);

                                                        _flex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Bottom);
                                                    }
                                                    else if (config_Entry.striperow == 2)
                                                    {
                                                        // Unmake all Util Buttons to be not toggled
                                                        _flex.StripeRowTop.TheMappableUtil.UtilRow.UnToggleAllBtns();
                                                        _flex.StripeRowTop.TheMappableUtil.SetMapUtilDelSelected(_tempMapUtilDelMode);

                                                        _flex.BtnColourScheme.UpdateDskRowForStripe(StripeRow.StripeRowType.Top);
                                                    }
                                                }
                                            }

                                            // The saved utility mode is cleared here but the saved
                                            // mappable selection is not. The next first beginning
                                            // call overwrites both.
                                            _preventMultipleCalls = false;
                                            _btnDuration = null;
                                            _tempUtilDelMode = StripeRow.UtilDelMode.none;
                                            return;
                                        }

                                    }
                                }
                            }
                        }
                    }

                    else if (shortcut_Map.shortcut == "mappable_utility_delegates")
                    {
                        ButtonCS btn = ihw as ButtonCS;

                        if (btn != null)
                        {
                            FlexDual _flex = TheIflexCS as FlexDual;

                            if (_flex != null)
                            {
                                if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                                {
                                    if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                                    {
                                        // Copy Data
                                        if (!_preventMultipleCalls)
                                        {
                                            // The row is forced into mappable utility delegate
                                            // mode, and the pressed button goes to
                                            // MapUtiDel_ButtonPressedChanged with false. When that
                                            // returns true, the saved mappable selection is put
                                            // back at once. If no selection was saved, the saved
                                            // ordinary mode is reapplied as well.
                                            if (config_Entry.striperow == 1)
                                            {
                                                _flex.StripeRowBot.TheMappableUtil.UtilRow.UnToggleAllBtns();

                                                // Grab the current delegate
                                                _tempUtilDelMode = _flex.StripeRowBot.TheUtilDelegateMode;

                                                // Grab the current mappable utility delegate (like OK, Remove etc.)
                                                _tempMapUtilDelMode = _flex.StripeRowBot.TheMappableUtil.MapUtilDelSelected;

                                                _flex.StripeRowBot.TheUtilDelegateMode = StripeRow.UtilDelMode.mappable_util_delegates;
                                                if
                                                (
                                                    _flex.StripeRowBot.TheMappableUtil.MapUtiDel_ButtonPressedChanged(btn, false)
                                                )
                                                {
                                                    _flex.StripeRowBot.TheMappableUtil.UtilRow.UnToggleAllBtns();
                                                    _flex.StripeRowBot.TheMappableUtil.SetMapUtilDelSelected(_tempMapUtilDelMode);
                                                    if (_tempMapUtilDelMode == MappableUtil.MapUtilDelOptions.None)
                                                    {
                                                        _flex.StripeRowBot.UtilDel_ButtonPressedChanged(_tempUtilDelMode);
                                                        _flex.BtnColourScheme.UpdateDskRowForStripe(_flex.StripeRowBot.StripeRowNum);
                                                    }
                                                }
                                            }
                                            else if (config_Entry.striperow == 2)
                                            {
                                                _flex.StripeRowTop.TheMappableUtil.UtilRow.UnToggleAllBtns();

                                                // Grab the current delegate
                                                _tempUtilDelMode = _flex.StripeRowTop.TheUtilDelegateMode;

                                                // Grab the current mappable utility delegate (like OK, Remove etc.)
                                                _tempMapUtilDelMode = _flex.StripeRowTop.TheMappableUtil.MapUtilDelSelected;

                                                _flex.StripeRowTop.TheUtilDelegateMode = StripeRow.UtilDelMode.mappable_util_delegates;
                                                if
                                                (
                                                    _flex.StripeRowTop.TheMappableUtil.MapUtiDel_ButtonPressedChanged(btn, false)
                                                )

                                                {
                                                    _flex.StripeRowTop.TheMappableUtil.UtilRow.UnToggleAllBtns();
                                                    _flex.StripeRowTop.TheMappableUtil.SetMapUtilDelSelected(_tempMapUtilDelMode);

                                                    if (_tempMapUtilDelMode == MappableUtil.MapUtilDelOptions.None)
                                                    {
                                                        _flex.StripeRowTop.UtilDel_ButtonPressedChanged(_tempUtilDelMode);
                                                        _flex.BtnColourScheme.UpdateDskRowForStripe(_flex.StripeRowTop.StripeRowNum);
                                                    }
                                                }
                                            }
                                        }

                                        // Unlike the bank and utility branches, the guard is set
                                        // on every beginning call, inside or outside the first
                                        // one.
                                        _preventMultipleCalls = true;

                                        _btnDuration = btn.BtnPressedDuration;

                                        return;
                                    }
                                    else if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                                    {
                                        // Paste Data

                                        // Revert Util Delegate Action

                                        if (_btnDuration.HasValue && _btnDuration.Value > ToleranceButtonDuration)
                                        {

                                            // A release after a hold performs the same restore as
                                            // the true result above. Every release then clears the
                                            // guard, the duration and the saved selection.
                                            if (config_Entry.striperow == 1)
                                            {
                                                _flex.StripeRowBot.TheMappableUtil.UtilRow.UnToggleAllBtns();
                                                _flex.StripeRowBot.TheMappableUtil.SetMapUtilDelSelected(_tempMapUtilDelMode);
                                                if (_tempMapUtilDelMode == MappableUtil.MapUtilDelOptions.None)
                                                {
                                                    _flex.StripeRowBot.UtilDel_ButtonPressedChanged(_tempUtilDelMode);
                                                    _flex.BtnColourScheme.UpdateDskRowForStripe(_flex.StripeRowBot.StripeRowNum);
                                                }
                                            }
                                            else if (config_Entry.striperow == 2)
                                            {
                                                _flex.StripeRowTop.TheMappableUtil.UtilRow.UnToggleAllBtns();
                                                _flex.StripeRowTop.TheMappableUtil.SetMapUtilDelSelected(_tempMapUtilDelMode);
                                                if (_tempMapUtilDelMode == MappableUtil.MapUtilDelOptions.None)
                                                {
                                                    _flex.StripeRowTop.UtilDel_ButtonPressedChanged(_tempUtilDelMode);
                                                    _flex.BtnColourScheme.UpdateDskRowForStripe(_flex.StripeRowTop.StripeRowNum);
                                                }
                                            }
                                        }

                                        _preventMultipleCalls = false;
                                        _btnDuration = null;
                                        _tempMapUtilDelMode = MappableUtil.MapUtilDelOptions.None;
                                        return;
                                    }
                                }

                            }
                        }
                    }
                    else if (shortcut_Map.shortcut == "select_joymode")
                    {
                        if (shortcut_Map.shortcut_value != null)
                        {
                            // The mapping text picks the mode: position-scale gives PosScale,
                            // rotate gives Rot, crop gives Crap and focus gives Focus. Any other
                            // value except reset does nothing.
                            if (LocalisationHandler.FastEquals(shortcut_Map.shortcut_value, "position-scale"))
                            {
                                TheIflexCS.TheJoystickMode.SetJoystickMode(JoystickMode.Mode.PosScale);
                            }
                            else if (LocalisationHandler.FastEquals(shortcut_Map.shortcut_value, "rotate"))
                            {
                                TheIflexCS.TheJoystickMode.SetJoystickMode(JoystickMode.Mode.Rot);
                            }
                            else if (LocalisationHandler.FastEquals(shortcut_Map.shortcut_value, "crop"))
                            {
                                TheIflexCS.TheJoystickMode.SetJoystickMode(JoystickMode.Mode.Crap);
                            }
                            else if (LocalisationHandler.FastEquals(shortcut_Map.shortcut_value, "focus"))
                            {
                                TheIflexCS.TheJoystickMode.SetJoystickMode(JoystickMode.Mode.Focus);
                            }
                            else if (LocalisationHandler.FastEquals(shortcut_Map.shortcut_value, "reset"))
                            {
                                TheIflexCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out string camId, out Column col);

                                if (!string.IsNullOrEmpty(camId) || TheIflexCS.IsSelectCamSetToMain)
                                {
                                    var currentJdM = TheIflexCS.TheJoystickMode.GetJoystickDelegateAndMode((TheIflexCS.IsSelectCamSetToMain) ? "Main" : camId);

                                    // Reset re-sends the rocker shortcuts for the selected source,
                                    // main or the follow-preview column, with true as the third
                                    // argument. After each one it reapplies that source's
                                    // delegates and mode, read before the loop.
                                    foreach (var rockerShortcut in TheIflexCS.TheJoyRockerShortcutGenerator.GenerateShortcut($"rocker_position_z", (TheIflexCS.IsSelectCamSetToMain) ? "main" : col.Id, true))
                                    {
                                        if (rockerShortcut != null && !string.IsNullOrEmpty(rockerShortcut.ShortcutName))
                                        {
                                            // Treat this differently on account of the new design
                                            TheShortcuts.TriggerShortcut(rockerShortcut.ShortcutName, rockerShortcut);
                                            TheIflexCS.TheJoystickMode.ProcessJoystickMode(currentJdM.Item1, currentJdM.Item4);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    else if (shortcut_Map.shortcut == "record_toggle")
                    {
                        var val = TheShortcuts.GetState("record_toggle");
                        if (val is int)
                        {
                            // While the record state is 1 the press only blinks shift. Otherwise
                            // int.Parse requires the mapping value to be an integer, and that
                            // value is sent as the requested state.
                            int record = (int)val;
                            if (record == 1)
                            {
                                TheIflexCS.BtnColourScheme.BlinkShift();
                                return;
                            }
                        }
                        int ddr = int.Parse(shortcut_Map.shortcut_value);
                        TheShortcuts.TriggerShortcut(shortcut, ddr);
                    }
                    else if (shortcut.EndsWith("_mute"))
                    {
                        // 1 Ignore passing the muting of one audio source to all sources
                        // 2 Ensure the Mute for HEADPHONE may eventually be longer
                        InputStream inputStream = TheIflexCS.TheVuMeters.GetAudioInputStream(shortcut.Split('_').First()) as InputStream;
                        if (inputStream != null)
                        {
                            TriggerShortcut(shortcut, !inputStream.Mute);
                            return;
                        }
                        else
                        {
                            OutputStream outputStream = TheIflexCS.TheVuMeters.GetAudioInputStream(shortcut.Split('_').First()) as OutputStream;
                            if (outputStream != null)
                            {
                                TriggerShortcut(shortcut, !outputStream.Mute);
                                return;
                            }
                        }
                    }
                    else if (shortcut == "talkback")
                    {
                        ButtonCS bcs = ihw as ButtonCS;
                        if (bcs != null)
                        {
                            bool isDoublePunch = shortcut_Map.double_punch;
                            foreach (InputStream inputStream in TheIflexCS.TheVuMeters.GetTalkBackEnabledAudioInputStream())
                            {
                                // Double punch toggles on each call: an unset latch makes the
                                // button blink and turns talkback on for every talkback-enabled
                                // input, and a set latch turns both off. A normal mapping follows
                                // the button, so talkback is on only while the button is held.
                                if (isDoublePunch)
                                {
                                    if (global_is_skype_talkback != null)
                                    {
                                        bcs.ShouldBlink = false;
                                        inputStream.SkypeTalkback = false;
                                    }
                                    else
                                    {
                                        bcs.ShouldBlink = true;
                                        inputStream.SkypeTalkback = true;
                                    }
                                }
                                else
                                {
                                    bcs.ShouldBlink = false;
                                    bcs.IsToggled = bcs.IsBtnPressed;
                                    inputStream.SkypeTalkback = bcs.IsBtnPressed;
                                }
                            }

                            // The colour scheme update runs under the outgoing message lock.
                            lock (ProcessOutgoingMsgs.objLock)
                            {
                                TheIflexCS.BtnColourScheme.IsTalkBack();
                            }

                            // The latch is updated only on the ending call, from the button's
                            // blink state. With no talkback-enabled inputs the blink state is left
                            // as it was and decides the latch.
                            if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                            {
                                if (bcs.ShouldBlink)
                                {
                                    global_is_skype_talkback = true;
                                }
                                else
                                {
                                    global_is_skype_talkback = null;
                                }
                            }
                        }
                    }
                    else if (shortcut == "streaming_toggle")
                    {
                        var val = TheShortcuts.GetState("streaming_toggle");
                        if (val is int)
                        {
                            int stream_state = (int)val;
                            // Same rule as record_toggle: state 1 only blinks shift, and otherwise
                            // the mapping value must parse as an integer and is sent.
                            if (stream_state == 1)
                            {
                                TheIflexCS.BtnColourScheme.BlinkShift();
                                return;
                            }
                        }

                        var stream_val = int.Parse(shortcut_Map.shortcut_value);

                        TheShortcuts.TriggerShortcut(shortcut, stream_val);
                    }
                    else if (shortcut.FastEquals("shuttle_toggle"))
                    {
                        var shuttle_btn = TheIflexCS.SurfaceCntrlLoader.GetBtnCS("shuttle", StripeRow.StripeRowType.None);
                        if (shuttle_btn != null)
                        {
                            // The button's toggle and the shuttle flag both take the new value.
                            // Entering shuttle turns select input on and clears the stripe, main
                            // and follow preview, then refreshes button states. Leaving shuttle
                            // turns follow preview back on. Without a shuttle button nothing
                            // changes.
                            shuttle_btn.IsToggled = !TheIflexCS.IsShuttle;
                            TheIflexCS.IsShuttle = !TheIflexCS.IsShuttle;
                            if (TheIflexCS.IsShuttle)
                            {
                                TheIflexCS.IsSelectInput = true;
                                TheIflexCS.StripeMode = Stripe.None;
                                TheIflexCS.IsSelectCamSetToMain = false;
                                TheIflexCS.IsFollowPreview = false;
                                TheIflexCS.BtnColourScheme.UpdateButtonStatesFromLayer();
                            }
                            else
                            {
                                TheIflexCS.IsFollowPreview = true;
                            }
                        }
                    }
                    else
                    {
                        switch (shortcut)
                        {

                            default:
                                // Transport shortcuts starting with ddr or sound and ending in
                                // play, stop, forward or back are sent with logging off; for
                                // example, ddr1_play is not logged. Every other name fires
                                // plainly.
                                if (shortcut.StartsWith("ddr") || shortcut.StartsWith("sound"))
                                {
                                    if (shortcut.EndsWith("play") || shortcut.EndsWith("stop") || shortcut.EndsWith("forward") || shortcut.EndsWith("back"))
                                    {
                                        ShortcutEventArgs sea = new ShortcutEventArgs();
                                        sea.ShortcutName = shortcut;
                                        sea.IsLogged = false;
                                        TheShortcuts.TriggerShortcut(sea.ShortcutName, sea);
                                        return;
                                    }
                                }
                                TheShortcuts.TriggerShortcut(shortcut);
                                break;
                        }
                    }
                }
            }
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Index)
            {
                // Sends the button index, made one-based unless the mapping is zero based. For
                // example, button 0 sends 1.
                int InternalIndex = config_Entry.InternalIndex + ((shortcut_Map.index_zero_base) ? 0 : 1);
                TheShortcuts.TriggerShortcut(shortcut, InternalIndex);
            }
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Int)
            {
                if (string.IsNullOrEmpty(shortcut_Map.shortcut_value))
                {
                    T value = ihw.GetShortCutValue();
                    // Without a mapping value, the hardware value goes through its text form, so
                    // it must print as a plain integer. A value such as 0.5 makes int.Parse throw
                    // FormatException.
                    int _value = int.Parse(value.ToString());
                    TheShortcuts.TriggerShortcut(shortcut, _value);
                }
                else
                {
                    int value = int.Parse(shortcut_Map.shortcut_value);
                    TheShortcuts.TriggerShortcut(shortcut, value);
                }
            }
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Boolean)
            {
                bool value;
                // A value that is not true or false, in any letter case, sends nothing.
                if (Boolean.TryParse(shortcut_Map.shortcut_value, out value))
                {
                    TheShortcuts.TriggerShortcut(shortcut, value);
                    return;
                }
            }
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.String)
            {
                if (shortcut == "surface_menu_select_menu")
                {
                    // surface_menu_select_menu is held back while the select_input state is an
                    // empty string. A non-string or non-empty state does not block it.
                    if (TheShortcuts.GetState("select_input") is string val)
                    {
                        if (string.IsNullOrEmpty(val))
                        {
                            // Returning None Will Cause a clash
                            return;
                        }
                    }
                }
                string value = shortcut_Map.shortcut_value;
                // Use Press, Release / Type, ValueChanged / State Changed
                TheShortcuts.TriggerShortcut(shortcut, value);
            }
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Mapping)
            {
                // Sends the column id at the button index from the current bank. An index past the
                // list end calls AbstractFlex.DebuggerBreak and sends nothing.
                if (config_Entry.InternalIndex < _defaultSwitcherButtonMappings[bankMode].Count)
                {
                    string platformIPAddressId = _defaultSwitcherButtonMappings[bankMode].ElementAt(config_Entry.InternalIndex);
                    TriggerShortcut(shortcut, platformIPAddressId);
                    return;
                }
                AbstractFlex.DebuggerBreak();
            }
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Type)
            {
                IAnalogHardware analogHW = ihw as IAnalogHardware;
                if (analogHW != null)
                {
                    ShortcutEventArgs sea = new ShortcutEventArgs();
                    sea.ShortcutName = shortcut;
                    sea.SenderName = "external";
                    string camId;
                    Column col;
                    // The follow-preview column is read before any branch, but it is used only for
                    // joystick_top_bottom.
                    TheIflexCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out camId, out col);
                    if (analogHW.Name.StartsWith("joystick"))
                    {
                        if (analogHW.Name.FastEquals("joystick_top_bottom"))
                        {
                            if (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.program_input || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.preview_input)
                            {
                                // For program or preview input columns the vertical axis is
                                // mirrored, so a reading of 200 is sent as 56. Other joystick axes
                                // send the raw value.
                                sea.Value = 256 - analogHW.GetShortCutValue();

                            }
                            else
                                sea.Value = analogHW.GetShortCutValue();
                        }
                        else
                            sea.Value = analogHW.GetShortCutValue();
                    }
                    else
                    {
                        // Analogs that are not joysticks send the double value instead of the raw
                        // one.
                        sea.Value = analogHW.GetShortCutDoubleValue();
                    }

                    TheShortcuts.TriggerShortcut(shortcut, sea);
                    return;
                }

                var rHW = ihw as Rotary;
                // Locked rotaries, ptzs_set_focus_value and ptzs_set_iris_value send nothing from
                // this path. All other hardware sends its raw value.
                if (rHW != null && rHW.IsLocked)
                {
                    return;
                }
                else if (shortcut.FastEquals("ptzs_set_focus_value"))
                {
                    return;
                }
                else if (shortcut.FastEquals("ptzs_set_iris_value"))
                {
                    return;
                }
                else
                {
                    T value = ihw.GetShortCutValue();
                    TriggerShortcut(shortcut, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the per bank switcher button mappings from the surface's switcher row mappings.
        /// </summary>
        /// <param name="iflexcs"></param>
        public void SetBankToSwitcherButtonMappings(IFlexCS iflexcs)
        {
            // The first call builds the table from each bank's column list, keeping only ids.
            // Later calls clear and refill the same static instance, so every generator sees the
            // new mapping.
            if (_defaultSwitcherButtonMappings == null)
            {
                _defaultSwitcherButtonMappings = new ConcurrentDictionary<NxGenCS.Bank, List<string>>(
                    iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank.ToDictionary(kv => kv.Key, kv => kv.Value.Select(col => col.Id).ToList()));
                return;
            }

            _defaultSwitcherButtonMappings.Clear();
            iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank.ForEach(kv =>
            {
                _defaultSwitcherButtonMappings.AddOrUpdateList(kv.Key, kv.Value.Select(col => col.Id).ToList(), true);
            });
        }

        public override void ProcessTransDelegates(SurfaceConfigEntry config_Entry, string shortcut)
        {
            // Builds a pipe-separated list of transition delegates for the first active switcher
            // model on the entry's row and sends it as that model's _delegate shortcut. With no
            // active model nothing is sent.
            if (TheIflexCS.GetActiveSwitcherModel(config_Entry.striperow).Count > 0)
            {
                var firstActiveSwitModel = TheIflexCS.GetActiveSwitcherModel(config_Entry.striperow).First();

                NetUtilities.InvokeIfNecessary
                (
                    () =>
                    {
                        // Keyer count for the model: MainNumDSKs for main and MENumDSKs otherwise.
                        // It limits which of dsk2 to dsk4 the entry can add by its own name.
                        var dsks = (firstActiveSwitModel.Item2.IsMain) ? Versioning.MainNumDSKs : Versioning.MENumDSKs;

                        var i = new StringBuilder();

                        // striperow's numeric text parses to the row type with that value, which
                        // selects whose held buttons are read.
                        if (Enum.TryParse(config_Entry.striperow.ToString(), true, out StripeRow.StripeRowType tx))
                        {
                            // A delegate is added when it is the entry's own button or its button
                            // on that row is held. For example, tapping dsk1 while background is
                            // held sends M_background|M_dsk1, where M is the model text. A pipe
                            // goes in only when the list already has something.
                            if (config_Entry.name.FastEquals("background") || TheIflexCS.SurfaceCntrlLoader.GetBtnCS("background", tx)?.IsBtnPressed == true)
                            {
                                if (i.Length > 0)
                                {
                                    i.Append("|");
                                }

                                if (!i.ToString().Contains("background"))
                                {
                                    i.Append(firstActiveSwitModel.Item1.ToString()).Append("_background");
                                }
                            }
                            if (config_Entry.name.FastEquals("dsk1") || TheIflexCS.SurfaceCntrlLoader.GetBtnCS("dsk1", tx)?.IsBtnPressed == true)
                            {
                                if (i.Length > 0)
                                {
                                    i.Append("|");
                                }

                                if (!i.ToString().Contains("dsk1"))
                                {
                                    i.Append(firstActiveSwitModel.Item1.ToString()).Append("_dsk1");
                                }
                            }
                            // && binds tighter than ||, so the keyer count limits only the entry's
                            // own name. A held dsk2 to dsk4 button is added regardless of the
                            // count.
                            if (config_Entry.name.FastEquals("dsk2") && dsks > 1 || TheIflexCS.SurfaceCntrlLoader.GetBtnCS("dsk2", tx)?.IsBtnPressed == true)
                            {
                                if (i.Length > 0)
                                {
                                    i.Append("|");
                                }

                                if (!i.ToString().Contains("dsk2"))
                                {
                                    i.Append(firstActiveSwitModel.Item1.ToString()).Append("_dsk2");
                                }
                            }
                            if (config_Entry.name.FastEquals("dsk3") && dsks > 2 || TheIflexCS.SurfaceCntrlLoader.GetBtnCS("dsk3", tx)?.IsBtnPressed == true)
                            {
                                if (i.Length > 0)
                                {
                                    i.Append("|");
                                }

                                if (!i.ToString().Contains("dsk3"))
                                {
                                    i.Append(firstActiveSwitModel.Item1.ToString()).Append("_dsk3");
                                }
                            }
                            if (config_Entry.name.FastEquals("dsk4") && dsks > 3 || TheIflexCS.SurfaceCntrlLoader.GetBtnCS("dsk4", tx)?.IsBtnPressed == true)
                            {
                                if (i.Length > 0)
                                {
                                    i.Append("|");
                                }

                                if (!i.ToString().Contains("dsk4"))
                                {
                                    i.Append(firstActiveSwitModel.Item1.ToString()).Append("_dsk4");
                                }
                            }

                            TheShortcuts.TriggerShortcut(firstActiveSwitModel.Item1.ToString() + "_delegate", i.ToString());
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Continuation target for the delayed paste clean-up. The shortcut name is built from
        /// IsMediaCut as it stands when the delay ends, so ddr1 gives
        /// ddr1_remove_currently_cached_clips.
        /// </summary>
        private void RemoveCachedClips<T>(Task a) where T : struct
        {
            TheShortcuts.TriggerShortcut(TheIflexCS.IsMediaCut + "_remove_currently_cached_clips");
        }

        #region Additional Trigger Methods

        /// <summary>
        /// Expands one joystick or rocker shortcut into per-source events from the joy-rocker
        /// generator, for main or the follow-preview column. Only events with a non-empty name and
        /// a double value are sent.
        /// </summary>
        private void TriggerJoyRockShortcut(string shortcut, bool SetSenderName = false)
        {
            TheIflexCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out string camId, out Column col);

            // A selected column, not just a camera id, is needed unless main is selected.
            if ((col is not null) || TheIflexCS.IsSelectCamSetToMain)
            {
                foreach (var _sea in TheIflexCS.TheJoyRockerShortcutGenerator.GenerateShortcut(shortcut, (TheIflexCS.IsSelectCamSetToMain) ? "main" : col.Id))
                {
                    if (_sea != null && !string.IsNullOrEmpty(_sea.ShortcutName))
                    {
                        object value = _sea.Value;
                        if (value is double)
                        {
                            double _val = (double)value;

                            if (SetSenderName)
                                _sea.SenderName = "external";

                            // Filter out excessive requests (After trthe first two) and then resume once halted for some reasn
                            if (_previousJoystickPanTiltZoomSpeeds.TryGetValue(_sea.ShortcutName, out double existing) && existing == _val)
                            {
                                // Filter out excessive requests (After trthe first two) and then resume once halted for some reasn
                                if (_val == 0)
                                {
                                    // Zero run counting: an empty or null key, or a different
                                    // name, starts the run at 1. The same name counts up while
                                    // below the cap and is dropped once the cap is reached.
                                    // Repeats of a non-zero value skip this block and are always
                                    // sent.
                                    if (_KeyZeroCounter.key == string.Empty)
                                    {
                                        _KeyZeroCounter = (_sea.ShortcutName, 1);
                                    }
                                    else if (_KeyZeroCounter.key == _sea.ShortcutName)
                                    {
                                        if (_KeyZeroCounter.value < _iZEROCounterMax)
                                        {
                                            _KeyZeroCounter = (_sea.ShortcutName, ++_KeyZeroCounter.value);
                                        }
                                        else
                                        {
                                            continue;

                                        }
                                    }
                                    else
                                    {
                                        _KeyZeroCounter = (_sea.ShortcutName, 1);
                                    }
                                }
                            }
                            else
                            {
                                // A changed value is stored and ends any zero run, whichever name
                                // it was counting.
                                _previousJoystickPanTiltZoomSpeeds.AddOrUpdate(_sea.ShortcutName, _val);

                                (string key, int value) tempZeroCounter = _KeyZeroCounter;

                                // The counter is reset only when it is not already the default of
                                // a null key and zero count.
                                if (!(tempZeroCounter.key is null && tempZeroCounter.value == 0))
                                {
                                    _KeyZeroCounter = default;
                                }
                            }

                            TheShortcuts.TriggerShortcut(_sea.ShortcutName, _sea);
                        }
                    }
                }
            }
        }

        #endregion

    }
}
