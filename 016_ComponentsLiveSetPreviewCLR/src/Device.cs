using System.Xml.Serialization;
using Components.LiveSet.Preview;


#pragma warning disable 0219, 0414, 0162

namespace Components.LiveSet.Preview.CLR
{
    /// <summary>
    /// Holds no state and the constructor does nothing, so there is nothing to release.
    /// </summary>
    public unsafe class Device
    {
        public Device()
        {
            return;
        }

        /// <summary>
        /// Why this machine's video card cannot run the preview, or an empty text when it can, as
        /// the engine reports it.
        /// </summary>
        public static string IsDeviceSupported()
        {
            return Module1.CheckDeviceSupport();
        }
    }
}
