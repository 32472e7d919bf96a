/*
 * Drives the three character LCD blocks of one FlexDual strip, which can be the top row, the
 * bottom row or the whole surface, and picks their text from the surface mode, the strip's bank
 * and its utility delegate mode. Init builds the three display models from three ids. Surface-mode
 * and column-name events lead to ModeCheck, which hands off to the switcher-row or utility-row
 * builders. Those builders make a 24-entry label list, and SetFullDisplay or SetDisplay splits it
 * eight per block onto one text line. Each block's text then goes out with its id through
 * ProcessOutgoingMsgs. Init must run before any redraw, since most paths use the blocks directly.
 */
#define TRACE
using Components.UI.AudioMixer;
using Components.UI.Controls;
using Components.UI.Record.Models;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.VideoControls.PresetDock;
using Preset = Components.UI.VideoControls.PresetDock.Preset;
using Framework.UI;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static System.Extensions;
using System.Linq;
using System.Text;
using System.Windows;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    /// <summary>
    /// Holds the display state for one strip: the three block models, their ids and a cached on/off
    /// label table. The surface passed in is cast to FlexDual in most methods, so the concrete
    /// surface is expected to be FlexDual.
    /// </summary>
    class FlexDualDisplayManager : AbstractDisplayManager
    {
        #region Using a new LCDDisplay


        /// <summary>
        /// Ids of the three LCD blocks in the order Init received them. ClearOutLCDs sends one
        /// lcdclear message per entry, so the list stays empty and nothing is sent until Init
        /// succeeds.
        /// </summary>
        public List<int> LcdIds { get; private set; } 

        /// <summary>
        /// Read-only views of the block models. They stay null until Init is given exactly three
        /// ids.
        /// </summary>
        private SpottedLCDDisplay LcdDisplayBlock1 => _lcdDisplayBlock1;
        private SpottedLCDDisplay LcdDisplayBlock2 => _lcdDisplayBlock2;
        private SpottedLCDDisplay LcdDisplayBlock3 => _lcdDisplayBlock3;

        /// <summary>
        /// Static, so every instance shares this lock. ShowMacroNames calls on the top and bottom
        /// managers therefore run one after the other, not at the same time.
        /// </summary>
        private static object objShowMacroNames = new Object();

        /// <summary>
        /// Surface that owns the strip. It raises SurfaceModeChanged and supplies mappings, macro
        /// names and the outgoing message channel.
        /// </summary>
        private IFlexCS _iflexcs;

        private SpottedLCDDisplay _lcdDisplayBlock1;
        private SpottedLCDDisplay _lcdDisplayBlock2;
        private SpottedLCDDisplay _lcdDisplayBlock3;
        /// <summary>
        /// Per-bank labels for the ONOFF utility mode. It is built once, the first time that mode
        /// is drawn, and reused on later draws. Nothing in this class rebuilds it.
        /// </summary>
        private Dictionary<Bank, List<string>> _dictOnOff;
        

        /// <summary>
        /// TotalWordBlocks of 24 is three blocks times TotalColumnBlocks of 8. Every label list
        /// below is shaped to that count. Subscribing here means a surface mode switch redraws the
        /// LCDs through ModeCheck without any other call.
        /// </summary>
        public FlexDualDisplayManager(IFlexCS flexDual, StripeRow.StripeRowType stripe)
        {
            TotalColumnBlocks = 8;
            TotalWordBlocks = 24;

            _iflexcs = flexDual;

            _iflexcs.SurfaceModeChanged += SurfaceModeChanged;
            
            // Tells which stripe row this manager reads its bank, utility mode and stripe mode
            // from.
            StripeType = stripe;
            
            LcdIds = new List<int>();

        }

        /// <summary>
        /// Handler for the surface's mode change. It only forwards to ModeCheck, which redraws for
        /// the new mode.
        /// </summary>
        private void SurfaceModeChanged(object sender, EventArgs e)
        {
            ModeCheck();
        }

        /// <summary>
        /// Runs when the object is collected. It blanks the block models and sends lcdclear for
        /// each known id, like an explicit ClearOutLCDs call.
        /// </summary>
        ~FlexDualDisplayManager()
        {
            ClearOutLCDs();
        }

        /// <summary>
        /// Expects exactly three ids: the first for block 1, which shows words 0 to 7, and then
        /// blocks 2 and 3. Any other count calls DebuggerBreak and leaves the blocks null. The ids
        /// are appended to LcdIds, not replacing what is there.
        /// </summary>
        public override void Init(params int[] ids)
        {
            if (ids.Count() == 3)
            {
                LcdIds.AddRange(ids);
                // FLEX PRO block layout
                // one lcd block
                // bank1[0, 4], bank2[5, 9], bank3[10, 14], bank4[15, 19], macro/media1[20, 24], macro/media2[25, 29], effects[30, 34], bottomrowbuttons[35, 39]
                _lcdDisplayBlock1 = new SpottedLCDDisplay(ids[0], 4, 40);
                // The eight (start, end) pairs cover indices 0 to 39 in runs of five, one section
                // per column as laid out in the comment above. The same table is given to all
                // three blocks.
                _lcdDisplayBlock1.SetWordBlockIndexSectionsForAll(new (int, int)[]{(0, 4), (5, 9), (10, 14), (15, 19), (20, 24), (25, 29), (30, 34), (35, 39)});

                _lcdDisplayBlock2 = new SpottedLCDDisplay(ids[1], 4, 40);
                _lcdDisplayBlock2.SetWordBlockIndexSectionsForAll(new (int, int)[] { (0, 4), (5, 9), (10, 14), (15, 19), (20, 24), (25, 29), (30, 34), (35, 39) });

                _lcdDisplayBlock3 = new SpottedLCDDisplay(ids[2], 4, 40);
                _lcdDisplayBlock3.SetWordBlockIndexSectionsForAll(new (int, int)[] { (0, 4), (5, 9), (10, 14), (15, 19), (20, 24), (25, 29), (30, 34), (35, 39) });
            }
            else
            {
                AbstractFlex.DebuggerBreak();
            }
        }

        /// <summary>
        /// Blanks the local models first and then tells the hardware to clear each id with an empty
        /// payload. The null-conditional calls let it run before Init, when the blocks are null and
        /// LcdIds is empty.
        /// </summary>
        public override void ClearOutLCDs()
        {
            LcdDisplayBlock1?.ClearAll();
            LcdDisplayBlock2?.ClearAll();
            LcdDisplayBlock3?.ClearAll();
            
            foreach (var id in LcdIds)
            {
                ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcdclear, id, string.Empty);
            }
        }

        
        #endregion

        #region Utilities

        /// <summary>
        /// A column short name changed. The program, preview and DSK key button layout is rebuilt
        /// first, so ModeCheck redraws the LCDs from the updated names.
        /// </summary>
        internal override void Col_ShortNameChanged(object sender, EventArgs e)
        {
            SetPrgPrvDskKeyButtonLayout(_iflexcs);

            ModeCheck();
        }
        
        /// <summary>
        /// Chooses what to draw for the current surface mode. In Default mode it redraws the
        /// switcher and utility rows, but only once this manager's own stripe row has been inited,
        /// or for the Default stripe type once the surface has. Replay and Grab have their own
        /// branches below. Any other mode leaves the LCDs as they are.
        /// </summary>
        public override void ModeCheck()
        {
            // If In Default Surface Mode                    
            if (_iflexcs.SurfaceMode == SurfaceModes.Default)
            {
                // If the bottom stripe row has been inited
                if (StripeType == StripeRow.StripeRowType.Bottom && ((FlexDual)_iflexcs).StripeRowBot.HasStripeRowInited)
                {
                    // Update LCD 1, 2 and 3 's Switcher Buttons and Utility Row
                    UpdateUtilityRowAndSwitcherRows();

                }
                else if (StripeType == StripeRow.StripeRowType.Top && ((FlexDual)_iflexcs).StripeRowTop.HasStripeRowInited)
                {
                    // Update LCD 1, 2 and 3 's Switcher Buttons and Utility Row
                    UpdateUtilityRowAndSwitcherRows();

                }
                else if (StripeType == StripeRow.StripeRowType.Default && ((FlexDual)_iflexcs).InitedSurface)
                {
                    // The Default stripe type has no bank of its own, so UpdateSwitcherButtons
                    // writes nothing here. Only the utility-row path can change the blocks.
                    UpdateUtilityRowAndSwitcherRows();
                }
            }
            else if (_iflexcs.SurfaceMode == SurfaceModes.Replay)
            {
                // Replay content is drawn only when this manager's row is in the st_NONE_IR_STRIPE
                // stripe mode. A manager of the Default stripe type never matches here.
                if ((StripeType == StripeRow.StripeRowType.Bottom && ((FlexDual)_iflexcs).StripeRowBot.StripeMode is Stripe.st_NONE_IR_STRIPE) || 
                   (StripeType == StripeRow.StripeRowType.Top && ((FlexDual)_iflexcs).StripeRowTop.StripeMode is Stripe.st_NONE_IR_STRIPE))
                {

                    // Clearing first removes the old labels from every line, so only the replay
                    // text below is on the blocks when they are sent.
                    ClearOutLCDs();

                    var listOfIReplays = _iflexcs.GetListOfEnabledInstantReplaySources(true);
                    if (listOfIReplays.Count == 0)
                    {
                        // With no enabled sources, the notice goes into block 1 alone, and blocks
                        // 2 and 3 stay blank after the clear above.
                        LcdDisplayBlock1.SetLcdDisplay("No Instant Replay Enabled");
                    }
                    else
                    {
                        SetDisplay(listOfIReplays, 3);
                    }

                    // All three blocks are sent in every replay redraw, after the lcdclear
                    // messages that ClearOutLCDs has already queued.
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock1.ID, LcdDisplayBlock1.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock2.ID, LcdDisplayBlock2.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock3.ID, LcdDisplayBlock3.LcdDisplay.ToString());

                }
            }
            else if (_iflexcs.SurfaceMode == SurfaceModes.Grab)
            {
                // Only the top-row manager draws in Grab mode. It uses the surface-wide BankMode
                // here, not the stripe row's.
                if (StripeType == StripeRow.StripeRowType.Top)
                {
                    
                    if (this.ColumnNames.Count != 0)
                    {
                        if (_iflexcs is FlexDual flexdual)
                        {
                            //If on bank1 page
                            if (flexdual.BankMode == Bank.Bank1)
                            {
                                SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank1].Select(col => col.CustomShortName).ToList(), 1);
                            }
                            else if (flexdual.BankMode == Bank.Bank2)
                            {
                                //If on bank2 page
                                if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank2))
                                {
                                    SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank2].Select(col => col.CustomShortName).ToList(), 1);
                                }
                            }
                            else if (flexdual.BankMode == Bank.Bank3)
                            {
                                //If on bank3 page
                                if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank3))
                                {
                                    SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank3].Select(col => col.CustomShortName).ToList(), 1);
                                }
                            }
                            else if (flexdual.BankMode == Bank.Bank4)
                            {
                                //If on bank4 page
                                if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank4))
                                {
                                    SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank4].Select(col => col.CustomShortName).ToList(), 1);
                                }

                            }
                        }

                    }

                    List<string> recordRows = new List<string>();
                    foreach (var rowNumber in Enumerable.Range(1, AbstractFlex.TheRecordConfig.NDIOutputRecordRows.Count()))
                    {
                        recordRows.Add("Mix " + rowNumber);
                    }

                    if (recordRows.Count > 0)
                    {
                        SetDisplay(recordRows, 3);
                    }

                    // The blocks are sent even when neither line changed in this call.
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock1.ID, LcdDisplayBlock1.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock2.ID, LcdDisplayBlock2.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock3.ID, LcdDisplayBlock3.LcdDisplay.ToString());

                }
            }
        }

        /// <summary>
        /// The switcher rows are written without sending, and the utility row is then written with
        /// sending on. A single send of all three blocks then carries both lines. If the utility
        /// path writes nothing, the switcher labels are not sent in this call.
        /// </summary>
        public override void UpdateUtilityRowAndSwitcherRows()
        {
            if (_iflexcs.InitedSurface)
            {
                UpdateSwitcherButtons(false);
                UpdateUtilityRowButtons(true);
            }
            else
            {
                AbstractFlex.DebuggerBreak();
            }
        }

        public override void UpdateSwitcherButtons(bool SendToFlexRightAway = false)
        {
            if (ColumnNames.Count != 0)
            {
                var result = false;

                Bank bankmode = Bank.BankNone;
                
                if (StripeType == StripeRow.StripeRowType.Bottom)
                {
                    bankmode = ((FlexDual)_iflexcs).StripeRowBot.BankMode;
                }
                else if (StripeType == StripeRow.StripeRowType.Top)
                {
                    bankmode = ((FlexDual)_iflexcs).StripeRowTop.BankMode;
                }


                if(bankmode == Bank.Bank1)
                {
                    result = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank1].Select(col => col.CustomShortName).ToList());
                }
                else if (bankmode == Bank.Bank2)
                {
                    if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank2))
                    {
                        result = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank2].Select(col => col.CustomShortName).ToList());
                    }
                    
                }
                else if (bankmode == Bank.Bank3)
                {
                    if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank3))
                    {
                        result = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank3].Select(col => col.CustomShortName).ToList());
                    }
                }
                else if (bankmode == Bank.Bank4)
                {
                    if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank4))
                    {
                        result = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank4].Select(col => col.CustomShortName).ToList());
                    }

                }

                // Sends only when the caller asks and a full 24-name list was actually written.
                if(SendToFlexRightAway && result)
                {
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock1.ID, LcdDisplayBlock1.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock2.ID, LcdDisplayBlock2.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock3.ID, LcdDisplayBlock3.LcdDisplay.ToString());

                }

            }
        }
        
        public override void UpdateUtilityRowButtons(bool SendToFlexRightAway = false)
        {
            var thisFlexPro = _iflexcs as FlexDual;

            if (thisFlexPro != null)
            {
                StripeRow.UtilDelMode curUtdel = StripeType == StripeRow.StripeRowType.Bottom ?
                    thisFlexPro.StripeRowBot.TheUtilDelegateMode : thisFlexPro.StripeRowTop.TheUtilDelegateMode;



                Bank bankmode = Bank.BankNone;
                StripeRow stripRow = null;
                if(StripeType == StripeRow.StripeRowType.Bottom)
                {
                    stripRow = thisFlexPro.StripeRowBot;
                    bankmode = stripRow.BankMode;
                }
                else if (StripeType == StripeRow.StripeRowType.Top)
                {
                    stripRow = thisFlexPro.StripeRowTop;
                    bankmode = stripRow.BankMode;
                }

                // Stays false unless a branch writes or hands off to a macro writer. The final
                // send depends on it.
                bool SendToDisplay = false;

                if (curUtdel is StripeRow.UtilDelMode.macro)
                {
                    ShowMacroNames();
                    SendToDisplay = true;
                }
                else if (curUtdel is StripeRow.UtilDelMode.c or StripeRow.UtilDelMode.d or StripeRow.UtilDelMode.key1 or StripeRow.UtilDelMode.key2 or StripeRow.UtilDelMode.key3 or StripeRow.UtilDelMode.key4) 
                {
                    // Same bank-label choice as the Grab branch of ModeCheck, but on this
                    // manager's stripe-row bank.
                    if (this.ColumnNames.Count != 0)
                    {
                        
                        if (bankmode == Bank.Bank1)
                        {
                            SendToDisplay = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank1].Select(col => col.CustomShortName).ToList(), 1);


                        }
                        else if (bankmode == Bank.Bank2)
                        {
                            //If on bank2 page
                            if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank2))
                            {
                                SendToDisplay = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank2].Select(col => col.CustomShortName).ToList(), 1);


                            }
                        }
                        else if (bankmode == Bank.Bank3)
                        {
                            //If on bank3 page
                            if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank3))
                            {
                                SendToDisplay = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank3].Select(col => col.CustomShortName).ToList(), 1);
                            }
                        }
                        else if (bankmode == Bank.Bank4)
                        {
                            //If on bank4 page
                            if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank4))
                            {
                                SendToDisplay = SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank4].Select(col => col.CustomShortName).ToList(), 1);
                            }

                        }
                    }
                }
                else if (curUtdel == StripeRow.UtilDelMode.stripe)
                {
                    // Builds the layer list: "Main", then each switcher layer's short name, then
                    // "Pre Viz" when enabled.
                    var listOfInternalKeys = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLAYERS).Select(me => me.CustomShortName).ToList();

                    listOfInternalKeys.Insert(0, "Main");

                    if (Versioning.ShowPrevizTab)
                    {
                        listOfInternalKeys.Add("Pre Viz");
                    }

                    // Blanks are inserted at the front, so the names sit at the right end of block
                    // 3. For example, three layers with Pre Viz make five names, so 19 blanks come
                    // first and "Main" lands at index 19, column 3 of block 3. Enumerable.Range
                    // throws on a negative count, so this relies on there being at most 24 names.
                    foreach (var blankIndex in Enumerable.Range(0, 24 - listOfInternalKeys.Count))
                    {
                        listOfInternalKeys.Insert(0, string.Empty);
                    }

                    SendToDisplay = SetFullDisplay(listOfInternalKeys, 1);

                }
                else if (curUtdel == StripeRow.UtilDelMode.mappable_util_delegates && stripRow is not null)
                {
                    if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.MacroBank1 or 
                                                                        MappableUtil.MapUtilDelOptions.MacroBank2 or 
                                                                        MappableUtil.MapUtilDelOptions.MacroBank3 or 
                                                                        MappableUtil.MapUtilDelOptions.MacroBank4 or 
                                                                        MappableUtil.MapUtilDelOptions.MacroBank5 or 
                                                                        MappableUtil.MapUtilDelOptions.MacroBank6 or 
                                                                        MappableUtil.MapUtilDelOptions.MacroBank7 or 
                                                                        MappableUtil.MapUtilDelOptions.MacroBank8)
                    {
                        ShowMappableUtilDelegatesMacroNames();
                        SendToDisplay = true;
                    }
                    #region OUT MappableUtilDelOptions.OUT1-8
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.OUT1 or
                                                                            MappableUtil.MapUtilDelOptions.OUT2 or
                                                                            MappableUtil.MapUtilDelOptions.OUT3 or
                                                                            MappableUtil.MapUtilDelOptions.OUT4 or
                                                                            MappableUtil.MapUtilDelOptions.OUT5 or
                                                                            MappableUtil.MapUtilDelOptions.OUT6 or
                                                                            MappableUtil.MapUtilDelOptions.OUT7 or
                                                                            MappableUtil.MapUtilDelOptions.OUT8)
                    {
                        // Uses the shared per-bank OUT name list for the strip's bank.
                        // SetFullDisplay needs exactly 24 names, so a list of another length
                        // leaves the blocks and SendToDisplay unchanged.
                        if (AbstractFlex.OutListOfNamesPerBanks is not null && AbstractFlex.OutListOfNamesPerBanks.Count > 0)
                        {
                            if (AbstractFlex.OutListOfNamesPerBanks.ContainsKey(stripRow.BankMode))
                            {
                                SendToDisplay = SetFullDisplay(AbstractFlex.OutListOfNamesPerBanks[stripRow.BankMode], 1);
                            }
                        }
                    }
                    #endregion
                    #region MIX MappableUtilDelOptions.MIX1-8
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.MIX1 or
                                                                            MappableUtil.MapUtilDelOptions.MIX2 or
                                                                            MappableUtil.MapUtilDelOptions.MIX3 or
                                                                            MappableUtil.MapUtilDelOptions.MIX4 or
                                                                            MappableUtil.MapUtilDelOptions.MIX5 or
                                                                            MappableUtil.MapUtilDelOptions.MIX6 or
                                                                            MappableUtil.MapUtilDelOptions.MIX7 or
                                                                            MappableUtil.MapUtilDelOptions.MIX8)
                    {
                        if (AbstractFlex.MixListOfNamesPerBanks is not null && AbstractFlex.MixListOfNamesPerBanks.Count > 0)
                        {
                            if (AbstractFlex.MixListOfNamesPerBanks.ContainsKey(stripRow.BankMode))
                            {
                                // SetDisplay pads a short MIX list with blanks and cuts a long one
                                // to 24, so any length is accepted here.
                                SendToDisplay = SetDisplay(AbstractFlex.MixListOfNamesPerBanks[stripRow.BankMode], 1);
                            }
                        }
                    }
                    #endregion
                    #region Fixed 0 - 3, D Layer / Keysource
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR1_BFR5_LAYER_PST or
                                                                            MappableUtil.MapUtilDelOptions.BFR6_BFR10_LAYER_PST or
                                                                            MappableUtil.MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
                    {
                        // Three options choose which group of five switcher-list buffers heads the
                        // display.
                        var ListOfBuffers = new List<string>();

                        // The option picks the chunk: 0 for buffers 1 to 5, 1 for 6 to 10, and 2
                        // for 11 to 15.
                        var AddToThisIndex = -1;

                        if(stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR1_BFR5_LAYER_PST)
                        {
                            AddToThisIndex = 0;
                        }
                        else if(stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR6_BFR10_LAYER_PST)
                        {
                            AddToThisIndex = 1;
                        }
                        else if(stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
                        {
                            AddToThisIndex = 2;
                        }

                        // Chunk(5) splits the switcher-list columns into groups of five. For
                        // example, 12 columns give groups of 5, 5 and 2, so all three options pass
                        // this check. An option whose group does not exist draws nothing.
                        if(AddToThisIndex < Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLIST).Chunk(5).Count())
                        {
                            foreach(var bfr in Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLIST).Chunk(5).ElementAt(AddToThisIndex))
                            {
                                ListOfBuffers.Add(bfr.CustomShortName);
                            }
                            // After the names come three blanks and the numbers "1" to "16". With
                            // a full group of five, block 1 holds the five names and three blanks,
                            // and blocks 2 and 3 hold 1 to 8 and 9 to 16. A short final group,
                            // such as two names, gives 21 entries, which SetFullDisplay rejects.
                            ControlsHelper.ForEach(Enumerable.Range(0, 3), (range) => { ListOfBuffers.Add(string.Empty); });

                            foreach (var bufferNumber in Enumerable.Range(1, 16))
                            {
                                ListOfBuffers.Add(bufferNumber.ToString());
                            }

                            SendToDisplay = SetFullDisplay(ListOfBuffers, 1);
                        }
                    }
                    #endregion
                    #region Fixed 4 - 15, DATA Layer / Source
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR1_BFR5_DATA_PST or
                                                                            MappableUtil.MapUtilDelOptions.BFR6_BFR10_DATA_PST or
                                                                            MappableUtil.MapUtilDelOptions.BFR11_BFR15_DATA_PST)
                    {
                        // Builds the same list as the LAYER branch above. Only the three options
                        // that lead here differ.
                        var ListOfBuffers = new List<string>();

                        var AddToThisIndex = -1;

                        if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR1_BFR5_DATA_PST)
                        {
                            AddToThisIndex = 0;
                        }
                        else if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR6_BFR10_DATA_PST)
                        {
                            AddToThisIndex = 1;
                        }
                        else if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.BFR11_BFR15_DATA_PST)
                        {
                            AddToThisIndex = 2;
                        }

                        // Same bound check as the LAYER branch: the chunk index must be below the
                        // number of five-column groups.
                        if (AddToThisIndex < Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLIST).Chunk(5).Count())
                        {
                            foreach (var bfr in Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLIST).Chunk(5).ElementAt(AddToThisIndex))
                            {
                                ListOfBuffers.Add(bfr.CustomShortName);
                            }

                            // As above: three blanks, so that with five names the numbers 1 to 16
                            // start at block 2.
                            ControlsHelper.ForEach(Enumerable.Range(0, 3), (range) => { ListOfBuffers.Add(string.Empty); });

                            foreach (var bufferNumber in Enumerable.Range(1, 16))
                            {
                                ListOfBuffers.Add(bufferNumber.ToString());
                            }


                            SendToDisplay = SetFullDisplay(ListOfBuffers, 1);
                        }
                    }
                    #endregion
                    #region ME 1-4 Composite, ME 5-8 Composite
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected is MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp or
                                                                            MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                    {
                        // The heading entries depend on MECount and on which half the option asks
                        // for. An MECount other than 2, 4 or 8 gives no heading.
                        var ListOfMEs = new List<string>();

                        // With two M/Es, only the first-half option adds headings. "PRVZ" is
                        // included only when the surface has Previz.
                        if (thisFlexPro.MECount == 2)
                        {
                            if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
                            {
                                ListOfMEs.Add("Main");
                                ListOfMEs.Add("M/E 1");
                                ListOfMEs.Add("M/E 2");
                                if (thisFlexPro.HasPreviz)
                                {
                                    ListOfMEs.Add("PRVZ");
                                }
                                ListOfMEs.Add("FLLW STRP");
                            }
                        }
                        else if (thisFlexPro.MECount == 4)
                        {
                            if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
                            {
                                ListOfMEs.Add("Main");
                                ListOfMEs.Add("M/E 1");
                                ListOfMEs.Add("M/E 2");
                                ListOfMEs.Add("M/E 3");
                                ListOfMEs.Add("M/E 4");
                                ListOfMEs.Add("FLLW STRP");
                            }
                            else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                            {
                                if (thisFlexPro.HasPreviz)
                                {
                                    ListOfMEs.Add("PRVZ");
                                    ListOfMEs.Add("FLLW STRP");
                                }
                                
                            }
                        }
                        else if (thisFlexPro.MECount == 8)
                        {
                            if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
                            {
                                ListOfMEs.Add("Main");
                                ListOfMEs.Add("M/E 1");
                                ListOfMEs.Add("M/E 2");
                                ListOfMEs.Add("M/E 3");
                                ListOfMEs.Add("M/E 4");
                                ListOfMEs.Add("FLLW STRP");
                            }
                            else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                            {
                                ListOfMEs.Add("M/E 5");
                                ListOfMEs.Add("M/E 6");
                                ListOfMEs.Add("M/E 7");
                                ListOfMEs.Add("M/E 8");
                                ListOfMEs.Add("PRVZ");
                                ListOfMEs.Add("FLLW STRP");
                            }
                        } 

                        
                        // Name of the switcher chosen for this half. It is matched below against
                        // each view model's SwitcherName text.
                        var mamepz = string.Empty;

                        if(stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
                        {
                            mamepz = stripRow.TheMappableUtil.Ma_Me1_Me4.ToString();
                        }
                        else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                        {
                            mamepz = stripRow.TheMappableUtil.Me5_Me8_Previz.ToString();
                        }

                        // The ordinary switcher view models are searched first.
                        var comb = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(mamepz));

                        // If couldn't find in list of switcherviewmodel
                        // Try to find in previz switcher
                        if(comb is null && Switcher.PREVIZSwitcherVIewModel is not null)
                        {
                            if (Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(mamepz))
                            {
                                comb = Switcher.PREVIZSwitcherVIewModel;
                            }

                        }

                        // With no switcher found, the list holds only the headings, at most six,
                        // and SetFullDisplay rejects it.
                        if (comb is not null)
                        {

                            // Pads the headings to eight entries, so the composites always start
                            // at block 2, column 0. Exactly 16 composites are needed to reach 24.
                            foreach (var ind in Enumerable.Range(0, 8))
                            {
                                if (ListOfMEs.Count <= ind)
                                {
                                    ListOfMEs.Add(string.Empty);
                                }
                            }

                            comb.TheSwitcherPaneData.CompDataItems.ForEach(comp =>
                            {
                                // A composite shows its alias, or its index number when it has
                                // none.
                                var temp = string.IsNullOrEmpty(comp.Alias) ? comp.Index.ToString() : comp.Alias;
                                ListOfMEs.Add(temp);
                            });
                        }


                        SendToDisplay = SetFullDisplay(ListOfMEs, 1);

                    }
                    #endregion
                    #region Single Push UtilDelModes
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.DisplayMappableUtilDelegate)
                    {
                        // Starts from 24 blanks, one per word block. Each mapped delegate is
                        // placed at its key, so the keys must lie between 0 and 23.
                        var ListOfDelegateNames = new List<string>(Enumerable.Range(1, TotalWordBlocks).Select(x => string.Empty));

                        foreach (var kvp in stripRow.TheMappableUtil.DictUSRMapUtilDel)
                        {
                            ListOfDelegateNames[kvp.Key] = stripRow.TheMappableUtil.DictUtiDelMapDisplayNames[kvp.Value];
                        }

                        SendToDisplay = SetFullDisplay(ListOfDelegateNames, 1);
                    }
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MediaPreset)
                    {
                        // List the control names of all DDRs, followed by the presets of the assigned DDR
                        List<string> ListOfDDRMedia = new List<string>();

                        // The DDR list, the preset lookup and the SetFullDisplay call all run
                        // inside the delegate given to InvokeIfNecessary. SendToDisplay is set
                        // through the closure.
                        Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                        {


                            // The DDR list is copied before sorting, so the shared list keeps its
                            // own order. The copy is sorted by DDR name.
                            var ddrs = new List<DdrData>(NxGenCS.TheTCHDLive?.LowerTabsPane?.DdrList);
                            ddrs.Sort((d1, d2) => d1.Ddr.Name.CompareTo(d2.Ddr.Name));

                            foreach (DdrData ddrData in ddrs)
                            {
                                // A DDR linked to a switcher column shows that column's short
                                // name, and otherwise its own name.
                                ListOfDDRMedia.Add(ddrData.Ddr.Model.Column != null ? ddrData.Ddr.Model.Column.CustomShortName : ddrData.Ddr.Name);
                            }

                            // Seven blanks separate the DDR names from the presets. With N DDRs,
                            // 17 − N presets are needed to reach exactly 24. For example, two DDRs
                            // need 15 presets, and any other total leaves the blocks unchanged.
                            ControlsHelper.ForEach(Enumerable.Range(0, 7), (range) => { ListOfDDRMedia.Add(string.Empty); });


                            // Finds the DDR whose switcher index matches the column mapped to this
                            // stripe row's DDR delegate.
                            DdrData ddr = NxGenCS.TheTCHDLive?.LowerTabsPane?.DdrList.Find(ddrToFind => ddrToFind.SwitIndex == _iflexcs.DDRColumnByDelegates[stripRow.TheMappableUtil.TheDDrDelegate].ColumnIndex);
                            if (ddr != null)
                            {
                                foreach (var presetIndex in Enumerable.Range(0, ddr.Ddr.Preset_Dock.NumPresets))
                                    {
                                        Preset preset = ddr.Ddr.Preset_Dock.GetPreset(presetIndex);
                                        
                                        // Each preset's name tag goes in the order of its preset
                                        // index.
                                        ListOfDDRMedia.Add(preset.Nametag);
                                    }
                            }

                            // This call uses line 1, like the other utility lists.
                            SendToDisplay = SetFullDisplay(ListOfDDRMedia, 1);
                        });



                    }
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MEPreset)
                    {
                        // Lists "Main", the switcher layers and, when present, "PRVZ" as the first
                        // 15 entries, followed by the chosen switcher's memory presets.
                        List<string> ListOfMaMePrvz = new List<string>();

                        ListOfMaMePrvz.Add("Main");

                        foreach (var col in ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLAYERS))
                        {
                            ListOfMaMePrvz.Add(col.CustomShortName);
                        }

                        // If HasPreview
                        if (thisFlexPro.HasPreviz)
                        {
                            ListOfMaMePrvz.Add("PRVZ");
                        }

                        // Pads the header to 15 entries. For example, two layers plus PRVZ make
                        // four names and get 11 blanks. Exactly nine presets then fill the 24, and
                        // Enumerable.Range throws if the header is already over 15.
                        ControlsHelper.ForEach(Enumerable.Range(0, 15 - ListOfMaMePrvz.Count), (range) => { ListOfMaMePrvz.Add(string.Empty); });


                        string switName = stripRow.TheMappableUtil.Ma_Me8_Previz.ToString();

                        // Same two-step lookup as the composite branch: the switcher view models
                        // first, then the Previz switcher.
                        SwitcherViewModel comb = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName));

                        if (comb is null && Switcher.PREVIZSwitcherVIewModel is not null)
                        {
                            if (Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName))
                            {
                                comb = Switcher.PREVIZSwitcherVIewModel;
                            }

                        }

                        if (comb is not null)
                        {

                            // A preset shows its display name, or its index text when the name is
                            // empty.
                            ListOfMaMePrvz.AddRange(comb.MemPresetDockModel.MemPresets.Select(mem => string.IsNullOrEmpty(mem.DisplayName) ? mem.DisplayIndexString.ToString() : mem.DisplayName).ToList());
                        }

                        SendToDisplay = SetFullDisplay(ListOfMaMePrvz, 1);


                    }
                    #endregion
                    #region MAIN, MIX, GFX, AUX, AUXEXT, MonA, MonB
                    else if(stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUTALL)
                    {
                        if (AbstractFlex.OutAllListOfNamesPerBanks.Count != 0)
                        {
                            if (AbstractFlex.OutAllListOfNamesPerBanks.ContainsKey(stripRow.BankMode))
                            {
                                SendToDisplay = SetDisplay(AbstractFlex.OutAllListOfNamesPerBanks[stripRow.BankMode], 1);
                            }

                        }
                    }
                    else if(stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIXALL)
                    {
                        // As with OUTALL, but for the mix list. It is shown only when the strip's
                        // bank has an entry.
                        if (AbstractFlex.MixAllListOfNamesPerBanks.ContainsKey(stripRow.BankMode))
                        {
                            SendToDisplay = SetDisplay(AbstractFlex.MixAllListOfNamesPerBanks[stripRow.BankMode], 1);
                        }
                    }
                    #endregion
                    #region Audio UtilDelModes
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ONOFF)
                    {
                        // The table is built on the first ONOFF draw. After that, a bank missing
                        // from it draws nothing and SendToDisplay stays false.
                        if(_dictOnOff is null || _dictOnOff.ContainsKey(stripRow.BankMode))
                        {
                            if(_dictOnOff is null)
                            {
                                var ListOfKeysAndDVEs = new List<string>();

                                // Keyer, DVE, switcher-layer and switcher-list columns are taken
                                // in column-list order, not grouped by type.
                                ListOfKeysAndDVEs.AddRange(Components.UI.Switcher.ColumnList.GetColumnList().Where(col => col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERKEYER || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERDVE || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLAYERS || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.COL_TYPE_SWITCHERLIST).Select(col => col.CustomShortName));


                                _dictOnOff = new Dictionary<Bank, List<string>>();

                                // Each bank holds three fixed labels followed by up to 21 keyer,
                                // DVE, layer and list names, 24 entries in all. Bank 1 is
                                // filled when there is at least one name.
                                if (ListOfKeysAndDVEs.Take(21).Count() != 0)
                                {
                                    _dictOnOff.Add(Bank.Bank1, new List<string>() { "CRMA KEY", "PROC AMP", "CROP"});
                                    _dictOnOff.AddOrUpdateList(Bank.Bank1, ListOfKeysAndDVEs.Take(21).ToList());
                                }
                                
                                // For example, 30 names give Bank1 three fixed labels plus 21
                                // names, 24 in all. Bank2 gets three plus the remaining nine, and
                                // SetDisplay pads those 12 to 24. Only four banks exist, so names
                                // past the 84th are never shown.
                                if (ListOfKeysAndDVEs.Skip(21).Take(21).Count() != 0)
                                {
                                    _dictOnOff.Add(Bank.Bank2, new List<string>() { "CRMA KEY", "PROC AMP", "CROP" });
                                    _dictOnOff.AddOrUpdateList(Bank.Bank2, ListOfKeysAndDVEs.Skip(21).Take(21).ToList());
                                }

                                if (ListOfKeysAndDVEs.Skip(42).Take(21).Count() != 0)
                                {
                                    _dictOnOff.Add(Bank.Bank3, new List<string>() { "CRMA KEY", "PROC AMP", "CROP" });
                                    _dictOnOff.AddOrUpdateList(Bank.Bank3, ListOfKeysAndDVEs.Skip(42).Take(21).ToList());
                                }

                                if (ListOfKeysAndDVEs.Skip(63).Take(21).Count() != 0)
                                {
                                    _dictOnOff.Add(Bank.Bank4, new List<string>() { "CRMA KEY", "PROC AMP", "CROP" });
                                    _dictOnOff.AddOrUpdateList(Bank.Bank4, ListOfKeysAndDVEs.Skip(63).Take(21).ToList());
                                }

                            }

                            // Checked again because the table just built may have no entry for
                            // this bank.
                            if (_dictOnOff.ContainsKey(stripRow.BankMode))
                            {
                                SendToDisplay = SetDisplay(_dictOnOff[stripRow.BankMode], 1);
                            }
                        }
                    }
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.REC)
                    {
                        if (AbstractFlex.AllMixesAndInputsListOfRecordables.ContainsKey(stripRow.BankMode))
                        {
                            SendToDisplay = SetDisplay(AbstractFlex.AllMixesAndInputsListOfRecordables[stripRow.BankMode], 1);
                        }
                        else
                        {
                            SendToDisplay = SetFullDisplay(Enumerable.Repeat(string.Empty, 24).ToList(), 1);
                        }
                    }
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MUTETOGL)
                    {
                        if (AbstractFlex.ListOfAudio.ContainsKey(stripRow.BankMode))
                        {
                            // Audio names are shortened to fit the blocks, and the first matching
                            // prefix wins. For example, "INPUT 3" becomes "3", MASTER and PHONE
                            // get split as "MAS TER" and "PHO NE", SOUND becomes "SND" and EFFECTS
                            // becomes "EFX". Other names pass through unchanged.
                            SendToDisplay = SetDisplay(AbstractFlex.ListOfAudio[stripRow.BankMode].Select(aud => aud.DisplayName.StartsWith("INPUT") ? aud.DisplayName.Replace("INPUT", "").Trim() : aud.DisplayName.StartsWith("MASTER") ? "MAS TER" : aud.DisplayName.StartsWith("PHONE") ? "PHO NE" : aud.DisplayName.StartsWith("SOUND") ? "SND" : aud.DisplayName.StartsWith("EFFECTS") ? "EFX" : aud.DisplayName).ToList(), 1);
                        }
                        else
                        {
                            SendToDisplay = SetFullDisplay(Enumerable.Repeat(string.Empty, 24).ToList(), 1);
                        }
                        
                    }
                    #endregion
                    #region Utility, Transitions, Others
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.TELE_PRMT)
                    {
                        // The transport labels sit in block 1, and slot 4 between NEXT and SPD DWN
                        // is left blank. Blocks 2 and 3 are blank.
                        var listofsrcttprompt = Enumerable.Repeat(string.Empty, 24).ToList();


                        listofsrcttprompt[0] = "PREV";
                        listofsrcttprompt[1] = "STOP";
                        listofsrcttprompt[2] = "PLAY";
                        listofsrcttprompt[3] = "NEXT";
                        listofsrcttprompt[5] = "SPD DWN";
                        listofsrcttprompt[6] = "SPD UP";

                        SendToDisplay = SetFullDisplay(listofsrcttprompt, 1);
                    }
                    else if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.DLGT_BANKS)
                    {
                        // The eight bank labels fill block 1 exactly, and blocks 2 and 3 are
                        // blank.
                        var listofbanks = Enumerable.Repeat(string.Empty, 24).ToList();


                        listofbanks[0] = "BANK 1";
                        listofbanks[1] = "BANK 2";
                        listofbanks[2] = "BANK 3";
                        listofbanks[3] = "BANK 4";
                        listofbanks[4] = "BANK 5";
                        listofbanks[5] = "BANK 6";
                        listofbanks[6] = "BANK 7";
                        listofbanks[7] = "BANK 8";

                        SendToDisplay = SetFullDisplay(listofbanks, 1);
                    }
                    #endregion
                }

                // Sends only when the caller asks and a branch reported a write. The macro
                // branches report true even when nothing matched.
                if (SendToFlexRightAway && SendToDisplay)
                {
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock1.ID, LcdDisplayBlock1.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock2.ID, LcdDisplayBlock2.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock3.ID, LcdDisplayBlock3.LcdDisplay.ToString());

                }



            }

        }

        public override void ShowMacroNames(bool ProcessOutgoingMessage = false)
        {
            lock (objShowMacroNames)
            {


                var macroPrgNames = new List<string>();

                StripeRow.UtilDelMode curUtdel = StripeType == StripeRow.StripeRowType.Bottom ?
                    ((FlexDual)_iflexcs).StripeRowBot.TheUtilDelegateMode : ((FlexDual)_iflexcs).StripeRowTop.TheUtilDelegateMode;

                // Load the macro names as you come here
                ControlsHelper.ForEach(Enumerable.Range(0, TotalWordBlocks), (i) => { macroPrgNames.Add(string.Empty); });

                if (_iflexcs is FlexDual thisFlexPro && StripeType != StripeRow.StripeRowType.Default && curUtdel == StripeRow.UtilDelMode.macro)
                {
                    // The first active switcher model's Item1, in upper case, forms the prefix
                    // that a macro name must start with.
                    var chosenStripe = StripeType == StripeRow.StripeRowType.Bottom ? thisFlexPro.StripeRowBot.GetActiveSwitcherModel().First() : thisFlexPro.StripeRowTop.GetActiveSwitcherModel().First();
                    var listofIndices = new List<int>();

                    foreach (var surfacemacronameandindex in thisFlexPro.GetSurfaceMacroNames.Select((x, i) => (MacroName: x, Index: i)))
                    {
                        // If the macro name starts with FlexDual + Stripe Type 
                        if (surfacemacronameandindex.MacroName.StartsWith("FlexDual " + chosenStripe.Item1.ToString().ToUpper()))
                        {
                            // Then get the last index from the macro name
                            var idx = (surfacemacronameandindex.MacroName.Split(" ").ToList()).Last().ToInteger();
                            if (idx > 0)
                            {
                                // The alias list is read at the same position as the name, so the
                                // two lists are expected to be parallel. An empty alias falls back
                                // to GetMacroName.
                                var macro = thisFlexPro.GetSurfaceMacroAliases.ElementAt(surfacemacronameandindex.Index);
                                macroPrgNames[idx - 1] = string.IsNullOrEmpty(macro) ? thisFlexPro.GetMacroName(surfacemacronameandindex.MacroName) : macro;
                                listofIndices.Add(idx);
                            }
                        }
                    }

                    // The try covers only the display write and the send. A failure there is
                    // written through Trace, which the TRACE define at the top keeps active.
                    try
                    {
                        if (SetFullDisplay(macroPrgNames, 1) && ProcessOutgoingMessage)
                        {
                            ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock1.ID, LcdDisplayBlock1.LcdDisplay.ToString());
                            ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock2.ID, LcdDisplayBlock2.LcdDisplay.ToString());
                            ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock3.ID, LcdDisplayBlock3.LcdDisplay.ToString());

                        }
                    }
                    catch (Exception e)
                    {
                        Trace.Write(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Like ShowMacroNames, but for the eight mappable macro banks, and without the shared
        /// lock. The prefix is "FlexDual " followed by the selected option's name. Each matching
        /// slot is also pushed to the row's utility lights through UpdateOnUtilityRow.
        /// </summary>
        public override void ShowMappableUtilDelegatesMacroNames(bool ProcessOutgoingMessage = false)
        {
            var stripRow = StripeType == StripeRow.StripeRowType.Bottom ?
                    ((FlexDual)_iflexcs).StripeRowBot : ((FlexDual)_iflexcs).StripeRowTop;

            if (stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank1 ||
                                                                        stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank2 ||
                                                                        stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank3 ||
                                                                        stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank4 ||
                                                                        stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank5 ||
                                                                        stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank6 ||
                                                                        stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank7 ||
                                                                        stripRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank8 )
            {
                var macroPrgNames = new List<string>();

                // Load the macro names as you come here
                ControlsHelper.ForEach(Enumerable.Range(0, TotalWordBlocks), (i) => { macroPrgNames.Add(string.Empty); });

                if (_iflexcs is FlexDual thisFlexPro && StripeType != StripeRow.StripeRowType.Default)
                {
                    foreach (var surfacemacronameandindex in thisFlexPro.GetSurfaceMacroNames.Select((x, i) => (MacroName: x, Index: i)))
                    {
                        // If the macro name starts with FlexDual + MappableUtilDelOptions 
                        if (surfacemacronameandindex.MacroName.StartsWith("FlexDual " + stripRow.TheMappableUtil.MapUtilDelSelected.ToString()))
                        {
                            // Then get the last index from the macro name
                            var idx = (surfacemacronameandindex.MacroName.Split(" ").ToList()).Last().ToInteger();
                            if (idx > 0)
                            {
                                var macro = thisFlexPro.GetSurfaceMacroAliases.ElementAt(surfacemacronameandindex.Index);
                                macroPrgNames[idx - 1] = string.IsNullOrEmpty(macro) ? thisFlexPro.GetMacroName(surfacemacronameandindex.MacroName) : macro;

                                if (StripeType == StripeRow.StripeRowType.Bottom)
                                {
                                    // Each found slot is sent to the utility row on its own, as it
                                    // is found.
                                    thisFlexPro.StripeRowBot.UpdateOnUtilityRow(new int[] { idx });

                                }
                                else if (StripeType == StripeRow.StripeRowType.Top)
                                {
                                    thisFlexPro.StripeRowTop.UpdateOnUtilityRow(new int[] { idx });
                                }
                            }
                        }
                    }

                    // The text goes out only when SetFullDisplay accepted all 24 names and the
                    // caller asked for it.
                    if (SetFullDisplay(macroPrgNames, 1) && ProcessOutgoingMessage)
                    {
                        ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock1.ID, LcdDisplayBlock1.LcdDisplay.ToString());
                        ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock2.ID, LcdDisplayBlock2.LcdDisplay.ToString());
                        ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, LcdDisplayBlock3.ID, LcdDisplayBlock3.LcdDisplay.ToString());

                    }
                }
            }
        }
    
        
        /// <summary>
        /// Writes a list of exactly 24 labels to one line of the three blocks and returns whether
        /// it did. Entries 0 to 7 go to block 1, 8 to 15 to block 2 and 16 to 23 to block 3, each
        /// at column 0 to 7. A list of any other length, or a missing block, writes nothing and
        /// returns false. StartLineNum defaults to 3, and the utility paths pass 1.
        /// </summary>
        public bool SetFullDisplay(List<string> ListToDisplay, int StartLineNum = 3)
        {
            var bRet = false;
            if (ListToDisplay.Count == TotalWordBlocks && LcdDisplayBlock1 != null && LcdDisplayBlock2 != null && LcdDisplayBlock3 != null)
            {

                // Update first 8 words to display on col 1
                foreach (var wordblock in ListToDisplay.Take(8).Select((x, i) => (Value: x, Index: i)))
                {
                    LcdDisplayBlock1.SetWordBlockByColumnAndLineNum(StartLineNum, wordblock.Index, wordblock.Value, true, true);
                }

                // Update 8 - 16 words to display on col 2
                foreach (var wordblock in ListToDisplay.Skip(8).Take(8).Select((x, i) => (Value: x, Index: i)))
                {
                    LcdDisplayBlock2.SetWordBlockByColumnAndLineNum(StartLineNum, wordblock.Index, wordblock.Value, true, true);
                }


                // Update 16 - 24 words to display on col 3
                foreach (var wordblock in ListToDisplay.Skip(16).Select((x, i) => (Value: x, Index: i)))
                {
                    // Skip(16) without Take is enough here, because the length check has already
                    // fixed the count at 24.
                    LcdDisplayBlock3.SetWordBlockByColumnAndLineNum(StartLineNum, wordblock.Index, wordblock.Value, true, true);
                }


                bRet = true;
            }

            // A rejected list breaks into the debugger only after the switcher presets have all
            // loaded, which is what that flag marks.
            if (Switcher.bLoadedAllSwitcherPresetSpecial && !bRet)
            {
                AbstractFlex.DebuggerBreak();
            }
            return bRet;

        }

        /// <summary>
        /// Unlike SetFullDisplay, this accepts any length. It pads with blanks past the end of the
        /// list and ignores entries past the 24th. For example, ten names fill block 1 and columns
        /// 0 and 1 of block 2, and the rest become blank. It uses the blocks without a null check,
        /// so Init must have run first.
        /// </summary>
        public bool SetDisplay(List<string> ListToDisplay, int StartLineNum = 3)
        {
            var bRet = false;

            var sb = new StringBuilder();

            foreach (var i in Enumerable.Range(0, TotalWordBlocks))
            {
                // The builder holds one entry at a time. It is cleared after each write, so no
                // text carries over to the next column.
                sb.Append(i < ListToDisplay.Count ? ListToDisplay.ElementAt(i) : string.Empty);

                if (i < 8)
                {
                    LcdDisplayBlock1.SetWordBlockByColumnAndLineNum(StartLineNum, i, sb.ToString(), true, true);
                }
                else if (i >= 8 && i < 16)
                {
                    // Index 8 to 15 maps to block 2's columns 0 to 7. For example, i = 10 gives
                    // column 2.
                    var neg = i - 8;
                    LcdDisplayBlock2.SetWordBlockByColumnAndLineNum(StartLineNum, neg, sb.ToString(), true, true);
                }
                else
                {
                    var neg = i - 16;
                    LcdDisplayBlock3.SetWordBlockByColumnAndLineNum(StartLineNum, neg, sb.ToString(), true, true);
                }

                sb.Clear();
                // Set on every pass, so the result is true whenever TotalWordBlocks is above zero.
                bRet = true;
            }

            return bRet;
        }
        #endregion

        public enum DisplayType
        {
            SwitcherButtons = 0,
            MultiPad = 1,
        }
    }
}
