// Stand-in for Components.UI.WindowedControls' DisplayWarningDialogNoCancel: the product's styled dialogs are not here.
using Framework.UI;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A warning with a title and a text, which the user only acknowledges.
    /// </summary>
    public class DisplayWarningDialogNoCancel : DialogModel
    {
        public DisplayWarningDialogNoCancel(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }
        public string Message { get; }

        public override string ToString()
        {
            return Title + "\n\n" + Message;
        }
    }
}
