// Stand-in for Framework.UI's Log: the product's own log file is not here (its messages go to FrameworkDebugOutput).
namespace Framework.UI
{
    public static class Log
    {
        /// <summary>Closes the log at exit (022's switcher window); there is no log file to close here.</summary>
        public static void Close()
        {
        }
    }
}
