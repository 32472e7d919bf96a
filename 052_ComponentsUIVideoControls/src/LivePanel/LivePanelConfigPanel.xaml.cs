/*
 * Provides the editor for one button slot of one preset in a live-panel button grid: its labels,
 * colours or images, font styling, alignment, text size, width and height span, two-state mode and
 * the macros fired in each state. Assigning TheLivePanelData pushes the data into
 * LivePanelButtonGridUserControl and rebinds every editor control, through SetupBindingsPlease, to
 * the slot returned by GetActivePresetSlot(CurrentPresetSelectionIndex,
 * CurrentSlotSelectionIndex). Pressing a grid button changes only CurrentSlotSelectionIndex and
 * then rebinds, so both indices must be set before any editor handler runs. Nearly every handler
 * looks up that same slot again and writes the user's change straight into it. Loaded fills the
 * two macro combo boxes and hooks the hosting Popup's Closed event once, so closing the panel
 * saves the preset name and the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Components.UI.Macros;
using FrameWork.Win32Utilities;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Localization;
using Microsoft.Win32;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// Interaction logic for LivePanelConfigPanel.xaml
    /// </summary>
    public partial class LivePanelConfigPanel
    {
        #region Properties

        /// <summary>
        /// Visibility of the first width choice, held as text rather than as a Visibility value;
        /// SetupBindingsPlease only ever writes "Visible" or "Collapsed" here, based on how many
        /// columns the selected slot can span.
        /// </summary>
        public static readonly DependencyProperty Width1VisibilityProperty =
                        DependencyProperty.Register("Width1Visibility", typeof(string), typeof(LivePanelConfigPanel),
                                                    new PropertyMetadata("Visible"));

        /// <summary>
        /// Visibility text for the second width choice; shown once the selected slot can span at
        /// least one more column.
        /// </summary>
        public static readonly DependencyProperty Width2VisibilityProperty =
                                        DependencyProperty.Register("Width2Visibility", typeof(string), typeof(LivePanelConfigPanel),
                                                                    new PropertyMetadata("Visible"));

        /// <summary>
        /// Visibility text for the third width choice; shown once the selected slot can span at
        /// least two more columns.
        /// </summary>
        public static readonly DependencyProperty Width3VisibilityProperty =
                                                DependencyProperty.Register("Width3Visibility", typeof(string), typeof(LivePanelConfigPanel),
                                                                            new PropertyMetadata("Visible"));

        /// <summary>
        /// Visibility text for the fourth width choice; shown only when the selected slot can span
        /// three or more extra columns.
        /// </summary>
        public static readonly DependencyProperty Width4VisibilityProperty =
                                                        DependencyProperty.Register("Width4Visibility", typeof(string), typeof(LivePanelConfigPanel),
                                                                                    new PropertyMetadata("Visible"));

        /// <summary>
        /// Height counterpart of Width1VisibilityProperty; the registered name "Height1Visibity"
        /// must match the wrapper below and any binding path that uses it, so keep the spelling
        /// identical in both places when editing.
        /// </summary>
        public static readonly DependencyProperty Height1VisibityProperty =
                        DependencyProperty.Register("Height1Visibity", typeof(string), typeof(LivePanelConfigPanel),
                                                    new PropertyMetadata("Visible"));

        /// <summary>
        /// Visibility text for the second height choice, filled from the row-spanning count in
        /// SetupBindingsPlease.
        /// </summary>
        public static readonly DependencyProperty Height2VisibityProperty =
                                        DependencyProperty.Register("Height2Visibity", typeof(string), typeof(LivePanelConfigPanel),
                                                                    new PropertyMetadata("Visible"));
        /// <summary>
        /// Visibility text for the third height choice; collapsed unless the slot can span at least
        /// two more rows.
        /// </summary>
        public static readonly DependencyProperty Height3VisibityProperty =
                                                DependencyProperty.Register("Height3Visibity", typeof(string), typeof(LivePanelConfigPanel),
                                                                            new PropertyMetadata("Visible"));

        /// <summary>
        /// Visibility text for the fourth height choice; visible only when three or more extra rows
        /// are available.
        /// </summary>
        public static readonly DependencyProperty Height4VisibityProperty =
                                                        DependencyProperty.Register("Height4Visibity", typeof(string), typeof(LivePanelConfigPanel),
                                                                                    new PropertyMetadata("Visible"));
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue; WPF bindings and XAML set the
        /// dependency property directly and skip this wrapper, so extra logic added to the setter
        /// would not run for them.
        /// </summary>
        public string Width1Visibility
        {
            get { return (string)GetValue(Width1VisibilityProperty); }
            set { SetValue(Width1VisibilityProperty, value); }
        }
        public string Width2Visibility
        {
            get { return (string)GetValue(Width2VisibilityProperty); }
            set { SetValue(Width2VisibilityProperty, value); }
        }
        public string Width3Visibility
        {
            get { return (string)GetValue(Width3VisibilityProperty); }
            set { SetValue(Width3VisibilityProperty, value); }
        }
        public string Width4Visibility
        {
            get { return (string)GetValue(Width4VisibilityProperty); }
            set { SetValue(Width4VisibilityProperty, value); }
        }

        /// <summary>
        /// Same pattern as the width wrappers; SetupBindingsPlease assigns all four height values
        /// together so they always describe one slot.
        /// </summary>
        public string Height1Visibity
        {
            get { return (string)GetValue(Height1VisibityProperty); }
            set { SetValue(Height1VisibityProperty, value); }
        }
        public string Height2Visibity
        {
            get { return (string)GetValue(Height2VisibityProperty); }
            set { SetValue(Height2VisibityProperty, value); }
        }
        public string Height3Visibity
        {
            get { return (string)GetValue(Height3VisibityProperty); }
            set { SetValue(Height3VisibityProperty, value); }
        }
        public string Height4Visibity
        {
            get { return (string)GetValue(Height4VisibityProperty); }
            set { SetValue(Height4VisibityProperty, value); }
        }
        /// <summary>
        /// Index of the preset being edited; -1 means no preset has been chosen, and SavePresetName
        /// then does nothing.
        /// </summary>
        private int _currentPresetSelectionIndex = -1;
        /// <summary>
        /// The setter writes one value into both this field and the grid control in a single
        /// chained assignment, so the panel and the grid always agree on the preset; the getter
        /// reads only the local field.
        /// </summary>
        public int CurrentPresetSelectionIndex
        {
            get
            {
                return _currentPresetSelectionIndex;
            }
            set
            {
                _currentPresetSelectionIndex = LivePanelButtonGridUserControl.CurrentPresetSelectionIndex = value;
            }
        }

        /// <summary>
        /// Index of the grid button being edited; it starts at 0 to match ToggleButton_01, which
        /// the constructor marks as selected.
        /// </summary>
        private int _currentSlotSelectionIndex = 0;
        /// <summary>
        /// Chained assignment keeps the grid's slot index equal to this one; Tbtn_PreviewMouseDown
        /// is the place that changes it when a grid button is pressed.
        /// </summary>
        public int CurrentSlotSelectionIndex
        {
            get
            {
                return _currentSlotSelectionIndex;
            }
            set
            {
                _currentSlotSelectionIndex = LivePanelButtonGridUserControl.CurrentSlotSelectionIndex = value;
            }
        }

        /// <summary>
        /// Set the first time Loaded runs; Loaded can fire again each time the popup reopens, and
        /// this flag stops the Closed handler from being added more than once.
        /// </summary>
        private bool m_closeEventRegistered;
        /// <summary>
        /// True only while Loaded rebuilds the macro lists; the macro combo handlers return early
        /// while it is set, so clearing and refilling the lists cannot overwrite the slot's stored
        /// OnState or OffState.
        /// </summary>
        private bool _loading;

        private LivePanelData _livePanelData = null;
        /// <summary>
        /// Assigning new data resets the editor: the grid gets the current preset index first and
        /// then the same data object, and InitPresetChange rebinds all controls to the active slot
        /// of that preset.
        /// </summary>
        public LivePanelData TheLivePanelData
        {
            get
            {
                return _livePanelData;
            }
            set
            {
                LivePanelButtonGridUserControl.CurrentPresetSelectionIndex = CurrentPresetSelectionIndex;
                _livePanelData = LivePanelButtonGridUserControl.TheLivePanelData = value;
                InitPresetChange();
            }
        }

        /// <summary>
        /// Macro identifier for the state paired with the Normal combo; when the data, the slot or
        /// its OnState is null the result is "[none]", so the value is never null, though an empty
        /// OnState stays empty.
        /// </summary>
        public string SelectedOnEvent => TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex)?.OnState ?? "[none]";

        /// <summary>
        /// Same as SelectedOnEvent but reads OffState; UpdateMacroSelection uses it for the
        /// Alternate combo.
        /// </summary>
        public string SelectedOffEvent => TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex)?.OffState ?? "[none]";

        #endregion

        #region Constructor

        /// <summary>
        /// The shared brush dictionary must be merged before InitializeComponent so resources used
        /// by the XAML can be found; each new panel adds the dictionary to the application's merged
        /// dictionaries again.
        /// </summary>
        public LivePanelConfigPanel()
        {
            // The palette setting chooses a theme folder; an empty or missing value falls back to
            // "Neo".
            var theme = Access.Setting("/user_interface/palette");
            if (string.IsNullOrEmpty(theme)) theme = "Neo";

            // Builds a relative pack URI from the theme name; for example, theme "Neo" gives
            // "/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml".
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(
                new Uri($"/Components.UI.Styles;Component/{theme}/Brushes-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
            InitializeComponent();

            // Puts the grid into configure mode for the preview this panel edits.
            LivePanelButtonGridUserControl.IsInConfigureMode = true;

            // Marks the first button as selected, matching the initial CurrentSlotSelectionIndex
            // of 0.
            LivePanelButtonGridUserControl.ToggleButton_01.IsSelected = true;

            // Every grid button routes its press to Tbtn_PreviewMouseDown, which picks that button
            // as the slot to edit.
            LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ForEach(tbtn =>
            {
                tbtn.PreviewMouseDown += Tbtn_PreviewMouseDown;
            });

            // Image picks replace the background colour of the matching state; colour picks are
            // handled when the swatch popups close, and those handlers are hooked in
            // SetupBindingsPlease.
            NormalStateButtonColorPicker.ImageSourcedPickedEvent += NormalStateButtonColorPicker_ImageSourcedPickedEvent;
            AlternateStateButtonColorPicker.ImageSourcedPickedEvent += AlternateStateButtonColorPicker_ImageSourcedPickedEvent;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Called whenever new data arrives: shows the Normal tab, unchecks all grid buttons so the
        /// grid shows every button in its normal state, then binds the editor to the active slot.
        /// </summary>
        private void InitPresetChange()
        {
            ButtonStateTabControl.SelectedIndex = 0;
            // ToList takes a snapshot of the checked buttons before any of them is unchecked, and
            // it supplies the List.ForEach used here.
            LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.Where(tbtn => tbtn.IsChecked == true).ToList().ForEach(
                   tbtn => tbtn.IsChecked = false);
            SetupBindingsPlease();
        }

        /// <summary>
        /// Plain index into the grid's button list; an index outside the list throws rather than
        /// returning null.
        /// </summary>
        private LivePanelToggleButton GetCurrentBtn(int index)
        {
            return LivePanelButtonGridUserControl.ListOfLivePanelToggleButton[index];
        }

        /// <summary>
        /// Changing the edited slot follows a fixed order: update the index, rebind controls,
        /// reselect macros, load the state images, choose the tab from the button's checked state,
        /// then sync the colour swatches.
        /// </summary>
        private void Tbtn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This handler is only attached to buttons from ListOfLivePanelToggleButton, so the
            // cast and the IndexOf below find the button.
            var srcButton = sender as LivePanelToggleButton;

            srcButton.IsSelected = true;

            var index = LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.IndexOf(srcButton);

            // Setting the property also updates the grid's slot index, so every
            // GetActivePresetSlot call after this line sees the new slot.
            CurrentSlotSelectionIndex = index;

            // SetupBindingsPlease runs before UpdateMacroSelection because both read the slot
            // chosen by the index set just above.
            SetupBindingsPlease();
            UpdateMacroSelection();
            // Image sources are copied by hand rather than bound: ImageONSource goes to the
            // Alternate picker and ImageOFFSource to the Normal picker.
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
            {
                AlternateStateButtonColorPicker.BackgroundImageSource = presetSlot.ImageONSource;
                NormalStateButtonColorPicker.BackgroundImageSource = presetSlot.ImageOFFSource;
            }

            // Tab 1 (Alternate) is shown when the pressed button is checked, otherwise tab 0;
            // ButtonStateTabControl_SelectionChanged then sets the button's IsChecked from the
            // tab, which gives back the same value.
            ButtonStateTabControl.SelectedIndex = (srcButton.IsChecked != true) ? 0 : 1;


            // Runs after the bindings are set so the swatches show the new slot's stored brushes.
            InitColorPickerSelection();
            // Marking the press handled stops the mouse event from reaching the button's normal
            // handling, so selecting a button for editing does not toggle it; its checked state
            // follows the tab.
            e.Handled = true;
        }

        /// <summary>
        /// The tab decides which state the preview button shows: tab 0 leaves it unchecked
        /// (Normal), any other tab checks it (Alternate); the images are then reloaded from the
        /// slot.
        /// </summary>
        private void ButtonStateTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as NormalizedTabControl;
            // For example, switching to tab 1 while slot 5 is selected checks the sixth grid
            // button so its toggled look is visible.
            GetCurrentBtn(CurrentSlotSelectionIndex).IsChecked = tabControl.SelectedIndex != 0;

            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot == null)
                return;

            AlternateStateButtonColorPicker.BackgroundImageSource = presetSlot.ImageONSource;
            NormalStateButtonColorPicker.BackgroundImageSource = presetSlot.ImageOFFSource;
        }

        /// <summary>
        /// Runs when the Alternate button-colour swatches close; a picked colour becomes the
        /// on-state background and clears the on-state image and its path, so a colour and an image
        /// are never both in use.
        /// </summary>
        private void On_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            // Nothing changes when no colour was picked, including after an image pick, which
            // nulls ColourPicked.
            if (AlternateStateButtonColorPicker.ColourPicked == null || presetSlot == null)
                return;

            presetSlot.TButtonOnBackground = AlternateStateButtonColorPicker.ColourPicked;
            AlternateStateButtonColorPicker.BackgroundImageSource = null;
            presetSlot.ImageONSource = null;
            presetSlot.ImageONSourcePath = null;
        }

        /// <summary>
        /// An image chosen for the Alternate state replaces the colour: it stores the image and its
        /// path, sets a black background and clears the picker's selection.
        /// </summary>
        private void AlternateStateButtonColorPicker_ImageSourcedPickedEvent(object sender, ProcessImageSourceEventArgs e)
        {
            var stringData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);

            if (stringData == null)
                return;

            stringData.ImageONSource = e.TheImageSource;
            stringData.ImageONSourcePath = e.ImageSourcePath;
            stringData.TButtonOnBackground = Brushes.Black;
            AlternateStateButtonColorPicker.ClearSelection();
            // ColourPicked is nulled so that On_ColorPickerSwatchesPopup_Closed, which returns
            // when it is null, does not clear the image that was just stored.
            AlternateStateButtonColorPicker.ColourPicked = null;
        }
        /// <summary>
        /// Off-state mirror of On_ColorPickerSwatchesPopup_Closed: a picked colour replaces any
        /// off-state image and path.
        /// </summary>
        private void Off_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (NormalStateButtonColorPicker.ColourPicked == null || presetSlot == null)
                return;

            presetSlot.TButtonOffBackground = NormalStateButtonColorPicker.ColourPicked;
            NormalStateButtonColorPicker.BackgroundImageSource = null;
            presetSlot.ImageOFFSource = null;
            presetSlot.ImageOFFSourcePath = null;
        }

        /// <summary>
        /// Off-state mirror of the Alternate image handler: the image wins, the background becomes
        /// black and the colour selection is cleared.
        /// </summary>
        private void NormalStateButtonColorPicker_ImageSourcedPickedEvent(object sender, ProcessImageSourceEventArgs e)
        {
            var stringData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);

            if (stringData == null)
                return;

            stringData.ImageOFFSource = e.TheImageSource;
            stringData.ImageOFFSourcePath = e.ImageSourcePath;
            stringData.TButtonOffBackground = Brushes.Black;
            NormalStateButtonColorPicker.ClearSelection();
            NormalStateButtonColorPicker.ColourPicked = null;
        }

        /// <summary>
        /// Marks the swatches that match the slot's stored on and off backgrounds; it does nothing
        /// when there is no data or no slot at the current indices.
        /// </summary>
        private void InitColorPickerSelection()
        {
            if (TheLivePanelData == null)
                return;

            var stringData = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (stringData == null)
                return;

            AlternateStateButtonColorPicker.ForceSelection(stringData.TButtonOnBackground);
            NormalStateButtonColorPicker.ForceSelection(stringData.TButtonOffBackground);
        }
        /// <summary>
        /// _loading surrounds only the rebuild of the macro lists, so selections made during the
        /// rebuild are not written back to the slot.
        /// </summary>
        private void TheLivePanelConfigPanel_Loaded(object sender, RoutedEventArgs e)
        {
            _loading = true;
            UpdateButtonHierarchy();
            _loading = false;

            InitColorPickerSelection();

            // Only the first Loaded attaches the handler; because the handler is a lambda, it
            // could not be removed later with -=.
            if (!m_closeEventRegistered)
            {
                m_closeEventRegistered = true;
                ((Popup)this.Parent).Closed += (c, d) =>
                {
                    // The preset name is copied into the data before SaveToSession(true) so the
                    // saved session holds the latest name.
                    SavePresetName();
                    TheLivePanelData?.SaveToSession(true);
                };
            }
        }

        /// <summary>
        /// Also fills the macro lists when the control is initialized; Loaded rebuilds them from
        /// scratch.
        /// </summary>
        private void TheLivePanelConfigPanel_Initialized(object sender, EventArgs e)
        {
            UpdateButtonHierarchy();
        }

        /// <summary>
        /// Closing sets IsOpen to false, which raises the Popup's Closed event and so triggers the
        /// save hooked in Loaded.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var thePopUp = this.Parent as System.Windows.Controls.Primitives.Popup;

            if (thePopUp != null)
            {
                thePopUp.IsOpen = false;
            }
        }

        /// <summary>
        /// Rebuilds both macro combos with the same entries in the same order: favourites first,
        /// then macro controllers not already listed, then one category per controller that has
        /// children, then a separator and "[none]".
        /// </summary>
        private void UpdateButtonHierarchy()
        {
            // Both lists are cleared together; the duplicate checks below look only at the Normal
            // combo and rely on the Alternate combo holding the same entries.
            NormalStateMacroComboBox.Clear();
            AlternateStateMacroComboBox.Clear();

            // A favourite that is also a top-level macro is added here, and the controller loop
            // later finds its Guid and skips it, so it appears once.
            foreach (var controller in ConfigurationManager.Favorites)
            {
                var containsTag = false;
                // The Guid cast is valid for every item at this stage because the "[none]" entry,
                // whose tag is a string, is only added after both loops.
                foreach (var item in NormalStateMacroComboBox.Items)
                {
                    // The assignment inside the condition stores the comparison, so containsTag is
                    // true exactly when the loop breaks on a match.
                    if (containsTag = controller.Identifier == (Guid)((MenuItem)item).Tag)
                        break;
                }
                if (!containsTag)
                {
                    NormalStateMacroComboBox.AddMenuItem(controller.Name, controller.Identifier);
                    AlternateStateMacroComboBox.AddMenuItem(controller.Name, controller.Identifier)
                        ;
                }
            }
            // Controllers are sorted by kind: macros are added as top-level items, and other
            // controllers with at least one child become categories; other controllers without
            // children are skipped.
            foreach (var controller in ConfigurationManager.Controllers)
            {
                var containsTag = false;
                if (controller.Type == ElementType.Macro)
                {
                    // Check for existance in the single items first
                    foreach (MenuItem item in NormalStateMacroComboBox.Items)
                        if (containsTag = controller.Identifier == (Guid)item.Tag)
                            break;

                    if (!containsTag)
                    {
                        NormalStateMacroComboBox.AddMenuItem(controller.Name, controller.Identifier);
                        AlternateStateMacroComboBox.AddMenuItem(controller.Name, controller.Identifier)
                            ;
                    }
                }
                else if (controller.Children.Count > 0)
                {
                    // The two category objects are kept separately because each child must be
                    // added to the category in its own combo.
                    var category = NormalStateMacroComboBox.AddCategory(controller.Name);
                    var categoryToAdd = AlternateStateMacroComboBox.AddCategory(controller.Name);

                    // The foreach casts each child to MacroController, so a child of another type
                    // would throw here.
                    foreach (MacroController child in controller.Children)
                    {
                        // Check for existance in the submenu
                        foreach (var existing in category.Items)
                            if (existing is MenuItem)
                            {
                                var existingItem = (MenuItem)existing;
                                if (containsTag = child.Identifier == (Guid)existingItem.Tag)
                                    break;
                            }

                        // Add if it doesn't already exist
                        if (!containsTag)
                        {
                            // A child is added to both combos under its category, with its Guid as
                            // the tag.
                            NormalStateMacroComboBox.AddMenuItem(child.Name, category, child.Identifier);
                            AlternateStateMacroComboBox.AddMenuItem(child.Name, categoryToAdd, child.Identifier);
                        }
                    }
                }
            }

            // "[none]" is last and tagged with the string "[none]"; the selection handlers store
            // that tag as the slot's macro value and raise the matching IsMaacroOnStateNone or
            // IsMacroOffStateNone flag.
            NormalStateMacroComboBox.AddSeperator();
            NormalStateMacroComboBox.AddMenuItem("[none]", "[none]");
            AlternateStateMacroComboBox.AddSeperator();
            AlternateStateMacroComboBox.AddMenuItem("[none]", "[none]");
            // Both combos drop their superimposed label after being refilled.
            NormalStateMacroComboBox.SuperimposedLable = null;
            AlternateStateMacroComboBox.SuperimposedLable = null;

            // After the lists are refilled, select the entries that match the current slot.
            UpdateMacroSelection();
        }

        /// <summary>
        /// Selects the Normal and Alternate entries for the current slot. Each side picks "[none]"
        /// when its none flag is set or its stored value is "[none]"; otherwise it parses the
        /// stored value as a Guid and finds it. An empty value keeps any existing selection and
        /// falls back to "[none]" only when nothing is selected.
        /// </summary>
        private void UpdateMacroSelection()
        {
            if (!string.IsNullOrEmpty(SelectedOnEvent))
            {
                // The slot is fetched again only to read its none flag; SelectedOnEvent already
                // covered the null data and null slot cases by returning "[none]".
                var presetSlot = TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.IsMaacroOnStateNone)
                {
                    NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue("[none]");
                }
                else if (SelectedOnEvent == "[none]")
                {
                    NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue("[none]");
                }
                else
                {
                    // new Guid throws FormatException when the text is not a Guid; stored values
                    // come from Tag.ToString() of Guid tags or from "[none]", which is handled
                    // above.
                    NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue(new Guid(SelectedOnEvent));
                }
            }
            else if (NormalStateMacroComboBox.SelectedIndex == -1)
            {
                NormalStateMacroComboBox.SelectedIndex = NormalStateMacroComboBox.FindValue("[none]");
            }

            // The Alternate combo follows the same rules using OffState and IsMacroOffStateNone.
            if (!string.IsNullOrEmpty(SelectedOffEvent))
            {
                var presetSlot = TheLivePanelData?.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.IsMacroOffStateNone)
                {
                    AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue("[none]");
                }
                else if (SelectedOffEvent == "[none]")
                {
                    AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue("[none]");
                }
                else
                {
                    AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue(new Guid(SelectedOffEvent));
                }
            }
            else if (AlternateStateMacroComboBox.SelectedIndex == -1)
            {
                AlternateStateMacroComboBox.SelectedIndex = AlternateStateMacroComboBox.FindValue("[none]");
            }

        }

        /// <summary>
        /// Two-state mode lets the selected grid button toggle.
        /// </summary>
        private void TwoStateButtonCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ElementAt(CurrentSlotSelectionIndex).IsToggleable = true;
        }

        /// <summary>
        /// Leaving two-state mode also makes the button non-toggleable and returns to the Normal
        /// tab; if the tab changes, ButtonStateTabControl_SelectionChanged then unchecks the
        /// button.
        /// </summary>
        private void TwoStateButtonCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ElementAt(CurrentSlotSelectionIndex).IsToggleable = false;
            ButtonStateTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Writes the Normal combo's choice to the slot as OnState, the same pairing
        /// UpdateMacroSelection reads back, so the two must be changed together.
        /// </summary>
        private void NormalStateMacroComboBox_SelectedItemChanged(object sender, EventArgs e)
        {
            // Skipped while Loaded rebuilds the lists and before any data is assigned.
            if (_loading || TheLivePanelData == null)
                return;
            var theComboBox = sender as HierarchicalCombo;

            if (theComboBox != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (theComboBox.SelectedItem is MenuItem theSelection && presetSlot != null)
                {
                    // A slot without a macro container gets an empty LivePanelButtonMacros before
                    // its state is written.
                    if (presetSlot.TheeLivePanelBtnMacros == null)
                    {
                        presetSlot.TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                    }
                    // Tag.ToString() gives the Guid text for a macro or the string "[none]" for
                    // the none entry; the flag records which case it was.
                    presetSlot.OnState = theSelection.Tag.ToString();
                    presetSlot.IsMaacroOnStateNone = theSelection.Tag.ToString() == "[none]";
                }
            }

        }
        /// <summary>
        /// Alternate counterpart: the choice goes to OffState and IsMacroOffStateNone.
        /// </summary>
        private void AlternateStateMacroComboBox_SelectedItemChanged(object sender, EventArgs e)
        {
            if (_loading || TheLivePanelData == null)
                return;
            var theComboBox = sender as HierarchicalCombo;

            if (theComboBox != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (theComboBox.SelectedItem is MenuItem theSelection && presetSlot != null)
                {
                    if (presetSlot.TheeLivePanelBtnMacros == null)
                    {
                        presetSlot.TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                    }
                    presetSlot.OffState = theSelection.Tag.ToString();
                    presetSlot.IsMacroOffStateNone = theSelection.Tag.ToString() == "[none]";
                }
            }
        }


        /// <summary>
        /// Copies the preset-name text box into the name property for the current preset: index 0
        /// goes to Preset1Name, up to index 7 going to Preset8Name. Index -1, a value above 7, or
        /// no data leaves all names unchanged, and a name that already matches is not reassigned.
        /// </summary>
        private void SavePresetName()
        {
            var useless = PresetNameTextBox;
            if (TheLivePanelData != null && CurrentPresetSelectionIndex != -1)
            {
                switch (CurrentPresetSelectionIndex)
                {
                    case 0:
                        if (TheLivePanelData.Preset1Name != useless.Text)
                            TheLivePanelData.Preset1Name = useless.Text;
                        break;
                    case 1:
                        if (TheLivePanelData.Preset2Name != useless.Text)
                            TheLivePanelData.Preset2Name = useless.Text;
                        break;
                    case 2:
                        if (TheLivePanelData.Preset3Name != useless.Text)
                            TheLivePanelData.Preset3Name = useless.Text;
                        break;
                    case 3:
                        if (TheLivePanelData.Preset4Name != useless.Text)
                            TheLivePanelData.Preset4Name = useless.Text;
                        break;
                    case 4:
                        if (TheLivePanelData.Preset5Name != useless.Text)
                            TheLivePanelData.Preset5Name = useless.Text;
                        break;
                    case 5:
                        if (TheLivePanelData.Preset6Name != useless.Text)
                            TheLivePanelData.Preset6Name = useless.Text;
                        break;
                    case 6:
                        if (TheLivePanelData.Preset7Name != useless.Text)
                            TheLivePanelData.Preset7Name = useless.Text;
                        break;
                    case 7:
                        if (TheLivePanelData.Preset8Name != useless.Text)
                            TheLivePanelData.Preset8Name = useless.Text;
                        break;
                    default:
                        break;
                }
            }

        }
        /// <summary>
        /// Points every editor control at the current slot. SetBinding replaces any binding already
        /// on the target property, so calling this again after a slot change moves all controls to
        /// the new slot. Many controls also get the slot's value directly, because they are not
        /// driven by a binding alone.
        /// </summary>
        private void SetupBindingsPlease()
        {
            // When no slot exists at the current indices, nothing changes and the controls keep
            // the previous slot.
            var activePresetSlot = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (activePresetSlot != null)
            {
                // The name box is bound to the data's ActivePreset rather than to the slot,
                // because the name belongs to the whole preset.
                var b = new Binding("ActivePreset")
                {
                    Source = _livePanelData

                };
                PresetNameTextBox.SetBinding(TextBox.TextProperty, b);

                // Two-state mode is bound to the slot's IsTwoStateMode; the checkbox value is also
                // set directly further down.
                b = new Binding("IsTwoStateMode")
                {
                    Source = activePresetSlot

                };
                TwoStateButtonCheckbox.SetBinding(ToggleButton.IsCheckedProperty, b);

                // Note the pairing: Normal controls use the OFF properties of the slot and
                // Alternate controls the ON properties.
                b = new Binding("TButtonOffLabel")
                {
                    Source = activePresetSlot
                };
                NormalStateLabelTextBox.SetBinding(TextBox.TextProperty, b);

                b = new Binding("TButtonOnLabel")
                {
                    Source = activePresetSlot
                };
                AlternateStateLabelTextBox.SetBinding(TextBox.TextProperty, b);

                // The background pickers are bound to the slot's brushes and then given the
                // current brush at once.
                b = new Binding("TButtonOnBackground")
                {
                    Source = activePresetSlot
                };
                AlternateStateButtonColorPicker.SetBinding(ColorPicker.ColourPickedProperty, b);
                AlternateStateButtonColorPicker.ColourPicked = activePresetSlot.TButtonOnBackground;

                b = new Binding("TButtonOffBackground")
                {
                    Source = activePresetSlot
                };
                NormalStateButtonColorPicker.SetBinding(ColorPicker.ColourPickedProperty, b);
                NormalStateButtonColorPicker.ColourPicked = activePresetSlot.TButtonOffBackground;

                // Text colour pickers use the same pattern for the on and off text colours.
                b = new Binding("TextONColour")
                {
                    Source = activePresetSlot
                };
                AlternateStateTextColorPicker.SetBinding(ColorPicker.ColourPickedProperty, b);
                AlternateStateTextColorPicker.ColourPicked = activePresetSlot.TextONColour;

                b = new Binding("TextOFFColour")
                {
                    Source = activePresetSlot
                };
                NormalStateTextColorPicker.SetBinding(ColorPicker.ColourPickedProperty, b);
                NormalStateTextColorPicker.ColourPicked = activePresetSlot.TextOFFColour;

                // The preview grid button is bound to the slot's styling, so edits appear on it at
                // once; ON values go to its Toggled properties and OFF values to the plain ones.
                var button = LivePanelButtonGridUserControl.ListOfLivePanelToggleButton.ElementAt(CurrentSlotSelectionIndex);
                b = new Binding("ONFontWeight")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.FontWeightToggledProperty, b);
                // Toggle buttons are set from the stored values instead of being bound; their
                // Checked and Unchecked handlers write changes back to the slot.
                AlternateStateTextBoldToggleButton.IsChecked = activePresetSlot.ONFontWeight == System.Windows.FontWeights.Bold;

                b = new Binding("OFFFontWeight")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.FontWeightProperty, b);
                NormalStateTextBoldToggleButton.IsChecked = activePresetSlot.OFFFontWeight == System.Windows.FontWeights.Bold;

                b = new Binding("ONTextStyle")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.FontStyleToggledProperty, b);
                AlternateStateTextItalicToggleButton.IsChecked = activePresetSlot.ONTextStyle == FontStyles.Italic;

                b = new Binding("OFFTextStyle")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.FontStyleProperty, b);
                NormalStateTextItalicToggleButton.IsChecked = activePresetSlot.OFFTextStyle == FontStyles.Italic;

                b = new Binding("ONTextUnderline")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.TextDecorationsToggledProperty, b);
                // Underline counts as on for any non-null decoration, which matches the handlers
                // that store TextDecorations.Underline or null.
                AlternateStateTextUnderlineToggleButton.IsChecked = activePresetSlot.ONTextUnderline != null;
                b = new Binding("OFFTextUnderline")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.TextDecorationsNormalProperty, b);
                NormalStateTextUnderlineToggleButton.IsChecked = activePresetSlot.OFFTextUnderline != null;

                // The span text is bound to SelectedValuePath, and the visible choice is set by
                // index: if ControlsHelper.ExtractNumbersAsInt returns 2 for the slot's
                // ColumnSpan, index 1 (the second entry) is selected, and that selection change
                // reaches ButtonWidthComboBox_SelectionChanged.
                b = new Binding("ColumnSpan")
                {
                    Source = activePresetSlot
                };
                ButtonWidthComboBox.SetBinding(Selector.SelectedValuePathProperty, b);
                ButtonWidthComboBox.SelectedIndex = ControlsHelper.ExtractNumbersAsInt(activePresetSlot.ColumnSpan) - 1;

                // Height uses the same rule with RowSpan and
                // ButtonHeightComboBox_SelectionChanged.
                b = new Binding("RowSpan")
                {
                    Source = activePresetSlot
                };
                ButtonHeightComboBox.SetBinding(Selector.SelectedValuePathProperty, b);
                ButtonHeightComboBox.SelectedIndex = ControlsHelper.ExtractNumbersAsInt(activePresetSlot.RowSpan) - 1;

                // Alignment is bound for the preview button; the matching radio buttons are set by
                // hand below.
                b = new Binding("ONHorizontalText")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentToggledProperty, b);

                b = new Binding("OFFHorizontalText")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentProperty, b);
                b = new Binding("ONVerticalText")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.VerticalTextAlignmentToggledProperty, b);

                b = new Binding("OFFVerticalText")
                {
                    Source = activePresetSlot
                };
                button.SetBinding(LivePanelToggleButton.VerticalTextAlignmentProperty, b);

                // Looks for the first StackPanel in the popup's Grid and needs exactly three radio
                // buttons, taken as 12, 16 and 20 in that order; any other count, or any other
                // stored size, leaves the radios unchanged.
                if (NormalStateTextSizeTogglePopup.Child is Grid childGrid && childGrid.Children.Count > 0 && childGrid.Children.OfType<StackPanel>().Count() > 0)
                {
                    var radioButtons = childGrid.Children.OfType<StackPanel>().First().Children.OfType<RadioButton>().ToList();
                    if (radioButtons.Count == 3)
                    {
                        // Checking a radio runs its Checked handler, which writes the same size
                        // back only when it differs and closes the size toggle.
                        if (activePresetSlot.OFFTextSize == 12) radioButtons[0].IsChecked = true;
                        else if (activePresetSlot.OFFTextSize == 16) radioButtons[1].IsChecked = true;
                        else if (activePresetSlot.OFFTextSize == 20) radioButtons[2].IsChecked = true;
                    }
                }

                if (AlternateStateTextSizeTogglePopup.Child is Grid childGrid2 && childGrid2.Children.Count > 0 && childGrid2.Children.OfType<StackPanel>().Count() > 0)
                {
                    var radioButtons = childGrid2.Children.OfType<StackPanel>().First().Children.OfType<RadioButton>().ToList();
                    if (radioButtons.Count == 3)
                    {
                        if (activePresetSlot.ONTextSize == 12) radioButtons[0].IsChecked = true;
                        else if (activePresetSlot.ONTextSize == 16) radioButtons[1].IsChecked = true;
                        else if (activePresetSlot.ONTextSize == 20) radioButtons[2].IsChecked = true;
                    }
                }


                // Only Left, Center and Right check a radio; any other alignment value leaves the
                // previous radio checked.
                if (activePresetSlot.OFFHorizontalText == HorizontalAlignment.Left)
                    NormalStateAlignTextLeftRadioButton.IsChecked = true;
                else if (activePresetSlot.OFFHorizontalText == HorizontalAlignment.Center)
                    NormalStateAlignTextCenterRadioButton.IsChecked = true;
                else if (activePresetSlot.OFFHorizontalText == HorizontalAlignment.Right)
                    NormalStateAlignTextRightRadioButton.IsChecked = true;

                if (activePresetSlot.ONHorizontalText == HorizontalAlignment.Left)
                    AlternateStateAlignTextLeftHorizontalRadioButton.IsChecked = true;
                else if (activePresetSlot.ONHorizontalText == HorizontalAlignment.Center)
                    AlternateStateAlignTextCenterHorizontallyRadioButton.IsChecked = true;
                else if (activePresetSlot.ONHorizontalText == HorizontalAlignment.Right)
                    AlternateStateAlignTextRightHorizontalRadioButton.IsChecked = true;

                // Vertical alignment follows the same rule with Top, Center and Bottom.
                if (activePresetSlot.OFFVerticalText == VerticalAlignment.Top)
                    NormalStateAlignTextTopVerticalRadioButton.IsChecked = true;
                else if (activePresetSlot.OFFVerticalText == VerticalAlignment.Center)
                    NormalStateAlignTextCenterVerticallyRadioButton.IsChecked = true;
                else if (activePresetSlot.OFFVerticalText == VerticalAlignment.Bottom)
                    NormalStateAlignTextBottomVerticalRadioButton.IsChecked = true;

                if (activePresetSlot.ONVerticalText == VerticalAlignment.Top)
                    AlternateStateAlignTextTopVerticalRadioButton.IsChecked = true;
                else if (activePresetSlot.ONVerticalText == VerticalAlignment.Center)
                    AlternateStateAlignTextCenterVerticallyRadioButton.IsChecked = true;
                else if (activePresetSlot.ONVerticalText == VerticalAlignment.Bottom)
                    AlternateStateAlignTextBottomVerticalRadioButton.IsChecked = true;

                // Removing before adding keeps exactly one subscription per swatch popup, however
                // often this method runs; removing a handler that was never added does nothing.
                NormalStateButtonColorPicker.ColorPickerSwatchesPopup.Closed -= Off_ColorPickerSwatchesPopup_Closed;
                NormalStateButtonColorPicker.ColorPickerSwatchesPopup.Closed += Off_ColorPickerSwatchesPopup_Closed;
                AlternateStateButtonColorPicker.ColorPickerSwatchesPopup.Closed -= On_ColorPickerSwatchesPopup_Closed;
                AlternateStateButtonColorPicker.ColorPickerSwatchesPopup.Closed += On_ColorPickerSwatchesPopup_Closed;

                NormalStateTextColorPicker.ColorPickerSwatchesPopup.Closed -= Off_Text_ColorPickerSwatchesPopup_Closed;
                NormalStateTextColorPicker.ColorPickerSwatchesPopup.Closed += Off_Text_ColorPickerSwatchesPopup_Closed;
                AlternateStateTextColorPicker.ColorPickerSwatchesPopup.Closed -= On_Text_ColorPickerSwatchesPopup_Closed;
                AlternateStateTextColorPicker.ColorPickerSwatchesPopup.Closed += On_Text_ColorPickerSwatchesPopup_Closed;

                // Setting the checkbox raises Checked or Unchecked when the value changes, which
                // updates IsToggleable on the current grid button.
                TwoStateButtonCheckbox.IsChecked = activePresetSlot.IsTwoStateMode;

                // The number of indexes GetIndexexForSpanningCol returns for this slot decides how
                // many width choices appear: a count of n shows the first n + 1 choices, and 3 or
                // more shows all four. For example, a count of 1 shows Width1 and Width2 and
                // collapses the rest.
                switch (_livePanelData.TheMatrix.GetIndexexForSpanningCol(CurrentSlotSelectionIndex).Count)
                {
                    case 0:
                        Width1Visibility = "Visible";
                        Width2Visibility = "Collapsed";
                        Width3Visibility = "Collapsed";
                        Width4Visibility = "Collapsed";
                        break;
                    case 1:
                        Width1Visibility = "Visible";
                        Width2Visibility = "Visible";
                        Width3Visibility = "Collapsed";
                        Width4Visibility = "Collapsed";
                        break;
                    case 2:
                        Width1Visibility = "Visible";
                        Width2Visibility = "Visible";
                        Width3Visibility = "Visible";
                        Width4Visibility = "Collapsed";
                        break;
                    case 3:
                        Width1Visibility = "Visible";
                        Width2Visibility = "Visible";
                        Width3Visibility = "Visible";
                        Width4Visibility = "Visible";
                        break;
                    default:
                        Width1Visibility = "Visible";
                        Width2Visibility = "Visible";
                        Width3Visibility = "Visible";
                        Width4Visibility = "Visible";
                        break;
                }

                // The height choices use the row count from GetIndexexForSpanningRow with the same
                // mapping.
                switch (_livePanelData.TheMatrix.GetIndexexForSpanningRow(CurrentSlotSelectionIndex).Count)
                {
                    case 0:
                        Height1Visibity = "Visible";
                        Height2Visibity = "Collapsed";
                        Height3Visibity = "Collapsed";
                        Height4Visibity = "Collapsed";
                        break;
                    case 1:
                        Height1Visibity = "Visible";
                        Height2Visibity = "Visible";
                        Height3Visibity = "Collapsed";
                        Height4Visibity = "Collapsed";
                        break;
                    case 2:
                        Height1Visibity = "Visible";
                        Height2Visibity = "Visible";
                        Height3Visibity = "Visible";
                        Height4Visibity = "Collapsed";
                        break;
                    case 3:
                        Height1Visibity = "Visible";
                        Height2Visibity = "Visible";
                        Height3Visibity = "Visible";
                        Height4Visibity = "Visible";
                        break;
                    default:
                        Height1Visibity = "Visible";
                        Height2Visibity = "Visible";
                        Height3Visibity = "Visible";
                        Height4Visibity = "Visible";
                        break;
                }

                // The data is assigned to the grid again after all changes to the slot and the
                // visibility values.
                LivePanelButtonGridUserControl.TheLivePanelData = _livePanelData;
            }
        }
        /// <summary>
        /// A width choice is stored twice: as a number in the matrix, which lays out the grid, and
        /// as the original text on the slot, which SetupBindingsPlease reads back.
        /// </summary>
        private void ButtonWidthComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_livePanelData != null && e.AddedItems.Count > 0)
            {
                // Only a ComboBoxItem whose Content is a string is handled; other items or an
                // empty selection change nothing.
                if (e.AddedItems[0] is ComboBoxItem combobox && combobox.Content is string newWidth && TheLivePanelData != null)
                {
                    _livePanelData.TheMatrix.SetMatrixSlotColumnSpan(CurrentSlotSelectionIndex, ControlsHelper.ExtractNumbersAsInt(newWidth));
                    _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex).ColumnSpan = newWidth;

                }
            }
        }
        /// <summary>
        /// Height counterpart: the row span goes to the matrix as a number and to the slot as text.
        /// </summary>
        private void ButtonHeightComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_livePanelData != null && e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] is ComboBoxItem combobox && combobox.Content is string newHeight && TheLivePanelData != null)
                {
                    _livePanelData.TheMatrix.SetMatrixSlotRowSpan(CurrentSlotSelectionIndex, ControlsHelper.ExtractNumbersAsInt(newHeight));
                    _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex).RowSpan = newHeight;

                }
            }
        }

        /// <summary>
        /// Copies the Alternate text colour to the slot when its swatch popup closes; the picked
        /// value is stored as it is, including null.
        /// </summary>
        private void On_Text_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.TextONColour = AlternateStateTextColorPicker.ColourPicked;
        }

        /// <summary>
        /// Copies the Normal text colour to the slot's TextOFFColour when its swatch popup closes.
        /// </summary>
        private void Off_Text_ColorPickerSwatchesPopup_Closed(object sender, EventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.TextOFFColour = NormalStateTextColorPicker.ColourPicked;
        }

        /// <summary>
        /// The bold toggles switch the slot's font weight between Bold and Normal;
        /// SetupBindingsPlease sets their state from the stored weight.
        /// </summary>
        private void NormalStateTextBoldToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.OFFFontWeight = FontWeights.Bold;
        }

        private void NormalStateTextBoldToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.OFFFontWeight = FontWeights.Normal;
        }

        private void AlternateStateTextBoldToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.ONFontWeight = FontWeights.Bold;
        }

        private void AlternateStateTextBoldToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.ONFontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// The italic toggles switch the slot's text style between Italic and Normal.
        /// </summary>
        private void NormalStateTextItalicToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.OFFTextStyle = FontStyles.Italic;
        }

        private void NormalStateTextItalicToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.OFFTextStyle = FontStyles.Normal;
        }

        private void AlternateStateTextItalicToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.ONTextStyle = FontStyles.Italic;
        }

        private void AlternateStateTextItalicToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.ONTextStyle = FontStyles.Normal;
        }

        /// <summary>
        /// The underline toggles store TextDecorations.Underline or null, matching the non-null
        /// test in SetupBindingsPlease.
        /// </summary>
        private void AlternateStateTextUnderlineToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.ONTextUnderline = TextDecorations.Underline;
        }

        private void AlternateStateTextUnderlineToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.ONTextUnderline = null;
        }

        private void NormalStateTextUnderlineToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.OFFTextUnderline = TextDecorations.Underline;
        }

        private void NormalStateTextUnderlineToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot != null)
                presetSlot.OFFTextUnderline = null;
        }

        /// <summary>
        /// Each size radio stores its size (12, 16 or 20) only when it differs, then unchecks the
        /// size toggle button; the Unchecked handlers only uncheck that toggle.
        /// </summary>
        private void NormalStateTextSizeSmall_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot.OFFTextSize != 12)
                presetSlot.OFFTextSize = 12;
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        private void NormalStateTextSizeSmall_Unchecked(object sender, RoutedEventArgs e)
        {
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        private void NormalStateTextSizeMedium_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot.OFFTextSize != 16)
                presetSlot.OFFTextSize = 16;
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        private void NormalStateTextSizeMedium_Unchecked(object sender, RoutedEventArgs e)
        {
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        private void NormalStateTextSizeLarge_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot.OFFTextSize != 20)
                presetSlot.OFFTextSize = 20;
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        private void NormalStateTextSizeLarge_Unchecked(object sender, RoutedEventArgs e)
        {
            NormalStateTextSizeToggleButton.IsChecked = false;
        }

        /// <summary>
        /// The Alternate size radios use the same sizes and write ONTextSize.
        /// </summary>
        private void AlternateStateTextSizeSmall_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot.ONTextSize != 12)
                presetSlot.ONTextSize = 12;
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        private void AlternateStateTextSizeSmall_Unchecked(object sender, RoutedEventArgs e)
        {
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        private void AlternateStateTextSizeMedium_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot.ONTextSize != 16)
                presetSlot.ONTextSize = 16;
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        private void AlternateStateTextSizeMedium_Unchecked(object sender, RoutedEventArgs e)
        {
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        private void AlternateStateTextSizeLarge_Checked(object sender, RoutedEventArgs e)
        {
            var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
            if (presetSlot.ONTextSize != 20)
                presetSlot.ONTextSize = 20;
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        private void AlternateStateTextSizeLarge_Unchecked(object sender, RoutedEventArgs e)
        {
            AlternateStateTextSizeToggleButton.IsChecked = false;
        }

        /// <summary>
        /// The alignment radios write their value only when the slot holds a different one. Their
        /// Unchecked handlers are empty, because the newly checked radio in the same group writes
        /// the new value.
        /// </summary>
        private void NormalStateAlignTextLeftRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.OFFHorizontalText != HorizontalAlignment.Left)
                    presetSlot.OFFHorizontalText = HorizontalAlignment.Left;
            }
        }

        private void NormalStateAlignTextLeftRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void NormalStateAlignTextCenterHorizontallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.OFFHorizontalText != HorizontalAlignment.Center)
                    presetSlot.OFFHorizontalText = HorizontalAlignment.Center;
            }
        }

        private void NormalStateAlignTextCenterHorizontallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void NormalStateAlignTextRightRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.OFFHorizontalText != HorizontalAlignment.Right)
                    presetSlot.OFFHorizontalText = HorizontalAlignment.Right;
            }
        }

        private void NormalStateAlignTextRightRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Alternate horizontal alignment writes ONHorizontalText with the same guards.
        /// </summary>
        private void AlternateStateAlignTextLeftRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.ONHorizontalText != HorizontalAlignment.Left)
                    presetSlot.ONHorizontalText = HorizontalAlignment.Left;
            }
        }

        private void AlternateStateAlignTextLeftRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void AlternateStateAlignTextCenterHorizontallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.ONHorizontalText != HorizontalAlignment.Center)
                    presetSlot.ONHorizontalText = HorizontalAlignment.Center;
            }
        }

        private void AlternateStateAlignTextCenterHorizontallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void AlternateStateAlignTextRightRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.ONHorizontalText != HorizontalAlignment.Right)
                    presetSlot.ONHorizontalText = HorizontalAlignment.Right;
            }
        }

        private void AlternateStateAlignTextRightRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Normal vertical alignment writes OFFVerticalText with the same guards.
        /// </summary>
        private void NormalStateAlignTextTopVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.OFFVerticalText != VerticalAlignment.Top)
                    presetSlot.OFFVerticalText = VerticalAlignment.Top;
            }
        }

        private void NormalStateAlignTextTopVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void NormalStateAlignTextCenterVerticallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.OFFVerticalText != VerticalAlignment.Center)
                    presetSlot.OFFVerticalText = VerticalAlignment.Center;
            }
        }

        private void NormalStateAlignTextCenterVerticallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void NormalStateAlignTextBottomVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.OFFVerticalText != VerticalAlignment.Bottom)
                    presetSlot.OFFVerticalText = VerticalAlignment.Bottom;
            }
        }

        private void NormalStateAlignTextBottomVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Alternate vertical alignment writes ONVerticalText with the same guards.
        /// </summary>
        private void AlternateStateAlignTextTopVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.ONVerticalText != VerticalAlignment.Top)
                    presetSlot.ONVerticalText = VerticalAlignment.Top;
            }
        }

        private void AlternateStateAlignTextTopVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void AlternateStateAlignTextCenterVerticallyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.ONVerticalText != VerticalAlignment.Center)
                    presetSlot.ONVerticalText = VerticalAlignment.Center;
            }
        }

        private void AlternateStateAlignTextCenterVerticallyRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void AlternateStateAlignTextBottomVerticalRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.ONVerticalText != VerticalAlignment.Bottom)
                    presetSlot.ONVerticalText = VerticalAlignment.Bottom;
            }
        }

        private void AlternateStateAlignTextBottomVerticalRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Copies the typed label to the slot only when it differs, so a change that came from the
        /// slot through the binding is not written back.
        /// </summary>
        private void AlternateStateLabelTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.TButtonOnLabel != AlternateStateLabelTextBox.Text)
                    presetSlot.TButtonOnLabel = AlternateStateLabelTextBox.Text;
            }
        }

        /// <summary>
        /// Same for the Normal label and TButtonOffLabel.
        /// </summary>
        private void NormalStateLabelTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                var presetSlot = TheLivePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                if (presetSlot != null && presetSlot.TButtonOffLabel != NormalStateLabelTextBox.Text)
                    presetSlot.TButtonOffLabel = NormalStateLabelTextBox.Text;
            }
        }

        /// <summary>
        /// Every edit updates ActivePreset and the name of the current preset: index 0 sets
        /// Preset1Name, up to index 7 setting Preset8Name; nothing is written while the data's
        /// IgnoreUpdating is set.
        /// </summary>
        private void PresetNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TheLivePanelData != null)
            {
                if (TheLivePanelData.IgnoreUpdating)
                    return;

                TheLivePanelData.ActivePreset = PresetNameTextBox.Text;

                if (CurrentPresetSelectionIndex == 0 && TheLivePanelData.Preset1Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset1Name = PresetNameTextBox.Text;
                else if (CurrentPresetSelectionIndex == 1 && TheLivePanelData.Preset2Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset2Name = PresetNameTextBox.Text;
                else if (CurrentPresetSelectionIndex == 2 && TheLivePanelData.Preset3Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset3Name = PresetNameTextBox.Text;
                else if (CurrentPresetSelectionIndex == 3 && TheLivePanelData.Preset4Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset4Name = PresetNameTextBox.Text;
                else if (CurrentPresetSelectionIndex == 4 && TheLivePanelData.Preset5Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset5Name = PresetNameTextBox.Text;
                else if (CurrentPresetSelectionIndex == 5 && TheLivePanelData.Preset6Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset6Name = PresetNameTextBox.Text;
                else if (CurrentPresetSelectionIndex == 6 && TheLivePanelData.Preset7Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset7Name = PresetNameTextBox.Text;
                else if (CurrentPresetSelectionIndex == 7 && TheLivePanelData.Preset8Name != PresetNameTextBox.Text)
                    TheLivePanelData.Preset8Name = PresetNameTextBox.Text;
            }
        }

        /// <summary>
        /// Imports an XML list of slots into the active preset: the file is read into
        /// List&lt;StringData&gt;, and each entry is copied onto ListOfData starting at the active
        /// preset's first index. Spans larger than 1 are applied to the matrix, the data is rebuilt
        /// with Init3 and the controls are rebound.
        /// </summary>
        private void ImportButton_OnClick(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Title = LocalizedString.GetStringResource("Import");

            fileDialog.InitialDirectory = "";
            fileDialog.DefaultExt = ".xml";
            fileDialog.Filter = @"Xml Files (.xml)|*.xml";
            fileDialog.Multiselect = false;

            // The dialog result is a nullable bool; only true continues, and false or null counts
            // as cancel.
            if (FileBrowserHelper.XDFileBrowserController.ShowWindowTopMost(fileDialog) == true)
            {
                try
                {
                    // The wait cursor is reset in the finally block on every path, including the
                    // early return after an exception.
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (File.Exists(fileDialog.FileName))
                    {
                        var thePresetSlots = LivePanelData.DeserializeToClassObject<List<StringData>>(File.ReadAllText(fileDialog.FileName));
                        // Each preset holds 16 slots; for example, active preset 2 starts at entry
                        // 32, so an imported list of 16 fills entries 32 to 47, and any entries
                        // past 16 land in the following preset's range.
                        var startIndex = TheLivePanelData.GetActivePreset() * 16;

                        for (int i = 0; i < thePresetSlots.Count; i++)
                        {
                            var newPresetIndex = i + startIndex;
                            thePresetSlots[i].CopyTo(TheLivePanelData.ListOfData[newPresetIndex]);

                            // The matrix call is given i, the position within the preset, while
                            // the copy above uses the offset index.
                            if (thePresetSlots[i].ColumnSpanInt > 1)
                            {
                                TheLivePanelData.TheMatrix.SetMatrixSlotColumnSpan(i, thePresetSlots[i].ColumnSpanInt);
                            }
                            if (thePresetSlots[i].RowSpanInt > 1)
                            {
                                TheLivePanelData.TheMatrix.SetMatrixSlotRowSpan(i, thePresetSlots[i].RowSpanInt);
                            }
                        }

                        // Init3 runs after all slots are copied, and the bindings are then
                        // refreshed so the editor shows the imported values.
                        TheLivePanelData.Init3();
                        SetupBindingsPlease();
                    }
                }
                catch (Exception m)
                {
                    // Read and parse failures are logged and the import stops; slots copied before
                    // the failure keep their new values.
                    Utilities.FrameworkDebugOutput($"Couldn't deserialize live panel xml file {m}", "WPF");
                    return;
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

            }
        }

        /// <summary>
        /// Exports the active preset's slots to an XML file chosen by the user; the suggested file
        /// name is the preset's ActivePreset text.
        /// </summary>
        private void ExportButton_OnClick(object sender, RoutedEventArgs e)
        {
            var fileDialog = new SaveFileDialog();
            fileDialog.RestoreDirectory = false;

            fileDialog.InitialDirectory = "";
            fileDialog.DefaultExt = ".xml";
            fileDialog.FileName = TheLivePanelData.ActivePreset;
            fileDialog.Filter = @"Xml Files (.xml)|*.xml";
            if (FileBrowserHelper.XDFileBrowserController.ShowWindowTopMost(fileDialog) == true)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // File.Create replaces any existing file at that path.
                    using (var stream = File.Create(fileDialog.FileName))
                    {
                        // The one-argument GetActivePresetSlot overload returns all slots of the
                        // given preset; ToList turns them into the list type the serializer is
                        // given.
                        var presetXml = LivePanelData.SerializeToXML(TheLivePanelData.GetActivePresetSlot(TheLivePanelData.GetActivePreset()).ToList());
                        // Encode output string
                        var encodedText = new UTF8Encoding(true).GetBytes(presetXml);

                        // Write encoded output
                        stream.Write(encodedText, 0, encodedText.Length);
                    }
                }
                catch
                {
                    // Any failure is logged and the method returns normally; the finally block
                    // still restores the cursor.
                    Utilities.FrameworkDebugOutput("Unable to serialize xml to export live panel configuration", "WPF");
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Resets the preset through the data, copies each slot's default spans into the matrix,
        /// then puts every editor control back to its defaults. Those control changes run the
        /// control handlers, which write the defaults into the slot being edited, before Init3
        /// rebuilds the data.
        /// </summary>
        private void ResetButton_OnClick(object sender, RoutedEventArgs e)
        {
            TheLivePanelData.ResetPreset(CurrentPresetSelectionIndex);

            // The spans are read from the preset returned by GetActivePreset, while the reset
            // above uses CurrentPresetSelectionIndex.
            var presetSlots = TheLivePanelData.GetActivePresetSlot(TheLivePanelData.GetActivePreset()).ToList();

            for (int i = 0; i < presetSlots.Count; i++)
            {
                TheLivePanelData.TheMatrix.SetMatrixSlotColumnSpan(i, presetSlots[i].ColumnSpanInt);
                TheLivePanelData.TheMatrix.SetMatrixSlotRowSpan(i, presetSlots[i].RowSpanInt);
            }

            NormalStateAlignTextLeftRadioButton.IsChecked = false;
            NormalStateAlignTextRightRadioButton.IsChecked = false;
            // Defaults are centred text both ways, medium (16) size, no bold, italic or underline,
            // white text and the "UIButtonBrush" background.
            NormalStateAlignTextCenterRadioButton.IsChecked = true;
            NormalStateAlignTextTopVerticalRadioButton.IsChecked = false;
            NormalStateAlignTextCenterVerticallyRadioButton.IsChecked = true;
            NormalStateAlignTextBottomVerticalRadioButton.IsChecked = false;
            NormalStateTextSizeToggleButton.IsChecked = false;
            NormalStateTextSizeMedium.IsChecked = true;
            NormalStateTextSizeSmall.IsChecked = false;
            NormalStateTextSizeLarge.IsChecked = false;
            NormalStateTextBoldToggleButton.IsChecked = false;
            NormalStateTextItalicToggleButton.IsChecked = false;
            NormalStateTextUnderlineToggleButton.IsChecked = false;
            NormalStateTextColorPicker.ColourPicked = new SolidColorBrush
            {
                Color = Color.FromRgb(255, 255, 255)
            };
            // TryFindResource returns null when the resource is missing, and null is then
            // assigned.
            NormalStateButtonColorPicker.ColourPicked = Application.Current.TryFindResource("UIButtonBrush") as Brush;
            NormalStateMacroComboBox.SelectedItem = null;
            // Clearing the item first means setting index 0 is always a change, even when 0 was
            // already selected, so the width handler runs and writes a span.
            ButtonWidthComboBox.SelectedItem = null;
            ButtonWidthComboBox.SelectedIndex = 0;
            ButtonHeightComboBox.SelectedItem = null;
            ButtonHeightComboBox.SelectedIndex = 0;

            AlternateStateAlignTextLeftHorizontalRadioButton.IsChecked = false;
            AlternateStateAlignTextCenterHorizontallyRadioButton.IsChecked = true;
            AlternateStateAlignTextRightHorizontalRadioButton.IsChecked = false;
            AlternateStateAlignTextTopVerticalRadioButton.IsChecked = false;
            AlternateStateAlignTextCenterVerticallyRadioButton.IsChecked = true;
            AlternateStateAlignTextBottomVerticalRadioButton.IsChecked = false;
            AlternateStateTextSizeToggleButton.IsChecked = false;
            AlternateStateTextSizeMedium.IsChecked = true;
            AlternateStateTextSizeSmall.IsChecked = false;
            AlternateStateTextSizeLarge.IsChecked = false;
            AlternateStateTextBoldToggleButton.IsChecked = false;
            AlternateStateTextItalicToggleButton.IsChecked = false;
            AlternateStateTextUnderlineToggleButton.IsChecked = false;
            AlternateStateTextColorPicker.ColourPicked = new SolidColorBrush
            {
                Color = Color.FromRgb(255, 255, 255)
            };
            AlternateStateButtonColorPicker.ColourPicked = Application.Current.TryFindResource("UIButtonBrush") as Brush;
            AlternateStateMacroComboBox.SelectedItem = null;
            // If two-state mode was on, unchecking it makes the current button non-toggleable and
            // returns to the Normal tab.
            TwoStateButtonCheckbox.IsChecked = false;

            // Init3 runs last, after the control handlers have written the defaults into the
            // current slot.
            TheLivePanelData.Init3();
        }
        #endregion
    }
}
