/*
 * Detects when a take has finished by comparing the rows expected for A and B with the rows later
 * reported as incoming. SetOut records the expected rows, and SetAIn and SetBIn record what
 * arrives. Once both match, TakeCompleteChanged is raised, the view model's ShouldBeTaking and
 * ShouldBeAutoing are cleared, and all rows reset.
 */
using System;

namespace Components.UI.Switcher
{
    public class TakeComplete
    {
        public event EventHandler TakeCompleteChanged;

        private SwitcherViewModel _switModel;

        /// <summary>
        /// -111 marks a row as not set.
        /// </summary>
        private int RowAOut = -111;
        private int RowBOut = -111;
        private int RowAIn = -111;
        private int RowBIn = -111;

        public TakeComplete(SwitcherViewModel svm)
        {
            _switModel = svm;
        }

        public void SetOut(int rowAOut, int rowBOut)
        {
            RowAOut = rowAOut;
            RowBOut = rowBOut;
        }
        public void SetAIn(int rowAIn)
        {
            // An incoming row that arrives before SetOut has been called is ignored.
            if (RowAOut == -111)
            {
                return;
            }

            RowAIn = rowAIn;

            if (HasTaken())
            {
                OnTakeCompleteChanged();
            }
        }
        public void SetBIn(int rowBIn)
        {
            if (RowBOut == -111)
            {
                return;
            }

            RowBIn = rowBIn;

            if (HasTaken())
            {
                OnTakeCompleteChanged();
            }
        }

        /// <summary>
        /// Example: after SetOut(3, 5), SetAIn(3) leaves RowBIn unset, so nothing fires; SetBIn(5)
        /// then matches both rows and completes the take.
        /// </summary>
        private bool HasTaken()
        {
            return RowAOut != -111 && RowBOut != -111 && RowAOut == RowAIn && RowBOut == RowBIn;
        }
        private bool IsTaken()
        {
            return RowAOut != -111 && RowBOut != -111 && RowAIn == -111 && RowBIn == -111;
        }

        public bool IsRowAInChanged()
        {
            return RowAIn != -111;
        }
        public bool IsRowBInChanged()
        {
            return RowBIn != -111;
        }

        public void Clear()
        {
            RowAOut = -111;
            RowBOut = -111;
            RowAIn = -111;
            RowBIn = -111;
        }

        /// <summary>
        /// Raises the event with the view model as sender and clears its pending take and auto
        /// flags. It then resets all rows, so the next take must start with SetOut again.
        /// </summary>
        public void OnTakeCompleteChanged()
        {
            if (this.TakeCompleteChanged != null)
            {
                this.TakeCompleteChanged(_switModel, EventArgs.Empty);
            }

            if (_switModel.ShouldBeTaking.HasValue)
            {
                _switModel.ShouldBeTaking = null;
                System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _switModel.ShouldBeTaking, $"{DateTime.Now.ToString("HH:mm:ss")} ---> OnTakeCompleteChanged ShouldBeTaking NULL");
            }
            if (_switModel.ShouldBeAutoing.HasValue)
            {
                _switModel.ShouldBeAutoing = null;
                System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _switModel.ShouldBeAutoing, $"{DateTime.Now.ToString("HH:mm:ss")} ---> OnTakeCompleteChanged ShouldBeAutoing NULL");
            }


            Clear();
        }
    }
}
