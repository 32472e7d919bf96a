/*
 * A single background worker loads or generates thumbnails for media files queued through Add. The
 * singleton's constructor starts that thread and hooks application exit. Add appends a request
 * under a lock and signals an event. The thread takes all pending requests and keeps only the last
 * one per clip id. For each, it tries an alternate-stream thumbnail, then a ".Thumbnail" file
 * beside the clip, and otherwise generates one. Results are applied to the models in one
 * dispatcher call. The static helpers load image files and recognise the placeholder images.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Framework.UI;

namespace Components.UI.Ext
{
    /// <summary>
    /// A snapshot of one queued request. ClipId is the key used for de-duplication.
    /// </summary>
    public struct ThumbnailRequest
    {
        public int ClipId { get; set; }
        public MediaFileModel MediaFileModel { get; set; }
        public string ClipPath { get; set; }
    };

    public class ThumbnailGenerator
    {
        /// <summary>
        /// The values double as indexes into ThumbnailEvents. NumberOfThumbnailEvents sets the
        /// array length, which is 2.
        /// </summary>
        private enum ThumbnailEventTypes
        {
            ClipAdded = 0,
            ThreadExit,
            NumberOfThumbnailEvents
        };

        /// <summary>
        /// These shared placeholder images are compared by reference in IsDefaultThumbnail.
        /// </summary>
        public static readonly ImageSource VideoThumbnail = new BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/Video.bmp", UriKind.Absolute));
        public static readonly ImageSource AudioThumbnail = new BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/Audio.bmp", UriKind.Absolute));
        public static readonly ImageSource StillThumbnail = new BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/Still.bmp", UriKind.Absolute));
        public static readonly ImageSource DefaultThumbnail = new BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/DefaultNdiThumbnail.png", UriKind.Absolute));

        bool m_exit = false;

        public static ThumbnailGenerator Instance { get; private set; }
        /// <summary>
        /// The singleton is built on first use of the type. This needs Application.Current to
        /// exist, because the constructor subscribes to its Exit event.
        /// </summary>
        static ThumbnailGenerator() {
            Instance = new ThumbnailGenerator();
        }

        List<ThumbnailRequest> m_ThumbRequestList = new List<ThumbnailRequest>();
        /// <summary>
        /// The worker waits on both events at once: ClipAdded for new work and ThreadExit for
        /// shutdown.
        /// </summary>
        AutoResetEvent[] ThumbnailEvents = new AutoResetEvent[(int)ThumbnailEventTypes.NumberOfThumbnailEvents];

        private ThumbnailGenerator()
        {
            for(int i = 0; i < (int)ThumbnailEventTypes.NumberOfThumbnailEvents; i++)
            {
                ThumbnailEvents[i] = new AutoResetEvent(false);
            }

            // Setting m_exit and then ThreadExit wakes a waiting worker, so the loop condition is
            // re-checked and the loop ends.
            Application.Current.Exit += (s, e) =>
            {
                m_exit = true;
                ThumbnailEvents[(int)ThumbnailEventTypes.ThreadExit].Set(); //awaken the thumbnail thread on exit to make it exit
            };
            System.Threading.Thread tr = new System.Threading.Thread(Thread);
            // As a background thread it does not keep the process alive.
            tr.IsBackground = true;
            tr.Start();
        }

        static public bool IsDefaultThumbnail(ImageSource thumbnail)
        {
            // This is a reference comparison. Only the Video, Audio and Still images count, not
            // DefaultThumbnail.
            return thumbnail == VideoThumbnail || thumbnail == AudioThumbnail || thumbnail == StillThumbnail;
        }

        static public ImageSource LoadImage(string path)
        {
            try
            {
                // The whole file is read into memory first. OnLoad caching decodes immediately, so
                // the bitmap survives the disposal of both streams.
                using (FileStream fs = ExtNativeMethods.CreateFileStream(path, FileAccess.Read, FileMode.Open, FileShare.Read))
                {
                    byte[] imageData = new byte[fs.Length];
                    fs.Read(imageData, 0, imageData.Length);
                    using (MemoryStream ms = new MemoryStream(imageData))
                    {
                        BitmapFrame bitmapFrame = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        // Freezing lets the bitmap be used from threads other than the worker.
                        bitmapFrame?.Freeze();
                        return bitmapFrame;
                    }
                }
            }
            catch
            {
                // Ignore errors
                return null;
            }
        }

        public bool Add(MediaFileModel media)
        {
            // A null model or empty path is rejected with false, and nothing is queued.
            if (media == null || string.IsNullOrEmpty(media.Path))
            {
                return false;
            }
            lock (m_ThumbRequestList)
            {
                var newRequest = new ThumbnailRequest();
                newRequest.ClipId = media.Id;
                newRequest.MediaFileModel = media;
                newRequest.ClipPath = media.Path;
                m_ThumbRequestList.Add(newRequest);
            }
            // The event is set outside the lock. Several Adds before the worker wakes are still
            // picked up in one batch.
            ThumbnailEvents[(int)ThumbnailEventTypes.ClipAdded].Set();
            return true;
        }

        /// <summary>
        /// Returns true once a thumbnail has been assigned to the model. The alternate stream is
        /// tried before the sidecar file, and errors from the first source fall through to the
        /// second.
        /// </summary>
        private async Task<bool> TryToLoadExistingThumbnailAsync(MediaFileModel mediaFile, string clipPath)
        {
            try
            {
                if (AlternateStreams.HasWelledexThumbnail(clipPath))
                {
                    BitmapSource thumbnail = await AlternateStreams.LoadWelledexThumbnailAsync(clipPath);
                    if (thumbnail != null)
                    {
                        // The model's properties are set through InvokeIfNecessary rather than
                        // directly on the worker thread.
                        NetUtilities.InvokeIfNecessary(() => {
                            mediaFile.MediaThumb = thumbnail;
                            mediaFile.HasThumbnail = true;
                        });
                        return true;
                    }
                }
            }
            catch
            {
            }

            // The sidecar path is the clip path with ".Thumbnail" appended. LoadImage returns null
            // on any read or decode error, which counts as not found.
            if (File.Exists(clipPath + ".Thumbnail"))
            {
                ImageSource thumbnail = LoadImage(clipPath + ".Thumbnail");
                if (thumbnail != null)
                {
                    NetUtilities.InvokeIfNecessary(() => {
                        mediaFile.MediaThumb = thumbnail;
                        mediaFile.HasThumbnail = true;
                    });
                    return true;
                }
            }
            return false;
        }

        async void Thread(object state)
        {
            while (!m_exit)
            {
                WaitHandle[] HandlesToWaitOn = ThumbnailEvents;
                // The call returns when either event is signalled, and an AutoResetEvent resets
                // itself when it releases the wait.
                WaitHandle.WaitAny(HandlesToWaitOn);

                ThumbnailRequest[] requestList;
                lock(m_ThumbRequestList)
                {
                    // Under the lock, the queue is copied and then emptied by removing that many
                    // entries from the front.
                    requestList = m_ThumbRequestList.ToArray();
                    for (int i = 0; i < requestList.Length; i++)
                        m_ThumbRequestList.RemoveAt(0);
                }

                // A wake with no queued work, such as the exit signal, skips straight back to the
                // loop test.
                if (requestList.Length == 0)
                    continue;
                List<KeyValuePair<MediaFileModel, ImageSource>> res = new List<KeyValuePair<MediaFileModel, ImageSource>>();
                //remove requests for same mediaFileModel, because in that case new thumbnail overwrites previously generated
                foreach (var kv in requestList.GroupBy(x => x.ClipId).Select(x => x.Last()).ToArray())
                {
                    bool bDone = true;
                    // A model whose Thumbnail is set is always processed. Otherwise it is
                    // processed only while HasThumbnail is false.
                    if (kv.MediaFileModel.Thumbnail == null)
                        bDone = !kv.MediaFileModel.HasThumbnail;

                    if (bDone)
                    {
                        try
                        {
                            // Only generated thumbnails go into res. Loaded ones were already
                            // assigned inside TryToLoadExistingThumbnailAsync. Failures for one
                            // item are swallowed, and the rest of the batch continues.
                            if (!await TryToLoadExistingThumbnailAsync(kv.MediaFileModel, kv.ClipPath))
                                res.Add(new KeyValuePair<MediaFileModel, ImageSource>(kv.MediaFileModel, await Components.UI.FileBrowsers.ThumbnailGenerator.GenerateThumbnail_DontUseMe_LegacyAsync(kv.ClipPath, 118)));
                        }
                        catch
                        {
                        }
                    }
                }
                //invoke only once
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    foreach (var cr in res)
                    {
                        if (cr.Value != null)
                        {
                            // A model that already has a thumbnail by the time this runs keeps it,
                            // and the null results from failed generation are dropped.
                            if (!cr.Key.HasThumbnail)
                            {
                                cr.Key.HasThumbnail = true;
                                cr.Key.MediaThumb = cr.Value; 
                            }
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);

                lock (m_ThumbRequestList)
                {
                    // Requests queued during processing re-signal ClipAdded, so the next wait
                    // returns at once.
                    if (m_ThumbRequestList.Count > 0)
                        ThumbnailEvents[(int)ThumbnailEventTypes.ClipAdded].Set();
                }
            }
        }

        static public Task<BitmapSource> GenerateThumbnailInternalAsync(string filename , int xres, int yres, bool invoke = false)
        {
            // Generation runs on a thread-pool task through the legacy generator, using filename
            // and xres.
            return System.Threading.Tasks.Task.Factory.StartNew(() => Components.UI.FileBrowsers.ThumbnailGenerator.GenerateThumbnail_DontUseMe_Legacy(filename, xres));
        }
    }
}
