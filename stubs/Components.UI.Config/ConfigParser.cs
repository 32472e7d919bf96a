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
        public ConfigParser(string productName, string sessionName, string sessionsPath = null)
        {
        }

        /// <summary>
        /// The product's build number: the build field of the version that the product's
        /// assemblies share (as Framework.UI.Admin's BuildNumber).
        /// </summary>
        public int BuildNumber
        {
            get { return typeof(ConfigParser).Assembly.GetName().Version?.Build ?? 0; }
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
                    // By name, so that a kind known under two names is found under either.
                    foreach (string name in Enum.GetNames(typeof(DirectoryProperties.ShortcutType)))
                    {
                        if (!string.IsNullOrEmpty(path) && string.Equals(name.Replace("_", ""), tag, StringComparison.OrdinalIgnoreCase))
                        {
                            DirectoryProperties.AddDirectory((DirectoryProperties.ShortcutType)Enum.Parse(typeof(DirectoryProperties.ShortcutType), name), path);
                        }
                    }
                }
            }
        }
    }
}
