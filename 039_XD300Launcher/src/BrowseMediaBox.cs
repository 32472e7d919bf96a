using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Framework.UI.Admin;
using Framework.UI.Localization;

namespace XD300_Launcher
{
    /// <summary>
    /// The applications menu's list of the session's media folders to open: clips, stills, and
    /// sound and music. The place of each row is its Option.
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class BrowseMediaBox : AdminScreenListBox
    {
        public readonly string[] MEDIA_NAMES = new string[4]
        {
            "Browse Media",
            "Clips",
            "Stills",
            "Sound and Music"
        };

        public enum Option
        {
            Separator,
            Clips,
            Stills,
            SoundAndMusic,
            Max,
        }

        public override int GetDefaultIndex()
        {
            return (int)Option.Clips;
        }

        public override void Populate()
        {
            Items.Clear();
            for (int index = 0; index < (int)Option.Max; ++index)
            {
                var item = new ListBoxItem();
                item.FontSize = 18.0;
                item.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFC8C8C8");
                item.Content = MEDIA_NAMES[index];
                if (index == (int)Option.Separator)
                {
                    // The heading row cannot be chosen.
                    item.Style = FindResource("ListBoxItem_Seperator_Template2") as Style;
                    item.IsEnabled = false;
                    item.Content = LocalizedString.GetStringResource("BrowseMedia");
                }
                else
                {
                    item.Style = FindResource("ListBoxItem_Template") as Style;
                    item.PreviewMouseDown += ListBoxItemMouseDown;
                }
                Items.Add(item);
            }
            base.Populate();
        }
    }
}
