/*
 * Tracks a T-bar fader by combining positions reported by the control surface with position and
 * speed feedback from the fader itself. Surface readings go through ProcessBkgdSurfaceTbarValue,
 * which flips the Inverse direction when the bar reaches the far end for its current direction and
 * updates the top and bottom lights. FilterSurfaceTbar then checks a surface move against the last
 * user-set or fed-back position. AsyncUpdate stores feedback and derives a FaderState, raising the
 * State change on the UI dispatcher. The flip flag set during processing is consumed by
 * IsTbarAtTopOrBottom.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
    public class FaderData : ObservableObject
    {
        /// <summary>
        /// Surface positions run from MIN_TBAR_VALUE to MAX_TBAR_VALUE. TBAR_FACTOR scales feedback
        /// positions, which AsyncUpdate treats as 0 to 1, into that same range.
        /// </summary>
        private static readonly double MAX_TBAR_VALUE = 100d;
        private static readonly double MIN_TBAR_VALUE = 0d;
        private static readonly double TBAR_FACTOR = 100d;

        /// <summary>
        /// Set when ProcessBkgdSurfaceTbarValue flips Inverse and cleared only by
        /// IsTbarAtTopOrBottom, so it stays true across any surface readings processed in between.
        /// </summary>
        private bool bjustFlipped;
        private FaderState m_State;
        private bool m_Inverse;

        public FaderData() { }

        public FaderState State
        {
            get
            {
                return m_State;
            }
            set
            {
                if ( value != m_State )
                {
                    m_State = value;

                    OnPropertyChanged( "State" );
                }
            }
        }

        public double UserSetPosn { get; set; }
        public double UserSetSpeed { get; set; }

        public bool Inverse
        {
            get { return m_Inverse; }
            set
            {
                if ( value != m_Inverse )
                {
                    m_Inverse = value;

                    OnPropertyChanged( "Inverse" );
                }
            }
        }

        /// <summary>
        /// Clears both blink states, then lights exactly one end: the top when Inverse is false,
        /// the bottom when it is true.
        /// </summary>
        public void SetTBarLighting()
        {
            bool lightTop = !Inverse;
            Shortcuts.GetShortcuts().SetState( "blink_tbar_light_top", false );
            Shortcuts.GetShortcuts().SetState( "blink_tbar_light_bottom", false );
            Shortcuts.GetShortcuts().SetState( "tbar_light_top", lightTop );
            Shortcuts.GetShortcuts().SetState( "tbar_light_bottom", !lightTop );
        }

        /// <summary>
        /// Call when auto transition have triggered
        /// This will assume the Fader will transition complete.
        /// This data will correct itself when more feedback has been given.
        /// </summary>
        public void AutoTakeApplied()
        {
            // UserSetPosn is the position FilterSurfaceTbar compares against while UserSetSpeed is
            // 0.
            UserSetPosn = 0;
        }

        /// <summary>
        /// Check if the TBAR is at the end or the beginning of its range
        /// </summary>
        public bool IsTbarAtTopOrBottom( double tBarPos )
        {
            // Matches only an exact 0 or 100, and only after a flip. Clearing the flag makes it
            // return true once per flip, so a second call with the same end value returns false.
            if ( ( tBarPos == MAX_TBAR_VALUE && bjustFlipped ) || ( tBarPos == MIN_TBAR_VALUE && bjustFlipped ) )
            {
                bjustFlipped = false;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Processes a surface tbar value that came in.
        /// </summary>
        /// <param name="tBarPos">The reported surface position</param>
        /// <returns>The processed T-bar value</returns>
        public double ProcessBkgdSurfaceTbarValue( double tBarPos )
        {
            bool oldInverse = Inverse;

            // Flips only at the end the bar is heading for: with Inverse false a reading of 100
            // sets Inverse true, and with Inverse true a reading of 0 sets it false. A reading at
            // the opposite end does not flip.
            if ( ( tBarPos == MAX_TBAR_VALUE && !Inverse ) || ( tBarPos == MIN_TBAR_VALUE && Inverse ) )
            {
                Inverse = !Inverse;
                bjustFlipped = true;
            }

            // Mirroring uses the direction from before this call, so the reading that flips comes
            // back unchanged. Inverse false and 100 returns 100; then, with Inverse true, 60
            // returns 40, and 0 flips back while returning 100. The returned value rises from 0 to
            // 100 on each stroke in either physical direction.
            if ( oldInverse )
                tBarPos = MAX_TBAR_VALUE - tBarPos;

            if ( bjustFlipped )
            {
                // Runs on every call while bjustFlipped is still set, not only on the call that
                // flipped.
                SetTBarLighting();
            }

            return tBarPos;
        }

        /// <summary>
        ///     Try to weed out bogus surface positions coming from the surface.
        /// </summary>
        /// <returns>True if we should still apply the transition, 
        ///          False if SurfaceValue is not in range.
        /// </returns>
        public bool FilterSurfaceTbar( double prevSurfaceValue, double currSurfaceValue )
        {
            // When inverted, the previous reading is mirrored before the range is built, so 30
            // becomes 70.
            if ( Inverse )
                prevSurfaceValue = 100 - prevSurfaceValue;

            double min, max;

            // The range spans both readings, widened outward to whole numbers. A previous reading
            // of 40.2 and a current one of 45.7 give 40 to 46, and the same pair in reverse order
            // gives the same range.
            if ( currSurfaceValue - prevSurfaceValue > 0 )
            {
                min = Math.Floor( prevSurfaceValue );
                max = Math.Ceiling( currSurfaceValue );
            }
            else
            {
                min = Math.Floor( currSurfaceValue );
                max = Math.Ceiling( prevSurfaceValue );
            }


            // While the user-set speed is 0 the user-set position is checked, otherwise the
            // fed-back one. Either is scaled by 100, so feedback of 0.43 becomes 43 and passes the
            // 40 to 46 range above. Both bounds are inclusive.
            double userpos = ( UserSetSpeed == 0 ) ? UserSetPosn : PosnFeedback;
            userpos *= TBAR_FACTOR;
            return ( userpos >= min && userpos <= max );
        }

        public void AsyncUpdate( double pos, double speed )
        {
            // Nothing is stored or raised when both values equal the last feedback.
            if ( pos != PosnFeedback || speed != SpeedFeedback )
            {
                FaderState newState = FaderState.Unknown;
                // Ends take priority over speed: position 0 is Off and 1 is On whatever the speed.
                // Between them, a positive speed gives FadingOn and a negative one FadingOff. A
                // speed of 0 leaves the state Unknown.
                if ( pos == 0 )
                {
                    newState = FaderState.Off;
                }
                else
                    if ( pos == 1 )
                {
                    newState = FaderState.On;
                }
                else
                        if ( speed > 0 )
                {
                    newState = FaderState.FadingOn;
                }
                else
                            if ( speed < 0 )
                {
                    newState = FaderState.FadingOff;
                }

                // Feedback is stored even when the state is Unknown, which leaves State as it was.
                PosnFeedback = pos;
                SpeedFeedback = speed;
                if ( newState != FaderState.Unknown )
                {
                    // State raises a property change. Off the UI thread it is queued on the
                    // application dispatcher at Send priority and applied later; on the UI thread
                    // it is set at once.
                    if ( !Application.Current.Dispatcher.CheckAccess() )
                    {
                        Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Send, (System.Action) ( () => { State = newState; } ) );
                    }
                    else
                    {
                        State = newState;
                    }
                }
            }
        }
        public double PosnFeedback { get; private set; }
        public double SpeedFeedback { get; private set; }
    }
}
