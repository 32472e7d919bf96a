/*
 * Extension methods that keep a ThreadSafeObservableCollection of FileIconSource ordered newest
 * first by file last-write time. Sort reorders the whole collection in place. AddSorted inserts
 * one item before the first older entry, sending each change to the UI thread through the supplied
 * SynchronizationContext. Both check IsDisposed and stop once the collection is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Framework.UI.Video;

namespace Components.UI.FileBrowsers
{
    public static class WriteableBitmapUriSourceListHelper
    {
        private static Comparison<FileIconSource> _comparison =
        (wbus1, wbus2) => (DateTime.Compare(wbus1.TheFileInfo.LastWriteTime, wbus2.TheFileInfo.LastWriteTime));

        /// <summary>
        /// Positive when the first argument was written earlier than the second; AddSorted uses it
        /// to find the first entry older than the new item.
        /// </summary>
        private static Comparison<FileIconSource> _comparisonReverse =
        (wbus1, wbus2) => (DateTime.Compare(wbus2.TheFileInfo.LastWriteTime, wbus1.TheFileInfo.LastWriteTime));
        /// <summary>
        /// Copies the collection, sorts the copy by last-write time read from disk, and reverses it
        /// to newest first. It then moves each item to its target index i with RemoveAt and Insert.
        /// With times A=1, C=3, B=2 the target is C,B,A: C moves from 1 to 0, giving C,A,B, then B
        /// moves from 2 to 1, giving C,B,A.
        /// </summary>
        public static void Sort(this ThreadSafeObservableCollection<FileIconSource> WBUSL, SynchronizationContext UIContext)
        {
            Comparison<FileIconSource> comparison = (wbus1, wbus2) => (DateTime.Compare(new FileInfo(wbus1.Filename).LastWriteTime, new FileInfo(wbus2.Filename).LastWriteTime));


            if (WBUSL.IsDisposed)
                return;


            List<FileIconSource> lSorted = WBUSL.ToList();
            lSorted.Sort(comparison);
            lSorted.Reverse();

            for (int i = 0; i < lSorted.Count; i++)
            {
                int index = WBUSL.IndexOf(lSorted[i]);
                int newIndex = i;

                if (index != newIndex)
                {
                    if (WBUSL.IsDisposed)
                        break;

                    FileIconSource item = WBUSL[index];

                    WBUSL.RemoveAt(index);

                    // Removing an item at an earlier index shifts later positions down by one, so
                    // the target index is adjusted to match.
                    if (newIndex > index)
                    {
                        newIndex--;
                    }

                    WBUSL.Insert(newIndex, item);
                }
            }
        }

        /// <summary>
        /// An item without file info, or one added to an empty collection, is appended. Otherwise
        /// the item is inserted at the index of the first existing entry with file info that is
        /// older; if none is older, it is appended. Times 5,3,1 plus 4: Compare(4,5) is -1 and
        /// Compare(4,3) is 1, so 4 goes in at index 1. Equal times do not count as older, so ties
        /// go after existing entries.
        /// </summary>
        public static void AddSorted(this ThreadSafeObservableCollection<FileIconSource> WBUSL, FileIconSource item, SynchronizationContext UIContext)
        {
            if (WBUSL.IsDisposed)
                return;
            if (WBUSL.IsDisposed == false && WBUSL.Count == 0 || item.TheFileInfo == null)
            {
                if (UIContext != null)
                {
                    // Send runs the delegate synchronously on the UI context. The disposed check
                    // is repeated inside because disposal can happen before it runs, and an
                    // ObjectDisposedException from that race is ignored.
                    UIContext.Send(_ =>
                    {
                        try
                        {
                            if (WBUSL != null && WBUSL.IsDisposed == false)
                                WBUSL.Add(item);
                        }
                        catch (ObjectDisposedException)
                        { }
                    }, null);
                }
                return;
            }

            bool added = true;

            for (int i = 0; WBUSL.IsDisposed == false && i < WBUSL.Count; i++)
            {
                if (WBUSL.IsDisposed)
                    break;

                if (WBUSL[i].TheFileInfo != null && _comparisonReverse(WBUSL[i], item) >= 1)
                {
                    if (UIContext != null)
                    {
                        if (WBUSL.IsDisposed == false && WBUSL.Count == 0)
                        {
                            UIContext.Send(_ =>
                            {
                                try
                                {
                                    if (WBUSL != null && WBUSL.IsDisposed == false)
                                        WBUSL.Add(item);
                                }
                                catch (ObjectDisposedException)
                                { }
                            }, null);
                        }
                        else
                        {
                            // Send is synchronous, so the captured loop variable i still holds
                            // this iteration's index when the insert runs.
                            UIContext.Send(_ =>
                            {
                                try
                                {
                                    if (WBUSL != null && WBUSL.IsDisposed == false)
                                        WBUSL.Insert(i, item);
                                }
                                catch (ObjectDisposedException)
                                { }
                            }, null);
                        }
                    }
                    // Marks the item as placed so the trailing append is skipped.
                    added = false;
                    break;
                }
            }

            if (added && UIContext != null)
                UIContext.Send(_ =>
                {
                    try
                    {
                        if (WBUSL != null && WBUSL.IsDisposed == false)
                            WBUSL.Add(item);
                    }
                    catch (ObjectDisposedException)
                    { }
                }, null);
        }
    }
}
