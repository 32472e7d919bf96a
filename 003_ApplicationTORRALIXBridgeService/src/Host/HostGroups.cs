/*
 * Gets or sets the host's group list as one raw string on the host view model. Any non-empty value
 * is stored unchanged and echoed back; the code does not split, trim or check the comma-separated
 * names.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host Groups API endpoint. GET and POST.
/// </summary>
[Get("host/groups")]
[Post("host/groups")]
[DisplayName("Host Groups")]
[Description("Get or set the host groups to share. Will always return the current host groups.")]
public sealed class HostGroups : BaseEndpoint<HostViewModel>
{
    public HostGroups(HostViewModel subject) : base(subject, x =>
        nameof(HostViewModel.GroupNames))
    {
    }

    [DisplayName("Groups")]
    [Parameter("value", false, "public,test group", "A comma delineated list of group names.")]
    [Description("When provided on a POST request, the host groups will be set.")]
    public string GroupNames { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        if (!string.IsNullOrEmpty(GroupNames))
        {
            Subject.GroupNames = GroupNames;
            serviceResponse.SetContent(Subject.GroupNames);
        }
        else
        {
            // A missing or empty value leaves the groups as they were and returns them with the
            // error text.
            serviceResponse.SetContentAndError(Subject.GroupNames,  "Groups cannot be null or empty.");
        }
    }
}
