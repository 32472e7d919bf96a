namespace Components.UI.VideoControls
{
    /// <summary>
    /// The picture aspect ratios of a video format ("16:9", "4:3", "8:9", "32:9" in its XML).
    /// </summary>
    public enum AspectRatioType
    {
        SixteenByNine,
        FourByThree,
        EightByNine,
        ThirtyTwoByNine
    }
}
