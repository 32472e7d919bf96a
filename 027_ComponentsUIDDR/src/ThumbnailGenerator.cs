/*
 * Keeps one background worker that loads or creates thumbnail images for clip panels and does two
 * timed jobs: applying thumbnail files once they appear, and deleting files after a delay. Callers
 * use Add, AddDeferedThumbnail and DeferedDeleteThumbnail to put work into lists guarded by locks,
 * then set the matching event. The worker wakes when any event is set, or once a second, and runs
 * every job in a fixed order. Image work happens off the UI thread, and the results are handed to
 * the dispatcher. When the application exits, a flag is set and the worker's wait is released so
 * its loop can end.
 */
namespace Components.UI.DDR
{
    using Framework.UI;
    using Components.UI.DDR.Models;
    using System.Linq;

    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using Components.UI.VideoControls;
    using Components.UI.CG;

    public class ThumbnailGenerator
    {
        /// <summary>
        /// Shared placeholder images loaded from embedded resources. IsDefaultThumbnail compares
        /// against these exact instances.
        /// </summary>
        public static readonly ImageSource VideoThumbnail = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Components.UI.DDR;component/Images/Video.bmp", System.UriKind.Absolute));
        public static readonly ImageSource AudioThumbnail = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Components.UI.DDR;component/Images/Audio.bmp", System.UriKind.Absolute));
        public static readonly ImageSource StillThumbnail = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Components.UI.DDR;component/Images/Still.bmp", System.UriKind.Absolute));

        public static ThumbnailGenerator Instance { get; private set; }
        /// <summary>
        /// Building the single instance also starts the worker thread. It hooks
        /// Application.Current.Exit, so a WPF application must already exist when the class is
        /// first used.
        /// </summary>
        static ThumbnailGenerator()
        {
            Instance = new ThumbnailGenerator();
        }

        /// <summary>
        /// Uses reference comparison, so a separately loaded copy of the same bitmap does not count
        /// as a default thumbnail.
        /// </summary>
        public static bool IsDefaultThumbnail(ImageSource thumbnail)
        {
            return thumbnail == VideoThumbnail || thumbnail == AudioThumbnail || thumbnail == StillThumbnail;
        }

        /// <summary>
        /// Each value indexes one wait handle in ThumbnailEvents.
        /// </summary>
        enum ThumbnailEventTypes
        {
            ClipAdded,
            DeferedAdded,
            DeferredDeleted,
            ThreadExit,
            /// <summary>
            /// Not a real event but the count of the values above. The constructor uses it to size
            /// the event array at four handles.
            /// </summary>
            NumberOfThumbnailEvents
        }

        private ThumbnailGenerator()
        {
            for (int i = 0; i < (int)ThumbnailEventTypes.NumberOfThumbnailEvents; i++) ThumbnailEvents[i] = new AutoResetEvent(false);

            // The UI will exit, make sure the thumbnail generator thread gets exited as well
            System.Windows.Application.Current.Exit += new ExitEventHandler((s, a) =>
            {
                exit = true;
                ThumbnailEvents[(int)ThumbnailEventTypes.ThreadExit].Set(); // Unblock the thumbnail thread, and let it exit
            });

            // A method group is passed here, so this refers to the Thread method below and not to
            // System.Threading.Thread.
            Thread thread = new Thread(Thread);
            thread.IsBackground = true;   // Set the thread to an IsBackground thread, because we don't want
            thread.Name = "DDR Thumbnail Generator";                //  it to keep the process alive if the UI is closed.

            thread.Start(null);
        }
        public bool Add(ClipPanel clipPanel, ClipModel clip, bool fromPopup = false)
        {
            // Requests with no panel, no path or a missing file are refused and return false, so
            // nothing is queued for them.
            if (clipPanel == null || clip == null || string.IsNullOrEmpty(clip.Path) || !clip.FileExists) return false;
            // The request copies the clip's id, paths and popup flag at this moment, so later
            // changes to the ClipModel do not reach the queued request.
            lock (_clips) _clips.Add(new ThumbnailRequest() { ClipId = clip.Id, ClipPanel = clipPanel, ClipPath = clip.Path, ThumbnailPath = clip.ThumbnailPath, FromPopup = fromPopup });
            ThumbnailEvents[(int)ThumbnailEventTypes.ClipAdded].Set();
            return true;
        }
        /// <summary>
        /// Tries three sources in order: the given thumbnail file, then the thumbnail the
        /// AlternateStreams helper finds for the clip, then a sidecar file named clip path plus
        /// ".Thumbnail". It returns true at the first image that loads and sets the panel through
        /// InvokeIfNecessary. Exceptions from the first two sources are swallowed, and exceptions
        /// from the sidecar reach the caller.
        /// </summary>
        async Task<bool> TryToLoadExistingThumbnailAsync(ClipPanel clipPanel, string thumbnailPath, string clipPath)
        {
            if (clipPath == "fade")
            {
                NetUtilities.InvokeIfNecessary(new Action(() =>
                {
                    clipPanel.Thumbnail = Onyx_Preset.DefaultThumbnailSource;
                    clipPanel.HasThumbnail = true;
                }));
            }
            try
            {
                if (!string.IsNullOrEmpty(thumbnailPath) && File.Exists(thumbnailPath))
                {
                    var result = AlternateStreams.LoadImage(thumbnailPath);
                    if (result != null)
                    {
                        NetUtilities.InvokeIfNecessary(new Action(() =>
                        {
                            clipPanel.Thumbnail = result;
                            clipPanel.HasThumbnail = true;
                        }));

                        return true;
                    }
                }
            }
            catch { }
            try
            {
                if (AlternateStreams.HasWelledexThumbnail(clipPath))
                {
                    var result = await AlternateStreams.LoadWelledexThumbnailAsync(clipPath);
                    if (result != null)
                    {
                        NetUtilities.InvokeIfNecessary(new Action(() =>
                        {
                            clipPanel.Thumbnail = result;
                            clipPanel.HasThumbnail = true;
                        }));

                        return true;
                    }
                }
            }
            catch { }
            if (File.Exists(clipPath + ".Thumbnail"))
            {
                var thumbnailImage = AlternateStreams.LoadImage(clipPath + ".Thumbnail");
                if (thumbnailImage != null)
                {
                    NetUtilities.InvokeIfNecessary(new Action(() =>
                    {
                        clipPanel.Thumbnail = thumbnailImage;
                        clipPanel.HasThumbnail = true;
                    }));

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Deletion is delayed by at least 10 seconds, checked once per worker pass. Because
        /// SortedDictionary.Add is used, queuing a path that is already pending throws
        /// ArgumentException back to the caller.
        /// </summary>
        public void DeferedDeleteThumbnail(string path)
        {
            lock (_deletingThumbnails) _deletingThumbnails.Add(path, DateTime.Now);
            ThumbnailEvents[(int)ThumbnailEventTypes.DeferredDeleted].Set();
        }
        /// <summary>
        /// The thumbnail file is expected to appear later. The worker checks for it on each pass
        /// and gives all the listed clips the same path.
        /// </summary>
        public void AddDeferedThumbnail(ClipModel[] clips, string thumbnailPath)
        {
            lock (_deferedThumbnails) _deferedThumbnails.Add(new DeferedThumbnail() { Clips = clips, ThumbnailPath = thumbnailPath, Time = DateTime.Now });
            ThumbnailEvents[(int)ThumbnailEventTypes.DeferedAdded].Set();
        }
        /// <summary>
        /// Each pass runs three jobs in order: deferred thumbnails, delayed deletes, and then a
        /// batch of up to 10 panel requests.
        /// </summary>
        async void Thread(object state)
        {
            while (!exit)
            {
                // Blocks until any event is set or a second passes, so time-based passes still run.
                // Because the events are auto-reset, signals that arrive while a pass is running
                // collapse into one wake-up.
                WaitHandle.WaitAny(ThumbnailEvents, 1000);
                ThumbnailRequest[] clips;
                DeferedThumbnail[] defered = null;
                // Works on a copy while tracking the list position in index. Example: the list is
                // [A ready, B waiting 3 s, C waiting 9 s]. A is removed at index 0 and B moves to
                // 0. B is kept, so index becomes 1. C has expired and is removed at index 1.
                lock (_deferedThumbnails) defered = _deferedThumbnails.ToArray();
                try
                {
                    int index = 0;
                    foreach (var item in defered)
                    {
                        bool remove = false;
                        if (File.Exists(item.ThumbnailPath))
                        {
                            // Dispatcher.Invoke is synchronous, so the worker waits until every
                            // clip has taken the new path on the UI thread.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (var clip in item.Clips) clip.SetThumbnail(item.ThumbnailPath, true);
                            }), DispatcherPriority.Normal);
                            remove = true;
                        }
                        if (!remove)
                        {
                            var span = DateTime.Now - item.Time;
                            // A thumbnail file that hasn't appeared is retried for up to 8 seconds
                            // of passes, then dropped without being applied.
                            if (span.TotalSeconds <= 8)
                            {
                                index++;
                                continue;
                            }
                        }
                        lock (_deferedThumbnails) _deferedThumbnails.RemoveAt(index);
                    }
                }
                catch { }
                try
                {
                    List<string> removing = new List<string>();
                    lock (_deletingThumbnails)
                    {
                        // Iterates a copy because entries are removed from the dictionary inside
                        // the loop.
                        foreach (var item in _deletingThumbnails.ToArray())
                        {
                            var span = DateTime.Now - item.Value;
                            if (span.TotalSeconds > 10)
                            {
                                removing.Add(item.Key);
                                _deletingThumbnails.Remove(item.Key);
                            }
                        }
                    }
                    // Deletion happens outside the lock. An exception stops the rest of this
                    // pass's deletions, and those paths have already left the dictionary, so they
                    // are not tried again.
                    foreach (var fn in removing) if (File.Exists(fn)) File.Delete(fn);
                }
                catch { }
                lock (_clips)
                {
                    // Takes at most 10 requests from the front of the queue in FIFO order. With 25
                    // queued, 10 are handled now and 15 remain for the re-signal at the end.
                    clips = _clips.Take(10).ToArray();
                    for (int i = 0; i < clips.Length; i++) _clips.RemoveAt(0);
                }
                if (clips.Length > 0)
                {
                    List<KeyValuePair<ClipPanel, ImageSource>> res = new List<KeyValuePair<ClipPanel, ImageSource>>();
                    foreach (var item in clips.ToArray())
                    {
                        bool hasthumb = true;
                        // A request with its own thumbnail path is always processed. One without a
                        // path is skipped when the panel already shows a thumbnail.
                        if (string.IsNullOrEmpty(item.ThumbnailPath)) hasthumb = !item.ClipPanel.HasThumbnail;
                        if (hasthumb)
                        {
                            try
                            {
                                if (!await TryToLoadExistingThumbnailAsync(item.ClipPanel, item.ThumbnailPath, item.ClipPath))
                                {
                                    // For these files, an updated thumbnail is asked for and
                                    // loading is tried again. Only if that fails is a thumbnail
                                    // rendered, and the render runs on the dispatcher thread.
                                    if (item.ClipPath.GetFileExtension().Contains("cgxml"))
                                    {
                                        PageUtilities.UpdateNtkThumbnail(item.ClipPath);
                                        if (await TryToLoadExistingThumbnailAsync(item.ClipPanel, item.ThumbnailPath, item.ClipPath))
                                        {
                                            // The retry already put the image on the panel, so
                                            // nothing is added to res.
                                            continue;
                                        }
                                        else
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                res.Add(new KeyValuePair<ClipPanel, ImageSource>(item.ClipPanel, PageUtilities.RenderThumbnail(item.ClipPath, 210, 118)));
                                            }), DispatcherPriority.Normal);
                                        }
                                    }
                                    else
                                    {
                                        // Other file types get a generated image from the file
                                        // browsers' ThumbnailGenerator. A null result is ignored
                                        // when the results are applied.
                                        res.Add(new KeyValuePair<ClipPanel, ImageSource>(item.ClipPanel, await Components.UI.FileBrowsers.ThumbnailGenerator.GenerateThumbnail_DontUseMe_LegacyAsync(item.ClipPath, 210)));
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (var item in res)
                        {
                            // A panel that got a thumbnail in the meantime keeps it, and null
                            // results are skipped.
                            if (item.Value != null && !item.Key.HasThumbnail)
                            {
                                item.Key.HasThumbnail = true;
                                item.Key.Thumbnail = item.Value;
                            }
                        }
                    }), DispatcherPriority.Normal);
                    // Sets the event again when requests remain, so the next wait returns at once
                    // instead of after the one-second timeout.
                    lock (_clips) if (_clips.Count > 0) ThumbnailEvents[(int)ThumbnailEventTypes.ClipAdded].Set();
                }
            }
        }
        /// <summary>
        /// Pending panel requests in arrival order. Every access locks the list itself.
        /// </summary>
        List<ThumbnailRequest> _clips = new List<ThumbnailRequest>();
        /// <summary>
        /// Paths waiting to be deleted, each mapped to the time the deletion was requested.
        /// </summary>
        SortedDictionary<string, DateTime> _deletingThumbnails = new SortedDictionary<string, DateTime>();
        List<DeferedThumbnail> _deferedThumbnails = new List<DeferedThumbnail>();
        AutoResetEvent[] ThumbnailEvents = new AutoResetEvent[(int)ThumbnailEventTypes.NumberOfThumbnailEvents];
        /// <summary>
        /// Set by the Exit handler on the UI thread and read by the worker loop.
        /// </summary>
        private bool exit;
    }
    /// <summary>
    /// A value type, so each queued request is a copy of the data given to Add.
    /// </summary>
    public struct ThumbnailRequest
    {
        public int ClipId { get; set; }

        public ClipPanel ClipPanel { get; set; }

        public string ClipPath { get; set; }

        public string ThumbnailPath { get; set; }

        public bool FromPopup { get; set; }
    }
    public class DeferedThumbnail
    {
        public ClipModel[] Clips { get; set; }
        public string ThumbnailPath { get; set; }
        /// <summary>
        /// When the request was queued. It is measured against the 8-second window for the file to
        /// appear.
        /// </summary>
        public DateTime Time { get; set; }
    }
}
