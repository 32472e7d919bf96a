// Stand-in for the framework's UI timing probe (Framework.Debug.StopWatch): the native profiler that it reports to is not here.
namespace Framework.Debug.StopWatch
{
    /// <summary>
    /// Marks the start and end of the handling of a mouse-up that a native window (not WPF) took;
    /// with no profiler nothing is measured.
    /// </summary>
    public static class Stopwatch
    {
        public static void HandleNonCSharpWindowDidMouseUpStart()
        {
        }

        public static void HandleNonCSharpWindowDidMouseUpEnd()
        {
        }
    }
}
