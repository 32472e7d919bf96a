// A rocker combo's browse on a preset chooses that preset's effect, as the other keyers' bins do.
using Components.UI.Switcher.Models;

namespace Components.UI.Switcher
{
    public partial class RockerDsk
    {
        /// <summary>The item is the preset (or an element showing it); the chosen file becomes its effect and the preset is selected.</summary>
        private void SetPresetInternal(object oitem)
        {
            if (Model == null || Model.IsChangesLocked)
                return;
            DskPresetBrowse.Browse(Model, DskPresetBrowse.PresetOf(oitem), () =>
            {
                CompCombo_left.CloseWindow();
                CompCombo_right.CloseWindow();
            });
        }
    }
}
