/*
 * Builds the settings admin menu the same way as the other admin menus. Option index 0 becomes a
 * header, and each later index becomes a clickable item labeled from UTILITY_NAMES at the same
 * index. After each clickable item is added, HideItems may collapse it depending on the current
 * product type or product name. Every entry therefore stays in the list at its own position, and
 * only the visible set changes. The order of Option values must match the order of UTILITY_NAMES.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using Framework.UI.Admin;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;

namespace PrisaDex.AdministratorMode
{
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class SettingsMenu : AdminScreenListBox
    {
        /// <summary>
        /// Count is 12 here: one header plus eleven clickable entries. Adding an option needs a
        /// label at the same index, or UTILITY_NAMES[i] throws.
        /// </summary>
        public enum Option
        {
            SystemSettingsSeparator,
            ManusAdministratorNCSMode,
            Internationalization,
            KeyboardSettings,
            DateTime,
            NetworkSettings,
            ConfigureVizEngine1,
            ConfigureVizEngine2,
            DisplaySettings,
            Fonts,
            RenameSystem,
            DHCPService,
            Count
        }

        public readonly string[] UTILITY_NAMES = new string[]
        {
            LocalizedString.GetStringResource("Settings"),
            LocalizedString.GetStringResource("ManusAdministratorNCSMode"),
            LocalizedString.GetStringResource("RegionAndLanguage"),
            LocalizedString.GetStringResource("AdvancedKeyboard"),
            LocalizedString.GetStringResource("DateAndTime"),
            LocalizedString.GetStringResource("ConfigureNetwork"),
            LocalizedString.GetStringResource("ConfigureVizEngine1"),
            LocalizedString.GetStringResource("ConfigureVizEngine2"),
            LocalizedString.GetStringResource("Display"),
            LocalizedString.GetStringResource("FontWindow"),
            LocalizedString.GetStringResource("RenameSystem"),
            LocalizedString.GetStringResource("DHCPService")
        };

        public override void Populate()
        {
            Items.Clear();

            for (int i = 0; i < (int)Option.Count; i++)
            {
                string name = UTILITY_NAMES[i];
                if (i == 0)
                {
                    Items.Add(CreateHeader(name));
                }
                else
                {
                    var lbi = CreateNormalListBoxItem(name);
                    Items.Add(lbi);
                    // Items are collapsed rather than skipped, so every Option keeps an item at
                    // its own index.
                    HideItems(lbi, (Option)i);
                }
            }

            base.Populate();
        }

        /// <summary>
        /// The checks are independent and any match collapses the item; nothing here makes an item
        /// visible again.
        /// </summary>
        private void HideItems(ListBoxItem listBoxItem, Option i)
        {

            ProductType product = ProductIDManager.GetProductType();

            // The NCS mode entry, the DHCP entry and the two engine entries each stay visible for
            // one product type only.
            if (product != ProductType.MSEpochs && i == Option.ManusAdministratorNCSMode)
            {
                listBoxItem.Visibility = Visibility.Collapsed;
            }

            if (product != ProductType.MiniProductLite && i == Option.DHCPService)
            {
                listBoxItem.Visibility = Visibility.Collapsed;
            }

            if (product != ProductType.MVEPro && i == Option.ConfigureVizEngine1)
            {
                listBoxItem.Visibility = Visibility.Collapsed;
            }
            
            if (product != ProductType.MVEPro && i == Option.ConfigureVizEngine2)
            {
                listBoxItem.Visibility = Visibility.Collapsed;
            }

            // For three product types, or one specific product name, the network and rename
            // entries are also hidden.
            if (product == ProductType.KNXT4K || 
                product == ProductType.KNXT4KPro || 
                product == ProductType.KNXT4KEnt || 
                ProductIDManager.GetProductName().Equals("TCNOW"))
            {
                if (i == Option.NetworkSettings || i == Option.RenameSystem)
                {
                    listBoxItem.Visibility = Visibility.Collapsed;
                }
            }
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
            // Clicks on clickable items are handled by the base class's ListBoxItemMouseDown.
            lbItem.PreviewMouseDown += ListBoxItemMouseDown;

            return lbItem;
        }
    }
}
