// Replacement for Framework.UI's path helper (GetFileNameWithoutExtension), written from its callers.
using System.IO;

namespace Framework.UI
{
    public static class PathExtensions
    {
        /// <summary>
        /// The file name of a path without its folder and extension.
        /// </summary>
        public static string GetFileNameWithoutExtension(this string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }
    }
}
