// Stand-in for AirSend support: the AirSend senders (external applications that send media to the replay's outputs) are not here.
using System;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// One output's AirSend receiver, which asks the output to play when a sender starts; the
    /// stand-in receives nothing, so it never raises AutoPlayEvent.
    /// </summary>
    public class AirSendSupport
    {
        public AirSendSupport(MainController controller, int outputIndex)
        {
            OutputIndex = outputIndex;
        }

        public int OutputIndex { get; private set; }

        public event EventHandler AutoPlayEvent;
    }
}
