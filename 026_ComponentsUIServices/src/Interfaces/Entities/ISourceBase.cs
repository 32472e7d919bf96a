using System.ComponentModel;

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Properties of sources as they are configured on the switcher,
    /// not including 'auto' properties.
    /// </summary>
    public interface ISourceBase: INotifyPropertyChanged
    {
        /// <summary>
        /// The new Dashboard groups Inputs/Sources by ther categories.
        /// This property reflects this category.
        /// </summary>
        string DisplayCategory { get; set; }
        /// <summary>
        /// Settable display fields may be edited by the UI, while Name and URL stay read-only.
        /// </summary>
        string DisplayItemLabel { get; set; }
        string ThumbnailFilename { get; set; }
        string Name { get; }
        /// <summary>
        /// Identifies a local hardware input number.
        /// </summary>
        int LocalHardwareInNumber { get; }
        string URL { get; }
        bool SupportsAutoColor { get; }
        bool PTZ { get; set; }
        TypeEnum Type { get; set; }
    }
}
