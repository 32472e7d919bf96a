/*
 * Applies shortcut and macro events to the per-output rows of the output configuration window:
 * video and audio source, signal type, SDI and analog connection, rotation, alpha, aspect,
 * mix-minus and streaming gain. Each handler takes a row by index into Rows and changes nothing if
 * the index is out of range or a value fails to convert. The file also covers the window's
 * lifecycle: restoring the selected tab from the session, first-load failsafe setup, hiding on
 * close, and persisting row state as XML through SessionHandler. GetFormat resolves a row's
 * ConnectionFormat either by following its video source to another row or by matching its signal
 * type text against _formats. The remaining handlers keep the audio tee's follow selection in step
 * with video source changes and forward user choices to macros as shortcuts.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;

using Components.UI.AudioMixer;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.Macros;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;

using Framework.UI.Video.HardwareCodecs.Switcher;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.WebServer;

using Modules.UI.OutputConfig;
using Components.UI.WindowedControls;

#endregion

namespace Modules.UI
{
    /// <summary>
    ///     Interaction logic for OutputConfigPanel.xaml
    /// </summary>
    public partial class OutputConfigPanel : Window, IOutputConfigPanel, INotifyPropertyChanged
    {
        /// <summary>
        /// Requires output_index; a missing or non-int value throws into the catch, so nothing
        /// changes. The source_index, source_id and me_clean values are optional. SetOutputSource
        /// uses source_index first, then source_id, and only then me_clean.
        /// </summary>
        private void SetVideoSourceShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_idx = (int)e.GetValue("output_index");
                var src_index = e.HasValue("source_index") ? (int?)e.GetValue("source_index") : null;
                var src_id = e.HasValue("source_id") ? e.GetValue("source_id").ToString() : null;
                var me_clean = e.HasValue("me_clean") ? (bool?)e.GetValue("me_clean") : null;

                SetOutputSource(output_idx, src_index, src_id, me_clean);
            }
            catch
            {

            }
        }

        /// <summary>
        /// The mixer number comes from the shortcut name, and the shortcut's Value is the source
        /// name. For a name like "mix3_x", the text between "mix" and the first underscore is 3.
        /// That selects the row whose NetworkOutputIndex is 2, because mixer numbers start at 1 and
        /// NetworkOutputIndex starts at 0.
        /// </summary>
        private void SetMixerVideoSourceShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var ns = e.ShortcutName;
                // The prefix check ignores case, so "MIX2_..." is accepted as well; any other name
                // is ignored.
                if (!ns.StartsWith("mix", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                var parts = ns.Split('_');
                var departition_char_count = "mix".Length;
                // A non-numeric text after "mix" makes int.Parse throw, which the catch absorbs,
                // so no row changes.
                var mixer_index = int.Parse(parts[0].Substring(departition_char_count));

                var at = Rows.FirstOrDefault(r => r.NetworkOutputIndex == mixer_index - 1);
                if (at is null)
                {
                    return;
                }

                // Passes the row's RowIndex, not its mixer number, so SetOutputSource range-checks
                // it against the positions in Rows.
                SetOutputSource(at.RowIndex, null, e.Value.ToString(), null);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only one input takes effect: sourceIndex if present; otherwise a non-empty sourceName
        /// when the row has SourceItems; otherwise meClean. A sourceName is either "color:N",
        /// naming a color source, or a column Id or internal name from SourcesList. A name that
        /// matches nothing leaves the row as it was.
        /// </summary>
        private void SetOutputSource(int outputIndex, int? sourceIndex, string sourceName, bool? meClean = null)
        {
            try
            {
                // outputIndex is a position in Rows, so valid values run from 0 to Rows.Length -
                // 1.
                if (outputIndex < 0 || outputIndex >= Rows.Length)
                {
                    return;
                }

                var row = Rows[outputIndex];
                if (sourceIndex.HasValue)
                {
                    row.VideoSourceIndex = sourceIndex.Value;
                }
                else if (!string.IsNullOrEmpty(sourceName) && row.SourceItems != null)
                {
                    // For "color:2", the number 2 is parsed and checked against
                    // ColorSources.Length. The loop then looks for the source menu item whose Tag
                    // is that same color source object.
                    if (sourceName.StartsWith("color:"))
                    {
                        // If color source 
                        if (int.TryParse(sourceName.Substring("color:".Length), out int colorIndex) &&
                            colorIndex >= 0 && colorIndex < ColorGroupInputs.Instance.ColorSources.Length)
                        {

                            var colorSource = ColorGroupInputs.Instance.ColorSources[colorIndex];
                            int? selectedIndex = null;
                            // Search for the index of the source menu item corresponding to the color source
                            for (int i = 0; i < row.SourceItems.Length; i++)
                            {
                                if (row.SourceItems[i].Tag == colorSource)
                                {
                                    selectedIndex = i;
                                    break;
                                }
                            }

                            if (selectedIndex != null)
                            {
                                // Stores the name in its canonical form from colorSource.Index.
                                // VideoSource becomes the SourcesList entry whose column Id
                                // matches the color source's AvailableNamedInput, ignoring case,
                                // or null if there is none.
                                sourceName = $"color:{colorSource.Index}";
                                row._sourceName = sourceName;
                                row.VideoColorSource = colorSource;
                                row.VideoSource = row.SourcesList.FirstOrDefault(x => x.Column != null && string.Compare(x.Column.Id, colorSource.AvailableNamedInput, ignoreCase: true) == 0);
                                row.VideoSourceIndex = selectedIndex.Value;
                            }
                        }
                        // The color branch returns whether or not a matching item was found, so a
                        // "color:" name never reaches the name search or meClean.
                        return;
                    }

                    // Only menu items with an int Tag are considered; that int is an index into
                    // SourcesList. A source matches if its column Id or its InternalName equals
                    // sourceName, ignoring case. The first match wins, and the value kept is the
                    // item's position in SourceItems, not in SourcesList.
                    int? index = null;
                    for (var i = 0; i < row.SourceItems.Length; i++)
                    {
                        if (row.SourceItems[i].Tag is int)
                        {
                            if ((row.SourcesList[(int)row.SourceItems[i].Tag].Column != null &&
                                 string.Compare(row.SourcesList[(int)row.SourceItems[i].Tag].Column.Id, sourceName,
                                     true) == 0) ||
                                string.Compare(row.SourcesList[(int)row.SourceItems[i].Tag].InternalName, sourceName,
                                    true) == 0)
                            {
                                index = i;
                                break;
                            }
                        }
                    }

                    if (index.HasValue)
                    {
                        // Clears any earlier color selection so the row no longer refers to a
                        // color source once a named source is chosen.
                        row.VideoColorSource = null;
                        row.VideoSourceIndex = index.Value;
                    }
                }
                else if (meClean.HasValue)
                {
                    // meClean is applied only when neither sourceIndex nor a usable sourceName was
                    // given.
                    row.MEClean = meClean.Value;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Both values are required; a missing one throws into the catch. Only output_index is
        /// range-checked here, and source_index is assigned to AudioSourceIndex as it is.
        /// </summary>
        private void SetAudioSourceShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_idx = (int)e.GetValue("output_index");
                var src_index = (int)e.GetValue("source_index");

                if (output_idx < 0 || output_idx >= Rows.Length)
                {
                    return;
                }

                Rows[output_idx].AudioSourceIndex = src_index;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Works like the audio handler, but the source_index value is assigned to SignalTypeIndex
        /// instead.
        /// </summary>
        private void SetSignalTypeShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_idx = (int)e.GetValue("output_index");
                var src_index = (int)e.GetValue("source_index");

                if (output_idx < 0 || output_idx >= Rows.Length)
                {
                    return;
                }

                Rows[output_idx].SignalTypeIndex = src_index;
            }
            catch
            {

            }
        }

        /// <summary>
        /// A missing or blank value (by IsNullEmptyEmptySpace) returns early. The destination is
        /// set by name only on rows that have SDI connections, and it is skipped when the row has
        /// no tee controller.
        /// </summary>
        private void SetSdiConnectionShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var outputIndex = (int)e.GetValue("output_index");
                var value = e.HasValue("value") ? e.GetValue("value").ToString() : string.Empty;

                if (outputIndex < 0 || outputIndex >= Rows.Length || ControlsHelper.IsNullEmptyEmptySpace(value))
                {
                    return;
                }

                if (Rows[outputIndex].HasSdiConnections)
                {
                    Rows[outputIndex].ExtOutVideoTeeController?.SetDestByName(value);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Despite the key name, source_index here is written to the row's ConnectionTypeIndex.
        /// </summary>
        private void SetAnalogConnectionShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var outputIndex = (int)e.GetValue("output_index");
                var value = (int)e.GetValue("source_index");

                if (outputIndex < 0 || outputIndex >= Rows.Length)
                {
                    return;
                }

                Rows[outputIndex].ConnectionTypeIndex = value;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Rotation and overlap are both optional and applied independently, so a value with no
        /// match still lets overlap be set. An overlap value that is not a bool throws before
        /// either change is made.
        /// </summary>
        private void SetRotationHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var outputIndex = (int)e.GetValue("output_index");
                var value = e.HasValue("value") ? e.GetValue("value").ToString() : string.Empty;
                bool? overlap = null;
                if (e.HasValue("overlap"))
                {
                    overlap = (bool)e.GetValue("overlap");
                }

                // Decides how value is matched: text that parses as an int is compared with each
                // rotation's numeric Value, and any other text with its SwitcherValue string.
                var is_int_value = int.TryParse(value, out int int_value);

                if (outputIndex < 0 || outputIndex >= Rows.Length)
                {
                    return;
                }

                // For "90", this finds the first entry with Value == 90; for non-numeric text it
                // finds the first entry whose SwitcherValue equals that text exactly.
                var type = Rotations.FirstOrDefault(x => is_int_value ? x.Value == int_value : x.SwitcherValue == value);
                if (type != null)
                {
                    // RotationIndex is the position of the matched entry within Rotations.
                    Rows[outputIndex].RotationIndex = Rotations.ToList().IndexOf(type);
                }
                if (overlap != null)
                {
                    Rows[outputIndex].Overlap = overlap.Value;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Acts only on the row whose OutputIndex is 1; a null OutputIndex counts as 0 and is never
        /// chosen. Each combo item with an int Tag is resolved to a SourcesList entry and named by
        /// GetSourceName. The first case-insensitive match with the event value sets
        /// VideoSourceIndex to that item's position in the combo.
        /// </summary>
        private void Output2Handler(object sender, ShortcutEventArgs e)
        {
            try
            {
                // The event value must be a non-empty string; anything else is ignored.
                if (!(e.Value is string) || string.IsNullOrEmpty((string)e.Value))
                {
                    return;
                }

                var row = Rows.FirstOrDefault(r => r.OutputIndex.GetValueOrDefault() == 1);

                if (row == null || row.SourcesList == null || row.VideoSourceCombo == null)
                {
                    return;
                }

                for (var i = 0; i < row.VideoSourceCombo.ItemsCount; i++)
                {
                    var item = row.VideoSourceCombo.Items[i];
                    if (item.Tag is int)
                    {
                        var sourceIdx = (int)item.Tag;
                        var source = row.SourcesList[sourceIdx];

                        var sourceName = GetSourceName(source);

                        // Sources without a name cannot match and are skipped.
                        if (string.IsNullOrEmpty(sourceName))
                        {
                            continue;
                        }

                        if (string.Compare(sourceName, (string)e.Value, true) == 0)
                        {
                            row.VideoSourceIndex = i;
                            return;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// settings_name is compared in lower case. bool.Parse accepts only "true" or "false" in
        /// any case; other text throws into the catch, leaving the row unchanged.
        /// </summary>
        private void OutputSettingsHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var outputIndex = (int)e.GetValue("output_index");
                var settingName = (string)e.GetValue("settings_name");
                var settingValue = (string)e.GetValue("settings_value");

                if (outputIndex < 0 || outputIndex >= Rows.Length)
                {
                    return;
                }

                var row = Rows[outputIndex];
                switch (settingName.ToLower())
                {
                    case "enabled":
                        row.IsEnabled = bool.Parse(settingValue);
                        break;
                    case "include_alpha":
                        // include_alpha is ignored unless alpha output is supported. When applied,
                        // the menu item's check state is set as well so the menu shows the new
                        // value.
                        if (!SupportsOutputAlpha)
                        {
                            break;
                        }

                        row.IncludeAlpha = bool.Parse(settingValue);

                        if (row.AlphaMenuItem != null)
                        {
                            row.AlphaMenuItem.IsChecked = row.IncludeAlpha;
                        }
                        break;
                    case "keep_aspect":
                        // keep_aspect is gated by SupportsRotation, not by a flag of its own.
                        if (!SupportsRotation)
                        {
                            break;
                        }

                        row.KeepAspect = bool.Parse(settingValue);

                        if (row.KeepAspectMenuItem != null)
                        {
                            row.KeepAspectMenuItem.IsChecked = row.KeepAspect;
                        }
                        break;
                    case "mix_minus":
                        // mix_minus is gated by SupportsOutputAlpha, like include_alpha. Setting
                        // names not listed here fall through without any change.
                        if (SupportsOutputAlpha)
                        {
                            row.MixMinusEnabled = bool.Parse(settingValue);
                            if (row.MixMinusMenuItem != null)
                            {
                                row.MixMinusMenuItem.IsChecked = row.MixMinusEnabled;
                            }
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Expects a setting of the form "row_N_field", where N counts from 1 up to
        /// NumberOfStreamings. For "row_2_gain" with value "-6": the second underscore is at 5, N
        /// is 2, so rowIndex becomes 1 and the field is "gain". Every row whose StreamingIndex is 1
        /// then gets Gain = DBToRatio(-6).
        /// </summary>
        private void HandleStreamSettings(object sender, ShortcutEventArgs e)
        {
            try
            {
                // Both setting and value must be present as non-empty strings; otherwise the event
                // is ignored.
                if (!e.HasValue("setting") || !(e.GetValue("setting") is string) || string.IsNullOrEmpty(e.GetValue("setting") as string) ||
                    !e.HasValue("value") || !(e.GetValue("value") is string) || string.IsNullOrEmpty(e.GetValue("value") as string))
                {
                    return;
                }
                var setting = e.GetValue("setting") as string;
                var value = e.GetValue("value") as string;

                if (!string.IsNullOrEmpty(setting) && setting.StartsWith("row_"))
                {
                    int rowIndex;
                    // Searching from position 4 skips the "row_" prefix; with no second underscore
                    // there is no field name, so the event is dropped.
                    var idx2 = setting.IndexOf('_', 4);
                    if (idx2 < 0)
                    {
                        return;
                    }

                    // N must be a whole number from 1 to NumberOfStreamings; it is then lowered by
                    // one to match the zero-based StreamingIndex.
                    if (!int.TryParse(setting.Substring(4, idx2 - 4), out rowIndex) || rowIndex < 1 || rowIndex > NumberOfStreamings)
                    {
                        return;
                    }

                    rowIndex--;
                    // Several rows can share one streaming index, and each of them gets the same
                    // change.
                    foreach (var row in Rows.Where(x => x.StreamingIndex != null && x.StreamingIndex.GetValueOrDefault() == rowIndex))
                    {
                        // The field name is lower-cased, so "ROW_1_AGC" and "row_1_agc" are
                        // treated the same.
                        var field_name = setting.Substring(idx2 + 1).ToLower();
                        if (string.IsNullOrEmpty(field_name))
                        {
                            return;
                        }

                        switch (field_name)
                        {
                            case "agc":
                                bool state;
                                if (!bool.TryParse(value, out state))
                                {
                                    // An unparsable value moves on to the next row rather than
                                    // stopping the loop.
                                    continue;
                                }

                                row.AGC = state;
                                break;
                            case "gain":
                                double dB;
                                if (!double.TryParse(value, out dB))
                                {
                                    continue;
                                }

                                row.Gain = AudioUtilities.DBToRatio(dB);
                                break;
                            // Adds the delta to the row's current gain in dB. From 0 dB with delta
                            // 3, the new gain is 3 dB. From 18 dB with delta 5, the result of 23
                            // dB is above the limit and is rejected.
                            case "gain_delta":
                                double deltaDB;
                                if (double.TryParse(value, out deltaDB))
                                {
                                    var currentDb = AudioUtilities.RatioToDB(row.Gain);
                                    var newDb = currentDb + deltaDB;
                                    // The allowed range is -60 to 20 dB. Going outside it returns
                                    // from the whole handler, so any rows not yet visited are also
                                    // left unchanged.
                                    if (newDb < -60 || newDb > 20)
                                    {
                                        return;
                                    }

                                    row.Gain = AudioUtilities.DBToRatio(newDb);
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Restores the tab saved by OnTCHDExit under selected_setup_tab. A stored index outside
        /// the tab count is replaced with 1; a missing or unparsable value selects the Outputs tab.
        /// </summary>
        private void OutputConfigPanel_Loaded(object sender, RoutedEventArgs e)
        {
            int idx;
            if (int.TryParse(SessionHandler.GetSessionHandler().GetAttribute("selected_setup_tab"), out idx))
            {
                if (idx < 0 || idx >= TheTabControl.Items.Count)
                {
                    idx = 1;
                }
                TheTabControl.SelectedIndex = idx;
            }
            else
            {
                this.SelectTab(OutputTabType.Outputs);
            }
        }

        /// <summary>
        /// Maps each tab type to its tab item; any other value leaves the current selection
        /// unchanged.
        /// </summary>
        public void SelectTab(OutputTabType tabType)
        {
            switch (tabType)
            {
                case OutputTabType.Genlock:
                    TheTabControl.SelectedItem = GenlockSyncTabItem;
                    break;

                case OutputTabType.Outputs:
                    TheTabControl.SelectedItem = OutputTab;
                    break;

                case OutputTabType.Record:
                    TheTabControl.SelectedItem = RecordTab;
                    break;

                case OutputTabType.Grab:
                    TheTabControl.SelectedItem = GrabTab;
                    break;
                case OutputTabType.Input:
                    TheTabControl.SelectedItem = InputTab;
                    break;
            }
        }

        /// <summary>
        /// A parsable failsafe_enabled session value overrides the checkbox's current state. The
        /// state is applied once by the direct FailsafeEnabledChanged call. Because the Checked and
        /// Unchecked handlers are attached only after that, setting IsChecked here does not apply
        /// it a second time.
        /// </summary>
        private void InitOutputTypes()
        {
            var is16_9 = (SwitcherProperties.AspectRatioX == 16 && SwitcherProperties.AspectRatioY == 9);

            var failsafe_enabled = false;

            failsafe_enabled = EnableFailsafe_Checkbox.IsChecked.Value;
            if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute("failsafe_enabled"), out failsafe_enabled))
            {
                EnableFailsafe_Checkbox.IsChecked = failsafe_enabled;
            }

            FailsafeEnabledChanged(this, EventArgs.Empty);

            EnableFailsafe_Checkbox.Checked += FailsafeEnabledChanged;
            EnableFailsafe_Checkbox.Unchecked += FailsafeEnabledChanged;
        }

        private void HandleFirstLoaded()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            InitOutputTypes();
        }

        /// <summary>
        /// Runs the first-load setup once per window. m_Loaded is set before HandleFirstLoaded, so
        /// a later Loaded event does not repeat the failsafe setup or subscribe its handlers again.
        /// Nothing runs in the designer.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (!m_Loaded)
            {
                var sh = SessionHandler.GetSessionHandler();
                var dev_mode = sh.GetAttribute("dev_mode");
                m_Loaded = true;
                HandleFirstLoaded();
            }

        }

        /// <summary>
        /// Returns null without output hardware, without a row, or when the row has no OutputIndex.
        /// If GetVideoSource reports that the row takes its video from another row, the format of
        /// that row is returned by recursion. Otherwise the row's SignalType text is matched
        /// against _formats.
        /// </summary>
        private ConnectionFormat? GetFormat(OutputConfigRow row)
        {
            if (!OutputHardwareExists || row == null || row.OutputIndex == null)
            {
                return null;
            }

            GetVideoSource(row, false, out var source_idx);
            if (source_idx != null)
            {
                // A source row index outside Rows gives null instead of an out-of-range access.
                if (source_idx < 0 || source_idx >= Rows.Length)
                {
                    return null;
                }
            }

            if (source_idx != null)
            {
                return this.GetFormat(Rows[source_idx.Value]);
            }
            else
            {
                if (row.SignalType == null)
                {
                    return null;
                }

                ConnectionFormat? format_16_9 = null;
                ConnectionFormat? format = null;
                var field = "p";

                // With a configurable SDI card, the text before the first "/" is kept, and "i" is
                // appended if SignalType ends in "i", otherwise "p"; for example, "A/Bi" becomes
                // "Ai". Among formats with that signal type, the first with a 16:9 aspect is
                // preferred, otherwise the first seen.
                if (HasConfigurableSdiCard.GetValueOrDefault())
                {
                    var h = row.SignalType.Split("/")[0];
                    if (row.SignalType.EndsWith("i") || field == "i")
                    {
                        h = h + "i";
                    }
                    else
                    {
                        h = h + "p";
                    }

                    foreach (var f in this._formats)
                    {
                        if (f.m_signal_type == h && f.m_aspectratio == "16:9")
                        {
                            format_16_9 = f;
                            break;
                        }

                        if (format == null && f.m_signal_type == h)
                        {
                            format = f;
                        }
                    }
                }
                else
                {
                    // Otherwise SignalType is read as "type (aspect)": "T (4:3)" gives type "T"
                    // and aspect "4:3". Without a second part, the aspect comes from the switcher,
                    // so 16 and 9 give "16:9".
                    var format_pieces = row.SignalType.Split(' ');
                    var signal_type = format_pieces[0];
                    var aspect = format_pieces.Length > 1 ? format_pieces[1].Trim('(', ')') : $"{SwitcherProperties.AspectRatioX}:{SwitcherProperties.AspectRatioY}";

                    foreach (var f in this._formats)
                    {
                        if (f.m_signal_type == signal_type && f.m_aspectratio == aspect)
                        {
                            format_16_9 = f;
                            break;
                        }

                        if (format == null && f.m_signal_type == signal_type)
                        {
                            format = f;
                        }
                    }
                }

                // Returns the exact-aspect match if one exists, else the first format with the
                // same signal type, or null if none matches.
                return format_16_9 ?? format;
            }
        }

        /// <summary>
        /// Hides rather than closes, so the same window can be shown again, and returns focus to
        /// the main window. The AI configuration is saved only when that feature is enabled and its
        /// data has changed; the flag is cleared before saving.
        /// </summary>
        private void CloseClicked(object sender, RoutedEventArgs e)
        {
            Hide();
            (Application.Current.MainWindow as TCHDLive).FocusIxteZoWindow(false);

            if (EnableGalvavikAI && _aiDataIsDirty)
            {
                _aiDataIsDirty = false;
                SaveAIConfiguration();
            }
        }

        /// <summary>
        /// Writes one session element per AIDataCollection entry, named physical_input_0,
        /// physical_input_1 and so on by position, creating each if missing. Boolean fields are
        /// stored as "1" or "0". Each attribute is set with false, and the session is saved once at
        /// the end.
        /// </summary>
        private void SaveAIConfiguration()
        {
            var sessionHandler = SessionHandler.GetSessionHandler();

            var i = 0;
            foreach (var d in AIDataCollection)
            {
                var row = string.Format("physical_input_{0}", i++);
                if (sessionHandler.GetXmlElement(row) == null)
                {
                    sessionHandler.SetXmlElement(new XElement(row), false);
                }

                #region d.PhysicalInputNumber

                var value = d.PhysicalInputNumber;
                sessionHandler.SetAttribute("physical_input_number", value, row, false);

                #endregion d.PhysicalInputNumber

                #region d.RowNumber

                value = d.RowNumber.ToString();
                sessionHandler.SetAttribute("ui_row_nbr", value, row, false);

                #endregion d.RowNumber

                #region d.IsChecked

                value = d.IsChecked ? "1" : "0";
                sessionHandler.SetAttribute("is_active", value, row, false);

                #endregion d.IsChecked

                #region d.SelectedTarget

                value = d.SelectedTarget;
                sessionHandler.SetAttribute("target", value, row, false);

                #endregion d.SelectedTarget

                #region d.GazeCorrection

                value = d.GazeCorrection ? "1" : "0";
                sessionHandler.SetAttribute("gaze_redirect", value, row, false);

                #endregion d.GazeCorrection

                #region d.GreenScreenBlurred

                value = d.GreenScreenBlurred ? "1" : "0";
                sessionHandler.SetAttribute("green_blurred", value, row, false);

                #endregion d.GreenScreenBlurred

                #region d.GreenScreenRemoved

                value = d.GreenScreenRemoved ? "1" : "0";
                sessionHandler.SetAttribute("green_removed", value, row, false);

                #endregion d.GreenScreenRemoved
            }

            sessionHandler.SaveSession();
        }

        /// <summary>
        /// Enter writes the text to the bound source only if it is non-empty and does not clash
        /// with a network output clone id; otherwise UpdateTarget restores the bound value. Escape
        /// always restores it.
        /// </summary>
        private void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            var be = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);
            if (be == null)
            {
                return;
            }

            if (e.Key == Key.Enter)
            {
                if (ValidateTextWithNetworkOutputIds(tb) && !string.IsNullOrEmpty(tb.Text))
                    be.UpdateSource();
                else
                    be.UpdateTarget();
            }
            else if (e.Key == Key.Escape)
            {
                be.UpdateTarget();
            }
        }

        /// <summary>
        /// Applies the same validation when focus leaves the box. Keyboard focus is cleared only
        /// after a successful commit, and a rejected edit is reverted.
        /// </summary>
        private void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            var validatedOk = this.ValidateTextWithNetworkOutputIds(tb);

            var be = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);
            if (be == null)
            {
                return;
            }

            if (validatedOk && !string.IsNullOrEmpty(tb.Text))
            {
                be.UpdateSource();
                Keyboard.ClearFocus();
            }
            else
                be.UpdateTarget();
        }

        /// <summary>
        ///     Checks if the new display name of the output isn't matching any network input name
        /// </summary>
        /// <param name="srcElement"> Textbox we do the validation to</param>
        /// <returns> True if new name is viable, false otherwise </returns>
        protected bool ValidateTextWithNetworkOutputIds(FrameworkElement srcElement)
        {
            // Anything other than a TextBox is rejected. The comparison with each clone Id ignores
            // case, so "Out1" clashes with "OUT1".
            if (!(srcElement is TextBox))
                return false;

            foreach (var clone in NetoutOutputClones)
                if (string.Equals((srcElement as TextBox).Text, clone.Id, StringComparison.OrdinalIgnoreCase))

                    return false;

            return true;
        }

        #region SWITCHER RECORD

        /// <summary>
        /// Creates one shared Record lazily under a lock, so concurrent callers all receive the
        /// same instance. The fields are static, so every panel instance shares that instance.
        /// </summary>
        private static Framework.UI.Video.HardwareCodecs.Switcher.Record GetSwitcherRecord()
        {
            lock (_switcherRecordLock)
            {
                if (_switcherRecord == null)
                {
                    _switcherRecord = new Framework.UI.Video.HardwareCodecs.Switcher.Record();
                }
            }

            return _switcherRecord;
        }

        #endregion SWITCHER RECORD

        #region SERIALIZATION

        /// <summary>
        /// Persists all rows once a gain edit is finished.
        /// </summary>
        private void GainFinishedEditing(object sender, EventArgs e)
        {
            Serialize();
        }

        //Called when we need to store the current condition on the server
        private void Serialize()
        {
            // Produces an output_config element with a rows child holding each row's SaveState, in
            // row order. The same XML goes to the session and to PageDict under "output_config".
            var output_config = new XElement(
                "output_config",
                new XElement("rows", Rows.Select(x => x.SaveState()))
                );
            SessionHandler.GetSessionHandler().SetXmlElement(output_config, false);
            PageDict.UpdatePage("output_config", output_config.ToString());
        }

        //Called when we want to restore the current condition from the server to the component`
        private void Deserialize()
        {
            // Without saved output_config or rows elements, nothing is loaded and nothing is
            // written back.
            var output_config = SessionHandler.GetSessionHandler().GetXmlElement("output_config");
            if (output_config == null)
            {
                return;
            }

            var rows_el = output_config.Element("rows");
            if (rows_el == null)
            {
                return;
            }

            var rows = rows_el.Elements("output_config_row").ToArray();
            // Saved rows are applied by position, and extra entries on either side are ignored.
            // With a configurable SDI card, each restored row's output format is updated as well.
            for (var i = 0; i < Math.Min(Rows.Length, rows.Length); i++)
            {
                Rows[i].LoadState(rows[i]);
                if (HasConfigurableSdiCard.GetValueOrDefault())
                {
                    UpdateOutputFormat(Rows[i]);
                }
            }
            // Writes the state back after loading, so the session holds every current row,
            // including rows that had no saved entry.
            Serialize();
        }

        #endregion SERIALIZATION

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void RecordItemsControl_Initialized(object sender, EventArgs e)
        {
            ServiceResolver.AddServiceNotifier<IRecordService>(
                    ss =>
                    {
                        // There is one item per output recorder of the record service. The list is
                        // filled once the record service becomes available.
                        var recorders = new RecordItem[ss.GetOutputRecorders().Length];

                        // Each RecordItem gets its recorder's position along with the recorder
                        // from the record service.
                        for (var i = 0; i < recorders.Length; i++)
                        {
                            recorders[i] = new RecordItem(i, ss.GetOutputRecorder(i));
                        }

                        ((ItemsControl)sender).ItemsSource = recorders;
                    });
        }

        private void GrabItemsControl_Initialized(object sender, EventArgs e)
        {
            // When the grab service becomes available, the items list gets a single GrabImageItem
            // holding all output grab sources.
            ServiceResolver.AddServiceNotifier<IGrabService>(
                ss =>
                {
                    var recorders = new GrabImageItem[1];

                    for (var i = 0; i < recorders.Length; i++)
                    {
                        recorders[i] = new GrabImageItem(i, ss.GetOutputGrabSources());
                    }

                    ((ItemsControl)sender).ItemsSource = recorders;
                });
        }

        /// <summary>
        /// Works as an accordion: every other Expander found under the nearest StackPanel ancestor
        /// is collapsed, so only the one just opened stays expanded.
        /// </summary>
        private void AdvancedExpander_Expanded(object sender, RoutedEventArgs e)
        {
            var panel = sender as DependencyObject;
            var spanel = ControlsHelper.FindSpecificVisualParent<StackPanel>(panel);

            if (spanel == null)
            {
                return;
            }

            foreach (var child in spanel.Children)
            {
                var exp = ControlsHelper.FindDeepVisualChild<Expander>(child as DependencyObject);
                if (exp != null && exp != sender)
                {
                    exp.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Stores the selected tab index for OutputConfigPanel_Loaded to restore next time.
        /// </summary>
        private void OnTCHDExit(object sender, EventArgs args)
        {
            var sh = SessionHandler.GetSessionHandler();
            sh.SetAttribute("selected_setup_tab", TheTabControl.SelectedIndex.ToString(), false);
        }

        private void OnOutputVideoSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var senderController = sender as ExternalOutputTeeController;
            if (senderController == null)
            {
                return;
            }

            // Assuming that audio follows video we should copy the same
            // selected value to the audio too
            var tee_idx = senderController.InputNum;
            // The tee's InputNum serves as the index into both the audio tee list and Rows.
            var audioController = m_ExtOutputAudioTeeControllerList[tee_idx];

            if (audioController == null)
            {
                return;
            }

            var extSource = senderController.CurrentExternalSource;
            if (extSource == null)
            {
                return;
            }

            // Copy to the present Output selections only
            if (audioController.FollowOutSourceSelections.Count <= 0)
            {
                // Only the first follow selection is kept in step with the video source; it is
                // added if the list is empty and replaced only when it differs.
                audioController.FollowOutSourceSelections.Add(extSource);
            }
            else if (audioController.FollowOutSourceSelections[0] != extSource)
            {
                audioController.FollowOutSourceSelections[0] = extSource;
            }
            // to process his output settings are updated to persist those in the future
            Serialize();

            // don't process updates while loading from a stored state
            if (Rows[tee_idx].IsLoading)
            {
                return;
            }

            // Validation, the macro shortcut and the source-changed event below are skipped during
            // loading.
            Rows[tee_idx].ValidateFormatAndOutput();

            if (extSource is ExternalInputModel)
            {
                // For an external input, the selection is forwarded to macros as
                // set_output_config_sdi_connection with the output index and the source name. The
                // output format is then updated for that row.
                var @event = new ShortcutEventArgs();
                @event.ShortcutName = "set_output_config_sdi_connection";
                @event.SetValue("output_index", tee_idx);
                @event.SetValue("value", ((ExternalSourceModel)extSource).Name);
                Shortcuts.GetShortcuts().SendShortcutToMacro(@event.ShortcutName, @event);

                UpdateOutputFormat(Rows[tee_idx]);
            }

            if (ConnectorOutputSourceChanged != null)
            {
                // Listeners get the changed row through OutputSourceChangedEventArgs.
                ConnectorOutputSourceChanged(this, new OutputSourceChangedEventArgs(Rows[tee_idx]));
            }
        }

        /// <summary>
        /// Sends the user's choice to macros as "inputN_video_source" with the source name, where N
        /// is the switcher index plus one; index 0 gives "input1_video_source". Nothing is sent
        /// unless the menu's DataContext is an ExternalInputSourceController.
        /// </summary>
        private void OnVideoSourceChangedByUser(object sender, EventArgs e)
        {
            var extSourcesMenu = sender as ExtSourcesMenu;
            if (extSourcesMenu == null || extSourcesMenu.SelectedItem == null)
            {
                return;
            }

            var extInputSource = extSourcesMenu.SelectedItem as ExternalSourceModel;
            if (extInputSource == null)
            {
                return;
            }

            var extInputController = extSourcesMenu.DataContext as ExternalInputSourceController;

            if (extInputController != null)
            {
                var switcherIdx = extInputController.SwitcherIndex;
                var commandName = string.Format("input{0}{1}", switcherIdx + 1, "_video_source");

                var cmdEvent = new ShortcutEventArgs();
                cmdEvent.SetValue("source_name", extInputSource.Name);
                Shortcuts.GetShortcuts().SendShortcutToMacro(commandName, cmdEvent);
            }
        }
    }
}
