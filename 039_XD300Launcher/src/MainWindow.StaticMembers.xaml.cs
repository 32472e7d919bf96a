/*
 * Holds MainWindow's static members: enums that index its keyboard, app and start menus and name
 * app types, channel and tab limits, and dependency properties registered on MainWindow with their
 * defaults. It also holds a converter that shows drive session content only when a bound count is
 * above two. The dependency properties give XAML bindings a value before any instance code sets
 * one. Of those shown, only NDIOutCodecQuality has a change callback, NDIOutCodecQualityChanged,
 * which runs each time its value changes.
 */
using CLR = FrameWork.Versions.Base.CLR;

using Components.UI.Config;
using Components.UI.Styles;



using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.UnifiedDisplayManager;


using Microsoft.Win32;


using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Principal;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

namespace XD300_Launcher
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public enum KeyboardMenu
        {
            NewSession,
            SpeedEdit,
            LiveText
        }

        /// <summary>
        /// Count comes after the last real entry, so its value, 4, is the number of app menu
        /// entries before it.
        /// </summary>
        public enum AppMenuIndexes
        {
            Live,
            Manage,
            SpeedEdit,
            LiveText,
            Count
        }

        /// <summary>
        /// Count here is 6, the number of start menu entries listed before it.
        /// </summary>
        public enum StartMenuIndexes
        {
            New,
            Open,
            Shutdown,
            Utilities,
            Docs,
            AddOns,
            Count
        }

        private enum AppType
        {
            LiveText,
            SpeedEdit,
            XD,
            ChildWindow,
            AddOn,
            NoLauncherXML,
            Other,
            Old,
        }
        /// <summary>
        /// Members carry fixed 32-bit values rather than 0, 1, 2, so any code that stores or
        /// compares a KvmMode must use these exact values.
        /// </summary>
        private enum KvmMode : uint
        {
            Off = 541281737u,
            MonitorOnly = 658844857u,
            FullControl = 2706408686u,
        }

        public static int DEFAULT_TAB_NUM_COLLECTION = 10;
        private static int MAX_NUM_CHANNELS = 8;

        /// <summary>
        /// The default is one GenlockSettings object made at registration. As a dependency property
        /// default it is shared by every MainWindow that has not set its own value.
        /// </summary>
        public static readonly DependencyProperty GenlockSettingsProperty = DependencyProperty.Register("GenlockSettings", typeof(GenlockSettings), typeof(MainWindow),
            new PropertyMetadata(new GenlockSettings()));

        public static readonly DependencyProperty HasAddonsProperty = DependencyProperty.Register("HasAddons", typeof(bool), typeof(MainWindow),
            new PropertyMetadata(false));

        public static readonly DependencyProperty SessionSetupExpandedProperty = DependencyProperty.Register("SessionSetupExpanded", typeof(bool), typeof(MainWindow),
            new PropertyMetadata(false));

        public static readonly DependencyProperty StorageExpandedProperty = DependencyProperty.Register("StorageExpanded", typeof(bool), typeof(MainWindow),
            new PropertyMetadata(false));

        public static readonly DependencyProperty VideoSettingsExpandedProperty = DependencyProperty.Register("VideoSettingsExpanded", typeof(bool), typeof(MainWindow),
            new PropertyMetadata(false));

        public static readonly DependencyProperty VideoSettingsStringProperty = DependencyProperty.Register("VideoSettingsString", typeof(string), typeof(MainWindow),
            new PropertyMetadata("Video Settings"));

        public static readonly DependencyProperty ShowNonstandardWarningProperty = DependencyProperty.Register("ShowNonstandardWarning", typeof(bool), typeof(MainWindow),
            new PropertyMetadata(false));

        /// <summary>
        /// Starts true, and only MainWindow can change it because the setter is private.
        /// </summary>
        public static bool _IsDPIGood { get; private set; } = true;
        private static bool m_HasShownWatermarkWarning = false;
        private static int DEFAULT_CONFIG_INDEX = 6;
        /// <summary>
        /// Defaults to NDIOutputQualityUserControl.PresetStandard.
        /// </summary>
        public static readonly DependencyProperty NDIOutCodecQualityProperty = DependencyProperty.Register("NDIOutCodecQuality",
            typeof(double),
            typeof(MainWindow),
            new UIPropertyMetadata(NDIOutputQualityUserControl.PresetStandard, new PropertyChangedCallback(NDIOutCodecQualityChanged))
        );
        /// <summary>
        /// Maps a bound number to Visibility. Null gives UnsetValue, so the binding falls back to
        /// its fallback or default. Otherwise only values above 2 show the element: 3 gives
        /// Visible, while 2 or 0 give Collapsed.
        /// </summary>
        public class DriveSessionVisibilityConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return DependencyProperty.UnsetValue;
                }

                // The value's text must be a whole number: int.Parse throws on text such as "2.5",
                // so the bound value has to format as an integer.
                int intValue = int.Parse(value.ToString());

                if (intValue > 2)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }

            /// <summary>
            /// One-way only: any binding that writes back through this converter throws.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
