// Stand-in for Components.UI.WindowedControls' WarningDialogModel: the product's styled dialogs are not here.
using System.Windows;
using Framework.UI;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A warning with a title, a text and the caption of its button.
    /// </summary>
    public class WarningDialogModel : DialogModel
    {
        public WarningDialogModel(string title, string message, string buttonText, Visibility buttonVisibility)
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

        public override string ToString()
        {
            return Title + "\n\n" + Message;
        }
    }
}
