/*
 * Represents one analog control on the surface, such as a knob or the "tbar". UpdateAnalog stores
 * the raw reading and applies an optional sign flip. It scales "tbar" readings by 100 and maps
 * every other reading linearly from the analog range into the output range. Any small magnitude
 * inside the dead zone is then forced to zero, and the integer value is derived from the result.
 * GetShortCutValue and GetShortCutDoubleValue expose those results. OnAnalogChanged raises
 * AnalogChanged with the supplied IFlexCS as sender.
 */
using System;

using Ext = Components.UI.Controls.ControlsHelper;
using Components.UI.Switcher;
using FrameWork.Win32Utilities;

using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow;


using static Modules.UI.Shortcut_Delegates.NxGenCS.ShortcutGenerator;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class Analog : IAnalogHardware, IHardware<int>
    {
        #region Class Const
        public const int DoublePrecision = 2;
        #endregion Class Const
        #region Get and Sets
        public event EventHandler<EventArgs<Analog>> AnalogChanged;

        /// <summary>
        /// These input limits are fixed at construction. The output limits start at 0 in both
        /// constructors, so non-"tbar" values all map to 0 until OutputLowerLimit and
        /// OutputUpperLimit are set.
        /// </summary>
        public readonly double AnalogLowerLimit;
        public readonly double AnalogUpperLimit;
        private double _outputLowerLimit;

        public double OutputLowerLimit
        {
            get { return _outputLowerLimit; }
            set { _outputLowerLimit = value; }
        }
        private double _outputUpperLimit;

        public double OutputUpperLimit
        {
            get { return _outputUpperLimit; }
            set { _outputUpperLimit = value; }
        }

        public StripeRowType StripeRow { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public IFlexCS Owner { get; set; }
        public NxGenCS.HWType HWMode { get; set; }
        public string Group { get; set; }
        public int AnalogValue { get; set; }
        public double AnalogDoubleValue { get; set; }
        public double DeadZoneValue { get; set; }
        public double ActualAnalogValue { get; set; }
        public bool InvertIncomingValue { get; set; }
        #endregion Get and Sets
        #region Constructors

        public Analog((int? StripeRow, int ButtonOrKnobIndex, string ShortcutName,
            string Group, double LowerLimit, double UpperLimit, double DeadZoneValue) anaInfo)
        {
            StripeRow = (StripeRowType)(Enum.ToObject(typeof(StripeRowType), anaInfo.StripeRow));
            Index = anaInfo.ButtonOrKnobIndex;
            Name = anaInfo.ShortcutName;
            Group = anaInfo.Group;
            AnalogLowerLimit = anaInfo.LowerLimit;
            AnalogUpperLimit = anaInfo.UpperLimit;
            // The dead zone is rounded to DoublePrecision decimals, the same precision
            // ConvertRange produces, so the comparison in UpdateAnalog works on like values.
            DeadZoneValue = Math.Round(anaInfo.DeadZoneValue, DoublePrecision);
            HWMode = NxGenCS.HWType.Analog;
        }
        /// <summary>
        /// This constructor sets neither DeadZoneValue nor HWMode, so the dead zone stays 0 and no
        /// value is zeroed. anaBtnName is not stored.
        /// </summary>
        public Analog(string name, string anaBtnName = "", int lowerlimit = 0, int upperlimit = 255)
        {
            AnalogLowerLimit = lowerlimit;
            AnalogUpperLimit = upperlimit;
            Name = name;
        }
        #endregion Constructors

        #region Internal State
        internal void UpdateAnalog(double Value)
        {

            // ActualAnalogValue keeps the raw reading, while every derived value below uses the
            // possibly negated one.
            double invertIt = Value * (InvertIncomingValue ? -1.0 : 1);
            ActualAnalogValue = Value;
            if (Name == "tbar")
            {
                var status = Switcher.bLoadedAllSwitcherPresetSpecial; // whenever we switch users or reload presets let this class know 
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"tbar:{Value}", "FlexCSIncTBar");
                // For example, a tbar reading of 0.5 becomes 50, or -50 when InvertIncomingValue
                // is set.
                AnalogDoubleValue = invertIt * 100.0;
            }
            else
            {
                AnalogDoubleValue = ConvertRange(AnalogLowerLimit, AnalogUpperLimit,
                  OutputLowerLimit, OutputUpperLimit,
                  invertIt);
            }
            // Nonzero values whose magnitude is at most the dead zone become 0. For example, with
            // a dead zone of 1.5, a value of -1.2 becomes 0 and a value of 1.6 stays.
            if ((Math.Abs(AnalogDoubleValue) > 0) && (Math.Abs(AnalogDoubleValue) <= DeadZoneValue))
                AnalogDoubleValue = 0.0;
            // Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            AnalogValue = Convert.ToInt32(AnalogDoubleValue);
        }

        #endregion Internal State
        #region Raise Events
        internal void OnAnalogChanged(IFlexCS iflex, EventArgs<Analog> bpea)
        {
            AnalogChanged?.Invoke(iflex, bpea);
        }
        #endregion Raise Events

        #region Public Methods
        public int GetShortCutValue()
        {
            return AnalogValue;
        }

        public double GetShortCutDoubleValue()
        {
            return AnalogDoubleValue;
        }
        #endregion Public Methods
        #region Class Methods
        /// <summary>
        /// Linear rescale rounded to two decimals with ties to even. For example, mapping 0..255
        /// onto 0..100 turns 64 into 25.1, since 64 × 100 / 255 is about 25.098. Equal original
        /// start and end divide by zero, which for doubles yields infinity or NaN rather than an
        /// exception.
        /// </summary>
        public static double ConvertRange(
            double originalRangeStart, double originalRangeEnd,
            double newDesiredStart, double newDesiredEnd,
            double valueToConvert)
        {
            double scale = (newDesiredEnd - newDesiredStart) / (originalRangeEnd - originalRangeStart);
            return Math.Round((newDesiredStart + ((valueToConvert - originalRangeStart) * scale)), DoublePrecision, MidpointRounding.ToEven);
        }
        #endregion Class Methods
    }
}
