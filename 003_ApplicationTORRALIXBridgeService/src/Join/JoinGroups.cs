using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join groups to share. Will always return the current join groups.
/// </summary>
[Get("join/groups")]
[Post("join/groups")]
[DisplayName("Join Groups")]
[Description("Get or set the join groups to share. Will always return the current join groups.")]
public sealed class JoinGroups(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.GroupNames))
{
    /// <summary>
    /// When provided on a POST request with a valid comma delineated list of group names, the join groups will be set.
    /// </summary>
    [DisplayName("Groups")]
    [Parameter("value", false, "public,test", "A comma delineated list of group names.")]
    [Description("When provided on a POST request, the join groups will be set.")]
    public string? GroupNames { get; set; }

    /// <summary>
    /// Only empty input is rejected, and the groups string is stored unparsed.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // When the value is missing, the current groups are returned with the error text.
        if (!string.IsNullOrEmpty(GroupNames))
        {
            Subject.GroupNames = GroupNames;
            serviceResponse.SetContent(Subject.GroupNames);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.GroupNames, "Groups cannot be null or empty.");
        }
    }
}
