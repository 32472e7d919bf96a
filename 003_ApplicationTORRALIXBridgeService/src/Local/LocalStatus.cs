/*
 * Adds a read-only GET endpoint bound to the local view model's status message.
 */
using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Local;

/// <summary>
/// Gets the current local status message.
/// </summary>
[Get("local/status_message")]
[DisplayName("Local Status")]
[Description("Gets the current local status message.")]
public sealed class LocalStatus(LocalViewModel subject) : BaseEndpoint<LocalViewModel>(subject, x => nameof(Subject.StatusMessage))
{
    /// <summary>
    /// Left empty: no input is taken and nothing on the local view model is changed.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Empty...
    }
}
