namespace Components.UI.Shortcuts
{
    using System;
    using System.Collections.Generic;
	using System.Xml.Linq;

    /// <summary>
    /// Contract of the shortcut registry: lookup, triggering, state and surface messaging. Shortcut
    /// names are matched case-insensitively.
    /// </summary>
    public interface IShortcuts
    {
        Dictionary<string, Type> TypeDictionary { get; }

        bool IsInitialized { get; }
        bool IsShuttingDown { get; }
        string CurrentSurfaceName { get; }
        bool IsEnabled { get; set; }

        event EventHandler FullStateChanged;
        event EventHandler SurfaceOledRequest;

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
        event EventHandler<FeedbackEventArgs> UpdateStateWebPage; // from web generated events; such as http web server
        event EventHandler<ShortcutEventArgs> RecordShortcut; 
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
        void Shutdown();
        /// <summary>
        /// Loads definitions and starts processing. Until this completes, triggers are refused,
        /// while attach and state calls are queued and replayed afterwards.
        /// </summary>
        void InitShortcuts(string input_response, string output_command, string cfg_filename_path);
        bool AddDynamicShortcut(string shortcut);
        bool AddShortcut(string shortcut, Type shortcut_type, Type state_type);
        /// <summary>
        /// Return values report whether the trigger was accepted for dispatch, not whether a
        /// handler handled it.
        /// </summary>
        bool TriggerShortcut(string shortcut); // No value
        bool TriggerShortcut(string shortcut, object value);

        bool TriggerShortcut(string shortcut, ShortcutEventArgs e);
        bool TriggerShortcut(string shortcut, ShortcutEventArgs e, ShortcutProcessing sprocessing);

        /// <summary>
        /// Triggers a shortcut but mutes logging
        /// </summary>
        /// <param name="shortcut">Name of shortcut to call</param>
        /// <returns>True: success False: failure</returns>
        bool TriggerShortcutNoLog(string shortcut); // No value

        /// <summary>
        /// Triggers a shortcut but mutes logging
        /// </summary>
        /// <param name="shortcut">Name of shortcut to call</param>
        /// <param name="value">Value to pass in shortcut args</param>
        /// <returns>True: success False: failure</returns>
        bool TriggerShortcutNoLog(string shortcut, object value);

        /// <summary>
        /// Triggers a shortcut but mutes logging
        /// </summary>
        /// <param name="shortcut">Name of shortcut to call</param>
        /// <param name="e">Shortcut Event Args</param>
        /// <returns>True: success False: failure</returns>
        bool TriggerShortcutNoLog(string shortcut, ShortcutEventArgs e);

        bool SendShortcutToMacro(string shortcut, object val);
        bool SendShortcutToMacro(string shortcut, ShortcutEventArgs e);
        /// <summary>
        /// Returns null for an empty name, an unknown name, or before initialization. logFailures
        /// only controls debug output.
        /// </summary>
        ShortcutHandlerPair FindShortcutHandlerPair(string findShortcut, bool logFailures = true);
        object GetState(string shortcut);
        IEnumerable<object> GetStates(string shortcut);
        bool SetAndSendState(string shortcut, object state_value);
        bool SetAndSendState(string shortcut, object state_value, string sender);
        bool SetState(string shortcut, object state_value);
        bool SetState(string shortcut, object state_value, string sender);
        void AttachToShortcut(string shortcut, EventHandler<ShortcutEventArgs> handler);
        void RemoveFromShortcut(string shortcut, EventHandler<ShortcutEventArgs> handler);

        /// <summary>
        /// Particular to TD_Express
        /// </summary>
        void AttachToStateChange(string shortcut, EventHandler<FeedbackEventArgs> handler);

        /// <summary>
        /// Particular to TD_Express
        /// </summary>
        void RemoveFromStateChange(string shortcut, EventHandler<FeedbackEventArgs> handler);
        void AddFilter(Filter fil);
        void RemoveFilterType(Type filterType);
        void ReferCommandToStateListeners(string command, Dictionary<string, string> attributesDictionary);
        XElement GetShortcutStatesInfo();
        /// <summary>
        /// oled_bitmap commands are paced and always return true unless ignore_oled_bitmap is set.
        /// </summary>
        bool SendSurfaceCommand(XElement command, bool ignore_oled_bitmap = false);
        void SendXmlDirectly(string msg);
        void ResetRemoteGeminiSurfaceNotification();
    }

}
