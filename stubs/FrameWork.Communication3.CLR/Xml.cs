// Stand-in for FrameWork.Communication3.CLR's message: the engine's native messaging is not here.
using System;

namespace FrameWork.Communication3.CLR
{
    /// <summary>
    /// One text message. Send hands it to a <see cref="Server"/> of this process registered under
    /// the destination name and reports false when there is none.
    /// </summary>
    public class Xml : IDisposable
    {
        private readonly string m_data;

        public Xml(string data)
        {
            m_data = data;
        }

        public string GetDataString()
        {
            return m_data;
        }

        public bool Send(string destination)
        {
            return Server.Deliver(destination, m_data);
        }

        public bool Send(string destination, int timeoutMs)
        {
            return Server.Deliver(destination, m_data);
        }

        public bool Send(string destination, uint timeoutMs)
        {
            return Server.Deliver(destination, m_data);
        }

        public void Dispose()
        {
        }
    }
}
