/*
 * Carries the focus direction with ClickAwayTextBox's FinishedEditing event; the parameterless
 * constructor defaults to Next, and ProcessLostFocus picks Next or Previous from its flag.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Components.UI.Controls
{
    public class FinishedEditingEventArgs : EventArgs
    {
        private FocusNavigationDirection m_Direction;

        public FinishedEditingEventArgs(FocusNavigationDirection direction)
        {
            Direction = direction;
        }

        public FinishedEditingEventArgs()
        {
            Direction = FocusNavigationDirection.Next;
        }

        public FocusNavigationDirection Direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }
    }
}
