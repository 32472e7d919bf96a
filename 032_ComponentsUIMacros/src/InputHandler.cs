/*
 * Turns key presses and surface gestures into gesture strings and either fires the macros bound to
 * them or, while the transport controller is recording a gesture slot, binds the input to the
 * selected macros. Every key path builds a text value such as "Control + Shift + A" and ends in
 * TryTriggerGestures. That method binary-searches ConfigurationManager.Gestures by Value, so the
 * list must stay sorted, and the save path re-sorts it after binding. The query helpers read the
 * same static gesture list to map surface button names to macro names and aliases. Both static
 * events are raised at the end of TryTriggerGestures unless it returned early on an empty value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Framework.UI;

namespace Components.UI.Macros
{
    public static class Macros
    {
        public static class InputHandler
        {
            /// <summary>
            /// Raised with a null sender at the end of TryTriggerGestures, whether the input
            /// triggered macros, was saved as a binding, or matched nothing.
            /// </summary>
            public static event EventHandler TriggerGestureFired;
            public static event EventHandler<EventArgs<string, GestureStatus>> TriggerGestureFiredIII;

            /// <summary>
            /// Keys that never form a gesture on their own; pressing one of them returns 0 without
            /// searching or raising events.
            /// </summary>
            public static Key[] SystemModifierKeys = new Key[]
            {
                Key.LeftShift, Key.LeftCtrl, Key.LeftAlt, Key.LWin,
                Key.RightShift, Key.RightCtrl, Key.RightAlt, Key.RWin,
                Key.System
            };

            /// <summary>
            /// Builds KeyEventArgs for the primary keyboard with no source and timestamp 0;
            /// modifiers still come from the live keyboard state, not from this call.
            /// </summary>
            public static int ProcessKey(Key key)
            {
                return ProcessKeyCombo(new KeyEventArgs(Keyboard.PrimaryDevice, null, 0, key));
            }
            public static int ProcessKeyCombo(KeyEventArgs args)
            {
                return ProcessKeyCombo(args, string.Empty);
            }
            public static int ProcessKeyCombo(KeyEventArgs args, string sender)
            {
                Key key = args.Key;
                bool isRepeat = args.IsRepeat;
                // Modifiers are read from the keyboard state at the moment this runs, not from
                // args, so a replayed event picks up whatever is held now.
                ModifierKeys modifKeys = Keyboard.Modifiers;

                // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
                if (key == Key.System)
                {
                    key = args.SystemKey;
                }
                // Bare modifiers and None stop here with 0: nothing is triggered and neither event
                // is raised.
                if ((key == Key.None) || (SystemModifierKeys.Contains(key)))
                {
                    return 0;
                }
                else
                {
                    if (modifKeys != ModifierKeys.None)
                    {
                        // ModifierKeys is a flags enum, so Control|Shift prints as "Control,
                        // Shift". Replacing the comma gives "Control + Shift", and appending the
                        // key name makes "Control + Shift + A".
                        string gesture = modifKeys.ToString().Replace(",", " +");
                        gesture += (" + " + Enum.GetName(typeof(Key), key == Key.System ? args.SystemKey : key));
                        return TryTriggerGestures(new Gesture(GestureType.Keyboard, gesture) { IsRepeat = args.IsRepeat });
                    }
                    else
                    {
                        // With no modifiers the value is just the key name, e.g. "F5". The return
                        // is the number of gestures fired, or 1 for a saved or cancelled binding.
                        return TryTriggerGestures(new Gesture(GestureType.Keyboard, Enum.GetName(typeof(Key), key)) { IsRepeat = isRepeat });
                    }
                }
            }
            public static int ProcessKeyCombo(KeyboardHookEventArgs args)
            {
                return ProcessKeyCombo(args, string.Empty);
            }
            /// <summary>
            /// Same mapping as the KeyEventArgs overload, applied to keyboard hook events, so both
            /// sources produce identical gesture values.
            /// </summary>
            public static int ProcessKeyCombo(KeyboardHookEventArgs args, string sender)
            {
                Key key = args.Key;
                bool isRepeat = args.IsRepeat;
                ModifierKeys modifKeys = Keyboard.Modifiers;

                if (key == Key.System)
                {
                    key = args.SystemKey;
                }
                if ((key == Key.None) || (SystemModifierKeys.Contains(key)))
                {
                    return 0;
                }
                else
                {
                    if (modifKeys != ModifierKeys.None)
                    {
                        string gesture = modifKeys.ToString().Replace(",", " +");
                        gesture += (" + " + Enum.GetName(typeof(Key), key == Key.System ? args.SystemKey : key));
                        return TryTriggerGestures(new Gesture(GestureType.Keyboard, gesture) { IsRepeat = args.IsRepeat });
                    }
                    else
                    {
                        return TryTriggerGestures(new Gesture(GestureType.Keyboard, Enum.GetName(typeof(Key), key)) { IsRepeat = isRepeat });
                    }
                }
            }

            /// <summary>
            /// Surface gestures arrive already built, and the count returned by TryTriggerGestures
            /// is dropped.
            /// </summary>
            public static void ProcessSurfaceKey(Gesture gesture)
            {

                TryTriggerGestures(gesture);

            }

            /// <summary>
            /// Finds the first surface gesture whose owner name matches macroName ignoring case and
            /// whose UserFriendlyValue matches the button name with case. A primary gesture is set
            /// back to its controller's default type and value rather than reset; any other slot is
            /// reset. Returns true only when such a gesture was found.
            /// </summary>
            public static bool TryClearGestureAssignment(string macroName, string surfaceButtonName)
            {
                bool result = false;
                // Either name being empty or null gives false without searching.
                if (string.IsNullOrEmpty(surfaceButtonName) || string.IsNullOrEmpty(macroName))
                {
                    return result;
                }
                IEnumerable<Gesture> gestures = from gesture in ConfigurationManager.Gestures
                                                where (gesture.Type == GestureType.Surface) &&
                                                string.Compare(gesture.Owner.Name, macroName, true) == 0 &&
                                                string.Compare(surfaceButtonName, gesture.UserFriendlyValue) == 0
                                                select gesture;
                if (gestures != null)
                {
                    Gesture gesture = gestures.FirstOrDefault();
                    if (gesture != null)
                    {
                        MacroController controller = gesture.Owner;
                        Gesture defaultGesture = controller.DefaultGesture;
                        // Reference comparison: only the exact object held as the primary slot
                        // takes the default.
                        if (gesture == controller.PrimaryGesture)
                        {
                            gesture.SetGesture(defaultGesture.Type, defaultGesture.Value);
                        }
                        else
                        {
                            gesture.Reset();
                        }
                        result = true;
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns the owner name of the first surface gesture, in list order, whose
            /// UserFriendlyValue matches the button name case-sensitively, or an empty string if
            /// none does. With includeDisabled false, gestures whose IsEnabled is false are
            /// skipped.
            /// </summary>
            public static string GetMacroNameForSurfaceButton(string surfaceButtonName, 
                                                              bool includeDisabled = true )
            {
                if (string.IsNullOrEmpty(surfaceButtonName))
                {
                    return string.Empty;
                }
                string result = string.Empty;
                var results = from gesture in ConfigurationManager.Gestures
                              where ( (includeDisabled || gesture.IsEnabled) && gesture.Type == GestureType.Surface )
                                    &&  string.Compare(surfaceButtonName, gesture.UserFriendlyValue) == 0
                              select gesture;
                Gesture firstGesture = results.FirstOrDefault();
                if (firstGesture != null)
                {
                    result = firstGesture.Owner.Name;
                }
                return result;
            }
            /// <summary>
            /// Like GetMacroNameForSurfaceButton, but collects every match, one entry per matching
            /// gesture, so a macro bound to the button through two slots appears twice. Empty input
            /// gives an empty list, not null.
            /// </summary>
            public static IEnumerable<string> GetMacroNameCollectionForSurfaceButton(string surfaceButtonName,
                                                                                     bool includeDisabled = true)
            {
                var result = new List<string>();

                if (string.IsNullOrEmpty(surfaceButtonName))
                {
                    return result;
                }

                var results = from gesture in ConfigurationManager.Gestures
                              where ((includeDisabled || gesture.IsEnabled) && gesture.Type == GestureType.Surface)
                                    && string.Compare(surfaceButtonName, gesture.UserFriendlyValue) == 0
                              select gesture;
                if (results != null)
                {
                    foreach(var gesture in results)
                    {
                        result.Add(gesture.Owner.Name);
                    }
                }
                return result;
            }

            /// <summary>
            /// Lists the UserFriendlyValue of each surface gesture that has a non-empty value, in
            /// gesture list order; there is one entry per gesture, so repeated names are kept.
            /// </summary>
            public static List<string> GetSurfaceButtonNamesCollectionForSurfaceButton(bool includeDisabled = true)
            {
                var result = new List<string>();

                var results = from gesture in ConfigurationManager.Gestures
                              where ( (includeDisabled || gesture.IsEnabled) && gesture.Type == GestureType.Surface )
                                  && ( !string.IsNullOrEmpty(gesture.UserFriendlyValue) )
                              select gesture;
                if (results != null)
                {
                    foreach (var gesture in results)
                    {
                        result.Add(gesture.UserFriendlyValue);
                    }
                }
                return result;
            }
            /// <summary>
            /// Uses the same filter and order as GetSurfaceButtonNamesCollectionForSurfaceButton,
            /// so over an unchanged gesture list, entry i here is the alias of the owner of entry i
            /// there. A null alias becomes an empty string.
            /// </summary>
            public static List<string> GetSurfaceButtonAliasesCollectionForSurfaceButton(bool includeDisabled = true)
            {
                var result = new List<string>();

                var results = from gesture in ConfigurationManager.Gestures
                              where ( (includeDisabled || gesture.IsEnabled) && gesture.Type == GestureType.Surface)
                                  && (!string.IsNullOrEmpty(gesture.UserFriendlyValue))
                              select gesture;
                if (results != null)
                {
                    foreach (var gesture in results)
                    {
                        result.Add(gesture.Owner.Alias ?? string.Empty);
                    }
                }
                return result;
            }

            /// <summary>
            /// Fires or learns a gesture. Returns the number of gestures fired, 1 when a learned
            /// gesture was saved or learning was cancelled, and 0 otherwise.
            /// </summary>
            private static int TryTriggerGestures(Gesture gesture)
            {
                int count = 0;

                GestureStatus status = GestureStatus.Nada;

                // Normal triggering happens only when none of the four gesture slots is being
                // recorded; otherwise the input is treated as a binding to learn.
                if (ConfigurationManager.TransportController.IsRecordingPrimaryGesture == false &&
                    ConfigurationManager.TransportController.IsRecordingSecondaryGesture == false &&
                    ConfigurationManager.TransportController.IsRecordingAlternateGesture == false &&
                    ConfigurationManager.TransportController.IsRecordingSecondAlternateGesture == false)
                {
                    // I'm not learning, so try trigger actions.
                    if (string.IsNullOrEmpty(gesture.Value))
                    {
                        // Returns before the events are raised, so listeners hear nothing for an
                        // empty value.
                        return 0;
                    }

                    int iFirst = 0;
                    // Binary search over the whole list; it finds matches only while Gestures is
                    // sorted in the order string.CompareTo gives for Value.
                    int iLast = ConfigurationManager.Gestures.Count - 1;

                    // 'gestures' can have multiple macros linked to this gesture.
                    List<Gesture> gestures = new List<Gesture>();

                    while (iFirst <= iLast)
                    {
                        // The midpoint rounds half away from zero: for iFirst 0 and iLast 3, 1.5
                        // becomes 2.
                        int iMid = (int)Math.Round((iFirst + iLast) / 2.0, MidpointRounding.AwayFromZero);
                        Gesture midGesture = ConfigurationManager.Gestures[iMid];
                        int comparedResult = gesture.Value.CompareTo(midGesture.Value);
                        if (comparedResult < 0)
                        {
                            iLast = iMid - 1;
                        }
                        else if (comparedResult > 0)
                        {
                            iFirst = iMid + 1;
                        }
                        else if (comparedResult == 0)
                        {
                            // Found match!
                            midGesture.IsRepeat = gesture.IsRepeat;
                            gestures.Add(midGesture);
                            // However, you need to look above and below this match since all gestures with the same value will be ordered together.
                            for (int below = iMid - 1; below >= iFirst; below--)
                            {
                                // Read below this mid point.
                                midGesture = ConfigurationManager.Gestures[below];
                                // Neighbours below the match are collected while their
                                // UserFriendlyValue equals the input's. The first difference ends
                                // the scan, which never leaves the current iFirst..iLast window.
                                comparedResult = gesture.UserFriendlyValue.CompareTo(midGesture.UserFriendlyValue);
                                if (comparedResult != 0)
                                {
                                    // No other matching gestures.
                                    break;
                                }
                                midGesture.IsRepeat = gesture.IsRepeat;
                                gestures.Add(midGesture);
                            }
                            // The same scan runs upward from the match, bounded by iLast.
                            for (int above = iMid + 1; above <= iLast; above++)
                            {
                                // Read above this mid point;
                                midGesture = ConfigurationManager.Gestures[above];
                                comparedResult = gesture.UserFriendlyValue.CompareTo(midGesture.UserFriendlyValue);
                                if (comparedResult != 0)
                                {
                                    // No other matching gestures.
                                    break;
                                }
                                midGesture.IsRepeat = gesture.IsRepeat;
                                gestures.Add(midGesture);
                            }
                            // Now start firing matching gestures.
                            break;
                        }
                    }

                    // Every collected gesture is triggered. Then, if any selected controller is
                    // playing, the transport controls are refreshed once and the loop stops.
                    if (gestures.Count > 0)
                    {
                        status = GestureStatus.Triggered;
                        foreach (Gesture gestureGot in gestures)
                        {
                            gestureGot.Trigger();
                        }
                        if (ConfigurationManager.SelectedItems.Count > 0)
                        {
                            foreach (MacroController mc in ConfigurationManager.SelectedItems)
                            {
                                if (mc.IsPlaying)
                                {
                                    ConfigurationManager.UpdateTransportControls();
                                    break;
                                }
                            }
                        }
                    }
                    // Zero when nothing matched, and the status then stays Nada.
                    count = gestures.Count;
                }
                else
                {
                    // I'm learning something!
                    ConfigurationManager.TransportController.IsHitTestVisible = true;
                    // Gestures that ConfigurationManager rejects as non-bindable are not saved;
                    // the else branch below decides between a learn error and a cancel.
                    if(!ConfigurationManager.IsNonBindableGesture(gesture))
                    {
                        status = GestureStatus.Saved;
                        // Only Macro-type selected items get the gesture. If several recording
                        // flags are set, the second alternate slot wins, then alternate, then
                        // secondary, with primary as the fallback.
                        foreach (MacroController controller in ConfigurationManager.SelectedItems)
                        {
                            if (controller.Type == ElementType.Macro)
                            {
                                if (ConfigurationManager.TransportController.IsRecordingSecondAlternateGesture == true)
                                {
                                    controller.SetSecondAlternateGesture(gesture);
                                }
                                else if (ConfigurationManager.TransportController.IsRecordingAlternateGesture == true)
                                {
                                    controller.SetAlternateGesture(gesture);
                                }
                                else if (ConfigurationManager.TransportController.IsRecordingSecondaryGesture == true)
                                {
                                    controller.SetSecondaryGesture(gesture);
                                }
                                else
                                {
                                    controller.SetPrimaryGesture(gesture);
                                }
                            }
                        }
                        // One save is good enough.
                        ConfigurationManager.TransportController.IsRecordingPrimaryGesture = false;
                        ConfigurationManager.TransportController.IsRecordingSecondaryGesture = false;
                        ConfigurationManager.TransportController.IsRecordingAlternateGesture = false;
                        ConfigurationManager.TransportController.IsRecordingSecondAlternateGesture = false;
                        // All four flags were cleared first, so the next input triggers instead of
                        // learning. The code then saves and re-sorts so the binary search above
                        // finds the new binding, and finally refreshes conflicts and transport
                        // controls.
                        ConfigurationManager.Save(false);
                        ConfigurationManager.SortGestures();
                        ConfigurationManager.UpdateConflicts();
                        ConfigurationManager.UpdateTransportControls();
                        count = 1;
                    }
                    else
                    {
                        // A non-bindable keyboard gesture other than Escape marks a learn error on
                        // the slot being recorded, checked in the order alternate, primary, second
                        // alternate, secondary, and recording stays on. Escape, or a non-bindable
                        // gesture of another type, clears every recording flag and returns 1.
                        var noopgesture = new Gesture(GestureType.Keyboard, Key.Escape.ToString());
                        if (gesture.Type == noopgesture.Type && string.Compare(gesture.Value, noopgesture.Value) != 0)
                        {
                            if (ConfigurationManager.TransportController.IsRecordingAlternateGesture)
                            {
                                ConfigurationManager.TransportController.HasAlternateLearnError = true;
                            }
                            else if (ConfigurationManager.TransportController.IsRecordingPrimaryGesture)
                            {
                                ConfigurationManager.TransportController.HasPrimaryLearnError = true;
                            }
                            else if (ConfigurationManager.TransportController.IsRecordingSecondAlternateGesture)
                            {
                                ConfigurationManager.TransportController.HasSecondAlternateLearnError = true;
                            }
                            else if (ConfigurationManager.TransportController.IsRecordingSecondaryGesture)
                            {
                                ConfigurationManager.TransportController.HasSecondaryLearnError = true;
                            }
                        }
                        else
                        {
                            ConfigurationManager.TransportController.IsRecordingPrimaryGesture = false;
                            ConfigurationManager.TransportController.IsRecordingSecondaryGesture = false;
                            ConfigurationManager.TransportController.IsRecordingAlternateGesture = false;
                            ConfigurationManager.TransportController.IsRecordingSecondAlternateGesture = false;
                            ConfigurationManager.UpdateTransportControls();
                            count = 1;
                        }
                    }
                }

                // Both events get a null sender. The second also carries the gesture value and
                // Triggered, Saved or Nada, where Nada covers no match, a learn error and a
                // cancel.
                if (TriggerGestureFired != null)
                {
                    TriggerGestureFired(null, EventArgs.Empty);
                }

                if (TriggerGestureFiredIII != null)
                {
                    TriggerGestureFiredIII(null, new EventArgs<string, GestureStatus>(gesture.Value, status) );
                }

                return count;
            }
            /// <summary>
            /// From a surface, the gesture list is re-sorted, conflicts are updated and the
            /// transport controls refreshed before a refresh is requested. Otherwise only conflicts
            /// are recomputed and the sort order is left as it was.
            /// </summary>
            public static void UpdateStates(bool comingFromSurface = false)
            {
                if (comingFromSurface)
                {
                    ConfigurationManager.SortGestures();
                    ConfigurationManager.UpdateConflicts();
                    ConfigurationManager.UpdateTransportControls();
                    ConfigurationManager.TransportController.RequestRefresh();
                }
                else
                {
                    ConfigurationManager.UpdateConflicts();
                }
            }
            /// <summary>
            /// Sent with TriggerGestureFiredIII; TryTriggerGestures itself reports only Triggered,
            /// Saved and Nada.
            /// </summary>
            public enum GestureStatus
            {
                Triggered,
                Saved,
                Nada,
                // A gesture that was deleted (022's surfaces rebuild their macro rows on it).
                GestureDeleted
            }
        }
    }
}
