// Replacement for Framework.UI's ClickAwayMode, written from its callers.
namespace Framework.UI
{
    /// <summary>
    /// What a click outside an open dialog does.
    /// </summary>
    public enum ClickAwayMode
    {
        Ignore,
        NoEffect,
        Normal,
        MouseClick,
        // A left click outside closes the dialog (061's recorder options).
        Left,
        // The framework's usual behaviour.
        Default = Normal
    }
}
