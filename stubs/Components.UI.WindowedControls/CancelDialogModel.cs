// Stand-in for Components.UI.WindowedControls' CancelDialogModel: the product's styled dialogs are not here.
using Framework.UI;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A "please wait" message with a Cancel button: the work it waits for closes it with Ok, the
    /// user with Cancel.
    /// </summary>
    public class CancelDialogModel : DialogModel
    {
        public CancelDialogModel(string title, string message)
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
