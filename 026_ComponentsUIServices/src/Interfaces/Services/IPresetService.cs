using Components.UI.Services.Interfaces.Entities;
#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Presets come back as display details only.
    /// </summary>
    public interface IPresetService
    {
        /// <summary>
        /// Returns list of presets available.
        /// </summary>
        /// <param name="must_have_name">If false, also any named presets. Input presets
        /// are typically not named; graphics presets are usually named.</param>
        IPreset[] GetPresets(bool must_have_name);
    }
}
#nullable disable
