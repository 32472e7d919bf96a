using Components.UI.Services.Interfaces.Entities;
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// The global shortcut service. You can identity a specific shortcut provider 
    /// with a unique id or a fully qualified unique hierarchy "id:id:id:id" where each id 
    /// represents a parent->child relationship. 
    /// <br></br><br>
    /// The root id should be the master controller or originating controller, every child
    /// in the hierarchy should be a unique component in the user control logic. E.g "Master:Program:1:Pip"
    /// </br>
    /// </summary>
    public interface IShortcutsService
    {
        /// <summary>
        /// Adds a shortcut provider to the shortcut service.
        /// <br></br>
        /// This should be called before registering commands.
        /// </summary>
        /// <param name="shortcutsProvider">The shortcut provider to register</param>
        /// <param name="children">Resgister the shortcut provider children. This must be set on to register commands in the children shortcut provider</param>
        void RegisterProvider(IShortcutProvider shortcutsProvider, bool children);

        /// <summary>
        /// Attach a CommandHandler to a provider. If a command is associated to the shortcut provider, 
        /// the command handler will be called.
        /// </summary>
        /// <param name="shortcutName">The shortcut provider name. The full hierarchy is needed.</param>
        /// <param name="handler">The command handler to attach to the provider</param>
        void AttachHandler(string shortcutName, CommandHandler handler);

        /// <summary>
        /// <para>Perform a given command on a shortcut provider using some command state.</para>
        /// <para> This is the main routine that controllers use to make a change in the service state.
        /// This notifies the service that something has changed. The service will then notify subscribers of the state change.</para>
        /// </summary>
        /// <param name="shortcutsProvider">The shortcut provider that is performing the command</param>
        /// <param name="command">The command being executed in the shortcut provider</param>
        /// <param name="state">The current global state description for the given command</param>
        void PerformCommand(IShortcutProvider shortcutsProvider, string command, ICommandState state);

        /// <summary>
        /// <para>Perform a given command on a shortcut provider hierarchy using some command state.</para>
        /// <para> This is the main routine that controllers use to make a change in the service state.
        /// This notifies the service that something has changed. The service will then notify subscribers of the state change.</para>
        /// </summary>
        /// <param name="shortcutName">The shortcut provider producing the state change</param>
        /// <param name="state">The current global state description for the given command</param>
        void PerformCommand(string shortcutName, ICommandState state);

        /// <summary>
        /// Trigers a commands on the shortcut provider as if the command succeeded.
        /// </summary>
        /// <param name="shortcutProvider">The shortcut provider</param>
        /// <param name="commandName">The command to trigger</param>
        /// <param name="value">The value of the command</param>
        /// <param name="macro">Set to true if the command should be send to macros</param>
        void TriggerCommand(IShortcutProvider shortcutProvider, string commandName, object value, bool macro = true);

        /// <summary>
        /// Trigers a commands on the shortcut provider hierarchy as if the command succeeded.
        /// </summary>
        /// <param name="commandName">The command to trigger</param>
        /// <param name="value">The value of the command</param>
        /// <param name="macro">Set to true if the command should be send to macros</param>
        void TriggerCommand(string commandName, object value, bool macro = true);

        /// <summary>
        /// Triggers a commands on the shortcut provider as if the command succeded but only for macro action.
        /// No subscription handler is triggered as the value on the shortcut service is unchanged
        /// </summary>
        void SentToMacros(IShortcutProvider shortcutProvider, string commandName, object value);

        /// <summary>
        /// Notifies the command handlers for the given command as if the command succeeded.
        /// This emulates the state as if we received an update from the service.
        /// </summary>
        /// <param name="shortcutProvider">The shortcut provider</param>
        /// <param name="commandName">The command name</param>
        /// <param name="value">The state value </param>
        /// <param name="forceUpdate">Force a notification even if it is not changed</param>
        void UpdateState(IShortcutProvider shortcutProvider, string commandName, object value, bool forceUpdate = false);

        /// <summary>
        /// Notifies the command handlers for the given command as if the command succeeded.
        /// <br></br>
        /// This emulates the state as if we received an update from the service.
        /// </summary>
        /// <param name="commandName">The fully qualified hierarchy shortcut provider name</param>
        /// <param name="value">The state value</param>
        void UpdateState(string commandName, object value);

        /// <summary>
        /// Returns the fully qualified hierarchy name for the given shortcut provider
        /// </summary>
        string GetShortcutName(IShortcutProvider shortcutsProvider);
    }
}
