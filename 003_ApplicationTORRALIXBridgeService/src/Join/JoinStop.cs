/*
 * Stops a running join by executing the connection view model's StartCommand, the command
 * JoinStart also runs, with only the IsRunning requirement differing. The base is given
 * IsShuttingDown as the property name, and no runtime-mode guard is applied.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Join stop API endpoint. POST.
/// </summary>
[Post("join/stop")]
[DisplayName("Join Stop")]
[Description("Stops the join if the join was running. Returns if the operation succeeded or not.")]
public sealed class JoinStop : BaseEndpoint<ConnectionViewModel>
{
    public JoinStop(ConnectionViewModel subject) : base(subject, x => nameof(ConnectionViewModel.IsShuttingDown))
    {
    }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        if (Subject.CanExecuteStartCommand && Subject.IsRunning)
        {
            Subject.StartCommand.Execute().Subscribe().Dispose();
            serviceResponse.SetContent("Join stopped.");
        }
        else
        {
            serviceResponse.SetError("Join is not running or failed to stop.");
        }
    }
}
