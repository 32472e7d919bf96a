/*
 * Shortcut filter that renames one shortcut on the way in and, on the way out, records each
 * feedback value as a CommandState in ShortcutsService before the base Filter handles it.
 */
using Components.UI.Services.Services;
using Components.UI.Shortcuts;

namespace Components.UI.Services.Entities
{
    public class ShortcutTranslator : Filter
    {
        public ShortcutsService Service { get; private set; }
        public ShortcutTranslator(ShortcutsService service) {
            this.Service = service;
        }

        public override ShortcutEventArgs FilterShortcut(ShortcutEventArgs args)
        {
            if (args.ShortcutName == "main_set_mix_effect_bin_index") {
                args.ShortcutName = "main_background_select_index";
            }

            return args;
        }

        public override FeedbackEventArgs FilterState(FeedbackEventArgs args) {
            // A fresh state is built for every feedback, with Propogate true and Key unset.
            CommandState state = new CommandState { CommandName = args.ShortcutName, SenderName = args.SenderName, Value = args.Value };
            this.Service.SetState(args.ShortcutName, state);
            return base.FilterState(args);
        }
    }
}
