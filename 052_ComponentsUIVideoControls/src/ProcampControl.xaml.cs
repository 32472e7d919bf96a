/*
 * Runs a WPF procamp panel whose brightness, contrast, saturation, hue, U/V gain and U/V offset
 * values are kept per connection type, stored as SessionHandler attributes and sent as XML to the
 * switcher or the hardware input server. The dependency properties hold the live values. Parallel
 * collections hold one slot per Connection_List entry, indexed by Connection_Selection, and
 * selecting another connection copies that slot back into the properties. Most property changes
 * pass through Properties_Changed, which updates the slot, stores slider values in the session
 * unless a drag is in progress, raises ProcampPropertiesChanged and calls SendProcampXml. Nothing
 * is sent until OnLoaded has run init(true) and SendXMLReady has turned true; m_RadioSilence and
 * m_SuppressPropertiesChanged mute sends and callbacks during bulk updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;
using FrameWork.Versions;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for ProcampControl.xaml
    /// </summary>
    public partial class ProcampControl : UserControl
    {
        #region Events

        /// <summary>
        /// These are public delegate fields, not events. Properties_Changed invokes this one when
        /// ProcampEnable changes, after the new state has been written to the session.
        /// </summary>
        public EventHandler ProcampEnableChanged;
        /// <summary>
        /// Invoked near the end of Properties_Changed for any property that reaches it, just before
        /// the message is sent. It is not invoked while m_SuppressPropertiesChanged is set, as
        /// during SyncToProcampControl.
        /// </summary>
        public EventHandler ProcampPropertiesChanged;

        #endregion

        #region Constants

        public const string DBGNAME = "UIProcamp";

        // DEF_ values must match values in C++
        public const double c_DEF_Brightness = 0.0;
        public const double c_DEF_Contrast = 1.0;
        public const double c_DEF_Saturation = 1.0;
        public const double c_DEF_Hue = 0.0;
        public const double c_DEF_U_Gain = 1.0;
        public const double c_DEF_U_Offset = 0.0;
        public const double c_DEF_V_Gain = 1.0;
        public const double c_DEF_V_Offset = 0.0;
        /// <summary>
        /// Neutral grey that every new slot starts with. init never reads YColor from the session,
        /// so a slot keeps this value until ProcessUVOffset or the eye dropper changes it.
        /// </summary>
        public static readonly Color c_DEF_Y_Color = Color.FromRgb(50, 50, 50);

        /// <summary>
        /// Destination used by SendProcampXml when ToHardware is false; c_HW_Input_server below is
        /// used when it is true.
        /// </summary>
        private const string c_output_server = "switcher:command";

        private const string c_HW_Input_server = "hd_input:command";

        #endregion

        #region Dependency Properties

        /// <summary>
        /// A FrameServer change is routed separately by the static callback: it reruns init(false)
        /// to reload session values under the new input name and sends nothing. Values below 0
        /// produce no input component name and no input message.
        /// </summary>
        public static readonly DependencyProperty FrameServerProperty = DependencyProperty.Register(
            "FrameServer",
            typeof(int),
            typeof(ProcampControl),
            new FrameworkPropertyMetadata(0, Properties_Changed));

        public static readonly DependencyProperty IsOutputProperty = DependencyProperty.Register(
            "IsOutput",
            typeof(bool),
            typeof(ProcampControl),
            new FrameworkPropertyMetadata(false, ProcampControl.Properties_Changed));

        /// <summary>
        /// For input procamps this selects c_HW_Input_server and the hardware_input layout, and
        /// init uses it to choose the saturation slider maximum.
        /// </summary>
        public static readonly DependencyProperty ToHardwareProperty = DependencyProperty.Register(
            "ToHardware",
            typeof(bool),
            typeof(ProcampControl),
            new FrameworkPropertyMetadata(false, ProcampControl.Properties_Changed));

        /// <summary>
        /// OutputType sets both the session component name in init and the message layout in
        /// CreateProcampState. Only "program", "vga", "main" and "preview" are recognised; any
        /// other value leaves the state unset.
        /// </summary>
        public static readonly DependencyProperty OutputTypeProperty = DependencyProperty.Register(
            "OutputType",
            typeof(string),
            typeof(ProcampControl),
            new FrameworkPropertyMetadata("program", Properties_Changed));

        /// <summary>
        /// The default -1 makes CreateProcampState address both program outputs 0 and 1, while 0 or
        /// 1 addresses only that output.
        /// </summary>
        public static readonly DependencyProperty OutputNumberProperty = DependencyProperty.Register(
            "OutputNumber",
            typeof(int),
            typeof(ProcampControl),
            new FrameworkPropertyMetadata(-1, Properties_Changed));

        public static readonly DependencyProperty ProcampEnableProperty = DependencyProperty.Register(
            "ProcampEnable",
            typeof(bool),
            typeof(ProcampControl),
            new FrameworkPropertyMetadata(false, Properties_Changed));

        public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register(
            "Saturation",
            typeof(double),
            typeof(ProcampControl),
            new FrameworkPropertyMetadata(1.0, Properties_Changed));

        public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue",
                                                                                            typeof(double),
                                                                                            typeof(ProcampControl),
                                                                                            new FrameworkPropertyMetadata
                                                                                                (0.0, Properties_Changed));

        public static readonly DependencyProperty BrightnessProperty =
            DependencyProperty.Register("Brightness",
                                        typeof(double),
                                        typeof(ProcampControl),
                                        new FrameworkPropertyMetadata(0.0, Properties_Changed));

        public static readonly DependencyProperty ContrastProperty =
            DependencyProperty.Register("Contrast", typeof(double), typeof(ProcampControl), new FrameworkPropertyMetadata(1.0, Properties_Changed));

        public static readonly DependencyProperty UgainProperty =
            DependencyProperty.Register("Ugain", typeof(double), typeof(ProcampControl),
                                        new FrameworkPropertyMetadata(1.0, Properties_Changed));

        public static readonly DependencyProperty VgainProperty =
            DependencyProperty.Register("Vgain", typeof(double), typeof(ProcampControl),
                                        new FrameworkPropertyMetadata(1.0, Properties_Changed));

        public static readonly DependencyProperty UoffsetProperty =
            DependencyProperty.Register("Uoffset", typeof(double), typeof(ProcampControl),
                                        new FrameworkPropertyMetadata(0.0, Properties_Changed));

        public static readonly DependencyProperty VoffsetProperty =
            DependencyProperty.Register("Voffset", typeof(double), typeof(ProcampControl),
                                        new FrameworkPropertyMetadata(0.0, Properties_Changed));

        public static readonly DependencyProperty YColorProperty =
            DependencyProperty.Register("YColor", typeof(Color), typeof(ProcampControl),
                                        new FrameworkPropertyMetadata(c_DEF_Y_Color, Properties_Changed));

        public static readonly DependencyProperty Connection_SelectionProperty =
            DependencyProperty.Register("Connection_Selection", typeof(int), typeof(ProcampControl),
                                        new FrameworkPropertyMetadata(0, Properties_Changed));

        /// <summary>
        /// This is the only property registered without a change callback, so assigning a new list
        /// does not resize the slot collections. SyncToProcampControl therefore calls
        /// ResizeConnectionList itself after assigning it.
        /// </summary>
        public static readonly DependencyProperty Connection_ListProperty =
            DependencyProperty.Register("Connection_List", typeof(ObservableCollection<ConnectionFormat>),
                                        typeof(ProcampControl), new FrameworkPropertyMetadata());

        #endregion    Dependency properties

        #region Instance Variables
        /// <summary>
        /// Parallel per-connection stores, all indexed by Connection_Selection, with one slot per
        /// Connection_List entry and at least one. The constructor and ResizeConnectionList grow
        /// them in step with default values.
        /// </summary>
        private Collection<bool> m_cEnabled;
        private Collection<double> m_cSaturation;
        private Collection<double> m_cHue;
        private Collection<double> m_cBrightness;
        private Collection<double> m_cContrast;
        private Collection<double> m_cUgain;
        private Collection<double> m_cVgain;
        private Collection<double> m_cUoff;
        private Collection<double> m_cVoff;
        private Collection<Color> m_cYColor;

        /// <summary>
        /// Holds the last message built by CreateProcampState. It stays null until the first build,
        /// which happens on the first layout pass or the first send attempt after load.
        /// </summary>
        private XElement m_XE_ProcampState;
        /// <summary>
        /// Only init(true), called from OnLoaded, sets this flag, and only once a component name
        /// exists. Until then SendProcampXml returns early and each Loaded event reruns init.
        /// </summary>
        private bool m_SessionLoaded = false;
        private bool m_SendXmlReady = false;

        /// <summary>
        /// Read once when the type is initialised, and only the exact string "true" turns it on.
        /// When it is off, Connection_Selection reads 0 and ignores writes, so every value lives in
        /// slot 0.
        /// </summary>
        static Boolean m_PerConnectionTypeProcAmpAndLiveMatte = (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/per_connection_type_procamp_and_livematte"), "true") == 0 ? true : false);

        /// <summary>
        /// Base session component name chosen in init from IsOutput, OutputType and FrameServer. It
        /// stays null when none of those cases match, and init then loads nothing.
        /// </summary>
        string m_ComponentName;

        /// <summary>
        /// The session key actually used for reads and writes: m_ComponentName plus the selected
        /// connection's friendly name. While it is empty, the mouse-up handlers store nothing.
        /// </summary>
        private string m_ComponentName_connectiontype;

        /// <summary>
        /// True while a slider or the eye dropper is held. Properties_Changed then skips the
        /// session write, so a drag is stored by the mouse-up handler instead of at every step;
        /// messages are still sent during the drag.
        /// </summary>
        private bool m_lmb_is_down;
        /// <summary>
        /// While true, SendProcampXml returns at once. It is set around batches of property writes
        /// so they do not each send a message.
        /// </summary>
        private bool m_RadioSilence = false;
        /// <summary>
        /// While true, Properties_Changed ignores every callback. The CLR setters then only fill
        /// the dependency properties and slots, with no session writes, events or sends.
        /// </summary>
        private bool m_SuppressPropertiesChanged = false;

        #endregion Instance Variables

        #region Properties

        /// <summary>
        /// Returns null before the first CreateProcampState. After that it returns the last built
        /// message, whether or not it was sent.
        /// </summary>
        public XElement ProcampXml
        {
            get
            {
                return m_XE_ProcampState;
            }
        }

        [Category("ZennoNia")]
        [Description("The Frame Server number this Procamp is attached to (input number)")]
        public int FrameServer
        {
            set
            {
                SetValue(FrameServerProperty, value);
            }
            get
            {
                return (int)GetValue(FrameServerProperty);
            }
        }

        [Category("ZennoNia")]
        [Description("Is this an Output procamp?")]
        public bool IsOutput
        {
            set
            {
                SetValue(IsOutputProperty, value);
            }
            get
            {
                return (bool)GetValue(IsOutputProperty);
            }
        }

        [Category("ZennoNia")]
        [Description("Does procamp send messages directly to hardware (e.g. 3play does)?")]
        public bool ToHardware
        {
            set
            {
                SetValue(ToHardwareProperty, value);
            }
            get
            {
                return (bool)GetValue(ToHardwareProperty);
            }
        }

        [Category("ZennoNia")]
        [Description("Connection Type List Binding")]
        public ObservableCollection<ConnectionFormat> Connection_List
        {
            set
            {
                SetValue(Connection_ListProperty, value);
            }
            get
            {
                return (ObservableCollection<ConnectionFormat>)GetValue(Connection_ListProperty);
            }
        }

        [Category("ZennoNia")]
        [Description("Which connection is selected")]
        public int Connection_Selection
        {
            set
            {
                // With per-connection values off, the assignment is dropped. Setting the
                // dependency property fires Properties_Changed, which loads the new slot into the
                // other properties. IsEnabled is also decided here, so it still applies while
                // callbacks are suppressed.
                if (m_PerConnectionTypeProcAmpAndLiveMatte)
                {
                    SetValue(Connection_SelectionProperty, value);

                    if (null != Connection_List)
                    {
                        // A connection of this format disables the control, and CreateProcampState
                        // then builds neutral values regardless of ProcampEnable.
                        if (Connection_List[value].m_format_type == FormatType.YUV8_271_486)
                        {
                            IsEnabled = false;
                        }
                        else
                        {
                            IsEnabled = true;
                        }
                    }
                }
            }
            get
            {
                if (m_PerConnectionTypeProcAmpAndLiveMatte)
                {
                    return (int)GetValue(Connection_SelectionProperty);
                }

                // With the feature off, every caller indexes slot 0.
                return 0;
                
            }
        }

        /// <summary>
        /// Gets / Sets the SendXML Bool.
        /// When going from false to true, it sends the procamp message.
        /// </summary>
        public bool SendXMLReady
        {
            get { return m_SendXmlReady; }
            set
            {
                var prior = m_SendXmlReady;
                // The field is stored before sending because SendProcampXml checks SendXMLReady
                // itself. Example: false to true sends once, while true to true or true to false
                // sends nothing.
                m_SendXmlReady = value;
                
                // Output controls are passive, they wait for the value to be true.
                if (!prior && value) SendProcampXml();
            }
        }

        [Category("ZennoNia")]
        [Description("Duh")]
        public bool ProcampEnable
        {
            set
            {
                // The setter writes the slot as well as the dependency property because the
                // callback is skipped while m_SuppressPropertiesChanged is set. Bindings set the
                // dependency property directly, bypass this setter, and rely on Properties_Changed
                // for the same slot write.
                SetValue(ProcampEnableProperty, value);

                m_cEnabled[Connection_Selection] = value;
            }
            get
            {
                return (bool)GetValue(ProcampEnableProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("Saturation")]
        public double Saturation
        {
            set
            {
                // Same pattern as ProcampEnable: the dependency property first, then the slot for
                // the current Connection_Selection, so the value survives a later switch of
                // connection. The other value setters below follow it.
                SetValue(SaturationProperty, value);
                m_cSaturation[Connection_Selection] = value;
            }
            get
            {
                return (double)GetValue(SaturationProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("Hugh")]
        public double Hue
        {
            set
            {
                SetValue(HueProperty, value);
                m_cHue[Connection_Selection] = value;
            }
            get
            {
                return (double)GetValue(HueProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("Brightness")]
        public double Brightness
        {
            set
            {
                SetValue(BrightnessProperty, value);
                m_cBrightness[Connection_Selection] = value;
            }
            get
            {
                return (double)GetValue(BrightnessProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("U Gain")]
        public double Ugain
        {
            set
            {
                SetValue(UgainProperty, value);
                m_cUgain[Connection_Selection] = value;
            }
            get
            {
                return (double)GetValue(UgainProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("V Gain")]
        public double Vgain
        {
            set
            {
                SetValue(VgainProperty, value);
                m_cVgain[Connection_Selection] = value;
            }
            get
            {
                return (double)GetValue(VgainProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("U offset")]
        public double Uoffset
        {
            set
            {
                SetValue(UoffsetProperty, value);
                m_cUoff[Connection_Selection] = value;
            }
            get
            {
                return (double)GetValue(UoffsetProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("V offset")]
        public double Voffset
        {
            set
            {
                SetValue(VoffsetProperty, value);
                m_cVoff[Connection_Selection] = value;
            }
            get
            {
                return (double)GetValue(VoffsetProperty);
                
            }
        }

        [Category("ZennoNia")]
        [Description("Y Balance Color")]
        public Color YColor
        {
            set
            {
                SetValue(YColorProperty, value);
                m_cYColor[Connection_Selection] = value;
            }
            get
            {

                
                return (Color)GetValue(YColorProperty);
            }
        }

        [Category("ZennoNia")]
        [Description("Contrast")]
        public double Contrast
        {
            set
            {
                SetValue(ContrastProperty, value);
                m_cContrast[Connection_Selection] = value;
            }
            get
            {

                
                return (double)GetValue(ContrastProperty);
            }
        }

        [Category("ZennoNia")]
        [Description("If an output, then program or vga goes here.")]
        public string OutputType
        {
            set
            {
                SetValue(OutputTypeProperty, value);
            }
            get
            {
                return (string)GetValue(OutputTypeProperty);
            }
        }

        [Category("ZennoNia")]
        [Description("If OutputType is 'program', then 0 or 1 goes here.")]
        public int OutputNumber
        {
            set
            {
                SetValue(OutputNumberProperty, value);
            }
            get
            {
                return (int)GetValue(OutputNumberProperty);
            }
        }
        #endregion

        #region Constructors and Loading

        /// <summary>
        /// In design mode the collections stay null and no slots are created.
        /// </summary>
        public ProcampControl()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            m_cEnabled = new Collection<bool>();
            m_cBrightness = new Collection<double>();
            m_cSaturation = new Collection<double>();
            m_cContrast = new Collection<double>();
            m_cHue = new Collection<double>();
            m_cUgain = new Collection<double>();
            m_cVgain = new Collection<double>();
            m_cUoff = new Collection<double>();
            m_cVoff = new Collection<double>();
            m_cYColor = new Collection<Color>();

            // Connection_List normally has no value yet at this point, so one slot is made. init
            // and ResizeConnectionList grow the collections once a list is assigned.
            int count = 1;
            if (m_PerConnectionTypeProcAmpAndLiveMatte && Connection_List != null)
            {
                count = Connection_List.Count;
            }

            for (int i = 0; i < count; i++)
            {
                m_cEnabled.Add(false);
                m_cBrightness.Add(c_DEF_Brightness);
                m_cContrast.Add(c_DEF_Contrast);
                m_cSaturation.Add(c_DEF_Saturation);
                m_cHue.Add(c_DEF_Hue);
                m_cUgain.Add(c_DEF_U_Gain);
                m_cUoff.Add(c_DEF_U_Offset);
                m_cVgain.Add(c_DEF_V_Gain);
                m_cVoff.Add(c_DEF_V_Offset);
                m_cYColor.Add(c_DEF_Y_Color);
            }

        }

        /// <summary>
        /// Loaded can fire repeatedly. init(true) runs on each one until it has set
        /// m_SessionLoaded, which needs a component name, and that run sends the first message.
        /// </summary>
        public void OnLoaded(object sender, EventArgs e)
        {
            if (!m_SessionLoaded)
            {
                init(true);
            }
        }

		/// <summary>
		/// Copies another procamp's values into this one with callbacks and sends muted, so nothing
		/// is written to the session or sent. With copyLists, the list and selection are shared
		/// first, so the values that follow land in the matching slot. Nothing is copied when the
		/// other control has no list.
		/// </summary>
		public void SyncToProcampControl( ProcampControl otherProcamp, Boolean copyLists )
		{
            if (otherProcamp.Connection_List == null) return;

			m_RadioSilence = true;
			m_SuppressPropertiesChanged = true;

			if ( copyLists )
			{
				Connection_List = otherProcamp.Connection_List;
                // Needed because assigning Connection_List raises no callback. Without it the
                // slots could be fewer than the shared list's entries, and the setters below would
                // index past the end.
                ResizeConnectionList();

				// Its setter also sets IsEnabled from the format of the selected connection.
				Connection_Selection = otherProcamp.Connection_Selection;
			}

			ProcampEnable		= otherProcamp.ProcampEnable;
			Saturation			= otherProcamp.Saturation;
			Hue					= otherProcamp.Hue;
			Brightness			= otherProcamp.Brightness;
			Ugain				= otherProcamp.Ugain;
			Vgain				= otherProcamp.Vgain;
			Uoffset				= otherProcamp.Uoffset;
			Voffset				= otherProcamp.Voffset;
			YColor				= otherProcamp.YColor;
			Contrast			= otherProcamp.Contrast;

			// The flags are cleared without a send, so the copied values go out only with a later
			// message.
			m_RadioSilence = false;
			m_SuppressPropertiesChanged = false;
		}
		

        #endregion

        #region Interface methods

        /// <summary>
        /// Send Procamp Message to server.
        /// </summary>
        public void SendProcampXml()
        {
            // Returns for muted batches and for any call made before init(true) has loaded the
            // session.
            if (m_RadioSilence || !m_SessionLoaded)
            {
                return;
            }

            // The state is rebuilt even when it is not sent, so ProcampXml follows the current
            // properties.
            CreateProcampState();

            // We don't send Procamp messages without valid information, we also wait to receive the "send" field to be true, to send the message.
            // The control must be set before input setting is sent to the server. This is why Ready is optional.
            if (SendXMLReady && m_XE_ProcampState != null && m_XE_ProcampState != XElement.EmptySequence)
            {

                // Send takes a server name, and ToHardware chooses c_HW_Input_server over
                // c_output_server.
                var message = new Xml(m_XE_ProcampState.ToString());
                if (ToHardware)
                {
                    message.Send(c_HW_Input_server);
                }
                else
                {
                    message.Send(c_output_server);
                }
            }

        }

        /// <summary>
        /// Gives ProcampXml a value after the first layout pass, before any send. It builds only
        /// while no state exists, so later layouts do not rebuild it.
        /// </summary>
        void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (m_XE_ProcampState == null) CreateProcampState();
        }

        /// <summary>
        /// Grows the slot collections to Connection_List.Count, or to one when the list is null or
        /// empty; it never shrinks them, and new slots take default values. Example: a list going
        /// from 2 to 4 entries appends slots 2 and 3, and slots 0 and 1 keep their values.
        /// </summary>
        private void ResizeConnectionList()
        {
            int vectorsSize = 1;
            if (Connection_List != null && Connection_List.Count > 0)
            {
                vectorsSize = Connection_List.Count;
            }

            while (m_cEnabled.Count() < vectorsSize)
            {
                m_cEnabled.Add(false);
                m_cBrightness.Add(c_DEF_Brightness);
                m_cContrast.Add(c_DEF_Contrast);
                m_cSaturation.Add(c_DEF_Saturation);
                m_cHue.Add(c_DEF_Hue);
                m_cUgain.Add(c_DEF_U_Gain);
                m_cUoff.Add(c_DEF_U_Offset);
                m_cVgain.Add(c_DEF_V_Gain);
                m_cVoff.Add(c_DEF_V_Offset);
                m_cYColor.Add(c_DEF_Y_Color);
            }
        }
        #endregion

        #region Private and protected methods

        /// <summary>
        /// Derives the component name, loads each connection's saved values into its slot, then
        /// copies the selected slot into the properties. With sendMessage true (from OnLoaded) it
        /// also marks the session loaded and sends. With false (a FrameServer change) it only
        /// reloads.
        /// </summary>
        private void init(bool sendMessage)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            string yb = FrameWork.Versions.CLR.Access.Setting("/features/y_balance");
            // The Y balance part of the UI is hidden unless the setting is exactly "true".
            if (!yb.Equals("true"))
            {
                Y_Balance.Visibility = Visibility.Collapsed;
            }

            if (IsOutput && OutputType == "program")
            {
                m_ComponentName = "Program_Out_Procamp_Settings";
            }
            else if (IsOutput && OutputType == "vga")
            {
                m_ComponentName = "VGA_Out_Procamp_Settings";
            }
            else if (IsOutput && OutputType == "main")
            {
                m_ComponentName = "Main_Out_Procamp_Settings";
            }
            else if (IsOutput && OutputType == "preview")
            {
                m_ComponentName = "Preview_Out_Procamp_Settings";
            }
            else if (!IsOutput && FrameServer > -1)
            {
                // Example: FrameServer 3 gives "Input_3_Procamp_Settings". An output with any
                // other OutputType gets no name here and keeps any earlier one.
                m_ComponentName = "Input_" + FrameServer + "_Procamp_Settings";
            }

            if (!string.IsNullOrEmpty(m_ComponentName))
            {

                int connection_count = 1;
                if (m_PerConnectionTypeProcAmpAndLiveMatte && null != Connection_List )
                {
                    connection_count = Connection_List.Count;
                    // A list whose length differs from the slot count resets those slots to
                    // defaults before loading, so the loop below can index every entry.
                    if (m_cEnabled.Count != Connection_List.Count)
                    {
                        m_cEnabled.Clear();
                        m_cBrightness.Clear();
                        m_cContrast.Clear();
                        m_cSaturation.Clear();
                        m_cHue.Clear();
                        m_cUgain.Clear();
                        m_cVgain.Clear();
                        m_cUoff.Clear();
                        m_cVoff.Clear();

                        for (int i = 0; i < Connection_List.Count; i++)
                        {
                            m_cEnabled.Add(false);
                            m_cBrightness.Add(c_DEF_Brightness);
                            m_cContrast.Add(c_DEF_Contrast);
                            m_cSaturation.Add(c_DEF_Saturation);
                            m_cHue.Add(c_DEF_Hue);

                            m_cUgain.Add(c_DEF_U_Gain);
                            m_cVgain.Add(c_DEF_V_Gain);

                            m_cUoff.Add(c_DEF_U_Offset);

                            m_cVoff.Add(c_DEF_V_Offset);

                            m_cYColor.Add(c_DEF_Y_Color);
                        }
                    }
                }

                // Each connection reads its own attributes, and each slot is reset first, so a
                // missing or unparsable attribute leaves the default. With the feature off,
                // connection_count is 1 and only slot 0 loads, keyed by the first list entry's
                // name if a list exists.
                for (int i = 0; i < connection_count; i++)
                {
                    // Entries without a friendly name are skipped and keep what their slots held.
                    // Their key would be just the base name plus a trailing underscore.
                    if (Connection_List != null && string.IsNullOrEmpty(Connection_List[i].Friendly_Name))
                    {
                        continue;
                    }

                    build_m_ComponentName_connectiontype(i);

                    double newDouble;

                    m_cUgain[i] = c_DEF_U_Gain;
                    if( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Ugain", m_ComponentName_connectiontype), out newDouble ) )
                        m_cUgain[i] = newDouble;
                    
                    m_cVgain[i] = c_DEF_V_Gain;
                    if ( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Vgain", m_ComponentName_connectiontype ), out newDouble) )
                        m_cVgain[i] = newDouble;

                    m_cSaturation[i] = c_DEF_Saturation;
                    if ( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Saturation", m_ComponentName_connectiontype ), out newDouble ) )
                        m_cSaturation[i] = newDouble;
                    
                    m_cUoff[i] = c_DEF_U_Offset;
                    if( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Uoffset", m_ComponentName_connectiontype ), out newDouble ) )
                        m_cUoff[i] = newDouble;
                    
                    m_cVoff[i] = c_DEF_V_Offset;
                    if ( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Voffset", m_ComponentName_connectiontype ), out newDouble ) )
                        m_cVoff[i] = newDouble;

                    m_cHue[i] = c_DEF_Hue;
                    if ( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Hue", m_ComponentName_connectiontype ), out newDouble ) )
                        m_cHue[i] = newDouble;
                    
                    m_cBrightness[i] = c_DEF_Brightness;
                    if ( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Brightness", m_ComponentName_connectiontype ), out newDouble ) )
                        m_cBrightness[i] = newDouble;

                    m_cContrast[i] = c_DEF_Contrast;
                    if ( double.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "Contrast", m_ComponentName_connectiontype ), out newDouble ) )
                        m_cContrast[i] = newDouble;

                    bool newBool = false;
                    m_cEnabled[i] = false;
                    if ( bool.TryParse( SessionHandler.GetSessionHandler().GetAttribute( "ProcampEnable", m_ComponentName_connectiontype ), out newBool ) )
                        m_cEnabled[i] = newBool;
                    
                }

                // The key is rebuilt for the selected connection so later session writes go to it.
                // With a single entry, the loop has already built the key for index 0.
                int which = Connection_Selection;
                if ( null != Connection_List && Connection_List.Count > 1 )
				{
				    build_m_ComponentName_connectiontype( which );
                }

                // Each assignment that changes a value fires Properties_Changed, which writes the
                // value back into the slot and the session. Nothing is sent yet, because
                // m_SessionLoaded is still false on first load and m_RadioSilence is set on a
                // FrameServer change.
                ProcampEnable = m_cEnabled[which];

                Saturation = m_cSaturation[which];
                Brightness = m_cBrightness[which];
                Contrast = m_cContrast[which];
                Hue = m_cHue[which];
                Ugain = m_cUgain[which];
                Vgain = m_cVgain[which];
                Uoffset = m_cUoff[which];
                Voffset = m_cVoff[which];
                YColor = m_cYColor[which];
                if (!IsOutput)
                {
                    // Input procamps cap the saturation slider at 200 when ToHardware is set and
                    // at 500 otherwise; outputs keep the maximum set in XAML.
                    Sat_Input1.Maximum = ToHardware ? 200 : 500;
                }
			
				if (sendMessage) 
				{
                    // Set before the call so the guard in SendProcampXml lets this first message
                    // through, provided SendXMLReady is already true.
                    m_SessionLoaded = true;
                    SendProcampXml();
				}
            }
                
        }

        /// <summary>
        /// Instance half of the dependency property callback. Each value branch copies the new
        /// value into the current slot and, unless a drag is active, stores it through its mouse-up
        /// handler. The event and the send at the end run for every property that reaches here,
        /// including IsOutput, ToHardware, OutputType and OutputNumber, which have no branch.
        /// </summary>
        private void Properties_Changed( DependencyPropertyChangedEventArgs e )
        {
			if (m_SuppressPropertiesChanged)
				return;

            if (e.Property.Equals(ProcampEnableProperty))
            {
                bool b = (bool)e.NewValue;
                // Enable changes are stored in the session immediately, even during a drag.
                m_cEnabled[Connection_Selection] = b;

                OnEnableMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                if (ProcampEnableChanged != null) ProcampEnableChanged(this, EventArgs.Empty);
            }
            else if (e.Property.Equals(BrightnessProperty))
            {
                double val = 0.0;
                // The boxed double is parsed through ToString, and a failed parse leaves the slot
                // unchanged; the dependency property already holds the new value either way.
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cBrightness[Connection_Selection] = val;
                }

                if (m_lmb_is_down == false)
                {
                    OnBrightnessMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(ContrastProperty))
            {
                double val = 0.0;
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cContrast[Connection_Selection] = val;
                }

                if (m_lmb_is_down == false)
                {
                    OnContrastMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(SaturationProperty))
            {
                double val = 0.0;
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cSaturation[Connection_Selection] = val;
                }
                if (m_lmb_is_down == false)
                {
                    OnSaturationMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(HueProperty))
            {
                double val = 0.0;
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cHue[Connection_Selection] = val;
                }

                if (m_lmb_is_down == false)
                {
                    OnHueMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(UgainProperty))
            {
                double val = 0.0;
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cUgain[Connection_Selection] = val;
                }
                
                if (m_lmb_is_down == false)
                {
                    OnUgainMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(VgainProperty))
            {
                double val = 0.0;
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cVgain[Connection_Selection] = val;
                }
                
                if (m_lmb_is_down == false)
                {
                    OnVgainMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(UoffsetProperty))
            {
                double val = 0.0;
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cUoff[Connection_Selection] = val;
                }

                // A U offset change recomputes YColor from both offsets. When the color changes,
                // that assignment re-enters this method through the YColor branch and sends its
                // own message before this call finishes.
                ProcessUVOffset();

                if (m_lmb_is_down == false)
                {
                    OnUoffMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(VoffsetProperty))
            {
                double val = 0.0;
                if (Double.TryParse(e.NewValue.ToString(), out val))
                {
                    m_cVoff[Connection_Selection] = val;
                }
                
                ProcessUVOffset();

                if (m_lmb_is_down == false)
                {
                    OnVoffMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
            else if (e.Property.Equals(YColorProperty))
            {
                // YColor is kept per slot but never written to the session.
                Color val = (Color)e.NewValue;
                m_cYColor[Connection_Selection] = val;
            }
            else if (e.Property.Equals(Connection_SelectionProperty))
            {
				// Makes sure the new index has a slot before the reads below.
				ResizeConnectionList();

				if ( m_PerConnectionTypeProcAmpAndLiveMatte && null != Connection_List )
				{
					// Switching connection rebuilds the session key, then loads that connection's
					// slot into each property. Each changed value re-enters this method, writes
					// the same value back into the slot and the session, and sends; this call then
					// sends once more at the end.
					build_m_ComponentName_connectiontype( Connection_Selection );

					//Set ProcAmp
					ProcampEnable		= m_cEnabled[Connection_Selection];
					Saturation			= m_cSaturation[Connection_Selection];
					Brightness			= m_cBrightness[Connection_Selection];
					Contrast			= m_cContrast[Connection_Selection];
					Hue					= m_cHue[Connection_Selection];
					Ugain				= m_cUgain[Connection_Selection];
					Vgain				= m_cVgain[Connection_Selection];
					Uoffset				= m_cUoff[Connection_Selection];
					Voffset				= m_cVoff[Connection_Selection];
					YColor				= m_cYColor[Connection_Selection];

                    // Same format rule as in the Connection_Selection setter, applied here for
                    // selections set through the dependency property without the CLR setter.
                    if ( Connection_List[Connection_Selection].m_format_type == FormatType.YUV8_271_486 )
                    {
						this.IsEnabled = false;
                    }
					else
					{
						this.IsEnabled = true;
					}

				}
                
            }
            else if (e.Property.Equals(Connection_ListProperty))
            {
				ResizeConnectionList();
            }

			if ( ProcampPropertiesChanged != null ) ProcampPropertiesChanged( this, EventArgs.Empty );

            SendProcampXml();
        }

        /// <summary>
        /// Static callback registered for every dependency property except Connection_List. A
        /// FrameServer change reloads session values with m_RadioSilence set, so the values passing
        /// through do not each send. Any other property goes to the instance handler.
        /// </summary>
        static private void Properties_Changed(Object sender, DependencyPropertyChangedEventArgs e)
        {
            ProcampControl pc = (ProcampControl)sender;
            
            if (pc != null && e.Property == FrameServerProperty)
            {
				pc.m_RadioSilence = true;
                pc.init(false);
				pc.m_RadioSilence = false;
            }
            else
            {
                pc.Properties_Changed( e );                
            }

        }

        /// <summary>
        /// Example: base "Input_3_Procamp_Settings" and friendly name "HD (1080i)" give
        /// "Input_3_Procamp_Settings_HD__1080i_". The replacements run over the whole builder, so
        /// those characters in the base name become underscores too. Without a list, the key equals
        /// the base name.
        /// </summary>
        private void build_m_ComponentName_connectiontype( int which_connection )
        {
            // splice m_ComponentName
            StringBuilder sb = new StringBuilder(64);
            sb.Append(m_ComponentName);

            if (Connection_List != null)
            {
                sb.Append("_").Append(Connection_List[which_connection].Friendly_Name).Replace(" ", "_").Replace(",", "_").Replace(":", "_").Replace("/", "_").Replace("(", "_").Replace(")", "_");
            }

            m_ComponentName_connectiontype = sb.ToString();
        }

        /// <summary>
        /// Slider press handler. It marks a drag in progress and, if procamp is off, turns it on
        /// and stores that in the session, so pressing a slider also enables the effect.
        /// </summary>
        private void OnTSMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                m_lmb_is_down = true;
                if (!ProcampEnable)
                {
                    //Only turn this on if it wasn't on before
                    ProcampEnable = true;
                    OnEnableMouseUp(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }
            }
        }

        /// <summary>
        /// Pressing the eye dropper turns procamp off until the matching mouse-up turns it back on.
        /// </summary>
        private void OnEyeDropperMouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((FrameworkElement)sender != null)
            {
                m_lmb_is_down = true;
                ProcampEnable = false;
            }
        }

        /// <summary>
        /// Converts the picked YColor to U and V with fixed coefficients and sets the offsets that
        /// move them back to 0.502. Example: grey (50,50,50) gives R=G=B≈0.196, U1≈0.5018 and
        /// V1=0.502, so Uoffset≈0.0002 and Voffset=0. Each offset write also recomputes YColor
        /// through ProcessUVOffset.
        /// </summary>
        private void OnEyeDropperMouseUp(object sender, MouseButtonEventArgs e)
        {
            ProcampEnable = true;
            m_lmb_is_down = false;
            // Process RGB
            double R = (YColor.R / 255.0);
            double G = (YColor.G / 255.0);
            double B = (YColor.B / 255.0);

            // Web_U_Historical=[-0.101][-0.339][0.439][0.502] from prior work
            double U1 = -0.101 * R - 0.339 * G + 0.439 * B + 0.502;
            double V1 = 0.439 * R - 0.399 * G - 0.04 * B + 0.502;

            // The U write is muted, so messages come only from the V write, which happens once
            // both offsets hold their new values.
            m_RadioSilence = true;
            Uoffset = (-U1 + 0.502);
            m_RadioSilence = false;
            Voffset = (-V1 + 0.502);

        }

        /// <summary>
        /// Rebuilds YColor from its own luma and the current offsets. Y comes from the color, U and
        /// V are 0.502 minus each offset, and the result is converted back to RGB and clamped to
        /// 0..1. Example: grey (50,50,50) with both offsets 0 gives Y1≈0.231, zero chroma and about
        /// 0.196 per channel, which becomes (49,49,50) after the byte casts.
        /// </summary>
        private void ProcessUVOffset()
        {
            

            double r = (YColor.R / 255.0);
            double g = (YColor.G / 255.0);
            double b = (YColor.B / 255.0);

            // Web_Y_Historical=[0.183][0.614][0.062] from prior work
            double Y1 = 0.183 * r + 0.614 * g + 0.062 * b + 0.0627;

            double U1 = 0.502 - Uoffset;
            double V1 = 0.502 - Voffset;

            // Web_YUVtoRGB_Historical Out=[1.16414][-0.0011][1.7923][0.0627][0.502]-[1.1639][-0.2131][-0.5342]-[1.1666][2.1131][-0.0001]
            r = 1.16414 * (Y1 - 0.0627) - 0.0011 * (U1 - 0.502) + 1.7923 * (V1 - 0.502);
            g = 1.1639 * (Y1 - 0.0627) - 0.2131 * (U1 - 0.502) - 0.5342 * (V1 - 0.502);
            b = 1.1666 * (Y1 - 0.0627) + 2.1131 * (U1 - 0.502) - 0.0001 * (V1 - 0.502);
            
            if (r > 1.0) r = 1.0;
            if (r < 0.0) r = 0.0;
            if (g > 1.0) g = 1.0;
            if (g < 0.0) g = 0.0;
            if (b > 1.0) b = 1.0;
            if (b < 0.0) b = 0.0;
            
            // The byte casts truncate toward zero, which is why 0.19608×255≈49.9997 becomes 49.
            YColor = Color.FromRgb((byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        /// <summary>
        /// Pattern shared by the eight value mouse-up handlers: clear the drag flag, then store the
        /// current slot's value as a string under the current session key. Properties_Changed and
        /// RestoreDefaults also call them directly with a synthetic left-button event.
        /// </summary>
        private void OnBrightnessMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Brightness", m_cBrightness[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnContrastMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Contrast", m_cContrast[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnSaturationMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Saturation", m_cSaturation[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnHueMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Hue", m_cHue[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnUgainMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Ugain", m_cUgain[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnVgainMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Vgain", m_cVgain[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnUoffMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Uoffset", m_cUoff[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnVoffMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("Voffset", m_cVoff[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        private void OnEnableMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_lmb_is_down = false;
            if (!string.IsNullOrEmpty(m_ComponentName_connectiontype))
            {
                SessionHandler.GetSessionHandler().SetAttribute("ProcampEnable", m_cEnabled[Connection_Selection].ToString(), m_ComponentName_connectiontype);
            }
        }

        /// <summary>
        /// Builds the outgoing XML from the current properties. When procamp is off or the control
        /// is disabled, the same structure carries neutral values equal to the c_DEF_ constants, so
        /// a disabled procamp still sends a complete message. Combinations of IsOutput, OutputType
        /// and FrameServer that match no case leave m_XE_ProcampState as it was.
        /// </summary>
        private void CreateProcampState()
        {
            XElement valuesElement = null;

            if (ProcampEnable && IsEnabled)
            {
                valuesElement = new XElement("procamp",
                        new XAttribute("brightness", Brightness),
                        new XAttribute("contrast", Contrast),
                        new XAttribute("saturation", Saturation),
                        new XAttribute("hue", Hue),
                        new XAttribute("u_gain", Ugain),
                        new XAttribute("v_gain", Vgain),
                        new XAttribute("u_offset", Uoffset),
                        new XAttribute("v_offset", Voffset));
            }
            else
            {
                valuesElement = new XElement("procamp",
                        new XAttribute("brightness", 0.0),
                        new XAttribute("contrast", 1.0),
                        new XAttribute("saturation", 1.0),
                        new XAttribute("hue", 0.0),
                        new XAttribute("u_gain", 1.0),
                        new XAttribute("v_gain", 1.0),
                        new XAttribute("u_offset", 0.0),
                        new XAttribute("v_offset", 0.0));
            }

            if (IsOutput)
            {
                if (OutputType == "program")
                {
                    var outputsElem = new XElement("outputs");
                    // Example: OutputNumber -1 adds outputs 0 and 1, while 0 or 1 adds only that
                    // output. A value of 2 adds no output element, but the onscreen element below
                    // is still built.
                    if (OutputNumber < 0 || OutputNumber == 0)
                    {
                        outputsElem.Add(new XElement("output", new XAttribute("output_number", 0), valuesElement));
                    }
                    if (OutputNumber < 0 || OutputNumber == 1)
                    {
                        outputsElem.Add(new XElement("output", new XAttribute("output_number", 1), valuesElement));
                    }

                    // HACK: Additionally, set onscreen output color correction
                    var onscreenProcampsElem = new XElement("onscreen_procamps", new XElement("onscreen_output_procamp", valuesElement));
                    // One values element is passed to several parents. LINQ to XML clones an
                    // element that already has a parent when it is added, so each parent gets its
                    // own copy.
                    m_XE_ProcampState = new XElement("switcher_update", outputsElem, onscreenProcampsElem);
                }
                else if (OutputType == "vga")
                {
                    // HACK: Onscreen VGA
                    m_XE_ProcampState = new XElement("switcher_update",
                        new XElement("onscreen_procamps", new XElement("onscreen_output_vga_procamp", valuesElement)));
                }
                else if (OutputType == "main")
                {
                    // HACK: Main output
                    var outputsElem = new XElement("outputs", new XElement("output", new XAttribute("output_number", 0), valuesElement));
                    var onscreenProcampsElem = new XElement("onscreen_procamps", new XElement("onscreen_main_procamp", valuesElement));
                    m_XE_ProcampState = new XElement("switcher_update", outputsElem, onscreenProcampsElem);
                }
                else if (OutputType == "preview")
                {
                    // HACK: Preview output
                    var outputsElem = new XElement("outputs", new XElement("output", new XAttribute("output_number", 1), valuesElement));
                    var onscreenProcampsElem = new XElement("onscreen_procamps", new XElement("onscreen_preview_procamp", valuesElement));
                    m_XE_ProcampState = new XElement("switcher_update", outputsElem, onscreenProcampsElem);
                }
            }
            else if (FrameServer > -1)
            {
                // Hardware messages address the input by row and switcher messages by
                // physical_input_number; both take FrameServer.
                if (ToHardware)
                {
                    m_XE_ProcampState = new XElement("hardware_input", new XAttribute("row", FrameServer),
                                               new XElement("video", valuesElement));
                }
                else
                {
                    m_XE_ProcampState = new XElement("switcher_update", new XElement("inputs", new XElement("physical_input", new XAttribute("physical_input_number", FrameServer), valuesElement)));
                }
            }
        }

        /// <summary>
        /// Restore button handler. It resets every value except ProcampEnable while muted, so
        /// exactly one message goes out afterwards. It then queues a further round of session
        /// writes for the reset values.
        /// </summary>
        private void RestoreDefaults(object sender, RoutedEventArgs e)
        {
            m_RadioSilence = true;
            Brightness = c_DEF_Brightness;
            Contrast = c_DEF_Contrast;
            Saturation = c_DEF_Saturation;
            Hue = c_DEF_Hue;
            Ugain = c_DEF_U_Gain;
            Uoffset = c_DEF_U_Offset;
            Vgain = c_DEF_V_Gain;
            Voffset = c_DEF_V_Offset;
            // YColor is set last so it ends at the default, even though the offset writes above
            // recompute it in ProcessUVOffset.
            YColor = c_DEF_Y_Color;
            m_RadioSilence = false;
            SendProcampXml();

            // Queued at Background priority, so these writes run after the current handler and any
            // higher-priority dispatcher work. They store the reset slot values; ProcampEnable and
            // YColor are not written here.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                { 
                    OnBrightnessMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)); 
                    OnContrastMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                    OnSaturationMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                    OnHueMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                    OnUgainMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                    OnVgainMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                    OnUoffMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                    OnVoffMouseUp( null, new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left));
                }));
        }

        /// <summary>
        /// Only rebuilds and sends the message, so every guard in SendProcampXml still applies.
        /// </summary>
        private void OnEnableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SendProcampXml();
        }
        #endregion
    }
}
