/*
 * Declares MainWindow's type-level state: built-in backdrop defaults, the WPF dependency
 * properties that expose backdrop, NDI, session, KVM and DHCP settings for binding, process-wide
 * collections, and private enums. The private Default* values feed the metadata of the backdrop
 * dependency properties, so each window starts with those values until a binding or setter
 * replaces them. Static fields here live for the whole process and are shared by every MainWindow
 * instance.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.StreamUpdate;
using Components.UI.VideoControls.ViewModels;
using Components.UI.WindowedControls;
using FrameWork.Versions.Base;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.UnifiedDisplayManager;
using Ionic.Zip;
using MIConvexHull;
using PrisaDex.XDControlPanel.CustomControls;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Framework.Licensing.TELDEVEL;
using System.Diagnostics.CodeAnalysis;

namespace PrisaDex.XDControlPanel
{
    public partial class MainWindow : Window, INotifyPropertyChanged, ICancelsStartupEvents
    {
        /// <summary>
        /// Starts true and can only be changed from inside MainWindow; being static, one value
        /// serves every window.
        /// </summary>
        public static bool _IsDPIGood { get; private set; } = true;
        #region Static Members        

        /// <summary>
        /// Static initializers run in textual order within this file, so these Default* fields must
        /// stay above the registrations that read them; moved below, the Uri would still be null
        /// when BackdropImageFilePathProperty is registered, and the type initializer would fail.
        /// </summary>
        private static readonly Uri DefaultBackdropImageURI = new("pack://application:,,,/Images/Start_Screen_Background-IxteZo_Flex_Dual.png");
        private static readonly double DefaultBackdropImageScaleAmount = 4;
        private static readonly double DefaultBackdropImageBlurAmount = 50;
        private static readonly double DefaultBackdropImageOpacityAmount = 40;

        /// <summary>
        /// Hex strings are in #AARRGGBB form; #FF1E2226, for instance, is fully opaque with red 30,
        /// green 34 and blue 38.
        /// </summary>
        private static readonly string DefaultBackdropSolidColorHex = "#FF1E2226";
        private static readonly string DefaultBackdropGradientTopColorHex = "#FF243859";
        private static readonly string DefaultBackdropGradientBottomColorHex = "#FF342E34";
        private static readonly string DefaultBackdropLabelColorHex = "#FFC8C8C8";

        /// <summary>
        /// The default is the pack URI text itself, since OriginalString returns the string as it
        /// was written, so code reading this property must accept a pack URI as well as a file
        /// path.
        /// </summary>
        public static readonly DependencyProperty BackdropImageFilePathProperty = DependencyProperty.Register("BackdropImageFilePath",
            typeof(string), typeof(MainWindow), new PropertyMetadata(DefaultBackdropImageURI.OriginalString));

        public static readonly DependencyProperty BackdropImageBlurAmountProperty =
                    DependencyProperty.Register("BackdropImageBlurAmount",
                    typeof(double), typeof(MainWindow), new PropertyMetadata(DefaultBackdropImageBlurAmount));


        public static readonly DependencyProperty BackdropImageScaleAmountProperty =
                    DependencyProperty.Register("BackdropImageScaleAmount",
                    typeof(double), typeof(MainWindow), new PropertyMetadata(DefaultBackdropImageScaleAmount));

        public static readonly DependencyProperty BackdropImageOpacityAmountProperty =
            DependencyProperty.Register("BackdropImageOpacityAmount",
            typeof(double), typeof(MainWindow), new PropertyMetadata(DefaultBackdropImageOpacityAmount));

        /// <summary>
        /// The brush is converted once when the type initializes, so every window shares the same
        /// default brush object until its own value is set.
        /// </summary>
        public static readonly DependencyProperty BackdropLabelBrushProperty = DependencyProperty.Register("BackdropLabelBrush",
            typeof(SolidColorBrush), typeof(MainWindow), new PropertyMetadata(new BrushConverter().ConvertFrom(DefaultBackdropLabelColorHex)));

        public static readonly DependencyProperty BackdropSolidColorBrushProperty = DependencyProperty.Register("BackdropSolidColorBrush",
            typeof(SolidColorBrush), typeof(MainWindow), new PropertyMetadata(new BrushConverter().ConvertFrom(DefaultBackdropSolidColorHex)));

        /// <summary>
        /// Color is a struct, so the object returned by ConvertFromString is unboxed with a cast to
        /// match the registered property type.
        /// </summary>
        public static readonly DependencyProperty BackdropGradientTopColorProperty = DependencyProperty.Register("BackdropGradientTopColor",
            typeof(Color), typeof(MainWindow), new PropertyMetadata((Color)ColorConverter.ConvertFromString(DefaultBackdropGradientTopColorHex)));

        public static readonly DependencyProperty BackdropGradientBottomColorProperty = DependencyProperty.Register("BackdropGradientBottomColor",
            typeof(Color), typeof(MainWindow), new PropertyMetadata((Color)ColorConverter.ConvertFromString(DefaultBackdropGradientBottomColorHex)));

        /// <summary>
        /// NDIOutCodecQualityChanged runs when the value changes on an instance; WPF does not
        /// invoke it for the initial default.
        /// </summary>
        public static readonly DependencyProperty NDIOutCodecQualityProperty = DependencyProperty.Register("NDIOutCodecQuality",
            typeof(double), typeof(MainWindow),
            new UIPropertyMetadata(NDIOutputQualityUserControl.PresetStandard, NDIOutCodecQualityChanged));

        public static readonly DependencyProperty CanConfigureNdiCodecQualityOverrideProperty = DependencyProperty.Register("CanConfigureNdiCodecQualityOverride",
            typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty MatroxGenlockBlackburstProperty = DependencyProperty.Register("MatroxGenlockBlackburst",
            typeof(bool), typeof(MainWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// No metadata is given here or for SelectedSessionPreset, so each reads as its type's
        /// default value until set.
        /// </summary>
        public static readonly DependencyProperty SelectedSessionDetailsProperty = DependencyProperty.Register("SelectedSessionDetails",
            typeof(SessionDetails), typeof(MainWindow));

        public static readonly DependencyProperty ManageSessionPopupPlacementProperty = DependencyProperty.Register("ManageSessionPopupPlacement",
            typeof(PlacementMode), typeof(MainWindow), new PropertyMetadata(PlacementMode.Bottom));

        /// <summary>
        /// Static, so the collection and any bindings to it are shared across windows rather than
        /// rebuilt per instance.
        /// </summary>
        private static ObservableCollection<SDIConfigEntry> m_SdiCardConfigs = new();
        /// <summary>
        /// Starts null, unlike the neighbouring collections, so readers must handle the unset case.
        /// </summary>
        private static AddOnCollection m_AddOns = null;


        #endregion

        /// <summary>
        /// Each of these three collections is created empty at type load and shared by all windows.
        /// </summary>
        private static SupplementalCollection m_DocsList = new();
        private static SupplementalCollection m_SupportList = new();
        private static SupplementalCollection m_LicenseList = new();

        #region Dependency properties

        public static readonly DependencyProperty SelectedSessionPresetProperty = DependencyProperty.Register("SelectedSessionPreset",
            typeof(SessionPreset), typeof(MainWindow));

        public static readonly DependencyProperty ShowNonstandardWarningProperty = DependencyProperty.Register("ShowNonstandardWarning",
            typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty ConnectorChangesPendingProperty = DependencyProperty.Register("ConnectorChangesPending",
            typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty LivePanelModelProperty = DependencyProperty.Register("LivePanelModel",
            typeof(LivePanelPasswordViewModel), typeof(MainWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowPremiumAccessSerialTextBoxProperty = DependencyProperty.Register("ShowPremiumAccessSerialTextBox",
            typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

        /// <summary>
        /// The default text matches the name of KvmMode.Off.
        /// </summary>
        public static readonly DependencyProperty KVMModeStringProperty = DependencyProperty.Register("KVMModeString",
            typeof(string), typeof(MainWindow), new PropertyMetadata("Off"));

        public static readonly DependencyProperty DHCPServiceProperty = DependencyProperty.Register("DHCPService",
            typeof(DHCPService), typeof(MainWindow), new PropertyMetadata(null));

        /// <summary>
        /// Members carry explicit 32-bit values rather than 0, 1 and 2, so a stored or compared
        /// value must equal these exact constants; default(KvmMode) is 0 and matches no named
        /// member.
        /// </summary>
        private enum KvmMode : uint
        {
            Off = 0x20434DC9,
            MonitorOnly = 0x27452CB9,
            FullControl = 0xA15084EE
        }
        #endregion

        /// <summary>
        /// Static, so once set it stays set for the rest of the process, across all windows.
        /// </summary>
        private static bool m_HasShownWatermarkWarning = false;

        /// <summary>
        /// Values follow declaration order from 0, so XD is 0 and LiveText is 5; inserting a member
        /// before LiveText would shift the numbers of those after it.
        /// </summary>
        private enum AppType
        {
            XD,
            ChildWindow,
            AddOn,
            NoLauncherXML,
            Other,
            LiveText,
        }

        /// <summary>
        /// An unassigned field of this type reads as WaitingOnLiveTabToOpen, the 0 member, not
        /// NotWaitingOnLiveTab.
        /// </summary>
        private enum LiveTabStatus
        {
            WaitingOnLiveTabToOpen,
            WaitingOnLiveTabToClose,
            NotWaitingOnLiveTab
        }
    }
}
