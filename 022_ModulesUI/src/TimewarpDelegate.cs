using Components.UI.Shortcuts;
using Framework.Licensing;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Framework.UI.Admin;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
    /// <summary>
    /// Forwards replay (timewarp) commands to the selected DDR decks; reset and chop are sent as
    /// per-deck "record" commands wrapped in a switcher change batch.
    /// </summary>
    public class TimewarpDelegate : Delegate
    {
        #region Definitions

        private static readonly string Prefix = "timewarp";
        //We hard code the mnemonic for now
        private static readonly string TimewarpShortcutSelect = "timewarp_delegate";
        /// <summary>
        /// Option order must match eTimewarpOptions: index 0 is eDDR and index 1 is eDDR2.
        /// </summary>
        private static readonly string[] TimewarpOptions = { "ddr1", "ddr2" };

        //SHORTCUTS
        private static readonly string[] TimewarpShortcuts = {
            "timewarp_playspeed",
            "timewarp_play",
            "timewarp_stop",
            "timewarp_back",
            "timewarp_forward",
            "timewarp_relative_time",
            "timewarp_relative_frame",
            "timewarp_relative_frame_full",
            "timewarp_single_mode_toggle",
            "timewarp_autoplay_mode_toggle", 
            "timewarp_mark_in", 
            "timewarp_mark_out",
            "timewarp_shuttle",
            "timewarp_scrub_to_time_from_beginning",
            "timewarp_scrub_to_time_from_end",
            "timewarp_reset",
            "timewarp_chop",
            "timewarp_chop_noreplay",
            "timewarp_remove_currently_selected_clips"
        };

        internal enum eTimewarpOptions
        {
            eDDR,
            eDDR2
        }
        #endregion

        public TimewarpDelegate()
            : base(Prefix, TimewarpShortcutSelect)
        {
            Init();
        }

        public override string[] Options { get { return TimewarpOptions; } }

        public override string[] ClientShortcuts { get { return TimewarpShortcuts; } }

        eTimewarpOptions As_TimewarpOptions(String TimewarpName)
        {
            // Unknown names return -1 cast to the enum, which is forwarded as value -1.
            eTimewarpOptions e_Timewarp = (eTimewarpOptions)(-1);

            for (int index = 0; index < TimewarpOptions.Length; index++)
            {
                if (TimewarpOptions[index] == TimewarpName)
                {
                    e_Timewarp = (eTimewarpOptions)(index);
                    break;
                }
            }
            return e_Timewarp;
        }

        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // These commands must be bracketed by begin and finish messages so the per-deck
            // messages are applied as one batch.
            if ((e.ShortcutName.EndsWith("_reset")) || (e.ShortcutName.EndsWith("_chop")) || (e.ShortcutName.EndsWith("_chop_noreplay")))
            {
                //for multi-message shortcuts, we must send a begin message first
                //trigger shortcut wants to do this,
                //but the current system of relaying shortcuts can't route the
                //dint messages so we need to do it manually

                //Send a begin message for use during sending the extra dint messages
                ms_shortcuts.TriggerShortcut(
                    Delegate.SWITCHER_BEGIN_CHANGES,
                    new ShortcutEventArgs(Delegate.SWITCHER_BEGIN_CHANGES, null),
                    ShortcutProcessing.ePrimary,
                    false);

                if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
                {
                    foreach (DelegateOption o in SelectedOptions)
                    {
                        int option_selected_ = (int)As_TimewarpOptions(o.Prefix);
                        // Only the first prefix occurrence changes, e.g. "timewarp_chop" becomes
                        // "record_chop"; the deck index travels in Value.
                        string alternativeShortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, "record");

                        ShortcutEventArgs ddrTrigger = e.Clone();
                        ddrTrigger.ShortcutName = alternativeShortcutName;
                        ddrTrigger.CreatedByDelegate = true;
                        ddrTrigger.Value = option_selected_;
                        // Marks the original event as handled so it is not also processed
                        // undelegated.
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(alternativeShortcutName, ddrTrigger, ShortcutProcessing.ePrimary, e.IsLogged);
                    }
                }

                //for multi-message shortcuts, we must send a finish message after other messages have been sent
                //trigger shortcut wants to do this,
                //but the current system of relaying shortcuts can't route the
                //dint messages so we need to do it manually
                ms_shortcuts.TriggerShortcut(
                    Delegate.SWITCHER_FINISH_CHANGES,
                    new ShortcutEventArgs(Delegate.SWITCHER_FINISH_CHANGES, null),
                    ShortcutProcessing.ePrimary, false);
            }
            else
            {
                base.DelegateShortcut(sender, e);
            }
        }
    }
}
