using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join buffer value. Will always return the current join buffer value.
/// </summary>
[Get("join/buffer")]
[Post("join/buffer")]
[DisplayName("Join Buffer")]
[Description("Get or set the join buffer value. Will always return the current join buffer value.")]
public sealed class JoinBuffer(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.BufferLength))
{
    /// <summary>
    /// When provided on a POST request with a valid buffer length value, the join buffer length value will be set.
    /// </summary>
    [DisplayName("Buffer Length")]
    [Parameter("value", false, "100", "A buffer length value from 0-3000.")]
    [Description("Buffer length value in the range of 0-3000. When provided on a POST request, the join buffer length value will be set.")]
    public string? BufferLength { get; set; }

    /// <summary>
    /// Values that are negative, fractional or non-numeric fail uint parsing. For example "-5" and
    /// "1.5" are both rejected.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var received = !string.IsNullOrEmpty(BufferLength);
        var parsed = uint.TryParse(BufferLength, out var buffer);
        // The uint type already makes the lower bound of 0 hold, so only the 3000 limit filters
        // anything. "3001" is rejected.
        if (received && parsed && buffer is >= 0 and <= 3000)
        {
            Subject.BufferLength = buffer;
            serviceResponse.SetContent(Subject.BufferLength);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.BufferLength, $"'{BufferLength}' must be in the rage of 0-3000");
        }
    }
}
