namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// How deep a folder given to the browser is shown: only its own files and those of its
    /// subfolders under one side-bar location (media locations, recent folders, the session's
    /// recordings), or with a side-bar location of its own for each of its subfolders.
    /// </summary>
    public enum TreeViewItemNameLevel
    {
        TopLevelFolderOnly,
        TopAndSubLevelFolders
    }
}
