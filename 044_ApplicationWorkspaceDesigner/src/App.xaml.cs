/*
 * Hooks the WPF dispatcher's unhandled-exception event so any UI-thread exception is marked
 * handled, which keeps the process alive, and is shown in a CrashReport window.
 */
using System.Windows.Threading;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace Application.WorkspaceDesigner;

public partial class App
{
    public App()
    {
        DispatcherUnhandledException += application_DispatcherUnhandledException;
    }

    private static void application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        e.Handled = true;
        var report = new CrashReport(e);
        report.Show();
    }
}
