/*
 * Part of the surface delegate that reacts to bank and modifier-key changes on the control
 * surfaces. It reads row label lists from _lookupDictionary through SurfaceBank keys and turns
 * Gemini row ids into display labels per bank. It also copies the named input chosen by each
 * stripe's delegate flags into per-stripe state. On modifier-key events it redraws the Gemini
 * display and republishes DSK or select-input state. All state is read and written through
 * m_shortKuts by string key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;


using FrameWork.Win32Utilities;
using FrameWork.Versions.Base.CLR;

using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.CG;
using Components.UI.IsoMonitors;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.Macros.Controls;
using Components.UI.Config;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
using Components.UI.Controls;
using Components.UI.PTZ;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        /// <summary>
        /// Builds the display labels of the Gemini row named by RowType for banks 1 to 4, one label
        /// per id in the lookup list, so positions line up with the surface keys. A bank with no
        /// lookup entry is left out of the result rather than given an empty list. Any exception is
        /// logged and ends the loop, and the banks filled before it are still returned.
        /// </summary>
        public Dictionary<Bank, List<string>> GetGeminiLookupDictList3(string RowType, string Gemini = "gemini")
        {
            var gemini_dictUI2SurfaceMappings = new Dictionary<Bank, List<string>>();
            
            try
            {
                List<int> lBanks = new List<int> { 1, 2, 3, 4 };
                foreach (int bank in lBanks)
                {
                    SurfaceBank sb = new SurfaceBank(_surfaceProduct, Gemini, RowType, bank);
                    List<string> lGeminiLabels = new List<string>();

                    // With no lookup table every bank is skipped and the result is an empty
                    // dictionary.
                    if (_lookupDictionary != null && _lookupDictionary.TryGetValue(sb, out var lGlo))
                    {
                        foreach (var banks in lGlo)
                        {
                            var column = (Column)null;
                            // A mix-out name matches when its key, with whitespace removed and
                            // lowercased, equals the id; e.g. a key "Mix Out 1" matches the id
                            // "mixout1".
                            var kvMixOutNames   = TheMixOutNames.FirstOrDefault(KV => Components.UI.Controls.ControlsHelper.RemoveWhitespace(KV.Key).ToLower().Equals(banks));
                            // This match is on the mapping's value, and the label added for it is
                            // that value, which equals the id itself.
                            var kvDictUI2Surface = dictUI2SurfaceMappings.FirstOrDefault(KV => KV.Value.Equals(banks));                                                        
                            // Labels are resolved in this order: mix-out name, mapping value,
                            // column short name, one of the four color names kept as-is, else an
                            // empty string. Each id therefore adds exactly one label.
                            if (kvMixOutNames.IsKeyValuePairNotDefault())
                                lGeminiLabels.Add(kvMixOutNames.Value);
                            else if (kvDictUI2Surface.IsKeyValuePairNotDefault())
                                lGeminiLabels.Add(kvDictUI2Surface.Value);
                            else if ((column = ColumnList.GetColumnList().GetColumnById(banks)) != null)
                                lGeminiLabels.Add(column.CustomShortName);
                            else if (banks.FastEquals("green") || banks.FastEquals("gold") || banks.FastEquals("blue") || banks.FastEquals("red"))
                                lGeminiLabels.Add(banks);
                            else
                                lGeminiLabels.Add(string.Empty);
                        }

                        // Each bank number maps to its Bank enum member, and the list built above
                        // is stored without copying.
                        if (bank == 1)
                            gemini_dictUI2SurfaceMappings[Bank.Bank1] = lGeminiLabels;
                        else if (bank == 2)
                            gemini_dictUI2SurfaceMappings[Bank.Bank2] = lGeminiLabels;
                        else if (bank == 3)
                            gemini_dictUI2SurfaceMappings[Bank.Bank3] = lGeminiLabels;
                        else if (bank == 4)
                            gemini_dictUI2SurfaceMappings[Bank.Bank4] = lGeminiLabels;
                    }
                }
            }
            catch (Exception e)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}", "Exception", e.Message));
            }

            return gemini_dictUI2SurfaceMappings;
        }

        /// <summary>
        /// For each stripe with a delegate key, reads that stripe's AC toggle, BD toggle and
        /// DSK-row flags. It copies the named input of the row each flag selects into a per-stripe
        /// key built from the stripe and delegate key. A flag not stored as a boxed long is
        /// ignored, because the is long test fails for a boxed int. A missing source input leaves
        /// the target key unchanged.
        /// </summary>
        private void UpdateGeminiSurfacesWhenBankChanges()
        {
            foreach (string stripe in _stripes_prefix)
            {
                var usedKey = m_shortKuts.GetState(stripe + "_delegate") as string;
                if (usedKey != null)
                {
                    // Only the text before the first '|' names the delegate; e.g. "cs850|x" gives
                    // "cs850", and a value with no '|' is used whole.
                    string sKey = usedKey.Split('|').First();

                    // AC toggle: flag 1 copies the A row input, 2 the C row and 3 the A row; any
                    // other value copies nothing.
                    object _fvAcDelegate = m_shortKuts.GetState(stripe + "_select_rowtoggle_ac_delegate_flags");
                    if (_fvAcDelegate is long)
                    {
                        long fvAcDelegate = (long)_fvAcDelegate;
                        if (fvAcDelegate == 1)
                        {
                            var v = m_shortKuts.GetState(sKey + "_a_row_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_rowtoggle_ac_row_named_input", stripe, sKey), v,  string.Empty,  true);
                            }
                        }
                        else if (fvAcDelegate == 2)
                        {
                            var v = m_shortKuts.GetState(sKey + "_c_row_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_rowtoggle_ac_row_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                        // Standing outside the else-if chain does not change the outcome, since 3
                        // can never match 1 or 2.
                        if (fvAcDelegate == 3)
                        {
                            var v = m_shortKuts.GetState(sKey + "_a_row_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_rowtoggle_ac_row_named_input", stripe, sKey), v,  string.Empty,  true);
                            }
                        }
                    }

                    // The BD toggle follows the same pattern: flags 1 and 3 copy the B row and
                    // flag 2 the D row.
                    _fvAcDelegate = m_shortKuts.GetState(stripe + "_select_rowtoggle_bd_delegate_flags");
                    if (_fvAcDelegate is long)
                    {
                        long fvAcDelegate = (long)_fvAcDelegate;
                        if (fvAcDelegate == 1)
                        {
                            var v = m_shortKuts.GetState(sKey + "_b_row_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_rowtoggle_bd_row_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                        else if (fvAcDelegate == 2)
                        {
                            var v = m_shortKuts.GetState(sKey + "_d_row_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_rowtoggle_bd_row_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                        if (fvAcDelegate == 3)
                        {
                            var v = m_shortKuts.GetState(sKey + "_b_row_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_rowtoggle_bd_row_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                    }

                    _fvAcDelegate = m_shortKuts.GetState(stripe + "_select_dskrow_delegate_flags");
                    if (_fvAcDelegate is long)
                    {
                        long fvAcDelegate = (long)_fvAcDelegate;
                        // DSK flags 1 to 15 map by their lowest set bit: bit 0 to DSK1, bit 1 to
                        // DSK2, bit 2 to DSK3 and bit 3 to DSK4. E.g. 12 (binary 1100) selects
                        // DSK3 and 6 (0110) selects DSK2. A flag of 0, or above 15, copies
                        // nothing.
                        if (fvAcDelegate == 1 || fvAcDelegate == 3 || fvAcDelegate == 5 || fvAcDelegate == 7 ||
                            fvAcDelegate == 9 || fvAcDelegate == 11 || fvAcDelegate == 13 || fvAcDelegate == 15)
                        {
                            var v = m_shortKuts.GetState(sKey + "_dsk1_select_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_dskrow_select_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                        else if (fvAcDelegate == 2 || fvAcDelegate == 6 || fvAcDelegate == 10 || fvAcDelegate == 14)
                        {
                            var v = m_shortKuts.GetState(sKey + "_dsk2_select_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_dskrow_select_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                        else if (fvAcDelegate == 4 || fvAcDelegate == 12)
                        {
                            var v = m_shortKuts.GetState(sKey + "_dsk3_select_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_dskrow_select_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                        else if (fvAcDelegate == 8)
                        {
                            var v = m_shortKuts.GetState(sKey + "_dsk4_select_named_input") as string;
                            if (v != null)
                            {
                                m_shortKuts.SetState(string.Format("{0}_{1}_dskrow_select_named_input", stripe, sKey), v, string.Empty, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the static array itself rather than a copy, so writing into it changes the
        /// stripes seen by later callers and by UpdateGeminiSurfacesWhenBankChanges.
        /// </summary>
        public static string[] GetStripeNames()
        {
            return _stripes_prefix;
        }

        /// <summary>
        /// Acts only once all switcher presets are loaded and the sender is a ControlSurface. Apart
        /// from the deferred Ctrl+Alt case, the Gemini display is redrawn before the key named in
        /// e.ModifierKey is handled.
        /// </summary>
        private void ChooseEventHandler(object o, Components.UI.Services.Interfaces.Services.ModifierKeyChangedEventArgs e)
        {
            if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset && o is Components.UI.Services.Services.ControlSurface)
            {
                // With individual strip support, Ctrl+Alt without Shift only calls Defer with 55.5
                // ms and returns, skipping GeminiDisplay and all key handling below.
                if (Versioning.GeminiIndividualStripSupport && !_cS.Shift && _cS.Ctrl && _cS.Alt)
                {
                    _deferUpdatingCntrlAlt.Defer(TimeSpan.FromMilliseconds(55.5));
                    return;
                }

                GeminiDisplay();

                if (e.ModifierKey.FastEquals("dlgt_stripe"))
                {
                    // The property's value is discarded, and no other handling runs for this key.
                    _ = _cS.DlgtStripe;
                    return;
                }

                if (e.ModifierKey.FastEquals("shift"))
                {
                    // Only a Shift press on a TCS product is handled; a release does nothing here.
                    if (_cS.Shift)
                    {
                        if (_currentProduct == ProductType.TCS.ToString())
                        {
                            // dsk1 or dsk2 replays the stored named input through
                            // TranslateTCSStateChange, with a null sender, as if feedback for that
                            // shortcut had arrived. Any other non-null value sets both DSK row
                            // bank states to -1, and a null value does nothing.
                            var tcsSurface = m_shortKuts.GetState("tcs_dsk_src_delegate") as string;
                            if (tcsSurface != null)
                            {
                                if (tcsSurface.FastEquals("dsk1"))
                                {
                                    var v = m_shortKuts.GetState("tcs_dsk1_select_named_input");
                                    TranslateTCSStateChange(null, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = "tcs_dsk1_select_named_input", Value = v });
                                }
                                else if (tcsSurface.FastEquals("dsk2"))
                                {
                                    var v = m_shortKuts.GetState("tcs_dsk2_select_named_input");
                                    TranslateTCSStateChange(null, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = "tcs_dsk2_select_named_input", Value = v });
                                }
                                else
                                {
                                    m_shortKuts.SetState("tcs_main_virtualinputs_dskrow_bank1", -1);
                                    m_shortKuts.SetState("tcs_main_virtualinputs_dskrow_bank2", -1); 
                                }
                            }
                        }
                    }
                }
                else if (e.ModifierKey.FastEquals("select_input") ||
                        (e.ModifierKey.FastEquals("alt") && _cS.SelectInput))
                {
                    // A follow_preview stored as true skips select-input handling entirely; a
                    // missing or non-bool value does not.
                    var followpreview = m_shortKuts.GetState("follow_preview");
                    if (followpreview != null && followpreview is bool && ((bool)followpreview == true))
                        return;
                    // The value must be a string, since each IndexOf casts it with (string), which
                    // throws for any other type.
                    var v = m_shortKuts.GetState("select_input");
                    if (v != null)
                    {
                        Dictionary<string, List<string>> surface2DictsBankBlink1 = new Dictionary<string, List<string>>();
                        Dictionary<string, List<string>> surface2DictsBankBlink2 = new Dictionary<string, List<string>>();
                        string RowType = "virtualinputs_dskrow";
                        // With Alt held, bank 2 is the bank shown; otherwise bank 1 is.
                        int bankblink = (_cS.Alt ? 2 : 1);
                        foreach (var surface in new[] { "cs450", "cs850", "cs8000", "tc1l", "tcs" })
                        {
                            var lLabels = (List<string>)null;
                            var sb = new SurfaceBank(_surfaceProduct, surface, RowType, 1);
                            var index1 = -1;
                            // An index stays -1 when the surface has no list for that bank or the
                            // input is not in it.
                            if (_lookupDictionary.TryGetValue(sb, out lLabels))
                            {
                                surface2DictsBankBlink1[surface] = lLabels;
                                index1 = surface2DictsBankBlink1[surface].IndexOf((string)v);
                            }

                            sb = new SurfaceBank(_surfaceProduct, surface, RowType, 2);
                            var index2 = -1;
                            if (_lookupDictionary.TryGetValue(sb, out lLabels))
                            {
                                surface2DictsBankBlink2[surface] = lLabels;
                                index2 = surface2DictsBankBlink2[surface].IndexOf((string)v);
                            }

                            // If the input is in the shown bank, its index goes to
                            // <surface>_select_input. If it is only in the other bank,
                            // select_input gets 255 and the index goes to
                            // <surface>_select_input_blink. If it is in neither, both keys keep
                            // their old values. E.g. with Alt held and the input at index 3 in
                            // bank 1 only, select_input becomes 255 and blink becomes 3.
                            if (bankblink == 1)
                            {
                                if (index1 != -1)
                                {
                                    m_shortKuts.SetState(surface + "_select_input", index1);
                                }
                                else if (index2 != -1)
                                {
                                    m_shortKuts.SetState(surface + "_select_input", 255);
                                    m_shortKuts.SetState(surface + "_select_input_blink", index2);
                                }
                            }
                            else if (bankblink == 2)
                            {
                                if (index1 != -1)
                                {
                                    m_shortKuts.SetState(surface + "_select_input", 255);
                                    m_shortKuts.SetState(surface + "_select_input_blink", index1);
                                }
                                else if (index2 != -1)
                                {
                                    m_shortKuts.SetState(surface + "_select_input", index2);
                                }
                            }
                        }
                    }

                }
            }
        }        

        private enum MacroUtilMode
        {
            NotActive,
            MacroUtilStanby,
            MacroUtilMode,
        }
    
        public enum Stripe
        {
            strip1,
            strip2,
            strip3,
            strip4
        }
           
    }
}
