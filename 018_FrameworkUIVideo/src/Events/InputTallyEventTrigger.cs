using Framework.UI.Video.Macros;

namespace Framework.UI.Video.Events
{
    /// <summary>
    /// Instance of EventComponent used to manage events related to changes in input tally states
    /// </summary>
    public sealed class InputTallyEventTrigger : BaseEventTrigger
    {
        /// <summary>
        /// One manager shared by every input tally trigger.
        /// </summary>
        private static MacrosComponentManager gInstance;

        /// <summary>
        /// Static constructor that creates the EventComponentManager instance
        /// </summary>
        static InputTallyEventTrigger()
        {
            gInstance = new Video.Macros.MacrosComponentManager("Automation: State Changes");
        }

        /// <summary>
        /// Constructor calls base constructor with the global InputTallyEventComponentManager instance
        /// </summary>
        public InputTallyEventTrigger() : base(InputTallyEventTrigger.gInstance) { }

        /// <summary>
        /// Global setter indicates if input tally events can be triggered
        /// </summary>
        public static void SetGloballyEnabled(bool value)
        {
            // Sets the flag without the SyncContext lock the base setter takes.
            InputTallyEventTrigger.gInstance.GloballyEnabled = value;
        }
    }
}
