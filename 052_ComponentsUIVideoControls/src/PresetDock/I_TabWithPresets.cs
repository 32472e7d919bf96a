using Components.UI.VideoControls;

namespace Components.UI.VideoControls.PresetDock
{
#nullable enable


    /// <summary>
    /// Defines a contract for UserControls that host the Preset data archived in
    /// this <see cref="PresetDock" />.
    /// </summary>
    public interface I_TabWithPresets
    {
        /// <summary>
        /// Create a thumbnail as an image, probably of the displayed content.
        /// The image needs to be converted into a Base64 string and returned 
        /// to the dock to be inserted into the UIElement used to
        /// visualize a <see cref="Preset"/>
        /// </summary>
        void GenerateThumbnailForPreset(Preset pli); 

        /// <summary>
        /// Saves the current (windowed) settings into the given <see cref="Preset"/>.
        /// </summary>
        void SaveToPreset(Preset pli);

        /// <summary>
        /// Should load the data stored in the <see cref="Preset"/> and "press" the UI elements accordingly
        /// </summary>
        bool LoadFromPreset(Preset pli);

        /// <summary>
        /// Returns an array of strings that reflect acceptable values for <see cref="Preset.ParentTag"/>
        /// </summary>
        string[] AcceptableTags { get;}

        /// <summary>
        /// Stores whether or not the I_TabWithPresets accepts a single, well-formed XML structure per Preset, or 
        /// whether the data it contains should be merged into the container XML directly.
        /// </summary>
        bool IsPresetXml { get;}


    }
}
