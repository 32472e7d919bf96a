// Replacement for Framework.Publishing's MediaInfo, written from its callers.
using System.Xml.Linq;

namespace Framework.Publishing
{
  /// <summary>
  /// The media of a queue item, saved as its media_info element.
  /// </summary>
  public class MediaInfo
  {
    public string SourceLocation { get; set; } = string.Empty;

    public bool IsClip { get; set; }

    /// <summary>
    /// A clip that is published as a still.
    /// </summary>
    public bool ClipAsStill { get; set; }

    /// <summary>
    /// Reads the values that the element holds; the others stay.
    /// </summary>
    public void Reload(XElement element)
    {
      if (element == null || element.Name.LocalName != "media_info")
      { return; }

      if (element.HasAttribute("sourcelocation"))
      { SourceLocation = element.GetValueFromAttribute<string>("sourcelocation"); }

      if (element.HasAttribute("isclip"))
      { IsClip = element.GetValueFromAttribute<bool>("isclip"); }

      if (element.HasAttribute("asstill"))
      { ClipAsStill = element.GetValueFromAttribute<bool>("asstill"); }
    }

    public XElement Serialize()
    {
      XElement element = new XElement("media_info"
        , new XAttribute("isclip", IsClip.ToString().ToLower())
        , new XAttribute("asstill", ClipAsStill.ToString().ToLower())
        );

      if (!string.IsNullOrEmpty(SourceLocation))
      { element.Add(new XAttribute("sourcelocation", SourceLocation)); }

      return element;
    }
  }
}
