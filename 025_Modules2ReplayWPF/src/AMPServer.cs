// Stand-in for the AMP (Advanced Media Protocol) server: the replay's control by an external AMP controller (a device) is not here.
namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Would let an AMP controller cue and play the replay's outputs; the stand-in serves nothing.
    /// </summary>
    public class AMPServer
    {
        public AMPServer(MainController controller)
        {
        }
    }
}
