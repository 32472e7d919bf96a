using System;

namespace Framework.UI.Admin
{
    /// <summary>
    /// The item of an AdminScreenListBox that was chosen: its text and its place in the list.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }
        public int Index { get; }
    }
}
