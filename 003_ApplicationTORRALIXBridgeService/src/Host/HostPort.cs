/*
 * Gets or sets the host port, held as text in the view model's PortString. The posted value must
 * parse as a ushort and be at least 1, and the raw input string, not the parsed number, is what
 * gets stored.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host Port API endpoint. GET and POST.
/// </summary>
[Get("host/port")]
[Post("host/port")]
[DisplayName("Host Port")]
[Description("Get or set the host port value. Will always return the current host port value.")]
public sealed class HostPort : BaseEndpoint<HostViewModel>
{
    public HostPort(HostViewModel subject) : base(subject, x => nameof(HostViewModel.PortString))
    {
    }

    [DisplayName("Port Number")]
    [Parameter("value", false, "5990", "Port number in the range of 1-65535.")]
    [Description("Port number in the range of 1-65535. When provided on a POST request, the host port value will be set.")]
    public string Port { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var portFound = !string.IsNullOrEmpty(Port);
        var portValid = ushort.TryParse(Port, out var newValue);
        // ushort.TryParse rejects anything above 65535, so only zero needs an explicit check.
        // "5990" is stored, "0" and "70000" are not, and "05990" passes and is stored with its
        // leading zero.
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
