/*
 * Drives one switcher row (top or bottom) of a FlexDual control surface. It tracks which stripe
 * the row controls (Main, an ME or Pre Viz), which utility-delegate layer is active and which bank
 * is active, and keeps the row's buttons, LCDs and T-bar in step with those choices. The
 * constructor restores the stripe from the session and builds the display manager, multi-pad,
 * mappable utility and T-bar handler. Init binds the surface buttons and LEDs and must run before
 * PostInit, which hooks the T-bar analog and refreshes the LCDs. UtilDel_ButtonPressedChanged,
 * SetStripe and SetBank change the private mode fields, toggle the matching buttons radio-style
 * and push the change to the colour scheme, LCDs and state UI. Stripe changes are saved to the
 * session, sent as a macro shortcut and announced through StripeModeChanged, which the T-bar
 * handler listens to.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;


    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.Shortcuts;
    using Components.UI.Switcher;
    using Components.UI.Switcher.Entities;
    using Components.UI.Switcher.Interfaces.Constants;

    using Modules.UI.Utilities;


    /// <summary>
    /// The behaviour of the switcher and UtilityDelegates when on the Most top/bottom stripe
    /// </summary>
    public class StripeRow : ISetStripeCSButtonNames, IDisposable
    {
        /// <summary>
        /// Row position flags; cast to int, Bottom is 1 and Top is 2, and those integers are what
        /// UtilDel_ButtonPressedChanged passes to SetLayerModePerStripe. Default shares its value
        /// with None.
        /// </summary>
        [Flags]
        public enum StripeRowType
        {
            None = 0,
            Bottom = 1,
            Top = 2,
            // The name the FlexDual display manager uses for None.
            Default = None,
        }

        /// <summary>
        /// Utility-delegate layers, one bit each; the class compares them with ==, so a combined
        /// value matches no branch in UtilDel_ButtonPressedChanged and leaves the stored mode as it
        /// was.
        /// </summary>
        [Flags]
        public enum UtilDelMode
        {
            macro = 1,
            c = 2,
            d = 4,
            key1 = 8,
            key2 = 16,
            key3 = 32,
            key4 = 64,
            stripe = 128,
            /// <summary>
            /// Selects the mappable utility-delegate buttons instead of a fixed one; SetBank(int)
            /// consults the per-option bank tables only in this mode.
            /// </summary>
            mappable_util_delegates = 256,
            none = 512
        }

        #region Members

        /// <summary>
        /// Bound to this row's position in the constructor; Init gives it the row's LCD indexes and
        /// ClearOutLcds wipes it.
        /// </summary>
        private IDisplayManager _lcdDisplayManager;

        /// <summary>
        /// Constructed with this row, given its eleven buttons in Init and started in PostInit.
        /// </summary>
        private MultiPad _multiPad;

        /// <summary>
        /// Created only in Init, so it is null until Init runs; PostInit dereferences it and
        /// Dispose guards it with ?.
        /// </summary>
        private TBarLEDs _tbarLeds;

        private readonly FlexDual _flexdual;

        /// <summary>
        /// Backing field for StripeMode; write through the property so the change is persisted and
        /// sent as a macro shortcut.
        /// </summary>
        private Stripe _stripeMode;

        /// <summary>
        /// Set to Default in the constructor and written nowhere else in this class.
        /// </summary>
        private NxGenCS.SurfaceModes _surfaceMode;

        /// <summary>
        /// Backing field for BankMode; starts at Bank1 and changes through SetBank.
        /// </summary>
        private NxGenCS.Bank _bankMode;

        /// <summary>
        /// Starts as stripe, which Init reflects by toggling StripeUtilDel on.
        /// </summary>
        private UtilDelMode _utilDelMode;

        private NxGenCS.TransitionDelegates _flexCSTransdelegates;

        /// <summary>
        /// Created last in the constructor; Init subscribes it to StripeModeChanged and PostInit to
        /// the T-bar analog.
        /// </summary>
        private TBarHandler _tbarHandler = null;

        private readonly Shortcuts _shortCuts;

        /// <summary>
        /// Receives this row in its constructor; UtilDel_ButtonPressedChanged resets it and
        /// SetBank(int) reads its selected option.
        /// </summary>
        private MappableUtil _mappableUtil = null;

        /// <summary>
        /// False while Init is running and true once it completes; exposed through
        /// HasStripeRowInited.
        /// </summary>
        private bool _hasStripeRowInited = false;

        /// <summary>
        /// Per-stripe layer mode for the stripes this surface has, filled in the constructor; the
        /// LayerModePerStripe property hands out this same instance.
        /// </summary>
        private Dictionary<Stripe, UtilDelMode> _LayerModePerStripe = null;
        #endregion


        #region Init
            /// <summary>
            /// Order matters: _flexdual and StripeRowNum are set before StripeMode, because the
            /// StripeMode setter builds the shortcut name and the session key from them.
            /// </summary>
            public StripeRow(FlexDual flexDual, StripeRowType stripeLoc)
            {
                _flexdual = flexDual;
                StripeRowNum = stripeLoc;

                // Reads back the value the StripeMode setter saved under the same key, e.g.
                // "flexdual_3_Top_stripe_mode" for the top row of surface 3.
                var strStripeModeTop = SessionHandler.GetSessionHandler().GetAttribute(string.Format("flexdual_{0}_{1}_stripe_mode", flexDual.SurfaceID, stripeLoc.ToString()));

                Stripe stripeMode;

                // Enum.TryParse reads the text the setter writes with value.ToString(), so a saved
                // stripe round-trips; a missing or unreadable value falls back to Stripe.main.
                if (strStripeModeTop != null && !string.IsNullOrEmpty(strStripeModeTop) && Enum.TryParse(strStripeModeTop, out stripeMode))
                {
                    StripeMode = stripeMode;
                }
                else
                {
                    // Assigning through the property runs the setter, which persists the value and
                    // sends the shortcut only if it differs from the field's current value.
                    StripeMode = Stripe.main;
                }

                // starting with a surface mode of normal
                _surfaceMode = NxGenCS.SurfaceModes.Default;

                // starting with bank1 
                _bankMode = NxGenCS.Bank.Bank1;

                // Init toggles StripeUtilDel on only while the mode is still stripe, so a
                // TheUtilDelegateMode change before Init skips that.
                _utilDelMode = UtilDelMode.stripe;

                // default trans delegates to background
                _flexCSTransdelegates = NxGenCS.TransitionDelegates.background;

                // MappableUtil and MultiPad receive this row before any buttons are bound; they
                // get their buttons later, in PostInit and Init.
                _mappableUtil = new MappableUtil(flexDual, this);

                // The display manager is created with the row position only; its LCD indexes come
                // in Init.
                _lcdDisplayManager = new FlexDualDisplayManager(flexDual, stripeLoc);

                _multiPad = new MultiPad(flexDual, this);

                _shortCuts = Shortcuts.GetShortcuts();

                // Every stripe starts in key1. An indexer lookup for a stripe the surface lacks,
                // such as me5 on a four-ME surface, throws KeyNotFoundException.
                _LayerModePerStripe = new Dictionary<Stripe, UtilDelMode>()
                {
                    {  Stripe.main, UtilDelMode.key1 },
                    {  Stripe.me1, UtilDelMode.key1 },
                    {  Stripe.me2, UtilDelMode.key1 },
                    {  Stripe.me3, UtilDelMode.key1 },
                    {  Stripe.me4, UtilDelMode.key1 }
                };

                // The optional stripes here follow _flexdual.MECount, whereas SetStripe reads the
                // ME count from the column list.
                if (_flexdual.MECount == 8)
                {
                    _LayerModePerStripe.Add(Stripe.me5, UtilDelMode.key1 );
                    _LayerModePerStripe.Add(Stripe.me6, UtilDelMode.key1 );
                    _LayerModePerStripe.Add(Stripe.me7, UtilDelMode.key1 );
                    _LayerModePerStripe.Add(Stripe.me8, UtilDelMode.key1 );
                }

                if (_flexdual.HasPreviz)
                {
                    _LayerModePerStripe.Add(Stripe.previz, UtilDelMode.key1);
                }
                
                // Created last but before Init, which needs it for the StripeModeChanged
                // subscription; Dispose(true) also dereferences it.
                _tbarHandler = new TBarHandler(_flexdual, StripeRowNum);
            }

            /// <summary>
            /// The finalizer only calls Dispose(false); the displays are cleared by Dispose(true),
            /// so the display managers are not touched during finalization.
            /// </summary>
            ~StripeRow()
            {
                Dispose(false);
            }

            /// <summary>
            /// Dispose(true) releases the displays and T-bar objects, and SuppressFinalize keeps
            /// the finalizer from running afterwards.
            /// </summary>
            public void Dispose()
            {
                // Dispose of unmanaged resources.
                Dispose(true);

                // Suppress finalization.
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Guards Dispose(bool) so any later call, from Dispose or the finalizer, does nothing.
            /// </summary>
            private bool isDisposed = false;

            /// <summary>
            /// The disposing path releases in the order LCDs, T-bar handler, T-bar LEDs.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (isDisposed)
                {
                    return;
                }

                // _tbarLeds is created in Init, so it is skipped when disposing before Init.
                if (disposing)
                {
                    // Clear out all Multi-Purpose Display.
                    this.ClearOutLcds();
                    this._tbarHandler.Dispose();
                    this._tbarLeds?.Dispose();
                }

                isDisposed = true;
            }
            /// <summary>
            /// Binds this row to the surface's controls; it must follow the constructor and precede
            /// PostInit. The -= before += keeps exactly one StripeModeChanged subscription however
            /// many times Init runs. HasStripeRowInited reads false until the last line, so callers
            /// can tell a row that is still being bound.
            /// </summary>
            public void Init()
            {
                _hasStripeRowInited = false;
                StripeModeChanged -= this._tbarHandler.StripeModeChanged;
                StripeModeChanged += this._tbarHandler.StripeModeChanged;

                // Initialising 2 T-bar indicator LEDs per surface
                _tbarLeds = new TBarLEDs(_flexdual, StripeRowNum == StripeRowType.Bottom ? 0 : 1, StripeRowNum);
                // Works on the LEDs just created, reached through the TbarLeds property; the
                // bottom row got LED index 0 and every other row value index 1.
                TbarLeds.ResetItemsDuringConnection();

                // Resets the TbarModeValue to none on commence/stop of connections, preventing the 'memory' of previous mode.
                TbarHandler.ResetIInitFlexTbarValue();

                // The eleven controls are looked up by name for this row and passed positionally:
                // five multipurpose buttons, then macro, mem, comp, home, pageup and pagedown. The
                // order must match MultiPad.Init's parameters.
                _multiPad.Init(this._flexdual.SurfaceCntrlLoader.GetBtnCS("multipurpose1", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("multipurpose2", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("multipurpose3", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("multipurpose4", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("multipurpose5", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("macro", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("mem", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("comp", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("home", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("pageup", StripeRowNum),
                    this._flexdual.SurfaceCntrlLoader.GetBtnCS("pagedown", StripeRowNum)                    
                    );

                // Fixed buttons 1 to 8 map in order to macro, C, D, key 1 to 4 and stripe.
                // UtilDel_ButtonPressedChanged toggles them by these names and passes their Index
                // to SetLayerModePerStripe.
                MacroUtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn1", StripeRowNum);
                CUtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn2", StripeRowNum);
                DUtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn3", StripeRowNum);
                Key1UtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn4", StripeRowNum);
                Key2UtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn5", StripeRowNum);
                Key3UtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn6", StripeRowNum);
                Key4UtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn7", StripeRowNum);
                StripeUtilDel = _flexdual.SurfaceCntrlLoader.GetBtnCS("utility_del_btn8", StripeRowNum);

                // Only the stripe button is toggled here to show the starting mode; the other
                // fixed buttons are not touched.
                if (this._utilDelMode == UtilDelMode.stripe)
                {
                    StripeUtilDel.IsToggled = true;
                }

                // Initialising LCD buttons on BOTTOM Switcher Row
                if (StripeRowNum == StripeRowType.Bottom)
                {
                    _lcdDisplayManager.Init(new int[] { 1, 3, 6 });
                }
                // Initialising LCD buttons on TOP Switcher Row
                else if (StripeRowNum == StripeRowType.Top)
                {
                    _lcdDisplayManager.Init(new int[] { 0, 2, 5 });
                }

                // A row of None skips both LCD branches above and is still marked as initialised
                // here.
                _hasStripeRowInited = true;
            }

            // Performed after surface.init
            // registering to user input
            public void PostInit()
            {
                // Init must have run first: _tbarLeds is dereferenced when subscribing to the
                // T-bar below.
                _lcdDisplayManager.UpdateUtilityRowAndSwitcherRows();
                // The mappable utility gets this row's mappable_utility_delegates group, the same
                // group MappableUtilityDelegateBtnToggle toggles.
                _mappableUtil.Init(_flexdual.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "mappable_utility_delegates", StripeRowNum));
                _multiPad.PostInit();

                // Toggles the button of the starting bank and updates the bank colours.
                SetBankUiColour();

                // The LEDs and the handler both subscribe to this row's T-bar analog, so each
                // T-bar move reaches both.
                _flexdual.SurfaceCntrlLoader.GetAnalog("tbar", StripeRowNum).AnalogChanged += _tbarLeds.AnalogHasChanged;
                _flexdual.SurfaceCntrlLoader.GetAnalog("tbar", StripeRowNum).AnalogChanged += _tbarHandler.AnalogHasChanged;

                // The handler is initialised once its analog subscription is in place.
                _tbarHandler.Init();
            }

        #endregion
            
            #region Utility Delegate

                /// <summary>
                /// Utility-row button names for each stripe, required by ISetStripeCSButtonNames,
                /// running from Main on button 1 to Pre Viz on button 10.
                /// </summary>
                public string MainBtnName { get; } = "utilrow_btn1";

                public string Me1BtnName { get; } = "utilrow_btn2";

                public string Me2BtnName { get; } = "utilrow_btn3";

                public string Me3BtnName { get; } = "utilrow_btn4";

                public string Me4BtnName { get; } = "utilrow_btn5";

                public string Me5BtnName { get; } = "utilrow_btn6";

                public string Me6BtnName { get; } = "utilrow_btn7";

                public string Me7BtnName { get; } = "utilrow_btn8";

                public string Me8BtnName { get; } = "utilrow_btn9";

                public string PreVizBtnName { get; } = "utilrow_btn10";

                /// <summary>
                /// Only UpdateOnUtilityRow takes this lock.
                /// </summary>
                private object lockMe = new object();


                /// <summary>
                /// Entry point for a utility-delegate press. Each recognised mode stores itself and
                /// toggles its own button radio-style. Every mode except mappable resets the
                /// mappable utility before re-toggling the mappable buttons. C, D and key 1 to 4
                /// also report their button's Index and the row as an integer to
                /// SetLayerModePerStripe.
                /// </summary>
                internal void UtilDel_ButtonPressedChanged(UtilDelMode utilDelMode) // updates the utilies delegate mode
                {
                    if (utilDelMode == UtilDelMode.macro)
                    {
                        _utilDelMode = UtilDelMode.macro;
                        UtilityDelegateBtnToggle(this.MacroUtilDel.Name);
                        // Reset runs before MappableUtilityDelegateBtnToggle so the mappable
                        // buttons are redrawn from the state Reset leaves.
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.c)
                    {
                        _utilDelMode = UtilDelMode.c;
                        // Example: pressing C on the top row passes CUtilDel.Index and 2, the
                        // integer value of StripeRowType.Top.
                        _flexdual.SetLayerModePerStripe(CUtilDel.Index, (int)StripeRowNum);
                        UtilityDelegateBtnToggle(this.CUtilDel.Name);
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.d)
                    {
                        _utilDelMode = UtilDelMode.d;
                        _flexdual.SetLayerModePerStripe(DUtilDel.Index, (int)StripeRowNum);
                        UtilityDelegateBtnToggle(DUtilDel.Name);
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.key1)
                    {
                        _utilDelMode = UtilDelMode.key1;
                        _flexdual.SetLayerModePerStripe(Key1UtilDel.Index, (int)StripeRowNum);
                        UtilityDelegateBtnToggle(Key1UtilDel.Name);
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.key2)
                    {
                        _utilDelMode = UtilDelMode.key2;
                        _flexdual.SetLayerModePerStripe(Key2UtilDel.Index, (int)StripeRowNum);
                        UtilityDelegateBtnToggle(Key2UtilDel.Name);
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.key3)
                    {
                        _utilDelMode = UtilDelMode.key3;
                        _flexdual.SetLayerModePerStripe(Key3UtilDel.Index, (int)StripeRowNum);
                        UtilityDelegateBtnToggle(Key3UtilDel.Name);
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.key4)
                    {
                        _utilDelMode = UtilDelMode.key4;
                        _flexdual.SetLayerModePerStripe(Key4UtilDel.Index, (int)StripeRowNum);
                        UtilityDelegateBtnToggle(Key4UtilDel.Name);
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.stripe)
                    {
                        _utilDelMode = UtilDelMode.stripe;
                        UtilityDelegateBtnToggle(StripeUtilDel.Name);
                        this.TheMappableUtil.Reset();
                        MappableUtilityDelegateBtnToggle();
                    }

                    else if (utilDelMode == UtilDelMode.mappable_util_delegates)
                    {
                        _utilDelMode = UtilDelMode.mappable_util_delegates;
                        // Mappable mode skips Reset, so the current mappable selection survives
                        // and stays toggled, while no fixed button name is passed to the fixed-row
                        // toggle.
                        UtilityDelegateBtnToggle(string.Empty);
                        MappableUtilityDelegateBtnToggle();
                    }

                    // These three refreshes run for every input, including a value that matched no
                    // branch above.
                    _lcdDisplayManager.UpdateUtilityRowButtons(true);
                    _flexdual.BtnColourScheme.UpdateUtilityDelegate(StripeRowNum);
                    _flexdual.BtnColourScheme.UpdateMappableUtilityDelegate(StripeRowNum);
                    // Follow-up by mode: C, D and key 1 to 4 refresh the surface by stripe, stripe
                    // redraws the stripe selection on the utility row, and macro and mappable mode
                    // do neither.
                    if (_utilDelMode != UtilDelMode.macro && _utilDelMode != UtilDelMode.stripe)
                    {
                        if (_utilDelMode != UtilDelMode.mappable_util_delegates) // to stop repetitive updates
                            TheStateUIChanges.UpdateCSByStripe(true);
                    }
                    else if (_utilDelMode == UtilDelMode.stripe)
                    {
                        UpdateStripeOnUtilityRow();
                    }
                }

                /// <summary>
                /// Toggles the utirow buttons whose trailing name number is in indexes and
                /// untoggles the rest; e.g. indexes {2, 5} toggles the buttons whose names end in 2
                /// and 5. A button flagged TreatAsButton ends with exactly one release handler,
                /// because the handler is removed before it is added. An unflagged button loses the
                /// handler.
                /// </summary>
                internal void UpdateOnUtilityRow(params int[] indexes)
                {
                    lock (lockMe)
                    {
                        TheMappableUtil.UtilRow.UnToggleAllBtns();

                        this._flexdual.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "utirow", this.StripeRowNum).ForEach(btnUtilRow =>
                        {
                            btnUtilRow.IsToggled = indexes.Any(i => i == btnUtilRow.Name.ExtractNumberAtEnd());
                            if (btnUtilRow.TreatAsButton)
                            {
                                btnUtilRow.ButtonPressedChanged -= BtnUtilRow_ButtonPressedChanged;
                                btnUtilRow.ButtonPressedChanged += BtnUtilRow_ButtonPressedChanged;
                            }
                            else
                            {
                                btnUtilRow.ButtonPressedChanged -= BtnUtilRow_ButtonPressedChanged;
                            }
                        });

                        // Schedules the mappable options event about 77 ms later on a continuation
                        // that does not take lockMe; this method returns without waiting for it.
                        Task.Delay(77).ContinueWith(_ => this._mappableUtil.ForceEventOnMapUtilDelOptionsChanged());
                    }
                }

                /// <summary>
                /// One-shot handler: on release it fires the mappable options event, unsubscribes
                /// itself and clears TreatAsButton. The button is handled again only after it is
                /// flagged again and UpdateOnUtilityRow runs.
                /// </summary>
                private void BtnUtilRow_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
                {
                    if (e.ItemChanged.IsBtnPressed == false)
                    {
                        this._mappableUtil.ForceEventOnMapUtilDelOptionsChanged();
                        e.ItemChanged.ButtonPressedChanged -= BtnUtilRow_ButtonPressedChanged;
                        e.ItemChanged.TreatAsButton = false;
                    }
                }

                /// <summary>
                /// Selects the utility-row button of the current stripe. The list holds the ME
                /// columns with Main first and Pre Viz last when its tab is shown, padded at the
                /// front to 24 entries, and a stripe's button number is its index plus 1. E.g. four
                /// MEs with Pre Viz give six real entries and 18 pads, so Main maps to
                /// utilrow_btn19 and ME 1 to utilrow_btn20.
                /// </summary>
                internal void UpdateStripeOnUtilityRow()
                {
                    // Each ME column's Id is parsed to a Stripe ignoring case; Enum.Parse throws
                    // if an Id names no Stripe member.
                    var listNotModel = ColumnList.GetColumnList().GetColumnByType(ColumnType.Mes).Select(col => new am<Stripe, string>(Enum.Parse<Stripe>(col.Id, true), col.CustomShortName)).ToList();
                    listNotModel.Insert(0, new am<Stripe, string>(Stripe.main, "Main"));
                    if (Versioning.ShowPrevizTab)
                    {
                        listNotModel.Add(new am<Stripe, string>(Stripe.previz, "Pre Viz"));
                    }

                    // Padding goes at the front so the real entries occupy the last slots; a list
                    // of 24 or more entries is left as it is.
                    while (listNotModel.Count < 24)
                    {
                        listNotModel.Insert(0, new am<Stripe, string>(default, string.Empty));
                    }

                    // Only element 0 of DeconstructFlags' result is compared, so with several
                    // flags set only one of them picks the button.
                    if (ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.main)
                    {
                        // FindIndex returns -1 for a stripe missing from the list, which builds
                        // the name utilrow_btn0; the null check skips the call when no button
                        // comes back.
                        var button = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.main) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            _flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    

                    if (ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me1)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me1) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    

                    if (ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me2)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me2) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    

                    // ME 3 needs more than two MEs, ME 4 more than three, ME 5 to ME 8 exactly
                    // eight and Pre Viz a surface with previz, so a stored stripe the surface
                    // lacks selects no button.
                    if (this._flexdual.MECount > 2 && ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me3)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me3) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    

                    if (this._flexdual.MECount > 3 && ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me4)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me4) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    

                    if (this._flexdual.MECount == 8 && ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me5)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me5) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    
                    
                    if (this._flexdual.MECount == 8 && ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me6)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me6) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                   

                    if (this._flexdual.MECount == 8 && ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me7)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me7) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                 

                    if (this._flexdual.MECount == 8 && ControlsHelper.DeconstructFlags(this.StripeMode)[0] == Stripe.me8)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.me8) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    

                    if (_flexdual.HasPreviz && ControlsHelper.DeconstructFlags(StripeMode)[0] == Stripe.previz)
                    {
                        var button = this._flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (listNotModel.FindIndex((find) => find.Id == Stripe.previz) + 1).ToString(), this.StripeRowNum);
                        if (button != null)
                        {
                            this._flexdual.SelectAndDeSelectSwitcherButtons(new List<ButtonCS>() { button }, StripeRowNum);
                        }
                    }
                    // The DSK row colours are refreshed even when no button was selected above.
                    _flexdual.BtnColourScheme.UpdateDskRowForStripe(StripeRowNum);
                }


                /// <summary>
                /// Radio-style toggle over this row's utility_delegates group: the button named
                /// strBtnName is toggled and all others untoggled. A null or empty group does
                /// nothing.
                /// </summary>
                private void UtilityDelegateBtnToggle(string strBtnName)
                {
                    var listButtonsCS = _flexdual.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "utility_delegates", StripeRowNum);
                    if (listButtonsCS != null && listButtonsCS.Count > 0)
                    {
                        foreach (var btn in listButtonsCS)
                        {
                            if (btn.Name.FastEquals(strBtnName))
                            {
                                btn.IsToggled = true;
                            }
                            else
                            {
                                btn.IsToggled = false;
                            }
                        }
                    }
                }

                /// <summary>
                /// Toggles only the mappable button equal (==) to MapUtilDelBtnSelected and
                /// untoggles the rest; with no selection every mappable button ends untoggled.
                /// </summary>
                private void MappableUtilityDelegateBtnToggle()
                {
                    var listButtonsCS = _flexdual.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "mappable_utility_delegates", StripeRowNum);
                    if (listButtonsCS != null && listButtonsCS.Count > 0)
                    {
                        foreach (var btn in listButtonsCS)
                        {
                            if (this.TheMappableUtil.MapUtilDelBtnSelected != null && btn == this.TheMappableUtil.MapUtilDelBtnSelected)
                            {
                                btn.IsToggled = true;
                            }
                            else
                            {
                                btn.IsToggled = false;
                            }
                        }
                    }
                }
                #endregion

            #region Stripe
                /// <summary>
                /// Set the stripe mode , Main / ME 1 / ME 2 / ME 3 / ME 4
                /// Base methodology of stripe mode
                /// </summary>
                /// <param name="iMAME"></param>
                public void SetStripe(int iMAME, bool force = false)
                {
                // Index mapping: 0 is Main and 1 to 4 are ME 1 to 4. With four ME columns, 5 is
                // Pre Viz when its tab is shown; with eight, 5 to 8 are ME 5 to 8 and 9 is Pre
                // Viz. The chosen bit is set and every other bit handled here is cleared, while
                // bits not handled for this ME count keep their old value.
                var mesCount = ColumnList.GetColumnList().GetColumnByType(ColumnType.Mes).Count;

                    // Kept so that an index selecting nothing leaves the previous stripe instead
                    // of an empty one.
                    var strOldStripe = StripeMode;
                var newStripe = StripeMode;
                    if (iMAME == 0)
                    {
                        newStripe = newStripe | Stripe.main;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.main;
                    }

                    if (iMAME == 1)
                    {
                        newStripe = newStripe | Stripe.me1;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me1;
                    }


                    if (iMAME == 2)
                    {
                        newStripe = newStripe | Stripe.me2;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me2;
                    }

                    if (iMAME == 3)
                    {
                        newStripe = newStripe | Stripe.me3;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me3;
                    }

                    if (iMAME == 4)
                    {
                        newStripe = newStripe | Stripe.me4;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me4;
                    }
                    // Only four and eight ME columns are handled past ME 4; any other count leaves
                    // ME 5 to 8 and Pre Viz as they were.
                    if (mesCount == 4)
                    {
                    if (Versioning.ShowPrevizTab)
                    {
                        if (iMAME == 5)
                        {
                            newStripe = newStripe | Stripe.previz;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.previz;
                        }
                    }
                    }

                    else if (mesCount == 8)
                    {
                        if (iMAME == 5)
                        {
                            newStripe = newStripe | Stripe.me5;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me5;
                        }

                        if (iMAME == 6)
                        {
                            newStripe = newStripe | Stripe.me6;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me6;
                        }

                        if (iMAME == 7)
                        {
                            newStripe = newStripe | Stripe.me7;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me7;
                        }

                        if (iMAME == 8)
                        {
                            newStripe = newStripe | Stripe.me8;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me8;
                        }

                        if (Versioning.ShowPrevizTab)
                        {
                            if (iMAME == 9)
                            {
                                newStripe = newStripe | Stripe.previz;
                            }
                            else
                            {
                                newStripe = newStripe & ~Stripe.previz;
                            }
                        }
                    }

                // Example: from me2 with four MEs, SetStripe(0) sets main and clears me1 to me4,
                // giving main. SetStripe(5) with the Pre Viz tab hidden clears every handled bit;
                // if nothing else was set the result is 0, so StripeMode stays me2.
                newStripe = newStripe & ~Stripe.none;
                StripeMode = (int)newStripe == 0 ? strOldStripe : newStripe;
                // The utility row and StripeModeChanged listeners are refreshed on every call,
                // even when StripeMode did not change; only the setter's persistence depends on a
                // change.
                UpdateStripeOnUtilityRow();
                    OnStripeModeChanged();
                
                // Writes the stripe value to trace listeners with "StripeMode" as the category.
                Trace.WriteLine(StripeMode, "StripeMode");
                }

                /// <summary>
                /// Sets the Stripe using a string, similar to the event call from the macros
                /// </summary>
                /// <param name="MAME">Mix Affects Main, Me 1, Me 2, Upto Me Max Count</param>
                /// <returns></returns>
                public bool SetStripe(string MAME)
                {
                // String form of SetStripe(int), matching main, me1 to me8 and previz through
                // FastEquals, with the same ME-count and Pre Viz rules. An unknown name clears
                // every handled bit, so the old stripe is kept unless an unhandled bit remains.
                // The method returns true whenever it completes.
                var mesCount = ColumnList.GetColumnList().GetColumnByType(ColumnType.Mes).Count;

                var strOldStripe = StripeMode;

                var newStripe = StripeMode;

                    if (MAME.FastEquals("main", true))
                    {
                        newStripe = newStripe | Stripe.main;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.main;
                    }

                    if (MAME.FastEquals("me1", true))
                    {
                        newStripe = newStripe | Stripe.me1;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me1;
                    }


                    if (MAME.FastEquals("me2", true))
                    {
                        newStripe = newStripe | Stripe.me2;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me2;
                    }

                    if (MAME.FastEquals("me3", true))
                    {
                        newStripe = newStripe | Stripe.me3;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me3;
                    }

                    if (MAME.FastEquals("me4", true))
                    {
                        newStripe = newStripe | Stripe.me4;
                    }
                    else
                    {
                        newStripe = newStripe & ~Stripe.me4;
                    }
                    if (mesCount == 4)
                    {
                    if (Versioning.ShowPrevizTab)
                    {
                        if (MAME.FastEquals("previz", true))
                        {
                            newStripe = newStripe | Stripe.previz;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.previz;
                        }
                    }
                    }

                    else if (mesCount == 8)
                    {

                        if (MAME.FastEquals("me5", true))
                        {
                            newStripe = newStripe | Stripe.me5;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me5;
                        }

                        if (MAME.FastEquals("me6", true))
                        {
                            newStripe = newStripe | Stripe.me6;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me6;
                        }

                        if (MAME.FastEquals("me7", true))
                        {
                            newStripe = newStripe | Stripe.me7;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me7;
                        }

                        if (MAME.FastEquals("me8", true))
                        {
                            newStripe = newStripe | Stripe.me8;
                        }
                        else
                        {
                            newStripe = newStripe & ~Stripe.me8;
                        }

                        if (Versioning.ShowPrevizTab)
                        {
                            if (MAME.FastEquals("previz", true))
                            {
                                newStripe = newStripe | Stripe.previz;
                            }
                            else
                            {
                                newStripe = newStripe & ~Stripe.previz;
                            }
                        }
                    }

                newStripe = newStripe & ~Stripe.none;

                // Comparing with the literal 0 compiles because C# converts 0 implicitly to any
                // enum type; a zero result restores the stripe held before the call.
                StripeMode = newStripe == 0 ? strOldStripe : newStripe;

                    UpdateStripeOnUtilityRow();
                    OnStripeModeChanged();
                    Trace.WriteLine(StripeMode, "StripeMode");
                
                    return true;
                }

                public Stripe StripeMode
                {
                    get { return _stripeMode; }
                    // Acts only on a real change. The value is sent as the top-row macro shortcut,
                    // or as the bottom one for any other row value. It is saved under the session
                    // key the constructor reads, so a later StripeRow for this surface and row
                    // starts on it.
                    private set
                    {
                        if (_stripeMode != value)
                        {
                            _stripeMode = value;                         
                            if (StripeRowNum == StripeRowType.Top)
                            {
                                Shortcuts.GetShortcuts().SendShortcutToMacro("flexdual_set_stripe_delegate_top" , value.ToString());
                            }
                            else
                            {
                                Shortcuts.GetShortcuts().SendShortcutToMacro("flexdual_set_stripe_delegate_bot", value.ToString());
                            }

                            SessionHandler.GetSessionHandler().SetAttribute(
                                      string.Format("flexdual_{0}_{1}_stripe_mode", _flexdual.SurfaceID, StripeRowNum.ToString()),
                                  value.ToString(), false);

                        }
                    }
                }

                /// <summary>
                /// Raised at the end of every SetStripe call with a null sender and empty args;
                /// Init subscribes the T-bar handler.
                /// </summary>
                public event EventHandler StripeModeChanged;

                #region Switcher Selection


                private void OnStripeModeChanged()
                {
                    if (StripeModeChanged != null)
                    {
                        StripeModeChanged(null, EventArgs.Empty);
                    }
                }
                #endregion
                #endregion

            #region Bank
                /// <summary>
                /// Banking modes for the switchers.
                /// </summary>
                public NxGenCS.Bank BankMode
                {
                    get { return _bankMode; }
                    // Unlike StripeMode, every assignment raises BankChanged, even with an
                    // unchanged value, and nothing is persisted.
                    set
                    {
                        _bankMode = value;
                        OnBankChanged();

                    }
                }

                /// <summary>
                /// Changes the stored mode only; unlike UtilDel_ButtonPressedChanged it toggles no
                /// buttons and refreshes no LCDs or colours.
                /// </summary>
                public UtilDelMode TheUtilDelegateMode
                {
                    get { return _utilDelMode; }
                    set { _utilDelMode = value; }
                }

                public event EventHandler BankChanged;

                /// <summary>
                /// Raises BankChanged with this row as the sender.
                /// </summary>
                private void OnBankChanged()
                {
                    if (BankChanged != null)
                    {
                        BankChanged(this, EventArgs.Empty);
                    }
                }

                /// <summary>
                /// The eight fixed utility-delegate buttons are assigned in Init and are null
                /// before it.
                /// </summary>
                public ButtonCS MacroUtilDel { get; private set; }

                public ButtonCS CUtilDel { get; private set; }

                public ButtonCS DUtilDel { get; private set; }

                public ButtonCS Key1UtilDel { get; private set; }

                public ButtonCS Key2UtilDel { get; private set; }

                public ButtonCS Key3UtilDel { get; private set; }

                public ButtonCS Key4UtilDel { get; private set; }

                public ButtonCS StripeUtilDel { get; private set; }

                /// <summary>
                /// Always the Default value set in the constructor, since nothing in this class
                /// writes _surfaceMode.
                /// </summary>
                public NxGenCS.SurfaceModes SurfaceMode
                {
                    get { return _surfaceMode; }
                }

                /// <summary>
                /// Null until Init creates the LEDs.
                /// </summary>
                public TBarLEDs TbarLeds
                {
                    get
                    {
                        return _tbarLeds;
                    }
                }

                public MultiPad TheMultiPad
                {
                    get { return this._multiPad; }
                }

                public TBarHandler TbarHandler
                {
                    get { return _tbarHandler; }
                }

                /// <summary>
                /// Changing the row after construction does not rebind the display manager or T-bar
                /// handler, which were given the position when they were created.
                /// </summary>
                public StripeRowType StripeRowNum { get; set; }

                public IDisplayManager LcdDispMan
                {
                    get { return _lcdDisplayManager; }
                }

                public Dictionary<Stripe, UtilDelMode> LayerModePerStripe
                {
                    get { return _LayerModePerStripe; }
                }

                /// <summary>
                /// Must be set before UtilDel_ButtonPressedChanged runs for C, D or key modes and
                /// before SetBank(Bank, bool) runs, since both call it directly.
                /// </summary>
                public IStateUIChanges TheStateUIChanges { get; set; }

                public MappableUtil TheMappableUtil
                {
                    get { return _mappableUtil; }
                }

                /// <summary>
                /// Assigns only when the value differs and raises no event.
                /// </summary>
                public NxGenCS.TransitionDelegates FlexCSTransitionDelegates
                {
                    get { return _flexCSTransdelegates; }
                    set
                    {
                        if (_flexCSTransdelegates != value)
                        {
                            _flexCSTransdelegates = value;
                        }
                    }
                }

                public bool HasStripeRowInited
                {
                    get { return _hasStripeRowInited; }
                }

                /// <summary>
                /// Returns the switcher view models for the current stripe. Main, ME 1 to 4 and Pre
                /// Viz are checked in that order, and only the first match is added. Only when none
                /// of them is set does an eight-ME surface add every set flag among ME 5 to 8. For
                /// example, main | me5 gives only Main, me5 | me7 gives both, and no matching flag
                /// gives an empty list.
                /// </summary>
                public List<ValueTuple<Stripe, SwitcherViewModel>> GetActiveSwitcherModel()
                {
                    List<ValueTuple<Stripe, SwitcherViewModel>> forGroup = new List<ValueTuple<Stripe, SwitcherViewModel>>();

                    var StripeModeFlag = StripeMode;

                    if (StripeModeFlag.HasFlag(Stripe.main))
                    {
                        // The view model index equals the ME number, with Main at 0; ElementAt
                        // throws if the list is shorter than that.
                        forGroup.Add((Stripe.main, Switcher.ListOfTheSwitcherViewModels.ElementAt(0)));
                    }
                    else if (StripeModeFlag.HasFlag(Stripe.me1))
                    {
                        forGroup.Add((Stripe.me1, Switcher.ListOfTheSwitcherViewModels.ElementAt(1)));
                    }
                    else if (StripeModeFlag.HasFlag(Stripe.me2))
                    {
                        forGroup.Add((Stripe.me2, Switcher.ListOfTheSwitcherViewModels.ElementAt(2)));
                    }
                    else if (StripeModeFlag.HasFlag(Stripe.me3))
                    {
                        forGroup.Add((Stripe.me3, Switcher.ListOfTheSwitcherViewModels.ElementAt(3)));
                    }
                    else if (StripeModeFlag.HasFlag(Stripe.me4))
                    {
                        forGroup.Add((Stripe.me4, Switcher.ListOfTheSwitcherViewModels.ElementAt(4)));
                    }
                    else if (_flexdual.HasPreviz && StripeModeFlag.HasFlag(Stripe.previz))
                    {
                        // Previz is not in the list of stage view models; it has its own.
                        forGroup.Add((Stripe.previz, Switcher.PREVIZSwitcherVIewModel));
                    }
                    else // me 5 - 8 
                    {
                        if (_flexdual.MECount == 8)
                        {
                            if (StripeModeFlag.HasFlag(Stripe.me5))
                            {
                                forGroup.Add((Stripe.me5, Switcher.ListOfTheSwitcherViewModels.ElementAt(5)));
                            }
                            if (StripeModeFlag.HasFlag(Stripe.me6))
                            {
                                forGroup.Add((Stripe.me6, Switcher.ListOfTheSwitcherViewModels.ElementAt(6)));
                            }
                            if (StripeModeFlag.HasFlag(Stripe.me7))
                            {
                                forGroup.Add((Stripe.me7, Switcher.ListOfTheSwitcherViewModels.ElementAt(7)));
                            }
                            if (StripeModeFlag.HasFlag(Stripe.me8))
                            {
                                forGroup.Add((Stripe.me8, Switcher.ListOfTheSwitcherViewModels.ElementAt(8)));
                            }
                        }

                    }
                    return forGroup;
                }

                /// <summary>
                /// Matches one stripe by exact equality, so a combined value matches nothing, and
                /// ME 5 to 8 are not gated on the ME count here. An unmatched stripe, or previz on
                /// a surface without it, reaches DebuggerBreak and returns a default tuple.
                /// </summary>
                public ValueTuple<Stripe, SwitcherViewModel> GetStripeSwitcherModel(Stripe xtripe)
                {

                    if (xtripe == Stripe.main)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.main, Switcher.ListOfTheSwitcherViewModels.ElementAt(0));
                    }
                    else if (xtripe == Stripe.me1)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me1, Switcher.ListOfTheSwitcherViewModels.ElementAt(1));
                    }
                    else if (xtripe == Stripe.me2)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me2, Switcher.ListOfTheSwitcherViewModels.ElementAt(2));
                    }
                    else if (xtripe == Stripe.me3)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me3, Switcher.ListOfTheSwitcherViewModels.ElementAt(3));
                    }
                    else if (xtripe == Stripe.me4)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me4, Switcher.ListOfTheSwitcherViewModels.ElementAt(4));
                    }
                    else if (xtripe == Stripe.me5)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me5, Switcher.ListOfTheSwitcherViewModels.ElementAt(5));
                    }
                    else if (xtripe == Stripe.me6)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me6, Switcher.ListOfTheSwitcherViewModels.ElementAt(6));
                    }
                    else if (xtripe == Stripe.me7)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me7, Switcher.ListOfTheSwitcherViewModels.ElementAt(7));
                    }
                    else if (xtripe == Stripe.me8)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.me8, Switcher.ListOfTheSwitcherViewModels.ElementAt(8));
                    }
                    else if (_flexdual.HasPreviz && xtripe == Stripe.previz)
                    {
                        return new ValueTuple<Stripe, SwitcherViewModel>(Stripe.previz, Switcher.PREVIZSwitcherVIewModel);
                    }

                    AbstractFlex.DebuggerBreak();
                    return new ValueTuple<Stripe, SwitcherViewModel>();
                }

                /// <summary>
                /// Switcher banking mode changing.
                /// </summary>
                /// <param name="Bank"></param>
                /// 
                public void SetBank(NxGenCS.Bank Bank, bool delay = false)
                {
                    // A bank outside GetBanksAllowed is ignored without notice. Otherwise BankMode
                    // is set, which raises BankChanged, then the switcher mappings and LCDs are
                    // rebuilt. The colour and state refresh follow at once or, with delay, on a
                    // continuation about 33 ms later that this method does not wait for.
                    if (this._flexdual.SwitcherRowMappings.GetBanksAllowed().Contains(Bank))
                    {
                        BankMode = Bank;
                        this._flexdual.ShrtCutGenerator.SetBankToSwitcherButtonMappings(this._flexdual);
                        this.LcdDispMan.UpdateUtilityRowAndSwitcherRows();

                        var action = () =>
                        {
                            this.SetBankUiColour();
                            this.TheStateUIChanges.UpdateCSByStripe(true);
                        };

                        if (delay)
                        {
                            Task.Delay(33).ContinueWith(_ => action());
                        }
                        else
                        {
                            action();
                        }
                    }
                }

                /// <summary>
                /// Returns true when the bank is allowed. Returns null when it is not allowed but
                /// the current mappable option accepts it. Returns false otherwise. Unlike the
                /// other overload, it never refreshes TheStateUIChanges and has no delay option.
                /// </summary>
                public bool? SetBank(int iBank)
                {
                    // The bank is 2 to the power iBank, printed and parsed as a number: iBank 3
                    // gives 8, read as the Bank whose value is 8. Enum.Parse also returns values
                    // Bank does not define, which then fail the checks below. A negative iBank
                    // gives a fraction that Enum.Parse rejects with an exception.
                    var preCal = Math.Pow(2, iBank);

                    var convertedBank = (NxGenCS.Bank)Enum.Parse(typeof(NxGenCS.Bank), preCal.ToString());

                    if (this._flexdual.SwitcherRowMappings.GetBanksAllowed().Contains(convertedBank))
                    {
                        BankMode = convertedBank;
                        this._flexdual.ShrtCutGenerator.SetBankToSwitcherButtonMappings(this._flexdual);
                        this.LcdDispMan.UpdateUtilityRowAndSwitcherRows();
                        SetBankUiColour();
                        return true;
                    }
                    else if (this.TheUtilDelegateMode == UtilDelMode.mappable_util_delegates)
                    {
                        if (this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUTALL && AbstractFlex.OutAllListOfNamesPerBanks.ContainsKey(convertedBank))
                        {
                            BankMode = convertedBank;
                            this._flexdual.ShrtCutGenerator.SetBankToSwitcherButtonMappings(this._flexdual);
                            this.LcdDispMan.UpdateUtilityRowAndSwitcherRows();
                            this.SetBankUiColour();
                            return null;
                        }

                        else if (this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIXALL && AbstractFlex.MixAllListOfNamesPerBanks.ContainsKey(convertedBank))
                        {
                            BankMode = convertedBank;
                            this._flexdual.ShrtCutGenerator.SetBankToSwitcherButtonMappings(this._flexdual);
                            this.LcdDispMan.UpdateUtilityRowAndSwitcherRows();
                            this.SetBankUiColour();
                            return null;
                        }

                        else if (this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX1 ||
                            this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX2 ||
                            this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX3 ||
                            this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX4 ||
                            this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX5 ||
                            this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX6 ||
                            this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX7 ||
                            this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX8)
                        {
                            if (AbstractFlex.MixListOfNamesPerBanks.ContainsKey(convertedBank))
                            {
                                BankMode = convertedBank;
                                this._flexdual.ShrtCutGenerator.SetBankToSwitcherButtonMappings(this._flexdual);
                                this.LcdDispMan.UpdateUtilityRowAndSwitcherRows();
                                this.SetBankUiColour();
                                return null;
                            }
                        }

                        else if (this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ONOFF && this.TheMappableUtil.DictOnOff.ContainsKey(convertedBank))
                        {
                            BankMode = convertedBank;
                            this._flexdual.ShrtCutGenerator.SetBankToSwitcherButtonMappings(this._flexdual);
                            this.LcdDispMan.UpdateUtilityRowAndSwitcherRows();
                            this.SetBankUiColour();
                            return null;
                        }

                        else if (this.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.REC && AbstractFlex.AllMixesAndInputsListOfRecordables.ContainsKey(convertedBank))
                        {
                            BankMode = convertedBank;
                            this._flexdual.ShrtCutGenerator.SetBankToSwitcherButtonMappings(this._flexdual);
                            this.LcdDispMan.UpdateUtilityRowAndSwitcherRows();
                            this.SetBankUiColour();
                            return null;
                        }
                    }
                    return false;
                }

                /// <summary>
                /// Toggles the bank_delegates button named after BankMode in lower case, e.g. Bank1
                /// selects the button named bank1, and untoggles the rest, then refreshes this
                /// row's bank colours.
                /// </summary>
                public void SetBankUiColour()
                {
                    var list = this._flexdual.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "bank_delegates", this.StripeRowNum).ToList();
                    foreach (var b in list)
                    {
                        if (b.Name.FastEquals(this.BankMode.ToString().ToLower()))
                        {
                            b.IsToggled = true;
                        }
                        else
                        {
                            b.IsToggled = false;
                        }
                    }

                    _flexdual.BtnColourScheme.UpdateBankChange(StripeRowNum);
                }
            #endregion

            #region Clean UP for Lcd
                /// <summary>
                /// Clears both the row's display manager and the multi-pad LCDs; Dispose(true)
                /// calls this.
                /// </summary>
                public void ClearOutLcds()
                {
                    _lcdDisplayManager.ClearOutLCDs();
                    _multiPad.ClearOutAllLcds();
                }
            #endregion
    }
}
