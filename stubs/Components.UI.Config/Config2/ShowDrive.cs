// Replacement for Components.UI.Config's session drive entry (Config2.ShowDrive), written from its callers.
namespace Components.UI.Config.Config2
{
    /// <summary>
    /// One drive of a session and the two cameras (inputs, from 1; 0 for none) that it records.
    /// </summary>
    public class ShowDrive
    {
        public string m_drive_name;
        public int m_camA;
        public int m_camB;
    }
}
