/*
 * Starts the join side through the connection view model's StartCommand. The shared
 * RuntimeInformationService check blocks the call while the service runs in a mode other than
 * Join. After that, the command must be executable and the join not yet running.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.Service.Services;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Join start API endpoint. POST.
/// </summary>
[Post("join/start")]
[DisplayName("Join Start")]
[Description("Starts the join and returns if the operation succeeded or not.")]
public sealed class JoinStart : BaseEndpoint<ConnectionViewModel>
{
    private readonly RuntimeInformationService m_runtimeInformationService = RuntimeInformationService.Instance;

    public JoinStart(ConnectionViewModel subject) : base(subject, x => nameof(ConnectionViewModel.IsRunning))
    {
    }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // A service already running in Join mode passes this guard and is then refused by the
        // IsRunning check below.
        if (m_runtimeInformationService.IsRunning &&
            m_runtimeInformationService.RuntimeMode!= Common.Data.RuntimeMode.Join)
        {
            serviceResponse.SetError($"Bridge service is already running in {m_runtimeInformationService.RuntimeMode} mode.");
            return;
        }

        if (Subject.CanExecuteStartCommand && !Subject.IsRunning)
        {
            Subject.StartCommand.Execute().Subscribe().Dispose();
            serviceResponse.SetContent("Join started.");
        }
        else
        {
            serviceResponse.SetError("Join is already running or incorrectly configured.");
        }
    }
}
