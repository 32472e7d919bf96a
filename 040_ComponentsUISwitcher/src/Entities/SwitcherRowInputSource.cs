// One row of a pane as a source of its virtual input (the panes' IVirtualInput.InputSources).
using Components.UI.Switcher.Interfaces.Models;

namespace Components.UI.Switcher.Entities
{
    public class SwitcherRowInputSource : IInputSource
    {
        public SwitcherRowInputSource(string switcherName, IUISwitcherRow row, string rowLabel, int index)
        {
            SwitcherName = switcherName;
            Row = row;
            RowLabel = rowLabel;
            Index = index;
        }

        public string SwitcherName { get; private set; }

        public IUISwitcherRow Row { get; private set; }

        public string RowLabel { get; private set; }

        public int Index { get; private set; }
    }
}
