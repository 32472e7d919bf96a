/*
 * Holds the T-bar values kept for one transition delegate: the actual and façade positions, the UI
 * value, an out-of-sync flag, which end counts as zero, and the stripe and stripe row they belong
 * to. Every setter only stores its value. The compare-before-assign raises no event and changes
 * nothing else, so the class is a plain state holder that its callers fill in.
 */
using Components.UI.Switcher;
using System;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Handles the state of Tbar for each stripe,Xtripe,Transition
    /// </summary>
    public class FlexTBarState
    {
        double _actualFlexTbar = 0.0;
        double _façadeFlexTbar = 0.0;
        double _UiValue = 0.0;
        bool _OutOfSync = false;

        Stripe _stripe;
        FlexTBarZeroStartsFrom _flexTbarZeroAt = FlexTBarZeroStartsFrom.None;

        public NxGenCS.TransitionDelegates TransDelegateID { get; set; }
        public Stripe Xtripe { get { return _stripe; } set { if (_stripe != value) _stripe = value; } }

        public FlexPro.StripeRow.StripeRowType StripeRow { get; set; }

        /// <summary>
        /// Only the delegate ID is set here; the doubles start at 0.0, OutOfSync at false,
        /// FlexTbarZeroAt at None and Xtripe at null.
        /// </summary>
        public FlexTBarState(NxGenCS.TransitionDelegates transDel)
        {

            this.TransDelegateID = transDel;
        }

        public double ActualFlexTBar
        {
            get { return _actualFlexTbar; }
            set
            {
                if (_actualFlexTbar != value)
                {

                    _actualFlexTbar = value;

                }
            }
        }

        public double FaçadeFlexTBar
        {
            get { return _façadeFlexTbar; }
            set
            {
                if (_façadeFlexTbar != value)
                {
                    _façadeFlexTbar = value;
                }
            }
        }

        public Boolean OutOfSync
        {
            get { return _OutOfSync; }

            set
            {
                if (_OutOfSync != value)
                {
                    _OutOfSync = value;
                }
            }
        }

        public double UiValue
        {
            get { return _UiValue; }
            set
            {
                if (_UiValue != value)
                {
                    _UiValue = value;
                }
            }
        }
        public FlexTBarZeroStartsFrom FlexTbarZeroAt
        {
            get
            {
                return _flexTbarZeroAt;
            }
            set
            {
                if (_flexTbarZeroAt != value)
                {
                    _flexTbarZeroAt = value;
                }
            }
        }

        /// <summary>
        /// None stays the value until a caller chooses Top or Bottom as the zero end.
        /// </summary>
        public enum FlexTBarZeroStartsFrom
        {
            None, Top, Bottom
        }

    }
}
