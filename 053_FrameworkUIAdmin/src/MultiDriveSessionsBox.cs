namespace Framework.UI.Admin
{
    /// <summary>
    /// The sessions of every drive as one list for the keyboard: the launchers' drive sessions
    /// control holds one, and the keys it gets go on to that drive's open-session box.
    /// </summary>
    public class MultiDriveSessionsBox : AdminScreenListBox
    {
    }
}
