/*
 * Sorts the switcher's columns into fixed-size blocks by column type, then uses the number of
 * input columns to choose which blocks each bank shows. The block sizes below set the capacities
 * in the table inside SetupSwitcherButtonLayout. That method fills DictColumnPerBlock from the
 * column list taken in the constructor, then sets DictListOfTypeBlocksPerBank. The second
 * dictionary also acts as the done flag: once it is set, later calls return at once.
 */
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using System.Collections.Generic;
using static Modules.UI.Shortcut_Delegates.NxGenCS.AbstractButtonMappings;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class FlexCSButtonMappings : AbstractButtonMappings
    {
        /// <summary>
        /// With the default block sizes, every bank list chosen below adds up to this value. For
        /// example, Bank1 with four inputs is 4 + 2 + 2 + 5 + 2 + 1 = 16. Changing any block size
        /// changes those sums.
        /// </summary>
        public override int FlexCSSwitcherButtonsPerRow { get; set; } = 16;
        /// <summary>
        /// Capacity of each InpBlock. Eleven such blocks hold 11 x 4 = 44 input columns, the
        /// largest input count the layout code handles.
        /// </summary>
        public override int InputBlockSize { get; set; } = 4;
        public override int DdrBlockSize { get; set; } = 2;
        public override int MeBlockSize { get; set; } = 2;
        /// <summary>
        /// Three Bfr blocks of five plus the single Blk block fill exactly one 16-button bank: 5 +
        /// 5 + 5 + 1.
        /// </summary>
        public override int BfrBlockSize { get; set; } = 5;
        public override int BlkBlockSize { get; set; } = 1;
        public override string DskRowName { get; set; } = "dskrow";

        public FlexCSButtonMappings()
        {
            // The column list is read once, here. SetupSwitcherButtonLayout works only from this
            // field.
            TheColumnList = Switcher.TheColumnList;
        }

        public override void SetupSwitcherButtonLayout()
        {
            // Returns early only once a bank layout has been set. For an input count outside the
            // handled values the dictionary stays null, so every call repeats the block fill.
            if (DictListOfTypeBlocksPerBank != null) return;

            // Capacity table keyed by column type and block. A block takes only columns whose type
            // is paired with it here, so a column whose type is missing from the table gets no
            // block.
            Dictionary<(ColumnType, SwitcherColumnTypeBlocks), int> LayoutMappigns = new()
            {
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock1), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock2), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock3), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock4), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock5), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock6), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock7), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock8), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock9), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock10), InputBlockSize },
                { (ColumnType.Input, SwitcherColumnTypeBlocks.InpBlock11), InputBlockSize },
                { (ColumnType.Ddr, SwitcherColumnTypeBlocks.DdrBlock1), DdrBlockSize },
                { (ColumnType.Ddr, SwitcherColumnTypeBlocks.DdrBlock2), DdrBlockSize },
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock1), MeBlockSize },
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock2), MeBlockSize },
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock3), MeBlockSize },
                { (ColumnType.Me, SwitcherColumnTypeBlocks.MeBlock4), MeBlockSize },
                { (ColumnType.Bfr, SwitcherColumnTypeBlocks.BfrBlock1), BfrBlockSize },
                { (ColumnType.Bfr, SwitcherColumnTypeBlocks.BfrBlock2), BfrBlockSize },
                { (ColumnType.Bfr, SwitcherColumnTypeBlocks.BfrBlock3), BfrBlockSize },
                { (ColumnType.Blk, SwitcherColumnTypeBlocks.BlkBlock), BlkBlockSize },
            };

            // Rebuilt from empty on each pass that gets past the guard, so repeated calls never
            // add a column twice.
            DictColumnPerBlock = [];
            foreach (var col in TheColumnList)
            {
                // Blocks are tried in the order Enum.GetValues returns them, which is by
                // underlying value. The first block of the matching type that still has room takes
                // the column.
                foreach (var key in System.Enum.GetValues(typeof(SwitcherColumnTypeBlocks)))
                {

                    if (LayoutMappigns.TryGetValue((col.Type, (SwitcherColumnTypeBlocks)key), out int size))
                    {
                        if (DictColumnPerBlock.TryGetValue((SwitcherColumnTypeBlocks)key, out List<Column> lst) == false)
                        {
                            // A block seen for the first time is created holding this column, and
                            // the search for this column stops.
                            DictColumnPerBlock.Add((SwitcherColumnTypeBlocks)key, [col]);
                            break;
                        }
                        else
                        {
                            // A full block sends the column on to the next block of the same type.
                            // For example, if the input blocks sort in numeric order, ten input
                            // columns of size 4 go 4 to InpBlock1, 4 to InpBlock2 and 2 to
                            // InpBlock3. A column that finds every block of its type full is left
                            // out of DictColumnPerBlock.
                            if (lst.Count >= size) { continue; }
                            lst.Add(col);
                            break;
                        }
                    }
                }
            }
            // The bank layout depends only on the input column count. Counts other than 4, 8, 16,
            // 24, 32 and 44 match no branch and leave DictListOfTypeBlocksPerBank null.
            if (TheColumnList.GetColumnByType(ColumnType.Input).Count == 4)
            {
                // Four inputs fit in InpBlock1, so Bank1 mixes them with the Ddr, Bfr1, Me1 and
                // Blk blocks. Bank2 lists BfrBlock1 and BlkBlock again alongside Bfr2 and Bfr3.
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>
                {
                    { Bank.Bank1, [SwitcherColumnTypeBlocks.InpBlock1, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.BfrBlock1, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.BlkBlock] },
                    { Bank.Bank2, [SwitcherColumnTypeBlocks.BfrBlock1, SwitcherColumnTypeBlocks.BfrBlock2, SwitcherColumnTypeBlocks.BfrBlock3, SwitcherColumnTypeBlocks.BlkBlock] },
                };
            }
            else if (TheColumnList.GetColumnByType(ColumnType.Input).Count == 8)
            {
                // Eight inputs: InpBlock1 and InpBlock2 plus both Ddr and two Me blocks give 4 + 4
                // + 2 + 2 + 2 + 2 = 16. The Bfr and Blk blocks get a bank of their own.
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>
                {
                    { Bank.Bank1, [SwitcherColumnTypeBlocks.InpBlock1, SwitcherColumnTypeBlocks.InpBlock2, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank2, [SwitcherColumnTypeBlocks.BfrBlock1, SwitcherColumnTypeBlocks.BfrBlock2, SwitcherColumnTypeBlocks.BfrBlock3, SwitcherColumnTypeBlocks.BlkBlock] },
                };
            }
            else if (TheColumnList.GetColumnByType(ColumnType.Input).Count == 16)
            {
                // Sixteen inputs span two banks, and each bank repeats DdrBlock1, DdrBlock2,
                // MeBlock1 and MeBlock2. The same block keys are therefore listed under both Bank1
                // and Bank2.
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>
                {
                    { Bank.Bank1, [SwitcherColumnTypeBlocks.InpBlock1, SwitcherColumnTypeBlocks.InpBlock2, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank2, [SwitcherColumnTypeBlocks.InpBlock3, SwitcherColumnTypeBlocks.InpBlock4, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank3, [SwitcherColumnTypeBlocks.BfrBlock1, SwitcherColumnTypeBlocks.BfrBlock2, SwitcherColumnTypeBlocks.BfrBlock3, SwitcherColumnTypeBlocks.BlkBlock] },
                };
            }
            else if (TheColumnList.GetColumnByType(ColumnType.Input).Count == 24)
            {
                // Twenty-four inputs span InpBlock1 to InpBlock6, two per bank. Each bank again
                // pairs them with DdrBlock1, DdrBlock2, MeBlock1 and MeBlock2, and Bank4 holds the
                // Bfr and Blk blocks.
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>
                {
                    { Bank.Bank1, [SwitcherColumnTypeBlocks.InpBlock1, SwitcherColumnTypeBlocks.InpBlock2, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank2, [SwitcherColumnTypeBlocks.InpBlock3, SwitcherColumnTypeBlocks.InpBlock4, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank3, [SwitcherColumnTypeBlocks.InpBlock5, SwitcherColumnTypeBlocks.InpBlock6, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank4, [SwitcherColumnTypeBlocks.BfrBlock1, SwitcherColumnTypeBlocks.BfrBlock2, SwitcherColumnTypeBlocks.BfrBlock3, SwitcherColumnTypeBlocks.BlkBlock] },
                };
            }
            else if (TheColumnList.GetColumnByType(ColumnType.Input).Count == 32)
            {
                // Thirty-two inputs: Bank2 takes MeBlock3 and MeBlock4 instead of repeating
                // MeBlock1 and MeBlock2. Bank3 is input blocks only, 4 x 4 = 16.
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>
                {
                    { Bank.Bank1, [SwitcherColumnTypeBlocks.InpBlock1, SwitcherColumnTypeBlocks.InpBlock2, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank2, [SwitcherColumnTypeBlocks.InpBlock3, SwitcherColumnTypeBlocks.InpBlock4, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock3, SwitcherColumnTypeBlocks.MeBlock4 ] },
                    { Bank.Bank3, [SwitcherColumnTypeBlocks.InpBlock5, SwitcherColumnTypeBlocks.InpBlock6, SwitcherColumnTypeBlocks.InpBlock7, SwitcherColumnTypeBlocks.InpBlock8 ] },
                    { Bank.Bank4, [SwitcherColumnTypeBlocks.BfrBlock1, SwitcherColumnTypeBlocks.BfrBlock2, SwitcherColumnTypeBlocks.BfrBlock3, SwitcherColumnTypeBlocks.BlkBlock] },
                };
            }
            else if (TheColumnList.GetColumnByType(ColumnType.Input).Count == 44)
            {
                // Bank3 is three input blocks plus both Ddr blocks: 12 + 2 + 2 = 16. Bank4 is the
                // last four input blocks, 4 x 4 = 16.
                DictListOfTypeBlocksPerBank = new Dictionary<Bank, List<SwitcherColumnTypeBlocks>>
                {
                    { Bank.Bank1, [SwitcherColumnTypeBlocks.InpBlock1, SwitcherColumnTypeBlocks.InpBlock2, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock1, SwitcherColumnTypeBlocks.MeBlock2 ] },
                    { Bank.Bank2, [SwitcherColumnTypeBlocks.InpBlock3, SwitcherColumnTypeBlocks.InpBlock4, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2, SwitcherColumnTypeBlocks.MeBlock3, SwitcherColumnTypeBlocks.MeBlock4 ] },
                    { Bank.Bank3, [SwitcherColumnTypeBlocks.InpBlock5, SwitcherColumnTypeBlocks.InpBlock6, SwitcherColumnTypeBlocks.InpBlock7, SwitcherColumnTypeBlocks.DdrBlock1, SwitcherColumnTypeBlocks.DdrBlock2] },
                    { Bank.Bank4, [SwitcherColumnTypeBlocks.InpBlock8, SwitcherColumnTypeBlocks.InpBlock9, SwitcherColumnTypeBlocks.InpBlock10, SwitcherColumnTypeBlocks.InpBlock11 ] },
                    { Bank.Bank5, [SwitcherColumnTypeBlocks.BfrBlock1, SwitcherColumnTypeBlocks.BfrBlock2, SwitcherColumnTypeBlocks.BfrBlock3, SwitcherColumnTypeBlocks.BlkBlock] },
                };
            }
        }
    }
}
