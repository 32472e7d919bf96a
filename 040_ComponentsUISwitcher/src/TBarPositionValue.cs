/*
 * Holds one T-bar position value tagged with a T-bar index, an eDSK and the matching
 * eAllSwitcherSources member. It raises PropertyChanged with the new and old value on every
 * assignment to Value.
 */
using System;

namespace Components.UI.Switcher
{
    public class TBarPositionValue
    {
        private int _iTBarIndex;
        private eDSK _eDsk;
        private eAllSwitcherSources _eASS;
        private double _value;
        public int iTBarIndex { get => _iTBarIndex; set => _iTBarIndex = value; }
        public eDSK eDsk { get => _eDsk; set => _eDsk = value; }
        public eAllSwitcherSources eASS { get => _eASS; set => _eASS = value; }
        public double Value
        {
            get => _value;
            set
            {
                var oldValue = _value;
                _value = value;
                // Fires on every set, even when the value is unchanged. For example, setting 0.5
                // after 0.25 sends new 0.5 and old 0.25.
                OnPropertyChanged(_value, oldValue);
            }
        }
        public TBarPositionValue(int iIndex, eDSK EDsk, double value)
        {
            _iTBarIndex = iIndex;
            _eDsk = EDsk;
            // Maps the eDSK member to eAllSwitcherSources by name. Enum.IsDefined is
            // case-sensitive, so only an exact-case match reaches Parse, and any other name yields
            // None.
            if (Enum.IsDefined(typeof(eAllSwitcherSources), _eDsk.ToString()))
            {
                _eASS = (eAllSwitcherSources)Enum.Parse(typeof(eAllSwitcherSources), eDsk.ToString(), true);
            }
            else
            {
                _eASS = eAllSwitcherSources.None;
            }
            // No handler can be attached yet, so this first assignment notifies nobody.
            Value = value;
        }
        public event EventHandler<PositionValueEventArgs> PropertyChanged;
        protected void OnPropertyChanged(double newValue, double oldValue)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PositionValueEventArgs(newValue, oldValue));
            }
        }
    }
}
