/*
 * Bindable description of an audio channel layout: a channel count plus a display label. Equality
 * and hash depend only on the count, so two formats with different labels but the same count
 * compare equal. Changes to the count are also announced through NumberOfChannelsChanged, raised
 * from the NotifyPropertyChanged override.
 */
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
  public sealed class AudioChannelFormat : DynamicBindableObject, System.IEquatable<AudioChannelFormat>
  {
    public event System.EventHandler NumberOfChannelsChanged;

    #region Public Properties

    public int NumberOfChannels
    {
      get
      {
        return GetPropertyValue<int>("NumberOfChannels");
      }
      set
      {
        SetPropertyValue("NumberOfChannels", value);
      }
    }

    public string DisplayName
    {
      get
      {
        return GetPropertyValue<string>("DisplayName");
      }
      set
      {
        SetPropertyValue("DisplayName", value);
      }
    }

    #endregion

    #region ctor

    /// <summary>
    /// Defaults to 2 channels labelled "Stereo"; no handler can be attached yet, so these first
    /// assignments notify no outside listener.
    /// </summary>
    public AudioChannelFormat(int channels = 2, string displayName = "Stereo")
    {
      NumberOfChannels = channels;
      DisplayName = displayName;
    }

    #endregion

    #region Public Methods

    public override bool Equals(object obj)
    {
      bool isEqual = false;

      if (obj == null)
      {
        return isEqual;
      }

      // Exact-type match only; any other object type is handed to the base Equals.
      if (obj.GetType() == typeof(AudioChannelFormat))
      {
        isEqual = Equals(obj as AudioChannelFormat);
      }
      else
      {
        isEqual = base.Equals(obj);
      }

      return isEqual;
    }

    /// <summary>
    /// Hash comes from the channel count, matching Equals, so equal instances hash alike in hashed
    /// collections.
    /// </summary>
    public override int GetHashCode()
    {
      return NumberOfChannels.GetHashCode();
    }

    public bool Equals(AudioChannelFormat channelFormat)
    {
      // A null argument gives false, because null?.NumberOfChannels is a null int?, which never
      // equals an int.
      return channelFormat?.NumberOfChannels == NumberOfChannels;
    }

    #endregion

    #region Private Methods
    protected override void NotifyPropertyChanged(string propertyName)
    {
      // The base notification goes first, then the count-specific event; other property names
      // raise only the base notification.
      base.NotifyPropertyChanged(propertyName);

      switch (propertyName)
      {
        case "NumberOfChannels":
          NumberOfChannelsChanged?.Invoke(this, System.EventArgs.Empty);
          break;
      }
    }
    #endregion
  }
}
