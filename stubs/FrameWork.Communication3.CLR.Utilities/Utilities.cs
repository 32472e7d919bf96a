// Stand-in for FrameWork.Communication3.CLR's utilities: the engine's native messaging is not here.
namespace FrameWork.Communication3.CLR
{
    public static class Utilities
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
