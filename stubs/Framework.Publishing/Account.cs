// Replacement for Framework.Publishing's Account, written from its callers.
using System;
using System.Linq;
using System.Xml.Linq;
using Framework.Publishing.Descriptors;

namespace Framework.Publishing
{
  /// <summary>
  /// A publishing account (preset) known to AccountManager: the site it sends to, the sign-in that
  /// the site was given, where the media goes and in which encoding. Every change is notified, since
  /// the account panels follow them.
  /// </summary>
  public class Account : BaseNotifier
  {
    private Guid _ID;
    private string _PresetName;
    private Guid _SiteID;
    private MediaType _MediaType;
    private bool _IsDefault;
    private bool _IsReadOnly;
    private bool _CanSetMediaType;
    private bool _IsAuthenticated;
    private bool _IsAuthorized;
    private bool _IsAuthorizing;
    private bool _HasError;
    private string _ErrorMessage = string.Empty;
    private string _UserName = string.Empty;
    private string _Auth = string.Empty;
    private string _RemoteMediaLocation = string.Empty;
    private string _SiteName = string.Empty;
    private RenderPresetGroup _SelectedEncodingGroup;
    private RenderPreset _SelectedEncoding;
    private bool _RequiresClipsPreset;
    private bool _ClipsMediaTypeSelected;
    private Guid _SelectedClipsDependency;
    public Guid ID { get { return Get(ref _ID); } set { Set(ref _ID, value, nameof(ID)); } }

    public string PresetName { get { return Get(ref _PresetName); } set { Set(ref _PresetName, value, nameof(PresetName)); } }

    public Guid SiteID { get { return Get(ref _SiteID); } set { Set(ref _SiteID, value, nameof(SiteID)); } }

    /// <summary>
    /// The name of the site (Site.Name), kept with the account.
    /// </summary>
    public string SiteName { get { return Get(ref _SiteName); } set { Set(ref _SiteName, value ?? string.Empty, nameof(SiteName)); } }

    public MediaType MediaType { get { return Get(ref _MediaType); } set { Set(ref _MediaType, value, nameof(MediaType)); } }

    /// <summary>
    /// A default account is selected on the queue items that it is added to.
    /// </summary>
    public bool IsDefault { get { return Get(ref _IsDefault); } set { Set(ref _IsDefault, value, nameof(IsDefault)); } }

    public bool IsReadOnly { get { return Get(ref _IsReadOnly); } set { Set(ref _IsReadOnly, value, nameof(IsReadOnly)); } }

    /// <summary>
    /// Whether the account may publish both clips and stills, so that its media type can be chosen.
    /// </summary>
    public bool CanSetMediaType { get { return Get(ref _CanSetMediaType); } set { Set(ref _CanSetMediaType, value, nameof(CanSetMediaType)); } }

    /// <summary>
    /// The account is ready to publish: signed in and fully configured.
    /// </summary>
    public bool IsAuthenticated { get { return Get(ref _IsAuthenticated); } set { Set(ref _IsAuthenticated, value, nameof(IsAuthenticated)); } }

    /// <summary>
    /// The site accepted the sign-in.
    /// </summary>
    public bool IsAuthorized { get { return Get(ref _IsAuthorized); } set { Set(ref _IsAuthorized, value, nameof(IsAuthorized)); } }

    /// <summary>
    /// A sign-in with the site is under way.
    /// </summary>
    public bool IsAuthorizing { get { return Get(ref _IsAuthorizing); } set { Set(ref _IsAuthorizing, value, nameof(IsAuthorizing)); } }

    public bool HasError { get { return Get(ref _HasError); } set { Set(ref _HasError, value, nameof(HasError)); } }

    public string ErrorMessage { get { return Get(ref _ErrorMessage); } set { Set(ref _ErrorMessage, value, nameof(ErrorMessage)); } }

    public string UserName { get { return Get(ref _UserName); } set { Set(ref _UserName, value, nameof(UserName)); } }

    /// <summary>
    /// The password or token of the sign-in.
    /// </summary>
    public string Auth { get { return Get(ref _Auth); } set { Set(ref _Auth, value, nameof(Auth)); } }

    /// <summary>
    /// Where the media goes: a folder, an FTP path, or the SMTP settings of an e-mail account.
    /// </summary>
    public string RemoteMediaLocation { get { return Get(ref _RemoteMediaLocation); } set { Set(ref _RemoteMediaLocation, value, nameof(RemoteMediaLocation)); } }

    public RenderPresetGroup SelectedEncodingGroup { get { return Get(ref _SelectedEncodingGroup); } set { Set(ref _SelectedEncodingGroup, value, nameof(SelectedEncodingGroup)); } }

    public RenderPreset SelectedEncoding { get { return Get(ref _SelectedEncoding); } set { Set(ref _SelectedEncoding, value, nameof(SelectedEncoding)); } }

    /// <summary>
    /// The site needs a clips preset chosen (SelectedClipsDependency) when the account publishes
    /// clips (ClipsMediaTypeSelected).
    /// </summary>
    public bool RequiresClipsPreset { get { return Get(ref _RequiresClipsPreset); } set { Set(ref _RequiresClipsPreset, value, nameof(RequiresClipsPreset)); } }

    public bool ClipsMediaTypeSelected { get { return Get(ref _ClipsMediaTypeSelected); } set { Set(ref _ClipsMediaTypeSelected, value, nameof(ClipsMediaTypeSelected)); } }

    public Guid SelectedClipsDependency { get { return Get(ref _SelectedClipsDependency); } set { Set(ref _SelectedClipsDependency, value, nameof(SelectedClipsDependency)); } }

    /// <summary>
    /// The account as PublishingServices saves it. The sign-in's password or token is not written.
    /// </summary>
    public XElement Serialize()
    {
      XElement element = new XElement("account"
        , new XAttribute("id", ID)
        , new XAttribute("siteid", SiteID)
        , new XAttribute("mediatype", MediaTypeName(MediaType))
        , new XAttribute("default", IsDefault.ToString().ToLower())
        , new XAttribute("readonly", IsReadOnly.ToString().ToLower())
        );

      if (!string.IsNullOrEmpty(PresetName))
      { element.Add(new XAttribute("presetname", PresetName)); }

      if (!string.IsNullOrEmpty(SiteName))
      { element.Add(new XAttribute("sitename", SiteName)); }

      if (!string.IsNullOrEmpty(UserName))
      { element.Add(new XAttribute("username", UserName)); }

      if (!string.IsNullOrEmpty(RemoteMediaLocation))
      { element.Add(new XAttribute("remotemedialocation", RemoteMediaLocation)); }

      if (SelectedEncodingGroup != null)
      { element.Add(new XAttribute("encodinggroup", SelectedEncodingGroup.Name)); }

      if (SelectedEncoding != null)
      { element.Add(SelectedEncoding.Serialize()); }

      return element;
    }

    /// <summary>
    /// Takes the settings that Serialize wrote (an edited copy's, or a saved account's): what the
    /// element holds replaces the account's values; what it leaves out is left as it is. The
    /// encoding group is found among PublishingServices.RenderPresets by name, the encoding in that
    /// group by name (else the encoding as written). The sign-in's state is not part of it.
    /// </summary>
    public void Reload(XElement element)
    {
      if (element == null)
      { return; }

      if (Guid.TryParse((string)element.Attribute("id"), out Guid id))
      { ID = id; }

      if (Guid.TryParse((string)element.Attribute("siteid"), out Guid siteId))
      { SiteID = siteId; }

      if (Enum.TryParse((string)element.Attribute("mediatype"), true, out MediaType mediaType))
      { MediaType = mediaType; }

      if (bool.TryParse((string)element.Attribute("default"), out bool isDefault))
      { IsDefault = isDefault; }

      if (bool.TryParse((string)element.Attribute("readonly"), out bool isReadOnly))
      { IsReadOnly = isReadOnly; }

      if (element.Attribute("presetname") != null)
      { PresetName = (string)element.Attribute("presetname"); }

      if (element.Attribute("sitename") != null)
      { SiteName = (string)element.Attribute("sitename"); }

      if (element.Attribute("username") != null)
      { UserName = (string)element.Attribute("username"); }

      if (element.Attribute("remotemedialocation") != null)
      { RemoteMediaLocation = (string)element.Attribute("remotemedialocation"); }

      string groupName = (string)element.Attribute("encodinggroup");
      if (groupName != null)
      {
        SelectedEncodingGroup = PublishingServices.RenderPresets.FirstOrDefault(group => group != null && group.Name == groupName);
      }

      XElement format = element.Element("format");
      if (format != null)
      {
        RenderPreset written = RenderPreset.Create(format);
        RenderPreset known = SelectedEncodingGroup?.Collection.FirstOrDefault(preset => preset != null && preset.Name == written.Name);
        SelectedEncoding = known ?? written;
      }
    }

    private static string MediaTypeName(MediaType mediaType)
    {
      // Written by value, as the names Clip and Still are the same values as Clips and Stills.
      return mediaType == MediaType.Clips ? "Clips" : mediaType == MediaType.Stills ? "Stills" : "Both";
    }
  }
}
