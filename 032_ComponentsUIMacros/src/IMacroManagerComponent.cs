using System.Collections.Generic;

namespace Components.UI.Macros
{
    /// <summary>
    /// An <c>IMacroManagerComponent</c> object encapsulate multiple <c>IMacroEventComponent</c>
    /// objects and manages their life cycle.  It knows how to trigger this objects, and provides
    /// an interface for the default Macro system to initiate this encapsulated objects or to respond
    /// to incoming requests from outside this component.
    /// </summary>
    public interface IMacroManagerComponent
    {
        /// <summary>
        /// Name of this manager.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// By setting this property to false causes all events managed by this manager
        /// to be ignored.  This is a global switch.
        /// </summary>
        bool GloballyEnabled { get; set; }

        /// <summary>
        /// Collection of component managed by this manager.
        /// </summary>
        IList<IMacroEventComponent> MacroEvents { get; }

        /// <summary>
        /// Disposes and clear the collection of components managed by this component.
        /// </summary>
        void RemoveAllEvents();

        /// <summary>
        /// Registers a new component with this manager.  The component is initialized if not already done so.
        /// </summary>
        /// <param name="eventComponent">Event to register.</param>
        void RegisterEvent(IMacroEventComponent eventComponent);

        /// <summary>
        /// Unregisters the component from this manager and releases the component, disposing any resources it may have allocated.
        /// </summary>
        /// <param name="eventComponent">Event component to release.</param>
        bool UnregisterEvent(IMacroEventComponent eventComponent);

        /// <summary>
        /// Triggers a given event component to execute its action.  Intended to be used only when the macro system
        /// requires all managers to initiate their event components.  metEvents.Execute does the actual execution.
        /// If you need to close the loop and have an incoming request trigger a given event, you must first <c>set
        /// up and wire-in</c> an IMacroManagerComponent.  Note that this function can take a sender argument, enabling
        /// a manager to pass on the sender argument received from its event components.
        /// </summary>
        /// <param name="eventComponent">Component to trigger (call execute).</param>
        /// <param name="sender">From whom did we get this request?</param>
        /// <param name="isLogged">Should this action be logged in the graphical user-interface if any?</param>
        bool TriggerEvent(IMacroEventComponent eventComponent, string sender, bool isLogged = true);
    }
}
