using System.ComponentModel;
using System.Net;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join IP address. Will always return the current join IP address.
/// </summary>
[Get("join/ip_address")]
[Post("join/ip_address")]
[DisplayName("Join IP Address")]
[Description("Get or set the join IP address. Will always return the current join IP address.")]
public sealed class JoinIPAddress(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.IPAddressString))
{
    /// <summary>
    /// When provided on a POST request with a valid IPv4 address, the join IP address will be set.
    /// </summary>
    [DisplayName("IP Address")]
    [Parameter("value", false, "127.0.0.1", "IP Address in IPv4 dotted-quad notation: '127.0.0.1'. Also accepts shorthand and bit notations: '10.1.010' => '10.1.0.8'.")]
    [Description("When provided on a POST request, the join IP address will be set.")]
    public string? IPAddress { get; set; }

    /// <summary>
    /// Any input containing a colon is refused, which rules out IPv6 text.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // TryParse still runs for rejected input, so the received flag is what blocks IPv6 and
        // empty values.
        var received = !string.IsNullOrEmpty(IPAddress) && !IPAddress.Contains($":");
        var valid = System.Net.IPAddress.TryParse(IPAddress, out var ipAddress);
        if (received && valid && ipAddress != null)
        {
            Subject.IPAddressString = ipAddress.MapToIPv4().ToString();
            serviceResponse.SetContent(Subject.IPAddressString);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.IPAddressString, $"'{IPAddress}' must be in IPv4 dotted-quad notation: '127.0.0.1' or shorthand / bit notations: '10.1.010' => '10.1.0.8'.");
        }
    }
}
