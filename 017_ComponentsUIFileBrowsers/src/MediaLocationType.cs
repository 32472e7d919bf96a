using Components.UI.Config;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// The kinds of side-bar locations: a custom directory is one that the user added (the
    /// browser's media locations), which the side bar's menu can remove.
    /// </summary>
    public static class MediaLocationType
    {
        public const DirectoryProperties.ShortcutType CustomDirectory = DirectoryProperties.ShortcutType.MediaBrowserRecents;
    }
}
