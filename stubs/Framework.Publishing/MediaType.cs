// Replacement for Framework.Publishing's MediaType, written from its callers.
namespace Framework.Publishing
{
  /// <summary>
  /// Media an account publishes.
  /// </summary>
  public enum MediaType
  {
    Both,
    Clips,
    Stills,
    // The replay product's (025) names.
    Clip = Clips,
    Still = Stills,
    // 022's name for Both.
    ClipsAndStills = Both,
    // 005's names for Both and Stills.
    PhotosAndClips = Both,
    Photos = Stills,
  }
}
