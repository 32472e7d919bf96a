/*
 * Holds the audio mixer's bindable state: the active and default presets, the preset list and
 * which VU meter scale is shown. The VU scale index stays in step with the shortcut named
 * audio_mixer_select_vu_label in both directions. Setting the index sends a scale string and
 * publishes it as state. Init subscribes a handler that turns incoming strings back into an index,
 * so Init must run before remote scale changes can arrive.
 */
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.WindowedControls;
using Framework.UI.Video;
using static FrameWork.Data.AudioMixer.ui_configuration;
using System.Collections.ObjectModel;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Describes behavior and representation logic of Audio mixer 4 component.
    /// </summary>
    public class AudioMixerConfiguration : RootViewModel
    {
        /// <summary>
        /// Configuration name that the parameterless constructor passes to the base state data.
        /// </summary>
        private const string DEFAULT_FC4NAME = "Components.UI.Audiomixer4";
        /// <summary>
        /// Gets/ sets active preset.
        /// </summary>
        [VmBinding]
        public Preset ActivePreset
        {
            get
            {
                return this._ActivePreset;
            }
            set
            {
                if (value == this._ActivePreset) return;
                this._ActivePreset = value;
                NotifyPropertyChanged("ActivePreset");
            }
        }

        [VmBinding]
        public Preset DefaultPreset
        {
            get
            {
                return this._DefaultPreset;
            }
            set
            {
                if (value == this._DefaultPreset) return;
                this._DefaultPreset = value;
                NotifyPropertyChanged("DefaultPreset");
            }
        }

        /// <summary>
        /// Gets / sets the index of vu label style.
        /// </summary>
        [VmBinding]
        public int SelectedVuLabelIndex
        {
            get
            {
                return _SelectedVuLabelIndex;
            }

            set
            {
                // When an incoming shortcut carries the scale already selected, this guard returns
                // before anything is sent or published again.
                if (value == _SelectedVuLabelIndex) return;
                _SelectedVuLabelIndex = value;
                NotifyPropertyChanged("SelectedVuLabelIndex");
                // Maps 0 to "dbvu", 1 to "dbfs" and any other value, including negatives or 3, to
                // "dbu"; for example, index 1 sends "dbfs". The state update below and Init use
                // the same mapping.
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("audio_mixer_select_vu_label", _SelectedVuLabelIndex == 0 ? "dbvu" : (_SelectedVuLabelIndex == 1 ? "dbfs" : "dbu"));
                Shortcuts.Shortcuts.GetShortcuts().SetState("audio_mixer_select_vu_label", _SelectedVuLabelIndex == 0 ? "dbvu" : (_SelectedVuLabelIndex == 1 ? "dbfs" : "dbu"));
            }
        }

        [VmBinding("PresetsList")]
        public ObservableCollection<Preset> Presets
        {
            get
            {
                return this._Presets;
            }
            set
            {
                if (value == this._Presets) return;
                this._Presets = value;
                NotifyPropertyChanged("Presets");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioMixerConfiguration"/> class for the specified configuration name.
        /// </summary>
        public AudioMixerConfiguration(string fcName) : base(new IVmStateData[] { new VmStateData<Builder>(fcName) })
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioMixerConfiguration"/> class.
        /// </summary>
        public AudioMixerConfiguration() : this(DEFAULT_FC4NAME)
        {
        }

        public override void Init()
        {
            // Base initialization runs first. The handler is then attached and the current scale
            // published, so listeners see "dbvu" for the default index 0 before any change.
            base.Init();
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("audio_mixer_select_vu_label", OnSetAudioFadeByFramesOrTime);
            Shortcuts.Shortcuts.GetShortcuts().SetState("audio_mixer_select_vu_label", _SelectedVuLabelIndex == 0 ? "dbvu" : (_SelectedVuLabelIndex == 1 ? "dbfs" : "dbu"));
        }
        private Preset _ActivePreset;
        private Preset _DefaultPreset;
        private int _SelectedVuLabelIndex = 0;

        private ObservableCollection<Preset> _Presets;

        /// <summary>
        /// Handles the audio_mixer_select_vu_label shortcut. "dbvu", "dbfs" and "dbu" become
        /// indexes 0, 1 and 2 through the property, so the setter's notify, send and state steps
        /// all run. Null, non-string, empty or unrecognized values leave the index unchanged.
        /// </summary>
        private void OnSetAudioFadeByFramesOrTime(object sender, ShortcutEventArgs e)
        {
            var value = e.Value as string; 
            if (value != null && !string.IsNullOrEmpty(value))
            {
                if (ControlsHelper.FastEquals(value, "dbvu", true))
                {
                    SelectedVuLabelIndex = 0;
                    return;
                }
                if (ControlsHelper.FastEquals(value, "dbfs", true))
                {
                    SelectedVuLabelIndex = 1;
                    return;
                }
                if (ControlsHelper.FastEquals(value, "dbu", true))
                {
                    SelectedVuLabelIndex = 2;
                    return;
                }
            }
        }
    }
}
