/*
 * Command contract: a name, a CommandHandler and a StateHandler that each receive an
 * ICommandState, its shortcut provider, and an IsAsync flag.
 */
namespace Components.UI.Services.Interfaces.Entities
{

    public delegate void CommandHandler(ICommandState state);

    public interface ICommand
    {
        IShortcutProvider ShortcutsProvider { get; }

        string Name { get; }

        CommandHandler CommandHandler { get; }

        CommandHandler StateHandler { get; }

        bool IsAsync { get; }
    }
}
