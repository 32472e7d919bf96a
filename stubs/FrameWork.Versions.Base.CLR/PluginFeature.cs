// Stand-in for FrameWork.Versions.Base.CLR's PluginFeature: the product's native feature licensing is not here; it always refuses: no hardware id, no unlock code.
namespace FrameWork.Versions.Base.CLR
{
    public static class PluginFeature
    {
        // Refuses: no hardware id of this machine is read here, whichever index is asked.
        public static string HardwareId(int index)
        {
            return string.Empty;
        }

        // Refuses: no unlock code is made for any feature.
        public static string UnlockCode(string featureKey, string hardwareId)
        {
            return string.Empty;
        }
    }
}
