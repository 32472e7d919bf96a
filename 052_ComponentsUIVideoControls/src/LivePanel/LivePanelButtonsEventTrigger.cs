using Framework.UI.Video.Events;
using Framework.UI.Video.Macros;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// Every instance shares one static MacrosComponentManager, created once in the static
    /// constructor.
    /// </summary>
    public sealed class LivePanelButtonsEventTrigger : BaseEventTrigger
    {
        static LivePanelButtonsEventTrigger()
        {
            gInstance = new MacrosComponentManager("LivePanelButtons: State Changes");
        }

        public LivePanelButtonsEventTrigger()
         : base(gInstance)
        {
        }

        /// <summary>
        /// Camera UI will call this to enable or disable all triggers (macro evaluation called) in LivePanelButtons
        /// </summary>
        public static void SetGloballyEnabled(bool value)
        {
            // Applies to all instances at once, because the manager is static.
            gInstance.GloballyEnabled = value;
        }

        private static MacrosComponentManager gInstance;

    }
}
