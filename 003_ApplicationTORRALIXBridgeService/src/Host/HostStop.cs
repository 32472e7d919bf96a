/*
 * Stops a running host by executing the same StartCommand that HostStart uses; the two endpoints
 * differ in requiring IsRunning to be true here rather than false. Unlike HostStart, it does not
 * consult the runtime-information service before acting.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host Stop API endpoint. POST.
/// </summary>
[Post("host/stop")]
[DisplayName("Host Stop")]
[Description("Stops the host if the host was running. Returns if the operation succeeded or not.")]
public sealed class HostStop : BaseEndpoint<HostViewModel>
{
    public HostStop(HostViewModel subject) : base(subject, x => nameof(HostViewModel.IsShuttingDown))
    {
    }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        if (Subject.CanExecuteStartCommand && Subject.IsRunning)
        {
            Subject.StartCommand.Execute().Subscribe().Dispose();
            serviceResponse.SetContent("Host stopped.");
        }
        else
        {
            serviceResponse.SetError("Host is not running or failed to stop.");
        }
    }
}
