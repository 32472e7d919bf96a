// Replacement for Components.UI.Config's directory table (DirectoryProperties), written from its callers.
using System.Collections.Generic;
using System.IO;

namespace Components.UI.Config
{
    /// <summary>
    /// The folders that the product uses for each kind of content, in order of preference
    /// (ConfigParser fills it from the &lt;directories&gt; of the configuration). A folder is given
    /// with its trailing separator, so callers may append a name to it.
    /// </summary>
    public static class DirectoryProperties
    {
        public enum ShortcutType
        {
            Root,
            CONFIG,
            Addon,
            TemplateAnimationStore,
            TemplateAnimationBuffer
        }

        private static readonly object ms_lock = new object();
        private static readonly Dictionary<ShortcutType, List<string>> ms_directories = new Dictionary<ShortcutType, List<string>>();

        /// <summary>
        /// Adds a folder for a kind of content; a folder already listed is not added again.
        /// </summary>
        internal static void AddDirectory(ShortcutType type, string path)
        {
            lock (ms_lock)
            {
                if (!ms_directories.TryGetValue(type, out List<string> paths))
                {
                    paths = new List<string>();
                    ms_directories.Add(type, paths);
                }
                if (!paths.Contains(path))
                {
                    paths.Add(path);
                }
            }
        }

        /// <summary>
        /// A copy of the folders of the kind, in order; empty when none are known.
        /// </summary>
        public static List<string> GetDirectories(ShortcutType type)
        {
            lock (ms_lock)
            {
                return ms_directories.TryGetValue(type, out List<string> directories) ? new List<string>(directories) : new List<string>();
            }
        }

        /// <summary>
        /// The first folder of the kind, or "" when none is known.
        /// </summary>
        public static string GetFirstDirectory(ShortcutType type)
        {
            List<string> directories = GetDirectories(type);
            return directories.Count > 0 ? directories[0] : string.Empty;
        }

        /// <summary>
        /// The full path of the first file <paramref name="relativePath"/> that exists under a
        /// folder of the kind, or "" when no folder holds it.
        /// </summary>
        public static string GetPathContaining(ShortcutType type, string relativePath)
        {
            foreach (string directory in GetDirectories(type))
            {
                string path = Path.Combine(directory, relativePath);
                if (File.Exists(path))
                {
                    return Path.GetFullPath(path);
                }
            }
            return string.Empty;
        }
    }
}
