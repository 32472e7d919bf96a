/*
 * Holds shared defaults for the video controls, plus two small value types. Defaults reads one
 * product setting when the type initializes and builds fixed lists of effect paths from it and
 * from its own string fields. Static initializers run in textual order, so each field an
 * initializer reads is declared above it. DelegatedEventArgs carries a DelegateAction with an
 * event, and Point is a mutable pair of screen-space coordinates.
 */
using System;

namespace Components.UI.VideoControls.Interfaces
{
    /// <summary>
    /// Only the static members carry data; an instance holds no state of its own.
    /// </summary>
    public class Defaults
    {
        public static string FadeOverlay = "";
        public static string CutOverlay = "";

        /// <summary>
        /// Read once when the type initializes. A missing or empty setting gives 0; otherwise
        /// int.Parse runs, so a non-numeric value throws and fails the whole type's initialization.
        /// DefaultCompPresets below depends on this value.
        /// </summary>
        public static int NumLivesetSources = string.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/switcher/max_liveset_sources")) ? 0 : int.Parse(FrameWork.Versions.CLR.Access.Setting("/switcher/max_liveset_sources")) ;

        public Defaults()
        {}

        //
        // BG Transition Effects
        //
		  public static string[] BackgroundEffects = { "cut",
			                                             FadeOverlay,
                                                         "Fades\\Additive Fade.trans",
                                                         "Fades\\Non Additive Fade.trans",
                                                         "Fades\\Flash.trans",
                                                         "Fades\\Clouds.trans",
                                                         "Fades\\Noise.trans",
                                                         "Iris\\Hard\\Circle(H).trans",
                                                         "Fades\\Twirl.trans",
                                                         "Fades\\Streaks.trans",
                                                         "Fades\\Diamonds.trans",
                                                         "Fades\\Checkerboard.trans",
                                                         "Split\\Hard\\Edge Split H(H).trans",
                                                         "Split\\Hard\\Edge Split V(H).trans"
                                                       };

        /// <summary>
        /// Like the other lists, this array stores the value FadeOverlay had when the type
        /// initialized. Assigning FadeOverlay later does not change the entry already held here.
        /// </summary>
        public static string[] OverlayEffects = { "cut",
                                                    FadeOverlay,
                                                    "Trajectories\\Fly In\\Fly In B.ofx",
                                                    "Trajectories\\Fly In\\Fly In L.ofx",
                                                    "Trajectories\\Fly In\\Fly In R.ofx",
                                                    "Trajectories\\Fly In\\Fly In UL.ofx",
                                                    "Pinwheel\\Hard\\Pwheel 2blde H(H).ofx",
                                                    "Pinwheel\\Hard\\Pwheel 2blde V(H).ofx",
                                                    "Iris\\Hard\\Rectangle (H).ofx",
                                                    "Iris\\Hard\\Circle(H).ofx",
                                                    "Iris\\Hard\\Ellipse H(H).ofx",
                                                    "Iris\\Hard\\Ellipse V(H).ofx"
                                                  }; 

        /// <summary>
        /// Starts with the FadeOverlay and CutOverlay values taken at initialization, followed by
        /// transition and animation paths. Unlike the background and overlay lists, it has no
        /// literal cut entry.
        /// </summary>
        public static string[] PlaylistTransitionEffects = { FadeOverlay,
                                                            CutOverlay,
				                                            "Transitions\\Trajectories\\Fly In\\Fly In UL.trans",
                                                            "Animation Stores\\Sports\\Neon Replay.effect",
                                                            "Animation Stores\\Sports\\Replay.effect",
                                                            "Animation Stores\\Sports\\Score.effect",
                                                            "Animation Stores\\Sports\\Football.effect",
                                                            "Animation Stores\\Sports\\Basketball.effect",
                                                            "Animation Stores\\Sports\\Baseball.effect",
                                                            "Transitions\\Fades\\Twirl.trans"
                                                           };

        public static string[] BackgroundAndAnimationEffects = { FadeOverlay,
                                                                 "Transitions\\Trajectories\\Fly In\\Fly In UL.trans",
                                                                 "Transitions\\Fades\\Twirl.trans",
                                                                 "Animation Stores\\Sports\\Neon Replay.effect",
                                                                 "Animation Stores\\Sports\\Replay.effect",
                                                                 "Animation Stores\\Sports\\Score.effect",
                                                                 "Animation Stores\\Sports\\Football.effect",
                                                                 "Animation Stores\\Sports\\Basketball.effect",
                                                                 "Animation Stores\\Sports\\Baseball.effect"
                                                               };

        /// <summary>
        /// The last entry is chosen by NumLivesetSources. A setting of 6 gives 6 &gt;= 4 and the
        /// four-layer liveset, while a missing setting gives 0 and the two-layer one.
        /// </summary>
        public static string[] DefaultCompPresets = { "cut",
                                                      "fade",
                                                      "Fades\\Additive Fade.trans",
                                                      "Fades\\Non Additive Fade.trans",
                                                      "Fades\\Flash.trans",
                                                      "Fades\\Clouds.trans",
                                                      "Fades\\Noise.trans",
                                                      "Iris\\Hard\\Circle(H).trans",
                                                      ( NumLivesetSources >= 4 ? "Default\\4 Layer.liveset" : "Default\\2 Layer.liveset" )
                                                     };
    }
    
    // Delegate event argument
    public class DelegatedEventArgs : EventArgs
    {
        public DelegatedEventArgs(DelegateAction action)
        {
            Action = action;
        }

        /// <summary>
        /// Set only by the constructor; the private setter keeps it fixed for handlers.
        /// </summary>
        public DelegateAction Action { get; private set; }
    }

    // Represents the X, Y coordinates in screen-space
    public struct Point
    {
        /// <summary>
        /// Backing fields for X and Y; a default Point has both at 0.
        /// </summary>
        private double _x;
        private double _y;

        /// <summary>
        /// Point is a struct, so assigning it or reading it from a property yields a copy. Setting
        /// X or Y on that copy leaves the original unchanged.
        /// </summary>
        public Point(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        public double Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }
    }
}
