/*
 * Hosts nine transition slots and tracks the selected one, copying that slot's effect path,
 * duration and audio paths into the Effect* properties whenever the selection or the selected
 * slot's file changes. Files reach the slots three ways: the Presets array fills them in bulk with
 * fallbacks to default effects, SetEffect and SetPreset set one slot from code, and Browse asks
 * the user through a file browser. SetEffect and Browse raise PresetChanged with the zero-based
 * slot index, and moving SelectedIndex to a valid slot raises IndexChanged. The static helpers
 * resolve default effect names against the configured shortcut folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Framework.UI;
using Components.UI.Config;
using Components.UI.VideoControls.Interfaces;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Transition management control.
    /// </summary>
    public partial class Onyx_TransitionCombo : UserControl
    {
        /// <summary>
        /// The index in these args is the zero-based array position, while Preset.Index is
        /// one-based.
        /// </summary>
        public event EventHandler<PresetChangedEventArgs> PresetChanged;
        public event EventHandler IndexChanged;

        public static readonly DependencyProperty BrowseVirtualSetsProperty
            = DependencyProperty.Register(
                nameof(BrowseVirtualSets),
                typeof(bool),
                typeof(Onyx_TransitionCombo),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsLoadingTransitionProperty
            = DependencyProperty.Register(
                nameof(IsLoadingTransition),
                typeof(bool),
                typeof(Onyx_TransitionCombo),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty TransitionTypeProperty
            = DependencyProperty.Register(
                nameof(TransitionType),
                typeof(eTransitionTypes),
                typeof(Onyx_TransitionCombo),
                new PropertyMetadata(eTransitionTypes.None));

        public event EventHandler<LoadLivesetEventArgs> LivesetLoaded;

        /// <summary>
        /// Starts at -1, meaning no slot; the change callback ignores any value outside the nine
        /// slots.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty
            = DependencyProperty.Register(
                nameof(SelectedIndex),
                typeof(int),
                typeof(Onyx_TransitionCombo),
                new PropertyMetadata(-1, DP_SelectedIndexChanged));

        public static readonly DependencyProperty ShowTitleProperty
            = DependencyProperty.Register(
                nameof(ShowTitle),
                typeof(bool),
                typeof(Onyx_TransitionCombo),
                new PropertyMetadata(true));

        /// <summary>
        /// Copy of the last accepted selection, kept by the change callback.
        /// </summary>
        private int _selectedIndex = -1;

        /// <summary>
        /// The array last assigned to Presets, returned as given rather than rebuilt from the
        /// slots.
        /// </summary>
        private string[] _presets;

        public Onyx_TransitionCombo()
        {
            // Slots are built before InitializeComponent so they already exist when the XAML is
            // loaded; nine slots give Index 1 to 9.
            PresetItems = Enumerable.Range(0, 9).Select(i => new Preset(i)).ToArray();
            InitializeComponent();

            // In the designer the constructor stops here and CanOpenPopup stays false.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            CanOpenPopup = true;
        }
        /// <summary>
        /// Read by the Presets setter to pick which default list fills empty slots, so set it
        /// before assigning Presets.
        /// </summary>
        public eTransitionTypes TransitionType
        {
            get { return (eTransitionTypes)GetValue(TransitionTypeProperty); }
            set { SetValue(TransitionTypeProperty, value); }
        }
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        public bool ShowTitle
        {
            get { return (bool)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        private void UpdateEffectInfo()
        {
            // Leaves the Effect* properties untouched when nothing valid is selected, e.g. when
            // SelectedIndex is -1.
            if (PresetItems == null || SelectedIndex < 0 || SelectedIndex >= PresetItems.Length) return;
            var preset = PresetItems[SelectedIndex];
            EffectPath = preset.Filename;
            EffectDuration = preset.Duration;
            EffectAudioFilePath = preset.AudioPathFwd;
            EffectReverseAudioFilePath = preset.AudioPathRev;
        }

        /// <summary>
        /// SelectedIndex must be a valid slot, since it is used directly as the array index; fade
        /// and cut slots are left alone.
        /// </summary>
        public void SetEffect(string path)
        {
            var preset = PresetItems[SelectedIndex];
            if (preset.IsFade || preset.IsCut) return;
            preset.Filename = path;
            UpdateEffectInfo();
            // Unlike SetPreset, this always raises PresetChanged, even when the path was unchanged
            // and the slot did nothing.
            OnPresetChanged(SelectedIndex, path);
        }

        /// <summary>
        /// Sets a slot from code without raising PresetChanged. Only fade slots are skipped, and an
        /// unchanged path does nothing.
        /// </summary>
        public void SetPreset(int index, string path)
        {
            var preset = PresetItems[index];
            if (preset.IsFade) return;
            if (preset.Filename != path)
            {
                preset.Filename = path;
                if (index == SelectedIndex)
                {
                    UpdateEffectInfo();
                }
            }
        }

        /// <summary>
        /// Copies of the selected slot's data, filled by UpdateEffectInfo.
        /// </summary>
        public string EffectPath { get; private set; }

        public double EffectDuration { get; private set; }

        public string EffectAudioFilePath { get; private set; }

        public string EffectReverseAudioFilePath { get; private set; }

        public int PresetCount
        {
            get
            {
                return PresetItems.Length;
            }
        }

        public bool HasAnimationDefaults { get; set; }

        /// <summary>
        /// Turns default effect names into full paths. For each entry from index 2 on, the first
        /// shortcut folder holding that file wins, e.g. entry Wipe.trans with folders A and B,
        /// where only B\Wipe.trans exists, becomes B\Wipe.trans. The first two entries and names
        /// found nowhere keep their values.
        /// </summary>
        public static string[] GetDefaultTransitions(bool background)
        {
            var frontends = DirectoryProperties.GetDirectories(background ? DirectoryProperties.ShortcutType.Virtual_sets : DirectoryProperties.ShortcutType.Transitions);
            var retVal = background ? Defaults.BackgroundEffects : Defaults.OverlayEffects;
            for (int i = 2; i < retVal.Length; i++)
            {
                foreach (var front in frontends)
                {
                    string checkPth = System.IO.Path.Combine(front, retVal[i]);
                    if (File.Exists(checkPth))
                    {
                        retVal[i] = checkPth;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same resolution for the 3Play lists. With backgroundAnimation the search starts at index
        /// 1 and uses the Background_3play folders; otherwise it starts at 2 and uses the virtual
        /// set folders.
        /// </summary>
        public static string[] GetDefaultTransitionsFor3Play(bool backgroundAnimation)
        {
            var front_ends = DirectoryProperties.GetDirectories(backgroundAnimation ? DirectoryProperties.ShortcutType.Background_3play : DirectoryProperties.ShortcutType.Virtual_sets);
            var retVal = backgroundAnimation ? Defaults.BackgroundAndAnimationEffects : Defaults.BackgroundEffects;
            for (int i = backgroundAnimation ? 1 : 2; i < retVal.Length; i++)
            {
                foreach (var front in front_ends)
                {
                    string checkPth = System.IO.Path.Combine(front, retVal[i]);
                    
                    if (File.Exists(checkPth))
                    {
                        retVal[i] = checkPth;
                        break;
                    }
                }
            }
            return retVal;
        }

        public string[] Presets
        {
            get { return _presets; }
            set
            {
                _presets = value;
                int i = 0;
                IEnumerable<string> parentSets = new List<string>();
                string[] defaults = null;
                // Parent folders are searched only for background-and-animation with animation
                // defaults. In every other case parentSets stays empty, so any listed file that is
                // missing empties its slot.
                if (TransitionType == eTransitionTypes.BACKGROUND_AND_ANIMATION && HasAnimationDefaults)
                {
                    parentSets = DirectoryProperties.GetDirectories(TransitionType == eTransitionTypes.BACKGROUND_AND_ANIMATION ? DirectoryProperties.ShortcutType.Background_3play : DirectoryProperties.ShortcutType.Virtual_sets).Select(tp =>
                    {
                        // Each shortcut folder is replaced by its grandparent, and defaults are
                        // searched below that folder; a folder with no grandparent is used as it
                        // is.
                        return Directory.GetParent(tp)?.Parent?.FullName ?? tp;
                    });
                    defaults = TransitionType == eTransitionTypes.BACKGROUND_AND_ANIMATION ? Defaults.BackgroundAndAnimationEffects : Defaults.BackgroundEffects;
                }
                else
                {
                    defaults = TransitionType == eTransitionTypes.BACKGROUND ? Defaults.BackgroundEffects : Defaults.OverlayEffects;
                }
                // Walks as many slots as both arrays allow. Slots past the end of value keep their
                // files, and a null value changes no slot.
                if (PresetItems != null && value != null)
                {
                    while (i < value.Length && i < PresetItems.Length)
                    {
                        // A listed file that exists is used as is; anything else falls back to the
                        // default name at the same position.
                        if (!string.IsNullOrEmpty(value[i]) && File.Exists(value[i]))
                        {
                            PresetItems[i].Filename = value[i];
                        }
                        else
                        {
                            // The first parent folder holding the default wins, e.g. parent D:\R
                            // with default X.trans gives D:\R\X.trans when that file exists,
                            // otherwise null.
                            string defaultPath = string.IsNullOrEmpty(defaults[i]) || i < 0 ? null : parentSets.Select(path => Path.Combine(path, defaults[i])).Where(p => File.Exists(p)).FirstOrDefault();
                            PresetItems[i].Filename = string.IsNullOrEmpty(defaultPath) || !File.Exists(defaultPath) ? null : defaultPath;
                        }
                        i++;
                    }
                }
                // Refreshes Effect* in case the selected slot was among those reassigned.
                UpdateEffectInfo();
            }
        }

        private static void DP_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as Onyx_TransitionCombo;
            int value = (int)e.NewValue;
            // A value outside the slots is dropped before anything else, so no IndexChanged is
            // raised for -1.
            if (ctrl.PresetItems == null || value < 0 || value >= ctrl.PresetItems.Length) return;
            if (ctrl._selectedIndex != value)
            {
                ctrl._selectedIndex = value;
            }
            if (value >= 0 && value < ctrl.PresetItems.Length)
            {
                ctrl.UpdateEffectInfo();
            }
            // Raised after the Effect* copy, so handlers already read the new slot's data.
            ctrl.OnIndexChanged();
        }


        #region BrowseVirtualSets
        public bool BrowseVirtualSets
        {
            get => (bool)GetValue(BrowseVirtualSetsProperty);
            set => SetValue(BrowseVirtualSetsProperty, value);
        }
        #endregion
        #region IsLoadingTransition
        public bool IsLoadingTransition
        {
            get => (bool)GetValue(IsLoadingTransitionProperty);
            set => SetValue(IsLoadingTransitionProperty, value);
        }
        #endregion
        /// <summary>
        /// The selected slot's icon, or null when nothing is selected.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                if (SelectedIndex >= 0 && SelectedIndex < PresetItems.Length)
                {
                    return PresetItems[SelectedIndex].IconImageSource;
                }
                return null;
            }
        }
        public void Browse()
        {
            // Slot 0 is excluded as well as out-of-range selections, so Browse on the first slot
            // does nothing.
            if (SelectedIndex <= 0 || SelectedIndex >= PresetItems.Length) return;
            Browse(PresetItems[SelectedIndex]);
        }

        /// <summary>
        /// Lets the user choose the slot's effect file (a virtual set when BrowseVirtualSets); the
        /// choice goes in the slot as SetEffect puts it, and PresetChanged tells of it. The fade
        /// and cut slots keep their fixed behaviour.
        /// </summary>
        private void Browse(Preset preset)
        {
            if (preset == null || preset.IsFade || preset.IsCut)
                return;
            TransitionFileBrowser.Open(this, BrowseVirtualSets, (sender, e) =>
            {
                // Exactly one asset with a file name is accepted; any other result is ignored.
                if (e.ListOfAssets.Count != 1 || string.IsNullOrEmpty(e.ListOfAssets[0].Filename))
                    return;
                string path = e.ListOfAssets[0].Filename;
                // The index is looked up when the browser answers, since the selection may have
                // moved while it was open. The event then reports this slot, not the selected one.
                int index = Array.IndexOf(PresetItems, preset);
                preset.Filename = path;
                if (index == SelectedIndex)
                    UpdateEffectInfo();
                OnPresetChanged(index, path);
            });
        }

        /// <summary>
        /// The array of nine slots, set once in the constructor.
        /// </summary>
        public Preset[] PresetItems { get; private set; }

        /// <summary>
        /// Both raisers do nothing without subscribers.
        /// </summary>
        protected virtual void OnPresetChanged(int index, string path)
        {
            if (PresetChanged == null) return;
            PresetChanged(this, new PresetChangedEventArgs(index, path));
        }
        protected virtual void OnIndexChanged()
        {
            if (IndexChanged == null) return;
            IndexChanged(this, new EventArgs());
        }
        /// <summary>
        /// Takes the slot as a plain object; anything that is not a Preset becomes null and is
        /// ignored by Browse.
        /// </summary>
        private void Preset_Set(object preset)
        {
            Browse(preset as Preset);
        }
        /// <summary>
        /// Set true at construction outside the designer.
        /// </summary>
        public bool CanOpenPopup { get; set; }
    }
    
    /// <summary>
    /// Index is the zero-based slot and Path the new file, both fixed at construction.
    /// </summary>
    public class PresetChangedEventArgs : EventArgs
    {
        public PresetChangedEventArgs(int index, string path)
        {
            Index = index;
            Path = path;
        }
        public int Index { get; private set; }
        public string Path { get; private set; }
    }


    public class LoadLivesetEventArgs : EventArgs
    {
        public string Path { get; set; }
    }
}
