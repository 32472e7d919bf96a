namespace Application.TORRALIX.Common;

/// <summary>
/// Settings of one application, kept by ApplicationSettingsService as JSON in the file that
/// GetSettingsFileName names. NDIApplication registers each derived class as a service, loaded
/// from its file.
/// </summary>
public abstract class ApplicationSettings : ReactiveObjectBase
{
    public abstract string GetSettingsFileName();
}
