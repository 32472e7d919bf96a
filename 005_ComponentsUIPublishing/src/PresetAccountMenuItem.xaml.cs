/*
 * Code-behind for a menu item bound to an Account that lets the user toggle the account's
 * selection, configure it or delete it. Selection toggles go out through the shared shortcut
 * system under "preset_account_toggle" with the account ID. When the only remaining default
 * account is being unchecked, the item marks the DefaultExportID account as default. While loaded,
 * the item watches the global account list and checks its own box when exactly one account
 * remains. It unsubscribes when unloaded and resubscribes when reloaded.
 */
using Components.UI.Config;
using Components.UI.Styles;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Components.UI.Publishing
{
    public partial class PresetAccountMenuItem
    {
        /// <summary>
        /// These are delegate fields, not events, so assigning one replaces any earlier handler.
        /// Clicked is raised on every item click, whether or not the selection changed.
        /// </summary>
        public RoutedEventHandler Clicked;
        public RoutedEventHandler OnDeletedEventHandler;
        public RoutedEventHandler OnConfigureEventHandler;

        /// <summary>
        /// Starts true and is refreshed from the bound account. OnClicked reads it to decide
        /// whether a click may toggle.
        /// </summary>
        private bool _CanChangeSelection = true;

        public PresetAccountMenuItem()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Loaded += OnLoaded;
            }
            base.OnInitialized(e);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // One-shot handler: later Loaded events go to OnReloaded instead.
            Loaded -= OnLoaded;
            if (DataContext != null)
            {
                if (DataContext is Account account)
                {
                    _CanChangeSelection = !account.IsReadOnly;
                }
            }
            else
            {
                // DataContext is not set yet, so the flag is filled in once it arrives.
                DataContextChanged += OnDataContextChanged;
            }

            AccountManager.Accounts.CollectionChanged += OnAccountCollectionChanged;
            Unloaded += OnUnloaded;

        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AccountManager.Accounts.CollectionChanged -= OnAccountCollectionChanged;
            Unloaded -= OnUnloaded;
            // Paired with OnReloaded, this keeps the subscription to the static collection only
            // while the item is loaded, so an unloaded item is not called.
            Loaded += OnReloaded;
        }

        private void OnReloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnReloaded;
            AccountManager.Accounts.CollectionChanged += OnAccountCollectionChanged;
            Unloaded += OnUnloaded;
        }

        private void OnAccountCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Fires on any change that leaves exactly one account, including adds and removes.
            if (AccountManager.Accounts.Count == 1)
            {
                Checkbox_otb.IsChecked = true;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is Account account)
                {
                    _CanChangeSelection = !account.IsDefault;
                }
            }
        }

        private void OnConfigureGearClicked(object sender, RoutedEventArgs e)
        {
            if (OnConfigureEventHandler != null)
            {
                OnConfigureEventHandler(this, e);
            }
            
            e.Handled = true;
        }

        private void OnDeleteButtonClicked(object sender, RoutedEventArgs e)
        {
            if (OnDeletedEventHandler != null)
            {
                OnDeletedEventHandler(this, e);
            }

            e.Handled = true;
        }

        private void OnClicked(object sender, MouseButtonEventArgs e)
        {
            bool selected = true;
            // With a false flag and a single account, only Clicked is raised and nothing toggles.
            if (_CanChangeSelection || AccountManager.Accounts.Count > 1)
            {
                var account = DataContext as Account;
                int def_count = AccountManager.Accounts.Where(item => item.IsDefault).Count();
                if (account != null)
                {
                    // Example: with one default and this item bound to DefaultExportID, the click
                    // toggles nothing.
                    if (def_count > 1 || account.ID != PublishingServices.DefaultExportID)
                    {
                        // Predicts the checkbox state the toggle should produce; the checkbox
                        // itself is not changed here.
                        selected = !Checkbox_otb.IsChecked.GetValueOrDefault();
                        Components.UI.Shortcuts.ShortcutEventArgs shortcut_args = new Components.UI.Shortcuts.ShortcutEventArgs();
                        shortcut_args.Value = account.ID.ToString();
                        Components.UI.Shortcuts.Shortcuts shortcut = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
                        shortcut?.TriggerShortcut("preset_account_toggle", shortcut_args);
                        // When exactly one default exists and this click unchecks the item, the
                        // DefaultExportID account is forced back to default.
                        if (def_count == 1 && !selected)
                        {
                            var def_account = AccountManager.Find(PublishingServices.DefaultExportID);
                            if (def_account != null)
                            {
                                def_account.IsDefault = true;
                            }
                        }
                    }
                }
            }

            if (Clicked != null)
            {
                Clicked(this, e);
            }
            // Stops the mouse event from bubbling to ancestors.
            e.Handled = true;
        }

    }
}
