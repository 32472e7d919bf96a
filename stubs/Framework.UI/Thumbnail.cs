// Replacement for Framework.UI's Thumbnail (the picture of a notification), written from its callers.
namespace Framework.UI
{
    /// <summary>
    /// The picture shown beside a notification: an icon, or the file the message names.
    /// </summary>
    public class Thumbnail
    {
        public Thumbnail()
        {
        }

        /// <summary>
        /// The picture of the file; cacheThumbnail asks that the picture made from it be kept, and
        /// this replacement makes none.
        /// </summary>
        public Thumbnail(string fileLocation, bool cacheThumbnail = false)
        {
            FileLocation = fileLocation;
        }

        public string FileLocation { get; }
        public System.Windows.Media.ImageSource IconImageSource { get; set; }
    }
}
