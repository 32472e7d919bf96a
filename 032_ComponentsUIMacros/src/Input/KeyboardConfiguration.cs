using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using Components.UI.Config;

namespace Components.UI.Macros.Input
{
    /// <summary>
    /// The product's keyboard commands: each mapping binds a keyboard shortcut to a shortcut
    /// command (and its value), and is shown as a read-only macro of the System Commands folder.
    /// The file is named by the host (KeyboardCfgFilename, from the launcher's keyboard_config)
    /// and looked for in the configuration folders:
    /// <code>
    /// &lt;keyboard&gt;
    ///   &lt;mapping identifier="{guid}" alias="Cut" shortcut="cut" value="" key="X" modifiers="Control" hidden="false" /&gt;
    ///   &lt;reserved key="F4" modifiers="Alt" /&gt;
    /// &lt;/keyboard&gt;
    /// </code>
    /// A reserved key belongs to the program and may not be bound to a macro.
    /// </summary>
    public sealed class KeyboardConfiguration : List<KeyMapping>
    {
        /// <summary>
        /// The file name of the keyboard configuration, relative to a configuration folder; with
        /// none, the product has no keyboard commands.
        /// </summary>
        public static string KeyboardCfgFilename { get; set; }

        public List<KeyMapping> ReservedKeys { get; } = new List<KeyMapping>();

        /// <summary>The engine's input configuration, as 022's TCHDCommand hands it in.</summary>
        public static XElement InputConfiguration { get; private set; }

        public static void SetInputConfiguration(XElement inputConfiguration)
        {
            InputConfiguration = inputConfiguration;
        }

        /// <summary>
        /// Reads the keyboard configuration. Without a file name the configuration is empty; a
        /// named file that no configuration folder holds, or that cannot be read, fails, so that a
        /// later call can try again.
        /// </summary>
        public static bool TryLoad(out KeyboardConfiguration configuration)
        {
            configuration = null;

            if (string.IsNullOrEmpty(KeyboardCfgFilename))
            {
                configuration = new KeyboardConfiguration();
                return true;
            }

            string path = DirectoryProperties.GetPathContaining(DirectoryProperties.ShortcutType.CONFIG, KeyboardCfgFilename);
            if (string.IsNullOrEmpty(path))
                return false;

            try
            {
                configuration = Parse(XElement.Load(path));
                return true;
            }
            catch (Exception)
            {
                configuration = null;
                return false;
            }
        }

        /// <summary>
        /// Builds the configuration from its XML. A mapping without a valid identifier is skipped.
        /// </summary>
        public static KeyboardConfiguration Parse(XElement root)
        {
            var result = new KeyboardConfiguration();

            foreach (XElement element in root.Elements("mapping"))
            {
                if (!Guid.TryParse((string)element.Attribute("identifier"), out Guid identifier))
                    continue;

                result.Add(new KeyMapping
                {
                    Identifier = identifier,
                    Alias = (string)element.Attribute("alias") ?? string.Empty,
                    Shortcut = (string)element.Attribute("shortcut") ?? string.Empty,
                    Value = (string)element.Attribute("value") ?? string.Empty,
                    Key = (string)element.Attribute("key") ?? string.Empty,
                    Modifiers = (string)element.Attribute("modifiers") ?? string.Empty,
                    IsHidden = (bool?)element.Attribute("hidden") ?? false
                });
            }

            foreach (XElement element in root.Elements("reserved"))
            {
                result.ReservedKeys.Add(new KeyMapping
                {
                    Key = (string)element.Attribute("key") ?? string.Empty,
                    Modifiers = (string)element.Attribute("modifiers") ?? string.Empty
                });
            }

            return result;
        }

        /// <summary>
        /// Orders the mappings by alias, ignoring case.
        /// </summary>
        public new void Sort()
        {
            Sort((left, right) => string.Compare(left.Alias, right.Alias, StringComparison.OrdinalIgnoreCase));
        }
    }
}
