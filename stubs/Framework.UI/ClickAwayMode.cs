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
        // The framework's usual behaviour.
        Default = Normal
    }
}
