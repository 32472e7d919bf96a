using System.ComponentModel;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// Change kinds for presets; each Description holds its lower-case display label.
    /// Unknown is the default value, so a zero or unset change type means a full refresh.
    /// </summary>
    public enum MemPresetChangeType
    {
        /// <summary>
        /// Refresh all images and return to the default
        /// </summary>
        Unknown,
        /// <summary>
        /// Refresh this single image
        /// </summary>
        [Description("updated")]
        Updated,
        [Description("new")]
        Added,
        [Description("deleted")]
        Removed,
        Clear,
        [Description("renamed")]
        Renamed,
        Delete,
        ChangedDisplayName
    }
}
