using System.Windows.Controls;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// The PTZ tab's preset area of the input configuration window (ConfigPanel.xaml), in its
    /// plainest form: no code of the window fills it.
    /// </summary>
    public class PTZPresetsPanel : UserControl
    {
    }
}
