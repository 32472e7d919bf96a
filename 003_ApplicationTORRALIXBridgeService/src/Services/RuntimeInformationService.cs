using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Common;

namespace Application.TORRALIX.Bridge.Service.Services;

/// <summary>
/// Which mode the service runs, from the three modes' running state: the service runs one mode
/// at a time.
/// </summary>
public sealed class RuntimeInformationService : ISingletonService
{
    public RuntimeInformationService(HostViewModel hostViewModel, ConnectionViewModel joinViewModel, LocalViewModel localViewModel)
    {
        HostViewModel = hostViewModel;
        JoinViewModel = joinViewModel;
        LocalViewModel = localViewModel;
        Instance = this;
    }

    /// <summary>
    /// The service of this process, once the container has made it.
    /// </summary>
    public static RuntimeInformationService Instance { get; private set; }

    private HostViewModel HostViewModel { get; }
    private ConnectionViewModel JoinViewModel { get; }
    private LocalViewModel LocalViewModel { get; }

    public bool IsRunning => RuntimeMode != RuntimeMode.None;

    public RuntimeMode RuntimeMode =>
        HostViewModel.IsRunning ? RuntimeMode.Host
        : JoinViewModel.IsRunning ? RuntimeMode.Join
        : LocalViewModel.IsRunning ? RuntimeMode.Local
        : RuntimeMode.None;
}
