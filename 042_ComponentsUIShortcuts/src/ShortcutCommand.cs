namespace Components.UI.Shortcuts
{
    /// <summary>
    /// One triggered shortcut as it waits in the command queue.
    /// </summary>
    public struct ShortcutCommand
    {
        public ShortcutEventArgs Args;
        public string Shortcut;
        public ShortcutProcessing SProcessing;
    }
}
