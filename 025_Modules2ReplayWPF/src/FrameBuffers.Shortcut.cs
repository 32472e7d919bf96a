using Components.UI.FileBrowsers;

namespace Modules2.Replay.WPF
{
    public partial class FrameBuffers
    {
        /// <summary>
        /// The file that a Windows shortcut (.lnk) points at (017's shortcut reader); the shortcut's
        /// own path when it cannot be read.
        /// </summary>
        private static string GetShortcutTargetFile(string lnk)
        {
            LnkFileDetails details = new LnkFileDetails(lnk);
            return details.IsValid && !string.IsNullOrEmpty(details.TargetPath) ? details.TargetPath : lnk;
        }
    }
}
