using System;
using System.Windows.Media;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Event arguments for the scope data changed event
    /// </summary>
    public class ScopeDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// True when monochrome scope
        /// </summary>
        public bool IsMonochrome { get; set; }
        /// <summary>
        /// Color of the scope
        /// </summary>
        public Color Col { get; set; }

        /// <summary>
        /// Col is kept even when isMonochrome is true; the event carries both values together.
        /// </summary>
        public ScopeDataChangedEventArgs(bool isMonochrome, Color col)
        {
            IsMonochrome = isMonochrome;
            Col = col;
        }
    }
}
