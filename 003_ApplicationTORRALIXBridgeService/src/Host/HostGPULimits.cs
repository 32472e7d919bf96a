/*
 * Read-only endpoint tied to the host view model's GPULimitsReached flag; the Invoke override is
 * empty, so it neither sets content nor reports an error itself, and it has no POST route.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host GPU Limits API endpoint. GET.
/// </summary>
[Get("host/gpu_limit")]
[DisplayName("Host GPU Limit")]
[Description("Gets a boolean to represent if the host has reached its GPU encoding limits or not.")]
public sealed class HostGPULimits : BaseEndpoint<HostViewModel>
{
    public HostGPULimits(HostViewModel subject) : base(subject, x => nameof(HostViewModel.GPULimitsReached))
    {}

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Default GET case.
    }
}
