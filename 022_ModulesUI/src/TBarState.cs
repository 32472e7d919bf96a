/*
 * Stores, for one index, a prefix and suffix, a print flag, two boolean flags and three double
 * values that callers read and write. No member here derives one value from another or reacts when
 * one changes, so any link between them is kept by the calling code.
 */
namespace Modules.UI
{
    public class TBarState
    {
        private bool _OutOfSync;
        private bool _Flip;
        private double _LastValueSent;
        private double _UiValue;
        private double _TbarValue;

        public int TheIndex { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public bool EnablePrint { get; set; }

        /// <summary>
        /// OutOfSync and TbarValue are not set here, so they start at the language defaults, false
        /// and 0, while Flip, LastValueSent, UiValue and EnablePrint are set explicitly.
        /// </summary>
        public TBarState(string prefix, string suffix, int index)
        {
            Prefix = prefix;
            Suffix = suffix;
            TheIndex = index;
            Flip = false;
            LastValueSent = 0;
            UiValue= 0;
            EnablePrint = false;
        }


        public bool OutOfSync
        {
            get
            {
                return _OutOfSync;
            }
            set
            {
                // The inequality check only skips rewriting an equal value; the stored result is
                // the same as a plain assignment.
                if (_OutOfSync != value)
                {
                    _OutOfSync = value;
                }
            }
        }

        public bool Flip
        {
            get
            {
                return _Flip;
            }
            set
            {
                if (_Flip != value)
                {
                    _Flip = value;
                }
            }
        }

        public double LastValueSent
        {
            get
            {
                return _LastValueSent;
            }
            set
            {
                // For doubles, != treats NaN as unequal to itself, so assigning NaN always takes
                // the write branch.
                if (_LastValueSent != value)
                {
                    _LastValueSent = value;
                }
            }
        }

        public double UiValue
        {
            get
            {
                return _UiValue;
            }
            set
            {
                if (_UiValue != value)
                {
                    _UiValue = value;
                }
            }
        }

        public double TbarValue
        {
            get
            {
                return _TbarValue;
            }
            set
            {
                if (_TbarValue != value)
                {
                    _TbarValue = value;
                }
            }
        }
    }
}
