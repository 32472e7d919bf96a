using Components.UI.Services.Interfaces.Services;
namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Classes that are able to add and execute commands on the global shortcut service can 
    /// implement this interface.
    /// </summary>
    public interface IShortcutProvider
    {
        /// <summary>
        /// Gets/Sets the global shortcut service to register to.
        /// </summary>
        IShortcutsService ShortcutsService { get; set; }

        /// <summary>
        /// Each IShortcutProvider could have a parent IShortcutProvider. The Global shortcut service 
        /// only registers the root IShortcutProvider. This is how we get a hierarchy of IShortcutProvider
        /// providers and children.
        /// </summary>
        IShortcutProvider ParentShortcutsProvider { get; set; }

        /// <summary>
        /// Gets the key represnting the IShortcutProvider in the global shortcut service. Prefix is a 
        /// hierarchy format supported by the global shortcuts service.
        /// </summary>
        string ShortcutPrefix { get; set; }

        /// <summary>
        /// Gets the children of the IShortcutProvider if any.
        /// </summary>
        IShortcutProvider[] ShortcutProviderChildren { get; }

        /// <summary>
        /// Gets the list of commands handled by the IShortcutProvider
        /// </summary>
        ICommand[] Commands { get; }

        /// <summary>
        /// Registration is bracketed by these calls; any command registered between them belongs to
        /// this provider.
        /// </summary>
        void ShortcutsRegisterBegin();
        /// <summary>
        /// Closes the bracket opened by ShortcutsRegisterBegin; every begin call needs a matching
        /// end.
        /// </summary>
        void ShortcutsRegisterEnd();
    }
}
