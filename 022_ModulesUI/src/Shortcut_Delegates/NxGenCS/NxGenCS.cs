/*
 * Drives one hardware control surface. It keeps the surface's modifier, bank, stripe, rate, layer
 * and delegate selections as flag enums, reads live button state through SurfaceCntrlLoader, and
 * turns presses into mode changes that helper objects (display manager, colour scheme, tbar
 * handler, LEDs, state UI) render back onto the surface. The constructor builds those helpers and
 * subscribes to the switcher's load event. When the switcher loads, InitSurface must run before
 * PostInitConfig, because PostInitConfig does nothing until InitedSurface is true. Index-based
 * setters turn an index into a single flag bit with powers of two, and GetActiveSwitcherModel maps
 * the selected stripe bits to switcher view models for the other methods to act on. Exiting blanks
 * lights and displays and sends a disconnect, while Dispose releases the tbar handler and the
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Components.UI.AudioMixer;
using Components.UI.Controls;
using Components.UI.Record;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Framework.UI;
using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow;
using Processing.Ndi;

namespace Modules.UI.Shortcut_Delegates.NxGenCS {
    /// <summary>
    /// NxGenCS Class
    /// </summary>
    public class NxGenCS : AbstractFlex, IFlexCS, IDisposable
    {
        /// <summary>
        /// Static, so each flag is shared by every surface instance in the process; changing one
        /// affects all surfaces at once.
        /// </summary>
        public static bool PrintOutMessages = false;
        public static bool PrintIncMessages = false;
        public static bool PrintTbarLed = false;
        public static bool PrintIncTbar = false;
        public static bool PrintIncRotary = false;
        public static bool PrintTbarState = false;
        public static bool PrintPulse = false;
        public static bool PrintDriveInfo = false;

        /// <summary>
        /// Static send switches, shared across all instances just like the print switches above.
        /// </summary>
        public static bool SendNada = false;
        public static bool SendVUMessages = true;
        public static bool SendTbarLed = true;
        public static bool SendHeartTick = true;
        public static bool PrintHeartTick = false;

        /// <summary>
        /// Values run 0 to 4 in declaration order, so the members are not single bits;
        /// SetMediaPlayerDelegates adds one to a zero-based index before parsing, so index 0 gives
        /// rwd and index 3 gives fwd.
        /// </summary>
        [Flags]
        public enum MediaPlayerDelegates
        {
            none,
            rwd,    
            stop,
            play, 
            fwd
        }
        /// <summary>
        /// Each delegate is its own bit, so a combined value such as background | dsk2 (1 | 4 = 5)
        /// can hold several transition targets at once.
        /// </summary>
        [Flags]
        public enum TransitionDelegates
        {
            background = 1,
            dsk1 = 2,
            dsk2 = 4,
            dsk3 = 8,
            dsk4 = 16
        }
        /// <summary>
        /// One bit per key, so SetDskKeyDelegate can build the value as 2^index: index 0 gives dsk1
        /// (1) and index 3 gives dsk4 (8).
        /// </summary>
        [Flags]
        public enum DskKeyRowDelegate
        {
            dsk1 = 1,
            dsk2 = 2,
            dsk3 = 4,
            dsk4 = 8
        }
        /// <summary>
        /// allmedia is 31, the OR of the five single bits 1 + 2 + 4 + 8 + 16, so it carries every
        /// DDR player plus sound.
        /// </summary>
        [Flags]
        public enum DDRDelegates
        {
            none,
            ddr1 = 1,
            ddr2 = 2,
            ddr3 = 4,
            ddr4 = 8,
            sound = 16,
            allmedia = 31
        }

        /// <summary>
        /// SetRate maps a zero-based index to 2^index: 0 gives Slow (1), 1 gives Medium (2), 2
        /// gives Fast (4).
        /// </summary>
        [Flags]
        public enum Rate
        {
            Slow = 1,
            Medium = 2,
            Fast = 4,
        }

        /// <summary>
        /// Banks
        /// </summary>
        [Flags]
        public enum Bank
        {
            /// <summary>
            /// SetBank maps a zero-based index to 2^index, so index 0 is Bank1 (1) and index 4 is
            /// Bank5 (16).
            /// </summary>
            Bank1 = 1,
            Bank2 = 2,
            Bank3 = 4,
            Bank4 = 8,
            Bank5 = 16,
            /// <summary>
            /// BankNone is all five bits set (31), not zero, so HasFlag tests against it succeed
            /// for every bank; AltBankMode uses it as its cleared value.
            /// </summary>
            BankNone = Bank1 | Bank2 | Bank3 | Bank4 | Bank5,
        }

        /// <summary>
        /// Audio Channels
        /// </summary>
        public enum Aud
        {
            /// <summary>
            /// Declaration order fixes the numbers 0, 1 and 2 that SendSystemNDIAudioSources2Flex
            /// sends as the audio line index for each name.
            /// </summary>
            HeadPhones,
            Master,
            Aux
        }

        [Flags]
        public enum GetBy
        {
            Index = 0x0001,
            Name = 0x0002,
            Type = 0x0004,
            Group = 0x0008,
            GroupScope = 0x0010
        }

        public enum BtnProcess
        {
            ProcessBeginningBtnPress,
            ProcessEndingBtnPress,
            ProcessBothBegEndBtnPress
        }

        /// <summary>
        /// Surface Modes
        /// LockBtns, for now just block buttons and ignore analogs and rotaries
        /// LockAll, block everything
        /// </summary>
        [Flags]
        public enum SurfaceModes
        {
            /// <summary>
            /// Each mode has its own bit so modifiers can combine, e.g. Alt | Shift is 0x000C. None
            /// is the bit 0x0001 rather than zero, so a mode whose bits were all cleared equals 0,
            /// not None.
            /// </summary>
            None             = 0x0001,
            Default          = 0x0002,
            Alt              = 0x0004,
            Shift            = 0x0008,
            SelectCam        = 0x0010,
            Preset           = 0x0020,
            Bank             = 0x0040,
            Macro            = 0x0080,
            Stripe           = 0x0100,
            Mem              = 0x0200,
            Comp             = 0x0400,
            Rate             = 0x0800,
            Grab             = 0x1000,
            Replay           = 0x2000,
            Set              = 0x4000,
            Layer            = 0x8000,
            LockBtns         = 0x10000,
            LockAll          = 0x20000,
            JoystickModifier = 0x40000,
            Plus             = 0x80000,
            LockRadTglBtns   = 0x100000,
            Trans            = 0x200000,
            FastShuttle      = 0x400000
        }

        /// <summary>
        /// SetLayoutModeIfModifierPressed only reacts to buttons of type Modifier, InitModifiers
        /// only reads config entries of that type, and the program-row properties match only
        /// ToggleButton.
        /// </summary>
        public enum HWType
        {
            None,
            Analog,
            Button,
            Modifier,
            Rotary,
            ToggleButton
        }

        /// <summary>
        /// Modifier
        /// </summary>
        public enum Modifiers
        {
            /// <summary>
            /// These are the keys of ModifierMappings; InitModifiers adds every member except None
            /// and JoystickBtn, so indexing the map with either of those two throws
            /// KeyNotFoundException.
            /// </summary>
            None,
            Alt,
            Shift,
            SelectCam,
            Preset,
            Bank,
            Macro,
            Stripe,
            Mem,
            Comp,
            Rate,
            Set,
            Grab,
            Replay,
            Layer,
            JoystickBtn
        }

        /// <summary>
        /// SetLayerModePerStripe picks one of these from the first active view model's source
        /// count; none means "leave the stripe's layer mode unchanged".
        /// </summary>
        public enum Layers
        {
            none,
            ab,
            c,
            cd
        }

        /// <summary>
        /// Hardware control counts for this surface model.
        /// </summary>
        public const int ButtonCSCount    = 81;
        public const int RotaryCount      = 24;
        public const int AnalogCount      = 3;
        /// <summary>
        /// Milliseconds, because InitSurface passes this value to Task.Delay(int): about 5.3
        /// seconds before the delayed audio names and the VU/tbar LED ready flag.
        /// </summary>
        public const int delayVUMeterAndTBarLedsAtStartUpBy = 5333;

        /// <summary>
        /// Static, so the first surface whose InitSurface completes sets this flag for every
        /// instance in the process.
        /// </summary>
        public static bool IsReadyToSendFullResponses = false;
        /// <summary>
        /// Makes a second Dispose call, or the finalizer running after Dispose, return without
        /// disposing anything twice.
        /// </summary>
        bool                    isDisposed;

        /// <summary>
        /// All three events are raised with a null sender, so handlers cannot find the raising
        /// surface through the sender argument.
        /// </summary>
        public event EventHandler<EventArgs<Column>> FlexCSFollowPreviewChanged;
        public event EventHandler<EventArgs<Column>> FlexCSSelectSourceChanged;
        public event EventHandler FlexCSSelectMainSourceChanged;

        /// <summary>
        /// Holds one Bank bit; it is written only through the BankMode setter, which also clears
        /// AltBankMode.
        /// </summary>
        Bank                    _bankMode;
        TransitionDelegates     _flexCSTransdelegates;
        DskKeyRowDelegate       _dskkeyDelegate;
        MediaPlayerDelegates    _mediaPlayerDelegates = MediaPlayerDelegates.none;
        Rate _rate;
        /// <summary>
        /// Last pressed state seen for each modifier button name, so SetLayoutModeIfModifierPressed
        /// acts only when that state changes or the name is seen for the first time.
        /// </summary>
        Dictionary<string, bool> _beenHereBefore = new Dictionary<string, bool>();
        /// <summary>
        /// DSK key delegate per stripe; every stripe starts at dsk1, and SetDskKeyDelegate
        /// overwrites only the entries for stripes selected at that moment.
        /// </summary>
        Dictionary<Stripe, DskKeyRowDelegate> _dictStripeToDskKeyMapping;
        /// <summary>
        /// Holds only the stripes that exist on this switcher: Main and ME1 to ME4 always, ME5 to
        /// ME8 when there are exactly eight MEs, and Previz when HasPreviz is set.
        /// </summary>
        Dictionary<Stripe, Layers> _LayerModePerStripe;
        /// <summary>
        /// The same pattern is used by every modifier property in this section: look up the button
        /// index that InitModifiers stored for the modifier, ask the loader for that button, and
        /// report false if none is found. Until InitModifiers has run the indexes hold whatever
        /// ModifierMappings held before.
        /// </summary>
        public bool IsSelectCamPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.SelectCam]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsPresetPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Preset]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsBankPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Bank]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsMacroPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Macro]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsStripePressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Stripe]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsMemPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Mem]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsCompPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Comp]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsRatePressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Rate]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }

        /// <summary>
        /// Found by name in ListOfButtons rather than by modifier index; the first button named
        /// "rec" is used.
        /// </summary>
        public bool IsRecPressed // this is not a modifier, unlike other buttons in this section
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons.Find(btn2find => btn2find.Name.FastEquals("rec"));
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }

        /// <summary>
        /// Same lookup by name as IsRecPressed, using the first button named "stream".
        /// </summary>
        public bool IsStreamingPressed // this is not a modifier, unlike other buttons in this section
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons.Find(btn2find => btn2find.Name.FastEquals("stream"));
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }

        public bool IsSetPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Set]);
                return (btn != null ? btn.IsBtnPressed : false);
            }
        }

        /// <summary>
        /// DSK Key 1 pressed
        /// </summary>
        public bool IsDskKey1Pressed
        {
            // Matches on both name and group, so a button named "dskkey1" in any other group is
            // ignored; the ?. makes a missing button list read as not pressed.
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("dskkey1") && btn2find.Group.FastEquals(@"dskkeydelegates"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }

        /// <summary>
        /// DSK Key 1 Toggled
        /// </summary>
        public bool IsDskKey1Toggled
        {
            // Reads the latched IsToggled state of the same button, not whether it is being held
            // down right now.
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("dskkey1") && btn2find.Group.FastEquals(@"dskkeydelegates"));
                return (btn != null && btn != null ? btn.IsToggled : false);
            }
        }

        /// <summary>
        /// DSK Key 2 pressed
        /// </summary>
        public bool IsDskKey2Pressed
        {
            get
            {
                // Unlike the neighbouring lookups this one has no ?. on ListOfButtons, so it needs
                // a non-null list.
                var btn = SurfaceCntrlLoader.ListOfButtons.Find(btn2find => btn2find.Name.FastEquals("dskkey2") && btn2find.Group.FastEquals(@"dskkeydelegates"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }

        /// <summary>
        /// DSK Key 2 Toggled
        /// </summary>
        public bool IsDskKey2Toggled
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("dskkey2") && btn2find.Group.FastEquals(@"dskkeydelegates"));
                return (btn != null && btn != null ? btn.IsToggled : false);
            }
        }

        /// <summary>
        /// The transition delegate buttons are matched on name and the "transdelegates" group, so
        /// the "dsk1" and "dsk2" names here do not collide with the dskkeydelegates group.
        /// </summary>
        public bool IsBkgdDelegatePressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("background") && btn2find.Group.FastEquals(@"transdelegates"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsBkgdDelegateToggled
        {

            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("background") && btn2find.Group.FastEquals(@"transdelegates"));
                return (btn != null && btn != null ? btn.IsToggled : false);
            }
        }
        public bool IsDsk1DelegatePressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("dsk1") && btn2find.Group.FastEquals(@"transdelegates"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsDsk1DelegateToggled
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("dsk1") && btn2find.Group.FastEquals(@"transdelegates"));
                return (btn != null && btn != null ? btn.IsToggled : false);
            }
        }

        public bool IsDsk2DelegatePressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("dsk2") && btn2find.Group.FastEquals(@"transdelegates"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsDsk2DelegateToggled
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.Name.FastEquals("dsk2") && btn2find.GroupScope.FastEquals(@"transdelegates"));
                return (btn != null && btn != null ? btn.IsToggled : false);
            }
        }

        /// <summary>
        /// Uses the Layer index that InitModifiers stores from the config entry named "layer".
        /// </summary>
        public bool IsLayerPressed
        {
            get
            {
                var btn = SurfaceCntrlLoader.GetModifier(ModifierMappings[Modifiers.Layer]);
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        /// <summary>
        /// Also requires the ToggleButton hardware type, so a button of another type with the same
        /// name is not matched.
        /// </summary>
        public bool IsProgramRowButton1Pressed // this is not a modifier, unlike other buttons in this section
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && btn2find.Name.FastEquals("pgm_switcher_btn1"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsProgramRowButton2Pressed // this is not a modifier, unlike other buttons in this section
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && btn2find.Name.FastEquals("pgm_switcher_btn2"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsProgramRowButton3Pressed // this is not a modifier, unlike other buttons in this section
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && btn2find.Name.FastEquals("pgm_switcher_btn3"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsProgramRowButton4Pressed // this is not a modifier, unlike other buttons in this section
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && btn2find.Name.FastEquals("pgm_switcher_btn4"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }
        public bool IsProgramRowButton5Pressed // this is not a modifier, unlike other buttons in this section
        {
            get
            {
                var btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && btn2find.Name.FastEquals("pgm_switcher_btn5"));
                return (btn != null && btn != null ? btn.IsBtnPressed : false);
            }
        }

        /// <summary>
        /// Returns the live dictionary itself, so changes made through this property change this
        /// surface's layer state directly.
        /// </summary>
        public Dictionary<Stripe, Layers> LayerModePerStripe
        {
            get { return _LayerModePerStripe; }
        }

        /// <summary>
        /// Assigning the current bank always clears the alternate bank. The switcher buttons are
        /// only refreshed after the switcher has loaded all its presets.
        /// </summary>
        public override Bank BankMode
        {
            get { return _bankMode; }
            set
            {
                _bankMode = value; 
                Trace.WriteLine(_bankMode, "BankMode");
                AltBankMode = Bank.BankNone; // should always remove, since not assigning anyway.
                // LcdDispMan?. matters here because the constructor sets BankMode before it
                // creates LcdDispMan.
                if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPresetSpecial)
                    LcdDispMan?.UpdateSwitcherButtons(true);
            }
        }

        /// <summary>
        /// Starts as BankNone, the all-bits value, and the BankMode setter returns it to that value
        /// on every bank change.
        /// </summary>
        private Bank _altBankMode = Bank.BankNone;
        public Bank AltBankMode
        {
            get { return _altBankMode; }
            set { _altBankMode = value; }
        }

        public Rate GetRate
        {
            get { return _rate;  }
        }

        public TransitionDelegates FlexCSTransitionDelegates
        {
            get { return _flexCSTransdelegates; }
            set { _flexCSTransdelegates = value; }
        }

        public DskKeyRowDelegate FlexCSDskKeyRowDelegates
        {
            get { return _dskkeyDelegate; }
        }

        public MediaPlayerDelegates MediaPlayerDelegate
        {
            get { return _mediaPlayerDelegates; }
        }
        public static IAudioMixer AudioMixer { get; set; }
        /// <summary>
        /// Each Stripe
        /// 512   = Main DSK 1
        ///   1   =   Me1 DSK 1
        ///   2   =   Me2 DSK 1
        ///   4   =   Me3 DSK 1
        ///   8   =   Me4 DSK 1
        ///  16   =   Me5 DSK 1
        ///  32   =   Me6 DSK 1
        ///  64   =   Me7 DSK 1
        /// 128   =   Me8 DSK 1
        /// 256   =   Previz DSK 1 or DSK 2 (decided by switcher XML PVWDSK)
        /// </summary>
        public Dictionary<Stripe, DskKeyRowDelegate> TheStripeToDskKeyMapping
        {
            get { return _dictStripeToDskKeyMapping; }
        }

        public TBarHandler TbarHandler
        {
            get { return _tbarHandler; }
        }

        
        /// <summary>
        /// Cached main window. If the main window is not of this type the cast yields null and the
        /// lookup is retried on the next read.
        /// </summary>
        static TCHDLive _tchdLive;
        public static TCHDLive TheTCHDLive
        {
            get {
                // The lookup is wrapped in InvokeIfNecessary because WPF only allows the
                // application's main window to be read on its UI thread.
                if (_tchdLive == null)
                    NetUtilities.InvokeIfNecessary(() => _tchdLive = Application.Current.MainWindow as TCHDLive);
                return _tchdLive;
            }
        }

        public override string Ddr1BtnName { get; } = "pgm_switcher_btn14";
        public override string Ddr2BtnName { get; } = "pgm_switcher_btn15";
        public override string Ddr3BtnName { get; } = "pgm_switcher_btn14";
        public override string Ddr4BtnName { get; } = "pgm_switcher_btn15";
        public override string SoundBtnName { get; } = "pgm_switcher_btn16";
        /// <summary>
        /// Settable, unlike the button names above, so the config file name can be replaced after
        /// construction.
        /// </summary>
        public override string FlexConfigFileName { get; set; } = "nxgencs.config.xml";

        // tbar handler
        TBarHandler             _tbarHandler;
        
        /// <summary>
        /// Ctor NxGenCS
        /// </summary>
        /// <param name="id"></param>
        public NxGenCS(string id)            
        {
            // SurfaceID must be set first because both surface XML roots below embed it as their
            // surface_id attribute.
            SurfaceID = id;
            // Two separate XElement instances with the same root and id, so changing one never
            // alters the other.
            EthSurface = new XElement(ProcessOutgoingMsgs.eth_surface, new XAttribute(ProcessOutgoingMsgs.surface_id, SurfaceID));
            ExpandingEthSurfaceXML = new XElement(ProcessOutgoingMsgs.eth_surface, new XAttribute(ProcessOutgoingMsgs.surface_id, SurfaceID));
            // The loader is created before anything below that reads buttons, analogs or
            // modifiers.
            SurfaceCntrlLoader = new FlexCsSurfaceControlsLoader();
            SurfaceMode = SurfaceModes.Default;
            // Goes through the BankMode setter, which also resets AltBankMode; its display refresh
            // is skipped because LcdDispMan does not exist yet.
            BankMode = Bank.Bank1;
            StripeMode = Stripe.DSK1;
            _flexCSTransdelegates = TransitionDelegates.background;
            _dskkeyDelegate = DskKeyRowDelegate.dsk1;
            TheDDrDelegate = DDRDelegates.ddr1;
            _mediaPlayerDelegates = MediaPlayerDelegates.none;
            // Lets a return to Default mode restore the DSK key delegate of the current stripe.
            SurfaceModeChanged += NxGenCS_SurfaceModeChanged;
            // Create and Start VU
            TheVuMeters = Components.UI.Controls.Utilities.LazySingleton<VUMeters>.Instance;
            TheButtonHandler = Components.UI.Controls.Utilities.LazySingleton<ButtonHandler>.Instance;
            // Row mappings are initialised with this surface before the display manager is built;
            // SetBank later checks them for the banks that are allowed.
            SwitcherRowMappings  = new FlexCSButtonMappings();
            SwitcherRowMappings.Init(this);
            LcdDispMan = new FlexCSDisplayManager(this);
            LcdDispMan.Init(new int[] { 0,1});

            // These helpers all receive this surface and read its state as it changes.
            BtnColourScheme = new ButtonsColorScheme(this);
            TheStateUIChanges = new StateUIChanges(this);
            TheJoystickMode = new JoystickMode(this);
            // The tbar handler has to exist before the next line can subscribe its
            // StripeModeChanged handler.
            _tbarHandler = new TBarHandler(this, StripeRowType.None);

            // if stripe mode changed, then update the tbar handler
            StripeModeChanged += _tbarHandler.StripeModeChanged;

            // TbarLeds has to exist before the next subscription can hook its AnalogHasChanged
            // handler to the loader.
            TbarLeds            = new TBarLEDs(this, 0, StripeRowType.None);
            // if analog has changed, then check if targetted at us, if so then update the leds.
            SurfaceCntrlLoader.AnyAnalogHasChanged += TbarLeds.AnalogHasChanged;
            // Resolved only when it is not already set; the "as" cast leaves it null if the
            // service is some other type.
            if (TheRecordConfig == null)
                TheRecordConfig = ServiceResolver.ResolveService<IRecordService>() as RecordConfiguration;
            NetUtilities.InvokeIfNecessary(() => _tchdLive = Application.Current.MainWindow as TCHDLive);

            TheJoyRockerShortcutGenerator = new JoyRockerShortcutGenerator(this);

            // When the switcher has loaded, Switcher_SwitcherLoadedEvent runs InitSurface and then
            // PostInitConfig.
            Switcher.SwitcherLoadedEvent += Switcher_SwitcherLoadedEvent;
            // Create the stripe to dskkey to transition delegate maps
            var columnList = ColumnList.GetColumnList();
            // Count of ME columns. Only a value of exactly 8 enables the ME5 to ME8 stripes here
            // and in GetActiveSwitcherModel; any other count keeps the four-ME layout.
            MECount = columnList.GetColumnByType(ColumnType.MES).Count;
            _LayerModePerStripe = new Dictionary<Stripe, Layers>()
            {
                {Stripe.DSK1 , Layers.ab},
                {Stripe.DSK1ME1 , Layers.ab},
                {Stripe.DSK1ME2 , Layers.ab},
                {Stripe.DSK1ME3 , Layers.ab},
                {Stripe.DSK1ME4 , Layers.ab},
            };
            // Any count other than 8 leaves ME5 to ME8 out of the layer map.
            if (MECount == 8)
            {
                _LayerModePerStripe.Add(Stripe.DSK1ME5 , Layers.ab);
                _LayerModePerStripe.Add(Stripe.DSK1ME6 , Layers.ab);
                _LayerModePerStripe.Add(Stripe.DSK1ME7 , Layers.ab);
                _LayerModePerStripe.Add(Stripe.DSK1ME8 , Layers.ab);
            }

            if (HasPreviz)
                _LayerModePerStripe.Add(Stripe.Previz , Layers.ab);

            // Unlike the layer map, this map always holds all ten stripes whatever MECount and
            // HasPreviz are, so lookups by any of them succeed.
            _dictStripeToDskKeyMapping = new Dictionary<Stripe, DskKeyRowDelegate>()
            {
                {Stripe.DSK1    , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME1 , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME2 , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME3 , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME4 , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME5 , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME6 , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME7 , DskKeyRowDelegate.dsk1},
                {Stripe.DSK1ME8 , DskKeyRowDelegate.dsk1},
                {Stripe.Previz  , DskKeyRowDelegate.dsk1},
            }; 

            // Registers this surface with the shared background heartbeat singleton.
            Components.UI.Controls.Utilities.LazySingleton<BackgroundHeartbeat>.Instance.AddFlexCs(this);

        }

        /// <summary>
        /// Standard dispose pattern: managed objects are released only when disposing is true. The
        /// finalizer passes false, so it never touches the tbar handler or the buttons.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (isDisposed)
                return;

            if (disposing) {
                _tbarHandler.Dispose();
                // Disposes every button the loader holds, so a button must not be used after this
                // surface is disposed.
                SurfaceCntrlLoader.ListOfButtons.ForEach(btn => {
                    btn.Dispose();
                });
            }

            isDisposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~NxGenCS() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            // Dispose(true) has already done all the cleanup, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guards PostInitConfig against re-entry while its body is running; the flag is reset
        /// after the body finishes.
        /// </summary>
        bool _immaAlreadyInsideLeaveMeAlone;
        public override void Exiting() {
            // Blink flags are cleared and the blinker stopped before all button colours are
            // cleared; next the LCDs, the focus/iris LEDs and the VU defaults are reset, and the
            // disconnect message is sent last.
            BtnColourScheme.ClearOutShouldBlinkOnALLButtons();
            Blinker.StopTickingFoo();
            BtnColourScheme.ClearOutALLButtons();
            LcdDispMan.ClearOutLCDs();
            ClearOutFocusAndIris();
            TheVuMeters.SendVUDefaults(this);
            ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.disconnect, 0, null);
        }

        void ClearOutFocusAndIris() {
            // Both LED messages are built inside the shared outgoing-message lock, so no other
            // thread's message can be built between them.
            lock (ProcessOutgoingMsgs.objLock) {
                // LED index 0 and then index 1, each set to value 0.
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.led, 0, 0);
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.led, 1, 0);
            }
        }

        /// <summary>
        /// InitSurface must come first: PostInitConfig returns without doing anything unless
        /// InitedSurface is already true.
        /// </summary>
        void Switcher_SwitcherLoadedEvent(object sender, EventArgs e) {
            // setup surface
            InitSurface();
            // now that the switcher is easy to trust, lets load up some values
            PostInitConfig(Config);
        }

        /// <summary>
        /// Runs its body once only, and only when a config path has been set; InitedSurface is set
        /// last, so an exception part-way through leaves the surface eligible for another attempt.
        /// </summary>
        public override void InitSurface() {
            if (HasTCFlexSetConfigPath) {
                if (InitedSurface == false) {
                    SurfaceMode = SurfaceModes.Default;
                    LcdDispMan.ModeCheck();
                    BtnColourScheme.SetupDefaultColours();
                    TheStateUIChanges.Init();
                    _tbarHandler.Init();

                    // delay vu messages by a few seconds
                    Task.Delay(delayVUMeterAndTBarLedsAtStartUpBy).ContinueWith((_) => {
                        // send out system names for audio sources - this should preview out to each tchd that has a different ndi enabled eth port.
                        SendSystemNDIAudioSources2Flex();

                        IsReadyToSendFullVUAndTBarLEDResponses = true; // tell vuandled processor it's ok to start processing feedback to the leds now!

                    });
                    // Set at once, unlike the VU and tbar LED flag, which waits for the delayed
                    // task.
                    IsReadyToSendFullResponses = true;
                    TheVuMeters.SendVUDefaults(this);

                    InitedSurface = true;
                }
            }
        }

        /// <summary>
        /// Walks every "msg" entry of the surface config only when a config path has been set. An
        /// entry without a name or index element, or whose index is not an integer, makes int.Parse
        /// or the member access throw, ending the loop.
        /// </summary>
        internal override void VerifyConfigIndexesAndTypes(XElement xeSurfaceConfig) {

            // if config has been loaded
            if(HasTCFlexSetConfigPath) {

                // Loop through all the surface config entries in the xml file
                foreach (var xeMsg in xeSurfaceConfig.Elements("msg")) {
                    //Get the values from the config file
                    var cfg_name = xeMsg.Element("name").Value;
                    var cfg_index = int.Parse(xeMsg.Element("index").Value);
                    var cfg_type = xeMsg.Attribute("type").Value;

                    // An empty name does not stop the loop; processing continues with the next
                    // entry after the break call.
                    if ( string.IsNullOrEmpty(cfg_name) ) {
                        AbstractFlex.DebuggerBreak();
                    }

                    // Get the matching controls
                    var ents = SurfaceCntrlLoader.SurfaceConfig.@switch
                                        .Where(entry => entry.name.FastEquals(cfg_name));
                    if (ents.Count() != 0) {
                        var first = ents.First();
                    }
                }
                // Written once after the whole loop, not once per entry.
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}", SurfaceID, "Verified Config Indexes And Types"), "FlexCS");
            }
        }

        public void SendSystemNDIAudioSources2Flex() {
            var systemNdiCompName = Configuration.GetComputerName();
            var mame = new StringBuilder();
            if (!string.IsNullOrEmpty(systemNdiCompName)) {
                // Lookup of the label for each audio line; it covers every Aud member, so the loop
                // below never misses a key.
                var strAudLineNos = new Dictionary<Aud,string> {
                    { Aud.HeadPhones, "(PHONES)" },
                    { Aud.Master, "(MASTER)" },
                    { Aud.Aux, "(AUX)" }
                };
                // Iterates the lines in enum order, HeadPhones (0), Master (1), Aux (2), and that
                // number is sent as the message index.
                foreach (var lineNo in System.Enum.GetValues(typeof(NxGenCS.Aud)).Cast<NxGenCS.Aud>()) {
                    var csmessage = mame.Append(systemNdiCompName)
                                        .Append(" ")
                                        .Append(strAudLineNos[lineNo])
                                        .ToString();
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.audio, (int)lineNo, csmessage);
                    // The one builder is reused, so it has to be emptied here; without this each
                    // message would also carry the names of all the earlier lines.
                    mame.Length = 0;
                }
            }

            // Start VU Ticking messages so if tbar LEDs stop working for any reason VU Meters resurrect em
            TheVuMeters.StartVUTicking();
            TheVuMeters.SendVUDefaults(this);
        }

        /// <summary>
        /// Runs at most once per surface: it needs a config path, a completed InitSurface and
        /// PostInitedSurface still false. A nested call made while the body is running is stopped
        /// by the re-entry flag.
        /// </summary>
        public override void PostInitConfig(string config) {
            if (HasTCFlexSetConfigPath && InitedSurface && PostInitedSurface == false) {

                if (!_immaAlreadyInsideLeaveMeAlone) {
                    _immaAlreadyInsideLeaveMeAlone = true;

                    // fun stuff with shortcuts
                    if (ShrtcutMappings == null)
                        ShrtcutMappings = new FlexCSShorcutMappings(Path.GetDirectoryName(config));
                    TheStateUIChanges.PostInit();
                    // Must run before anything below reads the modifier properties, because those
                    // all look up indexes in ModifierMappings.
                    InitModifiers();
                    // post init data-linked analogs
                    foreach (var analog in SurfaceCntrlLoader.ListOfAnalogs) {
                        if (analog.Name.FastEquals(@"tbar")) {
                            analog.OutputLowerLimit = 0.0;
                            analog.OutputUpperLimit = 100.0;
                        } else if (analog.Name.FastEquals("rocker")) {
                            TheJoyRockerShortcutGenerator.RockerZ = analog;
                        } else if (analog.Name.FastEquals("joystick_left_right")) {
                            TheJoyRockerShortcutGenerator.JoystickX = analog;
                        } else if (analog.Name.FastEquals("joystick_top_bottom")) {
                            TheJoyRockerShortcutGenerator.JoystickY = analog;
                        }
                    }
                    // The shortcut generator is created once and then given the
                    // bank-to-switcher-button mappings.
                    if (ShrtCutGenerator == null)
                        ShrtCutGenerator = new ShortcutGenerator(this);
                    if (SwitcherRowMappings != null)
                        ShrtCutGenerator.SetBankToSwitcherButtonMappings(this);
                    if (LcdDispMan != null) {
                        // The prg/prv/DSK-key button layout is applied only when the display
                        // manager really is a FlexCSDisplayManager.
                        if (LcdDispMan is FlexCSDisplayManager thedmx)
                            thedmx.SetPrgPrvDskKeyButtonLayout(this);
                    }                
                    if (BtnColourScheme != null)
                        BtnColourScheme.ModeCheck();

                    // Once the mappings and layouts are in place, the current stripe's DSK key
                    // delegate is shown and follow-preview is set, before the surface is marked
                    // post-initialised and the switcher buttons are refreshed.
                    ShowCurrentStripeDskKeyDelegate();
                    SetFollowPreview();
                    PostInitedSurface = true;
                    LcdDispMan.UpdateSwitcherButtons(true);
                }
                // Reset on every pass through the outer condition, so only a call made during the
                // body is blocked.
                _immaAlreadyInsideLeaveMeAlone = false;
            }
        }

        /// <summary>
        /// Init Modifiers
        /// </summary>
        public void InitModifiers() {
            // Builds a fresh map each call, with every modifier except None and JoystickBtn
            // starting at index 0. A modifier with no config entry keeps index 0, and when two
            // entries share a name the later one wins.
            if (SurfaceCntrlLoader != null) {
                ModifierMappings = new Dictionary<Modifiers, int>() {
                    { Modifiers.Alt          , 0 },
                    { Modifiers.Shift        , 0 },
                    { Modifiers.SelectCam    , 0 },
                    { Modifiers.Preset       , 0 },
                    { Modifiers.Bank         , 0 },
                    { Modifiers.Macro        , 0 },
                    { Modifiers.Stripe       , 0 },
                    { Modifiers.Mem          , 0 },
                    { Modifiers.Comp         , 0 },
                    { Modifiers.Rate         , 0 },
                    { Modifiers.Set          , 0 },
                    { Modifiers.Grab         , 0 },
                    { Modifiers.Replay       , 0 },
                    { Modifiers.Layer        , 0 }
                };

                // Only switch entries of hardware type Modifier are read; entries with names not
                // listed below are ignored.
                foreach (var b in SurfaceCntrlLoader.SurfaceConfig.@switch.Where(configEntry => configEntry.GetHWType == HWType.Modifier)) {
                    if (b.name.FastEquals("select_cam")) {
                        ModifierMappings[Modifiers.SelectCam] = b.index;
                    }
                    if (b.name.FastEquals("preset")) {
                        ModifierMappings[Modifiers.Preset] = b.index;
                    }
                    if (b.name.FastEquals("rate")) {
                        ModifierMappings[Modifiers.Rate] = b.index;
                    }
                    if (b.name.FastEquals("shift")) {
                        ModifierMappings[Modifiers.Shift] = b.index;
                    }
                    if (b.name.FastEquals("alt")) {
                        ModifierMappings[Modifiers.Alt] = b.index;
                    }
                    if (b.name.FastEquals("stripe")) {
                        ModifierMappings[Modifiers.Stripe] = b.index;
                    }
                    if (b.name.FastEquals("mem")) {
                        ModifierMappings[Modifiers.Mem] = b.index;
                    }
                    if (b.name.FastEquals("comp")) {
                        ModifierMappings[Modifiers.Comp] = b.index;
                    }
                    if (b.name.FastEquals("macro")) {
                        ModifierMappings[Modifiers.Macro] = b.index;
                    }
                    if (b.name.FastEquals("bank")) {
                        ModifierMappings[Modifiers.Bank] = b.index;
                    }
                    if (b.name.FastEquals("set")) {
                        ModifierMappings[Modifiers.Set] = b.index;
                    }
                    if (b.name.FastEquals("grab")) {
                        ModifierMappings[Modifiers.Grab] = b.index;
                    }
                    if (b.name.FastEquals("replay")) {
                        ModifierMappings[Modifiers.Replay] = b.index;
                    }
                    if (b.name.FastEquals("layer")) {
                        ModifierMappings[Modifiers.Layer] = b.index;
                    }
                }
            }

        }

        /// <summary>
        /// Set Layout Mode If Modifier Pressed
        /// </summary>
        /// <param name="btn"></param>
        public override void SetLayoutModeIfModifierPressed(ButtonCS btn)
        {
            // Reacts only to modifier buttons, and only when the pressed state differs from the
            // last one recorded for that name or the name is new. Pressing adds the mode bit of
            // the modifier bound to this button; releasing returns to Default even if other
            // modifiers are still held.
            if (btn.HWMode == HWType.Modifier)
            {
                bool switcherstatus;
                if ((_beenHereBefore.TryGetValue(btn.Name, out switcherstatus) 
                            && switcherstatus != btn.IsBtnPressed)
                    || !_beenHereBefore.ContainsKey(btn.Name)
                    )
                {
                    if (btn.IsBtnPressed) {
                        // reset surface -----------
                        var layout = (int)SurfaceMode & ~(int)SurfaceModes.Default;
                        var surfaceModeTemp = (SurfaceModes) layout;
                        SurfaceMode = (SurfaceModes)layout;
                        // default ends

                        if (IsAltPressed && ModifierMappings[Modifiers.Alt] == btn.Index)
                            surfaceModeTemp |= SurfaceModes.Alt;
                        if (IsShiftPressed && ModifierMappings[Modifiers.Shift] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Shift : SurfaceModes.Shift);
                        if (IsSelectCamPressed && ModifierMappings[Modifiers.SelectCam] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.SelectCam : SurfaceModes.SelectCam);
                        if (IsPresetPressed && ModifierMappings[Modifiers.Preset] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Preset : SurfaceModes.Preset);
                        if (IsBankPressed && ModifierMappings[Modifiers.Bank] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Bank : SurfaceModes.Bank);
                        if (IsMacroPressed && ModifierMappings[Modifiers.Macro] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Macro : SurfaceModes.Macro);
                        if (IsStripePressed && ModifierMappings[Modifiers.Stripe] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Stripe : SurfaceModes.Stripe);

                        if (IsMemPressed && ModifierMappings[Modifiers.Mem] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Mem : SurfaceModes.Mem);
                        if (IsCompPressed && ModifierMappings[Modifiers.Comp] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Comp : SurfaceModes.Comp);
                        if (IsRatePressed && ModifierMappings[Modifiers.Rate] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Rate : SurfaceModes.Rate);

                        if (IsGrabPressed && ModifierMappings[Modifiers.Grab] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Grab : SurfaceModes.Grab);
                        if (IsReplayPressed && ModifierMappings[Modifiers.Replay] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Replay : SurfaceModes.Replay);
                        if (IsSetPressed && ModifierMappings[Modifiers.Set] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Set : SurfaceModes.Set);
                        if (IsLayerPressed && ModifierMappings[Modifiers.Layer] == btn.Index)
                            surfaceModeTemp |= (surfaceModeTemp == SurfaceModes.None ? SurfaceModes.Layer : SurfaceModes.Layer);

                        SurfaceMode = surfaceModeTemp;
                    }
                    else {
                        SurfaceMode = SurfaceModes.Default;
                    }
                    // The state is recorded before the event is raised, so the same press is not
                    // processed twice.
                    ControlsHelper.AddOrUpdate(_beenHereBefore, btn.Name, btn.IsBtnPressed);
                    OnLayoutModeChangedChanged();
                }
            }
        }

        /// <summary>
        /// Sets the mode directly, skipping the press checks, and raises the same layout-changed
        /// notification.
        /// </summary>
        internal void SetLayoutMode(SurfaceModes layout) {
            SurfaceMode = layout;
            OnLayoutModeChangedChanged();
        }

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed.
        /// </summary>
        internal void OnFlexCSFollowPreviewChanged(EventArgs<Column> eCol)
        {
            if (FlexCSFollowPreviewChanged != null)
                FlexCSFollowPreviewChanged(null, eCol);
        }

        internal void OnFlexCSSelectSourceChanged(EventArgs<Column> eCol)
        {
            if (FlexCSSelectSourceChanged != null)
                FlexCSSelectSourceChanged(null, eCol);
        }

        void OnFlexCSSelectMainSourceChanged(object sender, EventArgs e)
        {
            if (FlexCSSelectMainSourceChanged != null)
                FlexCSSelectMainSourceChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Selects stripes from the ten select_mame buttons. A stripe bit is set when its button is
        /// held (ignored when force is true) or when iMAME is its position, e.g. force with iMAME 2
        /// leaves only ME2 among the stripes handled here. An empty result keeps the previous
        /// selection.
        /// </summary>
        public void SetStripe(int iMAME, bool force=false) {
            var map = ShrtcutMappings.ShortcutMappings.GetShortCutMapsByShortcut("select_mame");
            // The mappings are then read by position 0 to 9, so fewer than ten select_mame
            // mappings makes ElementAt throw ArgumentOutOfRangeException.
            map.Reverse();
            var btn00 = GetBtnCS(map.ElementAt(0).index);
            var btn01 = GetBtnCS(map.ElementAt(1).index);
            var btn02 = GetBtnCS(map.ElementAt(2).index);
            var btn03 = GetBtnCS(map.ElementAt(3).index);
            var btn04 = GetBtnCS(map.ElementAt(4).index);
            var btn05 = GetBtnCS(map.ElementAt(5).index);
            var btn06 = GetBtnCS(map.ElementAt(6).index);
            var btn07 = GetBtnCS(map.ElementAt(7).index);
            var btn08 = GetBtnCS(map.ElementAt(8).index);
            var btn09 = GetBtnCS(map.ElementAt(9).index);
            var columnList = ColumnList.GetColumnList();
            // A local count that hides the field of the same name; it decides whether button 5
            // means Previz (four MEs) or ME5 (eight MEs).
            var MECount = columnList.GetColumnByType((ColumnType.MES)).Count;
            // Starts from the current selection, so stripe bits not handled below, such as ME5 to
            // ME8 when there are four MEs, keep their old state.
            var holder = StripeMode;
            var check = StripeMode; // used when no stripe remains selected.

            if ((btn00.IsBtnPressed && !force) || iMAME == 0)
                holder |= Stripe.DSK1;
            else
                holder &= ~Stripe.DSK1;
            if ((btn01.IsBtnPressed && !force) || iMAME == 1)
                holder |= Stripe.DSK1ME1;
            else
                holder &= ~Stripe.DSK1ME1;
            if ((btn02.IsBtnPressed && !force) || iMAME == 2)
                holder |= Stripe.DSK1ME2;
            else
                holder &= ~Stripe.DSK1ME2;
            if ((btn03.IsBtnPressed && !force) || iMAME == 3)
                holder |= Stripe.DSK1ME3;
            else
                holder &= ~Stripe.DSK1ME3;
            if ((btn04.IsBtnPressed && !force) || iMAME == 4)
                holder |= Stripe.DSK1ME4;
            else
                holder &= ~Stripe.DSK1ME4;

            if (MECount == 4)
            {
                // Previz is handled at position 5 for four MEs and at position 9 for eight MEs,
                // and only while the Previz tab is shown.
                if (Components.UI.Switcher.Entities.Versioning.ShowPrevizTab)
                {
                    if ((btn05.IsBtnPressed && !force) || iMAME == 5)
                        holder |= Stripe.Previz;
                    else
                        holder &= ~Stripe.Previz;
                }
            }
            else if (MECount == 8)
            {
                if ((btn05.IsBtnPressed && !force) || iMAME == 5)
                    holder |= Stripe.DSK1ME5;
                else
                    holder &= ~Stripe.DSK1ME5;
                if ((btn06.IsBtnPressed && !force) || iMAME == 6)
                    holder |= Stripe.DSK1ME6;
                else
                    holder &= ~Stripe.DSK1ME6;
                if ((btn07.IsBtnPressed && !force) || iMAME == 7)
                    holder |= Stripe.DSK1ME7;
                else
                    holder &= ~Stripe.DSK1ME7;
                if ((btn08.IsBtnPressed && !force) || iMAME == 8)
                    holder |= Stripe.DSK1ME8;
                else
                    holder &= ~Stripe.DSK1ME8;
                if (Components.UI.Switcher.Entities.Versioning.ShowPrevizTab)
                {
                    if ((btn09.IsBtnPressed && !force) || iMAME == 9)
                        holder |= Stripe.Previz;
                    else
                        holder &= ~Stripe.Previz;
                }
            }

            // Strips the None bit, then falls back to the earlier selection if no stripe is left,
            // so StripeMode never becomes empty here.
            holder &= ~Stripe.None;
            StripeMode = holder == 0 ? check : holder;
            Trace.WriteLine(StripeMode, "StripeMode");

        }

        /// <summary>
        /// Name-based variant of SetStripe: only the stripe named by MAME stays set, e.g. "me2"
        /// keeps DSK1ME2 and clears the other stripes handled here. A name that matches nothing
        /// clears them all, so the previous selection is kept. The result is always true.
        /// </summary>
        public bool SetStripe(string MAME) {
            var columnList = ColumnList.GetColumnList();
            var MECount = columnList.GetColumnByType((ColumnType.MES)).Count;
            
            var holder = StripeMode;
            var check = StripeMode; // used when no stripe remains selected.


            if (MAME.FastEquals("main",true))
                holder |= Stripe.DSK1;
            else
                holder &= ~Stripe.DSK1;
            if (MAME.FastEquals("me1",true))
                holder |= Stripe.DSK1ME1;
            else
                holder &= ~Stripe.DSK1ME1;
            if (MAME.FastEquals("me2",true))
                holder |= Stripe.DSK1ME2;
            else
                holder &= ~Stripe.DSK1ME2;
            if (MAME.FastEquals("me3",true))
                holder |= Stripe.DSK1ME3;
            else
                holder &= ~Stripe.DSK1ME3;
            if (MAME.FastEquals("me4",true))
                holder |= Stripe.DSK1ME4;
            else
                holder &= ~Stripe.DSK1ME4;

            if (MECount == 4)
            {
                if (Components.UI.Switcher.Entities.Versioning.ShowPrevizTab)
                {
                    if (MAME.FastEquals("previz",true))
                        holder |= Stripe.Previz;
                    else
                        holder &= ~Stripe.Previz;
                }
            }
            else if (MECount == 8)
            {
                if (MAME.FastEquals("me5",true))
                    holder |= Stripe.DSK1ME5;
                else
                    holder &= ~Stripe.DSK1ME5;
                if (MAME.FastEquals("me6",true))
                    holder |= Stripe.DSK1ME6;
                else
                    holder &= ~Stripe.DSK1ME6;
                if (MAME.FastEquals("me7",true))
                    holder |= Stripe.DSK1ME7;
                else
                    holder &= ~Stripe.DSK1ME7;
                if (MAME.FastEquals("me8",true))
                    holder |= Stripe.DSK1ME8;
                else
                    holder &= ~Stripe.DSK1ME8;
                if (Components.UI.Switcher.Entities.Versioning.ShowPrevizTab)
                {
                    if (MAME.FastEquals("previz",true))
                        holder |= Stripe.Previz;
                    else
                        holder &= ~Stripe.Previz;
                }
            }

            holder &= ~Stripe.None;
            StripeMode = holder == 0 ? check : holder;
            Trace.WriteLine(StripeMode, "StripeMode");
            return true;
        }


        /// <summary>
        /// Set Bank
        /// </summary>
        /// <param name="iBank"></param>
        public override bool? SetBank(int iBank, int? striperow = null)
        {
            // Maps index to bit: iBank 2 gives 2^2 = 4, the string "4" and Bank3. A bank that the
            // row mappings do not allow leaves BankMode unchanged and returns false.
            bool? result = false;
            var newBankMode = Math.Pow(2, iBank);
            // Math.Pow returns a double, but a whole number like 4.0 turns into "4", which
            // Enum.Parse accepts as a numeric value.
            var newBankModeEnum = (Bank)Enum.Parse(typeof(Bank), newBankMode.ToString());
            if (SwitcherRowMappings.GetBanksAllowed().Contains(newBankModeEnum))
            {
                BankMode = newBankModeEnum;
                BtnColourScheme.SetStripeButtonStates(true);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Set Dsk Key Delegate passed to the switcher panel
        /// </summary>
        /// <param name="iDskKey"></param>
        public void SetDskKeyDelegate(int iDskKey)
        {
            // Two hardware buttons serve four keys. When shift is held and both main and ME have
            // more than two DSKs, index 0 becomes 2 and index 1 becomes 3, so shift with index 1
            // gives 2^3 = 8, which is dsk4.
            if (IsShiftPressed)
            {
                if (Versioning.MainNumDSKs > 2 && Versioning.MENumDSKs > 2)
                {
                    if (iDskKey == 0)
                        iDskKey = 2;
                    else if (iDskKey == 1) 
                        iDskKey = 3;
                }
            }
            var newBankMode = Math.Pow(2, iDskKey);
            _dskkeyDelegate = (DskKeyRowDelegate)Enum.ToObject(typeof(DskKeyRowDelegate), (int)newBankMode);
            // The new delegate is stored for every stripe selected now; stripes not selected keep
            // their own delegate.
            foreach (var kvp in GetActiveSwitcherModel()) {
                TheStripeToDskKeyMapping[kvp.Item1] = _dskkeyDelegate;
            }
            ViewDskKeyDelegate(_dskkeyDelegate);
            Trace.WriteLine(_dskkeyDelegate, "Set-DskKeyDelegate");
        }
        public void ShowCurrentStripeDskKeyDelegate()
        {
            // Shows the delegate of the first stripe that DeconstructFlagsV returns for the
            // current StripeMode; it does nothing while the map is empty.
            if (TheStripeToDskKeyMapping != null && TheStripeToDskKeyMapping.Count != 0)
            {
                var tempKey = StripeMode.DeconstructFlagsV().First();
                ViewDskKeyDelegate(TheStripeToDskKeyMapping[tempKey]);
            }
        }

        /// <summary>
        /// View DskKey Delegate
        /// </summary>
        /// <param name="dekkeySel"></param>
        public void ViewDskKeyDelegate(DskKeyRowDelegate dekkeySel)
        {
            // dskkey1 lights for dsk1 or dsk3 and dskkey2 for dsk2 or dsk4, so dsk4 toggles
            // dskkey2 on and dskkey1 off. Nothing happens unless both buttons exist.
            if (SurfaceCntrlLoader.ListOfButtons.Count != 0)
            {
                var btnDskKey1 = SurfaceCntrlLoader.GetBtnCS("dskkey1", StripeRowType.None);
                if (btnDskKey1 != null)
                {
                    var btnDskKey2 = SurfaceCntrlLoader.GetBtnCS("dskkey2", StripeRowType.None); 
                    if (btnDskKey2 != null)
                    {
                        btnDskKey1.IsToggled = dekkeySel.HasFlag(DskKeyRowDelegate.dsk1) || dekkeySel.HasFlag(DskKeyRowDelegate.dsk3);
                        btnDskKey2.IsToggled = dekkeySel.HasFlag(DskKeyRowDelegate.dsk2) || dekkeySel.HasFlag(DskKeyRowDelegate.dsk4);

                        // The stripe UI, utility delegate colours and transition blink state are
                        // all updated inside the shared message lock, and the outgoing message is
                        // finished last so it includes every change.
                        lock (ProcessOutgoingMsgs.objLock) {
                            TheStateUIChanges.UpdateCSByStripe(true);
                            BtnColourScheme.UpdateUtilityDelegate(StripeRowType.None);
                            BtnColourScheme.SetTransitionDelegateBlinkState();
                            ProcessOutgoingMsgs.FinishProcessOutgoingMessage(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set Rate
        /// </summary>
        /// <param name="iRate"></param>
        public void SetRate(int iRate)
        {
            // Same index-to-bit rule as SetBank: iRate 1 gives 2 (Medium). Enum.Parse accepts any
            // numeric string, so iRate 3 yields 8, a value that has no name.
            var newBankMode = Math.Pow(2, iRate);
            _rate = (Rate)Enum.Parse(typeof(Rate), newBankMode.ToString());
            Trace.WriteLine(_rate, "Rate");
        }

        public void SetMediaPlayerDelegates(int iMediaPlayerDelegate)
        {
            // The index is offset by one past none before parsing, e.g. 1 gives 2 (stop).
            var newBankMode = iMediaPlayerDelegate + 1;
            _mediaPlayerDelegates = (MediaPlayerDelegates)Enum.Parse(typeof(MediaPlayerDelegates), newBankMode.ToString());
            Trace.WriteLine(_mediaPlayerDelegates, "Media Player Delegates");
        }

        #region SURFACEMODE EVENTS
        void NxGenCS_SurfaceModeChanged(object sender, EventArgs e) {
            // Only a return to Default changes anything. The stripe is chosen in fixed priority:
            // Main, then ME1 to ME8, then Previz, and the DSK key delegate stored for that stripe
            // becomes current.
            if (SurfaceMode != SurfaceModes.Stripe) {
                if (SurfaceMode == SurfaceModes.Default) {
                    var data = StripeMode.HasFlag(Stripe.DSK1) ? Stripe.DSK1
                                : StripeMode.HasFlag(Stripe.DSK1ME1) ? Stripe.DSK1ME1
                            : StripeMode.HasFlag(Stripe.DSK1ME2) ? Stripe.DSK1ME2
                        : StripeMode.HasFlag(Stripe.DSK1ME3) ? Stripe.DSK1ME3
                    : StripeMode.HasFlag(Stripe.DSK1ME4) ? Stripe.DSK1ME4
                : StripeMode.HasFlag(Stripe.DSK1ME5) ? Stripe.DSK1ME5
            : StripeMode.HasFlag(Stripe.DSK1ME6) ? Stripe.DSK1ME6
            : StripeMode.HasFlag(Stripe.DSK1ME7) ? Stripe.DSK1ME7
            : StripeMode.HasFlag(Stripe.DSK1ME8) ? Stripe.DSK1ME8
            : StripeMode.HasFlag(Stripe.Previz) ? Stripe.Previz
                    : Stripe.None;
                    _dskkeyDelegate = TheStripeToDskKeyMapping[data];
                }
            }
        }
        #endregion

        /// <summary>
        /// Layermode for the preview row
        /// </summary>
        /// <param name="index"></param>
        public override void SetLayerModePerStripe(int index, int? stripeRow = null)
        {
            // The layer mode follows the source count of the first active view model. With two
            // sources, button 16 gives ab; with three, button 15 gives ab and button 16 gives c;
            // with four, button 15 gives ab and button 16 gives cd. Any other index gives none.
            var btncsAB = SurfaceCntrlLoader.GetBtnCS("pgm_switcher_btn15", StripeRowType.None);
            if (btncsAB != null)
            {
                var btncsC = SurfaceCntrlLoader.GetBtnCS("pgm_switcher_btn16", StripeRowType.None);
                if (btncsC != null)
                {
                    // Nothing changes if no stripe resolves to a view model.
                    if (GetActiveSwitcherModel().Count != 0)
                    {
                        var viewmodelFirst =GetActiveSwitcherModel().First();
                        var layerType = Layers.none;
                        if (viewmodelFirst.Item2.TheSwitcherPaneData.SourcesCount == 2)
                            layerType = (index == btncsC.Index) ? Layers.ab : Layers.none;
                        else if (viewmodelFirst.Item2.TheSwitcherPaneData.SourcesCount == 3)
                            layerType = (index == btncsAB.Index) ? Layers.ab : (index == btncsC.Index) ? Layers.c : Layers.none;
                        else if (viewmodelFirst.Item2.TheSwitcherPaneData.SourcesCount == 4)
                            layerType = (index == btncsAB.Index) ? Layers.ab : (index == btncsC.Index) ? Layers.cd : Layers.none;

                        
                        // The chosen mode is written to every selected stripe. The dictionary
                        // indexer adds a stripe that is not yet in the map, and the value none
                        // leaves each stripe's mode as it was.
                        foreach (var cry in StripeMode.DeconstructFlagsV())
                        {
                            if ((int)layerType != 0) // if layermode is not set don't change.
                                _LayerModePerStripe[cry] = layerType;
                        }
                        // After the map changes, the display manager reprocesses the stripe mode
                        // and the colour scheme redraws the stripe buttons.
                        var thedm = LcdDispMan as FlexCSDisplayManager;
                        if (thedm != null)
                            thedm.ProcessStripeMode(true);
                        BtnColourScheme.ProcessStripeChange();
                    }
                }
            }
        }

        public override List<(Stripe stripe, SwitcherViewModel switcherModel)> GetActiveSwitcherModel(int? striperow = null)
        {
            // The list follows a fixed order, Main, ME1 to ME8, then Previz, so callers using
            // First() get the lowest selected stripe.
            var holder = new List<(Stripe, SwitcherViewModel)>();
            // View model slots: 0 is main and 1 to 8 are ME1 to ME8; Previz has its own view model.
            if (StripeMode.HasFlag(Stripe.DSK1))
                holder.Add((Stripe.DSK1, Switcher.ListOfTheSwitcherViewModels.ElementAt(0)));
            if (StripeMode.HasFlag(Stripe.DSK1ME1))
                holder.Add((Stripe.DSK1ME1, Switcher.ListOfTheSwitcherViewModels.ElementAt(1)));
            if (StripeMode.HasFlag(Stripe.DSK1ME2))
                holder.Add((Stripe.DSK1ME2, Switcher.ListOfTheSwitcherViewModels.ElementAt(2)));
            if (StripeMode.HasFlag(Stripe.DSK1ME3))
                holder.Add((Stripe.DSK1ME3, Switcher.ListOfTheSwitcherViewModels.ElementAt(3)));
            if (StripeMode.HasFlag(Stripe.DSK1ME4))
                holder.Add((Stripe.DSK1ME4, Switcher.ListOfTheSwitcherViewModels.ElementAt(4)));
            // ME5 to ME8 are included only on an eight-ME switcher, matching the stripes the
            // constructor put in the layer map.
            if (MECount == 8)
            {
                if (StripeMode.HasFlag(Stripe.DSK1ME5))
                    holder.Add((Stripe.DSK1ME5, Switcher.ListOfTheSwitcherViewModels.ElementAt(5)));
                if (StripeMode.HasFlag(Stripe.DSK1ME6))
                    holder.Add((Stripe.DSK1ME6, Switcher.ListOfTheSwitcherViewModels.ElementAt(6)));
                if (StripeMode.HasFlag(Stripe.DSK1ME7))
                    holder.Add((Stripe.DSK1ME7, Switcher.ListOfTheSwitcherViewModels.ElementAt(7)));
                if (StripeMode.HasFlag(Stripe.DSK1ME8))
                    holder.Add((Stripe.DSK1ME8, Switcher.ListOfTheSwitcherViewModels.ElementAt(8)));
            }
            // Previz uses its own view model instead of a position in the list, and is included
            // only when HasPreviz is set.
            if (HasPreviz)
                if (StripeMode.HasFlag(Stripe.Previz))
                    holder.Add((Stripe.Previz, Switcher.PREVIZSwitcherVIewModel));
            return holder;
        }

        /// <summary>
        /// After a reconnection, the RGB state of the controls is reset, the prg/prv/DSK-key layout
        /// is applied again and the switcher buttons are redrawn.
        /// </summary>
        public override void ResetItemsDuringConnection() {
            SurfaceCntrlLoader.ResetRGBState(this);
            LcdDispMan.SetPrgPrvDskKeyButtonLayout(this);
            LcdDispMan.UpdateSwitcherButtons(true);
        }
    }
}
