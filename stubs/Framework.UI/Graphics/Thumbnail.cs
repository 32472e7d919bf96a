// Replacement for Framework.UI.Graphics' Thumbnail (the picture of a notification), written from its callers.
namespace Framework.UI.Graphics
{
    /// <summary>
    /// The picture shown beside a notification: an icon, or the file the message names.
    /// </summary>
    public class Thumbnail
    {
        public Thumbnail()
        {
        }

        public Thumbnail(string fileLocation)
        {
            FileLocation = fileLocation;
        }

        public string FileLocation { get; }
        public System.Windows.Media.ImageSource IconImageSource { get; set; }
    }
}
