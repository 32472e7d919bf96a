/*
 * Base class for shortcut generators. It fires named shortcuts through a shared Shortcuts
 * instance, and it sets or toggles a camera's auto focus or auto iris. SetFocus asks
 * TheIflexCS.TheStateUIChanges for the column selected in follow-preview and resolves that
 * column's camera. SetExposureOrFocus then either triggers the camera-prefixed shortcut or flips
 * the matching "ptzs_" shortcut. TheShortcuts and _shortCuts are the same field, so it must be
 * assigned before any trigger method is called.
 */
using System;

using Framework.UI;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.PTZ.Models;

using static Modules.UI.Shortcut_Delegates.NxGenCS.ProcessOutgoingMsgs;
using static Modules.UI.Shortcut_Delegates.NxGenCS.ShortcutGenerator;
using Components.UI.Switcher.Models;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public abstract class AbstractShortcutGenerator
    {
        Shortcuts _shortCuts;

        public abstract void ProcessTransDelegates(SurfaceConfigEntry config_Entry, string shortcut);

        #region Get and Set
        public IFlexCS TheIflexCS { get; set; }

        public Shortcuts TheShortcuts
        {
            get { return _shortCuts; }
            set { _shortCuts = value; }
        }
        #endregion Get and Set

        #region utility Methods  
        public void TriggerMacroShortcut(string built_macro_name)
        {
            _shortCuts.TriggerShortcut("surface_macro", built_macro_name);
        }

        /// <summary>
        /// Null values are dropped without triggering anything. When T is a non-nullable value
        /// type, the check is always true, so the shortcut always fires.
        /// </summary>
        public void TriggerShortcut<T>(string shortcut, T value)
        {
            if (value != null)
                TheShortcuts.TriggerShortcut(shortcut, value);
        }

        public void TriggerShortcutNoValue(string shortcut_name)
        {
            _shortCuts.TriggerShortcut(shortcut_name);
        }


        /// <summary>
        /// Returns false only when a column is selected but it is not a source column; every other
        /// path delegates and returns true. With a source column and a null value, the target
        /// becomes the opposite of the camera's current AutoFocus, which makes this a toggle. With
        /// no selected column, camera stays null and ptz stays empty. SetExposureOrFocus then flips
        /// the "ptzs_" focus shortcut if value is null, and sends nothing if a value was passed.
        /// </summary>
        public bool SetFocus(bool? value = null)
        {
            Camera camera = null;
            string ptz = string.Empty;
            string col_src;
            Column colSelected;

            TheIflexCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out col_src, out colSelected);
            if (!string.IsNullOrEmpty(col_src) && colSelected != null && camera == null)
            {
                if (colSelected.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.source)
                {
                    camera = AbstractStateUIChanges.GetCameraByColumn(colSelected);
                    // The ptz string is only checked for being non-empty further on; for example,
                    // an Id of "CAM1" gives "ptz_cam1".
                    ptz = "ptz_" + colSelected.Id.ToLower();
                    if (!value.HasValue)
                        value = !camera.AutoFocus;
                }
                else
                {
                    return false;
                }
            }
            SetExposureOrFocus(SetCamera.Focus, value, camera, ptz);
            return true;
        }

        /// <summary>
        /// With an explicit value, the call triggers "&lt;camera prefix&gt;set_auto_focus" or
        /// "&lt;camera prefix&gt;set_auto_iris", but only for a known camera. With no value, it
        /// flips "ptzs_set_auto_focus" or "ptzs_set_auto_iris" when a non-empty "ptzs_delegate"
        /// state exists. SetCamera.None does nothing.
        /// </summary>
        internal void SetExposureOrFocus(SetCamera set, bool? value, Camera camera, string ptz)
        {
            if (set == SetCamera.None)
            {
                return;
            }
            var shortcut = set == SetCamera.Focus ? "set_auto_focus" : "set_auto_iris";
            if (value.HasValue)
            {
                if (camera != null && !string.IsNullOrEmpty(ptz))
                {
                    var focusShortcut = camera.ShortcutPrefix + shortcut;
                    var cur = TheShortcuts.GetState(focusShortcut);
                    // The shortcut fires only when the stored state is a bool that differs from
                    // the requested value. Repeating the same value, or having a missing or
                    // non-bool state, sends nothing.
                    if (cur is bool b && b != value)
                    {
                        TheShortcuts.TriggerShortcut(focusShortcut, value);
                    }
                }
            }
            else
            {
                var pnPtzShortcut = TheShortcuts.GetState("ptzs_delegate") as string;
                // GetState results that are not strings become null through "as", and those, along
                // with an empty delegate, skip the toggle.
                if (pnPtzShortcut != null && !string.IsNullOrEmpty(pnPtzShortcut))
                {
                    var fi = TheShortcuts.GetState($"ptzs_{shortcut}");
                    // The shortcut is toggled from its stored bool; a missing or non-bool state
                    // leaves it untouched.
                    if (fi is bool flag)
                    {
                        TheShortcuts.TriggerShortcut($"ptzs_{shortcut}", !flag);
                    }
                }
            }
        }
        #endregion
    }
}
