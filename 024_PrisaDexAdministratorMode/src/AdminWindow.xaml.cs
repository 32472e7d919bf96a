/*
 * Runs the full-screen administrator menu. The constructor picks a product configuration, or falls
 * back to the product ID when there is none. It merges the palette brushes, fills the four menu
 * list boxes and then blocks until a boot-timeout process exits. Window_Loaded parses the launcher
 * XML, may raise an unapproved-application dialog that can lead to a restore prompt, and checks
 * the resolution. It then collects the menus and hooks mouse and display-change events. The key
 * handler moves one selection across those menus, and each click handler maps an item index to an
 * option that starts a tool, dialog, licensing query or shutdown path.
 */
namespace PrisaDex.AdministratorMode
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Security.AccessControl;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Components.UI.Config;
    using Components.UI.WindowedControls;
    using FrameWork.Versions.Base.CLR;
    using FrameWork.Win32Utilities;
    using Framework.Licensing.TELDEVEL;
    using Framework.UI;
    using Framework.UI.Admin;
    using Framework.UI.Graphics;
    using Framework.UI.Localization;
    using Microsoft.Win32;
    using XD300_Launcher;

    using DisplayManager = Framework.UI.Graphics.DisplayManager;
    using UnifiedDisplayManager = Framework.UI.UnifiedDisplayManager.DisplayManager;
    using VizLicCntlr = Framework.UI.Admin.GalvavikLicCntlr;

    /// <summary>
    /// Interaction logic for AdminWindow.xaml
    /// </summary>
    public partial class AdminWindow : Window
    {
        /// <summary>
        /// Palette folder name used to build the shared brushes resource path in the constructor;
        /// replaced by the configuration's palette whenever a product configuration is found.
        /// </summary>
        private string m_userInterfacePalette = "Neo"; // Start with Neo, override after product config
        /// <summary>
        /// Handed to the feature-key dialog as AllowPremiumAccess; without a configuration it stays
        /// true except for the four console product types tested in the constructor.
        /// </summary>
        private bool m_supportsPremiumAccess = true;
        /// <summary>
        /// Assigned only in the constructor's no-configuration branch; otherwise it keeps the
        /// enum's default value, which is what the icon checks and Window_Loaded's fallback lookup
        /// then see.
        /// </summary>
        private ProductType m_productType;

        /// <summary>
        /// Upper resolution thresholds passed with the configuration's minimums to
        /// CheckResolutionAndShowWarning in Window_Loaded.
        /// </summary>
        public const int WARNING_RESOLUTION_X = 3840;
        public const int WARNING_RESOLUTION_Y = 2160;

        /// <summary>
        /// Filled in Window_Loaded from the visual tree, in tree order, and null before that; the
        /// arrow-key handler addresses entries 0 to 3 by position, so it depends on that order and
        /// on there being at least four menus.
        /// </summary>
        private List<AdminScreenListBox> menus;
        /// <summary>
        /// May be null; the Teldevel utility options load it lazily and store it back here, so
        /// later menu actions reuse that result.
        /// </summary>
        private ProductConfig m_ProductConfig;
        /// <summary>
        /// Cached launcher element; once RetrieveLauncherXML sets it, later calls return it without
        /// reading the resource again.
        /// </summary>
        private XElement m_Launcher;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AdminWindow()
        {
            // Every construction step shares one handler, so a failure part-way leaves the later
            // steps undone, for example InitializeComponent or menu population.
            try
            {
                // The configuration is looked up from the product type of the workstation
                // registration; a null result selects the fallback branch below.
                var currentRegObject = Registration.InitRegistrationObject(ProductCategory.Workstation);
                m_ProductConfig = ProductConfigRetriever.GetProductConfig(currentRegObject.ProductType());
                var currentApplicationName = "Application.AdministratorMode.exe";
                SystemUtilities.SetBrowserVersionEmulation(currentApplicationName, false);
                if (m_ProductConfig == null)
                {
                    m_productType = ProductIDManager.GetProductType();
                    m_userInterfacePalette = "Neo";
                    // These four console types lose premium access only on the no-configuration
                    // path; with a configuration the flag comes straight from it.
                    if (m_productType == ProductType.TVConsole_DT || m_productType == ProductType.TVConsole_MV || m_productType == ProductType.TVConsole_STD || m_productType == ProductType.TVConsolePower)
                    {
                        m_supportsPremiumAccess = false;
                    }

                    Utilities.FrameworkDebugOutput("No product config.", "AdminWindow");
                    Utilities.FrameworkDebugOutput(string.Format("Product Name {0}", ProductIDManager.GetProductName()), "AdminWindow");
                }
                else
                {
                    this.m_userInterfacePalette = m_ProductConfig.UserInterfacePalette;
                    this.m_supportsPremiumAccess = m_ProductConfig.SupportsPremiumAccess;
                    Utilities.FrameworkDebugOutput(string.Format("VerboseName {0}", m_ProductConfig.VerboseName), "AdminWindow");
                    Utilities.FrameworkDebugOutput(string.Format("ProductID {0}", m_ProductConfig.ProductID), "AdminWindow");
                    Utilities.FrameworkDebugOutput(string.Format("ProductType {0}", m_ProductConfig.ProductType.ToString()), "AdminWindow");
                }

                Utilities.FrameworkDebugOutput(m_supportsPremiumAccess ? "Supports Premium Access" : "Does not support Premium Access", "AdminWindow");
                // Merged into the application resources before InitializeComponent so the window's
                // XAML can resolve the shared brushes; with the palette "Neo" the URI is
                // /Components.UI.Styles;Component/Neo/Brushes-Shared.xaml.
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(string.Format("/Components.UI.Styles;Component/{0}/Brushes-Shared.xaml", m_userInterfacePalette), UriKind.Relative)) as ResourceDictionary);
                // Because m_productType is only set when no configuration exists, these icon
                // choices apply only on that path; otherwise the default icon stays.
                if (m_productType == ProductType.Declipse_Production_Switcher)
                {
                    this.Icon = new BitmapImage(new Uri("pack://application:,,,/Application.AdministratorMode;component/Verdi_Icon.ico", UriKind.Absolute));
                }
                else if (m_productType == ProductType.Vectar_PTZ || m_productType == ProductType._3P_Vectar_PTZ)
                {
                    this.Icon = new BitmapImage(new Uri("pack://application:,,,/Application.AdministratorMode;component/Vectar_Icon.ico", UriKind.Absolute));
                }

                // The named controls used below, such as the branding elements and the four menu
                // boxes, exist only after this call.
                InitializeComponent();

                Branding.Visibility = Visibility.Collapsed;
                BrandingViz.Visibility = Visibility.Visible;

                // The browse box is the only one not deselected, so any selection it holds after
                // Populate is where keyboard navigation starts.
                BrowseBox.Populate();
                UtilBox.Populate();
                UtilBox.Deselect();
                SettingsBox.Populate();
                SettingsBox.Deselect();
                ShutdownBox.Populate();
                ShutdownBox.Deselect();

                // ensure admin mode runs at least once after boot
                var bootTimeout = SystemUtilities.SetBootTimeout(5);
                // SetBootTimeout returns a process; the constructor blocks the UI thread until it
                // exits, and a null or already-exited process skips the wait.
                if (bootTimeout != null && !bootTimeout.HasExited)
                {
                    bootTimeout.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                (Application.Current as App).DumpException(ex);

                Utilities.FrameworkDebugOutput("XD AdminMode exitting");

                // On a construction failure the embedded lock is released with false after the
                // exception is dumped.
                WindowsLock.SetWindowsEmbeddedLock(false);
            }
        }

        /// <summary>
        /// Reads the string value "product" from the version key under HKEY_LOCAL_MACHINE; a
        /// missing key yields the empty string, a missing or non-string value yields null through
        /// the as cast, and any exception returns whatever was read so far.
        /// </summary>
        public static string GetProductNameFromRegistry()
        {
            string prodName = string.Empty;
            try
            {
                var machine = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version\\");
                if (machine != null)
                {
                    prodName = machine.GetValue("product") as string;
                }
            }
            catch
            {
                return prodName;
            }

            return prodName;
        }

        /// <summary>
        /// Launcher parsing, the whitelist check and the resolution warning share one handler, so a
        /// failure in any of them is dumped and the menu setup after the catch still runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the constructor's configuration, else retries the lookup with
                // m_productType; this local result is not stored back in the field.
                var productConfig = m_ProductConfig;
                if (productConfig == null)
                {
                    productConfig = ProductConfigRetriever.GetProductConfig(m_productType);
                }

                if (productConfig != null)
                {
                    // The launcher element is taken from the cache or the resource and parsed
                    // under the configuration's product name.
                    this.m_Launcher = RetrieveLauncherXML(productConfig);
                    var parser = new ConfigParser(productConfig.Name, "", null);
                    parser.Parse(m_Launcher, false);
                }

                // Queries the product type live rather than using m_productType; the two console
                // types listed, or a system that should not be locked, skip the whitelist check
                // entirely.
                if (ProductIDManager.GetProductType() != ProductType.TVConsole_CLT && ProductIDManager.GetProductType() != ProductType.TVConsole_CLX && WindowsLock.ShouldWindowsBeLocked())
                {
                    var whitelist = new Whitelist();

                    // The dialog is shown by default; only a readable version key can turn it off.
                    bool showDialog   = true;
                    bool qaOverride   = false;

                    var machine = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version", false);
                    if (machine != null)
                    {
                        try
                        {
                            // A DWORD above zero sets the QA override, which skips the
                            // hide_whitelist check so the dialog stays enabled; values of other
                            // kinds are ignored.
                            var value = machine.GetValue("qa_whitelist_override");
                            if (value is int i32)
                            {
                                qaOverride = i32 > 0;
                            }
                        }
                        catch
                        {}
                        
                        if (!qaOverride)
                        {
                            try
                            {
                                // hide_whitelist holds a DateTime in ToBinary form, and the dialog
                                // shows once that moment has passed; a stored time one hour ahead
                                // gives false. A missing value makes the unboxing cast throw, and
                                // the catch restores true.
                                showDialog = DateTime.FromBinary((long)machine.GetValue("hide_whitelist")) <= DateTime.Now;
                            }
                            catch
                            {
                                showDialog = true;
                            }
                        }
                    }

                    // The key is reopened writable; if it is absent the subtree is created, the
                    // returned handle disposed at once, and the key opened again.
                    var key = Registry.LocalMachine;
                    key     = key.OpenSubKey("Software\\ZennoNia\\Version", true);
                    if (key == null)
                    {
                        key = Registry.LocalMachine;
                        key.CreateSubKey("Software\\ZennoNia\\Version", RegistryKeyPermissionCheck.ReadWriteSubTree)?.Dispose();
                        key = key.OpenSubKey("Software\\ZennoNia\\Version", true);
                    }

                    // The unapproved flag is written whether or not the dialog opens; a bool with
                    // DWord kind is converted to 1 or 0, and nothing is written if the key still
                    // could not be opened.
                    key?.SetValue("whitelist_unapproved", whitelist.HaveUnapproved, RegistryValueKind.DWord);
                    if (whitelist.HaveUnapproved && showDialog)
                    {
                        var dialog = new WhitelistDialog();
                        dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                        var rect                       = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                        // Centres the dialog on the primary display: with Left 0, Width 1920 and a
                        // dialog 600 wide, Left becomes 0 + 960 - 300 = 660.
                        dialog.Left                    = rect.Left + rect.Width / 2 - dialog.Width / 2;
                        dialog.Top                     = rect.Top + rect.Height / 2 - dialog.Height / 2;
                        dialog.listView.ItemsSource    = whitelist.UnapprovedList;
                        bool? result                   = dialog.ShowDialog();
                        // Only an explicit true result leads to the restore prompt; false or null
                        // leaves the system as it is.
                        if (result.HasValue && result.Value)
                        {
                            RestoreIxtezo();
                        }
                    }
                }

                if (this.m_ProductConfig != null)
                {
                    // Runs only with the constructor's configuration; the fallback configuration
                    // found earlier in this method is not used for the warning.
                    DisplayManager.CheckResolutionAndShowWarning(this, this.m_ProductConfig.MinimumResX, this.m_ProductConfig.MinimumResY, WARNING_RESOLUTION_X, WARNING_RESOLUTION_Y, this.m_ProductConfig.ProductType.ToString());
                }
            }
            catch (Exception ex)
            {
                (Application.Current as App).DumpException(ex);
            }

            Thread.Sleep(100);

            BrowseBox.Visibility = Visibility.Visible;
            UtilBox.Visibility   = Visibility.Visible;
            SettingsBox.Visibility = Visibility.Visible;
            ShutdownBox.Visibility = Visibility.Visible;

            // The menus are gathered after they are made visible; each gets the mouse handler that
            // keeps a single menu selected, and display changes are routed to
            // AdjustDisplaySetting.
            menus = this.FindVisualChildren<AdminScreenListBox>().ToList();
            if (menus != null)
            {
                foreach (var menu in menus)
                {
                    menu.MouseMove += Menu_MouseMove;
                }
            }
            DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;
        }


        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            AdjustDisplaySetting();
        }

        /// <summary>
        /// Ignoring auto-repeat means a held key moves the selection by one step only.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsRepeat)
            {
                return;
            }

            // swallow the F10 system key.
            if (e.Key == Key.System && e.SystemKey == Key.F10)
            {
                e.Handled = true;
            }

            // Alt + F4 moves the shutdown selection to its second entry
            if (e.Key == Key.System && e.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                this.ShutdownBox.SelectedIndex = 1;
            }

            // Enter runs the current item of the first menu that reports a selection.
            if (e.Key == Key.Enter)
            {
                foreach (AdminScreenListBox menu in menus)
                {
                    if (menu.IsSelected)
                    {
                        menu.ExecuteCurrentItem();
                        break;
                    }
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down moves within the selected menu; at its end the first item of the next menu
                // is selected, wrapping from the last menu back to menus[0].
                for (Int32 ii = 0; ii < this.menus.Count; ii++)
                {
                    if (this.menus[ii].IsSelected)
                    {
                        if (!this.menus[ii].SelectNext())
                        {
                            if (ii + 1 == this.menus.Count)
                            {
                                this.menus[0].SelectFirst();
                            }
                            else
                            {
                                this.menus[ii + 1].SelectFirst();
                            }
                        }
                        break;
                    }
                }
            }
            else if (e.Key == Key.Up)
            {
                // Up mirrors Down: at the top of a menu the last item of the previous menu is
                // selected, wrapping from menus[0] to the last menu.
                for (Int32 ii = 0; ii < this.menus.Count; ii++)
                {
                    if (this.menus[ii].IsSelected)
                    {
                        if (!this.menus[ii].SelectPrevious())
                        {
                            if (ii == 0)
                            {
                                this.menus[this.menus.Count - 1].SelectLast();
                            }
                            else
                            {
                                this.menus[ii - 1].SelectLast();
                            }
                        }
                        break;
                    }
                }
            }
            else if (e.Key == Key.Right)
            {
                // Right from menu 0 keeps the same row in menu 2. From menu 1, row 1 goes to the
                // last item of menu 2, its last row goes to the last item of menu 3, and any other
                // row goes to the first item of menu 3. Menus 2 and 3 have no Right move.
                if (this.menus[0].IsSelected)
                {
                    this.menus[2].SetIndex(this.menus[0].SelectedIndex);
                    this.menus[0].Deselect();
                }
                else if (this.menus[1].IsSelected)
                {
                    if (this.menus[1].SelectedIndex == 1)
                    {
                        this.menus[2].SelectLast();
                    }
                    else if (this.menus[1].SelectedIndex == this.menus[1].Items.Count - 1)
                    {
                        this.menus[3].SelectLast();
                    }
                    else
                    {
                        this.menus[3].SelectFirst();
                    }
                    this.menus[1].Deselect();
                }
            }
            else if (e.Key == Key.Left)
            {
                if (this.menus[2].IsSelected)
                {
                    // Left from menu 2 tries the same row in menu 0; if SetIndex reports false,
                    // the first item of menu 1 is chosen instead.
                    if (!this.menus[0].SetIndex(this.menus[2].SelectedIndex))
                    {
                        this.menus[1].SelectFirst();
                    }
                    this.menus[2].Deselect();
                }
                else if (this.menus[3].IsSelected)
                {
                    // Bottom-aligns menu 3 against menu 1: with 11 and 3 items and row 2 selected
                    // in menu 3, the index is 11 - 3 + 2 = 10, the last item of menu 1.
                    this.menus[1].SetIndex(this.menus[1].Items.Count - this.menus[3].Items.Count + this.menus[3].SelectedIndex);
                    this.menus[3].Deselect();
                }
            }
        }

        private void Menu_MouseMove(object sender, RoutedEventArgs e)
        {
            // Hovering over a selected menu clears every other menu's selection, keeping the
            // single-selection state that the key handlers search for.
            if (((AdminScreenListBox)sender).IsSelected)
            {
                foreach (AdminScreenListBox menu in this.menus)
                {
                    if (((AdminScreenListBox)sender != menu) && menu.IsSelected)
                    {
                        menu.Deselect();
                    }
                }
            }
        }

        private void OnBrowseClicked(object sender, ItemEventArgs e)
        {
            // Indexes of 3 or more are ignored before the enum cast; only the web and file entries
            // have actions.
            if (e.Index >= 3) return;
            switch ((BrowseMenu.Option)e.Index)
            {
                case BrowseMenu.Option.BrowseWeb:
                    SystemUtilities.RunCommandLine("msedge");
                    break;
                case BrowseMenu.Option.BrowseFiles:
                    SystemUtilities.OpenExplorerWindow();
                    break;
            }
        }

        //
        // returns true if the product was updated and we should exit admin mode
        //
        private bool OpenUpdateDialog()
        {
            var dlg               = new PrisaDex.Updater.UpdaterProgressWindow(
                LocalizedString.GetStringResource("UpdateIxtezo"),
                this);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? result          = dlg.ShowDialog();
            // A closed dialog with a null result counts as not updated.
            return result.GetValueOrDefault();
        }

        /// <summary>
        /// Needs a non-null m_ProductConfig with at least one core product code, since First() is
        /// taken for the query.
        /// </summary>
        public IEnumerable<Container> GetContainers()
        {
            var containerTypes = this.m_ProductConfig.CoreProductCodes
                .SelectMany(x => x.GetContainerTypes(this.m_ProductConfig.UseSelrotoTestEnvironment))
                .ToList();

            if (this.m_ProductConfig.AdditionalProductCodes.Count > 0)
            {
                var x = this.m_ProductConfig.AdditionalProductCodes
                    .SelectMany(x => x.GetContainerTypes(this.m_ProductConfig.UseSelrotoTestEnvironment))
                    .ToList();

                containerTypes.AddRange(x);
            }

            // Core types are added before additional ones, so when both share a Firmcode and
            // CmActId pair the core entry is the one kept; the returned containers are also made
            // distinct by serial.
            containerTypes = containerTypes
                .GroupBy(x => new { x.Firmcode, x.CmActId })
                .Select(x => x.First())
                .ToList();

            return CodeMeter.GetContainers(
                    this.m_ProductConfig.CoreProductCodes.First(),
                    this.m_ProductConfig.UseSelrotoTestEnvironment,
                    this.m_ProductConfig.SelrotoLicensingLocalOnly,
                    containerTypes)
                .DistinctBy(x => x.ContainerSerial)
                .ToList();
        }

        /// <summary>
        /// Indexes of 11 or more are ignored; the handler is async only so that license
        /// deactivation can be awaited on the UI thread.
        /// </summary>
        private async void OnUtilClicked(object sender, ItemEventArgs e)
        {
            if (e.Index >= 11) return;
            switch ((UtilitiesMenu.Option)e.Index)
            {
                case UtilitiesMenu.Option.CommandWindow:
                    SystemUtilities.RunCommandLine("cmd");
                    break;
                case UtilitiesMenu.Option.EnterFeatureKey:
                {
                    var mode               = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    var featureDialog      = new FeatureRegistration();
                    featureDialog.AllowPremiumAccess = this.m_supportsPremiumAccess;
                    DialogModel.OpenDialog(featureDialog, this);
                }
                    break;
                case UtilitiesMenu.Option.RegisterSystem:
                {
                    var registration = Registration.InitRegistrationObject(ProductCategory.Workstation);
                    var regWindow    = new RegistrationAndUserInfoDialog(ProductCategory.Workstation, true);
                    var dlg          = DialogModel.OpenDialog(regWindow) as RegistrationAndUserInfoDialog;
                    // The confirmation box appears only when the dialog closed with true and a
                    // serial was entered.
                    if (dlg.DialogResult.Value && !string.IsNullOrEmpty(regWindow.EnteredSerial))
                    {
                        MessageBox.Show("Product Serial Registered.");
                    }
                }
                    break;
                case UtilitiesMenu.Option.DisplaySerialAndHardwareId:
                {
                    var registration       = Registration.InitRegistrationObject(ProductCategory.Workstation);
                    // An unregistered system or an empty serial gets a reminder instead of the
                    // serial and hardware ID.
                    if (!registration.IsRegistered() || string.IsNullOrEmpty(registration.SerialNumber()))
                    {
                        DialogModel.OpenDialog(new MessageDialogModel("System Information", "Please Return to IxteZo and register your system first."), Application.Current.MainWindow);
                        break;
                    }

                    DialogModel.OpenDialog(new MessageDialogModel("System Information", $"Serial:     \t{registration.SerialNumber()}\nHardware ID:\t{registration.HardwareId()}"), Application.Current.MainWindow);
                }
                    break;
                case UtilitiesMenu.Option.SetLivePanelPassword:
                {
                    DialogModel.OpenDialog(new LivePanelPasswordDialogModel(), this);
                }
                    break;
                case UtilitiesMenu.Option.Defrag:
                {
                    var mode         = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    var warn         = new OkCancelDialog(LocalizedString.GetStringResource("DefragmentWarning"),
                        LocalizedString.GetStringResource("DefragmentAllDrives"), null, null);
                    // Defragmenting needs an explicit OK on the warning; the progress dialog is
                    // then centred on the primary display the same way as the whitelist dialog.
                    var warnResult   = DialogModel.OpenDialog(warn, Application.Current.MainWindow);
                    if (warnResult.DialogResult != true) break;
                    var dialog       = new Defrag_Dialog();
                    dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                    dialog.Left                  = mode.Left + mode.Width / 2 - dialog.Width / 2;
                    dialog.Top                   = mode.Top + mode.Height / 2 - dialog.Height / 2;
                    dialog.ShowDialog();
                }
                    break;
                case UtilitiesMenu.Option.Update:
                {
                    // A true result from the updater ends the option at once; otherwise the
                    // configuration's update dialog opens, or, without a configuration and only
                    // while a network is available, the registration window.
                    bool updated              = OpenUpdateDialog();
                    if (updated) break;        // time to shut down because the product just updated
                    if (m_ProductConfig != null)
                    {
                        SystemUtilities.OpenUpdateDialog(this.m_ProductConfig);
                    }
                    else
                    {
                        if (!NetworkInterface.GetIsNetworkAvailable()) break;
                        SystemUtilities.OpenRegistrationWindow(false);
                    }
                }
                    break;
                case UtilitiesMenu.Option.SwapMonitors:
                    DisplayManager.SwapPrimary();
                    break;
                case UtilitiesMenu.Option.TeldevelRegistration:
                {
                    // A missing configuration or one with an empty name is fetched again and
                    // stored in the field, so the deactivate option and GetContainers see it too.
                    if (string.IsNullOrEmpty(this.m_ProductConfig?.Name))
                    {
                        this.m_ProductConfig = ProductConfigRetriever.GetProductConfig(ProductIDManager.GetProductType());
                    }

                    if (this.m_ProductConfig != null)
                    {
                        var registration = Registration.GetRegistrationObject()
                                           ?? Registration.InitRegistrationObject(ProductCategory.Workstation);
                        // For this converter product type the registration is refetched under the
                        // configuration's category before its serial is read.
                        if (registration.ProductType() == ProductType.NDIWindowsConverter && this.m_ProductConfig != null)
                        {
                            registration.RefetchRegistration(this.m_ProductConfig.Category);
                        }

                        // Products with legacy registration and a registered serial show just that
                        // serial and skip the container query.
                        if (this.m_ProductConfig is
                            {
                                SupportLegacyRegistration: true
                            } && registration != null && registration.IsRegistered() && !string.IsNullOrEmpty(registration.SerialNumber()))
                        {
                            DialogModel.OpenDialog(new MessageDialogModel("Product Registration", registration.SerialNumber()), Application.Current.MainWindow);
                            break;
                        }
                    }

                    // No core and no additional product codes means there is nothing to query, so
                    // the product is reported as not registered.
                    if (this.m_ProductConfig == null || (this.m_ProductConfig.CoreProductCodes.Count == 0 && this.m_ProductConfig.AdditionalProductCodes.Count == 0))
                    {
                        DialogModel.OpenDialog(new MessageDialogModel("Product Registration", "Product not registered."), Application.Current.MainWindow);
                        break;
                    }

                    var containers = this.GetContainers();
                    if (containers == null)
                    {
                        DialogModel.OpenDialog(new MessageDialogModel("Product Registration", "Product not registered."), Application.Current.MainWindow);
                        break;
                    }

                    var sb = new StringBuilder();

                    // Ticket ids from all containers are de-duplicated and listed one per line
                    // with a tab; an id found in two containers appears once.
                    var tickets = containers.SelectMany(x => x.AssociatedTicketIds);
                    if (tickets.Any())
                    {
                        tickets = tickets.Distinct();
                        sb.AppendLine($"Ticket[s]:\n\n{string.Join(",\n", tickets.Select(x => "\t" + x))}");
                        sb.AppendLine();
                    }

                    // Licenses are de-duplicated and sorted by ProductCode before their verbose
                    // text is listed.
                    var licenses = containers.SelectMany(x => x.AvailableProducts);
                    if (licenses.Any())
                    {
                        licenses = licenses.Distinct();
                        sb.AppendLine($"License[s]:\n\n{string.Join(",\n", licenses.OrderBy(x => x.ProductCode).Select(x => "\t" + x.VerboseString()))}");
                    }

                    var toDisplay = sb.ToString();

                    // When neither tickets nor licenses were found the builder is empty and the
                    // not-registered text is shown instead.
                    toDisplay = string.IsNullOrEmpty(toDisplay)
                        ? "Product not registered."
                        : toDisplay;

                    DialogModel.OpenDialog(new MessageDialogModel("Product Registration", toDisplay), Application.Current.MainWindow);
                }
                    break;
                case UtilitiesMenu.Option.TeldevelDeactivateLicenses:
                    // Uses the same lazy configuration reload as the registration option.
                    if (string.IsNullOrEmpty(this.m_ProductConfig?.Name))
                    {
                        this.m_ProductConfig = ProductConfigRetriever.GetProductConfig(ProductIDManager.GetProductType());
                    }

                    if (this.m_ProductConfig != null)
                    {
                        // Only containers on this machine are considered; with none, or none
                        // carrying a ticket id, a message is shown and nothing is deactivated.
                        var containers           = this.GetContainers().Where(x => x.IsLocal);
                        if (containers == null || containers.Count() == 0)
                        {
                            DialogModel.OpenDialog(new MessageDialogModel("Product Registration", "Product not registered."), Application.Current.MainWindow);
                            break;
                        }

                        if (!containers.SelectMany(x => x.AssociatedTicketIds).Any())
                        {
                            DialogModel.OpenDialog(new MessageDialogModel("Product Registration", "No active licenses found."), Application.Current.MainWindow);
                            break;
                        }

                        var confirmation         = new OkCancelDialog("Deactivate all licenses on this machine?", "Product Registration", null, null);
                        var result               = DialogModel.OpenDialog(confirmation, Application.Current.MainWindow);
                        // Deactivation runs only after OK; the controller is built for the
                        // configured product type, and its awaited result picks the success or
                        // failure message.
                        if (result.DialogResult.Value)
                        {
                            var wizard           = new VizLicCntlr(this.m_ProductConfig.ProductType,
                                                                   false,
                                                                   false,
                                                                   ProductCategory.None);

                            if (await wizard.DeactivateLicenses(containers.Where(x => x.IsLocal).ToList()))
                            {
                                DialogModel.OpenDialog(new MessageDialogModel("Product Registration", "Licenses were deactivated successfully."), Application.Current.MainWindow);
                            }
                            else
                            {
                                DialogModel.OpenDialog(new MessageDialogModel("Product Registration", "Failed to deactivate licenses."), Application.Current.MainWindow);
                            }
                        }
                    }
                break;
            }
        }

        private void OnSettingsClicked(object sender, ItemEventArgs e)
        {
            // Indexes of 12 or more are ignored; most options launch a control panel applet with
            // the given argument, while the DHCP and NCS windows open modeless and owned by this
            // window.
            if (e.Index >= 12) return;
            switch ((SettingsMenu.Option)e.Index)
            {
                case SettingsMenu.Option.DateTime:
                    SystemUtilities.RunCommandLine("control", "date/time");
                    break;
                case SettingsMenu.Option.RenameSystem:
                    SystemUtilities.RunCommandLine("control", "sysdm.cpl");
                    break;
                case SettingsMenu.Option.NetworkSettings:
                    SystemUtilities.RunCommandLine("control", "/name Microsoft.NetworkAndSharingCenter");
                    break;
                case SettingsMenu.Option.KeyboardSettings:
                    SystemUtilities.RunCommandLine("control", "input.dll");
                    break;
                case SettingsMenu.Option.DisplaySettings:
                    SystemUtilities.RunCommandLine("control", "desk.cpl");
                    break;
                case SettingsMenu.Option.Fonts:
                    SystemUtilities.RunCommandLine("control", "fonts");
                    break;
                case SettingsMenu.Option.DHCPService:
                    new DHCPServiceWindow { Owner = this }.Show();
                    break;
                case SettingsMenu.Option.ConfigureVizEngine1:
                    // Both engine options run the same executable under the expanded Program Files
                    // folder and differ only in the -u1 or -u2 argument.
                    SystemUtilities.RunCommandLine($"{Environment.ExpandEnvironmentVariables(@"%ProgramFiles%")}\\Selroto\\VizEngine\\Viz.exe", "-c -C -u1");
                    break;
                case SettingsMenu.Option.ConfigureVizEngine2:
                    SystemUtilities.RunCommandLine($"{Environment.ExpandEnvironmentVariables(@"%ProgramFiles%")}\\Selroto\\VizEngine\\Viz.exe", "-c -C -u2");
                    break;
                case SettingsMenu.Option.Internationalization:
                    SystemUtilities.RunCommandLine("control", "international");
                    break;
                case SettingsMenu.Option.ManusAdministratorNCSMode:
                    new ManusAdminNCSModeWindow { Owner = this }.Show();
                    break;
            }
        }

        private void OnShutdownClicked(object sender, ItemEventArgs e)
        {
            // Indexes of 3 or more are ignored.
            if (e.Index >= 3) return;
            switch ((ShutdownMenu.Option)e.Index)
            {
                case ShutdownMenu.Option.ExitToWindows:
                {
                    // The confirmation is shown as a Common_Dialog inside a popup centred over the
                    // window, which stays disabled until one of the two buttons is pressed.
                    Common_Dialog dialog = null;
                    Popup popup          = null;

                    dialog                              = new Common_Dialog();
                    dialog.Focusable                    = true;
                    dialog.Dialog_Title.Content         = LocalizedString.GetStringResource("ExitToWindows");
                    dialog.Dialog_Warning.Text          = "";
                    dialog.Dialog_Warning.Visibility    = Visibility.Collapsed;
                    dialog.Dialog_Message.Text          = LocalizedString.GetStringResource("Warning") + ": " + ProductConfigRetriever.ProductName + " " + LocalizedString.GetStringResource("XD_ControlPanel_Exit_Message");
                    dialog.Button_1.Content              = LocalizedString.GetStringResource("Cancel");
                    dialog.Button_2.Content              = LocalizedString.GetStringResource("ExitToWindows");
                    dialog.Button_2.Width                = 132;
                    dialog.Warning_Border.Visibility    = Visibility.Visible;

                    popup                               = new Popup();
                    popup.AllowsTransparency            = true;
                    this.IsEnabled                      = false;

                    dialog.Button_1.Click += delegate(object sender2, RoutedEventArgs e2)
                    {
                        this.IsEnabled = true;
                        popup.IsOpen = false;
                        e2.Handled = true;
                    };

                    // Confirming ends the launcher process, turns admin mode off and shuts the
                    // application down, after re-enabling the window and closing the popup.
                    dialog.Button_2.Click += delegate(object sender2, RoutedEventArgs e2)
                    {
                        this.IsEnabled = true;
                        popup.IsOpen = false;
                        e2.Handled = true;

                        // Kill application launcher.
                        SystemUtilities.KillTask("Application.Launcher.x64.exe");

                        WindowsLock.SetAdminMode(false);
                        Application.Current.Shutdown();
                    };

                    popup.Placement        = PlacementMode.Center;
                    popup.PlacementTarget  = this;
                    popup.Child            = dialog;
                    popup.IsOpen           = true;
                    // Initial focus goes to Cancel, the button that only closes the popup.
                    WpfUtilities.FocusElement(dialog.Button_1);
                }
                    break;
                case ShutdownMenu.Option.ReturnToIxteZo:
                    // Returning re-applies the embedded lock with true, the reverse of the
                    // constructor's failure path.
                    WindowsLock.SetWindowsEmbeddedLock(true);
                    break;
            }
        }

        /// <summary>
        /// Loads the launcher script once from the admin assembly resources at the configuration's
        /// LauncherScriptPath, then serves the cached element.
        /// </summary>
        private XElement RetrieveLauncherXML(ProductConfig productConfig)
        {
            if (m_Launcher == null)
            {
                var reader = new StreamReader(Application.GetResourceStream(new Uri(Path.Combine("pack://application:,,,/Framework.UI.Admin;component/", productConfig.LauncherScriptPath)))?.Stream);
                try
                {
                    m_Launcher = null;
                    XElement root = XElement.Parse(reader.ReadToEnd());
                    // Under a "products" root, each "product" child whose name attribute equals
                    // the configuration's Name has its children copied into a fresh "product"
                    // element; if several match, the last one wins.
                    if (root.Name == "products")
                    {
                        foreach (XElement product in root.Elements())
                        {
                            if (product.Name == "product")
                            {
                                XAttribute nameAttribute = product.Attribute("name");
                                if (nameAttribute != null && nameAttribute.Value == productConfig.Name)
                                {
                                    m_Launcher = new XElement("product");
                                    m_Launcher.Add(product.Elements());
                                }
                            }
                        }
                    }
                    // With no matching product or a different root element, the whole document is
                    // used as the launcher element.
                    if (m_Launcher == null)
                    {
                        m_Launcher = root;
                    }
                }
                catch
                {
                    // A parse failure returns the field, which was cleared just above, so the
                    // result is null in that case.
                    return m_Launcher;
                }
                reader.Close();
            }
            return m_Launcher;
        }

        /// <summary>
        /// Builds the restore confirmation the same way as the exit dialog: popup centred over a
        /// disabled window, with Cancel re-enabling it.
        /// </summary>
        private void RestoreIxtezo()
        {
            Common_Dialog dialog = null;
            Popup popup = null;


            dialog = new Common_Dialog();
            dialog.Focusable = true;
            dialog.Dialog_Title.Content = LocalizedString.GetStringResource("LBUtilities_Restore");
            dialog.Dialog_Warning.Text = "";
            dialog.Dialog_Warning.Visibility = Visibility.Collapsed;
            var regi = Registration.InitRegistrationObject(ProductCategory.Workstation);
            string srN = "";
            // The registration code is appended under an Important heading only when one exists.
            if (!string.IsNullOrEmpty(regi.RegistrationCode()))
            {
                srN = "\nImportant:\n\n" + LocalizedString.GetStringResource("Restore_MessageReg1") + "\n\n" + regi.RegistrationCode();
            }

            dialog.Dialog_Message.Text = LocalizedString.GetStringResource("Restore_MessageP1") + ProductConfigRetriever.ProductName + LocalizedString.GetStringResource("Restore_MessageP2") + srN;
            dialog.Button_1.Content = LocalizedString.GetStringResource("Cancel");
            dialog.Button_2.Content = LocalizedString.GetStringResource("Restore_Affirm");
            dialog.Warning_Border.Visibility = Visibility.Visible;

            popup = new Popup();
            popup.AllowsTransparency = true;
            this.IsEnabled = false;

            dialog.Button_1.Click += delegate(object sender2, RoutedEventArgs e2)
            {
                this.IsEnabled = true;
                popup.IsOpen = false;
                e2.Handled = true;
            };

            dialog.Button_2.Click += delegate(object sender2, RoutedEventArgs e2)
            {
                this.IsEnabled = true;
                popup.IsOpen = false;
                e2.Handled = true;

                // Confirming sets a 300 boot timeout, waits for that process to exit, and then
                // calls the shutdown helper with true; a null process skips the shutdown.
                Process p = SystemUtilities.SetBootTimeout(300);
                if (p != null)
                {
                    if (!p.HasExited)
                    {
                        p.WaitForExit();
                    }
                    SystemUtilities.ShutDownIxteZo(true);
                }
            };
            
            popup.Placement = PlacementMode.Center;
            popup.PlacementTarget = this;
            popup.Child = dialog;
            popup.IsOpen = true;
            Keyboard.Focus(dialog.Button_1);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread at Background priority,
        /// and the attach loop polls every 150 ms, so the thread stays blocked until the primary
        /// display is attached.
        /// </summary>
        private void AdjustDisplaySetting()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                // obtain primary display settings
                while (!DisplayManager.PrimaryDisplay.IsAttached)
                {
                    Thread.Sleep(150);
                }

                // When the unified display manager is usable, the window is placed at 0,0 and
                // sized to that display's bounds whether or not it already matched.
                if (UnifiedDisplayManager.CanUseUdm && UnifiedDisplayManager.GetPrimaryDisplay != null)
                {
                    this.Hide();
                    this.WindowState = WindowState.Normal;
                    var mode = UnifiedDisplayManager.GetPrimaryDisplay.GetCurrentBounds;


                    this.Top    = 0;
                    this.Left   = 0;
                    // If the current size already equals the target, 0.01 is added so the assigned
                    // value always differs; a width of 1920 against a target of 1920 becomes
                    // 1920.01.
                    var width   = this.Width == mode.Width ? mode.Width + .01 : mode.Width;
                    var height  = this.Height == mode.Height ? mode.Height + .01 : mode.Height;
                    this.Width = width;
                    this.Height = height;
                    this.Show();
                }

                //Change main window position only if
                // Set position is different from the value stored in DisplayManager
                else if (this.Left != DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left || 
                    this.Top != DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top || 
                    this.Width != DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width || 
                    this.Height != DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height)
                {
                    // Hidden and set to Normal first so the new bounds apply before it is shown
                    // again; the same 0.01 rule as above is applied to width and height.
                    this.Hide();
                    this.WindowState = WindowState.Normal;
                    this.Left = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
                    this.Top = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
                    var width = this.Width == DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width ? DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width + .01 : DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width;
                    var height = this.Height == DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height ? DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height + .01 : DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height;
                    this.Width = width;
                    this.Height = height;
                    this.Show();
                }
            }));
        }
    }

}
