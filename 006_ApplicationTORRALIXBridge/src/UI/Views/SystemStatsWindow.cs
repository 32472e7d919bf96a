using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Application.TORRALIX.Bridge.Common.Services;

namespace Application.TORRALIX.Bridge.UI.Views;

/// <summary>
/// The bridge's processes and their states, refreshed every second.
/// </summary>
public sealed class SystemStatsWindow : Window, IDisposable
{
    private readonly ListBox m_list = new();
    private readonly DispatcherTimer m_timer;

    public SystemStatsWindow()
    {
        Title = "Statistics";
        Width = 420;
        Height = 300;
        Content = m_list;
        m_timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (_, _) => Refresh(), Dispatcher);
        Refresh();
    }

    private void Refresh()
    {
        m_list.ItemsSource = ProcessHost._ProcessHosts
            .Select(x => $"{x.GetType().Name}: {x.ProcessState}{(x.Exit.HasValue ? $" (exit code {x.Exit})" : string.Empty)}")
            .ToList();
    }

    public void Dispose()
    {
        m_timer.Stop();
    }
}
