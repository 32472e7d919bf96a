// Stand-in for Framework.UI's dialog opening on a model instance: the product's dialog framework is not here.
using System.Windows;

namespace Framework.UI
{
    public static class DialogModelExtensions
    {
        public static DialogModel OpenDialog(this DialogModel model, Window owner)
        {
            return DialogModel.OpenDialog(model, owner);
        }

        /// <summary>
        /// Shows the model owned by the window (or, without one, by the native window that had the
        /// focus before, which gets it back when the dialog closes).
        /// </summary>
        public static DialogModel OpenDialog(this DialogModel model, Window owner, ClickAwayMode clickAwayMode, System.IntPtr hwndPrevious = default(System.IntPtr))
        {
            return DialogModel.OpenDialog(model, owner, clickAwayMode, null, false, hwndPrevious);
        }

        /// <summary>
        /// Shows the model through DialogModel.OpenDialog; the stand-in's window is always modal,
        /// whatever isModal says.
        /// </summary>
        public static DialogModel OpenDialog(this DialogModel model, Window owner, bool isModal)
        {
            return DialogModel.OpenDialog(model, owner);
        }
    }
}
