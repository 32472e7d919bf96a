/*
 * Routes shortcuts from the "shatner" controller to one or both of two players, "ddr1" and "ddr2",
 * and keeps two toggles: a link mode that sends transport shortcuts to both players, and a fast
 * mode that multiplies relative-frame steps by eight. DelegateShortcut handles incoming presses. A
 * toggle flips its field, updates the shortcut state shown to the client and writes both toggles
 * as a bit field to the session. DelegateState answers state queries and loads the toggles from
 * the session the first time they are needed. The loaded flag is static and shared by every
 * instance, while the toggle fields belong to each instance.
 */
using System.Linq;
using System.Windows;

using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Services;

using FrameWork.Win32Utilities;

namespace Modules.UI
{
    public class ShatnerDelegate : Delegate
    {

        /// <summary>
        /// Set only by getSessionState once a session attribute exists. While the attribute is
        /// absent it stays false, so each toggle query reads the session again.
        /// </summary>
        private static bool bStateLoaded;

        private static readonly string prefix;

        private static readonly string delegateName;

        private static readonly string[] ShatnerOptions;

        private static readonly string[] ShatnerShortcuts;

        private bool m_both;

        private bool m_fast;

        static ShatnerDelegate()
        {
            prefix = "shatner";
            delegateName = "shatner_delegate";
            // The same literals "ddr1" and "ddr2" are used as replacement prefixes when link mode
            // copies a shortcut to both players.
            ShatnerOptions = new string[2] { "ddr1", "ddr2" };
            ShatnerShortcuts = new string[24]
            {
            "shatner_playspeed", "shatner_tbar", "shatner_play", "shatner_stop", "shatner_back", "shatner_forward", "shatner_fastjog", "shatner_single_mode_toggle", "shatner_scrub_to_time_from_end", "shatner_loop_mode_toggle",
            "shatner_autoplay_mode_toggle", "shatner_relative_frame", "shatner_relative_frame_full", "shatner_select_preset", "shatner_mark_in", "shatner_mark_out", "shatner_remove_currently_selected_clips", "shatner_copy_selected", "shatner_paste_selected", "shatner_record_reset",
            "shatner_record_chop", "shatner_record_chop_noreplay", "shatner_both", "shatner_esc"
            };
            bStateLoaded = false;
        }

        public ShatnerDelegate()
            : base(prefix, delegateName)
        {
            Init();
        }

        public override string[] Options
        {
            get
            {
                return ShatnerOptions;
            }
        }

        public override string[] ClientShortcuts
        {
            get
            {
                return ShatnerShortcuts;
            }
        }

        protected override void DelegateState(object sender, FeedbackEventArgs e)
        {
            // Does nothing when state mirroring is disabled or no option is selected; only the
            // first selected option's prefix is considered.
            if (!DisableDelegateState && SelectedOptions.Count() != 0)
            {
                string prefix = SelectedOptions.First().Prefix;
                if (SelectedOptions.Count() > 0 && e.ShortcutName.StartsWithPrefix(prefix))
                {
                    // For "_both" and "_fast" names, the value reported by the player is replaced
                    // with this delegate's own toggle, so the client shows the link and fast
                    // buttons correctly.
                    if (e.ShortcutName.Contains("_both"))
                    {
                        if (!bStateLoaded)
                        {
                            getSessionState();
                        }
                        e.Value = m_both;
                    }
                    if (e.ShortcutName.Contains("_fast"))
                    {
                        if (!bStateLoaded)
                        {
                            getSessionState();
                        }
                        e.Value = m_fast;
                    }
                    // Mirrors the player's state onto the matching delegate shortcut by swapping
                    // the option prefix for m_delegatePrefix.
                    string shortcutName = e.ShortcutName.ReplaceFirst(prefix, m_delegatePrefix);
                    ms_shortcuts.SetState(shortcutName, e.Value);
                }
            }
        }

        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // These are prefix checks tested in order, so the named cases win before the general
            // transport routing in the final else.
            if (e.ShortcutName.StartsWith("shatner_both"))
            {
                m_both = !m_both;
                ms_shortcuts.SetState(e.ShortcutName, m_both);
                // Persisted immediately so that a later getSessionState, including one in another
                // instance, sees the new toggle.
                putSessionState();
            }
            else if (e.ShortcutName.StartsWith("shatner_fastjog"))
            {
                m_fast = !m_fast;
                ms_shortcuts.SetState(e.ShortcutName, m_fast);
                putSessionState();
            }
            else if (e.ShortcutName.StartsWith("shatner_tbar"))
            {
                // The T-bar drives the first player when link mode is on or the first option is
                // selected; both blocks can run for one press.
                if ((m_both || m_optionList[0].IsSelected) ? true : false)
                {
                    // The speed is read before the new speed is triggered, so the play check below
                    // compares against the previous speed. If that state is not an int, it
                    // defaults to 100, which prevents an automatic start.
                    int ddr1PlaySpeed = 100;
                    object ddr1SpeedState = ms_shortcuts.GetState("ddr_playspeed");
                    if (ddr1SpeedState is int)
                    {
                        ddr1PlaySpeed = (int)ddr1SpeedState;
                    }
                    ShortcutEventArgs shortcutEventArgs = e.Clone();
                    string shortcutName = "ddr_playspeed";
                    shortcutEventArgs.ShortcutName = shortcutName;
                    shortcutEventArgs.CreatedByDelegate = true;
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(shortcutName, shortcutEventArgs, e.IsLogged);
                    object ddr1PlayState = ms_shortcuts.GetState("ddr_play");
                    // Starts playback only if the player was stopped, the new value is nonzero and
                    // the previous speed was 0. For example, a stopped player at speed 0 whose
                    // T-bar moves to 40 gets ddr_playspeed 40 and then ddr_play. A playing player
                    // whose T-bar returns to 0 gets ddr_stop instead.
                    if ((ddr1PlayState is bool && !(bool)ms_shortcuts.GetState("ddr_play") && (int)e.Value != 0) && ddr1PlaySpeed == 0)
                    {
                        ms_shortcuts.TriggerShortcut("ddr_play");
                    }
                    else if (ms_shortcuts.GetState("ddr_play") is bool && (bool)ms_shortcuts.GetState("ddr_play") && (int)e.Value == 0)
                    {
                        ms_shortcuts.TriggerShortcut("ddr_stop");
                    }
                }
                if ((m_both || m_optionList[1].IsSelected) ? true : false)
                {
                    int ddr2PlaySpeed = 100;
                    object ddr2SpeedState = ms_shortcuts.GetState("ddr2_playspeed");
                    if (ddr2SpeedState is int)
                    {
                        ddr2PlaySpeed = (int)ddr2SpeedState;
                    }
                    ShortcutEventArgs shortcutEventArgs = e.Clone();
                    string shortcutName = "ddr2_playspeed";
                    shortcutEventArgs.ShortcutName = shortcutName;
                    shortcutEventArgs.CreatedByDelegate = true;
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(shortcutName, shortcutEventArgs, e.IsLogged);
                    object ddr2PlayState = ms_shortcuts.GetState("ddr2_play");
                    if ((ddr2PlayState is bool && !(bool)ms_shortcuts.GetState("ddr2_play") && (int)e.Value != 0) && ddr2PlaySpeed == 0)
                    {
                        ms_shortcuts.TriggerShortcut("ddr2_play");
                    }
                    else if (ms_shortcuts.GetState("ddr2_play") is bool && (bool)ms_shortcuts.GetState("ddr2_play") && (int)e.Value == 0)
                    {
                        ms_shortcuts.TriggerShortcut("ddr2_stop");
                    }
                }
            }
            else if (e.ShortcutName.StartsWith("shatner_esc"))
            {
                // Passes virtual-key code 27, the Windows Escape key.
                FrameWork.Win32Utilities.Utilities.SendVirtualKey(27);
            }
            else
            {
                // Computed here but used only by the final routing branch. "shatner_play" must
                // match exactly, while "shatner_playspeed" is caught by the "_playspeed" check.
                bool isTransportShortcut = e.ShortcutName.Equals("shatner_play") || e.ShortcutName.Contains("_stop") || e.ShortcutName.Contains("_back") || e.ShortcutName.Contains("_forward") || e.ShortcutName.Contains("_playspeed") || e.ShortcutName.Contains("_relative_") || e.ShortcutName.Contains("_scrub_to_time_from_end");
                if (e.ShortcutName.StartsWith("shatner_record_"))
                {
                    // Substring(8) drops "shatner_", so "shatner_record_chop" becomes
                    // "record_chop". New args are built rather than cloned, so only the value is
                    // carried over.
                    string shortcutName = e.ShortcutName.Substring(8);
                    ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
                    shortcutEventArgs.ShortcutName = shortcutName;
                    shortcutEventArgs.CreatedByDelegate = true;
                    shortcutEventArgs.Value = e.Value;
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(shortcutName, shortcutEventArgs, e.IsLogged);
                }
                else if (e.ShortcutName.StartsWith("shatner_filtered_"))
                {
                    // For example, "shatner_filtered_x" becomes "filtered_x" after Substring(8)
                    // and then "record_filtered_x".
                    string shortcutName = "record_" + e.ShortcutName.Substring(8);
                    ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
                    shortcutEventArgs.ShortcutName = shortcutName;
                    shortcutEventArgs.CreatedByDelegate = true;
                    shortcutEventArgs.Value = e.Value;
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(shortcutName, shortcutEventArgs, e.IsLogged);
                }
                else
                {
                    // The fast step is applied before either routing path, so a relative value of
                    // 1 becomes 8 and -2 becomes -16.
                    if (m_fast && e.ShortcutName.StartsWith("shatner_relative_"))
                    {
                        e.Value = (int)e.Value * 8;
                    }
                    // Only transport and jog shortcuts, as listed in isTransportShortcut above, are
                    // duplicated to both players. Everything else, and every shortcut while the
                    // link is off, goes through the base routing for the selected option.
                    if (!m_both || !isTransportShortcut)
                    {
                        base.DelegateShortcut(sender, e);
                    }
                    else
                    {
                        // Each player gets its own clone renamed from the delegate prefix to
                        // "ddr1" or "ddr2", and the original press is marked as delegated.
                        ShortcutEventArgs ddr1EventArgs = e.Clone();
                        string ddr1ShortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, "ddr1");
                        ddr1EventArgs.ShortcutName = ddr1ShortcutName;
                        ddr1EventArgs.CreatedByDelegate = true;
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(ddr1ShortcutName, ddr1EventArgs, e.IsLogged);
                        ShortcutEventArgs ddr2EventArgs = e.Clone();
                        string ddr2ShortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, "ddr2");
                        ddr2EventArgs.ShortcutName = ddr2ShortcutName;
                        ddr2EventArgs.CreatedByDelegate = true;
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(ddr2ShortcutName, ddr2EventArgs, e.IsLogged);
                    }
                }
            }
        }

        private void getSessionState()
        {
            // Both toggles are reset first, so a missing or unparsable attribute leaves both off.
            // Unparsable text still marks the state as loaded, but a missing attribute does not.
            m_both = (m_fast = false);
            string attribute = SessionHandler.GetSessionHandler().GetAttribute("buttons", "shatner");
            if (attribute == null)
            {
                return;
            }
            if (int.TryParse(attribute, out int storedButtons))
            {
                // Bit 1 holds link mode and bit 2 holds fast mode; a stored "3" turns both on.
                m_both = (storedButtons & 1) != 0;
                m_fast = (storedButtons & 2) != 0;
            }
            bStateLoaded = true;
        }

        private void putSessionState()
        {
            // Uses the same encoding that getSessionState reads: fast alone stores 2, and both
            // toggles store 3. It is written to the session with saveToFile set to false.
            int buttons = 0;
            if (m_both)
            {
                buttons |= 1;
            }
            if (m_fast)
            {
                buttons |= 2;
            }
            SessionHandler.GetSessionHandler().SetAttribute("buttons", buttons.ToString(), "shatner", saveToFile: false);
        }
    }
}
