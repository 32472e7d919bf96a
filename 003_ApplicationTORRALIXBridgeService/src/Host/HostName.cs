/*
 * Gets or sets the host bridge name on the host view model. Any non-empty string, including one
 * made only of spaces, is stored as given and echoed back.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host Name API endpoint. GET and POST.
/// </summary>
[Get("host/bridge_name")]
[Post("host/bridge_name")]
[DisplayName("Host Bridge Name")]
[Description("Get or set the host bridge name. Will always return the current host bridge name.")]
public sealed class HostName : BaseEndpoint<HostViewModel>
{

    public HostName(HostViewModel subject) : base(subject, x => 
        nameof(HostViewModel.BridgeName))
    {
    }

    [DisplayName("Bridge Name")]
    [Parameter("value", false, "My Bridge Host", "Any string value.")]
    [Description("When provided on a POST request, the host bridge name will be set.")]
    public string BridgeName { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        if (!string.IsNullOrEmpty(BridgeName))
        {
            Subject.BridgeName = BridgeName;
            serviceResponse.SetContent(Subject.BridgeName);
        }
        else
        {
            // A missing or empty value leaves the name unchanged; the current name is returned as
            // content alongside the error, so the caller still sees what is set.
            serviceResponse.SetContentAndError(Subject.BridgeName,  "Bridge Name cannot be null or empty.");
        }
    }
}
