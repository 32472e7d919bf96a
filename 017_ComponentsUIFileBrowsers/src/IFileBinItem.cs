namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// An item of a media bin: a file the bins show and the browser hands out. Files keep fixed
    /// values for the bin's own settings (index, alias, configure, clear, add, transcode).
    /// </summary>
    public interface IFileBinItem
    {
        string Filename { get; set; }
        string ToolTipText { get; set; }
        string ThumbnailFile { get; set; }
        int Index { get; set; }
        string Alias { get; set; }
        bool HasConfigure { get; set; }
        bool HasClear { get; set; }
        bool HasAdd { get; set; }
        bool HasCustomRender { get; }
        bool CustomRender(int xres, int yres);
        bool NeedsTranscode { get; set; }
        bool IsTranscoding { get; set; }
        bool IsFiltered { get; set; }
    }
}
