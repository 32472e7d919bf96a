// Stand-in for Components.UI.WindowedControls' WaitDialogModel: the product's styled dialogs are not here.
using Framework.UI;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A "please wait" message that stays open until the work it waits for calls Ok.
    /// </summary>
    public class WaitDialogModel : DialogModel
    {
        public WaitDialogModel(string title, string message)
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
