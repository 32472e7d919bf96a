// Stand-in for Components.UI.WindowedControls' CancelWithProgressDialogModel: the product's styled dialogs are not here.
using Framework.UI;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A message with a progress figure and Cancel; the work it waits for closes it with Ok (its
    /// plain view in Themes/Generic.xaml has no OK of its own).
    /// </summary>
    public class CancelWithProgressDialogModel : DialogModel
    {
        public CancelWithProgressDialogModel(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }
        public string Message { get; }
        public int PercentComplete { get; set; }

        public override string ToString()
        {
            return Title + "\n\n" + Message;
        }
    }
}
