// Replacement for Framework.UI's dialog placement (DialogManager), written from its callers.
using System.Windows;
using Microsoft.Win32;

namespace Framework.UI
{
    public static class DialogManager
    {
        /// <summary>
        /// Shows a Windows file dialog owned by the application's main window (so it stays above
        /// the product's windows) and gives its result; without a main window it has no owner.
        /// </summary>
        public static bool? ShowDialogEx<T>(T dialog) where T : CommonDialog
        {
            Window owner = Application.Current?.MainWindow;
            return owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
        }

        /// <summary>
        /// As ShowDialogEx; the product's dialog frame shows the icon, which Windows' file dialog
        /// has no place for.
        /// </summary>
        public static bool? ShowDialogEx<T>(T dialog, System.Uri icon) where T : CommonDialog
        {
            return ShowDialogEx(dialog);
        }
    }
}
