/*
 * Dialog model for a browser prompt that carries only a title; Clone returns a new instance with
 * the same DialogTitle.
 */
using Framework.UI;

namespace Components.UI.RemoteStreaming.Controls
{
    internal class BrowserPrompt : DialogModel
    {
        public string DialogTitle
        {
            get;
            set;
        }

        public override object Clone()
        {
            return new BrowserPrompt { DialogTitle = DialogTitle };
        }
    }
}
