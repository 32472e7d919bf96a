/*
 * Implemented by types that refresh which controls are visible on demand.
 */
namespace Framework.UI.Video.Switcher.DisplaySettings
{
    public interface IProcessGearColorChanges
    {
        void UpdateControlsVisibility();
    }
}
