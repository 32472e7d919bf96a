/*
 * Turns shortcut and feedback events from control surfaces into shortcut states, triggered
 * shortcuts, session attributes and LCD refreshes. The surfaces are the Gemini family, handled
 * through per-strip lookups, and others such as tcs, cs450 and cs850. A bank press either sets the
 * shared global bank or, with Ctrl+Alt held, toggles a bank for one strip; that bank is kept in
 * dictGeminiBankPerStripe and in the session. Input-select and record/replay handlers turn an
 * index pressed on the surface into a source gesture, using ordered lists in _lookupDictionary
 * keyed by SurfaceBank; Gemini surfaces reach those lists through GetGeminiLookupDictList.
 * Macro-util handlers switch _mameMacroUtilHelper modes and re-check it after a macro gesture is
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Modules.UI.Shortcut_Delegates.StripMacroUtil;
using Framework.UI;
using static Components.UI.Macros.Macros;

using Components.UI.Services.Services;
using Components.UI.Config;
using Components.UI.Macros;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using static Components.UI.Shortcuts.Shortcuts;



using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        #region EventHandlers

        /// <summary>
        /// Handles a bank button press. e.Value is the bank number, and a press above the count
        /// allowed for the connected surface is ignored. With per-strip support and Ctrl+Alt held,
        /// the press toggles that strip's own bank. For example, if strip2 holds bank 2, pressing 2
        /// returns it to the global bank with state 0, while pressing 3 moves it to bank 3.
        /// Otherwise the press sets the global bank. Both paths then refresh surfaces, LCD sources
        /// and lit states.
        /// </summary>
        private void OnSurfaceBankChanged(object sender, ShortcutEventArgs e)
        {
            // A press without a value carries no bank, so nothing changes and no refresh runs.
            if (e.Value == null)
                return;
            string[] parts = e.ShortcutName.Split('_');
            // The value must be a boxed int for this unboxing cast; any other boxed type throws
            // here.
            int value = (int)e.Value;
            // Example: if the connected surface allows 2 banks, a press of bank 3 is dropped
            // before any state changes.
            int cbanks = GetGeminiBanksAllowed4ConnectedSurface();
            if (value > cbanks)
                return;

            // Per-strip mode needs the versioning flag and both Ctrl and Alt held on the
            // control-surface state _cS; any other combination falls through to the global bank
            // path.
            if (Versioning.GeminiIndividualStripSupport &&
                _cS.Ctrl && _cS.Alt)
            {
                // Only the four strip bank shortcut names map to a stripe key; any other name
                // leaves it empty.
                string stripe = string.Empty;
                if (e.ShortcutName.FastEquals("strip1_switcher_surface_bank"))
                    stripe = "strip1";
                else if (e.ShortcutName.FastEquals("strip2_switcher_surface_bank"))
                    stripe = "strip2";
                else if (e.ShortcutName.FastEquals("strip3_switcher_surface_bank"))
                    stripe = "strip3";
                else if (e.ShortcutName.FastEquals("strip4_switcher_surface_bank"))
                    stripe = "strip4";

                GeminiSurfaceBankPerStripe gsbps = null;
                // A stripe missing from the dictionary skips the per-strip update and the modifier
                // triggers, but the refresh calls at the end still run.
                if (dictGeminiBankPerStripe.TryGetValue(stripe, out gsbps))
                {
                    // A strip that follows the global bank always takes the pressed bank, whatever
                    // that bank is.
                    if (gsbps.IsGlobalBank)
                    {
                        gsbps.StripeBank = value;
                        gsbps.IsGlobalBank = false;
                        m_shortKuts.SetState(e.ShortcutName, value);
                        // The strip bank and its global flag are stored as strings under
                        // "<stripe>_bank" and "<stripe>_is_global_bank", for example "strip2_bank"
                        // = "3" and "strip2_is_global_bank" = "False".
                        SessionHandler.GetSessionHandler().SetAttribute(stripe + "_bank", value.ToString());
                        SessionHandler.GetSessionHandler().SetAttribute(stripe + "_is_global_bank", false.ToString());
                    }
                    else
                    {
                        // A null state means this strip shortcut has never been set, so the press
                        // is treated the same as a first assignment.
                        object curr_bank = m_shortKuts.GetState(e.ShortcutName);
                        if(curr_bank == null)
                        {
                            gsbps.StripeBank = value;
                            gsbps.IsGlobalBank = false;
                            m_shortKuts.SetState(e.ShortcutName, value);
                            SessionHandler.GetSessionHandler().SetAttribute(stripe + "_bank", value.ToString());
                            SessionHandler.GetSessionHandler().SetAttribute(stripe + "_is_global_bank", false.ToString());
                        }
                        else
                        {
                            // Pressing the bank the strip already holds releases it back to the
                            // global bank; state 0 on the shortcut marks that it follows the
                            // global bank.
                            if((int)curr_bank == value)
                            {
                                gsbps.StripeBank = GeminiSurfaceBankPerStripe.GlobalBank;
                                gsbps.IsGlobalBank = true;
                                m_shortKuts.SetState(e.ShortcutName, 0);
                                SessionHandler.GetSessionHandler().SetAttribute(stripe + "_bank", GeminiSurfaceBankPerStripe.GlobalBank.ToString());
                                SessionHandler.GetSessionHandler().SetAttribute(stripe + "_is_global_bank", true.ToString());
                            }
                            else
                            {
                                gsbps.StripeBank = value;
                                gsbps.IsGlobalBank = false;
                                m_shortKuts.SetState(e.ShortcutName, value);
                                SessionHandler.GetSessionHandler().SetAttribute(stripe + "_bank", value.ToString());
                                SessionHandler.GetSessionHandler().SetAttribute(stripe + "_is_global_bank", false.ToString());
                            }
                        }
                    }

                    // Ctrl and Alt change shortcuts are fired with false after every per-strip
                    // bank change on a known stripe.
                    m_shortKuts.TriggerShortcut("cs_ctrl_changed", false);
                    m_shortKuts.TriggerShortcut("cs_alt_changed", false);
                }
            }
            else
            {
                // Bank 3 is refused when all of these hold: the current product is listed as
                // having no Gemini bank 3, a connected surface name contains _gemini, and
                // "CS-gemini_Jr" is not among the connected surfaces.
                bool jrNoBank = false;

                if (value == 3 && _productsWithNoGeminiBank3Surface.Count > 0)
                {
                    if (_productsWithNoGeminiBank3Surface.Contains(_currentProduct) && _connectedSurfacesByName.Count > 0)
                    {
                        if (_connectedSurfacesByName.Any(gemi => gemi.Contains(_gemini)))
                        {
                            if (!_connectedSurfacesByName.Contains("CS-gemini_Jr")) // CS-gemini_Jr
                            {
                                jrNoBank = true;
                            }
                        }
                    }
                }

                if (jrNoBank)
                    return;

                // GlobalBank is set through the type, so it is one value shared by every
                // GeminiSurfaceBankPerStripe rather than a field of a single strip.
                GeminiSurfaceBankPerStripe.GlobalBank = value;

                m_shortKuts.SetState("switcher_surface_bank", value);


            }

            // The three refresh calls run in this order after every accepted press on either path.
            UpdateGeminiSurfacesWhenBankChanges();

            SendSourcesToLcds();

            SetGeminiSwitcherSourcesLitStates();
        }


        /// <summary>
        /// Handles a macro-util change from a strip. It acts only when both "macro_mode" and
        /// "dskkeyrow" arrive as ints. The strip is the first underscore segment of the shortcut
        /// name. The "&lt;strip&gt;&lt;_delegate&gt;" shortcut state holds a '|' separated string
        /// whose first field names the MaMe strip. Mode -1 deactivates macro util, 0 puts it on
        /// standby and 1 activates it for the given DSK key row. Every strip linked to the MaMe
        /// strip then gets the mode mirrored into its state.
        /// </summary>
        private void OnSurfaceMacroUtilChanged(object sender, ShortcutEventArgs e)
        {
            if (e.HasValue("macro_mode"))
            {
                object value1 = e.GetValue("macro_mode");
                if (value1 is int vInt1)
                {
                    int macroMode = vInt1;
                    if (e.HasValue("dskkeyrow"))
                    {
                        object value2 = e.GetValue("dskkeyrow");
                        if (value2 is int vInt2)
                        {
                            int currDskKeyRow = vInt2;

                            // Example: a shortcut named "strip2_macro_util" gives Stripe "strip2".
                            string[] stripeCommand = e.ShortcutName.Split('_');
                            string Stripe = stripeCommand[0];

                            if (Stripe != null)
                            {
                                // A state that is missing or not a string stops the handler before
                                // any mode change.
                                string state = m_shortKuts.GetState(Stripe + _delegate) as string;
                                if (state != null)
                                {
                                    string MaMeStripe = state.Split('|')[0];

                                    if (macroMode == -1)
                                    {
                                        _mameMacroUtilHelper.SetMacroUtilMode(MaMeStripe, MaMeMacroUtil.MacroUtilMode.NotActive);
                                        if (_mameMacroUtilHelper.GetMaMeMacroUtil(MaMeStripe) != null)
                                        {
                                            if (currDskKeyRow != 0)
                                            {
                                                // dskkeyrow is a single-bit value, and log base 2
                                                // turns it into the row index; for example 8 gives
                                                // 3. The check above skips 0, whose log is negative
                                                // infinity.
                                                _mameMacroUtilHelper.SetCurrentActiveDskKeyRow(MaMeStripe, (int)Math.Log(currDskKeyRow, 2));
                                            }
                                        }
                                    }
                                    else if (macroMode == 0)
                                    {
                                        _mameMacroUtilHelper.SetMacroUtilMode(MaMeStripe, MaMeMacroUtil.MacroUtilMode.MacroUtilStanby);
                                    }
                                    else if (macroMode == 1)
                                    {
                                        // The same bit-to-index conversion is applied here; for
                                        // example 4 gives row 2.
                                        _mameMacroUtilHelper.SetCurrentActiveDskKeyRow(MaMeStripe, (int)Math.Log(currDskKeyRow, 2));
                                        _mameMacroUtilHelper.SetMacroUtilMode(MaMeStripe, MaMeMacroUtil.MacroUtilMode.MacroUtilMode);
                                        _mameMacroUtilHelper.SetStripForMame(MaMeStripe, Stripe);
                                    }

                                    // The raw mode value, including -1, is written to
                                    // "<gesture>_macro_util" for every strip that
                                    // GetStripesForMaMe returns for this MaMe strip.
                                    foreach (string gesture in _mameMacroUtilHelper.GetStripesForMaMe(MaMeStripe))
                                    {
                                        m_shortKuts.SetState(gesture + "_macro_util", macroMode);
                                    }

                                    // The MaMe strip is passed only when deactivating; the other
                                    // modes pass an empty string.
                                    _mameMacroUtilHelper.MaMeMacroUtilCheck(macroMode == -1 ? MaMeStripe : string.Empty, 0, 333);
                                }
                            }

                        }

                    }
                }
            }
        }


        
        /// <summary>
        /// When a non-empty string of macro state arrives while a Macro or MacroJr surface is
        /// active, sending macro names to the Gemini LCDs is deferred by 55 ms through
        /// DeferSendUIMacroNamesToGeminiLCDs.
        /// </summary>
        private void OnSurfaceMacroStateChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value != null && e.Value is string &&
                !string.IsNullOrEmpty((string)e.Value))
            {
                if (_cS.Macro || _cS.MacroJr)
                {
                    DeferSendUIMacroNamesToGeminiLCDs.Defer(TimeSpan.FromMilliseconds(55));
                }
            }
        }
        /// <summary>
        /// Clears the macro assigned to the surface button named in e.Value. States are updated
        /// only when a macro name was found and TryClearGestureAssignment reports success.
        /// </summary>
        private void OnSurfaceDeleteMacroChanged(object sender, ShortcutEventArgs e)
        {
            // The value is cast directly to string, so a non-string value throws here; a null or
            // empty value does nothing.
            string macroGesture = (string)e.Value;
            if (!string.IsNullOrEmpty(macroGesture))
            {
                string macroName = InputHandler.GetMacroNameForSurfaceButton(macroGesture, false);
                if (!string.IsNullOrEmpty(macroName))
                {
                    if (InputHandler.TryClearGestureAssignment(macroName, macroGesture))
                    {
                        InputHandler.UpdateStates(true);
                    }
                }
            }
        }

        /// <summary>
        /// Feedback text containing "mac.util row" rebuilds the macro util from the current macros
        /// and then re-checks it with no strip selected.
        /// </summary>
        protected void MacroGestureDeleted(object sender, FeedbackEventArgs e)
        {
            string value = e.Value as string;
            if (value != null)
            {
                if (value.Contains("mac.util row"))
                {
                    _mameMacroUtilHelper.InitMacroUtilWithCurrentMacros();
                    _mameMacroUtilHelper.MaMeMacroUtilCheck(string.Empty, 0, 333);
                }
            }
        }

        /// <summary>
        /// Redraws the select-input LCDs only while a Gemini is connected. The two selected inputs
        /// are first read from the session into the fields that OnSelectInputChanged later compares
        /// against. The main Gemini LCD panel shows strip2 with input 1 and strip4 with input 2,
        /// while the Gemini JR panel shows only strip2 with input 1. Each panel is blanked first,
        /// so strips without a match stay blank.
        /// </summary>
        private void ShowSelectedInputs()
        {
            if (!GeminiConnected)
                return;

            _selected_input_1 = SessionHandler.GetSessionHandler().GetAttribute(_get_selected_input_1);
            _selected_input_2 = SessionHandler.GetSessionHandler().GetAttribute(_get_selected_input_2);

            ControlSurfaceLCDPanels cSLCDPannels;
            if (_cSLCDPanelsPerGeminiType.TryGetValue(_gemini, out cSLCDPannels))
            {
                cSLCDPannels.BlankAllLCDs();

                ShowSelectInputs(cSLCDPannels, _selected_input_1, "gemini_bank_strip2_dskrow_select_input", "strip2_dskrow");
                ShowSelectInputs(cSLCDPannels, _selected_input_2, "gemini_bank_strip4_dskrow_select_input", "strip4_dskrow");
            }

            if (_cSLCDPanelsPerGeminiType.TryGetValue(_geminiJR, out cSLCDPannels))
            {
                cSLCDPannels.BlankAllLCDs();
                ShowSelectInputs(cSLCDPannels, _selected_input_1, "gemini_bank_strip2_dskrow_select_input", "strip2_dskrow");
            }
        }

        /// <summary>
        /// Fills one strip's LCDs with the short names of an ordered source list and sets the
        /// select-input state to the chosen position. The strip number comes from the digits of the
        /// shortcut name; for example "gemini_bank_strip2_dskrow_select_input" gives 2. With no
        /// selected input, the list comes from the strip's current bank and the state is -1. With a
        /// selected input, banks 1 to 3 are searched for the first list that contains it in lower
        /// case, and the state is its index.
        /// </summary>
        private void ShowSelectInputs(ControlSurfaceLCDPanels ControlSurfaceLCDPane, string selected_input, string strip_dskrow_select_input, string strip_dskrow)
        {
            int dsk = ControlsHelper.ExtractNumbersAsInt(strip_dskrow_select_input);
            if (string.IsNullOrEmpty(selected_input))
            {
                bool bFound = false;

                string[] parts = strip_dskrow.Split('_');
                GeminiSurfaceBankPerStripe gsbps = new GeminiSurfaceBankPerStripe();
                // The first segment of the row name, for example "strip2" from "strip2_dskrow", is
                // the key into the per-strip bank dictionary.
                if (dictGeminiBankPerStripe.TryGetValue(parts.FirstOrDefault(), out gsbps))
                {
                    foreach (int bank in Enumerable.Range(1, 3))
                    {
                        foreach (var orderedKVP in GetGeminiLookupDictList(strip_dskrow, bank))
                        {
                            List<string> orderedGestures = orderedKVP.Value;

                            // Only a list fetched for the bank the strip currently holds is used;
                            // bFound is recomputed for each list, so later banks are tried until
                            // that bank is reached.
                            bFound = gsbps.Bank == bank;
                            if (bFound)
                            {
                                m_shortKuts.SetState(strip_dskrow_select_input, -1);

                                // Each gesture id is mapped to its column's CustomShortName, and
                                // the LCD shows these in list order.
                                ControlSurfaceLCDPane.FillByStripFromList(dsk,
                                        orderedGestures.Select(src => ColumnList.GetColumnList().GetColumnById(src).CustomShortName).ToList()
                                    );

                                ControlSurfaceLCDPane.SendLCDStateForStrip(dsk);
                                break;
                            }
                        }
                        // The method stops as soon as one bank has filled the strip, so later
                        // banks are never drawn over it.
                        if (bFound) return;
                    }
                }
            }
            else
            {
                bool bFound = false;

                foreach (int bank in Enumerable.Range(1, 3))
                {
                    foreach (var orderedKVP in GetGeminiLookupDictList(strip_dskrow, bank))
                    {
                        List<string> orderedGestures = orderedKVP.Value;

                        // The assignment inside the condition records whether this list holds the
                        // selected input, compared in lower case.
                        if (bFound = orderedGestures.Contains(selected_input.ToLower()))
                        {
                            // The state is the position of the input within this list; for
                            // example, if it is the third entry the state is 2.
                            m_shortKuts.SetState(strip_dskrow_select_input, orderedGestures.IndexOf(selected_input.ToLower()));

                            ControlSurfaceLCDPane.FillByStripFromList(dsk,
                                    orderedGestures.Select(src => ColumnList.GetColumnList().GetColumnById(src).CustomShortName).ToList()
                                );

                            ControlSurfaceLCDPane.SendLCDStateForStrip(dsk);

                            break;
                        }
                    }
                    if (bFound) return;
                }
            }
        }

        /// <summary>
        /// Handles a select-input press carrying the index of the chosen option. For Gemini
        /// shortcuts, the index picks a gesture from the row's ordered list. That gesture is sent
        /// to the joystick layer select shortcut and stored in the session, and the surface state
        /// follows after a 555 ms delay. Other surfaces look up "virtualinputs_dskrow" for their
        /// column and bank and fire "select_input" instead. On both paths, choosing the source that
        /// is already selected clears the selection, sending an empty gesture and index -1.
        /// </summary>
        private void OnSelectInputChanged(object sender, ShortcutEventArgs e)
        {
            string[] shortcutParts = e.ShortcutName.Split('_');
            // Null is tolerated: both paths below check HasValue before reading
            // indexOfOptionChoosen.Value, so a shortcut fired without a value does nothing.
            int? indexOfOptionChoosen = (int?)e.Value;

            // A shortcut name containing "2" pairs with selected input 1 and joystick layer 1; any
            // other name pairs with selected input 2 and layer 2.
            string sessionConfigKey_Selected_Input = e.ShortcutName.Contains("2") ? _selected_input_1 : _selected_input_2;
            string joystick_delegate_path = "geminijoysticklayer" + (e.ShortcutName.Contains("2") ? "1" : "2") + "_select_input";

            if (e.ShortcutName.StartsWith(_gemini))
            {
                bool bFound = false;
                bool bcontinue = false;

                // Segments 2 and 3 rebuild the row type; for example
                // "gemini_bank_strip2_dskrow_select_input" gives "strip2_dskrow".
                StringBuilder srcSelectLookup = new StringBuilder().Append(shortcutParts.ElementAt(2)).Append("_").Append(shortcutParts.ElementAt(3));
                string[] srcSelectLookups = srcSelectLookup.ToString().Split('_');
                GeminiSurfaceBankPerStripe gsbps = new GeminiSurfaceBankPerStripe();
                // Without a current selection, the strip's own bank is read from the per-strip
                // dictionary under the first row segment, such as "strip2".
                if (string.IsNullOrEmpty(sessionConfigKey_Selected_Input))
                {
                    dictGeminiBankPerStripe.TryGetValue(srcSelectLookups.FirstOrDefault(), out gsbps);
                }

                foreach (int bank in Enumerable.Range(1, 3))
                {
                    // Without a selection, every pass uses the strip's bank, so the same lists are
                    // fetched each time; with a selection, banks 1, 2 and 3 are tried in turn.
                    int t = string.IsNullOrEmpty(sessionConfigKey_Selected_Input) ? gsbps.Bank : bank;
                    foreach (var orderedKVP in GetGeminiLookupDictList(srcSelectLookup.ToString(), t))
                    {
                        List<string> orderedGestures = orderedKVP.Value;
                        // Lists too short for the chosen index, and presses without an index, are
                        // skipped.
                        if (indexOfOptionChoosen.HasValue && indexOfOptionChoosen.Value >= 0 && indexOfOptionChoosen.Value < orderedGestures.Count)
                        {
                            if (string.IsNullOrEmpty(sessionConfigKey_Selected_Input))
                            {
                                string joystickDelegate_triggerValue = orderedGestures[indexOfOptionChoosen.Value];
                                m_shortKuts.TriggerShortcut(joystick_delegate_path, joystickDelegate_triggerValue);

                                if (Switcher.bLoadedAllSwitcherPreset)
                                {
                                    // Once all switcher presets are loaded, the surface state is
                                    // set to the chosen index 555 ms later on a continuation task.
                                    Task.Delay(555).ContinueWith(x =>
                                    {
                                        m_shortKuts.SetState(e.ShortcutName, indexOfOptionChoosen.Value);
                                    });
                                }

                                SessionHandler.GetSessionHandler().SetAttribute(joystick_delegate_path, joystickDelegate_triggerValue);

                                bFound = true;
                                break;
                            }
                            else if (orderedGestures.Contains(sessionConfigKey_Selected_Input.ToLower()))
                            {
                                string joystickDelegate_triggerValue = orderedGestures[indexOfOptionChoosen.Value];
                                // Pressing the source that is already selected clears it: an empty
                                // gesture is triggered and the index becomes -1.
                                if (sessionConfigKey_Selected_Input.Equals(joystickDelegate_triggerValue))
                                {
                                    joystickDelegate_triggerValue = string.Empty;
                                    indexOfOptionChoosen = -1;
                                }

                                m_shortKuts.TriggerShortcut(joystick_delegate_path, joystickDelegate_triggerValue);

                                if (Switcher.bLoadedAllSwitcherPreset)
                                {
                                    Task.Delay(555).ContinueWith(x =>
                                    {
                                        // The lambda captures the variable itself, so after a
                                        // clear it writes -1 rather than the pressed index.
                                        m_shortKuts.SetState(e.ShortcutName, indexOfOptionChoosen.Value);
                                    });
                                }

                                SessionHandler.GetSessionHandler().SetAttribute(joystick_delegate_path, joystickDelegate_triggerValue);

                                bFound = true;
                                break;
                            }
                            else
                            {
                                // A list that does not contain the current selection ends the scan
                                // of this bank, and the next bank is tried.
                                bcontinue = true;
                                break;
                            }
                        }
                    }
                    if (bFound) return;
                }
            }
            else // other surfaces
            {
                // Non-Gemini surfaces read the "virtualinputs_dskrow" list for their column, which
                // is the first segment of the shortcut name, such as "cs450". The bank is 1, or 2
                // while Alt is held. Names starting with "tcs_a" or "tcs_b" force bank 1 or 2
                // whatever Alt is.
                Dictionary<string, List<string>> orderedLookupDictionary = new Dictionary<string, List<string>>();

                string column = shortcutParts.FirstOrDefault();


                string data_page = "virtualinputs_dskrow";

                int bank = 1;
                if (_cS.Alt)
                    bank = 2;

                if (e.ShortcutName.StartsWith("tcs_a"))
                {
                    bank = 1;
                }
                else if (e.ShortcutName.StartsWith("tcs_b"))
                {
                    bank = 2;
                }

                if (!string.IsNullOrEmpty(column) && indexOfOptionChoosen.HasValue)
                {
                    SurfaceBank sb = new SurfaceBank(_surfaceProduct, column, data_page, bank);
                    List<string> OrderedSourcesLookup = null;
                    if (_lookupDictionary.TryGetValue(sb, out OrderedSourcesLookup))
                    {
                        orderedLookupDictionary[column] = OrderedSourcesLookup;

                        if (indexOfOptionChoosen.Value >= 0 && indexOfOptionChoosen.Value < orderedLookupDictionary[column].Count)
                        {
                            string gesture = orderedLookupDictionary[column][indexOfOptionChoosen.Value];
                            if (!string.IsNullOrEmpty(gesture))
                            {
                                // Compares the pressed gesture with the current "select_input"
                                // state; a match clears the selection with an empty gesture and
                                // index -1.
                                string shortcutStateValue = m_shortKuts.GetState("select_input") as string;
                                if (shortcutStateValue != null && shortcutStateValue.FastEquals(gesture))
                                {
                                    gesture = string.Empty;
                                    indexOfOptionChoosen = -1;
                                }

                                m_shortKuts.TriggerShortcut("select_input", gesture);

                                // The possibly cleared index is copied into a local for the
                                // delayed write below.
                                int? value = indexOfOptionChoosen;

                                if (Switcher.bLoadedAllSwitcherPreset)
                                {
                                    // After 555 ms the index is written to the surface's own
                                    // select-input state. For tcs_a and tcs_b the other row is set
                                    // to 255 at the same time.
                                    Task t = Task.Delay(555).ContinueWith(x =>
                                    {
                                        if (e.ShortcutName.Equals("cs450_select_input"))
                                        {
                                            m_shortKuts.SetState("cs450_select_input", value.Value);
                                        }
                                        else if (e.ShortcutName.Equals("cs850_select_input"))
                                        {
                                            m_shortKuts.SetState("cs850_select_input", value.Value);
                                        }
                                        else if (e.ShortcutName.Equals("tcs_a_select_input"))
                                        {
                                            m_shortKuts.SetState("tcs_a_select_input", value.Value);
                                            m_shortKuts.SetState("tcs_b_select_input", 255);
                                        }
                                        else if (e.ShortcutName.Equals("tcs_b_select_input"))
                                        {
                                            m_shortKuts.SetState("tcs_a_select_input", 255);
                                            m_shortKuts.SetState("tcs_b_select_input", value.Value);
                                        }

                                        else
                                        {
                                            // Any other shortcut name writes the index to both the
                                            // tc1l and cs8000 select-input states.
                                            m_shortKuts.SetState("tc1l_select_input", value.Value);
                                            m_shortKuts.SetState("cs8000_select_input", value.Value);
                                        }

                                    });
                                }
                            }
                        }
                    }
                }

            }
        }

        #region record_replay_add
        /// <summary>
        /// Turns a surface press into a record/replay play request. The chosen index picks a
        /// source, and "record_replay_cs" is fired with "name:&lt;source&gt;|replay:true", plus
        /// "|dur_factor:2" when the shortcut name ends in "_x2dur". A press without a value returns
        /// at once.
        /// </summary>
        private void OnRecordReplayAddPlayChanged(object sender, ShortcutEventArgs e)
        {

            string[] shortcutParts = e.ShortcutName.Split('_');
            int? indexOfOptionChoosen = (int?)e.Value;

            string sessionConfigKey_Selected_Input = e.ShortcutName.Contains("2") ? _selected_input_1 : _selected_input_2;

            bool x2dur = e.ShortcutName.EndsWith("_x2dur");
            string shortcut_to_trigger = "record_replay_cs";

            if (!indexOfOptionChoosen.HasValue) return;
            int indDsk = indexOfOptionChoosen.Value;

            if (e.ShortcutName.StartsWith(_gemini))
            {
                bool bFound = false;
                bool bcontinue = false;

                // Only the third underscore segment is the row type here, unlike the two-segment
                // row used by OnSelectInputChanged.
                string[] srcSelectLookup = new StringBuilder().Append(shortcutParts.ElementAt(2)).ToString().Split('_');

                GeminiSurfaceBankPerStripe gsbps = new GeminiSurfaceBankPerStripe();

                // Banks are tried from 1 to 3 without regard to the strip's current bank; the
                // first list long enough for the index supplies the source.
                foreach (int bank in Enumerable.Range(1, 3))
                {
                    foreach (var orderedKVP in GetGeminiLookupDictList(srcSelectLookup[0], bank))
                    {
                        List<string> orderedGestures = orderedKVP.Value;


                        if (indDsk >= 0 && indDsk < orderedGestures.Count)
                        {
                            string sourceTriggerValue = orderedGestures[indDsk];

                            if (x2dur)
                            {
                                // Example: source "cam1" on an _x2dur shortcut gives
                                // "name:cam1|replay:true|dur_factor:2".
                                m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue + "|replay:true|dur_factor:2");
                            }
                            else
                            {
                                m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue + "|replay:true");
                            }

                            bFound = true;
                            break;
                        }
                    }
                    if (bFound) return;
                }
            }
            else // other surfaces
            {
                Dictionary<string, List<string>> orderedLookupDictionary = new Dictionary<string, List<string>>();
                string column = shortcutParts.FirstOrDefault();

                // Non-Gemini play presses use the "main" row. The bank comes from "bank1" or
                // "bank2" in the shortcut name, checked in that order.
                string sRowType = "main";

                int? bank = null;
                if (e.ShortcutName.Contains("bank1"))
                    bank = 1;
                else if (e.ShortcutName.Contains("bank2"))
                    bank = 2;

                // A tcs press without a bank in its name falls back to Alt, giving bank 2 when Alt
                // is held and 1 otherwise; other columns without a bank in the name do nothing.
                if (column.FastEquals("tcs") && bank == null)
                {
                    bank = _cS.Alt ? 2 : 1;
                }

                if (!string.IsNullOrEmpty(column) && indexOfOptionChoosen.HasValue && bank.HasValue)
                {
                    SurfaceBank sb = new SurfaceBank(_surfaceProduct, column, sRowType, bank.Value);
                    List<string> OrderedSourcesLookup = null;
                    if (_lookupDictionary.TryGetValue(sb, out OrderedSourcesLookup))
                    {
                        orderedLookupDictionary[column] = OrderedSourcesLookup;


                        if (indexOfOptionChoosen.Value >= 0 && indexOfOptionChoosen.Value < orderedLookupDictionary[column].Count)
                        {
                            string sourceTriggerValue = orderedLookupDictionary[column][indexOfOptionChoosen.Value];
                            if (!string.IsNullOrEmpty(sourceTriggerValue))
                            {
                                if (x2dur)
                                {
                                    // Sources from non-Gemini surfaces are sent upper-cased; for
                                    // example "cam1" becomes "CAM1". Gemini sources keep their
                                    // case.
                                    m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue.ToUpper() + "|replay:true|dur_factor:2");
                                }
                                else
                                {
                                    m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue.ToUpper() + "|replay:true");
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Works the same way as OnRecordReplayAddPlayChanged but fires "record_replay_cs" with
        /// replay:false. Here, non-Gemini surfaces take their bank only from Alt and ignore any
        /// bank text in the shortcut name.
        /// </summary>
        private void OnRecordReplayAddSelectChanged(object sender, ShortcutEventArgs e)
        {
            string[] shortcutParts = e.ShortcutName.Split('_');
            int? indexOfOptionChoosen = (int?)e.Value;

            bool isSecond = e.ShortcutName.Contains("2");
            bool x2dur = e.ShortcutName.EndsWith("_x2dur");
            string shortcut_to_trigger = "record_replay_cs";

            if (!indexOfOptionChoosen.HasValue) return;
            int indDsk = indexOfOptionChoosen.Value;

            if (e.ShortcutName.StartsWith(_gemini))
            {
                bool bFound = false;
                bool bcontinue = false;

                StringBuilder srcSelectLookup = new StringBuilder().Append(shortcutParts.ElementAt(2));
                string[] srcSelectLookups = srcSelectLookup.ToString().Split('_');
                GeminiSurfaceBankPerStripe gsbps = new GeminiSurfaceBankPerStripe();

                foreach (int bank in Enumerable.Range(1, 3))
                {
                    // As in the play handler, banks 1 to 3 are tried in order, and the first list
                    // long enough for the index supplies the source.
                    foreach (var orderedKVP in GetGeminiLookupDictList(srcSelectLookup.ToString(), bank))
                    {
                        List<string> orderedGestures = orderedKVP.Value;

                        if (indDsk >= 0 && indDsk < orderedGestures.Count)
                        {
                            string sourceTriggerValue = orderedGestures[indDsk];

                            if (x2dur)
                            {
                                m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue + "|replay:false|dur_factor:2");
                            }
                            else
                            {
                                m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue + "|replay:false");
                            }

                            bFound = true;
                            break;
                        }
                    }
                    if (bFound) return;
                }
            }
            else // other surfaces
            {
                Dictionary<string, List<string>> orderedLookupDictionary = new Dictionary<string, List<string>>();
                string column = shortcutParts.FirstOrDefault();
                string sRowType = "main";

                // The bank is 2 while Alt is held and 1 otherwise, for every non-Gemini column
                // including tcs.
                int bank = _cS.Alt ? 2 : 1;
                if (!string.IsNullOrEmpty(column) && indexOfOptionChoosen.HasValue)
                {
                    SurfaceBank sb = new SurfaceBank(_surfaceProduct, column, sRowType, bank);
                    List<string> OrderedSourcesLookup = null;
                    if (_lookupDictionary.TryGetValue(sb, out OrderedSourcesLookup))
                    {
                        orderedLookupDictionary[column] = OrderedSourcesLookup;

                        if (indexOfOptionChoosen.Value >= 0 && indexOfOptionChoosen.Value < orderedLookupDictionary[column].Count)
                        {
                            string sourceTriggerValue = orderedLookupDictionary[column][indexOfOptionChoosen.Value];
                            if (!string.IsNullOrEmpty(sourceTriggerValue))
                            {
                                if (x2dur)
                                {
                                    // Example: source "cam1" on an _x2dur shortcut gives
                                    // "name:CAM1|replay:false|dur_factor:2".
                                    m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue.ToUpper() + "|replay:false|dur_factor:2");
                                }
                                else
                                {
                                    m_shortKuts.TriggerShortcut(shortcut_to_trigger, "name:" + sourceTriggerValue.ToUpper() + "|replay:false");
                                }
                            }
                        }
                    }
                }

            }
        }

        #endregion

        /// <summary>
        /// Forwards an int value from a tcs joystick delegate shortcut to the same shortcut without
        /// "tcs_", then opens the delegate popup. For example "tcs_joystick_delegate" forwards to
        /// "joystick_delegate"; values of any other type are ignored.
        /// </summary>
        private void OnTcsJoystickDelegateChanged(object sender, ShortcutEventArgs e)
        {
            object value = e.Value;

            if (value is int)
            {
                int t = (int)value;

                // Replace removes every "tcs_" occurrence, not only a leading one.
                string shortcutName = e.ShortcutName.Replace("tcs_", "");
                m_shortKuts.TriggerShortcut(shortcutName, e.Value);
                m_shortKuts.TriggerShortcut("tcs_joystick_delegate_popup", true);
            }
        }

        /// <summary>
        /// Maps a joystick delegate feedback value onto the tcs flag state. Each option's flag is 2
        /// to the power of its prefix's index in JoystickOptions; for example index 3 gives 8. A
        /// prefix missing from the options gives IndexOf -1, then Math.Pow 0.5, and the cast to
        /// long makes that 0.
        /// </summary>
        protected void TcsJoystickDelegateStateChanges(object sender, FeedbackEventArgs args)
        {
            object value = args.Value;

            if (value is long)
            {
                long longValue = (long)value;

                long TCS_JOYSTICK_DELEGATE_BIT_VIRTUAL_ZOOM = (long)Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VIRTUAL_ZOOM_PREFIX));
                long TCS_JOYSTICK_DELEGATE_BIT_MAIN_DSK1 = (long)Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.MAIN_DSK1_PREFIX));
                long TCS_JOYSTICK_DELEGATE_BIT_MAIN_DSK2 = (long)Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.MAIN_DSK2_PREFIX));
                long TCS_JOYSTICK_DELEGATE_BIT_VI_DSKS = (long)Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_DSK1_PREFIX));
                long TCS_JOYSTICK_DELEGATE_BIT_VP_DSKS = (long)Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_DSK2_PREFIX));
                long TCS_JOYSTICK_DELEGATE_BIT_VI_ROW_A = (long)Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_ROW_A_PREFIX));
                long TCS_JOYSTICK_DELEGATE_BIT_VI_ROW_B = (long)Math.Pow(2, JoystickDelegate.JoystickOptions.ToList().IndexOf(JoystickDelegate.VI_ROW_B_PREFIX));

                // Flags are written only while the virtual-inputs delegate state holds a string;
                // otherwise, or for a value matching no flag, the state is left as it was.
                if (m_shortKuts.GetState("virtualinputs_delegate") is string) // row selected
                {
                    if (longValue == TCS_JOYSTICK_DELEGATE_BIT_VIRTUAL_ZOOM)
                    {
                        m_shortKuts.SetState("tcs_joystick_delegate_flags", TCS_JOYSTICK_DELEGATE_BIT_VIRTUAL_ZOOM);
                    }
                    else if (longValue == TCS_JOYSTICK_DELEGATE_BIT_MAIN_DSK1 || longValue == TCS_JOYSTICK_DELEGATE_BIT_VI_DSKS)
                    {
                        m_shortKuts.SetState("tcs_joystick_delegate_flags", TCS_JOYSTICK_DELEGATE_BIT_VI_DSKS);
                    }
                    else if (longValue == TCS_JOYSTICK_DELEGATE_BIT_MAIN_DSK2 || longValue == TCS_JOYSTICK_DELEGATE_BIT_VP_DSKS)
                    {
                        m_shortKuts.SetState("tcs_joystick_delegate_flags", TCS_JOYSTICK_DELEGATE_BIT_VP_DSKS);
                    }
                    else if (longValue == TCS_JOYSTICK_DELEGATE_BIT_VI_ROW_A)
                    {
                        m_shortKuts.SetState("tcs_joystick_delegate_flags", TCS_JOYSTICK_DELEGATE_BIT_VI_ROW_A);
                    }
                    else if (longValue == TCS_JOYSTICK_DELEGATE_BIT_VI_ROW_B)
                    {
                        m_shortKuts.SetState("tcs_joystick_delegate_flags", TCS_JOYSTICK_DELEGATE_BIT_VI_ROW_B);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same macro-util rebuild as MacroGestureDeleted to InputHandler gesture
        /// events. It acts only for GestureDeleted events whose text contains "mac.util row".
        /// </summary>
        private void InputHandler_TriggerGestureFiredIII(object sender, EventArgs<string, InputHandler.GestureStatus> e)
        {
            if (e.UValue == InputHandler.GestureStatus.GestureDeleted)
            {
                string value = e.TValue;
                if (value != null)
                {
                    if (value.Contains("mac.util row"))
                    {
                        _mameMacroUtilHelper.InitMacroUtilWithCurrentMacros();
                        _mameMacroUtilHelper.MaMeMacroUtilCheck(string.Empty, 0, 333);

                    }
                }
            }
        }

        #endregion

        private void OnSurfaceMacroChanged(object sender, ShortcutEventArgs e)
        {
        }

        /// <summary>
        /// Collects, for each connected surface whose name starts with _gemini, the ordered source
        /// list stored for this row type and bank. Surfaces without an entry are left out, so the
        /// result may be empty. With no bank given, the strip's current bank is used, found under
        /// the first segment of the row type, such as "strip2" from "strip2_dskrow". Callers take
        /// the first list that fits in dictionary enumeration order.
        /// </summary>
        private Dictionary<string, List<string>> GetGeminiLookupDictList(string RowType, int? Bank = null)
        {
            Dictionary<string, List<string>> orderedLookupDictionary = new Dictionary<string, List<string>>();
            
            string[] parts = RowType.Split('_');
            GeminiSurfaceBankPerStripe gsbps = new GeminiSurfaceBankPerStripe();
            if (!Bank.HasValue && dictGeminiBankPerStripe.TryGetValue(parts.FirstOrDefault(), out gsbps))
                Bank = gsbps.Bank;

            foreach (string geminiSurface in _connectedSurfaces)
            {
                if (geminiSurface.StartsWith(_gemini))
                {
                    // The lookup key pairs the product with the surface name, the row type and the
                    // bank, so each Gemini surface has its own list for the same row and bank.
                    SurfaceBank sb = new SurfaceBank(_surfaceProduct, geminiSurface, RowType, (int)Bank);
                    List<string> OrderedSourcesLookup = null;
                    if (_lookupDictionary.TryGetValue(sb, out OrderedSourcesLookup))
                    {
                        orderedLookupDictionary[geminiSurface] = OrderedSourcesLookup;
                    }
                }
            }

            return orderedLookupDictionary;
        }

    }


}
