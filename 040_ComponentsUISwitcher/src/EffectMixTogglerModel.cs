// The model of a pane's effects row, which switches the background between mixing (a keyer) and a live set.
using System;
using System.ComponentModel;
using System.Xml.Linq;
using Components.UI.LiveSetControls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;

namespace Components.UI.Switcher
{
    /// <summary>
    /// The FX/MIX toggle of a pane: in Dsk mode the background is mixed by its keyer model, in
    /// LiveSet mode it shows the live set. The comp presets are the keyer's transition presets;
    /// the selected one follows the keyer.
    /// </summary>
    public class EffectMixTogglerModel : INotifyPropertyChanged, IPreviewModeSupport
    {
        private SwitcherConfigurationMode _mode = SwitcherConfigurationMode.Dsk;
        private string _rowASelection = "black";
        private string _rowBSelection = "black";
        private bool _previewMode;
        private int _suspendCount;

        public EffectMixTogglerModel(SwitcherViewModel switcherViewModel, DskModel dskModel, LiveSetModel liveSetModel, int switcherIndex)
        {
            SwitcherViewModel = switcherViewModel;
            DskModel = dskModel;
            LiveSetModel = liveSetModel;
            SwitcherIndex = switcherIndex;
            ShortcutPrefix = "mix_effect";
            if (DskModel != null)
                DskModel.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "PresetIndex")
                        OnPropertyChanged("PresetIndex");
                };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ModeChanged;

        public SwitcherViewModel SwitcherViewModel { get; private set; }

        public DskModel DskModel { get; private set; }

        public LiveSetModel LiveSetModel { get; private set; }

        public int SwitcherIndex { get; private set; }

        public SwitcherConfigurationMode Mode
        {
            get { return _mode; }
            set
            {
                if (_mode == value)
                    return;
                _mode = value;
                OnPropertyChanged("Mode");
                if (!IsChangesLocked)
                    ModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public DskModel.TransitionPreset[] CompPresets => DskModel?.CompPresets ?? new DskModel.TransitionPreset[0];

        public int PresetIndex
        {
            get { return DskModel?.PresetIndex ?? -1; }
            set
            {
                if (DskModel == null || DskModel.PresetIndex == value)
                    return;
                DskModel.PresetIndex = value;
            }
        }

        /// <summary>The columns on the A and B rows (ids), which the live set shows as its sources.</summary>
        public string RowASelection
        {
            get { return _rowASelection; }
            set { if (_rowASelection != value) { _rowASelection = value; OnPropertyChanged("RowASelection"); } }
        }

        public string RowBSelection
        {
            get { return _rowBSelection; }
            set { if (_rowBSelection != value) { _rowBSelection = value; OnPropertyChanged("RowBSelection"); } }
        }

        public bool IsLoading { get; private set; }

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

        public bool PreviewMode
        {
            get { return _previewMode; }
            set
            {
                if (_previewMode == value)
                    return;
                _previewMode = value;
                if (DskModel != null)
                    DskModel.PreviewMode = value;
                if (LiveSetModel != null)
                    LiveSetModel.PreviewMode = value;
                OnPropertyChanged("PreviewMode");
            }
        }

        /// <summary>The mode and the selected preset, as saved with a preset.</summary>
        public XElement SaveState()
        {
            return new XElement("mix_effect",
                new XAttribute("mode", Mode.ToString()),
                new XAttribute("preset_index", PresetIndex));
        }

        public void LoadState(XElement state)
        {
            if (state == null)
                return;
            IsLoading = true;
            try
            {
                if (Enum.TryParse((string)state.Attribute("mode"), out SwitcherConfigurationMode mode))
                    Mode = mode;
                if (state.Attribute("preset_index") != null)
                    PresetIndex = (int)state.Attribute("preset_index");
            }
            finally
            {
                IsLoading = false;
            }
        }

        #region IShortcutProvider

        public IShortcutsService ShortcutsService { get; set; }

        public IShortcutProvider ParentShortcutsProvider
        {
            get { return SwitcherViewModel; }
            set { }
        }

        public string ShortcutPrefix { get; set; }

        public IShortcutProvider[] ShortcutProviderChildren => new IShortcutProvider[0];

        /// <summary>"set_mode" picks the mode by name ("Dsk" or "LiveSet"); "select_index" picks the preset.</summary>
        public ICommand[] Commands => new ICommand[]
        {
            new Command(this, "set_mode", state => { if (Enum.TryParse(state.Value as string, true, out SwitcherConfigurationMode mode)) Mode = mode; }, true),
            new Command(this, "select_index", state => PresetIndex = Convert.ToInt32(state.Value), true),
        };

        public void ShortcutsRegisterBegin() { }

        public void ShortcutsRegisterEnd() { }

        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
