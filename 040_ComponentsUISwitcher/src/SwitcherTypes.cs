using System;
using System.Xml.Linq;

namespace Components.UI.Switcher
{

    /// <summary>A request about one switcher column (e.g. to open its configuration).</summary>
    public class ColumnEventArgs : EventArgs
    {
        public ColumnEventArgs()
        {
        }

        public ColumnEventArgs(Column column)
        {
            Column = column;
        }

        public Column Column { get; set; }
    }

    /// <summary>
    /// A name about to change (or changed): the old and the new text. A listener of a "preview"
    /// event may set Cancel to keep the old one.
    /// </summary>
    public class StringChangedEventArgs : EventArgs
    {
        public StringChangedEventArgs(string oldValue, string newValue)
        {
            OldString = oldValue;
            NewString = newValue;
        }

        public string OldString { get; private set; }

        public string NewString { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>Columns the keyers take as their default source; the names are the columns' names.</summary>
    public enum SwitcherColumn
    {
        DDR,
        DDR2,
        Stills,
        Titles,
        BFR1,
    }


    /// <summary>The look-ahead preview carried by LookAheadPreviewEventArgs.</summary>
    public enum LAP
    {
        /// <summary>The preview shows the preview row.</summary>
        Off,
        /// <summary>The preview looks ahead: it shows what the next take puts on program.</summary>
        On,
    }

    /// <summary>The host's source data (022 binds it as TCHDLive.XDSourceData); Switcher keeps it for the panes.</summary>
    public class SourceData
    {
    }





    /// <summary>
    /// The undo and redo stacks: newest first, and a push past the size limit drops the oldest.
    /// (The same rule as Switcher.FixedSizeStack, kept apart from Switcher so that the stacks do
    /// not load the switcher's WPF-bound type.)
    /// </summary>
    public class StackSizeLimited<T> : System.Collections.Generic.LinkedList<T>
    {
        private readonly int _maxSize;

        public StackSizeLimited(int maxSize)
        {
            _maxSize = maxSize;
        }

        public int MaxSize => _maxSize;

        public void Push(T item)
        {
            AddFirst(item);
            while (Count > _maxSize)
                RemoveLast();
        }

        /// <summary>Takes the newest entry; an empty stack throws.</summary>
        public T Pop()
        {
            if (First == null)
                throw new InvalidOperationException("The stack is empty.");
            T first = First.Value;
            RemoveFirst();
            return first;
        }

        /// <summary>The newest entry; an empty stack throws.</summary>
        public T Peek()
        {
            if (First == null)
                throw new InvalidOperationException("The stack is empty.");
            return First.Value;
        }
    }

    /// <summary>A frame buffer's current state as the web server page shows it (its lnkxml, with speed and play state).</summary>
    public class UpdateBufferXmlEventArgs : EventArgs
    {
        public XElement LnkXml { get; set; }
    }
}
