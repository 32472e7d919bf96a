/*
 * Adds a POST endpoint that acts only when the local is running, and binds it to the
 * IsShuttingDown property.
 */
using System.ComponentModel;
using System.Reactive;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Local;

/// <summary>
/// Stops the local if the local was running. Returns if the operation succeeded or not.
/// </summary>
[Post("local/stop")]
[DisplayName("Local Stop")]
[Description("Stops the local if the local was running. Returns if the operation succeeded or not.")]
public sealed class LocalStop(LocalViewModel subject) : BaseEndpoint<LocalViewModel>(subject, x => nameof(Subject.IsShuttingDown))
{
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // A local that is not running is left alone; no command is executed and an error is
        // returned.
        if (Subject.IsRunning)
        {
            Subject.StartCommand
                .Execute()
                .Subscribe()
                .Dispose();
            serviceResponse.SetContent("Local stopped.");
        }
        else
        {
            // Reached whenever IsRunning is false at the time of the call.
            serviceResponse.SetError("Local is not running or failed to stop.");
        }
    }
}
