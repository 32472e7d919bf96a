/*
 * Suggests folder paths while a path is typed: it splits the text at its last backslash and lists
 * subfolders whose names start with the part after it.
 */
namespace Components.UI.VideoControls
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class FileSysPathDataProvider : IAutoCompleteDataProvider
    {
        public IEnumerable<string> GetItems(string textPattern, int cursorPos)
        {
            // Если не указан диск, то нет смысла ничего пытаться определить
            if (textPattern.Length < 2 || textPattern[1] != ':')
                return null;

            string pattern = null;
            string basedir = textPattern;
            int index = textPattern.LastIndexOf('\\');
            if (index != -1)
            {
                basedir = textPattern.Substring(0, index);
                pattern = textPattern.Substring(index + 1);
            }
            try
            {
                // For "C:\Win" this lists "C:\Win*" folders as full paths; for "C:" the pattern is
                // null, so null + "*" gives "*". Any I/O failure returns null.
                return Directory.GetDirectories(basedir + "\\", pattern + "*");
            }
            catch
            {
                return null;
            }
        }
    }
}
