/*
 * Hooks the dispatcher's unhandled-exception event at startup and writes each such exception to
 * the framework debug output under the WEB_CALLER_HOST tag.
 */
using FrameWork.Debug.CLR;
using System;
using System.Windows;
using System.Windows.Threading;
namespace WebCallerHost
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private App()
        {
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled is left unset, so WPF's default handling still follows this log entry.
            DebugOut($"{e.Exception}");
        }

        static void DebugOut(string str)
        {
            FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput(str, "WEB_CALLER_HOST");
        }
    }
}
