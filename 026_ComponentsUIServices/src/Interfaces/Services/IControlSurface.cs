using System;
using Components.UI.Services.Interfaces.Entities;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Ctrl, Shift and Alt report the modifier state; ModifierKeyChanged signals when it changes.
    /// </summary>
    public interface IControlSurface
    {
        /// <summary>
        /// Exposes the keyboard modifier key state change.
        /// </summary>
        event EventHandler<ModifierKeyChangedEventArgs> ModifierKeyChanged;

        /// <summary>
        /// The keyboard modifier key state for CTRL key.
        /// </summary>
        bool Ctrl { get; }
        /// <summary>
        /// The keyboard modifier key state for SHIFT key.
        /// </summary>
        bool Shift { get; }
        /// <summary>
        /// The keyboard modifier key state for ALT key.
        /// </summary>
        bool Alt { get; }
        /// <summary>
        /// Indicates a command is triggered from a macro. The macro indicates that
        /// a command does not need to be repeated during a macro recording, but it
        /// should still trigger a reaction from the controller.
        /// </summary>
        bool Macro { get; }
    }
}
#nullable disable
