/*
 * Holds the shared state of the JoystickMode partial class: a current setting per string key for
 * the joystick and for the shuttle joystick, and two static four-level lookup tables. Each table
 * goes from a string key to a rocker delegate, then a mode, then an axis, and ends at a shortcut
 * prefix, a list of suffixes and optional X and Y differences. Because the tables are static,
 * every instance shares them.
 */
using Components.UI.AudioMixer;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.FileBrowsers;
using Components.UI.IsoMonitors;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.PTZ;
using Components.UI.Publishing;
using Components.UI.RemoteStreaming;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using Modules.UI.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Windows;
using System.Windows.Controls;
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public partial class JoystickMode
    {
        private IFlexCS _iflexcs;

        Components.UI.Switcher.ColumnList _columnList;
        /// <summary>
        /// Each key holds one tuple of two rocker delegates and two Mode values; a Dictionary keeps
        /// one entry per key, so Add with a repeated key throws.
        /// </summary>
        Dictionary<string, (JoystickRockerDelegates, Mode, Mode, JoystickRockerDelegates)> _currentJoystickSetting;
        /// <summary>
        /// A missing X or Y difference is stored as null, not zero.
        /// </summary>
        private static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<string, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.JoystickRockerDelegates, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.Mode, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.XYZRetAxis, (string FixedStrPrefix, List<string> VariableStrSuffix, double? XDiff, double? YDiff)>>>> _joystickSuffixShortcuts;
        public static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<string, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.JoystickRockerDelegates, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.Mode, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.XYZRetAxis, (string FixedStrPrefix, List<string> VariableStrSuffix, double? XDiff, double? YDiff)>>>> JoystickSuffixShortcuts
        {
            // Returns the shared reference rather than a copy, so a caller that edits it changes
            // the table for every instance.
            get { return _joystickSuffixShortcuts; }
        }

        /// <summary>
        /// Same shape as _currentJoystickSetting but kept apart, so shuttle settings never
        /// overwrite joystick ones.
        /// </summary>
        Dictionary<string, (JoystickRockerDelegates, Mode, Mode, JoystickRockerDelegates)> _currentShuttleJoystickSetting;
        /// <summary>
        /// Has no accessor, so only code in this class reads it.
        /// </summary>
        private static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<string, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.JoystickRockerDelegates, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.Mode, Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension.NestedDictionary<JoystickMode.XYZRetAxis, (string FixedStrPrefix, List<string> VariableStrSuffix, double? XDiff, double? YDiff)>>>> _joystickShuttleSuffixShortcuts;

        public event EventHandler JoystickDelegateOrModeChanged;
    }
}
