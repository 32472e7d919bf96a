/*
 * Fans media transport shortcuts sent under one prefix, such as play, stop or mark in and out, out
 * to every selected media source. It also folds the sources' states back into one state under that
 * prefix. For the four loop and mode toggles sent with no value, it first reads every selected
 * source and then sets all of them to one common value. All other shortcuts are wrapped between
 * switcher begin-changes and finish-changes. DelegateState reports the shared value when all
 * selected sources agree and a marker value when they differ.
 */
using System;
using System.Linq;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
    public class MediaDelegate : Delegate
    {

        private const string GFX1 = "gfx1";
        private const string GFX2 = "gfx2";
        private const string DDR3 = "ddr3";
        private const string DDR4 = "ddr4";

        private readonly string[] SyncedShortcutSuffixes = new[] { 
            "_loop_mode_toggle", 
            "_single_mode_toggle", 
            "_playlist_mode_toggle", 
            "_autoplay_mode_toggle"
        };

        /// <summary>
        /// Static, so one array is shared by every instance, and the constructor may overwrite its
        /// entries in place.
        /// </summary>
        private static readonly string[] DefaultMediaOptions = new[] { "ddr1", "ddr2", "gfx1", "gfx2", "sound" };

        private static readonly string[] MediaShortcutSuffixes = new[]{
             "_playspeed",
             "_play",
             "_stop",
             "_back",
             "_forward",
             "_relative_time", 
             "_relative_frame", 
             "_relative_frame_full", 
             "_single_mode_toggle", 
             "_playlist_mode_toggle", 
             "_loop_mode_toggle", 
             "_autoplay_mode_toggle", 
             "_shuttle",
             "_scrub_to_time_from_beginning", 
             "_scrub_to_time_from_end", 
             "_next_preset", 
             "_previous_preset", 
             "_mark_in", 
             "_mark_out", 
             "_mark_in_reset", 
             "_mark_out_reset",             
             "_show_on_switcher"
         };

        private string _Prefix;

        /// <summary>
        /// Rebuilt from Prefix on each read, giving the prefix followed by each of the four toggle
        /// suffixes.
        /// </summary>
        public string[] SyncedShortcuts
        {
            get { return SyncedShortcutSuffixes.Select(suffix => Prefix + suffix).ToArray(); }
        }

        public string MediaShortcutSelect
        {
            get { return Prefix + "_delegate"; }
        }

        public MediaDelegate(string prefix)
            : base(prefix, prefix + "_delegate")
        {
            Prefix = prefix;
            // With four video DDRs the gfx slots become ddr3 and ddr4, giving ddr1, ddr2, ddr3,
            // ddr4, sound. Because the array is static, a later instance finds no gfx entries,
            // IndexOf returns -1 and the array is left as it is.
            if (Versioning.NumOfVideoDDRs == 4)
            {
                int gfx_1_index = DefaultMediaOptions.ToList().IndexOf(GFX1);
                if (gfx_1_index != -1)
                {
                    DefaultMediaOptions[gfx_1_index] = DDR3;
                }
                gfx_1_index = DefaultMediaOptions.ToList().IndexOf(GFX2);
                if (gfx_1_index != -1)
                {
                    DefaultMediaOptions[gfx_1_index] = DDR4;
                }
            }
            Init();
        }

        public override string[] Options
        {
            get { return DefaultMediaOptions; }
        }

        public override string[] ClientShortcuts
        {
            get
            {
                return MediaShortcutSuffixes.Select(suffix => Prefix + suffix).ToArray();
            }
        }

        public string Prefix
        {
            get { return _Prefix; }
            set { _Prefix = value; }
        }

        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // A synced toggle with a null value is treated as a toggle of the whole selection, not
            // passed on source by source.
            if (SyncedShortcuts.Contains(e.ShortcutName) && e.Value == null)
            {
                // newValue stays true only when no selected source reports a bool false. The sound
                // source is left out of autoplay toggles.
                bool newValue = true;
                foreach (var selectedOption in SelectedOptions)
                {
                    if (!selectedOption.Prefix.Equals("sound") || !e.ShortcutName.Contains("autoplay"))
                    {
                        string replacedShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, selectedOption.Prefix);
                        object oldValue = ms_shortcuts.GetState(replacedShortcut);
                        if (oldValue is bool && (bool)oldValue == false)
                            newValue = false;
                    }
                }

                foreach (var selectedOption in SelectedOptions)
                {
                    if (!selectedOption.Prefix.Equals("sound") || !e.ShortcutName.Contains("autoplay"))
                    {
                        string replacedShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, selectedOption.Prefix);
                        ShortcutEventArgs newArgs = e.Clone();
                        newArgs.ShortcutName = replacedShortcut;
                        newArgs.CreatedByDelegate = true;
                        // Every source receives the opposite of newValue. If ddr1 loop is on and
                        // ddr2 loop is off, newValue is false and both are switched on; only when
                        // all are on are all switched off.
                        newArgs.Value = !newValue;
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(replacedShortcut, newArgs, ShortcutProcessing.Handle, e.IsLogged);
                    }
                }
            }
            else
            {
                // Begin-changes and finish-changes bracket the forwarded shortcuts. They are sent
                // even when the name lacks the delegate prefix and nothing is forwarded.
                ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(SWITCHER_BEGIN_CHANGES, null), ShortcutProcessing.Handle, false);

                if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
                {
                    foreach (var selectedOption in SelectedOptions)
                    {
                        string replacedShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, selectedOption.Prefix);
                        ShortcutEventArgs newArgs = e.Clone();
                        newArgs.ShortcutName = replacedShortcut;
                        newArgs.CreatedByDelegate = true;
                        e.Delegated = true;
                        // Handle is used when the event has no handler pair or its default
                        // processing is None. Otherwise the handler's own default processing is
                        // kept.
                        ms_shortcuts.TriggerShortcut(replacedShortcut, newArgs, e.ShortcutHandlerPair == null || e.ShortcutHandlerPair.Properties.DefaultProcessing == ShortcutProcessing.None ? ShortcutProcessing.Handle : e.ShortcutHandlerPair.Properties.DefaultProcessing, e.IsLogged);
                    }
                }

                ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(SWITCHER_FINISH_CHANGES, null), ShortcutProcessing.Handle, false);
            }

            
        }
        protected override void DelegateState(object sender, FeedbackEventArgs e)
        {
            // Feedback is folded only when delegate state is enabled and at least one option is
            // selected.
            if (!DisableDelegateState && SelectedOptions.Count() > 0)
            {
                string newName = e.ShortcutName;
                // Maps a source's state name to the delegate name. If several selected prefixes
                // match, the last one in SelectedOptions wins.
                foreach (var selectedOption in SelectedOptions)
                {
                    if (e.ShortcutName.StartsWith(selectedOption.Prefix))
                    {
                        newName = e.ShortcutName.ReplaceFirst(selectedOption.Prefix, m_delegatePrefix);
                    }
                }

                // An unchanged name means the feedback came from no selected source, so no
                // delegate state is set.
                if (newName != e.ShortcutName)
                {
                    bool sameValue = true;
                    object value = null;
                    foreach (var selectedOption in SelectedOptions)
                    {
                        string replacedShortcut = newName.ReplaceFirst(m_delegatePrefix, selectedOption.Prefix);
                        // Leading null states are skipped, because value is replaced by the next
                        // source's state until a non-null one is found.
                        if (value == null)
                        {
                            value = ms_shortcuts.GetState(replacedShortcut);
                        }
                        else if (!value.Equals(ms_shortcuts.GetState(replacedShortcut)))
                        {
                            // A sound mismatch on autoplay stops the scan but leaves sameValue
                            // true, so the value gathered so far is reported.
                            if (selectedOption.Prefix.Equals("sound") && e.ShortcutName.Contains("autoplay"))
                            {
                                break;
                            }
                            sameValue = false;
                            break;
                        }
                    }
                    // Agreeing sources publish their shared value. Disagreeing ones publish -1
                    // when the first value is an Int32 and an empty string otherwise, so states 3
                    // and 5 give -1.
                    ms_shortcuts.SetState(newName, sameValue ? value : (value is Int32) ? -1 : (object)"");
                }
            }
        }
    }
}
