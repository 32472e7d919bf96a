// Replacement for Components.UI.Config's file type (FileType), written from its callers.
namespace Components.UI.Config
{
    /// <summary>
    /// A kind of media file that has companions, as the file browser settings list it: with
    /// <see cref="pngicon"/> its thumbnail is the .png of the same name beside it, and
    /// <see cref="directoryname"/> ("#basename#" stands for the file's name without extension)
    /// names a folder of its own beside it.
    /// </summary>
    public class FileType
    {
        public string suffix;
        public string directoryname;
        public bool pngicon;

        public FileType(string suffix, string directoryname, bool pngicon)
        {
            this.suffix = suffix;
            this.directoryname = directoryname;
            this.pngicon = pngicon;
        }
    }
}
