// Stand-in for the NDI interop's CapabilitiesQuery: the native NDI runtime is not here.
using System;

namespace Processing.Ndi.Interop
{
    /// <summary>
    /// Asks an NDI source (by name and address) for its capability and product metadata and hands
    /// each XML reply to the callback. With no NDI runtime nothing connects, so no reply arrives.
    /// </summary>
    public class CapabilitiesQuery : IDisposable
    {
        public CapabilitiesQuery(string name, string url, Action<string> onMetadata)
        {
        }

        public void Dispose()
        {
        }
    }
}
