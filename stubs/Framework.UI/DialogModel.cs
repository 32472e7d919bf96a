// Replacement for Framework.UI's DialogModel, written from its callers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Framework.UI
{
    /// <summary>
    /// Data of a modal dialog. OpenDialog shows a copy of the model in a window whose content is
    /// drawn by the DataTemplate for the model's type, so a cancelled dialog leaves the caller's
    /// model untouched. The default button confirms, the cancel button closes.
    /// </summary>
    public abstract class DialogModel : ICloneable
    {
        public bool? DialogResult { get; set; }

        public abstract object Clone();

        public static DialogModel OpenDialog(DialogModel model, Window owner)
        {
            return OpenDialog(model, owner, ClickAwayMode.Ignore);
        }

        /// <summary>
        /// The window is modal, so a click outside it never reaches the caller's window whatever
        /// the mode.
        /// </summary>
        public static DialogModel OpenDialog(DialogModel model, Window owner, ClickAwayMode clickAwayMode)
        {
            DialogModel copy = (DialogModel)model.Clone();
            Window window = new Window
            {
                Content = copy,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null)
            {
                window.Owner = owner;
            }
            window.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                if (e.OriginalSource is Button button && button.IsDefault)
                {
                    window.DialogResult = true;
                }
            }));
            copy.DialogResult = window.ShowDialog();
            return copy;
        }
    }
}
