namespace Framework.UI.Admin
{
    /// <summary>
    /// The admin screens' switcher. 024's settings windows name it (an alias) but call none of its
    /// members, so it holds none.
    /// </summary>
    public static class ScreenSwitcher
    {
    }
}
