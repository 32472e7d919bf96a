// Stand-in for Components.UI.Config's PerformanceGaugePane: the product's performance gauges are not here.
using System.Windows.Controls;

namespace Components.UI.Config
{
    /// <summary>
    /// The system load gauges; the stand-in shows nothing.
    /// </summary>
    public class PerformanceGaugePane : Control
    {
    }
}
