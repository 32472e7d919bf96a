using System.ComponentModel;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// Change kinds for presets; each Description holds its lower-case display label.
    /// </summary>
    public enum MemPresetChangeType
    {
        [Description("new")]
        Added,
        [Description("deleted")]
        Removed,
        [Description("updated")]
        Updated,
        [Description("renamed")]
        Renamed
    }
}
