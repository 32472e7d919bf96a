using Components.UI.VideoControls.PresetDock;

namespace Modules.UI
{
    /// <summary>
    /// The preset members of PresetDelegate that I_TabWithPresets asks for. Nothing creates a
    /// PresetDelegate or fills its Components, so a preset holds nothing of it: saving writes
    /// nothing and loading applies nothing.
    /// </summary>
    public partial class PresetDelegate
    {
        public void SaveToPreset(Preset pli)
        {
        }

        public bool LoadFromPreset(Preset pli)
        {
            return false;
        }
    }
}
