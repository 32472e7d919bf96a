namespace XD300_Launcher
{
    /// <summary>
    /// Which of the launcher's screens has the keyboard: the start ring, the applications ring of an
    /// open session, or the state in which drives may be ejected.
    /// </summary>
    public enum AdminStateType
    {
        StartMenu,
        ApplicationsMenu,
        CanUnlock,
    }
}
