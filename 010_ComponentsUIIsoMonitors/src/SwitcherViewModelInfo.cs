/*
 * A plain value type bundling switcher view flags and a simulated input number; it is copied whole
 * on assignment, and every field defaults to false or 0.
 */
namespace Components.UI.IsoMonitors
{
    public struct SwitcherViewModelInfo
    {
        public bool IsCurrentlyInFXTransMode;
        public bool FXPreviewStartedWithLiveSetSwitcherMode;
        public bool FXAutoStarted;
        public bool FXFinished;
        public bool IsSwitcherPaneModeInEffectMode;
        public bool IsConnectedToSwitcherPaneView;
        public bool UpdateSwitcherPaneMode;
        public int iSimulatedInputNumber;
    }
}
