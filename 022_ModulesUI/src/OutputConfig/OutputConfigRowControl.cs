/*
 * A WPF grid row that finds every HierarchicalCombo among its children when it initializes. It
 * fills each combo according to its attached ComboType and wires all of them to one selection
 * handler. That handler writes the chosen item's tag back onto the OutputConfigRow held in
 * DataContext. Unless the model is flagged as loading, it then sends a named shortcut to the macro
 * system carrying the row index plus a source index, a source id or an override value. IsLoading
 * is held true while the combos are filled, so the SelectionChanged call each Init method ends
 * with only syncs the model and sends no macro shortcut. Case display rows also get a custom image
 * submenu built from a recent paths list; picking a file pushes it to the row's iso monitor
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Text.RegularExpressions;
using Components.UI.Controls;
using Components.UI.Styles;
using System.IO;
using System.ComponentModel;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Components.UI.Config;
using Components.UI.IsoMonitors;
using Framework.UI.Localization;

using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using ColumnType = Components.UI.Switcher.Interfaces.Constants.ColumnType;
using Constants = Components.UI.VideoControls.Interfaces.Constants;

namespace Modules.UI.OutputConfig
{
    public class OutputConfigRowControl : Grid
    {
        /// <summary>
        /// Row model taken from DataContext in OnInitialized. It stays null for placeholder rows,
        /// and the handlers return early in that case.
        /// </summary>
        OutputConfigRow model;
        /// <summary>
        /// Supplies the custom image entries through LastPaths and reports the user's pick through
        /// SelectedPath; PopulateCustomImageMenu both reads and writes it.
        /// </summary>
        RecentPaths _customImageRecentPaths = new RecentPaths("case_display_image_paths", true, RecentPaths.PathType.File, 5);
        /// <summary>
        /// Category submenu for custom images, created only for case display rows and null
        /// otherwise.
        /// </summary>
        MenuItem _customImageMenu;
        /// <summary>
        /// The video source combo is kept so that CustomImageLastPathsChanged can rebuild the
        /// custom image submenu later without being given a combo.
        /// </summary>
        HierarchicalCombo _caseDisplaySourceCombo;

        /// <summary>
        /// Attached to each combo to tell OnInitialized which Init method fills it. The default,
        /// None, makes the combo skipped entirely.
        /// </summary>
        public static readonly DependencyProperty ComboTypeProperty = DependencyProperty.RegisterAttached("ComboType", typeof(ComboType), typeof(OutputConfigRowControl), new PropertyMetadata(ComboType.None));
        public static ComboType GetComboType(DependencyObject obj)
        {
            return (ComboType)obj.GetValue(ComboTypeProperty);
        }
        public static void SetComboType(DependencyObject obj, ComboType value)
        {
            obj.SetValue(ComboTypeProperty, value);
        }

        /// <summary>
        /// Relies on the child combos already being present when initialization completes, so that
        /// FindAllChildren can reach them.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Skips placeholder rows: the shared Empty instance and any other DataContext type
            // leave model null and the combos empty.
            if (DataContext is not OutputConfigRow || DataContext == OutputConfigRow.Empty)
                return;
            model = DataContext as OutputConfigRow;
            // While this is true, SelectionChanged and the checkbox handlers update the model but
            // send no shortcuts. This covers the initial SelectionChanged call each Init method
            // makes.
            model.IsLoading = true;

            foreach (HierarchicalCombo combo in this.FindAllChildren<HierarchicalCombo>())
            {
                var type = GetComboType(combo);
                switch (type)
                {
                    case ComboType.VideoSource: InitSourceCombo(combo); break;
                    // Rows with a StreamingIndex get only the master and aux entries, at the top
                    // level, with no Outputs category and no Inputs category.
                    case ComboType.AudioSource: InitAudioCombo(combo, model.StreamingIndex.HasValue); break;
                    case ComboType.SignalType: InitSignalCombo(combo); break;
                    case ComboType.ConnectionType: InitConnectionTypeCombo(combo); break;
                    case ComboType.Rotation: InitRotationCombo(combo); break;
                    // Unconfigured combos get neither an automation id nor the selection handler.
                    case ComboType.None: continue;
                }

                OnyxToggleButton toggleButton = combo.FindName("TheToggleButton") as OnyxToggleButton;
                if (toggleButton != null && !string.IsNullOrEmpty(model.RowTitle))
                {
                    // Strips parentheses and whitespace so the automation id is one token. For
                    // example, title "Program (Main)" on a VideoSource combo gives
                    // "ProgramMainVideoSource".
                    var modifiedTitle = Regex.Replace(model.RowTitle, @"[\(\)\s]*", "");
                    toggleButton.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, modifiedTitle + type.ToString());
                }

                // Attached only after the combo is filled, so selections made while filling it do
                // not reach this handler through the event.
                combo.SelectedItemChanged += new EventHandler(SelectionChanged);
            }

            model.IsLoading = false;
        }

        /// <summary>
        /// Shared handler for every combo. The Init methods also call it directly with null
        /// EventArgs to push the initial selection into the model. It updates the model property
        /// matching the combo's ComboType, then chooses what to send: a "value" for rotation, a
        /// "source_id" when a named video source was resolved, and otherwise the combo's
        /// SelectedIndex as "source_index".
        /// </summary>
        private void SelectionChanged(object sender, EventArgs e)
        {
            var combo = sender as HierarchicalCombo;
            // Returns while nothing is selected, as in a freshly filled combo where no entry
            // matched the model.
            if (model == null || combo == null || combo.SelectedItem == null)
                return;

            var type = GetComboType(combo);
            string shortcutName = "";
            string sourceName = null;
            object overrideValue = null;

            switch (type)
            {
                case ComboType.VideoSource:
                    shortcutName = "set_output_config_video_source";

                    // Handle the color sources, which don't map to the columns as simply
                    if (combo.SelectedItem.Tag is IColorInputSource)
                    {
                        var colorSource = combo.SelectedItem.Tag as IColorInputSource;
                        // Color entries are named "color:" plus the color index, so index 2 gives
                        // "color:2". InitSourceCombo compares _sourceName against the same form to
                        // re-check a color. VideoSource becomes the source whose column id matches
                        // the color's AvailableNamedInput, ignoring case, or null if none matches.
                        model._sourceName = sourceName = String.Format("color:{0}", colorSource.Index);
                        model.VideoColorSource = colorSource;
                        model.VideoSource = model.SourcesList.FirstOrDefault(x => (x.Column != null) && (0 == string.Compare(x.Column.Id, colorSource.AvailableNamedInput, true)));
                    }
                    else if (combo.SelectedItem.Tag is int)
                    {
                        // Find the source with this index and set it for this output
                        int sourceIndex = (int)combo.SelectedItem.Tag;
                        // Integer tags are positions in SourcesList, the same i that was passed to
                        // AddMenuItem when the menu was built. A negative tag, as on a bus entry
                        // whose selector IndexOf did not find, clears the color, leaves
                        // VideoSource as it was and sends source_index instead of a name.
                        model.VideoColorSource = null;
                        if (sourceIndex >= 0)
                        {
                            var s = model.SourcesList[sourceIndex];
                            if (s != null)
                                model._sourceName = sourceName = (s.Column == null) ? s.InternalName : s.Column.Id;
                            model.VideoSource = s;
                        }
                    }
                    else
                    {
                        // Any other tag type clears both the color and the video source.
                        model.VideoColorSource = null;
                        model.VideoSource = null;
                    }
                    break;

                case ComboType.AudioSource:
                    shortcutName = "set_output_config_audio_source";
                    // Audio tags are the plain strings set in InitAudioCombo, such as "master",
                    // "aux1" or "input1". Rows without audio stop here and send nothing.
                    if (!model.HasAudio || !(combo.SelectedItem.Tag is string))
                        return;
                    model.AudioSource = combo.SelectedItem.Tag as string;
                    break;

                case ComboType.SignalType:
                    shortcutName = "set_output_config_signal_type";
                    if (model == null || !model.HasSignalType)
                        return;
                    if (combo.SelectedItem == null || !(combo.SelectedItem.Tag is string))
                        return;
                    // Only the first space-separated word is looked up in Formats, so a tag "720p
                    // 60" is matched as "720p".
                    var signalType = ((string)combo.SelectedItem.Tag).Split(' ')[0];
                    var isSD = false;
                    // "Session" follows the switcher's own resolution: a vertical resolution under
                    // 720 counts as SD.
                    if (signalType != "Session")
                        isSD = model.Formats.FirstOrDefault(x => x.m_signal_type == signalType).m_isSD;
                    else
                        isSD = Components.UI.Config.SwitcherProperties.YRes < 720;
                    model.SignalTypeIsSD = isSD;

                    // SignalTypeIsSD and, for HD, ConnectionTypeIndex are set before SignalType,
                    // so ValidateFormatAndOutput runs with all three already updated.
                    if (!isSD)
                    {
                        model.ConnectionTypeIndex = 0;		// always do this
                    }

                    model.SignalType = (string)combo.SelectedItem.Tag;
                    model.ValidateFormatAndOutput();
                    break;

                case ComboType.ConnectionType:
                    shortcutName = "set_output_config_analog_connection";
                    if (combo.SelectedItem == null || !(combo.SelectedItem.Tag is string))
                        return;
                    // Any tag other than "component" means y/c.
                    model.ConnectionTypeIsComponent = (string)combo.SelectedItem.Tag == "component";
                    break;

                case ComboType.Rotation:
                    shortcutName = "set_output_config_rotation";
                    // The tag is the RotationType passed to AddMenuItem in InitRotationCombo. Its
                    // SwitcherValue is sent as "value" in place of an index or id.
                    model.Rotation = (OutputConfigPanel.RotationType)combo.SelectedItem.Tag;
                    overrideValue = model.Rotation.SwitcherValue;
                    break;
            }

            // Combo types outside the switch leave shortcutName empty and send nothing.
            if (string.IsNullOrEmpty(shortcutName))
                return;

            if (!model.IsLoading)
            {
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = shortcutName;
                args.SetValue("output_index", model.RowIndex);
                if (overrideValue == null)
                {
                    // Only video sources that resolved to a name send "source_id"; every other
                    // combo sends its SelectedIndex.
                    if (string.IsNullOrEmpty(sourceName))
                        args.SetValue("source_index", combo.SelectedIndex);
                    else
                        args.SetValue("source_id", sourceName);
                }
                else
                    args.SetValue("value", overrideValue);
                Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
            }

            // The source state is published even while loading. A NetworkOutputIndex of 0 sets the
            // key "mix1_output_source".
            if (!string.IsNullOrEmpty(sourceName))
            {
                // Don't output state if this isn't a preview or program row
                if (model.NetworkOutputIndex.HasValue)
                    Shortcuts.GetShortcuts().SetState(string.Format("mix{0}_output_source", model.NetworkOutputIndex.Value + 1), sourceName);
            }
        }

        /// <summary>
        /// Passes this control so that header bindings, the custom image menu, the grid submenu
        /// style and the final SelectionChanged all take effect.
        /// </summary>
        public void InitSourceCombo(HierarchicalCombo combo)
        {
            InitSourceCombo(model, this, combo);
        }

        /// <summary>
        /// Static builder for the video source menu. With a null parent, headers are left unbound,
        /// no custom image menu is made, no SelectionChanged runs and no submenu style is applied.
        /// It adds master bus entries, then category submenus whose presence depends on the row
        /// kind, then one entry per eligible source tagged with its SourcesList index. Last come
        /// the Clean toggle, color entries and custom images, and then the items and combo are
        /// stored on the model.
        /// </summary>
        public static void InitSourceCombo(OutputConfigRow model, OutputConfigRowControl parent, HierarchicalCombo combo)
        {
            // The column list provider is the binding source for column-backed entries, so their
            // headers show the column's CustomLongName and follow changes to it.
            var columnListDP = parent == null ? null : (ObjectDataProvider)parent.FindResource("TheColumnListSource");
            var source_list = model.SourcesList.ToList();
            var followSourceIndecies = model.FollowSourceIndecies;
            var isFollower = model.IsFollower;
            bool isCaseDisplayRow = model.CaseDisplayIndex != null;
            // Masters always allow non-camera inputs; followers allow them only when this hardware
            // setting is the string "true".
            var allowNonCameraInputs = FrameWork.Versions.CLR.Access.Setting("/output_hw/secondary_outputs_allow_non_camera_inputs").Equals("true") || !isFollower;
            bool hasOutputIndex = model.OutputIndex != null;

            var booleanConverter = new System.Windows.Controls.BooleanToVisibilityConverter();
            Action<System.Windows.Controls.MenuItem, Source> bind = (menuItem, s) =>
            {
                // Without a parent no header or visibility bindings are made.
                if (parent == null || menuItem == null) return;

                if (s != null && s.Column != null)
                {
                    // Column-backed sources bind the header to their column's custom long name.
                    // Other sources bind the header to DisplayName and are collapsed while Enabled
                    // is false.
                    Binding b = new Binding("ColumnList[" + s.Column.Id + "].CustomLongName") { Source = columnListDP };
                    menuItem.SetBinding(MenuItem.HeaderProperty, b);
                }
                else if (s != null)
                {
                    Binding b = new Binding("DisplayName") { Source = s };
                    menuItem.SetBinding(MenuItem.HeaderProperty, b);
                    b = new Binding("Enabled") { Source = s, Converter = booleanConverter };
                    menuItem.SetBinding(MenuItem.VisibilityProperty, b);
                }
            };

            Dictionary<Rows, string> rowMenus = new Dictionary<Rows, string>();
            Dictionary<Rows, string> cleanMenus = new Dictionary<Rows, string>();
            {
                // With programmable inputs, Program Clean goes into cleanMenus instead of
                // rowMenus. It then gets no top-level entry, but its bus source is still kept out
                // of the per-source list below.
                if (OutputConfigPanel.SupportsProgrammableInputs)
                {
                    rowMenus.Add(Rows.Program, Strings.Program);
                    cleanMenus.Add(Rows.ProgramClean, Strings.OutputConfigPanel_ProgramClean);
                    rowMenus.Add(Rows.Preview, Strings.Preview);
                }
                else
                {
                    rowMenus.Add(Rows.Program, Strings.Program);
                    rowMenus.Add(Rows.ProgramClean, Strings.OutputConfigPanel_ProgramClean);
                    rowMenus.Add(Rows.Preview, Strings.Preview);
                }
            }

            // masters
            if (!isFollower)
            {
                // Only masters get top-level bus entries. If no source has that bus row, IndexOf
                // returns -1 and the entry carries a negative tag.
                foreach (var bus in rowMenus)
                {
                    var busSelector = source_list.FirstOrDefault(x => x.Bus != null && x.Bus.Row == bus.Key);

                    int idx = source_list.IndexOf(busSelector);
                    bind(combo.AddMenuItem(bus.Value, idx), busSelector);
                }
                combo.AddSeperator();
            }

            var padSubMenuStyle = parent == null ? null : parent.TryFindResource("MenuItemWithGridSubMenu") as Style;

            bool isMediaPlayer = model.StreamingIndex != null;
            bool isReturn = model.IsReturnOptions;

            // A null category drops that submenu. Media player and return rows lose the input
            // category, followers lose virtual inputs, and rows without non-camera inputs lose
            // media, virtual input and frame buffer.
            var inputCategory = (isMediaPlayer || isReturn) ? null : combo.AddCategory(OutputConfigPanel.INPUT_MENU_HEADER);
            var mediaCategory = (!allowNonCameraInputs || isMediaPlayer || isReturn) ? null : combo.AddCategory(OutputConfigPanel.MEDIA_MENU_HEADER);
            
            // only want virtual inputs here for the primary output.
            var virtualInputCategory = (!allowNonCameraInputs || isFollower || isReturn) ? null : combo.AddCategory(OutputConfigPanel.VIRTUAL_INPUT_MENU_HEADER);

            var frameBufferCategory = (!allowNonCameraInputs || isMediaPlayer || isReturn) ? null : combo.AddCategory(OutputConfigPanel.FRAME_BUFFER_MENU_HEADER);

            MenuItem color_category = (isMediaPlayer || isReturn) ? null : combo.AddCategory("Follow");
            if (parent != null)
            {
                parent._customImageMenu = (!isCaseDisplayRow) ? null : combo.AddCategory(OutputConfigPanel.CUSTOM_IMAGE_MENU_HEADER);
            }

            // Each source lands in at most one place: the first category test its column type
            // passes, otherwise the follow list filtered by follower status. The tests run in
            // order, so a VideoBuffer column on a media player row fails the frame buffer test and
            // falls through to the follow check.
            for (int i = 0; i < source_list.Count; i++)
            {
                var s = source_list[i];
                if (s.InternalName.ToLower() == "fx")		// don't show FX
                    continue;

                // Color columns are skipped because colors are added separately from
                // ColorGroupInputs.
                if (s.Column != null && s.Column.Type == ColumnType.Color)
                    continue;

                if (!isMediaPlayer && allowNonCameraInputs && !isReturn && s.Column != null && s.Column.Type == ColumnType.VideoBuffer)
                {
                    bind(combo.AddMenuItem(s.DisplayName, frameBufferCategory, i), s);
                    continue;
                }

                if (!isMediaPlayer && allowNonCameraInputs && !isReturn && !isFollower && s.Column != null && s.Column.Type == ColumnType.Matte)
                {
                    bind(combo.AddMenuItem(s.DisplayName, virtualInputCategory, i), s);
                    continue;
                }

                if (!isMediaPlayer && allowNonCameraInputs && !isReturn && s.Column != null && s.Column.Type == ColumnType.StandardInput)
                {
                    bind(combo.AddMenuItem(s.DisplayName, mediaCategory, i), s);
                    continue;
                }

                if (!isMediaPlayer && s.Column != null && !isReturn && s.Column.Type == ColumnType.Camera)
                {
                    bind(combo.AddMenuItem(s.DisplayName, inputCategory, i), s);
                    continue;
                }

                // Followers list only their own follow source indexes; masters list every source
                // that is not a follow source.
                if ((isFollower && followSourceIndecies.Any(x => i == x)) ||
                   (!isFollower && !followSourceIndecies.Any(x => i == x)))
                {
                    // The web follow source is offered only on output index 3.
                    if (string.Equals(s.InternalName, "web_follow", StringComparison.OrdinalIgnoreCase) && !(hasOutputIndex && model.OutputIndex.Value == 3))
                    {
                        continue;
                    }

                    // Sources whose bus already has a top-level or clean entry are left out;
                    // sources without a bus always pass.
                    if (s.Bus == null || (rowMenus.All(x => s.Bus.Row != x.Key) && cleanMenus.All(x => s.Bus.Row != x.Key)))
                    {
                        var name = s.InternalName;
                        var category = color_category;
                        // Scopes and the clock appear only on case display rows.
                        if (name == "waveform" || name == "vectorscope" || name == "clock")
                        {
                            if (!isCaseDisplayRow)
                            {
                                continue;
                            }
                        }

                        switch (name.ToLower())
                        {
                            case "me_preview": name = Strings.OutputConfigPanel_ME_Preview; break;
                            case "me_program": name = Strings.OutputConfigPanel_ME_Program; break;
                            case "web_follow": name = "Follow Web"; break;
                            // Black is preceded by a separator and placed at the top level instead
                            // of in the Follow category.
                            case "black":
                                combo.AddSeperator();
                                category = null;
                                name = Strings.Black;
                                break;
                            case "clock": name = Strings.Clock; break;
                            case "waveform": name = Strings.Waveform; break;
                            case "vectorscope": name = Strings.Vectorscope; break;
                        }

                        // On return rows color_category is null, so both branches add the entry at
                        // the top level.
                        if (isReturn && name.StartsWith("MIX "))
                        {
                            var mi = combo.AddMenuItem(name, i);
                            bind(mi, s);
                            // Followers preselect their first follow source unless the model's
                            // video source was restored from saved data.
                            if (!model.DeserializedVideoSource && isFollower && i == followSourceIndecies[0])
                                combo.SelectedItem = mi;
                        }
                        else
                        {
                            var mi = (category == null) ? combo.AddMenuItem(name, i) : combo.AddMenuItem(name, category, i);
                            bind(mi, s);

                            if (!model.DeserializedVideoSource && isFollower && i == followSourceIndecies[0])
                                combo.SelectedItem = mi;
                        }
                    }
                }
            }

            // The Clean entry is a two-way checkbox on the model's MEClean. It has no source tag,
            // so it is not a video source choice.
            if (virtualInputCategory != null && !OutputConfigPanel.SupportsProgrammableInputs)
            {
                combo.AddSeperator(virtualInputCategory);
                var mi = combo.AddMenuItem("Clean", virtualInputCategory);
                mi.IsCheckable = true;
                mi.SetBinding(MenuItem.IsCheckedProperty, new Binding("MEClean") { Source = model, Mode = BindingMode.TwoWay });
            }

            if (color_category != null && hasOutputIndex)
            {
                foreach (var color in ColorGroupInputs.Instance.ColorSources)
                {
                    // Color entries have an empty header and carry the IColorInputSource as tag,
                    // which SelectionChanged turns into a "color:N" name. They are added only for
                    // rows with an OutputIndex, and the one matching the current _sourceName is
                    // preselected.
                    var mi = combo.AddMenuItem("", color_category, color.Color, color);
                    mi.IsCheckable = true;
                    if (model._sourceName == $"color:{color.Index}")
                        combo.SelectedItem = mi;
                }
            }

            if (isCaseDisplayRow && parent != null && parent._customImageMenu != null)
            {
                parent.PopulateCustomImageMenu(combo);
                // Unsubscribing first keeps a rebuilt combo from adding a second LastPathsChanged
                // handler.
                parent._customImageRecentPaths.LastPathsChanged -= parent.CustomImageLastPathsChanged;
                parent._customImageRecentPaths.LastPathsChanged += parent.CustomImageLastPathsChanged;
            }

            // Pushes the initial selection into the model; while loading no shortcut is sent,
            // though the mix output state may still be set.
            if (parent != null)
                parent.SelectionChanged(combo, null);
            model.SourceItems = combo.Items;
            model.VideoSourceCombo = combo;

            // More than 16 input entries switch the input submenu to the grid style, if that
            // resource exists.
            if (inputCategory != null && inputCategory.Items.Count > 16 && padSubMenuStyle != null)
                inputCategory.Style = padSubMenuStyle;

        }

        /// <summary>
        /// Clears the custom image category and adds one entry per recent path: separators, a
        /// Browse entry, and file entries headed by file name and tagged with their RecentPath.
        /// Checking a file entry or clicking Browse sets SelectedPath, and the SelectedPathChanged
        /// handler then selects the matching entry and sends its full path to the row's case
        /// display iso layout.
        /// </summary>
        private void PopulateCustomImageMenu(HierarchicalCombo combo)
        {
            _caseDisplaySourceCombo = combo;
            combo.ClearCategory(_customImageMenu);
            // If a matching entry is found but the row has no case display iso, the loop breaks
            // and no image is set.
            _customImageRecentPaths.SelectedPathChanged += (s, e) =>
            {
                // If this wasn't triggered by us changing the menu, update the menu to show it is selected
                if (!_customImageRecentPaths.SelectedPath.IsBrowse && // not browse since we shouldn't ever actiually get this value
                    !_customImageRecentPaths.SelectedPath.IsSeparator) // not the separator since the user shouldn't have been able to click it)
                {
                    foreach (var i in _customImageMenu.Items)
                    {
                        var mi = i as MenuItem;
                        if (mi != null && 
                            _customImageRecentPaths.SelectedPath == mi.Tag as RecentPath)
                        {
                            combo.SelectedItem = mi;
                            IsoMonitorLayout iso = (model == null) ? null : model.CaseDisplayIso;
                            if (iso == null) break;
                            iso.SetImage(_customImageRecentPaths.SelectedPath.FullPath);
                            return;
                        }
                    }
                }
            };

            foreach (var path in _customImageRecentPaths.LastPaths)
            {
                if (path.IsSeparator)
                {
                    _customImageMenu.Items.Add(new Separator());
                    continue;
                }

                if (path.IsBrowse)
                {
                    // add the browse entry as last and selectable
                    var mi = _caseDisplaySourceCombo.AddMenuItem("Browse...", _customImageMenu, false, null, path);
                    mi.Click += (s, e) =>
                    {
                        e.Handled = true;
                        _customImageRecentPaths.SelectedPath = (s as MenuItem)?.Tag as RecentPath;
                    };
                    continue;
                }

                // Only the file name is shown, so "D:/art/logo.png" appears as "logo.png".
                var menu = _caseDisplaySourceCombo.AddMenuItem(Path.GetFileName(path.FullPath), _customImageMenu, path);
                menu.Checked += (s, e) =>
                {
                    _customImageRecentPaths.SelectedPath = (s as MenuItem)?.Tag as RecentPath;
                };
            }
        }

        /// <summary>
        /// Rebuilds the submenu on the combo remembered by PopulateCustomImageMenu whenever the
        /// recent list changes.
        /// </summary>
        private void CustomImageLastPathsChanged(object sender, EventArgs e)
        {
            PopulateCustomImageMenu(_caseDisplaySourceCombo);
        }

        /// <summary>
        /// Hidden when the build lacks audio support or the row has none. Items are tagged
        /// "master", "aux1" to "auxN" and "input1" to "inputN", the strings SelectionChanged stores
        /// as AudioSource.
        /// </summary>
        private void InitAudioCombo(HierarchicalCombo combo, bool onlyMain = false)
        {
            if (!Components.UI.VideoControls.Interfaces.Constants.SupportsAudio || !model.HasAudio)
            {
                combo.Visibility = Visibility.Collapsed;
                return;
            }

            combo.Visibility = Visibility.Visible;
            combo.AddCategoryToItemTag = false;

            var categoryOutputs = onlyMain ? null : combo.AddCategory("Outputs");
            combo.AddMenuItem("Master", categoryOutputs, "master");
            for (int idx = 0; idx < Components.UI.VideoControls.Interfaces.Constants.NumberOfAuxAudios; idx++)
            {
                // A single aux is labelled "AUX"; with two, the labels are "AUX 1" and "AUX 2",
                // tagged aux1 and aux2.
                string label = Components.UI.VideoControls.Interfaces.Constants.NumberOfAuxAudios == 1 ? "AUX" : "AUX " + (idx + 1);
                combo.AddMenuItem(label, categoryOutputs, "aux" + (idx + 1));
            }

            if (model.IsReturnOptions)
            {
                combo.AddSeperator(categoryOutputs);
                // Mix Minus is a checkbox, not a source choice, and both Checked and Unchecked go
                // to one handler. Setting IsChecked to true here raises Checked, which with
                // IsLoading set only updates the model.
                model.MixMinusMenuItem = combo.AddNonSelectableMenuItem("Mix Minus", categoryOutputs);
                model.MixMinusMenuItem.IsCheckable = true;
                model.MixMinusMenuItem.Checked += new RoutedEventHandler(MixMinusMenuItem_Click);
                model.MixMinusMenuItem.Unchecked += new RoutedEventHandler(MixMinusMenuItem_Click);
                model.MixMinusMenuItem.IsChecked = model.AudioOutputMgr.IsMixMinusEnabled("desktop_app_mix_minus");
            }

            if (onlyMain)
                return;

            var categoryInputs = combo.AddCategory("Inputs");
            // For the names, we bind to a vector of name strings because the ip_audio_mgr has the unique 
            // set of names which we always want to use.
            for (int idx = 0; idx < model.AudioOutputMgr.NumIpInputs; idx++)
            {
                // The header is replaced by a binding to AudioInputNames[idx]. The list is padded
                // so every index exists: with NumIpInputs 3 and an empty list, three names are
                // added.
                var mi = combo.AddMenuItem("badname " + (idx + 1), categoryInputs, "input" + (idx + 1));
                while (model.AudioInputNames.Count <= idx)
                    model.AudioInputNames.Add("goodname " + (model.AudioInputNames.Count + 1));
                var bind = new Binding() { Path = new PropertyPath("[" + idx + "]"), Source = model.AudioInputNames, Mode = BindingMode.OneWay };
                System.Windows.Data.BindingOperations.SetBinding(mi, MenuItem.HeaderProperty, bind);
            }

            // Syncs the model with the initial audio selection.
            SelectionChanged(combo, null);

        }

        /// <summary>
        /// Hidden without a signal type or output hardware. It lists the model's signal type
        /// strings and preselects the current one, then adds Alpha and Keep Session Aspect
        /// checkboxes when supported.
        /// </summary>
        private void InitSignalCombo(HierarchicalCombo combo)
        {
            if (!model.HasSignalType || !OutputConfigPanel.OutputHardwareExists)
            {
                combo.Visibility = Visibility.Collapsed;
                return;
            }

            combo.Visibility = Visibility.Visible;

            // Examine the aspect ratio setting to see if its not square samples, if so we have to not include the 
            // 16:9 created signal type.
            string buildRes;
            // Uses XRes when the aspect ratio is portrait and YRes otherwise, then adds "i" or
            // "p". A 1920x1080 progressive 16:9 session gives "1080p".
            if (SwitcherProperties.AspectRatioX < SwitcherProperties.AspectRatioY)
                buildRes = SwitcherProperties.XRes.ToString();
            else
                buildRes = SwitcherProperties.YRes.ToString();
            if (SwitcherProperties.Interlaced)
                buildRes = buildRes + "i";
            else
                buildRes = buildRes + "p";
            // True exactly when the session aspect ratio is 16:9.
            bool notSquareSamples= ((SwitcherProperties.AspectRatioX == 16) && (SwitcherProperties.AspectRatioY == 9));  // means may have 16:9 custom type

            foreach (var t in model.SignalTypeStrings)
            {
                var mi = combo.AddMenuItem(t);
                // disable this 16:9 entry if square samples and, not 4k
                if (t.Contains(buildRes) && (SwitcherProperties.XRes != 3840) && notSquareSamples)
                    mi.Visibility = Visibility.Collapsed;
                else
                if (t == model.SignalType)
                    combo.SelectedItem = mi;
            }

            if (OutputConfigPanel.SupportsOutputAlpha)
            {
                combo.AddSeperator();
                // Only Click is handled, so setting IsChecked from the model here sends nothing.
                model.AlphaMenuItem = combo.AddNonSelectableMenuItem("Alpha", null);
                model.AlphaMenuItem.IsCheckable = true;
                model.AlphaMenuItem.Click += new RoutedEventHandler(AlphaMenuItem_Click);
                model.AlphaMenuItem.IsChecked = model.IncludeAlpha;
            }

            // if in software and not already in 16:9, allow option for aspect correction to keep Session output
            if (OutputConfigPanel.SupportsRotation && !notSquareSamples)
            {
                if (!OutputConfigPanel.SupportsOutputAlpha)
                {
                    combo.AddSeperator();
                }
                
                model.KeepAspectMenuItem = combo.AddNonSelectableMenuItem("Keep Session Aspect", null);
                model.KeepAspectMenuItem.IsCheckable = true;
                model.KeepAspectMenuItem.Click += new RoutedEventHandler(KeepAspectMenuItem_Click);
                model.KeepAspectMenuItem.IsChecked = model.KeepAspect;
                // The option is disabled while the signal type is "Session".
                model.KeepAspectMenuItem.IsEnabled = model.SignalType != "Session";
            }

            // With no entries at all the combo is hidden and no selection is pushed.
            if (combo.ItemsCount < 1)
            {
                combo.Visibility = Visibility.Collapsed;
                return;
            }

            SelectionChanged(combo, null);
        }

        /// <summary>
        /// Copies the checkbox state to IncludeAlpha and, once loading is over, sends the
        /// "include_alpha" setting as "True" or "False".
        /// </summary>
        void AlphaMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (model == null || mi == null || model == null)
                return;

            model.IncludeAlpha = mi.IsChecked;
            if (!model.IsLoading)
            {
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = "set_output_config_settings";
                args.SetValue("output_index", model.RowIndex);
                args.SetValue("settings_name", "include_alpha");
                args.SetValue("settings_value", mi.IsChecked.ToString());

                Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
            }
        }

        /// <summary>
        /// Same pattern as the Alpha handler, sending "keep_aspect".
        /// </summary>
        void KeepAspectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (model == null || mi == null || model == null)
                return;

            model.KeepAspect = mi.IsChecked;
            if (!model.IsLoading)
            {
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = "set_output_config_settings";
                args.SetValue("output_index", model.RowIndex);
                args.SetValue("settings_name", "keep_aspect");
                args.SetValue("settings_value", mi.IsChecked.ToString());

                Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
            }
        }

        /// <summary>
        /// Same pattern, sending "mix_minus". It runs on both Checked and Unchecked, so every
        /// change to the box is sent.
        /// </summary>
        void MixMinusMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (model == null || mi == null)
                return;

            model.MixMinusEnabled = mi.IsChecked;
            if (!model.IsLoading)
            {
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = "set_output_config_settings";
                args.SetValue("output_index", model.RowIndex);
                args.SetValue("settings_name", "mix_minus");
                args.SetValue("settings_value", mi.IsChecked.ToString());

                Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
            }
        }


        /// <summary>
        /// Rows without a connection type are Hidden, which keeps their layout space, or Collapsed
        /// on SDI-only builds. SDI-only builds still fill the combo but keep it collapsed.
        /// </summary>
        private void InitConnectionTypeCombo(HierarchicalCombo combo)
        {
            if (!model.HasConnectionType)
            {
                combo.Visibility = OutputConfigPanel.SDIOnly ? Visibility.Collapsed : Visibility.Hidden;
                return;
            }

            if (OutputConfigPanel.SDIOnly)
                combo.Visibility = Visibility.Collapsed;

            // These tags feed ConnectionTypeIsComponent: "component" sets it true and "y/c" sets
            // it false.
            var connectionTypeStrings = new string[] { "component", "y/c" };
            foreach (var s in connectionTypeStrings)
            {
                combo.AddMenuItem(ConnectionFormat.GetConnectionTypeFirendlyName(s), s);
            }

            SelectionChanged(combo, null);
        }

        /// <summary>
        /// Only rows with an OutputIndex get rotations. Items go into the current category, or the
        /// top level while it is null. StartCat opens a new category, EndCat returns to the top
        /// level, and MenuBreak adds a separator inside the current category.
        /// </summary>
        private void InitRotationCombo(HierarchicalCombo combo)
        {
            if (!model.OutputIndex.HasValue)
            {
                combo.Visibility = Visibility.Collapsed;
                return;
            }

            // Sends the overlap flag separately from the rotation value. It reads DataContext when
            // the event fires, so it uses the row bound at that moment.
            void SendShortcut(object sender, EventArgs p)
            {
                string shortcutName = "set_output_config_rotation";
                {
                    OutputConfigRow m = DataContext as OutputConfigRow;
                    if (m == null)
                    {
                        return;
                    }

                    ShortcutEventArgs args = new ShortcutEventArgs();
                    args.ShortcutName = shortcutName;
                    args.SetValue("output_index", m.RowIndex);
                    args.SetValue("overlap", m.Overlap);

                    Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
                }
            }

            MenuItem cat = null;
            foreach (var r in OutputConfigPanel.Rotations)
            {
                if (!string.IsNullOrEmpty(r.StartCat))
                    cat = combo.AddCategory(r.StartCat);

                var mi = combo.AddMenuItem(r.Name, cat, r);
                if (!string.IsNullOrEmpty(r.IconResource))
                {
                    // An icon template, when found, replaces the text header and receives the
                    // rotation name as its DataContext.
                    var iconTemplates = this.TryFindResource(r.IconResource) as ControlTemplate;
                    if (iconTemplates != null)
                    {
                        mi.Header = new ContentControl() { DataContext = r.Name, Template = iconTemplates, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch };
                    }

                }

                if (r.AppendOverlapMenu)
                {
                    combo.AddSeperator(cat);
                    var overlapMi = combo.AddMenuItem(Strings.Overlap, cat, false, null, null);
                    // With no Source, the binding uses the control's inherited DataContext, the
                    // row, and writes Overlap back to it. Both Checked and Unchecked send the
                    // overlap shortcut.
                    overlapMi.SetBinding(MenuItem.IsCheckedProperty, new Binding("Overlap") { Mode = BindingMode.TwoWay });
                    overlapMi.Checked += new RoutedEventHandler(SendShortcut);
                    overlapMi.Unchecked += new RoutedEventHandler(SendShortcut);
                }

                if (r.EndCat)
                    cat = null;
                else
                if (r.MenuBreak)
                    combo.AddSeperator(cat);
            }

            // Syncs the model with the initial rotation; when nothing is selected,
            // SelectionChanged returns before reading the tag.
            SelectionChanged(combo, null);
        }
    }
}
