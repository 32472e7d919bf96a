/*
 * A titled hardware port carrying a settable, untyped Tag object.
 */
namespace Components.UI.Services.Interfaces.Entities
{
    public interface IHardwarePort
    {
        string Title { get; }
        object Tag { get; set; }
    }
}
