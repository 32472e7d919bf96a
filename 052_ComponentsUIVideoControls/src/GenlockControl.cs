/*
 * Holds the user's genlock settings for the switcher output, stores them, and sends them to the
 * output service. The output format picks one of three modes: 1080p, other HD, or SD. `init` uses
 * the mode to enable the matching editors and to choose a settings group, then loads the saved
 * values into the dependency properties. Any change to the six genlock properties goes through
 * `Properties_Changed` to `SendGenlockData`. That method writes the shared `StateData` builder and
 * also sends an XML message. `Serialize` writes the current values back to the chosen settings
 * group after edits, radio clicks and restores.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Styles;
using FrameWork.Communication3.CLR;
using FrameWork.Communication4.CLR;
using Google.ProtocolBuffers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Framework.UI;

using configuration = FrameWork.Data.Genlock.configuration;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for GenlockControl.xaml
    /// </summary>
    public partial class GenlockControl : UserControl
    {
        /// <summary>
        /// Name of the target that `SendGenlockData` passes to `Xml.Send`.
        /// </summary>
        private static String m_output_server = "hd_output:command";

        /// <summary>
        /// These defaults serve three purposes: the dependency property defaults, the values sent
        /// when genlock is off, and the values restored by the restore handlers.
        /// </summary>
        private static double DEF_CenterFrequency = 0d;
        private static double DEF_VerticalPosition = 0d;
        private static double DEF_HorizontalPosition = 0d;
        private static double DEF_Phase = 0d;
        private static int DEF_Reference_Level = 0;

        /// <summary>
        /// The default is computed once from `SwitcherProperties` when the class is first used. For
        /// example, a `YRes` of 720 or 1080 gives true and 576 gives false. Setting the property
        /// later calls `init` again.
        /// </summary>
        public static readonly DependencyProperty IsSwitcherHDProperty = DependencyProperty.Register(
          "IsSwitcherHD",
          typeof(Boolean),
          typeof(GenlockControl),
        new PropertyMetadata(SwitcherProperties.YRes > 576,SwitcherOutputFormatChanged)
        );
        /// <summary>
        /// Both conditions must hold, so 1080 progressive gives true while 1080 interlaced gives
        /// false and falls into the plain HD mode. Because this property is also true whenever
        /// `IsSwitcherHD` is, `init` must test it first.
        /// </summary>
        public static readonly DependencyProperty IsSwitcher1080pProperty = DependencyProperty.Register(
          "IsSwitcher1080p",
          typeof(Boolean),
          typeof(GenlockControl),
        new PropertyMetadata(SwitcherProperties.YRes > 720 && !SwitcherProperties.Interlaced, SwitcherOutputFormatChanged)
        );

        public Boolean IsSwitcherHD
        {
            get { return (Boolean)GetValue(IsSwitcherHDProperty); }
            set { SetValue(IsSwitcherHDProperty, value); }
        }

        public Boolean IsSwitcher1080p
        {
            get { return (Boolean)GetValue(IsSwitcher1080pProperty); }
            set { SetValue(IsSwitcher1080pProperty, value); }
        }

        public bool ResolutionSupportsGenlock
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Name of the settings group used to load and save values. It stays null in design mode or
        /// before `init` succeeds, and while it is null `Serialize` writes nothing.
        /// </summary>
        private string m_configname = null;

        [Category("ZennoNia"), Description("Duh")]
        public bool GenlockEnable
        {
            get { return (bool)GetValue(GenlockEnableProperty); }
            set { SetValue(GenlockEnableProperty, value); }
        }

        [Category("ZennoNia"), Description("CenterFrequency is a double -1 to +1, default to 0")]
        public double CenterFrequency
        {
            get { return (double)GetValue(CenterFrequencyProperty); }
            set { SetValue(CenterFrequencyProperty, value); }
        }

        [Category("ZennoNia"), Description("VerticalPosition -100% to 100% default to 0")]
        public double VerticalPosition
        {
            get { return (double)GetValue(VerticalPositionProperty); }
            set { SetValue(VerticalPositionProperty, value); }
        }

        [Category("ZennoNia"), Description("HorizontalPosition -100% to 100% default to 0")]
        public double HorizontalPosition
        {
            get { return (double)GetValue(HorizontalPositionProperty); }
            set { SetValue(HorizontalPositionProperty, value); }
        }
        [Category("ZennoNia"), Description("Phase is a double -180 to 180 default to 0 (degree units)")]
        public double Phase
        {
            get { return (double)GetValue(PhaseProperty); }
            set { SetValue(PhaseProperty, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ReferenceLevel
        {
            get { return (int)GetValue(ReferenceLevelProperty); }
            set { SetValue(ReferenceLevelProperty, value); }
        }

        public bool ShowCenterFrequency
        {
            get { return (bool)GetValue(ShowVideoCenterFrequencyProperty); }
            set { SetValue(ShowVideoCenterFrequencyProperty, value); }
        }

        public static readonly DependencyProperty GenlockEnableProperty =
            DependencyProperty.Register("GenlockEnable", typeof(bool), typeof(GenlockControl),
                new FrameworkPropertyMetadata(false, Properties_Changed));

        public static readonly DependencyProperty CenterFrequencyProperty =
            DependencyProperty.Register("CenterFrequency", typeof(double), typeof(GenlockControl),
                new FrameworkPropertyMetadata(DEF_CenterFrequency, Properties_Changed));

        public static readonly DependencyProperty VerticalPositionProperty =
            DependencyProperty.Register("VerticalPosition", typeof(double), typeof(GenlockControl),
                new FrameworkPropertyMetadata(DEF_VerticalPosition, Properties_Changed));

        public static readonly DependencyProperty HorizontalPositionProperty =
            DependencyProperty.Register("HorizontalPosition", typeof(double), typeof(GenlockControl),
                new FrameworkPropertyMetadata(DEF_HorizontalPosition, Properties_Changed));

        public static readonly DependencyProperty PhaseProperty =
            DependencyProperty.Register("Phase", typeof(double), typeof(GenlockControl),
                new FrameworkPropertyMetadata(DEF_Phase, Properties_Changed));

        public static readonly DependencyProperty ReferenceLevelProperty =
            DependencyProperty.Register("ReferenceLevel", typeof(int), typeof(GenlockControl),
                new FrameworkPropertyMetadata(0, Properties_Changed));

        /// <summary>
        /// This property has no change callback, so toggling it never sends genlock data.
        /// </summary>
        public static readonly DependencyProperty ShowVideoCenterFrequencyProperty =
             DependencyProperty.Register("ShowCenterFrequency", typeof(Boolean), typeof(GenlockControl),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Shared state object named "Genlock.Configuration". `SendGenlockData` fills its builder
        /// with every change.
        /// </summary>
        private StateData<configuration.Builder> m_GenlockFc4 = new StateData<configuration.Builder>("Genlock.Configuration", configuration.CreateBuilder());

        /// <summary>
        /// Raised by `Properties_Changed` only when `GenlockEnable` changes.
        /// </summary>
        public event EventHandler GenlockEnabledChanged;
        public GenlockControl()
        {
            // `init` needs the named elements created by `InitializeComponent`, such as
            // `PhaseSlider` and the radios, so it must run after it.
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Writes each value with `ToString`, and `init` reads it back with `TryParse`. The six
        /// attribute names must stay the same in both methods.
        /// </summary>
        private void Serialize()
        {
            if(!String.IsNullOrEmpty(m_configname))
            {
                UserHandler.GetUserHandler().SetAttribute("GenlockEnable", GenlockEnable.ToString(), m_configname, true);
                UserHandler.GetUserHandler().SetAttribute("CenterFrequency", CenterFrequency.ToString(), m_configname, true);
                UserHandler.GetUserHandler().SetAttribute("VerticalPosition", VerticalPosition.ToString(), m_configname, true);
                UserHandler.GetUserHandler().SetAttribute("HorizontalPosition", HorizontalPosition.ToString(), m_configname, true);
                UserHandler.GetUserHandler().SetAttribute("Phase", Phase.ToString(), m_configname, true);
                UserHandler.GetUserHandler().SetAttribute("ReferenceLevel", ReferenceLevel.ToString(), m_configname, true);
            }
        }

        private void OnFinishedEditing(object sender, EventArgs e)
        {
            Serialize();
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            Serialize();
        }

        /// <summary>
        /// Sets up the mode, loads the saved settings and sends them once. It runs from the
        /// constructor and again whenever `IsSwitcherHD` or `IsSwitcher1080p` changes.
        /// </summary>
        private void init()
        {
            // In design mode, or before the template elements exist, the method stops early and
            // `m_configname` is left as it was.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            if (PhaseSlider == null)
                return;
            // The name is reset so that a mode with no settings group skips loading.
            m_configname = null;
            if(!ResolutionSupportsGenlock)
            {
                IsEnabled = false;
            }
            else  if(IsSwitcher1080p)
            {
                //Options for HDV will be same as SD-both lock to either HD or SD
                PhaseSlider.IsEnabled = false;
                // In 1080p mode the reference choice is fixed to SD, so both radios are locked. It
                // shares the HD settings group with plain HD mode.
                HD_radio.IsEnabled = false;
                SD_radio.IsEnabled = false;
                m_configname = "Genlock_HD_settings";
            }
            else if(IsSwitcherHD) // HD
            {
                // Plain HD is the only mode where the user can choose between SD and HD reference.
                // The phase editor is available only in SD mode.
                PhaseSlider.IsEnabled = false;
                HD_radio.IsEnabled = true;
                SD_radio.IsEnabled = true;
                m_configname = "Genlock_HD_settings";
            }
            else  // SD
            {
                PhaseSlider.IsEnabled = true;
                HD_radio.IsEnabled = false;
                SD_radio.IsEnabled = false;
                m_configname = "Genlock_SD_settings";
            }
            if (!String.IsNullOrEmpty(m_configname))
            {
                // Each value is read separately. A missing or unparsable attribute leaves the
                // property at its current value. Each successful assignment that changes a value
                // also sends data through `Properties_Changed`.
                double dval = 0d;
                if (Double.TryParse(UserHandler.GetUserHandler().GetAttribute("CenterFrequency", m_configname), out dval))
                {
                    CenterFrequency = dval;
                }
                if (Double.TryParse(UserHandler.GetUserHandler().GetAttribute("VerticalPosition", m_configname), out dval))
                {
                    VerticalPosition = dval;
                }
                if (Double.TryParse(UserHandler.GetUserHandler().GetAttribute("HorizontalPosition", m_configname), out dval))
                {
                    HorizontalPosition = dval;
                }
                if (Double.TryParse(UserHandler.GetUserHandler().GetAttribute("Phase", m_configname), out dval))
                {
                    Phase = dval;
                }

                int nval = 0;
                // Any stored integer other than 0 is treated as the HD reference by
                // `SendGenlockData`. For example, a stored "2" parses to 2 and is sent as "hd".
                if (Int32.TryParse(UserHandler.GetUserHandler().GetAttribute("ReferenceLevel", m_configname), out nval))
                {
                    ReferenceLevel = nval;
                }

                bool bval = false;
                if(!ResolutionSupportsGenlock)
                {
                    GenlockEnable = false;
                }
                else
                    if (Boolean.TryParse(UserHandler.GetUserHandler().GetAttribute("GenlockEnable", m_configname), out bval))
                {
                    GenlockEnable = bval;
                }

                // The radios follow `ReferenceLevel` only in plain HD mode. In 1080p and SD modes
                // SD is always shown checked.
                if (IsSwitcher1080p)
                {
                    SD_radio.IsChecked = true;
                }
                else
                    if (IsSwitcherHD)
                    {
                        if(ReferenceLevel == 0)
                        {
                            SD_radio.IsChecked = true;
                        }
                        else
                        {
                            HD_radio.IsChecked = true;
                        }
                    }
                    else
                    {
                        SD_radio.IsChecked = true;
                    }
                Horizontal_Position.Increment = 0.01;
                Vertical_Position.Increment = 0.01;
                PhaseSlider.Increment = 0.1;
                Horizontal_Position.DecimalPlaces = 2;
                Vertical_Position.DecimalPlaces = 2;
                PhaseSlider.DecimalPlaces = 1;
                // WPF calls change callbacks only when a value actually changes. If every loaded
                // value equals the current one, nothing has been sent yet, so this explicit call
                // makes sure the device receives the settings at least once.
                SendGenlockData();
            }
        }

        private static void SwitcherOutputFormatChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as GenlockControl;
            if (item == null)
                return;
            item.init();
        }

        /// <summary>
        /// Shared callback for the six genlock properties. Each effective value change is sent
        /// straight away, so a single user edit produces one send.
        /// </summary>
        private static void Properties_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as GenlockControl;
            if (item == null)
                return;

            item.SendGenlockData();
            if ((e.Property == GenlockEnableProperty) && (item.GenlockEnabledChanged != null))
            {
                item.GenlockEnabledChanged(item, EventArgs.Empty);
            }
        }

        private void OnTSMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the element turns genlock on. If it was off, this sends data and raises
            // `GenlockEnabledChanged`.
            if (!(sender is FrameworkElement)) return;
            GenlockEnable = true;

        }

        private void OnTSMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Builds a single set of values and sends it twice: once through the shared state object
        /// and once as an XML message to `m_output_server`. `ReferenceLevel` maps 0 to "sd" and any
        /// other value to "hd".
        /// </summary>
        void SendGenlockData()
        {
            var sCenter = CenterFrequency;
            var sVertical = VerticalPosition;
            var sHorizontal = HorizontalPosition;
            var sPhase = Phase;
            string refString = ReferenceLevel == 0 ? "sd" : "hd";
            configuration.Types.reference_type_enum refLevel = ReferenceLevel == 0 ? configuration.Types.reference_type_enum.GENLOCK_REF_SD : configuration.Types.reference_type_enum.GENLOCK_REF_HD;
            // When genlock is off, the position and phase values are replaced with their defaults
            // and the reference becomes "disabled". The center frequency is still sent as the user
            // set it.
            if (!GenlockEnable)
            {
                sVertical = DEF_VerticalPosition;
                sHorizontal = DEF_HorizontalPosition;
                sPhase = DEF_Phase;
                refString = "disabled";
                refLevel = configuration.Types.reference_type_enum.GENLOCK_REF_DISABLED;
            }
            // The fields are written again on each pass until `ChangedAndSync` returns true.
            do
            {
                var data = m_GenlockFc4.GetData();
                data.CenterFreq = sCenter;
                data.VerticalPosition = sVertical;
                data.HorizontalPosition = sHorizontal;
                data.Phase = sPhase;
                // Option for locking HD to SD GENLOCK_REF_SD = 1, GENLOCK_REF_HD = 2,  GENLOCK_REF_DISABLED = 3
                data.ReferenceType = refLevel;

            } while (!m_GenlockFc4.ChangedAndSync());

            // The XML attributes carry the same values as the state object. The reference is sent
            // as the text "sd", "hd" or "disabled" rather than as the enum.
            using (var xml = new Xml(new XElement
                (
                    "genlock_settings",
                      new XAttribute("center_freq", sCenter),
                      new XAttribute("vertical_position", sVertical),
                      new XAttribute("horizontal_position", sHorizontal),
                      new XAttribute("phase", sPhase),
                      new XAttribute("genlock_reference_type", refString)
                ).ToString()
            ))
            {
                xml.Send(m_output_server);
            }
        }

        /// <summary>
        /// Resets position, phase and reference, then stores the result. The center frequency and
        /// the on/off state are left unchanged.
        /// </summary>
        private void RestoreGenlockDefaults(object sender, RoutedEventArgs e)
        {
            VerticalPosition = DEF_VerticalPosition;
            HorizontalPosition = DEF_HorizontalPosition;
            Phase = DEF_Phase;
            ReferenceLevel = DEF_Reference_Level;
            // The radios are updated only in plain HD mode, which matches the radio rule in
            // `init`. With the default level of 0, this checks SD.
            if (IsSwitcherHD && !IsSwitcher1080p)
            {
                if (ReferenceLevel == 0)
                {
                    SD_radio.IsChecked = true;
                }
                else
                {
                    HD_radio.IsChecked = true;
                }
            }
            Serialize();
        }

        /// <summary>
        /// Only the live value changes here, and it is sent through `Properties_Changed`. It is
        /// written to storage the next time `Serialize` runs.
        /// </summary>
        private void RestoreCenterFrequencyDefaults(object sender, RoutedEventArgs e)
        {
            CenterFrequency = DEF_CenterFrequency;
        }

        /// <summary>
        /// The two check boxes act as a single choice. Checking one clears the other and sets
        /// `ReferenceLevel`: 1 for HD, 0 for SD.
        /// </summary>
        private void ReferenceRadioChecked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb == null)
                return;
            // The element is identified by its name, so renaming either control in markup would
            // make this handler only store values and stop changing the level.
            if (cb.Name == "HD_radio")
            {
                SD_radio.IsChecked = false;
                ReferenceLevel = 1;
            }
            else if (cb.Name == "SD_radio")
            {
                HD_radio.IsChecked = false;
                ReferenceLevel = 0;
            }
            Serialize();
            // The event is marked handled so the routed Checked event stops here.
            e.Handled = true;
        }
    }
}
