using Components.UI.Config;

namespace Components.UI.DDR.Interfaces
{
    /// <summary>
    /// A clip on the clipboard ("ZennoNia.IxteZo.Clip") that a frame buffer can take.
    /// </summary>
    public interface IFrameBufferClipboardItem
    {
        string Path { get; }

        DirectoryProperties.ShortcutType Type { get; }
    }
}
