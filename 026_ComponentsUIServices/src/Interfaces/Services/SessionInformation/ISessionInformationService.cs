namespace Components.UI.Services.Interfaces.Services.SessionInformation
{
    /// <summary>
    /// What the parts need to know of the running session's video.
    /// </summary>
    public interface ISessionInformationService
    {
        IVideoSettings SessionVideoSettings { get; }

        /// <summary>
        /// The session's colour space is an HDR one.
        /// </summary>
        bool IsHdrSession { get; }

        bool IsSessionUsingSdrDisplay { get; }
    }
}
