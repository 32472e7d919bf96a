/*
 * Listens on a named communications point; when an incoming message's root element is named
 * refresh in any letter case, it asks SwitcherViewModel to refresh effect audio, and ignores any
 * other message.
 */
using FrameWork.Communication3.CLR;
using Components.UI.Switcher;
using System;
using System.Xml.Linq;

namespace Modules.UI
{
    public class AudioEffectsResponseServer : CommunicationsServerInterface
    {
        Server m_server;

        public AudioEffectsResponseServer(string responseName)
        {
            m_server = new Server(responseName, this);
        }

        public override void ProcessXml(Xml p_msg)
        {
            if (string.Equals(XElement.Parse(p_msg.GetDataString()).Name.ToString(), "refresh", StringComparison.OrdinalIgnoreCase))
            {
                SwitcherViewModel.RefreshEffectAudio();
            }
        }
    }
}
