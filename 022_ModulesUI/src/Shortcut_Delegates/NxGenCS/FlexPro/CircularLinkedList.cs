/*
 * Extension methods that step a LinkedList node forward or backward, wrapping from the last node
 * to the first and back, as if the list were a ring.
 */
#nullable enable
using System.Collections.Generic;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    static class CircularLinkedList
    {
        public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> current)
            => current.Next ?? current.List.First;

        public static LinkedListNode<T> PreviousOrLast<T>(this LinkedListNode<T> current)
            => current.Previous ?? current.List.Last;
    }
}
