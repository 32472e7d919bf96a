using System.Collections.ObjectModel;

namespace Framework.Publishing.Descriptors
{
  /// <summary>
  /// A group of render presets (an output format such as "same as source"), and the media it can
  /// make.
  /// </summary>
  public sealed class RenderPresetGroup : BaseNotifier
  {
    public string Name { get; set; } = string.Empty;

    public bool SupportsClips { get; set; }

    public bool SupportsStills { get; set; }

    /// <summary>
    /// The group's presets (its encodings, such as "5 Mbps"), in order.
    /// </summary>
    public ObservableCollection<RenderPreset> Collection { get; } = new ObservableCollection<RenderPreset>();
  }
}
