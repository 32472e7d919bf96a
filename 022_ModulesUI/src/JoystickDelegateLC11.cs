/*
 * Maps the two joysticks' axis indices to shortcut names and handles the extra virtual-zoom, pan
 * and vector-reset shortcuts that sit after the per-joystick blocks. GetShortCutName turns a
 * joystick index and an axis index into a name. While virtual zoom is active it swaps three of
 * those axes for zoom and pan names. Get_Shuttle_VirtualZoom_state detects that mode from the
 * incoming shortcut name. Process_Shuttle_VirtualZoom_Shortcut then reads the current axis value
 * from joystickPosition, sends a zoom or pan speed and clears axis values. joystickPosition is
 * shared state indexed first by joystick and then by axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Shortcuts;
using System.Collections;

namespace Modules.UI
{
    /// <summary>
    /// Joystick delegate for a two-joystick surface; each joystick owns a block of 14 entries in
    /// Joysticklc11_Shortcuts, followed by five extra names used by virtual zoom and vector reset.
    /// </summary>
    public class JoystickDelegateLC11 : JoystickDelegateII
    {
        /// <summary>
        /// Two joysticks, matching the two 14-entry blocks in Joysticklc11_Shortcuts and the two
        /// entries of SelectedOptionPrefix.
        /// </summary>
        protected override int GetNoJoysticks()
        {
            return 2;
        }

        /// <summary>
        /// The static name fields passed to the base constructor are set by the type's static
        /// initialization before any instance constructor runs, so they already hold their values
        /// here.
        /// </summary>
        public JoystickDelegateLC11()
            : base(PrefixLC11, JoystickLC11ShortcutSelect)
        {
            
            Init();
                
        }
        
        public override string[] ClientShortcuts
        {
            get { return Joysticklc11_Shortcuts; }
        }
        protected override string GetShortCutName(int index, int JoystickIndex, bool shuttleSelected, bool virtualZoomSelected)
        {
            // Joystick 1's names start 14 entries in. Joystick 1, axis 3 reads entry 17,
            // "joysticklc11_rotation_1_x", while joystick 0, axis 3 reads entry 3,
            // "joysticklc11_rotation_0_x".
            int index_add = JoystickIndex == 0 ? 0 : 14;
            string ctrl_shortcut_name = Joysticklc11_Shortcuts[index + index_add];
            // In virtual-zoom mode joystick 0's second axis becomes zoom and joystick 1's first
            // two axes become pan x and pan y. Every other axis keeps its block name.
            if (virtualZoomSelected)
            {
                if (JoystickIndex == 0 && index == 1)
                {
                    ctrl_shortcut_name = "joysticklc11_0_virtual_zoom";
                }
                else if (JoystickIndex == 1 && index == 0)
                {
                    ctrl_shortcut_name = "joysticklc11_1_panx";
                }
                else if (JoystickIndex == 1 && index == 1)
                {
                    ctrl_shortcut_name = "joysticklc11_1_pany";
                }
            }

            return ctrl_shortcut_name;
        }
        protected override void ResetVectors(string ShortcutName)
        {
            // Only the two exact reset names act, and each zeroes every axis of its own joystick.
            // Any other name leaves the positions untouched.
            if (ShortcutName == "joysticklc11_0_reset_vectors")
            {
                for (int i = 0; i < joystickPosition[0].Count(); ++i)
                {
                    joystickPosition[0][i] = 0;
                }
            }
            else if (ShortcutName == "joysticklc11_1_reset_vectors")
            {
                for (int i = 0; i < joystickPosition[1].Count(); ++i)
                {
                    joystickPosition[1][i] = 0;
                }
            }
        }
        protected override void Get_Shuttle_VirtualZoom_state(ref bool shuttleSelected, ref bool virtualZoomSelected, ShortcutEventArgs e)
        {
            // This only ever sets virtualZoomSelected to true, when the name ends with the zoom
            // suffix, panx or pany. A value already true stays true, and shuttleSelected is left
            // as passed.
            if (e.ShortcutName.EndsWith(VIRTUAL_ZOOM_PREFIX)
                || e.ShortcutName.EndsWith("panx")
                || e.ShortcutName.EndsWith("pany"))
            {
                virtualZoomSelected = true;
            }
        }
        protected override void Process_Shuttle_VirtualZoom_Shortcut(int found_mode, int ji, ShortcutEventArgs e, bool shuttleSelected, bool virtualZoomSelected)
        {
            // A negative found_mode means no axis matched, and then nothing is read or cleared.
            if (found_mode > -1)
            {
                if (e.ShortcutName.EndsWith(VIRTUAL_ZOOM_PREFIX)
                    || e.ShortcutName.EndsWith("panx")
                    || e.ShortcutName.EndsWith("pany"))
                {
                    if (virtualZoomSelected)
                    {
                        // The axis value is captured here, before any of the clearing loops below
                        // run.
                        double val = joystickPosition[ji][found_mode];
                        for (int i = 0; i < Axis.Count(); ++i)
                        {
                            // Axes form groups of three by i / 3. With found_mode 4 (group 1),
                            // axes 3 to 5 keep their values and all other axes are zeroed.
                            if (i / 3 != found_mode / 3)
                            {
                                joystickPosition[ji][i] = 0;
                            }
                        }

                        // Joystick 0 only drives zoom. Joystick 1 picks pan x or pan y by the
                        // name's suffix, and each speed keeps its own last-sent field so the three
                        // are tracked separately.
                        if (ji == 0)
                        {
                            ProcessVirtualZoom(VIRTUAL_ZOOM_SHORTCUT, val, ref m_LastVirtualSpeedSentZ);
                        }
                        else if (e.ShortcutName.EndsWith("_panx"))
                        {
                            ProcessVirtualZoom(PANX_SHORTCUT, val, ref m_LastVirtualSpeedSentX);
                        }
                        else if (e.ShortcutName.EndsWith("_pany"))
                        {
                            ProcessVirtualZoom(PANY_SHORTCUT, val, ref m_LastVirtualSpeedSentY);
                        }
                    }
                }
                // Outside virtual-zoom mode only the other groups are cleared. In virtual-zoom
                // mode every axis of this joystick is zeroed after the speed has been sent.
                if (!virtualZoomSelected)
                {
                    for (int i = 0; i < Axis.Count(); ++i)
                    {
                        if (i / 3 != found_mode / 3)
                        {
                            joystickPosition[ji][i] = 0;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < Axis.Count(); ++i)
                    {
                        joystickPosition[ji][i] = 0;
                    }
                }
            }
        }
        protected override IEnumerable<string> GetPrefixList(int JoystickIndex)
        {
            // One prefix per joystick: joystick 0 yields "main_dsk1" and joystick 1 yields
            // "main_dsk2". An index past 1 throws IndexOutOfRangeException.
            yield return SelectedOptionPrefix[JoystickIndex];
        }
        
        /// <summary>
        /// Indices 0 to 13 belong to joystick 0 and 14 to 27 to joystick 1. Each block runs
        /// position, rotation, crop and crop alt in x, y, z order, then scale x and y. The same
        /// array is returned as ClientShortcuts.
        /// </summary>
        static readonly string[] Joysticklc11_Shortcuts = { "joysticklc11_position_0_x",
                                           "joysticklc11_position_0_y",
                                           "joysticklc11_position_0_z",

                                           "joysticklc11_rotation_0_x",
                                           "joysticklc11_rotation_0_y",
                                           "joysticklc11_rotation_0_z",

                                           "joysticklc11_crop_0_x",
                                           "joysticklc11_crop_0_y",
                                           "joysticklc11_crop_0_z",

                                           "joysticklc11_crop_0_x_alt",
                                           "joysticklc11_crop_0_y_alt",
                                           "joysticklc11_crop_0_z_alt",

                                           "joysticklc11_scale_0_x",
                                           "joysticklc11_scale_0_y",

                                           "joysticklc11_position_1_x",
                                           "joysticklc11_position_1_y",
                                           "joysticklc11_position_1_z",

                                           "joysticklc11_rotation_1_x",
                                           "joysticklc11_rotation_1_y",
                                           "joysticklc11_rotation_1_z",

                                           "joysticklc11_crop_1_x",
                                           "joysticklc11_crop_1_y",
                                           "joysticklc11_crop_1_z",

                                           "joysticklc11_crop_1_x_alt",
                                           "joysticklc11_crop_1_y_alt",
                                           "joysticklc11_crop_1_z_alt",

                                           "joysticklc11_scale_1_x",
                                           "joysticklc11_scale_1_y",

                                           "joysticklc11_0_virtual_zoom",
                                           "joysticklc11_1_panx",
                                           "joysticklc11_0_reset_vectors",
                                           "joysticklc11_1_pany",
                                           "joysticklc11_1_reset_vectors"
                                         };
        static readonly string[] SelectedOptionPrefix = { "main_dsk1", "main_dsk2" };
        static readonly string JoystickLC11ShortcutSelect = "joysticklc11_delegate";
        static readonly string PrefixLC11 = "joysticklc11";
    }
}
