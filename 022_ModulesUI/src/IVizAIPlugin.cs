namespace Modules.UI
{
    /// <summary>
    /// Defines the VizAI's wrapped plugin behavior.
    /// </summary>
    public enum VizAIPluginName
    {
        /// <summary>
        /// Values are explicit, so reordering members does not change their numbers.
        /// </summary>
        VizAiCorePlugin = 0,
        VizAiPoseTrackerPlugin = 1,
        VizAiNvVFXPlugin = 2,

    }

    /// <summary>Affects skeletons in Reported by the eye gaze plugin.</summary>
    public enum VizAIFeatureAffected
    {
        /// <summary>No option is selected.</summary>
        None,
        /// <summary>The status of the gaze redirect is reported.</summary>
        GazeRedirect,
        /// <summary>The status of the green room is reported.</summary>
        GreenRoom,
        /// <summary>The status of the gaze redirect and the green room are reported.</summary>
        All = 4,
    }
}
