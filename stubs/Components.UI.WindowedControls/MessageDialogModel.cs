// Stand-in for Components.UI.WindowedControls' MessageDialogModel: the product's styled dialogs are not here.
using Framework.UI;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A message with a title, shown by DialogModel.OpenDialog.
    /// </summary>
    public class MessageDialogModel : DialogModel
    {
        public MessageDialogModel(string title, string message)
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
