/*
 * Drives the Gemini control surfaces attached to each strip: it blanks and fills their LCDs, sets
 * bank blink states and resets the surfaces, and turns strip delegate changes into shortcut state
 * and shortcut filtering. SetupVirtualInputDelegates4GeminiCS fills static maps between one-bit
 * control-surface positions and compacted virtual-input values. The two delegate handlers use
 * these maps to translate a shortcut's value to and from its "_dummy" twin.
 * SetupStripShortcutFiltering then decides from the same maps whether a strip's own shortcuts are
 * filtered out or restored. Nearly all state goes through m_shortKuts and _shortcutFilter, so the
 * maps must be filled before any delegate value arrives.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Microsoft.Win32;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using Modules.UI.Shortcut_Delegates.StripMacroUtil;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        /// <summary>
        /// Clears the dskrow selection of every strip on both panel prefixes (_gemini and
        /// _geminiJR) by setting "&lt;prefix&gt;_bank_&lt;strip&gt;_dskrow_select" to an empty
        /// string, so no DSK key row stays selected when the delegate-stripe display is shown.
        /// </summary>
        private void ClearOutDskKeyRow()
        {
            string[] panelPrefixes = new string[2] { _gemini, _geminiJR };
            foreach (string thePrefix in panelPrefixes)
            {
                foreach (string star in _stripes_prefix)
                {
                    m_shortKuts.SetState(string.Format("{0}_bank_{1}_dskrow_select", thePrefix, star), string.Empty);
                }
            }
        }

        /// <summary>
        /// Asks the macro utility helper to rebuild its macro list from the macros that are current
        /// at the time of the call.
        /// </summary>
        public void CheckMacroNamesForUtility()
        {
            _mameMacroUtilHelper.InitMacroUtilWithCurrentMacros();
        }

        /// <summary>
        /// Shows the bank names on each strip's LCDs for the connected surface type. The LCDs of
        /// every panel type are blanked first, so they stay blank if no Gemini is connected or the
        /// bank count is unknown (-1).
        /// </summary>
        private void HandleCntrlAlt()
        {
            ControlsHelper.ForEach(_cSLCDPanelsPerGeminiType, delegate (KeyValuePair<string, ControlSurfaceLCDPanels> geminiType)
            {
                geminiType.Value.BlankAllLCDs();
            });
            if (!GeminiConnected)
            {
                return;
            }
            int geminiBanksAllowed4ConnectedSurface = GetGeminiBanksAllowed4ConnectedSurface();
            if (geminiBanksAllowed4ConnectedSurface == -1)
            {
                return;
            }
            // The strip keys are not read below; only the numbers 1 to 4 are used, as the strip
            // index for FillByStripFromList and SendLCDStateForStrip.
            Dictionary<string, int> stripeNumbers = new Dictionary<string, int>
        {
            {
                "strip1",
                1
            },
            {
                "strip2",
                2
            },
            {
                "strip3",
                3
            },
            {
                "strip4",
                4
            }
        };
            foreach (KeyValuePair<string, int> stripeDel in stripeNumbers)
            {
                // Only the first geminiBanksAllowed4ConnectedSurface labels are shown, e.g. a
                // count of 2 gives "Bank 1" and "Bank 2". A count above 3 still gives all three,
                // and a count of 0 gives an empty list.
                List<string> theCompList = new List<string> { "Bank 1", "Bank 2", "Bank 3" };
                ControlsHelper.ForEach(_cSLCDPanelsPerGeminiType, delegate (KeyValuePair<string, ControlSurfaceLCDPanels> geminiType)
                {
                    geminiType.Value.FillByStripFromList(stripeDel.Value, (from TheComp in theCompList.Take(geminiBanksAllowed4ConnectedSurface)
                                                                           select TheComp).ToList());
                });
                // Sending is a separate pass after the fill, so every panel type's strip content
                // is set before any of it is pushed to hardware.
                ControlsHelper.ForEach(_cSLCDPanelsPerGeminiType, delegate (KeyValuePair<string, ControlSurfaceLCDPanels> geminiType)
                {
                    geminiType.Value.SendLCDStateForStrip(stripeDel.Value);
                });
            }
        }

        /// <summary>
        /// Makes exactly one of the three bank blink states true and clears the other two. With
        /// all_stop_blinking set, all three are cleared whatever bank is. A bank outside 1 to 3
        /// with the flag unset changes nothing.
        /// </summary>
        private void SetBankBlink(int bank, bool all_stop_blinking = false)
        {
            if (all_stop_blinking)
            {
                m_shortKuts.SetState("bank1_blink", false);
                m_shortKuts.SetState("bank2_blink", false);
                m_shortKuts.SetState("bank3_blink", false);
            }
            else if (bank == 1)
            {
                m_shortKuts.SetState("bank1_blink", true);
                m_shortKuts.SetState("bank2_blink", false);
                m_shortKuts.SetState("bank3_blink", false);
            }
            else if (bank == 2)
            {
                m_shortKuts.SetState("bank1_blink", false);
                m_shortKuts.SetState("bank2_blink", true);
                m_shortKuts.SetState("bank3_blink", false);
            }
            else if (bank == 3)
            {
                m_shortKuts.SetState("bank1_blink", false);
                m_shortKuts.SetState("bank2_blink", false);
                m_shortKuts.SetState("bank3_blink", true);
            }
        }

        /// <summary>
        /// Runs when the main window closes and leaves the hardware blank. It does nothing if an
        /// earlier handler already cancelled the close. _exiting is set before any blanking begins.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }
            _exiting = true;
            foreach (KeyValuePair<string, List<GeminiSurface>> stripeGeminiSurfacesKVP in GeminiSurfacesPerStrip)
            {
                foreach (GeminiSurface geminiSurface in stripeGeminiSurfacesKVP.Value)
                {
                    string stripeKey = stripeGeminiSurfacesKVP.Key;
                    // Every surface listed for a stripe gets the "blank" bitmap for that stripe.
                    SetGeminiBitmapForStripe(stripeKey, geminiSurface, "blank");
                }
            }
            ControlsHelper.ForEach(_cSLCDPanelsPerGeminiType, delegate (KeyValuePair<string, ControlSurfaceLCDPanels> geminiType)
            {
                geminiType.Value.BlankAllLCDs();
            });
            // forceUpdate pushes the blank media LCD image even if the state already holds that
            // value.
            m_shortKuts.SetState("lcd_media_gemini", _blank_ddr_lcd, string.Empty, forceUpdate: true);
            m_shortKuts.SetState("lcd_media2_gemini", _blank_ddr_lcd, string.Empty, forceUpdate: true);
        }

        /// <summary>
        /// Fills the static delegate maps from the surface layout. Each map key is the ToInt of an
        /// array with only one control-surface position set. Worked example with MEsCount 2,
        /// MIXCount 2, numCrosspointOuts 2 and MaxLCDSections 12: ME/preview positions 0 to 3 map
        /// to the same bits; MIX positions 6 and 7 map to 4 and 5; OUT positions 8 and 9 map to 6
        /// and 7.
        /// </summary>
        private static void SetupVirtualInputDelegates4GeminiCS(int MIXCount, int numCrosspointOuts, int MEsCount, int MaxLCDSections)
        {
            int AC_BD_Count = 2;
            BitArray bitsOfCSDelgateLayout = new BitArray(MaxLCDSections);
            // Covers the ME sections plus the two AC/BD positions. The MIX range starts
            // AC_BD_Count further on, so two positions are skipped between the ME and MIX groups.
            int MEsAndMIXOffsetCS = MEsCount + AC_BD_Count;
            ControlsHelper.ForEach(Enumerable.Range(0, MEsAndMIXOffsetCS), delegate (int i)
            {
                // Positions at or past MaxLCDSections are dropped, so a layout wider than the LCD
                // count is cut off instead of indexing past the BitArray.
                if (i < MaxLCDSections)
                {
                    bitsOfCSDelgateLayout[i] = true;
                    BitArray csDelBitArray = new BitArray(MaxLCDSections)
        {
            [i] = true
        };
                    BitArray delBitArray2 = new BitArray(MaxLCDSections)
        {
            [i] = true
        };
                    VIsDelegatesCSLocation4GeminiMAMEsPreviz.Add(csDelBitArray.ToInt(), delBitArray2.ToInt());
                }
            });
            ControlsHelper.ForEach(Enumerable.Range(MEsAndMIXOffsetCS + AC_BD_Count, MIXCount), delegate (int i)
            {
                if (i < MaxLCDSections)
                {
                    bitsOfCSDelgateLayout[i] = true;
                    BitArray csDelBitArray = new BitArray(MaxLCDSections)
        {
            [i] = true
        };
                    // MIX values move down by AC_BD_Count, which closes the gap left by the two
                    // skipped positions, e.g. position 6 becomes bit 4.
                    BitArray delBitArray = new BitArray(MaxLCDSections)
        {
            [i - AC_BD_Count] = true
        };
                    VIsDelegatesCSLocation4GeminiMIX.Add(csDelBitArray.ToInt(), delBitArray.ToInt());
                }
            });
            ControlsHelper.ForEach(Enumerable.Range(MEsAndMIXOffsetCS + AC_BD_Count + MIXCount, numCrosspointOuts), delegate (int i)
            {
                if (i < MaxLCDSections)
                {
                    bitsOfCSDelgateLayout[i] = true;
                    BitArray csDelBitArray = new BitArray(MaxLCDSections)
        {
            [i] = true
        };
                    // OUT values move down by the same AC_BD_Count, e.g. position 8 becomes bit 6.
                    BitArray delBitArray = new BitArray(MaxLCDSections)
        {
            [i - AC_BD_Count] = true
        };
                    VIsDelegatesCSLocation4GeminiOUT.Add(csDelBitArray.ToInt(), delBitArray.ToInt());
                }
            });
            // The last pass maps every LCD position in order, numbering only the positions used
            // above. In the example, positions 0 to 3 map to bits 0 to 3, positions 6 to 9 map to
            // bits 4 to 7, and the unused positions 4, 5, 10 and 11 map to an empty array.
            int iValueIndex = 0;
            ControlsHelper.ForEach(Enumerable.Range(0, MaxLCDSections), delegate (int bit)
            {
                BitArray csDelBitArray = new BitArray(MaxLCDSections)
        {
            [bit] = true
        };
                BitArray delBitArray = new BitArray(MaxLCDSections);
                if (bitsOfCSDelgateLayout.Get(bit))
                {
                    delBitArray[iValueIndex] = true;
                }
                VirtualInputsDelegatesCSLocation4Gemini.Add(csDelBitArray.ToInt(), delBitArray.ToInt());
                // The index moves on only after a used position has taken its bit, so the used
                // positions get consecutive bits.
                if (bitsOfCSDelgateLayout.Get(bit))
                {
                    iValueIndex++;
                }
            });
        }

        private void SurfaceOledRequest(object sender, EventArgs e)
        {
            ResetGemini();
        }

        /// <summary>
        /// Resets every Gemini surface that exists, then redraws their state: stripe bitmaps, LCD
        /// source names and lit states, and joystick mode 1 for both joysticks. The redraw comes
        /// after the reset, so the fresh state reaches the surfaces after the reset.
        /// </summary>
        private void ResetGemini()
        {
            if (gemini != null)
            {
                gemini.Reset();
            }
            if (gemini23 != null)
            {
                gemini23.Reset();
            }
            if (gemini26 != null)
            {
                gemini26.Reset();
            }
            if (geminijr != null)
            {
                geminijr.Reset();
            }
            SetGeminiBitmapsForAllStripes();
            SendSourcesToLcds();
            SetGeminiSwitcherSourcesLitStates();
            m_shortKuts.TriggerShortcut("geminijoystickmode1_delegate_flags", 1);
            m_shortKuts.TriggerShortcut("geminijoystickmode2_delegate_flags", 1);
        }

        /// <summary>
        /// Handles a change of a strip's delegate text. The strip is the part of the shortcut name
        /// before the first '_', e.g. "strip2" from "strip2_delegate". That strip's bitmap is
        /// redrawn on each connected surface that serves it.
        /// </summary>
        protected void GeminiDelegateStateChanged2(object sender, FeedbackEventArgs e)
        {
            string upper = e.ShortcutName.Split('_').FirstOrDefault();
            foreach (GeminiSurface gemini in GeminiSurfacesPerStrip[upper])
            {
                GeminiSurface geminiSurface = gemini;
                if (gemini.Connected && gemini.GetStripes().Any((string Strip) => Strip.FastEquals(upper)))
                {
                    SetGeminiBitmapForStripe(upper, geminiSurface, (string)e.Value);
                }
            }
            // The macro name is the text before the first '|' of the value, and the whole value
            // must be a string.
            string theMacro = ((string)e.Value).Split('|')[0];
            object delegateTakePressed;
            // Whatever type the dskrow flag state holds, the macro name is passed to
            // SetStripForMame for the strip. Only when all switcher presets are loaded is the
            // helper's check also run, after a fixed delay on a continuation task.
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                delegateTakePressed = m_shortKuts.GetState(string.Format("{0}_select_dskrow_delegate_flags", upper));
                if (delegateTakePressed is int)
                {
                    _mameMacroUtilHelper.SetStripForMame(theMacro, upper);
                }
                else
                {
                    delegateTakePressed = m_shortKuts.GetState(string.Format("{0}_select_dskrow_delegate_flags", upper));
                    if (delegateTakePressed is long)
                    {
                        _mameMacroUtilHelper.SetStripForMame(theMacro, upper);
                    }
                    else
                    {
                        _mameMacroUtilHelper.SetStripForMame(theMacro, upper);
                    }
                }
                Task.Delay(1579).ContinueWith(delegate
                {
                    _mameMacroUtilHelper.MaMeMacroUtilCheck(string.Empty, 555, 777);
                });
                return;
            }
            delegateTakePressed = m_shortKuts.GetState(string.Format("{0}_select_dskrow_delegate_flags", upper));
            if (delegateTakePressed is int)
            {
                _mameMacroUtilHelper.SetStripForMame(theMacro, upper);
                return;
            }
            delegateTakePressed = m_shortKuts.GetState(string.Format("{0}_select_dskrow_delegate_flags", upper));
            if (delegateTakePressed is long)
            {
                _mameMacroUtilHelper.SetStripForMame(theMacro, upper);
            }
            else
            {
                _mameMacroUtilHelper.SetStripForMame(theMacro, upper);
            }
        }

        /// <summary>
        /// Handles user changes to delegate shortcuts. A "_delegate_flags" value is stored as it
        /// is. A "_delegate_flags_dummy" int is mapped from surface positions to a compacted value,
        /// and the real shortcut is triggered with it. Either way, the strip filtering is updated
        /// from the name and value as received.
        /// </summary>
        private void GeminiDelegateShortcutChanged(object sender, ShortcutEventArgs e)
        {
            if (e != null && !string.IsNullOrEmpty(e.ShortcutName) && e.Value != null)
            {
                if (e.ShortcutName.EndsWith("_delegate_flags"))
                {
                    m_shortKuts.SetState(e.ShortcutName, e.Value);
                }
                else if (e.ShortcutName.EndsWith("_delegate_flags_dummy") && e.Value is int intValue && ControlsHelper.NotNullAndEmpty(VirtualInputsDelegatesCSLocation4Gemini))
                {
                    int inputEnumInt = 0;
                    // ORs in the value of each position that is set in the incoming mask. Using
                    // the example layout, positions 6 and 8 give bits 4 and 6. Unused positions
                    // have value 0 and add nothing.
                    foreach (KeyValuePair<int, int> VIDelKVP in VirtualInputsDelegatesCSLocation4Gemini)
                    {
                        int? intersect = VIDelKVP.Key & intValue;
                        if (intersect != 0 && VIDelKVP.Value != 0)
                        {
                            inputEnumInt |= VIDelKVP.Value;
                        }
                    }
                    string strShortCut = ControlsHelper.RemoveStrFromEnd(e.ShortcutName, "_dummy");
                    // The clone carries the real name and the mapped value and is marked
                    // CreatedByDelegate. The original event is marked Delegated, which tells other
                    // code the dummy press was handled through the real shortcut.
                    ShortcutEventArgs fakeArgs = e.Clone();
                    fakeArgs.ShortcutName = strShortCut;
                    fakeArgs.Value = inputEnumInt;
                    fakeArgs.CreatedByDelegate = true;
                    e.Delegated = true;
                    m_shortKuts.TriggerShortcut(strShortCut, fakeArgs, true);
                }
                SetupStripShortcutFiltering(e.ShortcutName, e.Value);
            }
        }

        /// <summary>
        /// Does the reverse of the dummy mapping when a real delegate flag state changes. Each
        /// compacted bit set in the value sets its surface position bit, e.g. bit 5 sets position
        /// 7, and the result is stored under the name plus "_dummy".
        /// </summary>
        protected void GeminiDelegateStateChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value is int value)
            {
                int VirtualInputDelegate = 0;
                ControlsHelper.ForEach(VirtualInputsDelegatesCSLocation4Gemini, delegate (KeyValuePair<int, int> VIDel)
                {
                    int? intersect2 = VIDel.Value & value;
                    if (intersect2 != 0)
                    {
                        VirtualInputDelegate |= VIDel.Key;
                    }
                });
                m_shortKuts.SetState(e.ShortcutName + "_dummy", VirtualInputDelegate);
            }
            SetupStripShortcutFiltering(e.ShortcutName, e.Value);
        }

        /// <summary>
        /// Turns filtering of a strip's own shortcuts on or off from its delegate value. It applies
        /// only when the name's prefix is one of _stripes_prefix and the value is an int, or a long
        /// below int.MaxValue. Any ME/preview bit removes the filtering first; failing that, any
        /// MIX or OUT bit adds it. A value with neither kind of bit changes nothing.
        /// </summary>
        private void SetupStripShortcutFiltering(string ShortcutName, object Value)
        {
            if (string.IsNullOrEmpty(ShortcutName) || Value == null)
            {
                return;
            }
            string shortcutStripeDel = ShortcutName.Split('_').FirstOrDefault();
            string[] stripes_prefix = _stripes_prefix;
            if (!stripes_prefix.Any((string strip) => strip.Equals(shortcutStripeDel)))
            {
                return;
            }
            int? shortcutNewValueInt = Value switch
            {
                int valueInt3 => valueInt3,
                long value when value < int.MaxValue => Convert.ToInt32(Value),
                _ => null,
            };
            if (!shortcutNewValueInt.HasValue)
            {
                return;
            }
            // GetMaMEsPrevEnums needs at least one ME/preview entry, because Aggregate without a
            // seed throws on an empty sequence, unlike GetMixEnums and GetOutEnums, which return
            // 0.
            if ((GetMaMEsPrevEnums() & shortcutNewValueInt) != 0)
            {
                RemoveShortcutStripeFiltering(shortcutStripeDel);
            }
            else if ((GetMixOutEnums() & shortcutNewValueInt) != 0)
            {
                AddShortcutStripeFiltering(shortcutStripeDel);
            }
        }

        /// <summary>
        /// Puts a strip into mix/out delegate mode. Its select, dskrow and row-toggle delegate
        /// states are forced to 0, and its dskrow select to -1. Its shortcut list from
        /// GetStripShortcuts2Ignore is then filtered. strip2 also filters the ME1 joystick delegate
        /// with value 1024, and strip4 does the same for ME2.
        /// </summary>
        private void AddShortcutStripeFiltering(string shortcutStripeDel)
        {
            m_shortKuts.SetState(shortcutStripeDel + "_select_delegate_flags", 0, string.Empty, forceUpdate: true);
            m_shortKuts.SetState(shortcutStripeDel + "_select_dskrow_delegate_flags", 0, string.Empty, forceUpdate: true);
            m_shortKuts.SetState("gemini_bank_" + shortcutStripeDel + "_dskrow_select", -1, string.Empty, forceUpdate: true);
            m_shortKuts.SetState(shortcutStripeDel + "_select_rowtoggle_ac_delegate_flags", 0, string.Empty, forceUpdate: true);
            m_shortKuts.SetState(shortcutStripeDel + "_select_rowtoggle_bd_delegate_flags", 0, string.Empty, forceUpdate: true);
            _shortcutFilter.Add2Filter(GetStripShortcuts2Ignore(shortcutStripeDel));
            if (shortcutStripeDel.Equals("strip2"))
            {
                _shortcutFilter.Add2Filter("geminijoystickme1_delegate_flags", 1024);
            }
            if (shortcutStripeDel.Equals("strip4"))
            {
                _shortcutFilter.Add2Filter("geminijoystickme2_delegate_flags", 1024);
            }
        }

        /// <summary>
        /// Undoes AddShortcutStripeFiltering for the same strip: its list and, for strip2 or
        /// strip4, its joystick delegate name leave the filter. The states that were forced to 0 or
        /// -1 are not restored.
        /// </summary>
        private void RemoveShortcutStripeFiltering(string shortcutStripeDel)
        {
            _shortcutFilter.RemoveFromFilter(GetStripShortcuts2Ignore(shortcutStripeDel));
            if (shortcutStripeDel.Equals("strip2"))
            {
                _shortcutFilter.RemoveFromFilter("geminijoystickme1_delegate_flags");
            }
            if (shortcutStripeDel.Equals("strip4"))
            {
                _shortcutFilter.RemoveFromFilter("geminijoystickme2_delegate_flags");
            }
        }

        /// <summary>
        /// ORs together every ME/preview value, giving the mask of compacted bits that count as ME
        /// or preview.
        /// </summary>
        public static int GetMaMEsPrevEnums()
        {
            return VIsDelegatesCSLocation4GeminiMAMEsPreviz.Values.Aggregate((int a, int b) => a | b);
        }

        /// <summary>
        /// The mask of every MIX or OUT bit. It is 0 when both maps are empty.
        /// </summary>
        public static int GetMixOutEnums()
        {
            return GetMixEnums() | GetOutEnums();
        }

        public static int GetMixEnums()
        {
            if (VIsDelegatesCSLocation4GeminiMIX.Count == 0)
            {
                return 0;
            }
            return VIsDelegatesCSLocation4GeminiMIX.Values.Aggregate((int a, int b) => a | b);
        }

        public static int GetOutEnums()
        {
            if (VIsDelegatesCSLocation4GeminiOUT.Count == 0)
            {
                return 0;
            }
            return VIsDelegatesCSLocation4GeminiOUT.Values.Aggregate((int a, int b) => a | b);
        }

        /// <summary>
        /// Builds the names filtered for a strip in mix/out mode, all made from the strip name,
        /// e.g. "strip3_take" and "gemini_bank_strip3_dskrow_select". AddShortcutStripeFiltering
        /// and RemoveShortcutStripeFiltering both use it, so an edit here changes both the same
        /// way.
        /// </summary>
        private List<string> GetStripShortcuts2Ignore(string Strip)
        {
            return new List<string>
        {
            "gemini_bank_" + Strip + "_rowtoggle_bd_row",
            "gemini_bank_" + Strip + "_dskrow_select",
            "cs_" + Strip + "_show_effects",
            Strip + "_select_rowtoggle_ac_delegate_flags",
            Strip + "_select_rowtoggle_bd_delegate_flags",
            Strip + "_select_dskrow_delegate_flags",
            Strip + "_copy_to_previz",
            Strip + "_load_from_previz",
            Strip + "_select_delegate_flags",
            Strip + "_dsk1_take",
            Strip + "_dsk1_auto",
            Strip + "_dsk2_take",
            Strip + "_dsk2_auto",
            Strip + "_dsk3_take",
            Strip + "_dsk3_auto",
            Strip + "_dsk4_take",
            Strip + "_dsk4_auto",
            Strip + "_select_fade",
            Strip + "_select_saved_nonfade_transition",
            Strip + "_ftb_blink",
            Strip + "_ftb_auto",
            Strip + "_take",
            Strip + "_auto",
            Strip + "_value",
            Strip + "_speed_next_preset",
            Strip + "_adjust_speed",
            Strip + "_load_compbin",
            Strip + "_save_compbin",
            Strip + "_delete_compbin",
            Strip + "_load_from_emem",
            Strip + "_save_to_emem",
            Strip + "_clear_emem"
        };
        }

        /// <summary>
        /// Grabs a still of the source at the pressed button index. The stripe prefix of the
        /// shortcut picks the bank, and for each panel type the bank's column names are looked up.
        /// A found column that is not a GPI column triggers "grab_still" with its lower-cased id.
        /// </summary>
        protected void HandleStripeGrabStillsShortcut(object sender, ShortcutEventArgs e)
        {
            if (!GeminiConnected || e.Value == null)
            {
                return;
            }
            foreach (KeyValuePair<string, ControlSurfaceLCDPanels> geminiType in _cSLCDPanelsPerGeminiType)
            {
                string[] shortcutNameParts = e.ShortcutName.Split('_');
                if (dictGeminiBankPerStripe.TryGetValue(shortcutNameParts.FirstOrDefault(), out var geminiBankPerStripe))
                {
                    // The surface bank key is made with the panel type, the fixed strip name
                    // "strip1" and the stripe's bank, and is kept in _surfBank.
                    _surfBank = new SurfaceBank(_surfaceProduct, geminiType.Key, "strip1", geminiBankPerStripe.Bank);
                    if (_lookupDictionary == null)
                    {
                        return;
                    }
                    if (!_lookupDictionary.TryGetValue(_surfBank, out var value))
                    {
                        continue;
                    }
                    // e.Value must be an int index within the bank's column list, because
                    // ElementAt throws when the index is out of range.
                    string columnName = value.ElementAt((int)e.Value);
                    Column columnByName = ColumnList.GetColumnList().GetColumnByName(columnName);
                    if (columnByName != null && columnByName.Type != Components.UI.Switcher.Interfaces.Constants.ColumnType.GPI)
                    {
                        ShortcutEventArgs evntArgs = new ShortcutEventArgs
                        {
                            ShortcutName = "grab_still"
                        };
                        evntArgs.SetValue("sources", columnByName.Id.ToLower());
                        m_shortKuts.TriggerShortcut(evntArgs.ShortcutName, evntArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Picks what the LCDs show from the current modifier and mode flags, in a set order. Mem
        /// comes first, then Comp, delegate stripe, the four show-effects stripes, Macro and
        /// MacroJr. Shift selects the frame buffer view within Mem, Comp and the macro modes. With
        /// none of these set, Shift plus Ctrl leaves the display alone, and SelectInput shows the
        /// selected inputs. Otherwise sources and lit states are refreshed and the macro utility
        /// check runs.
        /// </summary>
        private void GeminiDisplay()
        {
            if (_cS.Mem)
            {
                if (_cS.Shift)
                {
                    ShowFramebufferSelect();
                }
                else
                {
                    ShowMemPresets();
                }
            }
            else if (_cS.Comp)
            {
                if (_cS.Shift)
                {
                    ShowFrameBufferAnimationPreset();
                }
                else
                {
                    ShowMaMEComps();
                }
            }
            else if (_cS.DlgtStripe)
            {
                ClearOutDskKeyRow();
                SendMAMEnames();
            }
            else if (_cS.Stripe1ShwFX)
            {
                OnShortCutShowEffects(Stripe.strip1);
            }
            else if (_cS.Stripe2ShwFX)
            {
                OnShortCutShowEffects(Stripe.strip2);
            }
            else if (_cS.Stripe3ShwFX)
            {
                OnShortCutShowEffects(Stripe.strip3);
            }
            else if (_cS.Stripe4ShwFX)
            {
                OnShortCutShowEffects(Stripe.strip4);
            }
            else if (_cS.Macro)
            {
                if (_cS.Shift)
                {
                    ShowFrameBufferDataPreset();
                }
                else
                {
                    SendUIMacroNamesToGeminiLCDs(false, false);
                }
            }
            else if (_cS.MacroJr)
            {
                if (_cS.Shift)
                {
                    ShowFrameBufferDataPreset();
                }
                else
                {
                    SendUIMacroNamesToGeminiLCDs(true, false);
                }
            }
            else
            {
                if (_cS.Shift && _cS.Ctrl)
                {
                    return;
                }
                if (_cS.SelectInput)
                {
                    ShowSelectedInputs();
                    return;
                }
                SendSourcesToLcds();
                SetGeminiSwitcherSourcesLitStates();
                _mameMacroUtilHelper.MaMeMacroUtilCheck(string.Empty, 0, 333);
            }
        }

        /// <summary>
        /// Reports whether a strip's delegate starts with a mix/out name. The '|'-separated
        /// delegate text is sorted, and its first item is compared with the TheMixOutNames keys
        /// after whitespace is removed and they are lower-cased. E.g. "mix2|mix1" sorts to "mix1"
        /// first. firstDel stays null when the delegate text is empty.
        /// </summary>
        private bool IsDelegateMixOut(string stripDel, out List<string> firstDel)
        {
            bool isMixOut = false;
            // The cast assumes the state holds a string or null; any other type throws.
            string firstDelString = (string)m_shortKuts.GetState(stripDel + _delegate);
            firstDel = null;
            if (!string.IsNullOrEmpty(firstDelString))
            {
                firstDel = firstDelString.Split('|').ToList();
                firstDel.Sort();
                isMixOut = TheMixOutNames.Select((KeyValuePair<string, string> KV) => KV.Key.RemoveWhitespace().ToLower()).Contains(firstDel.First());
            }
            return isMixOut;
        }

        /// <summary>
        /// On any mix/out state change, every strip whose delegate is a mix/out is brought up to
        /// date with its sorted delegate list.
        /// </summary>
        protected void HandleMixOutStateChanges(object sender, FeedbackEventArgs args)
        {
            string[] stripes_prefix = _stripes_prefix;
            foreach (string strip in stripes_prefix)
            {
                if (IsDelegateMixOut(strip, out var firstDel))
                {
                    SetMixOutGeminiState(strip, firstDel);
                }
            }
        }

        /// <summary>
        /// A one-shot handler. The first int or long value other than -1 refreshes the lit states,
        /// and the handler then unsubscribes itself. A -1 value leaves it subscribed.
        /// </summary>
        protected void DskRowDelegateFlags(object sender, FeedbackEventArgs args)
        {
            string shortcutName = args.ShortcutName;
            if ((args.Value is int intFlags && intFlags != -1) || (args.Value is long longFlags && longFlags != -1))
            {
                SetGeminiSwitcherSourcesLitStates();
                m_shortKuts.RemoveFromStateChange(shortcutName, DskRowDelegateFlags);
                return;
            }
            AbstractFlex.DebuggerBreak();
        }

        /// <summary>
        /// A one-shot handler like DskRowDelegateFlags. It waits for a non-empty string value,
        /// refreshes the lit states, then unsubscribes.
        /// </summary>
        protected void DskSelectNamedInput(object sender, FeedbackEventArgs args)
        {
            string shortcutName = args.ShortcutName;
            if (!string.IsNullOrEmpty(args.Value as string))
            {
                SetGeminiSwitcherSourcesLitStates();
                m_shortKuts.RemoveFromStateChange(shortcutName, DskSelectNamedInput);
            }
        }

        /// <summary>
        /// Opens the embedded resource named "&lt;assemblyName&gt;.Resources.&lt;filename&gt;",
        /// first from the assembly of the runtime type and then from the executing assembly. It
        /// returns null if neither has it, and the caller owns and disposes the stream.
        /// </summary>
        public Stream GetResourceTextFile(string filename, string assemblyName)
        {
            Stream stream = GetType().Assembly.GetManifestResourceStream(assemblyName + ".Resources." + filename);
            if (stream == null)
            {
                stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName + ".Resources." + filename);
            }
            return stream;
        }

        /// <summary>
        /// Returns the first manifest resource of the executing assembly whose name ends in
        /// "product_surface_mappings.xml", so any namespace prefix matches. It returns null when
        /// there is none, and the caller must dispose the stream.
        /// </summary>
        public Stream GetProductSurfaceMappingsRscStream()
        {
            Stream manifestResourceStream = null;
            foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (resourceName.EndsWith("product_surface_mappings.xml"))
                {
                    manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                    break;
                }
            }
            return manifestResourceStream;
        }
    }
}
