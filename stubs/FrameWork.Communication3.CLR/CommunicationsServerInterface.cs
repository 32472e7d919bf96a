// Stand-in for FrameWork.Communication3.CLR's message receiver base: the engine's native messaging is not here.
using System;

namespace FrameWork.Communication3.CLR
{
    /// <summary>
    /// Base of every class that receives messages through a <see cref="Server"/>.
    /// </summary>
    public abstract class CommunicationsServerInterface : IDisposable
    {
        public abstract void ProcessXml(Xml p_msg);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
