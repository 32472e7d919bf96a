
/*
 * Enumerates log kinds, with None as the zero default.
 */
namespace Application.TORRALIX.Bridge.Common.Logging
{
    public enum LogType
    {
        None,
        General,
        TimeSeries
    }
}
