/*
 * Shows a grid of memory presets taken from a MemPresetDockModel and sends user actions on them
 * back to that model. Assigning Model makes it the control's DataContext. Rows and Columns limit
 * how many presets VisibileMemPresets exposes, and a change to Model, Rows or Columns raises
 * PropertyChanged for that property. Each click, mouse and menu handler reads the MemPreset from
 * the sender's DataContext, calls the matching Process*Requested method on the model and marks the
 * event handled. Renaming shows the item's ClickAwayTextBox and calls the model once it loses
 * focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Components.UI.Controls;
using Framework.UI;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// Interaction logic for MemPresetPanel.xaml
    /// </summary>
    public partial class MemPresetPanel :
        UserControl,
        INotifyPropertyChanged
    {
        ///////////////////////////////////////////////////////////////
        public event PropertyChangedEventHandler? PropertyChanged;
        ///////////////////////////////////////////////////////////////
        public MemPresetDockModel? Model
        {
            // Backed by ModelProperty, so every assignment passes through OnModelChanged, which
            // copies the value into DataContext.
            get => (MemPresetDockModel?)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Columns and Rows both default to 3 and together cap VisibileMemPresets at Rows * Columns
        /// entries.
        /// </summary>
        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public int Rows
        {
            get => (int)GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        public bool HasContextMenu
        {
            get => (bool)GetValue(HasContextMenuProperty);
            set => SetValue(HasContextMenuProperty, value);
        }

        public bool HasGear
        {
            get => (bool)GetValue(HasGearProperty);
            set => SetValue(HasGearProperty, value);
        }

        public bool HasSnapshot
        {
            get => (bool)GetValue(HasSnapshotProperty);
            set => SetValue(HasSnapshotProperty, value);
        }

        public bool HasRenameMenuItem
        {
            get => (bool)GetValue(HasRenameMenuItemProperty);
            set => SetValue(HasRenameMenuItemProperty, value);
        }

        public bool HasImportMenuItem
        {
            get => (bool)GetValue(HasImportMenuItemProperty);
            set => SetValue(HasImportMenuItemProperty, value);
        }

        public bool HasExportMenuItem
        {
            get => (bool)GetValue(HasExportMenuItemProperty);
            set => SetValue(HasExportMenuItemProperty, value);
        }

        public bool HasDefaultMenuItem
        {
            get => (bool)GetValue(HasDefaultMenuItemProperty);
            set => SetValue(HasDefaultMenuItemProperty, value);
        }

        public bool HasClearMenuItem
        {
            get => (bool)GetValue(HasClearMenuItemProperty);
            set => SetValue(HasClearMenuItemProperty, value);
        }

        /// <summary>
        /// Entries beyond Rows * Columns are left out, so a model holding more presets than the
        /// grid has cells shows only its leading ones.
        /// </summary>
        public IEnumerable<MemPreset> VisibileMemPresets
        {
            get
            {
                // With no model the getter returns an empty list rather than null, so bindings can
                // always enumerate it.
                if (Model == null)
                {
                    return new List<MemPreset>();
                }

                // With the default 3 x 3 grid this yields at most 9 presets, and fewer if the
                // model has fewer. A product of zero or less yields none. Take is lazy, so the
                // model's collection is read only when the result is enumerated.
                return Model.MemPresets.Take(Rows * Columns);
            }
        }

        public MemPresetPanel()
        {
            // A local null DataContext stops the control from inheriting its parent's DataContext
            // until OnModelChanged sets it to Model.
            DataContext = null;
            InitializeComponent();
        }

        /// <summary>
        /// When false, clicking an empty preset does not load it; see CanLoadPreset and
        /// OnMemPresetMouseDown.
        /// </summary>
        public bool LoadOnEmptyPresets { get; set; }

        private void OnSaveClicked(object sender, RoutedEventArgs e)
        {
            // The handlers cast DataContext to the model that OnModelChanged placed there.
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            (DataContext as MemPresetDockModel).ProcessSaveRequested(memPreset);
            e.Handled = true;
        }

        /// <summary>
        /// Length of time the enclosing Popup is held open after a gear click; zero or less turns
        /// this off.
        /// </summary>
        public int KeepPopupOpenMS { get; set; }

        private void OnGearClicked(object sender, RoutedEventArgs e)
        {
            // The parent Popup is looked up only when pinning is enabled, so with KeepPopupOpenMS
            // <= 0 the popup is left untouched.
            Popup parentPopup = KeepPopupOpenMS <= 0 ? null : ControlsHelper.FindSpecificParent<Popup>(this);
            bool staysOpen = false;
            if(parentPopup != null)
            {
                // The current StaysOpen value is saved so it can be put back after the delay.
                staysOpen = parentPopup.StaysOpen;
                // While StaysOpen is true, a click outside the popup does not close it, so it
                // stays up while the gear request is handled.
                parentPopup.StaysOpen = true;
            }

            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            (DataContext as MemPresetDockModel).ProcessGearRequested(memPreset);
            e.Handled = true;
            if (parentPopup != null)
            {
                // A pool thread waits KeepPopupOpenMS and then restores StaysOpen through
                // NetUtilities.InvokeIfNecessary. With 500, the popup returns to its old behavior
                // about half a second after the click.
                Task.Run(() => {
                    Thread.Sleep(KeepPopupOpenMS);
                    NetUtilities.InvokeIfNecessary(() => {
                        parentPopup.StaysOpen = staysOpen;
                    });
                });
            }
        }

        private void OnDefaultPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            (DataContext as MemPresetDockModel).ProcessDefaultRequested(memPreset);
            e.Handled = true;
        }

        private void OnImportPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            (DataContext as MemPresetDockModel).ProcessImportRequested(memPreset);
            e.Handled = true;
        }

        private void OnExportPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            (DataContext as MemPresetDockModel).ProcessExportRequested(memPreset);
            e.Handled = true;
        }

        private void OnClearPresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            (DataContext as MemPresetDockModel).ProcessClearRequested(memPreset);
            e.Handled = true;
        }

        /// <summary>
        /// Returns true if empty presets may be loaded or if this preset is not empty.
        /// </summary>
        private bool CanLoadPreset(MemPreset memPreset)
        {
            return LoadOnEmptyPresets || !memPreset.IsEmpty;
        }

        private void OnMemPresetMouseDown(object sender, MouseButtonEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;
            if (memPreset != null)
            {

                // Example cases: a non-empty preset is loaded. An empty one is loaded when
                // LoadOnEmptyPresets is true. Otherwise, if HasSnapshot is true, the current state
                // is saved into that slot; if not, nothing happens.
                bool canLoad = CanLoadPreset(memPreset);
                if (canLoad)
                {
                    (DataContext as MemPresetDockModel).ProcessLoadRequested(memPreset);
                }
                else if (HasSnapshot)
                {
                    (DataContext as MemPresetDockModel).ProcessSaveRequested(memPreset);
                }
            }
            // The click is marked handled even when the sender has no MemPreset or nothing was
            // done.
            e.Handled = true;
        }

        private void OnMemPresetRightMouseDown(object sender, MouseButtonEventArgs e)
        {
            // If the sender has no MemPreset, the method returns before setting Handled, so the
            // event keeps routing.
            FrameworkElement senderElem = (sender as FrameworkElement);
            if (senderElem == null || senderElem.DataContext == null)
            {
                return;
            }
            MemPreset memPreset = senderElem.DataContext as MemPreset;
            if (memPreset == null)
            {
                return;
            }
            // The context menu is opened through the preset's IsContextMenuOpen flag rather than
            // directly.
            memPreset.IsContextMenuOpen = true;
            e.Handled = true;
        }

        private void OnRenamePresetClicked(object sender, RoutedEventArgs e)
        {
            MemPreset memPreset = (sender as FrameworkElement).DataContext as MemPreset;

            //---------------------------------------------------
            ClickAwayTextBox clickAwayTextBox = GetClickAwayTextBoxForMemPreset(memPreset);
            // If the item's container or text box does not exist, the click does nothing and stays
            // unhandled.
            if (clickAwayTextBox != null)
            {
                clickAwayTextBox.Visibility = Visibility.Visible;
                clickAwayTextBox.Focus();
                // Both logical focus and keyboard focus are set so that typing goes straight into
                // the text box.
                Keyboard.Focus(clickAwayTextBox);

                // The variable is declared null first so the lambda can refer to itself and
                // unsubscribe. That makes it a one-shot handler, so repeated renames do not pile
                // up handlers on the same text box.
                RoutedEventHandler? lostFocusHandler = null;
                lostFocusHandler = (lostFocusSender, lostFocusArgs) =>
                {
                    clickAwayTextBox.LostFocus -= lostFocusHandler;
                    // When the text box loses focus, the model's SpoofRenameShortcut is called for
                    // the edited preset.
                    this.Model.SpoofRenameShortcut(memPreset);
                };
                clickAwayTextBox.LostFocus += lostFocusHandler;
                e.Handled = true;
            }
        }

        private ClickAwayTextBox GetClickAwayTextBoxForMemPreset(MemPreset memPreset)
        {
            ClickAwayTextBox result = null;
            // Gets the generated container for this preset. The result is null if the item has no
            // container yet, or if its container is not a ContentPresenter.
            ContentPresenter contentPresenter = this.TheItemsControl.ItemContainerGenerator.ContainerFromItem(memPreset) as ContentPresenter;
            if (contentPresenter != null)
            {
                IEnumerable < ClickAwayTextBox> clickAwayTextBoxes = contentPresenter.FindVisualChildren<ClickAwayTextBox>();
                // The first ClickAwayTextBox in the container's visual tree is used; null is
                // returned if there is none.
                if (clickAwayTextBoxes.Count() > 0)
                {
                    result = clickAwayTextBoxes.First();
                }
            }
            return result;
        }

        public void OnTextEntryFinishedEditing(object sender, FinishedEditingEventArgs e)
        {
            // Hides the rename text box again once editing ends; any other sender is ignored.
            if (sender is ClickAwayTextBox)
            {
                ((ClickAwayTextBox)sender).Visibility = Visibility.Collapsed;
            }
        }

        ///////////////////////////////////////////////////////////////
        private static void OnModelChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            MemPresetPanel me = sender as MemPresetPanel;

            // We'll place this in the panel's DataContext
            me.DataContext = me.Model;

            // Since MemPresets doesn't change during model's lifetime
            // must explicitly fire property changed event to alert listeners
            // Subscribers can use VisibleMemPresets
            me.PropertyChanged?.Invoke(me, new PropertyChangedEventArgs(nameof(VisibileMemPresets)));
        }

        /// <summary>
        /// Shared callback for Rows and Columns; it only announces that VisibileMemPresets may now
        /// hold a different number of presets.
        /// </summary>
        private static void OnDimensionsChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The sender is always a MemPresetPanel because both properties are registered on this
            // type.
            MemPresetPanel me = sender as MemPresetPanel;

            // Subscribers can use VisibleMemPresets
            me.PropertyChanged?.Invoke(me, new PropertyChangedEventArgs(nameof(VisibileMemPresets)));
        }

        ///////////////////////////////////////////////////////////////
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(nameof(Columns), typeof(int), typeof(MemPresetPanel),
                new PropertyMetadata(3, OnDimensionsChanged));

        /// <summary>
        /// Rows defaults to 3, like Columns, and changes to either go to OnDimensionsChanged.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register(nameof(Rows), typeof(int), typeof(MemPresetPanel),
                new PropertyMetadata(3, OnDimensionsChanged));

        /// <summary>
        /// Defaults to null, which leaves DataContext null and VisibileMemPresets empty until a
        /// model is set.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(MemPresetDockModel), typeof(MemPresetPanel),
                new PropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// The context menu and all five menu item flags default to true.
        /// </summary>
        public static readonly DependencyProperty HasContextMenuProperty =
            DependencyProperty.Register(nameof(HasContextMenu), typeof(bool), typeof(MemPresetPanel), 
                new PropertyMetadata(true));

        /// <summary>
        /// HasGear and HasSnapshot default to false.
        /// </summary>
        public static readonly DependencyProperty HasGearProperty =
            DependencyProperty.Register(nameof(HasGear), typeof(bool), typeof(MemPresetPanel),
                new PropertyMetadata(false));

        /// <summary>
        /// HasSnapshot is read in OnMemPresetMouseDown to decide whether clicking an empty preset
        /// that cannot be loaded saves into it instead.
        /// </summary>
        public static readonly DependencyProperty HasSnapshotProperty =
            DependencyProperty.Register(nameof(HasSnapshot), typeof(bool), typeof(MemPresetPanel), 
                new PropertyMetadata(false));

        public static readonly DependencyProperty HasRenameMenuItemProperty =
            DependencyProperty.Register(nameof(HasRenameMenuItem), typeof(bool), typeof(MemPresetPanel),
                new PropertyMetadata(true));

        public static readonly DependencyProperty HasImportMenuItemProperty =
            DependencyProperty.Register(nameof(HasImportMenuItem), typeof(bool), typeof(MemPresetPanel),
                new PropertyMetadata(true));

        public static readonly DependencyProperty HasExportMenuItemProperty =
            DependencyProperty.Register(nameof(HasExportMenuItem), typeof(bool), typeof(MemPresetPanel),
                new PropertyMetadata(true));

        public static readonly DependencyProperty HasDefaultMenuItemProperty =
            DependencyProperty.Register(nameof(HasDefaultMenuItem), typeof(bool), typeof(MemPresetPanel),
                new PropertyMetadata(true));

        public static readonly DependencyProperty HasClearMenuItemProperty =
            DependencyProperty.Register(nameof(HasClearMenuItem), typeof(bool), typeof(MemPresetPanel),
                new PropertyMetadata(true));
    }
}
