// Stand-in for FrameWork.CheckNVENC.CLR's encoder probe: the native NVIDIA encoder check and its GPU are not here.
namespace FrameWork.CheckNVENC.CLR
{
    public static class NVenc
    {
        /// <summary>How many hardware encoder sessions the GPU allows; none without the native probe.</summary>
        public static int CheckNVencSupport()
        {
            return 0;
        }
    }
}
