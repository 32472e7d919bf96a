/*
 * Groups the switcher's columns into fixed-size type blocks, picks which blocks each bank shows
 * from the number of input columns, and binds the surface's dsk, prg and prv button rows to those
 * banks for two stripe rows. SetUserDefinedMappings reads a column order from XML for the running
 * product type, splits it into one 24-column chunk per allowed bank, and falls back to a page
 * order or to the default mappings when the chunks are not all full. It then sets up both stripe
 * rows and loads the utility delegate banks. The Bottom stripe row uses the inherited per-bank
 * lists and every other stripe row uses the lists ending in 2. GetButtonCSbyColumnIndex and
 * GetButtonCSbyRowType only read whatever SetupButtonsPerBanks last stored.
 */
using FrameWork.Versions.CLR;

using Components.UI.Controls;

using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;

using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    /// <summary>
    /// Dual-stripe button mappings. The block sizes below are set so each bank row holds 24 buttons
    /// in the 16, 24, 32 and 44 input layouts. The lists ending in 2 serve the second stripe row.
    /// </summary>
    public class FlexDualButtonMappings : AbstractButtonMappings
    {
        /// <summary>
        /// Entries are (column index, button, bank) for the dsk row of any stripe row other than
        /// Bottom. They are filled by SetupButtonsPerBanks and read by the two getters.
        /// </summary>
        public List<(int, ButtonCS, Bank)> ListOfDskBtnsPerBank2
        {
            get => _listOfDskBtnsPerBank2;
            set => _listOfDskBtnsPerBank2 = value;
        }
        /// <summary>
        /// Same shape as ListOfDskBtnsPerBank2, for the prg row of the non-Bottom stripe row.
        /// </summary>
        public List<(int, ButtonCS, Bank)> ListOfPrgBtnsPerBank2
        {
            get => _listOfPrgBtnsPerBank2;
            set => _listOfPrgBtnsPerBank2 = value;
        }
        /// <summary>
        /// Same shape as ListOfDskBtnsPerBank2, for the prv row of the non-Bottom stripe row.
        /// </summary>
        public List<(int, ButtonCS, Bank)> ListOfPrvBtnsPerBank2
        {
            get => _listOfPrvBtnsPerBank2;
            set => _listOfPrvBtnsPerBank2 = value;
        }
        /// <summary>
        /// This is also the chunk size in SetUserDefinedMappings, so a bank's user mapping is
        /// accepted only when it has exactly this many columns.
        /// </summary>
        public override int FlexCSSwitcherButtonsPerRow { get; set; } = 24;
        /// <summary>
        /// Capacity of each input block. For 16 inputs, Bank1 gets 4 input blocks × 4 + 2 ddr × 2 +
        /// 2 me × 2 = 24 buttons.
        /// </summary>
        public override int InputBlockSize { get; set; } = 4;
        public override int DdrBlockSize { get; set; } = 2;
        public override int MeBlockSize { get; set; } = 2;
        /// <summary>
        /// Each of the three bfr blocks holds 5 columns. In the 24-input layout Bank3 is 2 input
        /// blocks × 4 + 3 × 5 + 1 blk = 24.
        /// </summary>
        public override int BfrBlockSize { get; set; } = 5;
        public override int BlkBlockSize { get; set; } = 1;
        /// <summary>
        /// Group scope name used to fetch the dsk row buttons from the surface loader.
        /// </summary>
        public override string DskRowName { get; set; } = "utirow";
        private List<(int, ButtonCS, Bank)> _listOfDskBtnsPerBank2 = new();
        private List<(int, ButtonCS, Bank)> _listOfPrgBtnsPerBank2 = new();
        private List<(int, ButtonCS, Bank)> _listOfPrvBtnsPerBank2 = new();
        /// <summary>
        /// Takes the switcher's shared column list, which SetupSwitcherButtonLayout walks to fill
        /// its blocks.
        /// </summary>
        public FlexDualButtonMappings()
        {
            TheColumnList = Switcher.TheColumnList;
        }
        /// <summary>
        /// Builds DictColumnPerBlock (columns in each type block) and DictListOfTypeBlocksPerBank
        /// (blocks shown on each bank). SetUserDefinedMappings calls it when the layout is still
        /// missing.
        /// </summary>
        public override void SetupSwitcherButtonLayout()
        {
            // The layout is built once. Later calls keep the first result even if TheColumnList
            // has changed since.
            if (DictListOfTypeBlocksPerBank != null)
                return;
            // Maximum number of columns per (column type, block) pair. A pair missing from this
            // map, such as a column type with no block, never receives columns.
            var count_MaxColumnPerBank = new Dictionary<(ColumnType, SwitcherColumnTypeBlocks), int>()
            {
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock1), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock2), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock3), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock4), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock5), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock6), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock7), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock8), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock9), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock10), InputBlockSize},
                { (ColumnType.Inp, SwitcherColumnTypeBlocks.InpBlock11), InputBlockSize},
                { (ColumnType.Ddr, SwitcherColumnTypeBlocks.DdrBlock1), DdrBlockSize},
                { (ColumnType.Ddr, SwitcherColumnTypeBlocks.DdrBlock2), DdrBlockSize},
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock1), MeBlockSize},
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock2), MeBlockSize},
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock3), MeBlockSize},
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock4), MeBlockSize},
                { (ColumnType.Bfr, SwitcherColumnTypeBlocks.BfrBlock1), BfrBlockSize},
                { (ColumnType.Bfr, SwitcherColumnTypeBlocks.BfrBlock2), BfrBlockSize},
                { (ColumnType.Bfr, SwitcherColumnTypeBlocks.BfrBlock3), BfrBlockSize},
                { (ColumnType.Blk, SwitcherColumnTypeBlocks.BlkBlock), BlkBlockSize},
            };
            // Rebuilt from scratch, so it holds only the columns placed in this pass.
            DictColumnPerBlock = new Dictionary<SwitcherColumnTypeBlocks, List<Column>>();
            // Columns are placed in list order, so the first columns of each type fill the
            // earliest blocks.
            foreach (var column in TheColumnList)
            {
                // Blocks are tried in the enum's declaration order, which fixes which block a
                // column lands in.
                foreach (SwitcherColumnTypeBlocks blockName in Enum.GetValues(typeof(SwitcherColumnTypeBlocks)))
                {
                    // Skips blocks whose type differs from the column's type.
                    if (count_MaxColumnPerBank.TryGetValue((column.Type, blockName), out var maxColCount))
                    {
                        if (DictColumnPerBlock.TryGetValue(blockName, out var list))
                        {
                            // A full block is passed over and the next block of the same type is
                            // tried. With InputBlockSize 4, the fifth input goes to the next input
                            // block.
                            if (list.Count >= maxColCount)
                                continue;
                            else
                                list.Add(column);
                        }
                        else
                            DictColumnPerBlock.Add(blockName, new() { column });
                        // Stops after placing the column, so each column sits in at most one
                        // block. A column that finds every block of its type full is left out. For
                        // example, a 45th input finds all 11 input blocks holding 4 each.
                        break;
                    }
                }
            }
            // Chooses the per-bank block lists from the input count. Any count other than 8, 16,
            // 24, 32 or 44 leaves DictListOfTypeBlocksPerBank null, and then the generic branch of
            // SetUserDefinedMappings returns false. A block may appear in more than one bank; with
            // 24 inputs, InpBlock3 and InpBlock4 show on both Bank1 and Bank2.
            if (TheColumnList.GetColumnByType(ColumnType.Inp).Count == 8)
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>()
                {
                    { Bank.Bank1, new() {SwitcherColumnTypeBlocks.InpBlock1,SwitcherColumnTypeBlocks.InpBlock2,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock1,SwitcherColumnTypeBlocks.MeBlock2,SwitcherColumnTypeBlocks.BfrBlock1 } },
                    { Bank.Bank2, new() {SwitcherColumnTypeBlocks.InpBlock1,SwitcherColumnTypeBlocks.InpBlock2,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock1,SwitcherColumnTypeBlocks.MeBlock2,SwitcherColumnTypeBlocks.BfrBlock2,SwitcherColumnTypeBlocks.BlkBlock } },
                };
            else if (TheColumnList.GetColumnByType(ColumnType.Inp).Count == 16)
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>()
                {
                    { Bank.Bank1, new() {SwitcherColumnTypeBlocks.InpBlock1,SwitcherColumnTypeBlocks.InpBlock2,SwitcherColumnTypeBlocks.InpBlock3,SwitcherColumnTypeBlocks.InpBlock4,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock1,SwitcherColumnTypeBlocks.MeBlock2 } },
                    { Bank.Bank2, new() {SwitcherColumnTypeBlocks.InpBlock1,SwitcherColumnTypeBlocks.InpBlock2,SwitcherColumnTypeBlocks.BfrBlock1,SwitcherColumnTypeBlocks.BfrBlock2,SwitcherColumnTypeBlocks.BfrBlock3,SwitcherColumnTypeBlocks.BlkBlock } },
                };
            else if (TheColumnList.GetColumnByType(ColumnType.Inp).Count == 24)
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>()
                {
                    { Bank.Bank1, new() {SwitcherColumnTypeBlocks.InpBlock1,SwitcherColumnTypeBlocks.InpBlock2,SwitcherColumnTypeBlocks.InpBlock3,SwitcherColumnTypeBlocks.InpBlock4,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock1,SwitcherColumnTypeBlocks.MeBlock2 } },
                    { Bank.Bank2, new() {SwitcherColumnTypeBlocks.InpBlock3,SwitcherColumnTypeBlocks.InpBlock4,SwitcherColumnTypeBlocks.InpBlock5,SwitcherColumnTypeBlocks.InpBlock6,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock1,SwitcherColumnTypeBlocks.MeBlock2 } },
                    { Bank.Bank3, new() {SwitcherColumnTypeBlocks.InpBlock5,SwitcherColumnTypeBlocks.InpBlock6,SwitcherColumnTypeBlocks.BfrBlock1,SwitcherColumnTypeBlocks.BfrBlock2,SwitcherColumnTypeBlocks.BfrBlock3,SwitcherColumnTypeBlocks.BlkBlock } },
                };
            else if (TheColumnList.GetColumnByType(ColumnType.Inp).Count == 32)
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>()
                {
                    { Bank.Bank1, new() {SwitcherColumnTypeBlocks.InpBlock1,SwitcherColumnTypeBlocks.InpBlock2,SwitcherColumnTypeBlocks.InpBlock3,SwitcherColumnTypeBlocks.InpBlock4,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock1,SwitcherColumnTypeBlocks.MeBlock2 } },
                    { Bank.Bank2, new() {SwitcherColumnTypeBlocks.InpBlock3,SwitcherColumnTypeBlocks.InpBlock4,SwitcherColumnTypeBlocks.InpBlock5,SwitcherColumnTypeBlocks.InpBlock6,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock3,SwitcherColumnTypeBlocks.MeBlock4 } },
                    { Bank.Bank3, new() {SwitcherColumnTypeBlocks.InpBlock7,SwitcherColumnTypeBlocks.InpBlock8,SwitcherColumnTypeBlocks.BfrBlock1,SwitcherColumnTypeBlocks.BfrBlock2,SwitcherColumnTypeBlocks.BfrBlock3,SwitcherColumnTypeBlocks.BlkBlock } },
                };
            else if (TheColumnList.GetColumnByType(ColumnType.Inp).Count == 44)
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>()
                {
                    { Bank.Bank1, new() {SwitcherColumnTypeBlocks.InpBlock1,SwitcherColumnTypeBlocks.InpBlock2,SwitcherColumnTypeBlocks.InpBlock3,SwitcherColumnTypeBlocks.DdrBlock1,SwitcherColumnTypeBlocks.DdrBlock2,SwitcherColumnTypeBlocks.MeBlock1,SwitcherColumnTypeBlocks.MeBlock2,SwitcherColumnTypeBlocks.MeBlock3,SwitcherColumnTypeBlocks.MeBlock4 } },
                    { Bank.Bank2, new() {SwitcherColumnTypeBlocks.InpBlock4,SwitcherColumnTypeBlocks.InpBlock5,SwitcherColumnTypeBlocks.InpBlock6,SwitcherColumnTypeBlocks.InpBlock7,SwitcherColumnTypeBlocks.InpBlock8,SwitcherColumnTypeBlocks.InpBlock9 } },
                    { Bank.Bank3, new() {SwitcherColumnTypeBlocks.BfrBlock1,SwitcherColumnTypeBlocks.BfrBlock2,SwitcherColumnTypeBlocks.BfrBlock3,SwitcherColumnTypeBlocks.InpBlock10,SwitcherColumnTypeBlocks.InpBlock11,SwitcherColumnTypeBlocks.BlkBlock } },
                };
        }
        /// <summary>
        /// Fetches each of the three button rows for one stripe row and hands it, with the column
        /// list, to SetupMappings and then SetupBtnsAndColumnsPerBank. A row with no buttons is
        /// skipped and its list is left as it was.
        /// </summary>
        public override void SetupButtonsPerBanks(IFlexCS iflexcs, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None, List<Column> userDefinedColumnMappings = null)
        {
            // Works on a copy, so neither DefaultColumnMappings nor the caller's list is changed
            // by the setup calls.
            List<Column> columnList = userDefinedColumnMappings == null ? new List<Column>(DefaultColumnMappings) : new List<Column>(userDefinedColumnMappings);
            List<ButtonCS> dskBtns = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, DskRowName, stripeRowType);
            if (dskBtns != null && dskBtns.Count > 0)
            {
                // Bottom writes into the inherited list. Top and the default None both write into
                // the list ending in 2.
                SetupMappings(stripeRowType == StripeRow.StripeRowType.Bottom ? ListOfDskBtnsPerBank : ListOfDskBtnsPerBank2, columnList, dskBtns);
                SetupBtnsAndColumnsPerBank(stripeRowType == StripeRow.StripeRowType.Bottom ? ListOfDskBtnsPerBank : ListOfDskBtnsPerBank2, columnList, dskBtns, stripeRowType, IButtonMappings.FlexCSRowType.dskrow);
            }
            // The prg and prv rows follow the same pattern as the dsk row, with fixed group scope
            // names.
            List<ButtonCS> prgBtns = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prgrow", stripeRowType);
            if (prgBtns != null && prgBtns.Count > 0)
            {
                SetupMappings(stripeRowType == StripeRow.StripeRowType.Bottom ? ListOfPrgBtnsPerBank : ListOfPrgBtnsPerBank2, columnList, prgBtns);
                SetupBtnsAndColumnsPerBank(stripeRowType == StripeRow.StripeRowType.Bottom ? ListOfPrgBtnsPerBank : ListOfPrgBtnsPerBank2, columnList, prgBtns, stripeRowType, IButtonMappings.FlexCSRowType.prgrow);
            }
            List<ButtonCS> prvBtns = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prvrow", stripeRowType);
            if (prvBtns != null && prvBtns.Count > 0)
            {
                SetupMappings(stripeRowType == StripeRow.StripeRowType.Bottom ? ListOfPrvBtnsPerBank : ListOfPrvBtnsPerBank2, columnList, prvBtns);
                SetupBtnsAndColumnsPerBank(stripeRowType == StripeRow.StripeRowType.Bottom ? ListOfPrvBtnsPerBank : ListOfPrvBtnsPerBank2, columnList, prvBtns, stripeRowType, IButtonMappings.FlexCSRowType.prvrow);
            }
        }

        #region Used upon loading of SetglobalCntrlButtonCS 
        /// <summary>
        /// Returns every stored entry whose column index equals ColIndex for the given row and
        /// stripe row. The crow and drow row types are answered from the dsk list. The result is a
        /// new list, so callers can change it freely.
        /// </summary>
        public override List<(int, ButtonCS, Bank)> GetButtonCSbyColumnIndex(IButtonMappings.FlexCSRowType rowtype, int ColIndex, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            // Only Bottom reads the inherited lists. Any other value, including the default None,
            // reads the lists ending in 2, matching where SetupButtonsPerBanks stored them.
            if (stripeRowType == StripeRow.StripeRowType.Bottom)
            {
                if (ListOfDskBtnsPerBank != null && (rowtype == IButtonMappings.FlexCSRowType.dskrow || rowtype == IButtonMappings.FlexCSRowType.crow || rowtype == IButtonMappings.FlexCSRowType.drow))
                {
                    return ListOfDskBtnsPerBank.Where(colBtn => colBtn.Item1 == ColIndex).ToList();
                }
                else if (ListOfPrgBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prgrow)
                {
                    return ListOfPrgBtnsPerBank.Where(colBtn => colBtn.Item1 == ColIndex).ToList();
                }
                else if (ListOfPrvBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prvrow)
                {
                    return ListOfPrvBtnsPerBank.Where(colBtn => colBtn.Item1 == ColIndex).ToList();
                }
            }
            else
            {
                if (ListOfDskBtnsPerBank2 != null && (rowtype == IButtonMappings.FlexCSRowType.dskrow || rowtype == IButtonMappings.FlexCSRowType.crow || rowtype == IButtonMappings.FlexCSRowType.drow))
                {
                    return ListOfDskBtnsPerBank2.Where(colBtn => colBtn.Item1 == ColIndex).ToList();
                }
                else if (ListOfPrgBtnsPerBank2 != null && rowtype == IButtonMappings.FlexCSRowType.prgrow)
                {
                    return ListOfPrgBtnsPerBank2.Where(colBtn => colBtn.Item1 == ColIndex).ToList();
                }
                else if (ListOfPrvBtnsPerBank2 != null && rowtype == IButtonMappings.FlexCSRowType.prvrow)
                {
                    return ListOfPrvBtnsPerBank2.Where(colBtn => colBtn.Item1 == ColIndex).ToList();
                }
            }
            // Reached when the matching list is null or the row type is none of the five handled.
            // Callers always get a list, never null.
            return new List<(int, ButtonCS, Bank)>();
        }

        /// <summary>
        /// Returns a shallow copy of the whole list for the row type, chosen the same way as in
        /// GetButtonCSbyColumnIndex.
        /// </summary>
        public override List<(int, ButtonCS, Bank)> GetButtonCSbyRowType(IButtonMappings.FlexCSRowType rowtype, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {

            if (stripeRowType == StripeRow.StripeRowType.Bottom)
            {
                if (ListOfDskBtnsPerBank != null && (rowtype == IButtonMappings.FlexCSRowType.dskrow || rowtype == IButtonMappings.FlexCSRowType.crow || rowtype == IButtonMappings.FlexCSRowType.drow))
                {
                    return ListOfDskBtnsPerBank.ToList();
                }
                else if (ListOfPrgBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prgrow)
                {
                    return ListOfPrgBtnsPerBank.ToList();
                }
                else if (ListOfPrvBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prvrow)
                {
                    return ListOfPrvBtnsPerBank.ToList();
                }
            }
            else
            {
                if (ListOfDskBtnsPerBank2 != null && (rowtype == IButtonMappings.FlexCSRowType.dskrow || rowtype == IButtonMappings.FlexCSRowType.crow || rowtype == IButtonMappings.FlexCSRowType.drow))
                {
                    return ListOfDskBtnsPerBank2.ToList();
                }
                else if (ListOfPrgBtnsPerBank2 != null && rowtype == IButtonMappings.FlexCSRowType.prgrow)
                {
                    return ListOfPrgBtnsPerBank2.ToList();
                }
                else if (ListOfPrvBtnsPerBank2 != null && rowtype == IButtonMappings.FlexCSRowType.prvrow)
                {
                    return ListOfPrvBtnsPerBank2.ToList();
                }
            }
            return new List<(int, ButtonCS, Bank)>();
        }
        #endregion

        /// <summary>
        /// Builds the per-bank column mappings from the user's XML and rebuilds both stripe rows
        /// from them. Returns true when some mapping, user, page order or default, was applied. A
        /// null or empty element returns false.
        /// </summary>
        public override bool SetUserDefinedMappings(IFlexCS iflexcs, XElement xeUserMappings)
        {
            // Set to true only once a complete set of 24-column bank chunks, or the default
            // mappings, has been applied.
            bool allocatedUserDefWindedMappedProperly = false;
            // Collects util_mappable ids. They are split into delegate banks at the end, only for
            // a FlexDual surface.
            List<string> listUtilityBtnID = new List<string>();

            if (xeUserMappings != null && xeUserMappings.HasElements)
            {
                List<Column> userDefinedColumnMappings = new List<Column>();
                // Translates the XML ids me1..me8 to the column ids v1..v8. Any other id is looked
                // up as written.
                Dictionary<string, string> InputMapping = new Dictionary<string, string>()
                {
                    { "me1","v1" },
                    { "me2","v2" },
                    { "me3","v3" },
                    { "me4","v4" },
                    { "me5","v5" },
                    { "me6","v6" },
                    { "me7","v7" },
                    { "me8","v8" },
                };

                StringBuilder mapColID = new StringBuilder();
                // Each product-type branch reads a different product element (vpcr, tc2elite or
                // tc1) and otherwise handles ids the same way.
                if (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Flex_Pro
                    || Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.FlexHD
                    || Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Density_ATEM
                    || Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Density_ATEM_Single)
                {
                    // Reads the first attribute of each switcher_button element in document order.
                    // Take(72) caps the read at three banks of 24.
                    foreach (string mappedXMLAttributeID in xeUserMappings.Elements("product").Where(attr => attr.Attribute("product").Value.FastEquals("vpcr")).Elements("switcher_button").Select(xe => xe.FirstAttribute.Value).Take(72).ToList())
                    {
                        // "none" maps to the column id "blank", so an empty slot still takes a
                        // position in the order.
                        if (mappedXMLAttributeID.FastEquals("none", true))
                        {
                            mapColID.Append("blank");
                        }
                        else if (InputMapping.TryGetValue(mappedXMLAttributeID, out var mapID))
                        {
                            mapColID.Append(mapID);
                        }
                        else
                        {
                            mapColID.Append(mappedXMLAttributeID);
                        }
                        // An id with no matching column is dropped. This shortens the list, so the
                        // last chunk comes up short and the user mappings are rejected below.
                        var mappedCol = ColumnList.GetColumnList().GetColumnById(mapColID.ToString());
                        if (mappedCol != null)
                            userDefinedColumnMappings.Add(mappedCol);
                        // Clears the builder so the next id does not build on this one.
                        mapColID.Length = 0;
                    }
                    // The last attribute of each util_mappable element is taken as the utility
                    // button id.
                    foreach (var columnIdUtil in xeUserMappings.Elements("product").Where(attr => attr.Attribute("product").Value.FastEquals("vpcr")).Elements("util_mappable"))
                    {
                        listUtilityBtnID.Add(columnIdUtil.LastAttribute.Value);
                    }
                }
                else if (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Professional_ER4K)
                {
                    // Same handling as the vpcr branch, reading the tc2elite product element.
                    foreach (string mappedXMLAttributeID in xeUserMappings.Elements("product").Where(attr => attr.Attribute("product").Value.FastEquals("tc2elite")).Elements("switcher_button").Select(xe => xe.FirstAttribute.Value).Take(72).ToList())
                    {
                        if (mappedXMLAttributeID.FastEquals("none", true))
                        {
                            mapColID.Append("blank");
                        }
                        else if (InputMapping.TryGetValue(mappedXMLAttributeID, out var mapID))
                        {
                            mapColID.Append(mapID);
                        }
                        else
                        {
                            mapColID.Append(mappedXMLAttributeID);
                        }
                        var mappedCol = ColumnList.GetColumnList().GetColumnById(mapColID.ToString());
                        if (mappedCol != null)
                            userDefinedColumnMappings.Add(mappedCol);
                        mapColID.Length = 0;
                    }
                    foreach (var columnIdUtil in xeUserMappings.Elements("product").Where(attr => attr.Attribute("product").Value.FastEquals("tc2elite")).Elements("util_mappable"))
                    {
                        listUtilityBtnID.Add(columnIdUtil.LastAttribute.Value);
                    }
                }
                else if (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Master_Control_1 || Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Master_Control_1_Plus)
                {
                    // Same handling as the vpcr branch, reading the tc1 product element.
                    foreach (string mappedXMLAttributeID in xeUserMappings.Elements("product").Where(attr => attr.Attribute("product").Value.FastEquals("tc1")).Elements("switcher_button").Select(xe => xe.FirstAttribute.Value).Take(72).ToList())
                    {
                        if (mappedXMLAttributeID.FastEquals("none", true))
                        {
                            mapColID.Append("blank");
                        }
                        else if (InputMapping.TryGetValue(mappedXMLAttributeID, out var mapID))
                        {
                            mapColID.Append(mapID);
                        }
                        else
                        {
                            mapColID.Append(mappedXMLAttributeID);
                        }
                        var mappedCol = ColumnList.GetColumnList().GetColumnById(mapColID.ToString());
                        if (mappedCol != null)
                            userDefinedColumnMappings.Add(mappedCol);
                        mapColID.Length = 0;
                    }
                    foreach (var columnIdUtil in xeUserMappings.Elements("product").Where(attr => attr.Attribute("product").Value.FastEquals("tc1")).Elements("util_mappable"))
                    {
                        listUtilityBtnID.Add(columnIdUtil.LastAttribute.Value);
                    }
                }
                else
                {
                    // This branch chooses the product element by bank count, so the layout must
                    // exist first. It returns false when the input count has no layout.
                    if (DictListOfTypeBlocksPerBank == null)
                    {
                        SetupSwitcherButtonLayout();
                        if (DictListOfTypeBlocksPerBank == null)
                            return false;
                    }
                    // The product element's name attribute is cast to int and compared with the
                    // bank count. For 16 inputs there are 2 banks, so name must be 2. A missing or
                    // non-numeric name makes the cast throw. No 72-button cap applies here.
                    foreach (string mappedXMLAttributeID in xeUserMappings.Elements("product").Where(attr => (int)attr.Attribute("name") == DictListOfTypeBlocksPerBank.Count).Elements("switcher_button").Select(xe => xe.FirstAttribute.Value).ToList())
                    {
                        if (mappedXMLAttributeID.FastEquals("none", true))
                        {
                            mapColID.Append("blank");
                        }
                        else if (InputMapping.TryGetValue(mappedXMLAttributeID, out var mapID))
                        {
                            mapColID.Append(mapID);
                        }
                        else
                        {
                            mapColID.Append(mappedXMLAttributeID);
                        }
                        var mappedCol = ColumnList.GetColumnList().GetColumnById(mapColID.ToString());
                        if (mappedCol != null)
                            userDefinedColumnMappings.Add(mappedCol);
                        else if (mapColID.ToString() == "gfx1") userDefinedColumnMappings.Add(ColumnList.GetColumnList().GetColumnById("ddr3"));
                        else if (mapColID.ToString() == "gfx2") userDefinedColumnMappings.Add(ColumnList.GetColumnList().GetColumnById("ddr4"));
                        mapColID.Length = 0;
                    }
                    foreach (var columnIdUtil in xeUserMappings.Elements("product").Where(attr => (int)attr.Attribute("name") == DictListOfTypeBlocksPerBank.Count).Elements("util_mappable"))
                    {
                        listUtilityBtnID.Add(columnIdUtil.LastAttribute.Value);
                    }
                }
                // computes user defined column mappings gen, which when SequenceEqual returns false,
                // selection gen will build its own column mappings to compute layout with data in the column list
                if (userDefinedColumnMappings == null)
                    return false;

                // Splits the order into 24-column chunks. For example, 72 columns give 3 full
                // chunks, while 70 give 24, 24 and 22.
                var columnChunks = ControlsHelper.BuildChunks(userDefinedColumnMappings.ToList(), FlexCSSwitcherButtonsPerRow).ToList();
                // Zip pairs banks and chunks in order and stops at the shorter sequence. Extra
                // chunks are dropped, and missing ones leave banks without a key.
                var columnBankMappings = GetBanksAllowed().Zip(columnChunks.ToList(), (k, v) => new { k, v }).ToDictionary(x => x.k, x => x.v);

                #region Deserializing of user defined mappings gen

                // True only when every allowed bank received a chunk.
                var chkbankkeys = GetBanksAllowed().OrderBy(e => e).SequenceEqual(columnBankMappings.Keys.ToList().OrderBy(e => e));

                // Both a full key set and all chunks at exactly 24 are required. The
                // non-short-circuit & evaluates both sides.
                if ((chkbankkeys & columnBankMappings.Values.All(list => list.Count == FlexCSSwitcherButtonsPerRow)))
                    allocatedUserDefWindedMappedProperly = true;
                // meaning user mappings is wrong or incomplete; will generate own model from Column list
                else if (SwitcherInputs.NumberOfPages == GetBanksAllowed().Count && SwitcherInputs.NumberOfButtonsPerPages == FlexCSSwitcherButtonsPerRow)
                {
                    // The page-order fallback applies only when the page count equals the bank
                    // count and the page size equals the row width. The user list is discarded and
                    // refilled from the flattened page button order.
                    userDefinedColumnMappings.Clear();
                    foreach (string mappedXMLAttributeID in SwitcherInputs.ListOfInputSwitcherBtnOrder.Values.SelectMany(c => c).ToList())
                    {
                        mapColID.Append(mappedXMLAttributeID);
                        var selColumn = ColumnList.GetColumnList().GetColumnById(mapColID.ToString());
                        if (selColumn != null)
                            userDefinedColumnMappings.Add(selColumn);
                        else if (mapColID.ToString() == "gfx1") userDefinedColumnMappings.Add(ColumnList.GetColumnList().GetColumnById("ddr3"));
                        else if (mapColID.ToString() == "gfx2") userDefinedColumnMappings.Add(ColumnList.GetColumnList().GetColumnById("ddr4"));
                        mapColID.Length = 0;
                    }
                    columnChunks = ControlsHelper.BuildChunks(userDefinedColumnMappings.ToList(), FlexCSSwitcherButtonsPerRow).ToList();
                    columnBankMappings = GetBanksAllowed().Zip(columnChunks.ToList(), (k, v) => new { k, v }).ToDictionary(x => x.k, x => x.v);
                    // A page-order id with no column leaves a short chunk; the default mappings
                    // below are used then.
                    allocatedUserDefWindedMappedProperly = columnBankMappings.Values.All(list => list.Count == FlexCSSwitcherButtonsPerRow);
                }

                // falls back to the default column mappings when the user mappings could not be used
                if (!allocatedUserDefWindedMappedProperly)
                {
                    // Default path: DefaultColumnMappings drive both stripe rows, and the result
                    // is then reported as true.
                    UserDefinedColumnMappings = DefaultColumnMappings;
                    // Breaks into the debugger when no per-bank mappings are stored yet, but the
                    // setup below still runs.
                    if (SwitcherButtonMappingsPerBank == null || SwitcherButtonMappingsPerBank.Count == 0)
                        AbstractFlex.DebuggerBreak();
                    // Bottom is set up first, then Top. Each fills its own set of per-bank lists.
                    SetupButtonsPerBanks(iflexcs, StripeRow.StripeRowType.Bottom, UserDefinedColumnMappings);
                    SetupButtonsPerBanks(iflexcs, StripeRow.StripeRowType.Top, UserDefinedColumnMappings);
                    if (iflexcs.ShrtCutGenerator != null)
                    {
                        // Only a DualShortcutGenerator is told to refresh its bank-to-button
                        // mappings. Other generators are left alone.
                        if (iflexcs.ShrtCutGenerator is DualShortcutGenerator dualSCG)
                        {
                            dualSCG.SetBankToSwitcherButtonMappings(iflexcs);
                        }
                    }
                    allocatedUserDefWindedMappedProperly = true;
                }
                else if (columnBankMappings.Values.All(list => list.Count == FlexCSSwitcherButtonsPerRow))
                {
                    // The accepted user or page order becomes the stored mapping, along with a
                    // per-bank copy of the chunks.
                    UserDefinedColumnMappings = userDefinedColumnMappings;
                    SwitcherButtonMappingsPerBank = new Dictionary<Bank, List<Column>>(columnBankMappings);
                    SwitcherButtonMappingsPerBank.ForEach(kv =>
                    {
                    });
                    SetupButtonsPerBanks(iflexcs, StripeRow.StripeRowType.Bottom, UserDefinedColumnMappings);
                    SetupButtonsPerBanks(iflexcs, StripeRow.StripeRowType.Top, UserDefinedColumnMappings);
                    if (iflexcs.ShrtCutGenerator != null)
                    {
                        if (iflexcs.ShrtCutGenerator is DualShortcutGenerator dualSCG)
                        {
                            dualSCG.SetBankToSwitcherButtonMappings(iflexcs);
                        }
                    }
                }
                else
                    AbstractFlex.DebuggerBreak();
                #endregion
            }
            // Runs on any accepted mapping. Otherwise it breaks into the debugger and returns
            // false.
            if (allocatedUserDefWindedMappedProperly)
            {
                // Audio indexes are reset once the button mappings are in place.
                iflexcs.TheVuMeters.SetAudioIndexes(iflexcs);
                // Delegate utility banks exist only on a FlexDual surface, which has bottom and
                // top stripe rows.
                if (iflexcs is FlexDual flex)
                {
                    // Utility ids are split into groups of 16 and paired with delegate banks in
                    // enum order. A bank with no group gets an empty list, which leaves the
                    // buttons' mappings as they stand.
                    var utilityChunks = listUtilityBtnID.BuildChunks(16).ToList();
                    // Every DlgtBanks value gets a key, so the lookups below by a parsed bank name
                    // always find one.
                    MappableUtil.UtilityMappablesPerDlgtBanks = ControlsHelper.EnumToList<MappableUtil.DlgtBanks>().
                        Select((k, i) => new { k, v = i < utilityChunks.Count ? utilityChunks[i] : new List<string>() }).ToDictionary(x => x.k, x => x.v);
                    // The stored delegate bank is read per surface and stripe row number from the
                    // session. A missing or unparsable value falls back to Bank1.
                    if (Enum.TryParse(Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{iflexcs.SurfaceID}_stripeRow{flex.StripeRowBot.StripeRowNum}_dlgt_mappables"), out MappableUtil.DlgtBanks bank))
                        flex.StripeRowBot.TheMappableUtil.DelegateBank = bank;
                    else
                        flex.StripeRowBot.TheMappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank1;
                    // Loads the bottom row's delegate buttons with the utility ids of its selected
                    // bank.
                    flex.StripeRowBot.TheMappableUtil.UpdateMappableUtilityDelegateBtns(MappableUtil.UtilityMappablesPerDlgtBanks[flex.StripeRowBot.TheMappableUtil.DelegateBank]);
                    // After all switcher presets have loaded, the first toggled delegate button is
                    // pressed again, so its state is applied to the new mapping.
                    if (Switcher.bLoadedAllSwitcherPresetSpecial)
                    {
                        List<ButtonCS> btns = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "mappable_utility_delegates", StripeRow.StripeRowType.Bottom);
                        if (btns.Any(btns => btns.IsToggled))
                            flex.StripeRowBot.TheMappableUtil.MapUtiDel_ButtonPressedChanged(btns.First(btn => btn.IsToggled), true);
                    }
                    // Same steps for the top stripe row, using its own session key and its own
                    // delegate buttons.
                    if (Enum.TryParse(Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{iflexcs.SurfaceID}_stripeRow{flex.StripeRowTop.StripeRowNum}_dlgt_mappables"), out MappableUtil.DlgtBanks bank2))
                        flex.StripeRowTop.TheMappableUtil.DelegateBank = bank2;
                    else
                        flex.StripeRowTop.TheMappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank1;
                    flex.StripeRowTop.TheMappableUtil.UpdateMappableUtilityDelegateBtns(MappableUtil.UtilityMappablesPerDlgtBanks[flex.StripeRowTop.TheMappableUtil.DelegateBank]);
                    if (Switcher.bLoadedAllSwitcherPresetSpecial)
                    {
                        List<ButtonCS> btns = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "mappable_utility_delegates", StripeRow.StripeRowType.Top);
                        if (btns.Any(btns => btns.IsToggled))
                            flex.StripeRowTop.TheMappableUtil.MapUtiDel_ButtonPressedChanged(btns.First(btn => btn.IsToggled), true);
                    }
                }
            }
            else
                AbstractFlex.DebuggerBreak();
            // True when user, page order or default mappings were applied. False when the XML was
            // null or empty, or when no layout could be built.
            return allocatedUserDefWindedMappedProperly;
        }
    }
}
