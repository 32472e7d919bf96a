/*
 * Mirrors the ptzs_delegate_flags state as a bit mask on the surface buttons. The current state is
 * read once at construction, and later Int64 state changes update it and raise RequestRefresh. The
 * mask is returned as the selected option flags. A button press sends the whole new mask back
 * through the same shortcut rather than a single option index.
 */
using System;

using static Modules.UI.SurfaceMenu;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    public class PtzSubMenu : SubMenu
    {
        private Int32 _PtzDelegateFlags;
        public override event EventHandler RequestRefresh;

        public PtzSubMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
            : base(selectedIndexFlags, buttonType, options)
        {
            Shortcuts.GetShortcuts().AttachToStateChange("ptzs_delegate_flags", new EventHandler<FeedbackEventArgs>((sender, args) =>
            {
                // The delegate flags state arrives as a long.
                if (args.Value is Int64 && this.PtzDelegateFlags != Convert.ToInt32(args.Value))
                {
                    // The refresh fires only when the mask actually differs, because of the check
                    // above.
                    this.PtzDelegateFlags = Convert.ToInt32(args.Value);

                    if (this.RequestRefresh != null)
                    {
                        this.RequestRefresh(this, EventArgs.Empty);
                    }
                }
            }));

            // Reads the current state once so the buttons match the delegation before any change
            // arrives.
            int? ptzDelegateState = Convert.ToInt32(Shortcuts.GetShortcuts().GetState("ptzs_delegate_flags"));
            if (ptzDelegateState.HasValue)
            {
                PtzDelegateFlags = ptzDelegateState.Value;

                if (this.RequestRefresh != null)
                {
                    this.RequestRefresh(this, EventArgs.Empty);
                }
            }

        }

        public Int32 PtzDelegateFlags
        {
            get
            {
                return _PtzDelegateFlags;
            }
            set
            {
                if (_PtzDelegateFlags != value)
                {
                    _PtzDelegateFlags = value;
                }
            }
        }

        public override int GetSelectedOptionFlags()
        {
            return PtzDelegateFlags;
        }

        /// <summary>
        /// Sends the full mask; for example, 3 sets bits 0 and 1. The highlight changes only when
        /// the state update returns through the handler above.
        /// </summary>
        public override void HandleOptionFlagsPressed(Int64 newOptionFlags)
        {
            Shortcuts.GetShortcuts().TriggerShortcut("ptzs_delegate_flags", newOptionFlags);
        }
    }
}
