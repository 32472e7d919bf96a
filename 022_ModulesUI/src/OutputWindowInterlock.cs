// An output window interlocked with the case display (the case display's monitor in TCXDLive).
using Components.UI.IsoMonitors;

namespace Modules.UI
{
    /// <summary>
    /// An output window that follows the case display's monitor: the case display's main monitor
    /// row is handed to it.
    /// </summary>
    public class OutputWindowInterlock
    {
        public IsoMonitorViewModel CaseDISPLAYISO { get; set; }
    }
}
