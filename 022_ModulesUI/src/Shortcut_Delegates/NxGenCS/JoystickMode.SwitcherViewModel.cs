/*
 * Builds, for one switcher view model, a lookup of joystick and rocker inputs to shortcut-name
 * templates, then hooks the model's events to a mode-change handler. When the model's column is a
 * Column, the method first calls SetMENumberOfSourcesAndDsks and then adds 99 entries to
 * _joystickSuffixShortcuts. Each entry is keyed by the column Id, a target (Ptz, A to D, Dsk1 to
 * Dsk4), a Mode (Effect, Surface, Crop) and an axis (joystick x, joystick y, rocker z, reset).
 * Each entry carries a string, a list of "{0}" templates and two numbers, or two nulls for reset.
 * The event wiring runs whatever the column check finds.
 */
using System.Linq;

using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public partial class JoystickMode
    {

        /// <summary>
        /// Reads switModel.TheSwitcherPaneData, its OutSimInpData.TheeColumn and its LiveSet, so
        /// those must be non-null on entry or the member access throws a NullReferenceException.
        /// Both event subscriptions use +=, which adds another delegate on every call, so running
        /// setup twice on the same model makes each handler fire twice.
        /// </summary>
        void SetupSwitcherViewModel(SwitcherViewModel switModel)
        {
            // The type pattern gates the whole table. If TheeColumn is null or of another type,
            // the pattern fails: SetMENumberOfSourcesAndDsks is not called and no entry is added.
            // The subscriptions after this block still run in that case.
            if (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn is Column theeColumn)
            {
                // Runs once per setup, only when the column check passes, and before any table
                // entry is added.
                SetMENumberOfSourcesAndDsks(switModel);

                #region new _joystickSuffixShortcuts2
                // Each Add takes five arguments: the column Id, the target delegate, the mode, the
                // axis, and a target-typed new built from a string, a list of templates and two
                // numbers. These first three Ptz rows in Effect mode are the only ones whose
                // string is empty rather than "Surface". No reset row is registered for Ptz.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Ptz, Mode.Effect, XYZRetAxis.joystick_position_x, new("", new() { "{0}_panx_speed_value" }, 1, -1)); ;
                // Pan y uses the same 1, -1 order as pan x. Its single template is
                // "{0}_pany_speed_value", with the {0} placeholder left for whatever reads the
                // table to fill.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Ptz, Mode.Effect, XYZRetAxis.joystick_position_y, new("", new() { "{0}_pany_speed_value" }, 1, -1)); ;
                // The rocker row for Ptz passes its pair in the opposite order to the two joystick
                // rows, -1 then 1, and maps to the zoom template.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Ptz, Mode.Effect, XYZRetAxis.rocker_position_z, new("", new() { "{0}_zoom_speed_value" }, -1, 1)); ;
                // For targets A to D in Effect mode, joystick x and y each drive one
                // position-delta template with the pair 6, -6. The rocker drives one scale-delta
                // template with -1, +1. Reset names two templates with both numbers null. The A
                // block below therefore holds four rows, and B, C and D repeat it.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_a_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_a_position_y_delta_value" }, 6, -6)); ;
                // The scale row puts the negative number first, the reverse of the 6, -6 order
                // used by the position rows just above.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_a_scale_delta_value" }, -1, +1)); ;
                // In this table, only reset rows pass null for both numbers. In Effect mode the
                // reset lists two templates, so one reset yields both a position name and a scale
                // name for the target, e.g. "{0}_a_position_reset" and "{0}_a_scale_reset".
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_a_position_reset", "{0}_a_scale_reset" }, null, null)); ;
                // B repeats A's four Effect rows. Only the delegate value and the letter inside
                // each template change, e.g. "{0}_b_position_x_delta_value".
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_b_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_b_position_y_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_b_scale_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_b_position_reset", "{0}_b_scale_reset" }, null, null));
                // C follows the same four-row Effect pattern with "c" in each template.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_c_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_c_position_y_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_c_scale_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_c_position_reset", "{0}_c_scale_reset" }, null, null));
                // D completes the Effect rows for the lettered targets. With it, A to D hold 4 × 4
                // = 16 Effect rows.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_d_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_d_position_y_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_d_scale_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_d_position_reset", "{0}_d_scale_reset" }, null, null));
                // In Surface mode the joystick axes are crossed: joystick x drives the rotation_y
                // template and joystick y drives rotation_x, while the rocker drives rotation_z.
                // The joystick pair here is -6, +6, the reverse order of the 6, -6 used by the
                // Effect position rows. The rocker keeps -1, +1.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_a_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_a_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_a_rotation_z_delta_value" }, -1, +1)); ;
                // A Surface reset registers a single rotation_reset template. An Effect reset
                // registers two.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_a_rotation_reset" }, null, null)); ;
                // B repeats the crossed Surface mapping: joystick x goes to
                // "{0}_b_rotation_y_delta_value" and joystick y to "{0}_b_rotation_x_delta_value".
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_b_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_b_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_b_rotation_z_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_b_rotation_reset" }, null, null));
                // C's Surface rows keep the same crossing and the same -6, +6 and -1, +1 pairs.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_c_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_c_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_c_rotation_z_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_c_rotation_reset" }, null, null));
                // D completes the Surface rows for the lettered targets, 16 in all.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_d_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_d_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_d_rotation_z_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_d_rotation_reset" }, null, null));
                // In Crop mode each joystick axis maps to two templates at once. Joystick x maps
                // to left and right, and joystick y maps to up and down, so one input yields both
                // edge names for the target. The x pair is 6, -6 and the y pair is -6, +6, so the
                // two joystick axes use opposite orders here. In Effect mode both axes use 6, -6.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_a_left_delta_value", "{0}_a_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_a_up_delta_value", "{0}_a_down_delta_value" }, -6, +6)); ;
                // The rocker drives a single all_delta template with the pair -1.2, +1.2. These
                // are the only fractional numbers among the lettered targets' rows.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_a_all_delta_value" }, -1.2, +1.2)); ;
                // A Crop reset is one crop_reset template per target.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.A, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_a_crop_reset" }, null, null)); ;

                // The B, C and D crop blocks repeat A's with only the letter changed, e.g. B's x
                // row builds "{0}_b_left_delta_value" and "{0}_b_right_delta_value".
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_b_left_delta_value", "{0}_b_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_b_up_delta_value", "{0}_b_down_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_b_all_delta_value" }, -1.2, +1.2)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.B, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_b_crop_reset" }, null, null));
                // C's crop rows keep A's pairs: 6, -6 on x, -6, +6 on y and -1.2, +1.2 on the
                // rocker.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_c_left_delta_value", "{0}_c_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_c_up_delta_value", "{0}_c_down_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_c_all_delta_value" }, -1.2, +1.2)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.C, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_c_crop_reset" }, null, null));
                // D completes the Crop rows for the lettered targets. Together with Effect and
                // Surface, that makes 48 rows for A to D.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_d_left_delta_value", "{0}_d_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_d_up_delta_value", "{0}_d_down_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_d_all_delta_value" }, -1.2, +1.2)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.D, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_d_crop_reset" }, null, null)); ;

                // The Dsk1 to Dsk4 Effect rows mirror the lettered Effect rows with dskN in place
                // of the letter. Each has position deltas with 6, -6 on the joystick, a scale
                // delta with -1, +1 on the rocker, and a two-template reset. When editing, keep
                // the delegate value and the dskN text in step; otherwise, for example, the Dsk1
                // key would carry another layer's template.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk1_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk1_position_y_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk1_scale_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk1_position_reset", "{0}_dsk1_scale_reset" }, null, null));
                // Dsk2 repeats the Dsk1 Effect pattern with "dsk2" in every template.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk2_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk2_position_y_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk2_scale_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk2_position_reset", "{0}_dsk2_scale_reset" }, null, null));
                // Dsk3 Effect rows follow the same pattern.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk3_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk3_position_y_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk3_scale_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk3_position_reset", "{0}_dsk3_scale_reset" }, null, null));
                // Dsk4 completes the Dsk Effect rows, 16 in all.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Effect, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk4_position_x_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Effect, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk4_position_y_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Effect, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk4_scale_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Effect, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk4_position_reset", "{0}_dsk4_scale_reset" }, null, null));

                // The Dsk Surface rows use the same crossed mapping as the lettered Surface rows.
                // Joystick x goes to rotation_y and joystick y goes to rotation_x, each with -6,
                // +6, and the rocker goes to rotation_z with -1, +1.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk1_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk1_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk1_rotation_z_delta_value" }, -1, +1)); ;
                // As with the lettered targets, a Dsk Surface reset lists only
                // "{0}_dsk1_rotation_reset", not position or scale resets.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk1_rotation_reset" }, null, null)); ;
                // Dsk2 repeats the Dsk1 Surface rows with "dsk2" in the templates.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk2_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk2_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk2_rotation_z_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk2_rotation_reset" }, null, null)); ;
                // Dsk3 follows the same Surface pattern.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk3_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk3_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk3_rotation_z_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk3_rotation_reset" }, null, null)); ;
                // The Dsk4 Surface rows close this group. Each of the eight lettered and Dsk
                // targets now has four Surface rows.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Surface, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk4_rotation_y_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Surface, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk4_rotation_x_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Surface, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk4_rotation_z_delta_value" }, -1, +1)); ;
                _joystickSuffixShortcuts
                    .Add(switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Surface, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk4_rotation_reset" }, null, null));

                // The Dsk crop rows pair left and right on joystick x with 6, -6, and up and down
                // on joystick y with -6, +6. The rocker row drives a single all_delta template
                // with -6, +6.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk1_left_delta_value", "{0}_dsk1_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk1_up_delta_value", "{0}_dsk1_down_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk1_all_delta_value" }, -6, +6)); ;
                // Each Dsk crop reset names one crop_reset template with null numbers.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk1, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk1_crop_reset" }, null, null)); ;
                // Dsk2 repeats the Dsk1 crop rows with "dsk2" in the templates.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk2_left_delta_value", "{0}_dsk2_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk2_up_delta_value", "{0}_dsk2_down_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk2_all_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk2, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk2_crop_reset" }, null, null)); ;
                // Dsk3 follows the same crop pattern.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk3_left_delta_value", "{0}_dsk3_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk3_up_delta_value", "{0}_dsk3_down_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk3_all_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk3, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk3_crop_reset" }, null, null)); ;
                // Dsk4 supplies the last crop rows.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Crop, XYZRetAxis.joystick_position_x, new("Surface", new() { "{0}_dsk4_left_delta_value", "{0}_dsk4_right_delta_value" }, 6, -6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Crop, XYZRetAxis.joystick_position_y, new("Surface", new() { "{0}_dsk4_up_delta_value", "{0}_dsk4_down_delta_value" }, -6, +6)); ;
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Crop, XYZRetAxis.rocker_position_z, new("Surface", new() { "{0}_dsk4_all_delta_value" }, -6, +6)); ;
                // After this row the table holds, for this column Id, 3 Ptz rows plus 4 axes × 3
                // modes for each of the 8 lettered and Dsk targets: 3 + 96 = 99 rows.
                _joystickSuffixShortcuts
                    .Add (switModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, JoystickRockerDelegates.Dsk4, Mode.Crop, XYZRetAxis.reset, new("Surface", new() { "{0}_dsk4_crop_reset" }, null, null)); ;
                #endregion new _joystickSuffixShortcuts2

            }

            // This subscription sits outside the column check, so the handler is attached even
            // when no table entries were added.
            switModel.SwitcherPaneConfigurationModeChanged += SwitModel_SwitcherPaneModeChanged;
            // First() takes the first item of LiveSet and throws InvalidOperationException if the
            // set is empty, so setup needs at least one item there. Only that first item is
            // watched. The lambda captures switModel and reads its mode at the time of each
            // change, not at setup.
            switModel.TheSwitcherPaneData.LiveSet.First().Changed += (s, e) => { 
                // A change to the first live item re-runs the mode-change handler only while the
                // pane is in InternalDskFill mode; in any other mode this lambda does nothing. It
                // passes switModel as the sender rather than the changed item s, and forwards the
                // Changed event's e unchanged.
                if(switModel.SwitcherPaneMode == Components.UI.Switcher.Interfaces.Constants.SwitcherConfigurationMode.InternalDskFill)
                    SwitModel_SwitcherPaneModeChanged(switModel, e); 
            };
        }

    }
}
