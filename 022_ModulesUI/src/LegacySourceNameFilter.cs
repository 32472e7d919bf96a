/*
 * Keeps legacy source names working by pairing each old prefix with a new one (ddr with ddr1, net
 * with net1, stills with gfx1, titles with gfx2) across a fixed list of shortcut suffixes. The
 * constructor does all the work. For every suffix and pair, it forwards a command sent under the
 * old name to the new name. It also copies every state change of the new name back to the old
 * name. Commands therefore flow from old to new and feedback flows from new to old, so a client
 * that uses only old names still receives state.
 */
using System;
using System.Collections.Generic;
using Components.UI.Shortcuts;


namespace Modules.UI
{
    /// <summary>
    /// A value type, so the list holds its own copies and each foreach iteration below works on a
    /// copy of the pair.
    /// </summary>
    public struct NamePair
    {
        public String OldName { get; set; }
        public String NewName { get; set; }
    }

    public class LegacySourceNameFilter
    {
        /// <summary>
        /// Old prefixes are joined directly to the suffixes, so "stills" plus "_mark_in" gives
        /// "stills_mark_in", which is forwarded as "gfx1_mark_in".
        /// </summary>
        private List<NamePair> _LegacyNamePairs = new List<NamePair>() { new NamePair{OldName="ddr", NewName="ddr1"},
                                                                         new NamePair{OldName="net", NewName="net1"},
                                                                         new NamePair{OldName="stills", NewName="gfx1"},
                                                                         new NamePair{OldName="titles", NewName="gfx2"}
                                                                       };

        /// <summary>
        /// Each entry begins with an underscore and is appended to both names of every pair.
        /// Repeated entries such as "_mono" each lead to their own attach calls, once per
        /// occurrence.
        /// </summary>
        private List<String> _Shortcuts = new List<string>() 
            { "_playspeed", 
              "_play", 
              "_play_toggle", 
              "_stop", 
              "_back", 
              "_forward", 
              "_add_clips", 
              "_play_file", 
              "_select_file", 
              "_move_playhead_to_clip", 
              "_select_clip", 
              "_select_clips", 
              "_select_clips_by_tag", 
              "_select_preset", 
              "_copy_preset", 
              "_paste_preset", 
              "_delete_preset", 
              "_remove_currently_selected_clips", 
              "_cache_currently_selected_clips", 
              "_remove_currently_cached_clips", 
              "_relative_time", 
              "_relative_frame", 
              "_relative_frame_full",
              "_single_mode_toggle", 
              "_playlist_mode_toggle", 
              "_loop_mode_toggle", 
              "_autoplay_mode_toggle", 
              "_next_preset", 
              "_previous_preset", 
              "_shuttle", 
              "_scrub_to_time_from_beginning", 
              "_scrub_to_time_from_end", 
              "_set_duration", 
              "_mark_in", 
              "_mark_out", 
              "_split", 
              "_mark_in_reset", 
              "_mark_out_reset", 
              "_mark_in_out_clear", 
              "_copy_selected", 
              "_paste_selected", 
              "_set_audio_level",
              "_set_audio_level_db",
              "_send_to_framebuffer", 
              "_set_clip_tag", 
              "_set_clip_alias", 
              "_set_clip_comment",
              "_set_currentframe_as_thumbnail",
              "_add_to_playlist", 
              "_remove_from_playlist", 
              "_add_to_playlist_updated", 
              "_add_to_playlist_finished", 
              "_publish_selected_clips",
              "_select_angle_index", 
              "_select_angle_index_delta", 
              "_show_on_switcher", 
              "_set_show_on_switcher_index",
              "_set_show_on_switcher_in_transition_type",
              "_set_show_on_switcher_in_transition_index",
              "_set_show_on_switcher_out_transition_type",
              "_set_show_on_switcher_out_transition_index",
              "_title_begin_edit", 
              "_title_end_edit", 
              "_title_set_line_property", 
              "_title_set_image_property", 
              "_title_set_layer_enabled", 
              "_title_line_restore_defaults", 
              "_title_image_restore_defaults", 
              "_title_save_png", 
              "_volume", 
              "_volume2", 
              "_pan", 
              "_adjust_pan", 
              "_adjust_volume", 
              "_adjust_volume2", 
              "_mute", 
              "_mono", 
              "_solo", 
              "_enable_noisegate", 
              "_noisegate_level", 
              "_enable_equalizer", 
              "_enable_compressor", 
              "_reset_equalizer", 
              "_reset_compressor",
              "_eq_slider_0", 
              "_eq_slider_1", 
              "_eq_slider_2", 
              "_eq_slider_3", 
              "_eq_slider_4", 
              "_eq_slider_5", 
              "_eq_slider_6",
              "_cl_knob_0", 
              "_cl_knob_1", 
              "_cl_knob_2", 
              "_cl_knob_3", 
              "_cl_knob_4", 
              "_balance", 
              "_mic1_balance", 
              "_mic2_balance", 
              "_mic1_adjust_balance", 
              "_mic2_adjust_balance", 
              "_mono", 
              "_mic1_adjust_volume", 
              "_mic2_adjust_volume", 
              "_mic1_volume", 
              "_mic2_volume", 
              "_mic1_adjust_trim", 
              "_mic2_adjust_trim", 
              "_mic1_trim", 
              "_mic2_trim", 
              "_audio_latency", 
              "_input_type",
              "_follow",
              "_follow_sources",
              "_mono",
              "_solo",
              "_talk",
              "_color_group",
              "_name",
              "_name2",
              "_long_name",
              "_short_name",
              "_audio_name",
              "_comment",
              "_toggle_livematte",
              "_toggle_procamp"
           };
        
        public LegacySourceNameFilter()
        {
            // Attaches one handler per suffix and pair, four per suffix, all at construction. The
            // lambdas rely on C# giving each foreach iteration its own shortcut and pair
            // variables, so each handler forwards to its own new name.
            foreach (string shortcut in _Shortcuts)
            {
                foreach (NamePair pair in _LegacyNamePairs)
                {
                    Shortcuts.GetShortcuts().AttachToShortcut(pair.OldName + shortcut, (sender, e) =>
                        {
                            // The clone carries the new name and is marked CreatedByDelegate,
                            // while the original is marked Delegated. The forward keeps the
                            // handler's default processing and the original logging flag.
                            ShortcutEventArgs newArgs = e.Clone();
                            newArgs.ShortcutName = pair.NewName + shortcut;
                            newArgs.CreatedByDelegate = true;
                            e.Delegated = true;
                            Shortcuts.GetShortcuts().TriggerShortcut(newArgs.ShortcutName, 
                                                                     newArgs, 
                                                                     e.ShortcutHandlerPair.Properties.DefaultProcessing,
                                                                     e.IsLogged);
                        });
                }
            }
            foreach (string shortcut in _Shortcuts)
            {
                foreach (NamePair pair in _LegacyNamePairs)
                {
                    // This is the reverse path. Each state change on a new name such as
                    // "ddr1_play" is set unchanged on the matching old name "ddr_play".
                    Shortcuts.GetShortcuts().AttachToStateChange(pair.NewName + shortcut, (sender, e) =>
                    {
                        Shortcuts.GetShortcuts().SetState(pair.OldName + shortcut, e.Value);
                    });
                }
            }
        }

    }
}
