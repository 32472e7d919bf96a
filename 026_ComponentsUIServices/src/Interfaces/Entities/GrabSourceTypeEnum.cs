namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Kinds of source an image can be grabbed from.
    /// </summary>
    public enum GrabSourceTypeEnum
    {
        Output,
        Column,
        Program,
        Preview,
        Clean,
        // No source found (022's output grab starts so), and 022's name of the clean feed.
        Unknown,
        ProgramClean = Clean,
        // The names 061's grab set-up uses.
        OutputSource = Output,
        InputSource = Column,
        ProgramSource = Program,
        PreviewSource = Preview,
        CleanSource = Clean
    }
}
