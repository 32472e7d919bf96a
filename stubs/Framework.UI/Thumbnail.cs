// Replacement for Framework.UI's file thumbnail, written from its callers.
using System.ComponentModel;
using System.Windows.Media;

namespace Framework.UI
{
    /// <summary>
    /// The thumbnail of one file (a grab, a clip), as a notification shows it: the thumbnail
    /// generator makes its image from the file, or the caller sets IconImageSource itself.
    /// </summary>
    public class Thumbnail : IThumbnail, INotifyPropertyChanged
    {
        private ImageSource m_iconImageSource;

        public Thumbnail()
        {
        }

        /// <summary>
        /// The thumbnail of the file; with cacheThumbnails the image made is kept beside the
        /// others so it is not made again.
        /// </summary>
        public Thumbnail(string filename, bool cacheThumbnails = false)
        {
            Filename = filename;
            CacheThumbnails = cacheThumbnails;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Filename { get; }

        public string ThumbnailFile => Filename;

        public bool CacheThumbnails { get; }

        public ImageSource IconImageSource
        {
            get { return m_iconImageSource; }
            set
            {
                m_iconImageSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IconImageSource)));
            }
        }

        public bool HasCustomRender => false;

        public bool CustomRender(int xres, int yres)
        {
            return false;
        }
    }
}
