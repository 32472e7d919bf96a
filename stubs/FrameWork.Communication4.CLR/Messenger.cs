// Stand-in for the engine's message sender (Messenger): the engine that takes the messages is not here.
namespace FrameWork.Communication4.CLR
{
    /// <summary>
    /// Sends a one-off message (a protocol-buffers builder) to a named engine endpoint; with no
    /// engine the message is dropped.
    /// </summary>
    public static class Messenger
    {
        public static void Send<T>(T message, string name)
        {
        }
    }
}
