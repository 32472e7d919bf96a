/*
 * Drives one monitor tile in a multiview: it holds an IsoMonitorData model, binds its mode, type,
 * source, source index, bus and switcher index two-way into dependency properties, and turns that
 * state into what the OpenGLPreview shows, what its labels read and which ControlTemplate fills
 * IsoContentControl. Changes arrive from switcher row callbacks, output routing, context menu and
 * shortcut messages, scopes settings and color groups, and almost all of them end in ProcessSource
 * followed by HandlePreviewRefresh, which copies overlay flags into the preview's window settings.
 * Output routing, output audio and the on-air input lists are static and shared by every instance.
 * IsoMonitorData must be assigned before most methods run, because they read it without null
 * checks; the first Loaded runs Init, and Cleanup runs when the control is unloaded with no Window
 * above it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using System.ComponentModel;
using System.Windows.Media.Imaging;
using Framework.UI;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.DDR.Interfaces;
using Components.UI.PTZ.Models;
using Components.UI.WindowedControls;
using Components.UI.Shortcuts;
using Components.UI.VideoControls.Interfaces;
using Components.UI.Switcher.Interfaces;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI.Converters;
using Framework.UI.Video.AutoColor;
using FrameWork.Versions.CLR;
using Framework.UI.Localization;

using Types = FrameWork.Data.Switcher.display_settings.Types;
using Components.UI.Styles;
using Components.UI.VideoControls.LivePanel;
using System.Collections.Generic;
using Constants = Components.UI.VideoControls.Interfaces.Constants;
using SwitcherConstants = Components.UI.Switcher.Interfaces.Constants;
using SwitcherType = Components.UI.Switcher.Interfaces.Constants.SwitcherType;

namespace Components.UI.IsoMonitors
{
    public partial class IsoMonitorLayout : System.Windows.Controls.UserControl, IHasIsoBar, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised only from SwitcherIoIndexChanged, for the computed Column and IsMeRow properties,
        /// which have no dependency property of their own to notify bindings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised at the end of Init, which runs on the first Loaded after construction or after
        /// each unload that reset m_initialized.
        /// </summary>
        public event EventHandler IsoInitialized;
        /// <summary>
        /// Raised from OnUnloaded only when the control has no Window ancestor, after Cleanup has
        /// already detached it.
        /// </summary>
        public event EventHandler IsoUnloaded;
        /// <summary>
        /// Forwarded from OpenGLPreview.Loaded with the preview, not this control, as sender.
        /// </summary>
        public event EventHandler PreviewLoaded;
        /// <summary>
        /// Raised on every ProcessSource pass, after the preview input and audio are chosen but
        /// before IsoType and the template are decided, whether or not the index actually changed.
        /// </summary>
        public event EventHandler SwitcherIndexChanged;
        public event EventHandler RequestOutputConfig; // raised when the output monitor config should be opened
        public event EventHandler RequestLivePanel; // raised when the Live Panel should be opened
        /// <summary>
        /// Raised by OpenConfig for typed monitors that are not program or output monitors;
        /// OpenConfig sets m_IsConfigOpen first, so overlays shown only during configuration appear
        /// until HandleConfigClosed is called.
        /// </summary>
        public event EventHandler<RequestIsoConfigArgs> RequestConfig;
        /// <summary>
        /// Raised by GrabClicked; the flag in GrabArgs depends on the Shift keys and on the product
        /// type.
        /// </summary>
        public event EventHandler<GrabArgs> RequestGrab;

        #endregion Events


        #region Dependency Properties

        /// <summary>
        /// Key that names this monitor in shortcut messages; OnLoaded copies it from
        /// IsoMonitorData.SaveName, and OnSourceMenuItemChecked and OnIsoMonitorSrcChanged ignore
        /// messages whose save name differs.
        /// </summary>
        public string SaveName
        {
            get { return (string)GetValue(SaveNameProperty); }
            set { SetValue(SaveNameProperty, value); }
        }

        /// <summary>
        /// ProcessSource binds this to the current column's CustomLongName; the registered default
        /// literal stays until a column is found.
        /// </summary>
        public string PanelDisplayName
        {
            get { return (string)GetValue(PanelDisplayNameProperty); }
            set { SetValue(PanelDisplayNameProperty, value); }
        }

        /// <summary>
        /// Bound by ProcessSource to a column's CustomLongName, or set to null for M/E sources,
        /// crosspoints and empty monitors.
        /// </summary>
        public string MonitorDisplaySuffix
        {
            get { return (string)GetValue(MonitorDisplaySuffixProperty); }
            set { SetValue(MonitorDisplaySuffixProperty, value); }
        }

        /// <summary>
        /// Receives localized bus names, M/E texts, color group descriptions, or a one-way binding
        /// to an output or crosspoint display name; a later plain assignment replaces any such
        /// binding with a local value.
        /// </summary>
        public string MonitorDisplayPrefix
        {
            get { return (string)GetValue(MonitorDisplayPrefixProperty); }
            set { SetValue(MonitorDisplayPrefixProperty, value); }
        }

        /// <summary>
        /// Comma-separated 1-based key numbers that a user DDR column has enabled, built in
        /// ProcessSource; null for every other kind of source.
        /// </summary>
        public string MonitorDisplayKeysSuffix
        {
            get { return (string)GetValue(MonitorDisplayKeysSuffixProperty); }
            set { SetValue(MonitorDisplayKeysSuffixProperty, value); }
        }

        /// <summary>
        /// Set by ProcessSource to the Id of the column the monitor currently shows.
        /// </summary>
        public string SwitcherIoName
        {
            get { return (string)GetValue(SwitcherIoNameProperty); }
            set { SetValue(SwitcherIoNameProperty, value); }
        }

        /// <summary>The view models of the layout's monitor rows (022's case display reads them).</summary>
        public System.Collections.Generic.List<IsoMonitorViewModel> IsoMonitorVMList { get; } = new System.Collections.Generic.List<IsoMonitorViewModel>();

        /// <summary>
        /// Network input list used by the dropdown and IP camera handlers; Cleanup sets it to null,
        /// after which those handlers skip it or would dereference null.
        /// </summary>
        public NetInput NetList
        {
            get { return (NetInput)GetValue(NetListProperty); }
            set { SetValue(NetListProperty, value); }
        }

        /// <summary>
        /// Each change runs OnInputPropertyChanged, which rebinds the preview's automation, AI,
        /// matte/crop and procamp flags to the new input.
        /// </summary>
        public Framework.UI.Video.IInput Input
        {
            get { return (Framework.UI.Video.IInput)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// IsoSource, IsoSourceIndex, BusFollowing, SwitcherIoIndex, IsoMode and IsoType are bound
        /// two-way to the same-named IsoMonitorData members in IsoMonitorDataChanged, so reading
        /// either side gives the same value once that binding exists.
        /// </summary>
        public static readonly DependencyProperty IsoSourceProperty = DependencyProperty.Register("IsoSource", typeof(IsoSource), typeof(IsoMonitorLayout), new UIPropertyMetadata(IsoSource.None));
        public static readonly DependencyProperty GearOpacityProperty = DependencyProperty.Register("GearOpacity", typeof(double), typeof(IsoMonitorLayout), new UIPropertyMetadata(0.0));
        /// <summary>
        /// -1 until a source index is bound; for outputs it indexes m_outputSources, for
        /// crosspoints it is the zero-based row.
        /// </summary>
        public static readonly DependencyProperty IsoSourceIndexProperty = DependencyProperty.Register("IsoSourceIndex", typeof(int), typeof(IsoMonitorLayout), new UIPropertyMetadata(-1));
        /// <summary>
        /// This and the other properties registered with OverlayCriteriaChanged re-run
        /// HandlePreviewRefresh on every change, so overlay flags follow them at once.
        /// </summary>
        public static readonly DependencyProperty IsAtLeastOneHotspotEnabledProperty = DependencyProperty.Register("IsAtLeastOneHotspotEnabled", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(false, OverlayCriteriaChanged));
        public static readonly DependencyProperty TrackingEnabledProperty = DependencyProperty.Register("TrackingEnabled", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(false, OverlayCriteriaChanged));
        public static readonly DependencyProperty SwitcherIoNameProperty = DependencyProperty.Register("SwitcherIoName", typeof(string), typeof(IsoMonitorLayout), new UIPropertyMetadata(""));
        public static readonly DependencyProperty NetListProperty = DependencyProperty.Register("NetList", typeof (NetInput), typeof (IsoMonitorLayout), new UIPropertyMetadata(null));
        public static readonly DependencyProperty PanelDisplayNameProperty = DependencyProperty.Register("PanelDisplayName", typeof(string), typeof(IsoMonitorLayout), new UIPropertyMetadata("IsoMonitorLayoutPanelDisplayName"));
        public static readonly DependencyProperty MonitorDisplayPrefixProperty = DependencyProperty.Register("MonitorDisplayPrefix", typeof(string), typeof(IsoMonitorLayout), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MonitorDisplaySuffixProperty = DependencyProperty.Register("MonitorDisplaySuffix", typeof(string), typeof(IsoMonitorLayout), new UIPropertyMetadata(""));
        public static readonly DependencyProperty MonitorDisplayKeysSuffixProperty = DependencyProperty.Register("MonitorDisplayKeysSuffix", typeof(string), typeof(IsoMonitorLayout), new UIPropertyMetadata(""));
        /// <summary>
        /// TimecodeOverlordChanged moves this monitor's timecode display from the old master to the
        /// new one.
        /// </summary>
        public static readonly DependencyProperty TimecodeControlOverlordProperty = DependencyProperty.Register("TimecodeControlOverlord", typeof(TimeCodeDisplay), typeof(IsoMonitorLayout), new UIPropertyMetadata(null, TimecodeOverlordChanged));
        public static readonly DependencyProperty DeckOverlordProperty = DependencyProperty.Register("DeckOverlord", typeof(IHasDeck), typeof(IsoMonitorLayout), new UIPropertyMetadata(null));
        public static readonly DependencyProperty FreezeCommandsProperty = DependencyProperty.Register("FreezeCommands", typeof(FreezeCommandMaster), typeof(IsoMonitorLayout), new UIPropertyMetadata(null));
        public static readonly DependencyProperty IsInteractiveProperty = DependencyProperty.Register("IsInteractive", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(true));
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register("Input", typeof(Framework.UI.Video.IInput), typeof(IsoMonitorLayout), new UIPropertyMetadata(null, OnInputPropertyChanged));
        public static readonly DependencyProperty IsAdjustingTrackingProperty = DependencyProperty.Register("IsAdjustingTracking", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(false, OverlayCriteriaChanged));
        public static readonly DependencyProperty IsAdjustingHotspotsProperty = DependencyProperty.Register("IsAdjustingHotspots", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(false, OverlayCriteriaChanged));
        public static readonly DependencyProperty IsColorPickingProperty = DependencyProperty.Register("IsColorPicking", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(false, OverlayCriteriaChanged));
        public static readonly DependencyProperty InputAutoColorConfigProperty = DependencyProperty.Register("InputAutoColorConfig", typeof(Framework.UI.Video.AutoColor.InputAutoColorConfig), typeof(IsoMonitorLayout), new UIPropertyMetadata(null));
        public static readonly DependencyProperty MaxLabelWidthProperty = DependencyProperty.Register("MaxLabelWidth", typeof(double), typeof(IsoMonitorLayout), new UIPropertyMetadata(0.0));
        /// <summary>
        /// Gates both tally indicators on the preview; it has no change callback, so a new value is
        /// applied on the next ProcessPreviewIndicator or ProcessProgramIndicator.
        /// </summary>
        public static readonly DependencyProperty ShowTallyProperty = DependencyProperty.Register("ShowTally", typeof(bool), typeof(IsoMonitorLayout), new PropertyMetadata(true));
        /// <summary>
        /// Recomputed from the spacer size in OpenGLSpacerSizeChanged and always kept between 2 and
        /// 4.
        /// </summary>
        public static readonly DependencyProperty NumPtzPresetRowsProperty = DependencyProperty.Register("NumPtzPresetRows", typeof(int), typeof(IsoMonitorLayout), new PropertyMetadata(2));
        public static readonly DependencyProperty NumPtzPresetColumnsProperty = DependencyProperty.Register("NumPtzPresetColumns", typeof(int), typeof(IsoMonitorLayout), new PropertyMetadata(2));
        /// <summary>
        /// When false, OpenContextMenu returns before wiring or showing any menu, which also
        /// disables the menu-driven shortcut toggles.
        /// </summary>
        public static readonly DependencyProperty HasContextMenuProperty = DependencyProperty.Register("HasContextMenu", typeof(bool), typeof(IsoMonitorLayout), new PropertyMetadata(true));
        /// <summary>
        /// Written only by updateReplayStatus from the matching record row.
        /// </summary>
        public static readonly DependencyProperty IsReplayEnabledProperty = DependencyProperty.Register("IsReplayEnabled", typeof(bool), typeof(IsoMonitorLayout), new PropertyMetadata(false));

        /// <summary>
        /// Master display this monitor's timecode display follows; both TimecodeOverlordChanged and
        /// the template swap in ProcessSource keep the slave registration on the current display.
        /// </summary>
        public TimeCodeDisplay TimecodeControlOverlord
        {
            get { return (TimeCodeDisplay)GetValue(TimecodeControlOverlordProperty); }
            set { SetValue(TimecodeControlOverlordProperty, value); }
        }

        public IHasDeck DeckOverlord
        {
            get { return (IHasDeck)GetValue(DeckOverlordProperty); }
            set { SetValue(DeckOverlordProperty, value); }
        }

        public FreezeCommandMaster FreezeCommands
        {
            get { return (FreezeCommandMaster)GetValue(FreezeCommandsProperty); }
            set { SetValue(FreezeCommandsProperty, value); }
        }
        
        /// <summary>
        /// When false, OpenConfig does nothing and ProcessSource turns off hit testing for the
        /// whole control.
        /// </summary>
        public bool IsInteractive
        {
            get { return (bool)GetValue(IsInteractiveProperty); }
            set { SetValue(IsInteractiveProperty, value); }
        }

        public static readonly DependencyProperty IsMatteEnabledProperty = DependencyProperty.Register("IsMatteEnabled", typeof(bool), typeof(IsoMonitorLayout));

        public bool IsMatteEnabled
        {
            get { return (bool)GetValue(IsMatteEnabledProperty); }
            set { SetValue(IsMatteEnabledProperty, value); }
        }

        /// <summary>
        /// When true, HandlePreviewRefresh shows the tracking overlay regardless of the saved
        /// visibility.
        /// </summary>
        public bool IsAdjustingTracking
        {
            get { return (bool)GetValue(IsAdjustingTrackingProperty); }
            set { SetValue(IsAdjustingTrackingProperty, value); }
        }

        /// <summary>
        /// When true, HandlePreviewRefresh shows the hotspot overlay regardless of the saved
        /// visibility.
        /// </summary>
        public bool IsAdjustingHotspots
        {
            get { return (bool)GetValue(IsAdjustingHotspotsProperty); }
            set { SetValue(IsAdjustingHotspotsProperty, value); }
        }

        /// <summary>
        /// Bound one-way to Input.Procamp.IsColorPicking by OnInputPropertyChanged; while true,
        /// HandlePreviewRefresh strips every overlay so the picked color is not covered.
        /// </summary>
        public bool IsColorPicking
        {
            get { return (bool)GetValue(IsColorPickingProperty); }
            set { SetValue(IsColorPickingProperty, value); }
        }


        public static readonly DependencyProperty SaveNameProperty = DependencyProperty.Register("SaveName", typeof(string), typeof(IsoMonitorLayout), new UIPropertyMetadata(null));

        /// <summary>
        /// IsoMonitorDataChanged wires the two-way bindings and runs a full ProcessSource whenever
        /// a non-null model is assigned.
        /// </summary>
        public static readonly DependencyProperty IsoMonitorDataProperty = DependencyProperty.Register("IsoMonitorData", typeof(IsoMonitorData), typeof(IsoMonitorLayout), new UIPropertyMetadata(null, IsoMonitorDataChanged));
        /// <summary>
        /// The metadata gives only a callback, so the default is the enum's zero member;
        /// IsoModeChanged clears SwitcherIoIndex when the mode leaves PreviewMonitor.
        /// </summary>
        public static readonly DependencyProperty IsoModeProperty = DependencyProperty.Register("IsoMode", typeof(IsoMode), typeof(IsoMonitorLayout), new UIPropertyMetadata(IsoModeChanged));
        public static readonly DependencyProperty IsoTypeProperty = DependencyProperty.Register("IsoType", typeof(IsoType), typeof(IsoMonitorLayout), new UIPropertyMetadata(IsoType.Unknown, IsoTypeChanged));
        /// <summary>
        /// The int.MinValue default differs from any bound index, -1 included, so the first bound
        /// value always raises SwitcherIoIndexChanged and runs ProcessSource.
        /// </summary>
        public static readonly DependencyProperty SwitcherIoIndexProperty = DependencyProperty.Register("SwitcherIoIndex", typeof(int), typeof(IsoMonitorLayout), new UIPropertyMetadata(int.MinValue, SwitcherIoIndexChanged));
        public static readonly DependencyProperty BusFollowingProperty = DependencyProperty.Register("BusFollowing", typeof(IsoBus), typeof(IsoMonitorLayout), new UIPropertyMetadata(IsoBus.None));

        /// <summary>
        /// Most methods dereference this without a null check, so it must be set before row,
        /// output, scope or menu changes reach the control.
        /// </summary>
        public IsoMonitorData IsoMonitorData
        {
            get { return (IsoMonitorData)GetValue(IsoMonitorDataProperty); }
            set { SetValue(IsoMonitorDataProperty, value); }
        }

        public IsoMode IsoMode
        {
            get { return (IsoMode)GetValue(IsoModeProperty); }
            set { SetValue(IsoModeProperty, value); }
        }

        public IsoBus BusFollowing
        {
            get { return (IsoBus)GetValue(BusFollowingProperty); }
            set { SetValue(BusFollowingProperty, value); }
        }

        /// <summary>
        /// Each change that reaches this property runs ProcessSource through
        /// SwitcherIoIndexChanged; writes to IsoMonitorData.SwitcherIoIndex reach it through the
        /// two-way binding.
        /// </summary>
        public int SwitcherIoIndex
        {
            get { return (int)GetValue(SwitcherIoIndexProperty); }
            set { SetValue(SwitcherIoIndexProperty, value); }
        }

        public IsoType IsoType
        {
            get { return (IsoType)GetValue(IsoTypeProperty); }
            set { SetValue(IsoTypeProperty, value); }
        }

        public IsoSource IsoSource
        {
            get { return (IsoSource)GetValue(IsoSourceProperty); }
            set { SetValue(IsoSourceProperty, value); }
        }

        public int IsoSourceIndex
        {
            get { return (int)GetValue(IsoSourceIndexProperty); }
            set { SetValue(IsoSourceIndexProperty, value); }
        }

        public double GearOpacity
        {
            get { return (double)GetValue(GearOpacityProperty); }
            set { SetValue(GearOpacityProperty, value); }
        }

        public bool TrackingEnabled
        {
            get { return (bool)GetValue(TrackingEnabledProperty); }
            set { SetValue(TrackingEnabledProperty, value); }
        }

        public bool IsAtLeastOneHotspotEnabled
        {
            get { return (bool)GetValue(IsAtLeastOneHotspotEnabledProperty); }
            set { SetValue(IsAtLeastOneHotspotEnabledProperty, value); }
        }

        public int NumPtzPresetRows
        {
            get { return (int)GetValue(NumPtzPresetRowsProperty); }
            set { SetValue(NumPtzPresetRowsProperty, value); }
        }

        public int NumPtzPresetColumns
        {
            get { return (int)GetValue(NumPtzPresetColumnsProperty); }
            set { SetValue(NumPtzPresetColumnsProperty, value); }
        }

        /// <summary>
        /// The render surface created in the constructor; ProcessSource sets its input, video type,
        /// audio input and audio type, and HandlePreviewRefresh sets its window overlays.
        /// </summary>
        public static readonly DependencyProperty OpenGLPreviewProperty = DependencyProperty.Register("OpenGLPreview", typeof(OpenGLPreview), typeof(IsoMonitorLayout), new UIPropertyMetadata(null));
        /// <summary>
        /// A second preview instance used only for its size, which drives the PTZ preset grid
        /// dimensions.
        /// </summary>
        public static readonly DependencyProperty OpenGLSpacerProperty = DependencyProperty.Register("OpenGLSpacer", typeof(OpenGLPreview), typeof(IsoMonitorLayout), new PropertyMetadata(null));

        public OpenGLPreview OpenGLPreview
        {
            get { return (OpenGLPreview)GetValue(OpenGLPreviewProperty); }
            set { SetValue(OpenGLPreviewProperty, value); }
        }

        public OpenGLPreview OpenGLSpacer
        {
            get
            {
                return (OpenGLPreview)GetValue(OpenGLSpacerProperty);
            }
            set
            {
                SetValue(OpenGLSpacerProperty, value);
            }
        }

        /// <summary>
        /// Both indicator flags are written only by ProcessPreviewIndicator and
        /// ProcessProgramIndicator.
        /// </summary>
        public static readonly DependencyProperty ProgIndicatorIsVisibleProperty = DependencyProperty.Register("ProgIndicatorIsVisible", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(false));
        public static readonly DependencyProperty PrevIndicatorIsVisibleProperty = DependencyProperty.Register("PrevIndicatorIsVisible", typeof(bool), typeof(IsoMonitorLayout), new UIPropertyMetadata(false));

        /// <summary>
        /// Template part lookups like this one search the current IsoContentControl template on
        /// every access and return null when there is no template or when the current template has
        /// no element of that name.
        /// </summary>
        public TimeCodeDisplay IsoTimeCodeDisplay
        {
            get { return IsoContentControl.Template == null ? null : IsoContentControl.Template.FindName("TheIsoTimeCodeDisplay", IsoContentControl) as TimeCodeDisplay; }
        }

        public Border GreyBorder
        {
            get { return IsoContentControl.Template == null ? null : IsoContentControl.Template.FindName("GreyBorder", IsoContentControl) as Border; }
        }
        
        public IsoDeck IsoDeck
        {
            get { return IsoContentControl.Template == null ? null : IsoContentControl.Template.FindName("TheIsoDeck", IsoContentControl) as IsoDeck; }
        }

        /// <summary>
        /// Null unless the image template is applied, so SetImage runs ProcessSource to swap
        /// templates before DisplayImage loads a bitmap into it.
        /// </summary>
        public Image IsoImage
        {
            get { return IsoContentControl.Template == null ? null : IsoContentControl.Template.FindName("TheImage", IsoContentControl) as Image; }
        }

        /// <summary>
        /// Only scope templates contain this slider; UpdateScopesUi and WfmBrightnessChanged read
        /// or write its Value.
        /// </summary>
        public Components.UI.Controls.RangeAnimator ScopeBrightnessSlider
        {
            get { return IsoContentControl.Template == null ? null : IsoContentControl.Template.FindName("ScopeBrightnessSlider", IsoContentControl) as Components.UI.Controls.RangeAnimator; }
        }

        public System.Windows.Controls.Primitives.Popup Brightness_Popup
        {
            get { return IsoContentControl.Template == null ? null : IsoContentControl.Template.FindName("Brightness_Popup", IsoContentControl) as System.Windows.Controls.Primitives.Popup; }
        }

        public System.Windows.Controls.Grid LabelBar
        {
            get { return IsoContentControl.Template == null ? null : IsoContentControl.Template.FindName("Labelbar", IsoContentControl) as Grid; }
        }
        /// <summary>
        /// ProcessSource sets this to the auto color config of the column's input;
        /// OnInputPropertyChanged adds it to the procamp binding only if it is already set when
        /// Input changes.
        /// </summary>
        public Framework.UI.Video.AutoColor.InputAutoColorConfig InputAutoColorConfig
        {
            get { return (Framework.UI.Video.AutoColor.InputAutoColorConfig)GetValue(InputAutoColorConfigProperty); }
            set { SetValue(InputAutoColorConfigProperty, value); }
        }

        /// <summary>
        /// Kept at ActualHeight minus 30 by the constructor's SizeChanged handler, so a
        /// 200-pixel-high control allows 170-pixel labels.
        /// </summary>
        public double MaxLabelWidth
        {
            get { return (double)GetValue(MaxLabelWidthProperty); }
            set { SetValue(MaxLabelWidthProperty, value); }
        }
        public bool ShowTally
        {
            get { return (bool)GetValue(ShowTallyProperty); }
            set { SetValue(ShowTallyProperty, value); }
        }

        public bool IsRadioSilent { get; set; }

        public bool HasContextMenu
        {
            get { return (bool)GetValue(HasContextMenuProperty); }
            set { SetValue(HasContextMenuProperty, value); }
        }

        /// <summary>
        /// Computed at the end of each ProcessSource pass: true for plain camera sources, outputs,
        /// program or preview buses and M/E row monitors.
        /// </summary>
        public static readonly DependencyProperty SupportsGrabProperty = DependencyProperty.Register("SupportsGrab", typeof(bool), typeof(IsoMonitorLayout), new PropertyMetadata(false));

        public bool SupportsGrab
        {
            get { return (bool)GetValue(SupportsGrabProperty); }
            set { SetValue(SupportsGrabProperty, value); }
        }

        public bool IsReplayEnabled
        {
            get { return (bool)GetValue(IsReplayEnabledProperty); }
            set { SetValue(IsReplayEnabledProperty, value); }
        }
        #endregion Dependency Properties

        #region Properties

        /// <summary>
        /// Looked up in the global column list on every read, so it is null when SwitcherIoIndex
        /// matches no column; PropertyChanged for it is raised on every index change.
        /// </summary>
        public Column Column
        {
            get
            {
                return Components.UI.Switcher.ColumnList.GetColumnList().GetColumn(SwitcherIoIndex);
            }
        }
        public bool IsMeRow
        {
            get
            {
                return IsoType == IsoType.MeRow;
            }
        }

        /// <summary>
        /// The order matters: the field is stored before UpdateScopesUi reads it, handlers are
        /// attached, output following is resolved, and ProcessSource runs only for scope monitors.
        /// The setter expects a non-null value and an IsoMonitorData already assigned.
        /// </summary>
        public Framework.UI.Video.Switcher.DisplaySettings.ScopesVisual ScopesVisual
        {
            get { return m_scopesVisual; }
            set
            {
                m_scopesVisual = value;
                UpdateScopesUi();
                m_scopesVisual.PropertyChanged += ProcessScopesVisualPropertyChanged;
                m_scopesVisual.Waveform.PropertyChanged += ProcessCurrentScopesWindowPropertyChanged;
                m_scopesVisual.Vectorscope.PropertyChanged += ProcessCurrentScopesWindowPropertyChanged;
                ProcessScopesFollowingOutput();
                if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                    ProcessSource();
            }
        }

        /// <summary>
        /// Makes OnLoaded run Init only once per load cycle; OnUnloaded resets it, so a later load
        /// attaches shortcuts and initializes labels again.
        /// </summary>
        private bool m_initialized;
        private Framework.UI.Video.Switcher.DisplaySettings.ScopesVisual m_scopesVisual;
        /// <summary>
        /// Time of the last left double-click on the DDR timecode; DateTime.MinValue means no
        /// double-click is waiting for its mouse-up.
        /// </summary>
        private DateTime m_LastTimecodeDoubleClick = DateTime.MinValue;
        /// <summary>
        /// Last program row index reported through ProcessProgramRowChanged; -1 until the first
        /// report. Program buses, user DDR labels and outputs that carry program read it.
        /// </summary>
        private int m_storedProgramIndex = -1;
        /// <summary>
        /// Last preview row index reported through ProcessPreviewRowChanged; -1 until the first
        /// report. Preview buses, preview audio and outputs that carry preview read it.
        /// </summary>
        private int m_storedPreviewIndex = -1;

        /// <summary>
        /// Evaluated once when the type is first used: the design-time value is "v", otherwise the
        /// switcher module id of the PREVIEW column, which must exist here, while the three others
        /// fall back to an empty string when their column is missing.
        /// </summary>
        public static readonly string PreviewBusString = DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow) ? "v" : ColumnList.GetColumnList().GetColumnByName("PREVIEW").SwitcherModuleId;
        public static readonly string MePreviewBusString = (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow) ? "v" : (ColumnList.GetColumnList().GetColumnByName("ME_PREVIEW") == null) ? string.Empty : ColumnList.GetColumnList().GetColumnByName("ME_PREVIEW").SwitcherModuleId);
        public static readonly string MeFollowBusString = (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow) ? "v" : (ColumnList.GetColumnList().GetColumnByName("ME_FOLLOW") == null) ? string.Empty : ColumnList.GetColumnList().GetColumnByName("ME_FOLLOW").SwitcherModuleId);
        public static readonly string WebFollowBusString = (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow) ? "v" : (ColumnList.GetColumnList().GetColumnByName("WEB_FOLLOW") == null) ? string.Empty : ColumnList.GetColumnList().GetColumnByName("WEB_FOLLOW").SwitcherModuleId);

        #endregion

        /// <summary>
        /// Shared by every instance: the latest call to SetInputsVisibleOnOutput or
        /// SetInputsVisibleOnPreview replaces the list for all monitors, but only the calling
        /// monitor re-evaluates its indicator at that moment.
        /// </summary>
        private static int[] m_inputsVisibleOnProgram = {};
        private static int[] m_inputsVisibleOnPreview = {};

        public bool ProgIndicatorIsVisible
        {
            get { return (bool)GetValue(ProgIndicatorIsVisibleProperty); }
            set { SetValue(ProgIndicatorIsVisibleProperty, value); }
        }

        public bool PrevIndicatorIsVisible
        {
            get { return (bool)GetValue(PrevIndicatorIsVisibleProperty); }
            set { SetValue(PrevIndicatorIsVisibleProperty, value); }
        }

        #region Constructor

        /// <summary>
        /// In design mode the previews are not created and no handlers are attached, so
        /// OpenGLPreview stays null there; outside it both previews exist before
        /// InitializeComponent runs.
        /// </summary>
        public IsoMonitorLayout()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                OpenGLSpacer = new OpenGLPreview();
                OpenGLSpacer.SizeChanged += OpenGLSpacerSizeChanged;
                OpenGLPreview = new OpenGLPreview();
                OpenGLPreview.OnRefresh += OnRequestPreviewRefresh;
                OpenGLPreview.Loaded += OnPreviewLoaded;
                OpenGLPreview.OnGearClicked += OpenGLPreviewGearClicked;
                // SupportsMultiviewSnapshots is read once here; adding a null handler to an event
                // leaves the event unchanged, so with snapshots disabled the camera click does
                // nothing.
                OpenGLPreview.OnCameraClicked += SupportsMultiviewSnapshots ? OpenGLPreview_OnCameraClicked : (EventHandler) null;

                OpenGLPreview.Background = Brushes.Black;
                // Height-only rule: width changes also fire this handler but give the same result.
                SizeChanged += (sender, args) => MaxLabelWidth = ActualHeight - 30;
                Loaded += OnLoaded;
                Unloaded += OnUnloaded;
                IsRadioSilent = false;
            }
            InitializeComponent();
            // Every color group source change re-runs ProcessColorSource, which rewrites the
            // switcher index only for a monitor following that color's bus.
            foreach (ColorInputSource source in ColorGroupInputs.Instance.ColorSources)
            {
                source.SourceChanged += new EventHandler<SourceChangeArgs>(ColorSourceChanged);
            }
            // When the record service becomes available, replay status is evaluated once straight
            // away and then again on each of its property changes, if the service raises them.
            ServiceResolver.AddServiceNotifier<IRecordService>(service =>
            {
                OnRecordServicePropertyChanged(null, null);
                if (service is System.ComponentModel.INotifyPropertyChanged)
                    (service as System.ComponentModel.INotifyPropertyChanged).PropertyChanged += OnRecordServicePropertyChanged;
            });
        }
        /// <summary>
        /// The resolved record service, used as a RecordConfiguration for its NDI input and output
        /// record rows.
        /// </summary>
        private Components.UI.Record.RecordConfiguration m_recordConfig { get; set; }
        /// <summary>
        /// The record row matching this monitor, chosen by updateReplayStatus; ReplayButton_Click
        /// needs it to be set.
        /// </summary>
        private Components.UI.Record.RecordRow m_recorder { get; set; }
        private void OnRecordServicePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            updateReplayStatus();
        }
        /// <summary>
        /// Resolves the record service and casts it to RecordConfiguration, then selects the record
        /// row on the control's thread, because IsReplayEnabled is a dependency property;
        /// Dispatcher.Invoke blocks the caller until that finishes.
        /// </summary>
        private void updateReplayStatus() {
            var recordService =
                           ServiceResolver.ResolveService<IRecordService>();
            if (recordService != null)
            {
                m_recordConfig = (Components.UI.Record.RecordConfiguration)recordService;
            }
            base.Dispatcher.Invoke(() => {
                // Network monitors use the NDI input row at the preview's input index, output
                // monitors the NDI output row at the same index; for example Input 2 with four
                // input rows picks row 2. Outside both cases IsReplayEnabled keeps its previous
                // value.
                if(m_recordConfig!=null && OpenGLPreview.Input >= 0 && 
                    OpenGLPreview.Input < m_recordConfig.NDIInputRecordRows.Length && IsoMonitorData.IsoType == IsoType.Network) {
                    m_recorder = m_recordConfig.NDIInputRecordRows[OpenGLPreview.Input];
                    IsReplayEnabled = m_recorder.IsChecked && m_recorder.InstantReplay;
                } else if (m_recordConfig != null && OpenGLPreview.Input >= 0 && 
                    OpenGLPreview.Input < m_recordConfig.NDIOutputRecordRows.Length && IsoMonitorData.IsoSource == IsoSource.Output) {
                    m_recorder = m_recordConfig.NDIOutputRecordRows[OpenGLPreview.Input];
                    IsReplayEnabled = m_recorder.IsChecked && m_recorder.InstantReplay;
                }
            });
        }
        /// <summary>
        /// The first press starts recording on the selected row; once recording, each press asks
        /// the record configuration to chop that recorder with the fixed arguments shown.
        /// </summary>
        private void ReplayButton_Click(object sender, RoutedEventArgs e)
        {
            if (!m_recorder.Recorder.IsRecording)
                m_recorder.Recorder.StartRecording();
            else
                m_recordConfig.Chop(m_recorder, true, true, 1.0);
        }

        /// <summary>
        /// Worked example: a 270 by 120 spacer gives round(270 / 90) = 3 columns, w = (int)(270 /
        /// (3 * 1.79)) = 50, and floor(120 / 50) = 2 rows; both results are clamped to the range 2
        /// to 4.
        /// </summary>
        private void OpenGLSpacerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            NumPtzPresetColumns = Math.Max(2, Math.Min(4, (int) Math.Round(OpenGLSpacer.ActualWidth / 90.0)));
            var w = (int)(OpenGLSpacer.ActualWidth / (NumPtzPresetColumns * 1.79));
            NumPtzPresetRows = Math.Max(2, Math.Min(4, (int) Math.Floor(OpenGLSpacer.ActualHeight / w)));
        }

        #endregion Constructor
        
        #region Events
        /// <summary>
        /// Uses the same path as the grab button, so the Shift state at the time of the click still
        /// decides the grab flag.
        /// </summary>
        private void OpenGLPreview_OnCameraClicked(object sender, EventArgs e)
        {
            GrabClicked(this, null);
        }

        /// <summary>
        /// Passes false so the configuration does not swallow the first mouse-up.
        /// </summary>
        public void OpenGLPreviewGearClicked(object sender, EventArgs e)
        {
            OpenConfig(false);
        }

        /// <summary>
        /// Detaches this monitor from shortcuts, load events, label bindings, timecode and scopes;
        /// after it runs, Loaded no longer triggers Init for this instance.
        /// </summary>
        public void Cleanup()
        {
            RemoveFromShortcuts();

            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;

            BindingOperations.ClearBinding(this, PanelDisplayNameProperty);
            BindingOperations.ClearBinding(this, MonitorDisplaySuffixProperty);
            BindingOperations.ClearBinding(this, MonitorDisplayPrefixProperty);
            BindingOperations.ClearBinding(this, MonitorDisplayKeysSuffixProperty);
            BindingOperations.ClearBinding(this, SwitcherIoNameProperty);

            // The timecode slave is removed and cleaned up while IsoTimeCodeDisplay can still be
            // found in the template, before the overlord reference is cleared.
            if (TimecodeControlOverlord != null)
            {
                if (TimecodeControlOverlord != null)
                    TimecodeControlOverlord.RemoveSlave(IsoTimeCodeDisplay);
            }
            if (IsoTimeCodeDisplay != null)
                IsoTimeCodeDisplay.Cleanup();

            DeckOverlord = null;
            // Clearing the overlord also runs TimecodeOverlordChanged, which sets the deck's
            // timecode overlord to null.
            TimecodeControlOverlord = null;
            // Handlers come off the same three objects the ScopesVisual setter attached them to.
            if (m_scopesVisual != null)
            {
                m_scopesVisual.PropertyChanged -= ProcessScopesVisualPropertyChanged;
                m_scopesVisual.Waveform.PropertyChanged -= ProcessCurrentScopesWindowPropertyChanged;
                m_scopesVisual.Vectorscope.PropertyChanged -= ProcessCurrentScopesWindowPropertyChanged;
                m_scopesVisual = null;
            }

            NetList = null;
        }
        #endregion Events

        #region Methods
        private void ColorSourceChanged(object sender, EventArgs e)
        {
            ProcessColorSource();
        }

        /// <summary>
        /// For each color source, the index is the explicit SelectedInput or, without one, the
        /// index of the column named by AvailableNamedInput (-1 if there is none). When "#" plus
        /// the BusFollowing name equals the source brush's color text, for example a member named
        /// FF476F94 against a SolidColorBrush whose color prints "#FF476F94", that index is written
        /// to the model; a later match overrides an earlier one, and the preview refreshes only if
        /// the index changed.
        /// </summary>
        private void ProcessColorSource()
        {
            // iso watches for monitor pref changes
            bool changed = false;
            foreach (Components.UI.Switcher.ColorInputSource src in Components.UI.Switcher.ColorGroupInputs.Instance.ColorSources)
            {
                if (src != null)
                {
                    int index = -1;
                    if (!src.SelectedInput.HasValue)
                    {
                        Components.UI.Switcher.Column col = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName(src.AvailableNamedInput);
                        if (col != null)
                            index = col.ColumnIndex;
                    }
                    else
                        index = src.SelectedInput.Value;
                    // A brush that is not a SolidColorBrush, or a source without a color, yields
                    // null here and never matches.
                    if ("#" + BusFollowing == (src?.Color?.Brush as SolidColorBrush)?.Color.ToString())
                    {
                        if (IsoMonitorData.SwitcherIoIndex != index)
                        {
                            IsoMonitorData.SwitcherIoIndex = index;
                            changed = true;
                        }
                    }
                }
            }
            if (changed)
                HandlePreviewRefresh();
        }

        /// <summary>
        /// The new index is stored first so later output and audio decisions use it. The current
        /// audio input is captured before the write because writing the index runs ProcessSource
        /// through the binding, and a refresh follows only if that changed the audio input.
        /// </summary>
        public void ProcessPreviewRowChanged(int newIndex)
        {
            m_storedPreviewIndex = newIndex;
            if (IsoMonitorData.BusFollowing == IsoBus.Preview)
            {
                int currentAudioSrc = OpenGLPreview.AudioInput;

                IsoMonitorData.SwitcherIoIndex = newIndex;
                if (currentAudioSrc != OpenGLPreview.AudioInput)
                    HandlePreviewRefresh();
            }
            else
            {
                // Monitors not following preview only need their preview tally re-evaluated.
                ProcessPreviewIndicator();
            }
        }

        /// <summary>
        /// Program and clean-program followers take the new index directly, which reprocesses them
        /// through the binding.
        /// </summary>
        public void ProcessProgramRowChanged(int newIndex)
        {
            m_storedProgramIndex = newIndex;
            if (IsoMonitorData.BusFollowing == IsoBus.Program ||
                IsoMonitorData.BusFollowing == IsoBus.ProgramClean)
            {
                IsoMonitorData.SwitcherIoIndex = newIndex;
            }
            else
            {
                // A user DDR column whose simulated base is "output" labels itself from the stored
                // program column, so a program change must rebuild its suffix even though its own
                // index is unchanged.
                Column column = ColumnList.GetColumnList().GetColumn(IsoMonitorData.SwitcherIoIndex);
                if (column != null && column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.User_DDR && column.ProgSimInpData.@base == "output")
                {
                    ProcessSwitcherIoIndexChanged();
                }
                ProcessProgramIndicator();
            }
        }

        /// <summary>
        /// Last Source routed to each network output, shared by all monitors and filled by
        /// ProcessOutputChanged; entries stay null until an output is reported.
        /// </summary>
        private static Source[] m_outputSources = new Source[Constants.NumberOfNetworkOutputs];
        /// <summary>
        /// Audio input index per network output, set through InitializeAudioOutput; entries default
        /// to 0.
        /// </summary>
        private static int[] m_outputAudioSources = new int[Constants.NumberOfNetworkOutputs];

        /// <summary>
        /// Out-of-range outputs are ignored. A null newSource keeps the stored source and only
        /// re-evaluates it, which is how SetSource and menu selections use this method. Only the
        /// monitor showing that output maps its routed source: program or preview to the stored bus
        /// index, a column to its own index, with the clean flag taken from the source.
        /// </summary>
        public void ProcessOutputChanged(int outputNum, Source newSource = null)
        {
            if (outputNum < 0 || outputNum >= m_outputSources.Length)
                return;


            bool changed = false;

            if (newSource != null)
                m_outputSources[outputNum] = newSource;

            if (IsoSource == IsoSource.Output && IsoSourceIndex == outputNum)
            {
                if (m_outputSources[outputNum] != null)
                {
                    if (string.Equals("program", m_outputSources[outputNum].InternalName, StringComparison.OrdinalIgnoreCase))
                    {
                        IsoMonitorData.SwitcherIoIndex = m_storedProgramIndex;
                        IsoMonitorData.ShowsMesClean = m_outputSources[outputNum].Clean;
                    }
                    else if (string.Equals("preview", m_outputSources[outputNum].InternalName, StringComparison.OrdinalIgnoreCase))
                    {
                        IsoMonitorData.SwitcherIoIndex = m_storedPreviewIndex;
                        IsoMonitorData.ShowsMesClean = m_outputSources[outputNum].Clean;
                    }
                    else if (m_outputSources[outputNum].Column != null)
                    {
                        IsoMonitorData.SwitcherIoIndex = m_outputSources[outputNum].Column.ColumnIndex;
                        // Unlike the program and preview cases, a routed column also counts as
                        // clean when its M/E clean flag is set.
                        IsoMonitorData.ShowsMesClean = m_outputSources[outputNum].Clean || m_outputSources[outputNum].MEClean;
                    }
                }

                ProcessSource();
                changed = true;
            }
            // Runs for every monitor, so a scope following an output is re-resolved even when this
            // monitor does not show that output.
            ProcessScopesFollowingOutput();
            if (changed)
                HandlePreviewRefresh();

        }

        /// <summary>
        /// Static, so the value applies to every monitor; indexes outside the output array are
        /// ignored.
        /// </summary>
        public static void InitializeAudioOutput(int outputNum, int audioOutputIndex)
        {
            if (outputNum >= 0 && outputNum < m_outputAudioSources.Count())
            {
                m_outputAudioSources[outputNum] = audioOutputIndex;
            }
        }

        /// <summary>
        /// Scope source strings number outputs from 1, so "output2" matches outputNum 1. Only
        /// independent outputs are checked and the first match ends the loop; the matched output's
        /// routed source then sets the switcher index and clean flag the same way
        /// ProcessOutputChanged does, without the M/E clean case.
        /// </summary>
        private void ProcessScopesFollowingOutput()
        {
            for (int outputNum = 0; outputNum < Constants.NumberOfNetworkOutputs; outputNum++)
            {
                if (Constants.IsOutputIndependent(outputNum) && CurrentScopesSource == "output" + (outputNum + 1))
                {
                    IsoMonitorData.IsoSource = IsoSource.Output;
                    IsoMonitorData.IsoSourceIndex = outputNum;
                    if (IsoMonitorData.IsoSourceIndex >= 0 && IsoMonitorData.IsoSourceIndex < m_outputSources.Count() && m_outputSources[IsoMonitorData.IsoSourceIndex] != null)
                    {
                        if (string.Equals("program", m_outputSources[IsoMonitorData.IsoSourceIndex].InternalName, StringComparison.OrdinalIgnoreCase))
                        {
                            IsoMonitorData.SwitcherIoIndex = m_storedProgramIndex;
                            IsoMonitorData.ShowsMesClean = m_outputSources[IsoMonitorData.IsoSourceIndex].Clean;
                        }
                        else if (string.Equals("preview", m_outputSources[IsoMonitorData.IsoSourceIndex].InternalName, StringComparison.OrdinalIgnoreCase))
                        {
                            IsoMonitorData.SwitcherIoIndex = m_storedPreviewIndex;
                            IsoMonitorData.ShowsMesClean = m_outputSources[IsoMonitorData.IsoSourceIndex].Clean;
                        }
                        else if (m_outputSources[IsoMonitorData.IsoSourceIndex].Column != null)
                        {
                            IsoMonitorData.SwitcherIoIndex = m_outputSources[IsoMonitorData.IsoSourceIndex].Column.ColumnIndex;
                            IsoMonitorData.ShowsMesClean = m_outputSources[IsoMonitorData.IsoSourceIndex].Clean;
                        }
                    }
                    break; // found source
                }
            }
        }

        /// <summary>
        /// The list values are compared with SwitcherIoIndex, so callers must pass column indexes;
        /// only this monitor's program tally is recomputed now.
        /// </summary>
        public void SetInputsVisibleOnOutput(IList<int> visibleOnOutput)
        {
            m_inputsVisibleOnProgram = visibleOnOutput.ToArray();
            ProcessProgramIndicator();
        }

        public void SetInputsVisibleOnPreview(IList<int> visibleOnOutput)
        {
            m_inputsVisibleOnPreview = visibleOnOutput.ToArray();
            ProcessPreviewIndicator();
        }

        /// <summary>
        /// Only monitors tied to preview or M/E buses reprocess; others do not depend on rehearsal
        /// state.
        /// </summary>
        public void ProcessRehearsalChanged()
        {
            if (IsoSource == IsoSource.MePreview || IsoSource == IsoSource.Preview || IsoSource == IsoSource.MeFollow ||
                BusFollowing == IsoBus.MePreview || BusFollowing == IsoBus.Preview || BusFollowing == IsoBus.MeFollow)
            {
                ProcessSource();
            }
        }


        /// <summary>
        /// Preview tally is shown for a preview monitor, or for an input monitor whose column is in
        /// the shared preview list, and never on scopes. Example: SwitcherIoIndex 5 with the list
        /// {2, 5} makes it visible; the preview only draws it while ShowTally is true as well.
        /// </summary>
        private void ProcessPreviewIndicator()
        {
            if (IsoMonitorData.IsoSource == IsoSource.Preview)
                PrevIndicatorIsVisible = IsoMonitorData.ScopeType == ScopeType.NotScope;
            else if (IsoMonitorData.IsoSource == IsoSource.Input)
                PrevIndicatorIsVisible = (IsoMonitorData.ScopeType == ScopeType.NotScope && m_inputsVisibleOnPreview.Contains(IsoMonitorData.SwitcherIoIndex));
            else
                PrevIndicatorIsVisible = false;

            this.OpenGLPreview.ShowPreviewIndicator = ShowTally && PrevIndicatorIsVisible;
        }

        /// <summary>
        /// Same rule as the preview tally, using the program and clean-program sources and the
        /// shared program list.
        /// </summary>
        private void ProcessProgramIndicator()
        {
            if (IsoMonitorData.IsoSource == IsoSource.Program || IsoMonitorData.IsoSource == IsoSource.ProgramClean)
                ProgIndicatorIsVisible = IsoMonitorData.ScopeType == ScopeType.NotScope;
            else if (IsoMonitorData.IsoSource == IsoSource.Input)
                ProgIndicatorIsVisible = (IsoMonitorData.ScopeType == ScopeType.NotScope && m_inputsVisibleOnProgram.Contains(IsoMonitorData.SwitcherIoIndex));
            else
                ProgIndicatorIsVisible = false;

            OpenGLPreview.ShowProgramIndicator = ShowTally && ProgIndicatorIsVisible;
        }
        /// <summary>
        /// Each of these template parts is cached after the first successful lookup and not
        /// searched again later, even when ProcessSource swaps IsoContentControl.Template.
        /// </summary>
        System.Windows.UIElement m_GrabButton;
        FrameworkElement m_BrightnessToggle;

        /// <summary>
        /// Called on mouse enter to make the grab button and brightness toggle fully opaque;
        /// DarkenIsoBar makes them transparent on mouse leave.
        /// </summary>
        public void HighlightIsoBar()
        {
            if (m_GrabButton == null)
                m_GrabButton = IsoContentControl.Template.FindName("GrabButton", IsoContentControl) as UIElement;
            if (m_GrabButton != null)
                m_GrabButton.Opacity = 1.0;

            if (m_BrightnessToggle == null)
                m_BrightnessToggle = IsoContentControl.Template.FindName("Brightness_Toggle", IsoContentControl) as FrameworkElement;
            if (m_BrightnessToggle != null)
                m_BrightnessToggle.Opacity = 1.0;
        }

        public void DarkenIsoBar()
        {
            if (m_GrabButton == null)
                m_GrabButton = IsoContentControl.Template.FindName("GrabButton", IsoContentControl) as UIElement;
            if (m_GrabButton != null)
                m_GrabButton.Opacity = 0.0;

            if (m_BrightnessToggle == null)
                m_BrightnessToggle = IsoContentControl.Template.FindName("Brightness_Toggle", IsoContentControl) as FrameworkElement;
            if (m_BrightnessToggle != null)
                m_BrightnessToggle.Opacity = 0.0;
        }

        /// <summary>
        /// True between OpenConfig raising RequestConfig and HandleConfigClosed;
        /// HandlePreviewRefresh only shows the configuration-time tracking and hotspot overlays
        /// while it is true.
        /// </summary>
        private bool m_IsConfigOpen = false;

        /// <summary>
        /// Resets the overlays to the saved visibility so the configuration-only tracking and
        /// hotspot display disappear once configuration ends.
        /// </summary>
        public void HandleConfigClosed()
        {
            m_IsConfigOpen = false;
            if (OpenGLPreview.VideoSource != null)
            {
                this.OpenGLPreview.VideoSource.WindowSettings.IsMouseOver = false;
                OpenGLPreview.VideoSource.WindowSettings.Tracking = IsoMonitorData.IsTrackingVisible;
                OpenGLPreview.VideoSource.WindowSettings.HotSpots = IsoMonitorData.AreHotSpotsVisible;
            }
        }

        /// <summary>
        /// The menu currently wired to this monitor; m_IdleContextMenu is the one the host supplies
        /// for right clicks.
        /// </summary>
        private IsoContextMenu m_CurrentContextMenu = null;
        private IsoContextMenu m_IdleContextMenu = null;
        public IsoContextMenu IdleContextMenu { set { m_IdleContextMenu = value; } }

        /// <summary>
        /// A menu can be shared between monitors, so any handlers of its previous IsoParent are
        /// removed before this monitor takes it over, and each -= before += keeps repeated opens
        /// from adding the same handler twice. SetupOnly wires the menu without showing it, which
        /// the shortcut path uses to drive menu items from code.
        /// </summary>
        public void OpenContextMenu(IsoContextMenu menu, bool SetupOnly = false)
        {
            if (!HasContextMenu)
                return;

            if (menu.IsoParent != null)
            {
                menu.SourceSelected -= menu.IsoParent.OnSourceMenuItemChecked;
                menu.RequestPreviewRefresh -= menu.IsoParent.OnRequestPreviewRefresh;
                menu.RequestOpenConfig -= menu.IsoParent.OnRequestOpenConfig;
                menu.ScopesChanged -= menu.IsoParent.OnScopesChanged;
                menu.Closed -= menu.IsoParent.OnContextMenuClosed;
                menu.CurrentScopesWindow = null;
                menu.IsoMonitorData = null;
            }
            m_CurrentContextMenu = menu;
            m_CurrentContextMenu.IsoParent = this;
            m_CurrentContextMenu.IsoMonitorData = IsoMonitorData;
            // The scopes source is written into the model before the menu reads it, so its checked
            // items match the current scope source.
            m_CurrentContextMenu.IsoMonitorData.CurrentScopesSource = CurrentScopesSource;
            m_CurrentContextMenu.CurrentScopesWindow = CurrentScopesWindow;
            m_CurrentContextMenu.SourceSelected += OnSourceMenuItemChecked;
            m_CurrentContextMenu.RequestPreviewRefresh -= OnRequestPreviewRefresh;
            m_CurrentContextMenu.RequestPreviewRefresh += OnRequestPreviewRefresh;
            m_CurrentContextMenu.RequestOpenConfig -= OnRequestOpenConfig;
            m_CurrentContextMenu.RequestOpenConfig += OnRequestOpenConfig;
            m_CurrentContextMenu.ScopesChanged -= OnScopesChanged;
            m_CurrentContextMenu.ScopesChanged += OnScopesChanged;
            m_CurrentContextMenu.Closed -= OnContextMenuClosed;
            m_CurrentContextMenu.Closed += OnContextMenuClosed;
            if (!SetupOnly)
                m_CurrentContextMenu.IsOpen = true;
        }

        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
        }
        public void CloseContextMenu()
        {
        }

        private IpCameraDialog ipDialog;

        /// <summary>
        /// Keeps the preview filling whatever space the applied template gives it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            OpenGLPreview.VerticalAlignment = VerticalAlignment.Stretch;
            OpenGLPreview.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        private void OnRequestPreviewRefresh(object sender, EventArgs e)
        {
            HandlePreviewRefresh();
        }

        /// <summary>
        /// Chooses the meter layout from the model flags in priority order (no meters, 2, 1 to 8, 1
        /// to 16), each only with enough channels, then the variant from the bus: combined for
        /// program, clean and outputs, delayed for preview and plain sources, none for color groups
        /// and M/E buses. Example: Has2VU with 2 channels on a program bus gives CombinedMono2;
        /// scope monitors keep the enum's zero value.
        /// </summary>
        private Types.video_source_type.Types.audio_source_enum GetAudioType()
        {
            Types.video_source_type.Types.audio_source_enum audio_source = 0;

            Types.video_source_type.Types.audio_source_enum delayedSource = Types.video_source_type.Types.audio_source_enum.DelayedLeftRight;
            Types.video_source_type.Types.audio_source_enum combinedSource = Types.video_source_type.Types.audio_source_enum.CombinedLeftRight;

            if (IsoMonitorData.HasNoVU && AudioProperties.NoChannels > 0)
            {
                delayedSource = Types.video_source_type.Types.audio_source_enum.None;
                combinedSource = Types.video_source_type.Types.audio_source_enum.None;
            }
            else if (IsoMonitorData.Has2VU && AudioProperties.NoChannels > 1)
            {
                delayedSource = Types.video_source_type.Types.audio_source_enum.DelayedMono2;
                combinedSource = Types.video_source_type.Types.audio_source_enum.CombinedMono2;
            }
            else if (IsoMonitorData.HasExtraChannelsVuMeters && AudioProperties.NoChannels > 7)
            {
                delayedSource = Types.video_source_type.Types.audio_source_enum.DelayedMono1to8;
                combinedSource = Types.video_source_type.Types.audio_source_enum.CombinedMono1to8;
            }
            else if (IsoMonitorData.Has16VU && AudioProperties.NoChannels > 15)
            {
                delayedSource = Types.video_source_type.Types.audio_source_enum.DelayedMono1to16;
                combinedSource = Types.video_source_type.Types.audio_source_enum.CombinedMono1to16;
            }

            if (IsoMonitorData.ScopeType == ScopeType.NotScope)
            {

                if (IsoMonitorData.BusFollowing == IsoBus.Preview)
                {
                    // Without a known preview column there is nothing to delay, so the zero value
                    // is kept.
                    if (ColumnList.GetColumnList().GetColumn(m_storedPreviewIndex) == null)
                        audio_source = 0;
                    else
                        audio_source = delayedSource;
                }
                else if (IsoMonitorData.BusFollowing == IsoBus.Program ||
                         IsoMonitorData.BusFollowing == IsoBus.ProgramClean ||
                         IsoSource == IsoSource.Output)
                {
                    audio_source = combinedSource;
                }
                else if (IsoMonitorData.BusFollowing == IsoBus.FF244C24 ||
                         IsoMonitorData.BusFollowing == IsoBus.FF476F94 ||
                         IsoMonitorData.BusFollowing == IsoBus.FF643030 ||
                         IsoMonitorData.BusFollowing == IsoBus.FF917646 ||
                         IsoMonitorData.BusFollowing == IsoBus.MeFollow ||
                         IsoMonitorData.BusFollowing == IsoBus.MePreview)
                {
                    audio_source = Types.video_source_type.Types.audio_source_enum.None;
                }
                else
                {
                    audio_source = delayedSource;
                }
            }
            return audio_source;
        }

        /// <summary>
        /// Does nothing until the preview has a VideoSource. While color picking, every overlay
        /// except tally borders is switched off and audio is silenced before returning; otherwise
        /// the model's overlay and safe area flags are copied over.
        /// </summary>
        private void HandlePreviewRefresh()
        {
            if (OpenGLPreview.VideoSource != null)
            {
                OpenGLPreview.VideoSource.WindowSettings.BlueCursorMode = Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.BlueCursorModeType.Hidden;
                if (IsColorPicking)
                {
                    OpenGLPreview.VideoSource.WindowSettings.Checkerboard = false;
                    OpenGLPreview.VideoSource.WindowSettings.TitleSafe = false;
                    OpenGLPreview.VideoSource.WindowSettings.SafeArea43 = false;
                    OpenGLPreview.VideoSource.WindowSettings.CentreCross = false;
                    OpenGLPreview.VideoSource.WindowSettings.ShowIllegal = false;
                    OpenGLPreview.VideoSource.WindowSettings.BlueOnly = false;
                    OpenGLPreview.VideoSource.AudioType = Types.video_source_type.Types.audio_source_enum.None;

                    OpenGLPreview.VideoSource.WindowSettings.Tracking = false;
                    OpenGLPreview.VideoSource.WindowSettings.HotSpots = false;
                    OpenGLPreview.VideoSource.WindowSettings.FlipLeftRight = false;
                    OpenGLPreview.VideoSource.WindowSettings.ShowAlpha = false;

                    OpenGLPreview.VideoSource.WindowSettings.AreTallyOverlaysEnabled = IsoMonitorData.HasTallyBorders;
                    return;
                }


                OpenGLPreview.VideoSource.WindowSettings.Checkerboard = IsoMonitorData.HasCheckerboard;
                OpenGLPreview.VideoSource.WindowSettings.TitleSafe = IsoMonitorData.HasTitleSafe;
                OpenGLPreview.VideoSource.WindowSettings.SafeArea43 = IsoMonitorData.Has43Safe;
                OpenGLPreview.VideoSource.WindowSettings.SafeAreaSquare = IsoMonitorData.HasSquareSafe;
                OpenGLPreview.VideoSource.WindowSettings.SafeArea916 = IsoMonitorData.Has916Safe;
                OpenGLPreview.VideoSource.WindowSettings.CentreCross = IsoMonitorData.HasCenterCross;
                OpenGLPreview.VideoSource.WindowSettings.ShowIllegal = IsoMonitorData.ShowsIllegalColors;
                OpenGLPreview.VideoSource.WindowSettings.BlueOnly = IsoMonitorData.BlueOnly;
                OpenGLPreview.VideoSource.WindowSettings.AreTallyOverlaysEnabled = IsoMonitorData.HasTallyBorders;
                // For monitors not following a bus, only an already simulated source is switched
                // between clean and normal; a physical source is left as it is.
                if (BusFollowing == IsoBus.None)
                {
                    if (OpenGLPreview.VideoSource.VideoType == Types.video_source_type.Types.video_source_enum.Simulated ||
                        OpenGLPreview.VideoSource.VideoType == Types.video_source_type.Types.video_source_enum.SimulatedClean)
                    {
                        OpenGLPreview.VideoSource.VideoType = IsoMonitorData.ShowsMesClean ? Types.video_source_type.Types.video_source_enum.SimulatedClean : Types.video_source_type.Types.video_source_enum.Simulated;
                    }
                }
                // Scopes always get no audio, whatever the model's meter flags say.
                OpenGLPreview.VideoSource.AudioType = IsoMonitorData.ScopeType == ScopeType.NotScope ? GetAudioType() : Types.video_source_type.Types.audio_source_enum.None;
                OpenGLPreview.IsFullScreen = IsoMonitorData.IsFullScreen;

                // Tracking shows while configuration is open with tracking UI enabled on the
                // input, when saved as visible, or while tracking is being adjusted; hotspots
                // follow the same pattern using the hotspot flags.
                bool trackingNow = Input != null && Input.ObjectTracking != null && Input.ObjectTracking.IsUiEnabled && m_IsConfigOpen;
                OpenGLPreview.VideoSource.WindowSettings.Tracking = trackingNow || IsoMonitorData.IsTrackingVisible || IsAdjustingTracking;

                bool hotspotsNow = Input != null && Input.HotSpots != null && IsAtLeastOneHotspotEnabled && m_IsConfigOpen;
                OpenGLPreview.VideoSource.WindowSettings.HotSpots = hotspotsNow || IsoMonitorData.AreHotSpotsVisible || IsAdjustingHotspots;
                OpenGLPreview.VideoSource.WindowSettings.FlipLeftRight = IsoMonitorData.IsHorizontalFlipped;
                if (IsoMonitorData.IsoMode == IsoMode.PreviewMonitor && IsoMonitorData.IsoSource == IsoSource.Output && IsoMonitorData.IsoSourceIndex == 1)
                    OpenGLPreview.VideoSource.WindowSettings.ShowAlpha = IsoMonitorData.ShowsAlpha;
                else
                    OpenGLPreview.VideoSource.WindowSettings.ShowAlpha = IsoMonitorData.ShowsAlpha;

            }
        }

        /// <summary>
        /// Menu-triggered configuration uses OpenConfig's default, so the first mouse-up is not
        /// swallowed.
        /// </summary>
        private void OnRequestOpenConfig(object sender, EventArgs e)
        {
            OpenConfig();
        }

        /// <summary>
        /// Only scope monitors have a current window; the monochrome flag inverts into
        /// ShowSourceVideoColors, and the slider is resynchronized afterwards.
        /// </summary>
        private void OnScopesChanged(object sender, ScopeDataChangedEventArgs e)
        {
            if (CurrentScopesWindow != null)
            {
                CurrentScopesWindow.ShowSourceVideoColors = !e.IsMonochrome;
                CurrentScopesWindow.Color.NetColor = e.Col;
                UpdateScopesUi();
            }
        }
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            HighlightIsoBar();
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            DarkenIsoBar();
        }

        /// <summary>
        /// Shift sets isGrabWithoutAddingToRequested. Mini4K products pass the inverse as
        /// IsDontAddToRequested, other products pass it unchanged: without Shift a Mini4K grab
        /// sends true and any other product sends false.
        /// </summary>
        private void GrabClicked(object sender, RoutedEventArgs e)
        {
            var isGrabWithoutAddingToRequested = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            if (RequestGrab != null)
            {
                if(Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Mini4K)
                    RequestGrab.Invoke(this, new GrabArgs { IsDontAddToRequested = !isGrabWithoutAddingToRequested });
                else
                    RequestGrab.Invoke(this, new GrabArgs { IsDontAddToRequested = isGrabWithoutAddingToRequested });

            }
        }

        /// <summary>
        /// Completes a timecode double-click: a mouse-up within one second of the recorded
        /// double-click opens configuration and resets the time so a later single click does not
        /// reopen it.
        /// </summary>
        private void OnDdrTimecodeMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (DateTime.Now.Subtract(m_LastTimecodeDoubleClick) < TimeSpan.FromSeconds(1))
            {
                OpenConfig();
                m_LastTimecodeDoubleClick = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Only a left double-click is recorded and marked handled; configuration waits for the
        /// mouse-up so the press does not reach the template's controls.
        /// </summary>
        private void OnDdrTimecodeMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                m_LastTimecodeDoubleClick = DateTime.Now;
                e.Handled = true;
            }
        }

        /// <summary>
        /// The clicked button sits inside a ComboBoxItem whose Content is the DisplayNetItem to
        /// edit; EditCameraResults runs when the dialog closes.
        /// </summary>
        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem ci = WpfUtilities.FindVisualParent<ComboBoxItem>(sender as DependencyObject);
            var ipCameraDialog = new IpCameraDialog();
            ipCameraDialog.EditIpCamera(((DisplayNetItem)ci.Content).Item, NetList, EditCameraResults);
            e.Handled = true;
        }
        /// <summary>
        /// After a confirmed edit the list is refreshed, and the current connection is reopened
        /// only if the edited item is the one in use.
        /// </summary>
        private void EditCameraResults(IpCameraDialog dialog)
        {
            if (dialog.PopupResult)
            {
                NetList.UpdateLiveCollection();
                if (NetList.Current.Item == dialog.SelectedItem)
                {
                    NetList.RefreshCurrentConnection();
                }
            }
        }
        /// <summary>
        /// Removal goes through the shared NetServer instance; a click outside any ComboBoxItem is
        /// ignored.
        /// </summary>
        private void RemoveItem_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem ci = WpfUtilities.FindVisualParent<ComboBoxItem>(sender as DependencyObject);
            if (ci != null)
                NetServer.g_instance.RemoveIPCamera(((DisplayNetItem)ci.Content).Item);
        }

        /// <summary>
        /// Lets the host react to the preview's Loaded without subscribing to the preview itself.
        /// </summary>
        private void OnPreviewLoaded(object sender, EventArgs e)
        {
            if (PreviewLoaded != null)
                PreviewLoaded(sender, e);
        }

        private void OnOpenGlRequestRefresh(object sender, EventArgs e)
        {
            HandlePreviewRefresh();
        }

        /// <summary>
        /// Runs once per load cycle: SaveName is copied from the model before Init so shortcut
        /// filtering uses it, every Popup gets PopupHelper attachment, and replay status is
        /// refreshed on every load.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (!m_initialized)
            {
                m_initialized = true;
                if (IsoMonitorData != null)
                    SaveName = IsoMonitorData.SaveName;
                Init();
                ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<Popup>(this, popup => PopupHelper.SetAttach(popup, true));

                SessionHandler session = SessionHandler.GetSessionHandler();
                FrameWork.Versions.Base.CLR.ProductType productType = Access.ProductType();
                // For this fixed set of product type values, a session attribute equal to "2" on
                // the named multiview slot forces that monitor to output 0 once; the attribute is
                // then set to "0" and the session saved, so later loads leave the monitor alone.
                if (productType == (FrameWork.Versions.Base.CLR.ProductType)33 ||
                    productType == (FrameWork.Versions.Base.CLR.ProductType)34 ||
                    productType == (FrameWork.Versions.Base.CLR.ProductType)35 ||
                    productType == (FrameWork.Versions.Base.CLR.ProductType)27 ||
                    productType == (FrameWork.Versions.Base.CLR.ProductType)28)
                {
                    if (session.GetAttribute("value", "mini4k_is_new_session") == "2" && SaveName == "multiview0_slot_multiview0_a_isodata_0")
                    {
                        IsoSourceIndex = 0;
                        IsoSource = IsoSource.Output;
                        session.SetAttribute("value", "0", "mini4k_is_new_session", false);
                        session.SaveSession();
                    }
                }
            }
            updateReplayStatus();
        }

        /// <summary>
        /// A monitor unloaded while still under a Window, for example when only its container is
        /// hidden, keeps its bindings and handlers; only one removed from every window is cleaned
        /// up and reported.
        /// </summary>
        private void OnUnloaded(object sender, EventArgs e)
        {
            m_initialized = false;
            if (WpfUtilities.FindVisualParent<Window>(this) == null)
            {
                Cleanup();
                if (IsoUnloaded != null)
                    IsoUnloaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies the slider value into the current waveform or vectorscope window; non-scope
        /// monitors have no current window and ignore it.
        /// </summary>
        private void WfmBrightnessChanged(object sender, Components.UI.Controls.RangeAnimatorChangedEventArgs e)
        {
            if (CurrentScopesWindow == null)
                return;
            CurrentScopesWindow.Brightness = (float)ScopeBrightnessSlider.Value;
        }

        /// <summary>
        /// The slave is added to the new master before it is removed from the old one, and the deck
        /// always gets the new master; when the template has no timecode display, ProcessSource
        /// registers one after the next template swap.
        /// </summary>
        private static void TimecodeOverlordChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TimeCodeDisplay newOverlord = e.NewValue as TimeCodeDisplay;
            TimeCodeDisplay oldOverlord = e.OldValue as TimeCodeDisplay;

            IsoMonitorLayout monitor = o as IsoMonitorLayout;
            if (monitor == null)
                return;

            if (monitor.IsoTimeCodeDisplay != null)
            {
                if (newOverlord != null)
                {
                    newOverlord.AddSlave(monitor.IsoTimeCodeDisplay);
                }
                if (oldOverlord != null)
                {
                    oldOverlord.RemoveSlave(monitor.IsoTimeCodeDisplay);
                }
            }
            if (monitor.IsoDeck != null)
            {
                monitor.IsoDeck.TimeCodeOverlord = newOverlord;
            }
        }
        /// <summary>
        /// Shortcuts are attached before IsoInitialized is raised, so a host reacting to the event
        /// can already send shortcut messages to this monitor.
        /// </summary>
        private void Init()
        {
            AttachToShortcuts();
            InitLabels();
            if (IsoInitialized != null)
                IsoInitialized(this, EventArgs.Empty);
        }

        #region WPF Events

        /// <summary>
        /// Mirrors the dropdown state into NetList; OnNetDropdownClosed clears it again.
        /// </summary>
        protected void OnNetDropdownOpen(object sender, EventArgs e)
        {
            if (NetList != null)
                NetList.DropDownIsOpen = true;
        }

        protected void OnNetDropdownClosed(object sender, EventArgs e)
        {
            if (NetList != null)
                NetList.DropDownIsOpen = false;
        }

        #endregion

        #endregion

        #region Static Methods

        static void IsoTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clock and image modes show no switcher source, so the index becomes -1; through the
        /// two-way binding that also reaches the model and reruns ProcessSource.
        /// </summary>
        static void IsoModeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            IsoMonitorLayout monitor = o as IsoMonitorLayout;
            if (monitor != null && monitor.IsoMode != IsoMode.PreviewMonitor)
            {
                monitor.SwitcherIoIndex = -1;
            }
        }

        #endregion

        #region Shortcuts

        /// <summary>
        /// Checks in order: the live panel when macro buttons have a preset and the feature setting
        /// is "true"; program, clean and output monitors open the output configuration unless the
        /// output panel is disabled, which returns without a refresh; any other typed monitor
        /// raises RequestConfig. The refresh at the end applies configuration-time overlays.
        /// </summary>
        public void OpenConfig(bool eatFirstMouseUp = false)
        {
            if (!IsInteractive)
                return;

            if (IsoMonitorData.IsIsoMonitorMacroButtons && IsoMonitorData.LivePanelPresetSelection != -1 && Access.Setting("/features/isomonitor_livepanel").Equals("true"))
            {
                if (RequestLivePanel != null)
                {
                    RequestLivePanel(this, EventArgs.Empty);
                }
            }
            else if (IsoMonitorData.IsoSource == IsoSource.Program || IsoMonitorData.IsoSource == IsoSource.ProgramClean || IsoMonitorData.IsoSource == IsoSource.Output)
            {
                if (string.Equals(Access.Setting("/output_panel/enabled"), "false"))
                    return;

                if (RequestOutputConfig != null)
                {
                    RequestOutputConfig(this, EventArgs.Empty);
                }
            }
            else if (IsoMonitorData.IsoType != IsoType.Other && IsoMonitorData.IsoType != IsoType.Unknown && RequestConfig != null)
            {
                m_IsConfigOpen = true;
                RequestConfig(this, new RequestIsoConfigArgs { EatFirstMouseUp = eatFirstMouseUp });
            }
            HandlePreviewRefresh();
        }

        /// <summary>
        /// A null, empty or missing path changes nothing. ProcessSource runs before DisplayImage so
        /// the image template, and with it IsoImage, exists when the bitmap is assigned.
        /// </summary>
        public void SetImage(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
                return;
            IsoMonitorData.ImagePath = imagePath;
            IsoMonitorData.IsoMode = IsoMode.Image;
            IsoMonitorData.ScopeType = ScopeType.NotScope;
            IsoMonitorData.BusFollowing = IsoBus.None;
            ProcessSource();
            HandlePreviewRefresh();
            DisplayImage();
        }

        /// <summary>
        /// Bus names are matched before InternalName, so a "program" bus with Clean follows the
        /// clean bus while IsoSource stays Program. Clock and scope sources keep the current bus.
        /// </summary>
        public void SetSource(Source src)
        {
            if (src.Bus != null && src.Bus.InternalName.Equals("preview", StringComparison.OrdinalIgnoreCase))
            {
                IsoMonitorData.ScopeType = ScopeType.NotScope;
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.Preview;
                IsoMonitorData.IsoSource = IsoSource.Preview;
            }
            else if (src.Bus != null && src.Bus.InternalName.Equals("program", StringComparison.OrdinalIgnoreCase))
            {
                IsoMonitorData.ScopeType = ScopeType.NotScope;
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                if (src.Clean)
                    IsoMonitorData.BusFollowing = IsoBus.ProgramClean;
                else
                    IsoMonitorData.BusFollowing = IsoBus.Program;
                IsoMonitorData.IsoSource = IsoSource.Program;
            }
            else if (src.Bus != null && src.Bus.InternalName.Equals("program_clean", StringComparison.OrdinalIgnoreCase))
            {
                IsoMonitorData.ScopeType = ScopeType.NotScope;
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.ProgramClean;
                IsoMonitorData.IsoSource = IsoSource.ProgramClean;
            }
            else if (src.InternalName.Equals("m/e preview", StringComparison.OrdinalIgnoreCase))
            {
                IsoMonitorData.ScopeType = ScopeType.NotScope;
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.MePreview;
                IsoMonitorData.IsoSource = IsoSource.MePreview;
            }
            else if (src.InternalName.Equals("m/e follow", StringComparison.OrdinalIgnoreCase))
            {
                IsoMonitorData.ScopeType = ScopeType.NotScope;
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.MeFollow;
                IsoMonitorData.IsoSource = IsoSource.MeFollow;
            }
            else if (src.InternalName == "clock")
            {
                IsoMonitorData.ScopeType = ScopeType.NotScope;
                IsoMonitorData.IsoMode = IsoMode.Clock;
            }
            else if (src.InternalName == "vectorscope")
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.ScopeType = ScopeType.Vectorscope;
            }
            else if (src.InternalName == "waveform")
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.ScopeType = ScopeType.Waveform;
            }
            else if (src.InternalName.StartsWith("output"))
            {
                // "output3" parses to 3 and becomes index 2; an unparsable suffix leaves 0, giving
                // -1, which ProcessOutputChanged ignores.
                int outpuNum = 0;
                int.TryParse(src.InternalName.Substring("output".Length), out outpuNum);
                IsoMonitorData.BusFollowing = IsoBus.None;
                IsoMonitorData.IsoSource = IsoSource.Output;
                IsoMonitorData.IsoSourceIndex = outpuNum - 1;
                IsoMonitorData.ShowsMesClean = src.Clean;
                ProcessOutputChanged(IsoMonitorData.IsoSourceIndex);
            }
            else if (src.InternalName.StartsWith("crosspoint"))
            {
                // "crosspoint2" parses to row 2, so the preview shows routed output 1; the
                // switcher index is cleared because a crosspoint has no column.
                int row = 0;
                int.TryParse(src.InternalName.Substring("crosspoint".Length), out row);
                IsoMonitorData.BusFollowing = IsoBus.None;
                IsoMonitorData.IsoSource = IsoSource.Crosspoint;
                IsoMonitorData.IsoSourceIndex = row - 1;
                IsoMonitorData.ShowsMesClean = src.Clean;
                SwitcherIoIndex = -1;
                OpenGLPreview.Input = row - 1;
                OpenGLPreview.VideoType = OpenGLPreview.VideoSourceRoutedOutput;
            }
            else if (src.Column != null)
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.ScopeType = ScopeType.NotScope;
                IsoMonitorData.BusFollowing = IsoBus.None;
                IsoMonitorData.IsoSource = IsoSource.Input;
                // The column must have a switcher input number, since Value is read directly.
                OpenGLPreview.Input = src.Column.SwitcherInputNumber.Value;

                SwitcherIoIndex = src.Column.ColumnIndex;
            }
            ProcessSource();
            HandlePreviewRefresh();
        }

        /// <summary>
        /// The central update. Scope monitors first derive bus and source from the scopes source
        /// string; then the model's column sets labels, auto color and preview input; then label
        /// suffixes, audio input, IsoType, tallies, bus and output overrides for preview monitors,
        /// the PTZ pane check, the template choice and the rollover buttons follow in that order,
        /// each step reading what the previous ones wrote.
        /// </summary>
        private void ProcessSource()
        {
            if (IsoMonitorData.ScopeType != ScopeType.NotScope)
            {
                // Only independent outputs can feed a scope; the first one matching the scope
                // source string ends the loop.
                if (CurrentScopesSource.StartsWith("output"))
                {
                    for (int outputNum = 0; outputNum < Constants.NumberOfNetworkOutputs; outputNum++)
                    {
                        if (Constants.IsOutputIndependent(outputNum) && CurrentScopesSource == "output" + (outputNum + 1))
                        {
                            IsoMonitorData.BusFollowing = IsoBus.None;
                            IsoMonitorData.IsoSource = IsoSource.Output;
                            IsoMonitorData.IsoSourceIndex = outputNum;

                            // The list is grown first so the Item[(0)] indexer path, with
                            // outputNum filled in for the (0) parameter, resolves; outputNum 2
                            // binds to OutputList.Instance[2].DisplayName.
                            OutputList.Instance.GrowToIndex(outputNum);
                            Binding bnd = new Binding() { Path = new PropertyPath("Item[(0)].DisplayName", outputNum), Source = OutputList.Instance, Mode = BindingMode.OneWay };
                            BindingOperations.SetBinding(this, MonitorDisplayPrefixProperty, bnd);

                            // The routed source is mapped only when the bound dependency
                            // properties already show this output and a source has been reported
                            // for it.
                            if (IsoSource == IsoSource.Output && IsoSourceIndex == IsoMonitorData.IsoSourceIndex && m_outputSources[IsoMonitorData.IsoSourceIndex] != null)
                            {
                                if (string.Equals("program", m_outputSources[IsoMonitorData.IsoSourceIndex].InternalName, StringComparison.OrdinalIgnoreCase))
                                {
                                    IsoMonitorData.SwitcherIoIndex = m_storedProgramIndex;
                                    IsoMonitorData.ShowsMesClean = m_outputSources[IsoMonitorData.IsoSourceIndex].Clean;
                                }
                                else if (string.Equals("preview", m_outputSources[IsoMonitorData.IsoSourceIndex].InternalName, StringComparison.OrdinalIgnoreCase))
                                {
                                    IsoMonitorData.SwitcherIoIndex = m_storedPreviewIndex;
                                    IsoMonitorData.ShowsMesClean = m_outputSources[IsoMonitorData.IsoSourceIndex].Clean;
                                }
                                else if (m_outputSources[IsoMonitorData.IsoSourceIndex].Column != null)
                                {
                                    IsoMonitorData.SwitcherIoIndex = m_outputSources[IsoMonitorData.IsoSourceIndex].Column.ColumnIndex;
                                    IsoMonitorData.ShowsMesClean = m_outputSources[IsoMonitorData.IsoSourceIndex].Clean;
                                }
                            }
                            break; // found source
                        }
                    }
                }
                else if (CurrentScopesSource == "preview")
                {
                    IsoMonitorData.BusFollowing = IsoBus.Preview;
                    IsoMonitorData.IsoSource = IsoSource.Preview;
                    MonitorDisplayPrefix = LocalizedString.GetStringResource("PreviewAllCaps");
                    SwitcherIoIndex = m_storedPreviewIndex;
                }
                else if (CurrentScopesSource == "program")
                {
                    IsoMonitorData.BusFollowing = IsoBus.Program;
                    IsoMonitorData.IsoSource = IsoSource.Program;
                    MonitorDisplayPrefix = LocalizedString.GetStringResource("ProgramAllCaps");
                    SwitcherIoIndex = m_storedProgramIndex;
                }
                else if (CurrentScopesSource == "program_clean")
                {
                    IsoMonitorData.BusFollowing = IsoBus.ProgramClean;
                    IsoMonitorData.IsoSource = IsoSource.ProgramClean;
                    MonitorDisplayPrefix = LocalizedString.GetStringResource("ProgramCleanAllCaps");
                    SwitcherIoIndex = m_storedProgramIndex;
                }
                else if (CurrentScopesSource == "me_preview")
                {
                    IsoMonitorData.BusFollowing = IsoBus.MePreview;
                    IsoMonitorData.IsoSource = IsoSource.MePreview;

                    MonitorDisplayPrefix = LocalizedString.GetStringResource("MePreviewAllCaps");
                }
                else if (CurrentScopesSource == "me_follow")
                {
                    IsoMonitorData.BusFollowing = IsoBus.MeFollow;
                    IsoMonitorData.IsoSource = IsoSource.MeFollow;

                    MonitorDisplayPrefix = LocalizedString.GetStringResource("MeProgramAllCaps");
                }
                else if (ScopesVisual != null)
                {
                    Column col = ColumnList.GetColumnList().GetColumnBySwitcherInputNumber(ScopesVisual.ScopesRowNumber,
                                                                ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview ?
                                                                SwitcherType.MixEffect : SwitcherType.Main);
                    IsoMonitorData.BusFollowing = IsoBus.None;
                    IsoMonitorData.IsoSource = IsoSource.Input;
                    IsoMonitorData.IsoSourceIndex = col == null ? -1 : col.ColumnIndex;
                    SwitcherIoIndex = col == null ? -1 : col.ColumnIndex;
                }
                // Stored so the context menu and saved state see the same scope source this pass
                // used.
                IsoMonitorData.CurrentScopesSource = CurrentScopesSource;

                // Scopes show no video input of their own; the preview switches to the scope
                // renderer, is kept square, and hides both tally indicators.
                if (IsoMonitorData.ScopeType == ScopeType.Waveform)
                {
                    MonitorDisplayPrefix = LocalizedString.GetStringResource("WaveformAllCaps");
                    OpenGLPreview.AudioInput = -1;
                    OpenGLPreview.AudioType = GetAudioType();
                    OpenGLPreview.Input = -1;
                    OpenGLPreview.VideoType = OpenGLPreview.VideoSourceWaveform;
                    OpenGLPreview.ConstrainToSquare = true;
                    OpenGLPreview.ShowPreviewIndicator = false;
                    OpenGLPreview.ShowProgramIndicator = false;
                }
                else if (IsoMonitorData.ScopeType == ScopeType.Vectorscope)
                {
                    MonitorDisplayPrefix = LocalizedString.GetStringResource("VectorscopeAllCaps");
                    OpenGLPreview.AudioInput = -1;
                    OpenGLPreview.AudioType = GetAudioType();
                    OpenGLPreview.Input = -1;
                    OpenGLPreview.VideoType = OpenGLPreview.VideoSourceVectorscope;
                    OpenGLPreview.ConstrainToSquare = true;
                    OpenGLPreview.ShowPreviewIndicator = false;
                    OpenGLPreview.ShowProgramIndicator = false;
                }
            }

            // Everything below uses the model's index, which the scope branch may just have
            // changed.
            Column col2 = ColumnList.GetColumnList().GetColumn(IsoMonitorData.SwitcherIoIndex);
            if (IsoMonitorData.SwitcherIoIndex >= 0 && col2 != null)
            {
                Binding bind = new Binding("CustomLongName") { Source = col2 };
                SetBinding(PanelDisplayNameProperty, bind);
                SwitcherIoName = col2.Id;

                // DDR columns take auto color from their first source when one is set. Example:
                // inputIndex 3 with eight configs selects InputConfigs[3]; inputIndex 8 or null
                // gives no config.
                int? inputIndex = col2.SwitcherInputNumber;
                if (col2.Type == SwitcherConstants.ColumnType.DDR) // ddr case
                {
                    if(col2.DdrSourceA.HasValue)
                       inputIndex = col2.DdrSourceA;
                }
                InputAutoColorConfig = inputIndex != null && inputIndex >= 0 && inputIndex < ColumnList.AutoColorConfig.InputConfigs.Count ? ColumnList.AutoColorConfig.InputConfigs[(int)inputIndex] : null;
                if (IsoMonitorData.IsoSource != IsoSource.Crosspoint && IsoMonitorData.ScopeType != ScopeType.Waveform && IsoMonitorData.ScopeType != ScopeType.Vectorscope)
                {
                    // && binds tighter than ||, so this reads as no bus, or any IsoBus value
                    // ordered between FF244C24 and FF917646; only then does the column decide the
                    // input, with M/E columns simulated, clean when ShowsMesClean is set, and
                    // other columns physical.
                    if (IsoMonitorData.BusFollowing == IsoBus.None || IsoMonitorData.BusFollowing >= IsoBus.FF244C24 && IsoMonitorData.BusFollowing <= IsoBus.FF917646)
                    {
                        OpenGLPreview.Input = col2.SwitcherInputNumber.Value;
                        OpenGLPreview.AudioType = GetAudioType();
                        if (IsoMonitorData.ShowsMesClean && col2.SwitcherType == SwitcherType.MixEffect)
                            OpenGLPreview.VideoType = OpenGLPreview.VideoSourceSimulatedClean;
                        else if (col2.SwitcherType == SwitcherType.MixEffect)
                            OpenGLPreview.VideoType = OpenGLPreview.VideoSourceSimulated;
                        else
                            OpenGLPreview.VideoType = OpenGLPreview.VideoSourcePhysical;
                    }
                }
                if (IsoMonitorData.IsoMode == IsoMode.PreviewMonitor && IsoMonitorData.IsoSource == IsoSource.Output && IsoMonitorData.IsoSourceIndex == 1 && OpenGLPreview.VideoSource != null)
                    OpenGLPreview.VideoSource.WindowSettings.ShowAlpha = IsoMonitorData.ShowsAlpha;
                else if (OpenGLPreview.VideoSource != null)
                    OpenGLPreview.VideoSource.WindowSettings.ShowAlpha = IsoMonitorData.ShowsAlpha;
            }
            else if (SwitcherIoIndex < 0 && IsoMonitorData.ScopeType != ScopeType.Waveform && IsoMonitorData.ScopeType != ScopeType.Vectorscope && BusFollowing == IsoBus.None)
            {
                MonitorDisplayPrefix = null;
                MonitorDisplaySuffix = null;
                MonitorDisplayKeysSuffix = null;
                OpenGLPreview.Input = -1;
                OpenGLPreview.AudioInput = -1;
                OpenGLPreview.AudioType = GetAudioType();
                OpenGLPreview.VideoType = OpenGLPreview.VideoSourceNone;
            }
            // Input monitors show the column name through the suffix only.
            if (IsoMonitorData.IsoSource == IsoSource.Input && IsoMonitorData.ScopeType != ScopeType.Waveform && IsoMonitorData.ScopeType != ScopeType.Vectorscope)
            {
                MonitorDisplayPrefix = null;
            }

            if (IsoMonitorData.IsoSource == IsoSource.MePreview || IsoMonitorData.IsoSource == IsoSource.MeFollow)
            {
                MonitorDisplaySuffix = null;
                MonitorDisplayKeysSuffix = null;
            }
            else if (col2 != null && col2.Type == SwitcherConstants.ColumnType.User_DDR)
            {

                // A user DDR names the column it simulates: the stored program column for base
                // "output", otherwise the column with that module id, falling back to itself.
                // Enabled keys are listed 1-based, so key_enabled [true, false, true] gives "1,3".
                Components.UI.Switcher.Column col = null;
                if (col2.ProgSimInpData.@base == "output")
                {
                    col = Components.UI.Switcher.ColumnList.GetColumnList().GetColumn(m_storedProgramIndex);
                }
                else
                {
                    col = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByInternalSwitcherModuleId(col2.ProgSimInpData.@base);
                }
                if (col == null)
                {
                    col = col2;
                }
                Binding bind = new Binding("CustomLongName") { Source = col };
                SetBinding(MonitorDisplaySuffixProperty, bind);
                MonitorDisplayKeysSuffix = null;
                MonitorDisplayKeysSuffix = null;
                for (int i = 0; i < col2.ProgSimInpData.key_enabled.Count; i++)
                {
                    if (col2.ProgSimInpData.key_enabled[i])
                    {
                        if (!string.IsNullOrEmpty(MonitorDisplayKeysSuffix))
                            MonitorDisplayKeysSuffix += ",";
                        MonitorDisplayKeysSuffix += (i + 1).ToString();
                    }
                }
            }
            else
            {
                Binding bind = new Binding("CustomLongName") { Source = col2 };
                SetBinding(MonitorDisplaySuffixProperty, bind);
                MonitorDisplayKeysSuffix = null;
            }
            // Audio input: per-output audio index for outputs, index 0 for program and clean
            // program, the stored preview column's audio for preview, -1 for M/E buses, and
            // otherwise the column's own audio.
            if (IsoMonitorData.IsoSource == IsoSource.Output)
            {
                if (IsoMonitorData.IsoSourceIndex >= 0 && IsoMonitorData.IsoSourceIndex < m_outputAudioSources.Count())
                    OpenGLPreview.AudioInput = m_outputAudioSources[IsoMonitorData.IsoSourceIndex];
                OpenGLPreview.AudioType = GetAudioType();

            }
            else if (IsoMonitorData.BusFollowing == IsoBus.Program)
            {
                OpenGLPreview.AudioInput = 0;
                OpenGLPreview.AudioType = GetAudioType();
            }
            else if (IsoMonitorData.BusFollowing == IsoBus.ProgramClean)
            {
                OpenGLPreview.AudioInput = 0;
                OpenGLPreview.AudioType = GetAudioType();
            }
            else if (IsoMonitorData.BusFollowing == IsoBus.Preview)
            {
                Components.UI.Switcher.Column tmpCol = ColumnList.GetColumnList().GetColumn(m_storedPreviewIndex);
                OpenGLPreview.AudioInput = tmpCol == null ? -1 : tmpCol.AudioNum;
                OpenGLPreview.AudioType = GetAudioType();
            }
            else if (IsoMonitorData.BusFollowing == IsoBus.MePreview || IsoMonitorData.BusFollowing == IsoBus.MeFollow)
            {
                OpenGLPreview.AudioInput = -1;
                OpenGLPreview.AudioType = GetAudioType();
            }
            else if (col2 != null)
            {
                OpenGLPreview.AudioInput = col2.AudioNum;
                OpenGLPreview.AudioType = GetAudioType();
            }

            if (SwitcherIndexChanged != null)
                SwitcherIndexChanged(this, EventArgs.Empty);

            // The first matching rule wins: live panel, user DDR without audio, user DDR, 3G,
            // camera, M/E row when the iso_monitors/mes setting is "true", frame buffer, and
            // otherwise Other. The live panel grid only exists when its template is applied, hence
            // the null check.
            if (IsoMonitorData.IsIsoMonitorMacroButtons && IsoMonitorData.LivePanelPresetSelection != -1 && Access.Setting("/features/isomonitor_livepanel").Equals("true"))
            {
                IsoMonitorData.IsoType = IsoType.LivePanel;

                LivePanelButtonGrid livePanel = IsoContentControl.Template.FindName("TheeLivePanel", IsoContentControl) as LivePanelButtonGrid;
                if (livePanel != null)
                {
                    livePanel.CurrentPresetSelectionIndex = IsoMonitorData.LivePanelPresetSelection;
                    livePanel.TheLivePanelData = IsoMonitorData.TheLivePanelData;
                }
            }
            else if (col2 != null && col2.IsUserDdr && col2.AudioNum < 0)
            {
                IsoMonitorData.IsoType = IsoType.SilentDdr;
            }
            else if (col2 != null && col2.IsUserDdr)
            {
                IsoMonitorData.IsoType = IsoType.Ddr;
            }
            else if (col2 != null && col2.Type == SwitcherConstants.ColumnType.Type_3G)
            {
                IsoMonitorData.IsoType = IsoType.Network;
            }
            else if (col2 != null && col2.Type == SwitcherConstants.ColumnType.Camera)
            {
                IsoMonitorData.IsoType = IsoType.Camera;
            }
            else if (col2 != null && col2.Type == SwitcherConstants.ColumnType.ME && FrameWork.Versions.CLR.Access.Setting("/iso_monitors/mes").Equals("true"))
            {
                IsoMonitorData.IsoType = IsoType.MeRow;
            }
            else if (col2 != null && col2.Type == SwitcherConstants.ColumnType.FrameBuffer)
            {
                IsoMonitorData.IsoType = IsoType.FrameBuffer;
            }
            else
                IsoMonitorData.IsoType = IsoType.Other;

            // Tallies are recomputed here and again after the preview-monitor adjustments, because
            // those can change the source and scope type.
            ProcessPreviewIndicator();
            ProcessProgramIndicator();
            if (IsoMonitorData.IsoMode == IsoMode.PreviewMonitor)
            {
                // For an output monitor the routed source decides the bus to follow and, for scope
                // monitors, which row the scope reads.
                Source src = null;
                if (IsoMonitorData.IsoSource == IsoSource.Output && IsoMonitorData.IsoSourceIndex >= 0 && IsoMonitorData.IsoSourceIndex < m_outputSources.Length)
                {
                    src = m_outputSources[IsoMonitorData.IsoSourceIndex];
                }
                if (src != null)
                {
                    if (src.Bus != null && src.Bus.InternalName.Equals("preview", StringComparison.OrdinalIgnoreCase))
                    {
                        IsoMonitorData.BusFollowing = IsoBus.Preview;
                        if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                        {
                            ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview;
                            ScopesVisual.ScopesRowNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("PREVIEW").SwitcherInputNumber.Value;
                        }
                    }
                    else if (src.Bus != null && src.Bus.InternalName.Equals("program", StringComparison.OrdinalIgnoreCase))
                    {
                        if (src.Clean)
                        {
                            IsoMonitorData.BusFollowing = IsoBus.ProgramClean;
                            if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                            {
                                ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Program_Clean;
                            }
                        }
                        else
                        {
                            IsoMonitorData.BusFollowing = IsoBus.Program;
                            if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                            {
                                ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Program;
                            }
                        }
                    }
                    else if (src.Bus != null && src.Bus.InternalName.Equals("program_clean", StringComparison.OrdinalIgnoreCase))
                    {
                        IsoMonitorData.BusFollowing = IsoBus.ProgramClean;
                        if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                        {
                            ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Program_Clean;
                        }
                    }
                    else if (src.InternalName.Equals("m/e preview", StringComparison.OrdinalIgnoreCase))
                    {
                        IsoMonitorData.BusFollowing = IsoBus.MePreview;
                        if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                        {
                            ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview;
                            ScopesVisual.ScopesRowNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_PREVIEW").SwitcherInputNumber.Value;
                            // The M/E branches change IsoSource only for scope monitors; a plain
                            // monitor keeps showing the output.
                            IsoMonitorData.IsoSource = IsoSource.MePreview;
                        }
                    }
                    else if (src.InternalName.Equals("m/e program", StringComparison.OrdinalIgnoreCase))
                    {
                        IsoMonitorData.BusFollowing = IsoBus.MeFollow;
                        if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                        {
                            ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview;
                            ScopesVisual.ScopesRowNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_FOLLOW").SwitcherInputNumber.Value;
                            IsoMonitorData.IsoSource = IsoSource.MeFollow;
                        }
                    }
                    else if(src.Column != null)
                    {
                        IsoMonitorData.BusFollowing = IsoBus.None;
                        OpenGLPreview.Input = src.Column.SwitcherInputNumber.Value;
                        if (IsoMonitorData.ScopeType != ScopeType.NotScope)
                        {
                            ScopesVisual.ScopesType = src.Column.SwitcherType == SwitcherType.MixEffect ? Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview : Types.scopes_visual_type.Types.scopes_source_enum.Input;
                            ScopesVisual.ScopesRowNumber = ColumnList.GetColumnList().GetSwitcherInputNumber(src.Column.ColumnIndex);
                        }

                        if (IsoMonitorData.ScopeType != ScopeType.Waveform && IsoMonitorData.ScopeType != ScopeType.Vectorscope)
                        {
                            if (src.Column.SwitcherType == SwitcherType.MixEffect)
                                OpenGLPreview.VideoType = IsoMonitorData.ShowsMesClean ? OpenGLPreview.VideoSourceSimulatedClean : OpenGLPreview.VideoSourceSimulated;
                            else
                                OpenGLPreview.VideoType = OpenGLPreview.VideoSourcePhysical;
                        }
                    }
                }
                // For non-scope preview monitors the followed bus decides the input and video
                // type; each bus label is set only when the monitor shows that bus itself, so an
                // output following it keeps the output name bound below.
                if (IsoMonitorData.ScopeType != ScopeType.Vectorscope && IsoMonitorData.ScopeType != ScopeType.Waveform)
                {

                    if (IsoMonitorData.BusFollowing == IsoBus.Program)
                    {
                        if (OpenGLPreview != null)
                        {
                            OpenGLPreview.Input = 0;
                            OpenGLPreview.VideoType = OpenGLPreview.VideoSourceOutput;
                        }
                        IsoMonitorData.SwitcherIoIndex = m_storedProgramIndex;
                        if (IsoMonitorData.IsoSource == IsoSource.Program)
                            MonitorDisplayPrefix = LocalizedString.GetStringResource("ProgramAllCaps");
                        
                    }
                    else if (IsoMonitorData.BusFollowing == IsoBus.ProgramClean)
                    {
                        if (OpenGLPreview != null)
                        {
                            OpenGLPreview.Input = 0;
                            OpenGLPreview.VideoType = OpenGLPreview.VideoSourceClean;
                        }
                        IsoMonitorData.SwitcherIoIndex = m_storedProgramIndex;
                        if (IsoMonitorData.IsoSource == IsoSource.ProgramClean)
                            MonitorDisplayPrefix = LocalizedString.GetStringResource("ProgramCleanAllCaps");
                        
                    }
                    else if (IsoMonitorData.BusFollowing == IsoBus.Preview)
                    {
                        if (OpenGLPreview != null)
                        {
                            // A preview scope with a known preview column shows that column's own
                            // signal; otherwise the PREVIEW row is shown simulated.
                            if (IsoMonitorData.ScopeType == ScopeType.ScopePreview && ColumnList.GetColumnList().GetColumn(m_storedPreviewIndex) != null)
                            {
                                Column tmpCol = ColumnList.GetColumnList().GetColumn(m_storedPreviewIndex);
                                OpenGLPreview.Input = tmpCol.SwitcherInputNumber.Value;
                                if (IsoMonitorData.ShowsMesClean && tmpCol.SwitcherType == SwitcherType.MixEffect)
                                    OpenGLPreview.VideoType = OpenGLPreview.VideoSourceSimulatedClean;
                                else if (tmpCol.SwitcherType == SwitcherType.MixEffect)
                                    OpenGLPreview.VideoType = OpenGLPreview.VideoSourceSimulated;
                                else
                                    OpenGLPreview.VideoType = OpenGLPreview.VideoSourcePhysical;
                            }
                            else
                            {
                                OpenGLPreview.Input = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("PREVIEW").SwitcherInputNumber.Value;
                                OpenGLPreview.VideoType = OpenGLPreview.VideoSourceSimulated;
                            }
                        }
                        IsoMonitorData.SwitcherIoIndex = m_storedPreviewIndex;
                        if (IsoMonitorData.IsoSource == IsoSource.Preview)
                            MonitorDisplayPrefix = LocalizedString.GetStringResource("PreviewAllCaps");
                    }
                    else if (IsoMonitorData.BusFollowing == IsoBus.MePreview)
                    {
                        if (OpenGLPreview != null)
                        {
                            var newInput = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_PREVIEW").SwitcherInputNumber.Value;
                            if (OpenGLPreview.Input != newInput)
                            {
                                OpenGLPreview.Input = newInput;
                            }
                            OpenGLPreview.VideoType = OpenGLPreview.VideoSourceSimulated;
                        }
                        // m_mePreviewIndex picks among the M/E columns in list order: with three
                        // of them, index 1 selects the second and labels it "M/E PREVIEW (2)"; an
                        // index outside the list selects no column and labels "(P)".
                        var meSources = ColumnList.GetColumnList().Where(Col => Col.Type == SwitcherConstants.ColumnType.ME).ToList();
                        int newPreviewIndex = -1;
                        string newPreviewText = string.Empty;
                        if (m_mePreviewIndex >= 0 && m_mePreviewIndex < meSources.Count())
                        {
                            newPreviewIndex = meSources[m_mePreviewIndex].ColumnIndex;
                            newPreviewText = "M/E PREVIEW (" + (m_mePreviewIndex < 0 ? "" : (m_mePreviewIndex + 1).ToString()) + ")";
                        }
                        else
                            newPreviewText = "M/E PREVIEW (P)";
                        IsoMonitorData.SwitcherIoIndex = newPreviewIndex;
                        if (IsoMonitorData.IsoSource == IsoSource.MePreview)
                            MonitorDisplayPrefix = newPreviewText;
                    }
                    else if (IsoMonitorData.BusFollowing == IsoBus.MeFollow)
                    {
                        if (OpenGLPreview != null)
                        {
                            var cur_rno = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_FOLLOW").SwitcherInputNumber.Value;
                            // The input is written only when it differs from the current one.
                            if(OpenGLPreview.Input!=cur_rno)
                                OpenGLPreview.Input = cur_rno;
                            OpenGLPreview.VideoType = OpenGLPreview.VideoSourceSimulated;
                        }
                        // Same selection as for M/E preview, labelled as M/E program.
                        var meSources = ColumnList.GetColumnList().Where(Col => Col.Type == SwitcherConstants.ColumnType.ME).ToList();
                        int newPreviewIndex = -1;
                        string newPreviewText = string.Empty;
                        if (m_mePreviewIndex >= 0 && m_mePreviewIndex < meSources.Count())
                        {
                            newPreviewIndex = meSources[m_mePreviewIndex].ColumnIndex;
                            newPreviewText = "M/E PROGRAM (" + (m_mePreviewIndex < 0 ? "" : (m_mePreviewIndex + 1).ToString()) + ")";
                        }
                        else
                            newPreviewText = "M/E PROGRAM (P)";
                        IsoMonitorData.SwitcherIoIndex = newPreviewIndex;
                        if (IsoMonitorData.IsoSource == IsoSource.MeFollow)
                            MonitorDisplayPrefix = newPreviewText;
                    }
                    else if (IsoMonitorData.BusFollowing >= IsoBus.FF244C24 && IsoMonitorData.BusFollowing <= IsoBus.FF917646)
                    {
                        
                        // Color group buses are labelled from the DescriptionAttribute on their
                        // enum member, which each such member must carry.
                        Type enumType = typeof(IsoBus);
                        string description = ((DescriptionAttribute)enumType.GetMember(IsoMonitorData.BusFollowing.ToString())[0].GetCustomAttributes(typeof(DescriptionAttribute), false)[0]).Description;
                        MonitorDisplayPrefix = description;
                    }
                    // The output name binding is set after the bus labels, so it replaces them for
                    // output monitors.
                    if (IsoMonitorData.IsoSource == IsoSource.Output)
                    {
                        OutputList.Instance.GrowToIndex(IsoMonitorData.IsoSourceIndex);
                        Binding bnd = new Binding() { Path = new PropertyPath("Item[(0)].DisplayName", IsoMonitorData.IsoSourceIndex), Source = OutputList.Instance, Mode = BindingMode.OneWay };
                        BindingOperations.SetBinding(this, MonitorDisplayPrefixProperty, bnd);
                    }
                    // Crosspoint monitors take their label from the routed row's DisplayName; when
                    // Crosspoints are not attached yet the binding is set from
                    // OnCrosspointsAttached, which reads OpenGLPreview.Input at the time it fires.
                    if (IsoMonitorData.IsoSource == IsoSource.Crosspoint)
                    {
                        IsoMonitorData.BusFollowing = IsoBus.None;
                        OpenGLPreview.VideoType = OpenGLPreview.VideoSourceRoutedOutput;
                        OpenGLPreview.Input = IsoMonitorData.IsoSourceIndex;
                        SwitcherIoIndex = -1;
                        if (OpenGLPreview.Crosspoints == null)
                        {
                            OpenGLPreview.OnCrosspointsAttached += (sender, args) =>
                            {
                                Binding bnd = new Binding("DisplayName") { Source = OpenGLPreview.Crosspoints.GetRow(OpenGLPreview.Input), Mode = BindingMode.OneWay };
                                BindingOperations.SetBinding(this, MonitorDisplayPrefixProperty, bnd);
                                MonitorDisplaySuffix = null;
                                MonitorDisplayKeysSuffix = null;
                            };
                        }
                        else
                        {
                            Binding bnd = new Binding("DisplayName") { Source = OpenGLPreview.Crosspoints.GetRow(OpenGLPreview.Input), Mode = BindingMode.OneWay };
                            BindingOperations.SetBinding(this, MonitorDisplayPrefixProperty, bnd);
                            MonitorDisplaySuffix = null;
                            MonitorDisplayKeysSuffix = null;
                        }
                    }
                    ProcessPreviewIndicator();
                    ProcessProgramIndicator();
                }
            }

            ControlTemplate template = null;

            // check for missing ptz camera
            if (IsoMonitorData.IsPtzPresetsPane)
            {
                Components.UI.PTZ.Models.Camera cam = col2 != null && col2.Type == SwitcherConstants.ColumnType.Camera && col2.SwitcherInputNumber.HasValue && Components.UI.PTZ.Models.Config.Singleton.Cameras.Count > col2.SwitcherInputNumber.Value ? Components.UI.PTZ.Models.Config.Singleton.Cameras[col2.SwitcherInputNumber.Value] : null;
                bool isME = col2 != null && col2.Type == SwitcherConstants.ColumnType.ME;
                if (!((string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/virtual_ptz"), "true") == 0 || cam != null && cam.PTZ) |
                        isME))
                {
                    IsoMonitorData.IsPtzPresetsPane = false;
                }
            }

            // Plain sources follow no bus, are not outputs and are not scopes; the DDR, network
            // and camera templates apply only to them.
            bool isOutput = IsoMonitorData.IsoSource == IsoSource.Output;
            bool isPlainSource = IsoMonitorData.BusFollowing == IsoBus.None && !isOutput && IsoMonitorData.ScopeType == ScopeType.NotScope;
            bool isUnknownType = IsoMonitorData.IsoType == IsoType.Unknown || IsoMonitorData.IsoType == IsoType.Other;
            bool isDdr = (IsoMonitorData.IsoType == IsoType.Ddr || IsoMonitorData.IsoType == IsoType.SilentDdr) && isPlainSource;
            bool isNetwork = IsoMonitorData.IsoType == IsoType.Network && isPlainSource;
            bool isCamera = isPlainSource && IsoMonitorData.IsoType == IsoType.Camera;
            bool canControl = (IsoMonitorData.BusFollowing == IsoBus.Program || IsoMonitorData.BusFollowing == IsoBus.ProgramClean || !isUnknownType) && IsInteractive;
            bool hasScope = IsoMonitorData.ScopeType != ScopeType.NotScope;
            bool isDdrSlot = isDdr && IsoMonitorData.IsoMode == IsoMode.PreviewMonitor && IsoMonitorData.IsFullScreenTimecode;
            bool isDdrFullScreen = isDdr && IsoMonitorData.IsoMode == IsoMode.PreviewMonitor && IsoMonitorData.IsFullScreenThumbnail;
            bool isPtzFullScreen = IsoMonitorData.IsoMode == IsoMode.PreviewMonitor && IsoMonitorData.IsPtzPresetsPane && (isPlainSource || IsoMonitorData.BusFollowing == IsoBus.Preview || IsoMonitorData.BusFollowing == IsoBus.Program || IsoMonitorData.BusFollowing == IsoBus.ProgramClean);

            // Template priority: DDR timecode and thumbnail together, thumbnail, timecode, live
            // panel, PTZ presets, clock, image, fullscreen, DDR, network, scopes, and the default
            // monitor template.
            if (isDdrFullScreen && isDdrSlot)
                template = FindResource("IsoTimecodeAndThumbnailTemplate") as ControlTemplate;
            else if (isDdrFullScreen)
                template = FindResource("IsoThumbnailTemplate") as ControlTemplate;
            else if (isDdrSlot)
                template = FindResource("IsoTimecodeTemplate") as ControlTemplate;
            else if (IsoMonitorData.IsIsoMonitorMacroButtons && IsoMonitorData.LivePanelPresetSelection != -1 && Access.Setting("/features/isomonitor_livepanel").Equals("true"))
            {
                template = FindResource("IsoLivePanelTemplate") as ControlTemplate;
            }
            else if (isPtzFullScreen)
                template = FindResource("IsoPtzPresetsTemplate") as ControlTemplate;
            else if (IsoMonitorData.IsoMode == IsoMode.Clock)
                template = FindResource("IsoClockTemplate") as ControlTemplate;
            else if (IsoMonitorData.IsoMode == IsoMode.Image)
                template = FindResource("IsoImageTemplate") as ControlTemplate;
            else if (IsoMonitorData.IsFullScreen)
                template = FindResource("IsoFullscreenTemplate") as ControlTemplate;
            else if (isDdr)
                template = FindResource("IsoDdrTemplate") as ControlTemplate;
            else if (isNetwork)
                template = FindResource("IsoNetTemplate") as ControlTemplate;
            else if (hasScope)
                template = FindResource("IsoScopesTemplate") as ControlTemplate;
            else
                template = FindResource("IsoMonitorTemplate") as ControlTemplate;
            SupportsGrab = isCamera || isOutput || IsoMonitorData.BusFollowing == IsoBus.Program || IsoMonitorData.BusFollowing == IsoBus.Preview || IsoMonitorData.IsoType == IsoType.MeRow;

            // Only a different template is applied. ApplyTemplate and UpdateLayout run so the new
            // parts can be found at once; the timecode slave is moved from the old display to the
            // new one, and macro buttons are turned off when no preset is selected.
            if (template != null && template != IsoContentControl.Template)
            {
                TimeCodeDisplay oldOverlord = IsoTimeCodeDisplay;
                IsoContentControl.Template = template;
                IsoContentControl.ApplyTemplate();
                IsoContentControl.UpdateLayout();
                if (IsoMonitorData.IsIsoMonitorMacroButtons)
                {
                    if (IsoMonitorData.LivePanelPresetSelection != -1)
                    {
                        LivePanelButtonGrid livePanel = IsoContentControl.Template.FindName("TheeLivePanel", IsoContentControl) as LivePanelButtonGrid;
                        if (livePanel != null)
                        {
                            livePanel.CurrentPresetSelectionIndex = IsoMonitorData.LivePanelPresetSelection;
                            livePanel.TheLivePanelData = IsoMonitorData.TheLivePanelData;
                        }
                    }
                    else
                    {
                        IsoMonitorData.IsIsoMonitorMacroButtons = false;
                    }
                }
                TimeCodeDisplay newOverlord = IsoTimeCodeDisplay;
                if ((object)oldOverlord != (object)newOverlord && TimecodeControlOverlord != null)
                {
                    if (oldOverlord != null)
                    {
                        TimecodeControlOverlord.RemoveSlave(oldOverlord);
                    }
                    if (newOverlord != null)
                    {
                        TimecodeControlOverlord.AddSlave(newOverlord);
                    }
                }
                if (IsoDeck != null)
                {
                    IsoDeck.TimeCodeOverlord = TimecodeControlOverlord;
                }
            }
            // Preview scopes show video, so the brightness toggle used by measuring scopes is
            // hidden.
            if (hasScope && IsoMonitorData.ScopeType == ScopeType.ScopePreview)
            {
                FrameworkElement brit_toggle = IsoContentControl.Template.FindName("Brightness_Toggle", IsoContentControl) as FrameworkElement;
                if (brit_toggle != null)
                    brit_toggle.Visibility = Visibility.Collapsed;
            }
            if (LabelBar != null)
                LabelBar.Visibility = IsoMonitorData.IsFullScreen ? Visibility.Collapsed : Visibility.Visible;
            if (GreyBorder != null)
                GreyBorder.BorderThickness = IsoMonitorData.IsFullScreen ? new Thickness(0) : new Thickness(1);
            // canControl already requires IsInteractive, so hit testing ends up enabled exactly
            // when IsInteractive is true.
            IsHitTestVisible = canControl || IsInteractive;

            if (hasScope)
            {
                UpdateScopesUi();
            }

            // The gear is hidden on measuring scopes, in fullscreen and on output monitors while
            // the output panel is disabled; the camera follows the first two rules. Without a
            // VideoSource yet, the flags computed in this pass are applied from
            // OnVideoSourceChanged.
            bool isOutputPanelDisabled = string.Equals(Access.Setting("/output_panel/enabled"), "false");
            bool isOutputMonitor = IsoMonitorData.IsoSource == IsoSource.Program || IsoMonitorData.IsoSource == IsoSource.ProgramClean || IsoMonitorData.IsoSource == IsoSource.Output;
            bool isScope = hasScope && IsoMonitorData.ScopeType != ScopeType.ScopePreview;

            if (OpenGLPreview.VideoSource != null && OpenGLPreview.VideoSource.WindowSettings != null)
            {
                this.OpenGLPreview.VideoSource.WindowSettings.HasRolloverGear = !isScope &&
                    !IsoMonitorData.IsFullScreen &&
                    (!isOutputMonitor || !isOutputPanelDisabled);
                this.OpenGLPreview.VideoSource.WindowSettings.HasRolloverCamera = !isScope && !IsoMonitorData.IsFullScreen;
            }
            else
            {
                this.OpenGLPreview.OnVideoSourceChanged += (sender, args) =>
                {
                    if (OpenGLPreview.VideoSource != null && OpenGLPreview.VideoSource.WindowSettings != null)
                    {
                        this.OpenGLPreview.VideoSource.WindowSettings.HasRolloverGear = !isScope &&
                            !IsoMonitorData.IsFullScreen &&
                            (!isOutputMonitor || !isOutputPanelDisabled);
                        this.OpenGLPreview.VideoSource.WindowSettings.HasRolloverCamera = !isScope && !IsoMonitorData.IsFullScreen;
                    }
                };
            }
        }

        /// <summary>
        /// Every index change, from the binding or from menu and row handlers, reprocesses the
        /// whole monitor.
        /// </summary>
        private void ProcessSwitcherIoIndexChanged()
        {
            ProcessSource();
        }

        /// <summary>
        /// Subscribes to source-change messages addressed to any monitor and to the M/E preview
        /// index state; RemoveFromShortcuts detaches the same two handlers.
        /// </summary>
        private void AttachToShortcuts()
        {
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("isomonitor_src_changed", OnIsoMonitorSrcChanged);
            Shortcuts.Shortcuts.GetShortcuts().AttachToStateChange(ME_PREVIEW_SHORTCUT, OnMePreviewStateChanged);
        }

        private void RemoveFromShortcuts()
        {
            Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut("isomonitor_src_changed", OnIsoMonitorSrcChanged);
            Shortcuts.Shortcuts.GetShortcuts().RemoveFromStateChange(ME_PREVIEW_SHORTCUT, OnMePreviewStateChanged);
        }

        public const string ME_PREVIEW_SHORTCUT = "me_preview_index";
        /// <summary>
        /// Index among M/E columns used by the M/E preview and follow labels; 0 until the shortcut
        /// state reports otherwise.
        /// </summary>
        private int m_mePreviewIndex = 0;

        /// <summary>
        /// Only an int value that differs from the stored one is taken. Only the label is updated
        /// here, not the switcher index: with two M/E columns, 0 gives "(1)" and 2 gives "(P)".
        /// </summary>
        private void OnMePreviewStateChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value is int && m_mePreviewIndex != (int)e.Value)
            {
                m_mePreviewIndex = (int)e.Value;

                if (IsoMonitorData.BusFollowing == IsoBus.MePreview)
                {
                    var meSources = ColumnList.GetColumnList().Where(Col => Col.Type == SwitcherConstants.ColumnType.ME).ToList();
                    string newPreviewText = string.Empty;
                    if (m_mePreviewIndex != meSources.Count())
                        newPreviewText = "M/E PREVIEW (" + (m_mePreviewIndex >= 0 ? (m_mePreviewIndex + 1).ToString() : "") + ")";
                    else
                        newPreviewText = "M/E PREVIEW (P)";
                    MonitorDisplayPrefix = newPreviewText;
                }
                else if (IsoMonitorData.BusFollowing == IsoBus.MeFollow)
                {
                    var meSources = ColumnList.GetColumnList().Where(Col => Col.Type == SwitcherConstants.ColumnType.ME).ToList();
                    string newPreviewText = string.Empty;
                    if (m_mePreviewIndex != meSources.Count())
                        newPreviewText = "M/E PROGRAM (" + (m_mePreviewIndex >= 0 ? (m_mePreviewIndex + 1).ToString() : "") + ")";
                    else
                        newPreviewText = "M/E PROGRAM (P)";
                    MonitorDisplayPrefix = newPreviewText;
                }
            }
        }

        /// <summary>
        /// IP camera and NDI target items open the shared dialog, created once and reset on reuse;
        /// the dropdown is closed first so it does not cover the dialog, and the event is marked
        /// handled.
        /// </summary>
        private void OnNetItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem ci = WpfUtilities.FindVisualParent<ComboBoxItem>(sender as DependencyObject);
            DisplayNetItem dni = (DisplayNetItem)ci.Content;
            if (dni != null && dni.Item != null && (dni.Item.Type == NetItem.ItemType.IPCamera || dni.Item.Type == NetItem.ItemType.NDITarget))
            {
                if (ipDialog == null)
                {
                    ipDialog = new IpCameraDialog();
                }
                else
                {
                    ipDialog.ResultName = "";
                    ipDialog.ResultAddress = "";
                }
                ComboBox parent = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(ci) as ComboBox;
                if (parent != null)
                {
                    parent.IsDropDownOpen = false;
                    this.NetList.DropDownIsOpen = false;
                }
                if (dni.Item.Type == NetItem.ItemType.IPCamera)
                    ipDialog.ShowPopup(AddDialogComplete, NetList);
                else if(dni.Item.Type == NetItem.ItemType.NdiAnyTarget)
                    ipDialog.ShowPopup(AddDialogComplete, NetList, IpCameraDialog.DialogType.NdiAnyTarget);
                else
                    ipDialog.ShowPopup(AddDialogComplete, NetList, IpCameraDialog.DialogType.NDITarget);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The dialog result goes straight to the shared NetServer instance.
        /// </summary>
        private void AddDialogComplete(IpCameraDialog dialog)
        {
            NetServer.g_instance.AddIpCameraItem(dialog);
        }

        /// <summary>
        /// Selecting the item already in use reopens its connection; every selection is also sent
        /// to macros with the item name as value.
        /// </summary>
        protected void OnNetItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem ci = WpfUtilities.FindVisualParent<ComboBoxItem>(sender as DependencyObject);
            DisplayNetItem dni = (DisplayNetItem)ci.Content;
            if (dni != null)
            {
                if (NetList != null && NetList.Current != null && NetList.Current.Item != null && NetList.Current.Item.Name == ((DisplayNetItem) ci.Content).Item.Name)
                {
                    NetList.RefreshCurrentConnection();
                }

                // Shortcut that net monitor id has been selected
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.Value = dni.Item.Name;
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);

                e.Handled = true;
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Messages carry a save name, an int switcher index and a source name. Toggle sources
        /// drive the named menu item on the monitor whose model save name matches: IsChecked is set
        /// to the opposite of the requested state and a synthetic left PreviewMouseDown is raised
        /// on the item. Any other source is handed to OnSourceMenuItemChecked, which does its own
        /// save name check.
        /// </summary>
        void OnIsoMonitorSrcChanged(object sender, ShortcutEventArgs e)
        {
            string saveName = e.GetValue("save_name") as string;
            if (saveName != null)
            {
                object indexObj = e.GetValue("switcher_io_index");
                if (indexObj is int)
                {
                    int index = (int) indexObj;
                    string src = e.GetValue("src_internal_name") as string;
                    if (src != null)
                    {
                        if (src.FastEquals("full_timecode_enabled") )
                        {
                            IsoContextMenu menu = TryFindResource("MonitorContextMenu") as IsoContextMenu;
                            if (menu != null && saveName.FastEquals(IsoMonitorData.SaveName))
                            {
                                OpenContextMenu(menu, true);
                                var full = menu.FindName("FullScreenTimecodeItem") as System.Windows.Controls.MenuItem;
                                if (full != null)
                                {
                                    full.IsChecked = false; 
                                    MouseButtonEventArgs eventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent };
                                    full.RaiseEvent(eventArgs);

                                }
                            }
                        }
                        else if (src.FastEquals("full_timecode_disabled"))
                        {
                            IsoContextMenu menu = TryFindResource("MonitorContextMenu") as IsoContextMenu;
                            if (menu != null && saveName.FastEquals(IsoMonitorData.SaveName))
                            {
                                OpenContextMenu(menu, true);
                                var full = menu.FindName("FullScreenTimecodeItem") as System.Windows.Controls.MenuItem;
                                if (full != null)
                                {
                                    full.IsChecked = true;
                                    MouseButtonEventArgs eventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent };
                                    full.RaiseEvent(eventArgs);

                                }
                            }
                        }
                        else if (src.FastEquals("full_thumbnail_enabled"))
                        {
                            IsoContextMenu menu = TryFindResource("MonitorContextMenu") as IsoContextMenu;
                            if (menu != null && saveName.FastEquals(IsoMonitorData.SaveName))
                            {
                                OpenContextMenu(menu, true);
                                var full = menu.FindName("FullScreenThumbnailItem") as System.Windows.Controls.MenuItem;
                                if (full != null)
                                {
                                    full.IsChecked = false;
                                    MouseButtonEventArgs eventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent };
                                    full.RaiseEvent(eventArgs);

                                }
                            }
                        }
                        else if (src.FastEquals("full_thumbnail_disabled"))
                        {
                            IsoContextMenu menu = TryFindResource("MonitorContextMenu") as IsoContextMenu;
                            if (menu != null && saveName.FastEquals(IsoMonitorData.SaveName))
                            {
                                OpenContextMenu(menu, true);
                                var full = menu.FindName("FullScreenThumbnailItem") as System.Windows.Controls.MenuItem;
                                if (full != null)
                                {
                                    full.IsChecked = true;
                                    MouseButtonEventArgs eventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent };
                                    full.RaiseEvent(eventArgs);

                                }
                            }
                        }
                        else if (src.FastEquals("ptz_presets_enabled"))
                        {
                            IsoContextMenu menu = TryFindResource("MonitorContextMenu") as IsoContextMenu;
                            if (menu != null && saveName.FastEquals(IsoMonitorData.SaveName))
                            {
                                OpenContextMenu(menu, true);
                                var ptz = menu.FindName("PtzPresetsItem") as System.Windows.Controls.MenuItem;
                                if (ptz != null)
                                {
                                    ptz.IsChecked = false;
                                    MouseButtonEventArgs eventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent };
                                    ptz.RaiseEvent(eventArgs);

                                }
                            }
                        }
                        else if (src.FastEquals("ptz_presets_disabled"))
                        {
                            IsoContextMenu menu = TryFindResource("MonitorContextMenu") as IsoContextMenu;
                            if (menu != null && saveName.FastEquals(IsoMonitorData.SaveName))
                            {
                                OpenContextMenu(menu, true);
                                var ptz = menu.FindName("PtzPresetsItem") as System.Windows.Controls.MenuItem;
                                if (ptz != null)
                                {
                                    ptz.IsChecked = true;
                                    MouseButtonEventArgs eventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent };
                                    ptz.RaiseEvent(eventArgs);

                                }
                            }
                        }
                        else
                        {
                            // A missing or non-string image path becomes an empty string.
                            string imgPath = e.GetValue("image_path") is string ? (string)e.GetValue("image_path") : string.Empty;
                            OnSourceMenuItemChecked(null, new IsoSourceChangedEventArgs(src)
                            {
                                SaveName = saveName,
                                SourceInternalName = src,
                                ImgPath = imgPath,
                                SwitcherIoIndex = index,
                            });
                            return;
                        }
                        return;
                    }
                }
                // Messages without an int index or a source only wire the context menu on the
                // matching monitor and pass the message on as "isomonitor_cm_changed".
                if (saveName.FastEquals(this.SaveName, true))
                {
                    IsoContextMenu menu = TryFindResource("MonitorContextMenu") as IsoContextMenu;
                    if (menu != null)
                    {
                        OpenContextMenu(menu, true);
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("isomonitor_cm_changed", e);
                    }
                }
            }
        }
        /// <summary>
        /// Acts only when the event's save name, or this monitor's own when empty, matches
        /// SaveName. The broadcast arguments are prepared before any state changes, and sources
        /// that do not mention "output" detach the scope from outputs.
        /// </summary>
        protected void OnSourceMenuItemChecked(object sender, IsoSourceChangedEventArgs e)
        {
            string saveName = string.IsNullOrEmpty(e.SaveName) ? SaveName : e.SaveName;
            if (SaveName.FastNotEquals(saveName, true))
                return;

            int index = e.SwitcherIoIndex.HasValue ? e.SwitcherIoIndex.Value : this.IsoMonitorData.SwitcherIoIndex;
            string src = e.SourceInternalName;

            ShortcutEventArgs args = new ShortcutEventArgs();
            args.SetValue("src_internal_name", src);
            args.SetValue("switcher_io_index", index);
            args.SetValue("save_name", SaveName);
            if (!src.Contains("output"))
                SetScopeSourceForOutput(-1);

            // Rows are 1-based in the name, so "crosspoint1" shows routed output 0; a row of 0 or
            // an unparsable suffix changes nothing.
            if (src.StartsWith("crosspoint"))
            {
                int row = -1;
                int.TryParse(src.Substring("crosspoint".Length), out row);
                if (row > 0)
                {
                    IsoMonitorData.BusFollowing = IsoBus.None;
                    IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                    IsoMonitorData.IsoSource = IsoSource.Crosspoint;
                    OpenGLPreview.VideoType = OpenGLPreview.VideoSourceRoutedOutput;
                    OpenGLPreview.Input = row - 1;
                    IsoMonitorData.IsoSourceIndex = row - 1;
                    SwitcherIoIndex = -1;
                }
            }
            // "outputN" shows output N-1 directly, and "scope_outputN" points the scope at that
            // output before resolving it; outputs that are not independent match neither name.
            if (src.Contains("output"))
            {
                for (int outputNum = 0; outputNum < Constants.NumberOfNetworkOutputs; outputNum++)
                {
                    if (Constants.IsOutputIndependent(outputNum))
                    {
                        if (src.Equals("output" + (outputNum + 1).ToString()))
                        {
                            IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                            IsoMonitorData.IsoSource = IsoSource.Output;
                            IsoMonitorData.IsoSourceIndex = outputNum;
                            ProcessOutputChanged(IsoMonitorData.IsoSourceIndex);
                            ProcessSource();
                        }
                        else if (src.Equals("scope_output" + (outputNum + 1).ToString()))
                        {
                            SetScopeSourceForOutput(outputNum);
                            IsoMonitorData.IsoSource = IsoSource.Output;
                            IsoMonitorData.IsoSourceIndex = outputNum;
                            ProcessOutputChanged(IsoMonitorData.IsoSourceIndex);
                            ProcessScopesFollowingOutput();
                            ProcessSource();
                        }
                    }
                }
            }
            else if (src.Equals("program"))
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.Program;
                IsoMonitorData.IsoSource = IsoSource.Program;
            }
            else if (src.Equals("program_clean"))
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.ProgramClean;
                IsoMonitorData.IsoSource = IsoSource.ProgramClean;
            }
            else if (src.Equals("preview"))
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.Preview;
                IsoMonitorData.IsoSource = IsoSource.Preview;
            }
            else if (src.Equals("me_preview"))
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.MePreview;
                IsoMonitorData.IsoSource = IsoSource.MePreview;
            }
            else if (src.Equals("me_follow"))
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = IsoBus.MeFollow;
                IsoMonitorData.IsoSource = IsoSource.MeFollow;
            }
            else if (src.Equals("clock"))
            {
                IsoMonitorData.IsoMode = IsoMode.Clock;
            }
            else if (src.Equals("image"))
            {
                // An image path already in the model takes priority over the event's; the chosen
                // path is put into the broadcast so other monitors receive it.
                if (IsoMonitorData.ImagePath == null && !string.IsNullOrEmpty(e.ImgPath))
                {
                    IsoMonitorData.ImagePath = e.ImgPath;
                }
                args.SetValue("image_path", IsoMonitorData.ImagePath);
                IsoMonitorData.IsoMode = IsoMode.Image;
                IsoMonitorData.BusFollowing = IsoBus.None;
                if (IsoMonitorData.ImagePath != null && File.Exists(IsoMonitorData.ImagePath) && IsoImage != null)
                {
                    ImageSource source = new BitmapImage(new Uri(IsoMonitorData.ImagePath, UriKind.Absolute));
                    IsoImage.Source = source;
                }
                SaveData();
            }
            else if (src.Equals("scope_preview"))
            {
                // Scope source choices change only the scopes settings and IsoSource; the
                // ScopesVisual handlers then run ProcessSource for the new row or type.
                if (ScopesVisual != null)
                {
                    ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview;
                    ScopesVisual.ScopesRowNumber = (DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("PREVIEW").SwitcherInputNumber.Value);
                    IsoMonitorData.IsoSource = IsoSource.Preview;
                }
            }
            else if (src.Equals("scope_program"))
            {
                if (ScopesVisual != null)
                {
                    ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Program;
                    IsoMonitorData.IsoSource = IsoSource.Program;
                }
            }
            else if (src.Equals("scope_program_clean"))
            {
                if (ScopesVisual != null)
                {
                    ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Program_Clean;
                    IsoMonitorData.IsoSource = IsoSource.ProgramClean;
                }
            }
            else if (src.Equals("scope_me_preview"))
            {
                if (ScopesVisual != null)
                {
                    ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview;
                    ScopesVisual.ScopesRowNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_PREVIEW").SwitcherInputNumber.Value;
                    IsoMonitorData.IsoSource = IsoSource.MePreview;
                }
            }
            else if (src.Equals("scope_me_follow"))
            {
                if (ScopesVisual != null)
                {
                    ScopesVisual.ScopesType = Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview;
                    ScopesVisual.ScopesRowNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_FOLLOW").SwitcherInputNumber.Value;
                    IsoMonitorData.IsoSource = IsoSource.MeFollow;
                }
            }
            else if (src.Contains("scope_"))
            {
                // Any other "scope_" name refers to a column by name, for example "scope_cam1"
                // looks up "cam1"; the scope reads that column as an M/E or input row.
                Column col = ColumnList.GetColumnList().GetColumnByName(src.Replace("scope_", ""));
                if (col != null && ScopesVisual != null)
                {
                    ScopesVisual.ScopesRowNumber = col.SwitcherInputNumber.Value;
                    ScopesVisual.ScopesType = col.SwitcherType == SwitcherType.MixEffect ? Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview : Types.scopes_visual_type.Types.scopes_source_enum.Input;
                    IsoMonitorData.IsoSource = IsoSource.Input;
                    IsoMonitorData.SwitcherIoIndex = col.ColumnIndex;
                }
            }
            else if (src.Equals("full_timecode_enabled"))
            {
                ProcessSource();
            }
            else if (src.Equals("ptz_presets_enabled"))
            {
                ProcessSource();
            }
            else if (src.Equals("ptz_presets_disabled"))
            {
                ProcessSource();
            }
            else if (src.Equals("full_timecode_disabled"))
            {
                ProcessSource();
            }
            else if (src.Equals("full_thumbnail_enabled"))
            {
                ProcessSource();
            }
            else if (src.Equals("full_thumbnail_disabled"))
            {
                ProcessSource();
            }
            else if (src.StartsWith("#") && Enum.IsDefined(typeof(IsoBus), src.Replace("#", "")))
            {
                IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                IsoMonitorData.BusFollowing = (IsoBus)Enum.Parse(typeof(IsoBus), src.Replace("#", ""));
                IsoMonitorData.IsoSource = IsoSource.ColorGroup;
                IsoMonitorData.IsoSourceIndex = (int)Enum.Parse(typeof(IsoColorGroup), src.Replace("#", ""));
                ProcessColorSource();
            }
            else if (src.Equals("isomonitor_macro_buttons_enabled"))
            {
                ProcessSource();
            }
            else if (src.Equals("isomonitor_macro_buttons_disabled"))
            {
                ProcessSource();
            }
            else
            {
                // Any remaining name is taken as a column name; unknown names leave the model as
                // it was.
                Column col = ColumnList.GetColumnList().GetColumnByName(src);

                if (col != null)
                {
                    IsoMonitorData.IsoMode = IsoMode.PreviewMonitor;
                    IsoMonitorData.BusFollowing = IsoBus.None;
                    IsoMonitorData.IsoSource = IsoSource.Input;
                    IsoMonitorData.IsoSourceIndex = col.ColumnIndex;
                    IsoMonitorData.SwitcherIoIndex = col.ColumnIndex; // NO PREVIEW/PROGRAM OVERRIDE
                }
            }
            // Choosing anything other than an image forgets the stored image path.
            if (src != "image")
                IsoMonitorData.ImagePath = null;
            // Always process switcherIOIndexChanged here as it's called from filter and ddr prefs possibly
            if (IsoMonitorData.SwitcherIoIndex == index)
                ProcessSwitcherIoIndexChanged();
            // The refresh runs for every accepted selection, and everything except the macro
            // button toggles is announced to macros.
            HandlePreviewRefresh();
            if (src.FastNotEquals("isomonitor_macro_buttons_enabled") && src.FastNotEquals("isomonitor_macro_buttons_disabled"))
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("isomonitor_src_changed", args);
        }


        /// <summary>
        /// Loads the bitmap only when the path exists and the current template has an image
        /// element; otherwise only the mode and bus are set.
        /// </summary>
        private void DisplayImage()
        {
            IsoMonitorData.IsoMode = IsoMode.Image;
            IsoMonitorData.BusFollowing = IsoBus.None;
            if (IsoMonitorData.ImagePath != null && File.Exists(IsoMonitorData.ImagePath) && IsoImage != null)
            {
                ImageSource source = new BitmapImage(new Uri(IsoMonitorData.ImagePath, UriKind.Absolute));
                IsoImage.Source = source;
            }
            SaveData();
        }

        #endregion

        #region Dependency Callbacks

        /// <summary>
        /// Each preview flag is rebound to the new input or cleared when there is none: automation
        /// ORs hotspots and tally events, matte/crop ORs both parts, and procamp ORs its UI flag
        /// with auto color when InputAutoColorConfig is already set. IsColorPicking follows the
        /// procamp one way.
        /// </summary>
        private static void OnInputPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            IsoMonitorLayout monitor = o as IsoMonitorLayout;
            if (monitor != null)
            {
                if (monitor.Input != null)
                {
                    MultiBinding hotspots = new MultiBinding();
                    hotspots.Converter = new MultibindingOrConverter();
                    hotspots.Bindings.Add(new Binding("HotspotsEnabled") { Source = monitor.Input });
                    hotspots.Bindings.Add(new Binding("AreAnyTallyEventsEnabled") { Source = monitor.Input });
                    monitor.OpenGLPreview.SetBinding(OpenGLPreview.IsAutomationEnabledProperty, hotspots);
                }
                else
                    BindingOperations.ClearBinding(monitor.OpenGLPreview, OpenGLPreview.IsAutomationEnabledProperty);

                if (monitor.Input != null)
                {
                    MultiBinding aiDetect = new MultiBinding();
                    aiDetect.Converter = new MultibindingOrConverter();
                    aiDetect.Bindings.Add(new Binding("AiEnabled") { Source = monitor.Input });
                    monitor.OpenGLPreview.SetBinding(OpenGLPreview.IsAiEnabledProperty, aiDetect);
                }
                else
                    BindingOperations.ClearBinding(monitor.OpenGLPreview, OpenGLPreview.IsAiEnabledProperty);

                if (monitor.Input != null && monitor.Input.Matte != null)
                {
                    MultiBinding hasMatteOrCrop = new MultiBinding();
                    hasMatteOrCrop.Converter = new MultibindingOrConverter();
                    hasMatteOrCrop.Bindings.Add(new Binding("IsUiEnabled") { Source = monitor.Input.Matte });
                    if (monitor.Input.Crop != null)
                    {
                        hasMatteOrCrop.Bindings.Add(new Binding("IsUiEnabled") { Source = monitor.Input.Crop });
                    }
                    monitor.OpenGLPreview.SetBinding(OpenGLPreview.IsMatteOrCropEnabledProperty, hasMatteOrCrop);
                }
                else
                    BindingOperations.ClearBinding(monitor.OpenGLPreview, OpenGLPreview.IsMatteOrCropEnabledProperty);

                if (monitor.Input != null && monitor.Input.Procamp != null)
                {
                    MultiBinding procampSelected = new MultiBinding();
                    procampSelected.Converter = new MultibindingOrConverter();
                    procampSelected.Bindings.Add(new Binding("IsUiEnabled") { Source = monitor.Input.Procamp });
                    if (monitor.InputAutoColorConfig != null)
                    {
                        procampSelected.Bindings.Add(new Binding("IsEnabled") { Source = monitor.InputAutoColorConfig });
                    }
                    monitor.OpenGLPreview.SetBinding(OpenGLPreview.IsProcampEnabledProperty, procampSelected);
                    Binding colorPickingBinding = new Binding("IsColorPicking");
                    colorPickingBinding.Source = monitor.Input.Procamp;
                    colorPickingBinding.Mode = BindingMode.OneWay;
                    monitor.SetBinding(IsColorPickingProperty, colorPickingBinding);
                }
                else
                {
                    BindingOperations.ClearBinding(monitor, IsColorPickingProperty);
                    BindingOperations.ClearBinding(monitor.OpenGLPreview, OpenGLPreview.IsProcampEnabledProperty);
                }
            }
        }

        /// <summary>
        /// A null model is ignored and the previous bindings remain. The six bindings come first so
        /// the dependency properties match the model before ProcessSource reads them; binding
        /// SwitcherIoIndex already changes it from int.MinValue, so ProcessSource also runs once
        /// during that call.
        /// </summary>
        static void IsoMonitorDataChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            IsoMonitorLayout monitor = o as IsoMonitorLayout;
            if (monitor != null && e.NewValue != null && e.NewValue is IsoMonitorData)
            {
                var data = e.NewValue as IsoMonitorData;

                Binding isoMode = new Binding("IsoMode") { Source = data, Mode = BindingMode.TwoWay };
                monitor.SetBinding(IsoModeProperty, isoMode);

                Binding isoType = new Binding("IsoType") { Source = data, Mode = BindingMode.TwoWay };
                monitor.SetBinding(IsoTypeProperty, isoType);

                Binding isoSourceType = new Binding("IsoSource") { Source = data, Mode = BindingMode.TwoWay };
                monitor.SetBinding(IsoSourceProperty, isoSourceType);

                Binding isoSourceIndex = new Binding("IsoSourceIndex") { Source = data, Mode = BindingMode.TwoWay };
                monitor.SetBinding(IsoSourceIndexProperty, isoSourceIndex);

                Binding busFollow = new Binding("BusFollowing") { Source = data, Mode = BindingMode.TwoWay };
                monitor.SetBinding(BusFollowingProperty, busFollow);

                Binding sourcefollow = new Binding("SwitcherIoIndex") { Source = data, Mode = BindingMode.TwoWay };
                monitor.SetBinding(SwitcherIoIndexProperty, sourcefollow);

                // A saved image is restored only for non-scope monitors following no bus whose
                // image file still exists.
                if (monitor.IsoMonitorData.ScopeType == ScopeType.NotScope &&
                    monitor.IsoMonitorData.BusFollowing == IsoBus.None &&
                    !string.IsNullOrEmpty(monitor.IsoMonitorData.ImagePath) && File.Exists(monitor.IsoMonitorData.ImagePath))
                {
                    monitor.DisplayImage();
                }

                monitor.ProcessSource();
                monitor.OnRequestPreviewRefresh(null, EventArgs.Empty);
            }
        }

        static void OverlayCriteriaChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var iso = o as IsoMonitorLayout;
            if (iso != null)
            {
                iso.HandlePreviewRefresh();
            }
        }

        /// <summary>
        /// ProcessSource runs before the notifications so anything bound to Column or IsMeRow reads
        /// the updated state.
        /// </summary>
        static void SwitcherIoIndexChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var monitor = o as IsoMonitorLayout;
            if (monitor != null)
            {
                monitor.ProcessSwitcherIoIndexChanged();
                if (monitor.PropertyChanged != null)
                    monitor.PropertyChanged(monitor, new PropertyChangedEventArgs("Column"));
                if (monitor.PropertyChanged != null)
                    monitor.PropertyChanged(monitor, new PropertyChangedEventArgs("IsMeRow"));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forces the name and suffix bindings to re-read their sources once the control is loaded.
        /// </summary>
        private void InitLabels()
        {

            BindingExpression expressionPanelName = GetBindingExpression(PanelDisplayNameProperty);
            if (expressionPanelName != null)
                expressionPanelName.UpdateTarget();

            BindingExpression expressionSuffixName = GetBindingExpression(MonitorDisplaySuffixProperty);
            if (expressionSuffixName != null)
                expressionSuffixName.UpdateTarget();
        }

        private void SaveData()
        {
        }

        /// <summary>
        /// Scope settings can change on another thread, so the work is marshalled to the UI thread;
        /// only row and type changes on scope monitors reprocess.
        /// </summary>
        private void ProcessScopesVisualPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                if (sender is Framework.UI.Video.Switcher.DisplaySettings.ScopesVisual)
                {
                    //update source used by scope
                    if (IsoMonitorData.ScopeType != ScopeType.NotScope && e.PropertyName == "ScopesRowNumber")
                    {
                        ProcessSource();
                    }
                    if (IsoMonitorData.ScopeType != ScopeType.NotScope && e.PropertyName == "ScopesType")
                    {
                        ProcessSource();
                    }
                }
            });
        }

        /// <summary>
        /// Both scope windows are subscribed, so changes from the one not currently shown are
        /// ignored.
        /// </summary>
        private void ProcessCurrentScopesWindowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                var window = sender as Framework.UI.Video.Switcher.DisplaySettings.ScopesWindow;
                if (window == null || window != CurrentScopesWindow)
                    return;
                if (e.PropertyName == "Brightness")
                {
                    UpdateScopesUi();
                }
                else if (e.PropertyName == "Color")
                {
                    UpdateScopesUi();
                }
                else if (e.PropertyName == "ShowSourceVideoColors")
                {
                    UpdateScopesUi();
                }
            });
        }

        /// <summary>
        /// Right clicks open only the menu supplied through IdleContextMenu; without one nothing
        /// happens.
        /// </summary>
        private void OnRightClicked(object sender, MouseButtonEventArgs e)
        {
            if (m_IdleContextMenu != null)
            {
                OpenContextMenu(m_IdleContextMenu);
            }
        }

        /// <summary>
        /// Waveform or vectorscope window of the scopes settings, chosen by the model's scope type;
        /// null for non-scope monitors or without scopes settings.
        /// </summary>
        Framework.UI.Video.Switcher.DisplaySettings.ScopesWindow CurrentScopesWindow
        {
            get
            {
                if (ScopesVisual == null)
                    return null;

                if (this.IsoMonitorData.ScopeType == ScopeType.Waveform)
                    return ScopesVisual.Waveform;
                else if (this.IsoMonitorData.ScopeType == ScopeType.Vectorscope)
                    return ScopesVisual.Vectorscope;
                return null;
            }
        }

        /// <summary>
        /// Copies the current scope window's brightness into the slider when both exist.
        /// </summary>
        private void UpdateScopesUi()
        {
            if (ScopesVisual == null)
                return;

            if (CurrentScopesWindow == null)
                return;

            if (ScopeBrightnessSlider != null)
                ScopeBrightnessSlider.Value = CurrentScopesWindow.Brightness;
        }

        /// <summary>
        /// The order of checks decides the key: an assigned output wins for scope monitors, so
        /// OutputNum 0 gives "output1"; an M/E row equal to the PREVIEW column's input reports
        /// "preview" before ME_PREVIEW and ME_FOLLOW are tried. Unresolved M/E or input rows fall
        /// back to "preview", and anything else is "none".
        /// </summary>
        private string CurrentScopesSource
        {
            get
            {
                if (ScopesVisual == null)
                    return "none";
                if (IsoMonitorData.ScopeType != ScopeType.NotScope && ScopesVisual.OutputNum >= 0)
                    return "output" + (ScopesVisual.OutputNum + 1).ToString();
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Program_Clean)
                    return "program_clean";
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Program)
                    return "program";
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Preview)
                    return "preview";
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview && ScopesVisual.ScopesRowNumber == (DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("PREVIEW").SwitcherInputNumber.Value))
                    return "preview";
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview && ScopesVisual.ScopesRowNumber == (DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_PREVIEW").SwitcherInputNumber.Value))
                    return "me_preview";
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview && ScopesVisual.ScopesRowNumber == (DesignerProperties.GetIsInDesignMode(this) ? 0 : ColumnList.GetColumnList().GetColumnByName("ME_FOLLOW").SwitcherInputNumber.Value))
                    return "me_follow";
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Me_Preview)
                {
                    int id = ScopesVisual.ScopesRowNumber;
                    Column col = ColumnList.GetColumnList().GetColumnBySwitcherInputNumber(id, SwitcherType.MixEffect);
                    if (col != null)
                        return col.Id;
                    return "preview";
                }
                else if (ScopesVisual.ScopesType == Types.scopes_visual_type.Types.scopes_source_enum.Input)
                {
                    int id = ScopesVisual.ScopesRowNumber;
                    Column col = ColumnList.GetColumnList().GetColumnBySwitcherInputNumber(id, SwitcherType.Main);
                    if (col != null)
                        return col.Id;
                    return "preview";
                }
                return "none";
            }
        }

        /// <summary>
        /// Read on each access: any setting value other than "false", in any case, enables
        /// snapshots.
        /// </summary>
        public bool SupportsMultiviewSnapshots => !Access.Setting("/features/multiview_snapshots").Equals("false", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// -1 detaches the scope from every output, which makes CurrentScopesSource fall back to
        /// the scopes type.
        /// </summary>
        private void SetScopeSourceForOutput(int index)
        {
            if (ScopesVisual == null)
                return;
            ScopesVisual.OutputNum = index;
        }
        #endregion

    }
}
