// Browsing for a preset's effect (the view's preset bin and the add button).
using Components.UI.Switcher.Models;

namespace Components.UI.Switcher
{
    public partial class LiveSet_DSK_Toggle_Control
    {
        private void SetPreset(object oitem)
        {
            DskPresetBrowse.Browse(Model?.DskModel, DskPresetBrowse.PresetOf(oitem), () => CompCombo.CloseWindow());
        }
    }
}
