using System;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Config;

namespace Components.UI.FileBrowsers.FileBrowserHelper
{
    public partial class XDFileBrowserController
    {
        /// <summary>
        /// The kinds of file that NotificationSystem.FileBrowser lets the user choose.
        /// </summary>
        public enum FileTypes
        {
            /// <summary>
            /// Files from the import folders.
            /// </summary>
            imports
        }

        /// <summary>
        /// The browser folders of a kind of file.
        /// </summary>
        internal static DirectoryProperties.ShortcutType ShortcutTypeOf(FileTypes fileTypes)
        {
            switch (fileTypes)
            {
                case FileTypes.imports:
                    return DirectoryProperties.ShortcutType.Import;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileTypes));
            }
        }
    }

    /// <summary>
    /// The file browser as the notification system opens it for controls that have no browser of
    /// their own (the live panel's colour picker).
    /// </summary>
    public static class NotificationSystemFileBrowser
    {
        /// <summary>
        /// Opens the file browser over the application's main window on the folders of the kind of
        /// file, for one file or several; the browser reports the choice to finished. The title
        /// names the request; the browser shows the folders' own names.
        /// </summary>
        public static void FileBrowser(this NotificationSystem notificationSystem, string title, XDFileBrowserController.FileTypes fileTypes, bool singleSelection,
            EventHandler<XDFileBrowserController.FileBrowserChangedEventArgs> finished)
        {
            FrameworkElement owner = Application.Current?.MainWindow;
            if (owner == null)
            {
                return;
            }
            DirectoryProperties.ShortcutType type = XDFileBrowserController.ShortcutTypeOf(fileTypes);
            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += finished;
            controller.OpenFileBrowser(owner, singleSelection ? SelectionMode.Single : SelectionMode.Multiple, type, type);
        }
    }
}
