namespace Framework.UI.Admin
{
    /// <summary>
    /// No member is given a value, so Landscape is the default.
    /// </summary>
    public enum Orientation
    {
        Landscape,
        Portrait,
        Square,
        // The names of 052's video formats: turned orientations, and square under another name.
        PortraitFliped,
        LandscapeFliped,
        Squared = Square
    }
}
