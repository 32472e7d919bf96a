// Stand-in for Components.UI.WindowedControls' DisplayWarningDialog: the product's styled dialogs are not here.
namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A warning with a title and a text that the user accepts or cancels; the labels name the two
    /// choices (the stand-in's window keeps its plain OK and Cancel).
    /// </summary>
    public class DisplayWarningDialog : MessageDialogModel
    {
        public DisplayWarningDialog(string title, string message)
            : base(title, message)
        {
        }

        public string OkLabel { get; set; }

        public string CancelLabel { get; set; }
    }
}
