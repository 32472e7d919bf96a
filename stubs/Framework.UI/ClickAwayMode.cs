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
        Default = Normal,
        // The replay product's (025): a click outside closes the dialog; a click outside is not
        // noticed.
        Close = Left,
        Oblivious = Ignore,
        // 022's names: no click-away (Off, NoClickaway), and clicks and touches outside pass
        // through to what is under them.
        Off = NoEffect,
        NoClickaway = NoEffect,
        TransparentTouchAndClick
    }
}
