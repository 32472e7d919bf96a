/*
 * Maps switcher columns onto the physical buttons of a control surface, bank by bank, for three
 * button rows. A subclass describes the layout in SetupSwitcherButtonLayout. Init then flattens
 * that layout into a default column order. Once the surface controls load, it pairs those columns
 * with the row buttons and reapplies saved button locks. SetUserDefinedMappings reads a column
 * order from XML, checks that it fits the banks, and rebuilds the same button lists from it or
 * falls back to the defaults. TheColumnList must be set before any mapping is built, because the
 * pairing and the XML lookup both query it.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Subclasses supply the layout through SetupSwitcherButtonLayout. The only assignments to
    /// DictListOfTypeBlocksPerBank and DictColumnPerBlock are through their property setters, and
    /// the default mapping reads both right after that call.
    /// </summary>
    public abstract class AbstractButtonMappings : IButtonMappings
    {
        /// <summary>
        /// Keys that group columns into blocks. DictColumnPerBlock gives each block its columns,
        /// and DictListOfTypeBlocksPerBank lists which blocks make up each bank, in order.
        /// </summary>
        public enum SwitcherColumnTypeBlocks
        {
            InpBlock1,
            InpBlock2,
            InpBlock3,
            InpBlock4,
            InpBlock5,
            InpBlock6,
            InpBlock7,
            InpBlock8,
            InpBlock9,
            InpBlock10,
            InpBlock11,
            DdrBlock1,
            DdrBlock2,
            MeBlock1,
            MeBlock2,
            MeBlock3,
            MeBlock4,
            BfrBlock1,
            BfrBlock2,
            BfrBlock3,
            BlkBlock
        }

        /// <summary>
        /// Guards the one-time build of the default mappings in SetDefaultSwitcherButtonsPerBanks.
        /// </summary>
        private object lock_mappings = new object();

        private ColumnList _columnList;
        /// <summary>
        /// Set on the first Init call so a later call neither rebuilds the defaults nor subscribes
        /// the load handler a second time.
        /// </summary>
        private bool AlreadyInited = false;
        /// <summary>
        /// Flattened default column order: banks in enum order, blocks in list order, columns in
        /// block order. It is built once and never rebuilt while non-null.
        /// </summary>
        private List<Column> _defaultColumnMappings;
        private List<Column> _userDefinedColumnMappings;
        /// <summary>
        /// ColumnIndex of each default column, in the same order as the default mappings. It is
        /// filled when the surface controls load.
        /// </summary>
        private List<int> _defaultColumnIDMappings;
        private List<int> _userColumnIDMappings;
        /// <summary>
        /// Layout supplied by the subclass: the ordered blocks that make up each bank. Its keys are
        /// also the banks that GetBanksAllowed reports.
        /// </summary>
        private Dictionary<Bank, List<SwitcherColumnTypeBlocks>> _dictListOfTypeBlocksPerBank;
        private Dictionary<SwitcherColumnTypeBlocks, List<Column>> _dictColumnPerBlock;
        /// <summary>
        /// Columns grouped per bank. Defaults fill it through AddOrUpdateList, and an accepted user
        /// mapping replaces it with one chunk per bank.
        /// </summary>
        private Dictionary<Bank, List<Column>> _switcherButtonMappingsPerBank;
        /// <summary>
        /// One tuple per button per bank, where colID is Column.ColumnIndex, not a list position. A
        /// button with four banks in play therefore appears four times. SetupMappings refills these
        /// lists.
        /// </summary>
        private List<(int colID, ButtonCS buttonCS, Bank TheBank)> _listOfDskBtnsPerBank = new List<(int colID, ButtonCS buttonCS, Bank bank)>();
        private List<(int colID, ButtonCS buttonCS, Bank TheBank)> _listOfPrgBtnsPerBank = new List<(int colID, ButtonCS buttonCS, Bank bank)>();
        private List<(int colID, ButtonCS buttonCS, Bank TheBank)> _listOfPrvBtnsPerBank = new List<(int colID, ButtonCS buttonCS, Bank bank)>();
        /// <summary>
        /// Bank, then stripe row, then row type, leading to the (column, button) pairs for that
        /// slot. SetupBtnsAndColumnsPerBank fills it and creates it on first use.
        /// </summary>
        private FlexDictionaryExtension.NestedDictionary<Bank, FlexDictionaryExtension.NestedDictionary<StripeRow.StripeRowType, FlexDictionaryExtension.NestedDictionary<
          IButtonMappings.FlexCSRowType, List<(Column column, ButtonCS btn)>>>> _btnAndColPerBank;

        /// <summary>
        /// Number of columns each bank takes from the ordered column list. It is also the exact
        /// chunk size a user mapping must meet for every bank.
        /// </summary>
        public abstract int FlexCSSwitcherButtonsPerRow { get; set; }
        public abstract int InputBlockSize { get; set; }
        public abstract int DdrBlockSize { get; set; }
        public abstract int MeBlockSize { get; set; }
        public abstract int BfrBlockSize { get; set; }
        public abstract int BlkBlockSize { get; set; }
        /// <summary>
        /// Group-scope name used to fetch the dsk row buttons. The prg and prv rows use the enum
        /// names of their row types instead.
        /// </summary>
        public abstract string DskRowName { get; set; }

        public abstract void SetupSwitcherButtonLayout();
        public ColumnList TheColumnList { get => _columnList; set {_columnList = value; } }
        public List<Column> DefaultColumnMappings => _defaultColumnMappings;
        public List<Column> UserDefinedColumnMappings { get => _userDefinedColumnMappings; set => _userDefinedColumnMappings = value; }
        public List<int> DefaultColumnIDIMappings => _defaultColumnIDMappings;
        public List<int> UserColumnIDMappings => _userColumnIDMappings;
        public List<(int colID, ButtonCS buttonCS, Bank TheBank)> ListOfDskBtnsPerBank { get => _listOfDskBtnsPerBank; set => _listOfDskBtnsPerBank = value; }
        public List<(int colID, ButtonCS buttonCS, Bank TheBank)> ListOfPrgBtnsPerBank { get => _listOfPrgBtnsPerBank; set => _listOfPrgBtnsPerBank = value; }
        public List<(int colID, ButtonCS buttonCS, Bank TheBank)> ListOfPrvBtnsPerBank { get => _listOfPrvBtnsPerBank; set => _listOfPrvBtnsPerBank = value; }
        public Dictionary<Bank, List<SwitcherColumnTypeBlocks>> DictListOfTypeBlocksPerBank { get => _dictListOfTypeBlocksPerBank; set => _dictListOfTypeBlocksPerBank = value; }
        public Dictionary<Bank, List<Column>> SwitcherButtonMappingsPerBank { get => _switcherButtonMappingsPerBank; set => _switcherButtonMappingsPerBank = value; }
        public Dictionary<SwitcherColumnTypeBlocks, List<Column>> DictColumnPerBlock { get => _dictColumnPerBlock; set => _dictColumnPerBlock = value; }
        public FlexDictionaryExtension.NestedDictionary<Bank, FlexDictionaryExtension.NestedDictionary<StripeRow.StripeRowType, FlexDictionaryExtension.NestedDictionary<
          IButtonMappings.FlexCSRowType, List<(Column column, ButtonCS btn)>>>> BtnsAndColumnsPerBank { get => _btnAndColPerBank; set => _btnAndColPerBank = value; }


        /// <summary>
        /// The order matters: the layout must exist before the defaults are flattened. The defaults
        /// must exist before the load handler pairs them with buttons, since only then can the
        /// surface be asked for its buttons.
        /// </summary>
        public void Init(IFlexCS iflexcs)
        {
            // stop double call
            if (AlreadyInited == true)
                return;
            AlreadyInited = true;

            // this sets the structure of the switcher
            SetupSwitcherButtonLayout();

            // this sets the default button mappings
            SetDefaultSwitcherButtonsPerBanks();

            // Runs each time the surface controls load. Buttons are paired only while a row list
            // is empty, but the lock state is reapplied on every load.
            iflexcs.SurfaceCntrlLoader.SurfControlsLoaded += (s, e) =>
            {
                // The three button lists start out as empty lists, not null. This branch runs while
                // any of them is still empty or has been set to null through a list property.
                if ((_listOfDskBtnsPerBank?.Count ?? 0) == 0 || (_listOfPrvBtnsPerBank?.Count ?? 0) == 0 || (_listOfPrgBtnsPerBank?.Count ?? 0) == 0  )
                {
                    // Pairs the default columns with the buttons. Because this branch also copies
                    // the defaults into the user mappings, any user mappings applied before this
                    // point are replaced whenever a row list is still empty.
                    SetupButtonsPerBanks(iflexcs);

                    // A separate copy, so changes to the user list do not touch the defaults.
                    _userDefinedColumnMappings = new List<Column>(_defaultColumnMappings);
                    _defaultColumnIDMappings = _defaultColumnMappings.Select(col => col.ColumnIndex).ToList();
                    _userColumnIDMappings = new List<int>(_defaultColumnIDMappings);
                }

                // lock surface related
                List<ButtonCS> Locked;
                // A null result means there is nothing to lock, and the session lookup is skipped.
                var lockableCntrls = iflexcs.SurfaceCntrlLoader.GetLOCKableButtons(ISurfaceControlsLoader.LockSurface.LockBtns, out Locked);

                if (lockableCntrls != null)
                {
                    // The key includes the surface ID, so each surface keeps its own list of
                    // locked buttons.
                    var lockConfigString = SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{iflexcs.SurfaceID}_locked");

                    if (string.IsNullOrEmpty(lockConfigString) == false)
                    {
                        // The value is a comma-separated list of button indexes. For example,
                        // "3,7" becomes [3, 7]. An entry that is not an integer makes int.Parse
                        // throw inside the handler.
                        var buttonsToLock = Array.ConvertAll(lockConfigString.Split(','), int.Parse).ToList();

                        foreach (var ctrl in lockableCntrls)
                        {
                            // Matches against ButtonCS.Index. Buttons are only ever set to locked
                            // here, never cleared, so a button locked earlier stays locked even if
                            // it is no longer listed.
                            if (buttonsToLock.Contains(ctrl.Index))
                                ctrl.IsLocked = true;
                        }
                    }
                }
            };

        }

        /// <summary>
        /// this is the basic formula we base the current switcher on
        /// </summary>

        private void SetDefaultSwitcherButtonsPerBanks()
        {
            // The null check makes the build happen once. Because the list is created before the
            // layout check, a missing layout leaves an empty, non-null list that no later call
            // rebuilds.
            if (_defaultColumnMappings == null)
            {
                // The check above sits outside the lock, so two callers can both pass it, and each
                // then rebuilds both collections under the lock.
                lock (lock_mappings)
                {
                    _defaultColumnMappings = new List<Column>();

                    // we convert the the banks and column mappings into a single dictionary for easier handling later on
                    _switcherButtonMappingsPerBank = new Dictionary<Bank, List<Column>>();

                    if (_dictListOfTypeBlocksPerBank == null)
                        return;

                    // we loop the banks
                    foreach (Bank bank in Enum.GetValues(typeof(Bank)))
                    {
                        if (_dictListOfTypeBlocksPerBank != null && _dictListOfTypeBlocksPerBank.TryGetValue(bank, out var TypeBlockSizePerBank))
                        {
                            foreach (var typeBlock in TypeBlockSizePerBank)
                            {
                                // A block with no entry in DictColumnPerBlock adds nothing. A
                                // column listed under several blocks or banks is added once for
                                // each.
                                if (_dictColumnPerBlock.TryGetValue(typeBlock, out var columns))
                                {
                                    foreach (var column in columns)
                                    {
                                        _defaultColumnMappings.Add(column); // build the default mappings

                                        _switcherButtonMappingsPerBank.AddOrUpdateList(bank, column, false);
                                    }
                                }
                            }
                        }
                    }

                    _switcherButtonMappingsPerBank.ForEach(kv =>
                    {
                    });
                }
            }
        }

        /// <summary>
        /// The stripeRowType parameter only filters which buttons the surface returns. The nested
        /// dictionary entries are always stored under StripeRowType.None. A row that returns no
        /// buttons keeps whatever its list held before.
        /// </summary>
        public virtual void SetupButtonsPerBanks(IFlexCS iflexcs, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None, List<Column> userDefinedColumnMappings = null)
        {
            // Copies the chosen list so later changes to the caller's list do not alter the
            // mapping being built.
            var preDefinedOrUserColumnMappings = userDefinedColumnMappings == null ? new List<Column>(_defaultColumnMappings) : new List<Column>(userDefinedColumnMappings);
            var TheDskBtnsAvlbs = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, DskRowName, stripeRowType);

            if (TheDskBtnsAvlbs != null && TheDskBtnsAvlbs.Count != 0)
            {
                // The flat per-row list and the nested dictionary are filled from the same columns
                // and buttons, so both give the same column for a button on a bank.
                SetupMappings(_listOfDskBtnsPerBank, preDefinedOrUserColumnMappings, TheDskBtnsAvlbs);
                SetupBtnsAndColumnsPerBank(_listOfDskBtnsPerBank, preDefinedOrUserColumnMappings, TheDskBtnsAvlbs, StripeRow.StripeRowType.None, IButtonMappings.FlexCSRowType.dskrow);
            }

            var ThePgmBtnsAvlbs = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, IButtonMappings.FlexCSRowType.prgrow.ToString(), stripeRowType);
            
            if (ThePgmBtnsAvlbs != null && ThePgmBtnsAvlbs.Count != 0)
            {
                SetupMappings(_listOfPrgBtnsPerBank, preDefinedOrUserColumnMappings, ThePgmBtnsAvlbs);
                SetupBtnsAndColumnsPerBank(_listOfPrgBtnsPerBank, preDefinedOrUserColumnMappings, ThePgmBtnsAvlbs, StripeRow.StripeRowType.None, IButtonMappings.FlexCSRowType.prgrow);
            }

            var ThePrvBtnsAvlbs = iflexcs.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, IButtonMappings.FlexCSRowType.prvrow.ToString(), stripeRowType);
            
            if (ThePrvBtnsAvlbs != null && ThePrvBtnsAvlbs.Count != 0)
            {
                SetupMappings(_listOfPrvBtnsPerBank, preDefinedOrUserColumnMappings, ThePrvBtnsAvlbs);
                SetupBtnsAndColumnsPerBank(_listOfPrvBtnsPerBank, preDefinedOrUserColumnMappings, ThePrvBtnsAvlbs, StripeRow.StripeRowType.None, IButtonMappings.FlexCSRowType.prvrow);
            }
        }

        /// <summary>
        /// this is where you map your button per row CS objectes to columns so you can later use the column index to know which
        /// button is which... keep i mind that the index in the button cs object is basically just the index on the channel manager
        /// </summary>
        /// <param name="theMappings"></param>
        /// <param name="sortedColumns"></param>
        /// <param name="ListOfBtnsOnRow"></param>
        public void SetupMappings(List<(int colID, ButtonCS buttonCS, Bank TheBank)> theMappings, List<Column> sortedColumns, List<ButtonCS> ListOfBtnsOnRow )
        {
            // Clearing first means each call fully replaces the row's mappings rather than adding
            // to them.
            theMappings.Clear(); // clear the buttons per row just to be sure

            // Zip stops at the shorter input, so each bank gets at most one column per button.
            // With 8 buttons per row, 8 row buttons and 32 columns, Bank1 gets columns 0–7, and
            // Bank2, skipping 8, gets columns 8–15. With only 6 row buttons, Bank1 gets 0–5 and
            // Bank2 starts at 8, leaving 6 and 7 unmapped.
            var OperatingBankMappings = sortedColumns.Take(FlexCSSwitcherButtonsPerRow)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();
            var SecondBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank2)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

            theMappings.AddRange(OperatingBankMappings);
            theMappings.AddRange(SecondBankMappings);

            // The count of MAIN_BLOCK columns decides how many banks are built beyond the first
            // two. A count of 16 adds Bank3, 24 or 32 adds Bank3 and Bank4, and 44 adds Bank3
            // through Bank5. Any other count leaves only Bank1 and Bank2.
            if (_columnList.GetColumnByType( ColumnType.MAIN_BLOCK ).Count == 16)
            {
                // Bank k skips k−1 rows of columns. With 8 per row, Bank3 starts at column 16. If
                // the list runs out, that bank gets fewer or no entries.
                var ThirdBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank3)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();
                theMappings.AddRange(ThirdBankMappings);

            }
            else  if (_columnList.GetColumnByType(ColumnType.MAIN_BLOCK).Count == 24 
                || _columnList.GetColumnByType(ColumnType.MAIN_BLOCK).Count == 32 )
            {
                var ThirdBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank3)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                var FourthBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 3)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank4)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                theMappings.AddRange(ThirdBankMappings);
                theMappings.AddRange(FourthBankMappings);
            }
            else if (_columnList.GetColumnByType(ColumnType.MAIN_BLOCK).Count == 44)
            {
                var ThirdBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank3)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                var FourthBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 3)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank4)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                var FiveBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 4)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank5)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                theMappings.AddRange(ThirdBankMappings);
                theMappings.AddRange(FourthBankMappings);
                theMappings.AddRange(FiveBankMappings);
            }
        }

        public void SetupBtnsAndColumnsPerBank(List<(int colID, ButtonCS buttonCS, Bank TheBank)> theMappings, List<Column> sortedColumns, List<ButtonCS> ListOfBtnsOnRow, StripeRow.StripeRowType stripeRow, IButtonMappings.FlexCSRowType rowType)
        {
            if (BtnsAndColumnsPerBank == null)
                BtnsAndColumnsPerBank = new FlexDictionaryExtension.NestedDictionary<Bank, FlexDictionaryExtension.NestedDictionary<StripeRow.StripeRowType,
          FlexDictionaryExtension.NestedDictionary<IButtonMappings.FlexCSRowType, List<(Column column, ButtonCS btn)>>>>();
            
            var OperatingBankMappings = sortedColumns.Take(FlexCSSwitcherButtonsPerRow)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();
            var SecondBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank2)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();
            
            // Stores the Column objects themselves, not their indexes. The bank value paired
            // inside the Zip is dropped by the Select, so the dictionary key comes only from the
            // first argument.
            BtnsAndColumnsPerBank.Add(Bank.Bank1, stripeRow, rowType, sortedColumns.Take(FlexCSSwitcherButtonsPerRow)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());
        
            BtnsAndColumnsPerBank.Add(Bank.Bank2, stripeRow, rowType, sortedColumns.Skip(FlexCSSwitcherButtonsPerRow)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());
      
            // Uses the same MAIN_BLOCK thresholds as SetupMappings, so the nested dictionary
            // covers the same banks as the flat row lists.
            if (_columnList.GetColumnByType(ColumnType.MAIN_BLOCK).Count == 16)
            {
                var ThirdBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank3)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                BtnsAndColumnsPerBank.Add(Bank.Bank3, stripeRow, rowType, sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());
            }           
            else if (_columnList.GetColumnByType(ColumnType.MAIN_BLOCK).Count == 24
                     || _columnList.GetColumnByType(ColumnType.MAIN_BLOCK).Count == 32)
            {

                var ThirdBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank3)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                var FourthBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 3)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank4)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                BtnsAndColumnsPerBank.Add(Bank.Bank3, stripeRow, rowType, sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());

                BtnsAndColumnsPerBank.Add(Bank.Bank4, stripeRow, rowType, sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 3)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());
            }
            else if (_columnList.GetColumnByType(ColumnType.MAIN_BLOCK).Count == 44)
            {
                var ThirdBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank3)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                var FourthBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 3)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank4)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                var FiveBankMappings = sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 4)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank5)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (colID: combined.k.ColumnIndex, buttonCS: combined.v.btn, TheBank: combined.v.Item2)).ToList();

                BtnsAndColumnsPerBank.Add(Bank.Bank3, stripeRow, rowType, sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 2)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());

                BtnsAndColumnsPerBank.Add(Bank.Bank4, stripeRow, rowType, sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 3)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());

                BtnsAndColumnsPerBank.Add(Bank.Bank5, stripeRow, rowType, sortedColumns.Skip(FlexCSSwitcherButtonsPerRow * 4)
                        .Zip(ListOfBtnsOnRow.Select(btn => (btn, Bank.Bank1)).ToList(), (k, v) => new { k, v })
                        .Select((combined) => (column: combined.k, btn: combined.v.btn)).ToList());
            }
        }

        /// <summary>
        /// this is where we obtain the user mappings of buttons per column
        /// </summary>
        /// <param name="iflexcs"></param>
        /// <param name="xeUserMappings"></param>
        public virtual bool SetUserDefinedMappings(IFlexCS iflexcs, XElement xeUserMappings)
        {
            // Stays false only on the two early exits. Both outcomes of the bank check below set
            // it to true.
            bool res = false;

            // safety checks
            if (xeUserMappings == null || xeUserMappings.HasElements == false)
            {
                // Audio indexes are still set when there is no mapping to read, just as at the end
                // of the normal path.
                iflexcs.TheVuMeters.SetAudioIndexes(iflexcs);
                return res; // nothing to do
            }

            // safety if the banks haven't been properly initiallized
            if (_dictListOfTypeBlocksPerBank == null)
            {
                // Gives the subclass one more chance to build its layout, because the bank check
                // below needs the allowed banks.
                SetupSwitcherButtonLayout();

                if (_dictListOfTypeBlocksPerBank == null)
                {
                    // Without a layout there are no banks to fill, so the method returns false and
                    // leaves the mappings unchanged.
                    AbstractFlex.DebuggerBreak();
                    return res;
                }
            }

            // initialize the user defined mappings list
            var userDefinedColumnMappings = new List<Column>();

            // initialize the dictrionary of user re-labeled buttons that map the columns
            Dictionary<string, string> renamedColumns = new Dictionary<string, string>();

            // setup the <primary, overlay> modlife
            renamedColumns.Add("me1", "v1");
            renamedColumns.Add("me2", "v2");
            renamedColumns.Add("me3", "v3");
            renamedColumns.Add("me4", "v4");
            renamedColumns.Add("me5", "v5");
            renamedColumns.Add("me6", "v6");
            renamedColumns.Add("me7", "v7");
            renamedColumns.Add("me8", "v8");

            // this string builder makes sure we don't create new strings everywhere on racalls in the loop
            StringBuilder bttnName = new StringBuilder();

            // The product type decides which product element is read. The four listed types read
            // name 5 and at most 64 buttons. Minigo matches on a product attribute. Every other
            // type reads the element whose name equals the bank count, so a layout with 4 banks
            // reads name 4. The int casts need each product element to have a numeric name
            // attribute.
            if (Access.ProductType() == ProductType.SYSTEM_EUROPA ||
                 Access.ProductType() == ProductType.SYSTEM_EUROPA_XL ||
                 Access.ProductType() == ProductType.SYSTEM_ENCORE ||
                 Access.ProductType() == ProductType.SYSTEM_CUBE)
            {
                // ingesting the mappings - we take at most 64 items from the mappings
                foreach (var column in xeUserMappings.Elements("product")
                    .Where(attr => (int)attr.Attribute("name") == 5)
                    .Elements("switcher_button")
                    .Select(xe => xe.FirstAttribute.Value).ToList().Take(64))
                {
                    // Each value is the first attribute of a switcher_button element, whatever
                    // that attribute is called. A value matching "none" is looked up as "blank",
                    // and "me1" to "me8" are looked up as "v1" to "v8". For example, "me3"
                    // resolves to column "v3".
                    if (column.FastEquals("none",true))
                        bttnName.Append("blank");
                    else if (renamedColumns.TryGetValue(column, out var renamedColumn) == true)
                        bttnName.Append(renamedColumn);
                    else
                        bttnName.Append(column);
        
                    // An id with no matching column is dropped without a trace. Every later column
                    // then moves one place forward, which shifts the bank chunks and can make the
                    // size check below fail.
                    var mappedColumn = _columnList.GetColumnById(bttnName.ToString());

                    if (mappedColumn != null)
                        userDefinedColumnMappings.Add(mappedColumn);

                    // Emptying the builder is what keeps each id separate. Without it, the ids
                    // would be appended onto one another.
                    bttnName.Length = 0;
                }
            }
            else if(Access.ProductType() == ProductType.SYSTEM_MINIGO)
            {
                // ingesting the mappings
                foreach (var column in xeUserMappings.Elements("product")
                    .Where(attr => attr.Attribute("product")?.Value == "minigo")
                    .Elements("switcher_button")
                    .Select(xe => xe.FirstAttribute.Value).ToList())
                {
                    if (column.FastEquals("none", true))
                        bttnName.Append("blank");
                    else if (renamedColumns.TryGetValue(column, out var renamedColumn) == true)
                        bttnName.Append(renamedColumn);
                    else
                        bttnName.Append(column);

                    var mappedColumn = _columnList.GetColumnById(bttnName.ToString());

                    if (mappedColumn != null)
                        userDefinedColumnMappings.Add(mappedColumn);

                    bttnName.Length = 0;
                }
            }
            else
            {
                // ingesting the mappings
                foreach (var column in xeUserMappings.Elements("product")
                    .Where(attr => (int)attr.Attribute("name") == _dictListOfTypeBlocksPerBank.Count())
                    .Elements("switcher_button")
                    .Select(xe => xe.FirstAttribute.Value).ToList())
                {
                    if (column.FastEquals("none", true))
                        bttnName.Append("blank");
                    else if (renamedColumns.TryGetValue(column, out var renamedColumn) == true)
                        bttnName.Append(renamedColumn);
                    else
                        bttnName.Append(column);

                    var mappedColumn = _columnList.GetColumnById(bttnName.ToString());

                    if (mappedColumn != null)
                        userDefinedColumnMappings.Add(mappedColumn);

                    bttnName.Length = 0;
                }
            }

            // ensure we catch errors in the properties
            if (userDefinedColumnMappings != null)
            {
                // now we split the mappings into a chunk of buttons per bank
                var modlifiedBankDict = GetBanksAllowed()
                   .Zip(userDefinedColumnMappings
                       .ToList()
                       .BuildChunks(FlexCSSwitcherButtonsPerRow)
                       .ToList(), (k, v) => new { k, v })
                   .ToDictionary(x => x.k, x => x.v);

                // make sure we have the right banks and enough buttons in each
                if (GetBanksAllowed().OrderBy(e => e).SequenceEqual(modlifiedBankDict.Keys.ToList().OrderBy(e => e)) &
                    modlifiedBankDict.Values.All(list => list.Count == FlexCSSwitcherButtonsPerRow))
                {
                    // Reached only when the allowed banks, zipped with the chunks of the user
                    // mapping, produce one chunk per bank and every chunk holds exactly
                    // FlexCSSwitcherButtonsPerRow columns. Zip drops chunks beyond the bank count,
                    // so extra columns are ignored. Too few columns leave a bank without a chunk
                    // or with a short one, and the check fails.
                    res = true;

                    // The full list is kept, including any columns past the last bank.
                    // SetupButtonsPerBanks only uses the columns that fit the buttons and banks.
                    _userDefinedColumnMappings = userDefinedColumnMappings;
                    // Copies the bank-to-chunk dictionary so that it replaces the default per-bank
                    // grouping.
                    _switcherButtonMappingsPerBank = new Dictionary<Bank, List<Column>>(modlifiedBankDict);

                    _switcherButtonMappingsPerBank.ForEach(kv =>
                    {
                    });

                    // Rebuilds all three row lists from the user order, so lookups by column now
                    // return the user's placement.
                    SetupButtonsPerBanks(iflexcs, StripeRow.StripeRowType.None, _userDefinedColumnMappings);

                    if( iflexcs.ShrtCutGenerator != null)
	                {
                        // Runs after the row lists are rebuilt, so the generator is refreshed
                        // against the new bank mapping.
                        if (iflexcs.ShrtCutGenerator is DualShortcutGenerator generator)
                            generator.SetBankToSwitcherButtonMappings(iflexcs);
	                }
                }
                else
                {
                    // reset if the user mappings load failed
                    UserDefinedColumnMappings = DefaultColumnMappings;
                    // After the assignment above, the user and default mappings are the same list
                    // object, so a change to one shows in the other.
                    if (SwitcherButtonMappingsPerBank == null || SwitcherButtonMappingsPerBank.Count == 0)
                        AbstractFlex.DebuggerBreak();

                    // Each call clears and refills a row's list. For any row where the Top call
                    // finds buttons, the list ends up holding the Top pairing. Both calls store
                    // their nested dictionary entries under StripeRowType.None.
                    SetupButtonsPerBanks(iflexcs, StripeRow.StripeRowType.Bottom, UserDefinedColumnMappings);
                    SetupButtonsPerBanks(iflexcs, StripeRow.StripeRowType.Top, UserDefinedColumnMappings);

                    if (iflexcs.ShrtCutGenerator != null)
                    {
                        if (iflexcs.ShrtCutGenerator is DualShortcutGenerator generator)
                            generator.SetBankToSwitcherButtonMappings(iflexcs);
                    }

                    // The fallback still reports true, so callers cannot tell a rejected user
                    // mapping from an accepted one by the result.
                    res = true;
                }
            }
            else
                AbstractFlex.DebuggerBreak();

            // Runs on every path past the early exits, after the mappings have been settled.
            iflexcs.TheVuMeters.SetAudioIndexes(iflexcs);

            return res;
        }

        public void SetUSerDefinitionsToDefault()
        {
            
        }
        /// <summary>
        /// Returns the layout's banks in dictionary enumeration order. SetUserDefinedMappings pairs
        /// chunk i with the i-th bank in this order. It needs the layout to exist.
        /// </summary>
        public List<Bank> GetBanksAllowed()
        {
            return _dictListOfTypeBlocksPerBank.Keys.ToList();
        }

        /// <summary>
        /// Returns one entry for each bank where the column sits on that row, so a column can match
        /// several entries, or none. Each call returns a new list.
        /// </summary>
        public virtual List<(int colID, ButtonCS btn, Bank bank)> GetButtonCSbyColumnIndex(IButtonMappings.FlexCSRowType rowtype, int ColIndex, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None )
        {
            if(_listOfDskBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.dskrow)
                return _listOfDskBtnsPerBank.Where( colBtn => colBtn.colID == ColIndex).ToList();

            if(_listOfPrgBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prgrow)
                return _listOfPrgBtnsPerBank.Where( colBtn => colBtn.colID == ColIndex).ToList();

            if(_listOfPrvBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prvrow)
                return _listOfPrvBtnsPerBank.Where( colBtn => colBtn.colID == ColIndex).ToList();

            // Reached for a row type that has no list, giving an empty result rather than null.
            return new List<(int colID, ButtonCS buttonCS, Bank TheBank)>();
        }

        /// <summary>
        /// Returns a copy of the row's list, so callers can reorder or trim it without changing the
        /// stored mappings. The ButtonCS objects inside are the same instances.
        /// </summary>
        public virtual List<(int colID, ButtonCS btn, Bank bank)> GetButtonCSbyRowType( IButtonMappings.FlexCSRowType rowtype, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            if (_listOfDskBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.dskrow)
                return _listOfDskBtnsPerBank.ToList();

            if (_listOfPrgBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prgrow)
                return _listOfPrgBtnsPerBank.ToList();

            if (_listOfPrvBtnsPerBank != null && rowtype == IButtonMappings.FlexCSRowType.prvrow)
                return _listOfPrvBtnsPerBank.ToList();

            return new List<(int colID, ButtonCS buttonCS, Bank TheBank)>();
        }
    }
}
