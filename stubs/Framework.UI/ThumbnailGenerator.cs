// Stand-in for Framework.UI's thumbnail renderer: the native video engine that decodes media files is not here.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Framework.UI
{
    public static class ThumbnailGenerator
    {
        private static readonly string[] ms_pictureExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

        /// <summary>
        /// A thumbnail width pixels wide of the file: pictures are scaled; media files need the
        /// engine's decoder, so they give null.
        /// </summary>
        public static Task<ImageSource> GenerateThumbnail_DontUseMe_LegacyAsync(string path, int width)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path) || !ms_pictureExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
                    return (ImageSource)null;

                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = width;
                image.UriSource = new Uri(path, UriKind.Absolute);
                image.EndInit();
                image.Freeze();
                return (ImageSource)image;
            });
        }
    }
}
