/*
 * Translates between profile shortcut states and the buttons and lamps of hardware control
 * surfaces, working in both directions. Feedback from the profile (TranslateStateChange) is turned
 * into a button index by looking the value up in a per-surface, per-row, per-bank list in
 * _lookupDictionary. That index is cached in _surfaceStateCache and written back as a surface
 * state. Surface presses (HandleShortcut) go the other way: the pressed index is resolved to a
 * value, and a delegated clone of the shortcut is triggered on the profile. Strips whose delegate
 * is a mix out bypass the lookup and are handled through SetMixOutGeminiState.
 * SetGeminiSwitcherSourcesLitStates rebuilds the lit rows of every gemini strip under a lock,
 * while the MiniCS handlers do the same mapping for minics/swit45 with a fixed row table. Several
 * StringBuilder fields are reset and reused across these methods.
 */
using Components.UI.Controls;
using Components.UI.PTZ;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using FrameWork.Debug.CLR;
using Framework.UI.Localization;
using Modules.UI.Shortcut_Delegates.StripMacroUtil;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        #region Shortcut Handling

        /// <summary>
        /// This method handles all State changes and
        /// translates them back to the profile
        /// the surface understands
        /// </summary>
        protected void TranslateStateChange(object sender, FeedbackEventArgs args)
        {
            // Only string values are relayed; an int or a null value ends here, because `is
            // string` is false for null.
            if (!(args.Value is string))
                return;
            // The exact value "framebuffer" (case-sensitive) is never forwarded to a surface.
            if (string.Equals(((string)args.Value), "framebuffer")) return;
            string shortcutName = args.ShortcutName;
            // The first prefix in _rowTypesI that matches wins, so the order of that list decides
            // between overlapping prefixes.
            string rowType_I = _rowTypesI.FirstOrDefault((string strip_me) => args.ShortcutName.StartsWith(strip_me)); // eg stripe1_dskcgselect , first find the stripe_delegate (strip1) type.
            if (!string.IsNullOrEmpty(rowType_I))
            {
                // The first entry of VirtualInputsOptions contained anywhere in the matched row
                // type is taken; null when none match.
                string virtual_input_option = VirtualInputsOptions.FirstOrDefault<string>(me => rowType_I.Contains(me));// then extract the virtual input from rowType_I (eg split1bank1)
                if (!string.IsNullOrEmpty(virtual_input_option))
                {
                    //if delegate is virtual input we mute the delegate by eliminating rowType name part
                    shortcutName = shortcutName.Replace(virtual_input_option + _underline, "");

                    // Only names that become strip shortcuts after the removal are filtered; other
                    // virtual-input names carry on unchecked.
                    if (shortcutName.StartsWith("strip"))
                    {
                        // get strip name
                        string strip = shortcutName.Split('_').FirstOrDefault();
                        // The strip's delegate state is read from the key strip + _delegate; a
                        // non-string state would fail this cast.
                        string delegate_state = (string)m_shortKuts.GetState($"{strip}{_delegate}");
                        // only strips that have valid delegates are relayed
                        if (string.IsNullOrEmpty(delegate_state))
                            return;
                        // The change is kept when the delegate state equals the option or contains
                        // it. Containment lets multi-valued delegate states, such as "a|b", match
                        // any one of their values.
                        if (!virtual_input_option.Equals(delegate_state) && !delegate_state.Contains(virtual_input_option))
                            return;
                    }
                }
            }
            // Lowercased because the lookup lists are searched with an exact IndexOf, so an entry
            // only matches when it is stored in lowercase.
            string shortcutValue = ((string)args.Value).ToLower();

            // The row type is matched on the possibly rewritten name, so a virtual input whose
            // option was removed resolves to its strip's row type.
            var rowType = _rowTypes.FirstOrDefault((rtype) => shortcutName.StartsWith(rtype));
            string rowShortcut = null;

            // Names that start with no known row type are dropped.
            if (string.IsNullOrEmpty(rowType))
                return;

            if (_supportedShortcuts.ContainsKey(rowType))
            {
                // The first supported suffix for which the name starts with rowType_suffix is
                // chosen; a suffix that is a prefix of another must come later in the list, or it
                // shadows the longer one.
                rowShortcut = _supportedShortcuts[rowType].FirstOrDefault((scut) => shortcutName.StartsWith(String.Join("_", rowType, scut)));
            }

            if (!String.IsNullOrEmpty(rowShortcut))
            {
                List<string> strip_delegates;
                // For mix-out strips the bank lamps are recomputed from the delegates' crosspoint
                // states; shortcutValue is not used on that path.
                if (IsDelegateMixOut(rowType, out strip_delegates))
                {
                    SetMixOutGeminiState(rowType, strip_delegates);
                }
                else
                {   // Note : this is only going to happen for the known column names since they alone have a supported shortcut
                    // Every distinct surface and every distinct bank found in the lookup keys are
                    // combined; combinations with no lookup entry are skipped below.
                    foreach (var surface in _lookupDictionary.Keys.Select(k => k.Surface).Distinct())
                    {
                        bool isGemini = surface.StartsWith(_gemini);
                        if (!_surfaceStateCache.ContainsKey(surface))
                        {
                            // The per-surface cache is created on first use.
                            _surfaceStateCache[surface] = new Dictionary<string, int>();
                        }
                        foreach (var bank in _lookupDictionary.Keys.Select(k => k.Bank).Distinct())
                        {
                            SurfaceBank control = new SurfaceBank(_surfaceProduct, surface, rowType, bank);
                            if (_lookupDictionary.ContainsKey(control))
                            {
                                //We now need to do an InexOf on the value of the state
                                int state = _lookupDictionary[control].IndexOf(shortcutValue);
                                // For example, surface "s", bank 2, row type "r" and shortcut "x"
                                // give the key "s_bank2_r_x". A gemini surface drops the bank
                                // number and gives "s_bank_r_x", since its bank comes from
                                // dictGeminiBankPerStripe instead.
                                string gemini_bank = isGemini ? string.Empty : bank.ToString();
                                string cacheKey = string.Format("{0}_bank{1}_{2}", surface, gemini_bank, String.Join("_", rowType, rowShortcut));

                                // This instance is only a placeholder; TryGetValue overwrites it.
                                GeminiSurfaceBankPerStripe gs_bank = new GeminiSurfaceBankPerStripe();

                                // A gemini surface only updates the bank assigned to this stripe.
                                // A stripe with no assigned bank falls through, so every bank is
                                // written to the same bank-less key.
                                if (isGemini && dictGeminiBankPerStripe.TryGetValue(rowType, out gs_bank) && control.Bank != gs_bank.Bank)
                                    continue;

                                // The cache is updated even for surfaces that are not connected.
                                _surfaceStateCache[surface][cacheKey] = state;

                                // The missing-surface message is logged at most once, because this
                                // method never resets the flag.
                                if (_connectedSurfaces.Count() == 0 && !_HasFailedDueToMissingSurface)
                                {
                                    DebugOut.FrameworkDebugOutput("Tried to send product/surface states but there was no surface connected", "UISURF");
                                    _HasFailedDueToMissingSurface = true;
                                }
                                if (_connectedSurfaces.Contains(surface))
                                {
                                    // Gemini dsk row select states are one-based, so index 0 is
                                    // sent as 1 and -1 (not found) as 0; all other states are sent
                                    // as the zero-based index.
                                    if (isGemini && cacheKey.EndsWith("_dskrow_select"))
                                        m_shortKuts.SetState(cacheKey, (state + 1), silent: true);
                                    else
                                        m_shortKuts.SetState(cacheKey, state, silent: true);
                                
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the gemini bank row states of a strip whose delegate is a mix out.
        /// This is needed as the gemini only allows the switcher
        /// to use banks.
        /// </summary>
        void SetMixOutGeminiState(string strip, List<string> StripeDelegates)
        {
            // Stays empty unless every delegate reports the same crosspoint state.
            string mixOutState = string.Empty;
            // The first three characters of the first delegate name form the lookup column name.
            // The list must be non-empty, because First throws on an empty list.
            var delegatePrefix = new string(StripeDelegates.First().Take(3).ToArray());
            List<string> DelStateValues = new List<string>();
            foreach(string delegateName in StripeDelegates)
            {
                // Delegates whose names start with _mix read the first output crosspoint suffix;
                // all others read the second.
                var output_crosspoint = delegateName.StartsWith(_mix) ?  _stripe_output_crosspoint_suffix[0]:_stripe_output_crosspoint_suffix[1];
                // The shared builder is cleared before each use so that earlier names do not leak
                // into the key.
                sbMixOutShortcut.Length = 0;
                sbMixOutShortcut.Append(delegateName).Append(output_crosspoint);
                DelStateValues.Add((string)m_shortKuts.GetState(sbMixOutShortcut.ToString()));
            }
            // For example, the states "c1","c1" give "c1", while "c1","c2" or a null first state
            // leave mixOutState empty.
            if(DelStateValues.All(item=>item == DelStateValues.First()) && DelStateValues.First()!=null) 
                mixOutState = DelStateValues.First();
            sbMixOutName.Length = 0;
            // Keys are matched case-insensitively; an empty mixOutState can only match an empty
            // key.
            KeyValuePair<string, string> ui_surf_mapKeyPair = dictUI2SurfaceMappings.Where(x => x.Key.ToLower() == mixOutState.ToLower()).FirstOrDefault();
            // The display name is resolved in this order: the mapped surface name if it is
            // non-empty; "-1" when the delegates disagree; the column's lowercased
            // CustomShortName; otherwise an empty string.
            sbMixOutName.Append(ControlsHelper.IsKeyValuePairNotDefault(ui_surf_mapKeyPair)
                    && !String.IsNullOrEmpty(ui_surf_mapKeyPair.Value)
                    ? ui_surf_mapKeyPair.Value
                    : String.IsNullOrEmpty(mixOutState)
                    ? "-1"
                    : ColumnList.GetColumnList().GetColumnById(mixOutState) is Column column
                    ? column.CustomShortName.ToLower()
                    : "");
            // Must match the column name under which the gemini lookup lists are stored.
            string columnNameWithOutSwitchOut = $"{strip}{_underline}{delegatePrefix}";
            // Only connected surfaces are updated, and of those only gemini ones.
            foreach (var surface in _connectedSurfaces)
            {
                if (surface.StartsWith(_gemini))
                {
                    GeminiSurfaceBankPerStripe gs_bank = new GeminiSurfaceBankPerStripe();
                    // Nothing is written unless the strip has an assigned bank and that bank's
                    // lookup list is non-empty.
                    if (dictGeminiBankPerStripe.TryGetValue(strip, out gs_bank)
                        && GetGeminiLookupDictList3(columnNameWithOutSwitchOut, surface).TryGetValue((Bank)gs_bank.Bank, out List<string> lookupDictList)
                        && lookupDictList.Count() != 0)
                    {
                        // The resolved name is lowercased before the search; a name not in the
                        // list, such as "-1" or "", gives -1 and unlights the a and c rows.
                        int eff_channel_index_in_list = lookupDictList.IndexOf(sbMixOutName.ToString().ToLower());
                        _sbGeminiBankShortcut.Length = 0;
                        //in the aux case this will set ac:1, bd:-1, ca:1 and db:-1
                        //1 is the crosspoint number that sets effect on the switcher bus with crosspoint 1
                        _sbGeminiBankShortcut.Append(surface).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_a_row]);
                        // Each row is written only when its state is missing or is an int with a
                        // different value. A non-int existing state is left untouched.
                        if (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) == null || (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) is int acState && acState != eff_channel_index_in_list))
                            m_shortKuts.SetState(_sbGeminiBankShortcut.ToString(), eff_channel_index_in_list);

                        _sbGeminiBankShortcut.Length = 0;
                        _sbGeminiBankShortcut.Append(surface).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_b_row]);
                        // The b and d rows are always driven to -1, so only the a and c rows show
                        // the mix-out source.
                        if (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) == null || (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) is int bdState && bdState != -1))
                            m_shortKuts.SetState(_sbGeminiBankShortcut.ToString(), -1);

                        _sbGeminiBankShortcut.Length = 0;
                        _sbGeminiBankShortcut.Append(surface).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_c_row]);
                        if (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) == null || (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) is int caState && caState != eff_channel_index_in_list))
                            m_shortKuts.SetState(_sbGeminiBankShortcut.ToString(), eff_channel_index_in_list);

                        _sbGeminiBankShortcut.Length = 0;
                        _sbGeminiBankShortcut.Append(surface).Append(_gemini_bank_prefix).Append(strip).Append(rowToggle[_d_row]);
                        if (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) == null || (m_shortKuts.GetState(_sbGeminiBankShortcut.ToString()) is int dbState && dbState != -1))
                            m_shortKuts.SetState(_sbGeminiBankShortcut.ToString(), -1);
                    }
                }
            }
            sbMixOutName.Length = sbMixOutShortcut.Length;
        }

        /// <summary>
        /// Handles Shortcuts coming from profile and
        /// translates them into shortcuts the surface
        /// inderstands
        /// </summary>
        protected void HandleShortcut(object sender, ShortcutEventArgs args)
        {
            // The name is expected to have the form surface_rowN_shortcut…; anything with fewer
            // than three parts is not a row shortcut.
            string[] parts = args.ShortcutName.Split('_');

            if (parts.Length <= 2)
                return;
            // this indicates the color of the value sent to the delegated row.
            int value = 0;

            // A string containing any digit is reduced to the number ExtractNumberAtEnd returns,
            // minus one. For example, the existing mapping "AUX6" gives 5.
            if (args.Value is string argsStrVal && argsStrVal.Any(char.IsDigit))
            {
                value = ControlsHelper.ExtractNumberAtEnd(argsStrVal) - 1;
            }
            else if (!(args.Value is int) || (((int)args.Value) < 0))
            {
                return;
            }

            //this stores the index/column number of the value that needs to be sent
            var indexValue = (args.Value is string) ? value : (int)args.Value;
            var surface = parts[0];
            int position = 1;
            string rowType = null;
            // The bank is the last character of the second part, so "bank2" gives 2. TryParse sets
            // position to 0 when that character is not a digit, replacing the initial 1.
            Int32.TryParse(parts[1].Last().ToString(), out position);
            // For example, "s_bank1_main_a_row" gives "main_a_row".
            string rowShortcut = string.Join("_", parts.Skip(2)); // This selects all parts after surface & row number
            if (rowShortcut.StartsWith("toggle"))
            {
                //This prevents a situation where MIcsSimpleToggle shortcuts are translated incorrectly
                rowShortcut = "main_" + rowShortcut;
            }

            // The first _rowTypes entry that is a prefix of rowShortcut decides the row; when none
            // matches, the press is ignored.
            foreach (var r in _rowTypes)
            {
                if (rowShortcut.StartsWith(r))
                {
                    rowType = r;
                    break;
                }
            }

            bool isGemini = surface.StartsWith(_gemini);
            if (!string.IsNullOrEmpty(rowType))
            {
                List<string> strip_delegates;
                // For mix-out strips only the ac row toggle is translated; presses on other rows
                // of such a strip do nothing.
                if (IsDelegateMixOut(rowType, out strip_delegates))
                {
                    // handle all Aux Or MixOut Row toggles
                    if (args.ShortcutName.EndsWith("rowtoggle_ac_row"))
                    {
                        foreach (var strip_del in strip_delegates)  
                        {
                            // Mirrors the column name built in SetMixOutGeminiState: the row type,
                            // an underscore, then the first three characters of the delegate.
                            string strip = $"{rowType}_{new string(strip_del.Take(3).ToArray())}";
                            foreach (var surf in _connectedSurfaces)
                            {
                                if (surf.StartsWith(_gemini))
                                {
                                    GeminiSurfaceBankPerStripe gs_bank = new GeminiSurfaceBankPerStripe();
                                    // Requires an assigned bank for the stripe and a non-empty
                                    // lookup list for that bank on this surface.
                                    if (dictGeminiBankPerStripe.TryGetValue(rowType, out gs_bank) && GetGeminiLookupDictList3(strip, surf).TryGetValue((Bank)gs_bank.Bank, out List<string> lookupDictList) && lookupDictList.Count() != 0)
                                        {
                                        // ElementAtOrDefault returns null past the end of the
                                        // list, so presses beyond the bank's entries are dropped.
                                        string effectiveLookupValue = lookupDictList.ElementAtOrDefault(indexValue);
                                        if (!string.IsNullOrEmpty(effectiveLookupValue))
                                        {
                                            var output_crosspoint = strip_del.StartsWith(_mix) ? _stripe_output_crosspoint_suffix[0] : _stripe_output_crosspoint_suffix[1];
                                            StringBuilder sb = new StringBuilder(); 
                                            // The surface name is mapped back to a UI key by
                                            // value. Otherwise it is tried as a column id, then as
                                            // a custom short name, and the lowercased id is sent.
                                            // When nothing matches, an empty value is still
                                            // triggered.
                                            KeyValuePair<string, string> ui_surf_mapKeyPair = dictUI2SurfaceMappings.Where(KV => KV.Value.Equals(effectiveLookupValue)).FirstOrDefault();
                                            if (ControlsHelper.IsKeyValuePairNotDefault(ui_surf_mapKeyPair))
                                                sb.Append(ui_surf_mapKeyPair.Key);
                                            else
                                            {
                                                Column aux = ColumnList.GetColumnList().GetColumnById(effectiveLookupValue);
                                                if (aux == null)
                                                    aux = ColumnList.GetColumnList().GetColumnByCustomShortName(effectiveLookupValue);
                                                if (aux != null)
                                                    sb.Append(aux.Id.ToLower());
                                            }
                                            // The clone is marked CreatedByDelegate and the
                                            // original is marked Delegated, so each handler can
                                            // tell forwarded shortcuts apart. One trigger is sent
                                            // per delegate and per connected gemini surface.
                                            var mockShortcutEventArg = args.Clone();
                                            mockShortcutEventArg.ShortcutName = strip_del + output_crosspoint;
                                            mockShortcutEventArg.CreatedByDelegate = true;
                                            mockShortcutEventArg.Value = sb.ToString();
                                            args.Delegated = true;
                                            m_shortKuts.TriggerShortcut(mockShortcutEventArg.ShortcutName, mockShortcutEventArg, ShortcutProcessing.Input, args.IsLogged);
                                            sb.Length = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Gemini surfaces take the bank assigned to the stripe; other surfaces use the
                    // bank number parsed from the name.
                    GeminiSurfaceBankPerStripe gs_bank = new GeminiSurfaceBankPerStripe();
                    SurfaceBank control = default;
                    if (isGemini)
                    {
                        if (dictGeminiBankPerStripe.TryGetValue(rowType, out gs_bank))
                            control = new SurfaceBank(_surfaceProduct, surface, rowType, gs_bank.Bank);
                    }
                    else
                        control = new SurfaceBank(_surfaceProduct, surface, rowType, position);
                    if (_lookupDictionary.ContainsKey(control))
                    {
                        // Build the actual shortcut here
                        bool isProcampToggle = rowShortcut.EndsWith("_toggle_procamp");
                        bool isLiveToggle = rowShortcut.EndsWith("_toggle_livematte");
                        bool isDskRowSelect = rowShortcut.EndsWith("_dskrow_select");
                        if (isProcampToggle || isLiveToggle)
                        {

                            // conver the value to a index for EG 64IK:6 -=> AUX6 => 5 , value <=> index
                            int index = (int)(Math.Log(indexValue, 2));
                            // Positions outside the bank's list end the press.
                            if (index >= _lookupDictionary[control].Count() || index < 0)
                                return;

                            var virtualInputColumnId = _lookupDictionary[control][index];
                            // Looked up by name here, whereas the other lookups in this file use
                            // id or custom short name.
                            var virtualInputColumn = ColumnList.GetColumnList().GetColumnByName(virtualInputColumnId);
                            // To Toggle on the virtual input's procamp or livematte
                            if (virtualInputColumn != null && virtualInputColumn.Input != null)
                            {
                                if (isProcampToggle)
                                {
                                    // The procamp toggle flips IsUiEnabled and sends no delegated
                                    // shortcut.
                                    virtualInputColumn.Input.Procamp.IsUiEnabled = !virtualInputColumn.Input.Procamp.IsUiEnabled;
                                    return;
                                }
                                else if (isLiveToggle)
                                {
                                    virtualInputColumn.Input.Matte.IsUiEnabled = !virtualInputColumn.Input.Matte.IsUiEnabled;
                                }
                            }
                            // Both toggles end here, including when the column or its input is
                            // missing.
                            return;
                        }else if (isDskRowSelect)
                        {
                            // Only the four strip row types are checked for macro util mode.
                            if(rowType == "strip1" || rowType == "strip2" || rowType == "strip3" || rowType == "strip4")
                            {
                                var strip_delegateName = m_shortKuts.GetState($"{rowType}{_delegate}") as string;
                                if(strip_delegateName != null)
                                {
                                    // The delegate id is the text before the first '|' of the
                                    // delegate state.
                                    var strip_delegateId = strip_delegateName.Split('|')[0];
                                    MaMeMacroUtil maMeMacroUtil = _mameMacroUtilHelper.GetMaMeMacroUtil(strip_delegateId);
                                    if (maMeMacroUtil != null)
                                    {
                                        if (maMeMacroUtil.MacroUtilMode4Mame == MaMeMacroUtil.MacroUtilMode.MacroUtilMode)
                                        {
                                            // Row and button are sent one-based. For example,
                                            // active key row 0 and indexValue 2 give
                                            // "<id>.mac.util row1 btn3".
                                            m_shortKuts.TriggerShortcut("surface_macro", $"{strip_delegateId}.mac.util row{maMeMacroUtil.CurrentActiveDskKeyRow + 1} btn{indexValue + 1}");
                                            return;
                                        }
                                        else if (maMeMacroUtil.MacroUtilMode4Mame == MaMeMacroUtil.MacroUtilMode.MacroUtilStanby)
                                        {
                                            // In standby mode the press is swallowed; in any other
                                            // mode, or with no util, it falls through to normal
                                            // translation.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        //This if will allow gemini to correctly translate standard shortcuts as well as color selection to the appropriate indexed value.
                        if (_lookupDictionary[control].Count() > indexValue)
                        {
                            string value_from_index = _lookupDictionary[control][indexValue];
                            object effectiveValue = value_from_index;
                            string meta_data = "named_input";
                            // Values listed in _colorGroupTranslations become color-group
                            // selections, except on row toggles. "_row" is rewritten to "_select",
                            // and the suffix changes from named_input to color_group.
                            if (_colorGroupTranslations.ContainsKey(value_from_index) && !rowShortcut.Contains("rowtoggle"))
                            {
                                effectiveValue = _colorGroupTranslations[value_from_index];
                                meta_data = "color_group";
                                if (!rowShortcut.Contains("rowtoggle"))
                                {
                                    rowShortcut = rowShortcut.Replace("_row", "_select");
                                }

                                //unlatch color selection if user presses the same button.
                                var currentState = m_shortKuts.GetState(String.Join("_", rowShortcut, meta_data));
                                // Pressing the color that is already selected sends -1, which
                                // clears the selection; the check only applies when both values
                                // are ints.
                                if (currentState is int && effectiveValue is int && (int)currentState == (int)effectiveValue)
                                {
                                    effectiveValue = -1;
                                }
                            }
                            var mockShortcutEventArg = args.Clone();
                            // For example, rowShortcut "main_a_row" with a plain input gives
                            // "main_a_row_named_input", triggered as input with the looked-up
                            // value.
                            mockShortcutEventArg.ShortcutName = String.Join("_", rowShortcut, meta_data);
                            mockShortcutEventArg.CreatedByDelegate = true;
                            mockShortcutEventArg.Value = effectiveValue;
                            args.Delegated = true;
                            m_shortKuts.TriggerShortcut(mockShortcutEventArg.ShortcutName, mockShortcutEventArg, ShortcutProcessing.Input, args.IsLogged);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method converts the delegate shortcut to a gemini profile command
        /// '...From the perspective of the gemini profile, the "strip" prefix for a shortcut associated
        /// with a delegate is associated with the actual gemini profile part coming
        /// " e.g., gemini_strip_dskrowselect --->>> strip_delegate_select (delegate_select row button)
        /// and we need to convert it to gxxxxxxr4am32              (actual delegate), so
        /// this is us taking care of that.''
        /// </summary>
        private void SetGeminiSwitcherSourcesLitStates()
        {
            // Serializes calls to this method, which reuses the shared builder fields throughout.
            lock (objGemini)
            {

                // Every builder starts empty, so text from an earlier call or an interrupted pass
                // cannot prefix the keys built below.
                _sbDskDelegateSelectShortCUt.Clear();
                _sbLayerFlagShortCut.Clear();
                _sbShortCut.Clear();
                _sbState.Clear();
                _sbGeminiBankShortcut.Clear();
                _sbDelegateShortCut.Clear();
                _sbDelegateState.Clear();
                _sbStripDelegateState.Clear();

                // Nothing is lit while no gemini is connected.
                if (GeminiConnected)
                //To avoid shortcuts called in unconfigured chassis
                {
                    // loop per stripe
                    // for each row loop per delegate => check if layer row alows the effect that has the state 
                    // for each delegate check state -> check state_in_lookup_dict for the effected row -> set active_val
                    foreach (var strip in _stripes_prefix)
                    {
                        // The delegate key strip + _delegate is built and its state appended; a
                        // null state appends nothing. Both builders are cleared at the end of each
                        // strip.
                        _sbDelegateState.Append(m_shortKuts.GetState(_sbDelegateShortCut.Append(strip).Append(_delegate).ToString()));
                        if (!string.IsNullOrEmpty(_sbDelegateState.ToString()))
                        {
                            //this cahnged as there may be delegates with multiple values -> "master|cleanfeed"
                            bool mainBusWasSelected = _sbDelegateState.ToString().Equals(_main);
                            List<string> multipleValues = _sbDelegateState.ToString().Split('|').ToList();
                            // expect that in any multiple value case the delegates are mixout only for now. 
                            multipleValues.Sort();
                            var delegateRole = multipleValues.First();

                            // 1. check if current delegate is Mix Out.
                            if (_stripe_mix_out_middle.Contains(delegateRole))
                            {
                                // set mix out state
                                SetMixOutGeminiState(strip, multipleValues);
                            }
                            else
                            {
                                // Each source row is decided independently; rows that are not
                                // enabled are left as they are.
                                foreach (var rowType in _source_middle)
                                {
                                    // Each row, including one left early by continue, starts from empty builders.
                                    _sbDskDelegateSelectShortCUt.Clear();
                                    _sbLayerFlagShortCut.Clear();
                                    _sbShortCut.Clear();
                                    _sbState.Clear();
                                    _sbGeminiBankShortcut.Clear();
                                    _sbStripDelegateState.Clear();
                                    // Rows ending with _row are gated by the strip's layer flag
                                    // bits; all other rows are gated by the dsk select flags.
                                    bool isDeviceBoardRow = rowType.EndsWith(_row);
                                    bool enabled = false;
                                    if (isDeviceBoardRow)
                                    {
                                        // check the layer and row allows the input from the devices to passin.
                                        object value_layer_select = m_shortKuts.GetState(_sbLayerFlagShortCut.Append(strip).Append(rowLayerflag[rowType]).ToString());
                                        if (value_layer_select != null)
                                        {
                                            // The flag may be stored as a long or an int; any
                                            // other type skips the row. When the main bus is
                                            // selected, the flag is treated as 1.
                                            long program_row_value = 0;
                                            if (mainBusWasSelected)
                                            {
                                                //R1 protime row value should be 1 regardless
                                                program_row_value = 1;
                                            }
                                            else if (value_layer_select is long)
                                            {
                                                program_row_value = (long)value_layer_select;
                                            }
                                            else if (value_layer_select is int)
                                            {
                                                program_row_value = Convert.ToInt64(value_layer_select);
                                            }
                                            else
                                                continue;

                                            // A zero layer flag is stored back as 1, and the row
                                            // is skipped for this pass.
                                            if (program_row_value == 0)
                                            {
                                                program_row_value = 1;
                                                //set 1 to the state variable row outside the for loop or...
                                                m_shortKuts.SetState(_sbLayerFlagShortCut.ToString(), program_row_value);
                                                continue;
                                            }
                                            //r1am1 r5am16 r4am8 r3am4 r2am2
                                            if ((rowLayerIndex[rowType] & program_row_value) == rowLayerIndex[rowType])
                                                enabled = true;
                                        }
                                    }
                                    else
                                    {
                                        //this is when the row is one of presetsrolls,chokeout, dsk,staff1,staff2,colr1,colr1,color2,enhancde
                                        // since these are dsk selected the dsk select flag should be checked 
                                        object dsk_select_state = m_shortKuts.GetState(_sbDskDelegateSelectShortCUt.Append(strip).Append(dskDelegateSelect).ToString());
                                        if (dsk_select_state != null)
                                        {
                                            long program_row_value = 0;
                                            if (dsk_select_state is long)
                                            {
                                                program_row_value = (long)dsk_select_state;
                                            }
                                            else if (dsk_select_state is int)
                                            {
                                                program_row_value = Convert.ToInt64(dsk_select_state);
                                            }
                                            else
                                                continue;
                                            //eg . chokeout is selected so the dsksource and chokeout should lit lit . this is the and 2 operation to mat
                                            if (((dskSelectedflag[rowType] & program_row_value) == dskSelectedflag[rowType]) && !enabled)
                                            {
                                                enabled = true;
                                            }
                                        }
                                    }


                                    if (enabled)
                                    {
                                        // this state just get the delegated row eg .. gemini_st1rip1_delegate -> one string value -> "clean_feed|target_stripe"
                                        _sbStripDelegateState.Append(strip).Append(_delegate);
                                        // The first pipe-separated value is taken as stored, not
                                        // the sorted role, and prefixes the named-input key: value
                                        // + row type + _named_input_suffix.
                                        string delegateInfo = (string)m_shortKuts.GetState(_sbStripDelegateState.ToString());
                                        if (!String.IsNullOrEmpty(delegateInfo))
                                        {
                                            //compose input state shortcut
                                            _sbShortCut.Append(
                                                            delegateInfo.Split('|').FirstOrDefault())
                                                        .Append(rowType).Append(_named_input_suffix);

                                            // The stored state is a column id; an empty state
                                            // lights nothing.
                                            _sbState.Append(m_shortKuts.GetState(_sbShortCut.ToString()));
                                            if (!String.IsNullOrEmpty(_sbState.ToString()))
                                            {
                                                foreach (var connected_surface in _connectedSurfaces)
                                                {
                                                    if (connected_surface.StartsWith(_gemini))
                                                    {
                                                        GeminiSurfaceBankPerStripe gs_bank = new GeminiSurfaceBankPerStripe();
                                                        if (dictGeminiBankPerStripe.TryGetValue(strip, out gs_bank)
                                                          && GetGeminiLookupDictList3(strip, connected_surface).TryGetValue((Bank)gs_bank.Bank, out List<string> lookupDictList)
                                                          && lookupDictList.Count() != 0)
                                                        {
                                                            //Basic State vs Value in Bank
                                                            var led_state_column = ColumnList.GetColumnList().GetColumnById(_sbState.ToString());
                                                            if (led_state_column != null)
                                                            {

                                                                //Basic State in bank
                                                                var index_in_ref_bank = lookupDictList.IndexOf(led_state_column.CustomShortName);
                                                                // Device rows use their rowToggle key; other rows
                                                                // share the strip's dsk row select key.
                                                                _sbGeminiBankShortcut.Append(connected_surface).Append(_gemini_bank_prefix).Append(strip).Append(isDeviceBoardRow ? rowToggle[rowType] : _dskrow_select_suffix);

                                                                if (_sbGeminiBankShortcut.ToString().EndsWith("_dskrow_select"))
                                                                {
                                                                    // The dsk row select state is written as a one-based
                                                                    // string, so a missing column (-1) is written as
                                                                    // "0". Other rows get the zero-based int index.
                                                                    m_shortKuts.SetState(_sbGeminiBankShortcut.ToString(), (index_in_ref_bank + 1).ToString());
                                                                }
                                                                else
                                                                {
                                                                    m_shortKuts.SetState(_sbGeminiBankShortcut.ToString(), index_in_ref_bank);
                                                                }

                                                            }
                                                            // Cleared per surface so that the next gemini
                                                            // surface builds its key from scratch.
                                                            _sbGeminiBankShortcut.Length = 0;
                                                        }
                                                    }
                                                }
                                            }
                                            enabled = true;
                                        }
                                    }
                                }
                            }
                        }
                        _sbDelegateShortCut.Length = 0;
                        _sbDelegateState.Length = 0;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// This Method relays commands to the Gemini Profile:
        /// 1) It maps states to a user selected column's actual state
        /// 2) It gives the appropriate response to Surface Lighting shortcuts (Shows enabled/disabled)
        /// </summary>
        /// <param name="sender"> Calling object </param>
        /// <param name="args"> Event Args, including shortcut name and value</param>
        protected void HandleMiniCSShortcut(object sender, ShortcutEventArgs args)
        {
            // Any name not starting with "swit45" is treated as minics.
            string _surface = args.ShortcutName.StartsWith("swit45") ? "swit45" : "minics";
            // Maps each bank row shortcut of the surface to the row type whose lookup list holds
            // its values.
            Dictionary<string, string> rowandSurfaceMapping = new Dictionary<string, string>()
            {
                {$"{_surface}_bank1_a_row","main" },
                {$"{_surface}_bank1_b_row","main" },
                {$"{_surface}_bank1_toprow","virtualinputs_dskrow" },
                {$"{_surface}_bank2_a_row","main" },
                {$"{_surface}_bank2_b_row","main" },
                {$"{_surface}_bank2_toprow","virtualinputs_dskrow" },
            };

            SurfaceBank surfacebank = default;

            // The bank whose list is used comes from the Alt state, not from the bank in the name.
            // For example, "minics_bank1_a_row" with Alt set reads bank 2's list.
            int bank = _cS.Alt ? 2 : 1;
            String mapped_row_type = String.Empty;
            // Shortcuts that are not in the mapping are ignored.
            if (rowandSurfaceMapping.TryGetValue(args.ShortcutName, out mapped_row_type))
            {
                surfacebank = new SurfaceBank(_surfaceProduct, _surface, mapped_row_type, bank);
                List<string> lookupDictList = null;
                if (_lookupDictionary.TryGetValue(surfacebank, out lookupDictList))
                {
                    // Only an int position within the list is translated.
                    if (args.Value is int position && position >= 0 && position < lookupDictList.Count())
                    {
                        // For example, "minics_bank2_a_row" becomes "minics_a_row_named_input".
                        string actualShortcut = args.ShortcutName.Replace("_bank1", String.Empty).Replace("_bank2", String.Empty) + $"_{"named_input"}";
                        string actualValue = lookupDictList[position];
                        // Empty list entries are not sent; the value is triggered directly rather
                        // than as a delegated clone.
                        if (!String.IsNullOrEmpty(actualValue))
                            m_shortKuts.TriggerShortcut(actualShortcut, actualValue);
                    }
                }
            }
        }

        /// <summary>
        /// This Method relays commands to the Surfaces:
        /// It maps states to a user selected column's actual state
        /// </summary>
        /// <param name="sender"> Calling object </param>
        /// <param name="args"> Event Args, including shortcut name and value</param>
        protected void HandleMiniCSState(object sender, FeedbackEventArgs args)
        {
            string _surface = args.ShortcutName.StartsWith("swit45") ? "swit45" : "minics";

            // The value is treated as a column index; other types are ignored.
            if (args.Value is int position)
            {
                // Slot 0 is empty, so the bank number (1 or 2) indexes its state name directly.
                Dictionary<string, List<string>> rowWithSurfaceMapping = new Dictionary<string, List<string>>()
                {
                    { $"{_surface}_a_row",      new List<string>() { String.Empty, $"{_surface}_bank1_a_row", $"{_surface}_bank2_a_row"} },
                    { $"{_surface}_b_row",      new List<string>() { String.Empty, $"{_surface}_bank1_b_row", $"{_surface}_bank2_b_row"} },
                    { $"{_surface}_toprow",     new List<string>() { String.Empty, $"{_surface}_bank1_toprow", $"{_surface}_bank2_toprow"} },
                };

                // A position with no column leaves every state unchanged.
                Column aux = ColumnList.GetColumnList().GetColumnByColumnIndex(position);
                // Text from the first '(' on is ignored. The top row reads the
                // virtualinputs_dskrow list; every other row reads main.
                string itemToPopulateForList = String.Equals(args.ShortcutName.Split('(')[0], $"{_surface}_toprow") ? "virtualinputs_dskrow" : "main";
                // Both branches of this expression yield _surface.
                string surface = (String.Equals(args.ShortcutName.Split('(')[0], $"{_surface}_toprow") ? $"{_surface}_bank1_toprow" : String.Empty)
                    == $"{_surface}_bank1_toprow" ? (_surface == "swit45") ? "swit45" : "minics" : _surface;
                if (aux != null)
                {
                    if (_connectedSurfaces.Contains(surface))
                    {
                        // Both banks are updated. For example, a column at position 3 in bank 1
                        // and absent from bank 2 sets bank 1's state to 3 and bank 2's to -1.
                        foreach (var bank in Enumerable.Range(1, 2))
                        {
                            SurfaceBank control = new SurfaceBank(_surfaceProduct, surface, itemToPopulateForList, bank);

                            List<string> lookupDictList = new List<string>();
                            if (_lookupDictionary.TryGetValue(control, out lookupDictList))
                            {
                                //We now need to do an InexOf on the value of the state
                                int state = lookupDictList.IndexOf(aux.Id.ToLower());
                                string fullState = rowWithSurfaceMapping[args.ShortcutName.Split('(')[0]][bank];
                                m_shortKuts.SetState(fullState, state);
                            }
                        }

                    }
                }
            }
        }
    }
}
