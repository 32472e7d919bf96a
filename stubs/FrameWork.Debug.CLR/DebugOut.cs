// Stand-in for FrameWork.Debug.CLR's DebugOut: the native framework logger is not here.
using System.Diagnostics;

namespace FrameWork.Debug.CLR
{
    public static class DebugOut
    {
        public static void FrameworkDebugOutput(string message)
        {
            Trace.WriteLine(message);
        }

        public static void FrameworkDebugOutput(string message, string category)
        {
            Trace.WriteLine(message, category);
        }
    }
}
