/*
 * Mutable record of one command call for ICommandState; only Handled can be set publicly, and the
 * other properties are set inside this assembly.
 */
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Entities
{
    public class CommandState : ICommandState
    {
        public CommandState()
        {
            // Propogate starts true, so a state built with an object initializer propagates unless
            // told otherwise.
            Propogate = true;
        }
        public string CommandName { get; internal set; }

        public string SenderName { get; internal set; }

        public object Key { get; internal set; }

        public bool CreatedByDelegate { get; internal set; }

        public bool Delegated { get; internal set; }

        public object Value { get; internal set; }

        public bool Propogate { get; internal set; }

        public bool Handled { get; set; }

    }
}
