// Stand-in for Components.UI.WindowedControls' DisplayWarningDialogWithURLNoCancelButton: the product's styled dialogs are not here.
namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A warning with a title, a text and a link (its address and caption), which the user only
    /// acknowledges: a plain message.
    /// </summary>
    public class DisplayWarningDialogWithURLNoCancelButton : MessageDialogModel
    {
        public DisplayWarningDialogWithURLNoCancelButton(string title, string message, string url, string urlText)
            : base(title, message)
        {
            Url = url;
            UrlText = urlText;
        }

        public string Url { get; }
        public string UrlText { get; }

        public override string ToString()
        {
            return base.ToString() + "\n\n" + UrlText + ": " + Url;
        }
    }
}
