// Replacement for Components.UI.Config's file chooser (Win32OpenFileDialogUtil), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Components.UI.Config
{
    public static class Win32OpenFileDialogUtil
    {
        /// <summary>
        /// True while ShowOpenFileDialog shows its dialog.
        /// </summary>
        public static bool IsGetOpenFileNameAlreadyOpened { get; private set; }

        /// <summary>
        /// Shows Windows' open-file dialog, owned by the window when one is given, in the folder
        /// and with the filter ("Name|*.ext|...") when given. The chosen files go to onFilesSelected;
        /// when the dialog is cancelled, onCancelled runs instead.
        /// </summary>
        public static void ShowOpenFileDialog(string title, string initialDirectory, string filter, bool allowMultiple,
            Action<List<string>> onFilesSelected, Action onCancelled, Window owner = null)
        {
            var dialog = new OpenFileDialog
            {
                Title = title,
                Multiselect = allowMultiple,
                CheckFileExists = true
            };
            if (!string.IsNullOrEmpty(initialDirectory))
            {
                dialog.InitialDirectory = initialDirectory;
            }
            if (!string.IsNullOrEmpty(filter))
            {
                dialog.Filter = filter;
            }
            bool? result;
            IsGetOpenFileNameAlreadyOpened = true;
            try
            {
                result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            }
            finally
            {
                IsGetOpenFileNameAlreadyOpened = false;
            }
            if (result == true)
            {
                onFilesSelected?.Invoke(dialog.FileNames.ToList());
            }
            else
            {
                onCancelled?.Invoke();
            }
        }
    }
}
