/*
 * Dialog model that holds the streaming profile being configured, and can be duplicated along with
 * its profile.
 */
using Components.UI.RemoteStreaming.ViewModels;
using Framework.UI;

namespace Components.UI.RemoteStreaming
{
    public class StreamingProfileConfigurationDialog : DialogModel
    {
        public StreamingProfile Profile { get; set; }

        public StreamingProfileConfigurationDialog(StreamingProfile profile)
        {
            Profile = profile;
        }

        public override object Clone()
        {
            // The copy gets the result of Profile.Clone() rather than the same reference, so a
            // null Profile throws here.
            return new StreamingProfileConfigurationDialog(Profile.Clone());
        }
    }
}
