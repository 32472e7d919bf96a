// An iso monitor's entry in the switcher window's property menu holder (022 finds the layout under the mouse through it).
using System.Windows.Controls;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Shows one iso monitor's layout (its content).
    /// </summary>
    public class IsoMonitor : ContentControl
    {
        public IsoMonitorLayout IsoMonitorLayout
        {
            get { return Content as IsoMonitorLayout; }
            set { Content = value; }
        }
    }
}
