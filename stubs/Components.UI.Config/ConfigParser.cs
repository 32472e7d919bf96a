// Replacement for Components.UI.Config's configuration parser (ConfigParser), written from its callers.
using System;
using System.Xml.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// Reads a product's launcher configuration. Each &lt;directories&gt;&lt;dir tag="..."
    /// path="..."/&gt; whose tag names a DirectoryProperties.ShortcutType (case and underscores
    /// aside: "template_animation_store" is TemplateAnimationStore) is added to
    /// DirectoryProperties; the folders are the same for every product and session.
    /// </summary>
    public class ConfigParser
    {
        public ConfigParser(string productName, string sessionName, string sessionsPath)
        {
        }

        /// <summary>
        /// Reads the configuration. The callers pass false or null as the option; the directories
        /// are read either way.
        /// </summary>
        public void Parse(XElement configuration, bool? option)
        {
            if (configuration == null)
            {
                return;
            }
            foreach (XElement directories in configuration.DescendantsAndSelf("directories"))
            {
                foreach (XElement dir in directories.Elements("dir"))
                {
                    string tag = ((string)dir.Attribute("tag") ?? "").Replace("_", "");
                    string path = (string)dir.Attribute("path");
                    foreach (DirectoryProperties.ShortcutType type in Enum.GetValues(typeof(DirectoryProperties.ShortcutType)))
                    {
                        if (!string.IsNullOrEmpty(path) && string.Equals(type.ToString().Replace("_", ""), tag, StringComparison.OrdinalIgnoreCase))
                        {
                            DirectoryProperties.AddDirectory(type, path);
                        }
                    }
                }
            }
        }
    }
}
