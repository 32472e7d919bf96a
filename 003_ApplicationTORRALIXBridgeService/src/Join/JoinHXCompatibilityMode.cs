using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join HX NDI4 compatibility mode. Will always return the current join HX NDI4 compatibility mode value.
/// </summary>
[Get("join/hx_ndi4_compatibility_mode")]
[Post("join/hx_ndi4_compatibility_mode")]
[DisplayName("Join HX NDI4 Compatibility Mode")]
[Description("Get or set the join HX NDI4 compatibility mode. Will always return the current join HX NDI4 compatibility mode value.")]
public sealed class JoinHXCompatibilityMode(BridgeSettings subject) : BaseEndpoint<ConnectionModel>(subject.JoinModel, x => nameof(Subject.NDI4CompatibilityMode))
{
    /// <summary>
    /// When provided on a POST request with a valid boolean, the join HX NDI4 compatibility mode will be set.
    /// </summary>
    [DisplayName("HX NDI4 Compatibility Mode")]
    [Parameter("value", false, "false", "A boolean to enable or disable NDI4 compatibility mode.")]
    [Description("When provided on a POST request, the join HX NDI4 compatibility mode will be set.")]
    public string? NDI4CompatibilityMode { get; set; }

    /// <summary>
    /// The endpoint binds to the join model taken from the settings, not to a view model.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var received = !string.IsNullOrEmpty(NDI4CompatibilityMode);
        // bool.TryParse accepts "true" or "false" in any case, with surrounding whitespace. "1"
        // and "yes" are rejected.
        var parsed = bool.TryParse(NDI4CompatibilityMode, out var setting);
        if (received && parsed)
        {
            Subject.NDI4CompatibilityMode = setting;
            serviceResponse.SetContent(Subject.NDI4CompatibilityMode);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.NDI4CompatibilityMode, $"'{NDI4CompatibilityMode}' is not a valid value.");
        }
    }
}
