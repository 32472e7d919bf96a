using System.ComponentModel;
using System.Linq;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.Services;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join HX GPU. Will always return the current join HX GPU.
/// </summary>
[Get("join/hx_gpu")]
[Post("join/hx_gpu")]
[DisplayName("Join HX GPU")]
[Description("Get or set the join HX GPU. Will always return the current join HX GPU.")]
public sealed class JoinHXSelectedGPU(BridgeSettings subject) : BaseEndpoint<ConnectionModel>(subject.JoinModel, x => nameof(Subject.SelectedGPU))
{
    /// <summary>
    /// The GPU list comes from the shared instance and is read fresh on every call.
    /// </summary>
    private readonly ProxyHXTestService m_proxyHXTestService = ProxyHXTestService.Instance;

    /// <summary>
    /// When provided on a POST request with a valid GPU value, the join HX GPU will be set.
    /// </summary>
    [DisplayName("HX GPU")]
    [Parameter("value", false, "Auto", "The name of the GPU. Use 'Auto' to automatically select a GPU.")]
    [Description("When provided on a POST request, the join HX GPU will be set.")]
    public string? HXSelectedGPU { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // The match ignores case, but the stored value keeps the casing the caller sent.
        var requestedGPU = HXSelectedGPU?.ToUpperInvariant();
        var hasRequestedGPU = !string.IsNullOrEmpty(requestedGPU);
        // A null list is reported apart from an unknown GPU name.
        var gpuList = m_proxyHXTestService.GPUList?.Select(x => x.ToUpperInvariant());
        if (hasRequestedGPU && gpuList != null && gpuList.Contains(requestedGPU))
        {
            Subject.SelectedGPU = HXSelectedGPU;
            serviceResponse.SetContent(Subject.SelectedGPU);
        }
        else if(gpuList != null)
        {
            serviceResponse.SetContentAndError(Subject.SelectedGPU, $"'{HXSelectedGPU}' is not a known GPU or is null or empty.");
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.SelectedGPU, $"Failed to obtain GPU list.");
        }
    }
}
