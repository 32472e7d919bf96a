using Components.UI.Config;
using Components.UI.Controls;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using Color = System.Windows.Media.Color;

namespace Components.UI.VideoControls
{
	/// <summary>
	/// Interaction logic for LiveMatteControl.xaml
	/// </summary>
	public partial class LiveMatteControl : UserControl
	{
		/// <summary>
		/// Default key colour components, combined into DefColor by the static constructor and
		/// reused by the constructor's color element, ResizeConnectionList and the fallback colour
		/// in init.
		/// </summary>
		private static byte DefColorR = 84;
		private static byte DefColorG = 130;
		private static byte DefColorB = 54;
		private static byte DefColorA = 255;
		private const double DefGarbageMatte = 0.0;
		/// <summary>
		/// Default matte and spill values serve three roles: dependency property defaults, fill
		/// values for new per-connection slots, and the targets of RestoreGarbageMatteDefaults.
		/// </summary>
		private static double DefMatteTolerance = 0.226190476190476;
		private static double DefMatteTolerance_Y = 0.0;
		private static double DefMatteSmoothness = 0.212857142857143;
		private static double DefSpillTolerance = 0.268571428571429;
		private static double DefSpillSmoothness = 0.201904761904761;

		/// <summary>
		/// Public delegate fields invoked directly by Properties_Changed. This one fires for both
		/// LiveMatteEnable and CropEnable changes, after the session write.
		/// </summary>
		public EventHandler LiveMatteEnableChanged;
		/// <summary>
		/// Raised near the end of Properties_Changed for every property it handles, including
		/// PreviewMode, AutoPreview and PopupStaysOpen. It is not raised for FrameServer changes,
		/// which return early, or while m_SuppressPropertiesChanged is set.
		/// </summary>
		public EventHandler LiveMattePropertiesChanged;

		/// <summary>
		/// Hold the matte and crop XElements built in the constructor. They are registered with no
		/// change callback, so assigning them neither saves nor sends anything.
		/// </summary>
		public static readonly DependencyProperty xeLiveMatteStateProperty;
		public static readonly DependencyProperty xeCropStateProperty;
		public static readonly DependencyProperty FrameServerProperty;
		public static readonly DependencyProperty LiveMatteEnableProperty;
		public static readonly DependencyProperty CropEnableProperty;
		public static readonly DependencyProperty MatteToleranceProperty;
		public static readonly DependencyProperty MatteTolerance_YProperty;
		public static readonly DependencyProperty MatteSmoothnessProperty;
		public static readonly DependencyProperty SpillToleranceProperty;
		public static readonly DependencyProperty SpillSmoothnessProperty;
		public static readonly DependencyProperty GarbageTopProperty;
		public static readonly DependencyProperty GarbageBottomProperty;
		public static readonly DependencyProperty GarbageLeftProperty;
		public static readonly DependencyProperty GarbageRightProperty;
		public static readonly DependencyProperty SelectedColor_Property;
		public static readonly DependencyProperty Connection_ListProperty;

		/// <summary>
		/// Parallel per-connection stores, always indexed by Connection_Selection. Each has one
		/// slot per Connection_List entry, or a single slot when the per-connection feature is off
		/// or the list is null. Every path that grows or clears them touches all twelve together,
		/// so their counts stay equal, and code that checks the count of one collection relies on
		/// that.
		/// </summary>
		private Collection<Boolean> cEnabled;
		private Collection<Boolean> cCropEnabled;
		private Collection<Double> cMatteTol_C;
		private Collection<Double> cMatteTol_Y;
		private Collection<Double> cMatteSmooth;
		private Collection<Double> cSpillTol;
		private Collection<Double> cSpillSmooth;
		private Collection<Double> cGTop;
		private Collection<Double> cGBottom;
		private Collection<Double> cGLeft;
		private Collection<Double> cGRight;
		private Collection<Color> cSelectedColor;

		public static readonly DependencyProperty PreviewModeProperty;
		public static readonly DependencyProperty AutoPreviewProperty;
		public static readonly DependencyProperty PopupStaysOpenProperty;
		public static readonly DependencyProperty ProcampEnableProperty;
		public static readonly DependencyProperty Connection_SelectionProperty;

		/// <summary>
		/// Set only by init(true). Until then send_livematte_xml does nothing, so property changes
		/// during start-up never reach the switcher.
		/// </summary>
		private bool m_SessionLoaded;
		/// <summary>
		/// ProcampEnable value saved when the eyedropper is pressed and restored when it is
		/// released.
		/// </summary>
		private bool m_procampsavedstate;
		/// <summary>
		/// m_RadioSilence blocks only send_livematte_xml, so values set while it is up are still
		/// stored, saved and announced; it wraps batches of assignments so that a single send can
		/// follow. m_SuppressPropertiesChanged makes Properties_Changed return at once, skipping
		/// storage, saving, events and sending.
		/// </summary>
		private bool m_RadioSilence;
		private bool m_SuppressPropertiesChanged;
		/// <summary>
		/// Backing field for SendXMLReady. send_livematte_xml keeps the XML tree current
		/// regardless, but transmits it only while this is true.
		/// </summary>
		private bool m_SendXmlReady;

		/// <summary>
		/// Root of the document sent to the switcher. It contains xeLiveMatteState and xeCropState,
		/// whose attributes send_livematte_xml edits in place before serializing the whole tree.
		/// </summary>
		private XElement xeSwitcherUpdate;
		/// <summary>
		/// Child elements of the matte element, kept in fields so send_livematte_xml can set their
		/// attributes without searching the tree.
		/// </summary>
		private XElement colorelm;
		private XElement spillelm;
		private XElement garbageelm;

		/// <summary>
		/// Read once in the static constructor. When false, Connection_Selection always reads 0 and
		/// its setter does nothing, so only slot 0 of each collection is ever used.
		/// </summary>
		private static bool PerConnectionTypeProcAmpAndLiveMatte;
		/// <summary>
		/// True from a matte-control or eyedropper mouse-down until the next mouse-up. While set,
		/// Properties_Changed skips session writes for the numeric and colour values (not the two
		/// enable flags), and the mouse-up handlers write the final value once.
		/// </summary>
		private bool lmb_is_down;
		/// <summary>
		/// While true, send_livematte_xml reports the matte as disabled even if LiveMatteEnable is
		/// set. It is set by the eyedropper mouse-down and cleared by its mouse-up.
		/// </summary>
		public bool IsPicking;
		/// <summary>
		/// Assembled in the static constructor from the DefColor components and used as the default
		/// for SelectedColor and the per-connection colour slots.
		/// </summary>
		private static Color DefColor;

		[Category("ZennoNia")]
		[Description("The Frame Server number this LiveMatte is attached to (input number)")]
		public int FrameServer
		{
			get { return (int)GetValue(FrameServerProperty); }
			// A new number makes Properties_Changed reload every per-connection value from that
			// input's settings group, without sending XML.
			set { SetValue(FrameServerProperty, value); }
		}

		[Category("ZennoNia")]
		[Description("Matte may be differently-abled.")]
		public bool LiveMatteEnable
		{
			get { return (bool)GetValue(LiveMatteEnableProperty); }
			set
			{
				SetValue(LiveMatteEnableProperty, value);
				// Properties_Changed writes the same slot as well. Doing it here too keeps the
				// collection in step while m_SuppressPropertiesChanged makes the callback return
				// early, as in SyncToLiveMatteControl. Values that arrive through data binding
				// bypass this wrapper and rely on the callback alone.
				cEnabled[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Is Crop Enabled?")]
		public bool CropEnable
		{
			get { return (bool)GetValue(CropEnableProperty); }
			set
			{
				SetValue(CropEnableProperty, value);
				cCropEnabled[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Connection Selection")]
		public int Connection_Selection
		{
			get
			{
				// With the feature off this yields 0, whatever the dependency property holds.
				if (PerConnectionTypeProcAmpAndLiveMatte)
				{
					return (int)GetValue(Connection_SelectionProperty);
				}
				return 0;
			}
			set
			{
				if (PerConnectionTypeProcAmpAndLiveMatte)
				{
					SetValue(Connection_SelectionProperty, value);

					// live matte is not supported on these types
					if (Connection_List != null &&
						Connection_List[value].m_format_type == FormatType.ST2110_20_DUMMY)
					{
						// An ST2110_20_DUMMY entry greys out the whole control. The value is
						// stored before this check, and Connection_List is indexed without a range
						// check, so when a list is set the value must be a valid index or the
						// indexer throws.
						IsEnabled = false;
						return;
					}
					IsEnabled = true;
				}
			}
		}

		public bool SendXMLReady
		{
			get { return m_SendXmlReady; }
			set
			{
				// Only a false-to-true transition sends, so the current state goes out as soon as
				// sending is allowed. Setting true again, or setting false, sends nothing.
				bool wasReady = m_SendXmlReady;
				m_SendXmlReady = value;
				if (!wasReady && value)
				{
					send_livematte_xml();
				}
			}
		}

		[Category("ZennoNia")]
		[Description("ConnectionType List Binding")]
		public ObservableCollection<ConnectionFormat> Connection_List
		{
			get { return (ObservableCollection<ConnectionFormat>)GetValue(Connection_ListProperty); }
			set
			{
				SetValue(Connection_ListProperty, value);
				// Grows every per-connection collection to the new list's length using default
				// values. Nothing is removed, so switching to a shorter list leaves extra slots.
				// The cSelectedColor null check covers designer instances, where the constructor
				// returned before creating the collections.
				if (cSelectedColor != null && Connection_List != null)
				{
					while (cSelectedColor.Count < Connection_List.Count)
					{
						cSelectedColor.Add(DefColor);
						cSpillSmooth.Add(DefSpillSmoothness);
						cSpillTol.Add(DefSpillTolerance);
						cMatteSmooth.Add(DefMatteSmoothness);
						cMatteTol_C.Add(DefMatteTolerance);
						cMatteTol_Y.Add(DefMatteTolerance_Y);
						cEnabled.Add(false);
						cCropEnabled.Add(false);
						cGBottom.Add(0.0);
						cGTop.Add(0.0);
						cGLeft.Add(0.0);
						cGRight.Add(0.0);
					}
				}
			}
		}

		[Category("ZennoNia")]
		[Description("Be tolerant of matte")]
		public double MatteTolerance
		{
			get { return (double)GetValue(MatteToleranceProperty); }
			set
			{
				SetValue(MatteToleranceProperty, value);
				cMatteTol_C[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Be tolerant of matte, see")]
		public double MatteTolerance_Y
		{
			get { return (double)GetValue(MatteTolerance_YProperty); }
			set
			{
				SetValue(MatteTolerance_YProperty, value);
				cMatteTol_Y[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Matte's Smooth operator.")]
		public double MatteSmoothness
		{
			get { return (double)GetValue(MatteSmoothnessProperty); }
			set
			{
				SetValue(MatteSmoothnessProperty, value);
				cMatteSmooth[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Be tolerant of spill too.")]
		public double SpillTolerance
		{
			get { return (double)GetValue(SpillToleranceProperty); }
			set
			{
				SetValue(SpillToleranceProperty, value);
				cSpillTol[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Spills's Smooth operator.")]
		public double SpillSmoothness
		{
			get { return (double)GetValue(SpillSmoothnessProperty); }
			set
			{
				SetValue(SpillSmoothnessProperty, value);
				cSpillSmooth[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Garbage Top")]
		public double GarbageTop
		{
			get { return (double)GetValue(GarbageTopProperty); }
			set
			{
				SetValue(GarbageTopProperty, value);
				cGTop[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Garbage Left")]
		public double GarbageLeft
		{
			get { return (double)GetValue(GarbageLeftProperty); }
			set
			{
				SetValue(GarbageLeftProperty, value);
				cGLeft[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Garbage Right")]
		public double GarbageRight
		{
			get { return (double)GetValue(GarbageRightProperty); }
			set
			{
				SetValue(GarbageRightProperty, value);
				cGRight[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("Garbage Bottom")]
		public double GarbageBottom
		{
			get { return (double)GetValue(GarbageBottomProperty); }
			set
			{
				SetValue(GarbageBottomProperty, value);
				cGBottom[Connection_Selection] = value;
			}
		}

		[Category("ZennoNia")]
		[Description("The selected color.")]
		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColor_Property); }
			set
			{
				SetValue(SelectedColor_Property, value);
				cSelectedColor[Connection_Selection] = value;
			}
		}

		/// <summary>
		/// Set to "background" or "foreground" by the mouse-down handlers and back to "none" on
		/// mouse-up. Its metadata uses Properties_Changed, so each change also re-sends the XML.
		/// </summary>
		[Category("ZennoNia")]
		[Description("Internal use, sets the current preview mode.")]
		public String PreviewMode
		{
			get { return (String)GetValue(PreviewModeProperty); }
			set { SetValue(PreviewModeProperty, value); }
		}

		[Category("ZennoNia")]
		[Description("Internal use, enables the preview when changing settings function.")]
		public bool AutoPreview
		{
			get { return (bool)GetValue(AutoPreviewProperty); }
			set { SetValue(AutoPreviewProperty, value); }
		}

		[Category("ZennoNia")]
		[Description("Internal use, allows us to force a parent popup to stay open during color picking.")]
		public bool PopupStaysOpen
		{
			get { return (bool)GetValue(PopupStaysOpenProperty); }
			set { SetValue(PopupStaysOpenProperty, value); }
		}

		/// <summary>
		/// Registered without a change callback, so switching it off and back during colour picking
		/// neither saves nor sends anything.
		/// </summary>
		public bool ProcampEnable
		{
			get { return (bool)GetValue(ProcampEnableProperty); }
			set { SetValue(ProcampEnableProperty, value); }
		}

		/// <summary>
		/// Holds the same matte element the constructor places inside xeSwitcherUpdate;
		/// send_livematte_xml edits it through this property.
		/// </summary>
		public XElement xeLiveMatteState
		{
			get { return (XElement)GetValue(xeLiveMatteStateProperty); }
			set { SetValue(xeLiveMatteStateProperty, value); }
		}

		public XElement xeCropState
		{
			get { return (XElement)GetValue(xeCropStateProperty); }
			set { SetValue(xeCropStateProperty, value); }
		}

		/// <summary>
		/// Destination name passed to Send by TryToSendCommand.
		/// </summary>
		private const String m_output_server = "switcher:command";

		/// <summary>
		/// Builds the XML tree with default values and sizes the per-connection collections.
		/// Session values are not read here but in init, which OnLoaded and OnLayoutUpdated call.
		/// </summary>
		public LiveMatteControl()
		{
			InitializeComponent();

			// Returning here in the designer leaves the XML fields and the collections null.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// Starts out with raw byte components; send_livematte_xml later replaces them with
			// fractions of 255, but only while the matte is enabled.
			colorelm =
				new XElement("color",
					new XAttribute("red", DefColorR),
					new XAttribute("green", DefColorG),
					new XAttribute("blue", DefColorB));

			spillelm =
				new XElement("spill_suppression",
					new XAttribute("tolerance", DefSpillTolerance),
					new XAttribute("smoothness", DefSpillSmoothness));

			garbageelm =
				new XElement("garbage",
					new XAttribute("top", 0.0),
					new XAttribute("left", 0.0),
					new XAttribute("right", 0.0),
					new XAttribute("bottom", 0.0));


			xeLiveMatteState =
				new XElement("matte",
							 new XAttribute("enabled", false),
							 new XAttribute("tolerance_c", DefMatteTolerance),
							 new XAttribute("tolerance_y", DefMatteTolerance_Y),
							 new XAttribute("smoothness", DefMatteSmoothness),
							 colorelm,
							 spillelm,
							 garbageelm);

			xeCropState =
				new XElement("crop",
					new XAttribute("top", 0.0),
					new XAttribute("left", 0.0),
					new XAttribute("right", 0.0),
					new XAttribute("bottom", 0.0));

			// Every element here is newly created with no parent, so LINQ to XML adds these same
			// instances to the tree rather than copies. That is why later edits through colorelm,
			// spillelm, xeLiveMatteState and xeCropState appear when xeSwitcherUpdate is
			// serialized. physical_input_number takes FrameServer's current value here and is
			// refreshed on each send.
			xeSwitcherUpdate =
				new XElement("switcher_update",
				new XElement("inputs",
				new XElement("physical_input",
				new XAttribute("physical_input_number", this.FrameServer),
				new XAttribute("act_as_alpha_for_input", ""),
				xeLiveMatteState,
				xeCropState)));


			cEnabled = new Collection<Boolean>();
			cCropEnabled = new Collection<Boolean>();
			cSelectedColor = new Collection<Color>();
			cSpillSmooth = new Collection<Double>();
			cMatteSmooth = new Collection<Double>();
			cSpillTol = new Collection<Double>();
			cMatteTol_C = new Collection<Double>();
			cMatteTol_Y = new Collection<Double>();
			cGBottom = new Collection<Double>();
			cGRight = new Collection<Double>();
			cGLeft = new Collection<Double>();
			cGTop = new Collection<Double>();

			int connummax = 1;

			// why? because connection_list is NULL on preview_output creation
			if (PerConnectionTypeProcAmpAndLiveMatte && this.Connection_List != null)
			{
				connummax = Connection_List.Count;
			}

			// Fills each collection with the same defaults the dependency properties are
			// registered with, so slot 0 and the properties agree before init runs.
			for (int i = 0; i < connummax; i++)
			{
				cSelectedColor.Add(DefColor);
				cSpillSmooth.Add(DefSpillSmoothness);
				cSpillTol.Add(DefSpillTolerance);
				cMatteSmooth.Add(DefMatteSmoothness);
				cMatteTol_C.Add(DefMatteTolerance);
				cMatteTol_Y.Add(DefMatteTolerance_Y);
				cEnabled.Add(false);
				cCropEnabled.Add(false);
				cGBottom.Add(0.0);
				cGTop.Add(0.0);
				cGLeft.Add(0.0);
				cGRight.Add(0.0);
			}
		}

		/// <summary>
		/// Registers every dependency property. The static field initializers above run before this
		/// body, so the default values are already set when they are boxed into metadata. DefColor
		/// must be assembled before selcolorMetadata captures it.
		/// </summary>
		static LiveMatteControl()
		{
			xeLiveMatteStateProperty =
				DependencyProperty.Register(
					"xeLiveMatteState",
					typeof(XElement),
					typeof(LiveMatteControl),
					new UIPropertyMetadata(null));

			xeCropStateProperty =
				DependencyProperty.Register(
					"xeCropState",
					typeof(XElement),
					typeof(LiveMatteControl),
					new UIPropertyMetadata(null));

			// The comparison with "true" is case-sensitive, so any other spelling leaves
			// per-connection mode off. This is the only place the flag is assigned.
			PerConnectionTypeProcAmpAndLiveMatte = String.Compare(Access.Setting("/features/per_connection_type_procamp_and_livematte"), "true") == 0;

			// default values
			int default_framge_server = 0;      // 0 - not assigned
			// FrameServer starts at 0. send_livematte_xml accepts any value above -1, so 0 does
			// not block sending.
			FrameworkPropertyMetadata framesMetadata =
				new FrameworkPropertyMetadata(
					default_framge_server,
					new PropertyChangedCallback(Properties_Changed));

			FrameServerProperty =
				DependencyProperty.Register(
					"FrameServer",
					typeof(int),
					typeof(LiveMatteControl),
					framesMetadata);

			bool d_LiveMatteEnable = false;
			FrameworkPropertyMetadata lmatteMetadata =
				new FrameworkPropertyMetadata(
					d_LiveMatteEnable,
					new PropertyChangedCallback(Properties_Changed));

			bool d_CropEnable = false;
			FrameworkPropertyMetadata cropMetadata =
				new FrameworkPropertyMetadata(
					d_CropEnable,
					new PropertyChangedCallback(Properties_Changed));

			double d_MatteTol = DefMatteTolerance;
			FrameworkPropertyMetadata lmattetolMetadata =
				new FrameworkPropertyMetadata(
					d_MatteTol,
					new PropertyChangedCallback(Properties_Changed));

			double d_MatteTol_Y = DefMatteTolerance_Y;
			FrameworkPropertyMetadata lmattetol_yMetadata =
				new FrameworkPropertyMetadata(
					d_MatteTol_Y,
					new PropertyChangedCallback(Properties_Changed));

			double d_MatteSmooth = DefMatteSmoothness;
			FrameworkPropertyMetadata lmattesmoothMetadata =
				new FrameworkPropertyMetadata(
					d_MatteSmooth,
					new PropertyChangedCallback(Properties_Changed));

			double d_SpillTol = DefSpillTolerance;
			FrameworkPropertyMetadata lmaspilltolMetadata =
				new FrameworkPropertyMetadata(
					d_SpillTol,
					new PropertyChangedCallback(Properties_Changed));

			double d_SpillSmooth = DefSpillSmoothness;
			FrameworkPropertyMetadata lmaspillsmoothMetadata =
				new FrameworkPropertyMetadata(
					d_SpillSmooth,
					new PropertyChangedCallback(Properties_Changed));

			double d_GarbageTop = 0.0;
			FrameworkPropertyMetadata garbagetopMetadata =
				new FrameworkPropertyMetadata(
					d_GarbageTop,
					new PropertyChangedCallback(Properties_Changed));

			double d_GarbageBottom = 0.0;
			FrameworkPropertyMetadata garbagebottomMetadata =
				new FrameworkPropertyMetadata(
					d_GarbageBottom,
					new PropertyChangedCallback(Properties_Changed));

			double d_GarbageLeft = 0.0;
			FrameworkPropertyMetadata garbageleftMetadata =
				new FrameworkPropertyMetadata(
					d_GarbageLeft,
					new PropertyChangedCallback(Properties_Changed));

			double d_GarbageRight = 0.0;
			FrameworkPropertyMetadata garbagerightMetadata =
				new FrameworkPropertyMetadata(
					d_GarbageRight,
					new PropertyChangedCallback(Properties_Changed));

			// Color is a struct, so the metadata and every collection slot receive copies of this
			// value.
			DefColor = new System.Windows.Media.Color();
			DefColor.R = DefColorR;
			DefColor.G = DefColorG;
			DefColor.B = DefColorB;
			DefColor.A = DefColorA;
			FrameworkPropertyMetadata selcolorMetadata =
				new FrameworkPropertyMetadata(
					DefColor,
					new PropertyChangedCallback(Properties_Changed));

			LiveMatteEnableProperty =
				DependencyProperty.Register(
					"LiveMatteEnable",
					typeof(bool),
					typeof(LiveMatteControl),
					lmatteMetadata);


			CropEnableProperty =
				DependencyProperty.Register(
					"CropEnable",
					typeof(bool),
					typeof(LiveMatteControl),
					cropMetadata);

			MatteToleranceProperty =
				DependencyProperty.Register(
					"MatteTolerance",
					typeof(double),
					typeof(LiveMatteControl),
					lmattetolMetadata);

			MatteTolerance_YProperty =
				DependencyProperty.Register(
					"MatteTolerance_Y",
					typeof(double),
					typeof(LiveMatteControl),
					lmattetol_yMetadata);

			MatteSmoothnessProperty =
				DependencyProperty.Register(
					"MatteSmoothness",
					typeof(double),
					typeof(LiveMatteControl),
					lmattesmoothMetadata);

			SpillToleranceProperty =
				DependencyProperty.Register(
					"SpillTolerance",
					typeof(double),
					typeof(LiveMatteControl),
					lmaspilltolMetadata);

			SpillSmoothnessProperty =
				DependencyProperty.Register(
					"SpillSmoothness",
					typeof(double),
					typeof(LiveMatteControl),
					lmaspillsmoothMetadata);

			GarbageTopProperty =
				DependencyProperty.Register(
					"GarbageTop",
					typeof(double),
					typeof(LiveMatteControl),
					garbagetopMetadata);

			GarbageBottomProperty =
				DependencyProperty.Register(
					"GarbageBottom",
					typeof(double),
					typeof(LiveMatteControl),
					garbagebottomMetadata);

			GarbageLeftProperty =
				DependencyProperty.Register(
					"GarbageLeft",
					typeof(double),
					typeof(LiveMatteControl),
					garbageleftMetadata);

			GarbageRightProperty =
				DependencyProperty.Register(
					"GarbageRight",
					typeof(double),
					typeof(LiveMatteControl),
					garbagerightMetadata);

			SelectedColor_Property =
				DependencyProperty.Register(
					"SelectedColor",
					typeof(Color),
					typeof(LiveMatteControl),
					selcolorMetadata);

			String defPreviewMode = "none";
			FrameworkPropertyMetadata previewModeMetadata =
				new FrameworkPropertyMetadata(
					defPreviewMode,
					new PropertyChangedCallback(Properties_Changed));

			PreviewModeProperty =
				DependencyProperty.Register(
					"PreviewMode",
					typeof(String),
					typeof(LiveMatteControl),
					previewModeMetadata);

			bool defAutoPreview = true;
			FrameworkPropertyMetadata autoPreviewMetadata =
				new FrameworkPropertyMetadata(
					defAutoPreview,
					new PropertyChangedCallback(Properties_Changed));

			AutoPreviewProperty =
				DependencyProperty.Register(
					"AutoPreview",
					typeof(bool),
					typeof(LiveMatteControl),
					autoPreviewMetadata);

			bool defPopupStaysOpen = false;
			FrameworkPropertyMetadata popupStaysOpenMetadata =
				new FrameworkPropertyMetadata(
					defPopupStaysOpen,
					new PropertyChangedCallback(Properties_Changed));

			PopupStaysOpenProperty =
				DependencyProperty.Register(
					"PopupStaysOpen",
					typeof(bool),
					typeof(LiveMatteControl),
					popupStaysOpenMetadata);

			// No change callback, so ProcampEnable changes never save, raise events or send XML.
			bool defProcAmpEnabled = false;
			FrameworkPropertyMetadata procamp_enablemetadata = new FrameworkPropertyMetadata(
				defProcAmpEnabled
				);

			ProcampEnableProperty =
				DependencyProperty.Register(
					"ProcampEnable",
					typeof(bool),
					typeof(LiveMatteControl),
					procamp_enablemetadata);


			// formattype
			int c_sel = 0;
			FrameworkPropertyMetadata cselmetadata = new FrameworkPropertyMetadata(c_sel, new PropertyChangedCallback(Properties_Changed));
			Connection_SelectionProperty = DependencyProperty.Register("Connection_Selection", typeof(int), typeof(LiveMatteControl), cselmetadata);

			// connectiontype binding
			FrameworkPropertyMetadata clmetadata = new FrameworkPropertyMetadata(new PropertyChangedCallback(Properties_Changed));
			Connection_ListProperty = DependencyProperty.Register("Connection_List", typeof(ObservableCollection<ConnectionFormat>), typeof(LiveMatteControl), clmetadata);
		}

		public void RefreshUI()
		{
			// Re-reads all values from the session store and pushes them into the properties. init
			// keeps radio silence on during the push and skips the final send, so no XML goes out;
			// changed values are still saved and announced.
			init(false);
		}

		/// <summary>
		/// Whichever of LayoutUpdated or Loaded arrives first while the session is not loaded
		/// detaches both handlers and runs init(true), which sets m_SessionLoaded and sends the
		/// first XML.
		/// </summary>
		private void OnLayoutUpdated(object sender, EventArgs e)
		{
			if (!m_SessionLoaded)
			{
				this.Loaded -= new RoutedEventHandler(OnLoaded);
				this.LayoutUpdated -= new EventHandler(OnLayoutUpdated);

				init(true);
			}
		}

		public void OnLoaded(object sender, EventArgs e)
		{
			if (!m_SessionLoaded)
			{
				this.Loaded -= new RoutedEventHandler(OnLoaded);
				this.LayoutUpdated -= new EventHandler(OnLayoutUpdated);

				init(true);
			}
		}

		public void SyncToLiveMatteControl(
			LiveMatteControl otherMatte,
			bool copyLists
		)
		{
			// Nothing is copied while the other control has no connection list.
			if(otherMatte.Connection_List == null)
			{
				return;
			}
			// With both flags up, the callback returns at once. Copied values therefore land only
			// in this control's dependency properties and, through the CLR setters, in the
			// currently selected slot, with no session writes, events or XML.
			m_RadioSilence = true;
			m_SuppressPropertiesChanged = true;

			if (copyLists)
			{
				// Assigns the same collection instance rather than a copy; the setter grows this
				// control's per-connection collections to match.
				this.Connection_List = otherMatte.Connection_List;

				// so let's resize connection_list
				this.ResizeConnectionList();
				// The selection is set after resizing because the copies below write into the slot
				// it points at. With the callback suppressed, the values already stored in that
				// slot are not loaded into the properties, though the setter still updates
				// IsEnabled.
				this.Connection_Selection = otherMatte.Connection_Selection;
			}

			// Only the currently selected slot receives the other control's values; the other
			// slots keep this control's own values.
			SelectedColor = otherMatte.SelectedColor;
			MatteTolerance = otherMatte.MatteTolerance;
			MatteTolerance_Y = otherMatte.MatteTolerance_Y;
			MatteSmoothness = otherMatte.MatteSmoothness;
			SpillTolerance = otherMatte.SpillTolerance;
			SpillSmoothness = otherMatte.SpillSmoothness;
			GarbageTop = otherMatte.GarbageTop;
			GarbageRight = otherMatte.GarbageRight;
			GarbageLeft = otherMatte.GarbageLeft;
			GarbageBottom = otherMatte.GarbageBottom;

			LiveMatteEnable = otherMatte.LiveMatteEnable;
			CropEnable = otherMatte.CropEnable;

			// No XML is sent here, even after the flags drop.
			m_RadioSilence = false;
			m_SuppressPropertiesChanged = false;
		}

		/// <summary>
		/// Called when visibility for the whole window has changed
		/// </summary>
		public void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Grows every per-connection collection, never shrinking it, to the list length, or to one
		/// slot when the list is null or empty. For example, with 1 slot and 3 list entries, two
		/// default slots are appended to each collection.
		/// </summary>
		private void ResizeConnectionList()
		{
			int default_num_conn = 1;
			if (Connection_List != null && Connection_List.Count != 0)
			{
				default_num_conn = Connection_List.Count;
			}
			while (cEnabled.Count() < default_num_conn)
			{
				cEnabled.Add(false);
				cCropEnabled.Add(false);
				cMatteSmooth.Add(DefMatteSmoothness);
				cMatteTol_C.Add(DefMatteTolerance);
				cMatteTol_Y.Add(DefMatteTolerance_Y);
				cSpillSmooth.Add(DefSpillSmoothness);
				cSpillTol.Add(DefSpillTolerance);
				cGTop.Add(0.0);
				cGBottom.Add(0.0);
				cGLeft.Add(0.0);
				cGRight.Add(0.0);
				// Same value as DefColor, built from the same components.
				cSelectedColor.Add(Color.FromArgb(DefColorA, DefColorR, DefColorG, DefColorB));
			}
		}

		/// <summary>
		/// Loads per-connection settings from the session store into the collections, then pushes
		/// the selected slot into the dependency properties. With sendMessage true it also marks
		/// the session as loaded and sends the first XML.
		/// </summary>
		private void init(bool sendMessage)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// why? because connection_list is NULL on preview_output creation
			int connummax = 1;

			// Luma_stack stays visible only when the luma_limit feature setting is exactly "true".
			if (Access.Setting("/features/luma_limit").Equals("true") == false)
			{
				Luma_stack.Visibility = Visibility.Collapsed;
			}

			// formattype
			if (PerConnectionTypeProcAmpAndLiveMatte)
			{
				if (this.Connection_List != null)
				{
					connummax = Connection_List.Count;
					// When the list length differs from the collections, every stored slot is
					// discarded. The loop below refills the slots with defaults, and the session
					// read then restores saved values. When the lengths are equal, the existing
					// slots are kept.
					if (cEnabled.Count != Connection_List.Count)
					{
						cEnabled.Clear();
						cCropEnabled.Clear();
						cMatteSmooth.Clear();
						cMatteTol_C.Clear();
						cMatteTol_Y.Clear();
						cSpillSmooth.Clear();
						cSpillTol.Clear();
						cGTop.Clear();
						cGBottom.Clear();
						cGLeft.Clear();
						cGRight.Clear();
						cSelectedColor.Clear();
					}
				}
				Color c = new Color();
				c.R = DefColorR;
				c.G = DefColorG;
				c.B = DefColorB;
				c.A = DefColorA;

				// Starts at the current count, so it only appends; after a clear it rebuilds all
				// connummax slots.
				for (int i = cEnabled.Count; i < connummax; i++)
				{
					cEnabled.Add(false);
					cCropEnabled.Add(false);
					cMatteSmooth.Add(DefMatteSmoothness);
					cMatteTol_C.Add(DefMatteTolerance);
					cMatteTol_Y.Add(DefMatteTolerance_Y);
					cSpillSmooth.Add(DefSpillSmoothness);
					cSpillTol.Add(DefSpillTolerance);
					cGTop.Add(0.0);
					cGBottom.Add(0.0);
					cGLeft.Add(0.0);
					cGRight.Add(0.0);
					cSelectedColor.Add(c);
				}
			}
			// With the feature off, connummax is 1, so only slot 0 is read, and
			// Connection_List[0]'s name becomes the key prefix whenever a list is set.
			for (int i = 0; i < connummax; i++)
			{
				if(this.Connection_List != null)
				{
					// Entries with no Friendly_Name are skipped, so their slots keep whatever they
					// already held (defaults after a clear).
					if (String.IsNullOrEmpty(this.Connection_List[i].Friendly_Name))
					{
						continue; //  without proper initializati params
					}
				}

				// Each value follows the same pattern: reset it to the default, then overwrite it
				// only if the stored attribute parses. The key is XML_Friendly_Name plus the
				// setting name, or the bare name when there is no list, inside the group
				// "LiveMatte_FrameServer" + FrameServer + "_Settings". For example, with
				// FrameServer 2 and no list, "SpillTolerance" is read from
				// "LiveMatte_FrameServer2_Settings".
				cSpillTol[i] = DefSpillTolerance;
				double val;
				if (Double.TryParse(
						SessionHandler.GetSessionHandler().GetAttribute(
							((this.Connection_List != null)
								? this.Connection_List[i].XML_Friendly_Name
								: "") + "SpillTolerance",
							"LiveMatte_FrameServer" + FrameServer.ToString()
							+ "_Settings"),
						out val))
					cSpillTol[i] = val;

				cSpillSmooth[i] = DefSpillSmoothness;
				if (Double.TryParse(
						SessionHandler.GetSessionHandler().GetAttribute(
							((this.Connection_List != null)
								? this.Connection_List[i].XML_Friendly_Name
								: "") + "SpillSmoothness",
							"LiveMatte_FrameServer" + FrameServer.ToString()
							+ "_Settings"),
						out val))
					cSpillSmooth[i] = val;

				cGTop[i] = 0.0;
				if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "GarbageTop",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out val))
					cGTop[i] = val;

				cGLeft[i] = 0.0;
				if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "GarbageLeft",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out val))
					cGLeft[i] = val;

				cGRight[i] = 0.0;
				if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "GarbageRight",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out val))
					cGRight[i] = val;

				cGBottom[i] = 0.0;
				if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "GarbageBottom",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out val))
					cGBottom[i] = val;

				bool b;
				Color bcolor = new Color();
				bcolor.A = 255;
				Byte r;
				// Red decides the whole colour. If it parses, green and blue are read as well, and
				// a missing or unparsable component becomes 0 because TryParse sets its out value
				// to 0 on failure. If red fails, the default colour is used.
				if (Byte.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "sRColor",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out r))
				{
					bcolor.R = r;
					Byte.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "sGColor",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out r);
					bcolor.G = r;
					Byte.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "sBColor",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
					out r);
					bcolor.B = r;
				}
				else
				{
					bcolor = DefColor;
				}

				cMatteSmooth[i] = DefMatteSmoothness;
				if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "MatteSmoothness",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out val))
					cMatteSmooth[i] = val;

				cMatteTol_C[i] = DefMatteTolerance;
				if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "MatteTolerance",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out val))
					cMatteTol_C[i] = val;

				cMatteTol_Y[i] = DefMatteTolerance_Y;
				if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "MatteTolerance_Y",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out val))
					cMatteTol_Y[i] = val;

				cEnabled[i] = false;
				if (Boolean.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "LiveMatteEnable",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out b))
					cEnabled[i] = b;

				cCropEnabled[i] = false;
				if (Boolean.TryParse(SessionHandler.GetSessionHandler().GetAttribute(
						((this.Connection_List != null)
							? this.Connection_List[i].XML_Friendly_Name
							: "") + "CropEnable",
						"LiveMatte_FrameServer" + FrameServer.ToString()
						+ "_Settings"),
						out b))
					cCropEnabled[i] = b;

				// A stored colour equal to opaque black is ignored and the slot keeps its previous
				// value. Alpha is fixed at 255 above, so any saved 0,0,0 counts as black.
				if (bcolor != System.Windows.Media.Colors.Black)
					cSelectedColor[i] = bcolor;
			}
			// Sending is held off while the slot values are pushed into the properties. Each value
			// that changes still runs Properties_Changed, which writes it back to its slot, saves
			// it and raises LiveMattePropertiesChanged.
			m_RadioSilence = true;

			if (PerConnectionTypeProcAmpAndLiveMatte == false)
				this.Connection_Selection = 0;

			// formattype
			this.LiveMatteEnable = cEnabled[this.Connection_Selection];
			this.CropEnable = cCropEnabled[this.Connection_Selection];

			// The slot index comes from Connection_Selection, which reads 0 when the
			// per-connection feature is off.
			this.MatteSmoothness = cMatteSmooth[this.Connection_Selection];
			this.MatteTolerance = cMatteTol_C[this.Connection_Selection];
			this.MatteTolerance_Y = cMatteTol_Y[this.Connection_Selection];
			this.SpillSmoothness = cSpillSmooth[this.Connection_Selection];
			this.SpillTolerance = cSpillTol[this.Connection_Selection];
			this.SelectedColor = cSelectedColor[this.Connection_Selection];
			this.GarbageBottom = cGBottom[this.Connection_Selection];
			this.GarbageTop = cGTop[this.Connection_Selection];
			this.GarbageLeft = cGLeft[this.Connection_Selection];
			this.GarbageRight = cGRight[this.Connection_Selection];

			m_RadioSilence = false;
			if (sendMessage == true)
			{
				// m_SessionLoaded must be set before the call, because send_livematte_xml does
				// nothing until it is true.
				m_SessionLoaded = true;
				send_livematte_xml();
			}
		}

		/// <summary>
		/// Shared change callback for nearly every dependency property. It ignores senders that are
		/// not LiveMatteControl, does nothing while suppressed, and reloads everything when
		/// FrameServer changes. Otherwise it stores the new value in the selected slot, saves it,
		/// raises LiveMattePropertiesChanged and asks for a send, which send_livematte_xml drops
		/// during radio silence or before the session has loaded.
		/// </summary>
		static private void Properties_Changed(Object sender, DependencyPropertyChangedEventArgs e)
		{
			LiveMatteControl matte = (sender as LiveMatteControl);

			if (matte != null)
			{
				if (matte.m_SuppressPropertiesChanged)
				{
					return;
				}
				// A new FrameServer means a new settings group, so everything is re-read. Radio
				// silence keeps init from sending, and the early return skips the event and the
				// send below.
				if (e.Property.Equals(FrameServerProperty))
				{
					matte.m_RadioSilence = true;
					matte.init(false);  // this will reload settings from a server
					matte.m_RadioSilence = false;
					return;
				}
				else if (e.Property.Equals(LiveMatteEnableProperty))
				{
					// The enable flags are saved even while a mouse button is down, unlike the
					// numeric values below.
					bool newvalue = (bool)e.NewValue;
					matte.cEnabled[matte.Connection_Selection] = newvalue;

					// The key is the selected entry's XML_Friendly_Name followed by the setting
					// name; with no list the bare name is used. The group name contains
					// FrameServer, so each input keeps its own settings.
					SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "LiveMatteEnable", // formattype
						matte.cEnabled[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );

					if (matte.LiveMatteEnableChanged != null)
					{
						matte.LiveMatteEnableChanged(matte, EventArgs.Empty);
					}
				}
				else if (e.Property.Equals(CropEnableProperty))
				{
					bool newvalue = (bool)e.NewValue;
					matte.cCropEnabled[matte.Connection_Selection] = newvalue;

					SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "CropEnable", // formattype
						matte.cCropEnabled[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );

					// A CropEnable change raises the same LiveMatteEnableChanged delegate as a
					// LiveMatteEnable change.
					if (matte.LiveMatteEnableChanged != null)
					{
						matte.LiveMatteEnableChanged(matte, EventArgs.Empty);
					}
				}
				else if (e.Property.Equals(MatteSmoothnessProperty))
				{
					// The new value goes through its string form. If parsing fails, the slot keeps
					// its old value, but the event and the send below still run.
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cMatteSmooth[matte.Connection_Selection] = val;
					}

					// During a drag only the slot and the XML are updated; the session write
					// happens once, in OnTSMouseUp or OnCropMouseUp.
					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "MatteSmoothness", // formattype
						matte.cMatteSmooth[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(MatteToleranceProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cMatteTol_C[matte.Connection_Selection] = val;
					}

					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "MatteTolerance", // formattype
							matte.cMatteTol_C[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(MatteTolerance_YProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cMatteTol_Y[matte.Connection_Selection] = val;
					}

					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "MatteTolerance_Y", // formattype
							matte.cMatteTol_Y[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(SpillSmoothnessProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cSpillSmooth[matte.Connection_Selection] = val;
					}

					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
							((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "SpillSmoothness", // formattype
							matte.cSpillSmooth[matte.Connection_Selection].ToString(),
							"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(SpillToleranceProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cSpillTol[matte.Connection_Selection] = val;
					}

					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
							((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "SpillTolerance", // formattype
							matte.cSpillTol[matte.Connection_Selection].ToString(),
							"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(GarbageTopProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cGTop[matte.Connection_Selection] = val;
					}

					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "GarbageTop", // formattype
						matte.cGTop[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(GarbageRightProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cGRight[matte.Connection_Selection] = val;
					}

					// formattype
					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "GarbageRight",
						matte.cGRight[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(GarbageLeftProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cGLeft[matte.Connection_Selection] = val;
					}

					// formattype
					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "GarbageLeft",
						matte.cGLeft[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(GarbageBottomProperty))
				{
					double val;
					if (Double.TryParse(e.NewValue.ToString(), out val))
					{
						matte.cGBottom[matte.Connection_Selection] = val;
					}

					if (!matte.lmb_is_down)
						SessionHandler.GetSessionHandler().SetAttribute(
						((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "GarbageBottom", // formattype
							matte.cGBottom[matte.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
										  );
				}
				else if (e.Property.Equals(SelectedColor_Property))
				{
					// Colours are saved as three separate byte attributes. Alpha is not stored,
					// and init restores it as 255.
					Color val = (Color)e.NewValue;
					matte.cSelectedColor[matte.Connection_Selection] = val;

					// init reads sRColor first and falls back to the default colour when it is
					// missing, so sGColor and sBColor matter only alongside it.
					if (!matte.lmb_is_down)
					{
						SessionHandler.GetSessionHandler().SetAttribute(
							((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "sRColor", // formattype
							matte.cSelectedColor[matte.Connection_Selection].R.ToString(),
							"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
											  );
						SessionHandler.GetSessionHandler().SetAttribute(
							((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "sGColor", // formattype
							matte.cSelectedColor[matte.Connection_Selection].G.ToString(),
							"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
											  );
						SessionHandler.GetSessionHandler().SetAttribute(
							((matte.Connection_List != null) ? matte.Connection_List[matte.Connection_Selection].XML_Friendly_Name : "") + "sBColor", // formattype
							matte.cSelectedColor[matte.Connection_Selection].B.ToString(),
							"LiveMatte_FrameServer" + matte.FrameServer.ToString() + "_Settings"
											  );
					}
				}
				else if (e.Property.Equals(Connection_SelectionProperty))
				{
					// Ignored with the feature off, since Connection_Selection then always reads
					// 0.
					if (PerConnectionTypeProcAmpAndLiveMatte)
					{
						// Resizing first gives the newly selected index a slot, and the range
						// check rejects negative or oversized values. Each assignment below
						// re-enters Properties_Changed for any value that differs: it writes the
						// value back to its slot, saves it and sends XML unless radio silence is
						// on.
						matte.ResizeConnectionList();
						// reentrancy stuff
						if (matte.Connection_Selection >= 0 && matte.Connection_Selection < matte.cEnabled.Count)
						{
							matte.LiveMatteEnable = matte.cEnabled[matte.Connection_Selection];
							matte.CropEnable = matte.cCropEnabled[matte.Connection_Selection];
							matte.MatteSmoothness = matte.cMatteSmooth[matte.Connection_Selection];
							matte.MatteTolerance = matte.cMatteTol_C[matte.Connection_Selection];
							matte.MatteTolerance_Y = matte.cMatteTol_Y[matte.Connection_Selection];
							matte.SpillSmoothness = matte.cSpillSmooth[matte.Connection_Selection];
							matte.SpillTolerance = matte.cSpillTol[matte.Connection_Selection];
							matte.GarbageTop = matte.cGTop[matte.Connection_Selection];
							matte.GarbageRight = matte.cGRight[matte.Connection_Selection];
							matte.GarbageLeft = matte.cGLeft[matte.Connection_Selection];
							matte.GarbageBottom = matte.cGBottom[matte.Connection_Selection];
							matte.SelectedColor = matte.cSelectedColor[matte.Connection_Selection];

							// live matte is not supported on these types
							if (matte.Connection_List != null &&
								matte.Connection_List[matte.Connection_Selection].m_format_type == FormatType.ST2110_20_DUMMY)
							{
								// Same rule as the Connection_Selection setter, applied here so
								// that selections arriving through bindings also update IsEnabled.
								matte.IsEnabled = false;
							}
							else
							{
								matte.IsEnabled = true;
							}
						}
					}
				}
				else if (e.Property.Equals(Connection_ListProperty))
				{
					// Grows the collections when a new list arrives through a binding, which
					// bypasses the CLR setter.
					matte.ResizeConnectionList();
				}

				// Reached for every property except FrameServer, including PreviewMode,
				// AutoPreview, PopupStaysOpen and Connection_List.
				if (matte.LiveMattePropertiesChanged != null)
				{
					matte.LiveMattePropertiesChanged(matte, EventArgs.Empty);
				}

				// Every handled change asks for a send; batch updates rely on m_RadioSilence to
				// hold these back so one send can follow.
				matte.send_livematte_xml();
			}
		}

		/// <summary>
		/// Pressing any crop control switches cropping on. It leaves lmb_is_down untouched, so crop
		/// values are saved by Properties_Changed as they change.
		/// </summary>
		private void OnCropMouseDown(object sender, MouseButtonEventArgs e)
		{
			this.CropEnable = true;
			// ^- fires "Properties_Changed" event
		}

		/// <summary>
		/// Starts a drag on a matte control, identified by its element Name. Setting lmb_is_down
		/// defers session writes to OnTSMouseUp. Names not listed still set the flag but change
		/// nothing else.
		/// </summary>
		private void OnTSMouseDown(object sender, MouseButtonEventArgs e)
		{
			var elm = ((FrameworkElement)sender);
			if (elm != null)
			{
				lmb_is_down = true;
				var name = elm.Name;
				switch (name)
				{
					case "EyeDropper":
						// The eyedropper turns ProcampEnable off for the length of the pick and
						// remembers its old value. IsPicking is set before PreviewMode, so the
						// send triggered by the PreviewMode change already reports the matte as
						// disabled.
						m_procampsavedstate = ProcampEnable;
						ProcampEnable = false;
						IsPicking = true;
						PreviewMode = "background";
						break;
					case "Sat_Tolerance_value":
						PreviewMode = "background";
						// The tolerance-style controls request the background preview and
						// MatteSmoothness_Value the foreground one; all of them force the matte
						// on.
						this.LiveMatteEnable = true;
						break;
					case "Lum_Tolerance_value":
						PreviewMode = "background";
						this.LiveMatteEnable = true;
						break;
					case "Hue_Tolerance_Value":
						PreviewMode = "background";
						this.LiveMatteEnable = true;
						break;
					case "MatteSmoothness_Value":
						PreviewMode = "foreground";
						this.LiveMatteEnable = true;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Ends a crop drag. It clears lmb_is_down and writes the crop value tied to the released
		/// control to the session store.
		/// </summary>
		private void OnCropMouseUp(object sender, MouseButtonEventArgs e)
		{
			var elm = ((FrameworkElement)sender);
			lmb_is_down = false;
			if (elm != null)
			{
				var name = elm.Name;
				switch (name)
				{
					case "left":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageLeft",
						this.cGLeft[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "right":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageRight",
						this.cGRight[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Top":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageTop",
						this.cGTop[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Bottom":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageBottom",
						this.cGBottom[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Enable":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "CropEnable",
						this.cCropEnabled[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					default:
						break;
				}
			}

			// If PreviewMode held something else, resetting it fires Properties_Changed, which
			// sends the final state once more.
			PreviewMode = "none";
		}

		/// <summary>
		/// Ends a drag on a matte control. It clears lmb_is_down, writes the value that control
		/// drives (skipped by Properties_Changed while the button was down), then leaves preview
		/// mode. Sat_Tolerance_value maps to MatteTolerance, Lum_Tolerance_value to
		/// MatteTolerance_Y, Hue_Tolerance_Value to MatteSmoothness, and the names ending in 1 to
		/// the spill values.
		/// </summary>
		private void OnTSMouseUp(object sender, MouseButtonEventArgs e)
		{
			var elm = ((FrameworkElement)sender);
			lmb_is_down = false;
			if (elm != null)
			{
				var name = elm.Name;
				switch (name)
				{
					// IsPicking is cleared before LiveMatteEnable is set, so any send this
					// triggers reports the matte as enabled.
					case "EyeDropper":
						IsPicking = false;
						// Restoring ProcampEnable sends nothing, because that property has no
						// change callback.
						ProcampEnable = m_procampsavedstate;

						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "LiveMatteEnable",
						this.cEnabled[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "sRColor",
						this.cSelectedColor[this.Connection_Selection].R.ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "sGColor",
						this.cSelectedColor[this.Connection_Selection].G.ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "sBColor",
						this.cSelectedColor[this.Connection_Selection].B.ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");

						this.LiveMatteEnable = true;
						// ^- fires "Properties_Changed" event
						break;
					case "Enable":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "LiveMatteEnable",
						this.cEnabled[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Sat_Tolerance_value":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "MatteTolerance",
							this.cMatteTol_C[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Lum_Tolerance_value":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "MatteTolerance_Y",
							this.cMatteTol_Y[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Hue_Tolerance_Value":
						// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "MatteSmoothness",
							this.cMatteSmooth[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Sat_Tolerance_value1":    // Spill Tolerance
													// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "SpillTolerance",
							this.cSpillTol[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					case "Hue_Tolerance_Value1":    // Spill Smoothness
													// formattype
						SessionHandler.GetSessionHandler().SetAttribute(
						((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "SpillSmoothness",
							this.cSpillSmooth[this.Connection_Selection].ToString(),
						"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings");
						break;
					default:
						break;
				}
			}

			// As in OnCropMouseUp, leaving preview mode triggers one more send if a mode was set.
			PreviewMode = "none";
		}

		/// <summary>
		/// Resets the colour and matte values of the selected slot; it does not touch the enable
		/// flags or the crop values. The assignments run under radio silence so one send follows.
		/// The session writes afterwards repeat what Properties_Changed already saved, unless a
		/// button was held, and also record the current LiveMatteEnable.
		/// </summary>
		private void RestoreGarbageMatteDefaults(object sender, RoutedEventArgs e)
		{
			m_RadioSilence = true;
			SelectedColor = DefColor;
			MatteTolerance = DefMatteTolerance;
			MatteTolerance_Y = DefMatteTolerance_Y;
			MatteSmoothness = DefMatteSmoothness;
			SpillTolerance = DefSpillTolerance;
			SpillSmoothness = DefSpillSmoothness;
			m_RadioSilence = false;
			send_livematte_xml();

			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "LiveMatteEnable",
				this.cEnabled[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "sRColor",
				this.cSelectedColor[this.Connection_Selection].R.ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "sGColor",
				this.cSelectedColor[this.Connection_Selection].G.ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "sBColor",
				this.cSelectedColor[this.Connection_Selection].B.ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);

			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "MatteTolerance",
				this.cMatteTol_C[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "MatteTolerance_Y",
				this.cMatteTol_Y[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "MatteSmoothness",
				this.cMatteSmooth[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "SpillTolerance",
				this.cSpillTol[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "SpillSmoothness",
				this.cSpillSmooth[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
		}

		/// <summary>
		/// Turns cropping off and zeroes the four crop values of the selected slot, then sends once
		/// and writes each value to the session store.
		/// </summary>
		private void RestoreCropDefaults(object sender, RoutedEventArgs e)
		{
			m_RadioSilence = true;
			// With CropEnable false, the send below puts "0.00" in every crop attribute, whatever
			// the stored values are.
			CropEnable = false;
			GarbageTop = 0.0;
			GarbageRight = 0.0;
			GarbageLeft = 0.0;
			GarbageBottom = 0.0;
			m_RadioSilence = false;
			send_livematte_xml();

			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "CropEnable",
				this.cCropEnabled[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageLeft",
				this.cGLeft[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageRight",
				this.cGRight[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageTop",
				this.cGTop[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
			// formattype
			SessionHandler.GetSessionHandler().SetAttribute(
				((this.Connection_List != null) ? this.Connection_List[this.Connection_Selection].XML_Friendly_Name : "") + "GarbageBottom",
				this.cGBottom[this.Connection_Selection].ToString(),
				"LiveMatte_FrameServer" + this.FrameServer.ToString() + "_Settings"
				);
		}


		/// <summary>
		/// Updates the in-memory XML from the current property values and, when allowed, queues it
		/// for transmission. It does nothing during radio silence or before init(true) has set
		/// m_SessionLoaded.
		/// </summary>
		private void send_livematte_xml()
		{
			if (FrameServer > -1 && !m_RadioSilence && m_SessionLoaded)
			{
				// act_as_alpha_for_input stays empty except for ST2110_20_DUMMY connections, where
				// it names the previous input: FrameServer 5 gives "4".
				String alpha_input = "";
				if (this.Connection_List != null &&
					this.Connection_Selection < this.Connection_List.Count &&
					this.Connection_List[this.Connection_Selection].m_format_type == FormatType.ST2110_20_DUMMY)
				{
					alpha_input = (this.FrameServer - 1).ToString();
				}

				// updating xml 
				var inputs = xeSwitcherUpdate.Element("inputs");
				if (inputs != null)
				{
					var phyinp = inputs.Element("physical_input");
					if (phyinp != null)
					{
						phyinp.SetAttributeValue("physical_input_number", this.FrameServer);
						phyinp.SetAttributeValue("act_as_alpha_for_input", alpha_input);
					}
				}

				// The alpha-input string is also attached to the matte element as an annotation;
				// annotations are not part of the text that ToString produces.
				xeLiveMatteState.AddAnnotation(alpha_input);

				// With the matte off, the colour, spill and tolerance attributes keep whatever
				// they last held; only the enabled attribute below changes.
				if (LiveMatteEnable == true)
				{
					// Colour components are sent as fractions of 255: R = 84 becomes 84 × (1/255)
					// ≈ 0.329.
					colorelm.SetAttributeValue("red", SelectedColor.R * (1.0 / 255.0));
					colorelm.SetAttributeValue("green", SelectedColor.G * (1.0 / 255.0));
					colorelm.SetAttributeValue("blue", SelectedColor.B * (1.0 / 255.0));

					spillelm.SetAttributeValue("tolerance", SpillTolerance);
					spillelm.SetAttributeValue("smoothness", SpillSmoothness);

					xeLiveMatteState.SetAttributeValue("tolerance_c", MatteTolerance);
					xeLiveMatteState.SetAttributeValue("tolerance_y", MatteTolerance_Y);
					xeLiveMatteState.SetAttributeValue("smoothness", MatteSmoothness);
				}

				if (CropEnable == true)
				{
					xeCropState.SetAttributeValue("top", GarbageTop);
					xeCropState.SetAttributeValue("bottom", GarbageBottom);
					xeCropState.SetAttributeValue("right", GarbageRight);
					xeCropState.SetAttributeValue("left", GarbageLeft);
				}
				else
				{
					// With cropping off, the crop element carries the fixed string "0.00" in place
					// of the stored values, which stay untouched in the collections.
					xeCropState.SetAttributeValue("top", "0.00");
					xeCropState.SetAttributeValue("bottom", "0.00");
					xeCropState.SetAttributeValue("right", "0.00");
					xeCropState.SetAttributeValue("left", "0.00");
				}

				// The matte is reported disabled while the eyedropper is held, even when
				// LiveMatteEnable is true.
				bool OverMatteEnable = !IsPicking && LiveMatteEnable ? true : false;
				xeLiveMatteState.SetAttributeValue("enabled", OverMatteEnable);

				// Without SendXMLReady the tree is still updated, so the state sent once
				// SendXMLReady turns true is current.
				if (SendXMLReady)
				{
					// Serialized on the calling thread, so the worker task receives a fixed string
					// and never touches the XElements, which later sends keep editing.
					String xmlText = xeSwitcherUpdate.ToString();
					Task.Run(() =>
					{
						TryToSendCommand(xmlText);
					});
				}
			}
		}
		/// <summary>
		/// Retries Send with no delay and no limit until it returns true. The cmd argument holds
		/// the document text serialised on the UI thread when this call was queued.
		/// </summary>
		private void TryToSendCommand(object cmd)
		{
			// Runs on a thread-pool task started by send_livematte_xml. Each send starts a new
			// task, so several of these can be in flight at once, and nothing orders their
			// delivery.
			using (var msg = new FrameWork.Communication3.CLR.Xml(cmd.ToString()))
			{
				bool success = false;
				while (!success)
					success = msg.Send(m_output_server);

				// A 10 ms pause after a successful send, before the message is disposed and the
				// task ends; it holds this worker thread, not the UI thread.
				Thread.Sleep(10);
			}
		}
	}
}
