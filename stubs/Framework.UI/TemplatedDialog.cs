// Stand-in for Framework.UI's TemplatedDialog: the product's dialog framework is not here.
using System.Windows;

namespace Framework.UI
{
    /// <summary>
    /// The window that DialogModel.OpenDialog shows a model in.
    /// </summary>
    public class TemplatedDialog : Window
    {
        /// <summary>
        /// How the dialogs react to a click outside them. The stand-in's dialogs are modal, so a
        /// click outside never reaches them whatever the mode.
        /// </summary>
        public static ClickAwayMode ClickAwayMode { get; set; }
    }
}
