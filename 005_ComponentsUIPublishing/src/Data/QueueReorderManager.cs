/*
 * Reorders the shared publishing queue by drag and drop. ConfigureDrag starts a drag that carries
 * a copy of the selection under the "QueueList" format. On drop, a DoDragDrop overload clears the
 * indicators and the selection, moves the dragged items next to the target, selects them again and
 * scrolls to one of them. The private helpers move the items in place in QueueManager.QueueItems
 * and then save.
 */
using Framework.Publishing.Descriptors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Components.UI.Publishing.Data
{
    public static class QueueReorderManager
    {
        public static void ResetDragIndicators()
        {
            // reset indicators on all items
            foreach (QueueItem item in new List<QueueItem>(Framework.Publishing.QueueManager.QueueItems))
            {
                item.IsTopbarVisible = item.IsBottombarVisible = false;
            }
        }

        public static void DoDragDrop(QueueItemControl control, IDataObject data)
        {
            ResetDragIndicators();

            List<QueueItem> selectedItems = null;

            // handle dnd queue reordering
            if (data.GetDataPresent("QueueList"))
            {
                QueueItem targetItem = null;
                selectedItems = (List<QueueItem>)data.GetData("QueueList");

                Framework.Publishing.QueueManager.ResetHighlightSelections();
                Framework.Publishing.QueueManager.ResetLastSelectedItem();
                Framework.Publishing.QueueManager.ClearSelections();

                if (control.DataContext != null && control.DataContext is QueueItem)
                {
                    targetItem = control.DataContext as QueueItem;
                    if (targetItem.IsTopbarVisible)
                    {
                        AddCollectionAboveItem(targetItem, selectedItems);
                    }
                    else
                    {
                        AddCollectionBelowItem(targetItem, selectedItems);
                    }
                }

                Framework.Publishing.QueueManager.ForceSelectedItems(selectedItems);
                // Last() throws on an empty list. The helpers reverse this same list in place, so
                // after a move Last() is the item that came first in the dragged list.
                selectedItems.Last().IsCommentSelected = true;
                PublishBinWindow.TriggerScrollViewerScrollChange(selectedItems.Last());
            }
        }

        /// <summary>
        /// Unlike the control overload, a null item leaves both the queue and the selection
        /// untouched.
        /// </summary>
        public static void DoDragDrop(QueueItem item, IDataObject data)
        {
            ResetDragIndicators();

            List<QueueItem> selectedItems = null;

            // handle dnd queue reordering
            if (data.GetDataPresent("QueueList"))
            {
                selectedItems = (List<QueueItem>)data.GetData("QueueList");

                if (item != null)
                {
                    Framework.Publishing.QueueManager.ResetHighlightSelections();
                    Framework.Publishing.QueueManager.ResetLastSelectedItem();
                    Framework.Publishing.QueueManager.ClearSelections();

                    if (item != null)
                    {
                        if (item.IsTopbarVisible)
                        {
                            AddCollectionAboveItem(item, selectedItems);
                        }
                        else
                        {
                            AddCollectionBelowItem(item, selectedItems);
                        }
                    }

                    Framework.Publishing.QueueManager.ForceSelectedItems(selectedItems);
                    selectedItems.Last().IsCommentSelected = true;
                    PublishBinWindow.TriggerScrollViewerScrollChange(selectedItems.Last());
                }
            }
        }

        public static bool IsQueueItemData(IDataObject data)
        {
            if (data == null)
            {
                return false;
            }

            return data.GetDataPresent("QueueList");
        }

        /// <summary>
        /// Starts a drag only when something is selected. The copy keeps the payload fixed, even
        /// though the drop handlers clear the selection before they use it.
        /// </summary>
        public static void ConfigureDrag(QueueItemControl control)
        {
            if (Framework.Publishing.QueueManager.SelectedItems.Count > 0)
            {
                var selectedItems = new List<QueueItem>(Framework.Publishing.QueueManager.SelectedItems);
                DragDrop.DoDragDrop(control, new DataObject("QueueList", selectedItems), DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Scroll);
            }
        }

        /// <summary>
        /// Places the items just above item in their list order. It works back to front, and each
        /// moved item becomes the anchor for the next one. Example: queue A B C D E, drag [A, C]
        /// above E. C moves from 2 to 3, giving A B D C E, then A moves from 0 to 2, giving B D A C
        /// E.
        /// </summary>
        private static void AddCollectionAboveItem(QueueItem item, List<QueueItem> collection)
        {
            int newIndex = Framework.Publishing.QueueManager.QueueItems.IndexOf(item);
            if (newIndex < 0)
            {
                newIndex = 0;
            }

            QueueItem anchor = item;
            collection.Reverse();
            foreach (QueueItem moveItem in collection)
            {
                int currentIndex = Framework.Publishing.QueueManager.QueueItems.IndexOf(moveItem);
                newIndex = Framework.Publishing.QueueManager.QueueItems.IndexOf(anchor);
                // Move removes the item before inserting it, so an item coming from above the
                // anchor shifts the anchor up one place; lowering the index keeps the item just
                // above it.
                if (currentIndex < newIndex)
                {
                    newIndex--;
                }
                Framework.Publishing.QueueManager.QueueItems.Move(currentIndex, newIndex);
                anchor = moveItem;
            }

            Framework.Publishing.PublishingServices.Save();
        }

        /// <summary>
        /// Places the items just below item in their list order. It works back to front, and each
        /// one goes right after item, pushing the ones moved earlier further down. Example: queue A
        /// B C D E, drag [A, E] below C. E moves from 4 to 3, giving A B C E D, then A moves from 0
        /// to 2, giving B C A E D.
        /// </summary>
        private static void AddCollectionBelowItem(QueueItem item, List<QueueItem> collection)
        {
            int newIndex = Framework.Publishing.QueueManager.QueueItems.IndexOf(item);

            collection.Reverse();
            foreach (QueueItem moveItem in collection)
            {
                int currentIndex = Framework.Publishing.QueueManager.QueueItems.IndexOf(moveItem);
                newIndex = Framework.Publishing.QueueManager.QueueItems.IndexOf(item);
                // An item coming from below lands one past item's index. An item coming from above
                // vacates its slot when removed, which shifts item up, so item's index is already
                // the slot right after it.
                if (currentIndex > newIndex)
                {
                    newIndex++;
                }
                Framework.Publishing.QueueManager.QueueItems.Move(currentIndex, newIndex);
            }

            Framework.Publishing.PublishingServices.Save();
        }
    }
}
