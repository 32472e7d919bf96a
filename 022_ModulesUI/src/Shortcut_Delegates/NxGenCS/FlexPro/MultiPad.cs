/*
 * Runs the menu pad of one stripe row. The menu is a tree of MenuButtonNode screens built in
 * SetupMenuSystem. Each node's children map by position onto five multi-purpose buttons, with
 * Home, Macro, Mem and Comp as roots, and PgUp/PgDn go back, scroll or cycle a selection. Presses
 * go through SetupCurrentDisplay or SetCurrentMode, which move the shared CurrentNode and
 * CurrentMode; PrepareMultipadDisplay then picks one of six LCD layouts and sends it. NumPad input
 * is checked against the current node's NumPadRange and becomes shortcuts named from ActiveStripe.
 * Call the constructor first, then Init once, then PostInit.
 */
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Framework.UI;
using Components.UI.Config;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDual;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    /// <summary>
    /// Holds one pad's menu tree, navigation state and LCD layouts. Event handlers from the NumPad,
    /// the surface and the stripe row all read and move the same CurrentNode, CurrentMode and
    /// ActiveStripe, so each screen helper reads them afresh instead of taking them as arguments.
    /// </summary>
    public class MultiPad
    {
        #region Enums
        /// <summary>
        /// Modes name both screens and the buttons that open them. OPTN, RATE, SAVE, CLR, SET, LOW,
        /// MED, HIGH, CALL and others appear at more than one place in the tree, so the code
        /// usually pairs CurrentMode with CurrentNode.ParentFixedMode, or with a grandparent's
        /// mode, to know which screen it is on.
        /// </summary>
        public enum MultiPadMode
        {
            /// <summary>
            /// None is the "no mode" value. FindMenuBtnNodeFromAdam replaces it with CurrentMode,
            /// ProcessDefaultSubMenu reads a DefaultSubMenu of None as "no default", and
            /// SetMultiPurposeBtnAsTglBtn receives it when every toggle is being cleared.
            /// </summary>
            None = 0,
            Master,
            Home,
            EFCT,
            CFG,
            PRVZ,
            PTZ,
            INPT,
            PLYR,
            MIX,
            INST,
            DEFR,
            BKGD,
            KEY1,
            KEY2,
            KEY3,
            KEY4,
            SLCT,
            RATE,
            OPTN,
            DISP,
            BTN,
            UTIL,
            LOW,
            MED,
            HIGH,
            TRGT,
            RSET,
            RBT,
            LOCK,
            BTTN,
            ALL,
            INFO,
            ToPV,
            FrPV,
            FPVW,
            FJOY,
            LOAD,
            SAVE,
            PTZ_PREV_RATE,
            SLOW,
            FAST,
            SET,
            REV,
            PPNG,
            wBKG,
            Macro,
            Mem,
            Comp,
            CALL,
            CLR,
            CONT,
            ZPRI,
            MPAD,
            XFER
        }

        /// <summary>
        /// Targets the MPAD option can bind the pad to. STRIPE follows the stripe row's own mode,
        /// MAIN and PREVIZ are fixed, and ME1-ME8 are matched by name from the ME column short
        /// names in the constructor, so a short name must reduce to one of these member names.
        /// </summary>
        public enum MultiPadStripe
        {
            STRIPE, MAIN,
            ME1, ME2, ME3, ME4, ME5, ME6, ME7, ME8,
            PREVIZ
        }
        #endregion Enums


        //FlexCS
        private IFlexCS _flexcs;
        /// <summary>
        /// Set on the first Init call; later calls return at once without rebinding buttons or
        /// rebuilding the LCD layouts and menus.
        /// </summary>
        private bool Inited; //Has Init executed
        /// <summary>
        /// Signed z-index for the key on the ZPRI screen. PrepareZPriority reads it from the DSK
        /// model, buttons 4 and 5 flip its sign, typed digits replace its size, and
        /// NumPad_ReturnPressed sends it.
        /// </summary>
        private int _zPriority = default; //Holds ZPriority Value
        /// <summary>
        /// The stripe row that owns this pad; it supplies the row type used to fetch surface
        /// buttons, the switcher models behind ActiveStripe, and the StripeModeChanged event.
        /// </summary>
        private StripeRow _stripeRow;
        /// <summary>
        /// Created in the constructor with a back reference to this pad. Its NumpadChanged and
        /// ReturnPressed events feed the two NumPad handlers, and root presses and PgUp/PgDn clear
        /// it so digits do not carry over to the next screen.
        /// </summary>
        private NumPad _numPad;
        /// <summary>
        /// True while the surface is in button-lock mode. Both _flexcs_SurfaceModeChanged and
        /// PostMultiPurposeBtnHandler set it before acting, and each checks it first, so whichever
        /// path runs second does not enter lock mode again.
        /// </summary>
        private bool _isInLockBtnMode;
        /// <summary>
        /// Each pad keeps its own flag, so the surface-mode event sets and clears it on every
        /// stripe row's pad and each one redraws its own screen.
        /// </summary>
        private bool _isInLockAllMode;
        /// <summary>
        /// Root node with mode Master and no parent. Its children, added in this order, are Home,
        /// Macro, Mem and Comp; FindMenuBtnNodeFromAdam searches from here, and every multi-purpose
        /// press deselects the whole tree starting here.
        /// </summary>
        private MenuButtonNode _menuSystemAdam;
        /// <summary>
        /// Home screen node, and also the value every Find...MenuBtnNode helper returns when
        /// nothing matches, so those helpers never return null.
        /// </summary>
        private MenuButtonNode _menuSystemHome;
        /// <summary>
        /// Macro root: a numeric-entry screen with a single CONT child bound to button 5.
        /// </summary>
        private MenuButtonNode _menuSystemMacro;
        /// <summary>
        /// Mem and Comp roots each hold passthrough CALL, SAVE and CLR children that lead to memory
        /// or composition-bin operations.
        /// </summary>
        private MenuButtonNode _menuSystemMem;
        private MenuButtonNode _menuSystemComp;
        private SpottedLCDDisplay _lcdMultiPad;
        /// <summary>
        /// Buttons 1-5 in order. A child's index in its parent's MenuButtonNodes is the index of
        /// the button it is bound to, so AddToMenu can build at most five children per node.
        /// </summary>
        private List<ButtonCS> _listOfMultiPurpBtns;
        private SpottedLCDDisplay _lcdMultiPad2ndDisplay;
        private SpottedLCDDisplay _lcdMultiPad3rdDisplay;
        private SpottedLCDDisplay _lcdMultiPadMacroSpecial;
        private SpottedLCDDisplay _lcdMultiPadZPrioritySpecial;
        private SpottedLCDDisplay _lcdMultiPadLockAll;
        /// <summary>
        /// Re-entry guard. ProcessDefaultSubMenu calls SetupCurrentDisplay, which would call
        /// ProcessDefaultSubMenu again; while this is true, SetupCurrentDisplay and SetCurrentMode
        /// skip that step.
        /// </summary>
        private bool _insideProcessDefaultSubMenu = false;
        /// <summary>
        /// Keeps SetupMenuButtons from attaching a second set of handlers, which would run the work
        /// of every press twice.
        /// </summary>
        private bool _alreadySetupMenuButtons = false;
        /// <summary>
        /// Maps each line-2 block of _lcdMultiPad3rdDisplay to the index of the child whose label
        /// it shows; null marks a one-column marker block. It is built in Init, so
        /// PrepareMultipadDisplay depends on Init having run.
        /// </summary>
        private Dictionary<int, int?> _listOfIndicatorCharPositions;
        /// <summary>
        /// Committed MPAD target: a node of _mpStripeLinkedList that is also used as a key of
        /// MPStripeToDisplayMapping.
        /// </summary>
        private LinkedListNode<MultiPadStripe> _currentMPStripe = default;
        /// <summary>
        /// Candidate target while PgUp/PgDn browse on the MPAD screen; only an empty Enter copies
        /// it into CurrentMPStripe.
        /// </summary>
        private LinkedListNode<MultiPadStripe> _tempMPStripe = default;
        /// <summary>
        /// Backing store for ActiveStripe: the stripe enum that prefixes shortcut names and the
        /// switcher model read for DSK state.
        /// </summary>
        private (Stripe stripe, SwitcherViewModel switcherModel) _currentStripe;

        //ButtonCS
        public ButtonCS MultiPurposeBtn1 { get; private set; }
        public ButtonCS MultiPurposeBtn2 { get; private set; }
        public ButtonCS MultiPurposeBtn3 { get; private set; }
        public ButtonCS MultiPurposeBtn4 { get; private set; }
        public ButtonCS MultiPurposeBtn5 { get; private set; }
        /// <summary>
        /// MacroBtn, MemBtn, CompBtn and HomeBtn are compared by reference in SetupCurrentDisplay
        /// to jump straight to their root screens.
        /// </summary>
        public ButtonCS MacroBtn { get; private set; }
        public ButtonCS MemBtn { get; private set; }
        public ButtonCS CompBtn { get; private set; }
        public ButtonCS HomeBtn { get; private set; }
        /// <summary>
        /// PgUp and PgDn get their own handlers in SetupMenuButtons instead of the shared
        /// multi-purpose action.
        /// </summary>
        public ButtonCS PgUp { get; private set; }
        public ButtonCS PgDn { get; private set; }
        /// <summary>
        /// Node whose children the multi-purpose buttons currently stand for. The class keeps it in
        /// step with CurrentMode; setting one without the other leaves the screen logic reading
        /// mismatched state.
        /// </summary>
        public MenuButtonNode CurrentNode { get; set; }
        /// <summary>
        /// Column acted on by the FPVW preset and rate entries; while it is null, those entries
        /// send nothing.
        /// </summary>
        public Components.UI.Switcher.Column PreviewCol { get; set; }
        public bool IsInLockBtnMode
        {
            get { return _isInLockBtnMode; }
        }
        public bool IsInLockAllMode
        {
            get { return _isInLockAllMode; }
        }
        /// <summary>
        /// Starts at Home. Screen logic tests it together with CurrentNode.ParentFixedMode because
        /// the same mode occurs at several places in the tree.
        /// </summary>
        public MultiPadMode CurrentMode { get; set; } = MultiPadMode.Home;
        /// <summary>
        /// Position in ListOfEffect on the SLCT screen. -1 means nothing has been scrolled to yet,
        /// so an empty Enter sends nothing; it is reset to -1 each time SLCT is entered.
        /// </summary>
        private int BK1K2K3K4EffectIndex = -1;
        /// <summary>
        /// Effect names for the SLCT screen, rebuilt by SetupEffectSLCT on every PgUp/PgDn press
        /// from the active stripe's saved DSK state.
        /// </summary>
        private List<string> ListOfEffect = new List<string>();
        /// <summary>
        /// Order of MPAD targets for PgUp/PgDn: STRIPE, MAIN, the ME columns, then PREVIZ when the
        /// surface has one.
        /// </summary>
        private LinkedList<MultiPadStripe> _mpStripeLinkedList;
        /// <summary>
        /// Display text for each target. The linked-list nodes themselves are the keys, so a lookup
        /// needs the exact node instance, not just the enum value.
        /// </summary>
        private Dictionary<LinkedListNode<MultiPadStripe>, string> MPStripeToDisplayMapping;
        /// <summary>
        /// Setting a different node also rebinds ActiveStripe to that target's switcher model;
        /// setting the same node again changes nothing.
        /// </summary>
        public LinkedListNode<MultiPadStripe> CurrentMPStripe
        {
            get { return _currentMPStripe; }
            set
            {
                if(_currentMPStripe != value)
                {
                    _currentMPStripe = value;
                    // Each ME target binds to the model of the same-numbered Stripe (ME1 to M1 and
                    // so on); MAIN binds to MAIN and PREVIZ to PVW.
                    if(_currentMPStripe.Value == MultiPadStripe.MAIN)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.MAIN);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.PREVIZ)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.PVW);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.STRIPE)
                    {
                        // STRIPE binds to the row's first active switcher model, and
                        // StripeModeChanged keeps it following the row's mode afterwards. First()
                        // throws if the row reports no active model.
                        ActiveStripe = _stripeRow.GetActiveSwitcherModel().First();
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME1)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M1);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME2)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M2);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME3)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M3);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME4)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M4);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME5)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M5);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME6)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M6);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME7)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M7);
                    }
                    else if (_currentMPStripe.Value == MultiPadStripe.ME8)
                    {
                        ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M8);
                    }
                }
            }
        }
        /// <summary>
        /// Plain setter: browsing with PgUp/PgDn only changes this and the MPAD prompt, never
        /// ActiveStripe.
        /// </summary>
        public LinkedListNode<MultiPadStripe> TempMPStripe
        {
            get { return _tempMPStripe; }
            set
            {
                if (_tempMPStripe != value)
                {
                    _tempMPStripe = value;
                }
            }
        }
        /// <summary>
        /// Stripe and switcher model that shortcuts and DSK reads act on. The setter stores the new
        /// pair only when the stripe or the model differs from the stored one.
        /// </summary>
        public (Stripe stripe, SwitcherViewModel switcherModel) ActiveStripe
        {
            get
            {
                return _currentStripe;
            }
            set
            {
                var (_stripe, _switcherModel) = _currentStripe;
                var (stripe, switcherModel) = value;

                if (_stripe != stripe || _switcherModel != switcherModel)
                {
                    _currentStripe = value;
                }
            }
        }
        #region Constructor
        /// <summary>
        /// Builds the MPAD target list and subscribes to NumPad, surface-mode and stripe-mode
        /// events. The handlers draw on LCD layouts that exist only after Init.
        /// </summary>
        public MultiPad(IFlexCS iFlexCS, StripeRow stripeRow)
        {
            _flexcs = iFlexCS;
            _stripeRow = stripeRow;
            _numPad = new NumPad(iFlexCS, stripeRow, this);
            // Enter on the numpad goes to NumPad_ReturnPressed; every change of the typed value
            // goes to NumPad_NumpadChanged.
            _numPad.ReturnPressed += new EventHandler(NumPad_ReturnPressed);
            _numPad.NumpadChanged += new EventHandler(NumPad_NumpadChanged);
            // Surface lock changes arrive here and are mirrored in the two lock flags.
            _flexcs.SurfaceModeChanged += _flexcs_SurfaceModeChanged;
            _stripeRow.StripeModeChanged += new EventHandler(_stripeRow_StripeModeChanged);

            // Each key is a new LinkedListNode that is then inserted into _mpStripeLinkedList
            // itself, so the same instance is both a list node and a dictionary key.
            MPStripeToDisplayMapping = new Dictionary<LinkedListNode<MultiPadStripe>, string>
            {
                {new LinkedListNode<MultiPadStripe>(MultiPadStripe.STRIPE), "STRIPE"},
                {new LinkedListNode<MultiPadStripe>(MultiPadStripe.MAIN), "MAIN"}
            };
            _mpStripeLinkedList = new LinkedList<MultiPadStripe>();
            // STRIPE goes first and MAIN right after it.
            _mpStripeLinkedList.AddFirst(MPStripeToDisplayMapping.First().Key);
            _mpStripeLinkedList.AddAfter(MPStripeToDisplayMapping.First().Key, MPStripeToDisplayMapping.Last().Key);

            // Both start at STRIPE. The CurrentMPStripe setter runs here and binds ActiveStripe to
            // the row's first active model, so the stripe row must already have one.
            CurrentMPStripe = TempMPStripe = MPStripeToDisplayMapping.First().Key;
            foreach (var column in ColumnList.GetColumnList().GetColumnByType(ColumnType.ME))
            {
                // The ME column's short name, with filename-invalid characters and whitespace
                // removed, is parsed as a MultiPadStripe member such as ME1; the untouched short
                // name is kept as the display text.
                LinkedListNode<MultiPadStripe> klink = new LinkedListNode<MultiPadStripe>(ControlsHelper.ToEnum<MultiPadStripe>(ControlsHelper.TrimAllWhitespace(ControlsHelper.RemoveInvalidFilenameCharacters(column.DefShrtName), "")));
                // With entries only ever added, Last() gives the target added just before, so the
                // ME columns are chained in the order GetColumnByType yields them.
                _mpStripeLinkedList.AddAfter(MPStripeToDisplayMapping.Last().Key, klink);
                MPStripeToDisplayMapping.Add(klink, column.DefShrtName);
            }

            // PREVIZ is appended after the ME columns only when the surface reports HasPreviz.
            if (_flexcs.HasPreviz)
            {
                LinkedListNode<MultiPadStripe> plink = new LinkedListNode<MultiPadStripe>(MultiPadStripe.PREVIZ);
                _mpStripeLinkedList.AddAfter(MPStripeToDisplayMapping.Last().Key, plink);
                MPStripeToDisplayMapping.Add(plink, "PREVIZ");
            }
        }

        /// <summary>
        /// Follows the stripe row's mode only while the pad is bound to STRIPE; fixed targets
        /// ignore it. Nothing happens until every switcher preset has been loaded.
        /// </summary>
        private void _stripeRow_StripeModeChanged(object sender, EventArgs e)
        {
            if (!Switcher.bLoadedAllSwitcherPreset) return;

            // A stripe mode with no branch below keeps the previous ActiveStripe but still sends
            // the pad back to Home.
            if (CurrentMPStripe.Value == MultiPadStripe.STRIPE)
            {
                if (_stripeRow.StripeMode == Stripe.MAIN)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.MAIN);
                }
                else if (_stripeRow.StripeMode == Stripe.M1)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M1);
                }
                else if (_stripeRow.StripeMode == Stripe.M2)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M2);
                }
                else if (_stripeRow.StripeMode == Stripe.M3)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M3);
                }
                else if (_stripeRow.StripeMode == Stripe.M4)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M4);
                }
                else if (_stripeRow.StripeMode == Stripe.M5)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M5);
                }
                else if (_stripeRow.StripeMode == Stripe.M6)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M6);
                }
                else if (_stripeRow.StripeMode == Stripe.M7)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M7);
                }
                else if (_stripeRow.StripeMode == Stripe.M8)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.M8);
                }
                else if (_stripeRow.StripeMode == Stripe.PVW)
                {
                    ActiveStripe = _stripeRow.GetStripeSwitcherModel(Stripe.PVW);
                }

                // Returning to Home redraws the screen with the new stripe name and leaves any
                // menu of the old stripe.
                SetCurrentMode(MultiPadMode.Home);
            }
        }

        /// <summary>
        /// Mirrors the surface's lock mode into this pad. Each change enters or leaves lock at most
        /// once: the flag checks skip the work when the flag already has the new value, as it does
        /// after PostMultiPurposeBtnHandler sets it before calling SetLayoutMode.
        /// </summary>
        private void _flexcs_SurfaceModeChanged(object sender, EventArgs e)
        {
            if (_flexcs.SurfaceMode == SurfaceModes.Default)
            {
                // Button lock is checked before lock-all, so if both flags were set only button
                // lock is cleared on this pass.
                if (IsInLockBtnMode)
                {
                    _isInLockBtnMode = false;
                    // Resets the numpad, CurrentNode and toggle state and draws the Home menu.
                    SetupCurrentDisplay(HomeBtn);
                }
                else if (IsInLockAllMode)
                {
                    _isInLockAllMode = false;
                    SetupCurrentDisplay(HomeBtn);
                }
            }
            else if (_flexcs.SurfaceMode == SurfaceModes.LockBtns)
            {
                if (!IsInLockBtnMode)
                {
                    _isInLockBtnMode = true;
                    // SetCurrentMode finds the BTTN node under Home->OPTN->LOCK, so its parent is
                    // LOCK and PostMultiPurposeBtnHandler's unlock checks apply to later presses.
                    SetCurrentMode(MultiPadMode.BTTN);
                }
            }
            else if (_flexcs.SurfaceMode == SurfaceModes.LockAll)
            {
                if (!IsInLockAllMode)
                {
                    _isInLockAllMode = true;
                    // The ALL node found here draws the lock-all layout.
                    SetCurrentMode(MultiPadMode.ALL);
                }
            }
        }

        #endregion Constructor
        #region Destructor

        /// <summary>
        /// Finalizer: blanks the three main layouts on the surface when the pad is collected;
        /// ClearOutAllLcds allows for an Init that never ran.
        /// </summary>
        ~MultiPad()
        {
            ClearOutAllLcds();
        }
        #endregion Destructor
        #region Initiate
        /// <summary>
        /// Binds the surface buttons, fetches this row's numpad keys by name, builds the six LCD
        /// layouts and builds the menu tree, all on the first call only.
        /// </summary>
        public void Init(ButtonCS m1, ButtonCS m2, ButtonCS m3, ButtonCS m4, ButtonCS m5, ButtonCS mac, ButtonCS mem, ButtonCS comp, ButtonCS home, ButtonCS pgu, ButtonCS pgn)
        {
            if (!Inited)
            {
                Inited = true;
                MultiPurposeBtn1 = m1;
                MultiPurposeBtn2 = m2;
                MultiPurposeBtn3 = m3;
                MultiPurposeBtn4 = m4;
                MultiPurposeBtn5 = m5;
                MacroBtn = mac;
                MemBtn = mem;
                CompBtn = comp;
                HomeBtn = home;
                PgUp = pgu;
                PgDn = pgn;
                // The row type is used both to fetch the numpad keys and, in SetupMenuSystem, to
                // look up the home, macro, mem and comp keys.
                StripeRow.StripeRowType stripeRow = _stripeRow.StripeRowNum;
                // Numpad keys are looked up by name for this row: num1-num9, num0, period and
                // return, in the order NumPad.Init takes them.
                _numPad.Init(_flexcs.SurfaceCntrlLoader.GetBtnCS("num1", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("num2", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("num3", stripeRow),
                _flexcs.SurfaceCntrlLoader.GetBtnCS("num4", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("num5", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("num6", stripeRow),
                _flexcs.SurfaceCntrlLoader.GetBtnCS("num7", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("num8", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("num9", stripeRow),
                _flexcs.SurfaceCntrlLoader.GetBtnCS("num0", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("period", stripeRow), _flexcs.SurfaceCntrlLoader.GetBtnCS("return", stripeRow));

                // Even keys 0-8 are the label blocks of children 0-4; odd keys are the marker gaps
                // between them.
                _listOfIndicatorCharPositions = new()
                {
                    {0,0 },
                    {1,null },
                    {2,1 },
                    {3,null},
                    {4,2 },
                    {5,null },
                    {6,3 },
                    {7,null},
                    {8,4 }
                };

                // Bottom and other rows use identical block layouts; only the first
                // SpottedLCDDisplay constructor argument differs, 8 against 7.
                if (stripeRow == StripeRow.StripeRowType.Bottom)
                {
                    _lcdMultiPad = new SpottedLCDDisplay(8, 2, 24);
                    _lcdMultiPad.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPad.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 3), (5, 8), (10, 13), (15, 18), (20, 23) });

                    _lcdMultiPad2ndDisplay = new SpottedLCDDisplay(8, 2, 24);
                    _lcdMultiPad2ndDisplay.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPad2ndDisplay.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 23) });

                    _lcdMultiPad3rdDisplay = new SpottedLCDDisplay(8, 2, 24);
                    _lcdMultiPad3rdDisplay.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    // The same five label blocks, with the four single columns between them made
                    // into separate blocks so a marker can be written without touching a label.
                    _lcdMultiPad3rdDisplay.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 3), (4, 4), (5, 8), (9, 9), (10, 13), (14, 14), (15, 18), (19, 19), (20, 23) });

                    _lcdMultiPadMacroSpecial = new SpottedLCDDisplay(8, 2, 24);
                    _lcdMultiPadMacroSpecial.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPadMacroSpecial.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 17), (19, 23) });

                    _lcdMultiPadZPrioritySpecial = new SpottedLCDDisplay(8, 2, 24);
                    _lcdMultiPadZPrioritySpecial.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPadZPrioritySpecial.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 14), (16, 23) });

                    _lcdMultiPadLockAll = new SpottedLCDDisplay(8, 2, 24);
                    _lcdMultiPadLockAll.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 23) });
                    _lcdMultiPadLockAll.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 3), (5, 8), (10, 13), (15, 18), (20, 23) });
                }
                else
                {
                    _lcdMultiPad = new SpottedLCDDisplay(7, 2, 24);
                    _lcdMultiPad.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPad.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 3), (5, 8), (10, 13), (15, 18), (20, 23) });

                    _lcdMultiPad2ndDisplay = new SpottedLCDDisplay(7, 2, 24);
                    _lcdMultiPad2ndDisplay.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPad2ndDisplay.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 23) });

                    _lcdMultiPad3rdDisplay = new SpottedLCDDisplay(7, 2, 24);
                    _lcdMultiPad3rdDisplay.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPad3rdDisplay.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 3), (4, 4), (5, 8), (9, 9), (10, 13), (14, 14), (15, 18), (19, 19), (20, 23) });

                    _lcdMultiPadMacroSpecial = new SpottedLCDDisplay(7, 2, 24);
                    _lcdMultiPadMacroSpecial.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPadMacroSpecial.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 17), (19, 23) });

                    _lcdMultiPadZPrioritySpecial = new SpottedLCDDisplay(7, 2, 24);
                    _lcdMultiPadZPrioritySpecial.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 6), (8, 23) });
                    _lcdMultiPadZPrioritySpecial.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 14), (16, 23) });

                    _lcdMultiPadLockAll = new SpottedLCDDisplay(7, 2, 24);
                    _lcdMultiPadLockAll.SetWordBlockIndexSectionsPerLine(1, new[] { (0, 23) });
                    _lcdMultiPadLockAll.SetWordBlockIndexSectionsPerLine(2, new[] { (0, 3), (5, 8), (10, 13), (15, 18), (20, 23) });
                }

                // Must exist before SetupMenuSystem, which binds children to these buttons by
                // index.
                _listOfMultiPurpBtns = new() { MultiPurposeBtn1, MultiPurposeBtn2, MultiPurposeBtn3, MultiPurposeBtn4, MultiPurposeBtn5 };
                SetupMenuButtons();
                // Also sets CurrentNode to the Home node.
                SetupMenuSystem();

            }
        }

        #endregion Initiate
        #region Post Initiate
        /// <summary>
        /// Must follow Init, since HomeBtn is null before it. Lights Home, draws the Home menu and
        /// refreshes the pad colours.
        /// </summary>
        public void PostInit()
        {
            // Home is lit before the first draw so the surface shows which root is active.
            HomeBtn.IsToggled = true;
            SetupCurrentDisplay(HomeBtn);
            _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
        }
        #endregion  Post Initiate

        #region Setup Menu Buttons and System
        /// <summary>
        /// Attaches press handlers once. The multi-purpose buttons and the Macro, Mem, Comp and
        /// Home keys share btnDefaultAction; PgUp and PgDn have their own logic.
        /// </summary>
        private void SetupMenuButtons()
        {
            if (!_alreadySetupMenuButtons)
            {
                // Shared handler. It refreshes the pad colours except on the lock screens and
                // except for button 3 on the OPTN screen. On a press, not a release, it deselects
                // the whole tree, lets PreMultiPurposeBtnHandler act on the screen still showing,
                // navigates, then lets PostMultiPurposeBtnHandler act on the screen just entered.
                Action<ButtonCS> btnDefaultAction = (ButtonCS btn) =>
                {
                    if (CurrentMode != MultiPadMode.BTTN && CurrentMode != MultiPadMode.ALL)
                    {
                        if (!(CurrentMode == MultiPadMode.OPTN && btn.Name.FastEquals("multipurpose3")))
                            _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
                    }

                    if (btn.IsBtnPressed)
                    {
                        // Clears any PgDn selection across the tree. The visited set is needed
                        // because the Mem and Comp subtrees contain loops.
                        DeSelectAllNodes(_menuSystemAdam, new HashSet<MenuButtonNode> { }, true);
                        // Runs before navigation, so CurrentMode is still the screen the button
                        // was pressed on; on a RATE screen, for example, button 1 becomes the
                        // slow-rate shortcut.
                        PreMultiPurposeBtnHandler(null, new EventArgs<ButtonCS>(btn));
                        SetupCurrentDisplay(btn);
                        // Runs after navigation, so CurrentMode is the screen just entered; on
                        // DISP, for example, it lights the button that matches the stored
                        // backlight.
                        PostMultiPurposeBtnHandler(null, new EventArgs<ButtonCS>(btn));
                    }
                };

                // Button 1 is ignored while Shift is held; the other buttons have no such check.
                MultiPurposeBtn1.ButtonPressedChanged += (s, e) =>
                {
                    if (!_flexcs.IsShiftPressed)
                        btnDefaultAction(e.ItemChanged);
                };
                MultiPurposeBtn2.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                MultiPurposeBtn3.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                MultiPurposeBtn4.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                MultiPurposeBtn5.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                MacroBtn.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                MemBtn.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                CompBtn.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                HomeBtn.ButtonPressedChanged += (s, e) =>
                {
                    btnDefaultAction(e.ItemChanged);
                };
                // PgUp. Colours refresh on press and release; the action runs only on a press
                // whose sender is an IFlexCS. It scrolls back on SLCT and MPAD, steps XFER
                // forward, and otherwise goes up one level.
                PgUp.ButtonPressedChanged += (s, e) =>
                {
                    _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
                    if (e.ItemChanged.IsBtnPressed && s is IFlexCS)
                    {
                        // Typed digits are dropped on every PgUp so they cannot apply to the next
                        // screen.
                        _numPad.Clear();

                        // The effect list only exists for SLCT under BKGD or KEY1-KEY4; it is
                        // rebuilt first so it reflects the current stripe.
                        if (CurrentMode == MultiPadMode.SLCT && (CurrentNode.ParentFixedMode == MultiPadMode.BKGD || CurrentNode.ParentFixedMode == MultiPadMode.KEY1 || CurrentNode.ParentFixedMode == MultiPadMode.KEY2 || CurrentNode.ParentFixedMode == MultiPadMode.KEY3 || CurrentNode.ParentFixedMode == MultiPadMode.KEY4))
                        {
                            SetupEffectSLCT();

                            if (ListOfEffect.Count > 0)
                            {
                                // Backward scroll: -1 starts at 0, and 0 wraps to the last entry.
                                // With 4 effects the index goes -1, 0, 3, 2, 1, 0, 3.
                                if (BK1K2K3K4EffectIndex == -1)
                                {
                                    BK1K2K3K4EffectIndex = 0;
                                }
                                else if (BK1K2K3K4EffectIndex - 1 < 0)
                                {
                                    BK1K2K3K4EffectIndex = ListOfEffect.Count - 1;
                                }
                                else
                                {
                                    BK1K2K3K4EffectIndex--;
                                }
                                Trace.WriteLine(BK1K2K3K4EffectIndex, "BK1K2K3K4EffectIndex");
                                // Shows the effect name only; an empty Enter later sends it.
                                SendEffectSLCTtoDisplay(ListOfEffect.ElementAt(BK1K2K3K4EffectIndex));
                            }
                        }
                        else if (CurrentMode == MultiPadMode.MPAD)
                        {
                            // Moves only the MPAD candidate; ActiveStripe stays put until an empty
                            // Enter commits it.
                            TempMPStripe = CircularLinkedList.PreviousOrLast(TempMPStripe);
                            PrepareMPADDisplay();

                        }else if (CurrentMode == MultiPadMode.XFER)
                        {
                            // XFER exists only on a FlexDual surface; other surfaces ignore PgUp
                            // here.
                            if (_flexcs as FlexDual is FlexDual flexdual)
                            {
                                // PgUp steps forward through SectorSizeList with wrap: with three
                                // sizes the index goes 0, 1, 2, 0. A size missing from the list
                                // gives IndexOf -1, so the first entry is chosen.
                                int indexOfcurSecSize = flexdual.TheMediaHandler.SectorSizeList.IndexOf(flexdual.TheMediaHandler.SectorSize);
                                if ((indexOfcurSecSize + 1) == flexdual.TheMediaHandler.SectorSizeList.Count)
                                {
                                    indexOfcurSecSize = 0;
                                }
                                else
                                {
                                    indexOfcurSecSize++;
                                }
                                // The size at the new index is written straight to the media
                                // handler, with no confirm step.
                                int nextSecSize = flexdual.TheMediaHandler.SectorSizeList.ElementAt(indexOfcurSecSize);

                                flexdual.TheMediaHandler.SectorSize = nextSecSize;

                                //***LCD DISPLAY***//
                                PrepareXFERDisplay();
                            }
                        }
                        else
                        {
                            // Going up a level also drops any selection cursor.
                            DeSelectAllNodes(_menuSystemAdam, new HashSet<MenuButtonNode> { }, true);
                            // A top-level node (Home, Macro, Mem or Comp) has the Master root as
                            // parent, so PgUp from it returns to Home.
                            if (CurrentNode.ParentFixedMode == MultiPadMode.Master)
                            {
                                SetupCurrentDisplay(_menuSystemHome.TheMenuBtn);
                            }
                            else
                            {
                                // Otherwise the pad moves to the parent directly, without
                                // SetupCurrentDisplay: no default submenu is applied, and
                                // ClearMultiPurposeBtns takes the toggle role from the buttons.
                                MenuButtonNode? backToParent = CurrentNode.ParentFixedNode;
                                if (backToParent != null)
                                {
                                    CurrentMode = backToParent.ButtonFixedMode;
                                    CurrentNode = backToParent;
                                    PrepareMultipadDisplay();
                                    ClearMultiPurposeBtns();
                                }
                            }
                        }
                    }
                };
                // PgDn mirrors PgUp: forward scroll on SLCT and MPAD, a backward step on XFER, and
                // otherwise a selection cursor moving through the current node's children.
                PgDn.ButtonPressedChanged += (s, e) =>
                {
                    _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
                    if (e.ItemChanged.IsBtnPressed && s is IFlexCS)
                    {
                        _numPad.Clear();

                        if (CurrentMode == MultiPadMode.SLCT && (CurrentNode.ParentFixedMode == MultiPadMode.BKGD || CurrentNode.ParentFixedMode == MultiPadMode.KEY1 || CurrentNode.ParentFixedMode == MultiPadMode.KEY2 || CurrentNode.ParentFixedMode == MultiPadMode.KEY3 || CurrentNode.ParentFixedMode == MultiPadMode.KEY4))
                        {
                            SetupEffectSLCT();

                            if (ListOfEffect.Count > 0)
                            {
                                // Forward scroll: -1 starts at 0, and the last entry wraps to 0.
                                // With 4 effects the index goes -1, 0, 1, 2, 3, 0.
                                if (BK1K2K3K4EffectIndex == -1)
                                {
                                    BK1K2K3K4EffectIndex = 0;
                                }
                                else if (BK1K2K3K4EffectIndex + 1 >= ListOfEffect.Count)
                                {
                                    BK1K2K3K4EffectIndex = 0;
                                }
                                else
                                {
                                    BK1K2K3K4EffectIndex++;
                                }
                                Trace.WriteLine(BK1K2K3K4EffectIndex, "BK1K2K3K4EffectIndex");
                                SendEffectSLCTtoDisplay(ListOfEffect.ElementAt(BK1K2K3K4EffectIndex));
                            }
                        }
                        else if(CurrentMode == MultiPadMode.MPAD)
                        {
                            TempMPStripe = CircularLinkedList.NextOrFirst(TempMPStripe);
                            PrepareMPADDisplay();
                        }
                        else if (CurrentMode == MultiPadMode.XFER)
                        {
                            if (_flexcs as FlexDual is FlexDual flexdual)
                            {
                                // PgDn steps backward with wrap: with three sizes the index goes
                                // 2, 1, 0, 2.
                                int indexOfcurSecSize = flexdual.TheMediaHandler.SectorSizeList.IndexOf(flexdual.TheMediaHandler.SectorSize);
                                if ((indexOfcurSecSize - 1) < 0)
                                {
                                    indexOfcurSecSize = flexdual.TheMediaHandler.SectorSizeList.Count - 1;
                                }
                                else
                                {
                                    indexOfcurSecSize--;
                                }
                                int nextSecSize = flexdual.TheMediaHandler.SectorSizeList.ElementAt(indexOfcurSecSize);

                                flexdual.TheMediaHandler.SectorSize = nextSecSize;

                                //***LCD DISPLAY***//
                                PrepareXFERDisplay();
                            }
                        }
                        else
                        {
                            // Cycles the selection. The first selected child is cleared and the
                            // next one selected; from the last child nothing follows, so the first
                            // is chosen. With four children and child 1 selected, child 2 becomes
                            // selected; with child 3 selected, child 0 does.
                            if (CurrentNode.MenuButtonNodes != null)
                            {
                                if (CurrentNode.MenuButtonNodes.Any(node => node.IsSelected))
                                {
                                    var pendingIsSelected = false;
                                    var runningIsSelected = CurrentNode.MenuButtonNodes.First(node => node.IsSelected);
                                    // Walks the children in order; after the selected one is
                                    // cleared, the next child is selected and the loop stops.
                                    foreach (var item in CurrentNode.MenuButtonNodes.Select((x, i) => new { Node = x, Index = i }))
                                    {
                                        if (item.Node == runningIsSelected)
                                        {
                                            //Deselect
                                            item.Node.IsSelected = false;
                                            pendingIsSelected = true;
                                        }
                                        else
                                        {
                                            if (pendingIsSelected)
                                            {
                                                //Select
                                                item.Node.IsSelected = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!CurrentNode.MenuButtonNodes.Any(node => node.IsSelected))
                                    {
                                        //Select First
                                        CurrentNode.MenuButtonNodes.First().IsSelected = true;
                                    }
                                }
                                else
                                {
                                    // With no child selected yet, the first PgDn selects child 0.
                                    CurrentNode.MenuButtonNodes.First().IsSelected = true;
                                }
                                // Once a child is selected, PrepareMultipadDisplay switches to the
                                // marker layout.
                                PrepareMultipadDisplay();
                            }
                        }
                    }
                };
                _alreadySetupMenuButtons = true;
            }
        }
        /// <summary>
        /// Builds the whole menu tree once, from Init. AddToMenu binds children to buttons 1-5 in
        /// list order. The values set on nodes here (SecondaryDisplayName, EnterPressRequired,
        /// PeriodAllowed, NumPadRange, DefaultSubMenu, Passthrough and the special flags) later
        /// decide navigation, layout and numpad handling.
        /// </summary>
        private void SetupMenuSystem()
        {

            #region START MENU
            // The root has no button and no parent; PrepareMenuHierarchy stops before reaching it.
            _menuSystemAdam = new(this, null, MultiPadMode.Master);
            _menuSystemAdam.MenuButtonNodes = new();
            // Home is bound to this row's home key and becomes the starting CurrentNode.
            CurrentNode = _menuSystemHome = new(this, _menuSystemAdam, MultiPadMode.Home, _flexcs.SurfaceCntrlLoader.GetBtnCS("home", _stripeRow.StripeRowNum));
            _menuSystemAdam.MenuButtonNodes.Add(_menuSystemHome);
            _menuSystemHome.MenuButtonNodes = new();

            // Home: OPTN, EFCT, PRVZ and PTZ on buttons 1-4; button 5 has no entry on this screen.
            AddToMenu(_menuSystemHome, new MultiPadMode[] { MultiPadMode.OPTN, MultiPadMode.EFCT, MultiPadMode.PRVZ, MultiPadMode.PTZ });
            #endregion

            #region HOME->OPTN
            var optNode = _menuSystemHome.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.OPTN);
            if (optNode != null)
            {
                // OPTN: MPAD, DISP, BTN and LOCK on buttons 1-4.
                AddToMenu(optNode, new MultiPadMode[] { MultiPadMode.MPAD, MultiPadMode.DISP, MultiPadMode.BTN, MultiPadMode.LOCK });

                var mPadNode = optNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.MPAD);
                if (mPadNode != null)
                {
                    // A SecondaryDisplayName lets SetupCurrentDisplay enter this childless node.
                    // Its screen comes from the MPAD branch of PrepareMultipadDisplay, and an
                    // empty Enter commits the chosen target.
                    mPadNode.SecondaryDisplayName = "PgUp/PgDn and ENTER";
                    mPadNode.EnterPressRequired = true;
                }

                var dispNode = optNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.DISP);
                if (dispNode != null)
                {
                    // LOW, MED and HIGH have no children, action or secondary name, so pressing
                    // them does not change the screen; PreMultiPurposeBtnHandler sets the
                    // backlight instead.
                    AddToMenu(dispNode, new MultiPadMode[] { MultiPadMode.LOW, MultiPadMode.MED, MultiPadMode.HIGH });

                }

                var btnNode = optNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.BTN);
                if (btnNode != null)
                {
                    // The same three leaves, used by PreMultiPurposeBtnHandler to set button
                    // brightness.
                    AddToMenu(btnNode, new MultiPadMode[] { MultiPadMode.LOW, MultiPadMode.MED, MultiPadMode.HIGH });
                }

                var lockNode = optNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.LOCK);
                if (lockNode != null)
                {
                    // LOCK: BTTN on button 1 and ALL on button 2.
                    AddToMenu(lockNode, new MultiPadMode[] { MultiPadMode.BTTN, MultiPadMode.ALL });
                    var lockBtnNode = lockNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.BTTN);
                    if (lockBtnNode != null)
                    {
                        lockBtnNode.SecondaryDisplayName = "PressAny Btn to (UN)LOCK";
                    }

                    var lockAllNode = lockNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.ALL);
                    if (lockAllNode != null)
                    {
                        lockAllNode.PrimaryDisplayName = "Panel locked - press to unlock";
                        lockAllNode.SecondaryDisplayName = "UNLK";
                    }
                }
            }
            #endregion

            #region HOME->EFCT
            var efctNode = _menuSystemHome.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.EFCT);
            if (efctNode != null)
            {
                // EFCT: BKGD and KEY1-KEY4 on buttons 1-5. The handlers read KEY1-KEY4 as DSK
                // elements 1-4, element 0 being the background.
                AddToMenu(efctNode, new MultiPadMode[] { MultiPadMode.BKGD, MultiPadMode.KEY1, MultiPadMode.KEY2, MultiPadMode.KEY3, MultiPadMode.KEY4 });
                #region HOME->EFCT-BKGD
                var bkgdNode = efctNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.BKGD);
                if (bkgdNode != null)
                {
                    // BKGD: SLCT, RATE and OPTN; unlike the keys it has no ZPRI entry.
                    AddToMenu(bkgdNode, new MultiPadMode[] { MultiPadMode.SLCT, MultiPadMode.RATE, MultiPadMode.OPTN });
                    var slctNodeOfBKGD = bkgdNode.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SLCT);
                    // SLCT scrolls with PgUp/PgDn and commits on an empty Enter.
                    slctNodeOfBKGD.SecondaryDisplayName = "PgUP/PgDOWN to Scroll";
                    slctNodeOfBKGD.EnterPressRequired = true;


                    var rateNodeOfBKGD = bkgdNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.RATE);
                    if(rateNodeOfBKGD != null)
                    {
                        // RATE: SLOW, MED and FAST are one-press leaves handled by SetRate; SET
                        // opens numeric entry.
                        AddToMenu(rateNodeOfBKGD, new MultiPadMode[] { MultiPadMode.SLOW, MultiPadMode.MED, MultiPadMode.FAST, MultiPadMode.SET });
                        var rateSETNodeOfBKGD = rateNodeOfBKGD.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SET);
                        rateSETNodeOfBKGD.SecondaryDisplayName = "Type Rate (ss.ff)";
                        rateSETNodeOfBKGD.EnterPressRequired = true;
                        // PeriodAllowed keeps the dot so a value like 2.5 reaches double.TryParse;
                        // the 0-30 range is checked on every change and again on Return.
                        rateSETNodeOfBKGD.PeriodAllowed = true;
                        rateSETNodeOfBKGD.NumPadRange = (0.00, 30.00);
                    }

                    var optNodeOfBKGD = bkgdNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.OPTN);
                    if (optNodeOfBKGD != null)
                    {
                        // BKGD options: REV and PPNG toggle the background transition through
                        // BGKDdotEFFECTdotREVorPPNGorWBG, and a non-null BtnAction also lets
                        // SetupCurrentDisplay enter the node.
                        AddToMenu(optNodeOfBKGD, new MultiPadMode[] { MultiPadMode.REV, MultiPadMode.PPNG });
                        optNodeOfBKGD.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.REV).BtnAction = BGKDdotEFFECTdotREVorPPNGorWBG;
                        optNodeOfBKGD.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.REV).AutoResetToParentAfterActionPerformed = true;
                        optNodeOfBKGD.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.PPNG).BtnAction = BGKDdotEFFECTdotREVorPPNGorWBG;
                        optNodeOfBKGD.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.PPNG).AutoResetToParentAfterActionPerformed = true;
                    }
                }
                #endregion
                #region HOME->EFCT-KEY1
                var key1Node = efctNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.KEY1);
                if (key1Node != null)
                {
                    // KEY1 has the same entries as BKGD plus ZPRI on button 4.
                    AddToMenu(key1Node, new MultiPadMode[] { MultiPadMode.SLCT, MultiPadMode.RATE, MultiPadMode.OPTN, MultiPadMode.ZPRI });
                    var slctNodeOfKEY1 = key1Node.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SLCT);
                    slctNodeOfKEY1.SecondaryDisplayName = "PgUP/PgDOWN to Scroll";
                    slctNodeOfKEY1.EnterPressRequired = true;


                    var rateNodeOfKEY1 = key1Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.RATE);
                    if (rateNodeOfKEY1 != null)
                    {
                        AddToMenu(rateNodeOfKEY1, new MultiPadMode[] { MultiPadMode.SLOW, MultiPadMode.MED, MultiPadMode.FAST, MultiPadMode.SET });
                        var rateSETNodeOfKEY1 = rateNodeOfKEY1.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SET);
                        rateSETNodeOfKEY1.SecondaryDisplayName = "Type Rate (ss.ff)";
                        rateSETNodeOfKEY1.EnterPressRequired = true;
                        rateSETNodeOfKEY1.PeriodAllowed = true;
                        rateSETNodeOfKEY1.NumPadRange = (0.00, 30.00);
                    }

                    var optNodeOfKEY1 = key1Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.OPTN);
                    if (optNodeOfKEY1 != null)
                    {
                        // The only KEY1 option is wBKG, which toggles that key's UpstreamEnabled.
                        AddToMenu(optNodeOfKEY1, new MultiPadMode[] { MultiPadMode.wBKG });
                        optNodeOfKEY1.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).BtnAction = BGKDdotEFFECTdotREVorPPNGorWBG;
                        optNodeOfKEY1.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).AutoResetToParentAfterActionPerformed = true;
                    }

                    var zpriNodeOfKEY1 = key1Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.ZPRI);
                    if (zpriNodeOfKEY1 != null)
                    {
                        // PrepareZPriority appends the value read from the DSK to this text.
                        // ZPrioritySpecial routes the redraw to PrepareZPriority, and the 0-10
                        // range applies to the size, the sign coming from buttons 4 and 5.
                        zpriNodeOfKEY1.SecondaryDisplayName = "Z-Priority: ";
                        zpriNodeOfKEY1.EnterPressRequired = true;
                        zpriNodeOfKEY1.NumPadRange = (0, 10);
                        zpriNodeOfKEY1.ZPrioritySpecial = true;
                    }
                }
                #endregion
                #region HOME->EFCT-KEY2
                var key2Node = efctNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.KEY2);
                if (key2Node != null)
                {
                    // KEY2 is built in the same way as KEY1; its actions use DSK element 2.
                    AddToMenu(key2Node, new MultiPadMode[] { MultiPadMode.SLCT, MultiPadMode.RATE, MultiPadMode.OPTN, MultiPadMode.ZPRI });
                    var slctNodeOfKEY2 = key2Node.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SLCT);
                    slctNodeOfKEY2.SecondaryDisplayName = "PgUP/PgDOWN to Scroll";
                    slctNodeOfKEY2.EnterPressRequired = true;


                    var rateNodeOfKEY2 = key2Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.RATE);
                    if (rateNodeOfKEY2 != null)
                    {
                        AddToMenu(rateNodeOfKEY2, new MultiPadMode[] { MultiPadMode.SLOW, MultiPadMode.MED, MultiPadMode.FAST, MultiPadMode.SET });
                        var rateSETNodeOfKEY2 = rateNodeOfKEY2.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SET);
                        rateSETNodeOfKEY2.SecondaryDisplayName = "Type Rate (ss.ff)";
                        rateSETNodeOfKEY2.EnterPressRequired = true;
                        rateSETNodeOfKEY2.PeriodAllowed = true;
                        rateSETNodeOfKEY2.NumPadRange = (0.00, 30.00);
                    }

                    var optNodeOfKEY2 = key2Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.OPTN);
                    if (optNodeOfKEY2 != null)
                    {
                        AddToMenu(optNodeOfKEY2, new MultiPadMode[] { MultiPadMode.wBKG });
                        optNodeOfKEY2.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).BtnAction = BGKDdotEFFECTdotREVorPPNGorWBG;
                        optNodeOfKEY2.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).AutoResetToParentAfterActionPerformed = true;
                    }

                    var zpriNodeOfKEY2 = key2Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.ZPRI);
                    if (zpriNodeOfKEY2 != null)
                    {
                        zpriNodeOfKEY2.SecondaryDisplayName = "Z-Priority: ";
                        zpriNodeOfKEY2.EnterPressRequired = true;
                        zpriNodeOfKEY2.NumPadRange = (0, 10);
                        zpriNodeOfKEY2.ZPrioritySpecial = true;
                    }
                }
                #endregion
                #region HOME->EFCT-KEY3
                var key3Node = efctNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.KEY3);
                if (key3Node != null)
                {
                    // KEY3 follows the same shape and acts on DSK element 3.
                    AddToMenu(key3Node, new MultiPadMode[] { MultiPadMode.SLCT, MultiPadMode.RATE, MultiPadMode.OPTN, MultiPadMode.ZPRI });
                    var slctNodeOfKEY3 = key3Node.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SLCT);
                    slctNodeOfKEY3.SecondaryDisplayName = "PgUP/PgDOWN to Scroll";
                    slctNodeOfKEY3.EnterPressRequired = true;


                    var rateNodeOfKEY3 = key3Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.RATE);
                    if (rateNodeOfKEY3 != null)
                    {
                        AddToMenu(rateNodeOfKEY3, new MultiPadMode[] { MultiPadMode.SLOW, MultiPadMode.MED, MultiPadMode.FAST, MultiPadMode.SET });
                        var rateSETNodeOfKEY3 = rateNodeOfKEY3.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SET);
                        rateSETNodeOfKEY3.SecondaryDisplayName = "Type Rate (ss.ff)";
                        rateSETNodeOfKEY3.EnterPressRequired = true;
                        rateSETNodeOfKEY3.PeriodAllowed = true;
                        rateSETNodeOfKEY3.NumPadRange = (0.00, 30.00);
                    }

                    var optNodeOfKEY3 = key3Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.OPTN);
                    if (optNodeOfKEY3 != null)
                    {
                        AddToMenu(optNodeOfKEY3, new MultiPadMode[] { MultiPadMode.wBKG });
                        optNodeOfKEY3.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).BtnAction = BGKDdotEFFECTdotREVorPPNGorWBG;
                        optNodeOfKEY3.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).AutoResetToParentAfterActionPerformed = true;
                    }

                    var zpriNodeOfKEY3 = key3Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.ZPRI);
                    if (zpriNodeOfKEY3 != null)
                    {
                        zpriNodeOfKEY3.SecondaryDisplayName = "Z-Priority: ";
                        zpriNodeOfKEY3.EnterPressRequired = true;
                        zpriNodeOfKEY3.NumPadRange = (0, 10);
                        zpriNodeOfKEY3.ZPrioritySpecial = true;
                    }
                }
                #endregion
                #region HOME->EFCT-KEY4
                var key4Node = efctNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.KEY4);
                if (key4Node != null)
                {
                    // KEY4 follows the same shape and acts on DSK element 4.
                    AddToMenu(key4Node, new MultiPadMode[] { MultiPadMode.SLCT, MultiPadMode.RATE, MultiPadMode.OPTN, MultiPadMode.ZPRI });
                    var slctNodeOfKEY4 = key4Node.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SLCT);
                    slctNodeOfKEY4.SecondaryDisplayName = "PgUP/PgDOWN to Scroll";
                    slctNodeOfKEY4.EnterPressRequired = true;


                    var rateNodeOfKEY4 = key4Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.RATE);
                    if (rateNodeOfKEY4 != null)
                    {
                        AddToMenu(rateNodeOfKEY4, new MultiPadMode[] { MultiPadMode.SLOW, MultiPadMode.MED, MultiPadMode.FAST, MultiPadMode.SET });
                        var rateSETNodeOfKEY4 = rateNodeOfKEY4.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SET);
                        rateSETNodeOfKEY4.SecondaryDisplayName = "Type Rate (ss.ff)";
                        rateSETNodeOfKEY4.EnterPressRequired = true;
                        rateSETNodeOfKEY4.PeriodAllowed = true;
                        rateSETNodeOfKEY4.NumPadRange = (0.00, 30.00);
                    }

                    var optNodeOfKEY4 = key4Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.OPTN);
                    if (optNodeOfKEY4 != null)
                    {
                        AddToMenu(optNodeOfKEY4, new MultiPadMode[] { MultiPadMode.wBKG });
                        optNodeOfKEY4.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).BtnAction = BGKDdotEFFECTdotREVorPPNGorWBG;
                        optNodeOfKEY4.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.wBKG).AutoResetToParentAfterActionPerformed = true;
                    }

                    var zpriNodeOfKEY4 = key4Node.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.ZPRI);
                    if (zpriNodeOfKEY4 != null)
                    {
                        zpriNodeOfKEY4.SecondaryDisplayName = "Z-Priority: ";
                        zpriNodeOfKEY4.EnterPressRequired = true;
                        zpriNodeOfKEY4.NumPadRange = (0, 10);
                        zpriNodeOfKEY4.ZPrioritySpecial = true;
                    }
                }
                #endregion
            }
            #endregion

            #region HOME->PRVZ
            var prvzNode = _menuSystemHome.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.PRVZ);
            if (prvzNode != null)
            {
                // PRVZ: ToPV and FrPV on buttons 1-2, each sending a previz copy or load shortcut
                // for the active stripe through SetPRVZ.
                AddToMenu(prvzNode, new MultiPadMode[] { MultiPadMode.ToPV, MultiPadMode.FrPV });

                prvzNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.ToPV).BtnAction = SetPRVZ;
                prvzNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.ToPV).AutoResetToParentAfterActionPerformed = true;
                prvzNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.FrPV).BtnAction = SetPRVZ;
                prvzNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.FrPV).AutoResetToParentAfterActionPerformed = true;
            }
            #endregion

            #region HOME->PTZ
            var ptzNode = _menuSystemHome.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.PTZ);
            if (ptzNode != null)
            {
                // PTZ: FPVW acts on PreviewCol and FJOY on the joystick's selected column; both
                // get the same four entries.
                AddToMenu(ptzNode, new MultiPadMode[] { MultiPadMode.FPVW, MultiPadMode.FJOY });
                #region HOME->PTZ->FPVW
                var fpvwNode = ptzNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.FPVW);
                if (fpvwNode != null)
                {
                    // LOAD, SAVE and CLR take a preset number 1-16 on Return; RATE opens a
                    // SLOW/MED/FAST/SET screen for preset speed.
                    AddToMenu(fpvwNode, new MultiPadMode[] { MultiPadMode.LOAD, MultiPadMode.SAVE, MultiPadMode.CLR, MultiPadMode.RATE});
                    var fpvwLoadNode = fpvwNode.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.LOAD);
                    fpvwLoadNode.SecondaryDisplayName = "Preset# ENTER";
                    fpvwLoadNode.EnterPressRequired = true;
                    fpvwLoadNode.PeriodAllowed = false;
                    // Typed 1-16. ME columns receive the number unchanged; PTZ, CMS and other
                    // columns receive it minus one, so 1 becomes 0.
                    fpvwLoadNode.NumPadRange = (1, 16);

                    var fpvwSaveNode = fpvwNode.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
                    fpvwSaveNode.SecondaryDisplayName = "Preset# ENTER";
                    fpvwSaveNode.EnterPressRequired = true;
                    fpvwSaveNode.PeriodAllowed = false;
                    fpvwSaveNode.NumPadRange = (1, 16);

                    var fpvwClrNode = fpvwNode.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
                    fpvwClrNode.SecondaryDisplayName = "Preset# ENTER";
                    fpvwClrNode.EnterPressRequired = true;
                    fpvwClrNode.PeriodAllowed = false;
                    fpvwClrNode.NumPadRange = (1, 16);

                    var rateNodeOfFPVW = fpvwNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.RATE);
                    if (rateNodeOfFPVW != null)
                    {
                        AddToMenu(rateNodeOfFPVW, new MultiPadMode[] { MultiPadMode.SLOW, MultiPadMode.MED, MultiPadMode.FAST, MultiPadMode.SET });
                        var rateSETNodeOfFPVW = rateNodeOfFPVW.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SET);
                        // Speed in percent, 1-100; the SLOW, MED and FAST leaves beside it send
                        // 10, 50 and 100.
                        rateSETNodeOfFPVW.SecondaryDisplayName = "Type Rate (%)";
                        rateSETNodeOfFPVW.EnterPressRequired = true;
                        rateSETNodeOfFPVW.PeriodAllowed = true;
                        rateSETNodeOfFPVW.NumPadRange = (1.00, 100.00);
                    }
                }
                #endregion
                #region HOME->PTZ->FJOY
                var fjoyNode = ptzNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.FJOY);
                if (fjoyNode != null)
                {
                    // Same entries and ranges as FPVW.
                    AddToMenu(fjoyNode, new MultiPadMode[] { MultiPadMode.LOAD, MultiPadMode.SAVE, MultiPadMode.CLR, MultiPadMode.RATE});
                    var fjoyLoadNode = fjoyNode.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.LOAD);
                    fjoyLoadNode.SecondaryDisplayName = "Preset# ENTER";
                    fjoyLoadNode.EnterPressRequired = true;
                    fjoyLoadNode.PeriodAllowed = false;
                    fjoyLoadNode.NumPadRange = (1, 16);

                    var fjoySaveNode = fjoyNode.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
                    fjoySaveNode.SecondaryDisplayName = "Preset# ENTER";
                    fjoySaveNode.EnterPressRequired = true;
                    fjoySaveNode.PeriodAllowed = false;
                    fjoySaveNode.NumPadRange = (1, 16);

                    var fjoyClrNode = fjoyNode.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
                    fjoyClrNode.SecondaryDisplayName = "Preset# ENTER";
                    fjoyClrNode.EnterPressRequired = true;
                    fjoyClrNode.PeriodAllowed = false;
                    fjoyClrNode.NumPadRange = (1, 16);

                    var rateNodeOfFJOY = fjoyNode.MenuButtonNodes.Find(menuBtn => menuBtn.ButtonFixedMode == MultiPadMode.RATE);
                    if (rateNodeOfFJOY != null)
                    {
                        AddToMenu(rateNodeOfFJOY, new MultiPadMode[] { MultiPadMode.SLOW, MultiPadMode.MED, MultiPadMode.FAST, MultiPadMode.SET });
                        var rateSETNodeOfFJOY = rateNodeOfFJOY.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SET);
                        rateSETNodeOfFJOY.SecondaryDisplayName = "Type Rate (%)";
                        rateSETNodeOfFJOY.EnterPressRequired = true;
                        rateSETNodeOfFJOY.PeriodAllowed = true;
                        rateSETNodeOfFJOY.NumPadRange = (1.00, 100.00);
                    }
                }
                #endregion
            }
            #endregion
            #region START MENU - SPECIAL
            // Macro root, bound to the macro key: a macro number 1-999 with no dot, run on Return.
            // MacroSpecial selects the macro layout.
            _menuSystemMacro = new(this, _menuSystemAdam, MultiPadMode.Macro, _flexcs.SurfaceCntrlLoader.GetBtnCS("macro", _stripeRow.StripeRowNum))
            {
                SecondaryDisplayName = "Macro# ENTER",
                EnterPressRequired = true,
                PeriodAllowed = false,
                NumPadRange = (1, 999),
                MacroSpecial = true,
            };
            // CONT sits on the last multi-purpose button, button 5; pressing it on the Macro
            // screen sends continue_pausedmacro.
            _menuSystemMacro.MenuButtonNodes = new()
            {
                new(this, _menuSystemMacro, MultiPadMode.CONT, _listOfMultiPurpBtns.Last())
            };
            // The roots end up under the root node in the order Home, Macro, Mem, Comp.
            _menuSystemAdam.MenuButtonNodes.Add(_menuSystemMacro);
            #endregion

            #region START MENU - MEM
            // Mem root, bound to the mem key, with CALL, SAVE and CLR on buttons 1-3.
            _menuSystemMem = new(this, _menuSystemAdam, MultiPadMode.Mem, _flexcs.SurfaceCntrlLoader.GetBtnCS("mem", _stripeRow.StripeRowNum));
            AddToMenu(_menuSystemMem, new MultiPadMode[] { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR });
            // On entering Mem, ProcessDefaultSubMenu moves straight to the CALL entry and lights
            // its button.
            _menuSystemMem.DefaultSubMenu = MultiPadMode.CALL;
            #region MEM->CALL
            var callNodeOfMeM = _menuSystemMem.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            // Passthrough nodes are skipped by the Find...MenuBtnNode helpers, so a search for
            // CALL lands on the inner CALL node created below instead of this one.
            callNodeOfMeM.Passthrough = true;
            #endregion
            #region MEM->SAVE
            var saveNodeOfMeM = _menuSystemMem.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            saveNodeOfMeM.Passthrough = true;
            #endregion
            #region MEM->Clear
            var clrNodeOfMeM = _menuSystemMem.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            clrNodeOfMeM.Passthrough = true;
            #endregion

            #region MEM->CALL->CALL
            // AddToMenuSpecial gives this node the same three entries as its own siblings: a new
            // CALL node on button 1, plus the existing SAVE and CLR sibling nodes. The tree
            // therefore contains loops such as CALL -> SAVE -> CALL, which the helpers must
            // survive.
            AddToMenuSpecial(callNodeOfMeM, new List<MultiPadMode>() { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR});
            var nextDesiredCALLToCheckFromCALL = callNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            // Slots 1-9, digits only; the Mem branch of NumPad_NumpadChanged acts on a valid digit
            // at once, with no Enter.
            nextDesiredCALLToCheckFromCALL.EnterPressRequired = false;
            nextDesiredCALLToCheckFromCALL.PeriodAllowed = false;
            nextDesiredCALLToCheckFromCALL.NumPadRange = (1, 9);
            nextDesiredCALLToCheckFromCALL.DefaultSubMenu = MultiPadMode.CALL;
            // Lets SetMultiPurposeBtnAsTglBtn light this entry's button when it is reached as a
            // default submenu.
            nextDesiredCALLToCheckFromCALL.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region MEM->CALL->SAVE           
            var nextDesiredSAVEToCheckFromCALL = callNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            nextDesiredSAVEToCheckFromCALL.EnterPressRequired = false;
            nextDesiredSAVEToCheckFromCALL.PeriodAllowed = false;
            nextDesiredSAVEToCheckFromCALL.NumPadRange = (1, 9);
            nextDesiredSAVEToCheckFromCALL.DefaultSubMenu = MultiPadMode.SAVE;
            nextDesiredSAVEToCheckFromCALL.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region MEM->CALL->CLR
            var nextDesiredCLEARToCheckFromCALL = callNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            nextDesiredCLEARToCheckFromCALL.EnterPressRequired = false;
            nextDesiredCLEARToCheckFromCALL.PeriodAllowed = false;
            nextDesiredCLEARToCheckFromCALL.NumPadRange = (1, 9);
            nextDesiredCLEARToCheckFromCALL.DefaultSubMenu = MultiPadMode.CLR;
            nextDesiredCLEARToCheckFromCALL.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion

            #region MEM->Save->CALL
            // The same wiring from SAVE: a new SAVE node on button 2 with the existing CALL and
            // CLR siblings.
            AddToMenuSpecial(saveNodeOfMeM, new List<MultiPadMode>() { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR});
            var nextDesiredCALLToCheckFromSAVE = saveNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            nextDesiredCALLToCheckFromSAVE.EnterPressRequired = false;
            nextDesiredCALLToCheckFromSAVE.PeriodAllowed = false;
            nextDesiredCALLToCheckFromSAVE.NumPadRange = (1, 9);
            nextDesiredCALLToCheckFromSAVE.DefaultSubMenu = MultiPadMode.CALL;
            nextDesiredCALLToCheckFromSAVE.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region MEM->SAVE->SAVE
            var nextDesiredSAVEToCheckFromSAVE = saveNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            nextDesiredSAVEToCheckFromSAVE.EnterPressRequired = false;
            nextDesiredSAVEToCheckFromSAVE.PeriodAllowed = false;
            nextDesiredSAVEToCheckFromSAVE.NumPadRange = (1, 9);
            nextDesiredSAVEToCheckFromSAVE.DefaultSubMenu = MultiPadMode.SAVE;
            nextDesiredSAVEToCheckFromSAVE.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region MEM->SAVE->CLR
            var nextDesiredCLEARToCheckFromSAVE = saveNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            nextDesiredCLEARToCheckFromSAVE.EnterPressRequired = false;
            nextDesiredCLEARToCheckFromSAVE.PeriodAllowed = false;
            nextDesiredCLEARToCheckFromSAVE.NumPadRange = (1, 9);
            nextDesiredCLEARToCheckFromSAVE.DefaultSubMenu = MultiPadMode.CLR;
            nextDesiredCLEARToCheckFromSAVE.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion

            #region MEM->CLR->CALL
            // The same wiring from CLR: a new CLR node on button 3 with the existing CALL and SAVE
            // siblings.
            AddToMenuSpecial(clrNodeOfMeM, new List<MultiPadMode>() { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR});
            var nextDesiredCALLToCheckFromCLEAR = clrNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            nextDesiredCALLToCheckFromCLEAR.EnterPressRequired = false;
            nextDesiredCALLToCheckFromCLEAR.PeriodAllowed = false;
            nextDesiredCALLToCheckFromCLEAR.NumPadRange = (1, 9);
            nextDesiredCALLToCheckFromCLEAR.DefaultSubMenu = MultiPadMode.CALL;
            nextDesiredCALLToCheckFromCLEAR.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region MEM->CLR->SAVE
            var nextDesiredSAVEToCheckFromCLEAR = clrNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            nextDesiredSAVEToCheckFromCLEAR.EnterPressRequired = false;
            nextDesiredSAVEToCheckFromCLEAR.PeriodAllowed = false;
            nextDesiredSAVEToCheckFromCLEAR.NumPadRange = (1, 9);
            nextDesiredSAVEToCheckFromCLEAR.DefaultSubMenu = MultiPadMode.SAVE;
            nextDesiredSAVEToCheckFromCLEAR.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region MEM->CLR->CLR
            var nextDesiredCLRToCheckFromCLEAR = clrNodeOfMeM.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            nextDesiredCLRToCheckFromCLEAR.EnterPressRequired = false;
            nextDesiredCLRToCheckFromCLEAR.PeriodAllowed = false;
            nextDesiredCLRToCheckFromCLEAR.NumPadRange = (1, 9);  
            nextDesiredCLRToCheckFromCLEAR.DefaultSubMenu = MultiPadMode.CLR;
            nextDesiredCLRToCheckFromCLEAR.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            // Mem is attached to the root only after its subtree is complete.
            _menuSystemAdam.MenuButtonNodes.Add(_menuSystemMem);
            #endregion

            #region START MENU - COMP
            // Comp root, bound to the comp key; it has the same shape as Mem but takes numbers
            // 1-16 and acts only on Return.
            _menuSystemComp = new(this, _menuSystemAdam, MultiPadMode.Comp, _flexcs.SurfaceCntrlLoader.GetBtnCS("comp", _stripeRow.StripeRowNum));
            AddToMenu(_menuSystemComp, new MultiPadMode[] { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR });
            _menuSystemComp.DefaultSubMenu = MultiPadMode.CALL;
            #region COMP->CALL
            var callNodeOfComp = _menuSystemComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            callNodeOfComp.Passthrough = true;
            #endregion
            #region COMPT->SAVE
            var saveNodeOfComp = _menuSystemComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            saveNodeOfComp.Passthrough = true;
            #endregion
            #region COMP->CLR
            var clrNodeOfComp = _menuSystemComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            clrNodeOfComp.Passthrough = true;
            #endregion

            #region COMP->CALL->CALL
            // The same AddToMenuSpecial wiring as Mem, producing the same loops between CALL, SAVE
            // and CLR.
            AddToMenuSpecial(callNodeOfComp, new List<MultiPadMode>() { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR});
            var nextDesiredCompCALLToCheckFromCALL = callNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            // Enter required: the Comp branch of NumPad_NumpadChanged only echoes the number, and
            // NumPad_ReturnPressed sends the composition-bin shortcut.
            nextDesiredCompCALLToCheckFromCALL.EnterPressRequired = true;
            nextDesiredCompCALLToCheckFromCALL.PeriodAllowed = false;
            nextDesiredCompCALLToCheckFromCALL.NumPadRange = (1, 16);
            nextDesiredCompCALLToCheckFromCALL.DefaultSubMenu = MultiPadMode.CALL;
            nextDesiredCompCALLToCheckFromCALL.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region COMP->CALL->SAVE
            var nextDesiredCompSAVEToCheckFromCALL = callNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            nextDesiredCompSAVEToCheckFromCALL.EnterPressRequired = true;
            nextDesiredCompSAVEToCheckFromCALL.PeriodAllowed = false;
            nextDesiredCompSAVEToCheckFromCALL.NumPadRange = (1, 16);
            nextDesiredCompSAVEToCheckFromCALL.DefaultSubMenu = MultiPadMode.SAVE;
            nextDesiredCompSAVEToCheckFromCALL.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region COMP->CALL->CLR
            var nextDesiredCompCLRToCheckFromCALL = callNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            nextDesiredCompCLRToCheckFromCALL.EnterPressRequired = true;
            nextDesiredCompCLRToCheckFromCALL.PeriodAllowed = false;
            nextDesiredCompCLRToCheckFromCALL.NumPadRange = (1, 16);
            nextDesiredCompCLRToCheckFromCALL.DefaultSubMenu = MultiPadMode.CLR;
            nextDesiredCompCLRToCheckFromCALL.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion

            #region COMP->SAVE->CALL
            AddToMenuSpecial(saveNodeOfComp, new List<MultiPadMode>() { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR});
            var nextDesiredCompCALLToCheckFromSAVE = saveNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            nextDesiredCompCALLToCheckFromSAVE.EnterPressRequired = true;
            nextDesiredCompCALLToCheckFromSAVE.PeriodAllowed = false;
            nextDesiredCompCALLToCheckFromSAVE.NumPadRange = (1, 16);
            nextDesiredCompCALLToCheckFromSAVE.DefaultSubMenu = MultiPadMode.CALL;
            nextDesiredCompCALLToCheckFromSAVE.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region COMP->SAVE->SAVE
            var nextDesiredCompSAVEToCheckFromSAVE = saveNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            nextDesiredCompSAVEToCheckFromSAVE.EnterPressRequired = true;
            nextDesiredCompSAVEToCheckFromSAVE.PeriodAllowed = false;
            nextDesiredCompSAVEToCheckFromSAVE.NumPadRange = (1, 16);
            nextDesiredCompSAVEToCheckFromSAVE.DefaultSubMenu = MultiPadMode.SAVE;
            nextDesiredCompSAVEToCheckFromSAVE.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region COMP->SAVE->CLR
            var nextDesiredCompCLRToCheckFromSAVE = saveNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            nextDesiredCompCLRToCheckFromSAVE.EnterPressRequired = true;
            nextDesiredCompCLRToCheckFromSAVE.PeriodAllowed = false;
            nextDesiredCompCLRToCheckFromSAVE.NumPadRange = (1, 16);
            nextDesiredCompCLRToCheckFromSAVE.DefaultSubMenu = MultiPadMode.CLR;
            nextDesiredCompCLRToCheckFromSAVE.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion

            #region COMP->CLR->CALL
            AddToMenuSpecial(clrNodeOfComp, new List<MultiPadMode>() { MultiPadMode.CALL, MultiPadMode.SAVE, MultiPadMode.CLR,});
            var nextDesiredCompCALLToCheckFromCLEAR = clrNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CALL);
            nextDesiredCompCALLToCheckFromCLEAR.EnterPressRequired = true;
            nextDesiredCompCALLToCheckFromCLEAR.PeriodAllowed = false;
            nextDesiredCompCALLToCheckFromCLEAR.NumPadRange = (1, 16);
            nextDesiredCompCALLToCheckFromCLEAR.DefaultSubMenu = MultiPadMode.CALL;
            nextDesiredCompCALLToCheckFromCLEAR.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region COMP->CLEAR->SAVE
            var nextDesiredCompSAVEToCheckFromCLEAR = clrNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.SAVE);
            nextDesiredCompSAVEToCheckFromCLEAR.EnterPressRequired = true;
            nextDesiredCompSAVEToCheckFromCLEAR.PeriodAllowed = false;
            nextDesiredCompSAVEToCheckFromCLEAR.NumPadRange = (1, 16);
            nextDesiredCompSAVEToCheckFromCLEAR.DefaultSubMenu = MultiPadMode.SAVE;
            nextDesiredCompSAVEToCheckFromCLEAR.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            #region COMP->CLR->CLR
            var nextDesiredCompCLRToCheckFromCLEAR = clrNodeOfComp.MenuButtonNodes.Find(node => node.ButtonFixedMode == MultiPadMode.CLR);
            nextDesiredCompCLRToCheckFromCLEAR.EnterPressRequired = true;
            nextDesiredCompCLRToCheckFromCLEAR.PeriodAllowed = false;
            nextDesiredCompCLRToCheckFromCLEAR.NumPadRange = (1, 16);
            nextDesiredCompCLRToCheckFromCLEAR.DefaultSubMenu = MultiPadMode.CLR;
            nextDesiredCompCLRToCheckFromCLEAR.TreatMultiPurposeBtnSelectionAsToggleButton = true;
            #endregion
            _menuSystemAdam.MenuButtonNodes.Add(_menuSystemComp);
            #endregion
        }
        #endregion Setup Menu Buttons and System

        #region Hierarchy Helpers
        /// <summary>
        /// Appends one child per mode, creating the list on first use. The mode at index i is bound
        /// to multi-purpose button i, so more than five modes would make ElementAt throw; calling
        /// it twice on one node appends a second set.
        /// </summary>
        private void AddToMenu(MenuButtonNode IamYourFather, MultiPadMode[] HomeMenu)
        {
            foreach (var item in HomeMenu.Select((x, i) => new { multiPadMode = x, Index = i }))
            {
                if (IamYourFather.MenuButtonNodes == null)
                {
                    IamYourFather.MenuButtonNodes = new();
                }
                IamYourFather.MenuButtonNodes.Add(new(this, IamYourFather, item.multiPadMode, _listOfMultiPurpBtns.ElementAt(item.Index)));
            }
        }
        /// <summary>
        /// Gives a node the same entries as its own parent's child list: its own position gets a
        /// fresh node of the same mode and button, and every other position reuses the sibling node
        /// itself. The reuse is what creates the loops in the Mem and Comp subtrees.
        /// </summary>
        private void AddToMenuSpecial(MenuButtonNode IamYourFather, List<MultiPadMode> NodesToFindInParent)
        {
            foreach (var parentNode in IamYourFather.ParentFixedNode.MenuButtonNodes.Select((x, i) => new { grandParentNode = x, Index = i }))
            {
                if (IamYourFather.ButtonFixedMode == parentNode.grandParentNode.ButtonFixedMode)
                {
                    if (IamYourFather.MenuButtonNodes == null)
                    {
                        IamYourFather.MenuButtonNodes = new();
                    }
                    IamYourFather.MenuButtonNodes.Add(new(this, IamYourFather, parentNode.grandParentNode.ButtonFixedMode, _listOfMultiPurpBtns.ElementAt(parentNode.Index)));
                }
                else
                {
                    if (IamYourFather.MenuButtonNodes == null)
                    {
                        IamYourFather.MenuButtonNodes = new();
                    }
                    IamYourFather.MenuButtonNodes.Add(parentNode.grandParentNode);
                }
            }
        }
        #endregion
        #region Custom Setup Ups
        /// <summary>
        /// Fills ListOfEffect for the SLCT screen from the DSK state the active switcher model
        /// saved as XML. Element 0 feeds BKGD and elements 1-4 feed KEY1-KEY4; other elements are
        /// passed over. The list order must match the index mapping NumPad_ReturnPressed uses on
        /// Enter.
        /// </summary>
        private void SetupEffectSLCT()
        {
            if (CurrentMode == MultiPadMode.SLCT && (CurrentNode.ParentFixedMode == MultiPadMode.BKGD || CurrentNode.ParentFixedMode == MultiPadMode.KEY1 || CurrentNode.ParentFixedMode == MultiPadMode.KEY2 || CurrentNode.ParentFixedMode == MultiPadMode.KEY3 || CurrentNode.ParentFixedMode == MultiPadMode.KEY4))
            {
                // Cleared each time so scrolling always reflects the current stripe and DSK state.
                ListOfEffect.Clear();
                (Stripe stripe, SwitcherViewModel switcherModel) = ActiveStripe;
                foreach (var item in switcherModel.GetDSKsSavedState(SwitcherViewModel.GetDSKStateFrom.XML_NODES).Elements().Select((x, i) => new { xe = x, Index = i }))
                {
                    
                    if (CurrentNode.ParentFixedMode == MultiPadMode.BKGD && item.Index == 0)
                    {
                        // The main switcher lists CUT, FADE, then one name per saved background
                        // preset.
                        if (switcherModel.IsMain)
                        {
                            string stringToAdd = "CUT";
                            ListOfEffect.Add(stringToAdd);
                            stringToAdd = "FADE";
                            ListOfEffect.Add(stringToAdd);
                            // Presets are read only when a presets element with at least one
                            // preset exists; otherwise the list holds just CUT and FADE.
                            if (item.xe.Element("presets") != null && item.xe.Element("presets").Elements("preset").Count() > 0)
                            {
                                item.xe.Element("presets").Elements("preset").Select((x, i) => new { preset = x, Index = i }).ForEach(Bin =>
                                {
                                    string presetPath = Bin.preset.Attribute("path").Value;
                                    // A path ending in a Transitions folder shows as FADE; any
                                    // other shows its file name without extension, so a path
                                    // ending in Wipe.xml shows as Wipe.
                                    stringToAdd = presetPath.EndsWith("\\Transitions\\") ? "FADE" : Path.GetFileNameWithoutExtension(Bin.preset.Attribute("path").Value);
                                    ListOfEffect.Add(stringToAdd);
                                });
                            }
                        }
                        else
                        {
                            // Other stripes list only their composition presets, without CUT or
                            // FADE, which is why Enter maps their list index straight to a bin
                            // index.
                            foreach (IThumbnail thumb in switcherModel.TheSwitcherPaneData.FXMIXModel.CompPresets)
                            {
                                // GetFileNameWithoutExtension returns null for a null file name;
                                // the empty string keeps list positions aligned with the preset
                                // order.
                                string stringToAdd = Path.GetFileNameWithoutExtension(thumb.Filename) ?? String.Empty;
                                ListOfEffect.Add(stringToAdd);
                            }
                        }
                    }
                    else if ((CurrentNode.ParentFixedMode == MultiPadMode.KEY1 && item.Index == 1) || (CurrentNode.ParentFixedMode == MultiPadMode.KEY2 && item.Index == 2) || (CurrentNode.ParentFixedMode == MultiPadMode.KEY3 && item.Index == 3) || (CurrentNode.ParentFixedMode == MultiPadMode.KEY4 && item.Index == 4))
                    {
                        // Keys always start with CUT and FADE, so list index 2 is the first saved
                        // preset.
                        string stringToAdd = "CUT";
                        ListOfEffect.Add(stringToAdd);
                        stringToAdd = "FADE";
                        ListOfEffect.Add(stringToAdd);

                        if (item.xe.Element("presets") != null && item.xe.Element("presets").Elements("preset").Count() > 0)
                        {
                            item.xe.Element("presets").Elements("preset").Select((x, i) => new { preset = x, Index = i }).ForEach(Bin =>
                            {
                                string presetPath = Bin.preset.Attribute("path").Value;
                                // A preset path ending in an Overlays folder shows as FADE.
                                stringToAdd = presetPath.EndsWith("\\Overlays\\") ? "FADE" : Path.GetFileNameWithoutExtension(Bin.preset.Attribute("path").Value);
                                ListOfEffect.Add(stringToAdd);
                            });
                        }
                    }
                }
            }
        }
        #endregion Custom Setup Ups
        #region Setup Display
        /// <summary>
        /// Redraws by passing CurrentNode's own button through SetupCurrentDisplay; for the Home,
        /// Macro, Mem or Comp keys that re-enters the root screen.
        /// </summary>
        public void UpdateDisplay()
        {
            SetupCurrentDisplay(CurrentNode.TheMenuBtn);
        }
        /// <summary>
        /// Moves the pad in response to a button. The four root keys reset the numpad, set their
        /// mode and jump to their root node; any other button is looked up among CurrentNode's
        /// children. Afterwards SLCT resets the scroll index, a default submenu may be entered, and
        /// the screen is redrawn.
        /// </summary>
        private void SetupCurrentDisplay(ButtonCS btnPressed)
        {
            if (btnPressed == MacroBtn)
            {
                _numPad.Clear();
                CurrentMode = MultiPadMode.Macro;
                // With no argument, FindMenuBtnNodeFromAdam searches for the CurrentMode just set,
                // here the Macro root.
                CurrentNode = FindMenuBtnNodeFromAdam();
                ClearMultiPurposeBtns();
            }
            else if (btnPressed == MemBtn)
            {
                _numPad.Clear();
                CurrentMode = MultiPadMode.Mem;
                CurrentNode = FindMenuBtnNodeFromAdam();
                ClearMultiPurposeBtns();
            }
            else if (btnPressed == CompBtn)
            {
                _numPad.Clear();
                CurrentMode = MultiPadMode.Comp;
                CurrentNode = FindMenuBtnNodeFromAdam();
                ClearMultiPurposeBtns();
            }
            else if (btnPressed == HomeBtn)
            {
                _numPad.Clear();
                CurrentMode = MultiPadMode.Home;
                CurrentNode = FindMenuBtnNodeFromAdam();
                ClearMultiPurposeBtns();
            }
            else
            {
                // A child bound to the pressed button becomes current only if it has children, an
                // action or a secondary display name. A plain leaf such as SLOW or LOW leaves the
                // node unchanged, its work having been done in PreMultiPurposeBtnHandler.
                var node = CurrentNode;
                if (node.MenuButtonNodes != null)
                {
                    foreach (var MBN in node.MenuButtonNodes)
                    {
                        if (MBN.TheMenuBtn == btnPressed)
                        {
                            if ((MBN.MenuButtonNodes != null || MBN.BtnAction != null) || (!String.IsNullOrEmpty(MBN.SecondaryDisplayName)))
                            {
                                //Change Mode
                                CurrentMode = MBN.ButtonFixedMode;
                                CurrentNode = MBN;
                                break;
                            }
                            else
                            {
                                //Action Button
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A childless current node, such as ZPRI or the lock screens, takes the press
                    // without a redraw.
                    return;
                }
            }

            // Entering SLCT forgets the old scroll position, so the first PgUp or PgDn shows entry
            // 0.
            if (CurrentMode == MultiPadMode.SLCT)
            {
                BK1K2K3K4EffectIndex = -1;
            }
            // Skipped while ProcessDefaultSubMenu is itself navigating. Otherwise a node with a
            // DefaultSubMenu is entered, and a node without one has every multi-purpose toggle
            // cleared.
            if (!_insideProcessDefaultSubMenu)
            {
                if (!ProcessDefaultSubMenu())
                {
                    SetMultiPurposeBtnAsTglBtn(CurrentNode, MultiPadMode.None, false);
                }
            }
            PrepareMultipadDisplay();
        }
        /// <summary>
        /// Jumps to the first non-passthrough node with the mode, searching from the root, then
        /// runs the same post-steps as SetupCurrentDisplay. Callers pass modes that occur once in
        /// the tree (Home, EFCT, BTTN, ALL), since a repeated mode would always resolve to its
        /// first occurrence.
        /// </summary>
        private void SetCurrentMode(MultiPadMode mode)
        {
            MenuButtonNode node = FindMenuBtnNodeFromAdam(mode);
            CurrentMode = mode;
            CurrentNode = node;
            if (CurrentMode == MultiPadMode.SLCT)
            {
                BK1K2K3K4EffectIndex = -1;
            }
            if (!_insideProcessDefaultSubMenu)
            {
                if (!ProcessDefaultSubMenu())
                {
                    SetMultiPurposeBtnAsTglBtn(CurrentNode, MultiPadMode.None, false);
                }
            }
            PrepareMultipadDisplay();
        }

        /// <summary>
        /// Builds the path from a node up to just below the root as "child.parent.grandparent",
        /// recursing through ParentFixedNode. The node must have a parent, so it cannot be called
        /// on the root itself.
        /// </summary>
        private string PrepareMenuHierarchy(MenuButtonNode? ancestorNode = null)
        {
            MenuButtonNode Node = ancestorNode == null ? CurrentNode : ancestorNode;
            string display = Node.DisplayName;
            // Recursion stops at a child of the root, so the root's own name never appears.
            if (Node.ParentFixedNode.ButtonFixedMode != MultiPadMode.Master)
            {
                var parentHierarchyString = PrepareMenuHierarchy(Node.ParentFixedNode);
                // An empty parent part adds nothing, so no stray dot is appended.
                if (!String.IsNullOrEmpty(parentHierarchyString)) display += "." + parentHierarchyString;
            }
            return display;
        }
        /// <summary>
        /// Reverses the path and keeps its last three parts. With display names SET, RATE, KEY1,
        /// EFCT and HOME, the string "SET.RATE.KEY1.EFCT.HOME" becomes "KEY1-&gt;RATE-&gt;SET".
        /// </summary>
        private string GetMenuHierarchy()
        {
            List<string> hierarchy = PrepareMenuHierarchy().Split('.').ToList();
            hierarchy.Reverse();
            // Drops the outermost ancestors until three parts remain.
            while (hierarchy.Count > 3)
            {
                hierarchy.RemoveAt(0);
            }
            return string.Join("->", hierarchy);
        }
        /// <summary>
        /// Picks one layout in priority order: selection markers when any child is selected, then
        /// Macro, Z-priority, MPAD, XFER and lock-all, and last either the plain label row or a
        /// prompt when the node has a SecondaryDisplayName.
        /// </summary>
        private void PrepareMultipadDisplay()
        {
            if (CurrentNode.MenuButtonNodes != null && CurrentNode.MenuButtonNodes.Any(node => node.IsSelected))
            {
                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                // {0,16} right-aligns the upper-cased path in the sixteen columns of the block at
                // 8-23; a 15-character path such as KEY1->RATE->SET gets one leading space.
                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                Boolean DoNothing = false;
                // Label blocks get the children's names, and marker gaps point at the selected
                // child: '<' to the right of child 0, '>' to the left of child 1, 2 or 3.
                foreach (var item in _listOfIndicatorCharPositions)
                {
                    if (item.Value != null && item.Value < CurrentNode.MenuButtonNodes.Count)
                    {
                        _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, item.Key, CurrentNode.MenuButtonNodes.ElementAt((int)item.Value).DisplayName);
                    }
                    else if (item.Key == 1)
                    {
                        if (item.Key < CurrentNode.MenuButtonNodes.Count)
                        {
                            var itm = CurrentNode.MenuButtonNodes.ElementAt(0);
                            if (itm != null && itm.IsSelected)
                            {
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 1, "<");
                                // Remembered so the key-3 pass, which shares block 1, does not
                                // blank the '<' just written.
                                DoNothing = true;
                            }
                            else
                            {
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 1, " ");
                            }
                        }
                        else
                        {
                            _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 1, " ");
                        }
                    }
                    else if (item.Key == 3)
                    {
                        if (1 < CurrentNode.MenuButtonNodes.Count)
                        {
                            var itm = CurrentNode.MenuButtonNodes.ElementAt(1);
                            if (itm != null && itm.IsSelected)
                            {
                                // Child 1 selected: block 1 is used again, now with '>' pointing
                                // right at child 1's label.
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 1, ">");
                            }
                            else
                            {
                                if (!DoNothing)
                                {
                                    _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 1, " ");
                                }

                            }
                        }
                        else
                        {
                            if (!DoNothing)
                            {
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 1, " ");
                            }
                        }
                    }
                    else if (item.Key == 5)
                    {
                        if (2 < CurrentNode.MenuButtonNodes.Count)
                        {
                            var itm = CurrentNode.MenuButtonNodes.ElementAt(2);
                            if (itm != null && itm.IsSelected)
                            {
                                // Child 2 uses the gap before its label, block 3.
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 3, ">");
                            }
                            else
                            {
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 3, " ");
                            }
                        }
                        else
                        {
                            _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 3, " ");
                        }
                    }
                    else if (item.Key == 7)
                    {
                        if (3 < CurrentNode.MenuButtonNodes.Count)
                        {
                            var itm = CurrentNode.MenuButtonNodes.ElementAt(3);
                            if (itm != null && itm.IsSelected)
                            {
                                // Child 3 uses the gap before its label, block 5.
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 5, ">");
                            }
                            else
                            {
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 5, " ");
                            }
                        }
                        else
                        {
                            _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 5, " ");
                        }
                    }
                    else if (item.Key == 9)
                    {
                        if (4 < CurrentNode.MenuButtonNodes.Count)
                        {
                            var itm = CurrentNode.MenuButtonNodes.ElementAt(4);
                            if (itm != null && itm.IsSelected)
                            {
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 7, ">");
                            }
                            else
                            {
                                _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 7, " ");
                            }
                        }
                        else
                        {
                            _lcdMultiPad3rdDisplay.SetWordBlockByLineANDIndex(2, 7, " ");
                        }
                    }
                }

                SendToLcdDisplay(_lcdMultiPad3rdDisplay);
            }
            else if (CurrentNode.MacroSpecial)
            {
                _lcdMultiPadMacroSpecial.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                _lcdMultiPadMacroSpecial.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                _lcdMultiPadMacroSpecial.SetWordBlockByLineANDIndex(2, 0, CurrentNode.SecondaryDisplayName);
                _lcdMultiPadMacroSpecial.SetWordBlockByLineANDIndex(2, 1, MultiPadMode.CONT.ToString());
                SendToLcdDisplay(_lcdMultiPadMacroSpecial);
            }
            else if (CurrentNode.ZPrioritySpecial)
            {
                // Z-priority screens draw through PrepareZPriority, which also reads the current
                // value after a delay.
                PrepareZPriority();
            }
            else if (CurrentMode == MultiPadMode.MPAD)
            {
                // MPAD first shows its PgUp/PgDn prompt, then after 1357 ms the committed target.
                _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, CurrentNode.SecondaryDisplayName);
                SendToLcdDisplay(_lcdMultiPad2ndDisplay);
                Task.Delay(1357).ContinueWith((antecedent) =>
                {
                    _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                    _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                    // Uses CurrentMPStripe, so the name shown is the target in force until an
                    // empty Enter commits a new one.
                    var stripeName = MPStripeToDisplayMapping[CurrentMPStripe];
                    _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, stripeName);
                    SendToLcdDisplay(_lcdMultiPad2ndDisplay);
                });
            }
            else if (CurrentMode == MultiPadMode.XFER)
            {
                // XFER shows the node's prompt, then after 3333 ms the current file block size.
                _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, CurrentNode.SecondaryDisplayName);
                SendToLcdDisplay(_lcdMultiPad2ndDisplay);
                Task.Delay(3333).ContinueWith((antecedent) =>
                {
                    PrepareXFERDisplay();
                });
            }
            else if (CurrentMode == MultiPadMode.ALL)
            {
                _lcdMultiPadLockAll.SetWordBlockByLineANDIndex(1, 0, CurrentNode.PrimaryDisplayName);
                _lcdMultiPadLockAll.SetWordBlockByLineANDIndex(2, 1, CurrentNode.SecondaryDisplayName);
                SendToLcdDisplay(_lcdMultiPadLockAll);
            }
            else
            {
                if (String.IsNullOrEmpty(CurrentNode.SecondaryDisplayName))
                {
                    _lcdMultiPad.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                    _lcdMultiPad.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                    // A node with neither a prompt nor children sends nothing, leaving the last
                    // screen showing.
                    if (CurrentNode.MenuButtonNodes != null)
                    {
                        _lcdMultiPad.ClearLcdPerLine(2);
                        foreach (var item in CurrentNode.MenuButtonNodes.Select((x, i) => new { Node = x, Index = i }))
                        {
                            // Child i's label goes in label block i, over button i.
                            _lcdMultiPad.SetWordBlockByLineANDIndex(2, item.Index, item.Node.DisplayName);
                        }
                        SendToLcdDisplay(_lcdMultiPad);
                    }
                }
                else
                {
                    _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                    _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                    _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, CurrentNode.SecondaryDisplayName);
                    SendToLcdDisplay(_lcdMultiPad2ndDisplay);
                }
            }
        }

        /// <summary>
        /// Shows the 0-10 hint for 3 s, then reads the key's current z-index. KEY1-4 read DSKs
        /// elements 1-4, since element 0 is the background. The value goes to _zPriority, and
        /// button 4 lights if it is negative, button 5 otherwise. A number typed during the hint
        /// then replaces the value; if the user left the screen, nothing is read or redrawn.
        /// </summary>
        private void PrepareZPriority()
        {
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, "Enter between 0 -> 10");
            SendToLcdDisplay(_lcdMultiPad2ndDisplay);
            // Captured so the delayed part can tell whether the user has moved on in the meantime.
            var zPriorityNode = CurrentNode;
            // The rest runs as a continuation of a 3000 ms Task.Delay, after the button handler
            // has returned.
            Task.Delay(3000).ContinueWith((antecedent) =>
            {
                // Once the user has left this screen, the hint's end changes nothing.
                if (CurrentNode != zPriorityNode)
                    return;
                _lcdMultiPadZPrioritySpecial.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
                _lcdMultiPadZPrioritySpecial.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
                // ParentFixedMode decides which DSK entry to read; any other parent leaves -1 and
                // skips the read.
                int selectedDSK = -1;
                if (CurrentNode.ParentFixedMode == MultiPadMode.KEY1)
                {
                    selectedDSK = 1;
                }
                else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY2)
                {
                    selectedDSK = 2;
                }
                else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY3)
                {
                    selectedDSK = 3;
                }
                else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY4)
                {
                    selectedDSK = 4;
                }

                if (selectedDSK != -1)
                {
                    var (stripe, switcherModel) = ActiveStripe;
                    int currentZPValue = switcherModel.TheSwitcherPaneData.DSKs.ElementAt(selectedDSK).Positioning.ZIndex;
                    _zPriority = currentZPValue;
                    _lcdMultiPadZPrioritySpecial.SetWordBlockByLineANDIndex(2, 0, CurrentNode.SecondaryDisplayName + currentZPValue);
                    _lcdMultiPadZPrioritySpecial.SetWordBlockByLineANDIndex(2, 1, "(-) (+)");
                    // Buttons 4 and 5 become toggles so exactly one of them shows the current
                    // sign.
                    MultiPurposeBtn4.TreatAsToggleButton = true;
                    MultiPurposeBtn5.TreatAsToggleButton = true;
                    if (Math.Sign(currentZPValue) == -1) //Negative so Key is behind Foreground
                    {
                        MultiPurposeBtn4.IsToggled = true;
                        MultiPurposeBtn5.IsToggled = false;
                    }
                    else //Positive so Key is in front of Foreground
                    {
                        MultiPurposeBtn4.IsToggled = false;
                        MultiPurposeBtn5.IsToggled = true;
                    }
                    // Colours refresh after the toggles change so the lit sign button shows on the
                    // surface.
                    _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
                }

                SendToLcdDisplay(_lcdMultiPadZPrioritySpecial);
                // A number typed during the hint is taken again now that a sign is lit, so it
                // replaces the value just read and stays on the screen.
                if (!String.IsNullOrEmpty(_numPad.GetNumPadValue()))
                    NumPad_NumpadChanged(_numPad, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Shows the candidate from TempMPStripe, not the committed target; it is called on each
        /// PgUp/PgDn.
        /// </summary>
        private void PrepareMPADDisplay()
        {
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
            var stripeName = MPStripeToDisplayMapping[TempMPStripe];
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, stripeName);
            SendToLcdDisplay(_lcdMultiPad2ndDisplay);
        }
        /// <summary>
        /// Formats the media handler's SectorSize in KB with no decimals; the cast means it must
        /// only run on a FlexDual surface.
        /// </summary>
        private void PrepareXFERDisplay()
        {
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
            string display = $"File Block Size: " + ControlsHelper.ToSize(((FlexDual)_flexcs).TheMediaHandler.SectorSize, ControlsHelper.SizeUnits.KB, "0");
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, display);
            SendToLcdDisplay(_lcdMultiPad2ndDisplay);
        }
        /// <summary>
        /// Line-1 name. In STRIPE mode it follows ActiveStripe: MAIN, PREVIZ, or the column short
        /// name of an ME stripe. For a fixed target it is that target's display text.
        /// </summary>
        private string GetMaMePrevizName()
        {
            if (CurrentMPStripe.Value == MultiPadStripe.STRIPE)
            {
                if (ActiveStripe.stripe == Stripe.MAIN)
                {
                    return "MAIN";
                }
                else if (ActiveStripe.stripe == Stripe.PVW)
                {
                    return "PREVIZ";
                }
                else
                {
                    return ActiveStripe.switcherModel.TheSwitcherPaneData.IncSimInpData.TheeColumn.DefShrtName;
                }
            }
            else
            {
                return MPStripeToDisplayMapping[CurrentMPStripe];
            }
        }
        /// <summary>
        /// Shows one effect name from ListOfEffect on the prompt layout.
        /// </summary>
        private void SendEffectSLCTtoDisplay(string effect)
        {
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, effect);
            SendToLcdDisplay(_lcdMultiPad2ndDisplay);
        }
        private void PrepareAndSendNumPadToDisplay(string numPadString)
        {
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
            _lcdMultiPad2ndDisplay.SetWordBlockByLineANDIndex(2, 0, numPadString);
            SendToLcdDisplay(_lcdMultiPad2ndDisplay);
        }
        /// <summary>
        /// The same echo on the Z-priority layout, so the "(-) (+)" hint stays.
        /// </summary>
        private void ZPriorityPrepareAndSendNumPadToDisplay(string numPadString)
        {
            _lcdMultiPadZPrioritySpecial.SetWordBlockByLineANDIndex(1, 0, GetMaMePrevizName());
            _lcdMultiPadZPrioritySpecial.SetWordBlockByLineANDIndex(1, 1, String.Format("{0,16}", GetMenuHierarchy().ToUpper()));
            _lcdMultiPadZPrioritySpecial.SetWordBlockByLineANDIndex(2, 0, numPadString);
            SendToLcdDisplay(_lcdMultiPadZPrioritySpecial);
        }
        /// <summary>
        /// Sends a layout's whole rendered text, tagged with that layout's ID, as an lcd message.
        /// </summary>
        private void SendToLcdDisplay(SpottedLCDDisplay lcdDisplay)
        {
            ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.lcd, lcdDisplay.ID, lcdDisplay.LcdDisplay.ToString());
        }
        #endregion
        #region Display Helpers
        /// <summary>
        /// Clears IsSelected on a node and, with traverseDown, on every node below it. The visited
        /// set stops the walk at nodes already handled, which keeps the recursion finite in the Mem
        /// and Comp subtrees, where CALL, SAVE and CLR list each other as children.
        /// </summary>
        private void DeSelectAllNodes(MenuButtonNode node, HashSet<MenuButtonNode> _deselect, bool traverseDown = false)
        {
            if (node != null)
            {
                if (_deselect.Contains(node))
                {
                    return;
                }
                else
                {
                    _deselect.Add(node);
                    node.IsSelected = false;
                }

                if (traverseDown)
                {
                    if (node.MenuButtonNodes != null)
                    {
                        foreach (var item in node.MenuButtonNodes)
                        {
                            DeSelectAllNodes(item, _deselect, traverseDown);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first non-passthrough sibling of CurrentNode that has the mode, or Home when
        /// none matches.
        /// </summary>
        private MenuButtonNode FindParentMenuBtnNodeFromCurrentNode(MultiPadMode mode = MultiPadMode.None)
        {
            foreach (var lv2 in CurrentNode.ParentFixedNode.MenuButtonNodes)
            {
                if ((lv2.ButtonFixedMode == mode) && !lv2.Passthrough) return lv2;
                if (lv2.MenuButtonNodes != null)
                {
                    foreach (var lv3 in lv2.ParentFixedNode.MenuButtonNodes)
                    {
                        if ((lv3.ButtonFixedMode == mode) && !lv3.Passthrough) return lv3;
                        if (lv3.MenuButtonNodes != null)
                        {
                            foreach (var lv4 in lv3.ParentFixedNode.MenuButtonNodes)
                            {
                                if ((lv4.ButtonFixedMode == mode) && !lv4.Passthrough) return lv4;
                                if (lv4.MenuButtonNodes != null)
                                {
                                    foreach (var lv5 in lv4.ParentFixedNode.MenuButtonNodes)
                                    {
                                        if ((lv5.ButtonFixedMode == mode) && !lv5.Passthrough) return lv5;
                                        if (lv5.MenuButtonNodes != null)
                                        {
                                            foreach (var lv6 in lv5.ParentFixedNode.MenuButtonNodes)
                                            {
                                                if ((lv6.ButtonFixedMode == mode) && !lv6.Passthrough) return lv6;
                                                else AbstractFlex.DebuggerBreak();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return _menuSystemHome; //Don't Break
        }
        /// <summary>
        /// Depth-first search below CurrentNode, up to seven levels down, for the first
        /// non-passthrough node with the mode, falling back to Home. The fixed depth ends the walk
        /// in the looped Mem and Comp subtrees. From the Mem root a search for CALL skips the
        /// passthrough CALL and returns the inner CALL below it.
        /// </summary>
        private MenuButtonNode FindChildMenuBtnNodeFromCurrentNode(MultiPadMode mode = MultiPadMode.None)
        {
            foreach (var lv2 in CurrentNode.MenuButtonNodes)
            {
                if ((lv2.ButtonFixedMode == mode) && !lv2.Passthrough) return lv2;
                if (lv2.MenuButtonNodes != null)
                {
                    foreach (var lv3 in lv2.MenuButtonNodes)
                    {
                        if ((lv3.ButtonFixedMode == mode) && !lv3.Passthrough) return lv3;
                        if (lv3.MenuButtonNodes != null)
                        {
                            foreach (var lv4 in lv3.MenuButtonNodes)
                            {
                                if ((lv4.ButtonFixedMode == mode) && !lv4.Passthrough) return lv4;
                                if (lv4.MenuButtonNodes != null)
                                {
                                    foreach (var lv5 in lv4.MenuButtonNodes)
                                    {
                                        if ((lv5.ButtonFixedMode == mode) && !lv5.Passthrough) return lv5;
                                        if ((lv5.ButtonFixedMode == mode) && !lv5.Passthrough) return lv5;
                                        if (lv5.MenuButtonNodes != null)
                                        {
                                            foreach (var lv6 in lv5.MenuButtonNodes)
                                            {
                                                if ((lv6.ButtonFixedMode == mode) && !lv6.Passthrough) return lv6;
                                                if ((lv6.ButtonFixedMode == mode) && !lv6.Passthrough) return lv6;
                                                if (lv6.MenuButtonNodes != null)
                                                {
                                                    foreach (var lv7 in lv6.MenuButtonNodes)
                                                    {
                                                        if ((lv7.ButtonFixedMode == mode) && !lv7.Passthrough) return lv7;
                                                        if ((lv7.ButtonFixedMode == mode) && !lv7.Passthrough) return lv7;
                                                        if (lv7.MenuButtonNodes != null)
                                                        {

                                                            foreach (var lv8 in lv7.MenuButtonNodes)
                                                            {
                                                                if ((lv8.ButtonFixedMode == mode) && !lv8.Passthrough) return lv8;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return _menuSystemHome; //Don't Break
        }
        /// <summary>
        /// The same depth-first search from the root, up to five levels down, deep enough for paths
        /// such as Home-&gt;OPTN-&gt;LOCK-&gt;BTTN. None means CurrentMode, and a miss returns
        /// Home.
        /// </summary>
        private MenuButtonNode FindMenuBtnNodeFromAdam(MultiPadMode mode = MultiPadMode.None)
        {
            if (mode == MultiPadMode.None)
            {
                mode = CurrentMode;
            }
            foreach (var lv2 in _menuSystemAdam.MenuButtonNodes)
            {
                if ((lv2.ButtonFixedMode == mode) && !lv2.Passthrough) return lv2;
                if (lv2.MenuButtonNodes != null)
                {
                    foreach (var lv3 in lv2.MenuButtonNodes)
                    {
                        if ((lv3.ButtonFixedMode == mode) && !lv3.Passthrough) return lv3;
                        if (lv3.MenuButtonNodes != null)
                        {
                            foreach (var lv4 in lv3.MenuButtonNodes)
                            {
                                if ((lv4.ButtonFixedMode == mode) && !lv4.Passthrough) return lv4;
                                if (lv4.MenuButtonNodes != null)
                                {
                                    foreach (var lv5 in lv4.MenuButtonNodes)
                                    {
                                        if ((lv5.ButtonFixedMode == mode) && !lv5.Passthrough) return lv5;
                                        if (lv5.MenuButtonNodes != null)
                                        {
                                            foreach (var lv5Nested in lv5.MenuButtonNodes)
                                            {
                                                if ((lv5Nested.ButtonFixedMode == mode) && !lv5Nested.Passthrough)
                                                {
                                                    return lv5Nested;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return _menuSystemHome; //Don't Break
        }
        #endregion Display Helpers
        #region NumPad
        /// <summary>
        /// Runs on every numpad change. The value is cleaned by the node's period rules, then each
        /// mode block checks the range before acting: Mem entries act at once, the other blocks
        /// only echo the number until Return. Out-of-range or unparseable input leaves the display
        /// unchanged.
        /// </summary>
        private void NumPad_NumpadChanged(object sender, EventArgs e)
        {
            if (sender is NumPad numPad)
            {
                Trace.WriteLine(numPad.GetNumPadValue());
                if (!String.IsNullOrEmpty(numPad.GetNumPadValue()))
                {
                    String numStr = String.Empty;
                    // Without PeriodAllowed dots are removed, so 1.5 becomes 15; with
                    // SinglePeriod, repeated dots are reduced by RemoveDuplicateChar.
                    if (CurrentNode.PeriodAllowed)
                    {
                        if (CurrentNode.SinglePeriod)
                        {
                            numStr = ControlsHelper.RemoveDuplicateChar(numPad.GetNumPadValue(), '.');
                        }
                        else
                        {
                            numStr = numPad.GetNumPadValue();
                        }
                    }
                    else
                    {
                        numStr = numPad.GetNumPadValue().Replace(".", string.Empty);
                    }

                    if (CurrentMode == MultiPadMode.Macro)
                    {
                        if (int.TryParse(numStr, out int numIn))
                        {
                            // The range is inclusive: for the Macro range 1-999, "999" is echoed
                            // and "1000" is not.
                            if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                            {
                                PrepareAndSendNumPadToDisplay(numStr);
                            }
                        }
                    }
                    if (CurrentMode == MultiPadMode.CALL || CurrentMode == MultiPadMode.SAVE || CurrentMode == MultiPadMode.CLR)
                    {
                        if (CurrentNode.ParentFixedMode == MultiPadMode.Mem)
                        {
                            var (stripe, switcherModel) = ActiveStripe;
                            if (int.TryParse(numStr, out int numIn))
                            {
                                if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                {
                                    PrepareAndSendNumPadToDisplay(numStr);
                                    // The Mem operation fires on this change with no Enter; the
                                    // numpad is then cleared and the pad returns to the Mem root's
                                    // default submenu, CALL.
                                    SendMemShortcut(numStr);
                                    _numPad.Clear();
                                    _ = ProcessDefaultSubMenu(true);
                                    return;
                                }
                            }
                        }
                    }
                    if (CurrentMode == MultiPadMode.CALL || CurrentMode == MultiPadMode.SAVE || CurrentMode == MultiPadMode.CLR)
                    {
                        if (CurrentNode.ParentFixedMode == MultiPadMode.Comp)
                        {
                            // A range of (0, 0) means the node takes no number.
                            if (CurrentNode.NumPadRange != (0d, 0d))
                            {
                                if (CurrentNode.EnterPressRequired)
                                {
                                    if (int.TryParse(numStr, out int numIn))
                                    {
                                        if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                        {
                                            PrepareAndSendNumPadToDisplay(numStr);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    if (CurrentMode == MultiPadMode.SET)
                    {
                        if (CurrentNode.NumPadRange != (0d, 0d))
                        {
                            if (CurrentNode.EnterPressRequired)
                            {
                                // SET parses as double so rate values such as 2.5 are echoed.
                                if (double.TryParse(numStr, out double numIn))
                                {
                                    if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                    {
                                        PrepareAndSendNumPadToDisplay(numStr);
                                    }
                                }
                            }
                        }
                    }
                    // FPVW and FJOY entries echo the number when in range; the action waits for
                    // Return.
                    if (CurrentMode == MultiPadMode.LOAD || CurrentMode == MultiPadMode.SAVE || CurrentMode == MultiPadMode.CLR || CurrentMode == MultiPadMode.RATE)
                    {
                        if (CurrentNode.ParentFixedMode == MultiPadMode.FPVW || CurrentNode.ParentFixedMode == MultiPadMode.FJOY)
                        {
                            if (CurrentNode.NumPadRange != (0d, 0d))
                            {
                                if (CurrentNode.EnterPressRequired)
                                {
                                    if (int.TryParse(numStr, out int numIn))
                                    {
                                        if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                        {
                                            PrepareAndSendNumPadToDisplay(numStr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (CurrentMode == MultiPadMode.ZPRI)
                    {
                        if (CurrentNode.NumPadRange != (0d, 0d))
                        {
                            if (CurrentNode.EnterPressRequired)
                            {
                                if (int.TryParse(numStr, out int numIn))
                                {
                                    if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                    {
                                        // The typed size takes the sign of the lit button: 4 with
                                        // button 4 lit gives -4, with button 5 lit gives 4. If
                                        // neither is lit the stored value stays, though the digits
                                        // are still echoed.
                                        if (MultiPurposeBtn4.IsToggled)
                                        {
                                            _zPriority = -numIn;
                                        }
                                        else if (MultiPurposeBtn5.IsToggled)
                                        {
                                            _zPriority = Math.Abs(numIn);
                                        }
                                        ZPriorityPrepareAndSendNumPadToDisplay(numStr);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
        private void NumPad_ReturnPressed(object sender, EventArgs e)
        {
            if (sender is NumPad numPad)
            {
                Trace.WriteLine(numPad.GetNumPadValue());
                if (!String.IsNullOrEmpty(numPad.GetNumPadValue()))
                {
                    String numStr = String.Empty;
                    if (CurrentNode.PeriodAllowed)
                    {
                        if (CurrentNode.SinglePeriod)
                        {
                            numStr = ControlsHelper.RemoveDuplicateChar(numPad.GetNumPadValue(), '.');
                        }
                        else
                        {
                            numStr = numPad.GetNumPadValue();
                        }
                    }
                    else
                    {
                        numStr = numPad.GetNumPadValue().Replace(".", string.Empty);
                    }

                    if (CurrentMode == MultiPadMode.Macro)
                    {
                        if (CurrentNode.EnterPressRequired)
                        {
                            // Macro number n on row r triggers the macro shortcut named "Flex
                            // MultiPad{r} Btn {n}", r being the integer value of the row type; the
                            // Macro screen is then redrawn.
                            string mmeName = $"Flex MultiPad{(int)_stripeRow.StripeRowNum} Btn {numStr}";
                            _flexcs.ShrtCutGenerator.TriggerMacroShortcut(mmeName);
                            SetupCurrentDisplay(MacroBtn);
                            return;
                        }
                    }
                    else if ((CurrentMode == MultiPadMode.CALL || CurrentMode == MultiPadMode.SAVE || CurrentMode == MultiPadMode.CLR) && CurrentNode.ParentFixedMode == MultiPadMode.Comp)
                    {
                        if (CurrentNode.NumPadRange != (0d, 0d))
                        {
                            if (CurrentNode.EnterPressRequired)
                            {
                                var parentNode = CurrentNode.ParentFixedNode;
                                // The parent is confirmed to be the Comp root before the number is
                                // parsed.
                                if (parentNode != null && parentNode.ButtonFixedMode == MultiPadMode.Comp && int.TryParse(numStr, out int numIn))
                                {
                                    if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                    {
                                        var (stripe, switcherModel) = ActiveStripe;
                                        string shortCutName = String.Empty;
                                        bool notDone = false;
                                        // With stripe M1 and 5 typed, CALL sends "M1_load_compbin"
                                        // with 5, SAVE "M1_save_compbin" and CLR
                                        // "M1_delete_compbin"; the bin number is passed unchanged.
                                        if (CurrentMode == MultiPadMode.CALL)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"load_compbin"}";
                                            notDone = true;
                                        }
                                        else if (CurrentMode == MultiPadMode.SAVE)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"save_compbin"}";
                                            notDone = true;
                                        }
                                        else if (CurrentMode == MultiPadMode.CLR)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"delete_compbin"}";
                                            notDone = true;
                                        }
                                        if (notDone)
                                        {
                                            _flexcs.ShrtCutGenerator.TriggerShortcut(shortCutName, numIn);
                                            _ = ProcessDefaultSubMenu(true);
                                            return;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else if (CurrentMode == MultiPadMode.LOAD || CurrentMode == MultiPadMode.SAVE || CurrentMode == MultiPadMode.CLR)
                    {
                        if (CurrentNode.ParentFixedMode == MultiPadMode.FPVW || CurrentNode.ParentFixedMode == MultiPadMode.FJOY)
                        {
                            if (CurrentNode.NumPadRange != (0d, 0d))
                            {
                                if (CurrentNode.EnterPressRequired)
                                {
                                    if (int.TryParse(numStr, out int numIn))
                                    {
                                        if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                        {
                                            // FPVW acts on PreviewCol and FJOY on the joystick
                                            // generator's selected column; a null column sends
                                            // nothing.
                                            Column col = CurrentNode.ParentFixedMode == MultiPadMode.FPVW ? PreviewCol : _flexcs.TheJoyRockerShortcutGenerator.SelectedColummn;
                                            if (col != null)
                                            {
                                                // PTZ and CMS columns use memory shortcuts with a
                                                // zero-based slot: column id Cam1 and preset 3 give
                                                // "ptz_cam1_load_from_emem" with 2.
                                                if (col.Type == ColumnType.PTZ || col.Type == ColumnType.CMS)
                                                {
                                                    if (CurrentMode == MultiPadMode.LOAD)
                                                    {
                                                        var ShortcutName = new StringBuilder("ptz_")
                                                            .Append(col.Id.ToLower())
                                                            .Append("_load_from_emem");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn - 1);
                                                    }
                                                    else if (CurrentMode == MultiPadMode.SAVE)
                                                    {
                                                        var ShortcutName = new StringBuilder("ptz_")
                                                            .Append(col.Id.ToLower())
                                                            .Append("_save_to_emem");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn - 1);
                                                    }
                                                    else if (CurrentMode == MultiPadMode.CLR)
                                                    {
                                                        var ShortcutName = new StringBuilder("ptz_")
                                                            .Append(col.Id.ToLower())
                                                            .Append("_clear_emem");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn - 1);
                                                    }
                                                }
                                                else if (col.Type == ColumnType.ME)
                                                {
                                                    // ME columns reuse the composition-bin shortcuts,
                                                    // prefixed only with the lower-cased column id, and
                                                    // keep the typed number as it is.
                                                    if (CurrentMode == MultiPadMode.LOAD)
                                                    {
                                                        var ShortcutName = new StringBuilder()
                                                                                .Append(col.Id.ToLower())
                                                                                .Append("_load_compbin");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn);
                                                    }
                                                    else if (CurrentMode == MultiPadMode.SAVE)
                                                    {
                                                        var ShortcutName = new StringBuilder()
                                                                                .Append(col.Id.ToLower())
                                                                                .Append("_save_compbin");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn);
                                                    }
                                                    else if (CurrentMode == MultiPadMode.CLR)
                                                    {
                                                        var ShortcutName = new StringBuilder()
                                                                                .Append(col.Id.ToLower())
                                                                                .Append("_delete_compbin");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn);
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other column type loads and saves presets by
                                                    // zero-based index; CLR uses the memory clear
                                                    // shortcut.
                                                    if (CurrentMode == MultiPadMode.LOAD)
                                                    {
                                                        var ShortcutName = new StringBuilder("ptz_")
                                                            .Append(col.Id.ToLower())
                                                            .Append("_select_preset");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn - 1);

                                                    }
                                                    else if (CurrentMode == MultiPadMode.SAVE)
                                                    {
                                                        var ShortcutName = new StringBuilder("ptz_")
                                                            .Append(col.Id.ToLower())
                                                            .Append("_save_preset");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn - 1);
                                                    }
                                                    else if (CurrentMode == MultiPadMode.CLR)
                                                    {
                                                        var ShortcutName = new StringBuilder("ptz_")
                                                            .Append(col.Id.ToLower())
                                                            .Append("_clear_emem");
                                                        _flexcs.ShrtCutGenerator.TriggerShortcut(ShortcutName.ToString(), numIn - 1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else if (CurrentMode == MultiPadMode.SET && (CurrentNode.ParentFixedNode.ParentFixedMode == MultiPadMode.FPVW || CurrentNode.ParentFixedNode.ParentFixedMode == MultiPadMode.FJOY))
                    {
                        // SET under an FPVW or FJOY RATE screen sends the typed percentage as an
                        // integer to "ptz_{id}_set_preset_speed".
                        if (CurrentNode.NumPadRange != (0d, 0d))
                        {
                            if (CurrentNode.EnterPressRequired)
                            {
                                if (int.TryParse(numStr, out int numIn))
                                {
                                    if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                                    {
                                        Column col = CurrentNode.ParentFixedNode.ParentFixedMode == MultiPadMode.FPVW ? PreviewCol : _flexcs.TheJoyRockerShortcutGenerator.SelectedColummn;
                                        if (col != null)
                                        {
                                            if (CurrentNode.ParentFixedMode == MultiPadMode.RATE)
                                            {
                                                var speedShortcutName = new StringBuilder("ptz_")
                                                .Append(col.Id.ToLower())
                                                .Append("_set_preset_speed");
                                                _flexcs.ShrtCutGenerator.TriggerShortcut(speedShortcutName.ToString(), numIn);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else if (CurrentNode.ParentFixedMode == MultiPadMode.RATE && CurrentMode == MultiPadMode.SET && CurrentNode.EnterPressRequired)
                    {
                        // Rate SET under BKGD or a key: the grandparent picks the target, so KEY2
                        // on stripe MAIN gives "MAIN_dsk2_set_speed". The value is rounded to two
                        // places and sent as text, formatted by double.ToString with the current
                        // culture.
                        var (stripe, switcherModel) = ActiveStripe;
                        if (double.TryParse(numStr, out double numIn))
                        {
                            if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                            {
                                var Parent = CurrentNode.ParentFixedNode;
                                if (Parent != null)
                                {
                                    if (Parent.ButtonFixedMode == MultiPadMode.RATE)
                                    {
                                        var GrandParent = Parent.ParentFixedNode;
                                        if (GrandParent != null)
                                        {
                                            string shortCutName = String.Empty;
                                            bool notDone = false;
                                            if (GrandParent.ButtonFixedMode == MultiPadMode.BKGD)
                                            {
                                                shortCutName = $"{stripe.ToString()}_{"background"}_{"set_speed"}";
                                                notDone = true;
                                            }
                                            else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY1)
                                            {
                                                shortCutName = $"{stripe.ToString()}_{"dsk1"}_{"set_speed"}";
                                                notDone = true;
                                            }
                                            else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY2)
                                            {
                                                shortCutName = $"{stripe.ToString()}_{"dsk2"}_{"set_speed"}";
                                                notDone = true;
                                            }
                                            else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY3)
                                            {
                                                shortCutName = $"{stripe.ToString()}_{"dsk3"}_{"set_speed"}";
                                                notDone = true;
                                            }
                                            else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY4)
                                            {
                                                shortCutName = $"{stripe.ToString()}_{"dsk4"}_{"set_speed"}";
                                                notDone = true;
                                            }
                                            if (notDone)
                                            {
                                                _flexcs.ShrtCutGenerator.TriggerShortcut(shortCutName, Math.Round(numIn, 2).ToString());
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                    else if (CurrentMode == MultiPadMode.ZPRI)
                    {
                        // Sends _zPriority, not the typed text, so the sign chosen with buttons 4
                        // and 5 is kept: "3" with button 4 lit sends -3 to
                        // "MAIN_dsk1_zindex_set_value" for KEY1 on MAIN.
                        string dskNumber = String.Empty;
                        if (CurrentNode.ParentFixedMode == MultiPadMode.KEY1)
                        {
                            dskNumber = "dsk1";
                        }
                        else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY2)
                        {
                            dskNumber = "dsk2";
                        }
                        else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY3)
                        {
                            dskNumber = "dsk3";
                        }
                        else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY4)
                        {
                            dskNumber = "dsk4";
                        }
                        if (!String.IsNullOrEmpty(dskNumber))
                        {
                            _flexcs.ShrtCutGenerator.TriggerShortcut($"{ActiveStripe.stripe.ToString()}_{dskNumber}_zindex_set_value", _zPriority);
                        }
                    }
                    // Blanks the echoed digits after every Return that did not leave earlier.
                    PrepareAndSendNumPadToDisplay(String.Empty);
                }
                else
                {
                    // An empty Enter on the SLCT screen commits the effect last scrolled to.
                    if (CurrentMode == MultiPadMode.SLCT && CurrentNode.EnterPressRequired)
                    {

                        // MAIN background maps list index 0 (CUT) to select_index -1, index 1 to
                        // fade, and index n>=2 to preset n-1. Other stripes list only their
                        // composition presets, so list index n is sent as bin index n.
                        if (BK1K2K3K4EffectIndex != -1)
                        {
                            // id is the shortcut name; a null idVal sends it without a value.
                            string id = String.Empty;
                            int? idVal = null;
                            if (CurrentNode.ParentFixedMode == MultiPadMode.BKGD)
                            {
                                if (ActiveStripe.stripe == Stripe.MAIN)
                                {
                                    if (BK1K2K3K4EffectIndex == 0)
                                    {
                                        id = ActiveStripe.stripe.ToString() + "_background_select_index";
                                        idVal = -1;
                                    }
                                    else if (BK1K2K3K4EffectIndex == 1)
                                    {
                                        id = ActiveStripe.stripe.ToString() + "_background_select_fade";
                                    }
                                    else
                                    {
                                        id = ActiveStripe.stripe.ToString() + "_background_select_index";
                                        idVal = BK1K2K3K4EffectIndex - 1;
                                    }
                                }
                                else
                                {
                                    // Other stripes send set_mix_effect_bin_index with the list
                                    // index itself, whatever the index.
                                    if (BK1K2K3K4EffectIndex == 0)
                                    {
                                        id = ActiveStripe.stripe.ToString() + "_set_mix_effect_bin_index";
                                        idVal = 0;
                                    }
                                    else if (BK1K2K3K4EffectIndex == 1)
                                    {
                                        id = ActiveStripe.stripe.ToString() + "_set_mix_effect_bin_index";
                                        idVal = 1;
                                    }
                                    else
                                    {
                                        id = ActiveStripe.stripe.ToString() + "_set_mix_effect_bin_index";
                                        idVal = BK1K2K3K4EffectIndex;
                                    }
                                }
                            }
                            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY1)
                            {
                                // The keys use the same CUT, FADE and preset mapping as the MAIN
                                // background, on dsk1-dsk4.
                                if (BK1K2K3K4EffectIndex == 0)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk1_select_index";
                                    idVal = -1;
                                }
                                else if (BK1K2K3K4EffectIndex == 1)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk1_select_fade";
                                }
                                else
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk1_select_index";
                                    idVal = BK1K2K3K4EffectIndex - 1;
                                }
                            }
                            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY2)
                            {
                                if (BK1K2K3K4EffectIndex == 0)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk2_select_index";
                                    idVal = -1;
                                }
                                else if (BK1K2K3K4EffectIndex == 1)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk2_select_fade";
                                }
                                else
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk2_select_index";
                                    idVal = BK1K2K3K4EffectIndex - 1;
                                }
                            }
                            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY3)
                            {
                                if (BK1K2K3K4EffectIndex == 0)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk3_select_index";
                                    idVal = -1;
                                }
                                else if (BK1K2K3K4EffectIndex == 1)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk3_select_fade";
                                }
                                else
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk3_select_index";
                                    idVal = BK1K2K3K4EffectIndex - 1;
                                }
                            }
                            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY4)
                            {
                                if (BK1K2K3K4EffectIndex == 0)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk4_select_index";
                                    idVal = -1;
                                }
                                else if (BK1K2K3K4EffectIndex == 1)
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk4_select_fade";
                                }
                                else
                                {
                                    id = ActiveStripe.stripe.ToString() + "_dsk4_select_index";
                                    idVal = BK1K2K3K4EffectIndex - 1;
                                }
                            }

                            if (!String.IsNullOrEmpty(id))
                            {
                                if (idVal != null)
                                {
                                    _flexcs.ShrtCutGenerator.TriggerShortcut(id, idVal.Value);
                                }
                                else
                                {
                                    // Fade is sent through TheShortcuts without any value.
                                    _flexcs.ShrtCutGenerator.TheShortcuts.TriggerShortcut(id);
                                }
                                // After 135 ms the pad returns to the EFCT screen.
                                _ = Task.Delay(135).ContinueWith(_ =>
                                {
                                    SetCurrentMode(MultiPadMode.EFCT);
                                });
                            }

                        }
                    }
                    else if (CurrentMode == MultiPadMode.MPAD)
                    {
                        // The setter rebinds ActiveStripe to the chosen target before the pad
                        // returns Home.
                        CurrentMPStripe = TempMPStripe;
                        SetCurrentMode(MultiPadMode.Home);
                    }
                }
            }
        }
        #endregion
        #region MultiPurposeBtns
        /// <summary>
        /// If the node, or its parent when asked, has a DefaultSubMenu, finds that entry below
        /// CurrentNode, lights its button and navigates with it; the flag keeps the nested
        /// SetupCurrentDisplay from running this again. Returns true when it navigated, and false
        /// when there is no default or a call is already running.
        /// </summary>
        private bool ProcessDefaultSubMenu(bool useParentNodeDefaultSubMenu = false)
        {
            if (!_insideProcessDefaultSubMenu)
            {
                _insideProcessDefaultSubMenu = true;

                // The parent form is used after a Mem or Comp action, when CurrentNode is a CALL,
                // SAVE or CLR entry and the default lives on the Mem or Comp root.
                MenuButtonNode parentNode = useParentNodeDefaultSubMenu ? CurrentNode.ParentFixedNode : CurrentNode;
                if (parentNode.DefaultSubMenu != MultiPadMode.None)
                {
                    MenuButtonNode childNode;
                    // The search itself always starts at CurrentNode, whichever node supplied the
                    // default.
                    if ((childNode = FindChildMenuBtnNodeFromCurrentNode(parentNode.DefaultSubMenu)) != null)
                    {
                        SetMultiPurposeBtnAsTglBtn(childNode, parentNode.DefaultSubMenu, childNode.TreatMultiPurposeBtnSelectionAsToggleButton);
                        SetupCurrentDisplay(childNode.TheMenuBtn);
                        _insideProcessDefaultSubMenu = false;
                        return true;
                    }

                }
                _insideProcessDefaultSubMenu = false;
            }
            return false;
        }
        /// <summary>
        /// Takes the toggle role from any multi-purpose button that had it and sends an rgb message
        /// for that button; IsToggled is left as it is.
        /// </summary>
        private void ClearMultiPurposeBtns()
        {
            _listOfMultiPurpBtns.ForEach((btn) =>
            {
                if (btn.TreatAsToggleButton)
                {
                    btn.TreatAsToggleButton = false;
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
                }
            });
        }
        /// <summary>
        /// With btnTreatAsTglBtn, finds the mode's position among the node's siblings, makes that
        /// button the only toggle among the first sibling-count buttons and lights it. For the
        /// inner Mem CALL, the siblings CALL, SAVE and CLR give index 0, so button 1 lights,
        /// buttons 2-3 lose the role and 4-5 are untouched. Without it, all five buttons go dark
        /// and lose the role.
        /// </summary>
        private void SetMultiPurposeBtnAsTglBtn(MenuButtonNode node, MultiPadMode mode, bool btnTreatAsTglBtn)
        {
            if (btnTreatAsTglBtn)
            {
                int indexToCheck = node.ParentFixedNode.MenuButtonNodes.Select(e => e.ButtonFixedMode).ToList().IndexOf(mode);
                foreach (var item in _listOfMultiPurpBtns.Take(node.ParentFixedNode.MenuButtonNodes.Count).Select((x, i) => new { Node = x, Index = i }))
                {
                    if (item.Index == indexToCheck)
                    {
                        if (item.Node.TreatAsToggleButton != btnTreatAsTglBtn)
                        {
                            item.Node.TreatAsToggleButton = btnTreatAsTglBtn;
                        }
                    }
                    else
                    {
                        item.Node.TreatAsToggleButton = false;
                    }
                }
                if (indexToCheck != -1)
                {
                    _listOfMultiPurpBtns.ElementAt(indexToCheck).IsToggled = true;
                    _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
                }
            }
            else
            {
                foreach (var btn in _listOfMultiPurpBtns)
                {
                    btn.IsToggled = false;
                    btn.TreatAsToggleButton = false;
                }
            }
        }
        /// <summary>
        /// Sends the memory shortcut for a Mem CALL, SAVE or CLR entry. Slots are zero-based in the
        /// shortcut: stripe M1, SAVE and 4 send "M1_save_to_emem" with 3.
        /// </summary>
        private void SendMemShortcut(string NumPadValue)
        {
            if (CurrentMode == MultiPadMode.CALL || CurrentMode == MultiPadMode.SAVE || CurrentMode == MultiPadMode.CLR)
            {

                if (CurrentNode.ParentFixedMode == MultiPadMode.Mem)
                {
                    MenuButtonNode ParentOfBtnPressed = CurrentNode.ParentFixedNode;
                    if (ParentOfBtnPressed != null && ParentOfBtnPressed.ButtonFixedMode == MultiPadMode.Mem)
                    {
                        var (stripe, switcherModel) = ActiveStripe;
                        if (int.TryParse(NumPadValue, out int numIn))
                        {
                            if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                            {
                                string shortCutName = String.Empty;
                                bool notDone = false;
                                if (CurrentMode == MultiPadMode.CALL)
                                {
                                    shortCutName = $"{stripe.ToString()}_{"load_from_emem"}";
                                    notDone = true;
                                }
                                else if (CurrentMode == MultiPadMode.SAVE)
                                {
                                    shortCutName = $"{stripe.ToString()}_{"save_to_emem"}";
                                    notDone = true;
                                }
                                else if (CurrentMode == MultiPadMode.CLR)
                                {
                                    shortCutName = $"{stripe.ToString()}_{"clear_emem"}";
                                    notDone = true;
                                }
                                if (notDone)
                                {
                                    _flexcs.ShrtCutGenerator.TriggerShortcut(shortCutName, numIn - 1);
                                }
                            }
                        }
                    }
                }
            }
            else if (CurrentMode == MultiPadMode.SET)
            {
                // The SET branch builds the same rate shortcut names as NumPad_ReturnPressed, with
                // the value rounded to two places.
                if (CurrentNode.EnterPressRequired)
                {
                    var (stripe, switcherModel) = ActiveStripe;
                    if (double.TryParse(NumPadValue, out double numIn))
                    {
                        if (numIn >= CurrentNode.NumPadRange.Item1 && numIn <= CurrentNode.NumPadRange.Item2)
                        {
                            var Parent = CurrentNode.ParentFixedNode;
                            if (Parent != null)
                            {
                                if (Parent.ButtonFixedMode == MultiPadMode.RATE)
                                {
                                    var GrandParent = Parent.ParentFixedNode;
                                    if (GrandParent != null)
                                    {
                                        string shortCutName = String.Empty;
                                        bool notDone = false;
                                        if (GrandParent.ButtonFixedMode == MultiPadMode.BKGD)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"background"}_{"set_speed"}";
                                            notDone = true;
                                        }
                                        else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY1)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"dsk1"}_{"set_speed"}";
                                            notDone = true;
                                        }
                                        else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY2)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"dsk2"}_{"set_speed"}";
                                            notDone = true;
                                        }
                                        else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY3)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"dsk3"}_{"set_speed"}";
                                            notDone = true;
                                        }
                                        else if (GrandParent.ButtonFixedMode == MultiPadMode.KEY4)
                                        {
                                            shortCutName = $"{stripe.ToString()}_{"dsk4"}_{"set_speed"}";
                                            notDone = true;
                                        }
                                        if (notDone)
                                        {
                                            _flexcs.ShrtCutGenerator.TriggerShortcut(shortCutName, Math.Round(numIn, 2).ToString());
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Acts on the screen the button was pressed on, before navigation: rate presets, PTZ
        /// preset speeds, LCD backlight, button brightness, continuing a paused macro, or the
        /// Z-priority sign.
        /// </summary>
        private void PreMultiPurposeBtnHandler(object sender, EventArgs<ButtonCS> e)
        {
            if (CurrentNode.ParentFixedMode == MultiPadMode.BKGD && CurrentMode == MultiPadMode.RATE)
            {
                // Button 1 on the BKGD RATE screen for stripe MAIN sends "MAIN_slow"; on a KEY3
                // RATE screen the same button sends "MAIN_dsk3_slow".
                SetRate(e.ItemChanged, "slow", "medium", "fast");
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY1 && CurrentMode == MultiPadMode.RATE)
            {
                SetRate(e.ItemChanged, "dsk1_slow", "dsk1_medium", "dsk1_fast");
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY2 && CurrentMode == MultiPadMode.RATE)
            {
                SetRate(e.ItemChanged, "dsk2_slow", "dsk2_medium", "dsk2_fast");
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY3 && CurrentMode == MultiPadMode.RATE)
            {
                SetRate(e.ItemChanged, "dsk3_slow", "dsk3_medium", "dsk3_fast");
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY4 && CurrentMode == MultiPadMode.RATE)
            {
                SetRate(e.ItemChanged, "dsk4_slow", "dsk4_medium", "dsk4_fast");
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.FPVW || CurrentNode.ParentFixedMode == MultiPadMode.FJOY)
            {
                if (CurrentMode == MultiPadMode.RATE)
                {
                    // Preset speed uses fixed percentages by child position, SLOW 10, MED 50 and
                    // FAST 100, each sent to "ptz_{id}_set_preset_speed".
                    Column col = CurrentNode.ParentFixedMode == MultiPadMode.FPVW ? PreviewCol : _flexcs.TheJoyRockerShortcutGenerator.SelectedColummn;
                    if (col != null)
                    {
                        var slow = CurrentNode.MenuButtonNodes.ElementAt(0);
                        if (slow != null && slow.TheMenuBtn == e.ItemChanged && slow.ButtonFixedMode == MultiPadMode.SLOW)
                        {
                            var speedShortcutName = new StringBuilder("ptz_")
                                .Append(col.Id.ToLower())
                                .Append("_set_preset_speed");
                            _flexcs.ShrtCutGenerator.TriggerShortcut(speedShortcutName.ToString(), 10);
                        }
                        else
                        {
                            var med = CurrentNode.MenuButtonNodes.ElementAt(1);
                            if (med != null && med.TheMenuBtn == e.ItemChanged && med.ButtonFixedMode == MultiPadMode.MED)
                            {
                                var speedShortcutName = new StringBuilder("ptz_")
                                .Append(col.Id.ToLower())
                                .Append("_set_preset_speed");
                                _flexcs.ShrtCutGenerator.TriggerShortcut(speedShortcutName.ToString(), 50);
                            }
                            else
                            {
                                var fast = CurrentNode.MenuButtonNodes.ElementAt(2);
                                if (fast != null && fast.TheMenuBtn == e.ItemChanged && fast.ButtonFixedMode == MultiPadMode.FAST)
                                {
                                    var speedShortcutName = new StringBuilder("ptz_")
                                    .Append(col.Id.ToLower())
                                    .Append("_set_preset_speed");
                                    _flexcs.ShrtCutGenerator.TriggerShortcut(speedShortcutName.ToString(), 100);
                                }
                            }
                        }
                    }
                }
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.OPTN && CurrentMode == MultiPadMode.DISP)
            {
                // LOW sends backlight 1.0, MED 0.5 and HIGH 0.0, and each value is saved in the
                // session under "flexdual_{SurfaceID}_lcdbacklighting" so
                // PostMultiPurposeBtnHandler can light the matching button.
                var low = CurrentNode.MenuButtonNodes.ElementAt(0);
                if (low != null && low.TheMenuBtn == e.ItemChanged && low.ButtonFixedMode == MultiPadMode.LOW)
                {
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.backlight, 0, 1d);
                    SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexcs.SurfaceID}_lcdbacklighting", "1.0");
                }
                else
                {
                    var med = CurrentNode.MenuButtonNodes.ElementAt(1);
                    if (med != null && med.TheMenuBtn == e.ItemChanged && med.ButtonFixedMode == MultiPadMode.MED)
                    {
                        ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.backlight, 0, 0.5);
                        SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexcs.SurfaceID}_lcdbacklighting", "0.50");
                    }
                    else
                    {
                        var high = CurrentNode.MenuButtonNodes.ElementAt(2);
                        if (high != null && high.TheMenuBtn == e.ItemChanged && high.ButtonFixedMode == MultiPadMode.HIGH)
                        {
                            ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.backlight, 0, 0.0);
                            SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexcs.SurfaceID}_lcdbacklighting", "0.0");
                        }
                    }
                }
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.OPTN && CurrentMode == MultiPadMode.BTN)
            {
                // Brightness is set on the colour scheme and saved in the session by enum name;
                // only a matching button reaches SetLayoutMode(Default), any other returns first.
                var low = CurrentNode.MenuButtonNodes.ElementAt(0);
                if (low != null && low.TheMenuBtn == e.ItemChanged && low.ButtonFixedMode == MultiPadMode.LOW)
                {
                    _flexcs.BtnColourScheme.SetBtnBrightness(ButtonBrightness.BtnBrightnessEnum.Low);
                    SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexcs.SurfaceID}_btnbrightness", ButtonBrightness.BtnBrightnessEnum.Low.ToString());
                }
                else
                {
                    var med = CurrentNode.MenuButtonNodes.ElementAt(1);
                    if (med != null && med.TheMenuBtn == e.ItemChanged && med.ButtonFixedMode == MultiPadMode.MED)
                    {
                        _flexcs.BtnColourScheme.SetBtnBrightness(ButtonBrightness.BtnBrightnessEnum.Med);
                        SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexcs.SurfaceID}_btnbrightness", ButtonBrightness.BtnBrightnessEnum.Med.ToString());
                    }
                    else
                    {
                        var high = CurrentNode.MenuButtonNodes.ElementAt(2);
                        if (high != null && high.TheMenuBtn == e.ItemChanged && high.ButtonFixedMode == MultiPadMode.HIGH)
                        {
                            _flexcs.BtnColourScheme.SetBtnBrightness(ButtonBrightness.BtnBrightnessEnum.Hgh);
                            SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexcs.SurfaceID}_btnbrightness", ButtonBrightness.BtnBrightnessEnum.Hgh.ToString());
                        }
                        else return;
                    }
                }
                ((FlexDual)_flexcs).SetLayoutMode(SurfaceModes.Default);
            }
            else if (CurrentMode == MultiPadMode.Macro && e.ItemChanged.Name.FastEquals("multipurpose5"))
            {
                // On the Macro screen button 5 is CONT, which resumes a paused macro.
                _flexcs.ShrtCutGenerator.TriggerShortcutNoValue("continue_pausedmacro");
            }
            else if(CurrentMode == MultiPadMode.ZPRI)
            {
                // Button 4 forces the stored value negative and button 5 positive, keeping its
                // size: 3 becomes -3, and -3 becomes 3 again.
                int selectedDSK = -1;
                if (CurrentNode.ParentFixedMode == MultiPadMode.KEY1)
                {
                    selectedDSK = 1;
                }
                else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY2)
                {
                    selectedDSK = 2;
                }
                else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY3)
                {
                    selectedDSK = 3;
                }
                else if (CurrentNode.ParentFixedMode == MultiPadMode.KEY4)
                {
                    selectedDSK = 4;
                }
                if (selectedDSK != -1)
                {
                    var (stripe, switcherModel) = ActiveStripe;

                    if (e.ItemChanged.Name.FastEquals("multipurpose4"))
                    {
                        _zPriority = -Math.Abs(_zPriority);
                        ZPriorityPrepareAndSendNumPadToDisplay(_zPriority.ToString());
                        MultiPurposeBtn4.IsToggled = true;
                        MultiPurposeBtn5.IsToggled = false;
                        _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
                    }
                    else if (e.ItemChanged.Name.FastEquals("multipurpose5"))
                    {
                        _zPriority = Math.Abs(_zPriority);
                        ZPriorityPrepareAndSendNumPadToDisplay(_zPriority.ToString());
                        MultiPurposeBtn4.IsToggled = false;
                        MultiPurposeBtn5.IsToggled = true;
                        _flexcs.BtnColourScheme.UpdateMultiPad(_stripeRow.StripeRowNum);
                    }
                }
            }
        }
        /// <summary>
        /// Acts on the screen just entered: DISP and BTN light the button that matches the stored
        /// setting, and the LOCK screens enter or leave the lock modes.
        /// </summary>
        private void PostMultiPurposeBtnHandler(object sender, EventArgs<ButtonCS> e)
        {
            if (CurrentNode.ParentFixedMode == MultiPadMode.OPTN)
            {
                if (CurrentMode == MultiPadMode.DISP)
                {
                    // The stored text is parsed and compared with 1, 0.5 and 0 to pick button 1, 2
                    // or 3. A missing or unparseable value resets the backlight to 0.5 and lights
                    // button 2; any other number leaves the toggles as they were.
                    if (SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{_flexcs.SurfaceID}_lcdbacklighting") is string backlightValStrNullable && double.TryParse(backlightValStrNullable, out double backlightVal))
                    {
                        if (backlightVal == 1d)
                        {
                            //Btn1 Toggled
                            MultiPurposeBtn1.IsToggled = MultiPurposeBtn1.TreatAsToggleButton = true;
                            MultiPurposeBtn2.IsToggled = MultiPurposeBtn2.TreatAsToggleButton = false;
                            MultiPurposeBtn3.IsToggled = MultiPurposeBtn3.TreatAsToggleButton = false;
                        }
                        else if (backlightVal == 0.5d)
                        {
                            //Btn2 Toggled
                            MultiPurposeBtn1.IsToggled = MultiPurposeBtn1.TreatAsToggleButton = false;
                            MultiPurposeBtn2.IsToggled = MultiPurposeBtn2.TreatAsToggleButton = true;
                            MultiPurposeBtn3.IsToggled = MultiPurposeBtn3.TreatAsToggleButton = false;
                        }
                        else if (backlightVal == 0d)
                        {
                            //Btn3 Toggled
                            MultiPurposeBtn1.IsToggled = MultiPurposeBtn1.TreatAsToggleButton = false;
                            MultiPurposeBtn2.IsToggled = MultiPurposeBtn2.TreatAsToggleButton = false;
                            MultiPurposeBtn3.IsToggled = MultiPurposeBtn3.TreatAsToggleButton = true;
                        }
                    }
                    else
                    {
                        ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.backlight, 0, 0.5);
                        SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexcs.SurfaceID}_lcdbacklighting", "0.50");
                        //Btn2 Toggled Default
                        MultiPurposeBtn1.IsToggled = MultiPurposeBtn1.TreatAsToggleButton = false;
                        MultiPurposeBtn2.IsToggled = MultiPurposeBtn2.TreatAsToggleButton = true;
                        MultiPurposeBtn3.IsToggled = MultiPurposeBtn3.TreatAsToggleButton = false;
                    }
                    // The rgb messages are sent in every case so the surface shows the toggles
                    // just set.
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.rgb, MultiPurposeBtn1, false);
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.rgb, MultiPurposeBtn2, false);
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.rgb, MultiPurposeBtn3, false);
                }
                else if (CurrentMode == MultiPadMode.BTN)
                {
                    // Lights the button that matches the colour scheme's brightness: Low, Med and
                    // Hgh map to buttons 1, 2 and 3.
                    if (_flexcs.BtnColourScheme.GetBtnBrightness() == ButtonBrightness.BtnBrightnessEnum.Low)
                    {
                        //Btn1 Toggled
                        MultiPurposeBtn1.IsToggled = MultiPurposeBtn1.TreatAsToggleButton = true;
                        MultiPurposeBtn2.IsToggled = MultiPurposeBtn2.TreatAsToggleButton = false;
                        MultiPurposeBtn3.IsToggled = MultiPurposeBtn3.TreatAsToggleButton = false;
                    }
                    else if (_flexcs.BtnColourScheme.GetBtnBrightness() == ButtonBrightness.BtnBrightnessEnum.Med)
                    {
                        //Btn2 Toggled
                        MultiPurposeBtn1.IsToggled = MultiPurposeBtn1.TreatAsToggleButton = false;
                        MultiPurposeBtn2.IsToggled = MultiPurposeBtn2.TreatAsToggleButton = true;
                        MultiPurposeBtn3.IsToggled = MultiPurposeBtn3.TreatAsToggleButton = false;
                    }
                    else if (_flexcs.BtnColourScheme.GetBtnBrightness() == ButtonBrightness.BtnBrightnessEnum.Hgh)
                    {
                        //Btn3 Toggled
                        MultiPurposeBtn1.IsToggled = MultiPurposeBtn1.TreatAsToggleButton = false;
                        MultiPurposeBtn2.IsToggled = MultiPurposeBtn2.TreatAsToggleButton = false;
                        MultiPurposeBtn3.IsToggled = MultiPurposeBtn3.TreatAsToggleButton = true;
                    }
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.rgb, MultiPurposeBtn1, false);
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.rgb, MultiPurposeBtn2, false);
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.rgb, MultiPurposeBtn3, false);
                }
            }
            else if (CurrentNode.ParentFixedMode == MultiPadMode.LOCK)
            {
                // Choosing BTTN locks the buttons; the flag is set before SetLayoutMode, so
                // _flexcs_SurfaceModeChanged finds it already set.
                if (!_isInLockBtnMode && CurrentMode == MultiPadMode.BTTN)
                {
                    _isInLockBtnMode = true;
                    ((FlexDual)_flexcs).SetLayoutMode(SurfaceModes.LockBtns);
                }
                else if (_isInLockBtnMode && e.ItemChanged.IsGetOutOfLockBtnModeBtn)
                {
                    // Only a button flagged IsGetOutOfLockBtnModeBtn ends button lock; the pad
                    // then returns Home.
                    _isInLockBtnMode = false;
                    ((FlexDual)_flexcs).SetLayoutMode(SurfaceModes.Default);
                    SetupCurrentDisplay(HomeBtn);
                }
                else if (!_isInLockAllMode && CurrentMode == MultiPadMode.ALL)
                {
                    // The button that chose ALL becomes the exit button and blinks.
                    _isInLockAllMode = true;
                    e.ItemChanged.IsGetOutOfLockAllModeBtn = e.ItemChanged.ShouldBlink = true;
                    ((FlexDual)_flexcs).SetLayoutMode(SurfaceModes.LockAll);
                }
                else if (_isInLockAllMode && e.ItemChanged.IsGetOutOfLockAllModeBtn)
                {
                    // The assignments chain right to left, so blinking, the exit flag and the
                    // pad's lock-all flag all become false. This pad, and then the other row's pad
                    // on the FlexDual, are redrawn at Home.
                    _isInLockAllMode = e.ItemChanged.IsGetOutOfLockAllModeBtn = e.ItemChanged.ShouldBlink = false;
                    ((FlexDual)_flexcs).SetLayoutMode(SurfaceModes.Default);
                    SetupCurrentDisplay(HomeBtn);
                    //Update Other?
                    if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Top)
                    {
                        ((FlexDual)_flexcs).StripeRowBot.TheMultiPad.SetupCurrentDisplay(((FlexDual)_flexcs).StripeRowBot.TheMultiPad.HomeBtn);
                    }
                    else if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
                    {
                        ((FlexDual)_flexcs).StripeRowTop.TheMultiPad.SetupCurrentDisplay(((FlexDual)_flexcs).StripeRowTop.TheMultiPad.HomeBtn);
                    }
                }
            }
        }
        #endregion
        #region MultiPurposeBtnsHelpers
        /// <summary>
        /// Compares the pressed button with the SLOW, MED and FAST children and sends
        /// "{stripe}_{name}" without a value, for example "M2_dsk1_medium" for MED on a KEY1 RATE
        /// screen of stripe M2.
        /// </summary>
        private void SetRate(ButtonCS btn, String slow = "slow", String medium = "medium", String fast = "fast")
        {
            if (btn == CurrentNode.MenuButtonNodes.First(node => node.ButtonFixedMode == MultiPadMode.SLOW).TheMenuBtn)
            {
                var (stripe, switcherModel) = ActiveStripe;
                string shortCutName = $"{stripe.ToString()}_{slow}";
                _flexcs.ShrtCutGenerator.TriggerShortcutNoValue(shortCutName);
            }
            else if (btn == CurrentNode.MenuButtonNodes.First(node => node.ButtonFixedMode == MultiPadMode.MED).TheMenuBtn)
            {
                var (stripe, switcherModel) = ActiveStripe;
                string shortCutName = $"{stripe.ToString()}_{medium}";
                _flexcs.ShrtCutGenerator.TriggerShortcutNoValue(shortCutName);
            }
            else if (btn == CurrentNode.MenuButtonNodes.First(node => node.ButtonFixedMode == MultiPadMode.FAST).TheMenuBtn)
            {
                var (stripe, switcherModel) = ActiveStripe;
                string shortCutName = $"{stripe.ToString()}_{fast}";
                _flexcs.ShrtCutGenerator.TriggerShortcutNoValue(shortCutName);
            }
        }
        #endregion

        #region Clear LCDS
        /// <summary>
        /// Blanks the plain, prompt and selection layouts and sends each one; the null checks allow
        /// calls before Init, as from the finalizer.
        /// </summary>
        public void ClearOutAllLcds()
        {
            if (_lcdMultiPad != null)
            {
                _lcdMultiPad.ClearAll();
                ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.lcd, _lcdMultiPad.ID, _lcdMultiPad.LcdDisplay.ToString());
            }
            if (_lcdMultiPad2ndDisplay != null)
            {
                _lcdMultiPad2ndDisplay.ClearAll();
                ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.lcd, _lcdMultiPad2ndDisplay.ID, _lcdMultiPad2ndDisplay.LcdDisplay.ToString());
            }
            if (_lcdMultiPad3rdDisplay != null)
            {
                _lcdMultiPad3rdDisplay.ClearAll();
                ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexcs, ProcessOutgoingMsgs.MsgType.lcd, _lcdMultiPad3rdDisplay.ID, _lcdMultiPad3rdDisplay.LcdDisplay.ToString());
            }
        }
        #endregion
        #region Custom Btn Actions
        /// <summary>
        /// Toggle action for REV, PPNG and wBKG. It reads CurrentMode, so it acts only while that
        /// node is current, and checks the grandparent: REV and PPNG flip the background
        /// transition, DSK element 0, when it is BKGD; wBKG flips UpstreamEnabled on DSK 1-4 for
        /// KEY1-KEY4. Changes go through NetUtilities.InvokeIfNecessary.
        /// </summary>
        private void BGKDdotEFFECTdotREVorPPNGorWBG(IFlexCS iflexcs, ButtonCS btn)
        {
            var (stripe, switcherModel) = ActiveStripe;
            if (CurrentMode == MultiPadMode.REV)
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (CurrentNode.ParentFixedNode.ParentFixedNode.ButtonFixedMode == MultiPadMode.BKGD)
                    {
                        // DSKs.First() is the background entry; the flag is read and written back
                        // inverted.
                        switcherModel.TheSwitcherPaneData.DSKs.First().Transition.Reverse = !switcherModel.TheSwitcherPaneData.DSKs.First().Transition.Reverse;
                    }
                });
            }
            else if (CurrentMode == MultiPadMode.PPNG)
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (CurrentNode.ParentFixedNode.ParentFixedNode.ButtonFixedMode == MultiPadMode.BKGD)
                    {
                        switcherModel.TheSwitcherPaneData.DSKs.First().Transition.PingPong = !switcherModel.TheSwitcherPaneData.DSKs.First().Transition.PingPong;
                    }
                });
            }
            else if (CurrentMode == MultiPadMode.wBKG)
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (CurrentNode.ParentFixedNode.ParentFixedNode.ButtonFixedMode == MultiPadMode.KEY1)
                    {
                        // Key n toggles DSK element n, the same numbering SetupEffectSLCT and
                        // PrepareZPriority use.
                        var dskmodel = switcherModel.TheSwitcherPaneData.DSKs.ElementAt(1);
                        dskmodel.UpstreamEnabled = !dskmodel.UpstreamEnabled;
                    }
                    else if (CurrentNode.ParentFixedNode.ParentFixedNode.ButtonFixedMode == MultiPadMode.KEY2)
                    {
                        var dskmodel = switcherModel.TheSwitcherPaneData.DSKs.ElementAt(2);
                        dskmodel.UpstreamEnabled = !dskmodel.UpstreamEnabled;
                    }
                    else if (CurrentNode.ParentFixedNode.ParentFixedNode.ButtonFixedMode == MultiPadMode.KEY3)
                    {
                        var dskmodel = switcherModel.TheSwitcherPaneData.DSKs.ElementAt(3);
                        dskmodel.UpstreamEnabled = !dskmodel.UpstreamEnabled;
                    }
                    else if (CurrentNode.ParentFixedNode.ParentFixedNode.ButtonFixedMode == MultiPadMode.KEY4)
                    {
                        var dskmodel = switcherModel.TheSwitcherPaneData.DSKs.ElementAt(4);
                        dskmodel.UpstreamEnabled = !dskmodel.UpstreamEnabled;
                    }
                });
            }
        }
        /// <summary>
        /// ToPV sends "{stripe}_copy_to_previz" and FrPV "{stripe}_load_from_previz", both without
        /// a value; on stripe M2 ToPV sends "M2_copy_to_previz".
        /// </summary>
        private void SetPRVZ(IFlexCS iflexcs, ButtonCS btn)
        {
            var (stripe, switcherModel) = ActiveStripe;
            string shortCutName = String.Empty;
            if (CurrentMode == MultiPadMode.ToPV)
            {
                shortCutName = stripe.ToString() + "_copy_to_previz";
                _flexcs.ShrtCutGenerator.TheShortcuts.TriggerShortcut(shortCutName);
            }
            else if (CurrentMode == MultiPadMode.FrPV)
            {
                shortCutName = stripe.ToString() + "_load_from_previz";
                _flexcs.ShrtCutGenerator.TheShortcuts.TriggerShortcut(shortCutName);
            }
        }
        #endregion
    }
}
