// Written from its callers: a rocker combo's browse on a preset selects that preset for the keyer.
using System.Windows;
using Components.UI.Switcher.Models;

namespace Components.UI.Switcher
{
    public partial class RockerDsk
    {
        /// <summary>The item is the preset (or an element showing it); it becomes the keyer's preset.</summary>
        private void SetPresetInternal(object oitem)
        {
            DskModel.TransitionPreset preset = oitem as DskModel.TransitionPreset ?? (oitem as FrameworkElement)?.DataContext as DskModel.TransitionPreset;
            if (preset == null || Model == null || Model.IsChangesLocked)
                return;
            if (Model.ShortcutsService != null)
                Model.ShortcutsService.TriggerCommand(Model, "select_index", preset.Index - 2, true);
            else
                Model.PresetIndex = preset.Index - 2;
        }
    }
}
