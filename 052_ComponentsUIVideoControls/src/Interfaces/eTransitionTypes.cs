namespace Components.UI.VideoControls.Interfaces
{
    /// <summary>
    /// The kinds of transition a transition control picks effects for; each kind has its own
    /// list of effects and default folder.
    /// </summary>
    public enum eTransitionTypes
    {
        None,
        BKGD,
        DSK,
        DSK_BOTH,
        KeyAndFill,
        FadeToBlack,
        BACKGROUND,
        Background,
        BACKGROUND_AND_ANIMATION,
        Animation,
        MIX,
        CUT,
        CUTS,
        OnlyCut,
        CutWithFade,
        OnyxScratch,
        DUR,
        EFFECT,
        EFFECT1,
        VI_OVERLAY,
        PGM,
        Auto,
        Show,
        Vol
    }

    /// <summary>
    /// The direction a transition runs in.
    /// </summary>
    public enum eTransitionDirection
    {
        NORMAL,
        REVERSE
    }
}
