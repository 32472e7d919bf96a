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
    /// The presets of the group.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<RenderPreset> Collection { get; } = new System.Collections.ObjectModel.ObservableCollection<RenderPreset>();
  }
}
