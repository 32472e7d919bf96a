using Components.UI.Macros;
using Framework.UI.Video.Macros;

namespace Framework.UI.Video.Events
{
    /// <summary>
    /// Instance of EventComponent used to manage events related to Hotspots.
    /// </summary>
    public sealed class HotspotsEventTrigger : BaseEventTrigger
    {
        // Shared instance of the MacrosComponentManager
        private static MacrosComponentManager gInstance;

        /// <summary>
        /// Static constructor that creates the MacrosComponentManager instance.
        /// </summary>
        static HotspotsEventTrigger()
        {
            // Every hotspot trigger registers with this one manager.
            gInstance = new MacrosComponentManager("Automation: Hotspots");
        }

        /// <summary>
        /// Constructor calls base constructor with the global HotspotsEventTrigger instance.
        /// </summary>
        public HotspotsEventTrigger() : base(HotspotsEventTrigger.gInstance) { }
    }
}
