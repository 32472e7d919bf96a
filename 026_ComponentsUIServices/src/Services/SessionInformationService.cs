using Components.UI.Services.Interfaces.Services.SessionInformation;

namespace Components.UI.Services.Services;

public class SessionInformationService : ISessionInformationService
{
    public bool IsSessionUsingSdrDisplay { get; set; }
    public IVideoSettings SessionVideoSettings { get; init; }

    public SessionInformationService(IConfiguration configuration)
    {
        // The video settings are taken once at construction and can only be replaced by an
        // initializer.
        SessionVideoSettings = configuration.VideoSettings;
    }
}
