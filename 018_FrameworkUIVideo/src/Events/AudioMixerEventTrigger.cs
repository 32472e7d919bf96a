namespace Framework.UI.Video.Events
{
    /// <summary>
    /// Instance of EventComponent used to manage events related to the audio mixer
    /// </summary>
    public sealed class AudioMixerEventTrigger : BaseEventTrigger
    {
        /// <summary>
        /// One manager shared by every audio mixer trigger, so all of them share its global enable
        /// state.
        /// </summary>
        private static Framework.UI.Video.Macros.MacrosComponentManager gInstance;

        /// <summary>
        /// Static constructor that creates the EventComponentManager instance
        /// </summary>
        static AudioMixerEventTrigger()
        {
            // The string passed here is the manager's display name for this trigger group.
            gInstance = new Video.Macros.MacrosComponentManager("Automation: Audio Mixer");
        }

        /// <summary>
        /// Constructor calls base constructor with the global AudioMixerEventComponentManager instance
        /// </summary>
        public AudioMixerEventTrigger() : base(AudioMixerEventTrigger.gInstance) { }

        /// <summary>
        /// Global setter indicates if audio mixer events can be triggered
        /// </summary>
        public static void SetGloballyEnabled(bool value)
        {
            // Sets the flag without taking SyncContext, unlike the IsGloballyEnabled setter in the
            // base class.
            AudioMixerEventTrigger.gInstance.GloballyEnabled = value;
        }
    }
}
