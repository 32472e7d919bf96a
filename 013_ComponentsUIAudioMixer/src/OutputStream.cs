/*
 * Holds one output stream's level, mute, solo, noise gate, AGC, EQ and compressor settings. It
 * raises OutputChanged when the level, mute or solo changes or when the attached Eq or Compressor
 * reports a change, and it mirrors those values into shared shortcut state under ShortcutsPrefix.
 * Assigning a prefix attaches a relative volume shortcut and, once per Id across all instances, an
 * audio fade shortcut. A fade maps the current and target levels onto a 0–1.2 position scale,
 * splits the distance into a fixed number of steps, and then either jumps to the end or plays the
 * steps through UpateFader on a periodic task tied to _cts. A VU level above 19.8 latches a
 * clipping warning, which a 3-second timer clears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Components.UI.Config;
using Components.UI.Controls.Utilities;
using Components.UI.Shortcuts;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.AudioMixer;
using Timer = System.Timers.Timer;

namespace Components.UI.AudioMixer
{
    using Shortcuts = Components.UI.Shortcuts.Shortcuts;

    /// <summary>
    /// Most setters return early when the new value equals the stored one, so notifications,
    /// OutputChanged and shortcut state updates follow only real changes.
    /// </summary>
    public class OutputStream : ViewModel, IAudioStream
    {
        private string _Id;
        private int _Index;
        private float _FaderLevelDb;
        private bool _Mute;
        private bool _Solo;
        private float _NoiseGateThreshold;
        private bool _IsNoiseGateEnabled;
        private string _DisplayName;
        private bool _SupportsAgc;
        private bool _IsAgcEnabled;
        private bool _SoloToggleEnabled = true;
        private Eq _Eq;
        private Compressor _Compressor;
        /// <summary>
        /// Both meters start at -60, the bottom of the fader range, so a fresh stream shows no
        /// signal and no clipping.
        /// </summary>
        private double _Vu1Level = -60.0;
        private double _Vu2Level = -60.0;
        private bool _HideUi;
        private bool _HasAdvConfig = true;
        private bool _ShowClippingWarning;
        /// <summary>
        /// Created on the first clipping warning and reused afterwards; its Elapsed handler clears
        /// the warning.
        /// </summary>
        private Timer _ClippingTimer;
        /// <summary>
        /// Raised by Solo when this stream is soloed outside multi-select, so listeners can clear
        /// every other solo.
        /// </summary>
        public event EventHandler<ClearSoloEventArgs> ClearAllSolosButThis;
        public event EventHandler<AudioConfigRequestEventArgs> RequestAudioConfig;
        /// <summary>
        /// Raised with ChangedType.All for level, mute and solo changes, and with
        /// ChangedType.AdvancedAudio when the attached Eq or Compressor reports a change.
        /// </summary>
        public event EventHandler<AudioConfigChangedEventArgs> OutputChanged;
        /// <summary>
        /// Triggered when automatic gain control settings change.
        /// </summary>
        public event EventHandler<EventArgs> AgcSettingChanged;

        static OutputStream()
        {
        }

        public OutputStream(RootViewModel owner, ViewModel parent) : base(owner, parent)
        {
        }

        public override void Init()
        {
            base.Init();

            // Pads Eq.Bands to at least seven entries, setting each new entry to 1; an Eq that
            // already has seven or more bands is left alone. Eq is dereferenced here, so it must
            // be non-null once base.Init returns.
            while (Eq.Bands.Count < 7)
            {
                Eq.AddDefaultItemToList(nameof(Eq.Bands));

                Eq.Bands[Eq.Bands.Count - 1] = 1;
            }
        }

        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {
            base.ProcessShortcutsPrefixChanged(newValue, oldValue);

            Shortcuts shortcuts = Shortcuts.GetShortcuts();

            // Detach from the previous prefix's shortcut first, so an old prefix no longer adjusts
            // this fader; a null old value means nothing was attached.
            if (oldValue != null)
            {
                shortcuts.RemoveFromShortcut(oldValue + "_adjust_volume", OnAdjustVolume);
            }

            if (ShortcutsPrefix != null)
            {
                shortcuts.AttachToShortcut(ShortcutsPrefix + "_adjust_volume", OnAdjustVolume);

                // Seed the shortcut state under the new prefix with the current values, because
                // the setters only push state when a value changes.
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_volume", FaderLevelDb);
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_mute", Mute);
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_solo", Solo);
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_noisegate_level", NoiseGateThreshold);
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_enable_noisegate", IsNoiseGateEnabled);

                // Each non-null prefix gets a fresh source for fades. The shutdown handler reads
                // _cts when it runs, so it cancels and disposes whichever source is current at
                // dispatcher shutdown.
                _cts = new CancellationTokenSource();
                System.Windows.Application.Current.Dispatcher.ShutdownFinished += (c, e) =>
                {
                    _cts?.Cancel();
                    _cts?.Dispose();
                };
                // _noRepeats is static and keyed by the lower-cased Id, so the fade shortcut is
                // attached once per Id across all instances and prefix changes. A second stream
                // with the same Id, in any casing, gets no handler of its own. Id must be non-null
                // here because ToLower is called on it.
                if (_noRepeats.Add(Id.ToLower()))
                {
                    Shortcuts.GetShortcuts().AttachToShortcut($"{Id.ToLower()}_audiofade", OnSetAudioFadeByFramesOrTime);
                }
            }
        }

        /// <summary>
        /// Fader ID.
        /// </summary>
        [VmBinding]
        public string Id
        {
            get => _Id;
            set
            {
                if (value == _Id)
                {
                    return;
                }
                _Id = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Fader index.
        /// </summary>
        [VmBinding]
        public int Index
        {
            get => _Index;
            set
            {
                if (value == _Index)
                {
                    return;
                }
                _Index = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Fader level in db.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_volume")]
        public float FaderLevelDb
        {
            get => _FaderLevelDb;
            set
            {
                // Captured before clamping so the IsSilent check below can tell whether the
                // previous level was at the floor.
                float oldValue = _FaderLevelDb;
                // The early return compares the unclamped value, so a value past the limits still
                // runs the rest of the setter even when it clamps to the stored level.
                if (value == _FaderLevelDb)
                {
                    return;
                }
                // Positive values are capped at +20 dB, negative ones are floored at -60 dB, and
                // zero passes through; 25 becomes 20 and -75 becomes -60.
                if (Math.Sign(value) == 1)
                {
                    _FaderLevelDb = Math.Min(value, 20);
                }
                else if (Math.Sign(value) == -1)
                {
                    _FaderLevelDb = Math.Max(value, -60);
                }
                else
                {
                    _FaderLevelDb = value;
                }
                NotifyPropertyChanged();
                // IsSilent depends on the level only below -59.8 dB, so it is re-notified only
                // when the old or new level is at or below that point. A move from -30 to -10
                // skips it; a move from -60 to -50 raises it.
                if (oldValue <= -59.8 || _FaderLevelDb <= -59.8)
                {
                    NotifyPropertyChanged(nameof(IsSilent));
                }
                ProcessOutputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_volume", value);
            }
        }

        /// <summary>
        /// Mute status.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_mute")]
        public bool Mute
        {
            get => _Mute;
            set
            {
                if (value == _Mute)
                {
                    return;
                }
                _Mute = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsSilent));
                ProcessOutputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_mute", value);
            }
        }

        /// <summary>
        /// Solo status.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_solo")]
        public bool Solo
        {
            get => _Solo;
            set
            {
                if (value == _Solo)
                {
                    return;
                }
                _Solo = value;
                NotifyPropertyChanged();
                ProcessOutputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_solo", value);
                // Turning solo on outside multi-select asks listeners to clear every other solo,
                // which makes solo exclusive by default; turning solo off never raises the event.
                if (_Solo && !MultiselectActive)
                {
                    ClearAllSolosButThis?.Invoke(this, new ClearSoloEventArgs());
                }
                // MultiselectActive covers a single real Solo change: it is cleared right after
                // the first change it lets through.
                if (MultiselectActive)
                {
                    MultiselectActive = false;
                }
            }
        }

        /// <summary>
        /// Noise gate threshold in db.
        /// </summary>
        [VmBinding]
        public float NoiseGateThreshold
        {
            get => _NoiseGateThreshold;
            set
            {
                if (value == _NoiseGateThreshold)
                {
                    return;
                }
                _NoiseGateThreshold = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Noise gate enable.
        /// </summary>
        [VmBinding]
        public bool IsNoiseGateEnabled
        {
            get => _IsNoiseGateEnabled;
            set
            {
                if (value == _IsNoiseGateEnabled)
                {
                    return;
                }
                _IsNoiseGateEnabled = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Display name (for FOH).
        /// </summary>
        [VmBinding]
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (value == _DisplayName)
                {
                    return;
                }
                _DisplayName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Flag indicating if Automatic Gain Control is supported for this output.
        /// </summary>
        [VmBinding]
        public bool SupportsAgc
        {
            get => _SupportsAgc;
            set
            {
                if (value == _SupportsAgc)
                {
                    return;
                }
                _SupportsAgc = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Flag indicating if Automatic Gain Control is enabled.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_is_agc_enabled")]
        public bool IsAgcEnabled
        {
            get => _IsAgcEnabled;
            set
            {
                if (value == _IsAgcEnabled)
                {
                    return;
                }
                _IsAgcEnabled = value;
                NotifyPropertyChanged();
                // Unlike level, mute and solo, an AGC change raises AgcSettingChanged instead of
                // OutputChanged.
                AgcSettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Advanced audio EQ settings.
        /// </summary>
        [VmBinding]
        public Eq Eq
        {
            get => _Eq;
            set
            {
                if (value == _Eq)
                {
                    return;
                }
                // Moves the EqChanged subscription from the old Eq to the new one, so only the
                // current Eq can raise OutputChanged and a replaced Eq no longer holds this
                // stream's handler.
                if (_Eq != null)
                {
                    _Eq.EqChanged -= OnEqOrCompChanged;
                }
                if (value != null)
                {
                    value.EqChanged += OnEqOrCompChanged;
                }
                _Eq = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Advanced audio compressor settings.
        /// </summary>
        [VmBinding]
        public Compressor Compressor
        {
            get => _Compressor;
            set
            {
                if (value == _Compressor)
                {
                    return;
                }
                // Same handover as for Eq, applied to CompressorChanged.
                if (_Compressor != null)
                {
                    _Compressor.CompressorChanged -= OnEqOrCompChanged;
                }
                if (value != null)
                {
                    value.CompressorChanged += OnEqOrCompChanged;
                }
                _Compressor = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Dynamic level display for channel 1.
        /// </summary>
        public double Vu1Level
        {
            get { return _Vu1Level; }
            set
            {
                if (value == _Vu1Level)
                {
                    return;
                }
                _Vu1Level = value;
                // Readings above 19.8 latch the clipping warning. Lower readings never clear it;
                // only the timer in ShowClippingWarning does.
                if (_Vu1Level > 19.8)
                {
                    ShowClippingWarning = true;
                }
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Dynamic level display for channel 2.
        /// </summary>
        public double Vu2Level
        {
            get { return _Vu2Level; }
            set
            {
                if (value == _Vu2Level)
                {
                    return;
                }
                _Vu2Level = value;
                if (_Vu2Level > 19.8)
                {
                    ShowClippingWarning = true;
                }
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Multi-select for this fader is active.
        /// </summary>
        public bool MultiselectActive { get; set; }

        /// <summary>
        /// The solo toggle will be disabled if the guided talkback on the audio panel is enabled.
        /// </summary>
        public bool SoloToggleEnabled
        {
            get => _SoloToggleEnabled;
            set
            {
                if (value == _SoloToggleEnabled)
                {
                    return;
                }
                _SoloToggleEnabled = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// This command will (if true) tell the UI to hide UI that is inappropriate (like EQ for FOH talkback).
        /// </summary>
        public bool HideUi
        {
            get => _HideUi;
            set
            {
                if (value == _HideUi)
                {
                    return;
                }
                _HideUi = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Flag indicating if OutputStream has advanced config available. Currently
        /// only used for utility outputs, which default to true. Other outputs
        /// should get this information via IP protocol subscription.
        /// </summary>
        public bool HasAdvConfig
        {
            get => _HasAdvConfig;
            set
            {
                if (value == _HasAdvConfig)
                {
                    return;
                }
                _HasAdvConfig = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Indicates the channel is clipping.
        /// </summary>
        public bool ShowClippingWarning
        {
            get { return _ShowClippingWarning; }
            set
            {
                if (value == _ShowClippingWarning)
                {
                    return;
                }
                _ShowClippingWarning = value;
                NotifyPropertyChanged();
                // Because the setter returns early on an unchanged value, a clip while the warning
                // is already shown does not restart the timer. The warning therefore clears 3
                // seconds after it was first raised, not after the last clip.
                if (_ShowClippingWarning)
                {
                    if (_ClippingTimer == null)
                    {
                        _ClippingTimer = new Timer
                        {
                            Interval = 3000
                        };
                        // System.Timers.Timer raises Elapsed on a thread-pool thread, so this
                        // reset and its property notification run off the UI thread.
                        _ClippingTimer.Elapsed += (s, args) =>
                        {
                            ShowClippingWarning = false;
                        };
                        _ClippingTimer.Start();
                    }
                    else
                    {
                        // On later warnings the existing timer is stopped and started again to
                        // restart its full 3000 ms interval.
                        _ClippingTimer.Stop();
                        _ClippingTimer.Start();
                    }
                }
                else
                {
                    // Clearing the warning, whether by the timer or by a caller, stops the timer
                    // so it does not fire again while no warning is shown.
                    _ClippingTimer?.Stop();
                }
            }
        }

        private void OnMuteToggle(object sender, ShortcutEventArgs e)
        {
            // The flag is cleared for the length of the toggle and then set to true, whatever it
            // held before.
            _sendDpChangesToData = false;
            Mute = !Mute;
            _sendDpChangesToData = true;
        }

        private void OnSoloToggle(object sender, ShortcutEventArgs e)
        {
            _sendDpChangesToData = false;
            Solo = !Solo;
            _sendDpChangesToData = true;
        }

        /// <summary>
        /// Adds a relative dB step to the fader, keeping the level within -60..+20.
        /// </summary>
        private void OnAdjustVolume(object sender, ShortcutEventArgs e)
        {
            // Only double and float payloads are handled; any other type, including integers, is
            // ignored. The value is a relative step in dB, so +3 moves -10 to -7.
            if (e.Value is double || e.Value is float)
            {
                float positiveValCheck;
                if (e.Value is double dbl)
                {
                    positiveValCheck = (float)dbl;
                }
                else
                {
                    positiveValCheck = (float)e.Value;
                }
                float prev = _FaderLevelDb;
                // Writes the backing field instead of going through the FaderLevelDb setter, then
                // repeats its clamping, notifications and OutputChanged by hand, and pushes the
                // clamped level to the shortcut state.
                _FaderLevelDb += positiveValCheck;
                if (_FaderLevelDb > 20)
                {
                    _FaderLevelDb = 20;
                }
                else if (_FaderLevelDb < -60)
                {
                    _FaderLevelDb = -60;
                }
                // A step that clamps back to the current level, such as +5 at +20 dB, changes
                // nothing and returns before any notification.
                if (_FaderLevelDb == prev)
                {
                    return;
                }
                NotifyPropertyChanged(nameof(FaderLevelDb));
                if (prev <= -59.8 || _FaderLevelDb <= -59.8)
                {
                    NotifyPropertyChanged(nameof(IsSilent));
                }
                ProcessOutputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_volume", _FaderLevelDb);
            }
        }

        public void TriggerConfigRequest(AudioConfigRequestEventArgs args)
        {
            // Handlers receive null as the sender, so anything identifying the stream has to
            // travel in args.
            RequestAudioConfig?.Invoke(null, args);
        }

        /// <summary>
        /// Get silent status. In phones, a soloed channel is never treated as silent.
        /// </summary>
        /// <returns>True if output is silent.</returns>
        public bool GetIsSilent(bool forPhones, bool applyMute = true)
        {
            // Silent when muted (if applyMute is set) or when the level is below -59.8 dB, so a
            // fader at the -60 floor counts as silent.
            bool source = (Mute && applyMute) || FaderLevelDb < -59.8;
            if (forPhones)
            {
                // For phones a soloed stream is heard even when muted: Mute true and Solo true
                // give false here.
                return !Solo && source;
            }
            return source;
        }

        /// <summary>
        /// Get current silent status. Checks mute and level.
        /// </summary>
        public bool IsSilent
        {
            get { return GetIsSilent(false); }
        }

        /// <summary>
        /// Event handler for EQ, compression and similar configs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void OnEqOrCompChanged(object sender, EventArgs args)
        {
            // Only Type is set, so Stream and Index keep their defaults and the changed output is
            // identified only by the sender.
            OutputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.AdvancedAudio });
        }

        /// <summary>
        /// Utility that triggers the output changed event.
        /// </summary>
        protected void ProcessOutputChanged()
        {
            // Reports a whole-output change for this stream's Index; the level, mute and solo
            // setters and OnAdjustVolume call it.
            OutputChanged?.Invoke(this, new AudioConfigChangedEventArgs
            {
                Type = AudioConfigChangedEventArgs.ChangedType.All,
                Stream = AudioConfigChangedEventArgs.StreamType.Output,
                Index = Index
            });
        }

        /// <summary>
        /// Handles the audio fade shortcut. The current level and the target are both mapped onto a
        /// position scale where 0 is -60 dB, 1.0 is 0 dB and 1.2 is +20 dB. The distance is split
        /// into a fixed number of steps, which are either played out over time_ms or time_frames,
        /// or the fader jumps straight to the last step.
        /// </summary>
        private void OnSetAudioFadeByFramesOrTime(object sender, ShortcutEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            int intervals = 0;

            List<double> desiredFaderValues = new List<double>();
            double current_db_actual_value = 0;
            double abs_diff = 0;
            bool? isGoingUp = null;
            // Target keys are checked in this order, and only the first one present with a double
            // value is used: range (already a 0–1.2 position), then dbfs, dbu and dbvu levels,
            // then delta, a change relative to the current level. A key whose value has another
            // type falls through to the next key.
            if (e.HasValue("range") && e.GetValue("range") is double range)
            {
                Calc_Range(ref current_db_actual_value, ref abs_diff, ref isGoingUp, range);
            }
            else if (e.HasValue("dbfs") && e.GetValue("dbfs") is double dbfs)
            {
                Calc_db(ref current_db_actual_value, ref abs_diff, ref isGoingUp, dbfs, VuScaleType.dbfs);
            }
            else if (e.HasValue("dbu") && e.GetValue("dbu") is double dbu)
            {
                Calc_db(ref current_db_actual_value, ref abs_diff, ref isGoingUp, dbu, VuScaleType.dbu);
            }
            else if (e.HasValue("dbvu") && e.GetValue("dbvu") is double dbvu)
            {
                Calc_db(ref current_db_actual_value, ref abs_diff, ref isGoingUp, dbvu, VuScaleType.dbvu);
            }
            else if (e.HasValue("delta") && e.GetValue("delta") is double plusMin_delta)
            {
                // delta uses the scale last stored under audio_mixer_select_vu_label. If that
                // state is missing or is not a VuScaleType name, isGoingUp stays null and nothing
                // moves.
                var vuScale_last_used = Shortcuts.GetShortcuts().GetState("audio_mixer_select_vu_label");
                if (vuScale_last_used != null && vuScale_last_used is not null)
                {
                    if (Enum.TryParse(vuScale_last_used.ToString(), out VuScaleType lastVu))
                    {
                        // Converts the current fader level, which is on the dbvu range, into the
                        // last-used scale segment by segment, then adds the delta. With dbfs, -10
                        // dB lies in the lower segment, ConvertRange(0, -60, -20, -80, -10) gives
                        // -30 dBFS, and a delta of 6 targets -24 dBFS.
                        var calulatedDbu = (this.FaderLevelDb <= _vuScaleTypeToUnity[VuScaleType.dbvu].Item1 && this.FaderLevelDb >= _vuScaleTypeToUnity[VuScaleType.dbvu].Item2 ? ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item1, _vuScaleTypeToUnity[VuScaleType.dbvu].Item2, _vuScaleTypeToUnity[lastVu].Item1, _vuScaleTypeToUnity[lastVu].Item2, this.FaderLevelDb) : ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item3, _vuScaleTypeToUnity[VuScaleType.dbvu].Item4, _vuScaleTypeToUnity[lastVu].Item3, _vuScaleTypeToUnity[lastVu].Item4, this.FaderLevelDb)) + plusMin_delta;
                        Calc_db(ref current_db_actual_value, ref abs_diff, ref isGoingUp, calulatedDbu, lastVu);
                    }
                }
            }
            if (isGoingUp.HasValue)
            {
                // abs_diff picks the step count. Exactly 1.2, a full sweep between -60 and +20 dB,
                // uses 53 steps; [0.6, 1.2) uses 33; [0.3, 0.6) uses 25; [0.1, 0.3) uses 21;
                // [0.05, 0.1) uses 19; [0.025, 0.05) uses 15; and [0.005, 0.025) uses key 0.01
                // with 9 steps. Anything under 0.005 returns without moving. Fading from -60 dB
                // (position 0) to range 1.0 gives abs_diff 1.0 and 33 steps of about 0.0303.
                if (abs_diff == 1.2)
                {
                    desiredFaderValues = CalcFaderValueList(current_db_actual_value, abs_diff, out intervals, isGoingUp.Value, 1.2);
                }
                else if (abs_diff < 1.2 && abs_diff >= 0.6)
                {
                    desiredFaderValues = CalcFaderValueList(current_db_actual_value, abs_diff, out intervals, isGoingUp.Value, 0.6);
                }
                else if (abs_diff < 0.6 && abs_diff >= 0.3)
                {
                    desiredFaderValues = CalcFaderValueList(current_db_actual_value, abs_diff, out intervals, isGoingUp.Value, 0.3);
                }
                else if (abs_diff < 0.3 && abs_diff >= 0.1)
                {
                    desiredFaderValues = CalcFaderValueList(current_db_actual_value, abs_diff, out intervals, isGoingUp.Value, 0.1);
                }
                else if (abs_diff < 0.1 && abs_diff >= 0.05)
                {
                    desiredFaderValues = CalcFaderValueList(current_db_actual_value, abs_diff, out intervals, isGoingUp.Value, 0.05);
                }
                else if (abs_diff < 0.05 && abs_diff >= 0.025)
                {
                    desiredFaderValues = CalcFaderValueList(current_db_actual_value, abs_diff, out intervals, isGoingUp.Value, 0.025);
                }
                else if (abs_diff < 0.025 && abs_diff >= 0.005)
                {
                    desiredFaderValues = CalcFaderValueList(current_db_actual_value, abs_diff, out intervals, isGoingUp.Value, 0.01);
                }
                else
                {
                    //cant be equal
                    return;
                }
            }
            // Also covers a missing or unusable target, where isGoingUp stayed null and no list
            // was built.
            if (desiredFaderValues.Count == 0 || intervals == 0)
            {
                return;
            }
            // UpateFader consumes the queue one value per tick, so the fade ends when the queue is
            // empty.
            Queue<double> frameUpdatableList = new Queue<double>(desiredFaderValues);
            // time_ms must be an int. The period is timeMs / intervals in integer division, so
            // 1000 ms over 33 steps ticks every 30 ms and the fade runs slightly short.
            if (e.HasValue("time_ms") && e.GetValue("time_ms") is int timeMs)
            {
                // Cancelling first cancels the token of any fade already started on this source.
                // If the source cannot be reset it is disposed and replaced; either way the new
                // token cancels itself after timeMs times CancellationTokenTimerFactor.
                _cts.Cancel();
                if (_cts.TryReset())
                {
                    _cts.CancelAfter(TimeSpan.FromMilliseconds(timeMs * CancellationTokenTimerFactor));
                }
                else
                {
                    _cts.Dispose();
                    _cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(timeMs * CancellationTokenTimerFactor));
                }
                // Each tick awaits UpateFader, which moves the fader one step through the
                // FaderLevelDb setter, so every step raises OutputChanged and updates the shortcut
                // state.
                PeriodicTaskFactory.PeriodicAsync(async () =>
                {
                    await UpateFader(frameUpdatableList, _cts);
                }, TimeSpan.FromMilliseconds(timeMs / intervals), _cts.Token);
            }
            else if (e.HasValue("time_frames") && e.GetValue("time_frames") is string frameString)
            {
                // The single letters s, m and f, in any case, are replaced by fixed time strings
                // before parsing.
                if (frameString.ToLower() == "s")
                {
                    frameString = "2.00";
                }
                else if (frameString.ToLower() == "m")
                {
                    frameString = "1.00";
                }
                else if (frameString.ToLower() == "f")
                {
                    frameString = "0.15";
                }
                else if (double.TryParse(frameString, out var res) && res == 0)
                {
                    // A time of zero cancels any running fade and jumps straight to the last step,
                    // mapped back to dB; a final position of 1.1 gives ConvertRange(1.2, 1.0, 20,
                    // 0, 1.1) = +10 dB.
                    _cts.Cancel();
                    var finalValue = frameUpdatableList.Last();
                    if (finalValue <= 1.2 && finalValue > 1.0)
                    {
                        FaderLevelDb = (float)ConvertRange(1.2, 1.0, 20, 0, finalValue);
                    }
                    else if (finalValue <= 1.0 && finalValue >= 0.0)
                    {
                        FaderLevelDb = (float)ConvertRange(1.0, 0.0, 0, -60, finalValue);
                    }
                    return;
                }

                // time_frames is converted to seconds with the switcher frame rate. The period is
                // those seconds divided by the step count in floating point, and the source
                // cancels itself after 13.5 times the fade length.
                double frames = TimeCodeUtilities.ConvertStringToSeconds(frameString, SwitcherProperties.Framerate, 0);
                _cts.Cancel();
                if (_cts.TryReset())
                {
                    _cts.CancelAfter(TimeSpan.FromSeconds(frames * CancellationTokenTimerFactor));
                }
                else
                {
                    _cts.Dispose();
                    _cts = new CancellationTokenSource(TimeSpan.FromSeconds(frames * CancellationTokenTimerFactor));
                }
                PeriodicTaskFactory.PeriodicAsync(async () =>
                {
                    await UpateFader(frameUpdatableList, _cts);
                }, TimeSpan.FromSeconds(frames / intervals), _cts.Token);
            }
            else
            {
                // With no time key the fade happens at once: any running fade is cancelled and the
                // fader is set to the last computed step.
                _cts.Cancel();
                var finalValue = frameUpdatableList.Last();
                if (finalValue <= 1.2 && finalValue > 1.0)
                {
                    FaderLevelDb = (float)ConvertRange(1.2, 1.0, 20, 0, finalValue);
                }
                else if (finalValue <= 1.0 && finalValue >= 0.0)
                {
                    FaderLevelDb = (float)ConvertRange(1.0, 0.0, 0, -60, finalValue);
                }
                return;
            }
        }

        /// <summary>
        /// Clamps desired_db into the given scale's range, then fills the ref values with the
        /// current position, the distance to the target and the direction, all on the 0–1.2
        /// position scale.
        /// </summary>
        private void Calc_db(ref double current_db_actual_value, ref double abs_diff, ref bool? isGoingUp, double desired_db, VuScaleType vuscale)
        {
            if (desired_db > _vuScaleTypeToUnity[vuscale].Item1)
            {
                desired_db = _vuScaleTypeToUnity[vuscale].Item1;
            }
            else if (desired_db < _vuScaleTypeToUnity[vuscale].Item4)
            {
                desired_db = _vuScaleTypeToUnity[vuscale].Item4;
            }

            if (desired_db <= _vuScaleTypeToUnity[vuscale].Item1 && desired_db >= _vuScaleTypeToUnity[vuscale].Item4)
            {
                // Triggers the audio_mixer_select_vu_label shortcut with this scale's name; the
                // delta branch of the fade handler reads state under the same name to choose its
                // scale.
                Shortcuts.GetShortcuts().TriggerShortcut("audio_mixer_select_vu_label", vuscale.ToString());
                // Each scale tuple has an upper segment (Item1 down to Item2) mapped to positions
                // 1.2 to 1.0 and a lower segment (Item3 down to Item4) mapped to 1.0 to 0.0. For
                // example, 14 dBu falls in the upper dbu segment and ConvertRange(24, 4, 1.2, 1.0,
                // 14) gives 1.1.
                double shortDesired = desired_db <= _vuScaleTypeToUnity[vuscale].Item1 && desired_db > _vuScaleTypeToUnity[vuscale].Item2 ? ConvertRange(_vuScaleTypeToUnity[vuscale].Item1, _vuScaleTypeToUnity[vuscale].Item2, 1.2, 1.0, desired_db) : ConvertRange(_vuScaleTypeToUnity[vuscale].Item3, _vuScaleTypeToUnity[vuscale].Item4, 1.0, 0.0, desired_db);
                // The current fader level is always measured with the dbvu tuple, because that
                // tuple matches the fader's own -60 to +20 dB range.
                current_db_actual_value = this.FaderLevelDb <= _vuScaleTypeToUnity[VuScaleType.dbvu].Item1 && this.FaderLevelDb >= _vuScaleTypeToUnity[VuScaleType.dbvu].Item2 ? ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item1, _vuScaleTypeToUnity[VuScaleType.dbvu].Item2, 1.2, 1.0, this.FaderLevelDb) : ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item3, _vuScaleTypeToUnity[VuScaleType.dbvu].Item4, 1.0, 0.0, this.FaderLevelDb);
                var diff = current_db_actual_value - shortDesired;
                abs_diff = Math.Abs(diff);
                // isGoingUp is true only when the target is strictly higher. An equal target gives
                // false with abs_diff 0, which the caller treats as nothing to do.
                isGoingUp = (shortDesired > current_db_actual_value);
            }
        }

        /// <summary>
        /// Like Calc_db, but the target is already a position on the 0–1.2 scale, so it is only
        /// clamped, not converted, and no scale shortcut is triggered.
        /// </summary>
        private void Calc_Range(ref double actual_value, ref double abs_diff, ref bool? isGoingUp, double desired_value)
        {
            if (desired_value > 1.2)
            {
                desired_value = 1.2;
            }
            else if (desired_value < 0.0)
            {
                desired_value = 0.0;
            }

            if (desired_value >= 0.0 && desired_value <= 1.2)
            {
                actual_value = this.FaderLevelDb <= _vuScaleTypeToUnity[VuScaleType.dbvu].Item1 && this.FaderLevelDb >= _vuScaleTypeToUnity[VuScaleType.dbvu].Item2 ? ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item1, _vuScaleTypeToUnity[VuScaleType.dbvu].Item2, 1.2, 1.0, this.FaderLevelDb) : ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item3, _vuScaleTypeToUnity[VuScaleType.dbvu].Item4, 1.0, 0.0, this.FaderLevelDb);
                var diff = actual_value - desired_value;

                abs_diff = Math.Abs(diff);
                isGoingUp = (desired_value > actual_value);
            }
        }

        /// <summary>
        /// Runs one tick of a fade: it takes the next position from the queue and sets FaderLevelDb
        /// from it, or cancels the source once the queue is empty. It runs synchronously and
        /// returns a completed task.
        /// </summary>
        private Task UpateFader(Queue<double> queue, CancellationTokenSource cts)
        {
            if (queue.Count == 0)
            {
                cts.Cancel();
            }
            else
            {
                var value = queue.Dequeue();
                // Positions above 1.0 map onto 0 to +20 dB and positions from 0 to 1.0 map onto
                // -60 to 0 dB; 0.5 gives ConvertRange(1.0, 0.0, 0, -60, 0.5) = -30 dB.
                if (value <= 1.2 && value > 1.0)
                {
                    FaderLevelDb = (float)ConvertRange(1.2, 1.0, 20, 0, value);
                }
                else if (value <= 1.0 && value >= 0.0)
                {
                    FaderLevelDb = (float)ConvertRange(1.0, 0.0, 0, -60, value);
                }
                else
                {
                    // A position outside 0–1.2 hits Debugger.Break and leaves the level unchanged.
                    Debugger.Break();
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the fade's positions. The step is abs_diff divided by the interval count for
        /// faderRange, and each element is the running total after one more step toward the target,
        /// rounded to three decimals and clamped to 0–1.2. Going up by 1.0 from 0 over 33 steps
        /// gives about 0.03, 0.061 and so on, ending near 1.0. intervals is returned so callers can
        /// divide the fade time by it.
        /// </summary>
        private List<double> CalcFaderValueList(double actual_value, double abs_diff, out int intervals, bool isGoingUp, double faderRange)
        {
            double denominator = 0;
            double sum = actual_value;
            intervals = _range_intervals[faderRange];
            denominator = abs_diff / intervals;
            return Enumerable.Range(1, _range_intervals[faderRange]).Select(x =>
            {
                // sum is advanced inside the Select lambda; the values come out in order because
                // ToList enumerates the sequence exactly once.
                var newValue = sum + (isGoingUp ? denominator : -1 * denominator);
                sum += isGoingUp ? denominator : -1 * denominator;
                var roundedValue = Math.Round(newValue, 3);
                if (roundedValue > 1.2)
                {
                    roundedValue = 1.2;
                }
                else if (roundedValue < 0)
                {
                    roundedValue = 0;
                }
                return roundedValue;
            }).ToList();
        }

        /// <summary>
        /// Shared by all instances: the lower-cased Ids whose audio fade shortcut has already been
        /// attached.
        /// </summary>
        static readonly HashSet<String> _noRepeats = new HashSet<String>();
        /// <summary>
        /// Source for the running fade: created on each prefix change, cancelled by each new fade
        /// or jump, and replaced when it cannot be reset.
        /// </summary>
        CancellationTokenSource _cts;
        /// <summary>
        /// Step counts for the distance buckets chosen in OnSetAudioFadeByFramesOrTime; larger
        /// distances get more steps.
        /// </summary>
        static readonly Dictionary<double, int> _range_intervals = new Dictionary<double, int>()
        {
            { 1.2, 53},
            { 0.6, 33},
            { 0.3, 25},
            { 0.1, 21},
            { 0.05, 19},
            { 0.025, 15},
            { 0.01, 9},
            { 0.0, 0},
        };

        /// <summary>
        /// Names must match the strings stored for audio_mixer_select_vu_label, because the delta
        /// branch parses them with Enum.TryParse and Calc_db writes them with ToString.
        /// </summary>
        public enum VuScaleType
        {
            dbvu,
            dbfs,
            dbu
        }

        /// <summary>
        /// Each entry is (top, the level at position 1.0, that level again, bottom); the upper
        /// segment runs from the first value to the second and the lower segment from the third to
        /// the fourth. Every scale spans 80 with the 1.0 point 20 below the top, so a fader at 0 dB
        /// lines up with -20 dBFS, 4 dBu and 0 dBVU.
        /// </summary>
        static readonly Dictionary<VuScaleType, ValueTuple<int, int, int, int>> _vuScaleTypeToUnity = new Dictionary<VuScaleType, ValueTuple<int, int, int, int>>()
        {
            {VuScaleType.dbfs, new ValueTuple<int, int, int, int>(0, -20, -20, -80)},
            {VuScaleType.dbu, new ValueTuple<int, int, int, int>(24, 4, 4, -56)},
            {VuScaleType.dbvu, new ValueTuple<int, int, int, int>(20, 0, 0, -60)}};

        /// <summary>
        /// Linearly maps valueToConvert from one interval onto another and rounds to three
        /// decimals; either interval may run downward. ConvertRange(1.0, 0.0, 0, -60, 0.25) = -45.
        /// The two original bounds must differ, or the division yields infinity or NaN.
        /// </summary>
        public static double ConvertRange(double originalRangeStart, double originalRangeEnd, double newDesiredStart, double newDesiredEnd, double valueToConvert)
        {
            return Math.Round((((valueToConvert - originalRangeStart) * (newDesiredEnd - newDesiredStart)) / (originalRangeEnd - originalRangeStart)) + newDesiredStart, 3);
        }


        /// <summary>
        /// Fixed answers for IAudioStream: an OutputStream always reports itself as an output and
        /// never as an IP or talkback source.
        /// </summary>
        public bool IsOutput
        {
            get { return true; }
        }

        public bool IsIpSource
        {
            get { return false; }
        }

        public bool IsTalkbackSource
        {
            get { return false; }
        }

        public const int DoublePrecision = 3;
        /// <summary>
        /// Multiplier on a fade's length that sets when its token source cancels itself; a 2000 ms
        /// fade cancels after 27000 ms.
        /// </summary>
        public const double CancellationTokenTimerFactor = 13.5;
    }
}
