using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using Application.TORRALIX.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Application.TORRALIX.Bridge.UI.Views;

/// <summary>
/// A bridge window with its view model from the application host as its data context. With
/// ShouldShutdownOnClose, closing the window runs the view model's CloseWindow command, which
/// decides whether and how the application quits.
/// </summary>
public abstract class BaseWindow<T> : Window, ICompositDisposable where T : class
{
    private bool m_closing;

    protected BaseWindow()
    {
        ViewModel = Services.GetRequiredService<T>();
        DataContext = ViewModel;
    }

    protected static IServiceProvider Services => NDIApplication._Host.Services;

    public T ViewModel { get; }

    public bool ShouldShutdownOnClose { get; set; }

    public CompositeDisposable Disposables { get; } = new();

    /// <summary>
    /// Shows a dialog over this window, with a view model made for the model given as its data
    /// context; the view model is disposed when the dialog closes.
    /// </summary>
    protected TDialog OpenDialogAndBind<TDialog, TViewModel>(object model)
        where TDialog : Window, new()
    {
        var viewModel = ActivatorUtilities.CreateInstance<TViewModel>(Services, model);
        var dialog = new TDialog { DataContext = viewModel, Owner = this };
        dialog.Closed += (_, _) => (viewModel as IDisposable)?.Dispose();
        dialog.Show();
        return dialog;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        var closeCommand = ViewModel.GetType().GetProperty("CloseWindow")?.GetValue(ViewModel) as ICommand;
        if (!ShouldShutdownOnClose || m_closing || closeCommand == null)
        {
            return;
        }

        // The command shuts the application down itself (and this window with it) or leaves it
        // open.
        e.Cancel = true;
        m_closing = true;
        try
        {
            closeCommand.Execute(null);
        }
        finally
        {
            m_closing = false;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Disposables.Dispose();
        }
    }
}
