using System.ComponentModel;

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Raises change notification so the panel can react when IsDisabled flips.
    /// </summary>
    public interface IOutputConfigRow : INotifyPropertyChanged
    {
        /// <summary>
        /// Is the output index in use (represented in the output config panel)?
        /// </summary>
        bool IsDisabled { get; }
    }
}
