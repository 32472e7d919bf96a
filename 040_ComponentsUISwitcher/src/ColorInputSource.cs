// A colour group of switcher rows; the rows attached to it follow one source.
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Controls;
using Components.UI.Shortcuts;

namespace Components.UI.Switcher
{
    /// <summary>
    /// The rows of several panes can join one colour group. Picking a source on any of them
    /// (SynchAll) or for the whole group (SetAll) puts it on every attached row, through the
    /// rows' named-input shortcuts.
    /// </summary>
    public class ColorInputSource : IColorInputSource
    {
        private readonly List<SwitcherRow> _rows = new List<SwitcherRow>();
        private bool _synching;

        public ColorInputSource(int index)
        {
            Index = index;
        }

        public event EventHandler<Components.UI.Services.Interfaces.Entities.SourceChangeArgs> SourceChanged;

        public int Index { get; private set; }

        /// <summary>The group's colour and name (Green, Gold, Blue, Red).</summary>
        public ColorPack Color { get; set; }

        public int? SelectedInput { get; set; }

        public string SelectedNamedInput { get; set; }

        /// <summary>The column the group shows ("black" until one is picked).</summary>
        public string AvailableNamedInput => string.IsNullOrEmpty(SelectedNamedInput) ? "black" : SelectedNamedInput;

        /// <summary>The named-input shortcuts of the attached rows.</summary>
        public List<string> AttachedShortCuts => _rows.Select(row => row.RowNamedInput).ToList();

        public bool AttachInputSource(SwitcherRow row)
        {
            if (row == null || _rows.Contains(row))
                return false;
            _rows.Add(row);
            row.ColorInputSource = this;
            if (!string.IsNullOrEmpty(SelectedNamedInput))
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(row.RowNamedInput, new ShortcutEventArgs(row.RowNamedInput, SelectedNamedInput));
            return true;
        }

        public bool ReleaseInputSource(SwitcherRow row)
        {
            if (row == null || !_rows.Remove(row))
                return false;
            row.ColorInputSource = null;
            return true;
        }

        public void DetachAll()
        {
            foreach (SwitcherRow row in _rows.ToList())
                ReleaseInputSource(row);
        }

        /// <summary>Puts a column on every attached row.</summary>
        public void SetAll(Column column)
        {
            if (column == null)
                return;
            Select(column);
            foreach (string shortcut in AttachedShortCuts)
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcut, new ShortcutEventArgs(shortcut, column.Id));
        }

        /// <summary>
        /// One attached row changed its source (the value is a column id or index): the other
        /// rows follow. False when the shortcut is not one of the group's rows.
        /// </summary>
        public bool SynchAll(string shortcutName, object value)
        {
            if (_synching || !_rows.Any(row => row.RowNamedInput == shortcutName || row.RowInput == shortcutName))
                return false;
            Column column = value is int index ? Switcher.TheColumnList.GetColumnByColumnIndex(index)
                          : Switcher.TheColumnList.GetColumnById(value as string) ?? Switcher.TheColumnList.GetColumnByName(value as string);
            if (column == null)
                return false;
            _synching = true;
            try
            {
                Select(column);
                foreach (SwitcherRow row in _rows.Where(row => row.RowNamedInput != shortcutName && row.RowInput != shortcutName))
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(row.RowNamedInput, new ShortcutEventArgs(row.RowNamedInput, column.Id));
            }
            finally
            {
                _synching = false;
            }
            return true;
        }

        private void Select(Column column)
        {
            SelectedInput = column.ColumnIndex;
            SelectedNamedInput = column.Id.ToLower();
            foreach (SwitcherRow row in _rows)
            {
                row.SelectedInput = SelectedInput;
                row.SelectedNameInput = SelectedNamedInput;
            }
            SourceChanged?.Invoke(this, new Components.UI.Services.Interfaces.Entities.SourceChangeArgs(AvailableNamedInput));
        }
    }
}
