namespace Application.TORRALIX.Bridge.Service.Data;

/// <summary>
/// The mode the Bridge service starts in when it starts; kept in the bridge settings, which the
/// service and the desktop bridge share.
/// </summary>
public enum AutoStartMode : uint
{
    None = 0,
    Host = 1,
    Join = 2,
    Local = 3
}
