using System.ComponentModel;
using System.Linq;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.Common.Services;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Local;

/// <summary>
/// Get or set the local HX GPU. Will always return the current local HX GPU.
/// </summary>
[Get("local/hx_gpu")]
[Post("local/hx_gpu")]
[DisplayName("Local HX GPU")]
[Description("Get or set the local HX GPU. Will always return the current local HX GPU.")]
public sealed class LocalHXSelectedGPU(BridgeModel subject) : BaseEndpoint<BridgeModel>(subject, x => nameof(Subject.SelectedGPU))
{
    /// <summary>
    /// The GPU list is read from the shared instance on each call, so a change in available GPUs
    /// shows up without rebuilding this endpoint.
    /// </summary>
    private readonly ProxyHXTestService m_proxyHXTestService = ProxyHXTestService.Instance;

    /// <summary>
    /// When provided on a POST request with a valid GPU value, the local HX GPU will be set.
    /// </summary>
    [DisplayName("HX GPU")]
    [Parameter("value", false, "Auto", "The name of the GPU. Use 'Auto' to automatically select a GPU.")]
    [Description("When provided on a POST request, the local HX GPU will be set.")]
    public string? HXSelectedGPU { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // The request and the list are both upper-cased, so the match ignores case. "auto" matches
        // "Auto", but the value stored is the one the caller sent.
        var requestedGPU = HXSelectedGPU?.ToUpperInvariant();
        var hasRequestedGPU = !string.IsNullOrEmpty(requestedGPU);
        // A null list is kept apart from an empty one so the error can say the list could not be
        // obtained.
        var gpuList = m_proxyHXTestService.GPUList?.Select(x => x.ToUpperInvariant());
        if (hasRequestedGPU && gpuList != null && gpuList.Contains(requestedGPU))
        {
            Subject.SelectedGPU = HXSelectedGPU;
            serviceResponse.SetContent(Subject.SelectedGPU);
        }
        else if(gpuList != null)
        {
            // Covers an empty request, a missing value and an unknown name. The current GPU is
            // still returned with the error.
            serviceResponse.SetContentAndError(Subject.SelectedGPU, $"'{HXSelectedGPU}' is not a known GPU or is null or empty.");
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.SelectedGPU, $"Failed to obtain GPU list.");
        }
    }
}
