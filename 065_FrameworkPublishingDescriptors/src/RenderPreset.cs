using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Framework.Publishing.Descriptors
{
  /// <summary>
  /// RenderPreset class to handle single format we can download/transcode to
  /// </summary>
  public sealed class RenderPreset : BaseNotifier
  {
    #region Properties

    private string _Name = string.Empty;
    private bool _IsPal = false;
    private bool _IsNTSC = false;
    /// <summary>
    /// -1 means no channel limit is set. Serialize omits the attribute in that case.
    /// </summary>
    private int _MaxChannels = -1;
    private string _Ext = string.Empty;
    private string _Options = string.Empty;
    private string _NV_Options = string.Empty;
    private string _QSV_Options = string.Empty;

    /// <summary>
    /// Gets or sets friendly name of the format
    /// </summary>
    public string Name
    {
      get
      {
        string name = string.Empty;
        lock (SyncContext)
        {
          name = _Name;
        }

        return name;
      }
      set
      {
        string old = Name;
        lock (SyncContext)
        {
          _Name = value;
        }

        if (ForceNotifications || Name != old)
        { NotifyPropertyChanged(nameof(Name)); }
      }
    }

    /// <summary>
    /// Gets or sets target encoding type
    /// </summary>
    public string Encoding { get; private set; }

    /// <summary>
    /// Sort key used by Comparer for the second ordering step.
    /// </summary>
    public string DisplayText { get { return Name; } }

    /// <summary>
    /// Gets or sets extension associated with the preset
    /// </summary>
    public string Ext
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _Ext;
        }

        return result;
      }
      set
      {
        string old = Ext;
        lock (SyncContext)
        {
          _Ext = value;
        }

        if (ForceNotifications || Ext != old)
        { NotifyPropertyChanged(nameof(Ext)); }
      }
    }

    /// <summary>
    /// Gets or sets maximum number of channels for this preset
    /// </summary>
    public int MaxChannels
    {
      get
      {
        int result = -1;
        lock (SyncContext)
        {
          result = _MaxChannels;
        }

        return result;
      }
      set
      {
        int old = MaxChannels;
        lock (SyncContext)
        {
          _MaxChannels = value;
        }

        if (ForceNotifications || MaxChannels != old)
        { NotifyPropertyChanged(nameof(MaxChannels)); }
      }
    }

    /// <summary>
    /// Gets or sets options passed to transcoding engine
    /// </summary>
    public string Options
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _Options;
        }

        return result;
      }
      set
      {
        string old = Options;
        lock (SyncContext)
        {
          _Options = value;
        }

        if (ForceNotifications || Options != old)
        { NotifyPropertyChanged(nameof(Options)); }
      }
    }

    /// <summary>
    /// Gets or sets options passed to transcoding engine for NVIDIA 
    /// </summary>
    public string NV_Options
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _NV_Options;
        }

        return result;
      }
      set
      {
        string old = NV_Options;
        lock (SyncContext)
        {
          _NV_Options = value;
        }

        if (ForceNotifications || NV_Options != old)
        { NotifyPropertyChanged(nameof(NV_Options)); }
      }
    }

    /// <summary>
    /// Gets or sets options passed to transcoding engine QSV
    /// </summary>
    public string QSV_Options
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _QSV_Options;
        }

        return result;
      }
      set
      {
        string old = QSV_Options;
        lock (SyncContext)
        {
          _QSV_Options = value;
        }

        if (ForceNotifications || QSV_Options != old)
        { NotifyPropertyChanged(nameof(QSV_Options)); }
      }
    }

    /// <summary>
    /// Gets or sets preset format as PAL
    /// </summary>
    public bool IsPAL
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsPal;
        }

        return result;
      }
      // Private, so this can only be set from the format attribute in Load. The same holds for
      // IsNTSC.
      private set
      {
        bool old = IsPAL;
        lock (SyncContext)
        {
          _IsPal = value;
        }

        if (ForceNotifications || IsPAL != old)
        { NotifyPropertyChanged(nameof(IsPAL)); }
      }
    }
    /// <summary>
    /// Gets or sets preset format as NTSC
    /// </summary>
    public bool IsNTSC
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsNTSC;
        }

        return result;
      }
      private set
      {
        bool old = IsNTSC;
        lock (SyncContext)
        {
          _IsNTSC = value;
        }

        if (ForceNotifications || IsNTSC != old)
        { NotifyPropertyChanged(nameof(IsNTSC)); }
      }
    }
    /// <summary>
    /// Gets or sets the program that renders with the preset (the replay launcher's presets name
    /// ffmpeg.exe, ffmbc.exe or the product's transcoder)
    /// </summary>
    public string Executable { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the session format the replay launcher's preset is for: "Any", "PAL", "NTSC"
    /// or a format's short name
    /// </summary>
    public string SessionFormat { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the name of the ffmpeg preset file (without .ffpreset) that the preset adds
    /// </summary>
    public string FFpreset { get; set; } = string.Empty;

    #endregion // Properties

    #region Constructors

    /// <summary>
    /// Default contructor
    /// </summary>
    public RenderPreset()
    {
      Ext = string.Empty;
      Name = string.Empty;
      Options = string.Empty;
      NV_Options = string.Empty;
      QSV_Options = string.Empty;
      // Restates the unset default of -1.
      MaxChannels = -1;
    }

    #endregion // Constructor

    #region Methods

    /// <summary>
    /// Loads RenderPreset object from serialized xml element
    /// </summary>
    /// <param name="element">element to load from</param>
    public void Load(XElement element)
    {
      // Anything other than a format element is ignored, and the preset keeps its current values.
      if (element == null || element.Name.LocalName != "format")
      { return; }

      // Reset first, so a reloaded preset does not keep an encoder from an earlier load.
      Encoding = string.Empty;
      if (element.HasAttribute("name"))
      {
        Name = element.GetValueFromAttribute<string>("name");
        // Old labels are renamed as they are loaded. For example, "Source Format, 3Mbps" becomes
        // "3 Mbps". Names without an entry stay as they are.
        if (RemappedValues.ContainsKey(Name))
        {
          Name = RemappedValues[Name];
        }
      }

      if (element.HasAttribute("ext"))
      { Ext = element.GetValueFromAttribute<string>("ext"); }

      // Both "Options" and "options" are read. When both exist, the lowercase one is read later
      // and wins. Serialize writes only the lowercase form.
      if (element.HasAttribute("Options"))
      { Options = element.GetValueFromAttribute<string>("Options"); }

      if (element.HasAttribute("encoder"))
      { Encoding = element.GetValueFromAttribute<string>("encoder"); }

      if (element.HasAttribute("format"))
      {
        string format = element.GetValueFromAttribute<string>("format");
        // Matched without regard to case. Any other value clears both flags.
        IsPAL = string.Compare(format, "pal", true) == 0;
        IsNTSC = string.Compare(format, "ntsc", true) == 0;
      }

      if (element.HasAttribute("options"))
      {
        Options = element.GetValueFromAttribute<string>("options");
        // With no explicit encoder, any options attribute implies "ffmpeg". The exception is when
        // Options holds the marker value compared here. The check uses Options, including for the
        // NV and QSV branches below.
        if (string.IsNullOrEmpty(Encoding) && Options != "###NEWTEKFILECOPY###")
        { Encoding = "ffmpeg"; }
      }

      if (element.HasAttribute("nv_options"))
      {
        NV_Options = element.GetValueFromAttribute<string>("nv_options");
        if (string.IsNullOrEmpty(Encoding) && Options != "###NEWTEKFILECOPY###")
        { Encoding = "ffmpeg"; }
      }

      if (element.HasAttribute("qsv_options"))
      {
        QSV_Options = element.GetValueFromAttribute<string>("qsv_options");
        if (string.IsNullOrEmpty(Encoding) && Options != "###NEWTEKFILECOPY###")
        { Encoding = "ffmpeg"; }
      }

      if (element.HasAttribute("max_channels"))
      {
        string numChannels = element.GetValueFromAttribute<string>("max_channels");
        int channels = -1;

        // An empty attribute leaves MaxChannels unchanged. Text that does not parse sets it to 0,
        // because TryParse writes 0 on failure; for example, "abc" gives 0, not -1.
        if (!string.IsNullOrEmpty(numChannels))
        {
          int.TryParse(numChannels, out channels);
          MaxChannels = channels;
        }
      }
    }

    /// <summary>
    /// Serializs RenderPreset to XElement object
    /// </summary>
    public XElement Serialize()
    {
      XElement preset = new XElement("format");
      if (!string.IsNullOrEmpty(Name))
      { preset.Add(new XAttribute("name", Name)); }

      if (!string.IsNullOrEmpty(Ext))
      { preset.Add(new XAttribute("ext", Ext)); }

      if (!string.IsNullOrEmpty(Encoding))
      { preset.Add(new XAttribute("encoder", Encoding)); }

      if (!string.IsNullOrEmpty(Options))
      { preset.Add(new XAttribute("options", Options)); }

      if (!string.IsNullOrEmpty(NV_Options))
      { preset.Add(new XAttribute("nv_options", NV_Options)); }

      if (!string.IsNullOrEmpty(QSV_Options))
      { preset.Add(new XAttribute("qsv_options", QSV_Options)); }

      if (IsPAL)
      { preset.Add(new XAttribute("format", "pal")); }
      else if (IsNTSC)
      { preset.Add(new XAttribute("format", "ntsc")); }

      // 0 is written because it is a real limit. Only the negative unset value is left out.
      if (MaxChannels >= 0)
      { preset.Add(new XAttribute("max_channels", MaxChannels)); }

      return preset;
    }

    /// <summary>
    /// Compares two RenderPresets for UI Sorting purposes
    /// </summary>
    public static int Comparer(RenderPreset left, RenderPreset right)
    {
      // The same instance, including two nulls, compares equal without touching members.
      if (object.ReferenceEquals(left, right))
      {
        return 0;
      }
      // Ordered by extension without regard to case, then by display text. The text comparison is
      // ordinal and clamped to -1, 0 or 1. Both results are always computed, but the text result
      // is used only when the extensions tie.
      int result = string.Compare(left.Ext, right.Ext, true);
      int alphaCompare = string.CompareOrdinal(left.DisplayText, right.DisplayText);
      alphaCompare = alphaCompare > 0 ? 1 : alphaCompare < 0 ? -1 : 0;

      if (result != 0)
      {
        return result;
      }

      return alphaCompare;
    }

    /// <summary>
    /// Helper method
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static RenderPreset Create(XElement element)
    {
      // Load ignores an element with the wrong name, so this then returns a preset with default
      // values rather than null.
      RenderPreset result = new RenderPreset();
      result.Load(element);
      return result;
    }

    /// <summary>
    /// Maps old format labels to their current names. It is consulted only by Load, so files saved
    /// after loading hold the new names.
    /// </summary>
    private static Dictionary<string, string> RemappedValues = new Dictionary<string, string>
    {
      { "Source Format, 1Mbps","1 Mbps" },
      { "Scale to 480 Height, 1 Mbps", "1 Mbps (480p)" },
      { "Source Format, 3Mbps", "3 Mbps" },
      { "Scale to 720 Height, 3 Mbps","3 Mbps (720p)" },
      { "Source Format, 5Mbps","5 Mbps" },
      { "Source Format, 10Mbps", "10 Mbps" },
      { "Source Format, 15Mbps", "15 Mbps" },
    };
    #endregion // Methods
  }
}
