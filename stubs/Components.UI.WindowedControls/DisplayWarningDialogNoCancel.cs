// Stand-in for Components.UI.WindowedControls' DisplayWarningDialogNoCancel: the product's styled dialogs are not here.
namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A warning with a title and a text, which the user only acknowledges: a plain message.
    /// </summary>
    public class DisplayWarningDialogNoCancel : MessageDialogModel
    {
        public DisplayWarningDialogNoCancel(string title, string message)
            : base(title, message)
        {
        }

        /// <summary>The text of the OK button.</summary>
        public string OkLabel { get; set; }
    }
}
