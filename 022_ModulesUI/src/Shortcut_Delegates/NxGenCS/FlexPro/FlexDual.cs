/*
 * Drives one two-row FlexDual control surface. The constructor builds the controls, button
 * mappings, colour scheme, shortcut generators and a top and a bottom StripeRow, pairs each row
 * with its own DualStateUIChangesa, and fills static bank name lists on AbstractFlex. InitSurface
 * must run before PostInitConfig. PostInitConfig loads shortcut mappings, modifiers, analog
 * controls and shortcut-state handlers, and a guard lets each of these two methods complete only
 * once. At run time, modifier presses change SurfaceMode, stripe and bank requests go to row 1
 * (bottom) or row 2 (top), and shortcut state changes light the DDR media, record and stream
 * buttons. Exiting saves locked buttons to the session, clears the surface and sends a disconnect,
 * and Dispose releases the rows, the media handler and the buttons.
 */
using Components.UI.Switcher.Entities;
using Components.UI.AudioMixer;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.IsoMonitors;
using Components.UI.PTZ;
using Components.UI.Record;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using FrameWork.Win32Utilities;
using Processing.Ndi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using static Modules.UI.Shortcut_Delegates.NxGenCS.JoystickMode;
using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow;
using Image = System.Windows.Controls.Image;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
	/// <summary>
	/// Holds two StripeRow objects as the local state of the surface's rows. In SetBank,
	/// SetLayerModePerStripe and GetActiveSwitcherModel, row number 1 is the bottom row and 2 is
	/// the top row.
	/// </summary>
	public class FlexDual : AbstractFlex, ISetStripeCSButtonNames, IDisposable
	{
		#region Fields and Properties

		/// <summary>
		/// Static, so every FlexDual shares it. InitSurface sets it true, and nothing in this class
		/// sets it back to false.
		/// </summary>
		public static bool IsReadyToSendFullResponses = false;

		/// <summary>
		/// The name that this kind of surface puts first in its macro names ("FlexDual ME1 Btn 3").
		/// </summary>
		public static string GetSurFaceName() => "FlexDual";

		/// <summary>
		/// Raised by OnDDRMediaModeChanged with a null sender. The args say whether the plus button
		/// was double punched.
		/// </summary>
		public event EventHandler<DdrMediaModeArgs> DDRMediaModeChanged;

		/// <summary>
		/// Re-entry guards for InitSurface and PostInitConfig. A call that arrives while the flag
		/// is set clears the flag and returns without doing any work.
		/// </summary>
		bool _insideInitSurface;
		bool _insidePostInitConfig;

		bool isDisposed;

		/// <summary>
		/// UI state for the top row. The bottom row uses the inherited TheStateUIChanges; the
		/// constructor sets up both.
		/// </summary>
		DualStateUIChangesa _stateUIChanges2;
		public DualStateUIChangesa TheStateUIChanges2 => _stateUIChanges2;

		/// <summary>
		/// Four-line LCD text block for media. The constructor gives each of its lines one section
		/// running from index 0 to 39.
		/// </summary>
		SpottedLCDDisplay _lcdMediaDisplayBlock;

		/// <summary>
		/// Default DSK key row for each stripe. Every stripe, Bkgd, Me1 to Me8 and Prev, starts at
		/// dsk1 whatever the ME count is.
		/// </summary>
		Dictionary<Stripe, DskKeyRowDelegate> _dictStripeToDskKeyMapping;
		public Dictionary<Stripe, DskKeyRowDelegate> TheStripeToDskKeyMapping => _dictStripeToDskKeyMapping;

		/// <summary>
		/// Default layer per stripe. It holds only the stripes that exist for the ME count and
		/// previz setting, and each starts at key1.
		/// </summary>
		Dictionary<Stripe, UtilDelMode> _LayerModePerStripe;
		public Dictionary<Stripe, UtilDelMode> LayerModePerStripe => _LayerModePerStripe;

		StripeRow _topStripeRow;
		StripeRow _botStripeRow;

		public StripeRow StripeRowBot => _botStripeRow;

		public StripeRow StripeRowTop => _topStripeRow;

		Bank _bankMode;

		bool _isSelectInput;

		// Flexdual shortutGenerator is not started with video Ddr media buttons will only show evroto media.
		// When DDR media is clicked before shortcut generator is connected we can set a ddr media mode here untill the shortcut generator starts
		SurfaceModes _ddrMediaMode;

		public SpottedLCDDisplay LcdMediaDisplayBlock
		{
			get { return _lcdMediaDisplayBlock; }
			set { _lcdMediaDisplayBlock = value; }
		}

		/// <summary>
		/// Flag to determne what ddr media mode its in so the player buttons line up correctly.
		/// </summary>
		public SurfaceModes DDRMediaMode
		{
			get { return _ddrMediaMode; }
			set
			{
				// The value is stored only when it differs, and no event is raised here. Listeners
				// learn of a change only through OnDDRMediaModeChanged.
				if (_ddrMediaMode != value)
				{
					_ddrMediaMode = value;
				}
			}
		}

		MediaHandler _mediaHandler;

		public MediaHandler TheMediaHandler => _mediaHandler;

		public bool IsSelectCamPressed
		{
			get
			{
				// Returns false when ModifierMappings is not built yet, when the key is missing,
				// or when no modifier control exists at the mapped index. Otherwise it returns the
				// control's live pressed state.
				if (ModifierMappings != null && ModifierMappings.TryGetValue(Modifiers.SelectCam, out var index))
				{
					var btn = SurfaceCntrlLoader.GetModifier(index);

					if (btn != null)
					{
						return btn.IsBtnPressed;
					}
				}

				return false;
			}
		}

		public bool IsJoyStickBtnPressed
		{
			get
			{
				// Same lookup as IsSelectCamPressed, for the joystick modifier that InitModifiers
				// maps from the joystick_modifier config entry.
				if (ModifierMappings != null && ModifierMappings.TryGetValue(Modifiers.JoystickBtn, out var index))
				{
					var btn = SurfaceCntrlLoader.GetModifier(index);

					if (btn != null)
					{
						return btn.IsBtnPressed;
					}
				}

				return false;
			}
		}

		public override bool IsSelectInput
		{
			get { return _isSelectInput; }
			set { _isSelectInput = value; }
		}

		public bool IsDdrFollowPreview { get; set; }

		public override Bank BankMode
		{
			get { return _bankMode; }
			set { _bankMode = value; }
		}

		/// <summary>
		/// Button names for the DDR and sound delegates. DdrDelegateLit and ProcessDdrFollowPreview
		/// use the same strings as literals rather than these properties.
		/// </summary>
		public override string Ddr1BtnName { get; } = "ddr1";
		public override string Ddr2BtnName { get; } = "ddr2";
		public override string Ddr3BtnName { get; } = "ddr3";
		public override string Ddr4BtnName { get; } = "ddr4";
		public override string SoundBtnName { get; } = "sound";

		/// <summary>
		/// Names of the main, eight ME and previz stripe buttons. SetStripe looks each of them up
		/// on the surface.
		/// </summary>
		public string MainBtnName { get; } = "main";
		public string Me1BtnName { get; } = "v1";
		public string Me2BtnName { get; } = "v2";
		public string Me3BtnName { get; } = "v3";
		public string Me4BtnName { get; } = "v4";
		public string Me5BtnName { get; } = "v5";
		public string Me6BtnName { get; } = "v6";
		public string Me7BtnName { get; } = "v7";
		public string Me8BtnName { get; } = "v8";
		public string PreVizBtnName { get; } = "previz";

		public override string FlexConfigFileName { get; set; } = "flexdual_config.xml";

		/// <summary>
		/// Last pressed state seen for each modifier button name. SetLayoutModeIfModifierPressed
		/// uses it to ignore a repeated report of the same state.
		/// </summary>
		Dictionary<string, bool> _beenHereBefore = new Dictionary<string, bool>();
		#endregion

		#region Constructors

		/// <summary>
		/// This Constructor first initializes a lot of components.
		/// followed by creating the actual channels that will be driven via NXis.
		/// </summary>
		public FlexDual(string id)
		{
			//1)  init local vars
			SurfaceID = id; // set surface id before 
			// legacy values
			StripeMode = Stripe.None;
			// when we init show delegates
			BankMode = Bank.Bank1;

			// attach to events
			SurfaceModeChanged += FlexDual_SurfaceModeChanged;

			Switcher.SwitcherLoadedEvent += Switcher_SwitcherLoadedEvent;

			//Other inits
			MECount = ColumnList.GetColumnList().GetColumnByType(ColumnType.NxMe).Count;

			// Two separate XML roots, each an eth_surface element carrying this surface's id.
			EthSurface = new XElement(ProcessOutgoingMsgs.eth_surface, new XAttribute(ProcessOutgoingMsgs.surface_id, SurfaceID));

			ExpandingEthSurfaceXML = new XElement(ProcessOutgoingMsgs.eth_surface, new XAttribute(ProcessOutgoingMsgs.surface_id, SurfaceID));

			//2) Act on local vars

			// init controls 
			SurfaceCntrlLoader = new FlexDualSurfaceControlsLoader();

			/*
			* These two row objects act as a local surface state. Attempt to replicate all that is needed into this object that represents a surface
			* across the flexcs
			*/

			_topStripeRow = new StripeRow(this, StripeRow.StripeRowType.Top);
			// Both rows are created before the DualStateUIChangesa objects below, because each of
			// those takes its row.
			_botStripeRow = new StripeRow(this, StripeRow.StripeRowType.Bottom);

			// The bottom row shares the inherited TheStateUIChanges and the top row gets
			// _stateUIChanges2. InitSurface and PostInitConfig therefore call both objects to
			// cover the whole surface.
			this._botStripeRow.TheStateUIChanges = this.TheStateUIChanges = new DualStateUIChangesa(this, _botStripeRow);
			this._topStripeRow.TheStateUIChanges = this._stateUIChanges2 = new DualStateUIChangesa(this, _topStripeRow);

			// create the channels

			TheJoystickMode = new JoystickMode(this);

			// JoystickDelegateOrModeChanged refreshes the joystick mode buttons whenever the
			// joystick delegate or mode changes.
			TheJoystickMode.JoystickDelegateOrModeChanged += JoystickDelegateOrModeChanged;

			// The VU meters and the button handler are process-wide lazy singletons, so other
			// surfaces share them.
			TheVuMeters = LazySingleton<VUMeters>.Instance;

			TheButtonHandler = LazySingleton<ButtonHandler>.Instance;



			// switcher button mapping should be loaded from xml file
			SwitcherRowMappings = new FlexDualButtonMappings();
			// The mappings are given this surface. PostInitConfig later applies them through
			// SetBankToSwitcherButtonMappings.
			SwitcherRowMappings.Init(this);

			BtnColourScheme = new DualButtonsColorScheme(this);

			// determine if there is a RecordConfiguration for the surface

			if (TheRecordConfig == null)
				TheRecordConfig = ServiceResolver.ResolveService<IRecordService>() as RecordConfiguration;


			// init the shortcut generaters
			TheJoyRockerShortcutGenerator = new JoyRockerShortcutGenerator(this);
			// The joystick/rocker generator gets its analog controls only later, in
			// PostInitConfig, where the rocker and both joystick axes are assigned.
			ShrtCutGenerator = new DualShortcutGenerator(this);

			// init the display blocks
			_lcdMediaDisplayBlock = new SpottedLCDDisplay(4, 4, 40);

			// Each of the four lines gets one section spanning indexes 0 through 39.
			_lcdMediaDisplayBlock.SetWordBlockIndexSectionsPerLine(1, (0, 39));
			_lcdMediaDisplayBlock.SetWordBlockIndexSectionsPerLine(2, (0, 39));
			_lcdMediaDisplayBlock.SetWordBlockIndexSectionsPerLine(3, (0, 39));
			_lcdMediaDisplayBlock.SetWordBlockIndexSectionsPerLine(4, (0, 39));

			// used if where stripes are created for the first time
			_LayerModePerStripe = new Dictionary<Stripe, UtilDelMode>
			{
				{ Stripe.Bkgd, UtilDelMode.key1 },
				{ Stripe.Me1, UtilDelMode.key1 },
				{ Stripe.Me2, UtilDelMode.key1 },
				{ Stripe.Me3, UtilDelMode.key1 },
				{ Stripe.Me4, UtilDelMode.key1 },
			};

			// With 8 NxMe columns the map gains Me5 to Me8; with 4 it stops at Me4. For example,
			// MECount 4 with previz gives Bkgd, Me1 to Me4 and Prev.
			if (MECount == 8)
			{
				_LayerModePerStripe.Add(Stripe.Me5, UtilDelMode.key1);
				_LayerModePerStripe.Add(Stripe.Me6, UtilDelMode.key1);
				_LayerModePerStripe.Add(Stripe.Me7, UtilDelMode.key1);
				_LayerModePerStripe.Add(Stripe.Me8, UtilDelMode.key1);
			}

			// add in preview row to the end preview stripe should be last for layermodes
			if (HasPreviz)
			{
				// Prev goes in after all ME stripes, so it stays last in the map's insertion
				// order.
				_LayerModePerStripe.Add(Stripe.Prev, UtilDelMode.key1);
			}

			// used if where stripes are created for the first time
			_dictStripeToDskKeyMapping = new Dictionary<Stripe, DskKeyRowDelegate>
			{
				{ Stripe.Bkgd, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me1, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me2, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me3, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me4, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me5, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me6, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me7, DskKeyRowDelegate.dsk1 },
				{ Stripe.Me8, DskKeyRowDelegate.dsk1 },
				{ Stripe.Prev, DskKeyRowDelegate.dsk1 },
			};


			// set the out bank list
			FillOutAllListOfNamesPerBanks();

			// These fill static lists on AbstractFlex, so every new FlexDual rebuilds the bank
			// name lists that all surfaces read.
			FillMixestListOfNamesPerBanks();

			FillMixAlltListOfNamesPerBanks();

			FillAllMixesAndInputsListOfRecordables();

			FillListOfAudio();

			// Starts at Default. BtnPlus_ButtonPressedChanged later flips it between Default and
			// Plus.
			_ddrMediaMode = SurfaceModes.Default;

			_mediaHandler = new MediaHandler(this);


			// does nothing if already added
			LazySingleton<BackgroundHeartbeat>.Instance.AddFlexCs(this);

		}




		#endregion

		#region Dispose

		/// <summary>
		/// Runs the managed cleanup, then stops the finalizer from running it again.
		/// </summary>
		public void Dispose()
		{
			// Call the protected Dispose method
			Dispose(true);

			// Tell the GC not to call the finalizer, because we've done the cleanup
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Cleanup runs at most once per instance. Only the disposing path touches other objects; a
		/// call from the finalizer only sets the flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (isDisposed)
			{
				return;
			}

			if (disposing)
			{
				if (LazySingleton<BackgroundHeartbeat>.Instance != null)
				{
					// StopAsync on the shared heartbeat is started and not awaited, so Dispose
					// carries on before it completes.
					LazySingleton<BackgroundHeartbeat>.Instance.StopAsync();
				}


				if (_topStripeRow != null)
				{
					_topStripeRow.Dispose();
				}

				if (_botStripeRow != null)
				{
					_botStripeRow.Dispose();
				}

				if (_mediaHandler != null)
				{
					_mediaHandler.Dispose();
				}

				if (((DualButtonsColorScheme)BtnColourScheme) != null)
				{
					((DualButtonsColorScheme)BtnColourScheme).Dispose();
				}
				// Each surface button is disposed; the button list itself is left in place.
				if (SurfaceCntrlLoader != null)
				{
					if (SurfaceCntrlLoader.ListOfButtons != null)
					{
						// very important clear out buttons
						SurfaceCntrlLoader.ListOfButtons.ForEach(btn =>
						{
							// button dispose 
							btn.Dispose();
						});
					}
				}
			}

			isDisposed = true;
		}


		/// <summary>
		/// The finalizer passes false, so it only marks the instance as disposed.
		/// </summary>
		~FlexDual()
		{
			Dispose(false);
		}
		#endregion

		#region semi-legacy

		void Switcher_SwitcherLoadedEvent(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Does its work once, and only after a config path is set. It resets SurfaceMode,
		/// initializes both rows' UI state and colours, and schedules the NDI audio names. It then
		/// initializes the rows, the VU defaults and the media handler before setting
		/// InitedSurface, which PostInitConfig requires.
		/// </summary>
		public override void InitSurface()
		{
			// A nested call lands here while the outer call is still running. It clears the flag
			// and leaves at once.
			if (_insideInitSurface)
			{
				_insideInitSurface = false;

				return;
			}

			_insideInitSurface = true;

			if (HasTCFlexSetConfigPath && !InitedSurface)
			{
				SurfaceMode = SurfaceModes.Default;

				TheStateUIChanges.Init();

				_stateUIChanges2.Init();

				// set the colourups
				if (BtnColourScheme.IsSetupDefaultColours)
				{
					// ModeCheck runs only when default colours are already set up.
					BtnColourScheme.ModeCheck();
				}

				// After a 5333 ms delay on a pool thread, the NDI audio source names are sent and
				// full VU and T-bar LED responses are enabled. The rest of InitSurface does not
				// wait for this task.
				Task.Delay(5333).ContinueWith(_ =>
				{

					SendSystemNDIAudioSources2Flex();

					// ready for full response
					IsReadyToSendFullVUAndTBarLEDResponses = true;

				});

				// Set right away, unlike the VU and T-bar flag, which waits for the delayed task.
				IsReadyToSendFullResponses = true;

				if (_topStripeRow != null)
				{
					_topStripeRow.Init();
				}

				if (_botStripeRow != null)
				{
					_botStripeRow.Init();
				}

				TheVuMeters.SendVUDefaults(this);

				_mediaHandler.Setup();

				// Setting this stops later InitSurface calls from repeating the setup and lets
				// PostInitConfig go ahead.
				InitedSurface = true;
			}

			_insideInitSurface = false;

		}

		/// <summary>
		/// Does its work once, after InitSurface. The config path's folder supplies the shortcut
		/// mappings. Then modifiers, colours, analog controls, bank mappings, follow-preview state,
		/// DDR buttons and row post-init are set up, shortcut state handlers are attached, and
		/// flexdual_connected is triggered.
		/// </summary>
		public override void PostInitConfig(string config)
		{
			if (_insidePostInitConfig)
			{
				_insidePostInitConfig = false;

				return;
			}

			_insidePostInitConfig = true;

			if (HasTCFlexSetConfigPath && InitedSurface && !PostInitedSurface)
			{
				ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 4, string.Empty);

				// The mappings come from the folder that holds config. For example,
				// "cfg/flexdual_config.xml" gives "cfg".
				ShrtcutMappings = new FlexDualShorcutMappings(Path.GetDirectoryName(config));

				// Modifier indexes must exist before any modifier press is handled, because
				// SetLayoutModeIfModifierPressed reads ModifierMappings by indexer.
				InitModifiers();

				// RGB state is reset before the default colour schema is prepared, and both steps
				// are skipped when there is no colour scheme.
				if (BtnColourScheme != null)
				{
					(SurfaceCntrlLoader).ResetRGBState(this);

					PrepareBtnSchema();
				}


				TheStateUIChanges.PostInit();

				_stateUIChanges2.PostInit();

				// Matches analog controls by name. The T-bar is limited to 0..100, and the rocker
				// and the two joystick axes are handed to the joystick/rocker generator. Any other
				// analog is left as it is.
				foreach (var sa in SurfaceCntrlLoader.ListOfAnalogs)
				{
					if (sa.Name.FastEquals("tbar"))
					{
						sa.OutputLowerLimit = 0;
						sa.OutputUpperLimit = 100;
					}
					else if (sa.Name.FastEquals("rocker"))
					{
						TheJoyRockerShortcutGenerator.RockerZ = sa;
					}
					else if (sa.Name.FastEquals("joystick_left_right"))
					{
						TheJoyRockerShortcutGenerator.JoystickX = sa;
					}
					else if (sa.Name.FastEquals("joystick_top_bottom"))
					{
						TheJoyRockerShortcutGenerator.JoystickY = sa;
					}
				}

				// init button states 
				if (SwitcherRowMappings != null)
				{
					ShrtCutGenerator.SetBankToSwitcherButtonMappings(this);
				}

				// Puts the surface into follow-preview before the DDR follow-preview setting is
				// read and applied.
				SetFollowPreview();

				// default may be overridden by the config file
				var isddrfp = !string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{SurfaceID}_ddr_follow_preview"))
						&& SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{SurfaceID}_ddr_follow_preview") == "on";

				// The session attribute flexdual_<id>_ddr_follow_preview turns DDR follow-preview
				// on only when it is exactly "on". A missing or empty value, or any other value,
				// leaves it off.
				IsDdrFollowPreview = isddrfp;

				// reset ddr modes
				ProcessDdrFollowPreview();

				SetDDRMediaButtons();

				PrepareAndShowSwitcherButtons();


				// Detaching before attaching keeps exactly one subscription if this code runs
				// again.
				StripeModeChanged -= FlexDual_StripeModeChanged;
				StripeModeChanged += FlexDual_StripeModeChanged;

				// Bottom row post-init runs before the top row's.
				_botStripeRow.PostInit();
				_topStripeRow.PostInit();


				// ddr3 / ddr4 may be gfx1 / gfx2 on the switcher
				var registeredDdrTypes = Enum.GetNames(typeof(DDRDelegates));

				// For each DDRDelegates name, looks for the switcher column with that id. When
				// ddr3 or ddr4 has no column, gfx1 or gfx2 stands in. For example, with no "ddr3"
				// column but a "gfx1" column, the handlers watch "gfx1_play", "gfx1_forward" and
				// so on.
				foreach (var regDdrType in registeredDdrTypes)
				{
					Column? findDdrColByName = null;
					Column? reserveddd = ColumnList.GetColumnList().GetColumnById(regDdrType);

					if (reserveddd != null)
					{
						findDdrColByName = reserveddd;
					}
					else
					{
						if (regDdrType == "ddr3")
						{
							Column? findgfx1ColByName = ColumnList.GetColumnList().GetColumnById("gfx1");

							if (findgfx1ColByName != null)
							{
								findDdrColByName = findgfx1ColByName;
							}

						}
						else if (regDdrType == "ddr4")
						{
							Column? findgfx2ColByName = ColumnList.GetColumnList().GetColumnById("gfx2");

							if (findgfx2ColByName != null)
							{
								findDdrColByName = findgfx2ColByName;
							}

						}
					}

					// Each of the seven media shortcut states is detached and then attached to
					// OnMediaPlayerCHanged, so a change repaints the media buttons once. A name
					// with no matching column is skipped.
					if (findDdrColByName != null)
					{
						// find their shortcuts
						Shortcuts.GetShortcuts().RemoveFromStateChange($"{findDdrColByName.Id.ToLower()}_play", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().RemoveFromStateChange($"{findDdrColByName.Id.ToLower()}_forward", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().RemoveFromStateChange($"{findDdrColByName.Id.ToLower()}_back", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().RemoveFromStateChange($"{findDdrColByName.Id.ToLower()}_stop", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().RemoveFromStateChange($"{findDdrColByName.Id.ToLower()}_autoplay_mode_toggle", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().RemoveFromStateChange($"{findDdrColByName.Id.ToLower()}_single_mode_toggle", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().RemoveFromStateChange($"{findDdrColByName.Id.ToLower()}_loop_mode_toggle", OnMediaPlayerCHanged);

						Shortcuts.GetShortcuts().AttachToStateChange($"{findDdrColByName.Id.ToLower()}_play", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().AttachToStateChange($"{findDdrColByName.Id.ToLower()}_forward", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().AttachToStateChange($"{findDdrColByName.Id.ToLower()}_back", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().AttachToStateChange($"{findDdrColByName.Id.ToLower()}_stop", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().AttachToStateChange($"{findDdrColByName.Id.ToLower()}_autoplay_mode_toggle", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().AttachToStateChange($"{findDdrColByName.Id.ToLower()}_single_mode_toggle", OnMediaPlayerCHanged);
						Shortcuts.GetShortcuts().AttachToStateChange($"{findDdrColByName.Id.ToLower()}_loop_mode_toggle", OnMediaPlayerCHanged);
					}



				}

				// attach to any record toggle changes
				Shortcuts.GetShortcuts().RemoveFromStateChange("record_toggle", OnRecordToggledChanged);
				Shortcuts.GetShortcuts().RemoveFromStateChange("streaming_toggle", OnStreamingToggledChanged);

				// Record and streaming handlers use the same detach-then-attach pattern, so
				// repeated setup never doubles them.
				Shortcuts.GetShortcuts().AttachToStateChange("record_toggle", OnRecordToggledChanged);
				Shortcuts.GetShortcuts().AttachToStateChange("streaming_toggle", OnStreamingToggledChanged);

				// this needs to live here
				TheStateUIChanges.ResetHasSentFlexConnected();
				// ResetHasSentFlexConnected runs first, so the state UI's connected flag is clear
				// when flexdual_connected fires.
				Shortcuts.GetShortcuts().TriggerShortcut("flexdual_connected");


				// Whine the ddr Media handler is sorted out attach the click for the plus button 
				// Plus button doesn't return state so attatch via BtnCs clicked
				ButtonCS? btnPlus = SurfaceCntrlLoader.GetBtnCS("plus");

				// The plus button gives no shortcut state, so its presses are handled straight
				// from the control's ButtonPressedChanged event. Detaching first avoids a second
				// handler.
				if (btnPlus != null)
				{
					btnPlus.ButtonPressedChanged -= BtnPlus_ButtonPressedChanged;
					btnPlus.ButtonPressedChanged += BtnPlus_ButtonPressedChanged;
				}

				PostInitedSurface = true;
			}

			_insidePostInitConfig = false;
		}

		/// <summary>
		/// Acts only on release. A double punch leaves DDRMediaMode as it is and sets the toggle to
		/// match it. A single punch flips Default to Plus or Plus to Default and sets the toggle to
		/// match; any other mode is left unchanged. DDRMediaModeChanged is raised on every release,
		/// passing whether it was a double punch.
		/// </summary>
		private void BtnPlus_ButtonPressedChanged(object? sender, EventArgs<ButtonCS> e)
		{
			if (!e.ItemChanged.IsBtnPressed)
			{
				if (e.ItemChanged.IsDoublePunched)
				{
					if (this.DDRMediaMode == SurfaceModes.Default)
					{
						e.ItemChanged.IsToggled = false;
					}
					else
					{
						e.ItemChanged.IsToggled = true;
					}
				}
				else
				{
					if (this.DDRMediaMode == SurfaceModes.Default)
					{
						this.DDRMediaMode = SurfaceModes.Plus;
						e.ItemChanged.IsToggled = true;
					}
					else if (this.DDRMediaMode == SurfaceModes.Plus)
					{
						this.DDRMediaMode = SurfaceModes.Default;
						e.ItemChanged.IsToggled = false;
					}
				}


				OnDDRMediaModeChanged(e.ItemChanged.IsDoublePunched);
			}
		}

		/// <summary>
		/// While BatchMode is set, colours are reset, media bin 0 (the index
		/// ProcessDdrFollowPreview uses for ddr1) is forced, and the DDR buttons and follow-preview
		/// are refreshed. BatchMode is then cleared and FinishProcessOutgoingMessage is called for
		/// this surface, so the batch goes out together.
		/// </summary>
		void PrepareBtnSchema()
		{
			ProcessOutgoingMsgs.BatchMode = true;
			this.BtnColourScheme.SetupDefaultColours();
			BtnColourScheme.ResetColours();
			SetMediaBinDelegates(0, true);
			DdrDelegateLit();
			ProcessDdrFollowPreview();
			ProcessOutgoingMsgs.BatchMode = false;
			ProcessOutgoingMsgs.FinishProcessOutgoingMessage(this, false);
		}

		/// <summary>
		/// For each row's LCD display manager, lays out the program, preview and DSK key buttons
		/// and refreshes the utility and switcher rows, top row first.
		/// </summary>
		public void PrepareAndShowSwitcherButtons()
		{
			_topStripeRow.LcdDispMan.SetPrgPrvDskKeyButtonLayout(this);
			_topStripeRow.LcdDispMan.UpdateUtilityRowAndSwitcherRows();

			_botStripeRow.LcdDispMan.SetPrgPrvDskKeyButtonLayout(this);
			_botStripeRow.LcdDispMan.UpdateUtilityRowAndSwitcherRows();
		}

		/// <summary>
		/// Rebuilds the modifier map. Every modifier key starts at index 0, then each Modifier
		/// switch entry named select_cam, shift, alt, grab, replay or joystick_modifier sets its
		/// index. A modifier absent from the config keeps index 0, and if a name appears twice the
		/// later entry wins. Nothing happens when no control loader exists.
		/// </summary>
		public void InitModifiers()
		{
			if (SurfaceCntrlLoader != null)
			{
				ModifierMappings = new Dictionary<Modifiers, int>
				{
					{ Modifiers.Alt, 0 },
					{ Modifiers.Shift, 0 },
					{ Modifiers.SelectCam, 0 },
					{ Modifiers.Grab, 0 },
					{ Modifiers.Replay, 0 },
					{ Modifiers.JoystickBtn, 0 },
				};
				foreach (var config in SurfaceCntrlLoader.SurfaceConfig.@switch.Where(configEntry => configEntry.GetHWType == HWType.Modifier))
				{
					if (config.name.FastEquals("select_cam"))
					{
						ModifierMappings[Modifiers.SelectCam] = config.index;
					}

					if (config.name.FastEquals("shift"))
					{
						ModifierMappings[Modifiers.Shift] = config.index;
					}

					if (config.name.FastEquals("alt"))
					{
						ModifierMappings[Modifiers.Alt] = config.index;
					}

					if (config.name.FastEquals("grab"))
					{
						ModifierMappings[Modifiers.Grab] = config.index;
					}

					if (config.name.FastEquals("replay"))
					{
						ModifierMappings[Modifiers.Replay] = config.index;
					}

					if (config.name.FastEquals("joystick_modifier"))
					{
						ModifierMappings[Modifiers.JoystickBtn] = config.index;
					}
				}
			}

		}

		/// <summary>
		/// Runs only when a config path is set. Each msg element needs name and index elements and
		/// a type attribute, and index is read with int.Parse, so a non-numeric value throws
		/// FormatException. A msg of type "button" matches switch entries of type button,
		/// togglebutton or modifier at the same index; any other type must match exactly.
		/// </summary>
		internal override void VerifyConfigIndexesAndTypes(XElement xeSurfaceConfig)
		{
			if (HasTCFlexSetConfigPath)
			{
				foreach (XElement message in xeSurfaceConfig.Elements("msg"))
				{
					string name = message.Element("name").Value;
					int index = int.Parse(message.Element("index").Value);
					string type = message.Attribute("type").Value;

					// NOTE You can only have one msg per index 

					var results = from entry in SurfaceCntrlLoader.SurfaceConfig.@switch
								  where (((type == "button" && (entry.type == "button" || entry.type == "togglebutton" || entry.type == "modifier")) || type == entry.type) && entry.index == index)
								  select entry;

					if (results.Count() != 0)
					{
						var entry = results.First();
					}
				}

				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{SurfaceID}:{"Verified Config Indexes And Types"}", "FlexCS");
			}
		}

		/// <summary>
		/// Fired when mode changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FlexDual_SurfaceModeChanged(object sender, EventArgs e)
		{
			// Keeps the lock flags in step with SurfaceMode. Default clears both flags. LockBtns
			// and LockAll each set their own flag and apply the lock colour scheme only on entry,
			// so a repeated event does not apply it again. Other modes leave both flags as they
			// are.
			if (SurfaceMode == SurfaceModes.Default)
			{
				if (IsInLockBtnMode)
				{
					IsInLockBtnMode = false;
				}

				if (IsInLockAllMode)
				{
					IsInLockAllMode = false;
				}
			}
			else if (SurfaceMode == SurfaceModes.LockBtns)
			{
				if (!IsInLockBtnMode)
				{
					IsInLockBtnMode = true;
					BtnColourScheme.LockButtonScheme();
				}
			}
			else if (SurfaceMode == SurfaceModes.LockAll)
			{
				if (!IsInLockAllMode)
				{
					IsInLockAllMode = true;
					BtnColourScheme.LockButtonScheme();
				}
			}

		}

		/// <summary>
		/// Sends one audio message per Aud value, made of the computer name and a suffix, with the
		/// enum's integer value as the message index. For example, computer "STUDIO" and Aud.Master
		/// give "STUDIO (MASTER)". With no computer name nothing is sent, but VU ticking and
		/// defaults still start.
		/// </summary>
		public void SendSystemNDIAudioSources2Flex()
		{
			string computer_name = Configuration.GetComputerName();

			StringBuilder sb = new StringBuilder();
			if (!string.IsNullOrEmpty(computer_name))
			{
				Dictionary<Aud, string> lookups = new Dictionary<Aud, string>
				{
					{ Aud.HeadPhones, "(PHONES)" },
					{ Aud.Master, "(MASTER)" },
					{ Aud.Aux, "(AUX)" }
				};

				foreach (Aud aud in Enum.GetValues(typeof(Aud)).Cast<Aud>())
				{
					string innerText = sb.Append(computer_name).Append(" ").Append(lookups[aud]).ToString();
					if (!string.IsNullOrEmpty(innerText))
					{
						ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.audio, (int)aud, innerText);
					}

					sb.Length = 0; // clears out buffer without set a new object and relying on the GC for housekeeping
				}
			}

			// start the vu's up
			TheVuMeters.StartVUTicking();


			TheVuMeters.SendVUDefaults(this);
		}


		/// <summary>
		/// Called before surface queryed for exiting
		/// We currently save the state of a surface dependent on what buttons can be latched (locked) 
		/// Whats pulsing isn't saved as we always want buttons to stop pulsing based on surface saying its exiting
		/// </summary>
		public override void Exiting()
		{
			// Collects the buttons that can be locked in LockBtns mode and stores the indexes of
			// the locked ones, comma-separated, under flexdual_<id>_locked. For example, locked
			// buttons 3 and 7 give "3,7", and none gives an empty string. Nothing is stored when
			// the loader returns null.
			var listOfLOCKables = SurfaceCntrlLoader.GetLOCKableButtons(ISurfaceControlsLoader.LockSurface.LockBtns, out _);

			if (listOfLOCKables != null)
			{
				var intListOfLockedBtns = new List<int>();

				foreach (var sb in listOfLOCKables)
				{
					if (sb.IsLocked)
						intListOfLockedBtns.Add(sb.Index);
				}

				var commaSepLocks = string.Join(",", intListOfLockedBtns);

				// this is final and should be put into the session
				SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{SurfaceID}_locked", commaSepLocks, false);
			}

			foreach (var cs in SurfaceCntrlLoader.ListOfButtons)
			{
				if (cs.IsPulsing)
				{
					cs.ShouldPulse = false;
				}
			}

			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 0, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 1, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 2, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 3, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 4, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 5, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 6, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 7, string.Empty);
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.lcdclear, 8, string.Empty);

			BtnColourScheme.ClearOutShouldBlinkOnALLButtons();
			Blinker.StopTickingFoo();

			BtnColourScheme.ClearOutALLButtons();
			this.ClearOutFocusAndIris();

			TheVuMeters.SendVUDefaults(this);

			// Sent last, after every clearing message above.
			ProcessOutgoingMsgs.ProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.disconnect, 0, null);
		}

		private void ClearOutFocusAndIris()
		{
			// Holds the shared outgoing-message lock, so the two LED messages (indexes 0 and 1,
			// value 0) are built without another thread interleaving its own.
			lock (ProcessOutgoingMsgs.objLock)
			{
				// Clear out tbar leds
				ProcessOutgoingMsgs.BuildProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.led, 0, 0);
				ProcessOutgoingMsgs.BuildProcessOutgoingMessage(this, ProcessOutgoingMsgs.MsgType.led, 1, 0);
			}
		}

		/// <summary>
		/// Makes the surface follow the switcher's preview. It clears stripe, select-input and
		/// select-cam state, points the joystick/rocker at the outgoing preview (B) column when
		/// there is one, and refreshes the colours. At least one switcher view model must exist,
		/// because First() throws on an empty sequence.
		/// </summary>
		public override void SetFollowPreview()
		{
			// make sure we're in rgb mode
			StripeMode = Stripe.None;

			IsSelectInput = false;

			TheStateUIChanges.SetSelectCamBtnBlink(false);

			IsSelectCamSetToMain = false;

			IsFollowPreview = true;

			IsShuttle = false;

			var switcherModel = Switcher.ListOfTheSwitcherViewModels.First();

			// get b column which is preview 
			var previewColumn = switcherModel.TheSwitcherPaneData.OutSimInpData.SourceBColumn();

			if (previewColumn != null)
			{
				SetJoyRockSource(previewColumn);
			}

			BtnColourScheme.UpdateMaMeJoyDel(deselectAll: true);

			(this.BtnColourScheme).UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection.None);

			this.StripeMode = Stripe.None;
		}

		/// <summary>
		/// Can be called to reset media buttons in the ddr media mode.
		/// Can be called from FlexDual build methods if flag is enabled.
		/// </summary>
		public void ProcessDdrFollowPreview()
		{
			// Must have an input on B and not be in ddr plus mode
			if (DDRMediaMode != SurfaceModes.Plus && IsDdrFollowPreview)
			{
				// get the switcher model just incase it isn't the first time still claim the media buttons
				var switcherModel = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault();

				// Only a DSK-type B source in the incoming data is mapped to a media bin: ddr1 to
				// 0, ddr2 to 1, ddr3 or gfx1 to 2, ddr4 or gfx2 to 3, sound to 4. Any other id, or
				// a source that is not DSK, leaves the bins unchanged. The colour scheme's
				// follow-preview indicator is updated afterwards in every case, even when the
				// feature is off or Plus mode is active.
				if (switcherModel != null)
				{
					if (switcherModel != null)
					{
						// get b column which is preview 
						var swit = switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBColumn();
						if (swit != null)
						{
							Column inputCol = swit;

							if (inputCol.Type == ColumnType.DSK)
							{
								if (switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBSwitcherID.FastEquals("ddr1", true))
								{
									SetMediaBinDelegates(0, true);
								}
								else if (switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBSwitcherID.FastEquals("ddr2", true))
								{
									SetMediaBinDelegates(1, true);
								}
								else if (switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBSwitcherID.FastEquals("ddr3", true) ||
									switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBSwitcherID.FastEquals("gfx1", true))
								{
									SetMediaBinDelegates(2, true);
								}
								else if (switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBSwitcherID.FastEquals("ddr4", true) ||
									switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBSwitcherID.FastEquals("gfx2", true))
								{
									SetMediaBinDelegates(3, true);
								}
								else if (switcherModel.TheSwitcherPaneData.IncSimInpData.SourceBSwitcherID.FastEquals("sound", true))
								{
									SetMediaBinDelegates(4, true);
								}
							}
						}
					}
				}
			}

			((DualButtonsColorScheme)BtnColourScheme).UpdateDdrFollowPreview(IsDdrFollowPreview);
		}

		#endregion

		#region Control Methods
		/// <summary>
		/// Handles only modifier buttons, and only when the pressed state differs from the last one
		/// seen for that name or the name is new. A press drops FastShuttle from SurfaceMode and
		/// adds the flag of any modifier that is held and whose mapped index equals this button's
		/// index. For example, Shift mapped to index 5 with button 5 held ends with FastShuttle
		/// removed and Shift added. Any release resets SurfaceMode to Default, even while other
		/// modifiers are held.
		/// </summary>
		public override void SetLayoutModeIfModifierPressed(ButtonCS btn)
		{
			// Whine ddr staus is beieng processed 

			if (btn.HWMode == HWType.Modifier)
			{
				if ((_beenHereBefore.TryGetValue(btn.Name, out var beenHere) && beenHere != btn.IsBtnPressed) || !_beenHereBefore.ContainsKey(btn.Name))
				{
					if (btn.IsBtnPressed)
					{
						SurfaceMode &= ~SurfaceModes.FastShuttle;

						var sModeToSet = SurfaceMode;

						// Business logic, a given mode could end up totalling 0 even though i'm pressing other modifiers
						// We need extended display to be on for this config
						var mode = sModeToSet;

						if (IsAltPressed && ModifierMappings[Modifiers.Alt] == btn.Index)
						{
							mode |= SurfaceModes.Alt;
						}

						if (IsShiftPressed && ModifierMappings[Modifiers.Shift] == btn.Index)
						{
							mode |= mode == SurfaceModes.None ? SurfaceModes.Shift : SurfaceModes.Shift;
						}

						if (IsSelectCamPressed && ModifierMappings[Modifiers.SelectCam] == btn.Index)
						{
							mode |= mode == SurfaceModes.None ? SurfaceModes.SelectCam : SurfaceModes.SelectCam;
						}

						if (IsGrabPressed && ModifierMappings[Modifiers.Grab] == btn.Index)
						{
							mode |= mode == SurfaceModes.None ? SurfaceModes.Grab : SurfaceModes.Grab;
						}

						if (IsReplayPressed && ModifierMappings[Modifiers.Replay] == btn.Index)
						{
							mode |= mode == SurfaceModes.None ? SurfaceModes.Replay : SurfaceModes.Replay;
						}

						if (IsJoyStickBtnPressed && ModifierMappings[Modifiers.JoystickBtn] == btn.Index)
						{
							mode |= (mode == SurfaceModes.None) ? SurfaceModes.JoystickModifier : SurfaceModes.JoystickModifier;
						}

						SurfaceMode = mode;
					}
					else
					{
						SurfaceMode = SurfaceModes.Default;
					}

					// Hopefully stops this button from repeting it's last state
					_beenHereBefore.AddOrUpdate(btn.Name, btn.IsBtnPressed);

					// Listeners are told only when the pressed state actually changed.
					OnLayoutModeChangedChanged();
				}
			}
		}

		/// <summary>
		///  Updates UI when a modifier is pressed
		///  This triggers a tick / double punch felt across RGB comp
		/// </summary>
		/// <param name="layout"></param>
		internal void SetLayoutMode(SurfaceModes layout)
		{
			// Sets the mode directly, with no modifier check and no repeat filter, then notifies
			// listeners.
			SurfaceMode = layout;
			OnLayoutModeChangedChanged();
		}

		/// <summary>
		/// Sets the layer mode selected per stripe
		/// </summary>
		/// <param name="index"></param>
		/// <param name="stripeRow"></param>
		public override void SetLayerModePerStripe(int index, int? stripeRow = null)
		{
			// Does nothing without a stripe row. The utility button at index gives the mode; macro
			// and stripe are not layer modes and are ignored. When the row has an active switcher
			// model, each stripe flag in the row's StripeMode gets that mode. For example,
			// utility_del_btn3 on row 1 with Me1|Me2 sets both to d in the bottom row's map. Row 1
			// is the bottom row and any other value the top.
			if (stripeRow != null)
			{
				var mode = GetUtilDelLayerByButtonIndex(index);

				if (mode == UtilDelMode.macro || mode == UtilDelMode.stripe)
				{
					return;
				}

				if (GetActiveSwitcherModel(stripeRow).Count != 0)
				{
					var selectedSwitcher = GetActiveSwitcherModel(stripeRow).First();

					var setMode = mode;

					var irow = stripeRow == 1 ? StripeRowBot : StripeRowTop;

					var stripes = ControlsHelper.DeconstructFlagsV(irow.StripeMode);

					foreach (var stripe in stripes)
					{
						irow.LayerModePerStripe[stripe] = setMode;
					}
				}
			}
		}

		/// <summary>
		/// Gets the Mode for the stripes (key, d ,c) correlating to utility layer row
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private UtilDelMode GetUtilDelLayerByButtonIndex(int index)
		{
			// utility_del_btn1 to utility_del_btn8 map in order to macro, c, d, key1, key2, key3,
			// key4 and stripe. An unknown name, or no button at the index, falls back to key1.
			var btn = SurfaceCntrlLoader.GetBtnCS(index);

			if (btn != null)
			{
				if (btn.Name.FastEquals("utility_del_btn1"))
				{
					return UtilDelMode.macro;
				}

				if (btn.Name.FastEquals("utility_del_btn2"))
				{
					return UtilDelMode.c;
				}

				if (btn.Name.FastEquals("utility_del_btn3"))
				{
					return UtilDelMode.d;
				}

				if (btn.Name.FastEquals("utility_del_btn4"))
				{
					return UtilDelMode.key1;
				}

				if (btn.Name.FastEquals("utility_del_btn5"))
				{
					return UtilDelMode.key2;
				}

				if (btn.Name.FastEquals("utility_del_btn6"))
				{
					return UtilDelMode.key3;
				}

				if (btn.Name.FastEquals("utility_del_btn7"))
				{
					return UtilDelMode.key4;
				}

				if (btn.Name.FastEquals("utility_del_btn8"))
				{
					return UtilDelMode.stripe;
				}
			}

			return UtilDelMode.key1;
		}


		public override List<(Stripe stripe, SwitcherViewModel switcherModel)> GetActiveSwitcherModel(int? striperow = null)
		{
			// Row 1 gives the bottom row's models and row 2 the top row's. Null or any other row
			// gives a new empty list.
			var res = new List<(Stripe, SwitcherViewModel)>();

			if(striperow != null)
			{
				if (striperow == 1)
				{
					return StripeRowBot.GetActiveSwitcherModel();
				}
				else if (striperow == 2)
				{

					return StripeRowTop.GetActiveSwitcherModel();
				}	
			}

			return res;
		}

		/// <summary>
		/// Helper to sent MatrixAleMixer stripe messages to control the flexs display
		/// </summary>
		/// <param name="iMAME"></param>
		/// <param name="force"></param>
		public void SetStripe(int iMAME, bool force = false)
		{
			var mainBtn = SurfaceCntrlLoader.GetBtnCS(MainBtnName);
			var me1Btn = SurfaceCntrlLoader.GetBtnCS(Me1BtnName);
			var me2Btn = SurfaceCntrlLoader.GetBtnCS(Me2BtnName);
			var me3Btn = SurfaceCntrlLoader.GetBtnCS(Me3BtnName);
			var me4Btn = SurfaceCntrlLoader.GetBtnCS(Me4BtnName);

			var me5Btn = SurfaceCntrlLoader.GetBtnCS(Me5BtnName);
			var me6Btn = SurfaceCntrlLoader.GetBtnCS(Me6BtnName);
			var me7Btn = SurfaceCntrlLoader.GetBtnCS(Me7BtnName);
			var me8Btn = SurfaceCntrlLoader.GetBtnCS(Me8BtnName);

			var prevBtn = SurfaceCntrlLoader.GetBtnCS(PreVizBtnName);

			// The NxMe column count decides which buttons are checked. With 4, Me5 to Me8 are left
			// untouched; with 8 they are checked. Previz is checked in both cases, but only when
			// ShowPrevizTab is set. Any other count skips Me5 to Me8 and previz alike.
			var anyInputs = ColumnList.GetColumnList().GetColumnByType(ColumnType.NxMe).Count;

			// Both copies start from the current StripeMode, so flags that are not evaluated below
			// keep their value.
			var sStripeMode = StripeMode;

			// mode to restore should dsk be pressed
			// if nothing else is pressed
			var modeRestore = StripeMode;

			// A stripe flag is set when its button is held (unless force is on) or when iMAME
			// names it: 0 is main/Bkgd, 1 to 8 are the MEs and 9 is previz. Each button's toggle
			// follows its flag. With force, held buttons are ignored, so iMAME 2 yields Me2 and
			// untoggles the others.
			if ((mainBtn.IsBtnPressed && !force) || iMAME == 0)
			{
				sStripeMode |= Stripe.Bkgd;

				mainBtn.IsToggled = true;
			}
			else
			{
				sStripeMode &= ~Stripe.Bkgd;

				mainBtn.IsToggled = false;
			}


			if ((me1Btn.IsBtnPressed && !force) || iMAME == 1)
			{
				sStripeMode |= Stripe.Me1;

				me1Btn.IsToggled = true;
			}
			else
			{
				sStripeMode &= ~Stripe.Me1;

				me1Btn.IsToggled = false;
			}


			if ((me2Btn.IsBtnPressed && !force) || iMAME == 2)
			{
				sStripeMode |= Stripe.Me2;

				me2Btn.IsToggled = true;
			}
			else
			{
				sStripeMode &= ~Stripe.Me2;

				me2Btn.IsToggled = false;
			}


			if ((me3Btn.IsBtnPressed && !force) || iMAME == 3)
			{
				sStripeMode |= Stripe.Me3;

				me3Btn.IsToggled = true;
			}
			else
			{
				sStripeMode &= ~Stripe.Me3;

				me3Btn.IsToggled = false;
			}

			if ((me4Btn.IsBtnPressed && !force) || iMAME == 4)
			{
				sStripeMode |= Stripe.Me4;

				me4Btn.IsToggled = true;
			}
			else
			{
				sStripeMode &= ~Stripe.Me4;

				me4Btn.IsToggled = false;
			}

			if (anyInputs == 4)
			{
				if (Versioning.ShowPrevizTab)
				{
					if ((prevBtn.IsBtnPressed && !force) || iMAME == 9)
					{
						sStripeMode |= Stripe.Prev;

						prevBtn.IsToggled = true;
					}
					else
					{
						sStripeMode &= ~Stripe.Prev;

						prevBtn.IsToggled = false;
					}
				}

			}
			else if (anyInputs == 8)
			{

				// MacthingAleMixer might have picked this up as a command
				if ((me5Btn.IsBtnPressed && !force) || iMAME == 5)
				{
					sStripeMode |= Stripe.Me5;

					me5Btn.IsToggled = true;
				}
				else
				{
					sStripeMode &= ~Stripe.Me5;

					me5Btn.IsToggled = false;
				}

				if ((me6Btn.IsBtnPressed && !force) || iMAME == 6)
				{
					sStripeMode |= Stripe.Me6;

					me6Btn.IsToggled = true;
				}
				else
				{
					sStripeMode &= ~Stripe.Me6;

					me6Btn.IsToggled = false;
				}

				if ((me7Btn.IsBtnPressed && !force) || iMAME == 7)
				{
					sStripeMode |= Stripe.Me7;

					me7Btn.IsToggled = true;
				}
				else
				{
					sStripeMode &= ~Stripe.Me7;

					me7Btn.IsToggled = false;
				}

				if ((me8Btn.IsBtnPressed && !force) || iMAME == 8)
				{
					sStripeMode |= Stripe.Me8;

					me8Btn.IsToggled = true;
				}
				else
				{
					sStripeMode &= ~Stripe.Me8;

					me8Btn.IsToggled = false;
				}

				if (Versioning.ShowPrevizTab)
				{
					if ((prevBtn.IsBtnPressed && !force) || iMAME == 9)
					{
						sStripeMode |= Stripe.Prev;

						prevBtn.IsToggled = true;
					}
					else
					{
						sStripeMode &= ~Stripe.Prev;

						prevBtn.IsToggled = false;
					}
				}
			}


			// Clear out utility layer if selected
			sStripeMode &= ~Stripe.Utility;

			// An empty result keeps the previous StripeMode, so releasing every stripe button does
			// not clear the selection. For example, with Me1 selected, no button held and an
			// unused iMAME such as -1, every checked flag clears, the result is None, and Me1
			// stays.
			if (sStripeMode == Stripe.None)
			{
				StripeMode = modeRestore;
			}
			else
			{
				StripeMode = sStripeMode;
			}

			// Check if the select we should iterate 

			if (sStripeMode == modeRestore)
			{
				// When the stripe set is unchanged, the follow-preview input is checked, or Main
				// when select-cam is on main. If its joystick data includes Bkgd and
				// SetJoystickModeDelegates reports success, the joystick is put in PosScale mode.
				TheStateUIChanges.GetFollowPreviewSelectedInput(out var inputId, out var inputCol);

				if (!string.IsNullOrEmpty(inputId) || IsSelectCamSetToMain)
				{
					var (_, _, _, jrd) = TheJoystickMode.GetJoystickDelegateAndMode(IsSelectCamSetToMain ? "Main" : inputId);

					if (jrd.HasFlag(JoystickRockerDelegates.Bkgd))
					{
						if (TheJoystickMode.SetJoystickModeDelegates(JoystickRockerDelegates.Bkgd, true))
						{
							TheJoystickMode.SetJoystickMode(Mode.PosScale);
						}
					}
				}
			}

			Trace.WriteLine(StripeMode, nameof(StripeMode));
		}

		/// <summary>
		/// Attached in PostInitConfig. When one stripe is selected, a column with that id becomes
		/// the joystick/rocker source and select-cam, follow-preview and shuttle are cleared; the
		/// id "main" selects Main instead. An empty id breaks into the debugger. Colours are
		/// refreshed in every case, deselecting all when StripeMode is None.
		/// </summary>
		private void FlexDual_StripeModeChanged(object sender, EventArgs e)
		{
			// reset joystick mode to 
			if (StripeMode != Stripe.None)
			{
				var singleStripe = GetSingleSelectedStripe();

				if (string.IsNullOrEmpty(singleStripe))
				{
					AbstractFlex.DebuggerBreak();
				}
				else
				{
					var col = ColumnList.GetColumnList().GetColumnById(singleStripe);

					if (col != null)
					{
						SetJoyRockSource(col);

						TheStateUIChanges.SetSelectCamBtnBlink(false);

						IsSelectCamSetToMain = false;

						IsFollowPreview = false;

						IsShuttle = false;
					}
					else if (singleStripe.FastEquals("main"))
					{
						SetSelectSrcMain();
					}
				}
			}

			BtnColourScheme.UpdateMaMeJoyDel(deselectAll: StripeMode == Stripe.None);

			(this.BtnColourScheme).UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection.None);
		}

		/// <summary>
		/// Row 1 banks the bottom row and refreshes TheStateUIChanges; any other non-null row banks
		/// the top row and refreshes _stateUIChanges2. The row's own result is returned, and a null
		/// row returns null without changing anything.
		/// </summary>
		public override bool? SetBank(int iBank, int? striperow = null)
		{
			bool? result = null;

			if (striperow != null)
			{
				if (striperow == 1)
				{
					result = StripeRowBot.SetBank(iBank);

					TheStateUIChanges.UpdateCSByStripe(true);
				}
				else
				{
					result = StripeRowTop.SetBank(iBank);

					_stateUIChanges2.UpdateCSByStripe(true);
				}
			}

			return result;
		}

		/// <summary>
		/// Canvas has been set to the main source.
		/// </summary>
		/// <param name="jrd"></param>
		private void SetSelectSrcMain(JoystickRockerDelegates jrd = JoystickRockerDelegates.Dsk1)
		{
			// Makes Main the canvas source. It leaves follow-preview and shuttle, applies jrd
			// (Dsk1 by default), sets the rocker source to "main", then refreshes the select-cam
			// blink and the colours.
			IsSelectCamSetToMain = true;

			IsFollowPreview = false;

			IsShuttle = false;

			TheJoystickMode.SetJoystickModeDelegates(jrd, true);

			TheJoyRockerShortcutGenerator.SetSource("main");

			TheJoystickMode.GetJoystickDelegateAndMode("Main");

			TheStateUIChanges.SetSelectCamBtnBlink(false);

			BtnColourScheme.UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection.None);
		}

		/// <summary>
		/// Whine the the joystick mode is changedby save to update buttons
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		internal void JoystickDelegateOrModeChanged(object sender, EventArgs e)
		{
			// Buttons are updated from the delegate and mode before the colour scheme redraws the
			// joystick mode.
			UpdateJoystickDelMode();

			BtnColourScheme.UpdateJoystickMode();
		}

		internal void UpdateJoystickDelMode()
		{
			// Does nothing without a selected source. The joystick_mode group is cleared, then,
			// when the source has exactly one trigger entry, one button is lit for the current
			// delegate and that entry's mode. Bkgd lights focus only for Focus. Other delegates
			// light position for PosScale, rotate for Rot, crop for Crap and focus for Focus,
			// while Shuttle lights none. Zero or several entries leave the group cleared.
			if (!string.IsNullOrWhiteSpace(TheJoyRockerShortcutGenerator.SelectedSource))
			{
				var (curDel, prevMode, curMode, jrd) = TheJoystickMode.GetJoystickDelegateAndMode(TheJoyRockerShortcutGenerator.SelectedSource);

				// A source with no joystick data yields null, and the mode buttons are cleared.
				var triggers = TheJoystickMode.GetJoystickDataForId(TheJoyRockerShortcutGenerator.SelectedSource).FirstOrDefault();

				var foundDel = curDel;

				if (triggers != null && triggers.Count == 1)
				{
					var mode2Direction = triggers.First();

					// update possible button group toggles (joystick unlatch)
					foreach (var btn in SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "joystick_mode"))
					{
						btn.IsToggled = false;
					}

					// find out what button to toggle
					if (foundDel != JoystickRockerDelegates.Shuttle)
					{
						if (foundDel == JoystickRockerDelegates.Bkgd)
						{
							if (mode2Direction.Key == Mode.Focus)
							{
								var btnFocus = SurfaceCntrlLoader.GetBtnCS("focus");

								if (btnFocus != null)
								{
									btnFocus.IsToggled = true;
								}
							}
						}
						else
						{
							if (mode2Direction.Key == Mode.PosScale)
							{
								var selectedInput = TheJoyRockerShortcutGenerator.SelectedColummn;

								if (selectedInput != null && selectedInput.Type == ColumnType.Input)
								{
									var btnCrop = SurfaceCntrlLoader.GetBtnCS("position");

									if (btnCrop != null)
									{
										btnCrop.IsToggled = true;
									}
								}
								else
								{
									var btnPosition = SurfaceCntrlLoader.GetBtnCS("position");

									if (btnPosition != null)
									{
										btnPosition.IsToggled = true;
									}
								}
							}
							else if (mode2Direction.Key == Mode.Rot)
							{
								var btnRotate = SurfaceCntrlLoader.GetBtnCS("rotate");

								if (btnRotate != null)
								{
									btnRotate.IsToggled = true;
								}
							}
							else if (mode2Direction.Key == Mode.Crap)
							{
								var btnCrop = SurfaceCntrlLoader.GetBtnCS("crop");

								if (btnCrop != null)
								{
									btnCrop.IsToggled = true;
								}
							}
							else if (mode2Direction.Key == Mode.Focus)
							{
								var btnFocus = SurfaceCntrlLoader.GetBtnCS("focus");

								if (btnFocus != null)
								{
									btnFocus.IsToggled = true;
								}
							}
						}
					}
				}
				else
				{
					// reset toggles
					foreach (var btn in SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "joystick_mode"))
					{
						btn.IsToggled = false;
					}
				}
			}
		}
		#endregion

		#region Stripe Setup
		/// <summary>
		/// Connection items are reset before the base class applies the bin, and the DDR buttons
		/// are relit afterwards so they show the new delegate.
		/// </summary>
		public override void SetMediaBinDelegates(int iMediaBinDelegate, bool force = false)
		{
			TheStateUIChanges.ResetItemsDuringConnection();

			// all the flags
			// need to come in after for the next suite of commands
			base.SetMediaBinDelegates(iMediaBinDelegate, force);

			DdrDelegateLit();
		}


		private void DdrDelegateLit()
		{
			// Does nothing until controls are loaded. Each DDR button is toggled exactly when its
			// flag is in TheDDrDelegate, so a delegate of ddr2 lights only ddr2. The colours and
			// the media player buttons then follow.
			if (SurfaceCntrlLoader.AreControlsLoaded)
			{
				var ddr1ButtonCS = SurfaceCntrlLoader.GetBtnCS("ddr1");

				if (ddr1ButtonCS != null)
				{
					ddr1ButtonCS.IsToggled = TheDDrDelegate.HasFlag(DDRDelegates.ddr1);
				}

				var ddr2ButtonCS = SurfaceCntrlLoader.GetBtnCS("ddr2");

				if (ddr2ButtonCS != null)
				{
					ddr2ButtonCS.IsToggled = TheDDrDelegate.HasFlag(DDRDelegates.ddr2);
				}

				var ddr3ButtonCS = SurfaceCntrlLoader.GetBtnCS("ddr3");

				if (ddr3ButtonCS != null)
				{
					ddr3ButtonCS.IsToggled = TheDDrDelegate.HasFlag(DDRDelegates.ddr3);
				}

				var ddr4ButtonCS = SurfaceCntrlLoader.GetBtnCS("ddr4");

				if (ddr4ButtonCS != null)
				{
					ddr4ButtonCS.IsToggled = TheDDrDelegate.HasFlag(DDRDelegates.ddr4);
				}

				var soundButtonCS = SurfaceCntrlLoader.GetBtnCS("sound");

				if (soundButtonCS != null)
				{
					soundButtonCS.IsToggled = TheDDrDelegate.HasFlag(DDRDelegates.sound);
				}

				(BtnColourScheme).UpdateDDRDelegateChange();

				SetDDRMediaButtons();
			}
		}

		public override void ResetItemsDuringConnection()
		{
			// Runs only from the second connection on. It resets the state UI and each row's T-bar
			// LEDs and T-bar value, skipping any that are null.
			if (NumOfTimesConnected > 1)
			{
				// first time around this was triggering after being setup which resulted in a double up of vu meters
				if (TheStateUIChanges != null)
				{
					TheStateUIChanges.ResetItemsDuringConnection();
				}

				if (_botStripeRow.TbarLeds != null)
				{
					_botStripeRow.TbarLeds.ResetItemsDuringConnection();
				}

				if (_botStripeRow.TbarHandler != null)
				{
					_botStripeRow.TbarHandler.ResetIInitFlexTbarValue();
				}

				if (_topStripeRow.TbarLeds != null)
				{
					_topStripeRow.TbarLeds.ResetItemsDuringConnection();
				}

				if (_topStripeRow.TbarHandler != null)
				{
					_topStripeRow.TbarHandler.ResetIInitFlexTbarValue();
				}

			}
		}
		#endregion

		#region Setup Helper Methods
		/// <summary>
		/// Builds up to four banks of crosspoint source names, each starting with OUT 1..N for the
		/// num_crosspoint_outputs setting. Both settings must parse to positive ints, or the map
		/// stays empty. Bank 1 adds up to four MIX entries, then inputs, then the first two DSK
		/// columns; bank 2 adds the remaining MIX entries, further inputs and DSK columns 3 and 4.
		/// inputsAdded carries from bank to bank so no input repeats, and a Take count of zero or
		/// less yields nothing.
		/// </summary>
		internal static void FillOutAllListOfNamesPerBanks()
		{
			AbstractFlex.OutAllListOfNamesPerBanks = new Dictionary<Bank, List<string>>();

			var strNumOfFlexDualOutputs = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");

			if (strNumOfFlexDualOutputs != null && (int.TryParse(strNumOfFlexDualOutputs, out int flexOutputs) && flexOutputs > 0))
			{
				var strNumOfStandardOutputs = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");

				if (strNumOfStandardOutputs != null && (int.TryParse(strNumOfStandardOutputs, out int mixOutputs) && mixOutputs > 0))
				{
					int lengthOfList = -1;

					int inputsAdded = 0;

					int nostreams = 0;

					List<string> listOfNamesPerBank = new ();

					// add the outputs

					foreach (var input in Enumerable.Range(1, flexOutputs))
					{
						listOfNamesPerBank.Add($"OUT {input}");
					}

					// add the mixes
					var mixInputs = Enumerable.Range(1, mixOutputs).Take(4);

					foreach (var mix in mixInputs)
					{
						listOfNamesPerBank.Add($"MIX {mix}");
					}

					var dskRowPrevColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.DSK).Take(2);

					// Inputs fill whatever the 24 slots leave. For example, 4 outputs, 8 mixes and
					// 2 DSK columns give 24 - (4 + 4 + 2) = 14 inputs, for 24 names in all.
					lengthOfList = flexOutputs + mixInputs.Count() + dskRowPrevColumns.Count();

					foreach (var col in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Take(24 - lengthOfList))
					{
						listOfNamesPerBank.Add(col.CustomShortName);

						inputsAdded++;
					}

					// add the dsk per bank (prev, pgm)

					foreach (var dsk in dskRowPrevColumns)
					{
						listOfNamesPerBank.Add(dsk.CustomShortName);
					}

					// added the list happens before any variable gets reset else variables will get out of order for it to work

					AbstractFlex.OutAllListOfNamesPerBanks.Add(Bank.Bank1, listOfNamesPerBank);

					{
						// add the outputs

						List<string> listOfNamesPerBank2 = new();

						foreach (var input in Enumerable.Range(1, flexOutputs))
						{
							listOfNamesPerBank2.Add($"OUT {input}");
						}

						var mixInputs2 = Enumerable.Range(1, mixOutputs).Skip(4);

						foreach (var mix in mixInputs2)
						{
							listOfNamesPerBank2.Add($"MIX {mix}");
						}

						dskRowPrevColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.DSK).Skip(2).Take(2);

						// Bank 2 uses the same sum. With 4 outputs, MIX 5 to 8 and four DSK
						// columns, 14 more inputs fit, starting after the 14 already used.
						lengthOfList = flexOutputs + mixInputs2.Count() + dskRowPrevColumns.Count();

						foreach (var col in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
						{
							listOfNamesPerBank2.Add(col.CustomShortName);

							inputsAdded++;
						}

						foreach (var dsk in dskRowPrevColumns)
						{
							listOfNamesPerBank2.Add(dsk.CustomShortName);
						}

						AbstractFlex.OutAllListOfNamesPerBanks.Add(Bank.Bank2, listOfNamesPerBank2);

						{
							// add the outputs and inputs
							List<string> listOfNamesPerBank3 = new();

							foreach (var input in Enumerable.Range(1, flexOutputs))
							{
								listOfNamesPerBank3.Add($"OUT {input}");
							}

							// Bank 3 holds the outputs plus inputs. If inputs run short, PVW
							// columns fill the gap and are counted in nostreams. The bank is kept
							// only when it reaches exactly 24 names.
							lengthOfList = flexOutputs;

							foreach (var bc in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
							{
								listOfNamesPerBank3.Add(bc.CustomShortName);

								inputsAdded++;
							}



							if (listOfNamesPerBank3.Count != 24)
							{
								foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Take(24 - listOfNamesPerBank3.Count))
								{
									listOfNamesPerBank3.Add(pvwColumn.CustomShortName);

									nostreams++;
								}
							}

							if (listOfNamesPerBank3.Count == 24)
							{
								AbstractFlex.OutAllListOfNamesPerBanks.Add(Bank.Bank3, listOfNamesPerBank3);
							}
							//Whine we have a 4th bank if any of these pvws exist

							List<string> listOfNamesPerBank4 = new List<string>();

							foreach (var input in Enumerable.Range(1, flexOutputs))
							{
								listOfNamesPerBank4.Add($"OUT {input}");
							}

							lengthOfList = flexOutputs;

							// Bank 4 lists the remaining inputs without advancing inputsAdded.
							// When short, four listed product types add up to seven PVW columns
							// from the start, and others add every PVW column that bank 3 did not
							// use. The bank is kept, with a trailing BLACK, only when it ended
							// short of 24; a bank of exactly 24 is not added.
							foreach (var bc in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
							{
								listOfNamesPerBank4.Add(bc.CustomShortName);
							}

							if (listOfNamesPerBank4.Count != 24)
							{
								// might be all less than 8
								if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.D3Micro ||
									FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Eclipse ||
									FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.IP ||
									FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Gen3)
								{
									foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Take(7))
									{
										listOfNamesPerBank4.Add(pvwColumn.CustomShortName);
									}
								}
								else
								{
									foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Skip(nostreams))
									{
										listOfNamesPerBank4.Add(pvwColumn.CustomShortName);
									}
								}
							}

							if (listOfNamesPerBank4.Count != 0 && listOfNamesPerBank4.Count != 24)
							{
								listOfNamesPerBank4.Add("BLACK");

								AbstractFlex.OutAllListOfNamesPerBanks.Add(Bank.Bank4, listOfNamesPerBank4);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds mix-source banks that have no MIX entries. Bank 1 holds seven fixed names (PGM,
		/// PGM CLN, PRV and four colours), inputs, the first two DSK columns, then the first half
		/// of the NxMe columns. For example, 8 NxMe and 2 DSK columns give 24 - (7 + 2 + 4) = 11
		/// inputs, for 24 names in all. num_standard_outputs must parse to a positive int, or the
		/// map stays empty.
		/// </summary>
		internal static void FillMixestListOfNamesPerBanks()
		{
			AbstractFlex.MixListOfNamesPerBanks = new Dictionary<Bank, List<string>>();

			var strNumOfStandardOutputs = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");

			if (strNumOfStandardOutputs != null && (int.TryParse(strNumOfStandardOutputs, out int mixOutputs) && mixOutputs > 0))
			{
				var lengthOfList = -1;

				var inputsAdded = 0;

				var pvsaddedtoBank4 = 0;

				List<string> listOfNamesPerBank = new();

				// add the inputs

				listOfNamesPerBank.Add("PGM");

				listOfNamesPerBank.Add("PGM CLN");

				listOfNamesPerBank.Add("PRV");
				
				listOfNamesPerBank.Add("GREN");

				listOfNamesPerBank.Add("GOLD");

				listOfNamesPerBank.Add("BLUE");

				listOfNamesPerBank.Add("RED");

				var dskRowPrevColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.DSK).Take(2);

				var inputAllocations = ColumnList.GetColumnList().GetColumnByType(ColumnType.NxMe);

				// Integer halving: 8 NxMe columns give 4 here, while 5 would give 2 and leave 3
				// for bank 2.
				var afsSize = inputAllocations.Count() / 2;


				var audInputs = inputAllocations.Take(afsSize);

				lengthOfList = listOfNamesPerBank.Count + dskRowPrevColumns.Count() + audInputs.Count();

				foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Take(24 - lengthOfList))
				{
					listOfNamesPerBank.Add(input.CustomShortName);

					inputsAdded++;
				}


				// add the dsk per bank (prev, pgm)

				foreach (var dsk in dskRowPrevColumns)
				{
					listOfNamesPerBank.Add(dsk.CustomShortName);
				}

				foreach (var audI in audInputs)
				{
					listOfNamesPerBank.Add(audI.CustomShortName);
				}

				AbstractFlex.MixListOfNamesPerBanks.Add(Bank.Bank1, listOfNamesPerBank);

				{

					// add the inputs

					List<string> listOfNamesPerBank2 = new();

					// add the dsk per bank (prev, pgm)

					var dskRowPrevColumns2 = ColumnList.GetColumnList().GetColumnByType(ColumnType.DSK).Skip(2);

					var inputAllocations2 = ColumnList.GetColumnList().GetColumnByType(ColumnType.NxMe).Skip(inputAllocations.Count() / 2);

					// Bank 2 starts empty, so the remaining DSK columns and the second half of the
					// NxMe columns share its slots, and inputs take what is left. PVW columns then
					// fill any gap, and a final BLACK is added only if the bank is still short.
					lengthOfList = listOfNamesPerBank2.Count + dskRowPrevColumns2.Count() + inputAllocations2.Count();

					foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
					{
						listOfNamesPerBank2.Add(input.CustomShortName);

						inputsAdded++;
					}

					foreach (var dsk in dskRowPrevColumns2)
					{
						listOfNamesPerBank2.Add(dsk.CustomShortName);
					}

					foreach (var input in inputAllocations2)
					{
						listOfNamesPerBank2.Add(input.CustomShortName);
					}

					if (listOfNamesPerBank2.Count != 24)
					{
						foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Take(24 - listOfNamesPerBank2.Count))
						{
							listOfNamesPerBank2.Add(pvwColumn.CustomShortName);

							pvsaddedtoBank4++;
						}

						if (listOfNamesPerBank2.Count != 24)
						{
							listOfNamesPerBank2.Add($"BLACK");
						}
					}



					AbstractFlex.MixListOfNamesPerBanks.Add(Bank.Bank2, listOfNamesPerBank2);

					{
						// add the inputs

						List<string> listOfNamesPerBank3 = new();

						// Banks 3 and 4 reserve mixOutputs slots that are not filled here, so with
						// 8 mix outputs each takes at most 16 inputs. Bank 3 is topped up with
						// unused PVW columns and a BLACK, unless exactly 15 PVWs were already
						// placed. It is kept when it is not empty.
						lengthOfList = mixOutputs;

						foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
						{
							listOfNamesPerBank3.Add(input.CustomShortName);

							inputsAdded++;
						}

						if (listOfNamesPerBank3.Count != 24 && pvsaddedtoBank4 != 15)
						{
							foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Skip(pvsaddedtoBank4).Take(24 - listOfNamesPerBank3.Count))
							{
								listOfNamesPerBank3.Add(pvwColumn.CustomShortName);

								pvsaddedtoBank4++;
							}

							if (listOfNamesPerBank3.Count != 24)
							{
								listOfNamesPerBank3.Add("BLACK");
							}
						}

						if (listOfNamesPerBank3.Count != 0)
						{
							AbstractFlex.MixListOfNamesPerBanks.Add(Bank.Bank3, listOfNamesPerBank3);
						}

						{
							// 4th bank for pvs on switchers that can possible use them
							List<string> listOfNamesPerBank4 = new();

							lengthOfList = mixOutputs;

							foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
							{
								listOfNamesPerBank4.Add(input.CustomShortName);

								inputsAdded++;
							}

							// Bank 4 is added only when bank 3 holds exactly 24 names and bank 4
							// is short. It then gets the PVW columns not yet placed, plus a BLACK
							// if it is still under 24.
							if (AbstractFlex.MixListOfNamesPerBanks.TryGetValue(Bank.Bank3, out var b3) && b3.Count == 24 && listOfNamesPerBank4.Count != 24)
							{
								foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Skip(pvsaddedtoBank4).Take(24 - listOfNamesPerBank4.Count))
								{
									listOfNamesPerBank4.Add(pvwColumn.CustomShortName);
								}

								if (listOfNamesPerBank4.Count != 24)
								{
									listOfNamesPerBank4.Add("BLACK");
								}

								AbstractFlex.MixListOfNamesPerBanks.Add(Bank.Bank4, listOfNamesPerBank4);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same layout as the mix-source banks, except that every bank starts with MIX 1..N.
		/// num_standard_outputs must parse to a positive int, or the map stays empty.
		/// </summary>
		internal static void FillMixAlltListOfNamesPerBanks()
		{
			AbstractFlex.MixAllListOfNamesPerBanks = new Dictionary<Bank, List<string>>();

			var strNumOfStandardOutputs = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");

			if (strNumOfStandardOutputs != null && (int.TryParse(strNumOfStandardOutputs, out int mixOutputs) && mixOutputs > 0))
			{
				var lengthOfList = -1;

				var inputsAdded = 0;

				var pvsaddedtoBank4 = 0;

				List<string> listOfNamesPerBank = new();

				// add the inputs

				foreach (var input in Enumerable.Range(1, mixOutputs))
				{
					listOfNamesPerBank.Add($"MIX {input}");
				}

				listOfNamesPerBank.Add("PGM");

				listOfNamesPerBank.Add("PGM CLN");

				listOfNamesPerBank.Add("PRV");
				
				listOfNamesPerBank.Add("GREN");

				listOfNamesPerBank.Add("GOLD");

				listOfNamesPerBank.Add("BLUE");

				listOfNamesPerBank.Add("RED");

				var dskRowPrevColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.DSK).Take(2);

				var inputAllocations = ColumnList.GetColumnList().GetColumnByType(ColumnType.NxMe);

				var afsSize = inputAllocations.Count() / 2;

				

				var audInputs = inputAllocations.Take(afsSize);

				// For example, 8 mixes plus the seven fixed names make 15, and 2 DSK and 4 NxMe
				// columns bring it to 21, leaving 3 inputs.
				lengthOfList = listOfNamesPerBank.Count + dskRowPrevColumns.Count() + audInputs.Count();


				foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Take(24 - lengthOfList))
				{
					listOfNamesPerBank.Add(input.CustomShortName);

					inputsAdded++;
				}


				// add the dsk per bank (prev, pgm)

				foreach (var dsk in dskRowPrevColumns)
				{
					listOfNamesPerBank.Add(dsk.CustomShortName);
				}

				foreach (var audI in audInputs)
				{
					listOfNamesPerBank.Add(audI.CustomShortName);
				}

				AbstractFlex.MixAllListOfNamesPerBanks.Add(Bank.Bank1, listOfNamesPerBank);

				{
					// add the inputs

					List<string> listOfNamesPerBank2 = new();

					foreach (var input in Enumerable.Range(1, mixOutputs))
					{
						listOfNamesPerBank2.Add($"MIX {input}");
					}

					// add the dsk per bank (prev, pgm)

					var dskRowPrevColumns2 = ColumnList.GetColumnList().GetColumnByType(ColumnType.DSK).Skip(2);

					var inputAllocations2 = ColumnList.GetColumnList().GetColumnByType(ColumnType.NxMe).Skip(inputAllocations.Count() / 2);

					lengthOfList = listOfNamesPerBank2.Count + dskRowPrevColumns2.Count() + inputAllocations2.Count();

					foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
					{
						listOfNamesPerBank2.Add(input.CustomShortName);

						inputsAdded++;
					}

					foreach (var dsk in dskRowPrevColumns2)
					{
						listOfNamesPerBank2.Add(dsk.CustomShortName);
					}

					foreach (var input in inputAllocations2)
					{
						listOfNamesPerBank2.Add(input.CustomShortName);
					}

					// Bank 2 is only padded with PVW columns; unlike the mix-source list, it gets
					// no BLACK.
					if (listOfNamesPerBank2.Count != 24)
					{
						foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Take(24 - listOfNamesPerBank2.Count))
						{
							listOfNamesPerBank2.Add(pvwColumn.CustomShortName);

							pvsaddedtoBank4++;
						}
					}

					AbstractFlex.MixAllListOfNamesPerBanks.Add(Bank.Bank2, listOfNamesPerBank2);

					{
						// add the inputs

						List<string> listOfNamesPerBank3 = new();

						foreach (var input in Enumerable.Range(1, mixOutputs))
						{
							listOfNamesPerBank3.Add($"MIX {input}");
						}

						lengthOfList = mixOutputs;

						foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
						{
							listOfNamesPerBank3.Add(input.CustomShortName);

							inputsAdded++;
						}

						// Bank 3 is always added. When short, it takes every PVW column not used
						// by bank 2, with no cap at 24, and then a BLACK.
						if (listOfNamesPerBank3.Count != 24)
						{

							foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Skip(pvsaddedtoBank4))
							{
								listOfNamesPerBank3.Add(pvwColumn.CustomShortName);
							}

							listOfNamesPerBank3.Add("BLACK");
						}

						AbstractFlex.MixAllListOfNamesPerBanks.Add(Bank.Bank3, listOfNamesPerBank3);

						{
							// add the inputs

							List<string> listOfNamesPerBank4 = new();

							foreach (var input in Enumerable.Range(1, mixOutputs))
							{
								listOfNamesPerBank4.Add($"MIX {input}");
							}

							lengthOfList = mixOutputs;

							foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24 - lengthOfList))
							{
								listOfNamesPerBank4.Add(input.CustomShortName);

								inputsAdded++;
							}

							// Bank 3 was added above in every case, so the indexer finds it. Bank
							// 4 is built only when bank 3 holds exactly 24 names and bank 4 is
							// short. It takes PVWs while leaving one slot for BLACK, so it ends
							// with at most 24 names.
							if (AbstractFlex.MixAllListOfNamesPerBanks[Bank.Bank3].Count == 24 && listOfNamesPerBank4.Count != 24)
							{
								foreach (var pvwColumn in ColumnList.GetColumnList().GetColumnByType(ColumnType.PVW).Skip(pvsaddedtoBank4).Take(24 - (listOfNamesPerBank4.Count + 1 /*black btn disprlay*/)))
								{
									listOfNamesPerBank4.Add(pvwColumn.CustomShortName);
								}

								listOfNamesPerBank4.Add("BLACK");

								AbstractFlex.MixAllListOfNamesPerBanks.Add(Bank.Bank4, listOfNamesPerBank4);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Lists recordable sources. Bank 1 is ALL, MIX 1..N, then inputs up to 24 names, so 8
		/// mixes leave room for 15 inputs. Banks 2 to 4 each take the next 24 inputs and are added
		/// only when they got at least one. Inputs beyond the fourth bank are not listed.
		/// </summary>
		internal static void FillAllMixesAndInputsListOfRecordables()
		{
			AbstractFlex.AllMixesAndInputsListOfRecordables = new Dictionary<Bank, List<string>>();

			var strNumOfStandardOutputs = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");

			if (strNumOfStandardOutputs != null && (int.TryParse(strNumOfStandardOutputs, out int mixOutputs) && mixOutputs > 0))
			{
				var lengthOfList = -1;

				var inputsAdded = 0;

				List<string> listOfNamesPerBank = new();

				// add the inputs

				listOfNamesPerBank.Add("ALL");

				foreach (var input in Enumerable.Range(1, mixOutputs))
				{
					listOfNamesPerBank.Add($"MIX {input}");
				}

				lengthOfList = listOfNamesPerBank.Count;

				foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Take(24 - lengthOfList))
				{
					listOfNamesPerBank.Add(input.CustomShortName);

					inputsAdded++;
				}

				AbstractFlex.AllMixesAndInputsListOfRecordables.Add(Bank.Bank1, listOfNamesPerBank);

				{
					// add the inputs

					List<string> listOfNamesPerBank2 = new();

					foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24))
					{
						listOfNamesPerBank2.Add(input.CustomShortName);

						inputsAdded++;
					}

					if (listOfNamesPerBank2.Count != 0)
					{
						AbstractFlex.AllMixesAndInputsListOfRecordables.Add(Bank.Bank2, listOfNamesPerBank2);
					}

					{
						List<string> listOfNamesPerBank3 = new();

						foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24))
						{
							listOfNamesPerBank3.Add(input.CustomShortName);

							inputsAdded++;
						}

						if (listOfNamesPerBank3.Count != 0)
						{
							AbstractFlex.AllMixesAndInputsListOfRecordables.Add(Bank.Bank3, listOfNamesPerBank3);
						}

						{
							List<string> listOfNamesPerBank4 = new();
							// add the inputs

							foreach (var input in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input).Skip(inputsAdded).Take(24))
							{
								listOfNamesPerBank4.Add(input.CustomShortName);

								inputsAdded++;
							}

							if (listOfNamesPerBank4.Count != 0)
							{
								AbstractFlex.AllMixesAndInputsListOfRecordables.Add(Bank.Bank4, listOfNamesPerBank4);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// list of sources
		/// </summary>
		internal static void FillListOfAudio()
		{
			/*
			 * At this point it only looks at the mixer preset so multiple preset source list will b unapplable
			 * filter by bank 
			 * assumptions, there are 24 in an output or input list
			 */

			AbstractFlex.ListOfAudio = new Dictionary<Bank, List<IAudioStream>>();

			List<IAudioStream> ListSource = new List<IAudioStream>();

			// Only an AudioMixer4 mixer is read; for any other mixer, ListOfAudio stays empty. The
			// active preset's outputs, then its inputs, are joined and cut into chunks of 24, and
			// the bank at position i in EnumToList<Bank> gets chunk i if it exists. For example,
			// 10 outputs and 40 inputs make 50 streams in chunks of 24, 24 and 2, which go to the
			// first three banks.
			if (NxGenCS.AudioMixer is AudioMixer4 aModel)
			{
				ListSource.AddRange(aModel.AudioMixerConfig.ActivePreset.Outputs);
				ListSource.AddRange(aModel.AudioMixerConfig.ActivePreset.Inputs);


				// just run for at least 4 banks
				foreach (var entry in ControlsHelper.EnumToList<Bank>().Select((x, i) => new { bank = x, index = i }))
				{
					if (entry.index < ListSource.Chunk(24).Count())
					{
						var partitionedList = ListSource.Chunk(24).ElementAt(entry.index).ToList(); // Chunk Splits list items in even chunks of the number


						if (partitionedList != null)
						{
							AbstractFlex.ListOfAudio.Add(entry.bank, partitionedList);
						}
					}
				}
			}
		}

		#endregion

		#region Video Ddr Media

		/// <summary>
		/// double_clicked is true when the plus button was double punched.
		/// </summary>
		public class DdrMediaModeArgs : EventArgs
		{
			public bool double_clicked { get; set; }
		}

		public void OnDDRMediaModeChanged(bool is_double_clicked)
		{

			if (this.DDRMediaModeChanged != null)
				this.DDRMediaModeChanged(null, new DdrMediaModeArgs() { double_clicked = is_double_clicked });
		}

		/// <summary>
		/// A change in any media shortcut state attached in PostInitConfig repaints all the media
		/// buttons.
		/// </summary>
		private void OnMediaPlayerCHanged(object? o, FeedbackEventArgs fea)
		{
			SetDDRMediaButtons();
		}

		/// <summary>
		/// Media Player needs lighting on the buttons that correspond to the ddr selected.
		/// </summary>
		internal void SetDDRMediaButtons()
		{
			// Finds the DDR whose SwitIndex equals the column index of the first flag in
			// TheDDrDelegate. The null-conditional chain yields null when the live view or its
			// lower tabs are missing, and then nothing changes, as it does while no buttons are
			// loaded.
			DdrData? ddrData = NxGenCS.TheTCHDLive?.LowerTabsPane?.DdrList.Find(ddrToFind => ddrToFind.SwitIndex == DDRColumnByDelegates[TheDDrDelegate.DeconstructFlags().First()].ColumnIndex);

			if (SurfaceCntrlLoader.ListOfButtons.Count != 0
				&& ddrData != null)
			{
				#region button states

				// toggles set

				/// play

				var btnAutoplay = SurfaceCntrlLoader.GetBtnCS("autoplay");

				// Each media button mirrors the bool state of its shortcut, named from the DDR's
				// lower-cased short name; short name "DDR2" gives "ddr2_play". A missing or
				// non-bool state turns the button off. Autoplay also needs SwitIndex above 0.
				if (btnAutoplay != null)
				{
					if (ddrData.SwitIndex > 0
						&& Shortcuts.GetShortcuts().GetState($"{ddrData.Ddr.ShortName.ToLower()}_autoplay_mode_toggle") is bool returns)
					{
						btnAutoplay.IsToggled = returns;
					}
					else
					{
						btnAutoplay.IsToggled = false;
					}
				}

				var btnPlay = SurfaceCntrlLoader.GetBtnCS("play");

				if (btnPlay != null)
				{
					if (Shortcuts.GetShortcuts().GetState($"{ddrData.Ddr.ShortName.ToLower()}_play") is bool returns)
					{
						btnPlay.IsToggled = returns;
					}
					else
					{
						btnPlay.IsToggled = false;
					}
				}

				/// fwd
				var btnFWD = SurfaceCntrlLoader.GetBtnCS("fwd");

				if (btnFWD != null)
				{
					if (Shortcuts.GetShortcuts().GetState($"{ddrData.Ddr.ShortName.ToLower()}_forward") is bool returns)
					{
						btnFWD.IsToggled = returns;
					}
					else
					{
						btnFWD.IsToggled = false;
					}
				}

				/// rwd
				var btnRWD = SurfaceCntrlLoader.GetBtnCS("rwd");

				if (btnRWD != null)
				{
					if (Shortcuts.GetShortcuts().GetState($"{ddrData.Ddr.ShortName.ToLower()}_back") is bool returns)
					{
						btnRWD.IsToggled = returns;
					}
					else
					{
						btnRWD.IsToggled = false;
					}
				}

				/// stop
				var btnStop = SurfaceCntrlLoader.GetBtnCS("stop");

				if (btnStop != null)
				{
					if (Shortcuts.GetShortcuts().GetState($"{ddrData.Ddr.ShortName.ToLower()}_stop") is bool returns)
					{
						btnStop.IsToggled = returns;
					}
					else
					{
						btnStop.IsToggled = false;
					}
				}

				/// loop
				var btnLoop = SurfaceCntrlLoader.GetBtnCS("loop");

				if (btnLoop != null)
				{
					if (Shortcuts.GetShortcuts().GetState($"{ddrData.Ddr.ShortName.ToLower()}_loop_mode_toggle") is bool returns)
					{
						btnLoop.IsToggled = returns;
					}
					else
					{
						btnLoop.IsToggled = false;
					}
				}

				/// single
				var btnSingle = SurfaceCntrlLoader.GetBtnCS("list");
				// The list button shows the opposite of single mode, so it is off while single
				// mode is on.
				if (btnSingle != null)
				{
					if (Shortcuts.GetShortcuts().GetState($"{ddrData.Ddr.ShortName.ToLower()}_single_mode_toggle") is bool returns)
					{
						btnSingle.IsToggled = !returns;
					}
					else
					{
						btnSingle.IsToggled = false;
					}
				}

				(BtnColourScheme).UpdateMediaPlayer();

				#endregion
			}
		}
		/// <summary>
		/// Check the Ddr Loop State
		/// </summary>
		/// <returns></returns>
		public bool GetDDRLoop(out int PresetIndex)
		{
			// Uses the first flag found in the order ddr1, ddr2, ddr3, ddr4, sound. Returns the
			// current preset's loop setting and sets PresetIndex to its position in Presets;
			// presets A, B, C with B current give 1. With no matching DDR or no model, it returns
			// false with PresetIndex -1.
			var isLooping = false;

			Column? ddrColumn = null;

			if (TheDDrDelegate.HasFlag(DDRDelegates.ddr1))
			{
				ddrColumn = DDRColumnByDelegates[DDRDelegates.ddr1];

			}
			else if (TheDDrDelegate.HasFlag(DDRDelegates.ddr2))
			{
				ddrColumn = DDRColumnByDelegates[DDRDelegates.ddr2];
			}
			else if (TheDDrDelegate.HasFlag(DDRDelegates.ddr3))
			{
				ddrColumn = DDRColumnByDelegates[DDRDelegates.ddr3];
			}
			else if (TheDDrDelegate.HasFlag(DDRDelegates.ddr4))
			{
				ddrColumn = DDRColumnByDelegates[DDRDelegates.ddr4];
			}
			else if (TheDDrDelegate.HasFlag(DDRDelegates.sound))
			{
				ddrColumn = DDRColumnByDelegates[DDRDelegates.sound];
			}

			DdrData? ddrData = NxGenCS.TheTCHDLive.LowerTabsPane.DdrList.Find(ddrToFind => ddrToFind.SwitIndex == ddrColumn.ColumnIndex);

			if (ddrData != null && ddrData.Ddr.Model != null)
			{
				isLooping = ddrData.Ddr.Model.CurrentPreset.LoopEnabled;

				PresetIndex = ddrData.Ddr.Model.Presets.IndexOf(ddrData.Ddr.Model.CurrentPreset);
			}
			else
			{
				PresetIndex = -1;
			}

			return isLooping;
		}
		#endregion

		#region Button Colours
		/// <summary>
		/// Record state arrives as an int: 1 lights rec, any other int unlights it, and a non-int
		/// value changes nothing. Ignored until buttons are loaded.
		/// </summary>
		private void OnRecordToggledChanged(object? o, FeedbackEventArgs fea)
		{
			if (SurfaceCntrlLoader.ListOfButtons.Count != 0)
			{
				if (fea.Value is int returns)
				{
					ButtonCS? btnRec = SurfaceCntrlLoader.GetBtnCS("rec");

					if (btnRec != null)
					{
						btnRec.IsToggled = returns == 1;

						BtnColourScheme.UpdateButtonColour("rec");
					}
				}
			}
		}

		/// <summary>
		/// The stream button follows the same rule. The value is read as a nullable int, so a
		/// non-int value is skipped.
		/// </summary>
		private void OnStreamingToggledChanged(object? o, FeedbackEventArgs fea)
		{
			if (SurfaceCntrlLoader.ListOfButtons.Count != 0)
			{
				var returns = fea.Value as int?;

				ButtonCS? btnStream = SurfaceCntrlLoader.GetBtnCS("stream");

				if (btnStream != null)
				{
					if (returns != null)
					{
						btnStream.IsToggled = ((int)returns == 1);
						BtnColourScheme.UpdateButtonColour("stream");
					}
				}
			}
		}

		#endregion
	}
}
