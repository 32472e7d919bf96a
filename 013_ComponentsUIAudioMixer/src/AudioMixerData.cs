/*
 * Defines the data behind audio mixer macros. SourceFollowInfo is a plain pair of flags.
 * AudioMacroData is a view model that holds an on-trigger and an off-trigger, each selected by
 * GUID, plus enable flags, a level threshold and a delay. Each of these properties is mirrored on
 * a shortcut named by the view model's ShortcutsPrefix plus a fixed suffix. When the prefix
 * changes, handlers move from the old names to the new ones and the current values are published.
 * Each incoming shortcut value is applied through the property setter and then echoed back as
 * state.
 */
using Components.UI.Shortcuts;
using Framework.UI.Video;
using Framework.UI.Video.Events;
using System;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Describes source follow serializable macro which executes on program audio changes
    /// </summary>
    public class SourceFollowInfo
    {
        /// <summary>
        /// Stores both flags unchanged; isAutoPressed lands in AutoPressed.
        /// </summary>
        public SourceFollowInfo(bool isMuted, bool isAutoPressed)
        {
            IsMuted = isMuted;
            AutoPressed = isAutoPressed;
        }

        /// <summary>Gets or sets a value indicating whether this instance is muted.</summary>
        /// <value><b>true</b> if this instance is muted; otherwise, <b>false</b>.</value>
        public bool IsMuted { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether Auto source button pressed.
        /// </summary>
        public bool AutoPressed { get; set; }
    }

    /// <summary>
    /// Describes auto mute macro which listen audio level threshold and executes any specified event
    /// </summary>
    public class AudioMacroData : ViewModel
    {
        public const int MINIMUM_TRIGGER_DELAY = 1000;

        /// <summary>Notifies if threshold was changed.</summary>
        public EventHandler ThresholdChanged;

        public AudioMacroData(RootViewModel owner, ViewModel parent) : base(owner, parent)
        {
        }

        /// <summary>
        /// Gets or sets the selected Event It which will be triggered when macro become triggered
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_macro_data_onevent")]
        public string SelectedOnEvent
        {
            get
            {
                // A cleared trigger reads as the literal "[none]"; otherwise the getter returns
                // the GUID's default string form of lowercase hex with hyphens.
                if (m_OnEventTrigger.ID == Guid.Empty)
                {
                    return "[none]";
                }

                return m_OnEventTrigger.ID.ToString();
            }
            set
            {
                // Compares against the getter's string, so "[none]" for a cleared trigger, or the
                // same lowercase GUID text, returns without notifying.
                if (value == SelectedOnEvent) return;
                // Null, empty and "[none]" in any letter case (for example "[NONE]") all clear the
                // trigger. Any other text must parse as a GUID; otherwise the Guid constructor
                // throws and nothing is changed or notified.
                if (string.IsNullOrEmpty(value) || string.Compare(value, "[none]", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    m_OnEventTrigger.ID = Guid.Empty;
                }
                else
                {
                    m_OnEventTrigger.ID = new Guid(value);
                }
                NotifyPropertyChanged("SelectedOnEvent");
            }
        }

        /// <summary>
        /// Gets or sets the selected Event It which will be triggered when macro become not triggered
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_macro_data_offevent")]
        public string SelectedOffEvent
        {
            get
            {
                if (m_OffEventTrigger.ID == Guid.Empty)
                {
                    return "[none]";
                }

                return m_OffEventTrigger.ID.ToString();
            }
            set
            {
                // Same rules as SelectedOnEvent, applied to the off-trigger.
                if (value == SelectedOffEvent) return;
                if (string.IsNullOrEmpty(value) || string.Compare(value, "[none]", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    m_OffEventTrigger.ID = Guid.Empty;
                }
                else
                {
                    m_OffEventTrigger.ID = new Guid(value);
                }
                NotifyPropertyChanged("SelectedOffEvent");
            }
        }

        /// <summary>
        /// Gets / sets if mute-switch is enabled
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_macro_data_is_enabled")]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;

                NotifyPropertyChanged("IsEnabled");

                // Both triggers follow this macro's own flag; IsEnabledGlobally does not touch
                // them.
                m_OnEventTrigger.IsEnabled = IsEnabled;
                m_OffEventTrigger.IsEnabled = IsEnabled;
            }
        }

        /// <summary>
        /// Gets / sets binding if macro is enabled globally(with all configuration collection)
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_macro_data_is_enabled_globally")]
        public bool IsEnabledGlobally
        {
            get { return isEnabledGlobally; }
            set
            {
                if (value == isEnabledGlobally) return;
                isEnabledGlobally = value;
                NotifyPropertyChanged("IsEnabledGlobally");
            }
        }

        /// <summary>
        /// Gets or sets the mute threshold.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_macro_data_threshold")]
        public float MacroThreshold
        {
            get { return macroThreshold; }
            set
            {
                // Exact float comparison: any different value, however small the difference,
                // notifies and raises ThresholdChanged.
                if (value != macroThreshold)
                {
                    macroThreshold = value;
                    NotifyPropertyChanged("MacroThreshold");
                    if (ThresholdChanged != null)
                    {
                        ThresholdChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets / sets the delay while the output condition is true to trigger macro
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_macro_data_delay")]
        public int DelayMs
        {
            get
            {
                return delayMs;
            }

            set
            {
                if (value == delayMs) return;
                delayMs = value;
                NotifyPropertyChanged("DelayMs");
                // A delay change raises ThresholdChanged as well, so subscribers to that one event
                // hear about both threshold and delay changes.
                if (ThresholdChanged != null)
                {
                    ThresholdChanged(this, EventArgs.Empty);
                }
            }
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Returns the on-trigger's Execute result. The fields are initialized inline and not
        /// reassigned in this class, so the null branch only acts as a guard.
        /// </summary>
        public bool TriggerOnEvent()
        {
            if (m_OnEventTrigger != null)
            {
                return m_OnEventTrigger.Execute();
            }

            return false;
        }

        public bool TriggerOffEvent()
        {
            if (m_OffEventTrigger != null)
            {
                return m_OffEventTrigger.Execute();
            }

            return false;
        }

        /// <summary>
        /// Each trigger carries the selected event ID (Guid.Empty when none), the enabled flag
        /// copied from IsEnabled, and a fixed Name that tells the two apart.
        /// </summary>
        private AudioMixerEventTrigger m_OnEventTrigger = new AudioMixerEventTrigger() { Name = "OnEvent" };
        private AudioMixerEventTrigger m_OffEventTrigger = new AudioMixerEventTrigger() { Name = "OffEvent" };
        private bool isEnabled;
        private bool isEnabledGlobally;
        private float macroThreshold;
        private int delayMs;

        /// <summary>
        /// Handlers are detached from the old names before being attached under the new prefix, so
        /// they stop reacting to the previous names. A null old value detaches nothing, and a null
        /// new prefix only detaches.
        /// </summary>
        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {
            base.ProcessShortcutsPrefixChanged(newValue, oldValue);
            var _sh = Shortcuts.Shortcuts.GetShortcuts();

            var value = ShortcutsPrefix;
            if (oldValue != null)
            {
                _sh.RemoveFromShortcut(oldValue + "_macro_data_onevent", OnSelectedOnEventShortcut);
                _sh.RemoveFromShortcut(oldValue + "_macro_data_offevent", OnSelectedOffEventShortcut);
                _sh.RemoveFromShortcut(oldValue + "_macro_data_is_enabled", OnIsEnabledShortcut);
                _sh.RemoveFromShortcut(oldValue + "_macro_data_is_enabled_globally", OnIsEnabledGloballyShortcut);
                _sh.RemoveFromShortcut(oldValue + "_macro_data_threshold", OnMacroThresholdShortcut);
                _sh.RemoveFromShortcut(oldValue + "_macro_data_delay", OnDelayMsShortcut);
            }
            if (value != null)
            {
                _sh.AttachToShortcut(ShortcutsPrefix + "_macro_data_onevent", OnSelectedOnEventShortcut);
                _sh.AttachToShortcut(ShortcutsPrefix + "_macro_data_offevent", OnSelectedOffEventShortcut);
                _sh.AttachToShortcut(ShortcutsPrefix + "_macro_data_is_enabled", OnIsEnabledShortcut);
                _sh.AttachToShortcut(ShortcutsPrefix + "_macro_data_is_enabled_globally", OnIsEnabledGloballyShortcut);
                _sh.AttachToShortcut(ShortcutsPrefix + "_macro_data_threshold", OnMacroThresholdShortcut);
                _sh.AttachToShortcut(ShortcutsPrefix + "_macro_data_delay", OnDelayMsShortcut);

                // Publishes the current values under the new names so the shortcut state matches
                // the model at once; the event selections go out as "[none]" or GUID strings.
                _sh.SetState(ShortcutsPrefix + "_macro_data_onevent", SelectedOnEvent);
                _sh.SetState(ShortcutsPrefix + "_macro_data_offevent", SelectedOffEvent);
                _sh.SetState(ShortcutsPrefix + "_macro_data_is_enabled", IsEnabled);
                _sh.SetState(ShortcutsPrefix + "_macro_data_is_enabled_globally", IsEnabledGlobally);
                _sh.SetState(ShortcutsPrefix + "_macro_data_threshold", MacroThreshold);
                _sh.SetState(ShortcutsPrefix + "_macro_data_delay", DelayMs);
            }
        }

        private void OnSelectedOnEventShortcut(object sender, ShortcutEventArgs e)
        {
            // A non-string value becomes null, which the setter treats as clearing the trigger.
            var value = e.Value as string;
            SelectedOnEvent = value;
            // Echoes the normalized value back; for example, "[NONE]" comes back as "[none]".
            Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_macro_data_onevent", SelectedOnEvent);
        }
        private void OnSelectedOffEventShortcut(object sender, ShortcutEventArgs e)
        {
            var value = e.Value as string;
            SelectedOffEvent = value;
            Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_macro_data_offevent", SelectedOffEvent);
        }
        private void OnIsEnabledShortcut(object sender, ShortcutEventArgs e)
        {
            // Values that are not a boxed bool are ignored, and no state is echoed.
            var value = e.Value as bool?;
            if (value != null)
            {
                // The property setter raises the change and updates the triggers' IsEnabled.
                IsEnabled = (bool)value;
                // Echoes the applied flag so the shortcut state matches the model.
                Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_macro_data_is_enabled", IsEnabled);
            }
        }

        private void OnIsEnabledGloballyShortcut(object sender, ShortcutEventArgs e)
        {
            // Same pattern as OnIsEnabledShortcut: only a boxed bool is applied.
            var value = e.Value as bool?;
            if (value != null)
            {
                // The property setter raises the change, so bound UI is notified.
                IsEnabledGlobally = (bool)value;
                Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_macro_data_is_enabled_globally", IsEnabledGlobally);
            }
        }
        private void OnMacroThresholdShortcut(object sender, ShortcutEventArgs e)
        {
            // Only a boxed float passes; a boxed double or int yields null and is ignored.
            var value = e.Value as float?;
            if (value != null)
            {
                // The property setter raises ThresholdChanged, so a remote threshold change re-arms
                // listeners.
                MacroThreshold = (float)value;
                // Echoes the stored threshold back to the shortcut state.
                Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_macro_data_threshold", MacroThreshold);
            }
        }
        private void OnDelayMsShortcut(object sender, ShortcutEventArgs e)
        {
            // Only a boxed int passes, and other numeric types are ignored. Any int, including a
            // negative one, is accepted as is.
            var value = e.Value as int?;
            if (value != null)
            {
                // The property setter raises the notifications; MINIMUM_TRIGGER_DELAY is not
                // applied here.
                DelayMs = (int)value;
                // Echoes the stored delay back to the shortcut state.
                Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_macro_data_delay", DelayMs);
            }
        }
    }
}
