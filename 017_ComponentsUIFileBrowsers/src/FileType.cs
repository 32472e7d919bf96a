namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// A kind of media file that the browser moves and deletes together with its companions: with
    /// <see cref="pngicon"/> its thumbnail, the .png of the same name beside it; with
    /// <see cref="directoryname"/> ("#basename#" stands for the file's name without extension) a
    /// folder of its own beside it. With <see cref="dontAllowRename"/> a file that has its .png
    /// cannot be renamed from the browser (live sets). Made from the file browser settings'
    /// Components.UI.Config.FileType.
    /// </summary>
    public class FileType
    {
        public readonly string suffix;
        public readonly string directoryname;
        public readonly bool pngicon;
        public readonly bool dontAllowRename;

        public FileType(string suffix, string directoryname, bool pngicon, bool dontAllowRename)
        {
            this.suffix = suffix;
            this.directoryname = directoryname;
            this.pngicon = pngicon;
            this.dontAllowRename = dontAllowRename;
        }
    }
}
