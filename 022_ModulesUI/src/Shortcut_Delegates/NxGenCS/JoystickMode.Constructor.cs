/*
 * Builds one control surface's default joystick and rocker routing for each switcher source. For
 * each source it records the delegate target and modes to start in, and for each target, mode and
 * axis the shortcut name templates to fire. Playout, Preview and Logo_Transition columns are keyed
 * by their column Id, while a "Main" entry is added only when Versioning.MainNumDSKs is 2 or 4.
 * Once the tables are filled, the switcher view models are wired through SetupSwitcherViewModel.
 * The selected delegate per source is then restored from the session handler and written back on
 * SaveForExit, so both steps must build the same attribute key.
 */
using Framework.UI;
using Components.UI.Controls;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using System;
using System.Collections.Generic;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public partial class JoystickMode
    {
        /// <summary>
        /// Every table is filled here at construction time. flexCS is stored early because the
        /// previz check reads HasPreviz from it and both session steps read SurfaceID from it, so
        /// it must be assigned before either runs.
        /// </summary>
        public JoystickMode(IFlexCS flexCS)
        {
            // retrieves the columnlist
            _columnList = Components.UI.Switcher.Switcher.TheColumnList;

            // preparates things
            _iflexcs = flexCS;

            // The Delegate to use for a certain source
            _currentJoystickSetting = new Dictionary<string, (JoystickRockerDelegates, Mode, Mode, JoystickRockerDelegates)>();

            // for a joystick shortcut suffix, makes shortcut string
            _joystickSuffixShortcuts = new();

            // Has the same tuple shape as _currentJoystickSetting but is filled only for Preview
            // columns. The session load and save at the end of the constructor touch only
            // _currentJoystickSetting, so this table is never restored or saved here.
            _currentShuttleJoystickSetting = new Dictionary<string, (JoystickRockerDelegates, Mode, Mode, JoystickRockerDelegates)>();

            // Receives only the Preview x-axis shuttle mapping added in the Preview loop.
            _joystickShuttleSuffixShortcuts = new();

            // creates default setting
            foreach (var c in _columnList.GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.Playout))
            {
                // Tuple layout as used in this file: Item1 is the delegate that the session
                // restores and saves, Item2 is a single Mode, and Item3 and Item4 are flags OR-ed
                // together. Columns include Mode.Focus in Item3 and the Main entry does not. The
                // default dictionary Add throws on a duplicate key, so a column Id must not occur
                // in two of the three column types.
                _currentJoystickSetting.Add(c.Id, (
                    JoystickRockerDelegates.Bkgd,
                    Mode.PosScale, 
                    Mode.PosScale | Mode.Crap | Mode.Rot | Mode.Focus,
                    JoystickRockerDelegates.Bkgd
                ));

                // Each Add keys one (source, delegate, mode, axis) tuple to an entry. The entry
                // holds a prefix string (empty for columns, "Surface" for Main), a list of name
                // templates with a {0} format placeholder, and two numbers. For Playout, x passes
                // (1, -1) while y and z pass (-1, 1), so x has the opposite sign order.
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_pan_speed"}, 1, -1));
                // Playout uses a separate template per axis (pan, tilt and zoom speed), each in a
                // one-element list, unlike Preview and Logo_Transition, which share one template
                // with an axis word.
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_tilt_speed"}, -1, 1));
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_zoom_speed"}, -1, 1));
                // Reset entries pass null for both numbers. Among the column types, only Playout
                // registers a reset mapping, so Preview and Logo_Transition have nothing under
                // XYZRetAxis.reset.
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.reset, 
                    new(string.Empty, new List<string>() {"ptz_{0}_reset_speeds"}, null, null));

                // Focus mode has only this rocker z mapping, identical for all three column types,
                // with the small pair (-0.03, 0.03) instead of the ±1 used for zoom. Focus
                // registers no x, y or reset mapping.
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.Focus, XYZRetAxis.rocker_position_z,
                    new(string.Empty, new List<string>() {"ptz_{0}_set_focus_value_delta"}, -0.03, 0.03));
            }

            // Preview columns get the same default tuple as Playout. They also are the only type
            // that fills the two shuttle tables.
            foreach (var c in _columnList.GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.Preview))
            {
                _currentJoystickSetting.Add(c.Id, (
                    JoystickRockerDelegates.Bkgd,
                    Mode.PosScale, 
                    Mode.PosScale | Mode.Crap | Mode.Rot | Mode.Focus,
                    JoystickRockerDelegates.Bkgd
                ));

                // All three PosScale axes share the single template "ptz_{0}_set_ptz_value"; the
                // second list element ("pan", "tilt" or "zoom") is what tells the axes apart. The
                // sign order matches Playout: x (1, -1), y and z (-1, 1).
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_ptz_value", "pan"}, 1, -1));
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_ptz_value", "tilt"}, -1, 1));
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_ptz_value", "zoom"}, -1, 1));
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.Focus, XYZRetAxis.rocker_position_z,
                    new(string.Empty, new List<string>() {"ptz_{0}_set_focus_value_delta"}, -0.03, 0.03));

                // The shuttle default starts and stays within PosScale (Item2 and Item3 are both
                // PosScale), and Shuttle is the only delegate in Item1 and Item4.
                _currentShuttleJoystickSetting.Add(c.Id, (
                    JoystickRockerDelegates.Shuttle,
                    Mode.PosScale,
                    Mode.PosScale,
                    JoystickRockerDelegates.Shuttle
                ));

                // Only the x axis is mapped for shuttle, so y, z and reset have no shuttle entry.
                // It keeps the x sign order of the PTZ mapping but with magnitude 1000 instead of
                // 1.
                _joystickShuttleSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Shuttle, Mode.PosScale, XYZRetAxis.joystick_position_x,
                    new(string.Empty, new List<string>() { "{0}_shuttle", "pan" }, 1000, -1000));
            }

            // Logo_Transition columns receive exactly the same main-table entries as Preview,
            // without the shuttle entries.
            foreach (var c in _columnList.GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.Logo_Transition))
            {
                _currentJoystickSetting.Add(c.Id, (
                    JoystickRockerDelegates.Bkgd, 
                    Mode.PosScale, 
                    Mode.PosScale | Mode.Crap | Mode.Rot | Mode.Focus,
                    JoystickRockerDelegates.Bkgd
                ));

                // Same four mappings as the Preview loop: shared set_ptz_value template, x (1,
                // -1), y and z (-1, 1), plus the Focus rocker.
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_ptz_value", "pan"}, 1, -1));
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_ptz_value", "tilt"}, -1, 1));
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new(string.Empty, new List<string>() {"ptz_{0}_set_ptz_value", "zoom"}, -1, 1));
                _joystickSuffixShortcuts.Add(c.Id, JoystickRockerDelegates.Bkgd, Mode.Focus, XYZRetAxis.rocker_position_z,
                    new(string.Empty, new List<string>() {"ptz_{0}_set_focus_value_delta"}, -0.03, 0.03));
            }

            // The two conditions exclude each other, so at most one "Main" block runs. For any
            // other MainNumDSKs value no "Main" entry exists, and nothing is restored or saved for
            // it. A column whose Id is "Main" would make the Add below throw.
            if (Components.UI.Switcher.Entities.Versioning.MainNumDSKs == 2)
            {

                // Main starts on Dsk1 in PosScale. Item3 leaves out Mode.Focus, and no Focus
                // mappings are added for Main. Item4 ORs exactly the delegates that receive
                // mappings in this block, Dsk1 and Dsk2.
                _currentJoystickSetting.Add("Main", (
                    JoystickRockerDelegates.Dsk1, 
                    Mode.PosScale, 
                    Mode.PosScale | Mode.Crap | Mode.Rot,
                    JoystickRockerDelegates.Dsk1 | JoystickRockerDelegates.Dsk2
                ));

                // Main mappings all carry the "Surface" prefix. In PosScale, x and y both pass (6,
                // -6), so unlike the column PTZ mappings y has the same sign order as x; rocker z
                // drives scale with (-1, 1).
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk1_position_x_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk1_position_y_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk1_scale_delta_value"}, -1, 1));
                // A reset entry can list several templates, here the position and scale resets for
                // one delegate together, with both numbers null.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk1_position_reset", "{0}_dsk1_scale_reset"}, null, null));

                // Dsk2 repeats the Dsk1 PosScale mappings with the same numbers; only the dsk
                // index in each template differs.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk2_position_x_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk2_position_y_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk2_scale_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk2_position_reset", "{0}_dsk2_scale_reset"}, null, null));

                // In Rot mode, the joystick x axis maps to the rotation_y template and y maps to
                // rotation_x, both with (-6, 6), the reverse of the PosScale position order (6,
                // -6). Rocker z maps to rotation_z with (-1, 1).
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_y_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_x_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_z_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_reset"}, null, null));

                // Dsk2 Rot mappings mirror Dsk1's, with the same swapped x/y assignment and
                // numbers.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_y_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_x_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_z_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_reset"}, null, null));

                // In Mode.Crap, x lists the left and right templates together with (6, -6), and y
                // lists up and down together with (-6, 6). Each axis therefore names two templates
                // in one entry.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk1_left_delta_value", "{0}_dsk1_right_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk1_up_delta_value", "{0}_dsk1_down_delta_value"}, -6, 6));
                // In this 2-DSK layout, the Crap rocker z "all" template uses (-6, 6), the same
                // magnitude as the x and y axes.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk1_all_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk1_crop_reset"}, null, null));

                // Dsk2 Crap mappings match Dsk1's, including the (-6, 6) rocker z pair.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk2_left_delta_value", "{0}_dsk2_right_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk2_up_delta_value", "{0}_dsk2_down_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk2_all_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk2_crop_reset"}, null, null));
            }
            // The 4-DSK layout repeats the 2-DSK pattern for Dsk1 through Dsk4 with identical
            // PosScale and Rot numbers. Only the Crap rocker z pair differs.
            if (Components.UI.Switcher.Entities.Versioning.MainNumDSKs == 4)
            {
                // Same start state as the 2-DSK layout (Dsk1, PosScale, no Focus), but Item4 ORs
                // all four delegates, each of which gets mappings below.
                _currentJoystickSetting.Add("Main", (
                    JoystickRockerDelegates.Dsk1, 
                    Mode.PosScale, 
                    Mode.PosScale | Mode.Crap | Mode.Rot,
                    JoystickRockerDelegates.Dsk1 | JoystickRockerDelegates.Dsk2 | JoystickRockerDelegates.Dsk3 | JoystickRockerDelegates.Dsk4
                ));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk1_position_x_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk1_position_y_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk1_scale_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.PosScale, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk1_position_reset", "{0}_dsk1_scale_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk2_position_x_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk2_position_y_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk2_scale_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.PosScale, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk2_position_reset", "{0}_dsk2_scale_reset"}, null, null));

                // Dsk3 and Dsk4 follow the same PosScale pattern as Dsk1: x and y (6, -6), scale
                // (-1, 1), and a two-template reset.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk3_position_x_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk3_position_y_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk3_scale_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.PosScale, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk3_position_reset", "{0}_dsk3_scale_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.PosScale, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk4_position_x_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.PosScale, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk4_position_y_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.PosScale, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk4_scale_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.PosScale, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk4_position_reset", "{0}_dsk4_scale_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_y_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_x_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_z_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Rot, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk1_rotation_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_y_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_x_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_z_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Rot, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk2_rotation_reset"}, null, null));

                // Rotation for Dsk3 and Dsk4 keeps the swapped assignment (x→rotation_y,
                // y→rotation_x) and the (-6, 6) pair.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Rot, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk3_rotation_y_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Rot, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk3_rotation_x_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Rot, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk3_rotation_z_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Rot, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk3_rotation_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Rot, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk4_rotation_y_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Rot, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk4_rotation_x_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Rot, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk4_rotation_z_delta_value"}, -1, 1));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Rot, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk4_rotation_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk1_left_delta_value", "{0}_dsk1_right_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk1_up_delta_value", "{0}_dsk1_down_delta_value"}, -6, 6));
                // Here the Crap rocker z pair is (-1.2, 1.2), one fifth of the (-6, 6) used in the
                // 2-DSK layout (6 / 1.2 = 5). This applies to all four delegates, while x and y
                // keep ±6.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk1_all_delta_value"}, -1.2, 1.2));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk1, Mode.Crap, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk1_crop_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk2_left_delta_value", "{0}_dsk2_right_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk2_up_delta_value", "{0}_dsk2_down_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk2_all_delta_value"}, -1.2, 1.2));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk2, Mode.Crap, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk2_crop_reset"}, null, null));

                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Crap, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk3_left_delta_value", "{0}_dsk3_right_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Crap, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk3_up_delta_value", "{0}_dsk3_down_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Crap, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk3_all_delta_value"}, -1.2, 1.2));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk3, Mode.Crap, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk3_crop_reset"}, null, null));

                // Dsk4 Crap mappings end the table with the same numbers as Dsk1 through Dsk3 in
                // this layout.
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Crap, XYZRetAxis.joystick_position_x, 
                    new("Surface", new List<string>() {"{0}_dsk4_left_delta_value", "{0}_dsk4_right_delta_value"}, 6, -6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Crap, XYZRetAxis.joystick_position_y, 
                    new("Surface", new List<string>() {"{0}_dsk4_up_delta_value", "{0}_dsk4_down_delta_value"}, -6, 6));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Crap, XYZRetAxis.rocker_position_z, 
                    new("Surface", new List<string>() {"{0}_dsk4_all_delta_value"}, -1.2, 1.2));
                _joystickSuffixShortcuts.Add("Main", JoystickRockerDelegates.Dsk4, Mode.Crap, XYZRetAxis.reset, 
                    new("Surface", new List<string>() {"{0}_dsk4_crop_reset"}, null, null));
            }

            // The lambda is invoked once immediately below and is not stored, so nothing in this
            // constructor re-runs it. Every view model in ListOfTheSwitcherViewModels is wired.
            // The previz view model is wired only when both HasPreviz is true and a column named
            // "previz" is found through ColumnList.GetColumnList().
            var setupSwitchers = () => {
                // makes the buttons change the delegates
                Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ForEach(switModel =>
                {
                    // Wiring happens through SetupSwitcherViewModel, once per view model in list
                    // order.
                    SetupSwitcherViewModel(switModel);
                });

                // previz
                if (_iflexcs.HasPreviz && Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName("previz") is not null)
                    SetupSwitcherViewModel(Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel);
            };
            // Runs after all default tables exist and _iflexcs is set, and before the saved
            // delegates are restored below.
            setupSwitchers();

            // Loads preset state
            new Dictionary<string, (JoystickRockerDelegates, Mode, Mode, JoystickRockerDelegates)>(_currentJoystickSetting).ForEach(kv =>
            {
                // Iteration runs over a copy of _currentJoystickSetting, so the loop body can
                // write into the live dictionary. Only keys that already have defaults are
                // restored. Example: with SurfaceID 3 and key "Main", the attribute read is
                // "flexsurface_3_joystickdel_per_source_Main". TryParse ignores case, so "dsk2"
                // yields Dsk2. If the value does not parse, TryParse returns false and the default
                // stays. Only Item1 is replaced; Item2, Item3 and Item4 keep their defaults.
                if (Enum.TryParse<JoystickRockerDelegates>(Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute(
                    $"flexsurface_{_iflexcs.SurfaceID}_joystickdel_per_source_{kv.Key}"), true, out var del))
                    _currentJoystickSetting[kv.Key] = (del, kv.Value.Item2, kv.Value.Item3, kv.Value.Item4);
            });

            // Saves joysticks delegates state
            Components.UI.Config.SessionHandler.GetSessionHandler().SaveForExit += (save_sender, save_args) => {
                // Each constructed instance adds its own SaveForExit handler. On save it writes
                // Item1.ToString() for every entry under the same key format used when loading, so
                // a name such as "Dsk2" parses back on the next start. Item2 through Item4 and the
                // shuttle table are not written by this handler.
                _currentJoystickSetting.ForEach(kv => 
                    Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute($"flexsurface_{_iflexcs.SurfaceID}_joystickdel_per_source_{kv.Key}", 
                    kv.Value.Item1.ToString(), false));
            };
        }
    }
}
