/*
 * Gets or sets the host view model's buffer length. A text value that parses as an unsigned
 * integer no greater than 3000 is stored and echoed back. Anything else leaves the stored length
 * unchanged and returns it with an error.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host Buffer API endpoint. GET and POST.
/// </summary>
[Get("host/buffer")]
[Post("host/buffer")]
[DisplayName("Host Buffer")]
[Description("Get or set the host buffer value. Will always return the current host buffer value.")]
public sealed class HostBuffer : BaseEndpoint<HostViewModel>
{
    public HostBuffer(HostViewModel subject) : base(subject, x => nameof(HostViewModel.BufferLength))
    {
    }

    [DisplayName("Buffer Length")]
    [Parameter("value", true, "0", "A buffer length value from 0-3000.")]
    [Description("Buffer length value in the range of 0-3000. When provided on a POST request, the host buffer length value will be set.")]
    public string BufferLength { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var bufferFound = !string.IsNullOrEmpty(BufferLength);
        var bufferValid = uint.TryParse(BufferLength, out var newValue);
        // The lower bound holds for any parsed uint, so only the upper limit filters. "1500" is
        // stored, "3001" and "-5" are rejected, and a missing value fails the found check first.
        if (bufferFound && bufferValid && newValue >= 0 && newValue <= 3000)
        {
            Subject.BufferLength = newValue;
            serviceResponse.SetContent(Subject.BufferLength);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.BufferLength, $"'{BufferLength}' must be in the rage of 0-3000");
        }
    }
}
