using System;
using System.Collections.Generic;
using System.Windows;

namespace Components.UI.Macros
{
    /// <summary>
    /// Reads the table on the clipboard that the macro editor pastes into its grid: text with one
    /// row a line and the cells of a row separated by tabs, as the grid itself and spreadsheets
    /// copy it.
    /// </summary>
    internal static class MacroClipboardHelper
    {
        /// <summary>
        /// The clipboard's rows of cells, or null when the clipboard holds no text. The line break
        /// that ends the last row adds no empty row.
        /// </summary>
        public static List<string[]> ParseClipboardData()
        {
            if (!Clipboard.ContainsText())
                return null;

            string text = Clipboard.GetText();
            string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            int count = lines.Length;
            if (count > 0 && lines[count - 1].Length == 0)
                count--;

            var rows = new List<string[]>(count);
            for (int i = 0; i < count; i++)
                rows.Add(lines[i].Split('\t'));

            return rows;
        }
    }
}
