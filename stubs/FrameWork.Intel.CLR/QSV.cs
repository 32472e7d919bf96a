// Stand-in for FrameWork.Intel.CLR's QuickSync hardware check: the Intel media driver and the engine are not here.
namespace FrameWork.Intel.CLR
{
    /// <summary>
    /// Intel QuickSync support of this machine. No QuickSync hardware can be probed here.
    /// </summary>
    public static class QSV
    {
        /// <summary>No QuickSync hardware found.</summary>
        public const int no_hardware = 0;

        /// <summary>Fourth generation (or later) QuickSync hardware.</summary>
        public const int gen_4_hardware = 4;

        /// <summary>The QuickSync generation found: always none.</summary>
        public static int CheckHardwareSupport()
        {
            return no_hardware;
        }
    }
}
