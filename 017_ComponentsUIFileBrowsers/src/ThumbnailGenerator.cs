using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// Makes the browser's thumbnails on a thread of its own, in the order they are asked for. A
    /// file's thumbnail is the .png of the same name beside it, else the picture itself for a
    /// still; video thumbnails come from the engine, which is not here, so those files keep none.
    /// </summary>
    public static class ThumbnailGenerator
    {
        /// <summary>
        /// The browser's thumbnail width; the height follows the picture.
        /// </summary>
        private const int ThumbnailWidth = 210;

        private static readonly string[] ms_stillExtensions = { ".bmp", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".ico", ".jxr", ".wdp" };

        private static readonly BlockingCollection<FileIconSource> ms_requests = new BlockingCollection<FileIconSource>();

        private static readonly Lazy<Thread> ms_thread = new Lazy<Thread>(() =>
        {
            var thread = new Thread(Run) { IsBackground = true, Name = "Media browser thumbnails" };
            thread.Start();
            return thread;
        });

        /// <summary>
        /// Queues the item's thumbnail; its IconImageSource is set once made.
        /// </summary>
        public static void Add(FileIconSource item)
        {
            if (item == null || string.IsNullOrEmpty(item.ThumbnailFile))
            {
                return;
            }
            _ = ms_thread.Value;
            ms_requests.Add(item);
        }

        /// <summary>
        /// The picture a file's thumbnail is made from, or null when it has none.
        /// </summary>
        internal static string ThumbnailSource(string file)
        {
            string png = Path.ChangeExtension(file, ".png");
            if (!string.Equals(png, file, StringComparison.OrdinalIgnoreCase) && File.Exists(png))
            {
                return png;
            }
            return ms_stillExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()) && File.Exists(file) ? file : null;
        }

        private static void Run()
        {
            foreach (FileIconSource item in ms_requests.GetConsumingEnumerable())
            {
                if (item.Ctoken.IsCancellationRequested || item.IconImageSource != null)
                {
                    continue;
                }
                try
                {
                    string source = ThumbnailSource(item.ThumbnailFile);
                    if (source == null)
                    {
                        continue;
                    }
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = item.CacheThumbnails ? BitmapCacheOption.OnLoad : BitmapCacheOption.None;
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    bitmap.DecodePixelWidth = ThumbnailWidth;
                    bitmap.UriSource = new Uri(source, UriKind.Absolute);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    item.IconImageSource = bitmap;
                }
                catch (Exception)
                {
                    // A file that cannot be decoded keeps no thumbnail.
                }
            }
        }
    }
}
