// The model of one keyer (background, DSK or fade to black) of a switcher pane, with its transition presets.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;

namespace Components.UI.Switcher.Models
{
    /// <summary>The keyer side of a pane that the views drive: its transition, t-bar, positioning and preview mode.</summary>
    public interface IDsk : IShortcutProvider, ITBarSupport
    {
        int LayerIndex { get; }

        ITransition Transition { get; }

        IPositioning Positioning { get; }

        bool PreviewMode { get; set; }

        XElement SaveState(bool withExtra);
    }

    /// <summary>
    /// One keyer of a pane. It holds the keyer's source, its nine transition presets (the bin the
    /// DSK control shows) and the selected one, and it owns the transition, t-bar and positioning
    /// models that the view model listens to. Its commands go through the shortcuts service under
    /// ShortcutPrefix ("background", "dsk1" ...).
    /// </summary>
    public class DskModel : FrameworkElement, IDsk, IPreviewModeSupport, INotifyPropertyChanged
    {
        /// <summary>How a keyer takes part in an upstream (with-background) take.</summary>
        public enum UpstreamActivation
        {
            None,
            Incoming,
            Outgoing,
        }

        /// <summary>The number of transition presets in a keyer's bin.</summary>
        public const int PresetCount = 9;

        public static readonly DependencyProperty PresetIndexProperty = DependencyProperty.Register("PresetIndex", typeof(int), typeof(DskModel),
            new PropertyMetadata(-1, (d, e) => ((DskModel)d).OnPresetIndexChanged((int)e.NewValue)));

        public static readonly DependencyProperty SourceIndexProperty = DependencyProperty.Register("SourceIndex", typeof(int), typeof(DskModel),
            new PropertyMetadata(-1, (d, e) => ((DskModel)d).OnSourceIndexChanged()));

        public static readonly DependencyProperty PositionIndicatorProperty = DependencyProperty.Register("PositionIndicator", typeof(bool), typeof(DskModel));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(DskModel), new PropertyMetadata(true));

        public static readonly DependencyProperty IsDelegatedProperty = DependencyProperty.Register("IsDelegated", typeof(bool), typeof(DskModel),
            new PropertyMetadata(false, (d, e) => ((DskModel)d).RaisePropertyChanged("IsDelegated")));

        public static readonly DependencyProperty CheckerboardProperty = DependencyProperty.Register("Checkerboard", typeof(bool), typeof(DskModel));

        public static readonly DependencyProperty ColorGroupIndexProperty = DependencyProperty.Register("ColorGroupIndex", typeof(int?), typeof(DskModel));

        private readonly DskTransition _transition;
        private readonly DskTBar _tbar;
        internal readonly DskPositioning _positioning;
        private int _suspendCount;
        private bool _previewMode;
        private UpstreamActivation _upstreamActivated;
        private IShortcutsService _shortcutsService;

        /// <summary>A transition change that arrived during a take; it is applied when the take ends (see DskTBar).</summary>
        internal bool _isTransitionOnHold;

        public DskModel(eTransitionTypes transitionType, int layerIndex, bool isVirtual, bool isMainSecondary, int bufferNumber)
        {
            TransitionType = transitionType;
            LayerIndex = layerIndex;
            IsME = isVirtual;
            IsMainSecondary = isMainSecondary;
            BufferNumber = bufferNumber;
            LayerPrefix = IsBackground ? "background" : transitionType == eTransitionTypes.FadeToBlack ? "ftb" : "dsk" + layerIndex;
            ShortcutPrefix = LayerPrefix;
            _transition = new DskTransition(this);
            _tbar = new DskTBar(this);
            _positioning = new DskPositioning(this);
            CompPresets = Enumerable.Range(0, PresetCount).Select(i => new TransitionPreset(this, i + 2)).ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Asks the view to turn a speed (as time code) into the keyer's "speed" command.</summary>
        public event EventHandler<EventArgs<string>> SetSpeedRequested;

        /// <summary>Asks the pane to (un)delegate this keyer.</summary>
        public event EventHandler<DelegatedEventArgs> DelegateRequested;

        public event EventHandler PositioningStarted
        {
            add { _positioning.PositioningStarted += value; }
            remove { _positioning.PositioningStarted -= value; }
        }

        public event EventHandler PositioningEnded
        {
            add { _positioning.PositioningEnded += value; }
            remove { _positioning.PositioningEnded -= value; }
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Identity

        public eTransitionTypes TransitionType { get; private set; }

        /// <summary>1 for the background and the first keyer, n for keyer n.</summary>
        public int LayerIndex { get; private set; }

        public string LayerPrefix { get; private set; }

        public bool IsBackground => TransitionType == eTransitionTypes.BKGD;

        /// <summary>The keyer belongs to an M/E (a virtual input), not to main.</summary>
        public bool IsME { get; private set; }

        public bool IsMainSecondary { get; private set; }

        public int BufferNumber { get; private set; }

        /// <summary>A picture-in-picture keyer (a secondary main keyer with its own buffer).</summary>
        public bool IsPip => IsMainSecondary && BufferNumber > 0;

        public SwitcherViewModel SwitcherPane { get; set; }

        public SwitcherColumn DefaultSource { get; set; } = SwitcherColumn.Stills;

        #endregion

        #region IShortcutProvider

        public IShortcutsService ShortcutsService
        {
            get { return _shortcutsService; }
            set
            {
                _shortcutsService = value;
                RaisePropertyChanged("ShortcutsService");
            }
        }

        public IShortcutProvider ParentShortcutsProvider
        {
            get { return SwitcherPane; }
            set { SwitcherPane = value as SwitcherViewModel; }
        }

        public string ShortcutPrefix { get; set; }

        public IShortcutProvider[] ShortcutProviderChildren => new IShortcutProvider[] { };

        /// <summary>The keyer's commands and those of its positioning.</summary>
        public ICommand[] Commands
        {
            get
            {
                return _positioning.GetCommands().Union(new Command[]
                {
                    new Command(this, "speed", state => Transition.Speed = Convert.ToDouble(state.Value, CultureInfo.InvariantCulture), true),
                    new Command(this, "select_fade", state => PresetIndex = -1, true),
                    new Command(this, "select_index", state => PresetIndex = Convert.ToInt32(state.Value, CultureInfo.InvariantCulture), true),
                    new Command(this, "select", state => SelectSource(Convert.ToInt32(state.Value, CultureInfo.InvariantCulture)), true),
                    new Command(this, "select_named_input", state => SelectNamedSource(state.Value as string), true),
                    new Command(this, "select_color_group", state => ColorGroupIndex = Convert.ToInt32(state.Value, CultureInfo.InvariantCulture) < 0 ? (int?)null : Convert.ToInt32(state.Value, CultureInfo.InvariantCulture), true),
                    new Command(this, "clear_color_group", state => ColorGroupIndex = null, true),
                    new Command(this, "toggle_reverse", state => Transition.Reverse = state.Value is bool reverse ? reverse : !Transition.Reverse, true),
                    new Command(this, "toggle_autoreverse", state => Transition.PingPong = state.Value is bool pingPong ? pingPong : !Transition.PingPong, true),
                    new Command(this, "set_transition", SetTransitionHandler, true),
                    new Command(this, "take", state => TBar.Take(), true),
                }).ToArray();
            }
        }

        public void ShortcutsRegisterBegin() { }

        public void ShortcutsRegisterEnd() { }

        private void SelectSource(int sourceIndex)
        {
            ColorGroupIndex = null;
            SourceIndex = sourceIndex;
            Transition.SourceIndex = sourceIndex;
        }

        private void SelectNamedSource(string columnId)
        {
            if (string.IsNullOrEmpty(columnId))
                return;
            int index = Array.IndexOf(SourceComboboxMapping, columnId.ToLower(CultureInfo.InvariantCulture));
            if (index >= 0)
                SelectSource(index);
        }

        /// <summary>Puts an effect file in a preset: the value carries "index" and "path".</summary>
        private void SetTransitionHandler(ICommandState state)
        {
            if (!(state.Value is Components.UI.Shortcuts.ShortcutEventArgs args))
                return;
            int index = Convert.ToInt32(args.GetValue("index"), CultureInfo.InvariantCulture);
            if (index < 0 || index >= CompPresets.Length)
                return;
            CompPresets[index].Filename = args.GetValue("path") as string;
            if (index == PresetIndex)
                UpdateTransition(index, true);
        }

        #endregion

        #region State

        internal DskTransition Transition => _transition;

        internal DskTBar TBar => _tbar;

        public PositioningHandler Positioning => _positioning;

        ITransition IDsk.Transition => _transition;

        ITBar ITBarSupport.TBar => _tbar;

        IPositioning IDsk.Positioning => _positioning;

        public bool PreviewMode
        {
            get { return _previewMode; }
            set
            {
                if (_previewMode == value)
                    return;
                _previewMode = value;
                RaisePropertyChanged("PreviewMode");
            }
        }

        public bool PositionIndicator
        {
            get { return (bool)GetValue(PositionIndicatorProperty); }
            set { SetValue(PositionIndicatorProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public bool IsDelegated
        {
            get { return (bool)GetValue(IsDelegatedProperty); }
            set { SetValue(IsDelegatedProperty, value); }
        }

        public bool Checkerboard
        {
            get { return (bool)GetValue(CheckerboardProperty); }
            set { SetValue(CheckerboardProperty, value); }
        }

        /// <summary>The colour group the keyer's source follows; null when it has its own source.</summary>
        public int? ColorGroupIndex
        {
            get { return (int?)GetValue(ColorGroupIndexProperty); }
            set { SetValue(ColorGroupIndexProperty, value); }
        }

        public bool IsLoading { get; set; }

        /// <summary>Set while the keyer is being taken off air by the current take.</summary>
        public bool Outgoing { get; set; }

        public UpstreamActivation UpstreamActivated
        {
            get { return _upstreamActivated; }
            set
            {
                if (_upstreamActivated == value)
                    return;
                _upstreamActivated = value;
                RaisePropertyChanged("UpstreamActivated");
            }
        }

        /// <summary>The keyer may follow the background transition (transition with background).</summary>
        public bool UpstreamEnabled { get; set; }

        private bool _isTallyOn;
        private bool _isHalfDelegated;
        private bool _showTransitionWithBackground;
        private Components.UI.Controls.HierarchicalCombo _dskSourceCombobox;

        /// <summary>
        /// The keyer is on air (or on its way there or off): its tally light. The engine's on/off
        /// state sets it; a keyer reported off keeps it until its T-bar is back at 0.
        /// </summary>
        public bool IsTallyOn
        {
            get { return _isTallyOn; }
            set
            {
                if (_isTallyOn == value)
                    return;
                _isTallyOn = value;
                RaisePropertyChanged("IsTallyOn");
            }
        }

        /// <summary>
        /// The background keyer is delegated only because no other keyer is (the fallback of the
        /// delegation buttons); a click on it makes it fully delegated.
        /// </summary>
        public bool IsHalfDelegated
        {
            get { return _isHalfDelegated; }
            set
            {
                if (_isHalfDelegated == value)
                    return;
                _isHalfDelegated = value;
                RaisePropertyChanged("IsHalfDelegated");
            }
        }

        /// <summary>The keyer's transition is shown with the background's (the pane is in DSK mode).</summary>
        public bool ShowTransitionWithBackground
        {
            get { return _showTransitionWithBackground; }
            set
            {
                if (_showTransitionWithBackground == value)
                    return;
                _showTransitionWithBackground = value;
                RaisePropertyChanged("ShowTransitionWithBackground");
            }
        }

        /// <summary>The source picker of the keyer control that shows this keyer (one control may serve the keyers of several panes).</summary>
        public Components.UI.Controls.HierarchicalCombo DSKSourceCombobox
        {
            get { return _dskSourceCombobox; }
            set
            {
                if (ReferenceEquals(_dskSourceCombobox, value))
                    return;
                _dskSourceCombobox = value;
                RaisePropertyChanged("DSKSourceCombobox");
            }
        }

        /// <summary>Free-form settings of the views that show the keyer (a rocker's selections), saved with it.</summary>
        public XElement Extra { get; private set; }

        public void AddExtra(string name, object value)
        {
            if (Extra == null)
                Extra = new XElement("extra");
            Extra.SetAttributeValue(name, value);
        }

        /// <summary>True while changes are suspended, so views do not echo them back as commands.</summary>
        public bool IsChangesLocked => _suspendCount > 0;

        public void SuspendChanges()
        {
            _suspendCount++;
        }

        public void ResumeChanges()
        {
            if (_suspendCount > 0)
                _suspendCount--;
        }

        #endregion

        #region Source

        /// <summary>Column ids (lower case) in the order of the keyer's source index.</summary>
        public static string[] SourceComboboxMapping
        {
            get { return ColumnList.GetColumnList().Select(column => column.Id.ToLower(CultureInfo.InvariantCulture)).ToArray(); }
        }

        public int SourceIndex
        {
            get { return (int)GetValue(SourceIndexProperty); }
            set { SetValue(SourceIndexProperty, value); }
        }

        public Column SourceColumn
        {
            get
            {
                string[] mapping = SourceComboboxMapping;
                int index = SourceIndex;
                string id = index >= 0 && index < mapping.Length ? mapping[index] : "black";
                return ColumnList.GetColumnList().GetColumnById(id) ?? ColumnList.GetColumnList().GetColumnByName(id);
            }
        }

        public ColumnType SourceColumnType => SourceColumn?.Type ?? ColumnType.Empty;

        private void OnSourceIndexChanged()
        {
            RaisePropertyChanged("SourceIndex");
            RaisePropertyChanged("SourceColumn");
        }

        #endregion

        #region Presets

        public TransitionPreset[] CompPresets { get; private set; }

        public int PresetIndex
        {
            get { return (int)GetValue(PresetIndexProperty); }
            set { SetValue(PresetIndexProperty, value); }
        }

        public string EffectName => _transition.EffectName;

        /// <summary>
        /// The keyer's effect as the engine's simulated input holds it: the transition's effect
        /// file (hides FrameworkElement.Effect, the WPF pixel shader, which a model has none of).
        /// </summary>
        public new string Effect => _transition?.EffectPath;

        private void OnPresetIndexChanged(int presetIndex)
        {
            RaisePropertyChanged("PresetIndex");
            if (IsLoading)
                return;
            // While a take runs the new transition waits until the take ends.
            if (_tbar.IsTaking)
            {
                _isTransitionOnHold = true;
                return;
            }
            UpdateTransition(presetIndex, true);
        }

        /// <summary>
        /// Puts the preset's effect, speed and direction on the transition; -1 (or an empty
        /// preset) is a fade. With notify the change goes out as the keyer's transition.
        /// </summary>
        public void UpdateTransition(int presetIndex, bool notify)
        {
            TransitionPreset preset = presetIndex >= 0 && presetIndex < CompPresets.Length ? CompPresets[presetIndex] : null;
            bool wasLoading = _transition.IsLoading;
            _transition.IsLoading = !notify;
            try
            {
                _transition.EffectPath = preset?.Filename ?? string.Empty;
                if (preset?.Speed != null)
                    _transition.Speed = preset.Speed.Value;
                if (preset?.Reverse != null)
                    _transition.Reverse = preset.Reverse.Value;
                if (preset?.PingPong != null)
                    _transition.PingPong = preset.PingPong.Value;
                _transition.Duration = preset == null || string.IsNullOrEmpty(preset.Filename) ? 1.0 : GetDuration(preset.Filename);
            }
            finally
            {
                _transition.IsLoading = wasLoading;
            }
            if (notify)
                _transition.PropagateChange();
        }

        /// <summary>
        /// The length in seconds of an effect file: the "duration" of its XML description when
        /// it has one, one second otherwise.
        /// </summary>
        public static double GetDuration(string filename)
        {
            try
            {
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename) && Path.GetExtension(filename).Equals(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    XAttribute duration = XElement.Load(filename).Attribute("duration");
                    if (duration != null && double.TryParse(duration.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) && seconds > 0)
                        return seconds;
                }
            }
            catch (Exception)
            {
            }
            return 1.0;
        }

        /// <summary>Asks for the keyer's speed: the given seconds or, without, the selected preset's time.</summary>
        public void SetSpeed(double? seconds = null)
        {
            double value;
            if (seconds.HasValue)
                value = seconds.Value;
            else
            {
                TransitionPreset preset = PresetIndex >= 0 && PresetIndex < CompPresets.Length ? CompPresets[PresetIndex] : null;
                value = (preset?.Speed ?? _transition.Speed) * _transition.Duration;
            }
            SetSpeedRequested?.Invoke(this, new EventArgs<string>(TimeCodeUtilities.ConvertSecondsToString(value, SwitcherProperties.Framerate)));
        }

        #endregion

        /// <summary>Asks the pane to change this keyer's delegation.</summary>
        public void Delegate(DelegateAction action)
        {
            DelegateRequested?.Invoke(this, new DelegatedEventArgs(action));
        }

        /// <summary>Back to the defaults: no preset, the default source, full frame; with keepSource the source stays.</summary>
        public void Reset(bool keepSource)
        {
            SuspendChanges();
            try
            {
                PresetIndex = -1;
                if (!keepSource)
                {
                    SourceIndex = ColumnList.GetColumnList().GetColumnNumber(DefaultSource);
                    ColorGroupIndex = null;
                }
                Checkerboard = false;
                Extra = null;
                _positioning.ResetPositionAndCropData();
            }
            finally
            {
                ResumeChanges();
            }
        }

        /// <summary>
        /// The keyer as saved with a preset: source, preset, the presets bin, the positioning
        /// and, with withExtra, the views' settings.
        /// </summary>
        public XElement SaveState(bool withExtra)
        {
            var state = new XElement("dsk",
                new XAttribute("prefix", ShortcutPrefix ?? string.Empty),
                new XAttribute("source_index", SourceIndex),
                new XAttribute("preset_index", PresetIndex),
                new XAttribute("checkerboard", Checkerboard),
                new XAttribute("upstream", UpstreamEnabled),
                new XAttribute("speed", Transition.Speed.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("reverse", Transition.Reverse),
                new XAttribute("pingpong", Transition.PingPong));
            if (ColorGroupIndex.HasValue)
                state.SetAttributeValue("color_group_index", ColorGroupIndex.Value);
            state.Add(new XElement("presets", CompPresets.Select(preset => preset.SaveState())));
            state.Add(SavePositioning());
            if (withExtra && Extra != null)
                state.Add(new XElement(Extra));
            return state;
        }

        private XElement SavePositioning()
        {
            PositioningHandler p = _positioning;
            return new XElement("positioning",
                new XAttribute("isPositioningEnabled", p.IsPositioningEnabled),
                new XAttribute("x", p.Position.X.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("y", p.Position.Y.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("scale", p.Scale.GetSerialization()),
                new XAttribute("rotation", p.Rotation.GetSerialization()),
                new XAttribute("crop", p.Crop.GetSerialization()),
                new XAttribute("isCropEnabled", p.IsCropEnabled),
                new XAttribute("isBorderEnabled", p.IsBorderEnabled),
                new XAttribute("borderIndex", p.BorderIndex),
                new XAttribute("isApplyToCompsEnabled", p.IsApplyToCompsEnabled),
                new XAttribute("keepAspectRatio", p.KeepAspectRatio),
                new XAttribute("isTrackingEnabled", p.IsTrackingEnabled),
                new XAttribute("trackingSource", p.TrackingSource),
                new XAttribute("isLockedToVirtualSet", p.IsLockedToVirtualSet),
                new XAttribute("parallex", p.Parallex.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("zIndex", p.ZIndex));
        }

        private void LoadPositioning(XElement positioning)
        {
            if (positioning == null)
                return;
            PositioningHandler p = _positioning;
            p.IsPositioningEnabled = (bool?)positioning.Attribute("isPositioningEnabled") ?? p.IsPositioningEnabled;
            if (positioning.Attribute("x") != null && positioning.Attribute("y") != null)
                p.Position = new System.Drawing.PointF((float)(double)positioning.Attribute("x"), (float)(double)positioning.Attribute("y"));
            if (Interfaces.Entities.Scale.TryParse((string)positioning.Attribute("scale"), out var scale)) p.Scale = scale;
            if (Interfaces.Entities.Rotation.TryParse((string)positioning.Attribute("rotation"), out var rotation)) p.Rotation = rotation;
            if (Interfaces.Entities.Crop.TryParse((string)positioning.Attribute("crop"), out var crop)) p.Crop = crop;
            p.IsCropEnabled = (bool?)positioning.Attribute("isCropEnabled") ?? p.IsCropEnabled;
            p.IsBorderEnabled = (bool?)positioning.Attribute("isBorderEnabled") ?? p.IsBorderEnabled;
            p.BorderIndex = (int?)positioning.Attribute("borderIndex") ?? p.BorderIndex;
            p.IsApplyToCompsEnabled = (bool?)positioning.Attribute("isApplyToCompsEnabled") ?? p.IsApplyToCompsEnabled;
            p.KeepAspectRatio = (bool?)positioning.Attribute("keepAspectRatio") ?? p.KeepAspectRatio;
            p.IsTrackingEnabled = (bool?)positioning.Attribute("isTrackingEnabled") ?? p.IsTrackingEnabled;
            p.TrackingSource = (int?)positioning.Attribute("trackingSource") ?? p.TrackingSource;
            p.IsLockedToVirtualSet = (bool?)positioning.Attribute("isLockedToVirtualSet") ?? p.IsLockedToVirtualSet;
            p.Parallex = (double?)positioning.Attribute("parallex") ?? p.Parallex;
            p.ZIndex = (int?)positioning.Attribute("zIndex") ?? p.ZIndex;
        }

        /// <summary>
        /// Restores a keyer saved by SaveState. The flags keep parts as they are: the running
        /// take (keepTake), the source, the preset and the transition; with positionOnly only the
        /// positioning is read; a composition (applyingComposition) moves the positioning only
        /// when the keyer takes part in compositions.
        /// </summary>
        public void LoadState(XElement state, bool keepTake, bool applyingComposition, bool keepSource, bool keepPreset, bool keepTransition, bool positionOnly, bool keepColorGroup)
        {
            if (state == null)
                return;
            SuspendChanges();
            IsLoading = true;
            try
            {
                if (!positionOnly)
                {
                    if (!keepSource && state.Attribute("source_index") != null)
                        SourceIndex = (int)state.Attribute("source_index");
                    if (!keepColorGroup)
                        ColorGroupIndex = (int?)state.Attribute("color_group_index");
                    Checkerboard = (bool?)state.Attribute("checkerboard") ?? Checkerboard;
                    UpstreamEnabled = (bool?)state.Attribute("upstream") ?? UpstreamEnabled;
                    XElement presets = state.Element("presets");
                    if (presets != null)
                    {
                        foreach (XElement preset in presets.Elements("preset"))
                        {
                            int index = ((int?)preset.Attribute("index") ?? 0) - 2;
                            if (index < 0 || index >= CompPresets.Length)
                                continue;
                            CompPresets[index].Alias = (string)preset.Attribute("alias");
                            CompPresets[index].Filename = (string)preset.Attribute("filename");
                            CompPresets[index].Speed = (double?)preset.Attribute("speed");
                            CompPresets[index].Reverse = (bool?)preset.Attribute("reverse");
                            CompPresets[index].PingPong = (bool?)preset.Attribute("pingpong");
                        }
                    }
                    if (!keepPreset && state.Attribute("preset_index") != null)
                        PresetIndex = (int)state.Attribute("preset_index");
                    if (!keepTransition)
                    {
                        UpdateTransition(PresetIndex, false);
                        if (state.Attribute("speed") != null) Transition.Speed = (double)state.Attribute("speed");
                        if (state.Attribute("reverse") != null) Transition.Reverse = (bool)state.Attribute("reverse");
                        if (state.Attribute("pingpong") != null) Transition.PingPong = (bool)state.Attribute("pingpong");
                    }
                    if (state.Element("extra") != null)
                        Extra = new XElement(state.Element("extra"));
                }
                XElement positioning = state.Element("positioning");
                if (!applyingComposition || positioning == null || ((bool?)positioning.Attribute("isApplyToCompsEnabled") ?? true))
                    LoadPositioning(positioning);
            }
            finally
            {
                IsLoading = false;
                ResumeChanges();
            }
            if (!keepTake && !keepTransition)
                Transition.PropagateChange();
        }

        /// <summary>
        /// One of the nine transitions of a keyer's bin: an effect file with its name and, when
        /// set, its own speed and direction.
        /// </summary>
        public class TransitionPreset : IBinDataItem, INotifyPropertyChanged
        {
            private string _alias;
            private string _filename;
            private double? _speed;
            private bool? _reverse;
            private bool? _pingPong;
            private ImageSource _iconImageSource;

            internal TransitionPreset(DskModel model, int index)
            {
                Model = model;
                Index = index;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public DskModel Model { get; private set; }

            /// <summary>The bin position; the first preset is 2 (0 and 1 are the combo's fade and browse entries).</summary>
            public int Index { get; private set; }

            public string Alias { get { return _alias; } set { Set(ref _alias, value, "Alias"); } }

            public string Filename
            {
                get { return _filename; }
                set
                {
                    if (Set(ref _filename, value, "Filename") && string.IsNullOrEmpty(_alias) && !string.IsNullOrEmpty(value))
                        Alias = Path.GetFileNameWithoutExtension(value);
                }
            }

            public double? Speed { get { return _speed; } set { Set(ref _speed, value, "Speed"); } }

            public bool? Reverse { get { return _reverse; } set { Set(ref _reverse, value, "Reverse"); } }

            public bool? PingPong { get { return _pingPong; } set { Set(ref _pingPong, value, "PingPong"); } }

            /// <summary>The effect's icon: the picture beside the effect file (same name, .png), when there is one.</summary>
            public ImageSource IconImageSource
            {
                get
                {
                    if (_iconImageSource == null && !string.IsNullOrEmpty(_filename))
                    {
                        string icon = Path.ChangeExtension(_filename, ".png");
                        if (File.Exists(icon))
                            _iconImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(icon));
                    }
                    return _iconImageSource;
                }
            }

            public bool IsTranscoding { get; private set; }

            /// <summary>
            /// Prepares the effect for playout: the keyer takes the preset now (its transition is
            /// loaded by the engine when it is sent).
            /// </summary>
            public void StartTranscode()
            {
                IsTranscoding = true;
                OnPropertyChanged("IsTranscoding");
                Model.UpdateTransition(Index - 2, true);
                IsTranscoding = false;
                OnPropertyChanged("IsTranscoding");
            }

            public void Clear()
            {
                Alias = null;
                Filename = null;
                Speed = null;
                Reverse = null;
                PingPong = null;
                _iconImageSource = null;
                OnPropertyChanged("IconImageSource");
            }

            internal XElement SaveState()
            {
                var state = new XElement("preset", new XAttribute("index", Index));
                if (_alias != null) state.SetAttributeValue("alias", _alias);
                if (_filename != null) state.SetAttributeValue("filename", _filename);
                if (_speed.HasValue) state.SetAttributeValue("speed", _speed.Value);
                if (_reverse.HasValue) state.SetAttributeValue("reverse", _reverse.Value);
                if (_pingPong.HasValue) state.SetAttributeValue("pingpong", _pingPong.Value);
                return state;
            }

            private bool Set<T>(ref T field, T value, string propertyName)
            {
                if (EqualityComparer<T>.Default.Equals(field, value))
                    return false;
                field = value;
                if (propertyName == "Filename")
                    _iconImageSource = null;
                OnPropertyChanged(propertyName);
                return true;
            }

            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
