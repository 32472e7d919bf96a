/*
 * Event arguments with a single settable flag, EatFirstMouseUp, which stays false unless a handler
 * sets it.
 */
using System;

namespace Components.UI.IsoMonitors
{
    public class RequestIsoConfigArgs : EventArgs
    {
        private bool _EatFirstMouseUp;

        public bool EatFirstMouseUp
        {
            get { return _EatFirstMouseUp; }
            set { _EatFirstMouseUp = value; }
        }
    }
}
