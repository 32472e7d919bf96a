/*
 * Routes control-surface audio shortcuts to whichever mixer sources are selected on the delegate,
 * and feeds a VU meter for the selection. Assigning AudioMixer builds the shared option list and
 * then calls Init, so it must happen before Options or ClientShortcuts are read. The list holds
 * every mixer input name, then aux1, phones and master. A delegate-flags value has one set bit,
 * and that bit's position indexes the list. It decides whether the master and phones knobs adjust
 * those outputs directly or send gain changes to each selected source, while mute and solo are
 * fanned out per selected source.
 */
using Components.UI.AudioMixer;
using Components.UI.Shortcuts;
using Framework.Licensing;
using Modules.UI.Shortcut_Delegates.VUMetersToSurface;
using System;
using System.Collections.Generic;
using System.Linq;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
    public class TcsAudioDelegate : Delegate
    {
        /// <summary>
        /// Static, so every instance shares one list; its order fixes each option's bit position in
        /// the delegate flags.
        /// </summary>
        public static List<string> TCSptions;

        #region Definitions

        private static readonly string Prefix = "tcs_audio";
        private static readonly string delegateName = "tcs_audio_delegate"; 
        private static readonly string _master = "master";
        private static readonly string _phones = "phones";
        private static readonly string _aux1 = "aux1";

        /// <summary>
        /// The knob handler reads entries 0 and 1 by index: gain_0 for the master knob, gain_1 for
        /// phones.
        /// </summary>
        private static readonly string[] Suffixes = new string[]
        {
            "_accumulate_gain_0", "_accumulate_gain_1",  //TCS Audio Controls
            "_mute", "_solo"   //global audio controls                     
        };
        #endregion

        #region Fields
        private IAudioMixer _audioMixer;
        private VUMeterToCS _vuMeterToCntrlSurf;
        #endregion

        #region Properties
        public VUMeterToCS VUMeterToCntrlSurf
        {
            get { return _vuMeterToCntrlSurf; }
            set
            {
                _vuMeterToCntrlSurf = value;
                // A meter assigned while audio is delegated starts ticking at once instead of
                // waiting for the next flags change.
                if (IsAudioDelegated)
                {
                    StartVUMeter();
                }
            }
        }

        /// <summary>
        /// Static and shared by all instances; the master and phones flags below are recomputed
        /// from each delegate-flags value.
        /// </summary>
        public static bool IsAudioDelegated { get; set; }

        public static bool IsPhonesAudioDelegated { get; set; }

        public static bool IsMasterAudioDelegated { get; set; }

        public IAudioMixer AudioMixer
        {
            get { return _audioMixer; }
            set
            {
                _audioMixer = value;
                // The list is replaced on every assignment, so repeated assignment does not
                // duplicate entries; with four inputs, aux1, phones and master land at indices 4,
                // 5 and 6.
                TCSptions = new List<string>();
                foreach (string inputName in _audioMixer.InputNames)
                {
                    TCSptions.Add(inputName);
                }

                TCSptions.Add(_aux1);
                TCSptions.Add(_phones);
                TCSptions.Add(_master);

                // Init runs only after the option list is complete.
                Init();
            }
        }
        #endregion

        public TcsAudioDelegate()
            : base(Prefix, delegateName)
        {
            // The flags shortcut is attached both as a trigger and as a state-change listener, so
            // the master and phones flags update on a press and on feedback.
            ms_shortcuts.AttachToShortcut("tcs_audio_delegate_flags", DelegateShortcut);
            ms_shortcuts.AttachToShortcut("tcs_master_volume_knob", OnVolumeKnobTwist);
            ms_shortcuts.AttachToShortcut("tcs_phones_volume_knob", OnVolumeKnobTwist);
            ms_shortcuts.AttachToStateChange("tcs_audio_delegate_flags", OnStateTcsTransDelegateChanged);
        }

        public override string[] Options { get { return TCSptions.ToArray(); } }

        public override string[] ClientShortcuts
        {
            get
            {
                // Generic tcs_audio names come first, then the two knobs, then every option
                // crossed with every suffix, e.g. master_mute or aux1_accumulate_gain_0.
                List<string> shortcuts = new List<string>();

                foreach (string suffix in Suffixes)
                {
                    shortcuts.Add(Prefix + suffix);
                }

                //Add the master and Phoines volume knob
                shortcuts.Add("tcs_master_volume_knob");
                shortcuts.Add("tcs_phones_volume_knob");

                foreach (string source in TCSptions)
                {
                    foreach (string suffix in Suffixes)
                    {
                        shortcuts.Add(source + suffix);
                    }
                }
                return shortcuts.ToArray();
            }
        }

        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName.Equals("tcs_audio_delegate_flags"))
            {
                // Both flags come from the same value, and master and phones have different
                // indices, so at most one of them ends up true.
                SetIsMasterAudioDelegated(e.Value);
                SetIsPhonesAudioDelegated(e.Value);
            }

            if (e.ShortcutName.Equals("tcs_audio_mute"))
            {
                foreach (DelegateOption o in SelectedOptions)
                {
                    // The tcs_audio prefix is swapped for the compacted source name, so a selected
                    // source "Input 1" triggers input1_mute; the solo branch below does the same.
                    ms_shortcuts.TriggerShortcut(e.ShortcutName.Replace(Prefix, CompactAndLowerCaseSource(o.Prefix)));
                }
            }
            else if (e.ShortcutName.Equals("tcs_audio_solo"))
            {
                foreach (DelegateOption o in SelectedOptions)
                {
                    ms_shortcuts.TriggerShortcut(e.ShortcutName.Replace(Prefix, CompactAndLowerCaseSource(o.Prefix)));
                }
            }
        }

        private void SetIsMasterAudioDelegated(object audio_del_flag)
        {
            if (audio_del_flag != null)
            {
                if (audio_del_flag is int)
                {
                    int del_index = (int)audio_del_flag;
                    // The set bit's position is log2 of the value, so with four inputs master
                    // (index 6) is delegated for 64; truncation means a value with several bits
                    // counts only its highest bit, e.g. 72 also gives 6. Null leaves the flag
                    // unchanged, and any other type clears it.
                    IsMasterAudioDelegated = TCSptions.IndexOf(_master) == (int)Math.Log(del_index, 2);
                }
                else if (audio_del_flag is long)
                {
                    long del_index = (long)audio_del_flag;
                    IsMasterAudioDelegated = TCSptions.IndexOf(_master) == (int)Math.Log(del_index, 2);
                }
                else
                    IsMasterAudioDelegated = false;
            }           
        }

        private void SetIsPhonesAudioDelegated(object audio_del_flag)
        {
            if (audio_del_flag != null)
            {
                if (audio_del_flag is int)
                {
                    int del_index = (int)audio_del_flag;
                    // Same decoding as for master, compared against the phones index instead.
                    IsPhonesAudioDelegated = TCSptions.IndexOf(_phones) == (int)Math.Log(del_index, 2);
                }
                else if (audio_del_flag is long)
                {
                    long del_index = (long)audio_del_flag;
                    IsPhonesAudioDelegated = TCSptions.IndexOf(_phones) == (int)Math.Log(del_index, 2);
                }
                else
                    IsPhonesAudioDelegated = false;
            }
        }

        private void OnVolumeKnobTwist(object sender, ShortcutEventArgs args)
        {
            
            double deltaVol;

            object value = args.Value;
            // Only double deltas are acted on; any other value type is ignored.
            if (value is double)
            {
                deltaVol = (double)args.Value;

                if (args.ShortcutName.Equals("tcs_master_volume_knob"))
                {
                    if (IsAudioDelegated)
                    {
                        // Master delegated: the delta goes straight to master volume.
                        if (IsMasterAudioDelegated)
                        {
                            //Non-Delegated Master
                            ShortcutEventArgs masteradjustvolumeArgs = new ShortcutEventArgs("master_adjust_volume", deltaVol);
                            masteradjustvolumeArgs.Delegated = true;
                            ms_shortcuts.TriggerShortcut(masteradjustvolumeArgs.ShortcutName, masteradjustvolumeArgs);
                        }
                        else if(!IsPhonesAudioDelegated) //TCS Audio Control TCS not De-Legated
                        {
                            // Reached only when neither output is delegated; if phones alone is
                            // delegated, the master knob sends nothing.
                            foreach (DelegateOption o in SelectedOptions)
                            {
                                // Each selected source gets its own gain_0 shortcut carrying the
                                // knob delta, e.g. input1_accumulate_gain_0.
                                ShortcutEventArgs audioDel = new ShortcutEventArgs(CompactAndLowerCaseSource(o.Prefix) + Suffixes[0], deltaVol);
                                audioDel.Delegated = true;
                                ms_shortcuts.TriggerShortcut(audioDel.ShortcutName, audioDel);
                            }
                        }
                    }
                    else //Non-Delegated Master
                    {
                        // With audio not delegated, the master knob always drives master volume.
                        ShortcutEventArgs masteradjustvolumeArgs = new ShortcutEventArgs("master_adjust_volume", deltaVol);
                        masteradjustvolumeArgs.Delegated = true;
                        ms_shortcuts.TriggerShortcut(masteradjustvolumeArgs.ShortcutName, masteradjustvolumeArgs);
                    }
                }
                else if (args.ShortcutName.Equals("tcs_phones_volume_knob"))
                {
                    if (IsAudioDelegated)
                    {
                        // Phones delegated: the delta goes straight to phones volume.
                        if (IsPhonesAudioDelegated)
                        {
                            //Non-Delegated Phones
                            ShortcutEventArgs phonesadjustvolumeArgs = new ShortcutEventArgs("phones_adjust_volume", deltaVol);
                            phonesadjustvolumeArgs.Delegated = true;
                            ms_shortcuts.TriggerShortcut(phonesadjustvolumeArgs.ShortcutName, phonesadjustvolumeArgs);
                        }
                        else //TCS Audio Control TCS not De-Legated
                        {
                            foreach (DelegateOption o in SelectedOptions)
                            {
                                // Otherwise each selected source gets a gain_1 shortcut, e.g.
                                // input1_accumulate_gain_1.
                                ShortcutEventArgs audioDel = new ShortcutEventArgs(CompactAndLowerCaseSource(o.Prefix) + Suffixes[1], deltaVol);
                                audioDel.Delegated = true;
                                ms_shortcuts.TriggerShortcut(audioDel.ShortcutName, audioDel);
                            }
                        }
                    }
                    else //Non-Delegated Phones
                    {
                        ShortcutEventArgs phonesadjustvolumeArgs = new ShortcutEventArgs("phones_adjust_volume", deltaVol);
                        phonesadjustvolumeArgs.Delegated = true;
                        ms_shortcuts.TriggerShortcut(phonesadjustvolumeArgs.ShortcutName, phonesadjustvolumeArgs);
                    }
                }
            }
        }

        private void OnStateTcsTransDelegateChanged(object sender, FeedbackEventArgs e)
        {
            if (e.ShortcutName.Equals("tcs_audio_delegate_flags"))
            {
                // While bLoadedAllSwitcherPreset is set, the master and phones flags keep their
                // values; the meter restart below still runs.
                if (!(global::Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset))
                {
                    SetIsMasterAudioDelegated(e.Value);
                    SetIsPhonesAudioDelegated(e.Value);
                }

                // Only int or long values restart the meter, and only while audio is delegated.
                object value = e.Value;
                if (value is int)
                {
                    int del_index = (int)e.Value;
                    if (IsAudioDelegated)
                    {
                        StartVUMeter();
                    }
                }
                else
                {
                    value = e.Value;
                    if (value is long)
                    {
                        long del_index = (long)e.Value;
                        if (IsAudioDelegated)
                        {
                            StartVUMeter();
                        }
                    }
                }
            }
        }

        void StartVUMeter()
        {
            // Only the first selected source is metered, because the loop breaks after one start;
            // with no meter or no selection, nothing happens.
            foreach (DelegateOption s in SelectedOptions)
            {
                if (VUMeterToCntrlSurf != null)
                {
                    VUMeterToCntrlSurf.StartVUTicking(s.Prefix, "tcs_a_vu_meter", "tcs_b_vu_meter", 16, false);
                    break;
                }
            }
        }

        private string CompactAndLowerCaseSource(string Source)
        {
            // Null or empty gives an empty string; otherwise spaces are dropped and letters
            // lowered, e.g. "Input 1" becomes "input1", to match shortcut names.
            if (string.IsNullOrEmpty(Source)) return string.Empty;

            return Source.Replace(" ", string.Empty).ToLower();
        }
    }
}
