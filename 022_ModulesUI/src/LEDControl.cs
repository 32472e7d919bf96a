/*
 * Drives a serial-attached display of two 36-entry sides and two 18-entry logo ranges, rendering
 * one of several lighting modes from a self-rearming timer. A discovery thread tries every serial
 * port listed in the registry and identifies the display by an ID line and then a version line. It
 * then leaves a handshake reader running that sets _display_ready whenever the display answers
 * ">"; every send waits briefly for that flag, clears it and writes one hex-encoded line. The
 * active mode's callback fills side1 and side2 with packed RGB values from shared fields, sends
 * them through WriteToDisplay and re-arms itself through reset_timer. Mode and option changes
 * arrive from a dialog model through OnModeChanged and OnOptionChanged and are stored as session
 * XML. SwitcherChange, UserClick, MouseMove and TallyUpdate feed the event-driven modes.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using FrameWork.Win32Utilities;
using Framework.UI.Localization;
using Components.UI.Switcher;
using ColumnList = Components.UI.Switcher.ColumnList;
using Microsoft.Win32;
using System.Windows.Media;
using System.ComponentModel;
using System.Xml.Linq;
using Components.UI.DDR;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI;
using System.Windows;
using System.Diagnostics;
using Components.UI.Ext;

namespace Modules.UI
{
    /// <summary>
    /// Owns the serial port, the reader threads and the single render timer. All draw state lives
    /// in private fields at the end of the class and is shared between the timer callback, the
    /// reader threads and callers; flags and fades are swapped with Interlocked.
    /// </summary>
    public class LEDControl : IDisposable
    {


        /// <summary>
        /// Describes one selectable lighting mode. The dialog shows Name and Description and,
        /// according to optionType, either the optionNames list or colour pickers. modeCallback
        /// holds the renderers the timer runs, picked by CallbackIdx, and modeTime is the tick in
        /// milliseconds, -1 for Off, which never starts a timer.
        /// </summary>
        public class ModeItem
        {
            



            public string Name { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Compared against CurrentMode to find the matching entry, and switched on in both
            /// change handlers.
            /// </summary>
            public LightingMode mode { get; set; }
            public OptionType optionType { get; set; }
            public List<string> optionNames { get; set; }
            /// <summary>
            /// Only the VU meter has more than one renderer here; OnOptionChanged picks among them
            /// by the chosen option's position, so this list must stay in the same order as
            /// optionNames.
            /// </summary>
            public List<TimerCallback> modeCallback { get; set; }
            /// <summary>
            /// Delay in ms given to the timer and the target frame period in reset_timer: 100 for
            /// both colour cycles, 66 for the other drawing modes.
            /// </summary>
            public int modeTime { get; set; }
            /// <summary>
            /// Saved option values as attributes of a mode_options element; OnOptionChanged creates
            /// and updates it, and Serialize and Deserialize store it and find it again by its name
            /// attribute.
            /// </summary>
            public XElement options { get; set; }
            /// <summary>
            /// Integer defaults for the colour options; they travel with LightingModes into
            /// LightingConfigDialogModel.
            /// </summary>
            public List<int> defaultColors { get; set; }
        }

        /// <summary>
        /// Pairs a brush with a display name for the palette handed to the dialog model; the
        /// parameterless constructor leaves both null.
        /// </summary>
        public class ColorItem
        {
            public ColorItem(SolidColorBrush color, string name)
            { 
                Color = color;
                Name = name;
            }
            public ColorItem() { }
            public SolidColorBrush Color { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Per-input record held in inputDict under the switcher column index. TallyState keeps
        /// only the two low bits written by TallyUpdate, which tc_tally1 reads as 1, 2, 3 or dark
        /// for 0.
        /// </summary>
        public class TallyItem
        {
            public string InputName { get; set; }
            public int TallyState { get; set; }
        }

        /// <summary>
        /// A moving brightness bump for the two-colour wave mode: it drifts around the 36-position
        /// ring while its intensity ramps up to a random peak and back down to zero, at which point
        /// tc_color_cycle_wave replaces it with a new one.
        /// </summary>
        public class Wave
        {
            /// <summary>
            /// Random starting state: position 0 to 35 (Next excludes its upper bound of 36), drift
            /// below 0.5 position per tick in either direction, peak from 0.25 up to just under
            /// 1.0, and a rise step below 0.125 per tick. Intensity starts just above zero.
            /// </summary>
            public Wave(Random random) { 
                this.position = random.Next(0, LOGO_POS1);
                this.dir = random.NextDouble() / 2.0;
                if (random.NextDouble() > 0.5) this.dir *= -1.0;
                this.intensity_max = random.NextDouble();
                // Peaks under 0.25 are raised to 0.25, so the swell length (int)(11 *
                // intensity_max) in tc_color_cycle_wave is at least 2, and Swell never divides by
                // a zero length.
                if (this.intensity_max < 0.25) this.intensity_max = 0.25;
                this.intensity = 0.005;
                this.inc = random.NextDouble() / 8.0;
            }

            /// <summary>
            /// Advances one tick. Intensity climbs by inc until it reaches intensity_max, is
            /// clamped there, and inc flips sign so it falls. Example with max 0.5 and inc 0.1:
            /// 0.005, 0.105, 0.205 and so on to 0.505, clamped to 0.5, then 0.4, 0.3 and down to a
            /// value at or below 0, which is clamped to 0.
            /// </summary>
            public void Update()
            {
                this.position += this.dir;
                // A position just past 35 jumps to 0 and one below 0 jumps to 35, so pos always
                // falls in 0 to 35.
                if (this.position > 35.0) this.position = 0;
                if (this.position < 0.0) this.position = 35.0;

                this.intensity += this.inc;
                if (this.intensity >= this.intensity_max)
                {
                    this.intensity = this.intensity_max;
                    this.inc = this.inc * -1.0;
                }
                // The clamp makes the end of the fall exactly 0, the value tc_color_cycle_wave
                // tests to retire the wave.
                if (this.intensity <= 0.0)
                    this.intensity = 0.0;

            }

             /// <summary>
             /// Truncated position used as the swell's centre entry.
             /// </summary>
             public int pos { get { return (int)position; } }
            public double position { get; set; }
             public double dir { get; set; }
             public double intensity_max { get; set; }
             public double intensity { get; set; }
             public double inc { get; set; }
        }

        /// <summary>
        /// Each numeric value equals the mode's position in LightingModes as the constructor builds
        /// it; tc_ddr1 and OnOptionChanged index LightingModes[3] and [4] directly, so both orders
        /// must stay in step.
        /// </summary>
        public enum LightingMode { LM_Off=0, LM_ColorCycle1=1, LM_ColorCycle2=2, LM_DDRProgress=3, LM_VUMeter=4, LM_Tally=5, LM_Switcher=6, LM_UserClicks=7, LM_UserMouse=8 }
        /// <summary>
        /// Tells the dialog which option editor a mode needs; the colour counts match the
        /// SelectedColor1, SelectedColor2A/2B and SelectedColor4A to 4D names handled in
        /// OnOptionChanged.
        /// </summary>
        public enum OptionType { OT_None = 0, OT_String = 1, OT_OneColor = 2, OT_TwoColor = 3, OT_FourColor = 4 }
        /// <summary>
        /// Selects the flash colour in tc_switcher_ops: Main uses tally_prog_color, Prev
        /// tally_prev_color, ME_rowA tally_meA_color and ME_rowB tally_meB_color.
        /// </summary>
        private enum row_color { Main, Prev, ME_rowA, ME_rowB }

        //public properties
        public List<ModeItem> LightingModes { get; set; }   // Holds the current list of LightingModes supported by the mini-LED display
        public List<ColorItem> ColorSet { get; set; } // holds full set of system colors
        public LightingMode CurrentMode { get; set; }       //Current mode setting for mini-LED display

        /// <summary>
        /// Index into the selected mode's modeCallback list, read when a timer is created;
        /// OnModeChanged resets it to 0, and only a VU meter option change sets it higher.
        /// </summary>
        public int CallbackIdx { get; set; }

        /// <summary>
        /// Supplied by the owner; tc_ddr1 reads clip progress from it and shows an empty bar while
        /// it is null or empty.
        /// </summary>
        public DDR[] DDRs
        { get; set; }

        public int TallyState
        {
            get;
            set;
        }


        private bool _loaded;
        /// <summary>
        /// Gates every renderer, since each timer callback draws only while this is true. Setting
        /// it to true also blanks both sides and lights the logos, but both of those sends require
        /// _display_found to be 1 at the moment of the set.
        /// </summary>
        public bool SystemLoaded
        {
            get { return _loaded; }
            set
            {
                if (value == true)
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("System loaded: clear display", "LED");
                    this.ClearDisplay();
                    // Spaces the blank frame and the logo frames apart; each send also waits on
                    // the ready handshake.
                    Thread.Sleep(250);
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("System loaded: light logos", "LED");
                    LightLogos();
                }
                _loaded = value;
            }
        }


        /// <summary>
        /// Sets up the port, input table, modes and palette, restores the saved mode and starts
        /// discovery. Frames appear only once SystemLoaded is true and the display has been found,
        /// because every callback checks both.
        /// </summary>
        public LEDControl()
        {
            sw = Stopwatch.StartNew();

            // Going through the setter with false only stores the value; the clear and logo sends
            // run only on true.
            this.SystemLoaded = false;

            try
            {
                // Nothing is opened here. Discovery replaces the port name with each candidate,
                // while the baud rate, framing and timeouts set here carry over to every attempt.
                _serialPort = new SerialPort("COM1", 115200, Parity.None, 8, StopBits.One);
            }
            catch { }

            // If the port object could not be created, the constructor stops here, before
            // discovery starts and before the input table, the mode list and the palette exist.
            if (_serialPort== null)
                return;


            _serialPort.ReadTimeout = SERIAL_READ_TIMEOUT;
            _serialPort.WriteTimeout = SERIAL_WRITE_TIMEOUT;
            _serialPort.DtrEnable = true;

            // Runs before any colour option is parsed, because white_bias scales every user colour
            // in OnOptionChanged and the logo colour in LightLogos.
            ReadWhiteBalanceConfig();

            // Discovery gets its own thread because it waits for SystemLoaded and then sleeps for
            // seconds on each port.
            discoveryThread = new Thread(DiscoverLEDDisplay);
            if (discoveryThread != null)
                discoveryThread.Start();


            CallbackIdx = 0;

            //init switcher input device table

            var columnList = ColumnList.GetColumnList();
            // Only input and internal columns can be chosen for the tally display.
            var inputs = columnList
                .Where(item => item.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Input || item.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Internal)
                .ToList();

            // Keys are column indexes, the same keys TallyUpdate receives; ToDictionary throws if
            // two columns share an index. Every entry starts with tally state 0.
            inputDict = inputs
                .Select(item => new { ColumnIndex = item.ColumnIndex, CustomLongName = item.CustomLongName })
                .ToDictionary(
                    kv => kv.ColumnIndex,
                    kv => new TallyItem
                    {
                        InputName = kv.CustomLongName,
                        TallyState = 0
                    });


            
            // The defaults below come from step 8 and color_offset 24: ColorCycle1 gets 46, 30, 46
            // and 38, ColorCycle2 gets 25 and 27, UserClicks 30, and UserMouse 28 and 25, all
            // below the 56 palette entries added afterwards in groups of eight.
            int step = 8;
            int color_offset = step * 3;
            // Entries must follow LightingMode values 0 to 8, since other code indexes this list
            // by position. The Tally options are the input names in dictionary order, and
            // OnOptionChanged maps a chosen name back to its column key.
            this.LightingModes = new List<ModeItem>
            {
                new ModeItem
                {
                    // Off has no callback and modeTime -1; OnModeChanged never creates a timer for
                    // it and blanks the sides instead.
                    Name =LocalizedString.GetStringResource("Off"),
                    Description = LocalizedString.GetStringResource("NoLighting"),
                    mode = LightingMode.LM_Off,
                    optionType = OptionType.OT_None,
                    modeCallback = null,
                    modeTime = -1
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("ColorCycle1"),
                    Description = LocalizedString.GetStringResource("BlendsBetweenSelectedColors"),
                    mode = LightingMode.LM_ColorCycle1,
                    optionType = OptionType.OT_FourColor,
                    modeCallback = new List<TimerCallback>
                    {
                        tc_color_cycle4
                    },
                    modeTime = 100,
                    defaultColors = new List<int> { step * 5 + 6, step * 3 + 6, step * 5 + 6, step * 4 + 6}
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("ColorCycle2"),
                    Description = LocalizedString.GetStringResource("TwoColorWave"),
                    mode = LightingMode.LM_ColorCycle2,
                    optionType = OptionType.OT_TwoColor,
                    modeCallback = new List<TimerCallback>
                    {
                        tc_color_cycle_wave
                    },
                    modeTime = 100,
                    defaultColors = new List<int> { color_offset + 1, color_offset + 3 }
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("DDR"),
                    Description = LocalizedString.GetStringResource("ShowsSelectedDDRClipProgress"),
                    mode = LightingMode.LM_DDRProgress,
                    optionType = OptionType.OT_String,
                    optionNames = new List<string> { LocalizedString.GetStringResource("Ddr1"), LocalizedString.GetStringResource("Ddr2"), LocalizedString.GetStringResource("NearestComplete") },
                    modeCallback = new List<TimerCallback>
                    {
                        tc_ddr1
                    },
                    modeTime = 66
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("VuAllCaps"),
                    Description = LocalizedString.GetStringResource("DisplaysAudioLevels"),
                    mode = LightingMode.LM_VUMeter,
                    optionType = OptionType.OT_String,
                    optionNames = new List<string> { LocalizedString.GetStringResource("Vertical"), LocalizedString.GetStringResource("Rotational"), LocalizedString.GetStringResource("Solid"), LocalizedString.GetStringResource("ZennoniaBlue") },
                    modeCallback = new List<TimerCallback>
                    {
                        tc_vu1,
                        tc_vu2,
                        tc_vu3,
                        tc_vu4
                    },
                    modeTime = 66
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("Tally"),
                    Description = LocalizedString.GetStringResource("DisplaysTheStateOfTheSelectedTally"),
                    mode = LightingMode.LM_Tally,
                    optionType = OptionType.OT_String,
                    optionNames = inputDict.Values.Select(item => item.InputName).ToList(),
                    modeCallback = new List<TimerCallback>
                    {
                        tc_tally1
                    },
                    modeTime = 66
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("SwitcherOperations"),
                    Description = LocalizedString.GetStringResource("FlashesSwitcherColorWhenOperationsArePerformed"),
                    mode = LightingMode.LM_Switcher,
                    optionType = OptionType.OT_None,
                    modeCallback = new List<TimerCallback>
                    {
                        tc_switcher_ops
                    },
                    modeTime = 66
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("UserInputParenthesesClicksParentheses"),
                    Description =LocalizedString.GetStringResource("FlashesSelectedColorWhenUserInputOperationsArePerformed"),
                    mode = LightingMode.LM_UserClicks,
                    optionType = OptionType.OT_OneColor,
                    modeCallback = new List<TimerCallback>
                    {
                        tc_clicks
                    },
                    modeTime = 66,
                    defaultColors = new List<int> { color_offset + 6 }
                },
                new ModeItem
                {
                    Name =LocalizedString.GetStringResource("UserInputParenthesesMouseParentheses"),
                    Description = LocalizedString.GetStringResource("BlendsBetweenChosenColorsDependingOnTheMouseSpeed"),
                    mode = LightingMode.LM_UserMouse,
                    optionType = OptionType.OT_TwoColor,
                    modeCallback = new List<TimerCallback>
                    {
                        tc_mouse
                    },
                    modeTime = 66,
                    defaultColors = new List<int> { color_offset + 4, color_offset + 1 }
                }
            };
            // Palette of 56 brushes added in seven commented groups of eight. Every entry gets the
            // same localized name, so entries differ only by position and colour.
            this.ColorSet = new List<ColorItem>();
            string colorName = LocalizedString.GetStringResource("Color1");

            // Off White
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffd9ff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffd9d9")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffecd9")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffffd9")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffd9ffd9")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffd9ffff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffd9d9ff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffffff")), colorName));

            // Light
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffaeff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffaeae")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffd7ae")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffffae")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffaeffae")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffaeffff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff8eaeff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffd7d7d7")), colorName));

            // Airline
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffff61ff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffff6161")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffb061")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffff61")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff61ff61")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff61ffff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff4161ff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffb0b0b0")), colorName));

            // Intense
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffff00ff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffff0000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffff8000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffff00")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff00ff00")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff00ffff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff0000ff")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff808080")), colorName));

            // Dim
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff840084")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff840000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff844200")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff848400")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff008400")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff008484")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff000084")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff424242")), colorName));

            // Red
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff400040")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff400000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff402000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff404000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff004000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff004040")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff000040")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff202020")), colorName));

            // Dark
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff160016")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff160000")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff160b00")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff161600")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff001600")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff001616")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff000016")), colorName));
            this.ColorSet.Add(new ColorItem((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff000000")), colorName));

            // Used when no saved configuration exists; Deserialize overwrites it.
            CurrentMode = LightingMode.LM_ColorCycle1;

            // Restores CurrentMode and attaches the saved option elements to their modes; it does
            // not set any colour field.
            Deserialize();
            // For any mode except Off, handlers are attached to a dialog model only while
            // SelectedMode is assigned. If that assignment raises LEDModeChanged or
            // LEDOptionChanged, the restored mode's timer is armed and its options applied by the
            // same code that handles user changes.
            if (CurrentMode != LightingMode.LM_Off)
            {
                ltConfDialog = new LightingConfigDialogModel(this.LightingModes, this.ColorSet);
                ltConfDialog.LEDModeChanged += OnModeChanged;
                ltConfDialog.LEDOptionChanged += OnOptionChanged;


                // Selects the first entry whose mode equals CurrentMode; each LightingMode appears
                // once in the list.
                foreach (var item in LightingModes)
                {
                    if (item.mode == CurrentMode)
                    {
                        ltConfDialog.SelectedMode = item;
                        break;
                    }
                }
                ltConfDialog.LEDModeChanged -= OnModeChanged;
                ltConfDialog.LEDOptionChanged -= OnOptionChanged;
            }

            // (-1, -1) is the sentinel MouseMove checks, so the first reported point is only
            // recorded.
            this.last_mmove = new Point(-1, -1);
            // Gesture triggers count as clicks through OnGestureTriggered.
            Components.UI.Macros.Macros.InputHandler.TriggerGestureFired += OnGestureTriggered;
        }

        /// <summary>
        /// Builds a new dialog model over the same mode and colour lists, selects the current mode
        /// and opens the dialog over previewsWindow. Once OpenDialog returns, it detaches the
        /// handlers and saves the settings.
        /// </summary>
        public void OpenLEDConfigWindow(IntPtr previewsWindow)
        {
            // The new model replaces the one in ltConfDialog, which OnModeChanged, OnOptionChanged
            // and Serialize all read.
            ltConfDialog = new LightingConfigDialogModel(this.LightingModes, this.ColorSet);
            ltConfDialog.LEDModeChanged += OnModeChanged;
            ltConfDialog.LEDOptionChanged += OnOptionChanged;


            foreach (var item in LightingModes)
            {
                if (item.mode == CurrentMode)
                {
                    ltConfDialog.SelectedMode = item;
                    break;
                }
            }

            DialogModel.OpenDialog(ltConfDialog, Application.Current.MainWindow, ClickAwayMode.Close, null, false, previewsWindow);

            // After detaching, changes on this model no longer reach the timer or colours;
            // Serialize then reads its SelectedMode and every mode's options.
            ltConfDialog.LEDModeChanged -= OnModeChanged;
            ltConfDialog.LEDOptionChanged -= OnOptionChanged;

            Serialize();



        }

        /// <summary>
        /// Tears down in a fixed order: stop the timer, blank both sides while the port is still
        /// open, stop the reader threads, then close and dispose the port.
        /// </summary>
        public void Shutdown()
        {
            if (tick_timer != null)
            {
                // With _suspend_timer set, a callback that is already running finishes its frame,
                // but reset_timer does not re-arm it. The 500 ms wait covers such a callback
                // before Dispose, well beyond the longest modeTime of 100 ms.
                _suspend_timer = true;
                Thread.Sleep(500);
                tick_timer.Dispose();
            }

            // Uses the default clearLogo of false, so the logo ranges keep their colour.
            ClearDisplay();

            // Ends ReadID or ReadVers if discovery left one running; Join waits until its loop
            // sees the flag.
            Interlocked.Exchange(ref _exit_readthread, 1);
            if (readThread != null)
                readThread.Join();

            // Join waits until ReadHandshake's loop sees this flag, before the port is closed
            // below.
            _exit_handshake = 1;
            if (readHandshakeThread != null)
                readHandshakeThread.Join();

            // Exceptions from closing or disposing are discarded, so shutdown always runs to the
            // end.
            try
            {
                if (_serialPort.IsOpen)
                    _serialPort.Close();

                _serialPort.Dispose();
            } catch { }
        }

        /// <summary>
        /// Maps a batch of switcher source changes to a flash colour for the SwitcherOperations
        /// mode. Batches of exactly one entry or more than ten are ignored, and only the first
        /// entry the dictionary enumerates decides the colour. Outside that mode the call has no
        /// effect.
        /// </summary>
        public void SwitcherChange(Dictionary<eAllSwitcherSources, int> SourcesCurrentlyChanged)
        {
            var GroupCount = SourcesCurrentlyChanged.Count;
            if (GroupCount > 10 || GroupCount == 1) return;

            var lastChange = SourcesCurrentlyChanged.FirstOrDefault();
            if (CurrentMode == LightingMode.LM_Switcher)
            {
                switch (lastChange.Key)
                {
                    case eAllSwitcherSources.PrgOnPrg:
                        this.sw_flash_color = row_color.Main;
                        // A fade of 1.0 restarts the flash; tc_switcher_ops draws it on its next
                        // tick and lowers it by sw_fade_rate each tick.
                        Interlocked.Exchange(ref this.sw_flash_fade, 1.0);
                        break;
                    case eAllSwitcherSources.PrvOnPrv:
                        this.sw_flash_color = row_color.Prev;
                        Interlocked.Exchange(ref this.sw_flash_fade, 1.0);
                        break;
                    // A preview change on any ME row flashes the ME_rowA colour.
                    case eAllSwitcherSources.mePrvA:
                    case eAllSwitcherSources.mePrvB:
                    case eAllSwitcherSources.mePrvC:
                    case eAllSwitcherSources.mePrvD:
                    case eAllSwitcherSources.mePrvE:
                    case eAllSwitcherSources.mePrvF:
                    case eAllSwitcherSources.mePrvG:
                    case eAllSwitcherSources.mePrvH:
                        this.sw_flash_color = row_color.ME_rowA;
                        Interlocked.Exchange(ref this.sw_flash_fade, 1.0);
                        break;
                    // A program change on any ME row flashes the ME_rowB colour.
                    case eAllSwitcherSources.mePrgA:
                    case eAllSwitcherSources.mePrgB:
                    case eAllSwitcherSources.mePrgC:
                    case eAllSwitcherSources.mePrgD:
                    case eAllSwitcherSources.mePrgE:
                    case eAllSwitcherSources.mePrgF:
                    case eAllSwitcherSources.mePrgG:
                    case eAllSwitcherSources.mePrgH:
                        this.sw_flash_color = row_color.ME_rowB;
                        Interlocked.Exchange(ref this.sw_flash_fade, 1.0);
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Restarts the click flash at full strength; tc_clicks lowers it by 0.25 per tick and goes
        /// idle after it reaches 0.
        /// </summary>
        public void UserClick()
        {
            Interlocked.Exchange(ref this.clk_flash_fade, 1.0);
        }

        /// <summary>
        /// Turns the distance since the last reported point into a speed and restarts the mouse
        /// flash.
        /// </summary>
        public void MouseMove(Point mp)
        {
            // Repeated reports of the same point change nothing, so a still pointer lets the flash
            // fade out.
            if (!mp.Equals(last_mmove))
            {
                if (last_mmove.Equals(new Point(-1, -1)))
                {
                    last_mmove = mp;
                    return;
                }
                double dx = Math.Abs(mp.X - last_mmove.X);
                double dy = Math.Abs(mp.Y - last_mmove.Y);
                last_mmove = mp;
                // Speed is the larger axis distance divided by 100, capped at 1: a move of 30 by
                // 80 gives 0.8, and any move of 100 or more gives 1.0. tc_mouse blends from color1
                // toward color2 by this amount.
                this.ms_speed = Math.Min(1.0, Math.Max(dx, dy) / 100.00);
                Interlocked.Exchange(ref this.ms_flash_fade, 1.0);
            }
        }

        /// <summary>
        /// Routes preview-window mouse events by mode: only click value 1 counts in UserClicks
        /// mode, and every event's position goes to MouseMove in UserMouse mode. Other modes ignore
        /// the events.
        /// </summary>
        public void PreviewWinMouseEvent(int x, int y, int click)
        {
            if (CurrentMode == LightingMode.LM_UserClicks)
            {
                if (click == 1)
                {
                    UserClick();
                    return;
                }
            }

            if (CurrentMode == LightingMode.LM_UserMouse)
            {
                MouseMove(new Point(x,y));
                return;
            }
        }

        /// <summary>
        /// Stores the tally bits for one column; columns missing from inputDict, and calls before
        /// the table exists, are ignored.
        /// </summary>
        public void TallyUpdate(KeyValuePair<int, SourceActive> ColumnSource)
        {
            if (inputDict == null) return;

            if (inputDict.ContainsKey(ColumnSource.Key))
            {
                // Only the two low bits of the SourceActive value are kept. tc_tally1 shows 1 as
                // tally_prog_color, 2 as tally_prev_color and 3 as both.
                inputDict[ColumnSource.Key].TallyState = (int)ColumnSource.Value & 3;
            }

        }

        private void OnGestureTriggered(object sender, EventArgs e)
        {
            //fire a click event
            this.UserClick();
        }

        /// <summary>
        /// Switches the renderer: stops and disposes the old timer, records the new mode, resets
        /// the state that mode uses, and starts a one-shot timer with the mode's callback, or
        /// blanks the sides for Off.
        /// </summary>
        private void OnModeChanged(object sender, EventArgs args)
        {
            if (this.tick_timer != null)
            {
                // Suspending first keeps a callback that is mid-frame from re-arming the timer;
                // sleeping two periods of the old mode lets it finish before Dispose.
                this._suspend_timer = true;
                Thread.Sleep(tick_time * 2);
                this.tick_timer.Dispose();
                this.tick_timer = null;
            }

            this.CurrentMode = this.ltConfDialog.SelectedMode.mode;
            // Only tc_color_cycle4 advances position, but WriteToDisplay adds it to every frame's
            // index, so resetting it keeps other modes' frames from being rotated by a leftover
            // value.
            this.position = 0;
            switch (this.ltConfDialog.SelectedMode.mode)
            {
                case LightingMode.LM_Off:
                    this.CallbackIdx = 0;
                    break;
                case LightingMode.LM_ColorCycle1:
                    this.position = 0;
                    // Rebuilds the gradient from the current color1 to color4, which may have been
                    // set by another mode's options.
                    this.MakeFourColorGradient();
                    this.CallbackIdx = 0;
                    break;
                case LightingMode.LM_ColorCycle2:
                    this.CallbackIdx = 0;
                    break;
                case LightingMode.LM_DDRProgress:
                    this.CallbackIdx = 0;
                    // Starts the DDR flash in its lit phase with a full eight-tick count.
                    this.flash_count = 7;
                    this.flash_state = true;
                    break;
                case LightingMode.LM_Tally:
                    this.CallbackIdx = 0;
                    break;
                case LightingMode.LM_Switcher:
                    this.CallbackIdx = 0;
                    // Fade 0 with idle 0 means the coming ticks draw black until a switcher change
                    // sets the fade back to 1.
                    Interlocked.Exchange(ref this.sw_flash_fade, 0.0);
                    Interlocked.Exchange(ref this.sw_flash_idle, 0);
                    break;
                case LightingMode.LM_UserClicks:
                    this.CallbackIdx = 0;
                    // Fade 0 with idle 0 lets tc_clicks draw one black frame and then mark itself
                    // idle.
                    Interlocked.Exchange(ref this.clk_flash_fade, 0.0);
                    Interlocked.Exchange(ref this.clk_flash_idle, 0);
                    break;
                case LightingMode.LM_UserMouse:

                    this.CallbackIdx = 0;
                    // As for clicks: tc_mouse draws one black frame, then stays idle until
                    // MouseMove.
                    Interlocked.Exchange(ref this.ms_flash_fade, 0.0);
                    Interlocked.Exchange(ref this.ms_flash_idle, 0);
                    break;
            }

            //fire callback timer
            if (ltConfDialog.SelectedMode.mode != LightingMode.LM_Off)
            {
                // Cleared so that reset_timer re-arms the new timer after each tick.
                _suspend_timer = false;
                tick_time = ltConfDialog.SelectedMode.modeTime;
                // The timer fires once after tick_time, with period Infinite. Each callback
                // schedules the next run through reset_timer when it ends, so a frame normally
                // finishes before the next one is scheduled.
                this.tick_timer = new System.Threading.Timer(callback: ltConfDialog.SelectedMode.modeCallback[CallbackIdx], state: null, dueTime: tick_time, period: Timeout.Infinite);
            }
            else { this.ClearDisplay(); }
        }

        /// <summary>
        /// Applies one dialog option to the current mode's state and, when args.Update is set,
        /// records it in the mode's options element for Serialize. Colour values are read through
        /// Substring(3,2), (5,2) and (7,2) as hex red, green and blue, so the first three
        /// characters are skipped. Each channel is scaled by white_bias before it is stored.
        /// </summary>
        private void OnOptionChanged(object sender, OptionChangedEventArgs args)
        {
            switch (this.ltConfDialog.SelectedMode.mode)
            {
                case LightingMode.LM_ColorCycle1:

                    // Most options use the same pause. Setting _suspend_timer stops the running
                    // callback from re-arming, and one tick of sleep lets it finish, so the colour
                    // fields are not rewritten mid-frame. Change restarts the timer after the
                    // update.
                    if (this.tick_timer != null)
                    {
                        this._suspend_timer = true;
                        Thread.Sleep(tick_time);
                    }

                    int red, green, blue;
                    switch (args.Name)
                    {
                        case "SelectedColor4A":
                            try
                            {
                                // Example: "#FF336699" gives red 0x33 = 51, green 0x66 = 102 and
                                // blue 0x99 = 153. With a red white_bias of 0.8 the stored red is
                                // (int)(51 * 0.8) = 40. A value that is too short or not hex
                                // throws before any channel is assigned, so the previous colour
                                // stays.
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color1[0] = (int)((double)red * this.white_bias[0]);
                                this.color1[1] = (int)((double)green * this.white_bias[1]);
                                this.color1[2] = (int)((double)blue * this.white_bias[2]);

                            }
                            catch { }
                            break;
                        case "SelectedColor4B":
                            try
                            {
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color2[0] = (int)((double)red * this.white_bias[0]);
                                this.color2[1] = (int)((double)green * this.white_bias[1]);
                                this.color2[2] = (int)((double)blue * this.white_bias[2]);
                            }
                            catch
                            { }
                            break;
                        case "SelectedColor4C":
                            try
                            {
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color3[0] = (int)((double)red * this.white_bias[0]);
                                this.color3[1] = (int)((double)green * this.white_bias[1]);
                                this.color3[2] = (int)((double)blue * this.white_bias[2]);
                            }
                            catch
                            { }
                            break;
                        case "SelectedColor4D":
                            try
                            {
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color4[0] = (int)((double)red * this.white_bias[0]);
                                this.color4[1] = (int)((double)green * this.white_bias[1]);
                                this.color4[2] = (int)((double)blue * this.white_bias[2]);
                            }
                            catch { }
                            break;
                    }
                    // The gradient must be rebuilt after any of the four colours changes, because
                    // tc_color_cycle4 only rotates the precomputed arrays.
                    MakeFourColorGradient();
                    try
                    {
                        // Change re-arms the one-shot timer one tick from now; if the timer has
                        // been disposed in the meantime, the exception is discarded.
                        this._suspend_timer = false;
                        if (this.tick_timer != null)
                            this.tick_timer.Change(tick_time, Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                        //suppress major errors
                    }
                    break;
                // The wave renderer reads color1 as the background and color2 as the swell colour
                // on every tick, so nothing needs rebuilding.
                case LightingMode.LM_ColorCycle2:

                    if (this.tick_timer != null)
                    {
                        this._suspend_timer = true;
                        Thread.Sleep(tick_time);
                    }
                    switch (args.Name)
                    {
                        case "SelectedColor2A":
                            try
                            {
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color1[0] = (int)((double)red * this.white_bias[0]);
                                this.color1[1] = (int)((double)green * this.white_bias[1]);
                                this.color1[2] = (int)((double)blue * this.white_bias[2]);
                            }
                            catch { }
                            break;
                        case "SelectedColor2B":
                            try
                            {
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color2[0] = (int)((double)red * this.white_bias[0]);
                                this.color2[1] = (int)((double)green * this.white_bias[1]);
                                this.color2[2] = (int)((double)blue * this.white_bias[2]);
                            }
                            catch { }
                            break;
                    }
                    try
                    {
                        this._suspend_timer = false;
                        if (this.tick_timer != null)
                            this.tick_timer.Change(tick_time, Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                        //suppress major errors
                    }
                    break;
                case LightingMode.LM_DDRProgress:
                    // The chosen label is matched against the localized option names. ddr_mode 0
                    // and 1 index DDRs directly, and 2, the last option, picks the running clip
                    // nearest its end. An unmatched value keeps the previous ddr_mode. The timer
                    // is not paused, because tc_ddr1 simply reads ddr_mode on each tick.
                    if (args.Value == LocalizedString.GetStringResource("Ddr1"))
                    {
                        this.ddr_mode = 0;
                    }
                    else if (args.Value == LocalizedString.GetStringResource("Ddr2"))
                    {
                        this.ddr_mode = 1;
                    }
                    else if (args.Value == LocalizedString.GetStringResource("NearestComplete"))
                    {
                        this.ddr_mode = 2;
                    }

                    break;
                case LightingMode.LM_VUMeter:

                    //fire callback timer
                    for (int i = 0; i < LightingModes[4].optionNames.Count; i++)
                    {
                        // LightingModes[4] is the VU meter entry. The chosen option's position
                        // selects the renderer at the same position in modeCallback, and the timer
                        // is rebuilt because a Timer's callback is fixed when the Timer is
                        // constructed.
                        if (LightingModes[4].optionNames[i] == args.Value)
                        {
                            CallbackIdx = i;

                            if (this.tick_timer != null)
                            {
                                this._suspend_timer = true;
                                Thread.Sleep(tick_time * 2);
                                this.tick_timer.Dispose();
                                this.tick_timer = null;
                            }

                            _suspend_timer = false;
                            tick_time = ltConfDialog.SelectedMode.modeTime;
                            // Period 0, like Infinite, turns off periodic firing; the callback
                            // re-arms itself through reset_timer.
                            this.tick_timer = new System.Threading.Timer(callback: ltConfDialog.SelectedMode.modeCallback[CallbackIdx], state: null, dueTime: tick_time, period: 0);
                        }
                    }
                    break;
                case LightingMode.LM_Tally:
                    if (this.tick_timer != null)
                    {
                        this._suspend_timer = true;
                        Thread.Sleep(tick_time);
                    }

                    // Maps the chosen input name back to its column key. With no match
                    // FirstOrDefault gives 0, and if names repeat, the first in dictionary order
                    // wins. tc_tally1 draws only while the key is present in inputDict.
                    this.tally_input = inputDict.Where(ty => ty.Value.InputName == args.Value).Select(item => item.Key).FirstOrDefault();
                    try
                    {
                        this._suspend_timer = false;
                        if (this.tick_timer != null)
                            this.tick_timer.Change(tick_time, Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                        //suppress major errors
                    }
                    break;
                case LightingMode.LM_UserClicks:
                    if (this.tick_timer != null)
                    {
                        this._suspend_timer = true;
                        Thread.Sleep(tick_time);
                    }

                    // Only SelectedColor1 is handled here; it sets color1, which tc_clicks scales
                    // by the fade on each tick.
                    if (args.Name == "SelectedColor1")
                    {
                        try
                        {
                            red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                            green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                            blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                            this.color1[0] = (int)((double)red * this.white_bias[0]);
                            this.color1[1] = (int)((double)green * this.white_bias[1]);
                            this.color1[2] = (int)((double)blue * this.white_bias[2]);
                        }
                        catch { }
                    }
                    try
                    {
                        this._suspend_timer = false;
                        if (this.tick_timer != null)
                            this.tick_timer.Change(tick_time, Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                        //suppress major errors
                    }
                    break;
                case LightingMode.LM_UserMouse:
                    if (this.tick_timer != null)
                    {
                        this._suspend_timer = true;
                        Thread.Sleep(tick_time);
                    }
                    // 2A sets color1, shown at zero mouse speed, and 2B sets color2, reached at
                    // full speed.
                    switch (args.Name)
                    {
                        case "SelectedColor2A":
                            try
                            {
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color1[0] = (int)((double)red * this.white_bias[0]);
                                this.color1[1] = (int)((double)green * this.white_bias[1]);
                                this.color1[2] = (int)((double)blue * this.white_bias[2]);
                            }
                            catch { }
                            break;
                        case "SelectedColor2B":
                            try
                            {
                                red = Convert.ToInt32(args.Value.Substring(3, 2), 16);
                                green = Convert.ToInt32(args.Value.Substring(5, 2), 16);
                                blue = Convert.ToInt32(args.Value.Substring(7, 2), 16);

                                this.color2[0] = (int)((double)red * this.white_bias[0]);
                                this.color2[1] = (int)((double)green * this.white_bias[1]);
                                this.color2[2] = (int)((double)blue * this.white_bias[2]);
                            }
                            catch { }
                            break;
                    }
                    try
                    {
                        this._suspend_timer = false;
                        if (this.tick_timer != null)
                            this.tick_timer.Change(tick_time, Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                        //suppress major errors
                    }
                    break;
                case LightingMode.LM_Off:
                default:
                    break;
            }

            // Update decides whether the value is kept. The three branches create the options
            // element under the mode's Name, add a new attribute, or overwrite an existing one.
            if (args.Update)
            {
                if (ltConfDialog.SelectedMode.options == null)
                {
                    // The name attribute is the localized mode Name. Deserialize matches it
                    // against a freshly built LightingModes, so saved options are found again only
                    // while that localized text is unchanged.
                    ltConfDialog.SelectedMode.options = new XElement("mode_options", new XAttribute("name", ltConfDialog.SelectedMode.Name), new XAttribute(args.Name, args.Value));
                    return;

                }
                if (ltConfDialog.SelectedMode.options.Attribute(args.Name) == null)
                {
                    ltConfDialog.SelectedMode.options.Add(new XAttribute(args.Name, args.Value));
                    return;
                }
                ltConfDialog.SelectedMode.options.Attribute(args.Name).Value = args.Value;
            }
        }

        /// <summary>
        /// Writes a mini_led_config element to the session, holding the selected mode and a copy of
        /// every mode's options element. The XElement copy constructor makes deep copies, so later
        /// edits to the live elements do not touch the stored tree.
        /// </summary>
        private void Serialize()
        {
            // The enum content is written as its name text, such as LM_Tally, which Deserialize
            // parses back with Enum.TryParse.
            var settings = new XElement("mini_led_config", new XElement("selected_mode", this.ltConfDialog.SelectedMode.mode));
            foreach (var mode in LightingModes)
            {
                if (mode.options != null)
                    settings.Add(new XElement(mode.options));

            }
            Components.UI.Config.SessionHandler.GetSessionHandler().SetXmlElement(settings);
        }

        /// <summary>
        /// Restores CurrentMode and attaches each stored mode_options element to the mode whose
        /// Name equals its name attribute; without a stored configuration nothing changes.
        /// </summary>
        private void Deserialize()
        {
            var settings = Components.UI.Config.SessionHandler.GetSessionHandler().GetXmlElement("mini_led_config");
            if (settings == null)
                return;

            var opt = LightingMode.LM_ColorCycle1;
            if (settings.HasElement("selected_mode"))
            {
                // Without a selected_mode element the mode stays LM_ColorCycle1. Text that fails
                // to parse makes TryParse set opt to the default value LM_Off, which turns
                // lighting off.
                Enum.TryParse<LightingMode>(settings.Element("selected_mode").Value, out opt);
            }

            this.CurrentMode = opt;

            foreach (var modes in settings.Elements("mode_options")) {

                if (modes.HasAttribute("name"))
                {
                    var name = modes.Attribute("name").Value;
            
                    foreach (var item in LightingModes)
                    {
                        if (item.Name == name)
                            item.options = modes;
                    }
                }
            }
        }

        /// <summary>
        /// Looks for led_cfg.xml in each module directory and reads the optional r, g and b
        /// attributes of its white_bal element into white_balance and white_bias. Later directories
        /// overwrite earlier ones. An absent attribute, or one that fails to parse, keeps the
        /// previous value, which starts at 255 and 1.0.
        /// </summary>
        private void ReadWhiteBalanceConfig()
        {            //find the white balance settings
            foreach (string dir in Components.UI.Config.DirectoryProperties.GetDirectories(Components.UI.Config.DirectoryProperties.ShortcutType.Modules).ToArray())
            {
                {
                    string ncfg = Path.GetFullPath(dir + "./led_cfg.xml");
                    if (File.Exists(ncfg))
                    {
                        // Opened read-only while still allowing other writers; the using
                        // declaration disposes the stream when this block ends.
                        using var stream = File.Open(ncfg, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        var doc = XElement.Load(stream);
                            
                        if (doc.HasElement("white_bal"))
                        {
                            var wb = doc.Element("white_bal"); 
                            if (wb.HasAttribute("r"))
                            {
                                string value = wb.Attribute("r").Value;
                                if (!string.IsNullOrEmpty(value))
                                {                           
                                    try
                                    {
                                        // A "0x" prefix selects base 16, which Convert.ToInt32
                                        // accepts together with the prefix; anything else is read
                                        // as decimal. Example: r="0xCC" gives 204 and a bias of
                                        // 204 / 255 = 0.8, while r="128" gives about 0.502.
                                        if (value.StartsWith("0x"))
                                        {
                                            this.white_balance[0] = Convert.ToInt32(value, 16);
                                        }
                                        else
                                        {
                                            this.white_balance[0] = Convert.ToInt32(value, 10);
                                        }
                                        // This bias multiplies each user colour channel and the
                                        // logo colour channels.
                                        this.white_bias[0] = (double)white_balance[0] / 255.0;

                                    }
                                    catch { }
                                }

                            }
                            if (wb.HasAttribute("g"))
                            {
                                    string value = wb.Attribute("g").Value;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        try
                                        {
                                            if (value.StartsWith("0x"))
                                            {
                                                this.white_balance[1] = Convert.ToInt32(value, 16);
                                            }
                                            else
                                            {
                                                this.white_balance[1] = Convert.ToInt32(value, 10);
                                            }

                                            this.white_bias[1] = (double)white_balance[1] / 255.0;

                                        }
                                        catch { }
                                    }

                            }
                            if (wb.HasAttribute("b"))
                            {
                                    string value = wb.Attribute("b").Value;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        try
                                        {
                                            if (value.StartsWith("0x"))
                                            {
                                                this.white_balance[2] = Convert.ToInt32(value, 16);
                                            }
                                            else
                                            {
                                                this.white_balance[2] = Convert.ToInt32(value, 10);
                                            }
                                            this.white_bias[2] = (double)white_balance[2] / 255.0;

                                        }
                                        catch { }
                                    }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Finds the display by trying every serial port listed in the registry. For each one, it
        /// opens the port, starts ReadID and sends up to four "I" requests over twenty 50 ms polls.
        /// On success it queries the version the same way with ReadVers, sets _display_found and
        /// starts ReadHandshake. Otherwise it closes the port and tries the next name.
        /// </summary>
        private void DiscoverLEDDisplay()
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Discovery - wait", "LED");
            // Waits up to 5 s for SystemLoaded, then goes on either way.
            SpinWait.SpinUntil(() => { return SystemLoaded; }, 5000);

            

            List<string> portNames = new List<string>();

            //read the registry entry to get the available com ports
            try
            {
                // Each value under this key holds a port name. Empty values are skipped, and a
                // failure to read the key leaves the list empty, so no port is tried.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
                string[] ports = null;

                if (key != null)
                {
                    ports = key.GetValueNames();
                    foreach (string s in ports)
                    {
                        string port = System.Convert.ToString(key.GetValue(s));
                        if (!string.IsNullOrEmpty(port))
                            portNames.Add(port);
                    }
                }
            }
            catch { }
        
            // timeout_tries limits how many requests are sent and wait_tries limits the total
            // wait; both are reset for each port.
            int timeout_tries = 4;
            int wait_tries = 20;
            foreach (string port in portNames)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("trying com port " + port, "LED");

                try
                {
                    // The same SerialPort object is reused. PortName can only change while the
                    // port is closed, so each failed attempt closes it before the next name is
                    // set. Open throws for a port that is missing or busy, and the catch below
                    // moves on to the next name.
                    _serialPort.PortName = port;
                    _serialPort.Open();

                    // _display_found is cleared so that only an ID read on this port ends the
                    // wait.
                    Interlocked.Exchange(ref _exit_readthread, 0);
                    Interlocked.Exchange(ref _display_found, 0);
                    readThread = new Thread(ReadID);
                    // The reader starts 1.5 s after Open, so anything the device sends in that
                    // span waits in the input buffer for ReadID's first read.
                    Thread.Sleep(1500);
                    if (readThread != null)
                        readThread.Start();

                    //attempt the connection
                    timeout_tries = 4;
                    wait_tries = 20;
                    // With 20 polls of DISPLAY_READY_TIMEOUT (50 ms), each port gets about one
                    // second after the 1.5 s pause; requests go out on the first four polls only.
                    while (_display_found != 1 && wait_tries > 0)
                    {
                        
                        if (_serialPort.IsOpen)
                        {
                            if (timeout_tries > 0)
                            {
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Request ID...", "LED");
                                timeout_tries--;
                                _serialPort.WriteLine("I");
                            }
                        }
                        wait_tries--;
                        Thread.Sleep(DISPLAY_READY_TIMEOUT);
                    }
                    // On failure the reader is signalled and joined before the port is closed and
                    // the next name is tried.
                    if (_display_found != 1)
                    {
                        Interlocked.Exchange(ref _exit_readthread, 1);
                        if (readThread != null)
                            readThread.Join();
                        if (_serialPort.IsOpen)
                            _serialPort.Close();
                    }

                    if (_display_found == 1)
                        break;
                }
                catch { }
            }

            if (_display_found != 1)
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("no display found.", "LED");
            else
            {
                //got the id, get the version
                Interlocked.Exchange(ref _display_found, 0);

                
                // _display_found was set back to 0 just above, so renderers, LightLogos and
                // ClearDisplay stay off the port during the version query. This pause and
                // DiscardInBuffer drop any leftover ID replies before ReadVers starts.
                Thread.Sleep(DISPLAY_READY_TIMEOUT);
                _serialPort.DiscardInBuffer();


                Interlocked.Exchange(ref _exit_readthread, 0);
                // ReadVers stops on the same _exit_readthread flag, cleared just above.
                readThread = new Thread(ReadVers);
                if (readThread != null)
                    readThread.Start();

                //attempt the connection
                timeout_tries = 4;
                wait_tries = 20;
                // Same budget as the ID query: four "V" requests across twenty 50 ms polls. If no
                // version arrives, the loop simply ends and the display is still treated as found,
                // with an empty version.
                while (String.IsNullOrEmpty(_display_Vers) && wait_tries > 0)
                {
                    
                    if (_serialPort.IsOpen)
                    {
                        if (timeout_tries > 0)
                        {
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Request version...", "LED");
                            timeout_tries--;
                            _serialPort.WriteLine("V");
                        }
                    }
                    wait_tries--;
                    Thread.Sleep(DISPLAY_READY_TIMEOUT);
                }


                //the version reading thread has been closed / or we have a version
                if (_display_ID == "~080")
                {
                    // For this ID both offsets are set to 17, the same as their defaults.
                    start_offset1 = 1 * 17;
                    start_offset2 = 1 * 17;
                }

                // From here on, the renderers and the clear and logo sends use the port. The ready
                // flag still holds its initial 1, so the first send does not wait for a handshake.
                Interlocked.Exchange(ref _display_found, 1);
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("found on port {0} ID: {1} firmware version: {2}", _serialPort.PortName, _display_ID, _display_Vers), "LED");

                // ReadHandshake runs until Shutdown sets _exit_handshake or the port closes.
                readHandshakeThread = new Thread(ReadHandshake);
                readHandshakeThread.Start();
            }

            //clean up use temporary thread
            Interlocked.Exchange(ref _exit_readthread, 1);
        }

        /// <summary>
        /// Polls the port every 5 ms and stops at the first line that equals an entry of DeviceIDs,
        /// setting _display_found and _display_ID. Lines that do not start with a tilde, or do not
        /// match, are ignored. It also stops once _exit_readthread is 1 or the port is closed; read
        /// timeouts and other exceptions are swallowed and polling goes on.
        /// </summary>
        private void ReadID()
        {
            string msg = string.Empty;
            while (_exit_readthread != 1)
            {
                try
                {
                    if (_serialPort.IsOpen)
                    {
                        if (_serialPort.BytesToRead > 0)
                        {

                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ReadID: port open bytes to read " + _serialPort.BytesToRead.ToString(), "LED");

                            // ReadLine blocks until a newline or the 500 ms read timeout; carriage
                            // returns are removed so the comparison is exact.
                            msg = _serialPort.ReadLine().Replace("\r", "");
                            //read the display id and match with the devices we expect to see
                            //if the id doesn't match, we don't have an attached display
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("message: " + msg, "LED");
                            if (!String.IsNullOrEmpty(msg))
                            {
                                //check the device id
                                if (msg.StartsWith("~"))
                                {
                                    foreach (var item in DeviceIDs)
                                    {
                                        if (msg == item)
                                        {
                                            Interlocked.Exchange(ref _display_found, 1);
                                            _display_ID = msg;
                                            break;
                                        }
                                    }
                                }
                                if (_display_found == 1)
                                    break;
                            }

                        }
                        Thread.Sleep(5);
                    }
                    else
                        break;

                }
                catch { }
            }
        }

        /// <summary>
        /// Works like ReadID, but takes the first line that starts with a tilde, removes every
        /// tilde from it and publishes the rest as _display_Vers, which ends the version wait in
        /// DiscoverLEDDisplay.
        /// </summary>
        private void ReadVers()
        {
            string msg = string.Empty;
            while (_exit_readthread != 1)
            {
                try
                {
                    if (_serialPort.IsOpen)
                    {
                        if (_serialPort.BytesToRead > 0)
                        {

                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ReadVers: port open bytes to read " + _serialPort.BytesToRead.ToString(), "LED");

                            msg = _serialPort.ReadLine().Replace("\r", "");
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("message: " + msg, "LED");
                            if (!String.IsNullOrEmpty(msg))
                            {
                                //check the device version
                                if (msg.StartsWith("~"))
                                {
                                    msg = msg.Replace("~", "");
                                    Interlocked.Exchange(ref _display_Vers, msg);
                                    break;

                                }
                            }


                        }
                        Thread.Sleep(5);
                    }
                    else
                        break;
                }
                catch { }
            }

        }

        /// <summary>
        /// Each "&gt;" line sets _display_ready, which lets the next send go out; every send clears
        /// the flag again before writing. Other lines are only logged. It polls every 1 ms while
        /// the port is open and exits when the port closes or _exit_handshake is set.
        /// </summary>
        private void ReadHandshake()
        {
            while (_exit_handshake != 1)
            {
                try
                {


                    string msg = string.Empty;
                    if (_serialPort.IsOpen)
                    {
                        if(_serialPort.BytesToRead > 0)
                        {
                            msg = _serialPort.ReadLine().Replace("\r", "");
                            //read the display is ready message
                            //when we receive a ready message, confirm the readyness to the main thread so the next draw can be sent
                            if (!String.IsNullOrEmpty(msg))
                            {
                                if (msg == ">" && !String.IsNullOrEmpty(msg))
                                {
                                    Interlocked.Exchange(ref _display_ready, 1);
                                }
                                else
                                {
                                    //maybe we get an error?
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Msg: " + msg, "LED");
                                }
                            }

                        }

                        Thread.Sleep(1);
                    }
                    else
                        break;
                }
                catch { }
            }

        }

        /// <summary>
        /// Fills Dest[start] to Dest[end - 1] with packed 0xRRGGBB values stepping from Color1
        /// toward Color2. The last entry stops one step short of Color2, so chained ranges do not
        /// repeat a colour. Example with start 0 and end 9: the tween runs 0, 1/9 and so on up to
        /// 8/9.
        /// </summary>
        private void LerpRange(int[] Color1, int[] Color2, int[] Dest, int start, int end)
        {
            double delta = 1.0 / (end - start);

            for (int i = start; i < end; i++)
            {
                // The modulo never changes the value, because i - start is always below end -
                // start.
                double tween = ((i - start) % (end - start)) * delta;

                // + binds tighter than <<, so each channel is interpolated first and then shifted
                // into its byte; the casts truncate toward zero.
                Dest[i] = Color1[0] + (int)((Color2[0] - Color1[0]) * tween) << 16;
                Dest[i] += Color1[1] + (int)((Color2[1] - Color1[1]) * tween) << 8;
                Dest[i] += Color1[2] + (int)((Color2[2] - Color1[2]) * tween);
            }
        }

        /// <summary>
        /// Blends from Color1 toward whatever Dest already holds at each index and writes back at i
        /// % POS_MAX; the tween schedule is the same as in the two-colour overload.
        /// </summary>
        private void LerpRange(int[] Color1,  int[] Dest, int start, int end)
        {
            double delta = 1.0 / (end - start);

            for (int i = start; i < end; i++)
            {
                int idx = i % POS_MAX;
                int[] rgb_src_arr = { (Dest[idx] & 0x00ff0000) >> 16, (Dest[idx] & 0x0000ff00) >> 8, Dest[idx] & 0x000000ff };
                double tween = ((i - start) % (end - start)) * delta;

                Dest[i % POS_MAX] = Color1[0] + (int)((rgb_src_arr[0] - Color1[0]) * tween) << 16;
                Dest[i % POS_MAX] += Color1[1] + (int)((rgb_src_arr[1] - Color1[1]) * tween) << 8;
                Dest[i % POS_MAX] += Color1[2] + (int)((rgb_src_arr[2] - Color1[2]) * tween);
            }
        }
        /// <summary>
        /// Draws a swell of Color1 that spreads both ways from start over len LEDs, mirroring each
        /// step to start - (i - start). Mirrored indexes wrap around the 36-LED ring. max sets how strong
        /// the peak is. With max 1.0 the centre LED is pure Color1 and the tween rises by 1/len per
        /// step outward. With a smaller max, the tween is offset by (1 - max), so the whole swell
        /// stays closer to the background.
        /// </summary>
        private void Swell(int[] Color1, int[] Dest, double max, int start, int len)
        {
            // Worked example: len 10 and max 0.5 give delta 0.05. The centre tween is 0.5, halfway
            // between Color1 and the background, and the ninth step out is 0.45 + 0.5 = 0.95,
            // almost all background.
            double delta = max / (len);

            for (int i = start; i <  start + len; i++)
            {
                // P1 mirrors i around start, and negative results wrap onto the ring: start 2 and
                // i 5 give P1 = -1, which becomes 36 + (-1) = 35.
                int P1 = start + (start - i);
                if (P1 < 0) P1 = POS_MAX + 1 + P1;
                int idx = P1 % (POS_MAX + 1);
                int idx2 = i % (POS_MAX + 1);
                // Both background colours are read before either entry is written, and the mirror
                // write is skipped at the centre, so the centre entry is blended only once.
                int[] rgb_src_arr = { (Dest[idx2] & 0x00ff0000) >> 16, (Dest[idx2] & 0x0000ff00) >> 8, Dest[idx2] & 0x000000ff };
                int[] rgb_src_arr2 = { (Dest[idx] & 0x00ff0000) >> 16, (Dest[idx] & 0x0000ff00) >> 8, Dest[idx] & 0x000000ff };
                double tween = ((i - start) % (len)) * delta;
                tween += (1.0 - max);

                Dest[idx2] = Color1[0] + (int)((rgb_src_arr[0] - Color1[0]) * tween) << 16;
                Dest[idx2] += Color1[1] + (int)((rgb_src_arr[1] - Color1[1]) * tween) << 8;
                Dest[idx2] += Color1[2] + (int)((rgb_src_arr[2] - Color1[2]) * tween);


                if (i != start)
                {
                    Dest[idx] = Color1[0] + (int)((rgb_src_arr2[0] - Color1[0]) * tween) << 16;
                    Dest[idx] += Color1[1] + (int)((rgb_src_arr2[1] - Color1[1]) * tween) << 8;
                    Dest[idx] += Color1[2] + (int)((rgb_src_arr2[2] - Color1[2]) * tween);
                }
            }
        }

        /// <summary>
        /// Precomputes a closed loop of four ramps across the 36 entries of side1: 0 to 8 go from
        /// color1 to color2, 9 to 17 from color2 to color3, 18 to 26 from color3 to color4, and 27
        /// to 35 from color4 back to color1. tc_color_cycle4 then only rotates the result through
        /// position.
        /// </summary>
        private void MakeFourColorGradient()
        {
            
            LerpRange(this.color1, color2, side1, 0, 9);
            LerpRange(this.color2, color3, side1, 9, 18);
            LerpRange(this.color3, color4, side1, 18, 27);
            LerpRange(this.color4, color1, side1, 27, LOGO_POS1);

            //the second side is a md.copy of the first side
            side2 = (int[])side1.Clone();
            // With reverse_side2 set, side2 is a reversed copy, and WriteToDisplay also subtracts
            // position when indexing it, so its rotation runs the other way through the array.
            if (reverse_side2) Array.Reverse(side2);

        }

        /// <summary>
        /// Source of the VU levels; while it is null the level readers return the -59.8 floor.
        /// </summary>
        private Components.UI.Services.Interfaces.Entities.IConfiguresAudioOutputs _audioMixer = null;
        public Components.UI.Services.Interfaces.Entities.IConfiguresAudioOutputs AudioMixer
        {
            get { return _audioMixer; }
            set { _audioMixer = value; }
        }

        /// <summary>
        /// Returns the louder of the two master channels. It returns -59.8 when there is no mixer,
        /// no master entry or the lookup throws; the VU renderers light their level-driven entries
        /// only above -59.8, so a missing mixer shows as silence.
        /// </summary>
        private double GetVULevel()
        {
            double level = -59.8;
            try
            {
                if (this.AudioMixer != null && this.AudioMixer.VuLookup.ContainsKey("master"))
                {
                    level = Math.Max(this.AudioMixer.VuLookup["master"].Item1, this.AudioMixer.VuLookup["master"].Item2);
                }
            } catch { }
            return level;
        }

        /// <summary>
        /// Item1 of the master entry, which tc_vu1 uses as its right bar; same -59.8 fallback.
        /// </summary>
        private double GetRVULevel()
        {
            double level = -59.8;
            try
            {
                if (this.AudioMixer != null && this.AudioMixer.VuLookup.ContainsKey("master"))
                {
                    level = this.AudioMixer.VuLookup["master"].Item1;
                }
            }
            catch { }

            return level;
        }

        /// <summary>
        /// Item2 of the master entry, which tc_vu1 uses as its left bar; same -59.8 fallback.
        /// </summary>
        private double GetLVULevel()
        {
            double level = -59.8;
            try
            {
                if (this.AudioMixer != null && this.AudioMixer.VuLookup.ContainsKey("master"))
                {
                    level = this.AudioMixer.VuLookup["master"].Item2;
                }
            }
            catch { }

            return level;
        }


        /// <summary>
        /// Sends logo_color, scaled by white_bias, to two ranges of 18 entries, starting at 36 and
        /// at 90. Each message is "90", then the start and the count as two hex digits each, then
        /// six hex digits per entry; for the first range the header is "90" + "24" + "12". Nothing
        /// is sent unless the display has already been found.
        /// </summary>
        private void LightLogos()
        {
            if (_display_found == 1)
            {
                int rgb_dest = 0;
                rgb_dest = (int)(logo_color[0] * white_bias[0]) << 16;
                rgb_dest += (int)(logo_color[1] * white_bias[1]) << 8;
                rgb_dest += (int)(logo_color[2] * white_bias[2]);

                //logo 1
                msg_out = string.Format("90{0:X02}{1:X02}", LOGO_POS1, LOGO_SIZE1);

                for (int i = 0; i < LOGO_SIZE1; i++)
                {
                    msg_out += string.Format("{0:X06}", rgb_dest);
                }

                //send to display
                try
                {
                    // Shared send step: wait up to 50 ms for the handshake reader to report ">",
                    // clear the flag, then write. On timeout the message is still sent after
                    // logging, so an unresponsive display slows each send by 50 ms but does not
                    // stop drawing.
                    if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("LightLogos: _display_ready timeout!", "LED");
                    _display_ready = 0;
                    if (_serialPort.IsOpen)
                        _serialPort.WriteLine(msg_out);
                }
                catch { }


                //logo 2
                msg_out = string.Format("90{0:X02}{1:X02}", LOGO_POS2, LOGO_SIZE2);

                for (int i = 0; i < LOGO_SIZE2; i++)
                {
                    msg_out += string.Format("{0:X06}", rgb_dest);
                }

                //send to display
                try
                {
                    if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("LightLogos: _display_ready timeout!", "LED");
                    _display_ready = 0;
                    if (_serialPort.IsOpen)
                        _serialPort.WriteLine(msg_out);
                }
                catch { }
            }

        }
        /// <summary>
        /// Sends side1 and side2 as two 36-entry messages, with the ready handshake before each.
        /// Entries are taken from start_offset plus position, wrapping at 36, so array index and
        /// display position differ: with offset 17 and position 0, the first entry sent for side 1
        /// is side1[17].
        /// </summary>
        private void WriteToDisplay()
        {
            if (_display_found == 1)
            {
                //side 1

                var tick1 = sw.ElapsedMilliseconds;

                // Header "9000" + "24": start 0, count 36.
                string msg_out = string.Format("9000{0:X02}", LOGO_POS1);
                for (int i = 0; i <= POS_MAX; i++)
                {
                    // Each tick that advances position by one shifts every sent entry to the next
                    // array value, which is how the colour cycle moves.
                    int idx = (start_offset1 + position + i) % (POS_MAX + 1);
                    msg_out += string.Format("{0:X06}", side1[idx]);
                }
                //send to display
                try
                {

                    if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("WriteDisplay: _display_ready timeout!", "LED");
                    _display_ready = 0;
                    if (_serialPort.IsOpen)
                        _serialPort.WriteLine(msg_out);
                }
                catch { }


                //side 2
                msg_out = string.Format("90{0:X02}{1:X02}", (36 + 18), LOGO_POS1);
                // Side 2 starts at 54 ("36" in hex) with count 36. With reverse_side2 the index
                // subtracts position: offset 17, position 0 and i 0 give (35 + 17) % 36 = 16.
                for (int i = 0; i <= POS_MAX; i++)
                {
                    int idx = (start_offset2 + position + i) % (POS_MAX + 1);
                    if (reverse_side2)
                        idx = (POS_MAX + start_offset2 - position + i) % (POS_MAX + 1);

                    msg_out += string.Format("{0:X06}", side2[idx]);
                }
                //send to display
                try
                {
                    if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("WriteDisplay: _display_ready timeout!", "LED");
                    _display_ready = 0;
                    if (_serialPort.IsOpen)
                        _serialPort.WriteLine(msg_out);
                }
                catch { }

                var tick2 = sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Writes black to both 36-entry sides and, with clearLogo, to both logo ranges, sending
        /// side 1, logo 1, side 2 and then logo 2. It uses the same header layout and handshake as
        /// WriteToDisplay, and nothing is sent unless the display has been found.
        /// </summary>
        private void ClearDisplay(bool clearLogo=false)
        {

            if (_display_found == 1)
            {
                //side 1
                string msg_out = string.Format("9000{0:X02}", LOGO_POS1);
                for (int i = 0; i <= POS_MAX; i++)
                {
                    msg_out += string.Format("000000");
                }
                //send to display
                try
                {
                    if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Clear: _display_ready timeout!", "LED");
                    _display_ready = 0;
                    if (_serialPort.IsOpen)
                        _serialPort.WriteLine(msg_out);
                }
                catch { }
                if (clearLogo)
                {
                    msg_out = string.Format("90{0:X02}{1:X02}", LOGO_POS1, LOGO_SIZE1);

                    for (int i = 0; i < LOGO_SIZE1; i++)
                    {
                        msg_out += string.Format("000000");
                    }
                    try
                    {
                        if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Clear: _display_ready timeout!", "LED");
                        _display_ready = 0;
                        if (_serialPort.IsOpen)
                            _serialPort.WriteLine(msg_out);
                    }
                    catch { }
                }



                //side 2
                msg_out = string.Format("90{0:X02}{1:X02}", (36 + 18), LOGO_POS1);
                for (int i = 0; i <= POS_MAX; i++)
                {
                    msg_out += string.Format("000000");
                }
                try
                {
                    if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Clear: _display_ready timeout!", "LED");
                    _display_ready = 0;
                    if (_serialPort.IsOpen)
                        _serialPort.WriteLine(msg_out);
                }
                catch { }

                if (clearLogo)
                {
                    msg_out = string.Format("90{0:X02}{1:X02}", LOGO_POS2, LOGO_SIZE2);

                    for (int i = 0; i < LOGO_SIZE2; i++)
                    {
                        msg_out += string.Format("000000");
                    }
                    try
                    {
                        if (!SpinWait.SpinUntil(() => { return _display_ready == 1; }, DISPLAY_READY_TIMEOUT))
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Clear: _display_ready timeout!", "LED");
                        _display_ready = 0;
                        if (_serialPort.IsOpen)
                            _serialPort.WriteLine(msg_out);
                    }
                    catch { }
                }



            }
        }

        /// <summary>
        /// Re-arms the one-shot timer so frames start about tick_time - 10 ms apart: the delay is
        /// tick_time - 10 minus the callback's own duration, with a 10 ms floor. Example at 66 ms:
        /// a 20 ms frame gives 36 ms and a 60 ms frame gives 10 ms. Nothing is scheduled while the
        /// timer is null or _suspend_timer is set, which is how the change handlers stop the loop.
        /// </summary>
        private void reset_timer(long elapsed)
        {
            //next call is previous call + (tick_time - time_elapsed) 
            try
            {
                if (this.tick_timer != null && !this._suspend_timer)
                    this.tick_timer.Change(
                        (elapsed > tick_time - 10) ? 10 : (tick_time - 10) - elapsed, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
                //suppress major errors
            }
        }

        /// <summary>
        /// Renders ColorCycle1: sends the precomputed gradient at the current rotation, then
        /// advances position one step and wraps after 35. A full turn takes 36 ticks, about 3.2 s
        /// at the 100 ms setting.
        /// </summary>
        private void tc_color_cycle4(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;

            if (_display_found == 1 && this.SystemLoaded)
            {
                this.WriteToDisplay();

                //move the color cycle position
                position++;
                if (position > POS_MAX)
                    position = 0;
            }

            // The duration is handed to reset_timer even when nothing was drawn, so the timer
            // keeps ticking until the display and SystemLoaded are both ready.
            var tick2 = sw.ElapsedMilliseconds - tick1;

            reset_timer(tick2);
        }
        /// <summary>
        /// Renders ColorCycle2: both sides are filled with color1, then up to eight Wave objects,
        /// added one per tick, each lay a swell of color2 over them. Waves in the first half of the
        /// list draw on side1 and the rest on side2. A wave whose intensity has fallen to 0 is
        /// replaced in place.
        /// </summary>
        private void tc_color_cycle_wave(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;

            if (_display_found == 1 && this.SystemLoaded)
            {
                for (int i = 0; i <= POS_MAX; i++)
                {
                    side1[i] = color1[0] << 16; // R
                    side1[i] += color1[1] << 8; // G
                    side1[i] += color1[2];      // B

                }
                //the second side is a duplicate of the first side
                side2 = (int[])side1.Clone();


                //update the waves

                if (waves.Count < 8)
                {
                    // One new wave per tick until there are eight, which gives four per side once
                    // the list is full.
                    waves.Add(new Wave(RND));
                }

                // While the list is growing, an odd count sends the extra wave to side2: three
                // waves give one for side1 and two for side2.
                for (int i = 0; i < waves.Count / 2; i++)
                {
                    waves[i].Update();

                    int[] NewColor = (int[])color2.Clone();

                    // The swell is (int)(11 * intensity_max) entries long, 2 to 10, and the wave's
                    // current intensity sets how strongly color2 shows at its centre.
                    Swell(NewColor, side1, waves[i].intensity, waves[i].pos, (int)(11 * waves[i].intensity_max));
                    if (waves[i].intensity == 0.0)
                        waves[i] = new Wave(RND);
                }

                for (int i = waves.Count / 2; i < waves.Count; i++)
                {
                    waves[i].Update();

                    int[] NewColor = (int[])color2.Clone();

                    Swell(NewColor, side2, waves[i].intensity, waves[i].pos, (int)(11 * waves[i].intensity_max));
                    if (waves[i].intensity == 0.0)
                        waves[i] = new Wave(RND);
                }


                WriteToDisplay();
            }
            var tick2 = sw.ElapsedMilliseconds - tick1;

            reset_timer(tick2);
        }
        /// <summary>
        /// Renders the Vertical VU option as two bars in side1: entries 0 to 17 follow the right
        /// level, and entries 18 to 35 follow the left level, filled from entry 35 inward. side2 is
        /// a copy, reversed when reverse_side2 is set. Each bar has three base entries lit above
        /// silence, eleven level-driven entries, and four top entries lit only at overload.
        /// </summary>
        private void tc_vu1(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;
            if (_display_found == 1 && this.SystemLoaded)
            {
                double vu_level_R = GetRVULevel();
                double vu_level_L = GetLVULevel();

                ////interpolate the input value to fit the output range
                // voltage range is -60dB -> +20dB, so normalize 0->1 and display on (orignally) 14 steps

                double r_vu_steps = (vu_level_R + 60.00) / 80.00;
                // Levels map linearly from -60..+20 to 0..1: -20 gives 0.5 and +20 gives 1.0.
                double l_vu_steps = (vu_level_L + 60.00) / 80.00;

                //mirrored vu meter, so the arrays are reversed - clear the display and draw the steps increasing to default color @ step - 1, as the last step is red
                Array.Clear(side1, 0, LOGO_POS1);

                // Right bar; lit entries take the vu_side_gradient colour at the same index.
                for (int i = 0; i <= 17; i++)
                {
                    if (i < 3) //steps 1-3 
                    {
                        if (vu_level_R > -59.8)
                            side1[i] = vu_side_gradient[i];

                    }
                    else if (i >= 14) //step 15-18
                    {
                        // The top four entries light only at 19.8 or more, all with the fixed
                        // value 0x00ff0000 instead of a gradient colour.
                        if (vu_level_R >= 19.8)
                            side1[i] = 0x00ff0000;
                    }
                    else
                    {
                        // Entry i lights when i - 2 does not exceed (int)(11 * steps). Example at
                        // -20: steps 0.5 and (int)5.5 = 5, so entries 3 to 7 join base entries 0
                        // to 2.
                        int r_int_vu_steps = (int)(11 * r_vu_steps);
                        if (i - 2 <= r_int_vu_steps)
                        {
                            side1[i] = vu_side_gradient[i];
                        }
                    }
                }

                for (int i = 18; i <= POS_MAX; i++)
                {
                    // idx = 35 - i mirrors the left bar: entry 35 uses gradient index 0 and entry
                    // 18 uses index 17.
                    int idx = 17 - (i - 17) + 1;
                    if (idx < 3) //steps 1-3 for side2
                    {
                        if (vu_level_L > -59.8)
                            side1[i] = vu_side_gradient[idx];
                    }
                    else if (idx >= 14) //step 15-18
                    {
                        if (vu_level_L >= 19.8)
                            side1[i] = 0x00ff0000;
                    }
                    else
                    {
                        int l_int_vu_steps = (int)(11 * l_vu_steps);
                        if (idx - 2 <= l_int_vu_steps)
                        {
                            side1[i] = vu_side_gradient[idx];
                        }

                    }
                }




                //the second side is a md.copy of the first side
                side2 = (int[])side1.Clone();
                // With reverse_side2 the bars on side 2 sit at the opposite ends of its array.
                if (reverse_side2) Array.Reverse(side2);

                WriteToDisplay();
            }
            var tick2 = sw.ElapsedMilliseconds - tick1;

            reset_timer(tick2);
        }
        /// <summary>
        /// Renders the Rotational option: one bar of (int)(36 * steps) entries from entry 0, each
        /// with its own vu_full_gradient colour, plus entry 35 set at overload. Example at -20: 18
        /// entries lit.
        /// </summary>
        private void tc_vu2(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;
            if (_display_found == 1 && this.SystemLoaded)
            {
                double vu_level = GetVULevel();

                ////interpolate the input value to fit the output range
                // voltage range is -60dB -> +20dB, so normalize 0->1 and display on (orignally) 64 steps

                double vu_steps = (vu_level + 60.00) / 80.00;
                int int_vu_steps = (int)(LOGO_POS1 * vu_steps);
                // Levels above +20 would give more than 36 entries; the clamp keeps the fill loop
                // inside the arrays.
                if (int_vu_steps > LOGO_POS1)
                    int_vu_steps = LOGO_POS1;

                //mirrored vu meter, so the arrays are reversed - clear the display and draw the steps
                Array.Clear(side1, 0, LOGO_POS1);

                for (int i = 0; i < int_vu_steps; i++)
                {
                    side1[i] = vu_full_gradient[i];
                }

                if (vu_level >= 19.8)
                    side1[POS_MAX] = 0x00ff0000;

                //the second side is a md.copy of the first side
                side2 = (int[])side1.Clone();
                if (reverse_side2) Array.Reverse(side2);

                WriteToDisplay();
            }
            var tick2 = sw.ElapsedMilliseconds - tick1;

            reset_timer(tick2);
        }

        /// <summary>
        /// Renders the Solid option: every entry gets the one vu_full_gradient colour at index
        /// (int)(steps * 35), so loudness changes the colour of the whole display. At 19.8 or more
        /// all entries use the overload value, and at -59.8 or less the display is blank. Example
        /// at -20: index 17.
        /// </summary>
        private void tc_vu3(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;
            if (_display_found == 1 && this.SystemLoaded)
            {
                double vu_level = GetVULevel();
                int int_vu_steps = (int)((vu_level + 60.00) / 80.00 * 35);
                if (int_vu_steps > POS_MAX)
                    int_vu_steps = POS_MAX;

                // Any level above -59.8 gives a non-negative index, so this check also keeps the
                // lookup in range from below.
                if (vu_level > -59.8)
                {
                    for (int i = 0; i <= POS_MAX; i++)
                    {
                        side1[i] = vu_full_gradient[int_vu_steps];

                        if (vu_level >= 19.8)
                            side1[i] = 0x00ff0000;
                    }
                }
                else
                    Array.Clear(side1, 0, side1.Length);

                //the second side is a md.copy of the first side
                side2 = (int[])side1.Clone();
                WriteToDisplay();
            }
            var tick2 = sw.ElapsedMilliseconds - tick1;

            reset_timer(tick2);
        }

        /// <summary>
        /// Renders the last VU option as a single colour: vu_full_gradient[0], scaled channel by
        /// channel by the normalized level, so brightness follows loudness; at -20 each channel is
        /// halved. Overload and silence are handled as in tc_vu3, and the overload check also
        /// covers every level above +20, where the factor would pass 1.
        /// </summary>
        private void tc_vu4(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;
            if (_display_found == 1 && this.SystemLoaded)
            {
                double vu_level = GetVULevel();
                double vu_steps = ((vu_level + 60.00) / 80.00);

                if (vu_level > -59.8)
                {
                    for (int i = 0; i <= POS_MAX; i++)
                    {
                        int[] rgb_src_arr = { (vu_full_gradient[0] & 0x00ff0000) >> 16, (vu_full_gradient[0] & 0x0000ff00) >> 8, vu_full_gradient[0] & 0x000000ff };
                        side1[i] = (int)((float)rgb_src_arr[0] * vu_steps) << 16;
                        side1[i] += (int)((float)rgb_src_arr[1] * vu_steps) << 8;
                        side1[i] += (int)((float)rgb_src_arr[2] * vu_steps);

                        if (vu_level >= 19.8)
                            side1[i] = 0x00ff0000;
                    }
                }
                else
                    Array.Clear(side1, 0, side1.Length);

                //the second side is a md.copy of the first side
                side2 = (int[])side1.Clone();
                WriteToDisplay();
            }
            var tick2 = sw.ElapsedMilliseconds - tick1;

            reset_timer(tick2);
        }

        /// <summary>
        /// Renders the chosen input's tally: state 1 fills with tally_prog_color, 2 with
        /// tally_prev_color, 3 alternates the two in pairs of entries, and 0 is dark. Nothing is
        /// drawn while tally_input, which starts at -1, is not a key of inputDict.
        /// </summary>
        private void tc_tally1(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;

            if (_display_found == 1 && this.inputDict != null && this.inputDict.ContainsKey(tally_input) && this.SystemLoaded)
            {
                bool blink = true;
                int prev_color = 0;
                int prog_color = 0;

                prev_color += tally_prev_color[0] << 16;
                prev_color += tally_prev_color[1] << 8;
                prev_color += tally_prev_color[2];

                prog_color += tally_prog_color[0] << 16;
                prog_color += tally_prog_color[1] << 8;
                prog_color += tally_prog_color[2];


                for (int i = 0; i <= POS_MAX; i++)
                {
                    if ((inputDict[tally_input].TallyState & 3) == 2)
                        side1[i] = prev_color;
                    else if ((inputDict[tally_input].TallyState & 3) == 1)
                        side1[i] = prog_color;
                    else if ((inputDict[tally_input].TallyState & 3) == 3)
                    {
                        // blink starts true and flips on every even entry, which gives prog, prog,
                        // prev, prev and so on along the side; the pattern does not change from
                        // frame to frame.
                        if (i % 2 == 0)
                            blink = !blink;
                        if (blink)
                            side1[i] = prev_color;
                        else
                            side1[i] = prog_color;
                    }
                    else
                        side1[i] = 0;

                }
                //the second side is a md.copy of the first side
                side2 = (int[])side1.Clone();
                if (reverse_side2) Array.Reverse(side2);

                WriteToDisplay();
            }

            var tick2 = sw.ElapsedMilliseconds - tick1;
            reset_timer(tick2);
        }

        /// <summary>
        /// Renders clip progress for the DDR option. It picks a DDR and turns the playhead between
        /// ClipIn and SafeClipOut into a 0 to 1 level. A bar grows from both ends of side1 toward
        /// the middle, up to 18 entries each way, with a partly lit leading entry, and its colour
        /// depends on the time left before SafeClipOut.
        /// </summary>
        private void tc_ddr1(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;

            if (_display_found == 1 && this.SystemLoaded)
            {
                double s = 0;
                double clip_in = 0;
                double end_limit = 0;
                double out_on = 0;

                if (DDRs != null && DDRs.Length > 0)
                {
                    int i = ddr_mode;
                    // The last option (index 2 of three) picks the running, unpaused clip with the
                    // smallest SafeClipOut - CurrentTime; i stays -1, and the bar stays empty,
                    // when no clip is running. Options 0 and 1 use DDRs[0] and DDRs[1] directly,
                    // paused or not.
                    if (ddr_mode == LightingModes[3].optionNames.Count - 1)
                    {
                        //find the nearest clip to completion
                        i = -1;
                        double minmax = double.MaxValue;
                        for (int j = 0; j < DDRs.Length; j++)
                        {
                            if (DDRs[j].Model.PlayingPreset != null && DDRs[j].Model.PlayingPreset.PlayingClip != null && DDRs[j].Model.PlayingPreset.PlayingClip.IsPaused == false) // we're only interested in running clips
                            {
                                out_on = DDRs[j].Model.PlayingPreset.PlayingClip.SafeClipOut - DDRs[j].Model.PlayingPreset.CurrentTime;
                                if (out_on < minmax)
                                {
                                    minmax = out_on;
                                    i = j;
                                }
                            }
                        }
                    }
                    if (i >= 0 && DDRs[i].Model.PlayingPreset != null && DDRs[i].Model.PlayingPreset.PlayingClip != null)
                    {
                        s = DDRs[i].Model.PlayingPreset.CurrentTime;
                        clip_in = DDRs[i].Model.PlayingPreset.PlayingClip.ClipIn;
                        end_limit = DDRs[i].Model.PlayingPreset.PlayingClip.SafeClipOut;
                        out_on = end_limit - s;
                    }
                }


                // With no clip, s and clip_in stay 0, so level is 0 and the bar is empty.
                if (s <= clip_in)
                    level = 0;
                else level = (s - clip_in) / (end_limit - clip_in);

                // Example: ClipIn 0, SafeClipOut 20 and CurrentTime 7 give level 0.35. 18 * 0.35 =
                // 6.3 gives 6 full entries, and rem_pixel = (0.35 - 6/18) / (1/18) = 0.3 dims
                // entry 6 to 30%. The mirrored bar fills 35 down to 30, with entry 29 at 30%.
                int int_level = (int)(18 * level);

                double rem_steps = (1.0 / 18) * int_level;
                double rem_pixel = (level - rem_steps) / (1.0 / 18);


                Array.Clear(side1, 0, LOGO_POS1);
                int rgb = 0;
                int rgb_pixel = 0;

                // More than 10 remaining uses ddr_color1, more than 5 uses ddr_color2, and 5 or
                // less uses a flashing ddr_color3; the units are those of CurrentTime and
                // SafeClipOut.
                if (out_on > 10)
                {
                    rgb = ddr_color1[0] << 16;
                    rgb += ddr_color1[1] << 8;
                    rgb += ddr_color1[2];

                    rgb_pixel = (int)(ddr_color1[0] * rem_pixel) << 16;
                    rgb_pixel += (int)(ddr_color1[1] * rem_pixel) << 8;
                    rgb_pixel += (int)(ddr_color1[2] * rem_pixel);
                }
                else if (out_on > 5)
                {
                    rgb = ddr_color2[0] << 16;
                    rgb += ddr_color2[1] << 8;
                    rgb += ddr_color2[2];

                    rgb_pixel = (int)(ddr_color2[0] * rem_pixel) << 16;
                    rgb_pixel += (int)(ddr_color2[1] * rem_pixel) << 8;
                    rgb_pixel += (int)(ddr_color2[2] * rem_pixel);
                }
                else //flash
                {
                    // flash_count runs from 7 down to 0 and then flips the phase, so each lit or
                    // dark phase lasts eight ticks, roughly half a second at the 66 ms setting.
                    if (flash_count-- == 0)
                    {
                        flash_state = !flash_state;
                        flash_count = 7;
                    }
                    if (flash_state)
                    {
                        rgb = ddr_color3[0] << 16;
                        rgb += ddr_color3[1] << 8;
                        rgb += ddr_color3[2];

                        rgb_pixel = (int)(ddr_color3[0] * rem_pixel) << 16;
                        rgb_pixel += (int)(ddr_color3[1] * rem_pixel) << 8;
                        rgb_pixel += (int)(ddr_color3[2] * rem_pixel);
                    }
                    else
                    {
                        // In the dark phase rgb_pixel keeps its initial 0, so the partial entries
                        // go dark as well.
                        rgb = 0;
                    }
                }

                for (int i = 0; i < int_level; i++)
                {
                    side1[i] = rgb;
                }

                side1[int_level] = rgb_pixel;

                for (int i = POS_MAX; i > POS_MAX - int_level; i--)
                {
                    side1[i] = rgb;
                }

                side1[POS_MAX - int_level] = rgb_pixel;



                //the second side is a md.copy of the first side
                side2 = (int[])side1.Clone();
                if (reverse_side2) Array.Reverse(side2);

                WriteToDisplay();
            }
            var tick2 = sw.ElapsedMilliseconds - tick1;
            reset_timer(tick2);
        }

        /// <summary>
        /// Renders SwitcherOperations: fills both sides with the colour chosen by SwitcherChange,
        /// multiplied by sw_flash_fade, then lowers the fade by 0.25 per tick down to 0. A flash
        /// therefore lasts five frames: 1, 0.75, 0.5, 0.25 and a black 0.
        /// </summary>
        private void tc_switcher_ops(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;

            if (_display_found == 1 && this.SystemLoaded)
            {
                int rgb = 0;

                // A new flash, with the fade set to exactly 1.0 by SwitcherChange, clears the idle
                // flag.
                if (this.sw_flash_fade == 1)
                    Interlocked.Exchange(ref this.sw_flash_idle, 0);

                if (this.sw_flash_idle != 1)
                {
                    row_color r = this.sw_flash_color;
                    switch (r)
                    {
                        case row_color.Main:
                            rgb += (int)(tally_prog_color[0] * this.sw_flash_fade) << 16;
                            rgb += (int)(tally_prog_color[1] * this.sw_flash_fade) << 8;
                            rgb += (int)(tally_prog_color[2] * this.sw_flash_fade);
                            break;
                        case row_color.Prev:
                            rgb += (int)(tally_prev_color[0] * this.sw_flash_fade) << 16;
                            rgb += (int)(tally_prev_color[1] * this.sw_flash_fade) << 8;
                            rgb += (int)(tally_prev_color[2] * this.sw_flash_fade);

                            break;
                        case row_color.ME_rowA:
                            rgb += (int)(tally_meA_color[0] * this.sw_flash_fade) << 16;
                            rgb += (int)(tally_meA_color[1] * this.sw_flash_fade) << 8;
                            rgb += (int)(tally_meA_color[2] * this.sw_flash_fade);
                            break;
                        case row_color.ME_rowB:
                            rgb += (int)(tally_meB_color[0] * this.sw_flash_fade) << 16;
                            rgb += (int)(tally_meB_color[1] * this.sw_flash_fade) << 8;
                            rgb += (int)(tally_meB_color[2] * this.sw_flash_fade);
                            break;
                    }


                    for (int i = 0; i <= POS_MAX; i++)
                    {
                        side1[i] = rgb;
                    }
                    //the second side is a duplicate of the first side
                    side2 = (int[])side1.Clone();
                    WriteToDisplay();

                    // In this mode the idle flag only ever receives 0, so a black frame is written
                    // on every tick between flashes.
                    if (this.sw_flash_fade == 0)
                        Interlocked.Exchange(ref this.sw_flash_idle, 0);

                    // The subtraction happens in the second argument, the exchange stores the
                    // lowered value, and the clamp below keeps it from going negative.
                    Interlocked.Exchange(ref this.sw_flash_fade, sw_flash_fade -= sw_fade_rate);
                    
                    if (this.sw_flash_fade< 0.0)
                        Interlocked.Exchange(ref this.sw_flash_fade, 0.0);
                }
            }

            var tick2 = sw.ElapsedMilliseconds - tick1;
            reset_timer(tick2);
        }

        /// <summary>
        /// Renders UserClicks: color1 scaled by clk_flash_fade fills both sides, then the fade
        /// drops by 0.25. After the black frame at 0, the idle flag stops further writes until
        /// UserClick sets the fade back to 1, which clears the flag on the next tick.
        /// </summary>
        private void tc_clicks(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;

            if (_display_found == 1 && this.SystemLoaded)
            {
                int rgb = 0;
                // The colour is computed before the idle check from the fade as it stood at the
                // start of this tick.
                rgb += (int)(color1[0] * this.clk_flash_fade) << 16;
                rgb += (int)(color1[1] * this.clk_flash_fade) << 8;
                rgb += (int)(color1[2] * this.clk_flash_fade);

                if (this.clk_flash_fade == 1)
                    Interlocked.Exchange(ref this.clk_flash_idle, 0);

                if (this.clk_flash_idle != 1)
                {
                    for (int i = 0; i <= POS_MAX; i++)
                    {
                        side1[i] = rgb;
                    }
                    //the second side is a duplicate of the first side
                    side2 = (int[])side1.Clone();

                    WriteToDisplay();

                    if (this.clk_flash_fade == 0)
                        Interlocked.Exchange(ref this.clk_flash_idle, 1);

                    Interlocked.Exchange(ref this.clk_flash_fade, clk_flash_fade -= clk_fade_rate);
                    
                    if (this.clk_flash_fade < 0.0)
                        Interlocked.Exchange(ref this.clk_flash_fade, 0.0);
                }

            }

            var tick2 = sw.ElapsedMilliseconds - tick1;
            reset_timer(tick2);
        }

        /// <summary>
        /// Renders UserMouse: the colour is blended from color1 toward color2 by ms_speed, then
        /// scaled by ms_flash_fade, which MouseMove sets to 1 and each tick lowers by 0.2. Once a
        /// black frame has been drawn at fade 0, the mode stays idle until the mouse moves again.
        /// </summary>
        private void tc_mouse(object o)
        {
            var tick1 = sw.ElapsedMilliseconds;

            if (_display_found == 1 && this.SystemLoaded)
            {
                int rgb = 0;
                // Example: color1 red 0, color2 red 200 and speed 0.8 give 0 + (int)(200 * 0.8) =
                // 160; at fade 0.6 the red channel sent is (int)(160 * 0.6) = 96.
                rgb += (int)((color1[0] + (int)((color2[0] - color1[0]) * this.ms_speed)) * this.ms_flash_fade) << 16;
                rgb += (int)((color1[1] + (int)((color2[1] - color1[1]) * this.ms_speed)) * this.ms_flash_fade) << 8;
                rgb += (int)((color1[2] + (int)((color2[2] - color1[2]) * this.ms_speed)) * this.ms_flash_fade);

                if (this.ms_flash_fade == 1)
                    Interlocked.Exchange(ref this.ms_flash_idle, 0);

                if (this.ms_flash_idle != 1)
                {
                    for (int i = 0; i <= POS_MAX; i++)
                    {
                        side1[i] = rgb;
                    }
                    //the second side is a duplicate of the first side
                    side2 = (int[])side1.Clone();

                    WriteToDisplay();

                    // Because 0.2 is not exact in binary, repeated subtraction may leave a tiny
                    // positive remainder instead of exactly 0; the clamp below then sets 0 one
                    // tick later, and idle follows on the tick after that.
                    if (this.ms_flash_fade == 0)
                        Interlocked.Exchange(ref this.ms_flash_idle, 1);

                    Interlocked.Exchange(ref this.ms_flash_fade, ms_flash_fade -= ms_fade_rate);
                    
                    if (this.ms_flash_fade < 0.0)
                        Interlocked.Exchange(ref this.ms_flash_fade, 0.0);
                }
            }

            var tick2 = sw.ElapsedMilliseconds - tick1;
            reset_timer(tick2);
        }

        /// <summary>
        /// Stops the timer the same way as Shutdown and closes the port, but does not blank the
        /// display or set the reader threads' exit flags. Those readers leave their loops once they
        /// see the port is no longer open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    // Dispose of managed resources
                    if (this.tick_timer != null)
                    {
                        this._suspend_timer = true;
                        Thread.Sleep(500); // lets the timer expire
                        this.tick_timer.Dispose();
                    }

                    try
                    {
                        if (this._serialPort.IsOpen)
                            this._serialPort.Close();

                        this._serialPort.Dispose();
                    }
                    catch { }
                }



                // Mark as disposed
                this._Disposed = true;
            }
        }

        public void Dispose()
        {
            // Call the protected virtual method to do the work
            this.Dispose(true);
            // Take this object off of the finalization queue
            GC.SuppressFinalize(this);
        }


        const int PORTREAD_TIMEOUT = 1000;
        const int SERIAL_READ_TIMEOUT = 500;
        const int SERIAL_WRITE_TIMEOUT = 500;
        /// <summary>
        /// Serves both as the longest wait for the ready handshake before each send and as the poll
        /// interval during discovery.
        /// </summary>
        const int DISPLAY_READY_TIMEOUT = 50;
        /// <summary>
        /// Index of the last entry on each 36-entry side; loops run to &lt;= POS_MAX, and ring
        /// wraps use POS_MAX + 1.
        /// </summary>
        const int POS_MAX = 35;

        /// <summary>
        /// Each logo range holds 18 entries.
        /// </summary>
        const int LOGO_SIZE1 = (36 / 2);
        const int LOGO_SIZE2 = (36 / 2);
        /// <summary>
        /// Also serves as the side length: it is the count in side headers, the length cleared by
        /// Array.Clear, and the bound of a Wave's random start.
        /// </summary>
        const int LOGO_POS1 = 36;
        /// <summary>
        /// Start of the second logo range, just after side 2, which covers 54 to 89.
        /// </summary>
        const int LOGO_POS2 = 90;

        /// <summary>
        /// A single port object, reused for every candidate during discovery and then for all
        /// traffic with the display.
        /// </summary>
        private System.IO.Ports.SerialPort _serialPort = null;
        private bool _Disposed = false;
        /// <summary>
        /// Started in the constructor; each callback measures its own duration with it for
        /// reset_timer.
        /// </summary>
        private Stopwatch sw;
        
        /// <summary>
        /// Shared source for new Wave objects.
        /// </summary>
        private Random RND = new Random();
        /// <summary>
        /// Active waves for ColorCycle2; the list grows to eight, after which waves are replaced
        /// one at a time.
        /// </summary>
        private List<Wave> waves = new List<Wave>();


        
        /// <summary>
        /// The dialog model whose SelectedMode the change handlers and Serialize read; replaced
        /// each time the configuration window opens.
        /// </summary>
        private LightingConfigDialogModel ltConfDialog;
        

        /// <summary>
        /// Column index to input name and tally bits, built once in the constructor, so columns
        /// added later have no entry.
        /// </summary>
        private Dictionary<int, LEDControl.TallyItem> inputDict;
        /// <summary>
        /// One-shot timer re-armed by reset_timer after each frame; replaced on every mode change
        /// and on a VU option change.
        /// </summary>
        private System.Threading.Timer tick_timer;
        /// <summary>
        /// Rotation offset added to every side index in WriteToDisplay; only tc_color_cycle4
        /// advances it.
        /// </summary>
        private int position;
        double sw_flash_fade; // value between 0 and 1.0 to indicate off / on "brightness"
        const double sw_fade_rate = 0.25;
        /// <summary>
        /// The click and mouse renderers set their idle flags to 1 after a black frame to stop
        /// writing; this switcher flag only ever receives 0.
        /// </summary>
        int sw_flash_idle = 0;
        row_color sw_flash_color;
        double clk_flash_fade;
        const double clk_fade_rate = 0.25;
        int clk_flash_idle = 0;
        double ms_flash_fade;
        const double ms_fade_rate = 0.2;
        int ms_flash_idle = 0;
        double ms_speed = 0.0;  // a value between 0 and 1 to indicate slowest to fastest movement speed.

        /// <summary>
        /// Last point MouseMove accepted; (-1, -1) means none yet.
        /// </summary>
        Point last_mmove;
        /// <summary>
        /// Clip progress from 0 to 1, computed on each tc_ddr1 tick.
        /// </summary>
        double level;
        /// <summary>
        /// 0 and 1 index DDRs, and 2 picks the clip nearest completion; set from the DDR option.
        /// </summary>
        int ddr_mode;
        Thread readThread;
        Thread readHandshakeThread;
        Thread discoveryThread;
        int _exit_readthread = 0;   // loop control
        volatile int _exit_handshake = 0; // loop control
        int _display_found = 0; // display ok
        /// <summary>
        /// Set before a timer is stopped or paused so reset_timer does not re-arm it; cleared when
        /// a timer is started or resumed.
        /// </summary>
        bool _suspend_timer = false;
        /// <summary>
        /// Stays -1 until a Tally option is chosen; tc_tally1 draws only while it is a key of
        /// inputDict.
        /// </summary>
        int tally_input = -1;
        /// <summary>
        /// Period in ms of the active mode, copied from modeTime when its timer starts; it is 33
        /// only until then.
        /// </summary>
        int tick_time = 33;
        /// <summary>
        /// Starts at 1, so the first send after discovery does not wait for a handshake.
        /// </summary>
        int _display_ready = 1; // display ready for next update
        string _display_Vers = string.Empty; // version information
        volatile string _display_ID = string.Empty; // id information
        /// <summary>
        /// ReadID accepts only lines that equal one of these IDs exactly.
        /// </summary>
        string[] DeviceIDs = { "~080" };
        /// <summary>
        /// Where in side1 and side2 the first sent entry is read from; DiscoverLEDDisplay sets both
        /// again for the listed ID.
        /// </summary>
        int start_offset1 = 1 * 17;
        int start_offset2 = 1 * 17;
        bool reverse_side2 = true; // reversed direction for side 2

        /// <summary>
        /// Used only by LightLogos; WriteToDisplay and ClearDisplay build a local string with the
        /// same name.
        /// </summary>
        string msg_out;

        /// <summary>
        /// Frame buffers of packed 0xRRGGBB values, one per entry of a side, in the array order
        /// that WriteToDisplay rotates.
        /// </summary>
        int[] side1 = new int[36];
        int[] side2 = new int[36];

        /// <summary>
        /// 19 colours; tc_vu1 reads indexes 0 to 13, since entries from 14 upward use the overload
        /// value.
        /// </summary>
        int[] vu_side_gradient = new int[] { 0x00298A, 0x0E3993, 0x1C499D, 0x2B59A7, 0x3969B0, 0x4879BA, 0x5689C4, 0x6499CD, 0x73A9D7, 0x81B9E1, 0xF0FD50, 0xE0E748, 0xD0D03F, 0xBFB936, 0xAFA22D, 0x9F8B24, 0x8E741B, 0x7E5D12, 0x6E4609 }; // side
        /// <summary>
        /// 36 colours: tc_vu2 reads them by position, tc_vu3 at the level index, and tc_vu4 only at
        /// index 0.
        /// </summary>
        int[] vu_full_gradient = new int[36] { 0x00298A, 0x052F8D, 0x0B3591, 0x103B95, 0x164198, 0x1B479C, 0x214DA0, 0x2654A4, 0x2C5AA7, 0x3160AB, 0x3766AF, 0x3C6CB3, 0x4272B6, 0x4879BA, 0x4D7FBE, 0x5385C1, 0x588BC5, 0x5E91C9, 0x6397CD, 0x699DD0, 0x6EA4D4, 0x74AAD8, 0x79B0DC, 0x7FB6DF, 0x84BCE3, 0x8AC2E7, 0xF0FD50, 0xE2E948, 0xD3D440, 0xC4C038, 0xB6AB30, 0xA79628, 0x988220, 0x8A6D18, 0x7B5910, 0x6C4408 }; //full vu
        /// <summary>
        /// Working colours held as separate 0 to 255 channels; user choices from OnOptionChanged
        /// arrive here already scaled by white_bias. Each mode reads its own subset, so a colour
        /// set in one mode stays in place when another mode starts.
        /// </summary>
        int[] color1 = { 0x000000, 0x0, 0x40 };
        int[] color2 = { 0x000000, 0x0, 0xff };
        int[] color3 = { 0x000000, 0x0, 0x40 };
        int[] color4 = { 0x000000, 0x0, 0x84 };
        /// <summary>
        /// Raw white-balance channels from led_cfg.xml; white_bias holds them divided by 255, so
        /// the defaults leave colours unscaled.
        /// </summary>
        int[] white_balance = { 0xff, 0xff, 0xff };
        double[] white_bias = { 1.0, 1.0, 1.0 };
        /// <summary>
        /// These fixed tally colours are also the Main and Prev flash colours in tc_switcher_ops.
        /// </summary>
        int[] tally_prev_color = { 0x19, 0x87, 0x00 }; //preview color
        int[] tally_prog_color = { 0x87, 0x19, 0x00 }; //program color
        int[] tally_meA_color = { 0x0, 0x80, 0x80 }; //vss1 color
        int[] tally_meB_color = { 0x60, 0x60, 0x00 }; //vss2 color
        /// <summary>
        /// Progress bar colours for more than 10 remaining, more than 5, and the flashing final
        /// stretch.
        /// </summary>
        int[] ddr_color1 = { 0x2f, 0x60, 0x89 };
        int[] ddr_color2 = { 0x81, 0x59, 0x7 };
        int[] ddr_color3 = { 0x64, 0xa, 0xa };
        /// <summary>
        /// Scaled by white_bias when LightLogos sends it.
        /// </summary>
        int[] logo_color = { 0xff, 0xff, 0xff };

        /// <summary>
        /// Tick counter for the DDR flash; each phase lasts eight ticks.
        /// </summary>
        int flash_count = 7;
        bool flash_state = true;
    }
}
