/*
 * Models one rotary control as a bounded numeric value. The constructor unpacks a tuple of row,
 * index, name, group, step size and limits. UpdateRotary records a direction, turns it into a
 * signed Increment of Delta and moves the stored volume by it, pinning the result to Min or Max.
 * GetShortCutValue reads that volume, SetVolume overwrites it directly, and changing IsLocked
 * raises RotaryLockChanged with Owner as sender.
 */
using System;
using System.Drawing.Drawing2D;
using static Modules.UI.Shortcut_Delegates.NxGenCS.ButtonCS;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class Rotary : IHardware<double>
    {
        #region Properties & Fields

        /// <summary>
        /// Radix for parsing Left and Right; Convert.ToInt32 with base 16 accepts the 0x prefix, so
        /// these parse to 255 and 1.
        /// </summary>
        public const int Base = 16;
        public const string Left = "0xFF";
        public const string Right = "0x01";
        public readonly int LeftDirection;
        public readonly int RightDirection;

        private double _volume;
        private bool _isLocked;

        public event EventHandler<EventArgs<Rotary>> RotaryLockChanged;
        public StripeRow.StripeRowType StripeRow { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public IFlexCS Owner { get; set; }
        public HWType HWMode { get; set; }
        public Direction RotaryDirection { get; set; }
        public String Group { get; set; }
        public double Increment { get; set; }
        public double Delta { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }

        public double Volume
        {
            get { return _volume; }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                if (_isLocked != value)
                {
                    _isLocked = value;
                    // Only fires on a real change, so setting the same value twice raises nothing.
                    OnRotaryLockChanged(Owner, new EventArgs<Rotary>(this));
                }
            }
        }

        public ButtonCS RotTglBtn { get; set; }

        public enum Direction
        {
            None = 0,
            Left = 1,
            Right = 2,
            // The names the surface's rotary handler uses.
            NA = None,
            LEFT = Left,
            RIGHT = Right,
        }

        #endregion Properties & Fields

        /// <summary>
        /// Tuple items map in order: nullable row value, index, name, group, Delta, Min, Max.
        /// Volume and Increment start at zero.
        /// </summary>
        public Rotary((int?, int, string, string, double, double, double) rotInfo)
        {
           this.StripeRow = (StripeRow.StripeRowType)Enum.ToObject(typeof(StripeRow.StripeRowType), rotInfo.Item1);
           this.Name =  rotInfo.Item3;
           this.Index = rotInfo.Item2;
           this.Group = rotInfo.Item4;
           this.Delta = rotInfo.Item5;
           this.Min = rotInfo.Item6;
           this.Max = rotInfo.Item7;
           this.HWMode = HWType.Rotary;
           LeftDirection = Convert.ToInt32(Left, Base);
           RightDirection = Convert.ToInt32(Right, Base);
        }
        #region Methods

        /// <summary>
        /// Clears only the direction; the volume and the last Increment keep their values.
        /// </summary>
        public void Reset()
        {
            RotaryDirection = Direction.None;
        }

        internal void UpdateRotary(Direction rotaryDirection)
        {
            RotaryDirection = rotaryDirection;
            if (RotaryDirection == Direction.Left)
            {
                Increment = -Delta;
            }
            else if (RotaryDirection == Direction.Right)
            {
                Increment = Delta;
            }

            if (RotaryDirection == Direction.None)
            {
                Increment = 0;
            }

            // Clamps rather than rejects: with volume 9, Delta 2 and Max 10, a Right step gives
            // 11, so the volume becomes 10.
            if (_volume + Increment > Max)
            {
                _volume = Max;
            }
            else if (_volume + Increment < Min)
            {
                _volume = Min;
            }
            else
            {
                _volume = _volume + Increment;
            }
        }

        public double GetShortCutValue()
        {
            return Volume;
        }

        /// <summary>
        /// Skips the Min/Max clamp, so a value outside the range stays until the next UpdateRotary
        /// pins it back to the limit.
        /// </summary>
        internal void SetVolume(double setVolumeTo)
        {
            _volume = setVolumeTo;
        }

        internal void OnRotaryLockChanged(IFlexCS iflex, EventArgs<Rotary> rea)
        {
            if (RotaryLockChanged != null) RotaryLockChanged(iflex, rea);
        }

        #endregion Methods
    }
}
