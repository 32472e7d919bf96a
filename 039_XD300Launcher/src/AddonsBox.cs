using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Framework.UI.Admin;
using Framework.UI.Localization;

namespace XD300_Launcher
{
    /// <summary>
    /// The start menu's list of add-ons: each subfolder of the AddOns folder that holds an
    /// executable of its own name (AddOns\Foo\Foo.exe) is a row named after it, below a heading.
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class AddonsBox : AdminScreenListBox
    {
        public const string ADDONS_PATH = @"C:\Program Files\ZennoNia\ZennoNia 3Play\AddOns";

        public override int GetDefaultIndex()
        {
            return 1;
        }

        public override void Populate()
        {
            Items.Clear();
            var heading = new ListBoxItem();
            heading.Style = FindResource("ListBoxItem_Seperator_Template2") as Style;
            heading.IsEnabled = false;
            heading.FontSize = 18.0;
            heading.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFC8C8C8");
            heading.Content = LocalizedString.GetStringResource("AddOns");
            Items.Add(heading);
            if (Directory.Exists(ADDONS_PATH))
            {
                foreach (string folder in Directory.GetDirectories(ADDONS_PATH))
                {
                    string name = Path.GetFileName(folder);
                    if (!File.Exists(Path.Combine(folder, name + ".exe")))
                        continue;
                    var item = new ListBoxItem();
                    item.Style = FindResource("ListBoxItem_Template") as Style;
                    item.FontSize = 18.0;
                    item.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFC8C8C8");
                    item.Content = name;
                    item.PreviewMouseDown += ListBoxItemMouseDown;
                    Items.Add(item);
                }
            }
            base.Populate();
        }
    }
}
