/*
 * Holds the session's video settings, taken from configuration, and reports whether the session is
 * HDR.
 */
using Components.UI.Services.Interfaces.Services.SessionInformation;
using FrameWork.Data.Launcher;

namespace Components.UI.Services.Services;

public class SessionInformationService : ISessionInformationService
{
    public bool IsSessionUsingSdrDisplay { get; set; }
    public IVideoSettings SessionVideoSettings { get; init; }
    /// <summary>
    /// False when the settings are null or their color space is anything other than HLG.
    /// </summary>
    public bool IsHdrSession => SessionVideoSettings?.ColorSpace == configuration.Types.video_settings_type.Types.e_color_space.e_cs_hlg;

    public SessionInformationService(IConfiguration configuration)
    {
        SessionVideoSettings = configuration.VideoSettings;
    }
}
