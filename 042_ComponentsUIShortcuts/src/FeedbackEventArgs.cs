/*
 * Holds one state notification: the shortcut name, its new value, the name of the sender (which
 * starts as "unknown") and an IsAttaching flag. Delegate.SendStates builds these to pass current
 * states into DelegateState.
 */
using System;
namespace Components.UI.Shortcuts
{
    public class FeedbackEventArgs : EventArgs
    {
        string m_SenderName;
        string m_ShortcutName;
        object m_state;

        bool m_IsAttaching;

        public FeedbackEventArgs()
        {
            SenderName = "unknown";
        }

        public object Value
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public string ShortcutName
        {
            get
            {
                return m_ShortcutName;
            }
            set
            {
                m_ShortcutName = value;
            }
        }
        public string SenderName
        {
            get
            {
                return m_SenderName;
            }
            set
            {
                m_SenderName = value;
            }
        }

        public bool IsAttaching
        {
            get
            {
                return m_IsAttaching;
            }
            set
            {
                m_IsAttaching = value;
            }
        }
    }
}
