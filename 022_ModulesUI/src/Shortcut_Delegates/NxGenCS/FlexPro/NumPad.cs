/*
 * Turns twelve pad buttons into numeric entry, with digits and a period typed into one shared text
 * buffer. A digit or period press appends its character and raises NumpadChanged. An Enter press
 * runs EnterAction, raises ReturnPressed and then clears the buffer. Every press and release
 * refreshes the pad colours for this stripe row through the IFlexCS colour scheme. Init must run
 * once with the buttons before any entry, and callers read the typed text back as a string, double
 * or int.
 */
using System.Linq;
using System.Text;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    internal class NumPad
    {
        public event EventHandler ReturnPressed;
        public event EventHandler NumpadChanged;

        public ButtonCS Num1 { get; private set; }
        public ButtonCS Num2 { get; private set; }
        public ButtonCS Num3 { get; private set; }
        public ButtonCS Num4 { get; private set; }
        public ButtonCS Num5 { get; private set; }
        public ButtonCS Num6 { get; private set; }
        public ButtonCS Num7 { get; private set; }
        public ButtonCS Num8 { get; private set; }
        public ButtonCS Num9 { get; private set; }
        public ButtonCS Num0 { get; private set; }
        public ButtonCS Period { get; private set; }
        public ButtonCS Enter { get; private set; }
        /// <summary>
        /// Runs on an Enter press before ReturnPressed and before the buffer is cleared, so it can
        /// still read the typed value.
        /// </summary>
        public Action<IFlexCS> EnterAction { get; private set; }

        /// <summary>
        /// Keeps characters in press order until Clear; for example, pressing 1, period, 5 gives
        /// "1.5".
        /// </summary>
        private StringBuilder _builtNum;
        private IFlexCS _flexcs;
        private StripeRow _stripeRow;
        private MultiPad _multipad;
        /// <summary>
        /// Stops Init from attaching handlers twice; a second attachment would append every digit
        /// twice.
        /// </summary>
        private bool _inited;

        public NumPad(
            IFlexCS iflexcs,
            StripeRow stripeRow,
            MultiPad multipad)
        {
            _flexcs = iflexcs;
            _stripeRow = stripeRow;
            _multipad = multipad;
            _builtNum = new StringBuilder();
        }

        internal void Init(
            ButtonCS n1, ButtonCS n2, ButtonCS n3, ButtonCS n4, ButtonCS n5, ButtonCS n6, ButtonCS n7, ButtonCS n8, ButtonCS n9, ButtonCS n0, ButtonCS p,
            ButtonCS enter)
        {
            if (!_inited)
            {
                // Shared by the ten digit buttons and the period: a press recolours the row and
                // appends; a release only recolours it.
                Action<ButtonCS, string> btnAction = (btn, btnStr) =>
                {
                    if (btn.IsBtnPressed)
                    {
                        _flexcs.BtnColourScheme.UpdateNumPad(_stripeRow.StripeRowNum);
                        _builtNum.Append(btnStr);
                        OnNumpadChangedChanged();
                    }
                    else
                    {
                        _flexcs.BtnColourScheme.UpdateNumPad(_stripeRow.StripeRowNum);
                    }
                };

                Num1 = n1;
                // Each lambda binds its own fixed character, and the button passed on is the
                // event's ItemChanged rather than the property.
                Num1.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "1");
                };
                Num2 = n2;
                Num2.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "2");
                };
                Num3 = n3;
                Num3.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "3");
                };
                Num4 = n4;
                Num4.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "4");
                };
                Num5 = n5;
                Num5.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "5");
                };
                Num6 = n6;
                Num6.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "6");
                };
                Num7 = n7;
                Num7.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "7");
                };
                Num8 = n8;
                Num8.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "8");
                };
                Num9 = n9;
                Num9.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "9");
                };
                Num0 = n0;
                Num0.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, "0");
                };

                Period = p;
                Period.ButtonPressedChanged += (s, e) =>
                {
                    btnAction(e.ItemChanged, ".");
                };

                Enter = enter;
                // Enter appends nothing; its press only acts when the sender is an IFlexCS.
                Enter.ButtonPressedChanged += (s, e) =>
                {
                    if (e.ItemChanged.IsBtnPressed)
                    {
                        if (s is IFlexCS iFlexCS)
                        {
                            if (EnterAction != null)
                            {
                                EnterAction(iFlexCS);
                            }
                            // ReturnPressed handlers run before Clear, so they can still read the
                            // entered value through GetNumPadValue.
                            OnReturnPressedChanged();
                            Clear();
                        }
                    }
                    else
                    {
                        // On release, the return key is recoloured in a thread-pool continuation
                        // after a 99 ms Task.Delay, not on the raising thread.
                        Task.Delay(99).ContinueWith(_ =>
                        {
                            _flexcs.BtnColourScheme.UpdateNumPadReturn(_stripeRow.StripeRowNum);
                        });
                    }
                };
                _inited = true;
            }
        }

        /// <summary>
        /// Applies the starting colours for this stripe row and is separate from attaching the
        /// handlers in Init.
        /// </summary>
        internal void PostInit()
        {
            _flexcs.BtnColourScheme.UpdateNumPad(_stripeRow.StripeRowNum);
        }

        internal void Clear()
        {
            _flexcs.BtnColourScheme.UpdateNumPad(_stripeRow.StripeRowNum);
            // Setting Length to zero empties the builder while keeping its allocated capacity.
            _builtNum.Length = 0;
        }

        internal string GetNumPadValue()
        {
            return _builtNum.ToString();
        }

        internal double GetNumPadDoubleValue()
        {
          // Invariant culture makes the period the decimal separator on any locale, so "12.5"
          // parses to 12.5; an empty buffer throws FormatException.
          return  double.Parse(_builtNum.ToString(), CultureInfo.InvariantCulture);
        }

        internal int GetNumPadIntValue()
        {
            // Uses the current culture and throws FormatException when the buffer is empty or
            // holds a period, as in "12.5".
            return int.Parse(_builtNum.ToString());
        }

        private void OnReturnPressedChanged()
        {
            // With no subscribers the event is skipped silently.
            if (ReturnPressed != null)
            {
                ReturnPressed(this, EventArgs.Empty);
            }
        }

        private void OnNumpadChangedChanged()
        {
            if (NumpadChanged != null)
            {
                NumpadChanged(this, EventArgs.Empty);
            }
        }
    }
}
