/*
 * Starts the host through the host view model's StartCommand after two guards. The shared
 * RuntimeInformationService check rejects the call when the service is running in any mode other
 * than Host. The view model must then allow the command and not already be running.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.Service.Services;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host start API endpoint. POST.
/// </summary>
[Post("host/start")]
[DisplayName("Host Start")]
[Description("Starts the host and returns if the operation succeeded or not.")]
public sealed class HostStart : BaseEndpoint<HostViewModel>
{
    private readonly RuntimeInformationService m_runtimeInformationService = RuntimeInformationService.Instance;

    public HostStart(HostViewModel subject) : base(subject, x => nameof(HostViewModel.IsRunning))
    {
    }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        if (m_runtimeInformationService.IsRunning &&
            m_runtimeInformationService.RuntimeMode!= Common.Data.RuntimeMode.Host)
        {
            serviceResponse.SetError($"Bridge service is already running in {m_runtimeInformationService.RuntimeMode} mode.");
            return;
        }

        if (Subject.CanExecuteStartCommand && !Subject.IsRunning)
        {
            // The command is triggered by subscribing to the observable that Execute returns. The
            // subscription is disposed at once, so the fixed reply does not reflect the command's
            // outcome.
            Subject.StartCommand.Execute().Subscribe().Dispose();
            serviceResponse.SetContent("Host started.");
        }
        else
        {
            serviceResponse.SetError("Host is already running or incorrectly configured.");
        }
    }
}
