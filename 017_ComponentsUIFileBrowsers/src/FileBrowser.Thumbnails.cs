using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.UI.WindowedControls;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// Thumbnails are made only for the items on screen: after scrolling, resizing or a new
    /// folder settles, the visible items that have none yet go to the thumbnail thread.
    /// </summary>
    public partial class FileBrowser : ModalWindow
    {
        /// <summary>
        /// Queues the thumbnails of the visible items that have none and were not asked for since
        /// the folder was opened. Right after the lists are filled (<paramref name="layoutSettled"/>
        /// false) the layout is brought up to date first.
        /// </summary>
        private void CreateWB4Visible(bool layoutSettled = true)
        {
            if (AreWeClosingDownShop() || _processWriteableBitmaps == null || _processWriteableBitmaps.IsAddingCompleted)
            {
                return;
            }
            if (!layoutSettled)
            {
                scrollViewer1.UpdateLayout();
            }

            var listBoxes = _listOfExpanders.Where(ex => ex.Visibility == Visibility.Visible && ex.IsExpanded)
                                            .Select(ex => ex.Content as ListBox)
                                            .Where(lb => lb != null && lb.ItemsSource != null)
                                            .ToList();
            var toProcess = new HashSet<FileIconSource>();
            foreach (ListBox listBox in GetVisibleListBoxesFromScrollViewer(listBoxes, scrollViewer1))
            {
                foreach (FileIconSource item in GetVisibleItemsFromListbox<ListBox, ScrollViewer, FileIconSource>(listBox, scrollViewer1))
                {
                    if (item != null && item.IconImageSource == null && !string.IsNullOrEmpty(item.Filename) && ProcessedThumbnails.Add(item.Filename))
                    {
                        toProcess.Add(item);
                    }
                }
            }

            if (toProcess.Count > 0)
            {
                try
                {
                    _processWriteableBitmaps.Add(toProcess);
                }
                catch (InvalidOperationException)
                {
                    // Closing: the queue takes no more.
                }
            }
        }

        /// <summary>
        /// Hands the queued items to the thumbnail generator until the browser closes.
        /// </summary>
        private void ProcessWBsThread(CancellationToken token)
        {
            try
            {
                foreach (HashSet<FileIconSource> items in _processWriteableBitmaps.GetConsumingEnumerable(token))
                {
                    foreach (FileIconSource item in items)
                    {
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        item.Ctoken = token;
                        item.GenerateThumbnail();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// New containers may have come into view: their thumbnails follow once the layout rests.
        /// </summary>
        private void scrollViewer1_LayoutUpdated(object sender, EventArgs e)
        {
            if (_fileBrowserLoaded && !AreWeClosingDownShop())
            {
                _deferThumbnailCreationFlooding.Defer(TimeSpan.FromMilliseconds(ThumbnailDefer));
            }
        }

        /// <summary>
        /// Keeps the folder's scroll position (restored on its next visit) and defers the
        /// thumbnails until the scrolling stops.
        /// </summary>
        private void ScrollViewer1ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange == 0 && e.ViewportHeightChange == 0)
            {
                return;
            }
            if (e.VerticalChange != 0)
            {
                scrollviewer1Schrolling = true;
                if (!string.IsNullOrEmpty(FolderName))
                {
                    ListOfScrollViewerPos[FolderName.GetHashCode()] = scrollViewer1.VerticalOffset;
                }
            }
            _deferScrollViewer.Defer(TimeSpan.FromMilliseconds(ThumbnailDefer));
            _deferThumbnailCreation.Defer(TimeSpan.FromMilliseconds(ThumbnailDefer));
        }

        private void scrollViewer1_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            scrollviewer1MouseWheeling = true;
            _deferScrollViewer.Defer(TimeSpan.FromMilliseconds(ThumbnailDefer));
        }

        private void scrollViewer1_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            scrollviewer1Sizing = true;
            _deferScrollViewer.Defer(TimeSpan.FromMilliseconds(ThumbnailDefer));
            _deferThumbnailCreation.Defer(TimeSpan.FromMilliseconds(ThumbnailDefer));
        }
    }
}
