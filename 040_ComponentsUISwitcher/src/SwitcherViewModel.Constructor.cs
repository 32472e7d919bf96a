/*
 * Builds one switcher pane (the main pane or an ME pane) and wires it into the shared Switcher
 * state. The pane is first tied to its outgoing/incoming simulated-input twins, then gets its DSK,
 * LiveSet, row-option and memory-preset models, with their change events routed back to handlers
 * on this class. Most user edits are turned into deferred saves, which batch into a single
 * SaveSession call. SwitcherViewModelFinishedSetup stays false until the models, shortcuts and row
 * options exist. Only after that are the progress-bar updaters created, the pane registered in
 * SwitcherPanesCollection and the saved session loaded from the per-pane presets folder.
 */
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.LiveSetControls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Entities;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls.Interfaces;
using Components.UI.VideoControls.Models;
using Components.UI.VideoControls.PresetDock;
using Framework.UI;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using NeoSmart.AsyncLock;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using Modules2.Replay.WPF;
using AsyncAutoResetEvent = Nito.AsyncEx.AsyncAutoResetEvent;

namespace Components.UI.Switcher;

public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane, System.ComponentModel.INotifyPropertyChanged, IDisposable
{
	internal int ForcedDSKIndex = -1;

	private int _PreVizTime = 150;

	public HashSet<string> MaMeGeminiDelegated = new HashSet<string>();

	private object SelDelObj = new object();

	/// <summary>
	/// Resolved through LazySingleton when each view model is created, so every pane holds the same
	/// ControlSurface instance.
	/// </summary>
	private ControlSurface _cS = LazySingleton<ControlSurface>.Instance;

	private object lockXeFXMixModel = new object();

	private CancellationTokenSource cts = new CancellationTokenSource();

	private StringBuilder _newColSelection = new StringBuilder();

	/// <summary>
	/// Filled at the end of the constructor with six T-bar position updaters, in the order BKGD,
	/// DSK1 to DSK4, FTB.
	/// </summary>
	private List<DeferAction<double>> _listOfDeferActPgrBar = new List<DeferAction<double>>();

	private int _previousTransitionIndex = -1;

	private bool _showFXViewModeChange = Switcher.bPrindOutgoingXML;

	private StringBuilder _sbBkgdDskDelegateFlag = new StringBuilder();

	private object m_PresetLock = new object();

	/// <summary>
	/// The 16 is only the list's starting capacity; the list can still grow past it.
	/// </summary>
	private List<CompBinDumbnailCounter> _compBinCounter = new List<CompBinDumbnailCounter>(16);

	/// <summary>
	/// The six eDSK arguments name this pane's background, four DSK and fade-to-black layers. eLP
	/// picks the simulated-input pair and stripe, and eSA to eSD are copied onto the pane data and
	/// onto both twins.
	/// </summary>
	public SwitcherViewModel(int MEIndex, eSwitcherPaneType eSPT, eLayerPrefix eLP, eAllSwitcherSources eSA, eAllSwitcherSources eSB, eAllSwitcherSources eSC, eAllSwitcherSources eSD, eDSK eBKGD, eDSK eDSK1, eDSK eDSK2, eDSK eDSK3, eDSK eDSK4, eDSK eFTB, IShortcutProvider parentShortcutProvider)
	{
		// Kept as VirtualInputIndex and used again below to compute iBkgdIndex for ME panes.
		VirtualInputIndex = MEIndex;
		// Read once here and reused for the HCL100 flag, the T-bar colours and the DSK
		// construction. IsNX1440 further down queries it again.
		ProductType productType = Access.ProductType();
		TheSwitcherPaneData = new SwitcherPaneData
		{
			IsHCL100 = productType == ProductType.HCL100
		};
		SwitcherPaneType = eSPT;
		SwitcherName = eLP;
		IsMain = eSPT == eSwitcherPaneType.SwitcherMain;
		ParentShortcutsProvider = parentShortcutProvider;
		// Stays false until near the end of the constructor. If the early return for a missing
		// simulated-input entry is taken, it stays false for good.
		SwitcherViewModelFinishedSetup = false;
		IsSendingToPreViz = false;
		IsPreparingToSendPreViz = false;
		IsTakingFromPreViz = false;
		_columnList = Switcher.TheColumnList;
		shortCuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
		ListOfSwitcherRows = new List<SwitcherRow>();
		TheSwitcherPaneData.PresetFileName = string.Empty;
		// Left null when the shared dictionary has no ME_FOLLOW entry.
		TheSwitcherPaneData.MEFollow = (Switcher.AllSimulatedInputData.ContainsKey(eSimInpDataType.ME_FOLLOW) ? Switcher.AllSimulatedInputData[eSimInpDataType.ME_FOLLOW] : null);
		TheSwitcherPaneData.CompWithKeys = Versioning.CompWithKeys;
		// Each assignment expression both stores the eDSK value in the pane data and uses it as
		// the key that maps back to this pane. All six layers of the pane therefore resolve to the
		// same view model.
		Switcher.eDskToSVModel.Add(TheSwitcherPaneData.eDSK_BGKD = eBKGD, this);
		Switcher.eDskToSVModel.Add(TheSwitcherPaneData.eDSK_DSK1 = eDSK1, this);
		Switcher.eDskToSVModel.Add(TheSwitcherPaneData.eDSK_DSK2 = eDSK2, this);
		Switcher.eDskToSVModel.Add(TheSwitcherPaneData.eDSK_DSK3 = eDSK3, this);
		Switcher.eDskToSVModel.Add(TheSwitcherPaneData.eDSK_DSK4 = eDSK4, this);
		Switcher.eDskToSVModel.Add(TheSwitcherPaneData.eDSK_FTB = eFTB, this);
		SetupTBarColours(productType);
		string switcherName;
		// A negative MEIndex skips all simulated-input binding and only hits the debugger break.
		if (MEIndex >= 0)
		{
			// Previz and main use fixed dictionary entries. Any other prefix is looked up by its
			// enum name upper-cased, so a prefix named "abc" becomes the key name "ABC".
			// Enum.Parse throws if no eSimInpDataType member has that name.
			if (eLP == eLayerPrefix.previz)
			{
				TheSwitcherPaneData.OutSimInpData = Switcher.AllSimulatedInputData[eSimInpDataType.PREVIZ];
				TheSwitcherPaneData.IncSimInpData = Switcher.AllSimulatedInputData[eSimInpDataType.PREVIZ].Twin;
				TheSwitcherPaneData.TheStripe = Stripe.previz;
			}
			else if (eLP == eLayerPrefix.main)
			{
				TheSwitcherPaneData.OutSimInpData = Switcher.AllSimulatedInputData[eSimInpDataType.Main];
				TheSwitcherPaneData.IncSimInpData = Switcher.AllSimulatedInputData[eSimInpDataType.Main].Twin;
				TheSwitcherPaneData.TheStripe = Stripe.main;
			}
			else
			{
				eSimInpDataType eSimInpDataType = (eSimInpDataType)Enum.Parse(typeof(eSimInpDataType), eLP.ToString().ToUpper());
				// The value itself is the outgoing side, and its Twin is the incoming side.
				if (Switcher.AllSimulatedInputData.TryGetValue(eSimInpDataType, out var value))
				{
					TheSwitcherPaneData.OutSimInpData = value;
					TheSwitcherPaneData.IncSimInpData = value.Twin;
				}
				else
				{
					// A known enum member with no data entry aborts construction here. No DSKs,
					// presets or shortcuts are set up in that case.
					Switcher.DebuggerBreak();
					return;
				}
				// The match ignores case. When no Stripe member matches, TheStripe keeps whatever
				// value it already had.
				if (Enum.TryParse<Stripe>(eLP.ToString(), ignoreCase: true, out var result))
				{
					TheSwitcherPaneData.TheStripe = result;
				}
			}
			// Both twins point back to this pane, and their change events feed the separate
			// incoming and outgoing handlers.
			TheSwitcherPaneData.OutSimInpData.SwitModel = this;
			TheSwitcherPaneData.IncSimInpData.SwitModel = this;
			TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += IncSimInpData_SimulatedInputDataChanged;
			TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged += OutSimInpData_SimulatedInputDataChanged;
		}
		else
		{
			Switcher.DebuggerBreak();
		}
		// The sender o is passed to Dispatcher.Invoke as the argument and cast to
		// Position_Value<TBarDirection>, so the handler runs on the UI thread. Resting at either
		// end, or being held in the middle, clears IsTaking on DSK 0. Moving up or down sets
		// IsTaking only while DSK 0 is auto-taking and not already marked as taking.
		if (TheSwitcherPaneData.IncSimInpData != null && TheSwitcherPaneData.IncSimInpData.TBarDirections.ContainsKey(eDSK_BGKD))
		{
			TheSwitcherPaneData.IncSimInpData.TBarDirections[eDSK_BGKD].PropertyChanged += delegate(object o, System.ComponentModel.PropertyChangedEventArgs e)
			{
				Application.Current.Dispatcher.Invoke((Action<Position_Value<TBarDirection>>)delegate(Position_Value<TBarDirection> dir)
				{
					if (dir.Value == TBarDirection.AT_TOP)
					{
						TheSwitcherPaneData.DSKs.ElementAt(0).TBar.IsTaking = false;
					}
					else if (dir.Value == TBarDirection.AT_BOTTOM)
					{
						TheSwitcherPaneData.DSKs.ElementAt(0).TBar.IsTaking = false;
					}
					else if (dir.Value == TBarDirection.GOING_DOWN)
					{
						if (TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(0) && !TheSwitcherPaneData.DSKs.ElementAt(0).TBar.IsTaking)
						{
							TheSwitcherPaneData.DSKs.ElementAt(0).TBar.IsTaking = true;
						}
					}
					else if (dir.Value == TBarDirection.GOING_UP)
					{
						if (TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(0) && !TheSwitcherPaneData.DSKs.ElementAt(0).TBar.IsTaking)
						{
							TheSwitcherPaneData.DSKs.ElementAt(0).TBar.IsTaking = true;
						}
					}
					else if (dir.Value == TBarDirection.HELD_IN_MIDDLE)
					{
						TheSwitcherPaneData.DSKs.ElementAt(0).TBar.IsTaking = false;
					}
				}, o);
			};
		}
		// DSK1 to DSK4 leave the same direction logic to ProcessDSKTBarPosChange. Each passes its
		// list index and whether that DSK is currently auto-taking.
		if (TheSwitcherPaneData.IncSimInpData.TBarDirections.ContainsKey(eDSK_DSK1))
		{
			TheSwitcherPaneData.IncSimInpData.TBarDirections[eDSK_DSK1].PropertyChanged += delegate(object o, System.ComponentModel.PropertyChangedEventArgs e)
			{
				Application.Current.Dispatcher.Invoke((Action<Position_Value<TBarDirection>>)delegate(Position_Value<TBarDirection> dir)
				{
					ProcessDSKTBarPosChange(1, TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(1), dir);
				}, o);
			};
		}
		if (TheSwitcherPaneData.IncSimInpData.TBarDirections.ContainsKey(eDSK_DSK2))
		{
			TheSwitcherPaneData.IncSimInpData.TBarDirections[eDSK_DSK2].PropertyChanged += delegate(object o, System.ComponentModel.PropertyChangedEventArgs e)
			{
				Application.Current.Dispatcher.Invoke((Action<Position_Value<TBarDirection>>)delegate(Position_Value<TBarDirection> dir)
				{
					ProcessDSKTBarPosChange(2, TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(2), dir);
				}, o);
			};
		}
		if (TheSwitcherPaneData.IncSimInpData.TBarDirections.ContainsKey(eDSK_DSK3))
		{
			TheSwitcherPaneData.IncSimInpData.TBarDirections[eDSK_DSK3].PropertyChanged += delegate(object o, System.ComponentModel.PropertyChangedEventArgs e)
			{
				Application.Current.Dispatcher.Invoke((Action<Position_Value<TBarDirection>>)delegate(Position_Value<TBarDirection> dir)
				{
					ProcessDSKTBarPosChange(3, TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(3), dir);
				}, o);
			};
		}
		if (TheSwitcherPaneData.IncSimInpData.TBarDirections.ContainsKey(eDSK_DSK4))
		{
			TheSwitcherPaneData.IncSimInpData.TBarDirections[eDSK_DSK4].PropertyChanged += delegate(object o, System.ComponentModel.PropertyChangedEventArgs e)
			{
				Application.Current.Dispatcher.Invoke((Action<Position_Value<TBarDirection>>)delegate(Position_Value<TBarDirection> dir)
				{
					ProcessDSKTBarPosChange(4, TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(4), dir);
				}, o);
			};
		}
		// Each of these wraps its work in DeferredAction.Create, so many quick requests can run
		// the work once. The drag-mode reset also queues a preset save. The undo/redo save fires
		// the "switcher_saveall" shortcut rather than saving directly.
		_deferSaveToPresetAction = DeferredAction.Create(delegate
		{
			SaveSession(IsNewPreset.No);
		});
		_deferCheckingDragModeEnabled = DeferredAction.Create(delegate
		{
			TheSwitcherPaneData.bDragModeEnabled = false;
			DeferSaveToPreset();
		});
		_deferSwitcherUndoRedoSave = DeferredAction.Create(delegate
		{
			shortCuts.TriggerShortcut("switcher_saveall", new ShortcutEventArgs
			{
				ShortcutName = "switcher_saveall"
			});
		});
		// NX1440 and HAF16 both count as NX1440 for the pane data.
		TheSwitcherPaneData.IsNX1440 = Access.ProductType() == ProductType.NX1440 || Access.ProductType() == ProductType.HAF16;
		switcherName = SwitcherName.ToString();
		// The pane's memory preset dock has 9 slots and is named after the layer prefix. The
		// composition dock appends "_compisotab" and creates NUM_COMP_PRESETS png-type presets.
		_MemPresetDockModel = new MemPresetDockModel(eLP.ToString(), "pack://application:,,,/Components.UI.VideoControls;component/Images/Fade.png", 9);
		MemPresetDockModel.MemPresetSaveRequest += OnMemPresetSave;
		_CompMemPresetModel = new MemPresetDockModel(eLP.ToString() + "_compisotab", null, NUM_COMP_PRESETS, (int index, string name) => new MemPreset(index, name, "png"));
		// Chained assignment gives the pane data and both twins the same source value.
		TheSwitcherPaneData.OutSimInpData.eSourceA = TheSwitcherPaneData.IncSimInpData.eSourceA = TheSwitcherPaneData.eSourceA = eSA;
		TheSwitcherPaneData.OutSimInpData.eSourceB = TheSwitcherPaneData.IncSimInpData.eSourceB = TheSwitcherPaneData.eSourceB = eSB;
		TheSwitcherPaneData.OutSimInpData.eSourceC = TheSwitcherPaneData.IncSimInpData.eSourceC = TheSwitcherPaneData.eSourceC = eSC;
		TheSwitcherPaneData.OutSimInpData.eSourceD = TheSwitcherPaneData.IncSimInpData.eSourceD = TheSwitcherPaneData.eSourceD = eSD;
		// The main pane's background T-bar is 0. An ME pane starts after all main T-bars at a
		// fixed stride per pane. For example, with 6 main T-bars and 6 per pane, VirtualInputIndex
		// 2 gives 6 + (2 - 1) * 6 = 12.
		TheSwitcherPaneData.iBkgdIndex = (IsMain ? 0 : (Switcher.iTotalMainTBars + (VirtualInputIndex - 1) * Switcher.iTotalMETBarsPerSwitcherPane));
		// This is one past the last DSK. With 4 DSKs, BKGD is at 0, the DSKs at 1 to 4, and FTB at
		// 5, which is the position _deferUpdateFTBPrgBar uses.
		TheSwitcherPaneData.iFTBIndex = 1 + (IsMain ? Switcher.iMain_num_dsks : Switcher.iME_num_dsks);
		TheSwitcherPaneData.DSKs = new List<DskModel>();
		// Keys are "{SwitcherName}_{ShortcutPrefix}". The BKGD entry carries null lock and event,
		// while each DSK and the "_ftb" entry get a fresh AsyncLock and AsyncAutoResetEvent.
		// TryAdd silently keeps the first value if a key repeats.
		TheSwitcherPaneData.DskDirectional = new ConcurrentDictionary<string, (SwitcherPaneData.Directionaltype, bool, AsyncLock, AsyncAutoResetEvent)>();
		TheSwitcherPaneData.LiveSet = new List<LiveSetModel>();
		TheSwitcherPaneData.LiveSet.Add(new LiveSetModel(this));
		TheSwitcherPaneData.RowModels = new List<RowOptionsModel>();
		if (IsMain)
		{
			DskModel dskModel;
			// On the main pane the BKGD model is created non-virtual.
			TheSwitcherPaneData.DSKs.Add(dskModel = new DskModel(eTransitionTypes.BKGD, 1, isVirtual: false, isMainSecondary: false, 0));
			TheSwitcherPaneData.DskDirectional.TryAdd($"{TheSwitcherPaneData.SwitcherName}_{dskModel.ShortcutPrefix}", (SwitcherPaneData.Directionaltype.None, false, null, null));
			// FXMIXModel stays null when _DisableLiveSetAndDskModels is set.
			TheSwitcherPaneData.FXMIXModel = (_DisableLiveSetAndDskModels ? null : new EffectMixTogglerModel(this, TheSwitcherPaneData.DSKs.First(), TheSwitcherPaneData.LiveSet.First(), MEIndex));
			TheSwitcherPaneData.DSKs.First().SwitcherPane = this;
			TheSwitcherPaneData.DSKs.First().Transition.Changed += Transition_Changed;
			TheSwitcherPaneData.DSKs.First().TBar.TakePushed += DSK_TakePushed;
			TheSwitcherPaneData.DSKs.First().TBar.AutoTakePushed += DSK_AutoPushed;
			TheSwitcherPaneData.DSKs.First().Positioning.Changed += Positioning_Changed;
			TheSwitcherPaneData.DSKs.First().DelegateRequested += DelegateRequested;
			// Creates DSKs 1 to iMain_num_dsks, each wired to the same handlers as BKGD. On
			// HCL100, every DSK after the first gets iDSK - 1 as its last argument, so DSK3 gets 2
			// while DSK1 gets 0. Other products always pass 0.
			ControlsHelper.ForEach(Enumerable.Range(1, Switcher.iMain_num_dsks), delegate(int iDSK)
			{
				bool isHCL100 = productType == ProductType.HCL100;
				bool isVirtual = false;
				if (isHCL100 && iDSK > 1)
				{
					TheSwitcherPaneData.DSKs.Add(new DskModel(eTransitionTypes.DSK, iDSK, isVirtual, isHCL100, iDSK - 1));
				}
				else
				{
					TheSwitcherPaneData.DSKs.Add(new DskModel(eTransitionTypes.DSK, iDSK, isVirtual, isHCL100, 0));
				}
				TheSwitcherPaneData.DskDirectional.TryAdd($"{TheSwitcherPaneData.SwitcherName}_{TheSwitcherPaneData.DSKs.Last().ShortcutPrefix}", (SwitcherPaneData.Directionaltype.None, false, new AsyncLock(), new AsyncAutoResetEvent()));
				TheSwitcherPaneData.DSKs.Last().SwitcherPane = this;
				TheSwitcherPaneData.DSKs.Last().Transition.Changed += Transition_Changed;
				TheSwitcherPaneData.DSKs.Last().TBar.TakePushed += DSK_TakePushed;
				TheSwitcherPaneData.DSKs.Last().TBar.AutoTakePushed += DSK_AutoPushed;
				TheSwitcherPaneData.DSKs.Last().Positioning.Changed += Positioning_Changed;
				TheSwitcherPaneData.DSKs.Last().DelegateRequested += DelegateRequested;
				// A property change on any composition preset of the DSK goes to
				// DskModel9BinOverlayEffectChanged.
				TheSwitcherPaneData.DSKs.Last().CompPresets.ForEach(delegate(DskModel.TransitionPreset preset)
				{
					preset.PropertyChanged += DskModel9BinOverlayEffectChanged;
				});
			});
			TheSwitcherPaneData.DskDirectional.TryAdd($"{TheSwitcherPaneData.SwitcherName}_ftb", (SwitcherPaneData.Directionaltype.None, false, new AsyncLock(), new AsyncAutoResetEvent()));
			MemPresetDockModel.MemPresetChanged += MemPresetChanged;
			MemPresetDockModel.MemPresetSaveRequest += MemPresetSaveRequestChanged;
			MemPresetDockModel.MemPresetImportFinished += MemPresetImportFinishedChanged;
			// Rejects a path that does not exist. Otherwise it accepts the file only if its root
			// element has a direct "siminp" child. XElement.Load throws on malformed XML instead
			// of returning false.
			MemPresetDockModel.MemPresetImportValidateFunk = delegate(string ImportPath)
			{
				if (!System.IO.File.Exists(ImportPath))
				{
					return false;
				}
				XElement importedXml = XElement.Load(ImportPath);
				return (importedXml != null && importedXml.Element("siminp") != null) ? true : false;
			};
			// The undo, redo and save shortcuts, and the two minimal-XML shortcuts, exist only
			// when Versioning.SwitcherUndo is on.
			if (Versioning.SwitcherUndo)
			{
				shortCuts.AttachToShortcut("switcher_ingminxml", delegate
				{
					SwitcherOutXmlMsg.IgnMinXml();
				});
				shortCuts.AttachToShortcut("switcher_startminxml", delegate
				{
					SwitcherOutXmlMsg.StartMinXml();
				});
				SetupUndo();
				SetupRedo();
				SetupSave();
			}
		}
		else
		{
			// ME panes take their simulated input number from the mapping for source A.
			TheSwitcherPaneData.iSimulatedInputNumber = ProcessSourceChanges.dict_eSourceButtonRows_Mapped2_VIIndex[eSA];
			TheSwitcherPaneData.DaSwitcherViewType = SwitcherViewType.ME;
			// ME panes create every DSK, including BKGD, as virtual.
			TheSwitcherPaneData.DSKs.Add(new DskModel(eTransitionTypes.BKGD, 1, isVirtual: true, isMainSecondary: false, 0));
			TheSwitcherPaneData.DskDirectional.TryAdd($"{TheSwitcherPaneData.SwitcherName}_{TheSwitcherPaneData.DSKs.Last().ShortcutPrefix}", (SwitcherPaneData.Directionaltype.None, false, null, null));
			TheSwitcherPaneData.FXMIXModel = (_DisableLiveSetAndDskModels ? null : new EffectMixTogglerModel(this, TheSwitcherPaneData.DSKs.First(), TheSwitcherPaneData.LiveSet.First(), MEIndex));
			TheSwitcherPaneData.FXMIXModel.ModeChanged += FXMIXModel_ModeChanged;
#pragma warning disable CS8602 // Dereference of a possibly null reference.
			// LiveSet edits are persisted only while the pane is in LiveSet mode. In other modes
			// they are not saved from here.
			TheSwitcherPaneData.LiveSet.First().Changed += delegate
			{
				if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
				{
					DeferSaveToPreset();
				}
			};
#pragma warning restore CS8602 // Dereference of a possibly null reference.
			TheSwitcherPaneData.DSKs.First().SwitcherPane = this;
			TheSwitcherPaneData.LiveSet.First().InfoChanged += LiveSet_InfoChanged;
			TheSwitcherPaneData.LiveSet.First().PresetChanged += LivesetCntrlPresetChanged;
			TheSwitcherPaneData.LiveSet.First().TBarSpeedChanged += LiveSet_TBarSpeedChanged;
			TheSwitcherPaneData.LiveSet.First().DelegateRequested += DelegateRequested;
			TheSwitcherPaneData.DSKs.First().Transition.Changed += Transition_Changed;
			TheSwitcherPaneData.DSKs.First().TBar.TakePushed += DSK_TakePushed;
			TheSwitcherPaneData.DSKs.First().TBar.AutoTakePushed += DSK_AutoPushed;
			TheSwitcherPaneData.DSKs.First().Positioning.Changed += Positioning_Changed;
			TheSwitcherPaneData.DSKs.First().DelegateRequested += DelegateRequested;
			// Creates DSKs 1 to iME_num_dsks, wired the same way as on the main pane. The last
			// constructor argument is always 0 here.
			ControlsHelper.ForEach(Enumerable.Range(1, Switcher.iME_num_dsks), delegate(int iDSK)
			{
				TheSwitcherPaneData.DSKs.Add(new DskModel(eTransitionTypes.DSK, iDSK, isVirtual: true, isMainSecondary: false, 0));
				TheSwitcherPaneData.DskDirectional.TryAdd($"{TheSwitcherPaneData.SwitcherName}_{TheSwitcherPaneData.DSKs.Last().ShortcutPrefix}", (SwitcherPaneData.Directionaltype.None, false, new AsyncLock(), new AsyncAutoResetEvent()));
				TheSwitcherPaneData.DSKs.Last().SwitcherPane = this;
				TheSwitcherPaneData.DSKs.Last().Transition.Changed += Transition_Changed;
				TheSwitcherPaneData.DSKs.Last().TBar.TakePushed += DSK_TakePushed;
				TheSwitcherPaneData.DSKs.Last().TBar.AutoTakePushed += DSK_AutoPushed;
				TheSwitcherPaneData.DSKs.Last().Positioning.Changed += Positioning_Changed;
				TheSwitcherPaneData.DSKs.Last().DelegateRequested += DelegateRequested;
				TheSwitcherPaneData.DSKs.Last().CompPresets.ForEach(delegate(DskModel.TransitionPreset preset)
				{
					preset.PropertyChanged += DskModel9BinOverlayEffectChanged;
				});
			});
			TheSwitcherPaneData.DskDirectional.TryAdd($"{TheSwitcherPaneData.SwitcherName}_ftb", (SwitcherPaneData.Directionaltype.None, false, new AsyncLock(), new AsyncAutoResetEvent()));
			// Only ME panes handle load requests from the memory preset dock here, and only they
			// wire the composition preset dock below.
			MemPresetDockModel.MemPresetLoadRequest += OnMemPresetLoad;
			MemPresetDockModel.MemPresetChanged += MemPresetChanged;
			MemPresetDockModel.MemPresetSaveRequest += MemPresetSaveRequestChanged;
			MemPresetDockModel.MemPresetImportFinished += MemPresetImportFinishedChanged;
			MemPresetDockModel.MemPresetImportValidateFunk = delegate(string ImportPath)
			{
				if (!System.IO.File.Exists(ImportPath))
				{
					return false;
				}
				XElement xElement2 = XElement.Load(ImportPath);
				return (xElement2 != null && xElement2.Element("siminp") != null) ? true : false;
			};
			_CompMemPresetModel.MemPresetSaveRequest += OnCompMemPresetSave;
			_CompMemPresetModel.MemPresetLoadRequest += OnCompMemPresetLoad;
			_CompMemPresetModel.MemPresetRequestDefault += OnCompMemPresetDefault;
			_CompMemPresetModel.MemPresetChanged += MemCompPresetChanged;
		}
		// These run only after the DSK, LiveSet and preset models exist.
		Setup();
		InitCompDataItems();
		InitializeShortCuts();
		// The main pane gets two row-option models and an ME pane gets four. An ME pane gets none
		// when _DisableLiveSetAndDskModels is set.
		if (IsMain)
		{
			TheSwitcherPaneData.RowModels.Add(new RowOptionsModel(0));
			TheSwitcherPaneData.RowModels.Last().TheSwitcherViewModel = this;
			TheSwitcherPaneData.RowModels.Add(new RowOptionsModel(1));
			TheSwitcherPaneData.RowModels.Last().TheSwitcherViewModel = this;
		}
		else if (!_DisableLiveSetAndDskModels)
		{
			TheSwitcherPaneData.RowModels.Add(new RowOptionsModel(0));
			TheSwitcherPaneData.RowModels.Last().TheSwitcherViewModel = this;
			TheSwitcherPaneData.RowModels.Add(new RowOptionsModel(1));
			TheSwitcherPaneData.RowModels.Last().TheSwitcherViewModel = this;
			TheSwitcherPaneData.RowModels.Add(new RowOptionsModel(2));
			TheSwitcherPaneData.RowModels.Last().TheSwitcherViewModel = this;
			TheSwitcherPaneData.RowModels.Add(new RowOptionsModel(3));
			TheSwitcherPaneData.RowModels.Last().TheSwitcherViewModel = this;
		}
		TheSwitcherPaneData.RowModels.ForEach(delegate(RowOptionsModel rom)
		{
			rom.Positioning.Changed += Positioning_Changed;
			// A colour-group change is saved only outside mode changes and preset loads. The row
			// must also be active, or the change must be the row becoming inactive, so that a
			// deactivation is still persisted.
			rom.ColorGroupSelectionChanged += delegate(object sender, RowOptionsModel.ColorGroupChangedEventArgs e)
			{
				RowOptionsModel rowOptionsModel = sender as RowOptionsModel;
				if (!TheSwitcherPaneData.IsModeChanging && !TheSwitcherPaneData.IsLoadingPreset && (rowOptionsModel.IsActive || e.WaHappenFoo == RowOptionsModel.ColorGroupChangedEventArgs.waHappen.BecameInActive))
				{
					DeferSaveToPreset();
				}
			};
		});
		// Only ME panes react to connection changes.
		if (!IsMain)
		{
			SwitcherViewModelConnectedChanged += OnSwitcherViewModelConnectedChanged;
		}
		SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
		// Set before the progress-bar updaters exist and before the session load. The load further
		// down therefore runs with the flag already true.
		SwitcherViewModelFinishedSetup = true;
		// Each updater writes a T-bar position on the dispatcher at Normal priority, into a fixed
		// index of DSKs: 0 for BKGD, 1 to 4 for the DSKs, 5 for FTB. ElementAt runs only when an
		// updater fires, not here.
		_deferUpdateBKGDPrgBar = new DeferAction<double>(delegate(double tbarValue)
		{
			TheSwitcherPaneData.DSKs.First().TBar.Position = tbarValue;
		}, DispatcherPriority.Normal, useCurrentIndexer: false);
		_listOfDeferActPgrBar.Add(_deferUpdateBKGDPrgBar);
		_deferUpdateDSK1PrgBar = new DeferAction<double>(delegate(double tbarValue)
		{
			TheSwitcherPaneData.DSKs.ElementAt(1).TBar.Position = tbarValue;
		}, DispatcherPriority.Normal, useCurrentIndexer: false);
		_listOfDeferActPgrBar.Add(_deferUpdateDSK1PrgBar);
		_deferUpdateDSK2PrgBar = new DeferAction<double>(delegate(double tbarValue)
		{
			TheSwitcherPaneData.DSKs.ElementAt(2).TBar.Position = tbarValue;
		}, DispatcherPriority.Normal, useCurrentIndexer: false);
		_listOfDeferActPgrBar.Add(_deferUpdateDSK2PrgBar);
		_deferUpdateDSK3PrgBar = new DeferAction<double>(delegate(double tbarValue)
		{
			TheSwitcherPaneData.DSKs.ElementAt(3).TBar.Position = tbarValue;
		}, DispatcherPriority.Normal, useCurrentIndexer: false);
		_listOfDeferActPgrBar.Add(_deferUpdateDSK3PrgBar);
		_deferUpdateDSK4PrgBar = new DeferAction<double>(delegate(double tbarValue)
		{
			TheSwitcherPaneData.DSKs.ElementAt(4).TBar.Position = tbarValue;
		}, DispatcherPriority.Normal, useCurrentIndexer: false);
		_listOfDeferActPgrBar.Add(_deferUpdateDSK4PrgBar);
		_deferUpdateFTBPrgBar = new DeferAction<double>(delegate(double tbarValue)
		{
			TheSwitcherPaneData.DSKs.ElementAt(5).TBar.Position = tbarValue;
		}, DispatcherPriority.Normal, useCurrentIndexer: false);
		_listOfDeferActPgrBar.Add(_deferUpdateFTBPrgBar);
		// Registers this pane in SwitcherPanesCollection; the shared Switcher maps were already
		// filled near the top of the constructor.
		SwitcherPanesCollection.AddSwitcherPane(this);
		_compositions = new Compositions(this);
		// Each pane keeps its presets in a "presets\{switcherName}\" folder under the session
		// directory, created on first use.
		TheSwitcherPaneData.SessionPath = SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + switcherName + "\\";
		if (!System.IO.Directory.Exists(TheSwitcherPaneData.SessionPath))
		{
			System.IO.Directory.CreateDirectory(TheSwitcherPaneData.SessionPath);
		}
		XElement sessionXml = RetrieveSessionXml();
		// The session is applied only when its first child element is named "preset". HasElements
		// guarantees FirstOrDefault is not null here.
		if (sessionXml.HasElements && sessionXml.Elements().FirstOrDefault().Name.LocalName.Equals("preset"))
		{
			XElement preset = sessionXml.Elements().FirstOrDefault();
			LoadSession(preset);
		}
		_deferUpdatingFXBingPage = DeferredAction.Create(delegate
		{
			UpdateEffectBingPage();
		});
		// Assigned after LoadSession, so this empty pair replaces any pair the load may have set.
		TheSwitcherPaneData.SourceASourceB = new Pair<Column, Column>(null, null);
		Switcher.SwitcherSwappedEvent += Switcher_SwitcherSwappedEvent;
		// Take-complete tracking is created only after the session load, so its change event is
		// not attached during loading.
		IsTakeComplete = new TakeComplete(this);
		IsTakeComplete.TakeCompleteChanged += IsTakeComplete_TakeCompleteChanged;
		TheSwitcherPaneData.ResetToDefault = OnResetToDefault;
		shortCuts.AttachToShortcut(ShortcutPrefix + "_ftb_blink", delegate
		{
		});
	}
}
