/*
 * Holds the row of transition presets for playlist playback and the state of the one that is
 * selected. The host hands over the shared preset list through SendPresetLists. Setting
 * TransitionType or Presets fills each preset's Path, using either the given file or a default
 * effect file. Setting SelectedIndex marks the chosen preset, copies its effect details into the
 * Effect* and TransitionName properties and raises SelectedIndexChanged. PresetList must be
 * assigned before any of these setters run, because each of them indexes or counts it.
 */
using Components.UI.Publishing;
using Components.UI.Services;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Modules2.Replay.WPF
{
    public partial class PlaylistTransition : UserControl
    {
        private eTransitionTypes _transitionType = eTransitionTypes.OnlyCut;
        private int _selectedIndex = -1;
        public event EventHandler SelectedIndexChanged;

        public PlaylistTransition()
        {
            // The static flag is set before InitializeComponent, so it is already in place while
            // the XAML content is being built.
            Onyx_Preset.HasCut = true;
            InitializeComponent();
        }

        public eTransitionTypes TransitionType
        {
            get => _transitionType;
            set
            {
                if (_transitionType == value)
                {
                    return;
                }
                _transitionType = value;
                // Passing an all-empty array makes the Presets setter fall back to the default
                // file for every slot, so a type change reloads the defaults that belong to the
                // new type.
                Presets = new string[PresetList.Count];
            }
        }

        public string[] Presets
        {
            get => PresetList.Select(x => x.Path).ToArray();
            set
            {
                // Default effect names are resolved against the directory two levels above the
                // first configured effects directory. The CutWithFade type uses a different
                // effects directory from the other types.
                var initialValue = Components.UI.Config.DirectoryProperties.GetFirstDirectory(TransitionType == eTransitionTypes.CutWithFade ? Components.UI.Config.DirectoryProperties.ShortcutType.SPORTPAK_TRANSITION_EFFECTS_DIRECTORY : Components.UI.Config.DirectoryProperties.ShortcutType.TRANSITION_EFFECTS_DIRECTORY);
                DirectoryInfo info = Directory.GetParent(initialValue);
                if (info != null)
                {
                    initialValue = info.Parent.FullName;
                }

                string[] defaults = TransitionType == eTransitionTypes.CutWithFade ? Defaults.PlaylistTransitionEffects : Defaults.OverlayEffects;

                // Only min(value.Length, PresetList.Count) slots are touched. For example, three
                // paths given for five presets update slots 0 to 2 and leave slots 3 and 4
                // unchanged.
                for (int i = 0; i < value.Length && i < PresetList.Count; ++i)
                {
                    if (!string.IsNullOrEmpty(value[i]) && File.Exists(value[i]))
                    {
                        PresetList[i].Path = value[i];
                    }
                    else
                    {
                        // A slot with no usable given file takes defaults[i] joined to the base
                        // directory. The Path becomes null when there is no default name for that
                        // slot or the default file does not exist.
                        string effectFilePath = i < 0 || i >= defaults.Length || string.IsNullOrEmpty(defaults[i]) ? null : Path.Combine(initialValue, defaults[i]);
                        PresetList[i].Path = string.IsNullOrEmpty(effectFilePath) || !File.Exists(effectFilePath) ? null : effectFilePath;
                    }
                }
            }
        }
        public List<Onyx_TransitionPreset> PresetList;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // Selection flags are cleared only on a real change. Setting the same index again
                // still re-marks the preset, refreshes the effect info and raises the event.
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    foreach (var preset in PresetList)
                    {
                        preset.IsSelected = false;
                    }
                }
                if (_selectedIndex >= 0 && _selectedIndex < PresetList.Count)
                {
                    PresetList[_selectedIndex].IsSelected = true;
                }
                if (value >= 0 && value < PresetList.Count)
                {
                    UpdateEffectInfo();
                }
                OnIndexChanged();
            }
        }

        private void UpdateEffectInfo()
        {
            var preset = this.PresetList[this.SelectedIndex];
            preset.IsSelected = true;
            this.EffectPath = preset.Path;
            this.EffectDuration = preset.Duration;
            this.EffectAudioFilePath = preset.AudioPathFwd;
            this.EffectReverseAudioFilePath = preset.AudioPathRev;
            this.TransitionName = preset.TransitionName;
        }

        public string EffectPath { get; set; }
        public double EffectDuration { get; set; }
        public string EffectAudioFilePath { get; set; }
        public string EffectReverseAudioFilePath { get; set; }
        public string TransitionName { get; set; }
        /// <summary>
        /// Both flags read the selected preset directly, so they require SelectedIndex to be a
        /// valid index into PresetList.
        /// </summary>
        public bool IsFade => this.PresetList[this.SelectedIndex].IsFade;
        public bool IsCut => this.PresetList[this.SelectedIndex].IsCut;

        private void OnIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, new EventArgs());
            }
        }
        public void SendPresetLists(List<Onyx_TransitionPreset> Presets) => PresetList = Presets;
    }
}
