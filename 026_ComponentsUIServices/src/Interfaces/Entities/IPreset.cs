namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>preset details for displaying</summary>
    public interface IPreset
    {
        /// <summary>0 if none EG auto switch</summary>
        int Index { get; }
        /// <summary> Alias is null if not set </summary>
        string Alias { get; }
        ///<summary>optional comment </summary>
        string Comment { get; }

        /// <summary>
        /// Links a preset back to the switcher and shortcut prefix that own it.
        /// </summary>
        IPresetSource Source { get; }
    }
}
