// Replacement for Components.UI.Config's switcher video properties (SwitcherProperties), written from its callers.
namespace Components.UI.Config
{
    /// <summary>
    /// The video format of the running switcher, set by the host once it knows it: frames per
    /// second are FramerateNumerator / FramerateDenominator (30000 / 1001 for 29.97).
    /// </summary>
    public static class SwitcherProperties
    {
        public static bool PropertiesSet { get; set; }
        public static long FramerateNumerator { get; set; }
        public static long FramerateDenominator { get; set; }
    }
}
