/*
 * Event arguments with a single settable flag, IsDontAddToRequested, which is false until a
 * handler sets it.
 */
using System;

namespace Components.UI.IsoMonitors
{
    public class GrabArgs : EventArgs
    {
        private bool _IsDontAddToRequested;

        public bool IsDontAddToRequested
        {
            get { return _IsDontAddToRequested; }
            set { _IsDontAddToRequested = value; }
        }
    }
}
