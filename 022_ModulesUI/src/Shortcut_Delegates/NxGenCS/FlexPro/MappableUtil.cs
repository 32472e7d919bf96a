/*
 * Keeps one stripe row's sixteen mappable utility-delegate buttons, the option each button is
 * mapped to and the option currently selected, and redraws the row's utility buttons to show that
 * option's state. Init binds the buttons, restores the delegate bank from the session and loads
 * that bank's mapping strings through UpdateMappableUtilityDelegateBtns. A press goes through
 * MapUtiDel_ButtonPressedChanged, which assigns MapUtilDelSelected. The setter raises
 * MapUtilDelOptionsChanged, and the class's own handler, subscribed in the constructor, lights the
 * matching utility-row buttons. Bank changes on the stripe row re-run that handler for the output,
 * mix, on/off, record and mute options.
 */
using Components.UI.AudioMixer;
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Framework.UI;
using Framework.UI.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Switcher.Entities;
using Components.UI.Config;
using Framework.UI.Admin;
using NetUtilities = Framework.UI.NetUtilities;
using FrameWork.Versions.CLR;

using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    /// <summary>
    /// One instance serves one stripe row. The constructor creates its UtilityRow and passes this
    /// instance to it, and both read the same FlexDual and StripeRow objects.
    /// </summary>
    public class MappableUtil
    {
        #region enums ...
        /// <summary>
        /// Feature shown by the ONOFF delegate. Its order fixes the selector buttons: the first
        /// member lights utilrow_btn1, the second utilrow_btn2 and the third utilrow_btn3.
        /// ChromeKey makes the per-column buttons show the input's Matte state, ProcAmp its Procamp
        /// state and Crap its Crop state. Because ChromaKey shares ChromeKey's value, comparisons
        /// treat the two as one member, and Enum.ToString of that value may return either name.
        /// </summary>
        public enum OnOff
        {
            ChromeKey,
            ProcAmp,
            Crap,
            // The name the FlexDual state changes use.
            ChromaKey = ChromeKey
        }

        /// <summary>
        /// Output picked inside the OUT ALL delegate. The OUTALL branch lights utilrow_btn at
        /// ordinal + 1, so Out1 lights button 1 and Out8 lights button 8. It also uses the member
        /// name, such as Out3, as the key into UtilRow.SourcesPerOuts, so renaming a member changes
        /// that lookup.
        /// </summary>
        public enum OutAll
        {
            Out1,
            Out2,
            Out3,
            Out4,
            Out5,
            Out6,
            Out7,
            Out8
        }

        /// <summary>
        /// Mix picked inside the MIX ALL delegate. It works like OutAll: Mix1 lights utilrow_btn1,
        /// and the member name, such as Mix2, is the key into UtilRow.SourcesPerMixes.
        /// </summary>
        public enum MixAll
        {
            Mix1,
            Mix2,
            Mix3,
            Mix4,
            Mix5,
            Mix6,
            Mix7,
            Mix8
        }

        /// <summary>
        /// Delegate bank of the mappable buttons. Each member keys a list of mapping strings in
        /// UtilityMappablesPerDlgtBanks. Init restores the bank by parsing a session attribute with
        /// Enum.TryParse, so stored text must match a member name or value. The DLGT_BANKS branch
        /// lights utilrow_btn1 for Bank1 through utilrow_btn8 for Bank8.
        /// </summary>
        public enum DlgtBanks
        {
            Bank1,
            Bank2,
            Bank3,
            Bank4,
            Bank5,
            Bank6,
            Bank7,
            Bank8
        }

        /// <summary>
        /// Every option a mappable button can carry, with None meaning no selection. Member names
        /// feed several lookups. OUT1–OUT8 and MIX1–MIX8 are lowered to keys such as out3 for
        /// UtilRow's source tables, and ME1–ME8 give the stripe number through ExtractNumbersAsInt.
        /// The handlers test explicit member lists, so a new member needs its own parse string,
        /// display name and handler branch.
        /// </summary>
        public enum MapUtilDelOptions
        {
            /// <summary>
            /// Mapped from the string dlgtmap. The change handler has no branch for it, so
            /// selecting it only clears TreatAsButton on the utility row.
            /// </summary>
            DisplayMappableUtilDelegate,
            MacroBank1,
            MacroBank2,
            MacroBank3,
            MacroBank4,
            MacroBank5,
            MacroBank6,
            MacroBank7,
            MacroBank8,
            MediaPreset,
            MEPreset,
            MA_ME1_ME4_Comp,
            ME5_ME8_PREVIZ_Comp,
            OUT1,
            OUT2,
            OUT3,
            OUT4,
            OUT5,
            OUT6,
            OUT7,
            OUT8,
            OUTALL,
            MIX1,
            MIX2,
            MIX3,
            MIX4,
            MIX5,
            MIX6,
            MIX7,
            MIX8,
            MIXALL,
            BFR1_BFR5_LAYER_PST,
            BFR6_BFR10_LAYER_PST,
            BFR11_BFR15_LAYER_PST,
            BFR1_BFR5_DATA_PST,
            BFR6_BFR10_DATA_PST,
            BFR11_BFR15_DATA_PST,
            MAIN,
            ME1,
            ME2,
            ME3,
            ME4,
            ME5,
            ME6,
            ME7,
            ME8,
            PREVIZ,
            ONOFF,
            REC,
            MUTETOGL,
            TELE_PRMT,
            DLGT_BANKS,
            /// <summary>
            /// Start value of the selection, and the result of Reset or of SetMapUtilDelSelected
            /// with an option no button carries. No display name is stored for it, so
            /// DictUtiDelMapDisplayNames[None] throws KeyNotFoundException.
            /// </summary>
            None
        }
        #endregion

        #region Events ...

        /// <summary>
        /// Raised with the stripe row, not this object, as sender. The constructor subscribes this
        /// class's own handler, so it runs before any handler added later, because a multicast
        /// delegate calls its targets in subscription order.
        /// </summary>
        public event EventHandler<EventArgs<MapUtilDelOptions>> MapUtilDelOptionsChanged;

        #endregion

        /// <summary>
        /// Stripe targeted by the M/A and M/E 1–4 composite delegate. It starts at StripePreview,
        /// SetMainPreviewRow moves it when follow preview is on, and it picks which of
        /// utilrow_btn1–5 the composite branch lights.
        /// </summary>
        private Stripe _stripe_ma_me1_me4;
        /// <summary>
        /// When true, SetMainPreviewRow retargets the M/A–M/E 1–4 composite to the stripe of an ME
        /// column V1–V4 put on preview. The composite branch then lights a follow indicator:
        /// utilrow_btn6 on 4 and 8 M/E systems, and utilrow_btn4 or utilrow_btn5 on 2 M/E systems.
        /// </summary>
        private bool _stripe_ma_me1_me4_follow_preview;

        /// <summary>
        /// Stripe targeted by the M/E 5–8 and PreViz composite. Its start value comes from the M/E
        /// count in the constructor.
        /// </summary>
        private Stripe _stripe_me5_me8_previz;
        /// <summary>
        /// Stripe targeted by the M/E preset delegate. The MEPreset branch lights utilrow_btn1 for
        /// StripePreview, utilrow_btn2–9 for StripeMe1–8, and a count-dependent button for
        /// StripePreviz.
        /// </summary>
        private Stripe _stripe_ma_me8_previz;
        /// <summary>
        /// Follow-preview flag for the M/E 5–8 composite. SetMainPreviewRow acts on it for columns
        /// V5–V8, and the composite branch lights utilrow_btn2 (4 M/Es with PreViz) or utilrow_btn6
        /// (8 M/Es) while it is set.
        /// </summary>
        private bool _stripe_me5_me8_previz_follow_preview;

        /// <summary>
        /// Current OUT ALL target. It is read only when the OUTALL branch runs.
        /// </summary>
        private OutAll _outAllSetTo;
        private MixAll _mixAllSetTo;

        /// <summary>
        /// Current ONOFF feature. It starts at the first member, ChromeKey, because the field is
        /// never assigned in the constructor.
        /// </summary>
        private OnOff _onOff;
        private DlgtBanks _dlgtBanks;

        /// <summary>
        /// Buffer layer preset targets, one per set of five BufferMediaPlayer columns. Item1 is
        /// compared with the column Ids of the matching chunk to find which utility button to
        /// light. The constructor starts each set at its first name with 1.
        /// </summary>
        private ValueTuple<string, int> _buffer_1_5_layer_name;
        private ValueTuple<string, int> _buffer_6_10_layer_name;
        private ValueTuple<string, int> _buffer_11_15_layer_name;
        /// <summary>
        /// Data preset counterparts of the three layer targets. The DATA branch compares them
        /// against the buffer chunks the same way.
        /// </summary>
        private ValueTuple<string, int> _buffer_1_5_data_name;
        private ValueTuple<string, int> _buffer_6_10_data_name;
        private ValueTuple<string, int> _buffer_11_15_data_name;

        private FlexDual _flexdual;
        private StripeRow _stripeRow;
        /// <summary>
        /// Default mapping: indexes 0–7 go to MacroBank1–8 and 8–15 go to OUT1–OUT8. It is only
        /// read, to seed _dictUSRMapUtilDel in the constructor and to replace it when a mapping
        /// list fails to parse.
        /// </summary>
        private Dictionary<int, MapUtilDelOptions> _dictDEFMapUtilDel;
        /// <summary>
        /// Live mapping from button index to option, where 0 is MapUtiDel1 and 15 is MapUtiDel16.
        /// Within this class, keys 0–15 stay present, because the map starts as a copy of the
        /// defaults and is only overwritten by index or replaced by a new copy. That is why the
        /// press and select methods index it without checks.
        /// </summary>
        private Dictionary<int, MapUtilDelOptions> _dictUSRMapUtilDel;
        /// <summary>
        /// Surface label per option, filled once in the constructor. Several options share a label:
        /// both composites show M/E COMP, the three layer sets BFR LAYR and the three data sets BFR
        /// DATA. A label therefore can't be mapped back to a single option.
        /// </summary>
        private Dictionary<MapUtilDelOptions, string> _dictUtiDelMapDisplayNames;

        /// <summary>
        /// Mapping strings per delegate bank, shared by every instance because the field is static.
        /// Init indexes it with the restored bank, so it must hold that bank before Init runs. Each
        /// list is read in button order.
        /// </summary>
        private static Dictionary<DlgtBanks, List<string>> _utilityMappablesPerDlgtBanks;

        /// <summary>
        /// ONOFF table per surface bank: three Black columns standing for the feature selectors,
        /// followed by that bank's columns. It stays null until the ONOFF branch first runs.
        /// </summary>
        private Dictionary<Bank, List<Column>> _dictOnOff;

        /// <summary>
        /// Utility row built in the constructor with this instance as owner. Init fills it with the
        /// stripe row's utirow buttons.
        /// </summary>
        private UtilityRow _utilityRow;

        #region Props ...
        /// <summary>
        /// The sixteen mappable buttons, null until Init assigns them from its list in order. The
        /// press and select methods compare against them by reference, and MapUtiDelN uses mapping
        /// index N−1. Until Init runs, no press matches.
        /// </summary>
        public ButtonCS? MapUtiDel1 { get; set; }
        public ButtonCS? MapUtiDel2 { get; set; }
        public ButtonCS? MapUtiDel3 { get; set; }
        public ButtonCS? MapUtiDel4 { get; set; }
        public ButtonCS? MapUtiDel5 { get; set; }
        public ButtonCS? MapUtiDel6 { get; set; }
        public ButtonCS? MapUtiDel7 { get; set; }
        public ButtonCS? MapUtiDel8 { get; set; }
        public ButtonCS? MapUtiDel9 { get; set; }
        public ButtonCS? MapUtiDel10 { get; set; }
        public ButtonCS? MapUtiDel11 { get; set; }
        public ButtonCS? MapUtiDel12 { get; set; }
        public ButtonCS? MapUtiDel13 { get; set; }
        public ButtonCS? MapUtiDel14 { get; set; }
        public ButtonCS? MapUtiDel15 { get; set; }
        public ButtonCS? MapUtiDel16 { get; set; }
        /// <summary>
        /// Returns the live dictionary itself, so edits through it change the mapping at once. A
        /// failed UpdateMappableUtilityDelegateBtns swaps in a new dictionary, so a reference kept
        /// from before goes on holding the old content.
        /// </summary>
        public Dictionary<int, MapUtilDelOptions> DictUSRMapUtilDel => _dictUSRMapUtilDel;
        public Dictionary<MapUtilDelOptions, string> DictUtiDelMapDisplayNames => _dictUtiDelMapDisplayNames;
        /// <summary>
        /// Null until the ONOFF delegate is first drawn.
        /// </summary>
        public Dictionary<Bank, List<Column>> DictOnOff => _dictOnOff;

        private MapUtilDelOptions _mapUtilDelSelected;
        /// <summary>
        /// The setter stores the value before raising MapUtilDelOptionsChanged, so handlers that
        /// read MapUtilDelSelected see the new value. Assigning the current value raises nothing;
        /// use ForceEventOnMapUtilDelOptionsChanged to redraw in that case.
        /// </summary>
        public MapUtilDelOptions MapUtilDelSelected
        {
            get { return _mapUtilDelSelected; }
            set
            {
                if (_mapUtilDelSelected != value)
                {
                    _mapUtilDelSelected = value;
                    OnMapUtilDelOptionsChanged(new EventArgs<MapUtilDelOptions>(value));
                }
            }
            
        }

        /// <summary>
        /// Button of the current selection. A valid press or SetMapUtilDelSelected sets it, and
        /// Reset or an unmapped selection sets it to null.
        /// </summary>
        public ButtonCS? MapUtilDelBtnSelected { get; set; }
        public UtilityRow UtilRow => _utilityRow;

        private DDRDelegates _ddrDelegate;
        /// <summary>
        /// Player chosen for the media preset delegate, starting at ddr1. The MediaPreset branch
        /// lights utilrow_btn1–4 for ddr1–ddr4 and utilrow_btn5 for sound. It also builds its
        /// preset state key from this value's name.
        /// </summary>
        public DDRDelegates TheDDrDelegate
        {
            get { return _ddrDelegate; }
            set { _ddrDelegate = value; }
        }

        public Stripe Ma_Me1_Me4
        {
            get { return _stripe_ma_me1_me4; }
            set { _stripe_ma_me1_me4 = value; }
        }

        public bool Ma_Me1_Me4_Follow_Preview
        {
            get { return _stripe_ma_me1_me4_follow_preview; }
            set { _stripe_ma_me1_me4_follow_preview = value; }
        }

        public Stripe Me5_Me8_Previz
        {
            get { return _stripe_me5_me8_previz; }
            set { _stripe_me5_me8_previz = value; }
        }

        public bool Me5_Me8_Previz_Follow_Preview
        {
            get { return _stripe_me5_me8_previz_follow_preview; }
            set { _stripe_me5_me8_previz_follow_preview = value; }
        }

        public Stripe Ma_Me8_Previz
        {
            get { return _stripe_ma_me8_previz; }
            set { _stripe_ma_me8_previz = value; }
        }

        /// <summary>
        /// Setting this does not refresh the surface. The OUTALL branch reads it only the next time
        /// the change event reaches the handler, for instance through
        /// ForceEventOnMapUtilDelOptionsChanged.
        /// </summary>
        public OutAll OutAllSetTo
        {
            get { return _outAllSetTo; }
            set
            {
                if (_outAllSetTo != value)
                {
                    _outAllSetTo = value;
                }
            }
        }

        /// <summary>
        /// Like OutAllSetTo, this only stores the value; the MIXALL branch reads it on the next
        /// redraw.
        /// </summary>
        public MixAll MixAllSetTo
        {
            get { return _mixAllSetTo; }
            set
            {
                if (_mixAllSetTo != value)
                {
                    _mixAllSetTo = value;
                }
            }
        }

        /// <summary>
        /// Picks the feature for the ONOFF branch: the lit selector and which input property the
        /// column buttons mirror. Changing it redraws nothing until the event is raised again.
        /// </summary>
        public OnOff OnOffDel
        {
            get { return _onOff; }
            set
            {
                if (value != _onOff)
                {
                    _onOff = value;
                }
            }
        }

        /// <summary>
        /// Init restores this from the session, and the DLGT_BANKS branch reads it. Setting it does
        /// not load that bank's mapping; that takes a call to UpdateMappableUtilityDelegateBtns
        /// with the bank's list.
        /// </summary>
        public DlgtBanks DelegateBank
        {
            get { return _dlgtBanks; }
            set
            {
                if (_dlgtBanks != value)
                {
                    _dlgtBanks = value;
                }
            }
        }

        public ValueTuple<string, int> Bfr_1_5_Layer_Name
        {
            get { return _buffer_1_5_layer_name; }
            set { _buffer_1_5_layer_name = value; }
        }

        public ValueTuple<string, int> Bfr_6_10_Layer_Name
        {
            get { return _buffer_6_10_layer_name; }
            set { _buffer_6_10_layer_name = value; }
        }
        public ValueTuple<string, int> Bfr_11_15_Layer_Name
        {
            get { return _buffer_11_15_layer_name; }
            set { _buffer_11_15_layer_name = value; }
        }
        public ValueTuple<string, int> Bfr_1_5_Data_Name
        {
            get { return _buffer_1_5_data_name; }
            set { _buffer_1_5_data_name = value; }
        }
        public ValueTuple<string, int> Bfr_6_10_Data_Name
        {
            get { return _buffer_6_10_data_name; }
            set { _buffer_6_10_data_name = value; }
        }
        public ValueTuple<string, int> Bfr_11_15_Data_Name
        {
            get { return _buffer_11_15_data_name; }
            set { _buffer_11_15_data_name = value; }
        }

        public static Dictionary<DlgtBanks, List<string>> UtilityMappablesPerDlgtBanks
        {
            get
            {
                return _utilityMappablesPerDlgtBanks;
            }
            set
            {
                _utilityMappablesPerDlgtBanks = value;
            }
        }
        #endregion

        /// <summary>
        /// Only wiring happens here; buttons are bound later by Init. Order matters: _utilityRow is
        /// built with this instance, and the default map exists before it is copied. The own
        /// handler is subscribed only after the initial state is in place, so setting up that state
        /// raises no event to it.
        /// </summary>
        public MappableUtil(FlexDual flexdual,StripeRow stripeRow)
        {
            _flexdual = flexdual;
            _stripeRow = stripeRow;
            _utilityRow = new UtilityRow(flexdual, stripeRow, this);

            // Assigned through the field, so no change event is raised during construction.
            _mapUtilDelSelected = MapUtilDelOptions.None;

            // These go through setters that only assign. Out1 and Mix1 are already the enum
            // defaults, so the values are unchanged.
            OutAllSetTo = OutAll.Out1;
            MixAllSetTo = MixAll.Mix1;

            _dictDEFMapUtilDel = new Dictionary<int, MapUtilDelOptions>()
            {
                { 0 , MapUtilDelOptions.MacroBank1},
                { 1 , MapUtilDelOptions.MacroBank2},
                { 2 , MapUtilDelOptions.MacroBank3},
                { 3 , MapUtilDelOptions.MacroBank4},
                { 4 , MapUtilDelOptions.MacroBank5},
                { 5 , MapUtilDelOptions.MacroBank6},
                { 6 , MapUtilDelOptions.MacroBank7},
                { 7 , MapUtilDelOptions.MacroBank8},
                { 8 , MapUtilDelOptions.OUT1},
                { 9 , MapUtilDelOptions.OUT2},
                { 10, MapUtilDelOptions.OUT3},
                { 11, MapUtilDelOptions.OUT4},
                { 12, MapUtilDelOptions.OUT5},
                { 13, MapUtilDelOptions.OUT6},
                { 14, MapUtilDelOptions.OUT7},
                { 15, MapUtilDelOptions.OUT8}
            };

            // The media preset delegate starts on ddr1, and the M/A composite and M/E preset
            // delegates start on the preview stripe.
            TheDDrDelegate = DDRDelegates.ddr1;
            _stripe_ma_me1_me4 = Stripe.StripePreview;
            // Example: MECount 8 gives StripeMe5, and MECount 4 with PreViz gives StripePreviz.
            // MECount 2, or 4 without PreViz, gives default(Stripe).
            _stripe_me5_me8_previz = _flexdual.MECount == 8 ? Stripe.StripeMe5 : (_flexdual.MECount == 4 && _flexdual.HasPreviz ? Stripe.StripePreviz : default(Stripe));
            _stripe_ma_me8_previz = Stripe.StripePreview;

            _buffer_1_5_layer_name = new ValueTuple<string, int>("bfr1", 1);
            _buffer_6_10_layer_name = new ValueTuple<string, int>("bfr6", 1);
            _buffer_11_15_layer_name = new ValueTuple<string, int>("bfr11", 1);
            _buffer_1_5_data_name = new ValueTuple<string, int>("bfr1", 1);
            _buffer_6_10_data_name = new ValueTuple<string, int>("bfr6", 1);
            _buffer_11_15_data_name = new ValueTuple<string, int>("bfr11", 1);

            // A copy, so edits to the live map never reach the defaults used for a reset.
            _dictUSRMapUtilDel = new Dictionary<int, MapUtilDelOptions>(_dictDEFMapUtilDel);
            MapUtilDelOptionsChanged += MappableUtil_MapUtilDelOptionsChanged;

            _dictUtiDelMapDisplayNames = new Dictionary<MapUtilDelOptions, string>();

            // Bank changes on the stripe row redraw the selected delegate when its content depends
            // on the bank.
            _stripeRow.BankChanged += _stripeRow_BankChanged;

            #region Custom map display names ...
            // Every listed member except None gets a label; None matches no branch and is left
            // out.
            foreach (var item in ControlsHelper.EnumToList<MapUtilDelOptions>())
            {
                if (item == MapUtilDelOptions.DisplayMappableUtilDelegate)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "SHOW NAME");
                }
                else if (item == MapUtilDelOptions.MediaPreset)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "PLYR PST");
                }
                else if (item == MapUtilDelOptions.MEPreset)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E MEM");
                }
                else if (item == MapUtilDelOptions.MA_ME1_ME4_Comp)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E COMP");
                }
                else if (item == MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E COMP");
                }
                else if (item == MapUtilDelOptions.MacroBank1)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK1");
                }
                else if (item == MapUtilDelOptions.MacroBank2)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK2");
                }
                else if (item == MapUtilDelOptions.MacroBank3)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK3");
                }
                else if (item == MapUtilDelOptions.MacroBank4)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK4");
                }
                else if (item == MapUtilDelOptions.MacroBank5)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK5");
                }
                else if (item == MapUtilDelOptions.MacroBank6)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK6");
                }
                else if (item == MapUtilDelOptions.MacroBank7)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK7");
                }
                else if (item == MapUtilDelOptions.MacroBank8)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MCRO BNK8");
                }
                else if (item == MapUtilDelOptions.OUT1)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 1");
                }
                else if (item == MapUtilDelOptions.OUT2)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 2");
                }
                else if (item == MapUtilDelOptions.OUT3)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 3");
                }
                else if (item == MapUtilDelOptions.OUT4)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 4");
                }
                else if (item == MapUtilDelOptions.OUT5)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 5");
                }
                else if (item == MapUtilDelOptions.OUT6)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 6");
                }
                else if (item == MapUtilDelOptions.OUT7)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 7");
                }
                else if (item == MapUtilDelOptions.OUT8)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT 8");
                }
                else if (item == MapUtilDelOptions.OUTALL)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "OUT ALL");
                }
                else if (item == MapUtilDelOptions.MIX1)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 1");
                }
                else if (item == MapUtilDelOptions.MIX2)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 2");
                }
                else if (item == MapUtilDelOptions.MIX3)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 3");
                }
                else if (item == MapUtilDelOptions.MIX4)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 4");
                }
                else if (item == MapUtilDelOptions.MIX5)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 5");
                }
                else if (item == MapUtilDelOptions.MIX6)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 6");
                }
                else if (item == MapUtilDelOptions.MIX7)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 7");
                }
                else if (item == MapUtilDelOptions.MIX8)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX 8");
                }
                else if (item == MapUtilDelOptions.MIXALL)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MIX ALL");
                }
                else if (item == MapUtilDelOptions.BFR1_BFR5_LAYER_PST)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "BFR LAYR");
                }
                else if (item == MapUtilDelOptions.BFR6_BFR10_LAYER_PST)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "BFR LAYR");
                }
                else if (item == MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "BFR LAYR");
                }
                else if (item == MapUtilDelOptions.BFR1_BFR5_DATA_PST)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "BFR DATA");
                }
                else if (item == MapUtilDelOptions.BFR6_BFR10_DATA_PST)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "BFR DATA");
                }
                else if (item == MapUtilDelOptions.BFR11_BFR15_DATA_PST)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "BFR DATA");
                }
                else if (item == MapUtilDelOptions.MAIN)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MAIN");
                }
                else if (item == MapUtilDelOptions.ME1)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 1");
                }
                else if (item == MapUtilDelOptions.ME2)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 2");
                }
                else if (item == MapUtilDelOptions.ME3)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 3");
                }
                else if (item == MapUtilDelOptions.ME4)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 4");
                }
                else if (item == MapUtilDelOptions.ME5)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 5");
                }
                else if (item == MapUtilDelOptions.ME6)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 6");
                }
                else if (item == MapUtilDelOptions.ME7)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 7");
                }
                else if (item == MapUtilDelOptions.ME8)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "M/E 8");
                }
                else if (item == MapUtilDelOptions.PREVIZ)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "PRE VIZ");
                }
                else if (item == MapUtilDelOptions.ONOFF)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "ON OFF");
                }
                else if (item == MapUtilDelOptions.REC)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "REC");
                }
                else if (item == MapUtilDelOptions.MUTETOGL)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "MUTE TOGL");
                }
                else if (item == MapUtilDelOptions.TELE_PRMT)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "TELE PRMT");
                }
                else if (item == MapUtilDelOptions.DLGT_BANKS)
                {
                    _dictUtiDelMapDisplayNames.Add(item, "DLGT BANKS");
                }
            }
            #endregion
        }

        /// <summary>
        /// Only the options whose utility-row content depends on the stripe row's BankMode are
        /// redrawn: OUT1–OUT8 and OUTALL, MIX1–MIX8 and MIXALL, ONOFF, REC and MUTETOGL. Other
        /// selections ignore bank changes.
        /// </summary>
        private void _stripeRow_BankChanged(object? sender, EventArgs e)
        {
            if (MapUtilDelSelected == MapUtilDelOptions.OUTALL ||
                MapUtilDelSelected == MapUtilDelOptions.MIXALL ||
                MapUtilDelSelected == MapUtilDelOptions.OUT1 ||
                MapUtilDelSelected == MapUtilDelOptions.OUT2 ||
                MapUtilDelSelected == MapUtilDelOptions.OUT3 ||
                MapUtilDelSelected == MapUtilDelOptions.OUT4 ||
                MapUtilDelSelected == MapUtilDelOptions.OUT5 ||
                MapUtilDelSelected == MapUtilDelOptions.OUT6 ||
                MapUtilDelSelected == MapUtilDelOptions.OUT7 ||
                MapUtilDelSelected == MapUtilDelOptions.OUT8 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX1 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX2 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX3 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX4 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX5 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX6 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX7 ||
                MapUtilDelSelected == MapUtilDelOptions.MIX8 ||
                MapUtilDelSelected == MapUtilDelOptions.ONOFF ||
                MapUtilDelSelected == MapUtilDelOptions.REC ||
                MapUtilDelSelected == MapUtilDelOptions.MUTETOGL)
            {
                // The handler is called directly first, then the event is raised for every
                // subscriber. Since the own handler is subscribed too, it runs a second time at
                // that point. The null sender works because the handler reads only the argument
                // and this object's state.
                MappableUtil_MapUtilDelOptionsChanged(null, new EventArgs<MapUtilDelOptions>(MapUtilDelSelected));
                ForceEventOnMapUtilDelOptionsChanged();
            }
        }

        /// <summary>
        /// The list must hold at least 16 buttons in MapUtiDel order, or indexing throws
        /// ArgumentOutOfRangeException. Entries past the sixteenth are ignored.
        /// </summary>
        public void Init(List<ButtonCS> btns)
        {
            MapUtiDel1 = btns[0];
            MapUtiDel2 = btns[1];
            MapUtiDel3 = btns[2];
            MapUtiDel4 = btns[3];
            MapUtiDel5 = btns[4];
            MapUtiDel6 = btns[5];
            MapUtiDel7 = btns[6];
            MapUtiDel8 = btns[7];
            MapUtiDel9 = btns[8];
            MapUtiDel10 = btns[9];
            MapUtiDel11 = btns[10];
            MapUtiDel12 = btns[11];
            MapUtiDel13 = btns[12];
            MapUtiDel14 = btns[13];
            MapUtiDel15 = btns[14];
            MapUtiDel16 = btns[15];

            // The utility row gets the buttons in group scope utirow for this stripe row, the same
            // set the change handler later toggles.
            _utilityRow.Init(_flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum));

            // The attribute key carries the surface ID and stripe row number, such as
            // flexdual_7_stripeRow2_dlgt_mappables. Enum.TryParse accepts a member name, or
            // numeric text such as 3, which gives Bank4. Text that doesn't parse falls back to
            // Bank1.
            if(Enum.TryParse(SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{_flexdual.SurfaceID}_stripeRow{_stripeRow.StripeRowNum}_dlgt_mappables"), out DlgtBanks currBank))
            {
                DelegateBank = currBank;
            }
            else
            {
                DelegateBank = DlgtBanks.Bank1;
            }
            // Indexing the static table throws KeyNotFoundException if it lacks the bank. If that
            // bank's list has an unknown string, the default mapping stays in force.
            UpdateMappableUtilityDelegateBtns(UtilityMappablesPerDlgtBanks[DelegateBank]);
        }

        /// <summary>
        /// Raises the event with the stripe row as sender. The MapUtilDelSelected setter calls it
        /// only after a real change.
        /// </summary>
        internal void OnMapUtilDelOptionsChanged(EventArgs<MapUtilDelOptions> e)
        {
            if (MapUtilDelOptionsChanged != null)
                MapUtilDelOptionsChanged(_stripeRow, e);
        }

        /// <summary>
        /// Re-raises for the current selection even when it hasn't changed, so subscribers redraw
        /// after state such as the bank or the OUT ALL target has moved.
        /// </summary>
        public void ForceEventOnMapUtilDelOptionsChanged()
        {
            if (MapUtilDelOptionsChanged != null)
                MapUtilDelOptionsChanged(_stripeRow, new EventArgs<MapUtilDelOptions>(_mapUtilDelSelected));
        }

        /// <summary>
        /// Turns mapping strings into options by position: item 0 maps MapUtiDel1, item 1 maps
        /// MapUtiDel2, and so on. Known strings overwrite the entry at their index, and indexes
        /// past the list keep their old values, so a short list remaps only its first buttons. On
        /// the first unknown string the loop stops, all changes are dropped and false is returned.
        /// Example: macro1, out2, bogus sets 0 and 1, then restores MacroBank1–8 and OUT1–OUT8.
        /// </summary>
        public bool UpdateMappableUtilityDelegateBtns(List<string> NewMappings)
        {
            var allMappingsOK = true;
            // A list of any other length than 16 still goes on to be applied below.
            if (NewMappings.Count == 0 || NewMappings.Count != 16)
            {
                AbstractFlex.DebuggerBreak();
            }
            // An empty list changes nothing and returns true.
            if(NewMappings.Count > 0)
            {
                // Each string is paired with its position, which becomes the dictionary key. A
                // list longer than 16 adds keys above 15 that no button reads.
                foreach (var item in NewMappings.Select((xe, i) => new { Map = xe, Index = i }))
                {
                    // String table: macroN, outN and mixN map by number, and outall and mixall map
                    // to the all forms. bfr15, bfr610 and bfr1115 with layerpst or datapst pick
                    // buffer sets, me14comp and me58comp pick the composites, and mediapreset and
                    // mepreset the preset delegates. togglefeature, togglerecorder and togglemute
                    // map to ONOFF, REC and MUTETOGL.
                    if (ControlsHelper.FastEquals(item.Map, "macro1"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank1;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "macro2"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank2;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "macro3"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank3;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "macro4"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank4;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "macro5"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank5;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "macro6"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank6;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "macro7"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank7;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "macro8"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MacroBank8;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out1"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT1;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out2"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT2;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out3"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT3;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out4"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT4;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out5"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT5;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out6"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT6;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out7"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT7;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "out8"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUT8;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "outall"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.OUTALL;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix1"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX1;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix2"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX2;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix3"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX3;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix4"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX4;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix5"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX5;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix6"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX6;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix7"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX7;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mix8"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIX8;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mixall"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MIXALL;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "bfr15layerpst"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.BFR1_BFR5_LAYER_PST;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "bfr610layerpst"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.BFR6_BFR10_LAYER_PST;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "bfr1115layerpst"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.BFR11_BFR15_LAYER_PST;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "bfr15datapst"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.BFR1_BFR5_DATA_PST;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "bfr610datapst"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.BFR6_BFR10_DATA_PST;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "bfr1115datapst"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.BFR11_BFR15_DATA_PST;
                    }
                    else if(ControlsHelper.FastEquals(item.Map, "me14comp"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MA_ME1_ME4_Comp;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me58comp"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME5_ME8_PREVIZ_Comp;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mediapreset"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MediaPreset;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "mepreset"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MEPreset;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "dlgtmap"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.DisplayMappableUtilDelegate;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "main"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MAIN;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me1"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME1;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me2"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME2;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me3"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME3;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me4"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME4;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me5"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME5;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me6"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME6;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me7"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME7;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "me8"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ME8;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "previz"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.PREVIZ;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "togglefeature"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.ONOFF;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "togglerecorder"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.REC;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "togglemute"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.MUTETOGL;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "teleprompter"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.TELE_PRMT;
                    }
                    else if (ControlsHelper.FastEquals(item.Map, "dlgtrowbanks"))
                    {
                        _dictUSRMapUtilDel[item.Index] = MapUtilDelOptions.DLGT_BANKS;
                    }
                    else
                    {
                        // Unknown text aborts the whole list rather than skipping one entry.
                        allMappingsOK = false;
                        break;
                    }
                }
            }

            if(!allMappingsOK)
            {
                // A new dictionary, not a clear of the old one. Entries set earlier in this call
                // are discarded with it.
                _dictUSRMapUtilDel = new Dictionary<int, MapUtilDelOptions>(_dictDEFMapUtilDel);
                AbstractFlex.DebuggerBreak();
            }
            return allMappingsOK;
        }

        /// <summary>
        /// Acts when the button is down, or always when forceUpdate is true. A button that is not
        /// one of MapUtiDel1–16 changes nothing and returns false. Returns true only for MAIN,
        /// ME1–ME8 and PREVIZ, the options that also select a stripe, even when the range check
        /// below skips SetStripe.
        /// </summary>
        public bool MapUtiDel_ButtonPressedChanged(ButtonCS btn, bool forceUpdate = false)
        {
            bool ret = false;
            if (btn.IsBtnPressed || forceUpdate)
            {
                var validBtn = false;
                // Matching is by reference, and a button's mapping index is its number minus one.
                // Assigning MapUtilDelSelected raises the change event here, before the stripe row
                // is told below, but only if the option differs from the current one.
                if (btn == MapUtiDel1)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[0];
                    validBtn = true;
                }
                else if (btn == MapUtiDel2)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[1];
                    validBtn = true;
                }
                else if (btn == MapUtiDel3)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[2];
                    validBtn = true;
                }
                else if (btn == MapUtiDel4)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[3];
                    validBtn = true;
                }
                else if (btn == MapUtiDel5)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[4];
                    validBtn = true;
                }
                else if (btn == MapUtiDel6)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[5];
                    validBtn = true;
                }
                else if (btn == MapUtiDel7)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[6];
                    validBtn = true;
                }
                else if (btn == MapUtiDel8)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[7];
                    validBtn = true;
                }
                else if (btn == MapUtiDel9)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[8];
                    validBtn = true;
                }
                else if (btn == MapUtiDel10)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[9];
                    validBtn = true;
                }
                else if (btn == MapUtiDel11)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[10];
                    validBtn = true;
                }
                else if (btn == MapUtiDel12)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[11];
                    validBtn = true;
                }
                else if (btn == MapUtiDel13)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[12];
                    validBtn = true;
                }
                else if (btn == MapUtiDel14)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[13];
                    validBtn = true;
                }
                else if (btn == MapUtiDel15)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[14];
                    validBtn = true;
                }
                else if (btn == MapUtiDel16)
                {
                    MapUtilDelSelected = _dictUSRMapUtilDel[15];
                    validBtn = true;
                }

                if (validBtn)
                {
                    MapUtilDelBtnSelected = btn;
                    // The stripe row is switched to mappable delegate mode on every valid press,
                    // whether or not the option changed.
                    _stripeRow.UtilDel_ButtonPressedChanged(StripeRow.UtilDelMode.mappable_util_delegates);


                    // Stripe number: MAIN is 0. MEn is the number in the option name. PREVIZ comes
                    // after all M/E columns when the PreViz tab is shown, and stays 0, like MAIN,
                    // when it isn't.
                    if (MapUtilDelSelected == MapUtilDelOptions.MAIN || MapUtilDelSelected == MapUtilDelOptions.ME1 || MapUtilDelSelected == MapUtilDelOptions.ME2 || MapUtilDelSelected == MapUtilDelOptions.ME3 || MapUtilDelSelected == MapUtilDelOptions.ME4 || MapUtilDelSelected == MapUtilDelOptions.ME5 || MapUtilDelSelected == MapUtilDelOptions.ME6 || MapUtilDelSelected == MapUtilDelOptions.ME7 || MapUtilDelSelected == MapUtilDelOptions.ME8 || MapUtilDelSelected == MapUtilDelOptions.PREVIZ)
                    {
                        ret = true;
                        var swNum = 0;
                        if(MapUtilDelSelected != MapUtilDelOptions.MAIN)
                        {
                            if (MapUtilDelSelected == MapUtilDelOptions.PREVIZ)
                            {
                                if(Versioning.ShowPrevizTab)
                                {
                                    // Example: 4 MEEffect columns give swNum = 4 + 1 = 5.
                                    var camerasBeforePreviz = 1;
                                    var camerasOnMEColumns = ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.MEEffect).Count;
                                    swNum = camerasOnMEColumns + camerasBeforePreviz;
                                }
                            }
                            else
                            {
                                // Example: the name ME3 gives 3.
                                swNum = ControlsHelper.ExtractNumbersAsInt(MapUtilDelSelected.ToString());
                            }
                        }

                        // The upper bound is the MEEffect column count, plus one when the PreViz
                        // tab shows. Example: with 4 M/E columns and the tab, 0–5 pass, so ME6 (6)
                        // is ignored while PREVIZ (5) selects stripe 5.
                        if(swNum <= ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.MEEffect).Count + (Versioning.ShowPrevizTab ? 1 : 0))
                        {
                            _stripeRow.SetStripe(swNum);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Selects an option from code. It scans indexes 0–15 in order and takes the first button
        /// mapped to the option, so when an option sits on several buttons the lowest-numbered one
        /// wins. An option on no button clears the selection to None and a null button. The stripe
        /// row is told in every case, while a press tells it only for a matching button.
        /// </summary>
        public void SetMapUtilDelSelected(MapUtilDelOptions del)
        {
            if(_dictUSRMapUtilDel[0] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[0];
                MapUtilDelBtnSelected = MapUtiDel1;
            }
            else if (_dictUSRMapUtilDel[1] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[1];
                MapUtilDelBtnSelected = MapUtiDel2;
            }
            else if (_dictUSRMapUtilDel[2] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[2];
                MapUtilDelBtnSelected = MapUtiDel3;
            }
            else if (_dictUSRMapUtilDel[3] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[3];
                MapUtilDelBtnSelected = MapUtiDel4;
            }
            else if (_dictUSRMapUtilDel[4] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[4];
                MapUtilDelBtnSelected = MapUtiDel5;
            }
            else if (_dictUSRMapUtilDel[5] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[5];
                MapUtilDelBtnSelected = MapUtiDel6;
            }
            else if (_dictUSRMapUtilDel[6] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[6];
                MapUtilDelBtnSelected = MapUtiDel7;
            }
            else if (_dictUSRMapUtilDel[7] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[7];
                MapUtilDelBtnSelected = MapUtiDel8;
            }
            else if (_dictUSRMapUtilDel[8] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[8];
                MapUtilDelBtnSelected = MapUtiDel9;
            }
            else if (_dictUSRMapUtilDel[9] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[9];
                MapUtilDelBtnSelected = MapUtiDel10;
            }
            else if (_dictUSRMapUtilDel[10] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[10];
                MapUtilDelBtnSelected = MapUtiDel11;
            }
            else if (_dictUSRMapUtilDel[11] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[11];
                MapUtilDelBtnSelected = MapUtiDel12;
            }
            else if (_dictUSRMapUtilDel[12] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[12];
                MapUtilDelBtnSelected = MapUtiDel13;
            }
            else if (_dictUSRMapUtilDel[13] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[13];
                MapUtilDelBtnSelected = MapUtiDel14;
            }
            else if (_dictUSRMapUtilDel[14] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[14];
                MapUtilDelBtnSelected = MapUtiDel15;
            }
            else if (_dictUSRMapUtilDel[15] == del)
            {
                MapUtilDelSelected = _dictUSRMapUtilDel[15];
                MapUtilDelBtnSelected = MapUtiDel16;
            }
            else
            {
                MapUtilDelSelected = MapUtilDelOptions.None;
                MapUtilDelBtnSelected = null;
            }
            _stripeRow.UtilDel_ButtonPressedChanged(StripeRow.UtilDelMode.mappable_util_delegates);
        }

        /// <summary>
        /// Clears the selection. The change event fires only if something was selected, and the
        /// handler then clears TreatAsButton on the row. Unlike SetMapUtilDelSelected, this does
        /// not notify the stripe row.
        /// </summary>
        public void Reset()
        {
            MapUtilDelSelected = MapUtilDelOptions.None;
            MapUtilDelBtnSelected = null;
        }

        /// <summary>
        /// Redraws the utility row for e.ItemChanged. TreatAsButton is first cleared on every
        /// utirow button, and only the macro, buffer preset and 8 M/E composite branches set it
        /// again. Most branches only switch buttons on and leave the others as they were. REC and
        /// MUTETOGL untoggle the row first, and OUTALL, MIXALL and ONOFF set each button they
        /// visit. Some branches read MapUtilDelSelected instead of e.ItemChanged; these agree
        /// because the setter assigns before raising.
        /// </summary>
        private void MappableUtil_MapUtilDelOptionsChanged(object? sender, EventArgs<MapUtilDelOptions> e)
        {
            ClearOutTreatLikeButton();
            if (e.ItemChanged == MapUtilDelOptions.MacroBank1 ||
                e.ItemChanged == MapUtilDelOptions.MacroBank2 ||
                e.ItemChanged == MapUtilDelOptions.MacroBank3 ||
                e.ItemChanged == MapUtilDelOptions.MacroBank4 ||
                e.ItemChanged == MapUtilDelOptions.MacroBank5 ||
                e.ItemChanged == MapUtilDelOptions.MacroBank6 ||
                e.ItemChanged == MapUtilDelOptions.MacroBank7 ||
                e.ItemChanged == MapUtilDelOptions.MacroBank8)
            {
                // Macro banks: every utirow button of this stripe row is treated as a plain
                // button.
                var utilityRow = _flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum);
                foreach (var utiRowBtn in utilityRow)
                {
                    var utiRowBtnNum = ControlsHelper.ExtractNumbersAsInt(utiRowBtn.Name);
                    utiRowBtn.TreatAsButton = true;
                }
            }

            else if (e.ItemChanged == MapUtilDelOptions.OUT1 ||
                e.ItemChanged == MapUtilDelOptions.OUT2 ||
                e.ItemChanged == MapUtilDelOptions.OUT3 ||
                e.ItemChanged == MapUtilDelOptions.OUT4 ||
                e.ItemChanged == MapUtilDelOptions.OUT5 ||
                e.ItemChanged == MapUtilDelOptions.OUT6 ||
                e.ItemChanged == MapUtilDelOptions.OUT7 ||
                e.ItemChanged == MapUtilDelOptions.OUT8)
            {
                // The key is the lowered option name, e.g. OUT3 gives out3. When the key is
                // absent, nothing is set or lit.
                if (UtilRow.SourcesPerOuts.TryGetValue(MapUtilDelSelected.ToString().ToLower(), out var valIDOfMixOut))
                {
                    this.UtilRow.SetOut(valIDOfMixOut);
                    return;
                }
            }
            else if (e.ItemChanged == MapUtilDelOptions.MIX1 ||
                e.ItemChanged == MapUtilDelOptions.MIX2 ||
                e.ItemChanged == MapUtilDelOptions.MIX3 ||
                e.ItemChanged == MapUtilDelOptions.MIX4 ||
                e.ItemChanged == MapUtilDelOptions.MIX5 ||
                e.ItemChanged == MapUtilDelOptions.MIX6 ||
                e.ItemChanged == MapUtilDelOptions.MIX7 ||
                e.ItemChanged == MapUtilDelOptions.MIX8)
            {
                // Example: MIX5 gives the key mix5. When the key is absent, nothing is set.
                if (UtilRow.SourcesPerMixes.TryGetValue(MapUtilDelSelected.ToString().ToLower(), out var valIDOfMix))
                {
                    UtilRow.SetMix(valIDOfMix);
                    return;
                }
            }
            else if (e.ItemChanged == MapUtilDelOptions.BFR1_BFR5_LAYER_PST|| e.ItemChanged == MapUtilDelOptions.BFR6_BFR10_LAYER_PST || e.ItemChanged == MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
            {
                // setIndex picks the chunk of five buffer columns: 0 for buffers 1–5, 1 for 6–10
                // and 2 for 11–15.
                int setIndex = -1;
                if (MapUtilDelSelected == MapUtilDelOptions.BFR1_BFR5_LAYER_PST)
                {
                    setIndex = 0;
                }
                if (MapUtilDelSelected == MapUtilDelOptions.BFR6_BFR10_LAYER_PST)
                {
                    setIndex = 1;
                }
                if (MapUtilDelSelected == MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
                {
                    setIndex = 2;
                }
                // The chunk must exist. With 7 BufferMediaPlayer columns, Chunk(5) gives two
                // chunks of 5 and 2, so the 11–15 set does nothing, not even the TreatAsButton
                // step.
                if (setIndex < ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.BufferMediaPlayer).Chunk(5).Count())
                {
                    // Index is the 1-based position inside the chunk, so a matching buffer lights
                    // utilrow_btn1–5 whatever its absolute number. For example, the second column
                    // of the 6–10 chunk lights utilrow_btn2.
                    foreach (var bfrSets in ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.BufferMediaPlayer).Chunk(5).ElementAt(setIndex).Select((bfr, i) => new { Col = bfr, Index = i + 1 }))
                    {
                        if (setIndex == 0 && ControlsHelper.FastEquals(_buffer_1_5_layer_name.Item1, bfrSets.Col.Id,true))
                        {
                            var utilRowBtn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + bfrSets.Index.ToString(), _stripeRow.StripeRowNum);
                            if (utilRowBtn != null)
                                utilRowBtn.IsToggled = true;

                        }
                        if (setIndex == 1 && ControlsHelper.FastEquals(_buffer_6_10_layer_name.Item1, bfrSets.Col.Id, true))
                        {
                            var utilRowBtn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + bfrSets.Index.ToString(), _stripeRow.StripeRowNum);
                            if (utilRowBtn != null)
                                utilRowBtn.IsToggled = true;

                        }
                        if (setIndex == 2 && ControlsHelper.FastEquals(_buffer_11_15_layer_name.Item1, bfrSets.Col.Id, true))
                        {
                            var utilRowBtn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + bfrSets.Index.ToString(), _stripeRow.StripeRowNum);
                            if (utilRowBtn != null)
                                utilRowBtn.IsToggled = true;
                        }
                    }

                    #region Treat utility btns as primary btns for these delegates

                    var utilityRow = _flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum);
                    foreach (var utiRowBtn in utilityRow)
                    {
                        var utiRowBtnNum = ControlsHelper.ExtractNumbersAsInt(utiRowBtn.Name);
                        // Buttons whose name number is 8 or more become plain buttons, and lower
                        // ones keep the cleared state.
                        if (utiRowBtnNum >= 8)
                        {
                            utiRowBtn.TreatAsButton = true;
                        }
                    }

                    #endregion
                }
            }
            else if (e.ItemChanged == MapUtilDelOptions.BFR1_BFR5_DATA_PST || e.ItemChanged == MapUtilDelOptions.BFR6_BFR10_DATA_PST || e.ItemChanged == MapUtilDelOptions.BFR11_BFR15_DATA_PST)
            {
                // Same chunk and position scheme as the layer branch, comparing against the three
                // data targets instead.
                int setIndex = -1;
                if (MapUtilDelSelected == MapUtilDelOptions.BFR1_BFR5_DATA_PST)
                {
                    setIndex = 0;
                }
                if (MapUtilDelSelected == MapUtilDelOptions.BFR6_BFR10_DATA_PST)
                {
                    setIndex = 1;
                }
                if (MapUtilDelSelected == MapUtilDelOptions.BFR11_BFR15_DATA_PST)
                {
                    setIndex = 2;
                }
                if (setIndex < ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.BufferMediaPlayer).Chunk(5).Count())
                {
                    foreach (var bfrSets in ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.BufferMediaPlayer).Chunk(5).ElementAt(setIndex).Select((bfr, i) => new { Col = bfr, Index = i + 1 }))
                    {
                        if (setIndex == 0 && ControlsHelper.FastEquals(_buffer_1_5_data_name.Item1, bfrSets.Col.Id, true))
                        {
                            var utilRowBtn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + bfrSets.Index.ToString(), _stripeRow.StripeRowNum);
                            if (utilRowBtn != null)
                                utilRowBtn.IsToggled = true;

                        }
                        if (setIndex == 1 && ControlsHelper.FastEquals(_buffer_6_10_data_name.Item1, bfrSets.Col.Id, true))
                        {
                            var utilRowBtn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + bfrSets.Index.ToString(), _stripeRow.StripeRowNum);
                            if (utilRowBtn != null)
                                utilRowBtn.IsToggled = true;

                        }
                        if (setIndex == 2 && ControlsHelper.FastEquals(_buffer_11_15_data_name.Item1, bfrSets.Col.Id, true))
                        {
                            var utilRowBtn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + bfrSets.Index.ToString(), _stripeRow.StripeRowNum);
                            if (utilRowBtn != null)
                                utilRowBtn.IsToggled = true;
                        }
                    }

                    #region Treat utility btns as primary btns for these delegates

                    var utilityRow = _flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum);
                    foreach (var utiRowBtn in utilityRow)
                    {
                        var utiRowBtnNum = ControlsHelper.ExtractNumbersAsInt(utiRowBtn.Name);
                        if (utiRowBtnNum >= 8)
                        {
                            utiRowBtn.TreatAsButton = true;
                        }
                    }

                    #endregion
                }
            }
            else if(e.ItemChanged == MapUtilDelOptions.MA_ME1_ME4_Comp || e.ItemChanged == MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
            {
                // The lit button depends on the M/E count, and counts other than 2, 4 and 8 light
                // nothing. The checks read the selection through the stripe row's TheMappableUtil.
                if (_flexdual.MECount == 2)
                {
                    // 2 M/Es: Preview, Me1 and Me2 light utilrow_btn1–3 and return. If the
                    // looked-up button is missing, the checks go on to the next case. Only the
                    // M/A–M/E 1–4 composite is drawn at this count.
                    if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.MA_ME1_ME4_Comp)
                    {
                        if (this.Ma_Me1_Me4 == Stripe.StripePreview)
                        {
                            var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                            if (utilRowBtn1 != null)
                            {
                                utilRowBtn1.IsToggled = true;
                                return;
                            }
                        }
                        if (this.Ma_Me1_Me4 == Stripe.StripeMe1)
                        {
                            var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                            if (utilRowBtn2 != null)
                            {
                                utilRowBtn2.IsToggled = true;
                                return;
                            }
                        }
                        if (this.Ma_Me1_Me4 == Stripe.StripeMe2)
                        {
                            var utilRowBtn3 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                            if (utilRowBtn3 != null)
                            {
                                utilRowBtn3.IsToggled = true;
                                return;
                            }
                        }
                        // With PreViz, utilrow_btn4 serves both the PreViz target and the follow
                        // indicator, lit if either holds, and the branch returns. utilrow_btn5 is
                        // therefore reached only without PreViz, or when utilrow_btn4 is missing.
                        if (_flexdual.HasPreviz)
                        {
                            var utilRowBtn4 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn4", _stripeRow.StripeRowNum);
                            if (utilRowBtn4 != null)
                            {
                                if (this.Ma_Me1_Me4 == Stripe.StripePreviz)
                                {
                                    utilRowBtn4.IsToggled = true;
                                }
                                else if (this.Ma_Me1_Me4_Follow_Preview)
                                {
                                    utilRowBtn4.IsToggled = true;
                                }
                                return;
                            }
                        }

                        if (this.Ma_Me1_Me4_Follow_Preview)
                        {
                            var utilRowBtn5 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn5", _stripeRow.StripeRowNum);
                            if (utilRowBtn5 != null)
                            {
                                utilRowBtn5.IsToggled = true;
                            }
                        }
                    }
                }
                else if (_flexdual.MECount == 4)
                {
                    // 4 M/Es: Preview and Me1–Me4 light utilrow_btn1–5, and follow preview adds
                    // utilrow_btn6. The 5–8 composite is drawn only with PreViz: StripePreviz
                    // lights utilrow_btn1 and following lights utilrow_btn2.
                    if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.MA_ME1_ME4_Comp)
                    {
                        if (this.Ma_Me1_Me4 == Stripe.StripePreview)
                        {
                            var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                            if (utilRowBtn1 != null)
                                utilRowBtn1.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe1)
                        {
                            var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                            if (utilRowBtn2 != null)
                                utilRowBtn2.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe2)
                        {
                            var utilRowBtn3 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                            if (utilRowBtn3 != null)
                                utilRowBtn3.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe3)
                        {
                            var utilRowBtn4 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn4", _stripeRow.StripeRowNum);
                            if (utilRowBtn4 != null)
                                utilRowBtn4.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe4)
                        {
                            var utilRowBtn5 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn5", _stripeRow.StripeRowNum);
                            if (utilRowBtn5 != null)
                                utilRowBtn5.IsToggled = true;
                        }
                        if(_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.MA_ME1_ME4_Comp)
                        {
                            if (this.Ma_Me1_Me4_Follow_Preview)
                            {
                                var utilRowBtn6 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn6", _stripeRow.StripeRowNum);
                                if (utilRowBtn6 != null)
                                {
                                    utilRowBtn6.IsToggled = true;
                                }
                            }
                        }
                    }
                    else if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.ME5_ME8_PREVIZ_Comp && _flexdual.HasPreviz)
                    {
                        if (this.Me5_Me8_Previz == Stripe.StripePreviz)
                        {
                            var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                            if (utilRowBtn1 != null)
                                utilRowBtn1.IsToggled = true;
                        }

                        if (this.Me5_Me8_Previz_Follow_Preview)
                        {
                            var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                            if (utilRowBtn2 != null)
                            {
                                utilRowBtn2.IsToggled = true;
                            }
                        }
                    }
                }else if (_flexdual.MECount == 8)
                {
                    // 8 M/Es: the M/A side behaves as on 4 M/Es. On the 5–8 side, Me5–Me8 light
                    // utilrow_btn1–4, PreViz lights utilrow_btn5 and follow lights utilrow_btn6.
                    // Only this count marks buttons 8 and up as plain buttons.
                    if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.MA_ME1_ME4_Comp)
                    {
                        if (this.Ma_Me1_Me4 == Stripe.StripePreview)
                        {
                            var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                            if (utilRowBtn1 != null)
                                utilRowBtn1.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe1)
                        {
                            var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                            if (utilRowBtn2 != null)
                                utilRowBtn2.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe2)
                        {
                            var utilRowBtn3 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                            if (utilRowBtn3 != null)
                                utilRowBtn3.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe3)
                        {
                            var utilRowBtn4 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn4", _stripeRow.StripeRowNum);
                            if (utilRowBtn4 != null)
                                utilRowBtn4.IsToggled = true;
                        }
                        else if (this.Ma_Me1_Me4 == Stripe.StripeMe4)
                        {
                            var utilRowBtn5 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn5", _stripeRow.StripeRowNum);
                            if (utilRowBtn5 != null)
                                utilRowBtn5.IsToggled = true;
                        }
                        if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.MA_ME1_ME4_Comp)
                        {
                            if (this.Ma_Me1_Me4_Follow_Preview)
                            {
                                var utilRowBtn6 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn6", _stripeRow.StripeRowNum);
                                if (utilRowBtn6 != null)
                                {
                                    utilRowBtn6.IsToggled = true;
                                }
                            }
                        }
                    }
                    else if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                    {
                        if (this.Me5_Me8_Previz == Stripe.StripeMe5)
                        {
                            var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                            if (utilRowBtn1 != null)
                                utilRowBtn1.IsToggled = true;
                        }
                        else if (this.Me5_Me8_Previz == Stripe.StripeMe6)
                        {
                            var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                            if (utilRowBtn2 != null)
                                utilRowBtn2.IsToggled = true;
                        }
                        else if (this.Me5_Me8_Previz == Stripe.StripeMe7)
                        {
                            var utilRowBtn3 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                            if (utilRowBtn3 != null)
                                utilRowBtn3.IsToggled = true;
                        }
                        else if (this.Me5_Me8_Previz == Stripe.StripeMe8)
                        {
                            var utilRowBtn4 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn4", _stripeRow.StripeRowNum);
                            if (utilRowBtn4 != null)
                                utilRowBtn4.IsToggled = true;
                        }
                        else if (this.Me5_Me8_Previz == Stripe.StripePreviz)
                        {
                            var utilRowBtn5 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn5", _stripeRow.StripeRowNum);
                            if (utilRowBtn5 != null)
                                utilRowBtn5.IsToggled = true;
                        }
                        if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                        {
                            if (this.Me5_Me8_Previz_Follow_Preview)
                            {
                                var utilRowBtn6 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn6", _stripeRow.StripeRowNum);
                                if (utilRowBtn6 != null)
                                {
                                    utilRowBtn6.IsToggled = true;
                                }
                            }
                        }
                    }
                    

                    #region Treat utility btns as primary btns for these delegates

                    var utilityRow = _flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum);
                    foreach (var utiRowBtn in utilityRow)
                    {
                        var utiRowBtnNum = ControlsHelper.ExtractNumbersAsInt(utiRowBtn.Name);
                        if (utiRowBtnNum >= 8)
                        {
                            utiRowBtn.TreatAsButton = true;
                        }
                    }

                    #endregion
                }


            }
            else if(e.ItemChanged == MapUtilDelOptions.MediaPreset)
            {
                if (TheDDrDelegate == DDRDelegates.ddr1)
                {
                    var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                    if (utilRowBtn1 != null)
                        utilRowBtn1.IsToggled = true;
                }
                else if (TheDDrDelegate == DDRDelegates.ddr2)
                {
                    var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                    if (utilRowBtn2 != null)
                        utilRowBtn2.IsToggled = true;
                }
                else if (TheDDrDelegate == DDRDelegates.ddr3)
                {
                    var utilRowBtn3 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                    if (utilRowBtn3 != null)
                        utilRowBtn3.IsToggled = true;
                }
                else if (TheDDrDelegate == DDRDelegates.ddr4)
                {
                    var utilRowBtn4 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn4", _stripeRow.StripeRowNum);
                    if (utilRowBtn4 != null)
                        utilRowBtn4.IsToggled = true;
                }
                else if (TheDDrDelegate == DDRDelegates.sound)
                {
                    var utilRowBtn5 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn5", _stripeRow.StripeRowNum);
                    if (utilRowBtn5 != null)
                        utilRowBtn5.IsToggled = true;
                }

                // The state key is built from the enum name, e.g. ddr2_select_preset. An int
                // preset n lights utilrow_btn(n + 13), so preset 0 lights utilrow_btn13 and preset
                // 3 lights utilrow_btn16. When that button exists, the branch ends here.
                var currSel = _flexdual.ShrtCutGenerator.TheShortcuts.GetState($"{TheDDrDelegate}_select_preset");
                if (currSel is int pPstNum)
                {
                    var utiRowBtnNum = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (pPstNum + 1 + 12).ToString(), _stripeRow.StripeRowNum);
                    if (utiRowBtnNum != null)
                    {
                        utiRowBtnNum.IsToggled = true;
                        return;
                    }
                }

                // ddr3 and ddr4 fall back to the gfx1 and gfx2 preset states, only when the
                // player's own state isn't an int or its button wasn't found. The same offset of
                // 13 applies.
                if (TheDDrDelegate == DDRDelegates.ddr3)
                {
                    currSel = _flexdual.ShrtCutGenerator.TheShortcuts.GetState($"gfx1_select_preset");
                    if (currSel is int gfx1PstNum)
                    {
                        var utiRowBtnNum = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (gfx1PstNum + 1 + 12).ToString(), _stripeRow.StripeRowNum);
                        if (utiRowBtnNum != null)
                            utiRowBtnNum.IsToggled = true;
                    }
                }
                if (TheDDrDelegate == DDRDelegates.ddr4)
                {
                    currSel = _flexdual.ShrtCutGenerator.TheShortcuts.GetState($"gfx2_select_preset");
                    if (currSel is int gfx2PstNum)
                    {
                        var utiRowBtnNum = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (gfx2PstNum + 1 + 12).ToString(), _stripeRow.StripeRowNum);
                        if (utiRowBtnNum != null)
                            utiRowBtnNum.IsToggled = true;
                    }
                }
            }
            else if(e.ItemChanged == MapUtilDelOptions.MEPreset)
            {
                if (this.Ma_Me8_Previz == Stripe.StripePreview)
                {
                    var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                    if (utilRowBtn1 != null)
                        utilRowBtn1.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe1)
                {
                    var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                    if (utilRowBtn2 != null)
                        utilRowBtn2.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe2)
                {
                    var utilRowBtn3 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                    if (utilRowBtn3 != null)
                        utilRowBtn3.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe3)
                {
                    var utilRowBtn4 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn4", _stripeRow.StripeRowNum);
                    if (utilRowBtn4 != null)
                        utilRowBtn4.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe4)
                {
                    var utilRowBtn5 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn5", _stripeRow.StripeRowNum);
                    if (utilRowBtn5 != null)
                        utilRowBtn5.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe5)
                {
                    var utilRowBtn6 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn6", _stripeRow.StripeRowNum);
                    if (utilRowBtn6 != null)
                        utilRowBtn6.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe6)
                {
                    var utilRowBtn7 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn7", _stripeRow.StripeRowNum);
                    if (utilRowBtn7 != null)
                        utilRowBtn7.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe7)
                {
                    var utilRowBtn8 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn8", _stripeRow.StripeRowNum);
                    if (utilRowBtn8 != null)
                        utilRowBtn8.IsToggled = true;
                }
                else if (this.Ma_Me8_Previz == Stripe.StripeMe8)
                {
                    var utilRowBtn9 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn9", _stripeRow.StripeRowNum);
                    if (utilRowBtn9 != null)
                        utilRowBtn9.IsToggled = true;
                }
                else if(this.Ma_Me8_Previz == Stripe.StripePreviz && _flexdual.HasPreviz)
                {
                    // PreViz follows one button above the M/Es, one per M/E and one below. That
                    // gives 1 + 4 + 1 = utilrow_btn6 on 4 M/Es and 1 + 8 + 1 = utilrow_btn10 on 8.
                    var aboveMeButtons = 1;
                    var meButtons = _flexdual.MECount;
                    var belowMeButtons = 1;
                    var btnNum = aboveMeButtons + meButtons + belowMeButtons;
                    var utilRowBtn10 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn"+ btnNum.ToString(), _stripeRow.StripeRowNum);
                    if (utilRowBtn10 != null)
                        utilRowBtn10.IsToggled = true;
                }
            }
            else if (e.ItemChanged == MapUtilDelOptions.OUTALL)
            {
                // The output count comes from a product setting. A missing, non-numeric or
                // non-positive value leaves the row untouched.
                var OutAllRange = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");
                if (OutAllRange is not null && int.TryParse(OutAllRange, out var rngVal) && rngVal > 0)
                {
                    // Buttons 1 to count pick the output. Example: count 4 with Out3 selected
                    // turns utilrow_btn3 on and 1, 2 and 4 off.
                    foreach (var utiRowBtnNum in Enumerable.Range(1, rngVal))
                    {
                        var utiRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + utiRowBtnNum.ToString(), _stripeRow.StripeRowNum);
                        if (utiRowBtn1 != null)
                        {
                            if (utiRowBtnNum == (int)(OutAllSetTo + 1))
                            {
                                utiRowBtn1.IsToggled = true;
                            }
                            else
                            {
                                utiRowBtn1.IsToggled = false;
                            }
                        }
                    }

                    // Keyed by the OutAll name, such as Out3. The indexer throws
                    // KeyNotFoundException when the key is absent.
                    var currSetting = _stripeRow.TheMappableUtil.UtilRow.SourcesPerOuts[OutAllSetTo.ToString()];

                    // Enumerable.Range(count, 24 − count) walks list indexes count through 23,
                    // which needs count ≤ 24 or Range throws. Index i drives utilrow_btn(i + 1),
                    // so with count 4, entry 4 drives utilrow_btn5. The first count entries of the
                    // bank's list never show here, because those buttons pick the output.
                    foreach (var utiRowBtnNum in Enumerable.Range(rngVal, 24 - rngVal))
                    {
                        // Indexes past the bank's list are skipped, so a short list leaves the
                        // upper buttons untouched.
                        if (utiRowBtnNum >= rngVal && utiRowBtnNum < AbstractFlex.OutAllListOfNamesPerBanks[_stripeRow.BankMode].Count)
                        {
                            var colID = AbstractFlex.OutAllListOfNamesPerBanks[_stripeRow.BankMode].ElementAt(utiRowBtnNum);
                            if (colID is not null)
                            {
                                // A name that is a column's custom short name is replaced by that
                                // column's Id before comparing; any other name is compared as it
                                // is.
                                var aPossibleCol = ColumnList.GetColumnList().GetColumnByCustomShortName(colID);
                                if (aPossibleCol is not null)
                                {
                                    colID = aPossibleCol.Id;
                                }

                                var utiRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (utiRowBtnNum + 1).ToString(), _stripeRow.StripeRowNum);
                                if (utiRowBtn1 != null)
                                {
                                    if (ControlsHelper.FastEquals(colID, currSetting, true))
                                    {
                                        utiRowBtn1.IsToggled = true;
                                    }
                                    else
                                    {
                                        utiRowBtn1.IsToggled = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (e.ItemChanged == MapUtilDelOptions.MIXALL)
            {
                // Same layout as OUTALL, using the standard output count, MixAllSetTo and the mix
                // list per bank.
                var MIXRange = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");
                if (MIXRange is not null && int.TryParse(MIXRange, out var rngVal) && rngVal > 0)
                {
                    foreach (var utiRowBtnNum in Enumerable.Range(1, rngVal))
                    {
                        var utiRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + utiRowBtnNum.ToString(), _stripeRow.StripeRowNum);
                        if (utiRowBtn1 != null)
                        {
                            if (utiRowBtnNum == (int)(MixAllSetTo + 1))
                            {
                                utiRowBtn1.IsToggled = true;
                            }
                            else
                            {
                                utiRowBtn1.IsToggled = false;
                            }
                        }
                    }

                    // Keyed by the MixAll name, such as Mix2; throws KeyNotFoundException when
                    // absent.
                    var currSetting = _stripeRow.TheMappableUtil.UtilRow.SourcesPerMixes[MixAllSetTo.ToString()];
                    // Some current-source values appear on the surface under a short name. The
                    // comparer ignores case, so program and PROGRAM both give PGM.
                    var dictExceptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "Program","PGM" },
                        { "program_clean", "PGM CLN" },
                        { "Preview", "PRV" },
                        { "color:0", "GREN" },
                        { "color:1", "GOLD" },
                        { "color:2", "BLUE" },
                        { "color:3", "RED" }
                    };
                    foreach (var utiRowBtnNum in Enumerable.Range(rngVal, 24 - rngVal))
                    {
                        if (utiRowBtnNum < AbstractFlex.MixAllListOfNamesPerBanks[_stripeRow.BankMode].Count)
                        {
                            var colID = AbstractFlex.MixAllListOfNamesPerBanks[_stripeRow.BankMode].ElementAt(utiRowBtnNum);
                            if (colID is not null)
                            {
                                var aPossibleCol = ColumnList.GetColumnList().GetColumnByCustomShortName(colID);
                                if (aPossibleCol is not null)
                                {
                                    colID = aPossibleCol.Id;
                                }

                                var utiRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + (utiRowBtnNum + 1).ToString(), _stripeRow.StripeRowNum);
                                if (utiRowBtn1 != null)
                                {
                                    // A button lights on the first of three matches: the short
                                    // name from the exceptions table, the raw current value, or
                                    // the value from ProductSurfaceDelegate's UI-to-surface table.
                                    // Example: current source Preview lights the button whose
                                    // entry resolves to PRV.
                                    if (dictExceptions.TryGetValue(currSetting, out var sourceShortName)
                                        && ControlsHelper.FastEquals(sourceShortName, colID, true))
                                    {
                                        utiRowBtn1.IsToggled = true;
                                    }
                                    else if (ControlsHelper.FastEquals(colID, currSetting, true))
                                    {
                                        utiRowBtn1.IsToggled = true;
                                    }
                                    else if (ProductSurfaceDelegate.dictUI2SurfaceMappings.TryGetValue(currSetting, out var mappedHWSource)
                                        && ControlsHelper.FastEquals(colID, mappedHWSource))
                                    {
                                        utiRowBtn1.IsToggled = true;
                                    }
                                    else
                                    {
                                        utiRowBtn1.IsToggled = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #region On Off Toggles ...
            else if (e.ItemChanged == MapUtilDelOptions.ONOFF)
            {
                // Runs on first use, while the table is null, or when the table holds the current
                // bank. A bank that got no columns is skipped.
                if (_dictOnOff == null || _dictOnOff.ContainsKey(_stripeRow.BankMode))
                {
                    // Feature selectors: utilrow_btn1 for ChromeKey, utilrow_btn2 for ProcAmp and
                    // utilrow_btn3 for Crap.
                    if (this.OnOffDel == OnOff.ChromeKey)
                    {
                        var utilRowBtn1 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                        if (utilRowBtn1 != null)
                            utilRowBtn1.IsToggled = true;
                    }
                    if (this.OnOffDel == OnOff.ProcAmp)
                    {
                        var utilRowBtn2 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                        if (utilRowBtn2 != null)
                            utilRowBtn2.IsToggled = true;
                    }
                    if (this.OnOffDel == OnOff.Crap)
                    {
                        var utilRowBtn3 = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                        if (utilRowBtn3 != null)
                            utilRowBtn3.IsToggled = true;
                    }

                    var selectedCols = new List<Column>();
                    selectedCols.AddRange(ColumnList.GetColumnList().Where(col => col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Input || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Background || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MEEffect || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.BufferMediaPlayer));
                    #region On off colors depending on bank mode ...
                    // The table is built once, from the columns in place at the first ONOFF use.
                    // Each bank takes 3 Black placeholders for the feature selectors, then up to
                    // 21 columns, so its length is at most 24. A bank is added when it has at
                    // least one column.
                    if (_dictOnOff == null)
                    {
                        _dictOnOff = new Dictionary<Bank, List<Column>>();
                        if (selectedCols.Take(21).Count() != 0)
                        {
                            _dictOnOff.Add(Bank.Bank1, new List<Column> { ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black") });
                            _dictOnOff.AddOrUpdateList(Bank.Bank1, selectedCols.Take(21).ToList());
                        }
                        // Example: 30 qualifying columns give Bank1 3 + 21 = 24 entries and Bank2
                        // 3 + 9 = 12 entries, and Banks 3 and 4 are absent. At most four banks are
                        // built, so columns past the 84th never appear.
                        if (selectedCols.Skip(21).Take(21).Count() != 0)
                        {
                            _dictOnOff.Add(Bank.Bank2, new List<Column> { ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black") });
                            _dictOnOff.AddOrUpdateList(Bank.Bank2, selectedCols.Skip(21).Take(21).ToList());
                        }
                        if (selectedCols.Skip(42).Take(21).Count() != 0)
                        {
                            _dictOnOff.Add(Bank.Bank3, new List<Column> { ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black") });
                            _dictOnOff.AddOrUpdateList(Bank.Bank3, selectedCols.Skip(42).Take(21).ToList());
                        }
                        if (selectedCols.Skip(63).Take(21).Count() != 0)
                        {
                            _dictOnOff.Add(Bank.Bank4, new List<Column> { ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black"), ColumnList.GetColumnList().GetColumnByName("Black") });
                            _dictOnOff.AddOrUpdateList(Bank.Bank4, selectedCols.Skip(63).Take(21).ToList());
                        }
                    }
                    #endregion

                    // The table was just built, but the current bank may have no entry.
                    if (!_dictOnOff.ContainsKey(_stripeRow.BankMode))
                    {
                        return;
                    }

                    // Entry i (1-based) drives utilrow_btn i. Positions 1–3 are the Black
                    // placeholders and show the selected feature. Later positions show the chosen
                    // feature's IsUiEnabled for that column's input: Matte for ChromeKey, Procamp
                    // for ProcAmp, Crop for Crap. A column with no input leaves its button as it
                    // was. These writes go through InvokeIfNecessary.
                    foreach (var colIndexInfo in _dictOnOff[_stripeRow.BankMode].Select((xe, i) => new { Col = xe, Index = i + 1 }))
                    {
                        var utilrowBtn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn" + colIndexInfo.Index.ToString(), _stripeRow.StripeRowNum);
                        if (utilrowBtn != null)
                        {
                            if (colIndexInfo.Index == 1)
                            {
                                utilrowBtn.IsToggled = (this.OnOffDel == OnOff.ChromeKey);
                            }
                            else if (colIndexInfo.Index == 2)
                            {
                                utilrowBtn.IsToggled = (this.OnOffDel == OnOff.ProcAmp);
                            }
                            else if (colIndexInfo.Index == 3)
                            {
                                utilrowBtn.IsToggled = (this.OnOffDel == OnOff.Crap);
                            }
                            else if (OnOffDel == OnOff.ChromeKey && colIndexInfo.Col.Input != null)
                            {
                                Framework.UI.NetUtilities.InvokeIfNecessary(() => { utilrowBtn.IsToggled = colIndexInfo.Col.Input.Matte.IsUiEnabled; });
                            }
                            else if (OnOffDel == OnOff.ProcAmp && colIndexInfo.Col.Input != null)
                            {
                                Framework.UI.NetUtilities.InvokeIfNecessary(() => { utilrowBtn.IsToggled = colIndexInfo.Col.Input.Procamp.IsUiEnabled; });
                            }
                            else if (OnOffDel == OnOff.Crap && colIndexInfo.Col.Input != null)
                            {
                                Framework.UI.NetUtilities.InvokeIfNecessary(() => utilrowBtn.IsToggled = colIndexInfo.Col.Input.Crop.IsUiEnabled);
                            }
                        }
                    }
                }
            }
            #endregion
            else if (e.ItemChanged == MapUtilDelOptions.REC)
            {
                // Only banks present in the recordables table are drawn. The row is untoggled
                // first. Enabled record sources are then turned into column short names, where a
                // column with that Id exists, so they compare with the table's entries.
                if (AbstractFlex.AllMixesAndInputsListOfRecordables.ContainsKey(_stripeRow.BankMode))
                {
                    _utilityRow.UnToggleAllBtns();
                    
                    var listOfEnabledRecordingSources = _flexdual.GetListOfEnabledRecordSources().ConvertAll(recSource =>
                    {
                        var aPossibleCol = ColumnList.GetColumnList().GetColumnById(recSource);
                        if (aPossibleCol is not null)
                        {
                            return aPossibleCol.CustomShortName;
                        }
                        return recSource;
                    });
                    // Entry i (0-based) drives the i-th utirow button. Entry 0 shows the
                    // record_toggle state when that is an int, on for 1. Otherwise entry 0 falls
                    // through to source matching like the rest.
                    foreach (var recInput in AbstractFlex.AllMixesAndInputsListOfRecordables[_stripeRow.BankMode].Select((xe, i) => new { recSource = xe, Index = i }))
                    {
                        var btnInutilityRow = _flexdual.SurfaceCntrlLoader.GetButtonByGroupScopeByIndex("utirow", recInput.Index, _stripeRow.StripeRowNum);
                        if (btnInutilityRow != null)
                        {
                            if (recInput.Index == 0)
                            {
                                var state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("record_toggle");
                                if (state is int recToggled)
                                {
                                    btnInutilityRow.IsToggled = (recToggled == 1);
                                    continue;
                                }
                            }
                            btnInutilityRow.IsToggled = listOfEnabledRecordingSources.Any(recSource => ControlsHelper.FastEquals(recSource, recInput.recSource, true));
                        }
                    }
                }
            }
            else if (e.ItemChanged == MapUtilDelOptions.MUTETOGL)
            {
                // Entry i drives the i-th utirow button and shows that stream's Mute flag. Buttons
                // past the list stay off after UnToggleAllBtns.
                if (AbstractFlex.ListOfAudio.ContainsKey(_stripeRow.BankMode))
                {
                    _utilityRow.UnToggleAllBtns();
                    
                    foreach (var audioStream in AbstractFlex.ListOfAudio[_stripeRow.BankMode].Select((xe, i) => new { audioStream = xe, Index = i }))
                    {
                        var btnInutilityRow = _flexdual.SurfaceCntrlLoader.GetButtonByGroupScopeByIndex("utirow", audioStream.Index, _stripeRow.StripeRowNum);
                        if (btnInutilityRow != null)
                        {
                            btnInutilityRow.IsToggled = audioStream.audioStream.Mute;
                        }
                    }
                }
            }
            else if(e.ItemChanged == MapUtilDelOptions.TELE_PRMT)
            {
                // Only utilrow_btn3 is drawn: on when livestory_is_playing is true, and off when
                // it is false or not a bool.
                var btnInutilityRow = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                if (btnInutilityRow != null)
                {
                    var isPlaying = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("livestory_is_playing");
                    if(isPlaying is bool isPlayingBool)
                    {
                        btnInutilityRow.IsToggled = isPlayingBool;
                    }
                    else
                    {
                        btnInutilityRow.IsToggled = false;
                    }
                }
                    
            }
            else if (e.ItemChanged == MapUtilDelOptions.DLGT_BANKS)
            {
                // Bank1–Bank8 light utilrow_btn1–8; nothing is switched off here.
                if (DelegateBank == DlgtBanks.Bank1)
                {
                    var bank1Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn1", _stripeRow.StripeRowNum);
                    if (bank1Btn != null)
                        bank1Btn.IsToggled = true;
                }
                if (DelegateBank == DlgtBanks.Bank2)
                {
                    var bank2Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn2", _stripeRow.StripeRowNum);
                    if (bank2Btn != null)
                        bank2Btn.IsToggled = true;
                }
                if (DelegateBank == DlgtBanks.Bank3)
                {
                    var bank3Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn3", _stripeRow.StripeRowNum);
                    if (bank3Btn != null)
                        bank3Btn.IsToggled = true;
                }
                if (DelegateBank == DlgtBanks.Bank4)
                {
                    var bank4Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn4", _stripeRow.StripeRowNum);
                    if (bank4Btn != null)
                        bank4Btn.IsToggled = true;
                }
                if (DelegateBank == DlgtBanks.Bank5)
                {
                    var bank5Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn5", _stripeRow.StripeRowNum);
                    if (bank5Btn != null)
                        bank5Btn.IsToggled = true;
                }
                if (DelegateBank == DlgtBanks.Bank6)
                {
                    var bank6Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn6", _stripeRow.StripeRowNum);
                    if (bank6Btn != null)
                        bank6Btn.IsToggled = true;
                }
                if (DelegateBank == DlgtBanks.Bank7)
                {
                    var bank7Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn7", _stripeRow.StripeRowNum);
                    if (bank7Btn != null)
                        bank7Btn.IsToggled = true;
                }
                if (DelegateBank == DlgtBanks.Bank8)
                {
                    var bank8Btn = _flexdual.SurfaceCntrlLoader.GetBtnCS("utilrow_btn8", _stripeRow.StripeRowNum);
                    if (bank8Btn != null)
                        bank8Btn.IsToggled = true;
                }
            }
            else if (e.ItemChanged == MapUtilDelOptions.None)
            {
                // Repeats the clear done at the start of the handler; no button is lit for None.
                ClearOutTreatLikeButton();
            }
        }

        /// <summary>
        /// Moves a composite delegate's target when an M/E column goes to preview while that
        /// composite is selected with follow preview on. Only MEEffect columns count. The stripe is
        /// the first ColumnPerStripe entry whose value is that column; with no match, Key is its
        /// type's default. Example: V6 on preview with the 5–8 composite following sets
        /// Me5_Me8_Previz to V6's stripe, then UtilRow.SetMaMePreVizComp refreshes.
        /// </summary>
        public void SetMainPreviewRow(Column prvCol)
        {
            if (prvCol.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MEEffect)
            {
                var stripeMEorPrev = ProcessSourceChanges.ColumnPerStripe.FirstOrDefault(kv => kv.Value == prvCol);
                // Ids V1–V4 feed the M/A–M/E 1–4 composite, and V5–V8 feed the 5–8 composite.
                // Other ME Ids change nothing.
                if (ControlsHelper.FastEquals(prvCol.Id, "V1") || ControlsHelper.FastEquals(prvCol.Id, "V2") || ControlsHelper.FastEquals(prvCol.Id, "V3") || ControlsHelper.FastEquals(prvCol.Id, "V4"))
                {
                    if (MapUtilDelSelected == MapUtilDelOptions.MA_ME1_ME4_Comp && this.Ma_Me1_Me4_Follow_Preview)
                    {
                        this.Ma_Me1_Me4 = stripeMEorPrev.Key;
                        this.UtilRow.SetMaMePreVizComp();
                    }
                }
                if (ControlsHelper.FastEquals(prvCol.Id, "V5") || ControlsHelper.FastEquals(prvCol.Id, "V6") || ControlsHelper.FastEquals(prvCol.Id, "V7") || ControlsHelper.FastEquals(prvCol.Id, "V8"))
                {
                    if (MapUtilDelSelected == MapUtilDelOptions.ME5_ME8_PREVIZ_Comp && this.Me5_Me8_Previz_Follow_Preview)
                    {
                        this.Me5_Me8_Previz = stripeMEorPrev.Key;
                        this.UtilRow.SetMaMePreVizComp();
                    }
                }
            }
        }

        /// <summary>
        /// Sets TreatAsButton false on every utirow button of this stripe row. The change handler
        /// calls it first, so each option starts from that state.
        /// </summary>
        private void ClearOutTreatLikeButton()
        {
            foreach (var utiRowBtn in _flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum))
            {
                utiRowBtn.TreatAsButton = false;
            }
        }
    }
}
