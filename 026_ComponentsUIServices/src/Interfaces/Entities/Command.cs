namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// A command that a shortcut provider lists in its Commands: the shortcut service runs the
    /// handler when the provider's shortcut of that name is triggered (on the thread pool when it
    /// is async).
    /// </summary>
    public class Command : ICommand
    {
        public Command(IShortcutProvider shortcutsProvider, string name, CommandHandler commandHandler, bool isAsync = false)
        {
            ShortcutsProvider = shortcutsProvider;
            Name = name;
            CommandHandler = commandHandler;
            IsAsync = isAsync;
        }

        public IShortcutProvider ShortcutsProvider { get; private set; }

        public string Name { get; private set; }

        public CommandHandler CommandHandler { get; private set; }

        /// <summary>
        /// None of the parts' commands has one.
        /// </summary>
        public CommandHandler StateHandler { get; private set; }

        public bool IsAsync { get; private set; }
    }
}
