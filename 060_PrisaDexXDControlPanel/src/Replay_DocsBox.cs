/*
 * Fills a documentation list box. It adds a fixed set of entries, the first being a disabled
 * heading. If PDF files exist in the add-on documentation folder, it adds a second heading and one
 * entry per PDF, named after the file without its extension. Every selectable entry gets the same
 * mouse-down handler. The base Populate runs last, after all items exist.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using System.Linq;
using Framework.UI.Localization;
using Framework.UI.Admin;

namespace PrisaDex.XDControlPanel
{
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class Replay_DocsBox : AdminScreenListBox
    {
        /// <summary>
        /// Matched to Option by position: index 0 is the heading text and indexes 1 to 4 are the
        /// selectable entries. The array needs at least Option.Count entries, or Populate goes out
        /// of range.
        /// </summary>
        public readonly string[] DOCS_NAMES = new string[]{
            "Documentation",
            "3Play Manual",
            "Automation and Integration Guide",
            "License Agreement",
            "About 3Play"
        };

        public enum Option
        {
            TitleSeparator,
            Manual,
            AutomationIntegrationControlGuide,
            LicenceAgreement,
            AboutBox,
            Count
        };

        /// <summary>
        /// Index 1, the first selectable entry after the heading.
        /// </summary>
        public override int GetDefaultIndex()
        {
            return (int)Option.Manual;
        }

        public override void Populate()
        {
            Items.Clear();
            for (int option = 0; option < (int)Option.Count; option++)
            {
                string option_string = DOCS_NAMES[option];

                // The heading is disabled, so it cannot be selected. Its Tag marks it as a
                // separator, and it gets no mouse-down handler.
                if (option == (int)Option.TitleSeparator)
                {
                    ListBoxItem g = new ListBoxItem();
                    g.Style = FindResource("ListBoxItem_Seperator_Template") as Style;
                    g.IsEnabled = false;

                    g.FontSize = 18;
                    g.Content = option_string;
                    g.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFFFFF");
                    g.Visibility = Visibility.Visible;
                    g.Tag = "separator";
                    Items.Add(g);
                    continue;
                }
                ListBoxItem lbi = new ListBoxItem();
                lbi.Style = FindResource("ListBoxItem_Template") as Style;
                lbi.Content = option_string;
                Items.Add(lbi);

                lbi.FontSize = 18;
                lbi.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFFFFF");
                lbi.PreviewMouseDown += ListBoxItemMouseDown;
            }

            // The folder is searched recursively, so PDFs in subfolders are listed too. If there
            // are no PDFs, the add-ons heading is not added either.
            if (Directory.Exists("C:\\Program Files\\ZennoNia\\ZennoNia 3Play\\AddOns\\Documentation"))
            {
                string[] files = Directory.GetFiles("C:\\Program Files\\ZennoNia\\ZennoNia 3Play\\AddOns\\Documentation", "*.pdf", SearchOption.AllDirectories);
                if (files.Count() > 0)
                {
                    ListBoxItem g = new ListBoxItem();
                    g.Style = FindResource("ListBoxItem_Seperator_Template") as Style;
                    g.IsEnabled = false;

                    g.FontSize = 18;
                    g.Content = LocalizedString.GetStringResource("AddOns");
                    g.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFFFFF");
                    g.Visibility = Visibility.Visible;
                    Items.Add(g);
                    foreach (string file in files)
                    {
                        ListBoxItem lbi = new ListBoxItem();
                        lbi.Style = FindResource("ListBoxItem_Template") as Style;
                        lbi.Content = Path.GetFileNameWithoutExtension(file);
                        Items.Add(lbi);

                        lbi.FontSize = 18;
                        lbi.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFFFFF");
                        lbi.PreviewMouseDown += ListBoxItemMouseDown;
                    }
                }
            }
            // Called after every item is in place.
            base.Populate();
        }
    }
}
