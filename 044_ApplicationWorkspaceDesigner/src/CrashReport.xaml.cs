/*
 * Shows an unhandled dispatcher exception's message, source and stack trace. The user can save
 * these, together with the assembly version, to a text file. The application shuts down once the
 * window closes. Both buttons end in Close, so every exit path goes through the Closing handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using MessageBox = System.Windows.MessageBox;

namespace Application.WorkspaceDesigner;

public partial class CrashReport
{
    private readonly DispatcherUnhandledExceptionEventArgs _eex;

    public CrashReport(DispatcherUnhandledExceptionEventArgs eex)
    {
        InitializeComponent();
        Closing += crashReport_Closing;
        _eex = eex;

        errorBox.Text += "Message: " + eex.Exception.Message + "\n";
        errorBox.Text += "Source: " + eex.Exception.Source + "\n";
        errorBox.Text += "Stack Trace: " + eex.Exception.StackTrace + "\n";
    }

    private static void crashReport_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Ends the whole application, since the exception that opened this window was marked
        // handled and would otherwise leave the app running.
        System.Windows.Application.Current.Shutdown();
    }

    private void close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void save_Click(object sender, RoutedEventArgs e)
    {
        var errors = "Crash report:"+
                     $"Version: {Assembly.GetExecutingAssembly().GetName().Version}\n"+
                     "Message: " + _eex.Exception.Message + "\n"+
                     "Source: " + _eex.Exception.Source + "\n"+
                     "Stack Trace: " + _eex.Exception.StackTrace + "\n";

        var dlg = new Microsoft.Win32.SaveFileDialog
        {
            DefaultExt = ".txt",
            Filter = "TXT documents (.txt)|*.txt"
        };
        
        // Cancelling the dialog skips the write but still closes, which shuts the application
        // down.
        if (dlg.ShowDialog() == true)
            File.WriteAllText(dlg.FileName, errors);
        Close();
    }
}
