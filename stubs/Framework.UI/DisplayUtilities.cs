// Stand-in for Framework.UI's window placement helpers: the product's multi-monitor layout is not here.
using System.Windows;

namespace Framework.UI
{
    public static class DisplayUtilities
    {
        /// <summary>
        /// Shows the window, owned by <paramref name="owner"/> when one is given, centred on the
        /// primary screen.
        /// </summary>
        public static void OpenWindowOnPrimaryMonitor(Window window, Window owner)
        {
            if (window == null)
            {
                return;
            }
            if (owner != null && !ReferenceEquals(owner, window))
            {
                window.Owner = owner;
            }
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show();
        }
    }
}
