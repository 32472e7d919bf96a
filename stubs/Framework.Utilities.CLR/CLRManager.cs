// Stand-in for the engine host's CLR manager (Framework.Utilities.CLR): the native engine host is not here.
namespace Framework.Utilities.CLR
{
    /// <summary>
    /// The engine host that runs the apps' managed code. 049 asks it to exit when its window closes
    /// on the SMPTE 2110 and Matrox LE4 machines; with no engine host there is nothing to end, and
    /// the app closes as usual.
    /// </summary>
    public static class CLRManager
    {
        public static void ExitCLRManager()
        {
        }
    }
}
