using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Framework.UI.Admin;

namespace XD300_Launcher
{
    /// <summary>
    /// The projects of a session for the LiveText or SpeedEDIT menu: each file (without its
    /// extension) or folder in the session's project folder is a row, by name.
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class ProjectsBox : AdminScreenListBox
    {
        public override void Populate(string path)
        {
            Items.Clear();
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                var names = Directory.GetDirectories(path).Select(Path.GetFileName)
                    .Concat(Directory.GetFiles(path).Select(Path.GetFileNameWithoutExtension))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(name => name, StringComparer.OrdinalIgnoreCase);
                foreach (string name in names)
                {
                    var item = new ListBoxItem();
                    item.Style = FindResource("ListBoxItem_Template") as Style;
                    item.FontSize = 18.0;
                    item.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFC8C8C8");
                    item.Content = name;
                    item.PreviewMouseDown += ListBoxItemMouseDown;
                    Items.Add(item);
                }
            }
            base.Populate(path);
        }
    }
}
