/*
 * Dialog model for confirming deletion of a preset, carrying the preset's name and the dialog
 * title; Clone returns a new instance with both values.
 */
using Framework.UI;

namespace Components.UI.RemoteStreaming.Controls
{
    internal class DeletePrompt : DialogModel
    {
        public string PresetName
        {
            get;
            set;
        }

        public string DialogTitle
        {
            get;
            set;
        }

        public override object Clone()
        {
            return new DeletePrompt { DialogTitle = DialogTitle, PresetName = PresetName };
        }
    }
}
