using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Key = System.Windows.Input.Key;
using Components.UI.Services.Entities;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Services.Services
{
    using Components.UI.Shortcuts;

    /// <summary>
    /// The global shortcut service over the shortcut bus. A provider's command is the shortcut
    /// named by the prefixes of the provider and of its parents and by the command name, joined with
    /// '_': prefixes "main" and "a" with command "select_color_group" give
    /// "main_a_select_color_group". The service's ShortcutTranslator mirrors the bus's states into
    /// SetState, which hands them to the state handlers of the registered commands.
    /// </summary>
    public class ShortcutsService : IShortcutsService
    {
        private readonly Shortcuts m_shortcuts;
        private readonly ConcurrentDictionary<string, List<CommandHandler>> m_stateHandlers = new ConcurrentDictionary<string, List<CommandHandler>>(StringComparer.OrdinalIgnoreCase);

        public ShortcutsService(Shortcuts shortcuts)
        {
            m_shortcuts = shortcuts;
            m_shortcuts.AddFilter(new ShortcutTranslator(this));
        }

        /// <summary>
        /// Gives the provider this service, attaches its commands' handlers to their shortcuts and,
        /// with children, does the same for each child, which gets the provider as its parent.
        /// </summary>
        public void RegisterProvider(IShortcutProvider shortcutsProvider, bool children)
        {
            if (shortcutsProvider == null)
            {
                return;
            }

            shortcutsProvider.ShortcutsService = this;
            shortcutsProvider.ShortcutsRegisterBegin();
            try
            {
                foreach (ICommand command in shortcutsProvider.Commands ?? new ICommand[0])
                {
                    string shortcutName = GetCommandName(shortcutsProvider, command.Name);
                    if (command.CommandHandler != null)
                    {
                        AttachCommand(shortcutName, command.CommandHandler, command.IsAsync);
                    }
                    if (command.StateHandler != null)
                    {
                        List<CommandHandler> handlers = m_stateHandlers.GetOrAdd(shortcutName, name => new List<CommandHandler>());
                        lock (handlers)
                        {
                            handlers.Add(command.StateHandler);
                        }
                    }
                }
            }
            finally
            {
                shortcutsProvider.ShortcutsRegisterEnd();
            }

            if (children)
            {
                foreach (IShortcutProvider child in shortcutsProvider.ShortcutProviderChildren ?? new IShortcutProvider[0])
                {
                    if (child != null)
                    {
                        child.ParentShortcutsProvider = shortcutsProvider;
                        RegisterProvider(child, true);
                    }
                }
            }
        }

        public void AttachHandler(string shortcutName, CommandHandler handler)
        {
            AttachCommand(shortcutName, handler, false);
        }

        public void PerformCommand(IShortcutProvider shortcutsProvider, string command, ICommandState state)
        {
            PerformCommand(GetCommandName(shortcutsProvider, command), state);
        }

        public void PerformCommand(string shortcutName, ICommandState state)
        {
            var args = new ShortcutEventArgs(shortcutName, state?.Value)
            {
                SenderName = state?.SenderName,
                CreatedByDelegate = state != null && state.CreatedByDelegate
            };
            if (state?.Key is Key key)
            {
                args.Key = key;
            }
            m_shortcuts.TriggerShortcut(shortcutName, args);
        }

        public void TriggerCommand(IShortcutProvider shortcutProvider, string commandName, object value, bool macro = true)
        {
            TriggerCommand(GetCommandName(shortcutProvider, commandName), value, macro);
        }

        /// <summary>
        /// Without macro the shortcut is neither logged nor sent to the macros.
        /// </summary>
        public void TriggerCommand(string commandName, object value, bool macro = true)
        {
            if (macro)
            {
                m_shortcuts.TriggerShortcut(commandName, value);
            }
            else
            {
                m_shortcuts.TriggerShortcutNoLog(commandName, value);
            }
        }

        public void SentToMacros(IShortcutProvider shortcutProvider, string commandName, object value)
        {
            m_shortcuts.SendShortcutToMacro(GetCommandName(shortcutProvider, commandName), value);
        }

        public void UpdateState(IShortcutProvider shortcutProvider, string commandName, object value, bool forceUpdate = false)
        {
            m_shortcuts.SetState(GetCommandName(shortcutProvider, commandName), value, null, forceUpdate);
        }

        public void UpdateState(string commandName, object value)
        {
            m_shortcuts.SetState(commandName, value);
        }

        /// <summary>
        /// The prefixes of the provider and of its parents, outermost first, joined with '_'.
        /// </summary>
        public string GetShortcutName(IShortcutProvider shortcutsProvider)
        {
            var prefixes = new List<string>();
            for (IShortcutProvider provider = shortcutsProvider; provider != null; provider = provider.ParentShortcutsProvider)
            {
                if (!string.IsNullOrEmpty(provider.ShortcutPrefix))
                {
                    prefixes.Insert(0, provider.ShortcutPrefix);
                }
            }
            return string.Join("_", prefixes);
        }

        /// <summary>
        /// Hands a state of the bus to the state handlers of the commands registered under its
        /// shortcut name.
        /// </summary>
        public void SetState(string shortcutName, CommandState state)
        {
            if (shortcutName == null || !m_stateHandlers.TryGetValue(shortcutName, out List<CommandHandler> handlers))
            {
                return;
            }

            CommandHandler[] current;
            lock (handlers)
            {
                current = handlers.ToArray();
            }
            foreach (CommandHandler handler in current)
            {
                handler(state);
            }
        }

        private string GetCommandName(IShortcutProvider shortcutsProvider, string command)
        {
            string prefix = GetShortcutName(shortcutsProvider);
            return string.IsNullOrEmpty(prefix) ? command : prefix + "_" + command;
        }

        /// <summary>
        /// The handler gets the shortcut as a command state; a handled state marks the shortcut
        /// handled. An async handler runs on the thread pool.
        /// </summary>
        private void AttachCommand(string shortcutName, CommandHandler handler, bool isAsync)
        {
            m_shortcuts.AttachToShortcut(shortcutName, (sender, e) =>
            {
                var state = new CommandState
                {
                    CommandName = e.ShortcutName,
                    SenderName = e.SenderName,
                    Key = e.Key,
                    CreatedByDelegate = e.CreatedByDelegate,
                    Delegated = e.Delegated,
                    Value = e.Value
                };
                if (isAsync)
                {
                    Task.Run(() => handler(state));
                    return;
                }
                handler(state);
                if (state.Handled)
                {
                    e.Handled = true;
                }
            });
        }
    }
}
