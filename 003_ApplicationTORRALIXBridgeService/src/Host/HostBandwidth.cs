/*
 * Read-only endpoint bound to the host view model's BandwidthMessage property; its Invoke override
 * writes nothing to the response, so the shown code adds no content or error of its own.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host Bandwidth API endpoint. GET.
/// </summary>
[DisplayName("Host Bandwidth")]
[Get("host/bandwidth_message")]
[Description("Get the current host bandwidth message.")]
public sealed class HostBandwidth : BaseEndpoint<HostViewModel>
{
    public HostBandwidth(HostViewModel subject) : base(subject, x => nameof(HostViewModel.BandwidthMessage))
    {
    }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Default GET case.
    }
}
