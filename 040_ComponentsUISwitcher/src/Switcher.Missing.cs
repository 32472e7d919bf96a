// Written from its callers: members of Switcher that its files and the simulated-input builders use and no piece holds.
namespace Components.UI.Switcher
{
    public partial class Switcher
    {
        /// <summary>Traces every value the simulated-input builders set: off, and a constant, so that the builders never start the switcher's own initialisation (they also run without it, as in the tests).</summary>
        internal const bool bPrintXml = false;
    }
}
