// Replacement for Components.UI.Config's switcher video properties (SwitcherProperties), written from its callers.
namespace Components.UI.Config
{
    /// <summary>
    /// The session's video format, as the host sets it once the session is known; PropertiesSet
    /// tells whether it has been. Frames per second are FramerateNumerator / FramerateDenominator
    /// (30000 / 1001 for 29.97).
    /// </summary>
    public static class SwitcherProperties
    {
        public static bool PropertiesSet { get; set; }

        /// <summary>How many hardware inputs the recorder has (022 sets it from the engine's network output configuration).</summary>
        public static int NumberOfHardwareInputs { get; set; }
        public static int XRes { get; set; }
        public static int YRes { get; set; }
        public static int AspectRatioX { get; set; }
        public static int AspectRatioY { get; set; }
        public static int FramerateNumerator { get; set; }
        public static int FramerateDenominator { get; set; }

        /// <summary>Frames per second, FramerateNumerator / FramerateDenominator; 0 while no denominator is set.</summary>
        public static double Framerate
        {
            get { return FramerateDenominator == 0 ? 0 : (double)FramerateNumerator / FramerateDenominator; }
        }

        /// <summary>Whether the session format is interlaced.</summary>
        public static bool Interlaced { get; set; }

        /// <summary>Whether the session is of the PAL family (25/50 fps) rather than NTSC.</summary>
        public static bool PAL { get; set; }

        /// <summary>AspectRatioX / AspectRatioY; 0 while no ratio is set.</summary>
        public static double AspectRatioDouble
        {
            get { return AspectRatioY == 0 ? 0 : (double)AspectRatioX / AspectRatioY; }
        }

        /// <summary>
        /// Raised by SetProperties once the session's format is set.
        /// </summary>
        public static event System.EventHandler OnSetProperties;

        /// <summary>
        /// Sets the session's video format (frame rate, resolution, interlacing, aspect ratio and
        /// whether it is of the PAL family), marks the properties set and raises OnSetProperties.
        /// The products give the offset and the last two flags meanings of their own (the replay
        /// a timecode offset and its NTSC variants, 022 a crop and its scopes' settings); they are
        /// not kept.
        /// </summary>
        public static void SetProperties(int framerateNumerator, int framerateDenominator, int xRes, int yRes, bool interlaced,
            int aspectX, int aspectY, int offset, bool pal, bool option1, bool option2)
        {
            FramerateNumerator = framerateNumerator;
            FramerateDenominator = framerateDenominator;
            XRes = xRes;
            YRes = yRes;
            Interlaced = interlaced;
            AspectRatioX = aspectX;
            AspectRatioY = aspectY;
            PAL = pal;
            PropertiesSet = true;
            OnSetProperties?.Invoke(null, System.EventArgs.Empty);
        }
    }
}
