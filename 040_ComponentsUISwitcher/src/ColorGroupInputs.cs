/*
 * Links up to four colour-coded input sources to shortcut commands and to session storage. The
 * static constructor, which is skipped in design mode, hooks the source at SelectedFXIndex and
 * creates the single Instance, whose constructor gives each source its group colour by position.
 * It then subscribes three shortcut names and restores the FX input state from the session. When
 * the hooked source or the FX shortcut changes the input, UpdateFXState records it. The by-name
 * and by-index shortcuts find a hardware input column and either pass it on through a source's
 * attached shortcuts or set it on the source directly.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Components.UI.Switcher
{
    public class ColorGroupInputs
    {
        public static ColorGroupInputs Instance { get; private set; }
        /// <summary>
        /// Fetched once, when the type is initialized.
        /// </summary>
        private static Components.UI.Shortcuts.Shortcuts ShortcutsHandler = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
        /// <summary>
        /// When colour groups are disabled the array is empty, so any index into it throws.
        /// </summary>
        private static readonly ColorInputSource[] DefinedInputSources = Versioning.IsColorGroupEnabled ?
            new ColorInputSource[]
    {
        new ColorInputSource(0),
        new ColorInputSource(1),
        new ColorInputSource(2),
        new ColorInputSource(3)
    } : new ColorInputSource[]
    {

    }
    ;
        /// <summary>
        /// Built lazily by GetGroupColors; entry i is the colour given to DefinedInputSources[i].
        /// </summary>
        private List<ColorPack> m_ListOfGrpColors;

        private static int _selectedFXIndex = -1;
        /// <summary>
        /// Only one source at a time drives UpdateFXState. The setter unhooks the previous source,
        /// if one was set, before hooking the new one. Setting the current value again returns
        /// early, so the handler is never attached twice. The value must be a valid index into
        /// DefinedInputSources.
        /// </summary>
        private static int SelectedFXIndex
        {
            get => _selectedFXIndex;
            set
            {
                if (_selectedFXIndex == value)
                    return;
                if (_selectedFXIndex >= 0)
                    DefinedInputSources[_selectedFXIndex].SourceChanged -= Input_SourceChanged;
                _selectedFXIndex = value;
                DefinedInputSources[value].SourceChanged += Input_SourceChanged;
            }
        }

        static ColorGroupInputs()
        {
            // In design mode this returns before anything is set up, so Instance stays null and no
            // shortcut is subscribed.
            if (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                return;
            // When colour groups are disabled the array is empty, and no source is hooked.
            if (DefinedInputSources.Length > 0)
                SelectedFXIndex = 0;
            Instance = new ColorGroupInputs();
            ShortcutsHandler.AttachToShortcut("main_fx_select_named_input", FXHandler);
            ShortcutsHandler.AttachToShortcut("set_color_group_input_by_name", AppdesktopSetInputColorByName);
            // Both colour-group shortcuts go to the same handler, which branches on the shortcut
            // name.
            ShortcutsHandler.AttachToShortcut("set_color_group_input_by_index", AppdesktopSetInputColorByName);
            String savedInput = SessionHandler.GetSessionHandler().GetAttribute("inputname", "green_color_group");
            // With no saved session value, the FX shortcut state starts as "input1".
            ShortcutsHandler.SetState("main_fx_select_named_input", String.IsNullOrEmpty(savedInput) ? "input1" : savedInput);
        }

        private static void Input_SourceChanged(object sender, EventArgs e)
        {
            // The sender is expected to be the hooked IColorInputSource; its named input becomes
            // the FX state.
            UpdateFXState((sender as IColorInputSource).SelectedNamedInput);
        }

        /// <summary>
        /// e.Value is taken as the input name and recorded first. The column lookup compares each
        /// lowercased column Id with the name as given. Source 0 then receives the result through
        /// SetAll, which is null when nothing matched. Any exception, including a non-string value
        /// or indexing an empty sources array, is swallowed.
        /// </summary>
        private static void FXHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                string sInput = (string)(e.Value);
                UpdateFXState(sInput);

                var col = Switcher.TheColumnList.FirstOrDefault(x => x.Id.ToLower() == sInput);
                DefinedInputSources[0].SetAll(col);
            }
            catch { }
        }

        private static void AppdesktopSetInputColorByName(object sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName.Equals("set_color_group_input_by_name") && e.HasValue("name"))
            {
                object name = e.GetValue("name");
                if (name is string ipsrc_name && e.HasValue("color"))
                {
                    string color = e.GetValue("color") as string;
                    if (color != null)
                    {
                        foreach (ColorInputSource input in DefinedInputSources)
                        {

                            Column col;
                            // This lookup does not depend on the loop variable, so every source is
                            // tested against the same column. The full name is compared
                            // case-insensitively.
                            col = Switcher.TheColumnList.FirstOrDefault(x => x.CurrentIpSourceFullName.ToLower() == ipsrc_name.ToLower());
                            // Only hardware input columns can be assigned to a colour group.
                            if (col != null && col.Type == Interfaces.Constants.ColumnType.HardwareInput)
                            {
                                // The colour title is compared case-insensitively, so "green"
                                // selects the source titled "Green".
                                if (input.Color.Title.ToLower().Equals(color.ToLower()))
                                {
                                    // A source that already has an input and at least two attached
                                    // shortcuts is changed through those shortcuts: the first
                                    // receives the column Id and the second the column index. Any
                                    // other source is set directly.
                                    if (input.SelectedInput != null && !string.IsNullOrEmpty(input.SelectedNamedInput))
                                    {
                                        if (input.AttachedShortCuts != null && input.AttachedShortCuts.Count >= 2)
                                        {
                                            string shortcutName1 = input.AttachedShortCuts[0];
                                            if (shortcutName1 != null)
                                            {
                                                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutName1, new ShortcutEventArgs(shortcutName1, col.Id));
                                            }

                                            string shortcutName2 = input.AttachedShortCuts[1];
                                            if (shortcutName2 != null)
                                            {
                                                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutName2, new ShortcutEventArgs(shortcutName2, col.ColumnIndex));
                                            }
                                        }
                                        else
                                        {
                                            input.SelectedNamedInput = col.Id;
                                            input.SelectedInput = col.ColumnIndex;
                                        }
                                    }
                                    else
                                    {
                                        input.SelectedNamedInput = col.Id;
                                        input.SelectedInput = col.ColumnIndex;
                                    }
                                }
                            }
                        }
                        // Returns once the name branch has run; when name, color or a string value
                        // is missing, control simply reaches the end.
                        return;
                    }
                }
            }
            else if (e.ShortcutName.Equals("set_color_group_input_by_index") && e.HasValue("index"))
            {
                string index = e.GetValue("index") as string;

                if (index is string scI && e.HasValue("color"))
                {
                    string color = e.GetValue("color") as string;
                    if (color != null)
                    {
                        // The index is one-based, so "3" selects ColumnIndex 2. Unparsable text
                        // becomes -1 and then -2, which the check below skips.
                        int? ColumnIndex = int.TryParse(scI, out int I) ? I : -1;
                        if (ColumnIndex != null)
                        {
                            ColumnIndex -= 1;
                            if (ColumnIndex >= 0)
                            {
                                foreach (ColorInputSource input in DefinedInputSources)
                                {
                                    Column col;
                                    col = Switcher.TheColumnList.FirstOrDefault(x => x.ColumnIndex == ColumnIndex);
                                    if (col != null && col.Type == Interfaces.Constants.ColumnType.HardwareInput)
                                    {
                                        if (input.Color.Title.ToLower().Equals(color.ToLower()))
                                        {
                                            // Unlike the name branch, a source that already has an
                                            // input but fewer than two attached shortcuts is left
                                            // unchanged here.
                                            if (input.SelectedInput != null && !string.IsNullOrEmpty(input.SelectedNamedInput))
                                            {
                                                if (input.AttachedShortCuts != null && input.AttachedShortCuts.Count >= 2)
                                                {
                                                    string shortcutName1 = input.AttachedShortCuts[0];
                                                    if (shortcutName1 != null)
                                                    {
                                                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutName1, new ShortcutEventArgs(shortcutName1, col.Id));
                                                    }

                                                    string shortcutName2 = input.AttachedShortCuts[1];
                                                    if (shortcutName2 != null)
                                                    {
                                                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutName2, new ShortcutEventArgs(shortcutName2, col.ColumnIndex));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                input.SelectedNamedInput = col.Id;
                                                input.SelectedInput = col.ColumnIndex;
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty name changes nothing. The shortcut state holds the lowercased name,
        /// while the session keeps the original case under "inputname" in "green_color_group".
        /// </summary>
        private static void UpdateFXState(string inputName)
        {
            if (!string.IsNullOrEmpty(inputName))
            {
                ShortcutsHandler.SetState("main_fx_select_named_input", inputName.ToLower());
                SessionHandler.GetSessionHandler().SetAttribute("inputname", inputName, "green_color_group", false);
            }
        }

        /// <summary>
        /// Calling this touches the type, which makes the static constructor run.
        /// </summary>
        public static void Initialize() { } // Needed for static variable initialization

        /// <summary>
        /// Exposes the shared static array itself, so every instance sees the same sources.
        /// </summary>
        public ColorInputSource[] ColorSources => DefinedInputSources;

        /// <summary>
        /// Colours are matched by comparing the ToString text of each ColorPack with that of the
        /// brush. The method returns the position of the first match, or -1.
        /// </summary>
        public int GetColorIndex(Brush brush)
        {
            int colorIndex = -1;
            foreach (var j in GetGroupColors().Select((x, i) => new { Value = x, Index = i }))
            {
                if (j.Value.ToString().Equals(brush.ToString()))
                {
                    colorIndex = j.Index;
                    break;
                }
            }
            return colorIndex;
        }
        /// <summary>
        /// Uses the same ToString matching as GetColorIndex and returns the source at the matching
        /// position. It returns null for a null brush or no match; with an empty sources array, a
        /// match makes ElementAt throw.
        /// </summary>
        public IColorInputSource GetClrInpSrcByGrpClr(Brush color)
        {

            if (color != null)
            {
                foreach (var j in GetGroupColors().Select((x, i) => new { Value = x, Index = i }))
                {
                    if (j.Value.ToString().Equals(color.ToString()))
                    {

                        return DefinedInputSources.ElementAt(j.Index);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The list is created once per instance and returned on every later call.
        /// </summary>
        public List<ColorPack> GetGroupColors()
        {
            if (m_ListOfGrpColors == null)
            {
                m_ListOfGrpColors = new List<ColorPack>()
                {
                    new ColorPack(new SolidColorBrush(Color.FromArgb(255, 36, 76, 36)),"Green"),
                    new ColorPack(new SolidColorBrush(Color.FromArgb(255, 145, 118, 70)),"Gold"),
                    new ColorPack(new SolidColorBrush(Color.FromArgb(255, 71, 111, 148)),"Blue"),
                    new ColorPack(new SolidColorBrush(Color.FromArgb(255, 100, 48, 48)),"Red")
                };
                return m_ListOfGrpColors;
            }
            return m_ListOfGrpColors;
        }

        /// <summary>
        /// Sources get colours by position: 0 Green, 1 Gold, 2 Blue, 3 Red. Nothing is assigned
        /// when the array is empty.
        /// </summary>
        public ColorGroupInputs()
        {
            foreach (var j in DefinedInputSources.Select((x, i) => new { Value = x, Index = i }))
                j.Value.Color = GetGroupColors().ElementAt(j.Index);
        }
    }
}
