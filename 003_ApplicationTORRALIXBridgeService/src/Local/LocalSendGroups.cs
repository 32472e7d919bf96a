using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Local;

/// <summary>
/// Get or set the send NDI Groups where locally the sources from this Bridge will appear in. Will always return the current local send groups.
/// </summary>
[Get("local/send_groups")]
[Post("local/send_groups")]
[DisplayName("Local Send Groups")]
[Description("Get or set the send NDI Groups where locally the sources from this Bridge will appear in. Will always return the current local send groups.")]
public sealed class LocalSendGroups(LocalViewModel subject) : BaseEndpoint<LocalViewModel>(subject, x => nameof(Subject.SendGroupNames))
{
    /// <summary>
    /// When provided on a POST request with a valid comma delineated list of send group names, the local send groups will be set.
    /// </summary>
    [DisplayName("Send Groups")]
    [Parameter("value", false, "public,test", "A comma delineated list of send group names.")]
    [Description("When provided on a POST request, the local send groups will be set.")]
    public string? SendGroupNames { get; set; }

    /// <summary>
    /// The list is stored as one raw string. Splitting on commas and trimming entries are left to
    /// the subject.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // A GET arrives with no value, so it falls into the else branch, which still returns the
        // current send groups.
        if (!string.IsNullOrEmpty(SendGroupNames))
        {
            Subject.SendGroupNames = SendGroupNames;
            serviceResponse.SetContent(Subject.SendGroupNames);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.SendGroupNames, "Send Groups cannot be null or empty.");
        }
    }
}
