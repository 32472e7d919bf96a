using System;
using System.Reactive.Disposables;
using System.Windows;
using Application.TORRALIX.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Application.TORRALIX.DiscoveryService.UI.Views;

/// <summary>
/// A window over a view model: the view model comes from the program's host (NDIApplication
/// registers it with the window) and is the window's DataContext. The window's subscriptions are
/// released when it closes; closing a window marked ShouldShutdownOnClose ends the program.
/// </summary>
public class BaseWindow<T> : Window, ICompositDisposable where T : BaseViewModel
{
    public BaseWindow()
    {
        ViewModel = NDIApplication._Host?.Services.GetService<T>();
        DataContext = ViewModel;
    }

    public T ViewModel { get; }

    public bool ShouldShutdownOnClose { get; set; }

    public CompositeDisposable Disposables { get; } = new();

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        Dispose();
        if (ShouldShutdownOnClose)
        {
            System.Windows.Application.Current?.Shutdown();
        }
    }

    public void Dispose()
    {
        Disposables.Dispose();
    }
}
