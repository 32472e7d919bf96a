/*
 * Builds one shared set of control-surface shortcut delegates and hands them to the rest of the
 * UI. The first call to InitXDDelegateManager runs the constructor. It reads surface settings and
 * the product type, adds fixed joystick, media, PTZ and switcher delegates, then adds transition,
 * DSK-row and row-toggle delegates for "main", each ME column and optionally previz. Gemini
 * surfaces also get a copy of these for each strip. Transition delegates are kept in a second list
 * so AddSwitcher can later bind switcher view models to them by prefix.
 * SwitcherNameToBooleanConverter reads a bool flag for a named column from a bound collection.
 */
using FrameWork.Versions.Base.CLR;
using Components.UI.LiveStory;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.AudioMixer;
using FrameWork.Win32Utilities;
using Components.UI.Config;
using FrameWork.Versions.CLR;
using System;
using System.Linq;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using NDIResource = Components.UI.Shortcuts.Delegate;
using LazyNDItoSurfaceConnection = Components.UI.Controls.Utilities.LazySingleton<Modules.UI.Shortcut_Delegates.NxGenCS.NDItoSurfaceConnection>;
using Modules.UI.Shortcut_Delegates.NxGenCS;

using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;

namespace Modules.UI
{
	public class XDDelegateManager
	{
		#region PrivateConstants
		/// <summary>
		/// Created with the manager and exposed through the DdrKeyboardFocusFilter property.
		/// </summary>
		private DdrKeyboardFocusFilter m_ddrKeyboardFocusFilter = new DdrKeyboardFocusFilter();
		private LegacySourceNameFilter m_legacySourceNameFilter = new LegacySourceNameFilter();
		#endregion

		/// <summary>
		/// Null unless the "/surface/uses_surface_menu" setting equals "true", ignoring case; the
		/// setter can replace it later.
		/// </summary>
		private SurfaceMenu m_surfaceMenu;
		/// <summary>
		/// Created unless "/surface/uses_product_surface_delegate" equals "false", ignoring case,
		/// so any other value yields an instance.
		/// </summary>
		private ProductSurfaceDelegate m_productSurfaceDelegate;

		/// <summary>
		/// Every delegate in the order the constructor adds it; DelegateList returns this same list
		/// instance.
		/// </summary>
		private List<NDIResource> m_delegateList = new List<NDIResource>();
		private static XDDelegateManager m_XDDelegateManagerSingleton;
		/// <summary>
		/// The subset of transition delegates, including per-strip copies, that AddSwitcher
		/// searches by prefix.
		/// </summary>
		private List<NDIResource> m_transitionDelegateList = new List<NDIResource>();
		private List<GeminiKeypad> m_geminiKeypads = new List<GeminiKeypad>();



		private IAudioMixer _audioMixer;
		private NDItoSurfaceConnection _ndiToSurfaceConnection;
		/// <summary>
		/// The first call constructs the instance and stores it in the static field; later calls
		/// return that stored instance.
		/// </summary>
		public static XDDelegateManager InitXDDelegateManager()
		{
			if (m_XDDelegateManagerSingleton == null)
			{
				m_XDDelegateManagerSingleton = new XDDelegateManager();

			}

			return m_XDDelegateManagerSingleton;
		}

		public List<NDIResource> DelegateList
		{
			get
			{
				return m_delegateList;
			}
		}

		public DdrKeyboardFocusFilter DdrKeyboardFocusFilter
		{
			get
			{
				return m_ddrKeyboardFocusFilter;
			}
		}

		public ProductSurfaceDelegate ProductSurfaceDelegate
		{
			get
			{
				return m_productSurfaceDelegate;
			}
		}

		public SurfaceMenu SurfaceMenu
		{
			get
			{
				return m_surfaceMenu;
			}

			set
			{
				m_surfaceMenu = value;
			}
		}

		public IAudioMixer AudioMixer
		{
			get => _audioMixer;
			// Stores the mixer, and when "/surface/uses_nxgencs" is "true" (any case) also fetches
			// the lazy NDI-to-surface connection and, if that is non-null, passes the same mixer
			// to NxGenCS.AudioMixer.
			set
			{
				_audioMixer = value;

				bool isUsesNxGenCS = string.Equals(Access.Setting("/surface/uses_nxgencs"), "true", StringComparison.OrdinalIgnoreCase);

				if (isUsesNxGenCS)
				{
					FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{nameof(LazyNDItoSurfaceConnection)}.{nameof(LazyNDItoSurfaceConnection.Instance)}", "FlexCS");
					_ndiToSurfaceConnection = LazyNDItoSurfaceConnection.Instance;

					if (_ndiToSurfaceConnection is not null)
						NxGenCS.AudioMixer = value;
				}
			}
		}

		/// <summary>
		/// Suffixes appended to each transition prefix, e.g. "v1" becomes "v1_background",
		/// "v1_dsk1" through "v1_dsk4".
		/// </summary>
		public readonly string[] TransitionOptions = new string[] { "_background", "_dsk1", "_dsk2", "_dsk3", "_dsk4" };
		/// <summary>
		/// Candidate prefixes; "main" is kept, the others only when an ME column with that id
		/// exists, and "previz" also when ShowPrevizTab is set.
		/// </summary>
		public readonly string[] TransitionDelegates = new string[] { "main", "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8", "previz" };

		XDDelegateManager()
		{
			if (!string.Equals(Access.Setting("/surface/uses_product_surface_delegate"), "false", StringComparison.OrdinalIgnoreCase))
			{
				m_productSurfaceDelegate = new ProductSurfaceDelegate();
			}
			if (string.Equals(Access.Setting("/surface/uses_surface_menu"), "true", StringComparison.OrdinalIgnoreCase))
			{
				m_surfaceMenu = new SurfaceMenu();
			}

			// Later collects the transition delegates of every non-main prefix through
			// TransDelegates.
			var virtualDelegate = new VirtualInputsDelegate("virtualinputs", null);

			StripDelegate strip1delegate = null;
			StripDelegate strip2delegate = null;
			StripDelegate strip3delegate = null;
			StripDelegate strip4delegate = null;

			VirtualInputsDelegate virtualInputs1Delegate = null;
			VirtualInputsDelegate virtualInputs2Delegate = null;
			VirtualInputsDelegate virtualInputs3Delegate = null;
			VirtualInputsDelegate virtualInputs4Delegate = null;

			// These switcher delegates are linked to the main transition and to the ME transitions
			// in the prefix loop below.
			MainTransitionDelegate mainTransition = new MainTransitionDelegate();
			Swit45Delegate swit45 = new Swit45Delegate($"swit45", "swit45_delegate");
			Swit45Delegate minicsSwitDelegate = new Swit45Delegate($"minics", "minics_delegate");



			// A TCS delegate exists only for the FinaliserTxCP product; null checks below skip it
			// elsewhere.
			TcsDelegate tcsDelegate = null;
			if (Access.ProductType() == ProductType.FinaliserTxCP)
			{
				tcsDelegate = new TcsDelegate();
			}

			m_delegateList.Add(new AuxBusDelegate());
			var joyDel = new JoystickDelegate();
			m_delegateList.Add(joyDel);
			// The mode delegate is built around the joystick delegate created just before it.
			m_delegateList.Add(new JoystickModeDelegate(joyDel));
			m_delegateList.Add(new JoystickDelegateLC11());
			// Kept in locals because their ModeDelegate values are passed to the numbered PTZ
			// delegates further down.
			var ptz1 = new GeminiJoystickDelegate(1);
			var ptz2 = new GeminiJoystickDelegate(2);
			m_delegateList.Add(ptz1);
			m_delegateList.Add(ptz2);
			m_delegateList.Add(new MediaDelegate("media"));
			m_delegateList.Add(new MediaDelegate("media2"));
			m_delegateList.Add(new TimewarpDelegate());
			m_delegateList.Add(virtualDelegate);

			ProductType pType = Access.ProductType();
			// True when any supported surface name contains "gemini" (case-sensitive); a null or
			// empty list gives false.
			bool isGemini = SurfaceConfiguration.GetSupportedSurfaces() != null &&  SurfaceConfiguration.GetSupportedSurfaces().Count != 0 && SurfaceConfiguration.GetSupportedSurfaces().Any(surface => surface.Contains("gemini"));
			if (isGemini)
			{
				// Both branches create four strip delegates named "strip1" to "strip4"; the
				// versioning flag picks which delegate type is used.
				if (Versioning.GeminiIndividualStripSupport)
				{
					strip1delegate = new StripDelegate("strip1", 1);
					strip2delegate = new StripDelegate("strip2", 2);
					strip3delegate = new StripDelegate("strip3", 3);
					strip4delegate = new StripDelegate("strip4", 4);
					m_delegateList.Add(strip1delegate);
					m_delegateList.Add(strip2delegate);
					m_delegateList.Add(strip3delegate);
					m_delegateList.Add(strip4delegate);
				}
				else
				{
					virtualInputs1Delegate = new VirtualInputsDelegate("strip1", 1);
					virtualInputs2Delegate = new VirtualInputsDelegate("strip2", 2);
					virtualInputs3Delegate = new VirtualInputsDelegate("strip3", 3);
					virtualInputs4Delegate = new VirtualInputsDelegate("strip4", 4);
					m_delegateList.Add(virtualInputs1Delegate);
					m_delegateList.Add(virtualInputs2Delegate);
					m_delegateList.Add(virtualInputs3Delegate);
					m_delegateList.Add(virtualInputs4Delegate);
				}
			}
			m_delegateList.Add(new ShatnerDelegate());

			m_delegateList.Add(swit45);
			m_delegateList.Add(minicsSwitDelegate);

			if (tcsDelegate != null)
			{
				m_delegateList.Add(tcsDelegate);
			}
			// One PTZ delegate with no index or mode delegate, then one for each Gemini joystick,
			// paired by number.
			m_delegateList.Add(new PtzDelegate("ptzs", null, null));
			m_delegateList.Add(new PtzDelegate("ptz", 1, ptz1.ModeDelegate));
			m_delegateList.Add(new PtzDelegate("ptz", 2, ptz2.ModeDelegate));

			m_delegateList.Add(mainTransition);
			// These lists must exist before the loop below adds ME transitions to them.
			mainTransition.TransitionDelegatesOnMes = new List<TransitionDelegate>();
			swit45.TransitionDelegatesOnMes = new List<TransitionDelegate>();
			minicsSwitDelegate.TransitionDelegatesOnMes = new List<TransitionDelegate>();
			if (tcsDelegate != null)
			{
				tcsDelegate.TransitionDelegatesOnMes = new List<TransitionDelegate>();
			}

			// The ME columns decide which prefixes besides "main" get delegates.
			var meColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.Me);

			foreach (var prefix in TransitionDelegates)
			{
				// Example: with ME columns "v1" and "v2" and ShowPrevizTab off, only "main", "v1"
				// and "v2" pass this filter.
				if (!(string.Equals(prefix, "main", StringComparison.OrdinalIgnoreCase) || meColumns.Any(col => string.Equals(col.Id, prefix, StringComparison.OrdinalIgnoreCase)) || (Versioning.ShowPrevizTab && string.Equals(prefix, "previz", StringComparison.OrdinalIgnoreCase))))
					continue;

				// Builds the prefixed option names from TransitionOptions.
				var transitionOption = new string[TransitionOptions.Count()];
				for (int i = 0; i < TransitionOptions.Count(); i++)
				{
					transitionOption[i] = prefix + TransitionOptions[i];
				}
				// Shared transition delegates pass false here; the per-strip copies below pass
				// true.
				var transitionDelegate = new TransitionDelegate(prefix, transitionOption, false);
				m_delegateList.Add(transitionDelegate);
				m_transitionDelegateList.Add(transitionDelegate);
				var dskRowDelegate = new DskRowDelegate(prefix + "_dskrow");
				m_delegateList.Add(dskRowDelegate);
				// The "main" transition becomes TransitionDelegateOnMain of each switcher
				// delegate; every other prefix is appended to their TransitionDelegatesOnMes
				// lists.
				if (string.Equals(prefix, "main", StringComparison.OrdinalIgnoreCase))
				{
					mainTransition.TransitionDelegateOnMain = transitionDelegate;
					swit45.TransitionDelegateOnMain = transitionDelegate;
					minicsSwitDelegate.TransitionDelegateOnMain = transitionDelegate;
					if (tcsDelegate != null)
					{
						tcsDelegate.TransitionDelegateOnMain = transitionDelegate;
					}
					// The toggles for main cover only the "_a" and "_b" rows.
					new RowToggleDelegate(prefix + "_rowtoggle_ac", new string[] { "_a" }, "_rowtoggle_ac");
					new RowToggleDelegate(prefix + "_rowtoggle_bd", new string[] { "_b" }, "_rowtoggle_bd");
				}
				else
				{
					mainTransition.TransitionDelegatesOnMes.Add(transitionDelegate);
					swit45.TransitionDelegatesOnMes.Add(transitionDelegate);
					minicsSwitDelegate.TransitionDelegatesOnMes.Add(transitionDelegate);
					if (tcsDelegate != null)
					{
						tcsDelegate.TransitionDelegatesOnMes.Add(transitionDelegate);
					}
					// ME rows pair "_a" with "_c" and "_b" with "_d", and a Gemini toggle spans
					// all four.
					RowToggleDelegate rowToggleAC = new RowToggleDelegate(prefix + "_rowtoggle_ac", new string[] { "_a", "_c" }, "_rowtoggle_ac");
					RowToggleDelegate rowToggleBD = new RowToggleDelegate(prefix + "_rowtoggle_bd", new string[] { "_b", "_d" }, "_rowtoggle_bd");
					GeminiRowToggleDelegate rowToggleACBD = new GeminiRowToggleDelegate(prefix + "_rowtoggle_acbd", new string[] { "_a", "_c", "_b", "_d" }, "_rowtoggle_acbd");
					m_delegateList.Add(rowToggleAC);
					m_delegateList.Add(rowToggleBD);
					m_delegateList.Add(rowToggleACBD);

					// Only non-main transitions are attached to the virtual inputs delegate.
					virtualDelegate.TransDelegates.Add(transitionDelegate);
				}
			}
			// The second pass gives each Gemini strip its own transition delegates for the same
			// filtered prefixes.
			if (isGemini)
			{
				if (Versioning.GeminiIndividualStripSupport)
				{
					var stripDelegates = new StripDelegate[] { strip1delegate, strip2delegate, strip3delegate, strip4delegate };
					foreach (var stripDel in stripDelegates)
					{
						foreach (var prefix in TransitionDelegates)
						{
							if (!(string.Equals(prefix, "main", StringComparison.OrdinalIgnoreCase) || meColumns.Any(col => string.Equals(col.Id, prefix, StringComparison.OrdinalIgnoreCase)) || (Versioning.ShowPrevizTab && string.Equals(prefix, "previz", StringComparison.OrdinalIgnoreCase))))
								continue;

							var transitionOption = new string[TransitionOptions.Count()];
							for (int i = 0; i < TransitionOptions.Count(); i++)
							{
								transitionOption[i] = prefix + TransitionOptions[i];
							}

							// With a strip prefix of "strip1" and prefix "v1" the name is
							// "strip1_v1_dskrow".
							var dskRow = new DskRowDelegate(stripDel.Prefix + "_" + prefix + "_dskrow");
							m_delegateList.Add(dskRow);

							// The transition keeps the plain prefix, so AddSwitcher matches these
							// strip copies as well as the shared one.
							var transitionDelegate = new TransitionDelegate(prefix, transitionOption, true);
							m_delegateList.Add(transitionDelegate);
							m_transitionDelegateList.Add(transitionDelegate);
							// Also recorded on the strip so that strip can reach its own
							// transition delegates.
							stripDel.TransDelegates.Add(transitionDelegate);
							if (string.Equals(prefix, "main", StringComparison.OrdinalIgnoreCase))
							{
								new RowToggleDelegate(stripDel.Prefix + "_" + prefix + "_rowtoggle_ac", new string[] { "_a" }, "_rowtoggle_ac");
								new RowToggleDelegate(stripDel.Prefix + "_" + prefix + "_rowtoggle_bd", new string[] { "_b" }, "_rowtoggle_bd");
							}
							else
							{
								// Named like the shared toggles but prefixed with the strip, e.g.
								// "strip2_v1_rowtoggle_ac".
								RowToggleDelegate rowToggleAC = new RowToggleDelegate(stripDel.Prefix + "_" + prefix + "_rowtoggle_ac", new string[] { "_a", "_c" }, "_rowtoggle_ac");
								RowToggleDelegate rowToggleBD = new RowToggleDelegate(stripDel.Prefix + "_" + prefix + "_rowtoggle_bd", new string[] { "_b", "_d" }, "_rowtoggle_bd");
								m_delegateList.Add(rowToggleAC);
								m_delegateList.Add(rowToggleBD);
							}
						}
					}
				}
				else
				{
					(new VirtualInputsDelegate[] { virtualInputs1Delegate, virtualInputs2Delegate, virtualInputs3Delegate, virtualInputs4Delegate }).ForEach(stripDel =>
					{
						// Without individual strip support each strip gets transition delegates
						// only, with no DSK-row or row-toggle delegates.
						foreach (var prefix in TransitionDelegates)
						{
							if (!(string.Equals(prefix, "main", StringComparison.OrdinalIgnoreCase) || meColumns.Any(col => string.Equals(col.Id, prefix, StringComparison.OrdinalIgnoreCase)) || (Versioning.ShowPrevizTab && string.Equals(prefix, "previz", StringComparison.OrdinalIgnoreCase))))
								continue;

							var transitionOption = new string[TransitionOptions.Count()];
							for (int i = 0; i < TransitionOptions.Count(); i++)
							{
								transitionOption[i] = prefix + TransitionOptions[i];
							}
							var transitionDelegate = new TransitionDelegate(prefix, transitionOption, true);
							m_delegateList.Add(transitionDelegate);
							m_transitionDelegateList.Add(transitionDelegate);
							stripDel.TransDelegates.Add(transitionDelegate);
						}
					});
				}
			}

			// Keypads are stored as id, display name and a flag, which is true for keypads 3 and 4
			// and false for keypad 2.
			m_geminiKeypads.Add(new GeminiKeypad("geminikeypad3", "Gemini Keypad 3", true));
			m_geminiKeypads.Add(new GeminiKeypad("geminikeypad4", "Gemini Keypad 4", true));
			m_geminiKeypads.Add(new GeminiKeypad("geminikeypad2", "Gemini Keypad 2", false));
		}

		/// <summary>
		/// This looks through all our transition delegates and registers the switcher to it.
		/// </summary>
		public void AddSwitcher(ISwitcherViewModel spane)
		{
			// The name is compared to each transition delegate's Prefix ignoring case. Every
			// match, including per-strip copies, gets the view model, a later call with the same
			// name replaces it, and no match leaves everything unchanged.
			String switcherName = spane.SwitcherName.ToString();
			foreach (TransitionDelegate tdel in m_transitionDelegateList)
			{
				if (tdel.Prefix.Equals(switcherName, StringComparison.OrdinalIgnoreCase))
				{
					tdel.SwitcherViewModel = spane;
				}
			}
		}
	}

	/// <summary>
	/// One-way converter that turns a column id passed as the converter parameter into that
	/// column's flag in a bound ObservableCollection&lt;bool&gt;.
	/// </summary>
	public class SwitcherNameToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
		{
			string sParam = param as string;
			if (value != null && param != null && !string.IsNullOrEmpty(sParam))
			{
				// A column number of -1 means the id is not a known column, so the binding
				// receives null.
				int columnNumber = ColumnList.GetColumnList().GetColumnNumber(sParam);
				if (columnNumber == -1)
				{
					return null;
				}
				var collectionForBool = value as ObservableCollection<bool>;
				if (collectionForBool != null)
				{
					// Grows the bound collection with false entries until the index exists. For
					// example, column 3 with Count 1 adds three entries and returns false.
					while (columnNumber >= collectionForBool.Count)
					{
						collectionForBool.Add(false);
					}
					return collectionForBool[columnNumber];
				}
			}
			// Reached when value is null, the parameter is not a non-empty string, or value is not
			// an ObservableCollection<bool>.
			return null;
		}

		/// <summary>
		/// No reverse conversion; the binding receives null.
		/// </summary>
		public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
		{
			return null;
		}
	}
}
