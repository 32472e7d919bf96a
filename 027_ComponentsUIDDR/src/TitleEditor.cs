using System;
using System.IO;
using System.Xml.Linq;
using Components.UI.DDR.Models;

namespace Components.UI.DDR
{
    public class TitleEditor
    {
        public TitleEditor(DDRModel ddr, string shortcutsPrefix)
        {
        }

        public void Edit(PresetModel preset, ClipModel clip)
        {
        }

        public static string GetCgxmlTargetFile(string path)
        {
            return null;
        }

        public static void CopyTitleToSession(string source, string destination)
        {
        }
    }
}
