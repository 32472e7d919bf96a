// Stand-in for FrameWork.Communication3.CLR's utilities: the engine's native messaging is not here.
namespace FrameWork.Communication3.CLR
{
    /// <summary>
    /// Internal, and shown only to the programs that call it (see the project file): many parts
    /// import this namespace together with FrameWork.Win32Utilities and mean that one's Utilities.
    /// </summary>
    internal static class Utilities
    {
        private static string ms_libraryIdentifier = "";

        /// <summary>
        /// The prefix with which the engine names what this program shares with other processes;
        /// nothing is shared here, so the prefix is only kept.
        /// </summary>
        public static void SetLibraryIdentifier(string identifier)
        {
            ms_libraryIdentifier = identifier ?? "";
        }
    }
}
