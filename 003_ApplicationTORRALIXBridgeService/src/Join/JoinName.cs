using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join bridge name. Will always return the current join bridge name.
/// </summary>
[Get("join/bridge_name")]
[Post("join/bridge_name")]
[DisplayName("Join Bridge Name")]
[Description("Get or set the join bridge name. Will always return the current join bridge name.")]
public sealed class JoinName(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.BridgeName))
{
    /// <summary>
    /// When provided on a POST request with a valid bridge name, the join bridge name will be set.
    /// </summary>
    [DisplayName("Bridge Name")]
    [Parameter("value", false, "My Bridge Name", "Any string value.")]
    [Description("When provided on a POST request, the join bridge name will be set.")]
    public string? BridgeName { get; set; }

    /// <summary>
    /// The name is stored exactly as sent. Only null and empty input are rejected.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // When the value is missing, the current join name is returned with the error text.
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
