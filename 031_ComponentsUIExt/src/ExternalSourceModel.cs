/*
 * Holds the display state of an external source for UI binding. Most setters ignore an unchanged
 * value and otherwise raise PropertyChanged with the property name, and derived classes supply
 * Thumbnail. Changes to Name, DisplayCategory or InputSourceType rerun a teleconferencing check:
 * it maps the lowered name prefix to an application in a static registry and parses a caller
 * number into ParticipantIndex. The IsDisabled, SubDisplayCategory and DisplayItemLabel getters
 * are computed on every read. Region capture settings take precedence; otherwise the label may be
 * replaced by a participant name looked up on the application's dispatcher, and that lookup may
 * also update subgroup and disabled state.
 */
using Components.UI.Services.Interfaces.Entities;
using Framework.UI.Video.External;
using Framework.UI.Video.RegionCapture;
using Framework.UI.Video.Teleconferencing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Components.UI.Ext;

public abstract partial class ExternalSourceModel : INotifyPropertyChanged, ISourceBase
{
    /// <summary>
    /// Loaded once and shared by every instance and derived class.
    /// </summary>
    protected static readonly ImageSource VideoThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/Video.bmp", UriKind.Absolute));
    protected static readonly ImageSource AudioThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/Audio.bmp", UriKind.Absolute));
    protected static readonly ImageSource StillThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/Still.bmp", UriKind.Absolute));
    protected static readonly ImageSource DefaultThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/DefaultNdiThumbnail.png", UriKind.Absolute));
    protected static readonly ImageSource HardwareThumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Hardware_Icon.png", UriKind.Absolute));

    public abstract ImageSource Thumbnail { get; }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Handlers run synchronously on the calling thread, before the setter returns.
    /// </summary>
    protected virtual void NotifyPropertyChanged(string property)
    {
        if (PropertyChanged is not null)
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
    }

    /// <summary>
    /// Derived constructors run after this one, so their InputSourceType assignment of a different
    /// type triggers the teleconferencing check.
    /// </summary>
    public ExternalSourceModel()
    {
        InputSourceType = InputSourceType.None;
    }

    private InputSourceType m_InputSourceType;
    private bool m_isDisabled;
    private string? m_Name;
    private string? m_DisplayCategory;
    private string? m_SubDisplayCategory;
    private string? m_DisplayItemLabel;
    private bool m_IsFollow;
    private object? m_CurrentAudioInput;
    private object? m_CurrentVideoInput;
    private TypeEnum m_Type;
    private string? _ThumbnailFilename;
    private ComboFormatType m_ComboFormatType = ComboFormatType.None;
    private bool m_IsVideoSource;
    private bool m_IsCaptureApp;
    private bool m_IsTeleconferencingApp;
    private TeleconferencingApplication? m_teleconferencingApplication;
    private RegionCaptureSettings? m_RegionCaptureSettings;
    /// <summary>
    /// uint.MaxValue means no caller number has been parsed yet. A failed parse in
    /// CheckIfTeleconferencingApplication stores 0 instead.
    /// </summary>
    private uint m_participantIndex = uint.MaxValue;
    private string m_participantSubgroup = string.Empty;
    private bool m_isParticipantSubgrouped;
    private bool m_IsIpCameraSource;
    /// <summary>
    /// Keyed by lower-case name prefix and shared by all instances. TryAdd keeps the first
    /// application registered for a prefix.
    /// </summary>
    private static readonly ConcurrentDictionary<string, TeleconferencingApplication> _applications = new();

    /// <summary>
    /// Registers the single application known here, named after its prefix with "_app" appended.
    /// </summary>
    static ExternalSourceModel()
    {
        RegisterTeleconferencingApplication("zoom".ToLowerInvariant());
    }

    private static void RegisterTeleconferencingApplication(string prefix)
    {
        prefix = prefix.ToLowerInvariant();
        var application = new TeleconferencingApplication(prefix + "_app");
        _ = _applications.TryAdd(prefix, application);
    }

    /// <summary>
    /// Acts only for a named ExtSource whose category equals "local", ignoring case; otherwise all
    /// teleconferencing state is left as it was. The lookup key is the lowered, trimmed name up to
    /// the first "(". Example: "&lt;prefix&gt; (Caller 3)" yields the key "&lt;prefix&gt;"; the
    /// text after "caller" is " 3)", which trims to "3", so ParticipantIndex becomes 3.
    /// </summary>
    private void CheckIfTeleconferencingApplication()
    {
        if (!string.IsNullOrEmpty(Name) && InputSourceType == InputSourceType.ExtSource && DisplayCategory?.Equals("local", StringComparison.InvariantCultureIgnoreCase) == true)
        {
            var lowerName = Name.ToLowerInvariant().Trim();

            var part = lowerName.Split(new string[] { "(" }, StringSplitOptions.None)?.FirstOrDefault()?.Trim();
            if (!_applications.TryGetValue(part ?? string.Empty, out var application))
            {
                // An unregistered prefix clears the flags and the application but leaves
                // ParticipantIndex unchanged.
                IsTeleconferencingApp = false;
                TeleconferencingApplication = null;
                IsParticipantSubgrouped = false;
                ParticipantSubgroup = string.Empty;
            }
            else
            {
                IsTeleconferencingApp = true;
                TeleconferencingApplication = application;

                var suffix = lowerName.Split(new string[] { "caller" }, StringSplitOptions.None).Skip(1).FirstOrDefault()?.Trim(')')?.Trim();
                // With no "caller" part, or a non-numeric one, the application stays assigned but
                // the flag is cleared. The index becomes 0, because TryParse sets its out value to
                // 0 on failure.
                if (!uint.TryParse(suffix, out var index))
                    IsTeleconferencingApp = false;

                ParticipantIndex = index;
            }
        }
    }

    /// <summary>
    /// Returns null unless the source is a recognised teleconferencing app with an application
    /// assigned. Dispatcher.Invoke blocks the caller until the application's dispatcher runs the
    /// lookup. That lookup writes IsParticipantSubgrouped, ParticipantSubgroup and IsDisabled, so
    /// reading DisplayItemLabel can raise PropertyChanged.
    /// </summary>
    private string? GetCapturedParticipantName()
    {
        if (IsTeleconferencingApp && TeleconferencingApplication is not null)
            return TeleconferencingApplication.Dispatcher.Invoke(() =>
            {
                var lowerName = Name!.ToLowerInvariant().Trim();

                // A name containing "IxteZo Agent <n>" selects participants grouped under agent
                // n; the last space-separated token of the match is n.
                var teleconferencingAgentRegexp = AgentIdRegex();
                var teleconferencingAgentMatch = teleconferencingAgentRegexp.Match(lowerName);
                var maxParticipantCount = TeleconferencingApplication.MaxParticipantCount;
                if (teleconferencingAgentMatch.Success && int.TryParse(teleconferencingAgentMatch.Value.Split(' ').Last().Trim(), out var agentId))
                {
                    IsParticipantSubgrouped = true;

                    var grouped = TeleconferencingApplication.Participants.Where(x => x.AgentId == agentId);
                    // The subgroup comes from the agent's first participant in list order, while
                    // the participant itself is matched on ParticipantIndex. A missing or unnamed
                    // match disables the source.
                    ParticipantSubgroup = grouped.FirstOrDefault()?.SubGroup;
                    var participant = grouped.FirstOrDefault(x => x.ParticipantIndex == ParticipantIndex);

                    IsDisabled = IsParticipantSubgrouped && string.IsNullOrEmpty(participant?.ParticipantName);

                    return participant?.ParticipantName;
                }
                else
                {
                    // Ungrouped participants are counted from the top. With MaxParticipantCount 10
                    // and ParticipantIndex 3, the participant whose index is 7 is picked.
                    var participant = TeleconferencingApplication.Participants
                        .Where(x => string.IsNullOrEmpty(x.SubGroup))
                        .FirstOrDefault(x =>
                        {
                            return maxParticipantCount - x.ParticipantIndex == ParticipantIndex;
                        });

                    // The application created in the static constructor has this name, so its
                    // non-agent sources are marked as subgrouped under the localized Main string.
                    if (TeleconferencingApplication.Name.Equals("zoom_app", StringComparison.OrdinalIgnoreCase))
                    {
                        IsParticipantSubgrouped = true;
                        ParticipantSubgroup = Framework.UI.Localization.Strings.Main;
                    }

                    return participant?.ParticipantName;
                }
            });
        else
            return null;
    }

    public InputSourceType InputSourceType
    {
        get => m_InputSourceType;
        set
        {
            if (m_InputSourceType == value)
                return;

            m_InputSourceType = value;

            // Detection runs before notifying, so handlers already see the updated
            // teleconferencing flags.
            CheckIfTeleconferencingApplication();

            NotifyPropertyChanged(nameof(InputSourceType));
        }
    }

    public bool IsDisabled
    {
        // With region capture active, the settings decide from the stored raw label and the stored
        // flag is ignored. Otherwise the source is also disabled while it is subgrouped without a
        // subgroup name. PropertyChanged fires only when the stored flag changes, not when the
        // computed parts do.
        get => m_RegionCaptureSettings == null ? m_isDisabled || (IsParticipantSubgrouped && string.IsNullOrEmpty(ParticipantSubgroup)) : m_RegionCaptureSettings.IsRegionDisabled(m_DisplayItemLabel!);
        set
        {
            if (m_isDisabled == value)
                return;

            m_isDisabled = value;

            NotifyPropertyChanged(nameof(IsDisabled));
        }
    }

    public string? Name
    {
        get => m_Name;
        set
        {
            if (m_Name == value)
                return;

            m_Name = value;

            // Same order as InputSourceType: detection runs before notifying.
            CheckIfTeleconferencingApplication();

            NotifyPropertyChanged(nameof(Name));
        }
    }

    public string? DisplayCategory
    {
        get => m_DisplayCategory;
        set
        {
            if (m_DisplayCategory == value)
                return;

            m_DisplayCategory = value;

            CheckIfTeleconferencingApplication();

            NotifyPropertyChanged(nameof(DisplayCategory));
        }
    }

    public string? SubDisplayCategory
    {
        // With region capture active, the active preset name replaces the stored sub-category. The
        // setter still only compares and stores the field.
        get => m_RegionCaptureSettings != null ? m_RegionCaptureSettings.ActivePresetName : m_SubDisplayCategory;
        set
        {
            if (m_SubDisplayCategory == value)
                return;

            m_SubDisplayCategory = value;
            NotifyPropertyChanged(nameof(SubDisplayCategory));
        }
    }

    public string? DisplayItemLabel
    {
        // Region settings map the stored label to a custom region name. Otherwise a non-empty
        // participant name wins over the stored label, and each such read may make a blocking
        // dispatcher call.
        get
        {
            if (m_RegionCaptureSettings != null)
                return m_RegionCaptureSettings.GetCustomRegionName(m_DisplayItemLabel!);
            else
            {
                var zoomName = GetCapturedParticipantName();

                if (!string.IsNullOrEmpty(zoomName))
                    return zoomName;
                else
                    return m_DisplayItemLabel;
            }
        }
        set
        {
            if (m_DisplayItemLabel == value)
                return;

            m_DisplayItemLabel = value;
            NotifyPropertyChanged(nameof(DisplayItemLabel));
        }
    }

    public bool IsFollow
    {
        get => m_IsFollow;
        set
        {
            if (m_IsFollow == value)
                return;

            m_IsFollow = value;
            NotifyPropertyChanged(nameof(IsFollow));
        }
    }

    public virtual string? WebControlUrl
    {
        get => null;
        set
        {
            //keep setter to allow xml serialization
        }
    }

    public virtual bool IsWebRtc
    {
        get => false;
        set
        {
            //keep Setter to allow xml serialization
        }
    }

    public virtual bool SupportsAutoColor
    {
        get => true;
        set
        {
            //keep Setter to allow xml serialization
        }
    }

    public virtual bool PTZ
    {
        get => false;
        set
        {
            //keep Setter to allow xml serialization
        }
    }

    /// <summary>
    /// These auto-properties, like Online, raise no PropertyChanged.
    /// </summary>
    public int LocalHardwareInNumber { get; set; }

    public string? URL { get; set; }

    /// <summary>
    /// Here == on object compares references, so a different boxed copy of an equal value still
    /// counts as a change and notifies.
    /// </summary>
    public object? CurrentAudioInput
    {
        get => m_CurrentAudioInput;
        set
        {
            if (m_CurrentAudioInput == value)
                return;

            m_CurrentAudioInput = value;
            NotifyPropertyChanged("CurrentAudioInput");
        }
    }

    public object? CurrentVideoInput
    {
        get => m_CurrentVideoInput;
        set
        {
            if (m_CurrentVideoInput == value)
                return;

            m_CurrentVideoInput = value;
            NotifyPropertyChanged("CurrentVideoInput");
        }
    }

    public TypeEnum Type
    {
        get => m_Type;
        set
        {
            if (m_Type == value)
                return;

            m_Type = value;
            NotifyPropertyChanged(nameof(Type));
        }
    }

    /// <summary>
    /// Unlike the surrounding properties, this raises no PropertyChanged.
    /// </summary>
    public string? ThumbnailFilename
    {
        get => _ThumbnailFilename;
        set => _ThumbnailFilename = value;
    }

    public ComboFormatType ComboFormatType
    {
        get => m_ComboFormatType;
        set
        {
            if (m_ComboFormatType == value)
                return;

            m_ComboFormatType = value;

            NotifyPropertyChanged(nameof(ComboFormatType));
        }
    }

    public bool IsVideoSource
    {
        get => m_IsVideoSource;
        set
        {
            if (m_IsVideoSource == value)
                return;

            m_IsVideoSource = value;
            NotifyPropertyChanged(nameof(IsVideoSource));
        }
    }

    public bool IsCaptureApp
    {
        get => m_IsCaptureApp;
        set
        {
            if (m_IsCaptureApp == value)
                return;

            m_IsCaptureApp = value;
            NotifyPropertyChanged(nameof(IsCaptureApp));
        }
    }

    public bool IsTeleconferencingApp
    {
        get => m_IsTeleconferencingApp;
        set
        {
            if (m_IsTeleconferencingApp == value)
                return;

            m_IsTeleconferencingApp = value;
            NotifyPropertyChanged(nameof(IsTeleconferencingApp));
        }
    }

    /// <summary>
    /// Assigned by the check from the shared registry, so sources with the same prefix share one
    /// application object.
    /// </summary>
    public TeleconferencingApplication? TeleconferencingApplication
    {
        get => m_teleconferencingApplication;
        set
        {
            if (m_teleconferencingApplication == value)
                return;

            m_teleconferencingApplication = value;
            NotifyPropertyChanged(nameof(TeleconferencingApplication));
        }
    }

    public RegionCaptureSettings? RegionCaptureSettings

    {
        get => m_RegionCaptureSettings;
        set
        {
            if (m_RegionCaptureSettings == value)
                return;

            m_RegionCaptureSettings = value;
            NotifyPropertyChanged(nameof(RegionCaptureSettings));
        }
    }

    public uint ParticipantIndex
    {
        get => m_participantIndex;
        set
        {
            if (m_participantIndex == value)
                return;

            m_participantIndex = value;
            NotifyPropertyChanged(nameof(ParticipantIndex));
        }
    }

    public string ParticipantSubgroup
    {
        get => m_participantSubgroup;
        set
        {
            if (m_participantSubgroup == value)
                return;

            m_participantSubgroup = value;
            NotifyPropertyChanged(nameof(ParticipantSubgroup));
        }
    }

    public bool IsParticipantSubgrouped
    {
        get => m_isParticipantSubgrouped;
        set
        {
            if (m_isParticipantSubgrouped == value)
                return;

            m_isParticipantSubgrouped = value;
            NotifyPropertyChanged(nameof(IsParticipantSubgrouped));
        }
    }

    public bool IsIpCameraSource
    {
        get => m_IsIpCameraSource;
        set
        {
            if (value == m_IsIpCameraSource)
                return;

            m_IsIpCameraSource = value;
            NotifyPropertyChanged(nameof(IsIpCameraSource));
        }
    }

    public bool Online { get; set; }

    /// <summary>
    /// Source-generated, case-insensitive match for the agent label followed by one or more digits.
    /// GetCapturedParticipantName runs it on the lowered name.
    /// </summary>
    [GeneratedRegex("IxteZo Agent \\d+", RegexOptions.IgnoreCase)]
    private static partial Regex AgentIdRegex();
}
