// Replacement for the Windows Script Host object model's shortcut (IWshRuntimeLibrary), written from its callers: the COM reference is not built here.
namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A shortcut (.lnk) file as Windows reads it.
    /// </summary>
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; }
        string WorkingDirectory { get; }
        string IconLocation { get; }
        string Arguments { get; }
    }
}
