using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Local;

/// <summary>
/// Get or set the local bridge name. Will always return the current local bridge name.
/// </summary>
[Get("local/bridge_name")]
[Post("local/bridge_name")]
[DisplayName("Local Bridge Name")]
[Description("Get or set the local bridge name. Will always return the current local bridge name.")]
public sealed class LocalName(LocalViewModel subject) : BaseEndpoint<LocalViewModel>(subject, x => nameof(Subject.BridgeName))
{
    /// <summary>
    /// When provided on a POST request with a valid bridge name, the local bridge name will be set.
    /// </summary>
    [DisplayName("Bridge Name")]
    [Parameter("value", false, "My Bridge Name", "Any string value.")]
    [Description("When provided on a POST request, the local bridge name will be set.")]
    public string? BridgeName { get; set; }

    /// <summary>
    /// An empty string is rejected, but whitespace-only names pass and are stored as sent.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // On a GET the property is null, so this branch also returns the current name, along with
        // the error text.
        if (!string.IsNullOrEmpty(BridgeName))
        {
            Subject.BridgeName = BridgeName;
            serviceResponse.SetContent(Subject.BridgeName);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.BridgeName, "Bridge Name cannot be null or empty.");
        }
    }
}
