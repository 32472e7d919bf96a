namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Is implemented by controllers that support 'preview mode' - where preview content -
    /// settings are different from content in program.
    /// </summary>
    public interface IPreviewModeSupport : IShortcutProvider
    {
        /// <summary>
        /// Is using 'preview mode?'
        /// </summary>
        bool PreviewMode
        {
            // Setting this switches between preview-only edits and edits to program content.
            get; set;
        }
    }
}
