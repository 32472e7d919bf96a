/*
 * Gets or sets the selected HX GPU on the HostModel held by BridgeSettings, checking the requested
 * name against the GPU list of the shared ProxyHXTestService instance. Matching ignores letter
 * case, and the name is stored in the casing the caller sent. A failed match returns the current
 * selection with an error that tells an unknown name apart from an unavailable list.
 */
using System.Linq;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.Services;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host HX Selected GPU API endpoint. GET and POST.
/// </summary>
[Get("host/hx_gpu")]
[Post("host/hx_gpu")]
[DisplayName("Host HX GPU")]
[Description("Get or set the host HX GPU. Will always return the current host HX GPU.")]
public sealed class HostHXSelectedGPU : BaseEndpoint<HostModel>
{
    // Dependency injection.
    private readonly ProxyHXTestService m_proxyHXTestService = ProxyHXTestService.Instance;

    public HostHXSelectedGPU(BridgeSettings subject) : base(subject.HostModel, x => nameof(HostModel.SelectedGPU))
    {
    }

    /// <summary>
    /// Gets the GPU device name. Use 'Auto' for automatic device selection.
    /// </summary>
    [DisplayName("HX GPU")]
    [Parameter("value", false, "Auto", "The name of the GPU. Use 'Auto' to automatically select a GPU.")]
    [Description("When provided on a POST request, the host HX GPU will be set.")]
    public string HXSelectedGPU { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Both sides are upper-cased with the invariant culture, so "gpu a" matches a listed "GPU
        // A". A null parameter stays null and fails the found check.
        var itemSearch = HXSelectedGPU?.ToUpperInvariant();
        var itemFound = !string.IsNullOrEmpty(itemSearch);
        var gpuNames = m_proxyHXTestService.GPUList?.Select(x => x.ToUpperInvariant());

        if (itemFound && gpuNames != null && gpuNames.Contains(itemSearch))
        {
            Subject.SelectedGPU = HXSelectedGPU;
            serviceResponse.SetContent(Subject.SelectedGPU);
            return;
        }

        // A null GPUList yields the list error even when a name was given.
        if (gpuNames != null)
        {
            serviceResponse.SetContentAndError(Subject.SelectedGPU,$"'{HXSelectedGPU}' is not a known GPU or is null or empty.");
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.SelectedGPU, "Failed to obtain GPU list.");
        }
    }
}
