/*
 * Declares the nullable enabled flag shared by routing matrix mapping cells.
 */
namespace NdiToDante
{
    public interface IMapping
    {
        bool? IsEnabled { get; set; }
    }
}
