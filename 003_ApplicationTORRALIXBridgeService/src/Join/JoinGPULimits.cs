using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Gets a boolean to represent if the join has reached its GPU encoding limits or not.
/// </summary>
[Get("join/gpu_limit")]
[DisplayName("Join GPU Limit")]
[Description("Gets a boolean to represent if the join has reached its GPU encoding limits or not.")]
public sealed class JoinGPULimits(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.GPULimitsReached))
{
    /// <summary>
    /// The base endpoint returns the GPU limit flag, so no extra work is done here.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Empty...
    }
}
