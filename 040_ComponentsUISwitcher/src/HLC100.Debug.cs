// The pane's debug trace of which switcher it now shows.
namespace Components.UI.Switcher
{
    public sealed partial class HLC100
    {
        private static void DebugOutput(string message)
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(message, "HLC100");
        }
    }
}
