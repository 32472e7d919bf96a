using System;
using System.Runtime.CompilerServices;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    public class DdrKeyboardFocusFilter
    {
        DdrInfo _CurrentFocusedDdr = new DdrInfo();

        public DdrKeyboardFocusFilter()
        {
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_play", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_play_toggle", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_stop", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_back", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_forward", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_loop_mode_toggle", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_single_mode_toggle", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_playlist_mode_toggle", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_autoplay_mode_toggle", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_mark_in", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_mark_out", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_split", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_mark_in_out_clear", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_set_fade_transition_to_currently_selected_clips", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_scrub_to_time_from_beginning", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_shuttle", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_mark_in", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_mark_in_reset", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_mark_out", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_mark_out_reset", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_next_preset", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_previous_preset", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_import_shared_playlist", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_move_selected", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_playspeed", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_selection_forward", new EventHandler<ShortcutEventArgs>(DelegateShortcut));
            Shortcuts.GetShortcuts().AttachToShortcut("focusedddr_selection_back", new EventHandler<ShortcutEventArgs>(DelegateShortcut));

        }

        private void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            if (CurrentFocusedDdr.Value != null)
            {
                string delegatedName = e.ShortcutName.ReplaceFirst(e.ShortcutName.Split('_')[0], CurrentFocusedDdr.Value.ShortcutsPrefix);

                ShortcutEventArgs newEventArgs = e.Clone();
                newEventArgs.ShortcutName = delegatedName;
                newEventArgs.CreatedByDelegate = true;

                e.Delegated = true;
                Shortcuts.GetShortcuts().TriggerShortcut(delegatedName, newEventArgs, ShortcutProcessing.CreatedByLogic, e.IsLogged);
            }
        }

        public DdrInfo CurrentFocusedDdr
        {
            get { return _CurrentFocusedDdr; }
            set { _CurrentFocusedDdr = value; }
        }
    }
}
