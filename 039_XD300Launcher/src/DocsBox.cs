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
    /// The start menu's documentation list: the guides of the live, edit and graphics programs,
    /// the licence agreement and the about box. The place of each row is its Option.
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class DocsBox : AdminScreenListBox
    {
        public readonly string[] DOCS_NAMES = new string[6]
        {
            "Documentation",
            "Live",
            "Edit",
            "Graphics",
            "License Agreement",
            "About"
        };

        public enum Option
        {
            Separator,
            Live,
            Edit,
            Graphics,
            LicenceAgreement,
            AboutBox,
            Max,
        }

        public override int GetDefaultIndex()
        {
            return (int)Option.Live;
        }

        public override void Populate()
        {
            Items.Clear();
            for (int index = 0; index < (int)Option.Max; ++index)
            {
                var item = new ListBoxItem();
                item.FontSize = 18.0;
                item.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFC8C8C8");
                item.Content = DOCS_NAMES[index];
                if (index == (int)Option.Separator)
                {
                    // The heading row cannot be chosen.
                    item.Style = FindResource("ListBoxItem_Seperator_Template2") as Style;
                    item.IsEnabled = false;
                    item.Content = LocalizedString.GetStringResource("Documentation");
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
