using System.Windows.Input;
using Framework.UI;
using Framework.UI.Commands;

namespace Components.UI.DDR
{
    /// <summary>
    /// The dialog that edits the display name (alias) and comment of the selected clips. Its view
    /// (Themes/Generic.xaml) accepts only through the model's own Ok().
    /// </summary>
    public class CommentDisplayNameDialogModel : DialogModel
    {
        public CommentDisplayNameDialogModel(string displayName, string comment)
        {
            DisplayName = displayName;
            Comment = comment;
        }

        public string DisplayName { get; set; }

        public string Comment { get; set; }

        public ICommand OkCommand => new DelegateCommand(Ok);
    }
}
