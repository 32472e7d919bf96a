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
        Clean
    }
}
