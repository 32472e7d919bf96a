namespace Components.UI.Shortcuts
{
    /// <summary>
    /// What a shortcut definition declares: its value and state types, where it runs, and whether
    /// it is published to the web page, toggles, and may be logged and recorded.
    /// </summary>
    public class ShortcutProperties
    {
        public ShortcutProcessing DefaultProcessing { get; set; }
        public ShortcutType ShortcutType { get; set; }
        public ShortcutType StateType { get; set; }
        public bool HasWebAccess { get; set; }
        public bool IsToggle { get; set; }
        public bool SupportsLogging { get; set; }
    }
}
