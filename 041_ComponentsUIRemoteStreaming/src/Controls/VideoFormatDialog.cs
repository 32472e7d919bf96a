/*
 * Dialog model exposing a VideoFormatController. Clone builds a new dialog, whose constructor
 * creates a controller, then replaces that controller with this dialog's Controller.
 */
using Framework.UI;

namespace Components.UI.RemoteStreaming.Controls
{
    public sealed class VideoFormatDialog : DialogModel
    {
        public VideoFormatController Controller { get; set; }

        public VideoFormatDialog()
        {
            this.Controller = VideoFormatController.CreateController();
        }

        public override object Clone()
        {
            return new VideoFormatDialog { Controller = Controller };
        }
    }
}
