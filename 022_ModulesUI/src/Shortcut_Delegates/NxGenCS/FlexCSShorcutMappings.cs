/*
 * Loads the FlexCS shortcut table by reading nxgencs_shortcut_mappings.xml from the given
 * directory, if the file is there, and then runs Init to expand index ranges.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class FlexCSShorcutMappings : AbstractShorcutMappings
    {
        public override String XEShortcutMappings { get; } = "nxgencs_shortcut_mappings.xml";

        public FlexCSShorcutMappings(String DirPath)
        {
            if (!String.IsNullOrEmpty(DirPath))
            {
                string ShortCutMapFilePath = Path.Combine(DirPath, XEShortcutMappings);
                // If the path is null or empty, or no file exists, ShortcutMappings stays null.
                if (File.Exists(ShortCutMapFilePath))
                {
                    ShortcutMappings = DeserializeToObject<shorcut_mappings>(ShortCutMapFilePath);
                    ShortcutMappings.Init();
                }
            }
        }
    }
}
