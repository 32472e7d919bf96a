/*
 * Lets the surface choose the source behind the main_dsk1_select shortcut and highlights the
 * current choice. An int state value n becomes the one-bit flag 2^n (3 becomes 8), and
 * RequestRefresh fires only when that flag changes. GetSelectedOptionFlags reports the flag.
 */
using System;
using Components.UI.Shortcuts;
using static Modules.UI.SurfaceMenu;

namespace Modules.UI
{
    internal class PipSubMenu : SubMenu
    {
        public PipSubMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
            : base(selectedIndexFlags, buttonType, options)
        {
            Shortcuts.GetShortcuts().AttachToStateChange("main_dsk1_select", new EventHandler<FeedbackEventArgs>((sender, args) =>
            {
                // Non-int values are ignored, leaving the current highlight unchanged.
                if (args.Value is int)
                {
                    int newPipSourceFlags = (int)Math.Pow(2, (int)args.Value);
                    if (PipSourceFlags != newPipSourceFlags)
                    {
                        PipSourceFlags = newPipSourceFlags;
                        if (RequestRefresh != null)
                        {
                            RequestRefresh(this, EventArgs.Empty);
                        }
                    }
                }
            }));
        }


        public override event EventHandler RequestRefresh;

        public int PipSourceFlags 
        { get; set; }

        public override int GetSelectedOptionFlags()
        {
            return PipSourceFlags;
        }

        public override bool HandleOptionPressed(int optionIndex)
        {
            // The press sends the option index without setting PipSourceFlags, so the highlight
            // moves only when the state change comes back.
            Shortcuts.GetShortcuts().TriggerShortcut("main_dsk1_select", optionIndex);
            return true;
        }

    }
}
