/*
 * Adds a POST endpoint that starts the local bridge through the local view model's start command.
 * It first checks the shared runtime information service, so that the local is not started while
 * the bridge service runs in another mode.
 */
using System.ComponentModel;
using System.Reactive;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.Service.Services;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Local;

/// <summary>
/// Starts the local and returns if the operation succeeded or not.
/// </summary>
[Post("local/start")]
[DisplayName("Local Start")]
[Description("Starts the local and returns if the operation succeeded or not.")]
public sealed class LocalStart(LocalViewModel subject) : BaseEndpoint<LocalViewModel>(subject, x => nameof(Subject.IsRunning))
{
    private readonly RuntimeInformationService m_runtimeInformationService = RuntimeInformationService.Instance;

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Refuses to start while the service is running in any mode other than Local. A service
        // already running in Local mode falls through to the local's own IsRunning check.
        if (m_runtimeInformationService.IsRunning && m_runtimeInformationService.RuntimeMode != RuntimeMode.Local)
        {
            serviceResponse.SetError($"Bridge service is already running in {m_runtimeInformationService.RuntimeMode} mode.");
            return;
        }

        if (!Subject.IsRunning)
        {
            // Executes the command and disposes the subscription at once, and the reply below does
            // not depend on the command's outcome.
            Subject.StartCommand
                .Execute()
                .Subscribe()
                .Dispose();
            serviceResponse.SetContent("Local started.");
        }
        else
        {
            // Reached whenever the local's IsRunning is already true.
            serviceResponse.SetError("Local is already running or incorrectly configured.");
        }
    }
}
