// Replacement for Framework.UI's clip side streams (AlternateStreams), written from its callers.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Framework.UI
{
    /// <summary>
    /// The product keeps data beside a media file in NTFS streams named "WELLEDEX_..." (thumbnail,
    /// transcode path, recorded angles); on other drives it writes "file.WELLEDEX_..." instead.
    /// </summary>
    public static partial class AlternateStreams
    {
        /// <summary>
        /// "file:name" when the file has that stream, else "file.name" when that file exists, else
        /// null.
        /// </summary>
        public static string GetWelledexStreamPath(string path, string streamName)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            try
            {
                if (FileStreamSearcher.GetStreams(path).Contains(streamName))
                    return path + ":" + streamName;
            }
            catch (Exception) { } // no stream listing off Windows
            string sidecar = path + "." + streamName;
            return File.Exists(sidecar) ? sidecar : null;
        }

        /// <summary>
        /// The path of another stream kept beside a media file (the recorders' "NTK_..." streams,
        /// such as the audio level a file was recorded at), found as GetWelledexStreamPath finds
        /// it: "file:name", else "file.name", else null.
        /// </summary>
        public static string GetNtkStreamPath(string path, string streamName)
        {
            return GetWelledexStreamPath(path, streamName);
        }

        public static bool HasWelledexThumbnail(string path)
        {
            return GetWelledexStreamPath(path, "WELLEDEX_Thumbnail") != null;
        }

        public static Task<BitmapSource> LoadWelledexThumbnailAsync(string path)
        {
            return Task.Run(() =>
            {
                string thumbnail = GetWelledexStreamPath(path, "WELLEDEX_Thumbnail");
                return thumbnail == null ? null : LoadImage(thumbnail);
            });
        }

        /// <summary>
        /// Decodes the picture in the file (or stream); frozen, so any thread can use it. Null when
        /// there is nothing to read.
        /// </summary>
        public static BitmapSource LoadImage(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (stream.Length == 0) return null;
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
