// Stand-in for Components.UI.WindowedControls' WarningDialogModel: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Input;
using Framework.UI;
using Framework.UI.Commands;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A warning with a title, a text and the caption of its button.
    /// </summary>
    public class WarningDialogModel : DialogModel
    {
        public WarningDialogModel(string title, string message, string buttonText, Visibility buttonVisibility = Visibility.Visible)
        {
            Title = title;
            Message = message;
            ButtonText = buttonText;
            ButtonVisibility = buttonVisibility;
        }

        public string Title { get; }
        public string Message { get; }
        public string ButtonText { get; }
        public Visibility ButtonVisibility { get; }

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
