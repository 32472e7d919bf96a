/*
 * Hosts the drive diagnostics panel and forwards its dialog actions to a
 * DriveDiagnosticsConfiguration. Submit starts a test with the wait cursor and subscribes once to
 * the completion event, which restores the arrow cursor and unsubscribes. Exit cancels the test,
 * and any other action hides the window.
 */
using Components.UI.WindowedControls;
using Modules.UI.Utilities.DriveDiagnostic.Models;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Modules.UI.Utilities.DriveDiagnostic.Controls;

public partial class DriveSpeedResultsWindow : Window
{
    /// <summary>
    /// WPF shares a PropertyMetadata default value across instances, so windows that never set
    /// DriveDiagnostics all use this one configuration object.
    /// </summary>
    public static readonly DependencyProperty DriveDiagnosticsProperty = DependencyProperty.Register(nameof(DriveDiagnostics), typeof(DriveDiagnosticsConfiguration), typeof(DriveSpeedResultsWindow), new PropertyMetadata(new DriveDiagnosticsConfiguration()));
    public DriveDiagnosticsConfiguration DriveDiagnostics
    {
        get => (DriveDiagnosticsConfiguration)GetValue(DriveDiagnosticsProperty);
        set => SetValue(DriveDiagnosticsProperty, value);
    }

    public bool FirstRun { get; set; } = true;

    public DriveSpeedResultsWindow()
    {
        InitializeComponent();
    }

    protected override void OnInitialized(EventArgs e)
    {
        // Handlers are attached only outside the designer. DiagnosticsPanel comes from
        // InitializeComponent, which runs before OnInitialized here.
        if (!DesignerProperties.GetIsInDesignMode(this))
        {
            IsVisibleChanged += OnVisibilityChanged;
            DiagnosticsPanel.DialogActionEvent += OnDiagnosticsPanelActionEvent;
        }

        base.OnInitialized(e);
    }

    private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) { }

    private void OnDiagnosticsPanelActionEvent(object sender, DialogActionType Response)
    {
        if (DriveDiagnostics != null)
        {
            switch (Response)
            {
                case DialogActionType.Exit:
                    DriveDiagnostics.CancelDriveDiagnostics();
                    break;
                case DialogActionType.Submit:
                    Cursor = Cursors.Wait;
                    DriveDiagnostics.StartDriveDiagnostics(DriveDiagnostics.DiagnosticProperties.SelectedDriveRoot);

                    // Removing before adding keeps repeated Submit clicks from stacking several
                    // completion handlers.
                    DriveDiagnostics.OnCompleteEvent -= OnDriveDiagnosticCompleteEvent;
                    DriveDiagnostics.OnCompleteEvent += OnDriveDiagnosticCompleteEvent;
                    break;
                default:
                    Hide();
                    break;
            }
        }
    }

    private void OnDriveDiagnosticCompleteEvent(object sender)
    {
        Cursor = Cursors.Arrow;
        // Unsubscribes so this handler runs only once for each Submit.
        DriveDiagnostics.OnCompleteEvent -= OnDriveDiagnosticCompleteEvent;
    }
}
