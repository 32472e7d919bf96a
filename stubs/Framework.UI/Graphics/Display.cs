// Stand-in for Framework.UI.Graphics' display: the product's display layer is not here.
namespace Framework.UI.Graphics
{
    /// <summary>
    /// One display; the stand-in knows only the primary screen.
    /// </summary>
    public class Display
    {
        /// <summary>
        /// The primary screen's mode, in WPF units, at the origin.
        /// </summary>
        public DisplayMode CurrentDisplayMode
        {
            get { return new DisplayMode(0, 0, (int)System.Windows.SystemParameters.PrimaryScreenWidth, (int)System.Windows.SystemParameters.PrimaryScreenHeight); }
        }
    }
}
