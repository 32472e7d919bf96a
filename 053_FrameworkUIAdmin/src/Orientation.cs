namespace Framework.UI.Admin
{
    /// <summary>
    /// No member is given a value, so Landscape is the default.
    /// </summary>
    public enum Orientation
    {
        Landscape,
        Portrait,
        Square
    }
}
