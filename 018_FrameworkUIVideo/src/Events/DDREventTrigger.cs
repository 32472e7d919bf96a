using FrameWork.Debug.CLR;

namespace Framework.UI.Video.Events
{
    /// <summary>
    /// Instance of EventComponent used to manage events related to the DDR server
    /// </summary>
    public sealed class DDREventTrigger : BaseEventTrigger
    {
        /// <summary>
        /// One manager shared by all DDR triggers.
        /// </summary>
        private static Framework.UI.Video.Macros.MacrosComponentManager gInstance;

        /// <summary>
        /// Static constructor that creates the EventComponentManager instance
        /// </summary>
        static DDREventTrigger()
        {
            gInstance = new Framework.UI.Video.Macros.MacrosComponentManager("Automation: DDR");
        }

        /// <summary>
        /// Constructor calls base constructor with the global DDREventComponentManager instance
        /// </summary>
        public DDREventTrigger() : base(DDREventTrigger.gInstance) { }
    }
}
