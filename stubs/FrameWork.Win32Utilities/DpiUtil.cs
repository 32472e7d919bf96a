// Stand-in for FrameWork.Win32Utilities' DPI setting: the native Win32 utilities assembly is not here.
namespace FrameWork.Win32Utilities
{
    public static partial class DpiUtil
    {
        /// <summary>
        /// Sets the standard DPI awareness. The stand-in leaves the process's awareness as it is.
        /// </summary>
        public static void _SET_DPI_AWARENESS_STD()
        {
        }
    }
}
