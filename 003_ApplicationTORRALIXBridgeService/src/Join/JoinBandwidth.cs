/*
 * Serves the join connection's bandwidth message through a read-only GET endpoint. The base
 * endpoint is handed the bound property name, and Invoke adds nothing of its own.
 */
using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get the current join bandwidth message.
/// </summary>
[Get("join/bandwidth_message")]
[DisplayName("Join Bandwidth")]
[Description("Get the current join bandwidth message.")]
public sealed class JoinBandwidth(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.BandwidthMessage))
{
    /// <summary>
    /// Nothing is parsed or written here, so a call changes no state on the connection view model.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Empty...
    }
}
