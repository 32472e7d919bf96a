/*
 * Code-behind for a WPF control that shows one output stream's fader, mute, solo and config gear.
 * Assigning Output runs a change callback that reads feature settings and the stream's flags to
 * decide whether the gear is shown. The constructor widens the fader when a setting asks for it.
 * Button and fader handlers act on the bound stream and forward its state to the shortcut macro
 * system, under names built from the stream's ShortcutsPrefix, so Output must be set before any of
 * them fire.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Components.UI.AudioMixer
{
    using Shortcuts = Components.UI.Shortcuts.Shortcuts;

    public partial class OutputPane : UserControl
    {
        /// <summary>
        /// Changing this property runs OnOutputStreamChanged, which recomputes ShowConfigGear for
        /// the new stream.
        /// </summary>
        public static readonly DependencyProperty OutputProperty =
            DependencyProperty.Register("Output", typeof(OutputStream), typeof(OutputPane),
                new PropertyMetadata(null, OnOutputStreamChanged));

        public static readonly DependencyProperty OutputFaderWidthProperty =
            DependencyProperty.Register("OutputFaderWidth", typeof(int), typeof(OutputPane),
                new PropertyMetadata(64));

        public static readonly DependencyProperty ShowConfigGearProperty =
            DependencyProperty.Register("ShowConfigGear", typeof(bool), typeof(OutputPane),
                new PropertyMetadata(true));

        public OutputStream Output
        {
            get => (OutputStream)GetValue(OutputProperty);

            set => SetValue(OutputProperty, value);
        }

        public int OutputFaderWidth
        {
            get => (int)GetValue(OutputFaderWidthProperty);

            set => SetValue(OutputFaderWidthProperty, value);
        }

        public bool ShowConfigGear
        {
            get => (bool)GetValue(ShowConfigGearProperty);

            set => SetValue(ShowConfigGearProperty, value);
        }

        public OutputPane()
        {
            InitializeComponent();

            // The setting is compared case-insensitively, so "TRUE" also selects the wide fader;
            // any other value keeps the metadata default of 64.
            if (FrameWork.Versions.CLR.Access.Setting("/features/wide_mixer_faders").Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                OutputFaderWidth = 92;
            }
        }

        static void OnOutputStreamChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var outputPane = sender as OutputPane;

            // Clearing Output to null leaves ShowConfigGear at its previous value.
            if (outputPane == null || outputPane.Output == null) return;

            var outOut = FrameWork.Versions.CLR.Access.Setting("/features/audio_outputs_out_to_ext").Equals("true");
            var outAll = FrameWork.Versions.CLR.Access.Setting("/features/audio_outputs_out_to_ext_all_outputs").Equals("true");
            // Example: ext flag on, all-outputs flag off, Id "aux2" gives false here, so the gear
            // shows only if the stream has advanced config or supports AGC; Id "master" gives
            // true.
            var outAllOrGeneric = outOut && (outAll || outputPane.Output.Id == "master" || outputPane.Output.Id == "aux1");

            outputPane.ShowConfigGear = outAllOrGeneric || outputPane.Output.HasAdvConfig || outputPane.Output.SupportsAgc;
        }

        protected void OnGearClicked(object sender, RoutedEventArgs args)
        {
            // If sender is not a FrameworkElement, PlacementTarget is null.
            Output.TriggerConfigRequest(new AudioConfigRequestEventArgs { PlacementTarget = sender as FrameworkElement, AudioStream = Output });
        }

        // Hide Audio Output Talkback button in minimized form factors
        protected void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // An ActualHeight of 199 collapses the button so it takes no layout space; 200 or more
            // shows it again.
            if (ActualHeight < 200)
            {
                solo_talk.Visibility = Visibility.Collapsed;
            }
            else
            {
                solo_talk.Visibility = Visibility.Visible;
            }
        }

        public int RenderVus()
        {
            return Fader.UpdateRender();
        }

        private void OnMuteClicked(object sender, RoutedEventArgs e) =>
            Shortcuts.GetShortcuts().SendShortcutToMacro(
                $"{Output.ShortcutsPrefix}_mute", Output.Mute);

        private void OnVolumeChanged(object sender, DpEventArgs e) =>
            Shortcuts.GetShortcuts().SendShortcutToMacro(
                $"{Output.ShortcutsPrefix}_volume", Output.FaderLevelDb);

        private void OnSoloClicked(object sender, RoutedEventArgs e)
        {
            var multiselectActive = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            // Set before Solo is toggled, so the flag already holds the current Ctrl state when
            // Solo changes.
            Output.MultiselectActive = multiselectActive;
            Output.Solo = !Output.Solo;

            // With Ctrl held, one shared macro receives the stream's Id; otherwise the per-stream
            // macro receives the new Solo value.
            if (multiselectActive) Shortcuts.GetShortcuts().SendShortcutToMacro("audiomixer_solo", Output.Id);
            else Shortcuts.GetShortcuts().SendShortcutToMacro(
                $"{Output.ShortcutsPrefix}_solo", Output.Solo);
        }
    }
}
