using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Framework.UI;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// Makes the thumbnails of the browser's files and of the bins' items (IThumbnail) on a thread
    /// of its own, in the order they are asked for. A file's thumbnail is the .png of the same name
    /// beside it, else the picture itself for a still; an item that renders its own (HasCustomRender)
    /// is asked to; video thumbnails come from the engine, which is not here, so those files keep
    /// none.
    /// </summary>
    public static class ThumbnailGenerator
    {
        /// <summary>
        /// The browser's thumbnail width; the height follows the picture.
        /// </summary>
        private const int ThumbnailWidth = 210;

        private static readonly string[] ms_stillExtensions = { ".bmp", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".ico", ".jxr", ".wdp" };

        private static readonly BlockingCollection<IThumbnail> ms_requests = new BlockingCollection<IThumbnail>();

        private static readonly Lazy<Thread> ms_thread = new Lazy<Thread>(() =>
        {
            var thread = new Thread(Run) { IsBackground = true, Name = "Media browser thumbnails" };
            thread.Start();
            return thread;
        });

        /// <summary>
        /// Queues the item's thumbnail; its IconImageSource is set once made. A browser file that
        /// already has one keeps it; a bin item's is made again, and cleared when its file gives
        /// none.
        /// </summary>
        public static void Add(IThumbnail item)
        {
            if (item == null || (item is FileIconSource && string.IsNullOrEmpty(item.ThumbnailFile)))
            {
                return;
            }
            _ = ms_thread.Value;
            ms_requests.Add(item);
        }

        /// <summary>
        /// The file's thumbnail, width pixels wide, made on a pool thread from the same picture as
        /// the browser's (027's DDR clips ask for it); null when the file has none.
        /// </summary>
        public static Task<ImageSource> GenerateThumbnail_DontUseMe_LegacyAsync(string path, int width)
        {
            return Task.Run(() =>
            {
                string source = ThumbnailSource(path);
                if (source == null)
                {
                    return (ImageSource)null;
                }
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    bitmap.DecodePixelWidth = width;
                    bitmap.UriSource = new Uri(source, UriKind.Absolute);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return bitmap;
                }
                catch (Exception)
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// A thumbnail xres pixels wide of the file, made at once on the calling thread (031's
        /// media sources ask for it): from the picture ThumbnailSource gives, else null.
        /// </summary>
        public static BitmapSource GenerateThumbnail_DontUseMe_Legacy(string file, int xres)
        {
            string source = ThumbnailSource(file);
            if (source == null)
            {
                return null;
            }
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.DecodePixelWidth = xres;
            bitmap.UriSource = new Uri(source, UriKind.Absolute);
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// The picture a file's thumbnail is made from, or null when it has none.
        /// </summary>
        internal static string ThumbnailSource(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }
            string png = Path.ChangeExtension(file, ".png");
            if (!string.Equals(png, file, StringComparison.OrdinalIgnoreCase) && File.Exists(png))
            {
                return png;
            }
            return ms_stillExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()) && File.Exists(file) ? file : null;
        }

        private static void Run()
        {
            foreach (IThumbnail item in ms_requests.GetConsumingEnumerable())
            {
                var file = item as FileIconSource;
                if (file != null && (file.Ctoken.IsCancellationRequested || file.IconImageSource != null))
                {
                    continue;
                }
                try
                {
                    if (item.HasCustomRender)
                    {
                        item.CustomRender(ThumbnailWidth, ThumbnailWidth * 9 / 16);
                        continue;
                    }
                    string source = ThumbnailSource(item.ThumbnailFile);
                    if (source == null)
                    {
                        if (file == null)
                        {
                            item.IconImageSource = null;
                        }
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
