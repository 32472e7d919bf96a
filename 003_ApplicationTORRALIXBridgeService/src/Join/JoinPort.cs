/*
 * Gets or sets the join port held as text in the connection view model's PortString, mirroring the
 * host port endpoint. A posted value must parse as a ushort no lower than 1, and the raw string is
 * stored rather than the parsed number.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Join port API endpoint. GET and POST.
/// </summary>
[Get("join/port")]
[Post("join/port")]
[DisplayName("Join Port")]
[Description("Get or set the join port value. Will always return the current join port value.")]
public sealed class JoinPort : BaseEndpoint<ConnectionViewModel>
{
    public JoinPort(ConnectionViewModel subject) : base(subject, x => nameof(ConnectionViewModel.PortString))
    {
    }

    [DisplayName("Port Number")]
    [Parameter("value", false, "5990", "Port number in the range of 1-65535.")]
    [Description("Port number in the range of 1-65535. When provided on a POST request, the join port value will be set.")]
    public string Port { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var portFound = !string.IsNullOrEmpty(Port);
        var portValid = ushort.TryParse(Port, out var newValue);
        // Example: "5990" is stored, "0" parses but fails the lower bound, and "65536" overflows
        // ushort and fails parsing.
        if (portFound && portValid && newValue >= 1)
        {
            Subject.PortString = Port;
            serviceResponse.SetContent(Subject.PortString);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.PortString, $"'{Port}' must be in the range of 1-65535.");
        }
    }
}
