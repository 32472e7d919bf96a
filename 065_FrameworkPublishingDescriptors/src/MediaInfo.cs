using System.Globalization;
using System.Windows.Media;
using System.Xml.Linq;

namespace Framework.Publishing.Descriptors
{
  /// <summary>
  /// The media of a queue item, saved as its media_info element: the file, what the reader found
  /// in it, and the trim (in and out points, the frame of its still and thumbnail). Times are in
  /// seconds; a negative out point is unset and stands for the end.
  /// </summary>
  public class MediaInfo : BaseNotifier
  {
    private string _SourceLocation = string.Empty;
    private bool _IsClip;
    private bool _ClipAsStill;
    private bool _HasError;
    private bool _HasKeyframes;
    private bool _MediaInfoAlreadyProcessed;
    private double _Duration;
    private double _ClipDuration;
    private double _Framerate;
    private double _Inpoint;
    private double _Outpoint = -1;
    private double _Frameposition;
    private ImageSource _Thumbnail;
    private ImageSource _CurrentFrame;

    public string SourceLocation { get { return Get(ref _SourceLocation); } set { Set(ref _SourceLocation, value, nameof(SourceLocation)); } }

    public bool IsClip { get { return Get(ref _IsClip); } set { Set(ref _IsClip, value, nameof(IsClip)); } }

    /// <summary>
    /// A clip that is published as a still.
    /// </summary>
    public bool ClipAsStill { get { return Get(ref _ClipAsStill); } set { Set(ref _ClipAsStill, value, nameof(ClipAsStill)); } }

    public bool HasError { get { return Get(ref _HasError); } set { Set(ref _HasError, value, nameof(HasError)); } }

    public bool HasKeyframes { get { return Get(ref _HasKeyframes); } set { Set(ref _HasKeyframes, value, nameof(HasKeyframes)); } }

    public bool MediaInfoAlreadyProcessed { get { return Get(ref _MediaInfoAlreadyProcessed); } set { Set(ref _MediaInfoAlreadyProcessed, value, nameof(MediaInfoAlreadyProcessed)); } }

    /// <summary>
    /// Length of the whole file.
    /// </summary>
    public double Duration { get { return Get(ref _Duration); } set { Set(ref _Duration, value, nameof(Duration)); } }

    /// <summary>
    /// Length of what is published: out point minus in point for a trimmed clip.
    /// </summary>
    public double ClipDuration { get { return Get(ref _ClipDuration); } set { Set(ref _ClipDuration, value, nameof(ClipDuration)); } }

    public double Framerate { get { return Get(ref _Framerate); } set { Set(ref _Framerate, value, nameof(Framerate)); } }

    public double Inpoint { get { return Get(ref _Inpoint); } set { Set(ref _Inpoint, value, nameof(Inpoint)); } }

    public double Outpoint { get { return Get(ref _Outpoint); } set { Set(ref _Outpoint, value, nameof(Outpoint)); } }

    public double Frameposition { get { return Get(ref _Frameposition); } set { Set(ref _Frameposition, value, nameof(Frameposition)); } }

    public ImageSource Thumbnail { get { return Get(ref _Thumbnail); } set { Set(ref _Thumbnail, value, nameof(Thumbnail)); } }

    /// <summary>
    /// The frame at Frameposition, shown while the clip is trimmed.
    /// </summary>
    public ImageSource CurrentFrame { get { return Get(ref _CurrentFrame); } set { Set(ref _CurrentFrame, value, nameof(CurrentFrame)); } }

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

      if (element.HasAttribute("inpoint"))
      { Inpoint = element.GetValueFromAttribute<double>("inpoint"); }

      if (element.HasAttribute("outpoint"))
      { Outpoint = element.GetValueFromAttribute<double>("outpoint"); }

      if (element.HasAttribute("frameposition"))
      { Frameposition = element.GetValueFromAttribute<double>("frameposition"); }
    }

    public XElement Serialize()
    {
      XElement element = new XElement("media_info"
        , new XAttribute("isclip", IsClip.ToString().ToLower())
        , new XAttribute("asstill", ClipAsStill.ToString().ToLower())
        , new XAttribute("inpoint", Inpoint.ToString(CultureInfo.InvariantCulture))
        , new XAttribute("outpoint", Outpoint.ToString(CultureInfo.InvariantCulture))
        , new XAttribute("frameposition", Frameposition.ToString(CultureInfo.InvariantCulture))
        );

      if (!string.IsNullOrEmpty(SourceLocation))
      { element.Add(new XAttribute("sourcelocation", SourceLocation)); }

      return element;
    }
  }
}
