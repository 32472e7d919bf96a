/*
 * Builds the shutdown admin menu. Populate clears the list, makes Option index 0 a header labeled
 * from UTILITY_NAMES[0], and adds the next two labels as clickable items routed to the base
 * class's mouse-down handler. It then calls the base Populate. The order of Option values must
 * stay aligned with UTILITY_NAMES.
 */
using System.Reflection;
using System.Windows.Controls;
using System.Windows;

using Framework.UI.Admin;
using Framework.UI.Localization;

namespace PrisaDex.AdministratorMode
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class ShutdownMenu : AdminScreenListBox
    {
        /// <summary>
        /// Count (3) bounds the loop and is not an entry. Adding an option means adding a label at
        /// the same index, or UTILITY_NAMES[i] throws.
        /// </summary>
        public enum Option
        {
            ShutdownSeparator,
            ExitToWindows,
            ReturnToIxteZo,
            Count
        }

        public readonly string[] UTILITY_NAMES = new string[]
        {
            LocalizedString.GetStringResource("Shutdown"),
            LocalizedString.GetStringResource("ExitToWindows"),
            LocalizedString.GetStringResource("BackToIxteZo")
        };

        public override void Populate()
        {
            Items.Clear();

            for (int i = 0; i < (int)Option.Count; i ++)
            {
                string name = UTILITY_NAMES[i];
                if (i == 0)
                {
                    Items.Add(CreateHeader(name));
                }

                else
                {
                    Items.Add(CreateNormalListBoxItem(name));
                }
            }

            base.Populate();
        }

        /// <summary>
        /// Add an option to a menu
        /// </summary>
        /// <param name="content">Text shown by the item</param>
        private ListBoxItem CreateHeader(string content)
        {
            ListBoxItem lbItem = new ListBoxItem();
            lbItem.Style = FindResource("ListBoxItem_Seperator_Template") as Style;
            lbItem.FontSize = 18;
            lbItem.Content = content;
            lbItem.Visibility = Visibility.Visible;
            // The "separator" tag marks the header apart from clickable items, which get no tag.
            lbItem.Tag = "separator";

            return lbItem;
        }

        /// <summary>
        /// Add an option to a menu
        /// </summary>
        /// <param name="content">Text shown by the item</param>
        private ListBoxItem CreateNormalListBoxItem(string content)
        {
            ListBoxItem lbItem = new ListBoxItem();

            lbItem.Style = FindResource("ListBoxItem_Template") as Style;
            lbItem.Content = content;
            lbItem.FontSize = ScaleHelper.GetFs(18);
            lbItem.PreviewMouseDown += ListBoxItemMouseDown;

            return lbItem;
        }
    }
}
