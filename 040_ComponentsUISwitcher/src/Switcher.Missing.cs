// Written from its callers: members of Switcher that its files and the simulated-input builders use and no piece holds.
namespace Components.UI.Switcher
{
    public partial class Switcher
    {
        /// <summary>Traces every value the simulated-input builders set (off by default, like the other bPrint switches).</summary>
        internal static bool bPrintXml = false;
    }
}
