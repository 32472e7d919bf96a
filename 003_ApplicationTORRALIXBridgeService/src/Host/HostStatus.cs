/*
 * Read-only endpoint bound to the host view model's StatusMessage; its Invoke override is empty,
 * so the shown code writes nothing to the response itself.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host Status API endpoint. GET.
/// </summary>
[Get("host/status_message")]
[DisplayName("Host Status")]
[Description("Gets the current host status message.")]
public sealed class HostStatus : BaseEndpoint<HostViewModel>
{
    public HostStatus(HostViewModel subject) : base(subject, x => nameof(HostViewModel.StatusMessage))
    {
    }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Default GET case.
    }
}
