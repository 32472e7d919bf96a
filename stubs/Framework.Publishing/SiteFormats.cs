// Stand-in for Framework.Publishing's SiteFormats: the publishing sites' plug-ins are not here.
namespace Framework.Publishing
{
  /// <summary>
  /// The media a site accepts.
  /// </summary>
  public class SiteFormats
  {
    public bool ClipsSupported { get; set; }

    public bool StillsSupported { get; set; }
  }
}
