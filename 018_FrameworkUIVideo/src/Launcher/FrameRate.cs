/*
 * Holds a frame rate as numerator N and denominator D, defaulting to 30000/1001 (about 29.97). It
 * raises FrameRateChanged after the property notice whenever either part changes.
 */
using System;
using Components.UI.Services.Interfaces.Services.SessionInformation;

namespace Framework.UI.Video.Launcher
{
    public class FrameRate : ViewModel, IFrameRate
    {
        private int _N;
        private int _D;

        public event EventHandler FrameRateChanged;

        public FrameRate(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 30000)]
        public int N
        {
            get { return _N; }
            set
            {
                if (value == _N)
                    return;

                _N = value;
                NotifyPropertyChanged("N");

                // Each part fires separately, so changing both raises the event twice; going from
                // 30000/1001 to 25/1 by setting N first passes through 25/1001 at the first event.
                if (FrameRateChanged != null)
                    FrameRateChanged(this, EventArgs.Empty);
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1001)]
        public int D
        {
            get { return _D; }
            set
            {
                if (value == _D)
                    return;

                _D = value;
                NotifyPropertyChanged("D");

                if (FrameRateChanged != null)
                    FrameRateChanged(this, EventArgs.Empty);
            }
        }
    }
}
