/*
 * Turns control-surface shortcut events and switcher state into LCD text and OLED bitmaps on
 * Gemini-type surfaces, and into further shortcut triggers. The TCS handlers look up the pressed
 * bank button's index in _lookupDictionary and fire a named-input shortcut with the source found
 * there, while TranslateCSesShortcutChange strips a surface prefix and re-fires the change under
 * the shorter name. SendSourcesToLcds refreshes every stripe's OLED bitmap and then, per stripe,
 * fills the LCDs either from a mix-out source list or through SendSourcesToLcd. Other methods fill
 * strips with macro names, effect preset names or ME names. Every LCD update fills the panel
 * objects in _cSLCDPanelsPerGeminiType first and then sends their state, and most senders do
 * nothing while GeminiConnected is false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.Services.Services;
using Components.UI.Switcher.Interfaces;
using Components.UI.Shortcuts;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using Framework.Versions;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.IO;
using Components.UI.Config;
using System.Xml.Linq;


namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        /// <summary>
        /// Handles TCS virtual-input row and DSK row bank buttons: the shortcut value is the button
        /// index, and the source name at that index in the bank's lookup list is forwarded as a
        /// named-input shortcut.
        /// </summary>
        protected void HandleTCSShortcut(object sender, ShortcutEventArgs args)
        {
            SurfaceBank sb = new SurfaceBank();
            // The alt state picks the bank for the A/B rows, so with alt held the same button
            // reads from bank 2's list.
            int altCode = _cS.Alt ? 2 : 1;
            switch (args.ShortcutName)
            {
                case "tcs_main_virtualinputs_a_row":
                case "tcs_main_virtualinputs_b_row":
                    // the state of the bank button is updated before this function is called
                    // tcs_delegate (in ControlSurfaceController) might be updated also,
                    // so it's important that we check it is not audio now:
                    string delegateName = m_shortKuts.GetState("tcs_delegate") as string;
                    if (delegateName != null && delegateName == "audio")
                    {
                        return;
                    }
                    // A bank missing from _lookupDictionary, a non-int value, an index outside the
                    // list or an empty source name all end the handler without triggering
                    // anything.
                    sb = new SurfaceBank(_surfaceProduct, "tcs", "main_virtualinputs", altCode);  // normal (non-alt) is bank 1
                    List<string> thaList = null;
                    if (_lookupDictionary.TryGetValue(sb, out thaList))
                    {
                        var val = args.Value;
                        if (val is int)
                        {
                            int index = (int)val;
                            if (index >= 0 && index < thaList.Count)
                            {
                                // Names containing "_a_" go to the A row command and all others to
                                // the B row, so both cases share one body.
                                string cmdName2 = args.ShortcutName.Contains("_a_") ? "tcs_a_row_named_input" : "tcs_b_row_named_input";
                                string source = thaList[index];
                                if (!String.IsNullOrEmpty(source))
                                {
                                    m_shortKuts.TriggerShortcut(cmdName2, source);
                                }
                            }
                        }
                    }
                    break;
                default:
                    // DSK row buttons ignore the alt state; the bank comes only from the name's
                    // "_bank1" or "_bank2" suffix, and other suffixes fall through with no action.
                    if (args.ShortcutName.StartsWith("tcs_main_virtualinputs_dskrow_bank"))
                    {
                        bool bStartsWithBank1 = args.ShortcutName.EndsWith("_bank1");
                        bool bStartsWithBank2 = args.ShortcutName.EndsWith("_bank2");
                        if (bStartsWithBank1 || bStartsWithBank2)
                        {
                            // Example: "tcs_main_virtualinputs_dskrow_bank2" with value 3 reads
                            // entry 3 of the bank 2 list and triggers tcs_dsk_select_named_input
                            // with that source.
                            sb = new SurfaceBank(_surfaceProduct, "tcs", "main_virtualinputs", (bStartsWithBank1 ? 1 : 2));
                            thaList = null;
                            if (_lookupDictionary.TryGetValue(sb, out thaList))
                            {
                                var val = args.Value;
                                if (val is int)
                                {
                                    int index = (int)val;
                                    if (index >= 0 && index < thaList.Count)
                                    {
                                        string cmdName = "tcs_dsk_select_named_input";
                                        string source = thaList[index];
                                        if (!String.IsNullOrEmpty(source))
                                        {
                                            m_shortKuts.TriggerShortcut(cmdName, source);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Re-fires an int-valued shortcut change from a prefixed surface under its unprefixed
        /// name, so one set of handlers serves every listed surface; non-int values are ignored.
        /// </summary>
        protected void TranslateCSesShortcutChange(object sender, ShortcutEventArgs args)
        {
            string csName = args.ShortcutName;
            if (args.Value is int)
            {
                int? val = (int)args.Value;
                // Only the first matching prefix is used because of the break, and a name matching
                // none of them triggers nothing.
                foreach (string name in new string[] { "cs8000_", "tc1l_", "strip1_", "strip2_", "strip3_", "strip4_" })
                {
                    if (csName.StartsWith(name))
                    {
                        ShortcutEventArgs evargs = new ShortcutEventArgs();
                        // ReplaceFirst takes the matched prefix out of the name, giving the
                        // shortcut name that is then triggered.
                        evargs.ShortcutName = csName.ReplaceFirst(name, string.Empty);
                        if (csName.Contains("framebuffer"))
                        {
                            // Framebuffer is the odd one that has preset as extra data with no category
                            evargs.SetValue("preset", val);
                        }
                        else
                        {
                            evargs.Value = val;
                        }

                        // The whole event args object is passed as the trigger value, so the
                        // receiver gets either Value or the "preset" extra data set above.
                        m_shortKuts.TriggerShortcut(evargs.ShortcutName, evargs);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Must run under lockMe; it takes lockSrcsToLcd afterwards through SendSourcesToLcd, so
        /// these two locks are always taken in that order here.
        /// </summary>
        protected void SendSourcesToLcds()
        {

            lock (lockMe)
            {
                if (!GeminiConnected)
                {
                    return;
                }

                // OLED bitmaps are refreshed for all stripes before any LCD text, even for stripes
                // skipped below.
                SetGeminiBitmapsForAllStripes();

                foreach (string str in _stripes_prefix)
                {

                    string key = str + _delegate;
                    string ThaText = (string)m_shortKuts.GetState(key);
                    if (!string.IsNullOrEmpty(ThaText))
                    {
                        // A stripe delegate state can hold several names separated by '|'; after
                        // sorting, the alphabetically first one decides what the stripe shows,
                        // e.g. "mix2|main" gives "main".
                        List<string> DelList = ThaText.Split('|').ToList();
                        DelList.Sort();
                        string firstDel = DelList.First();
                        // Mix-out names are compared with their whitespace removed and
                        // lower-cased, so the delegate state must use that same form to match.
                        bool MuiltiFillKeyIsMixOut = TheMixOutNames.Select(kv => kv.Key.RemoveWhitespace().ToLower()).Contains(firstDel);
                        // The stripe's LCD position comes from the digits in its prefix, e.g.
                        // "strip3" gives 3.
                        int stripeIndex = Components.UI.Controls.ControlsHelper.ExtractNumbersAsInt(str);
                        if (MuiltiFillKeyIsMixOut) /*str is already stripN.*/
                        {
                            // The lookup key is the stripe prefix, _underline and the first three
                            // characters of the delegate name.
                            string key2 = str + _underline + new string(firstDel.Take(3).ToArray());
                            foreach (string connectedSurface in _connectedSurfaces)
                            {
                                if (connectedSurface.StartsWith(_gemini))
                                {
                                    GeminiSurfaceBankPerStripe geminiSurfaceBank = new GeminiSurfaceBankPerStripe();
                                    // Only stripes with an entry in dictGeminiBankPerStripe are
                                    // filled; its Bank picks which list of the lookup dictionary
                                    // is shown.
                                    if (dictGeminiBankPerStripe.TryGetValue(str, out geminiSurfaceBank))
                                    {
                                        List<string> ThaList;
                                        if (GetGeminiLookupDictList3(key2, connectedSurface).TryGetValue((NxGenCS.Bank)geminiSurfaceBank.Bank, out ThaList) && ThaList.Count() != 0)
                                        {
                                            List<string> tempThaList = new List<string>();
                                            // Each source is turned into display text by trying,
                                            // in order, a mix-out display name, the surface
                                            // mapping (whose value equals the source, so the name
                                            // passes through), a column found by id, then a column
                                            // found by custom short name.
                                            foreach (string src in ThaList)
                                            {
                                                Column col = null;
                                                var kvp = TheMixOutNames.FirstOrDefault(KV => KV.Key.RemoveWhitespace().ToLower().Equals(src));
                                                var kvp1 = dictUI2SurfaceMappings.FirstOrDefault(KV => KV.Value.Equals(src));
                                                if (kvp.IsKeyValuePairNotDefault())
                                                {
                                                    tempThaList.Add(kvp.Value);
                                                }
                                                else if (kvp1.IsKeyValuePairNotDefault())
                                                {
                                                    tempThaList.Add(kvp1.Value);
                                                }
                                                else if ((col = ColumnList.GetColumnList().GetColumnById(src)) != null)
                                                {
                                                    tempThaList.Add(col.CustomShortName);
                                                }
                                                else if ((col = ColumnList.GetColumnList().GetColumnByCustomShortName(src)) != null)
                                                {
                                                    tempThaList.Add(col.CustomShortName);
                                                }
                                                else
                                                {
                                                    // Unknown sources become empty strings instead of
                                                    // being dropped, so the remaining names keep their
                                                    // button positions.
                                                    tempThaList.Add(string.Empty);
                                                }
                                            }

                                            // Every Gemini type's panels get the same list and are
                                            // then sent, which repeats for each connected Gemini
                                            // surface found above.
                                            _cSLCDPanelsPerGeminiType.ForEach(geminiType => {
                                                geminiType.Value.FillByStripFromList(stripeIndex, tempThaList.ToList());
                                            });
                                            _cSLCDPanelsPerGeminiType.ForEach(geminiType => geminiType.Value.SendLCDStateForStrip(stripeIndex));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-mix-out delegates use the bank-based source list, and
                            // state-change handlers for the stripe's DSK row flags and DSK named
                            // input are attached here.
                            SendSourcesToLcd(str);
                            m_shortKuts.AttachToStateChange(str + "_select_dskrow_delegate_flags", DskRowDelegateFlags);
                            m_shortKuts.AttachToStateChange(str + "_dsk" + stripeIndex + "_select_named_input", DskSelectNamedInput);
                        }



                    }


                } // foreach stripe loop


            } // lock
        } // SendSourcesToLcds()

        /// <summary>
        /// Draws an OLED bitmap for every connected Gemini surface on every stripe, choosing which
        /// delegate name to draw for each.
        /// </summary>
        private void SetGeminiBitmapsForAllStripes()
        {
            foreach (var strip_geminis in GeminiSurfacesPerStrip)
            {
                foreach (var geminiSurf in strip_geminis.Value)
                {
                    if (geminiSurf.Connected)
                    {
                        string strip = strip_geminis.Key, key = strip + _delegate;
                        // The session attribute is the last selection written by
                        // SetGeminiBitmapForStripe, so a saved multi-delegate selection is reused
                        // as it stands.
                        string VirtInSelDels = SessionHandler.GetSessionHandler().GetAttribute(strip + "_oled_delegates");

                        // see if it contains | between names, if it does then is a an array string, thus it needs the flag for it.
                        if (VirtInSelDels.Contains("|"))
                        {
                            SetGeminiBitmapForStripe(strip: strip, geminiSurf: geminiSurf, selectedDel: VirtInSelDels);
                        }
                        else
                        {
                            // Without a multi-delegate selection, the stripe's current delegate
                            // state decides; a null or empty state falls back to "main".
                            string ThaText = m_shortKuts.GetState(key) as string;
                            
                            if(ThaText!=null)
                            {
                                if (string.IsNullOrEmpty(ThaText))
                                {
                                    SetGeminiBitmapForStripe(strip: strip, geminiSurf: geminiSurf, selectedDel: "main");
                                }
                                else
                                {
                                    SetGeminiBitmapForStripe(strip: strip, geminiSurf: geminiSurf, selectedDel: ThaText);
                                }
                            }
                            else
                            {
                                SetGeminiBitmapForStripe(strip: strip, geminiSurf: geminiSurf, selectedDel: "main");
                            }
                        }
                    }
                }// foreach (var geminiSurf in strip_geminis.Value)

            } // foreach (var strip_geminis in GeminiSurfacesPerStrip)
        }

        /// <summary>
        /// Records the selection in the session, draws the bitmap for the alphabetically first
        /// delegate, stores the result on the surface and, on success, sends it to the surface as
        /// an oled_bitmap command.
        /// </summary>
        private void SetGeminiBitmapForStripe(string strip, GeminiSurface geminiSurf, string selectedDel)
        {
            // An empty selection leaves the session attribute and the bitmap unchanged.
            if (string.IsNullOrEmpty(selectedDel))
            {
                return;
            }

            // Saving before drawing means the next SetGeminiBitmapsForAllStripes pass reads this
            // selection, including its '|' separators.
            SessionHandler.GetSessionHandler().SetAttribute(strip + "_oled_delegates", selectedDel, false);

            int stripeIndex = Components.UI.Controls.ControlsHelper.ExtractNumbersAsInt(strip);
            // A '|' in the selection makes GeminiBitmap draw the array form of the delegate.
            bool isArrayDisplay = selectedDel.Contains('|');

            List<string> DelList = selectedDel.Split('|').ToList();

            DelList.Sort();

            string firstSelectedDel = DelList.First();

            // Even stripe numbers use stripe slot 1 and odd ones slot 2, e.g. strip2 gives 1 and
            // strip3 gives 2; the same value is stored in StripeIndex below.
            bool bFillSucceeded = geminiSurf.SetStripeBitmap(strip, new GeminiBitmap(firstSelectedDel, Components.UI.Controls.ControlsHelper.ExtractNumbersAsInt(strip) % 2 == 0 ? 1 : 2, isArrayDisplay).GetBase16());
            geminiSurf.BitmapId = firstSelectedDel;
            geminiSurf.StripeIndex = Components.UI.Controls.ControlsHelper.ExtractNumbersAsInt(strip) % 2 == 0 ? 1 : 2;
            geminiSurf.SelectedStripe = strip;
            if (bFillSucceeded)
            {
                // The command is built from the object returned by CloneMe, and its data attribute
                // comes from GetStripeBitmap on that object, with _exiting passed along to
                // SendSurfaceCommand.
                new Action<GeminiSurface>((gemSurf) =>
                {
                    XElement elem = new XElement("oled_bitmap", new XAttribute("surface_name", gemSurf.SurfaceName), new XAttribute("data", gemSurf.GetStripeBitmap()));
                    m_shortKuts.SendSurfaceCommand(elem, _exiting);
                })(geminiSurf.CloneMe());
            }
        }

        /// <summary>
        /// Fills one stripe's LCDs on every Gemini type from the source names of that stripe's
        /// current bank and sends them.
        /// </summary>
        protected void SendSourcesToLcd(string stripe)
        {
            if (!GeminiConnected)
            {
                return;
            }

            lock (lockSrcsToLcd)
            {
                _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                {
                    GeminiSurfaceBankPerStripe geminiSurfaceBank = new GeminiSurfaceBankPerStripe();
                    if (dictGeminiBankPerStripe.TryGetValue(stripe, out geminiSurfaceBank))
                    {
                        // The bank key always uses the "strip1" section with the stripe's bank
                        // number, so stripes differ only in the bank chosen and the LCD position
                        // filled.
                        _surfBank = new SurfaceBank(_surfaceProduct, geminiType.Key, "strip1", geminiSurfaceBank.Bank);

                        if (_lookupDictionary == null)
                            return;
                        List<string> thaList;

                        // The LCD position is the stripe's one-based place in _stripes_prefix; a
                        // stripe not listed there is skipped.
                        int stripeIndex = _stripes_prefix.ToList().IndexOf(stripe);
                        if (stripeIndex != -1)
                        {
                            if (_lookupDictionary.TryGetValue(_surfBank, out thaList))
                            {
                                // The list must have exactly eight entries per LED row of this
                                // surface type, e.g. 16 for two rows; any other length reaches
                                // DebuggerBreak and nothing is sent for this type.
                                int NumLedsForSurfacesRows = dictSurfNumLedsPerRow[geminiType.Key];
                                if (thaList != null && thaList.Count == 8 * NumLedsForSurfacesRows)
                                {
                                    List<Column> TheColumnsListInOrder = new List<Column>();

                                    // Names with no matching column become null here and are shown
                                    // as empty text, keeping each name at its button position.
                                    thaList.ForEach(source => TheColumnsListInOrder.Add(ColumnList.GetColumnList().GetColumnByName(source)));

                                    ControlSurfaceLCDPanels cslcdPanels = geminiType.Value;
                                    cslcdPanels.FillByStripFromList(
                                        stripeIndex + 1, TheColumnsListInOrder.Select(Col => Col == null ? "" : Col.CustomShortName).ToList());
                                    cslcdPanels.SendLCDStateForStrip(stripeIndex + 1);
                                }
                                else
                                {
                                    Switcher.DebuggerBreak();
                                }
                            }
                        }
                    }

                });  // _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
            }// lock
        } // void SendSourcesToLcd(string stripe)

        /// <summary>
        /// Shows the macro name assigned to each program-row button on the LCD strips of either the
        /// regular or the JR Gemini type, one dictionary entry per surface type and stripe.
        /// </summary>
        protected void SendUIMacroNamesToGeminiLCDs(bool IsJr, bool IsMacroStateChange = false)
        {
            if (!GeminiConnected)
            {
                return;
            }

            StringBuilder RowButtonState = new StringBuilder();
            StringBuilder SurfaceType = new StringBuilder();
            StringBuilder tmpSurfaceType = new StringBuilder();
            StringBuilder sPIPEDStripeType = new StringBuilder();
            HashSet<string> HashSetOfMacros = null;

            List<string> MacroNamesList = new List<string>();

            foreach (KeyValuePair<string, HashSet<string>> KVP_MacroButtonsForSurfaceTypeAndStripe in m_GeminiMacroNamesPerGeminiTypePIPEdStripe)
            {
                // Keys have the form "surface type|stripe"; both parts are copied into builders
                // that are cleared at the end of each entry.
                tmpSurfaceType.Append(KVP_MacroButtonsForSurfaceTypeAndStripe.Key.Split('|')[0]);
                sPIPEDStripeType.Append(KVP_MacroButtonsForSurfaceTypeAndStripe.Key.Split('|')[1]);

                HashSetOfMacros = KVP_MacroButtonsForSurfaceTypeAndStripe.Value;

                // IsJr selects which surface type's entries are used; entries of the other type
                // are skipped without any update.
                if ((!IsJr && tmpSurfaceType.ToString().FastEquals(_gemini)) ||
                    (IsJr && tmpSurfaceType.ToString().FastEquals(_geminiJR)))
                {
                    foreach (string macroKeyForProgRowState in HashSetOfMacros)
                    {
                        // The prefix stripe plus _cS_PROG_row is rebuilt for each macro key and
                        // cleared after it, so only program-row keys of this stripe add names.
                        if (macroKeyForProgRowState.StartsWith(SurfaceType.Append(sPIPEDStripeType.ToString()).Append(_cS_PROG_row).ToString()))
                        {
                            RowButtonState.Append(Components.UI.Macros.Macros.InputHandler.GetMacroNameForSurfaceButton(macroKeyForProgRowState, false));
                            if (!String.IsNullOrEmpty(RowButtonState.ToString()))
                            {
                                MacroNamesList.Add(RowButtonState.ToString());
                            }
                            else
                            {
                                // Buttons with no macro name get _emptyField, so later names stay
                                // in their button slots.
                                MacroNamesList.Add(_emptyField);
                            }

                            RowButtonState.Length = 0;
                        }

                        SurfaceType.Length = 0;
                    }

                    ControlSurfaceLCDPanels cslcdPanels = null;
                    if (_cSLCDPanelsPerGeminiType.TryGetValue(tmpSurfaceType.ToString(), out cslcdPanels))
                    {
                        // The strip position is the stripe's one-based place in _stripes_prefix; a
                        // stripe not listed gives IndexOf -1, so position 0 is used.
                        cslcdPanels.FillByStripFromList(_stripes_prefix.ToList().IndexOf(sPIPEDStripeType.ToString()) + 1, MacroNamesList);

                        cslcdPanels.SendLCDStateForStrip(_stripes_prefix.ToList().IndexOf(sPIPEDStripeType.ToString()) + 1);
                    }

                    // The list is cleared only after a matching entry, since non-matching entries
                    // never add to it.
                    MacroNamesList.Clear();
                }
                
                tmpSurfaceType.Length = sPIPEDStripeType.Length = 0;
            }
        }

        /// <summary>
        /// Shows the effect preset names of the switcher chosen as the stripe's delegate, and
        /// stores its selected preset for the stripe.
        /// </summary>
        private void OnShortCutShowEffects(Stripe stripe)
        {
            if (!GeminiConnected)
            {
                return;
            }

            string switName = m_shortKuts.GetState((stripe == Stripe.strip3 ? "strip3" : stripe == Stripe.strip2 ? "strip2" : stripe == Stripe.strip1 ? "strip1" : "strip4") + "_delegate") as string;
            
            // strip1 to strip3 map to positions 1 to 3 and any other stripe to 4.
            int index = stripe == Stripe.strip3 ? 3 : stripe == Stripe.strip2 ? 2 : stripe == Stripe.strip1 ? 1 : 4;
            if (string.IsNullOrEmpty(switName))
            {
                return;
            }

            List<string> DelList = switName.Split('|').ToList();
            DelList.Sort();
            // As elsewhere, only the alphabetically first of several '|'-separated delegate names
            // is used.
            switName = DelList.First();


            var ListOfSwitcher = Switcher.ListOfTheSwitcherViewModels.Where(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName)).FirstOrDefault();

            // When no listed switcher has this name, the preview switcher is used if its name
            // matches.
            if (ListOfSwitcher == null && Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName))
            {
                ListOfSwitcher = Switcher.PREVIZSwitcherVIewModel;
            }

            if (ListOfSwitcher != null)
            {
                object o = null;
                if ((o = m_shortKuts.GetState(switName + _delegate)) != null)
                {
                    // The first '|'-separated part of the switcher's own delegate state picks the
                    // effect source: names starting with "main_background" use the DSK model,
                    // other names containing "background" use the mix model, and the rest use the
                    // DSK whose index is the number at the end of the name.
                    string content = o.ToString().Split('|').FirstOrDefault();
                    List<string> theFXList = null;
                    if (content != null && content.StartsWith("main_background"))
                    {
                        var thDskModel = ListOfSwitcher.TheSwitcherPaneData.FXMIXModel.DskModel;
                        var pres = thDskModel.CompPresets;
                        // One less than PresetIndex is stored, e.g. a PresetIndex of 1 stores 0.
                        SetGeminiEffectState(stripe.ToString(), thDskModel.PresetIndex - 1);
                        theFXList = pres.Select(fx =>
                        {
                            string filename = Path.GetFileNameWithoutExtension(fx.Filename);
                            // Presets whose file name is blank are shown as "Fade".
                            if (string.IsNullOrWhiteSpace(filename)) filename = "Fade";

                            return filename;
                        }).ToList();
                    }
                    else if (content != null && content.Contains("background"))
                    {
                        var thMixModel = ListOfSwitcher.TheSwitcherPaneData.FXMIXModel;
                        var pres = thMixModel.CompPresets;
                        SetGeminiEffectState(stripe.ToString(), thMixModel.PresetIndex - 1);
                        theFXList = pres.Select(fx =>
                        {
                            string filename = Path.GetFileNameWithoutExtension(((Framework.UI.IThumbnail)fx).Filename);
                            if (string.IsNullOrWhiteSpace(filename)) filename = "Fade";

                            return filename;
                        }).ToList();
                    }
                    else
                    {
                        // ElementAtOrDefault gives null for a DSK number outside the list, and
                        // then no names are filled.
                        var thDskModel = ListOfSwitcher.TheSwitcherPaneData.DSKs.ElementAtOrDefault(Components.UI.Controls.ControlsHelper.ExtractNumberAtEnd(content));

                        if (thDskModel != null)
                        {
                            var pres = thDskModel.CompPresets;
                            SetGeminiEffectState(stripe.ToString(), thDskModel.PresetIndex - 1);
                            theFXList = pres.Select(fx =>
                            {
                                string filename = Path.GetFileNameWithoutExtension(fx.Filename);
                                if (string.IsNullOrWhiteSpace(filename)) filename = "Fade";

                                return filename;
                            }).ToList();
                        }
                    }
                    if (theFXList != null)
                    {
                        _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                        {
                            geminiType.Value.FillByStripFromList(index, theFXList);
                        });
                    }
                    // The strip is sent even when no preset list was built, so it shows whatever
                    // its panels already hold.
                    _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                    {
                        geminiType.Value.SendLCDStateForStrip(index);
                    });
                }
            }
        }

        /// <summary>
        /// Stores an effect preset index under the stripe's bin-index state; nothing is stored
        /// while the stripe has no delegate name.
        /// </summary>
        internal static void SetGeminiEffectState(string strip, int Value)
        {
            string switName = (string)Shortcuts.GetShortcuts().GetState(strip + "_delegate");
            if (!string.IsNullOrEmpty(switName))
            {
                string tmpBinIndex = strip + _MixFXBinIndex;
                Shortcuts.GetShortcuts().SetState(tmpBinIndex, Value);
            }
        }

        /// <summary>
        /// Fills all LCD panels of every Gemini type with one list of ME names and sends them all.
        /// </summary>
        private void SendMAMEnames()
        {
            if (!GeminiConnected)
            {
                return;
            }

            // The three panel strings are cleared before each rebuild.
            Panel0LcdString.Length = Panel1LcdString.Length = Panel2LcdString.Length = 0;

            // The list runs "Main", the ME short names, "PrVz", two empty slots, then the mix-out
            // display names; e.g. two MEs and one mix-out give seven entries.
            List<string> ListOfMEs = ColumnList.GetColumnList().GetColumnByType(ColumnType.ME).Select(me => me.CustomShortName).ToList();
            ListOfMEs.Insert(0, "Main");
            ListOfMEs.Add("PrVz");
            ListOfMEs.Add(string.Empty);
            ListOfMEs.Add(string.Empty); // this is for the Multi level Undo and REdo buttons on the current frt panels
            if (TheMixOutNames.Count > 0)
            {
                ListOfMEs.AddRange(TheMixOutNames.Select(kv => kv.Value));
            }

            _cSLCDPanelsPerGeminiType.ForEach(geminiType => geminiType.Value.FillAllPanelsFromList(ListOfMEs));
            _cSLCDPanelsPerGeminiType.ForEach(geminiType => geminiType.Value.SendLCDStateForAll());

         } // void SendMAMEnames()
    }

    
}
