// Stand-in for the native switch that lets .NET programs run on the Nvidia adapter (NvGpuNetEnabler): the graphics driver layer is not here.
namespace Utilities.HardwareInfo.CLR.GpuInfo
{
    public static class NvGpuNetEnabler
    {
        /// <summary>Asks the driver to run this program on the Nvidia adapter; nothing to ask here.</summary>
        public static void NetEnable()
        {
        }

        /// <summary>Whether the driver took the request; never, here.</summary>
        public static bool IsEnabled()
        {
            return false;
        }
    }
}
