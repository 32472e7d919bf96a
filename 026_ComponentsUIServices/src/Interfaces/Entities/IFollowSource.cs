/*
 * Exposes the index being followed, with property change notification.
 */
using System.ComponentModel;

namespace Components.UI.Services.Interfaces.Entities
{
    public interface IFollowSource : INotifyPropertyChanged
    {
        int FollowingIndex { get; }
    }
}
