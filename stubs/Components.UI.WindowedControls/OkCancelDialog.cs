// Stand-in for Components.UI.WindowedControls' OkCancelDialog: the product's styled dialogs are not here.
using System.Windows.Input;
using Framework.UI;
using Framework.UI.Commands;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A question with a title and the captions of its OK and Cancel buttons (null keeps the
    /// plain captions), shown by DialogModel.OpenDialog.
    /// </summary>
    public class OkCancelDialog : DialogModel
    {
        public OkCancelDialog(string message, string title = "", string okText = null, string cancelText = null)
        {
            Message = message;
            Title = title;
            OkText = okText;
            CancelText = cancelText;
        }

        public string Message { get; }
        public string Title { get; }
        public string OkText { get; }
        public string CancelText { get; }

        /// <summary>
        /// The view's OK button: accepts through the model's own Ok().
        /// </summary>
        public ICommand OkCommand => new DelegateCommand(Ok);

        public override string ToString()
        {
            return Title + "\n\n" + Message;
        }
    }

    /// <summary>
    /// A longer question: a title, an explanation and the question asked about it, with the
    /// captions of its OK and Cancel buttons (022's display frequency check).
    /// </summary>
    public class OkCancelDialogLong : DialogModel
    {
        public OkCancelDialogLong(string message, string title, string explanation, string question, bool showDontBotherMe, string okText, string cancelText)
        {
            Message = message;
            Title = title;
            Explanation = explanation;
            Question = question;
            ShowDontBotherMe = showDontBotherMe;
            OkText = okText;
            CancelText = cancelText;
        }

        public string Message { get; }
        public string Title { get; }
        public string Explanation { get; }
        public string Question { get; }
        public bool ShowDontBotherMe { get; }

        /// <summary>The user asked not to be asked again (the view's check box, when shown).</summary>
        public bool DontBotherMe { get; set; }
        public string OkText { get; }
        public string CancelText { get; }

        /// <summary>
        /// The view's OK button: accepts through the model's own Ok().
        /// </summary>
        public ICommand OkCommand => new DelegateCommand(Ok);

        public override string ToString()
        {
            return Title + "\n\n" + Explanation + "\n\n" + Question;
        }
    }
}
