using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using Framework.UI.Admin;

namespace XD300_Launcher
{
    /// <summary>
    /// The keyboard indicators of one menu, top to bottom: at most one of them shows as selected,
    /// and the arrow keys move the selection from one to the next.
    /// </summary>
    public class KeyboardIndicatorGroup : IEnumerable<IKeyboardSelectable>
    {
        private readonly List<IKeyboardSelectable> m_Indicators = new List<IKeyboardSelectable>();

        public IKeyboardSelectable this[int index]
        {
            get { return m_Indicators[index]; }
        }

        public void Add(IKeyboardSelectable indicator)
        {
            m_Indicators.Add(indicator);
        }

        /// <summary>The place of the selected indicator, or -1.</summary>
        public int SelectedIndex
        {
            get { return m_Indicators.FindIndex(i => i.IsSelected); }
        }

        public void ClearSelection()
        {
            foreach (IKeyboardSelectable indicator in m_Indicators)
                indicator.IsSelected = false;
        }

        public void SelectChild(int index)
        {
            ClearSelection();
            m_Indicators[index].IsSelected = true;
        }

        /// <summary>Moves the selection down one; false (and no change) at the last indicator.</summary>
        public bool SelectNext()
        {
            int next = SelectedIndex + 1;
            if (next >= m_Indicators.Count)
                return false;
            SelectChild(next);
            return true;
        }

        /// <summary>Moves the selection up one (from none, to the last); false at the first indicator.</summary>
        public bool SelectPrevious()
        {
            int selected = SelectedIndex;
            int previous = selected < 0 ? m_Indicators.Count - 1 : selected - 1;
            if (previous < 0)
                return false;
            SelectChild(previous);
            return true;
        }

        public IEnumerator<IKeyboardSelectable> GetEnumerator()
        {
            return m_Indicators.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The new-session menu's indicators: the name and start rows and the redundancy check boxes
    /// that stand side by side.
    /// </summary>
    public class HorizontalIndicatorGroup : KeyboardIndicatorGroup
    {
    }

    /// <summary>
    /// A check box of a menu and the keyboard indicator beside it; check boxes of one radio group
    /// (a number above -1) exclude each other.
    /// </summary>
    public class ControlIndicatorPair
    {
        public ControlIndicatorPair(Control control, IKeyboardSelectable keyboardIndicator, int radioGroup)
        {
            Control = control;
            KeyboardIndicator = keyboardIndicator;
            RadioGroup = radioGroup;
        }

        public Control Control { get; private set; }

        public IKeyboardSelectable KeyboardIndicator { get; private set; }

        public int RadioGroup { get; private set; }
    }
}
