/*
 * Read-only endpoint tied to the connection view model's StatusMessage; the Invoke override is
 * empty and adds no content or error, and it has no POST route.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Join status API endpoint. GET.
/// </summary>
[Get("join/status_message")]
[DisplayName("Join Status")]
[Description("Gets the current join status message.")]
public sealed class JoinStatus : BaseEndpoint<ConnectionViewModel>
{
    public JoinStatus(ConnectionViewModel subject) : base(subject, x => nameof(ConnectionViewModel.StatusMessage))
    {
    }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Default GET case.
    }
}
