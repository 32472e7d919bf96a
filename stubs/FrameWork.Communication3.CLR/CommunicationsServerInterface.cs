// Stand-in for FrameWork.Communication3.CLR's message receiver base: the engine's native messaging is not here.
namespace FrameWork.Communication3.CLR
{
    /// <summary>
    /// Base of every class that receives messages through a <see cref="Server"/>.
    /// </summary>
    public abstract class CommunicationsServerInterface
    {
        public abstract void ProcessXml(Xml p_msg);
    }
}
