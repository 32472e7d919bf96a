/*
 * Presents a simulated video source as a view model implementing IInput. It carries Procamp,
 * Matte, Crop and GenerateAlpha settings, while many other members return fixed values and ignore
 * writes. Its live logic is a two-way bridge between eight InputTallyMacros entries, one per tally
 * trigger, and shortcut names built as prefix + "_state_change_" + lowered trigger + suffix. Local
 * edits to an entry reach the macro system through InputTallyMacroChanged. Values arriving from
 * shortcuts are written into entries with IgnoreSendToMacro set so they are not sent back, and
 * Init must have filled the dictionary before the prefix handler iterates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Shortcuts;
using System.Windows.Threading;
using static FrameWork.Data.Switcher.input_settings.Types;
using FrameWork.Win32Utilities;
using Framework.UI;
using static Framework.UI.Video.InputTallyMacros;

namespace Framework.UI.Video {
    public class SimulatedInput : ViewModel, IInput {
        Procamp _Procamp;
        Matte _Matte;
        Cropping _Crop;
        bool _GenerateAlpha;
        bool _AreAnyTallyEventsEnabled;
        /// <summary>
        /// Name fragments combined with ShortcutsPrefix and a lowered trigger name. With prefix P
        /// and PGM_Row they give "P_state_change_pgm_row_enabled",
        /// "P_state_change_pgm_row_on_event" and "P_state_change_pgm_row_off_event".
        /// </summary>
        private static readonly string _state_change_ = "_state_change_";
        private static readonly string _enabled = "_enabled";
        private static readonly string _on_event_macro = "_on_event";
        private static readonly string _off_event_macro = "_off_event";
        private static readonly string _state_change_is_enabled = "_state_change_is_enabled";
        /// <summary>
        /// Property names compared against the change event's PropertyName to choose which shortcut
        /// receives the new value.
        /// </summary>
        private static readonly string IsEnabledGlobally = "IsEnabledGlobally";
        private static readonly string IsEnabled = "IsEnabled";
        private static readonly string SelectedOnEvent = "SelectedOnEvent";
        private static readonly string SelectedOffEvent = "SelectedOffEvent";
        /// <summary>
        /// Shortcut registry fetched once in the constructor and used for every attach and send
        /// below.
        /// </summary>
        Shortcuts m_ShortCuts;

        /// <summary>
        /// Sends a global-enable value to prefix + "_state_change_is_enabled" through a DeferAction
        /// instead of sending it immediately.
        /// </summary>
        private DeferAction<object> deferIsEnabledGlobally;

        /// <summary>
        /// The prefix handler is subscribed here because no shortcut name can be built before a
        /// prefix exists. The deferred lambda reads ShortcutsPrefix when it runs, not when it is
        /// created.
        /// </summary>
        public SimulatedInput(RootViewModel owner, ViewModel parent) : base(owner, parent) {
            m_ShortCuts = Shortcuts.GetShortcuts();
            ShortcutsPrefixChanged += SimulatedInput_ShortcutsPrefixChanged;
            deferIsEnabledGlobally = new DeferAction<object>(ObjValue => { m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_is_enabled, ObjValue); }, DispatcherPriority.Normal, false);
        }

        /// <summary>
        /// Creates one InputTallyMacros per trigger, keyed by that same trigger, before base.Init
        /// runs. Every handler below looks its entries up in this dictionary.
        /// </summary>
        public override void Init() {
            InputTallyMacrosS = new Dictionary<InputTallyMacros.InputTallyMacrosTriggers, InputTallyMacros>() {
                { InputTallyMacros.InputTallyMacrosTriggers.PGM_Row, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.PGM_Row) },
                { InputTallyMacros.InputTallyMacrosTriggers.Program_Tally, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.Program_Tally) },
                { InputTallyMacros.InputTallyMacrosTriggers.PREV_Row, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.PREV_Row) },
                { InputTallyMacros.InputTallyMacrosTriggers.Preview_Tally, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.Preview_Tally) },
                { InputTallyMacros.InputTallyMacrosTriggers.ME_Row_A, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.ME_Row_A) },
                { InputTallyMacros.InputTallyMacrosTriggers.ME_Any_Row, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.ME_Any_Row) },
                { InputTallyMacros.InputTallyMacrosTriggers.DSK, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.DSK) },
                { InputTallyMacros.InputTallyMacrosTriggers.KEY, new InputTallyMacros(InputTallyMacros.InputTallyMacrosTriggers.KEY) }
            };
            base.Init();
        }

        /// <summary>
        /// Attaches one shared global-enable shortcut. For each entry it also subscribes to the
        /// entry's change event and attaches three shortcuts named from the lowered trigger; for
        /// example, DSK gives P_state_change_dsk_enabled, P_state_change_dsk_on_event and
        /// P_state_change_dsk_off_event.
        /// </summary>
        private void SimulatedInput_ShortcutsPrefixChanged(object sender, EventArgs e) {
            m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_is_enabled, OnIsEnabledGlobally);
            foreach (KeyValuePair<InputTallyMacros.InputTallyMacrosTriggers, InputTallyMacros> ITM in InputTallyMacrosS) {
                ITM.Value.InputTallyMacroChanged += InputTallyMacroChanged;
                m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_ + ITM.Key.ToString().ToLower() + _enabled, OnInEnable);
                m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_ + ITM.Key.ToString().ToLower() + _on_event_macro, OnSelectedOnEvent);
                m_ShortCuts.AttachToShortcut(ShortcutsPrefix + _state_change_ + ITM.Key.ToString().ToLower() + _off_event_macro, OnSelectedOffEvent);
            }
        }

        /// <summary>
        /// Recomputed on every change before any filtering. It is true when at least one entry is
        /// both IsEnabled and IsEnabledGlobally; PGM_Row enabled but globally off, with all others
        /// disabled, gives false.
        /// </summary>
        private void InputTallyMacroChanged(object sender, InputAutomationTallyEventArgs e) {
            AreAnyTallyEventsEnabled = InputTallyMacrosS.Values.Any(ITM => ITM.IsEnabled && ITM.IsEnabledGlobally);

            // Changes made while IgnoreSendToMacro is set are not forwarded to the macro
            // system.
            if (sender is InputTallyMacros currentITM && !currentITM.IgnoreSendToMacro) {
                // The global flag goes through the deferred action with a 55.5 ms span, while the
                // other three properties are sent straight to their per-trigger shortcut.
                if (e.PropertyName.Equals(IsEnabledGlobally)) {
                    deferIsEnabledGlobally.Defer(TimeSpan.FromMilliseconds(55.5), e.ProperyValue);
                    return;
                }
                if (e.PropertyName.Equals(IsEnabled)) {
                    // The trigger comes from e.PropertyInputTally, and the name built here matches
                    // the one the prefix handler attached for that trigger.
                    m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_ + e.PropertyInputTally.ToString().ToLower() + _enabled, e.ProperyValue);
                    return;
                }
                if (e.PropertyName.Equals(SelectedOnEvent)) {
                    m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_ + e.PropertyInputTally.ToString().ToLower() + _on_event_macro, e.ProperyValue);
                    return;
                }
                if (e.PropertyName.Equals(SelectedOffEvent)) {
                    m_ShortCuts.SendShortcutToMacro(ShortcutsPrefix + _state_change_ + e.PropertyInputTally.ToString().ToLower() + _off_event_macro, e.ProperyValue);
                    return;
                }
            }
        }

        /// <summary>
        /// Applies an incoming bool to every entry whose global flag differs; a non-bool value is
        /// ignored. IgnoreSendToMacro is raised around each write so the resulting change event is
        /// not forwarded back to the macro.
        /// </summary>
        private void OnIsEnabledGlobally(object sender, ShortcutEventArgs e) {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;
            if (e.Value is bool) {
                foreach (InputTallyMacros ITM in InputTallyMacrosS.Values) {
                    if (ITM.IsEnabledGlobally != (bool)e.Value) {
                        ITM.IgnoreSendToMacro = true;
                        ITM.IsEnabledGlobally = (bool)e.Value;
                        ITM.IgnoreSendToMacro = false;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the entry from the shortcut name and copies a bool into IsEnabled with
        /// IgnoreSendToMacro set around the write. An unmatched name or a non-bool value changes
        /// nothing.
        /// </summary>
        private void OnInEnable(object sender, ShortcutEventArgs e) {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;
            InputTallyMacros currentInputTallyMacro = null;
            currentInputTallyMacro = RetrieveInputTallyMacros(e.ShortcutName);

            if (currentInputTallyMacro != null && e.Value is bool) {
                currentInputTallyMacro.IgnoreSendToMacro = true;
                currentInputTallyMacro.IsEnabled = (bool)e.Value;
                currentInputTallyMacro.IgnoreSendToMacro = false;
            }
        }

        /// <summary>
        /// Same pattern as OnInEnable, but takes a string value for SelectedOnEvent.
        /// </summary>
        private void OnSelectedOnEvent(object sender, ShortcutEventArgs e) {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;
            InputTallyMacros currentInputTallyMacro = null;
            currentInputTallyMacro = RetrieveInputTallyMacros(e.ShortcutName);

            if (currentInputTallyMacro != null && e.Value is string) {
                currentInputTallyMacro.IgnoreSendToMacro = true;
                currentInputTallyMacro.SelectedOnEvent = (string)e.Value;
                currentInputTallyMacro.IgnoreSendToMacro = false;
            }
        }

        /// <summary>
        /// Same pattern as OnInEnable, but takes a string value for SelectedOffEvent.
        /// </summary>
        private void OnSelectedOffEvent(object sender, ShortcutEventArgs e) {
            if (InputTallyMacrosS == null || InputTallyMacrosS.Count == 0) return;
            InputTallyMacros currentInputTallyMacro = null;
            currentInputTallyMacro = RetrieveInputTallyMacros(e.ShortcutName);

            if (currentInputTallyMacro != null && e.Value is string) {
                currentInputTallyMacro.IgnoreSendToMacro = true;
                currentInputTallyMacro.SelectedOffEvent = (string)e.Value;
                currentInputTallyMacro.IgnoreSendToMacro = false;
            }
        }

        /// <summary>
        /// Lowers the whole shortcut name and searches it for each lowered trigger name in a fixed
        /// order, returning the first hit, or null if none match. For example,
        /// "P_state_change_me_any_row_enabled" fails pgm_row through me_row_a and matches
        /// me_any_row. Because the whole name is searched, the prefix also takes part in the match.
        /// </summary>
        private InputTallyMacros RetrieveInputTallyMacros(string ShortcutName) {
            InputTallyMacros currentInputTallyMacro = null;
            if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.PGM_Row.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.PGM_Row];
            }
            else if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.Program_Tally.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.Program_Tally];
            }
            else if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.PREV_Row.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.PREV_Row];
            }
            else if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.Preview_Tally.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.Preview_Tally];
            }
            else if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.ME_Row_A.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.ME_Row_A];
            }
            else if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.ME_Any_Row.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.ME_Any_Row];
            }
            else if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.DSK.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.DSK];
            }
            else if (ShortcutName.ToLower().Contains(InputTallyMacros.InputTallyMacrosTriggers.KEY.ToString().ToLower())) {
                currentInputTallyMacro = InputTallyMacrosS[InputTallyMacros.InputTallyMacrosTriggers.KEY];
            }
            return currentInputTallyMacro;
        }

        #region Data Bound Properties

        /// <summary>
        /// Bound on the input_settings simulated_input_type builder. Replacing the object notifies,
        /// but edits made inside it do not pass through here.
        /// </summary>
        [VmBinding("Procamp", typeof(FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder))]
        public virtual Procamp Procamp
        {
            get
            {
                return _Procamp;
            }
            set
            {
                if (value != _Procamp)
                {
                    _Procamp = value;
                    NotifyPropertyChanged("Procamp");
                }
            }
        }

        /// <summary>
        /// Matte type configuration Data Bound Property.
        /// </summary>
        [VmBinding("Matte", typeof(FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder))]
        public virtual Matte Matte
        {
            get
            {
                return _Matte;
            }
            set
            {
                if (value != _Matte)
                {
                    _Matte = value;
                    NotifyPropertyChanged("Matte");
                }
            }
        }

        /// <summary>
        /// Bound to the Crop field of two builders, input_settings and input_settings_ui, and
        /// carries the "_crop" prefix modifier.
        /// </summary>
        [VmBinding("Crop", typeof(FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder))]
        [VmBinding("Crop", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type.Builder))]
        [ShortcutPrefixModifier("_crop")]
        public virtual Cropping Crop
        {
            get
            {
                return _Crop;
            }
            set
            {
                if (value != _Crop)
                {
                    _Crop = value;
                    NotifyPropertyChanged("Crop");
                }
            }
        }

        /// <summary>
        /// Uses a custom default of false instead of the proto default.
        /// </summary>
        [VmBinding("GenerateAlpha", typeof(FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder))]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool GenerateAlpha
        {
            get
            {
                return _GenerateAlpha;
            }
            set
            {
                if (value != _GenerateAlpha)
                {
                    _GenerateAlpha = value;
                    NotifyPropertyChanged("GenerateAlpha");
                }
            }
        }

        /// <summary>
        /// From here to FrameSyncType, InputTallyMacrosS excepted, getters return fixed values
        /// (false, -1, null or the enum default) and setters discard what they are given.
        /// </summary>
        public virtual bool FrameSync
        {
            get { return false; } set { }
        }

        public virtual int ActAsAlphaFor
        {
            get { return -1; } set { }
        }

        public virtual bool Frozen
        {
            get { return false; } set { }
        }

        public virtual bool PremultipliedAlpha
        {
            get { return false; } set { }
        }

        public virtual ImageTransform Transform
        {
            get { return null; } set { }
        }

        public virtual ThreadSafeObservableCollection<HotSpot> HotSpots
        {
            get { return null; } set { }
        }

        public virtual ObjectTracking ObjectTracking
        {
            get { return null; } set { }
        }

        public virtual bool HotspotsEnabled
        {
            get { return false; } set { }
        }

        public virtual bool HotspotsEnabledGlobally
        {
            get { return false; } set { }
        }

        /// <summary>
        /// Filled by Init. The prefix handler and all shortcut handlers read whatever dictionary
        /// this holds at the moment they run.
        /// </summary>
        public virtual Dictionary<InputTallyMacros.InputTallyMacrosTriggers, InputTallyMacros> InputTallyMacrosS
        {
            get; set;
        }

        public virtual bool IsAtLeastOneHotspotEnabled
        {
            get { return false; } set { }
        }

        public virtual bool AiEnabled
        {
            get { return false; } set { }
        }

        public physical_input_type.Types.frame_sync_type_enum FrameSyncType
        {
            get { return default(physical_input_type.Types.frame_sync_type_enum); } set { }
        }

        /// <summary>
        /// Returns a new, empty dictionary on each read, so there are no frame-sync choices to
        /// list.
        /// </summary>
        public Dictionary<physical_input_type.Types.frame_sync_type_enum, string> FrameSyncTypes
        {
            get { return new Dictionary<physical_input_type.Types.frame_sync_type_enum, string>(); }
        }

        /// <summary>
        /// In the code shown, this is written only by InputTallyMacroChanged.
        /// </summary>
        public bool AreAnyTallyEventsEnabled
        {
            get
            {
                return _AreAnyTallyEventsEnabled;
            }
            set
            {
                if (value != _AreAnyTallyEventsEnabled)
                {
                    _AreAnyTallyEventsEnabled = value;
                    NotifyPropertyChanged("AreAnyTallyEventsEnabled");
                }
            }
        }

        /// <summary>
        /// Fixed at true, unlike the fixed-false members above.
        /// </summary>
        public bool SupportsAutoColor
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Adds nothing and returns false.
        /// </summary>
        public virtual bool AddHotSpot()
        {
            return false;
        }
    }
}
