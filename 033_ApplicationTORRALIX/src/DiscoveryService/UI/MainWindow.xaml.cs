using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Classes;
using Application.TORRALIX.DiscoveryService.UI.Models;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;

using Microsoft.Extensions.Logging;

using Framework.UI;

using System;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application.TORRALIX.DiscoveryService.UI.Views;

using Components.UI.WindowedControls;

namespace Application.TORRALIX.DiscoveryService.UI
{
    using System.Reactive.Linq;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class 
        MainWindow : BaseWindow<MainWindowViewModel>
    {
        /// <summary>The reset text</summary>
        private const string _resetText = "Search";
        /// <summary>
        /// The m event id
        /// </summary>
        private readonly EventId m_eventId = new(1, "Discovery");
        /// <summary>
        /// The m logger
        /// </summary>
        private readonly ILogger<MainWindow> m_logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public MainWindow(ILogger<MainWindow> logger)
        {
            InitializeComponent();
            ShouldShutdownOnClose = true;

            m_logger = logger;
            
            // Every error message is logged and then shown in a modal dialog owned by this window.
            // The subscription is released with the window's disposables.
            ViewModel.ErrorCommand.Subscribe(x =>
            {
                DisplayWarningDialogNoCancel dialog = new(
                    "Error",
                    x
                );

                m_logger.LogError(m_eventId, x);
                dialog.OpenDialog(this, isModal: true);
            }).AddToDisposables(this);

            // Applies the implicit Window style explicitly, because a derived window type does not
            // pick up the style keyed by the base Window type.
            Style = (Style)FindResource(typeof(Window));
        }

        /// <summary>Handles the Loaded event of the BaseWindow control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="System.Windows.RoutedEventArgs"/> instance containing the event data</param>
        private void BaseWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // These subscriptions are made only when the DataContext is the main view model when
            // the window loads.
            viewModel.FinderService.NewSource += FinderService_NewSource;
            viewModel.ListenerService.NewReceiver += ListenerService_NewReceiver;
        }

        /// <summary>Handles the NewReceiver event of the ListenerService control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="EventArgs"/> instance containing the event data</param>
        private void ListenerService_NewReceiver(object sender, EventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // With no active search text there is nothing to refresh. A new receiver appears only
            // in the full list.
            if (string.IsNullOrEmpty(viewModel.ListenerSearchText))
            {
                return;
            }
            
            // Adds matches from the new receiver to the existing results. Contains in the search
            // keeps entries from being duplicated.
            SearchListener();
        }

        /// <summary>Handles the NewSource event of the FinderService control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="EventArgs"/> instance containing the event data</param>
        private void FinderService_NewSource(object sender, EventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // With no active search text there is nothing to refresh. A new source appears only in
            // the full list.
            if (string.IsNullOrEmpty(viewModel.DeviceSearchText))
            {
                return;
            }
            
            SearchDevice();
        }

        /// <summary>Handles the Click event of the CheckBox control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="System.Windows.RoutedEventArgs"/> instance containing the event data</param>
        private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unchecking does nothing. Only the checked state starts a connect with both services.
            if (e.Source is CheckBox { IsChecked: false })
            {
                return;
            }

            if (DataContext is MainWindowViewModel viewModel)
            {
                viewModel.SettingsViewModel.Connect(viewModel.ListenerService, viewModel.FinderService);
            }
        }

        /// <summary>Called when [source combo selected item changed event].</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="source">The source.</param>
        private void OnSourceComboSelectedItemChangedEvent(object sender, string source)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            // The sender's DataContext is the receiver row the combo box belongs to.
            if (sender is not FrameworkElement { DataContext: ReceiverViewModel receiver })
            {
                return;
            }

            viewModel.ListenerService.ConnectReceiverToSource(source, receiver);
        }

        /// <summary>Handles the remove source click event.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void RemoveSource_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            if (sender is not FrameworkElement { DataContext: ReceiverViewModel receiver })
            {
                return;
            }

            // An empty source name is passed to detach the receiver from its source.
            viewModel.ListenerService.ConnectReceiverToSource("", receiver);
        }

        /// <summary>Handles the unlock all click event.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void UnlockAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            if (viewModel.ListenerService?.Listeners == null)
            {
                return;
            }

            // Starts from the current flag, so it stays unchanged when there are no receivers at
            // all. Any receiver that is visited makes it false.
            bool retVal = viewModel.ListenerService.HasLockedReceivers;

            foreach(var list in viewModel.ListenerService.Listeners)
            {
                foreach(var receiver in list.Receivers)
                {
                    receiver.IsLocked = false;
                    // Clears top-level receivers and the receivers nested under each input group.
                    retVal = false;
                }

                foreach (var iList in list.InputReceivers)
                {
                    foreach (var iReceiver in iList.Receivers)
                    {
                        iReceiver.IsLocked = false;
                        retVal = false;
                    }
                }
            }

            viewModel.ListenerService.HasLockedReceivers = retVal;
        }

        /// <summary>Handles the lock all click event.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void LockAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            if (viewModel.ListenerService?.Listeners == null)
            {
                return;
            }

            // Stays false when no receiver exists, so the flag reports true only if at least one
            // receiver was actually locked.
            bool retVal = false;

            foreach (var list in viewModel.ListenerService.Listeners)
            {
                foreach (var receiver in list.Receivers)
                {
                    receiver.IsLocked = true;
                    retVal = true;
                }

                foreach (var iList in list.InputReceivers)
                {
                    foreach (var iReceiver in iList.Receivers)
                    {
                        iReceiver.IsLocked = true;
                        retVal = true;
                    }
                }
            }

            viewModel.ListenerService.HasLockedReceivers = retVal;
        }

        /// <summary>
        /// Discoveries the server i p text box_ text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void DiscoveryServerIPTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (DataContext is MainWindowViewModel viewModel && e.OriginalSource is TextBox textBox)
            {
                viewModel.SettingsViewModel.CheckIfValidAddress(textBox.Text);
            }
        }

        /// <summary>
        /// Devices the search_ text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void DeviceSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // The placeholder text counts as an empty search. For example, "Search" clears the
            // results instead of matching sources literally named "Search".
            if (string.IsNullOrEmpty(viewModel.DeviceSearchText) ||
                viewModel.DeviceSearchText == _resetText)
            {
                viewModel.FinderService.SearchSources.Clear();
            }
            else
            {
                // The handler already runs on the UI thread, so Invoke runs the search
                // synchronously.
                Dispatcher.Invoke(DeviceCheckSearch);
            }
        }

        /// <summary>
        /// Devices the search.
        /// </summary>
        private void DeviceCheckSearch()
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // Results are rebuilt from scratch so that sources which no longer match drop out.
            viewModel.FinderService.SearchSources.Clear();
            SearchDevice();
        }

        /// <summary>
        /// Searches the device.
        /// </summary>
        private void SearchDevice()
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            foreach (var device in viewModel.FinderService.Devices)
            {
                foreach (var source in device.Sources)
                {
                    // Sources without a name are skipped entirely, even if their address would
                    // match.
                    if (!string.IsNullOrEmpty(source.FullName))
                    {
                        // A match on either the name or the address adds the source once. The
                        // Contains check stops the second test from adding it again.
                        if (SearchUtil.IsSubstringMatch(viewModel.DeviceSearchText, source.FullName, int.MaxValue) &&
                            !viewModel.FinderService.SearchSources.Contains(source))
                        {
                            viewModel.FinderService.SearchSources.Add(source);
                        }

                        if (!string.IsNullOrEmpty(source.FullIpAddress) 
                            && SearchUtil.IsSubstringMatch(viewModel.DeviceSearchText, source.FullIpAddress, int.MaxValue) 
                            && !viewModel.FinderService.SearchSources.Contains(source))
                        {
                            viewModel.FinderService.SearchSources.Add(source);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Devices the search text box on lost focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeviceSearchTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // An empty box gets the placeholder back, and the TextChanged handler then treats it
            // as no search.
            if (string.IsNullOrEmpty(viewModel.DeviceSearchText))
            {
                viewModel.DeviceSearchText = _resetText;
            }
        }

        /// <summary>
        /// Devices the search text box on got focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeviceSearchTextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // Removes the placeholder on focus so typing starts from an empty box.
            if (viewModel.DeviceSearchText == _resetText)
            {
                viewModel.DeviceSearchText = string.Empty;
            }
        }

        /// <summary>
        /// Listeners the search_ text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void ListenerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // The placeholder counts as no search here too, which keeps the receiver results
            // empty.
            if (string.IsNullOrEmpty(viewModel.ListenerSearchText) ||
                viewModel.ListenerSearchText == _resetText)
            {
                viewModel.ListenerService.SearchReceivers.Clear();
            }
            else
            {
                Dispatcher.Invoke(ListenerCheckSearch);
            }
        }

        /// <summary>
        /// Devices the search.
        /// </summary>
        private void ListenerCheckSearch()
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // Results are rebuilt from scratch so that receivers which no longer match drop out.
            viewModel.ListenerService.SearchReceivers.Clear();
            SearchListener();
        }

        /// <summary>
        /// Searches the listener.
        /// </summary>
        private void SearchListener()
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            foreach (var listener in viewModel.ListenerService.Listeners)
            {
                foreach (var receiver in listener.Receivers)
                {
                    // Only names are matched here, across top-level receivers and the receivers
                    // inside input groups.
                    if (!string.IsNullOrEmpty(receiver.FullName) &&
                        SearchUtil.IsSubstringMatch(viewModel.ListenerSearchText, receiver.FullName, int.MaxValue) &&
                        !viewModel.ListenerService.SearchReceivers.Contains(receiver))
                    {
                        viewModel.ListenerService.SearchReceivers.Add(receiver);
                    }
                }

                foreach (var inputReceiver in listener.InputReceivers)
                {
                    foreach (var receiver in inputReceiver.Receivers)
                    {
                        if (!string.IsNullOrEmpty(receiver.FullName) &&
                            SearchUtil.IsSubstringMatch(viewModel.ListenerSearchText, receiver.FullName, int.MaxValue) &&
                            !viewModel.ListenerService.SearchReceivers.Contains(receiver))
                        {
                            viewModel.ListenerService.SearchReceivers.Add(receiver);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Listeners the search text box on lost focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ListenerSearchTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            if (string.IsNullOrEmpty(viewModel.ListenerSearchText))
            {
                viewModel.ListenerSearchText = _resetText;
            }
        }

        /// <summary>
        /// Listeners the search text box on got focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ListenerSearchTextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            if (viewModel.ListenerSearchText == _resetText)
            {
                viewModel.ListenerSearchText = string.Empty;
            }
        }

        /// <summary>Handles the Click event of the ClearSearchButton control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="System.Windows.RoutedEventArgs"/> instance containing the event data</param>
        private void ClearSearchButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // Clearing the shared source filter affects every source combo box, because they all
            // bind to one view-model property.
            viewModel.SourceSearchText = string.Empty;
        }

        /// <summary>Handles the IsVisibleChanged event of the SearchTextBox control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data</param>
        private void SearchTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            
            // Focuses the popup's search box as soon as it appears, so typing goes into the filter
            // right away.
            if (((TextBox)sender).IsVisible)
            {
                ((TextBox)sender).Focus();
            }
        }

        /// <summary>Handles the PreviewLostKeyboardFocus event of the SearchTextBox control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data</param>
        private void SearchTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Cancels the focus change while focus is inside the box, so the popup's search box
            // keeps focus.
            if (((TextBox)sender).IsKeyboardFocusWithin)
            {
                e.Handled = true;
            }
        }

        /// <summary>Handles the IsOpenChanged event of the PART_Popup control.</summary>
        /// <param name="sender">An object containing data related to this event.</param>
        /// <param name="e">The e.<see cref="EventArgs"/> instance containing the event data</param>
        private void PART_Popup_IsOpenChanged(object sender, System.EventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // The filter is reset on both open and close, so each dropdown starts unfiltered.
            viewModel.SourceSearchText = string.Empty;
        }

        /// <summary>
        /// Clears the device search button on click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ClearDeviceSearchButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // Sets the placeholder rather than empty text. TextChanged then clears the results.
            viewModel.DeviceSearchText = _resetText;
        }

        /// <summary>
        /// Clears the listener search button on click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ClearListenerSearchButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }
            
            // Sets the placeholder rather than empty text. TextChanged then clears the results.
            viewModel.ListenerSearchText = _resetText;
        }

        /// <summary>
        /// Shows the send adv only click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ShowSendAdvOnly_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not CheckBox senderBox)
            {
                return;
            }
            
            if (DataContext is not MainWindowViewModel viewModel)
            {
                return;
            }

            // IsChecked is a nullable bool and is passed through unchanged, including the
            // indeterminate null.
            viewModel.FinderService.UpdateShownSources(senderBox.IsChecked);
        }
    }
}
