/*
 * Holds the settings of one physical video input as change-notifying properties and keeps two side
 * systems in step with them: tally-macro entries and hotspots. Each tally trigger has one entry.
 * Local edits to an entry are sent out as shortcut macros. Incoming shortcut values are written
 * back with IgnoreSendToMacro raised, so they are not sent out again. The constructor subscribes
 * to prefix changes and registers the input with the LUT source service. Init creates the tally
 * dictionary, and the prefix-change handler iterates it, so Init must run before the prefix
 * changes. The hotspot flags from this input and from the global setting are copied into every
 * HotSpot, and each hotspot's EnabledChanged event feeds the IsAtLeastOneHotspotEnabled summary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using InputService = Components.UI.Services.Interfaces.Services.InputService;
using FrameWork.Data.Switcher;
using static FrameWork.Data.Switcher.input_settings.Types;
using Framework.UI.Localization;
using static FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types;
using InputTallyMacros = Framework.UI.Video.InputTallyMacros;
using InputTallyMacrosTriggers = Framework.UI.Video.InputTallyMacros.InputTallyMacrosTriggers;
using InputAutomationTallyEventArgs = Framework.UI.Video.InputTallyMacros.InputAutomationTallyEventArgs;
using System.Diagnostics;
using System.Windows.Threading;
using Components.UI.Shortcuts;
using ShortcutEventArgs = Components.UI.Shortcuts.ShortcutEventArgs;

namespace Framework.UI.Video
{
    public class PhysicalInput : ViewModel, IInput, InputService.ILutSource
    {
        /// <summary>
        /// Raised from OnIsAtLeastOneHotspotEnabledChanged, which runs when the dependency property
        /// actually changes value.
        /// </summary>
        public event EventHandler IsAtLeastOneHotspotEnabledChanged;
        /// <summary>
        /// -1 is the initial value before a source index has been bound.
        /// </summary>
        private int _VideoFromSource = -1;
        /// <summary>
        /// -1 means no physical input index is known; SupportsAutoColor skips its lookup while the
        /// index is -1.
        /// </summary>
        private int _PhyInpIndex = -1;
        /// <summary>
        /// Serialises the raise, set and lower sequence on IgnoreSendToMacro in OnInEnable,
        /// OnSelectedOnEvent and OnSelectedOffEvent.
        /// </summary>
        private readonly object objLock = new();

        public PhysicalInput(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            // The shortcut registry is assigned first because the prefix handler and the deferred
            // action both use m_ShortCuts.
            m_ShortCuts = Shortcuts.GetShortcuts();
            ShortcutsPrefixChanged += PhysicalInput_ShortcutsPrefixChanged;
            // Sends the global is-enabled value under the prefix plus "_state_change_is_enabled".
            // InputTallyMacroChanged schedules this send through Defer rather than sending it
            // directly.
            deferGlobalIsEnabled = new DeferAction<object>((object ObjValue) =>
            {
                m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_is_enabled
                    , ObjValue);
            }, DispatcherPriority.Normal, false);
            // The input is registered as a LUT source only when the service resolves; with no
            // service, nothing is registered.
            var resolvedLutSourceService = ServiceResolver.ResolveService<ILutSourceService>();
            resolvedLutSourceService?.RegisterLutSource(this);
        }

        #region Init

        public override void Init()
        {
            // Creates one entry per trigger, eight in all. RetrieveInputTallyMacros indexes this
            // dictionary directly, so every trigger it tests must have a key here. The dictionary
            // is created before base.Init runs.
            InputTallyMacrosS = new()
            {
                { InputTallyMacrosTriggers.PGM_Row, new InputTallyMacros(InputTallyMacrosTriggers.PGM_Row) }
                , { InputTallyMacrosTriggers.Program_Tally, new InputTallyMacros(InputTallyMacrosTriggers.Program_Tally) }
                , { InputTallyMacrosTriggers.PREV_Row, new InputTallyMacros(InputTallyMacrosTriggers.PREV_Row) }
                , { InputTallyMacrosTriggers.Preview_Tally, new InputTallyMacros(InputTallyMacrosTriggers.Preview_Tally) }
                , { InputTallyMacrosTriggers.ME_Row_A, new InputTallyMacros(InputTallyMacrosTriggers.ME_Row_A) }
                , { InputTallyMacrosTriggers.ME_Any_Row, new InputTallyMacros(InputTallyMacrosTriggers.ME_Any_Row) }
                , { InputTallyMacrosTriggers.DSK, new InputTallyMacros(InputTallyMacrosTriggers.DSK) }
                , { InputTallyMacrosTriggers.KEY, new InputTallyMacros(InputTallyMacrosTriggers.KEY) }
            };
            base.Init();

            // Only a CombInputSettings parent drives the global hotspot flag. Under any other
            // parent the flag keeps its registered default of true.
            if (this._parent is CombInputSettings)
            {
                var binding = new Binding();
                binding.Source = this._parent;
                binding.Mode = BindingMode.OneWay;
                binding.Path = new PropertyPath("AreHotSpotsEnabled", Array.Empty<object>());
                BindingOperations.SetBinding(this, HotspotsEnabledGloballyProperty, binding);
            }

            if (Procamp != null && Matte != null)
            {
                // The binding is two-way with Procamp as its source, so Matte shares Procamp's
                // IsColorPicking flag. It is skipped when either object is null.
                var binding = new Binding("IsColorPicking")
                {
                    Source = Procamp,
                    Mode = BindingMode.TwoWay
                };

                BindingOperations.SetBinding(Matte, Matte.IsColorPickingProperty, binding);
            }

            if (Procamp != null && ObjectTracking != null)
            {
                // Same sharing as for Matte, here linking ObjectTracking's IsColorPicking to
                // Procamp's.
                var binding = new Binding("IsColorPicking")
                {
                    Source = Procamp,
                    Mode = BindingMode.TwoWay
                };

                BindingOperations.SetBinding(ObjectTracking, ObjectTracking.IsColorPickingProperty, binding);
            }
        }

        #endregion

        /// <summary>
        /// Attaches the shortcut handlers under names built from the current prefix. For PGM_Row
        /// the names are prefix + "_state_change_pgm_row_enabled", prefix +
        /// "_state_change_pgm_row_on_event" and prefix + "_state_change_pgm_row_off_event". The
        /// handler also subscribes to each entry's change event. It iterates InputTallyMacrosS, so
        /// Init must already have run.
        /// </summary>
        private void PhysicalInput_ShortcutsPrefixChanged(object sender, EventArgs e)
        {
            m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_is_enabled
                , OnIsEnabledGlobally);

            foreach (KeyValuePair<InputTallyMacrosTriggers, InputTallyMacros> kvpItem in InputTallyMacrosS)
            {
                kvpItem.Value.InputTallyMacroChanged += InputTallyMacroChanged;

                m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_ +
                                             kvpItem.Key.ToString().ToLower() + _enabled,
                    OnInEnable);
                m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_ +
                                             kvpItem.Key.ToString().ToLower() + _on_event_macro,
                    OnSelectedOnEvent);
                m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_ +
                                             kvpItem.Key.ToString().ToLower() + _off_event_macro,
                    OnSelectedOffEvent);
            }
        }

        /// <summary>
        /// Routes a local change on a tally entry to the matching outgoing shortcut, choosing the
        /// branch by e.PropertyName. The names compared are the static string fields below.
        /// </summary>
        private void InputTallyMacroChanged(object sender, InputAutomationTallyEventArgs e)
        {
            // Recomputed before the IgnoreSendToMacro check, so the summary flag stays current
            // even for changes that are not forwarded to macros.
            AreAnyTallyEventsEnabled = InputTallyMacrosS.Values.Any(ITM => ITM.IsEnabled
                                                                           && ITM.IsEnabledGlobally);
            InputTallyMacros changedSubInput = sender as InputTallyMacros;
            // An entry has IgnoreSendToMacro raised while a shortcut handler writes into it, so
            // returning here keeps incoming values from being sent back out.
            if (changedSubInput == null || changedSubInput.IgnoreSendToMacro) return;

            if (e.PropertyName.Equals(IsEnabledGlobally))
            {
                // The global flag uses the single per-input name prefix +
                // "_state_change_is_enabled", not a per-trigger name. It goes through the deferred
                // action with a 55.5 ms delay.
                deferGlobalIsEnabled.Defer(TimeSpan.FromMilliseconds(55.5), e.ProperyValue);
            }
            else if (e.PropertyName.Equals(IsEnabled))
            {
                // Example: trigger Program_Tally with value true sends true under prefix +
                // "_state_change_program_tally_enabled".
                m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_ +
                                                e.PropertyInputTally.ToString().ToLower() + _enabled,
                    e.ProperyValue);
            }
            else if (e.PropertyName.Equals(SelectedOnEvent))
            {
                m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_ +
                                                e.PropertyInputTally.ToString().ToLower() + _on_event_macro,
                    e.ProperyValue);
            }
            else if (e.PropertyName.Equals(SelectedOffEvent))
            {
                m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_ +
                                                e.PropertyInputTally.ToString().ToLower() + _off_event_macro,
                    e.ProperyValue);
            }
        }


        /// <summary>
        /// Fragments combined with the prefix and the lowercased trigger name to build the shortcut
        /// names. The off-event name ends in "_off_event".
        /// </summary>
        private static readonly string _state_change_ = "_state_change_";
        private static readonly string _enabled = "_enabled";
        private static readonly string _on_event_macro = "_on_event";
        private static readonly string _off_event_macro = "_off_event";

        #region Input Tallys => Shortcuts

        private static readonly string _state_change_is_enabled = "_state_change_is_enabled";
        /// <summary>
        /// These four values are compared with InputAutomationTallyEventArgs.PropertyName to pick a
        /// branch in InputTallyMacroChanged.
        /// </summary>
        private static readonly string IsEnabledGlobally = "IsEnabledGlobally";
        private static readonly string IsEnabled = "IsEnabled";
        private static readonly string SelectedOnEvent = "SelectedOnEvent";
        private static readonly string SelectedOffEvent = "SelectedOffEvent";

        /// <summary>
        /// Applies an incoming global bool to every entry whose value differs. Suppression is
        /// raised around each write so the change is not sent back out. Values that are not bool,
        /// and an empty or missing dictionary, are ignored.
        /// </summary>
        private void OnIsEnabledGlobally(object sender, ShortcutEventArgs e)
        {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;

            if (e.Value is bool boolVal)
            {
                foreach (InputTallyMacros itmvalue in InputTallyMacrosS.Values)
                {
                    if (itmvalue.IsEnabledGlobally != boolVal)
                    {
                        itmvalue.IgnoreSendToMacro = true;
                        itmvalue.IsEnabledGlobally = boolVal;
                        itmvalue.IgnoreSendToMacro = false;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the entry named by the shortcut and sets IsEnabled. The call does nothing when no
        /// entry matches or when the value is not a bool.
        /// </summary>
        private void OnInEnable(object sender, ShortcutEventArgs e)
        {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;

            InputTallyMacros foundInputTallyMacro = null;
            foundInputTallyMacro = RetrieveInputTallyMacros(e.ShortcutName);

            if (foundInputTallyMacro != null && e.Value is bool boolVal)
            {
                lock (objLock)
                {
                    foundInputTallyMacro.IgnoreSendToMacro = true;
                    foundInputTallyMacro.IsEnabled = boolVal;
                    foundInputTallyMacro.IgnoreSendToMacro = false;
                }
            }
        }

        /// <summary>
        /// Same lookup as OnInEnable, but it applies a string value to SelectedOnEvent. Values that
        /// are not strings are ignored.
        /// </summary>
        private void OnSelectedOnEvent(object sender, ShortcutEventArgs e)
        {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;

            InputTallyMacros foundInputTallyMacro = null;
            foundInputTallyMacro = RetrieveInputTallyMacros(e.ShortcutName);

            if (foundInputTallyMacro != null && e.Value is string strVal)
            {
                lock (objLock)
                {
                    foundInputTallyMacro.IgnoreSendToMacro = true;
                    foundInputTallyMacro.SelectedOnEvent = strVal;
                    foundInputTallyMacro.IgnoreSendToMacro = false;
                }
            }
        }

        /// <summary>
        /// Mirror of OnSelectedOnEvent for SelectedOffEvent.
        /// </summary>
        private void OnSelectedOffEvent(object sender, ShortcutEventArgs e)
        {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;

            InputTallyMacros foundInputTallyMacro = null;
            foundInputTallyMacro = RetrieveInputTallyMacros(e.ShortcutName);

            if (foundInputTallyMacro != null && e.Value is string strVal)
            {
                lock (objLock)
                {
                    foundInputTallyMacro.IgnoreSendToMacro = true;
                    foundInputTallyMacro.SelectedOffEvent = strVal;
                    foundInputTallyMacro.IgnoreSendToMacro = false;
                }
            }
        }

        /// <summary>
        /// Tests, case-insensitively, whether the full shortcut name (prefix included) contains
        /// each trigger name, in the fixed order below. The first match wins. Example:
        /// "…_state_change_dsk_enabled" matches none of the first six triggers and resolves to DSK.
        /// The method returns null when no trigger name occurs in the shortcut name.
        /// </summary>
        private InputTallyMacros RetrieveInputTallyMacros(string ShortcutName)
        {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return null;

            InputTallyMacros foundInputTallyMacro = null;
            if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.PGM_Row.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.PGM_Row];
            else if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.Program_Tally.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.Program_Tally];
            else if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.PREV_Row.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.PREV_Row];
            else if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.Preview_Tally.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.Preview_Tally];
            else if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.ME_Row_A.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.ME_Row_A];
            else if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.ME_Any_Row.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.ME_Any_Row];
            else if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.DSK.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.DSK];
            else if (ShortcutName.ToLower().Contains(InputTallyMacrosTriggers.KEY.ToString().ToLower()))
                foundInputTallyMacro = InputTallyMacrosS[InputTallyMacrosTriggers.KEY];
            return foundInputTallyMacro;
        }

        #endregion

        /// <summary>
        /// Maintained by CheckIfAnyHotspotsAreEnabled rather than set by callers.
        /// </summary>
        public bool IsAtLeastOneHotspotEnabled
        {
            get => (bool)GetValue(IsAtLeastOneHotspotEnabledProperty);

            set => SetValue(IsAtLeastOneHotspotEnabledProperty, value);
        }

        public bool HotspotsEnabledGlobally
        {
            // Reads are marshalled to the dispatcher because WPF dependency property access is
            // tied to the owning thread. The setter is not wrapped, so it must be called on that
            // thread.
            get => NetUtilities.InvokeIfNecessary(() => (bool)GetValue(HotspotsEnabledGloballyProperty));
            set => SetValue(HotspotsEnabledGloballyProperty, value);
        }

        [VmBinding("Procamp", typeof(physical_input_type.Builder))]
        public Procamp Procamp
        {
            get => _Procamp;
            set
            {
                // The properties below share one setter pattern: an equal value returns early, so
                // no change notification is raised for it.
                if (value == _Procamp) return;
                _Procamp = value;
                NotifyPropertyChanged("Procamp");
            }
        }

        [VmBinding("Matte", typeof(physical_input_type.Builder))]
        public Matte Matte
        {
            get => _Matte;
            set
            {
                if (value == _Matte) return;
                _Matte = value;
                NotifyPropertyChanged("Matte");
            }
        }


        [VmBinding("Crop", typeof(physical_input_type.Builder)), VmBinding("Crop", typeof(input_settings_ui.Types.physical_input_type.Builder))]
        [ShortcutPrefixModifier("_crop")]
        public Cropping Crop
        {
            get => _Crop;
            set
            {
                if (value == _Crop) return;
                _Crop = value;
                NotifyPropertyChanged("Crop");
            }
        }

        [VmBinding("Lut", typeof(physical_input_type.Builder))]
        public InputSettings.InputLut InputLut
        {
            get => _InputLut;
            set
            {
                // The InputLut setter clears the cached wrapper so the next read of Lut rebuilds
                // it from the new value. It notifies both "Lut" and "InputLut".
                if (value == _InputLut)
                    return;
                _InputLut = value;
                _LutWrapper = null;
                NotifyPropertyChanged("Lut");
                NotifyPropertyChanged("InputLut");
            }
        }

        /// <summary>
        /// The wrapper is created from InputLut as it is at the first read after InputLut is set.
        /// Later reads return that same wrapper until InputLut changes.
        /// </summary>
        public InputService.ILut Lut
        {
            get
            {
                if (_LutWrapper != null)
                    return _LutWrapper;
                
                _LutWrapper = new Lut.LutWrapper(InputLut);
                return _LutWrapper;
            }
        }


        [VmBinding("Transform", typeof(physical_input_type.Builder))]
        public ImageTransform Transform
        {
            get => _Transform;
            set
            {
                if (value == _Transform) return;
                _Transform = value;
                NotifyPropertyChanged("Transform");
            }
        }

        [VmBinding("FrameSync", typeof(physical_input_type.Builder))]
        public bool FrameSync
        {
            get => _FrameSync;
            set
            {
                if (value == _FrameSync) return;
                _FrameSync = value;
                NotifyPropertyChanged("FrameSync");
            }
        }

        [VmBinding("FrameSyncType", typeof(physical_input_type.Builder))]
        public frame_sync_type_enum FrameSyncType
        {
            get => _FrameSyncType;
            set
            {
                if (value == _FrameSyncType) return;
                _FrameSyncType = value;
                NotifyPropertyChanged("FrameSyncType");
            }
        }

        /// <summary>
        /// Each read builds a new dictionary that maps the three frame sync values to their display
        /// labels.
        /// </summary>
        public Dictionary<frame_sync_type_enum, string> FrameSyncTypes => new()
        {
            { frame_sync_type_enum.FrameSyncOff, "Off" },
            { frame_sync_type_enum.FrameSyncOn, "On" },
            { frame_sync_type_enum.FrameSyncAuto, "Automatic (recommended)" },
        };


        [VmBinding("ActAsAlphaFor", typeof(physical_input_type.Builder))]
        public int ActAsAlphaFor
        {
            get => _ActAsAlphaFor;
            set
            {
                if (value == _ActAsAlphaFor)
                    return;
                _ActAsAlphaFor = value;
                NotifyPropertyChanged("ActAsAlphaFor");
            }
        }

        [VmBinding("PremultipliedAlpha", typeof(physical_input_type.Builder))]
        public bool PremultipliedAlpha
        {
            get => _PremultipliedAlpha;
            set
            {
                if (value == _PremultipliedAlpha)
                    return;
                _PremultipliedAlpha = value;
                NotifyPropertyChanged("PremultipliedAlpha");
            }
        }

        [VmBinding("Frozen", typeof(physical_input_type.Builder))]
        public bool Frozen
        {
            get => _Frozen;
            set
            {
                if (value == _Frozen)
                    return;
                _Frozen = value;
                NotifyPropertyChanged("Frozen");
            }
        }

        [VmBinding("HotspotsEnabled", typeof(input_settings_ui.Types.physical_input_type.Builder))]
        [ShortcutsSuffix("_hotspots_enabled"), ShortcutsStateSuffix("_hotspots_enabled")]
        public bool HotspotsEnabled
        {
            get => _HotspotsEnabled;
            set
            {
                if (value == _HotspotsEnabled)
                    return;
                // After the change, both the per-input flag and the global flag are copied into
                // every hotspot in HotSpots.
                _HotspotsEnabled = value;
                NotifyPropertyChanged("HotspotsEnabled");

                foreach (var spot in HotSpots)
                {
                    spot.AreHotspotsEnabledByInput = HotspotsEnabled;
                    spot.AreHotspotsEnabledGlobally = HotspotsEnabledGlobally;
                }
            }
        }

        public bool AiEnabled
        {
            get => _AiEnabled;
            set
            {
                if (value == _AiEnabled)
                    return;
                _AiEnabled = value;
                NotifyPropertyChanged("AiEnabled");
            }
        }
        public bool AreAnyTallyEventsEnabled
        {
            get => _AreAnyTallyEventsEnabled;
            set
            {
                if (value == _AreAnyTallyEventsEnabled)
                    return;
                _AreAnyTallyEventsEnabled = value;
                NotifyPropertyChanged("AreAnyTallyEventsEnabled");
            }
        }

        [VmBinding("HotSpotsList", typeof(physical_input_type.Builder))]
        [VmBinding("HotSpotsList", typeof(input_settings_ui.Types.physical_input_type.Builder))]
        [ShortcutPrefixModifier("_hotspot")]
        public ThreadSafeObservableCollection<HotSpot> HotSpots
        {
            get => _HotSpots;
            set
            {
                if (value == _HotSpots)
                    return;
                _HotSpots = value;
                NotifyPropertyChanged("HotSpots");

                // A null collection is treated as empty here. Hotspot setup and the handler
                // subscription only run when the new collection is not null.
                foreach (var spot in HotSpots ?? Enumerable.Empty<HotSpot>())
                {
                    spot.AreHotspotsEnabledByInput = HotspotsEnabled;
                    spot.AreHotspotsEnabledGlobally = HotspotsEnabledGlobally;
                }

                if (_HotSpots != null)
                {
                    SetUpHotspots();
                    // Removing the handler before adding it leaves a single subscription when the
                    // same collection is handled again.
                    HotSpots.CollectionChanged -= OnHotSpotsCollectionChanged;
                    HotSpots.CollectionChanged += OnHotSpotsCollectionChanged;
                }
            }
        }

        [VmBinding("ObjectTracking", typeof(physical_input_type.Builder))]
        [VmBinding("ObjectTracking", typeof(input_settings_ui.Types.physical_input_type.Builder))]
        public ObjectTracking ObjectTracking
        {
            get => _ObjectTracking;
            set
            {
                if (value == _ObjectTracking) return;
                _ObjectTracking = value;
                NotifyPropertyChanged("ObjectTracking");
            }
        }


        [VmBinding("VideoFromSource", typeof(physical_input_type.Builder))]
        public int VideoFromSource
        {
            get => _VideoFromSource;
            set
            {
                if (value == _VideoFromSource) return;
                _VideoFromSource = value;
                NotifyPropertyChanged("VideoFromSource");
                // Prompts bindings to re-read SupportsAutoColor, which is recomputed on every
                // read.
                NotifyPropertyChanged("SupportsAutoColor");
            }
        }
        [VmBinding("PhysicalInputIndex", typeof(input_settings_ui.Types.physical_input_type.Builder))]
        [ShortcutPrefixModifier("_physical_input_index")]
        public int PhyInpIndex
        {
            get => _PhyInpIndex;
            set
            {
                if (_PhyInpIndex != value)
                {
                    _PhyInpIndex = value;
                    NotifyPropertyChanged("PhyInpIndex");
                    NotifyPropertyChanged("SupportsAutoColor");
                }
            }
        }

        /// <summary>
        /// Last computed answer, starting false. It is returned unchanged whenever the lookup
        /// cannot complete.
        /// </summary>
        private bool _supportsAutoColor;
        /// <summary>
        /// Computed on each read. When the index is set, it asks the source service's "Video"
        /// notifier for the source at that index and copies its SupportsAutoColor. A missing
        /// service, notifier or source leaves the cached value as it was. An exception is traced
        /// and yields true.
        /// </summary>
        public bool SupportsAutoColor
        {
            get
            {
                if (_PhyInpIndex != -1)
                {
                    var resolveService = ServiceResolver.ResolveService<ISourceService>();
                    if (resolveService != null)
                    {
                        var notifier = resolveService.GetNotifierForExternalInputViewModel("Video");
                        if (notifier != null)
                        {
                            if (notifier.GetSourceOnSwitcher(_PhyInpIndex) != null) {
                                try
                                {
                                    _supportsAutoColor = notifier
                                        .GetSourceOnSwitcher(_PhyInpIndex).SupportsAutoColor;
                                }
                                catch (Exception exception)
                                {
                                    Trace.WriteLine(exception);
                                    _supportsAutoColor = true;
                                }
                            }

                        }
                    }
                }
                return _supportsAutoColor;
            }
        }



        public bool AddHotSpot()
        {
            // Reports success when AddDefaultItemToList returns an item for the "HotSpots" list.
            return AddDefaultItemToList("HotSpots", null) != null;
        }

        /// <summary>
        /// Defaults to true. When the value changes, the callback copies it into every hotspot.
        /// </summary>
        public static readonly DependencyProperty HotspotsEnabledGloballyProperty
            = DependencyProperty.Register("HotspotsEnabledGlobally", typeof(bool),
                typeof(PhysicalInput), new UIPropertyMetadata(true,
                    OnHotspotsEnabledGloballyChanged));

        /// <summary>
        /// Defaults to false. The change callback raises IsAtLeastOneHotspotEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty IsAtLeastOneHotspotEnabledProperty
            = DependencyProperty.Register("IsAtLeastOneHotspotEnabled",
                typeof(bool), typeof(PhysicalInput),
                new UIPropertyMetadata(false, OnIsAtLeastOneHotspotEnabledChanged));

        protected static void OnIsAtLeastOneHotspotEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PhysicalInput input)) return;

            input.IsAtLeastOneHotspotEnabledChanged?.Invoke(input, EventArgs.Empty);
        }

        /// <summary>
        /// Runs when the global flag changes, including changes through the Init binding. It copies
        /// both flags into every hotspot.
        /// </summary>
        protected static void OnHotspotsEnabledGloballyChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PhysicalInput self)) return;

            foreach (var spot in self.HotSpots)
            {
                spot.AreHotspotsEnabledByInput = self.HotspotsEnabled;
                spot.AreHotspotsEnabledGlobally = self.HotspotsEnabledGlobally;
            }
        }

        /// <summary>
        /// Any add, remove or reset re-subscribes all hotspots and recomputes the summary flag.
        /// </summary>
        private void OnHotSpotsCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetUpHotspots();
            CheckIfAnyHotspotsAreEnabled();
        }

        public void OnHotspotEnabledChanged(object sender, EventArgs e)
        {
            CheckIfAnyHotspotsAreEnabled();
        }

        /// <summary>
        /// Removing the handler before adding it leaves exactly one subscription per hotspot,
        /// however often this runs. The flag writes are queued to the dispatcher through
        /// BeginInvokeIfNecessary.
        /// </summary>
        private void SetUpHotspots()
        {
            foreach (var spot in HotSpots)
            {
                spot.EnabledChanged -= OnHotspotEnabledChanged;
                spot.EnabledChanged += OnHotspotEnabledChanged;
                NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    spot.AreHotspotsEnabledByInput = HotspotsEnabled;
                    spot.AreHotspotsEnabledGlobally = HotspotsEnabledGlobally;
                });
            }
        }

        /// <summary>
        /// Runs on the dispatcher and stops at the first enabled hotspot, setting true. If none is
        /// enabled, including when the collection is empty, it sets false.
        /// </summary>
        private void CheckIfAnyHotspotsAreEnabled()
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                foreach (var spot in HotSpots)
                {
                    if (spot.IsEnabled)
                    {
                        IsAtLeastOneHotspotEnabled = true;
                        return;
                    }
                }

                IsAtLeastOneHotspotEnabled = false;
            });
        }

        /// <summary>
        /// Null until Init assigns it; the shortcut handlers return early when it is null or empty.
        /// </summary>
        public Dictionary<InputTallyMacrosTriggers, InputTallyMacros> InputTallyMacrosS { get; set; }

        private Procamp _Procamp;
        private Matte _Matte;
        private Cropping _Crop;
        private InputSettings.InputLut _InputLut;
        private Lut.LutWrapper _LutWrapper;
        private ImageTransform _Transform;
        private bool _FrameSync;
        private frame_sync_type_enum _FrameSyncType;

        private int _ActAsAlphaFor;
        private bool _PremultipliedAlpha;

        private bool _Frozen;
        private bool _HotspotsEnabled;
        private bool _AiEnabled;
        private bool _AreAnyTallyEventsEnabled;
        private ThreadSafeObservableCollection<HotSpot> _HotSpots;
        private ObjectTracking _ObjectTracking;
        /// <summary>
        /// Shortcut registry used both to attach incoming handlers and to send outgoing values.
        /// </summary>
        private Shortcuts m_ShortCuts;
        /// <summary>
        /// Deferred sender for the global is-enabled value, created in the constructor.
        /// </summary>
        private DeferAction<object> deferGlobalIsEnabled;
    }
}
