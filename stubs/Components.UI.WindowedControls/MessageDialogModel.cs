// Stand-in for Components.UI.WindowedControls' MessageDialogModel: the product's styled dialogs are not here.
using System.Windows.Input;
using Framework.UI;
using Framework.UI.Commands;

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

        /// <summary>
        /// The view's OK button: accepts through the model's own Ok().
        /// </summary>
        public ICommand OkCommand => new DelegateCommand(Ok);

        public override string ToString()
        {
            return Title + "\n\n" + Message;
        }
    }
}
