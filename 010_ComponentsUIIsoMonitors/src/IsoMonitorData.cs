/*
 * Holds one iso monitor's display and source settings as WPF dependency properties on a
 * DpSerializer base that is given a save name. Every instance also shares one static
 * LivePanelData, which the static constructor loads from the session handler or creates fresh. The
 * instance constructor maps an index-plus-bus pair to an IsoSource value, but only when no
 * IsoSource is set yet. ResetSource returns the source-related properties to their registered
 * defaults. Switching BusFollowing to Preview turns off tracking, hot spots and the checkerboard.
 */
using Components.UI.Config;
using Components.UI.VideoControls.LivePanel;
using System.Windows;

namespace Components.UI.IsoMonitors;

public class IsoMonitorData : DpSerializer
{
    /// <summary>
    /// Shared by every IsoMonitorData instance and assigned once by the static constructor, so it
    /// is ready before any instance or static member is used.
    /// </summary>
    public static LivePanelData TheLivePanelData { get; set; }
    /// <summary>
    /// The boolean flags below default to false unless their metadata passes true; HasVuMeters and
    /// HasTallyBorders are the exceptions.
    /// </summary>
    public static readonly DependencyProperty ShowsMesCleanProperty = DependencyProperty
        .Register("ShowsMesClean", typeof(bool), typeof(IsoMonitorData),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ShowsAlphaProperty = DependencyProperty
        .Register("ShowsAlpha", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty ShowsIllegalColorsProperty = DependencyProperty
       .Register("ShowsIllegalColors", typeof(bool), typeof(IsoMonitorData),
       new UIPropertyMetadata(false));

    public static readonly DependencyProperty HasCheckerboardProperty = DependencyProperty
        .Register("HasCheckerboard", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty HasTitleSafeProperty = DependencyProperty
        .Register("HasTitleSafe", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty Has43SafeProperty = DependencyProperty
        .Register("Has43Safe", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty HasSquareSafeProperty = DependencyProperty
       .Register("HasSquareSafe", typeof(bool), typeof(IsoMonitorData),
       new PropertyMetadata(false));

    public static readonly DependencyProperty Has916SafeProperty = DependencyProperty
        .Register("Has916Safe", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(false));

    public static readonly DependencyProperty HasCenterCrossProperty = DependencyProperty
        .Register("HasCenterCross", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    /// <summary>
    /// Defaults to true, so VU meters are shown unless turned off.
    /// </summary>
    public static readonly DependencyProperty HasVuMetersProperty = DependencyProperty
        .Register("HasVuMeters", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(true));

    public static readonly DependencyProperty HasExtraChannelsVuMetersProperty = DependencyProperty
        .Register("HasExtraChannelsVuMeters", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(false));

    /// <summary>
    /// Registered as "Has16VUMetersProperty", while the wrapper is Has16VU; any lookup by property
    /// name must use the registered string. The two registrations that follow use the same pattern.
    /// </summary>
    public static readonly DependencyProperty Has16VUMetersProperty = DependencyProperty
        .Register("Has16VUMetersProperty", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(false));

    public static readonly DependencyProperty Has2VUMetersProperty = DependencyProperty
        .Register("Has2VUMetersProperty", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(false));

    public static readonly DependencyProperty HasNoVUMetersProperty = DependencyProperty
        .Register("HasNoVUMetersProperty", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(false));

    /// <summary>
    /// Defaults to true, so tally borders are drawn unless turned off.
    /// </summary>
    public static readonly DependencyProperty HasTallyBordersProperty = DependencyProperty
        .Register("HasTallyBorders", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(true));

    public static readonly DependencyProperty IsHorizontalFlippedProperty = DependencyProperty
        .Register("IsHorizontalFlipped", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty IsTrackingVisibleProperty = DependencyProperty
       .Register("IsTrackingVisible", typeof(bool), typeof(IsoMonitorData),
       new UIPropertyMetadata(false));

    public static readonly DependencyProperty AreHotSpotsVisibleProperty = DependencyProperty
       .Register("AreHotSpotsVisible", typeof(bool), typeof(IsoMonitorData),
       new UIPropertyMetadata(false));

    public static readonly DependencyProperty ScopeTypeProperty = DependencyProperty
        .Register("ScopeType", typeof(ScopeType), typeof(IsoMonitorData),
        new UIPropertyMetadata(ScopeType.NotScope));

    public static readonly DependencyProperty ImagePathProperty = DependencyProperty
        .Register("ImagePath", typeof(string), typeof(IsoMonitorData),
        new UIPropertyMetadata(null));

    /// <summary>
    /// int.MinValue means no switcher index is set; the constructor's mapping test and ResetSource
    /// both depend on this value.
    /// </summary>
    public static readonly DependencyProperty SwitcherIoIndexProperty = DependencyProperty
        .Register("SwitcherIoIndex", typeof(int), typeof(IsoMonitorData),
        new UIPropertyMetadata(int.MinValue));

    /// <summary>
    /// OnBusFollowingChanged runs only when the stored value actually changes, not when the same
    /// bus is set again.
    /// </summary>
    public static readonly DependencyProperty BusFollowingProperty = DependencyProperty
        .Register("BusFollowing", typeof(IsoBus), typeof(IsoMonitorData),
        new UIPropertyMetadata(IsoBus.None, OnBusFollowingChanged));

    /// <summary>
    /// ResetSource restores this empty-string default, not null.
    /// </summary>
    public static readonly DependencyProperty CurrentScopesSourceProperty = DependencyProperty
        .Register("CurrentScopesSource", typeof(string), typeof(IsoMonitorData),
        new UIPropertyMetadata(""));

    public static readonly DependencyProperty IsoTypeProperty = DependencyProperty
        .Register("IsoType", typeof(IsoType), typeof(IsoMonitorData),
        new UIPropertyMetadata(IsoType.Unknown));

    public static readonly DependencyProperty IsoModeProperty = DependencyProperty
        .Register("IsoMode", typeof(IsoMode), typeof(IsoMonitorData),
        new UIPropertyMetadata(IsoMode.PreviewMonitor));

    public static readonly DependencyProperty IsFullScreenTimecodeProperty = DependencyProperty
        .Register("IsFullScreenTimecode", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty IsPtzPresetsPaneProperty = DependencyProperty
        .Register("IsPtzPresetsPane", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty IsFullScreenThumbnailProperty = DependencyProperty
        .Register("IsFullScreenThumbnail", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(false));

    public static readonly DependencyProperty IsFullScreenProperty = DependencyProperty
        .Register("IsFullScreen", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    public static readonly DependencyProperty IsoSourceProperty = DependencyProperty
        .Register("IsoSource", typeof(IsoSource), typeof(IsoMonitorData),
        new UIPropertyMetadata(IsoSource.None));

    /// <summary>
    /// -1 means no index; the constructor fills it only in the Input case.
    /// </summary>
    public static readonly DependencyProperty IsoSourceIndexProperty = DependencyProperty
        .Register("IsoSourceIndex", typeof(int), typeof(IsoMonitorData),
        new UIPropertyMetadata(-1));

    public static readonly DependencyProperty BlueOnlyProperty = DependencyProperty
        .Register("BlueOnly", typeof(bool), typeof(IsoMonitorData),
        new PropertyMetadata(false));

    public static readonly DependencyProperty IsIsoMonitorMacroButtonsProperty = DependencyProperty
        .Register("IsIsoMonitorMacroButtons", typeof(bool), typeof(IsoMonitorData),
        new UIPropertyMetadata(false));

    /// <summary>
    /// -1 means no preset selected; turning macro buttons off through the wrapper restores it.
    /// </summary>
    public static readonly DependencyProperty LivePanelPresetSelectionProperty = DependencyProperty
        .Register("LivePanelPresetSelection", typeof(int), typeof(IsoMonitorData),
         new PropertyMetadata(-1));

    /// <summary>
    /// Kept here so SaveName can return it without a dependency property; the same value is also
    /// passed to the base constructor.
    /// </summary>
    string m_SaveName;

    public IsoMonitorData(string saveName)
        : base(saveName)
    {
        m_SaveName = saveName;

        // Runs after the base constructor. With the registered defaults, SwitcherIoIndex is
        // int.MinValue and the test fails, so mapping only happens when SwitcherIoIndex holds
        // another value and IsoSource is still None.
        if (IsoSource == IsoSource.None && SwitcherIoIndex != int.MinValue)
        {
            // The bus picks the source, with the named buses checked first. For example,
            // BusFollowing MeFollow gives IsoSource.MeFollow, and any other bus except None gives
            // ColorGroup.
            if (BusFollowing == IsoBus.Preview)
                IsoSource = IsoSource.Preview;
            else if (BusFollowing == IsoBus.Program)
                IsoSource = IsoSource.Program;
            else if (BusFollowing == IsoBus.ProgramClean)
                IsoSource = IsoSource.ProgramClean;
            else if (BusFollowing == IsoBus.MePreview)
                IsoSource = IsoSource.MePreview;
            else if (BusFollowing == IsoBus.MeFollow)
                IsoSource = IsoSource.MeFollow;
            else if (BusFollowing != IsoBus.None)
                IsoSource = IsoSource.ColorGroup;
            else
            {
                // With no bus followed, the index is taken as a plain input. For example,
                // SwitcherIoIndex 3 gives IsoSource.Input with IsoSourceIndex 3.
                IsoSource = IsoSource.Input;
                IsoSourceIndex = SwitcherIoIndex;
            }
        }
    }

    /// <summary>
    /// Runs once, before the first use of the type, so every instance sees the same
    /// TheLivePanelData.
    /// </summary>
    static IsoMonitorData()
    {
        // Looks up the saved live-panel element under the same "saved-livepanel-data" key used as
        // the save name in the fallback branch.
        var node = Config.SessionHandler.GetSessionHandler().GetXmlElement("saved-livepanel-data");
        if (node is not null)
        {
            // Deserializes from the string form of the child LivePanelData element. Only this path
            // calls Init3; a freshly constructed object skips it.
            TheLivePanelData = LivePanelData.DeserializeToClassObject<LivePanelData>(node.Element("LivePanelData").ToString());
            TheLivePanelData.Init3();
        }
        else
            TheLivePanelData = new LivePanelData("saved-livepanel-data");

        // Clears Constructing on the container and on each entry of ListOfData in both branches,
        // after loading or creating is done.
        TheLivePanelData.Constructing = false;
        TheLivePanelData.ListOfData.ForEach(_ => _.Constructing = false);
    }

    public string ImagePath
    {
        get => (string)GetValue(ImagePathProperty);
        set => SetValue(ImagePathProperty, value);
    }

    public bool ShowsAlpha
    {
        get => (bool)GetValue(ShowsAlphaProperty);
        set => SetValue(ShowsAlphaProperty, value);
    }

    public bool HasCheckerboard
    {
        get => (bool)GetValue(HasCheckerboardProperty);
        set => SetValue(HasCheckerboardProperty, value);
    }

    public bool HasTallyBorders
    {
        get => (bool)GetValue(HasTallyBordersProperty);
        set => SetValue(HasTallyBordersProperty, value);
    }

    public bool HasTitleSafe
    {
        get => (bool)GetValue(HasTitleSafeProperty);
        set => SetValue(HasTitleSafeProperty, value);
    }

    public bool Has43Safe
    {
        get => (bool)GetValue(Has43SafeProperty);
        set => SetValue(Has43SafeProperty, value);
    }

    public bool HasCenterCross
    {
        get => (bool)GetValue(HasCenterCrossProperty);
        set => SetValue(HasCenterCrossProperty, value);
    }

    public bool HasSquareSafe
    {
        get => (bool)GetValue(HasSquareSafeProperty);
        set => SetValue(HasSquareSafeProperty, value);
    }

    public bool Has916Safe
    {
        get => (bool)GetValue(Has916SafeProperty);
        set => SetValue(Has916SafeProperty, value);
    }

    public bool HasVuMeters
    {
        get => (bool)GetValue(HasVuMetersProperty);
        set => SetValue(HasVuMetersProperty, value);
    }

    public bool HasExtraChannelsVuMeters
    {
        get => (bool)GetValue(HasExtraChannelsVuMetersProperty);
        set => SetValue(HasExtraChannelsVuMetersProperty, value);
    }

    /// <summary>
    /// Wrapper name differs from the registered name; XAML bindings by path use the wrapper name.
    /// </summary>
    public bool Has16VU
    {
        get => (bool)GetValue(Has16VUMetersProperty);
        set => SetValue(Has16VUMetersProperty, value);
    }

    public bool Has2VU
    {
        get => (bool)GetValue(Has2VUMetersProperty);
        set => SetValue(Has2VUMetersProperty, value);
    }

    public bool HasNoVU
    {
        get => (bool)GetValue(HasNoVUMetersProperty);
        set => SetValue(HasNoVUMetersProperty, value);
    }

    public bool IsHorizontalFlipped
    {
        get => (bool)GetValue(IsHorizontalFlippedProperty);
        set => SetValue(IsHorizontalFlippedProperty, value);
    }

    public bool IsTrackingVisible
    {
        get => (bool)GetValue(IsTrackingVisibleProperty);
        set => SetValue(IsTrackingVisibleProperty, value);
    }

    public bool AreHotSpotsVisible
    {
        get => (bool)GetValue(AreHotSpotsVisibleProperty);
        set => SetValue(AreHotSpotsVisibleProperty, value);
    }

    public bool ShowsIllegalColors
    {
        get => (bool)GetValue(ShowsIllegalColorsProperty);
        set => SetValue(ShowsIllegalColorsProperty, value);
    }

    public ScopeType ScopeType
    {
        get => (ScopeType)GetValue(ScopeTypeProperty);
        set => SetValue(ScopeTypeProperty, value);
    }

    public IsoBus BusFollowing
    {
        get => (IsoBus)GetValue(BusFollowingProperty);
        set => SetValue(BusFollowingProperty, value);
    }

    public string CurrentScopesSource
    {
        get => (string)GetValue(CurrentScopesSourceProperty);
        set => SetValue(CurrentScopesSourceProperty, value);
    }

    public IsoType IsoType
    {
        get => (IsoType)GetValue(IsoTypeProperty);
        set => SetValue(IsoTypeProperty, value);
    }

    public IsoMode IsoMode
    {
        get => (IsoMode)GetValue(IsoModeProperty);
        set => SetValue(IsoModeProperty, value);
    }

    public int SwitcherIoIndex
    {
        get => (int)GetValue(SwitcherIoIndexProperty);
        set => SetValue(SwitcherIoIndexProperty, value);
    }

    /// <summary>
    /// Read-only and not a dependency property, so it cannot be bound to or changed after
    /// construction.
    /// </summary>
    public string SaveName
    {
        get => m_SaveName;
    }

    public bool IsFullScreenTimecode
    {
        get => (bool)GetValue(IsFullScreenTimecodeProperty);
        set => SetValue(IsFullScreenTimecodeProperty, value);
    }

    public bool IsPtzPresetsPane
    {
        get => (bool)GetValue(IsPtzPresetsPaneProperty);
        set => SetValue(IsPtzPresetsPaneProperty, value);
    }

    /// <summary>
    /// The clearing logic lives only in this wrapper. A binding or direct SetValue on the property
    /// bypasses it and leaves LivePanelPresetSelection unchanged.
    /// </summary>
    public bool IsIsoMonitorMacroButtons
    {
        get => (bool)GetValue(IsIsoMonitorMacroButtonsProperty);
        set
        {
            SetValue(IsIsoMonitorMacroButtonsProperty, value);
            // Turning macro buttons off also drops any selected preset (-1); turning them on
            // leaves the selection as it was.
            if (!value)
                LivePanelPresetSelection = -1;
        }
    }

    public int LivePanelPresetSelection
    {
        get => (int)GetValue(LivePanelPresetSelectionProperty);
        set => SetValue(LivePanelPresetSelectionProperty, value);
    }

    public bool IsFullScreenThumbnail
    {
        get => (bool)GetValue(IsFullScreenThumbnailProperty);
        set => SetValue(IsFullScreenThumbnailProperty, value);
    }

    public bool IsFullScreen
    {
        get => (bool)GetValue(IsFullScreenProperty);
        set => SetValue(IsFullScreenProperty, value);
    }

    public IsoSource IsoSource
    {
        get => (IsoSource)GetValue(IsoSourceProperty);
        set => SetValue(IsoSourceProperty, value);
    }

    public int IsoSourceIndex
    {
        get => (int)GetValue(IsoSourceIndexProperty);
        set => SetValue(IsoSourceIndexProperty, value);
    }

    public bool BlueOnly
    {
        get => (bool)GetValue(BlueOnlyProperty);
        set => SetValue(BlueOnlyProperty, value);
    }

    public bool ShowsMesClean
    {
        get => (bool)GetValue(ShowsMesCleanProperty);
        set => SetValue(ShowsMesCleanProperty, value);
    }

    /// <summary>
    /// Resets only source-related settings. Overlays, safe areas, meters, tally borders, flip,
    /// BlueOnly, IsFullScreen and IsoSourceIndex keep their values.
    /// </summary>
    public void ResetSource()
    {
        ScopeType = ScopeType.NotScope;
        ImagePath = null;
        // Restores the int.MinValue sentinel, so a later constructor-style mapping test would fail
        // again.
        SwitcherIoIndex = int.MinValue;
        // Setting None can fire OnBusFollowingChanged, but None is not Preview, so no overlay
        // flags are cleared.
        BusFollowing = IsoBus.None;
        CurrentScopesSource = "";
        IsoSource = IsoSource.None;
        IsoType = IsoType.Unknown;
        IsoMode = IsoMode.PreviewMonitor;
        IsFullScreenTimecode = false;
        IsFullScreenThumbnail = false;
        IsPtzPresetsPane = false;
        // Goes through the wrapper so LivePanelPresetSelection is also reset to -1.
        IsIsoMonitorMacroButtons = false;
    }
    /// <summary>
    /// Only the Preview bus clears these flags; changing to any other bus leaves them untouched.
    /// They can be turned back on afterwards, since nothing re-checks the bus.
    /// </summary>
    private static void OnBusFollowingChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
        // Reads the new value through the instance wrapper; senders of any other type are ignored.
        if (sender is IsoMonitorData data)
        {
            if (data.BusFollowing == IsoBus.Preview)
            {
                data.IsTrackingVisible = false;
                data.AreHotSpotsVisible = false;
                data.HasCheckerboard = false;
            }
        }
    }
}
