// Switcher's trace switch for the values the simulated-input builders set.
namespace Components.UI.Switcher
{
    public partial class Switcher
    {
        /// <summary>Traces every value the simulated-input builders set: off, and a constant, so that the builders never start the switcher's own initialisation.</summary>
        internal const bool bPrintXml = false;
    }
}
