/*
 * Holder of an optional LUT, which may be null.
 */
#nullable enable
namespace Components.UI.Services.Interfaces.Services.InputService
{
    public interface ILutSource
    {
        ILut? Lut { get; }
    }
}
#nullable disable
