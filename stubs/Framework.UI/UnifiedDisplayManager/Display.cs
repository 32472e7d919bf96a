// Stand-in for Framework.UI's unified display: the Windows display layer is not here.
using System.Windows;

namespace Framework.UI.UnifiedDisplayManager
{
    /// <summary>
    /// One display; the stand-in knows only the primary screen's size.
    /// </summary>
    public class Display
    {
        public Rect GetCurrentBoundsIgnoreDiscrepancy
        {
            get { return new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight); }
        }
    }
}
