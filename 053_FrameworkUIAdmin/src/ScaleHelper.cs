using System.Windows;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Sizes for the full-screen admin menus, scaled to the primary screen.
    /// </summary>
    public static class ScaleHelper
    {
        /// <summary>
        /// A font size given for a screen 1080 units high, scaled to the primary screen's height.
        /// </summary>
        public static double GetFs(double fontSize)
        {
            return fontSize * SystemParameters.PrimaryScreenHeight / 1080.0;
        }
    }
}
