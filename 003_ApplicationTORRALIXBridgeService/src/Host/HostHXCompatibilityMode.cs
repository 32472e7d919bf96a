/*
 * Gets or sets the NDI4 compatibility flag on the HostModel held by BridgeSettings. The
 * constructor takes the settings but hands the nested HostModel to the base, so that model, not
 * the settings object, is the endpoint's Subject. A posted value is parsed with bool.TryParse and
 * stored on success; otherwise the current flag comes back with an error.
 */
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host HX NDI4 Compatibility Mode API endpoint. GET and POST.
/// </summary>
[Get("host/hx_ndi4_compatibility_mode")]
[Post("host/hx_ndi4_compatibility_mode")]
[DisplayName("Host HX NDI4 Compatibility Mode")]
[Description("Get or set the host HX NDI4 compatibility mode. Will always return the current host HX NDI4 compatibility mode value.")]
public sealed class HostHXCompatibilityMode : BaseEndpoint<HostModel>
{
    public HostHXCompatibilityMode(BridgeSettings subject) : base(subject.HostModel, x => nameof(HostModel.NDI4CompatibilityMode))
    {
    }

    [DisplayName("HX NDI4 Compatibility Mode")]
    [Parameter("value", false, "false", "A boolean to enable or disable NDI4 compatibility mode.")]
    [Description("When provided on a POST request, the host HX NDI4 compatibility mode will be set.")]
    public string NDI4CompatibilityMode { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var itemFound = !string.IsNullOrEmpty(NDI4CompatibilityMode);
        // bool.TryParse accepts "true" or "false" in any letter case, so "TRUE" sets the flag,
        // while "1" or "yes" fall to the error branch.
        var itemValid = bool.TryParse(NDI4CompatibilityMode, out var newItem);
        if (itemFound && itemValid)
        {
            Subject.NDI4CompatibilityMode = newItem;
            serviceResponse.SetContent(Subject.NDI4CompatibilityMode);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.NDI4CompatibilityMode, $"'{NDI4CompatibilityMode}' is not a valid value.");

        }
    }
}
