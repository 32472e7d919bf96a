// One monitor row of an iso monitor layout (022's case display).
namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// The view model of one monitor row of a layout; row type 0 is the layout's main row, which
    /// the case display's output interlocks follow.
    /// </summary>
    public class IsoMonitorViewModel
    {
        public int RowType { get; set; }
    }
}
