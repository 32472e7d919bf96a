// Replacement for the Windows Script Host object model's shortcut (IWshRuntimeLibrary), written from its callers: the COM reference is not built here.
namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A shortcut (.lnk) file as Windows reads it.
    /// </summary>
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        string Arguments { get; set; }

        /// <summary>
        /// Writes the shortcut file.
        /// </summary>
        void Save();
    }
}
