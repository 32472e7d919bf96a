using System;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Application.TORRALIX.Bridge.Common.Services;

namespace Application.TORRALIX.Bridge.UI.Views;

/// <summary>
/// The output and error lines of the bridge's processes, from the moment the window opens.
/// </summary>
public sealed class LoggingWindow : Window, IDisposable
{
    private readonly ObservableCollection<string> m_lines = [];
    private readonly CompositeDisposable m_subscriptions = new();

    public LoggingWindow()
    {
        Title = "Logging";
        Width = 640;
        Height = 400;
        Content = new ListBox { ItemsSource = m_lines };
        foreach (var host in ProcessHost._ProcessHosts)
        {
            var name = host.GetType().Name;
            m_subscriptions.Add(host.Output.Merge(host.Errors)
                .Subscribe(x => Dispatcher.BeginInvoke(() => m_lines.Add($"[{name}] {x}"))));
        }
    }

    public void Dispose()
    {
        m_subscriptions.Dispose();
    }
}
