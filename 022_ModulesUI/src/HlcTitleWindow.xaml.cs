/*
 * Window for editing a title that forwards most ITitleEditor properties to its EditControl and
 * adds positioning, preset and tab handling around it. Setting TitleHost can embed the host's
 * custom control in PositioningGrid and take up its positioning model, which the reset button then
 * uses. Choosing a preset in the combo becomes a titlesbin shortcut: an empty slot is saved into,
 * a filled one is selected. Tab changes are stored per column in the session, and closing the
 * window lets EditControl clean up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Components.UI.VideoControls;
using Framework.UI;
using Components.UI.CG;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Config;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    public partial class HlcTitleWindow : Window, ITitleEditor
    {
        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.Register("Column", typeof(Column), typeof(HlcTitleWindow),
            new PropertyMetadata(null));

        public static readonly DependencyProperty PositioningProperty =
            DependencyProperty.Register("Positioning", typeof(IPositioning), typeof(HlcTitleWindow));


        /// <summary>
        /// Each forwarding setter writes to EditControl only when the value differs, so assigning
        /// the current value triggers nothing there.
        /// </summary>
        public object CurrentPlaylistItem
        {
            get { return this.EditControl.CurrentPlaylistItem; }
            set
            {
                if (value != this.EditControl.CurrentPlaylistItem)
                {
                    this.EditControl.CurrentPlaylistItem = value;
                }
            }
        }

        public string Filename
        {
      	    get { return this.EditControl.Filename; }
            set
            {
                if (value != this.EditControl.Filename)
                {
                    this.EditControl.Filename = value;
                }
            }
        }

        public string TitleBarText
        {
            get
            {                
                return this.Title;
            }
            set
            {
                if (value != this.Title)
                {
                    this.Title = value;
                }
            }
        }

        public ITitleHost TitleHost
        {
            get { return this.EditControl.TitleHost; }
            set
            {
                if(value != this.EditControl.TitleHost)
                {
                    this.EditControl.TitleHost = value;

                    // Attaching happens only on a real change to a non-null host that reports a
                    // custom control; setting the host to null does nothing here beyond clearing
                    // it.
                    if (value != null && this.EditControl.TitleHost.HasCustonControl())
                    {
                        this.EditControl.TitleHost.AttachCustomControl(this, this.PositioningGrid);

                        // Positioning is replaced only when the grid's DataContext implements
                        // IPositioning, and ResetPositioningClicked works on that object;
                        // otherwise the previous value stays.
                        if (this.PositioningGrid.DataContext != null && this.PositioningGrid.DataContext is IPositioning)
                        {
                            this.Positioning = this.PositioningGrid.DataContext as IPositioning;
                        }
                    }
                    
                }
            }
        }

        public bool UseDataLink
        {
            get { return this.EditControl.UseDataLink; }
            set
            {
                if (value != this.EditControl.UseDataLink)
                {
                    this.EditControl.UseDataLink = value;
                }
            }
        }

        public bool OpenedPlaying
        {
            get { return this.EditControl.OpenedPlaying; }
            set
            {
                if (value != this.EditControl.OpenedPlaying)
                {
                    this.EditControl.OpenedPlaying = value;
                }
            }
        }

        public void ChangePage()
        {
            
        }

        public ObservableCollection<FBBinDataItem> SimplePresets { get; set; }

        public Column Column
        {
            get { return (Column)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        public IPositioning Positioning
        {
            get
            {
                return (IPositioning)GetValue(PositioningProperty);
            }
            set
            {
                SetValue(PositioningProperty, value);
            }
        }

        public HlcTitleWindow()
        {
            InitializeComponent();
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Focus();

            // SimplePresets has to be set before the window loads, because it is handed to the
            // combo only once here.
            this.HlcPresetsCombo.ItemsSource = this.SimplePresets;
        }

        protected void OnTheTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes raised while the tab control normalizes are not user choices and are not
            // recorded.
            if (this.TheTabControl.IsNormalizing)
            {
                return;
            }

            TabItem currentTab = null;

            // SelectionChanged bubbles up from nested selectors too, so only an event whose first
            // added item is a TabItem counts.
            if (e.AddedItems.Count < 1 || !(e.AddedItems[0] is TabItem))
            {
                return;
            }
            else
            {
                currentTab = (e.AddedItems[0] as TabItem);
            }

            if (this.Column != null)
            {
                // The key joins a fixed prefix with the column id, so column 4 stores its tab name
                // under input_config_tab_selection_4.
                SessionHandler.GetSessionHandler().SetAttribute(
                    "input_config_tab_selection_" + this.Column.Id,
                    currentTab.Name);
            }

        }

        private void ResetPositioningClicked(object sender, EventArgs e)
        {
            if (this.Positioning != null)
            {
                this.Positioning.ResetPositionAndCropData();
            }
        }

        private void Close_Window(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveToCompBinItem(object sender)
        {
            FBBinDataItem binItem = sender as FBBinDataItem;

            if (binItem == null)
            {
                return;
            }

            var parms = new ShortcutEventArgs();

            // The shortcut value is Index minus one, so a bin item with Index 3 sends 2; clear and
            // select use the same offset.
            parms.ShortcutName = "titlesbin_save";
            //index not bin item
            parms.SetValue(binItem.Index - 1);

            Shortcuts.GetShortcuts().TriggerShortcut(parms.ShortcutName, parms);
        }

        private void OnClearClicked(object sender)
        {
            FBBinDataItem binItem = sender as FBBinDataItem;

            if (binItem == null)
            {
             
                return;
            }

            var parms = new ShortcutEventArgs();
            parms.ShortcutName = "titlesbin_clear";
            //index not bin item
            parms.SetValue(binItem.Index - 1);

            Shortcuts.GetShortcuts().TriggerShortcut(parms.ShortcutName, parms);
        }

        void BinCombo_AliasEdited(object sender)
        {

        }

        private void BinCombo_SelectionChanged(object sender, EventArgs e)
        {
            ComboBox multicombo = sender as ComboBox;
            if (multicombo == null)
            {
                return;
            }

            FBBinDataItem binItem = multicombo.SelectedItem as FBBinDataItem;

            if (binItem == null)
            {
                return;
            }

            // A slot with no file is saved into rather than selected.
            if (String.IsNullOrEmpty(binItem.Filename))
            {
                this.SaveToCompBinItem(binItem);
            }
            else
            {
                var parms = new ShortcutEventArgs();

                parms.ShortcutName = "titlesbin_select";
                //index not bin item
                parms.SetValue(binItem.Index - 1);

                Shortcuts.GetShortcuts().TriggerShortcut(parms.ShortcutName, parms);
            }

            // Clearing the selection lets the same entry be chosen again; the SelectionChanged
            // this raises finds no selected item and returns at the null check above.
            multicombo.SelectedIndex = -1;
          
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
             if(this.EditControl != null)
            {
                // EditControl is cleaned up before the window finishes closing; the close is not
                // cancelled here.
                this.EditControl.CleanUpClose();
            }
        }
    }
}
