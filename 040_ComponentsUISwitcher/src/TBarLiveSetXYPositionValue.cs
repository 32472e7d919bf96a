/*
 * Holds a T-bar's live X and Y position along with its virtual index, T-bar index and eDSK. It
 * raises PropertyChanged with the new pair whenever Change is called.
 */
using System;

namespace Components.UI.Switcher
{
    public class TBarLiveSetXYPositionValue
    {
        private int _iVirtualIndex;
        private int _iTBarIndex;
        private eDSK _eDsk;
        private double _X;
        private double _Y;
        public int iVirtualIndex { get => _iVirtualIndex; set => _iVirtualIndex = value; }
        public int iTBarIndex { get => _iTBarIndex; set => _iTBarIndex = value; }
        public eDSK eDsk { get => _eDsk; set => _eDsk = value; }
        public double X
        {
            get => _X;
            // X and Y can change only through the constructor or Change.
            private set => _X = value;
        }
        public double Y
        {
            get => _Y;
            private set => _Y = value;
        }
        public TBarLiveSetXYPositionValue(int iVI, int iIndex, eDSK EDsk, double x, double y)
        {
            _iVirtualIndex = iVI;
            _iTBarIndex = iIndex;
            _eDsk = EDsk;
            // Construction sets X and Y without raising PropertyChanged.
            X = x;
            Y = y;
        }
        /// <summary>
        /// Doesn't tell you which one changed. Just says one of them did.
        /// </summary>
        public void Change(double x, double y)
        {
            X = x;
            Y = y;
            // Raises the event on every call, even when x and y equal the current values. The args
            // carry only the new pair, so handlers cannot see the previous position.
            OnPropertyChanged(X, Y);
        }
        public event EventHandler<PositionPointValueEventArgs> PropertyChanged;
        protected virtual void OnPropertyChanged(double newX,double newY)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PositionPointValueEventArgs(newX,newY));
            }
        }
    }
}
