/*
 * Represents a follow source that records the index it follows and always shows the default
 * thumbnail. IsFollow is derived once in the constructor as index ≥ 0, so later FollowingIndex
 * changes leave it as is.
 */
using Components.UI.Services.Interfaces.Entities;
using System.ComponentModel;

namespace Components.UI.Ext;

public class FollowInputModel : ExternalSourceModel, IFollowSource, INotifyPropertyChanged
{
    private int m_FollowingIndex;

    public FollowInputModel(string name, int index, InputSourceType type)
    {
        Name = name;
        FollowingIndex = index;
        IsFollow = FollowingIndex >= 0;
        InputSourceType = type;
    }

    public int FollowingIndex
    {
        get => m_FollowingIndex;
        set
        {
            if (m_FollowingIndex == value)
                return;

            m_FollowingIndex = value;
            NotifyPropertyChanged(nameof(FollowingIndex));
        }
    }

    public override System.Windows.Media.ImageSource Thumbnail => DefaultThumbnail;
}
