/*
 * Drives a pair of control-surface shortcut LED rows from the audio mixer's live left and right
 * meter levels, for one audio source at a time. The AudioMixer setter seeds a list of named
 * sources, and StartVUTicking and StopVUTicking mark one entry active, store its two shortcut
 * names and column count, and start or stop a shared DispatcherTimer. On each tick, every flagged
 * entry's levels are looked up, turned into a count of lit LEDs and written as a bit mask to the
 * shortcuts. StopVUTicking also writes a single-bit state to both shortcuts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

using Components.UI.Shortcuts;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.AudioMixer;

namespace Modules.UI.Shortcut_Delegates.VUMetersToSurface
{
    public class VUMeterToCS
    {
        /// <summary>
        /// Timer period in milliseconds for refreshing the surface meters.
        /// </summary>
        private const double VU_METER_TIMER = 99.9;
        private readonly Shortcuts ms_shortcuts = Shortcuts.GetShortcuts();
        private IAudioMixer _audioMixer;
        public IAudioMixer AudioMixer
        {
            get { return _audioMixer; }
            // Appends one entry per source in the order master, each mixer input, aux1, phones,
            // all starting unflagged with empty shortcuts and zero columns. Entries are appended,
            // never cleared, so the list only fills from here.
            set
            {
                _audioMixer = value;

                var item = ("master", false, string.Empty, string.Empty, 0);
                _inputsLRShortcutsMapped.Add(item);
                foreach (string input_name in _audioMixer.InputNames)
                {
                    item = (input_name, false, string.Empty, string.Empty, 0);
                    _inputsLRShortcutsMapped.Add(item);
                }
                item = ("aux1", false, string.Empty, string.Empty, 0);
                _inputsLRShortcutsMapped.Add(item);
                item = ("phones", false, string.Empty, string.Empty, 0);
                _inputsLRShortcutsMapped.Add(item);
            }
        }

        /// <summary>
        /// Holds value tuples, so changing a field of an element read from the list does not change
        /// the list. Updates are therefore done by removing the element, editing the copy and
        /// adding it back, which also moves it to the end.
        /// </summary>
        private readonly List<(string input_name, bool vutick_flag, string left_shortcut, string right_shortcut, int surf_col_count)> _inputsLRShortcutsMapped;
        private readonly DispatcherTimer _vutimer;

        public VUMeterToCS()
        {
            _inputsLRShortcutsMapped = new List<(string input_name, bool vutick_flag, string left_shortcut, string right_shortcut, int surf_col_count)>();
            _vutimer = new DispatcherTimer();
            // DispatcherTimer raises Tick on the dispatcher thread, so the tick handler runs on
            // the same thread as the UI that owns this object.
            _vutimer.Interval = TimeSpan.FromMilliseconds(VU_METER_TIMER);
            _vutimer.Tick += Vutimer_Tick;
        }

        public void StartVUTicking(string audio_input, string left_shortcut, string right_shortcut, int surf_col_count, bool IgnoreIfAlreadyActive = true)
        {
            // With the timer running and IgnoreIfAlreadyActive true, the call returns with nothing
            // changed. Otherwise the current source is stopped first, which restores its shortcuts
            // and stops the timer before the new source is marked.
            if (_vutimer.IsEnabled)
            {
                if (IgnoreIfAlreadyActive) { return; }
                var active_source = RetrieveActiveAudioSource();
                StopVUTicking(active_source);
            }

            if (_inputsLRShortcutsMapped.Any(input => input.input_name.Equals(audio_input)))
            {
                var input_item = _inputsLRShortcutsMapped.FirstOrDefault(input => input.input_name.Equals(audio_input));
                // Remove-then-add is required because the tuple is a copy (see the list field). An
                // unknown audio_input leaves the list unchanged, but the timer is still started
                // below.
                if (input_item != default)
                {
                    _inputsLRShortcutsMapped.Remove(input_item);
                    input_item.vutick_flag = true;
                    input_item.left_shortcut = left_shortcut;
                    input_item.right_shortcut = right_shortcut;
                    input_item.surf_col_count = surf_col_count;
                    _inputsLRShortcutsMapped.Add(input_item);
                }
            }

            _vutimer.Start();
        }

        public void StopVUTicking(string audio_input)
        {
            if (_inputsLRShortcutsMapped.Any(input => input.input_name.Equals(audio_input)))
            {
                var input_item = _inputsLRShortcutsMapped.FirstOrDefault(input => input.input_name.Equals(audio_input));
                if (input_item != default)
                {
                    _inputsLRShortcutsMapped.Remove(input_item);
                    input_item.vutick_flag = false;
                    
                    _inputsLRShortcutsMapped.Add(input_item);
                    // Both shortcuts get 2 raised to the column count. For example, surf_col_count
                    // 8 gives 256, one bit just above the eight lowest bits that a tick can set.
                    ms_shortcuts.SetState(input_item.left_shortcut, (int)Math.Pow(2, input_item.surf_col_count));
                    ms_shortcuts.SetState(input_item.right_shortcut, (int)Math.Pow(2, input_item.surf_col_count));
                }
            }

            // Stops the shared timer even when audio_input was not found.
            _vutimer.Stop();
        }

        public void StopCurrentVUTicking()
        {
            // Finds the first flagged entry and stops it. When nothing is flagged the timer is
            // left as it is.
            string active_source = string.Empty;
            var current_source_found = _inputsLRShortcutsMapped.FirstOrDefault(input => input.vutick_flag);
            if (current_source_found != default) { active_source = current_source_found.input_name; }
            if (!string.IsNullOrEmpty(active_source))
            {
                StopVUTicking(active_source);
            }
        }

        /// <summary>
        /// Returns the input_name of the first flagged entry, or an empty string when none is
        /// flagged.
        /// </summary>
        public string RetrieveActiveAudioSource()
        {
            string active_source = string.Empty;
            var current_source_found = _inputsLRShortcutsMapped.FirstOrDefault(input => input.vutick_flag);
            if (current_source_found != default) { active_source = current_source_found.input_name; }
            return active_source;
        }

        private void Vutimer_Tick(object? sender, EventArgs e)
        {
            // Reads AudioMixer.VuLookup, so AudioMixer must be set before ticking starts with any
            // flagged entry.
            if (_inputsLRShortcutsMapped.Any(audio_source => audio_source.vutick_flag))
            {
                foreach (var audio_source in _inputsLRShortcutsMapped)
                {
                    if (audio_source.vutick_flag)
                    {
                        // Lookup keys are the source names with spaces removed. A source with no
                        // entry is skipped for this tick.
                        if (!AudioMixer.VuLookup.TryGetValue(audio_source.input_name.Replace(" ", string.Empty), out (double L, double R) value)) { continue; }
                        if (audio_source.surf_col_count != 0)
                        {
                            double linear_l = AudioUtilities.DBToRatio(value.L);
                            // Maps the level linearly from -60 upward over a span of 80 onto the
                            // column count, and clamps the result at zero. For example, L = -20
                            // with 8 columns gives (40 / 80) * 8 = 4.
                            int l_LEDs_lit = (int)Math.Max(Math.Floor((value.L - (-60)) / 80 * audio_source.surf_col_count), 0);

                            Int32 state_value = 0;
                            // Sets bits 0 through l_LEDs_lit, so 4 gives 1+2+4+8+16 = 31. Because
                            // bit 0 is always included, even a level clamped to 0 lights one LED.
                            for(int i = l_LEDs_lit; i >= 0; i--)
                            {
                                state_value += (int)Math.Pow(2, i);
                            }
                            ms_shortcuts.SetState(audio_source.left_shortcut, state_value);

                            double linear_r = AudioUtilities.DBToRatio(value.R);
                            int r_LEDs_lit = (int)Math.Max(Math.Floor((value.R - (-60)) / 80 * audio_source.surf_col_count), 0);
                            state_value = 0;
                            for (int i = r_LEDs_lit; i >= 0; i--)
                            {
                                state_value += (int)Math.Pow(2, i);
                            }
                            ms_shortcuts.SetState(audio_source.right_shortcut, state_value);
                        }
                        else
                        {
                            NxGenCS.AbstractFlex.DebuggerBreak();
                        }
                    }
                }
            }
        }
    }
}
