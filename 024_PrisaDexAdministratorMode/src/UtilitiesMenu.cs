/*
 * Builds the administrator utilities list: Populate walks the Option values in order, takes each
 * entry's label from UTILITY_NAMES at the same index, and adds either a section header (index 0)
 * or a clickable item. Each clickable item then goes through HideItems, which uses the current
 * product type and its product configuration to decide whether the item is shown. The
 * deactivate-licenses entry is handled differently: it is left out of the list entirely unless the
 * product configuration allows deactivation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Framework.UI.Admin;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;

namespace PrisaDex.AdministratorMode
{
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class UtilitiesMenu : AdminScreenListBox
    {
        #region Fields

        /// <summary>
        /// Populate indexes UTILITY_NAMES with these values, so the enum order must match the array
        /// order. Count is not a menu entry; it gives the loop bound, which is 11.
        /// </summary>
        public enum Option
        {
            UtilitiesSeparator,
            RegisterSystem,
            EnterFeatureKey,
            DisplaySerialAndHardwareId,
            Update,
            Defrag,
            SetLivePanelPassword,
            CommandWindow,
            SwapMonitors,
            TeldevelRegistration,
            TeldevelDeactivateLicenses,
            Count
        }

        /// <summary>
        /// Holds one label per Option value except Count, in the same order (11 entries). Adding an
        /// Option without a label here would make Populate index past the end of the array.
        /// </summary>
        public readonly string[] UTILITY_NAMES = new string[] {
            LocalizedString.GetStringResource ( "SystemUtilities" ),
			LocalizedString.GetStringResource (  "RegisterIxteZo" ),
            LocalizedString.GetStringResource (  "EnterFeatureKey" ),
			"Display Serial & Hardware ID",
			LocalizedString.GetStringResource (  "UpdateProduct" ),
            LocalizedString.GetStringResource ( "DefragmentAllDrives" ),
			"Set LivePanel Password",
			LocalizedString.GetStringResource (  "CommandWindow" ),
            LocalizedString.GetStringResource ( "SwapPrimaryMonitor" ),  
            LocalizedString.GetStringResource ( "ProductRegistrationInfo" ),
            LocalizedString.GetStringResource ( "DeactivateLicenses" ) };

        #endregion

        public override void Populate()
        {
            // Clearing first means repeated calls rebuild the list instead of appending
            // duplicates.
            Items.Clear();
            for (var i = 0; i < (int)Option.Count; ++i)
            {
                var name = UTILITY_NAMES [ i ];
                if ( i == (int)Option.TeldevelDeactivateLicenses )
                {
                    // The configuration is looked up only when the field is still null. A null
                    // result is not kept, so the next call looks it up again.
                    if ( m_ProductConfig == null )
                        m_ProductConfig = ProductConfigRetriever.GetProductConfig ( ProductIDManager.GetProductType () );
                    // A skipped entry is never created, unlike HideItems, which creates the item
                    // and then hides it.
                    if ( m_ProductConfig == null || !m_ProductConfig.SelrotoLicensingAllowDeactivation )
                        continue;
                }
                // Index 0 is UtilitiesSeparator, so the first label becomes a non-clickable header
                // with no mouse handler.
                if (i == 0)
                {
                    Items.Add(CreateHeader(name));
                }
                else
                {
                    var item = CreateNormalListBoxItem(name);
                    HideItems(item, (Option)i);
                    Items.Add(item);
                }
            }
            base.Populate();
        }

        #region Conditional Item Display

        /// <summary>
        /// The checks run in order and later ones can override earlier ones: TeldevelRegistration
        /// starts hidden, and only products using SelrotoLicensing make it visible again.
        /// </summary>
        private void HideItems(ListBoxItem item, Option option)
        {
            // Hidden, unlike Collapsed, keeps the item's layout space in WPF.
            if(option == Option.TeldevelRegistration)
                item.Visibility = Visibility.Hidden;
            if (ProductIDManager.GetProductType() == ProductType.TCMini || ProductIDManager.GetProductType() == ProductType.TTMini || ProductIDManager.GetProductType() == ProductType.TCPro)
            {
                if (option == Option.RegisterSystem || option == Option.EnterFeatureKey || option == Option.DisplaySerialAndHardwareId || option == Option.Update)
                {                    
                    item.Visibility = Visibility.Hidden;                    
                }
            }
            // A product without a configuration is treated as not using SelrotoLicensing.
            if (ProductConfigRetriever.GetProductConfig(ProductIDManager.GetProductType())?.SelrotoLicensing == true)
            {
                switch (option)
                {
                    case Option.RegisterSystem:
                    case Option.EnterFeatureKey:
                    case Option.DisplaySerialAndHardwareId:
                    case Option.Update:
                        item.Visibility = Visibility.Hidden;                        
                        break;
                    case Option.TeldevelRegistration:
                        item.Visibility = Visibility.Visible;
                        break;
                }
            }
            if(ProductIDManager.GetProductType() == ProductType.TCMiniHD ||
                ProductIDManager.GetProductType() == ProductType.TCMiniPlus ||
                ProductIDManager.GetProductType() == ProductType.TCNowPlusUHD||
                ProductIDManager.GetProductName().Equals("TCNOW"))
            {
                if(option == Option.RegisterSystem || option == Option.EnterFeatureKey || option == Option.DisplaySerialAndHardwareId || option == Option.Update || option == Option.Defrag || option == Option.SwapMonitors)
                    item.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Item Creation

        private ListBoxItem CreateHeader(String content)
        {
            var header = new ListBoxItem();
            // FindResource throws if the key is missing; the `as` cast gives a null style if the
            // resource is not a Style.
            header.Style = FindResource("ListBoxItem_Seperator_Template") as Style;
            header.FontSize = 18;
            header.Content = content;
            header.Visibility = System.Windows.Visibility.Visible;
            // This tag is the only thing that marks the header apart from the normal items.
            header.Tag = "separator";
            return header;
        }

        private ListBoxItem CreateNormalListBoxItem(String content)
        {
            var listBoxItem = new ListBoxItem();
            listBoxItem.Style = FindResource("ListBoxItem_Template") as Style;
            listBoxItem.Content = content;
            listBoxItem.FontSize = 18;
            // PreviewMouseDown is a tunnelling event, so the handler runs before the item itself
            // handles the click.
            listBoxItem.PreviewMouseDown += ListBoxItemMouseDown;
            return listBoxItem;
        }

        #endregion

    }
}
