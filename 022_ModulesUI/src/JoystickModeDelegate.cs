/*
 * Chooses whether joystick moves drive position, rotation or crop, one option at a time, and
 * re-routes the joystickmode_ shortcuts to the chosen option. Fine variants are turned into coarse
 * values pulled toward 128 before routing, with a smaller divisor when the linked joystick
 * delegate has PTZ delegated. A position reset also sends a scale reset. The delegate is
 * re-enabled when the joystick delegate state changes to anything other than a shuttle or virtual
 * zoom selection.
 */
using Components.UI.Shortcuts;

namespace Modules.UI
{
    public class JoystickModeDelegate : Delegate
    {
        private static readonly string Prefix = "joystickmode";
        private static readonly string JoystickModeShortcutSelect = Prefix + "_delegate";

        private static readonly string[] JoystickModeOptions = new string[]
        {
           "joystick_position",
           "joystick_rotation",
           "joystick_crop"
        };

        private static readonly string[] JoystickModeShortcuts = new string[]
        {
          "joystickmode_x",
          "joystickmode_x_fine",
          "joystickmode_y",
          "joystickmode_y_fine",
          "joystickmode_z",
          "joystickmode_z_fine",

          "joystickmode_x_alt",
          "joystickmode_x_alt_fine",
          "joystickmode_y_alt",
          "joystickmode_y_alt_fine",
          "joystickmode_z_alt",
          "joystickmode_z_alt_fine",

          "joystickmode_reset"
        };

        private JoystickDelegate _joystickDelegate;

        public JoystickModeDelegate(JoystickDelegate joystickDelegate)
            : base(Prefix,JoystickModeShortcutSelect)
        {
            Init();
            _joystickDelegate = joystickDelegate;
            // Every option in the base option list is marked single-select after Init.
            foreach (var option in m_optionList)
            {
                option.CanBeMultiSelected = false;
            }

            Shortcuts.GetShortcuts().AttachToStateChange("joystick_delegate", OnJoystickDelegateChanged);
        }

        #region implemented abstract members of Delegator

        public override string[] Options
        {
            get { return JoystickModeOptions; }
        }
        public override string[] ClientShortcuts
        {
            get { return JoystickModeShortcuts; }
        }
        #endregion

        /// <summary>
        /// Event handler for when joystick delegate changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnJoystickDelegateChanged(object sender, FeedbackEventArgs e)
        {
            // The previous Disabled value is kept so that states are resent only when this handler
            // changes it.
            bool disabled = Disabled;
            string joystickDelegate = "";
            if (e.Value is string)
            {
                joystickDelegate = (string)e.Value;
            }
            // A non-string value counts as empty and re-enables the delegate; a value containing
            // the shuttle or virtual zoom prefix leaves Disabled as it was, since nothing here
            // sets it to true.
            if (!joystickDelegate.Contains(JoystickDelegate.SHUTTLE_PREFIX) && !joystickDelegate.Contains(JoystickDelegate.VIRTUAL_ZOOM_PREFIX))
            {
                Disabled = false;
            }
            if (Disabled != disabled)
            {
                SendStates();
            }
        }

        #region implemented abstract members of Delegate

        /// <summary>
        /// Applies a delegate shortcut.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // translate fine modifications into course
            if (e.ShortcutName.EndsWith("_fine"))
            {
                e.ShortcutName = e.ShortcutName.Replace("_fine", "");
                try
                {
                    // If Convert cannot turn the value into a double, e.Value stays as it was, but
                    // the name has already been made coarse.
                    double value = System.Convert.ToDouble(e.Value);
                    // The fine value is pulled toward 128 by this divisor: 2 when PTZ is
                    // delegated, 10 otherwise.
                    double coarseness = (_joystickDelegate.PTZDelegated ? 2.0 : 10.0);
                    if (value < 128)
                    {
                        // E.g. 28 with divisor 10 gives 128 - 10 = 118, and 228 gives 138; the
                        // offset from 128 is truncated toward zero.
                        e.Value = 128 - (int)((128.0 - value) / coarseness);
                    }
                    else
                    {
                        e.Value = 128 + (int)((value - 128.0) / coarseness);
                    }
                }
                catch { }
            }

            // Only shortcuts under this delegate's prefix are re-routed, renamed by swapping that
            // prefix for each selected option's, e.g. joystickmode_x becomes joystick_position_x.
            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                foreach (DelegateOption delegateOption in SelectedOptions)
                {
                    string newShortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
                    // A renamed shortcut with no registered handler is skipped.
                    if (ms_shortcuts.FindShortcutHandlerPair(newShortcutName,true) != null)
                    {
                        ShortcutEventArgs newArgs = e.Clone();
                        newArgs.ShortcutName = newShortcutName;
                        newArgs.CreatedByDelegate = true;
                        // The original event is marked as delegated once any option has a handler
                        // for it.
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(newShortcutName, newArgs, ShortcutProcessing.Request,true);

                        //Send reset scale message as well
                        if (newShortcutName.Equals("joystick_position_reset"))
                        {
                            // A position reset is followed by joystick_scale_reset, sent with a
                            // copy of the same arguments.
                            string newShortcutName2 = "joystick_scale_reset";
                            ShortcutEventArgs newArgs2 = e.Clone();
                            newArgs2.ShortcutName = newShortcutName2;
                            newArgs2.CreatedByDelegate = true;
                            e.Delegated = true;
                            ms_shortcuts.TriggerShortcut(newShortcutName2, newArgs2, ShortcutProcessing.Request, true);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
