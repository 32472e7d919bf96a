using System;

namespace Components.UI.Macros
{
    /// <summary>
    /// An <c>IMacroEventComponent</c> object encapsulates an action to be run
    /// when triggered. A manager component is responsible for registering
    /// each component it is aware by it is managed by and running all the
    /// registered components when triggered.
    /// </summary>
    public interface IMacroEventComponent
    {
        /// <summary>
        /// Global Unique ID to identify this component. It is 
        /// assumed that no two components with the same ID are
        /// registered with a given manager.
        /// </summary>
        Guid ID { get; set; }

        /// <summary>
        /// A single macro actions can be disabled by setting
        /// the macro action IsEnabled to false.  This way no
        /// references are lost and errors are avoided due to missing references.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Triggers this component's action. Returns true if the
        /// action completed successful, else false.
        /// </summary>
        /// <returns>True if action completed, else false.</returns>
        bool Execute();

        /// <summary>
        /// This value represents the amount of time that needs to pass
        /// before this element can be executed again. A value of -1 means
        /// no ratelimiting (example value would be -1), and a value of 0
        /// also means no ratelimiting - this element can execute infinitely.
        /// </summary>
        int MinimumDelayBetweenTriggers { get; set; }
    }
}
