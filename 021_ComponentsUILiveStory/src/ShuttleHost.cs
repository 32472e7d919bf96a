/*
 * Bridges a native jog/shuttle controller to the application's shortcut system. The constructor
 * hands a managed callback to the native host and keeps the handle it returns. The native side
 * then calls OnShuttleChangedCallback for each controller event. That method sorts the event code
 * into the shuttle-ring, button or jog range and triggers the matching named shortcut through the
 * shared Shortcuts instance. Codes outside those ranges, such as the ring transition codes, have
 * no effect. Dispose destroys the native handle once and clears it.
 */
using System;
using System.Security;

namespace Components.UI.LiveStory
{
    [SuppressUnmanagedCodeSecurity]
    public class ShuttleHost : IDisposable
    {
        /// <summary>
        /// Native handle returned by shuttle_host_create; zero means none is held, which Dispose
        /// checks before destroying it.
        /// </summary>
        private IntPtr _pShuttleInstance = IntPtr.Zero;
        /// <summary>
        /// Holds the delegate passed to native code so it stays reachable for this object's
        /// lifetime; a delegate referenced only from unmanaged code can be garbage collected while
        /// the native side still calls it.
        /// </summary>
        private UnsafeNativeMethods.ShuttleControlCallback _shuttleControlCallback;
        /// <summary>
        /// Set by the first callback; until then the callback treats its event as active whatever
        /// Status it received.
        /// </summary>
        private bool _shuttleInitalized = false;

        private const UInt16 SHUTTLEXPRESS = 1;
        private const UInt16 SHUTTLEPRO = 2;
        private const UInt16 SHUTTLEPRO2 = 3;

        /// <summary>
        /// Event codes form contiguous ranges, each with FIRST and LAST bounds that the callback
        /// tests against: jog 0–1, ring positions 4–20, rightward transitions 24–39, leftward
        /// transitions 42–57, buttons 60–75. Several names share one value, e.g. JOG, JOGFIRST and
        /// JOGLEFT are all 0.
        /// </summary>
        private const UInt32 SHUTTLEEVENTJOG = 0x00000000;
        private const UInt32 SHUTTLEEVENTJOGFIRST = 0x00000000;
        private const UInt32 SHUTTLEEVENTJOGLEFT = 0x00000000;
        private const UInt32 SHUTTLEEVENTJOGRIGHT = 0x00000001;
        private const UInt32 SHUTTLEEVENTJOGLAST = 0x00000001;

        private const UInt32 SHUTTLEEVENTSHUTTLEFIRST = 0x00000004;

        /// <summary>
        /// Ring positions run from eight steps left (L8 = 4) through centre (C0 = 12) to eight
        /// steps right (R8 = 20), one code per step.
        /// </summary>
        private const UInt32 SHUTTLEEVENTSHUTTLEL8 = 0x00000004;
        private const UInt32 SHUTTLEEVENTSHUTTLEL7 = 0x00000005;
        private const UInt32 SHUTTLEEVENTSHUTTLEL6 = 0x00000006;
        private const UInt32 SHUTTLEEVENTSHUTTLEL5 = 0x00000007;
        private const UInt32 SHUTTLEEVENTSHUTTLEL4 = 0x00000008;
        private const UInt32 SHUTTLEEVENTSHUTTLEL3 = 0x00000009;
        private const UInt32 SHUTTLEEVENTSHUTTLEL2 = 0x0000000A;
        private const UInt32 SHUTTLEEVENTSHUTTLEL1 = 0x0000000B;
        private const UInt32 SHUTTLEEVENTSHUTTLE = 0x0000000C;
        private const UInt32 SHUTTLEEVENTSHUTTLEC0 = 0x0000000C;
        private const UInt32 SHUTTLEEVENTSHUTTLER1 = 0x0000000D;
        private const UInt32 SHUTTLEEVENTSHUTTLER2 = 0x0000000E;
        private const UInt32 SHUTTLEEVENTSHUTTLER3 = 0x0000000F;
        private const UInt32 SHUTTLEEVENTSHUTTLER4 = 0x00000010;
        private const UInt32 SHUTTLEEVENTSHUTTLER5 = 0x00000011;
        private const UInt32 SHUTTLEEVENTSHUTTLER6 = 0x00000012;
        private const UInt32 SHUTTLEEVENTSHUTTLER7 = 0x00000013;
        private const UInt32 SHUTTLEEVENTSHUTTLER8 = 0x00000014;

        private const UInt32 SHUTTLEEVENTSHUTTLELAST = 0x00000014;

        /// <summary>
        /// Transition codes name a move between two adjacent ring positions; the callback acts on
        /// positions only, so these codes reach none of its branches.
        /// </summary>
        private const UInt32 SHUTTLEEVENTSHUTTLETRANRIGHTFIRST = 0x00000018;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL8L7 = 0x00000018;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL7L6 = 0x00000019;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL6L5 = 0x0000001A;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL5L4 = 0x0000001B;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL4L3 = 0x0000001C;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL3L2 = 0x0000001D;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL2L1 = 0x0000001E;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL1C0 = 0x0000001F;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANC0R1 = 0x00000020;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR1R2 = 0x00000021;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR2R3 = 0x00000022;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR3R4 = 0x00000023;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR4R5 = 0x00000024;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR5R6 = 0x00000025;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR6R7 = 0x00000026;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR7R8 = 0x00000027;

        private const UInt32 SHUTTLEEVENTSHUTTLETRANRIGHTLAST = 0x00000027;

        private const UInt32 SHUTTLEEVENTSHUTTLETRANLEFTFIRST = 0x0000002A;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR8R7 = 0x0000002A;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR7R6 = 0x0000002B;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR6R5 = 0x0000002C;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR5R4 = 0x0000002D;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR4R3 = 0x0000002E;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR3R2 = 0x0000002F;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR2R1 = 0x00000030;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR1C0 = 0x00000031;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANC0L1 = 0x00000032;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL1L2 = 0x00000033;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL2L3 = 0x00000034;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL3L4 = 0x00000035;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL4L5 = 0x00000036;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL5L6 = 0x00000037;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANL6L7 = 0x00000038;
        private const UInt32 SHUTTLEEVENTSHUTTLETRANR7L8 = 0x00000039;

        private const UInt32 SHUTTLEEVENTSHUTTLETRANLEFTLAST = 0x00000039;

        /// <summary>
        /// Button codes are BUTTON (60) plus the button number, so BUTTON4 = 64 and BUTTON15 = 75.
        /// </summary>
        private const UInt32 SHUTTLEEVENTBUTTONFIRST = 0x0000003C;
        private const UInt32 SHUTTLEEVENTBUTTON = 0x0000003C;
        private const UInt32 SHUTTLEEVENTBUTTON1 = 0x0000003D;
        private const UInt32 SHUTTLEEVENTBUTTON2 = 0x0000003E;
        private const UInt32 SHUTTLEEVENTBUTTON3 = 0x0000003F;
        private const UInt32 SHUTTLEEVENTBUTTON4 = 0x00000040;
        private const UInt32 SHUTTLEEVENTBUTTON5 = 0x00000041;
        private const UInt32 SHUTTLEEVENTBUTTON6 = 0x00000042;
        private const UInt32 SHUTTLEEVENTBUTTON7 = 0x00000043;
        private const UInt32 SHUTTLEEVENTBUTTON8 = 0x00000044;
        private const UInt32 SHUTTLEEVENTBUTTON9 = 0x00000045;
        private const UInt32 SHUTTLEEVENTBUTTON10 = 0x00000046;
        private const UInt32 SHUTTLEEVENTBUTTON11 = 0x00000047;
        private const UInt32 SHUTTLEEVENTBUTTON12 = 0x00000048;
        private const UInt32 SHUTTLEEVENTBUTTON13 = 0x00000049;
        private const UInt32 SHUTTLEEVENTBUTTON14 = 0x0000004A;
        private const UInt32 SHUTTLEEVENTBUTTON15 = 0x0000004B;

        private const UInt32 SHUTTLEEVENTBUTTONLAST = 0x0000004B;





        /// <summary>
        /// Stores the method group in the field first, so the delegate instance the native host
        /// receives is the same one this object keeps alive.
        /// </summary>
        public ShuttleHost()
        {
            _shuttleControlCallback = OnShuttleChangedCallback;
            _pShuttleInstance = UnsafeNativeMethods.shuttle_host_create(_shuttleControlCallback);
        }


        /// <summary>
        /// Called by native code for each controller event. The checks run in a fixed order:
        /// shuttle ring, then buttons, then jog, and each returns once matched. Nothing is
        /// triggered when Status is false, except that the very first call always counts as active.
        /// </summary>
        private void OnShuttleChangedCallback(bool Status, uint Event, UInt16 Type, ushort DeviceNumber)
        {
            if (!_shuttleInitalized)
            {
                // Forces only the first event to be treated as active; later calls use Status as
                // given.
                _shuttleInitalized = true;
                Status = true;
            }

            if (Event >= SHUTTLEEVENTSHUTTLEFIRST && Event <= SHUTTLEEVENTSHUTTLELAST)
            {
                // Maps the ring position to a signed zone around centre: Event − (20 − 8) = Event
                // − 12, so L8 (4) gives −8, C0 (12) gives 0 and R8 (20) gives 8.
                int nVal = (int)Event - ((int)SHUTTLEEVENTSHUTTLELAST - 8);
                if (Status)
                {
                    // The zone is passed as the shortcut's argument, so the handler receives one
                    // distinct value per ring step.
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_shuttle_zone", nVal);
                }
                return;
            }

            if (Event >= SHUTTLEEVENTBUTTONFIRST && Event <= SHUTTLEEVENTBUTTONLAST)
            {
                // Rebases the code to the button number, e.g. BUTTON4 (64) − 60 = 4. The case
                // labels use the same subtraction, so they stay constant expressions that match
                // this value.
                UInt32 KeyEvnt = Event - SHUTTLEEVENTBUTTONFIRST;
                if (!Status)
                    return;
                // Only buttons 4 to 8 are mapped; any other button number matches no case and is
                // ignored.
                switch (KeyEvnt)
                {

                    case SHUTTLEEVENTBUTTON4 - SHUTTLEEVENTBUTTONFIRST:
                        //Previous segment
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_prev_segment");
                        break;
                    case SHUTTLEEVENTBUTTON5 - SHUTTLEEVENTBUTTONFIRST:
                        //Stop
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_stop");
                        break;
                    case SHUTTLEEVENTBUTTON6 - SHUTTLEEVENTBUTTONFIRST:
                        //Full Stop x2
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_stop");
                        // Two back-to-back triggers of the same shortcut; whatever a repeated stop
                        // does in its handler is what sets this button apart from button 5.
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_stop");
                        break;
                    case SHUTTLEEVENTBUTTON7 - SHUTTLEEVENTBUTTONFIRST:
                        //Play
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_play");
                        break;
                    case SHUTTLEEVENTBUTTON8 - SHUTTLEEVENTBUTTONFIRST:
                        //Next Segment
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_next_segment");
                        break;
                }
                return;
            }
            // Reached only by codes below the shuttle range. With JOGFIRST = 0 the lower bound
            // holds for any unsigned code, so the upper bound of 1 alone selects the jog events.
            if (Event >= SHUTTLEEVENTJOGFIRST && Event <= SHUTTLEEVENTJOGLAST)
            {
                if (Status)
                {
                    switch (Event)
                    {
                        case SHUTTLEEVENTJOGLEFT:
                            // The boolean gives the handler the direction: false for a left step,
                            // true for a right step.
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_jog", false);
                            break;
                        case SHUTTLEEVENTJOGRIGHT:
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_jog", true);
                            break;
                    }
                }

                return;
            }

        }

        /// <summary>
        /// Set once cleanup has run, so repeated Dispose calls do nothing.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// The native handle is released only on the disposing path; a call with false just marks
        /// the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_pShuttleInstance != IntPtr.Zero)
                    {
                        UnsafeNativeMethods.shuttle_host_destroy(_pShuttleInstance);
                        // Zeroing the handle stops a later check from passing an already destroyed
                        // pointer back to native code.
                        _pShuttleInstance = IntPtr.Zero;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }

    }

}
