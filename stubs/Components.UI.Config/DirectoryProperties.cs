// Replacement for Components.UI.Config's directory table (DirectoryProperties), written from its callers.
using System.Collections.Generic;

namespace Components.UI.Config
{
    /// <summary>
    /// The folders that the product's configuration names for each kind of content, in the order
    /// they were given (ConfigParser fills it from the &lt;directories&gt; of the configuration).
    /// </summary>
    public static class DirectoryProperties
    {
        public enum ShortcutType
        {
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
        /// The first folder given for a kind of content, or "" when the configuration names none.
        /// </summary>
        public static string GetFirstDirectory(ShortcutType type)
        {
            lock (ms_lock)
            {
                return ms_directories.TryGetValue(type, out List<string> paths) && paths.Count > 0 ? paths[0] : "";
            }
        }
    }
}
