namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// One window-title pattern of an app: the text to find (Part) and where it must stand. With
    /// StartAst alone the title ends with Part, with EndAst alone it starts with it, with both it
    /// contains it (an empty Part with both: the title is empty), with neither it equals it.
    /// </summary>
    public class WinTitle
    {
        public WinTitle(string part, bool startAst, bool endAst)
        {
            Part = part;
            StartAst = startAst;
            EndAst = endAst;
        }

        public string Part { get; set; }

        public bool StartAst { get; }

        public bool EndAst { get; }
    }
}
