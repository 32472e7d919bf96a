// Framework.UI's DialogModel, the product's own class, written from its callers; its window is a plain modal one, as the product's dialog framework is not here.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Framework.UI
{
    /// <summary>
    /// Data of one dialog, a dependency object on which models register their own properties.
    /// OpenDialog shows the model in a plain modal window, through the DataTemplate defined for its
    /// type, with Cancel: only the model's own Ok() accepts it.
    /// </summary>
    public class DialogModel : DependencyObject, ICloneable
    {
        private Action _close;

        public bool? DialogResult { get; set; }

        /// <summary>
        /// The window that shows this model while it is open, else null.
        /// </summary>
        public TemplatedDialog TemplatedDialog { get; set; }

        /// <summary>
        /// A copy of the model's fields. A model that keeps values in dependency properties of its
        /// own makes its copy itself (each of them overrides Clone).
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Closes the window that shows this model, if one is open.
        /// </summary>
        public virtual void Close()
        {
            _close?.Invoke();
        }

        /// <summary>
        /// Accepts the dialog: its window closes as OK.
        /// </summary>
        public virtual void Ok()
        {
            DialogResult = true;
            if (TemplatedDialog != null)
            {
                TemplatedDialog.DialogResult = true;
            }
        }

        /// <summary>
        /// Dismisses the dialog: its window closes as Cancel.
        /// </summary>
        public virtual void Cancel()
        {
            DialogResult = false;
            if (TemplatedDialog != null)
            {
                TemplatedDialog.DialogResult = false;
            }
        }

        /// <summary>
        /// The window is modal, so a click outside it never reaches the owner whatever the mode.
        /// </summary>
        public static DialogModel OpenDialog(DialogModel model, Window owner, ClickAwayMode clickAwayMode)
        {
            return OpenDialog(model, owner);
        }

        public static DialogModel OpenDialog(DialogModel model)
        {
            return OpenDialog(model, (Window)null);
        }

        /// <summary>
        /// The product's dialog also clears the owner's pending input first; the stand-in's modal
        /// window leaves nothing to clear, so this is OpenDialog.
        /// </summary>
        public static DialogModel OpenDialogWithClear(DialogModel model, Window owner)
        {
            return OpenDialog(model, owner);
        }

        public static DialogModel OpenDialog(DialogModel model, Window owner)
        {
            return OpenDialog(model, owner, default(ClickAwayMode), null);
        }

        /// <summary>
        /// The dialog edits the model itself: accepted through its Ok(), the model is returned;
        /// any other close returns the copy taken before the dialog opened, so the caller can put
        /// the unedited values back.
        /// A location puts the window's top left corner there; a window handle, given without an
        /// owner window, becomes the window's native owner. The stand-in's window is always modal,
        /// so the click-away mode, the mouse moves and the last options change nothing.
        /// </summary>
        public static DialogModel OpenDialog(DialogModel model, Window owner, ClickAwayMode clickAwayMode, Point? location,
            bool receiveAllMouseMoves = false, IntPtr ownerHandle = default(IntPtr), bool option1 = true, bool option2 = false, bool option3 = false)
        {
            var before = (DialogModel)model.Clone();

            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(cancel);
            var layout = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            layout.Children.Add(buttons);
            layout.Children.Add(new ContentPresenter { Content = model });

            // A window that was never shown cannot own another (054's cleanup warns before its
            // window opens); the dialog is then centred on the screen.
            if (owner != null && new System.Windows.Interop.WindowInteropHelper(owner).Handle == IntPtr.Zero)
            {
                owner = null;
            }

            var window = new TemplatedDialog
            {
                Content = layout,
                Owner = owner,
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (location.HasValue)
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = location.Value.X;
                window.Top = location.Value.Y;
            }
            if (owner == null && ownerHandle != IntPtr.Zero)
            {
                new System.Windows.Interop.WindowInteropHelper(window).Owner = ownerHandle;
            }

            model._close = window.Close;
            model.TemplatedDialog = window;
            bool accepted = window.ShowDialog() == true;
            model.TemplatedDialog = null;
            model._close = null;

            if (accepted)
            {
                model.DialogResult = true;
                return model;
            }
            before.DialogResult = false;
            return before;
        }
    }
}
