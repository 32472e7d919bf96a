namespace XD300_Launcher
{
    /// <summary>
    /// Holder for the controls of one video format choice on the new-session menu, as
    /// MatroxIOGroup is for a channel layout; the window keeps a list of them that nothing fills yet.
    /// </summary>
    public class FormatUIGroup
    {
    }
}
