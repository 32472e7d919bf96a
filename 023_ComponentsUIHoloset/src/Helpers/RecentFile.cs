using System;

namespace Components.UI.Holoset.Helpers
{
    /// <summary>
    /// A file of a recent-files list and when it was last used (now, for a new one).
    /// </summary>
    public class RecentFile
    {
        public RecentFile(string path)
        {
            Path = path;
            LastUse = DateTime.Now;
        }

        public string Path { get; private set; }

        public DateTime LastUse { get; set; }
    }
}
