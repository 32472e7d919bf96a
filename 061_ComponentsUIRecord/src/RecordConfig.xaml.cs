/*
 * A WPF control edits one recording row bound as its DataContext, expected to be a RecordRow. When
 * the DataContext changes, the volume knob's default is reset to that row's headroom. Browsing for
 * a folder opens a WinForms folder dialog tied to the hosting window and keeps any hosting popup
 * open while the dialog runs. The chosen path is then written back to the row. Gain changes
 * persist the row at once through Serialize.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Interop;
using Components.UI.Controls;
using FrameWork.Versions.CLR;
using Components.UI.Record.Models;
using Components.UI.Shortcuts;
using Framework.UI.Localization;
using Components.UI.Services.Interfaces.Entities;

using UserControl = System.Windows.Controls.UserControl;

namespace Components.UI.Record
{
    public partial class RecordConfig : UserControl
    {
        /// <summary>
        /// The default of false keeps diagnostics off in the designer, where OnInitialized skips
        /// the settings lookup.
        /// </summary>
        private static readonly DependencyProperty AllowDrivespeedTestProperty = DependencyProperty.Register(nameof(AllowDrivespeedTest), typeof(bool), typeof(RecordConfig), new PropertyMetadata(false));

        /// <summary>
        /// Gets/sets whether or not record drive diagnostics are enabled.
        /// </summary>
        public bool AllowDrivespeedTest
        {
            get { return (bool)GetValue(AllowDrivespeedTestProperty); }
            set { SetValue(AllowDrivespeedTestProperty, value); }
        }

        /// <summary>
        /// When true, this view should not trigger a panel closing action.
        /// Use this when needing to open a file browse/folder picker from this control.
        /// </summary>
        public bool HasFolderDialogOpen { get; set; }

        public RecordConfig()
        {
            InitializeComponent();

            DataContextChanged += (s, e) =>
            {
                // Any DataContext that is not a RecordRow leaves the knob default as it was.
                if (!(DataContext is RecordRow row))
                    return;

                RecordVolumeRangeAnimatorKnob.ChangeDefault(row.Headroom);
            };
        }

        protected override void OnInitialized(EventArgs e)
        {
            // Any setting value other than "false" (case-insensitive), including a missing one,
            // enables the drive speed test.
            if (!DesignerProperties.GetIsInDesignMode(this))
                AllowDrivespeedTest = !string.Equals(Access.Setting("/features/enable_drive_diagnostics"), "false", StringComparison.OrdinalIgnoreCase);

            base.OnInitialized(e);
        }

        private void OnDrivespeedTestButtonClicked(object sender, RoutedEventArgs e)
        {
            ShortcutEventArgs shortcutArgs = new ShortcutEventArgs("open_diagnostics_panel", null);
            ShortcutProcessing processType = ShortcutProcessing.AllowProcessing;
            // The diagnostics panel is opened through the shortcut system rather than directly,
            // using the same shortcut name in the event args.
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("open_diagnostics_panel", shortcutArgs, processType, false);
        }

        private void RecordRowBrowseFolderClicked(object sender, System.EventArgs e)
        {
            if (!(sender is FrameworkElement))
                return;
            if (!((sender as FrameworkElement).DataContext is RecordRow row))
                return;

            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Select the directory that you want to use for recording.";
            fbd.RootFolder = Environment.SpecialFolder.MyComputer;
            if (!String.IsNullOrEmpty(row.Folder))
            {
                // A missing folder is created so the dialog can preselect it; creation failures
                // are swallowed and the path is still passed as SelectedPath.
                if (!Directory.Exists(row.Folder))
                {
                    try
                    {
                        Directory.CreateDirectory(row.Folder);
                    }
                    catch { }
                }
                fbd.SelectedPath = row.Folder;
            }

            // Find the containing popup/parent window to manage its behavior
            DependencyObject visualRoot = ControlsHelper.FindVisualRoot(this);
            Popup popup = visualRoot as Popup;
            // The visual root may be the popup itself, or an element whose parent is the popup.
            if (popup == null && visualRoot is FrameworkElement element && element.Parent is Popup parentPopup)
            {
                popup = parentPopup;
            }

            bool originalStaysOpen = false;
            if (popup != null)
            {
                originalStaysOpen = popup.StaysOpen;
                // Forcing StaysOpen stops the popup from closing when focus moves to the modal
                // dialog.
                popup.StaysOpen = true;
            }

            // Create owner window for dialog parenting
            NativeWindow owner = null;
            if (visualRoot is Window window)
            {
                owner = new NativeWindow();
                // Wrapping the WPF window handle makes the WinForms dialog modal to that window;
                // the handle is released once ShowDialog returns.
                owner.AssignHandle(new WindowInteropHelper(window).Handle);
            }

            // The flag is true only while ShowDialog blocks, so panel-closing logic can ignore the
            // focus loss.
            HasFolderDialogOpen = true;
            DialogResult result = owner == null ? fbd.ShowDialog() : fbd.ShowDialog(owner);
            HasFolderDialogOpen = false;
            owner?.ReleaseHandle();

            // Restore original popup behavior after a brief delay to prevent accidental closure
            if (popup != null)
            {
                // The restore waits 50 ms and goes through the Dispatcher because the continuation
                // may run off the UI thread.
                Task.Delay(50).ContinueWith(t =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        popup.StaysOpen = originalStaysOpen;
                    });
                });
            }

            // Cancelling the dialog leaves the row's folder unchanged.
            if (result == DialogResult.OK)
                row.Folder = fbd.SelectedPath;
        }

        private void GainValueChanged(object sender, EventArgs e)
        {
            if (!((sender as FrameworkElement).DataContext is RecordRow row))
                return;

            // Each gain change on a RecordRow-bound control saves the row immediately.
            row.Serialize();
        }
    }
}
