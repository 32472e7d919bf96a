namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// The live module's timecode server, as ITCHDLiveService hands it on.
    /// </summary>
    public interface ITimecodeServer
    {
    }
}
