/*
 * Builds and serves one process-wide observable list of switcher columns, one per usable physical,
 * simulated or audio input, plus a fixed Black and Blank column. GetColumnList creates the list
 * lazily through ConstructColumnList, which waits for the input configuration, walks the merged
 * input list and gives each column matching slots in the shared input settings and auto-color
 * configuration, wiring shortcut and color-picking handlers along the way. The static MyColumns
 * list and the singleton hold the same Column objects, and several name lookups read MyColumns
 * directly. The instance methods then look columns up by index, name, id, audio number, switcher
 * number or button page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Components.UI.Switcher.Interfaces.Constants;
using Framework.UI.Localization;
using Microsoft.VisualBasic.CompilerServices;
using Framework.UI;
using Components.UI.Controls;
using Framework.UI.Video;
using Framework.UI.Video.AutoColor;
using System.Windows;
using Components.UI.Shortcuts;
using System.Windows.Data;
using System.Threading;
using FrameWork.Win32Utilities;
using Components.UI.VideoControls.Entities;
using Google.ProtocolBuffers;

namespace Components.UI.Switcher
{
	public class ColumnList : ObservableCollection<Column>
 	{
		/// <summary>
		/// Static column lists shared by all instances; MyColumns is rebuilt by ConstructColumnList
		/// and then sorted, so it holds the singleton's columns in the same order.
		/// </summary>
		public static List<Column> XD300_Columns;
        private static List<Column> MyColumns;
		/// <summary>
		/// Count and array snapshot of the columns, filled at construction; the filtered lists from
		/// GetColumnList(ColumnType) set only NumColumns and leave Columns null.
		/// </summary>
		public int NumColumns = 0;
		public Column[] Columns;
		/// <summary>
		/// Raised with a null sender whenever an auto-color shortcut changes an enabled, multicam
		/// or listen-only flag.
		/// </summary>
		public static event EventHandler AutoColorUpdated;

		//Singleton components
		public static CombInputSettings InputSettings { get { return _InputSettings; } }
		/// <summary>
		/// Both settings objects are created once when the type initializes; columns are bound to
		/// their PhysicalInputs, SimulatedInputs and InputConfigs entries by switcher number.
		/// </summary>
		public static Framework.UI.Video.AutoColor.Configuration AutoColorConfig { get { return _AutoColorConfig; } }
		static private CombInputSettings _InputSettings = new CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
		static private Framework.UI.Video.AutoColor.Configuration _AutoColorConfig = new Framework.UI.Video.AutoColor.Configuration("AutoColor.configuration");

		//Bindable foundation for all GUI that uses ColumnList
		private static ColumnList _ColumnListSingleton = null;

		//Lock object for receiving multi-threaded updates to the Instance collection.
		//As the Instance variable is where the GUI binds and we receive update events.
		static private object ColumnListLockObject = new object();

		/// <summary>
		/// Thin wrapper so column setup can fetch localized text, as used for the audio column's
		/// names.
		/// </summary>
		public static string GetStringResource(string key ) {
			return LocalizedString.GetStringResource(key);
		}

		/// <summary>
		/// Private so that instances come only from ConstructColumnList and the filtered
		/// GetColumnList overload.
		/// </summary>
		private ColumnList()
		{
		}

		/// <summary>
		/// String indexer for binding by column id; reads go through GetColumnById
		/// (case-insensitive, null on no match) and writes are ignored.
		/// </summary>
		public object this[string columnId]
		{
			get { return GetColumnById(columnId); }
			set { }
		}

        /// <summary>
        /// Cache of button pages keyed by page number, built on first call to
        /// GetSwitcherBtnColumnListPages.
        /// </summary>
        private Dictionary<int, List<Column>> SwitcherBtnPages = new Dictionary<int, List<Column>>();

        /// <summary>
        /// Runs once, from GetColumnList; the order of steps matters because later cases look up
        /// columns already added to MyColumns and settings slots padded by earlier ones.
        /// </summary>
        static private ColumnList ConstructColumnList()
 		{
			// The designer check only runs on the UI thread with a main window present; in design
			// mode no list is built and null is returned.
			if (Application.Current != null && Application.Current.Dispatcher.CheckAccess() && Application.Current.MainWindow != null) {
				if (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow)) {
					return null;
				}
			}

			//Field default values test concern when input configs have not been loaded
			//and ColumnList was second module to construct a Static Singleton class.
			int constructTimeout = 0;
			int timeoutThreshold = 10;
			// Blocks the calling thread in 10 ms sleeps until the input configuration reports it
			// is set up; the waited total is only logged, so three passes log 30ms.
			while (!InputConfiguration.HasSetupInputConfig) {
				Thread.Sleep(timeoutThreshold);
				constructTimeout += timeoutThreshold;
			}
			Utilities.FrameworkDebugOutput(string.Format("ConstructColumnList() waited {0}ms.", constructTimeout), "STARTUP");
			ColumnList columnList = null;

			columnList = new ColumnList();
			MyColumns = new List<Column>();

			//These constants are used to trim the input arrays just in case there were some removed inputs. 
			int countOfPhysicalColums = 0;
			int countOfSimulatedColumns = 0;

			// Maps the configuration's type strings to column types; a type string missing here
			// makes the dictionary indexer throw KeyNotFoundException during construction.
			Dictionary<string, ColumnType> enumMap = new Dictionary<string, ColumnType>() {
				{ "hardware_input", ColumnType.HardwareInput },
				{ "ddr_raw", ColumnType.RawDdr },
				{ "ddr_simulatedinput", ColumnType.DDR },
				{ "ddr_physical", ColumnType.PhysicalDdr },
				{ "net_input", ColumnType.Network },
				{ "virtualinput", ColumnType.VirtualInput },
                { "programmable_virtualinput", ColumnType.ProgrammableVirtualInput },
                { "framebuffer",ColumnType.FrameBuffer },
                 {"previews",ColumnType.Previews },
                { "audio", ColumnType.Audio }
			};
			// Shared cursor into the raw DDR columns, advanced by two for every DDR column so each
			// one takes its own pair of sources.
			int indexOfPhysical = 0;
			// Pairs each merged input with its position, which becomes the column's ColumnIndex
			// for physical and simulated inputs; for example the third entry gets ColumnIndex 2.
			foreach (var p in SwitcherInputs.GetMergedPhyAndSimInputsList().Select((x, i) => new { Value = x, Index = i })) {
				if (p.Value is PhysicalInputSwitcher) {
					PhysicalInputSwitcher phyInput = p.Value as PhysicalInputSwitcher;

					// Inputs whose internal name is null, empty or blank produce no column and no
					// settings slot.
					if (!phyInput.InternalName.IsNOTNullOrEmptyOrEmptySpace()) {
						continue;
					}

                    int switcherIndex = SwitcherInputs.GetPhysicalInputIndex(phyInput);

                    // Physical types not listed as cases (for example virtual inputs) fall through
                    // with no column created.
                    switch (enumMap[phyInput.Type]) {
						case ColumnType.HardwareInput:
							// The column id is the upper-cased internal name, and the switcher
							// number is passed as text built from switcherIndex.
							var col = new Column(phyInput.InternalName.ToUpper(),
												 phyInput.DefaultLongName,
												 phyInput.DefaultShortName,
												 enumMap[phyInput.Type],
												 p.Index,
												 (switcherIndex).ToString(),
												 phyInput.ResponseName,
												 phyInput.CommandName,
												 new string[] { phyInput.Alias },
                                                 phyInput.IsIPSource);
							// Audio numbers come from the input's audio list and are what
							// GetColumnByAudioNum searches.
							col.AudioNums.AddRange(phyInput.ListOfAudioInputs.Select(audInp => audInp.index));
							// Pads PhysicalInputs with default items until index
							// SwitcherInputNumber exists, repeating inside the change block until
							// ChangedAndSync reports true; with SwitcherInputNumber 3 and two
							// items present, two items are added.
							using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
								do {
									while (_InputSettings.PhysicalInputs.Count <= col.SwitcherInputNumber) {
										_InputSettings.AddDefaultItemToList("PhysicalInputs");
									}
								} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
							}

							// Holds the count implied by the latest physical column processed; the
							// trim after the loop keeps exactly this many PhysicalInputs, so a
							// column 5 gives 6 slots.
							countOfPhysicalColums = col.SwitcherInputNumber.Value + 1;
							col.Input = _InputSettings.PhysicalInputs[switcherIndex];
							// Settings shortcuts for this input use the lower-cased column id as
							// their prefix.
							_InputSettings.PhysicalInputs[switcherIndex].ShortcutsPrefix = col.Id.ToLower();
                            _InputSettings.PhysicalInputs[switcherIndex].PhyInpIndex = col.SwitcherInputNumber.Value;
							MyColumns.Add(col);
							// Auto-color InputConfigs is padded to the same switcher number so the
							// handlers below can index it with switcherIndex.
							while (_AutoColorConfig.InputConfigs.Count <= col.SwitcherInputNumber) {
								_AutoColorConfig.AddDefaultItemToList("InputTypes");
							}
							// Two-way link: picking color on the input's procamp sets the
							// auto-color entry, and a change on the auto-color entry is copied
							// back; switcherIndex is declared inside the loop body, so each
							// handler captures its own input number.
							col.Input.Procamp.IsColorPickingChanged += delegate (object s, EventArgs e) {
								_AutoColorConfig.InputConfigs[switcherIndex].IsColorPicking = col.Input.Procamp.IsColorPicking;
							};
							_AutoColorConfig.InputConfigs[switcherIndex].IsColorPickingChanged += delegate (object s, EventArgs e) {
								col.Input.Procamp.IsColorPicking = _AutoColorConfig.InputConfigs[switcherIndex].IsColorPicking;
							};
							// Shortcut handlers act only on Boolean values, set the flag on this
							// input's auto-color entry and then raise AutoColorUpdated.
							Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(col.Id + "_autocolor_is_enabled", delegate (object sender, ShortcutEventArgs args) {
								if (args.Value is Boolean) {
									_AutoColorConfig.InputConfigs[switcherIndex].IsEnabled = (Boolean)args.Value;
									if (AutoColorUpdated != null) {
										AutoColorUpdated.Invoke(null, EventArgs.Empty);
									}
								}
							});
							Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(col.Id + "_autocolor_multicam_is_enabled", delegate (object sender, ShortcutEventArgs args) {
								if (args.Value is Boolean) {
									_AutoColorConfig.InputConfigs[switcherIndex].Multicam = (Boolean)args.Value;
									if (AutoColorUpdated != null) {
										AutoColorUpdated.Invoke(null, EventArgs.Empty);
									}
								}
							});
							Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(col.Id + "_autocolor_listen_only_is_enabled", delegate (object sender, ShortcutEventArgs args) {
								if (args.Value is Boolean) {
									_AutoColorConfig.InputConfigs[switcherIndex].IsListenOnly = (Boolean)args.Value;
									if (AutoColorUpdated != null) {
										AutoColorUpdated.Invoke(null, EventArgs.Empty);
									}
								}
							});

							// Gives the input its eight default hot spots once its settings slot
							// exists.
							SetupHWInputHotSpot(col);
							break;
						// Network inputs get a settings slot and shortcut prefix like hardware
						// inputs but no color-picking link or auto-color shortcuts.
						case ColumnType.Network:
							Column netCol = new Column(phyInput.InternalName.ToUpper(),
													   phyInput.DefaultLongName,
													   phyInput.DefaultShortName,
													   enumMap[phyInput.Type],
													   p.Index,
													   (switcherIndex).ToString(),
													   phyInput.ResponseName,
													   phyInput.CommandName,
													   new string[] { phyInput.Alias },
													   false);
							netCol.AudioNums.AddRange(phyInput.ListOfAudioInputs.Select(audInp => audInp.index));
							using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
								do {
									while (_InputSettings.PhysicalInputs.Count <= netCol.SwitcherInputNumber) {
										_InputSettings.AddDefaultItemToList("PhysicalInputs");
									}
								} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
							}

							countOfPhysicalColums = netCol.SwitcherInputNumber.Value + 1;
							netCol.Input = _InputSettings.PhysicalInputs[switcherIndex];
							_InputSettings.PhysicalInputs[switcherIndex].ShortcutsPrefix = netCol.Id.ToLower();
                            _InputSettings.PhysicalInputs[switcherIndex].PhyInpIndex = netCol.SwitcherInputNumber.Value;
                            MyColumns.Add(netCol);
							// Appends one auto-color entry per network input without padding to
							// the switcher number.
							_AutoColorConfig.AddDefaultItemToList("InputTypes");
							break;
						// Physical DDR columns carry no response or command names but otherwise
						// mirror the hardware setup, including color-picking sync and hot spots.
						case ColumnType.PhysicalDdr:
							Column colDDRPhy = new Column(phyInput.InternalName.ToUpper(),
														  phyInput.DefaultLongName,
														  phyInput.DefaultShortName,
														  enumMap[phyInput.Type],
														  p.Index,
														  (switcherIndex).ToString(),
														  string.Empty,
														  string.Empty,
														  new string[] { phyInput.Alias },
														  false);
							colDDRPhy.AudioNums.AddRange(phyInput.ListOfAudioInputs.Select(audInp => audInp.index));
							// Added to MyColumns before padding, unlike the hardware case; the
							// column order is fixed later by the sort on ColumnIndex.
							MyColumns.Add(colDDRPhy);
							using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
								do {
									while (_InputSettings.PhysicalInputs.Count <= colDDRPhy.SwitcherInputNumber) {
										_InputSettings.AddDefaultItemToList("PhysicalInputs");
									}
								} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
							}

							countOfPhysicalColums = colDDRPhy.SwitcherInputNumber.Value + 1;
							colDDRPhy.Input = _InputSettings.PhysicalInputs[switcherIndex];
							_InputSettings.PhysicalInputs[switcherIndex].ShortcutsPrefix = colDDRPhy.Id.ToLower();
                            _InputSettings.PhysicalInputs[switcherIndex].PhyInpIndex = colDDRPhy.SwitcherInputNumber.Value;

                            while (_AutoColorConfig.InputConfigs.Count <= colDDRPhy.SwitcherInputNumber) {
								_AutoColorConfig.AddDefaultItemToList("InputTypes");
							}
							colDDRPhy.Input.Procamp.IsColorPickingChanged += delegate (object s, EventArgs e) {
								_AutoColorConfig.InputConfigs[switcherIndex].IsColorPicking = colDDRPhy.Input.Procamp.IsColorPicking;
							};
							_AutoColorConfig.InputConfigs[switcherIndex].IsColorPickingChanged += delegate (object s, EventArgs e) {
								colDDRPhy.Input.Procamp.IsColorPicking = _AutoColorConfig.InputConfigs[switcherIndex].IsColorPicking;
							};
							SetupHWInputHotSpot(colDDRPhy);
							break;
						// Raw DDR columns get no audio numbers, shortcut prefix or physical index;
						// they serve as the A and B sources of the DDR columns built in the
						// simulated branch.
						case ColumnType.RawDdr:
							Column colDdrRaw = new Column(phyInput.InternalName.ToUpper(),
														  phyInput.DefaultLongName,
														  phyInput.DefaultShortName,
														  enumMap[phyInput.Type],
														  p.Index,
                                                          (switcherIndex).ToString(),
                                                          string.Empty,
														  string.Empty,
														  new string[] { phyInput.Alias },
														  false);
							MyColumns.Add(colDdrRaw);
							using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
								do {
									while (_InputSettings.PhysicalInputs.Count <= colDdrRaw.SwitcherInputNumber) {
										_InputSettings.AddDefaultItemToList("PhysicalInputs");
									}
								} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
							}

							countOfPhysicalColums = colDdrRaw.SwitcherInputNumber.Value + 1;
							colDdrRaw.Input = _InputSettings.PhysicalInputs[switcherIndex];
							// Color-picking is linked to the auto-color entry here too, so raw DDR
							// sources share the same per-input configuration as hardware inputs.
							while (_AutoColorConfig.InputConfigs.Count <= colDdrRaw.SwitcherInputNumber) {
								_AutoColorConfig.AddDefaultItemToList("InputTypes");
							}
							colDdrRaw.Input.Procamp.IsColorPickingChanged += delegate (object s, EventArgs e) {
								_AutoColorConfig.InputConfigs[switcherIndex].IsColorPicking = colDdrRaw.Input.Procamp.IsColorPicking;
							};
							_AutoColorConfig.InputConfigs[switcherIndex].IsColorPickingChanged += delegate (object s, EventArgs e) {
								colDdrRaw.Input.Procamp.IsColorPicking = _AutoColorConfig.InputConfigs[switcherIndex].IsColorPicking;
							};
							SetupHWInputHotSpot(colDdrRaw);
							break;
						// Frame buffer columns get a physical settings slot, prefix and index but
						// no auto-color entry or hot spots.
						case ColumnType.FrameBuffer:
                            Column colFrmBuffer = new Column(phyInput.InternalName.ToUpper(),
                                                       phyInput.DefaultLongName,
                                                       phyInput.DefaultShortName,
                                                       enumMap[phyInput.Type],
                                                       p.Index,
                                                       (switcherIndex).ToString(),
                                                       string.Empty,
                                                       string.Empty,
                                                       new string[] { phyInput.Alias },
                                                       false);

                            colFrmBuffer.AudioNums.AddRange(phyInput.ListOfAudioInputs.Select(audInp => audInp.index));

                            using (var cb = new RootViewModel.ChangeBlock(_InputSettings))
                            {
                                do
                                {
                                    while (_InputSettings.PhysicalInputs.Count <= colFrmBuffer.SwitcherInputNumber)
                                    {
                                        _InputSettings.AddDefaultItemToList("PhysicalInputs");
                                    }
                                } while (_InputSettings.Owner.ChangedAndSync(cb) == false);
                            }

                            countOfPhysicalColums = colFrmBuffer.SwitcherInputNumber.Value + 1;
                            colFrmBuffer.Input = _InputSettings.PhysicalInputs[switcherIndex];
                            _InputSettings.PhysicalInputs[switcherIndex].ShortcutsPrefix = colFrmBuffer.Id.ToLower();
                            _InputSettings.PhysicalInputs[switcherIndex].PhyInpIndex = colFrmBuffer.SwitcherInputNumber.Value;
                            MyColumns.Add(colFrmBuffer);


							break;
					}
				} else if (p.Value is SimulatedInputSwitcher) {
					SimulatedInputSwitcher simInput = p.Value as SimulatedInputSwitcher;
					if (!simInput.InternalName.IsNOTNullOrEmptyOrEmptySpace()) {
						continue;
					}
					// For simulated inputs the merged-list position is kept as the column index
					// and a separate simulated switcher number indexes SimulatedInputs.
					int indexOfSimluatedInput = p.Index;
					int switcherIndex = SwitcherInputs.GetSimulatedInputIndex(simInput);

					switch (enumMap[simInput.Type]) {
						// A DDR column needs at least two raw DDR columns already in MyColumns
						// beyond those taken by earlier DDR columns; otherwise the list indexing
						// below throws ArgumentOutOfRangeException.
						case ColumnType.DDR:
                            var lst_ddrs = MyColumns.Where(col => col.Type == ColumnType.RawDdr).ToList();
							var colDDR = new Column(simInput.InternalName.ToUpper(),
													simInput.DefaultLongName,
													simInput.DefaultShortName,
													ColumnType.DDR,
													indexOfSimluatedInput,
                                                    (switcherIndex).ToString(),
                                                    null, null, null, false);

							colDDR.Aliases.Add(simInput.Alias);
							colDDR.AudioNums.AddRange(simInput.ListOfAudioInputs.Select(audInp => audInp.index));
							using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
								do {
									while (_InputSettings.SimulatedInputs.Count <= colDDR.SwitcherInputNumber) {
										// New slots are created as DdrSimulatedInput so the cast
										// at the SourceA assignment has the right type.
										_InputSettings.AddDefaultItemToList("SimulatedInputs", typeof(DdrSimulatedInput));
									}
								} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
							}

							countOfSimulatedColumns = colDDR.SwitcherInputNumber.Value + 1;

							// SetupColumnForDDR must run before the Input assignment because it
							// can replace the slot object at this switcher number.
							SetupColumnForDDR(colDDR);
							colDDR.Input = _InputSettings.SimulatedInputs[switcherIndex];
							// Each DDR column consumes the next two raw DDR columns in order: the
							// first DDR takes raw entries 0 and 1, the second takes 2 and 3.
							colDDR._DdrSourceA = lst_ddrs[indexOfPhysical++].SwitcherInputNumber;
							colDDR._DdrSourceB = lst_ddrs[indexOfPhysical++].SwitcherInputNumber;

							MyColumns.Add(colDDR);

							//Set PhysicalInput references in the DdrSimulatedInput structs
							var simInp = colDDR.Input as DdrSimulatedInput;
                            // The DDR input's SourceA and SourceB point at the physical settings
                            // of those two raw DDR inputs.
                            var aa = _InputSettings.PhysicalInputs[colDDR._DdrSourceA.Value];
                            var bb = _InputSettings.PhysicalInputs[colDDR._DdrSourceB.Value];

                            simInp.SourceA = aa;
							simInp.SourceB = bb;

							
							// A DDR column's auto-color shortcuts set the same flag on both of its
							// sources' auto-color entries before raising AutoColorUpdated.
							Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(colDDR.Id + "_autocolor_is_enabled", delegate (object sender, ShortcutEventArgs args) {
								if (args.Value is Boolean) {
									_AutoColorConfig.InputConfigs[colDDR.DdrSourceA.Value].IsEnabled = (Boolean)args.Value;
									_AutoColorConfig.InputConfigs[colDDR.DdrSourceB.Value].IsEnabled = (Boolean)args.Value;
									if (AutoColorUpdated != null) {
										AutoColorUpdated.Invoke(null, EventArgs.Empty);
									}
								}
							});
							Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(colDDR.Id + "_autocolor_multicam_is_enabled", delegate (object sender, ShortcutEventArgs args) {
								if (args.Value is Boolean) {
									_AutoColorConfig.InputConfigs[colDDR.DdrSourceA.Value].Multicam = (Boolean)args.Value;
									_AutoColorConfig.InputConfigs[colDDR.DdrSourceB.Value].Multicam = (Boolean)args.Value;
									if (AutoColorUpdated != null) {
										AutoColorUpdated.Invoke(null, EventArgs.Empty);
									}
								}
							});
							Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(colDDR.Id + "_autocolor_listen_only_is_enabled", delegate (object sender, ShortcutEventArgs args) {
								if (args.Value is Boolean) {
									_AutoColorConfig.InputConfigs[colDDR.DdrSourceA.Value].IsListenOnly = (Boolean)args.Value;
									_AutoColorConfig.InputConfigs[colDDR.DdrSourceB.Value].IsListenOnly = (Boolean)args.Value;
									if (AutoColorUpdated != null) {
										AutoColorUpdated.Invoke(null, EventArgs.Empty);
									}
								}
							});
							break;
						// Virtual and programmable virtual inputs get a simulated slot and
						// shortcut prefix, and no auto-color wiring.
						case ColumnType.VirtualInput:
                            Column vInCol = new Column(simInput.InternalName.ToUpper(),
                            simInput.DefaultLongName,
                            simInput.DefaultShortName,
                            enumMap[simInput.Type],
                            indexOfSimluatedInput,
                            (switcherIndex).ToString(),
                            string.Empty,
                            string.Empty,
                            new string[] { simInput.Alias },
                            false);

							using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
								do {
									while (_InputSettings.SimulatedInputs.Count <= vInCol.SwitcherInputNumber) {
										_InputSettings.AddDefaultItemToList("SimulatedInputs");
									}
								} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
							}

							countOfSimulatedColumns = vInCol.SwitcherInputNumber.Value + 1;
							vInCol.Input = _InputSettings.SimulatedInputs[switcherIndex];
							_InputSettings.SimulatedInputs[switcherIndex].ShortcutsPrefix = vInCol.Id.ToLower();

							MyColumns.Add(vInCol);
							break;
						case ColumnType.ProgrammableVirtualInput:
                            Column pgVirInCol = new Column(simInput.InternalName.ToUpper(),
                           simInput.DefaultLongName,
                           simInput.DefaultShortName,
                           enumMap[simInput.Type],
                           indexOfSimluatedInput,
                            (switcherIndex).ToString(),
                            string.Empty,
                           string.Empty,
                           new string[] { simInput.Alias },
                           false);
							using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
								do {
									while (_InputSettings.SimulatedInputs.Count <= pgVirInCol.SwitcherInputNumber) {
										_InputSettings.AddDefaultItemToList("SimulatedInputs");
									}
								} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
							}

							countOfSimulatedColumns = pgVirInCol.SwitcherInputNumber.Value + 1;
							pgVirInCol.Input = _InputSettings.SimulatedInputs[switcherIndex];
							_InputSettings.SimulatedInputs[switcherIndex].ShortcutsPrefix = pgVirInCol.Id.ToLower();

							MyColumns.Add(pgVirInCol);
							break;
                        // Preview columns fall back to the upper-cased internal name for blank
                        // long or short names and get no settings slot or Input.
                        case ColumnType.Previews:
                            string LN = simInput.DefaultLongName;
                            string SN = simInput.DefaultShortName;

                            if (string.IsNullOrEmpty(LN))
                            { LN = simInput.InternalName.ToUpper(); }
                            if (string.IsNullOrEmpty(SN))
                            { SN = simInput.InternalName.ToUpper(); }

                            Column pview = new Column(simInput.InternalName.ToUpper(), LN, SN, ColumnType.Previews, indexOfSimluatedInput, (switcherIndex).ToString(), null, null, null, false);
                            MyColumns.Add(pview);

                            break;
						}
				} else if (p.Value is AudioInput) {
					AudioInput val = p.Value as AudioInput;
					// Only non-blank audio inputs mapped to the audio type produce a column; it
					// uses ColumnIndex -2, localized names and the internal name as id without
					// upper-casing.
					if (val.InternalName.IsNOTNullOrEmptyOrEmptySpace() && enumMap[val.Type] == ColumnType.Audio) {
						var col = new Column(val.InternalName,
											 GetStringResource("SoundAllCaps"),
											 GetStringResource("SoundAllCaps"),
											 enumMap[val.Type],
											 -2,
											 (-2).ToString(),
											 null, null, null, false);
						col.AudioNums.AddRange(val.ListOfAudioInputs.Select(audInp => audInp.index));
						MyColumns.Add(col);
					}
				}
			}
			// Drops trailing settings entries beyond the counts recorded above so slots left from
			// removed inputs do not linger.
			while (_InputSettings.PhysicalInputs.Count > countOfPhysicalColums) {
				_InputSettings.RemoveFromList(_InputSettings.PhysicalInputs.Count - 1, "PhysicalInputs");
			}
			while (_InputSettings.SimulatedInputs.Count > countOfSimulatedColumns) {
				_InputSettings.RemoveFromList(_InputSettings.SimulatedInputs.Count - 1, "SimulatedInputs");
			}

            // Sorting by ColumnIndex puts the audio column at -2 first, followed by the inputs in
            // merged-list order.
            MyColumns = MyColumns.OrderBy(col => col.ColumnIndex).ToList();

			// Procamp reset shortcuts are attached after sorting, only for columns whose
			// ListensToShortcuts is true; each handler captures its own column.
			foreach (Column col in MyColumns) {
				if (col.ListensToShortcuts) {
					Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(col.Id + "_reset_procamp", delegate (object sender, ShortcutEventArgs args) {
						if (col.Input.Procamp != null) {
							col.Input.Procamp.RestoreDefaults(false);
						}
					});
				}
			}

			// Black (-1) and Blank (-3) are appended after the sort, so they always sit at the end
			// of the list whatever their negative indexes.
			Column blk = new Column("Black",
									Strings.Black,
									Strings.Black,
									ColumnType.Other,
									-1,
									(-1).ToString(),
									null, null, null, false);
			MyColumns.Add(blk);

			Column blank = new Column("Blank", string.Empty, string.Empty, ColumnType.Empty, -3, (-3).ToString(), null, null, null, false);
			MyColumns.Add(blank);

			if (MyColumns != null) {
				// Logs one line per column with id, index, module id, switcher number, custom
				// names and type for startup diagnostics.
				Utilities.FrameworkDebugOutput("Id--->ColumnIndex|SwitcherModuleId|SwitcherInputNumber|CustomLongName|CustomShortName|Type", "STARTUP");

				MyColumns.ForEach(c => Utilities.FrameworkDebugOutput(c.Id + "--->" + c.ColumnIndex.ToString() + "|" + c.SwitcherModuleId + "|" + c.SwitcherInputNumber.ToString() + "|" + c.CustomLongName + "|" + c.CustomShortName + "|" + c.Type.ToString(), "STARTUP"));
			}

			/* Finally attach the PropertyChanged event to the columns*/
			foreach (Column col in MyColumns) {
				// Each column's PropertyChanged is routed to the static OnColumnPropertyChanged
				// handler.
				col.PropertyChanged += ColumnList.OnColumnPropertyChanged;
			}

			// The observable collection is filled last, in the sorted order, so bound views see
			// the final list.
			columnList.NumColumns = MyColumns.Count();
			columnList.Columns = MyColumns.ToArray();
			foreach (var col in columnList.Columns){
				columnList.Add(col);
			}
			return columnList;
		}

		/// <summary>
		/// Ensures a physical input has at least eight hot spots; only newly added spots are
		/// positioned, and existing ones keep their coordinates.
		/// </summary>
		static void SetupHWInputHotSpot(Column phyCol)
		{
			if (_InputSettings.PhysicalInputs[phyCol.SwitcherInputNumber.Value] != null) {
				PhysicalInput input = _InputSettings.PhysicalInputs[phyCol.SwitcherInputNumber.Value];
				if (input.HotSpots != null) {
					using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
						do {
							while (input.HotSpots.Count < 8) {
								input.AddHotSpot();
								// The angle falls by 300/7 degrees per spot from 240 degrees, so
								// spots are spread over 300 degrees; the first new spot (count 1)
								// lands at cos 240 = -0.5 and -sin 240 = 0.866, and the eighth at
								// -60 degrees gives 0.5 and 0.866.
								var angle = 240 - (input.HotSpots.Count - 1) * 42.857142857142854;
								input.HotSpots.Last().X = (float)Math.Cos(angle * Math.PI / 180);
								input.HotSpots.Last().Y = -(float)Math.Sin(angle * Math.PI / 180);
							}
						} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
					}
				}
			}
		}

		/// <summary>
		/// Makes the simulated slot for a DDR column a DdrSimulatedInput and resets its default
		/// matte and procamp.
		/// </summary>
		static void SetupColumnForDDR(Column simCol)
		{
			// When the slot holds another type, its data is read out, the slot is replaced by a
			// default DdrSimulatedInput at the same index, and the saved data is replayed into it
			// inside a change block.
			if (_InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value] as DdrSimulatedInput == null) {
				//if we are adding a column, it should be the correct type. To be 
				//safe, I am going to run SetNewData to convert the class.

				List<IBuilderLite> builders = (_InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value] as ViewModel).GetData();
				_InputSettings.RemoveFromList(simCol.SwitcherInputNumber.Value, "SimulatedInputs");
				_InputSettings.InsertDefaultItemToList(simCol.SwitcherInputNumber.Value, "SimulatedInputs", typeof(DdrSimulatedInput));
				using (var cb = new RootViewModel.ChangeBlock(_InputSettings)) {
					do {
						foreach (IBuilderLite input in builders) {
							(_InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value] as ViewModel).SetNewData(null, input, true);
							(_InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value] as ViewModel).ViewModelClass = _InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value].GetType().AssemblyQualifiedName;
						}
					} while (_InputSettings.Owner.ChangedAndSync(cb) == false);
				}
			}
			// The default matte and procamp are restored to defaults and kept out of shortcut
			// registration.
			var ddrInput = _InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value] as DdrSimulatedInput;
			if (ddrInput != null) {
				if (ddrInput.DefaultMatte != null) {
					ddrInput.DefaultMatte.RestoreDefaults(false);
					ddrInput.DefaultMatte.ExcludeFromShortcutRegistration = true;
				}
				if (ddrInput.DefaultProcamp != null) {
					ddrInput.DefaultProcamp.RestoreDefaults(false);
					ddrInput.DefaultProcamp.ExcludeFromShortcutRegistration = true;
				}
			}
			// The lower-cased column id becomes the shortcut prefix, and alpha generation is
			// switched on for the DDR input.
			_InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value].ShortcutsPrefix = simCol.Id.ToLower();
			_InputSettings.SimulatedInputs[simCol.SwitcherInputNumber.Value].GenerateAlpha = true;
		}

		#region Methods
		/// <summary>
		/// Looks up by ColumnIndex in the singleton, not in this instance, with a second lookup for
		/// the Black column's index.
		/// </summary>
		public Column GetColumn(int index)
		{
			Column col = GetColumnList().GetColumnByColumnIndex(index);
            if (col != null)
            {
                return col;
            }
            else if (index == GetColumnList().GetColumnByName("Black").ColumnIndex)
            {
                return GetColumnList().GetColumnByName("Black");
            }

            return null;
		}

		/// <summary>
		/// Returns -1 when no column has that ColumnIndex.
		/// </summary>
		public int GetSwitcherInputNumber(int columnNumber)
		{
			Column col = GetColumn(columnNumber);
			return col == null ? -1 : col.SwitcherInputNumber.Value;
		}

		public int GetAudioNum(int columnNumber)
		{
			Column col = GetColumn(columnNumber);
			return col == null ? -1 : col.AudioNum;
		}

		/// <summary>
		/// Matches a column by switcher number and type; for a physical query it also matches a
		/// simulated DDR column whose source A or B equals the number, returning the first match in
		/// collection order.
		/// </summary>
		public Column GetColumnBySwitcherInputNumber(int switcherIndex, SwitcherType switType)
		{
			return Items
				.Where(col => (col.SwitcherInputNumber == switcherIndex && col.SwitcherType == switType)
									|| ((int)switType == (int)SwitcherType.Physical &&
									col.SwitcherType == SwitcherType.Simulated &&
									col.Type == ColumnType.DDR &&
									((col.DdrSourceA.HasValue && col.DdrSourceA.Value == switcherIndex) ||
									(col.DdrSourceB.HasValue && col.DdrSourceB.Value == switcherIndex))))
				.FirstOrDefault();
		}

		/// <summary>
		/// Same search as above with the physical type fixed, so a raw DDR input number can resolve
		/// to its DDR column.
		/// </summary>
		public Column GetColumnByPhysicalIndex(int switcherIndex)
		{
			return Items
				.Where(col => (col.SwitcherInputNumber == switcherIndex && (int)col.SwitcherType == (int)SwitcherType.Physical)
									|| (col.SwitcherType == SwitcherType.Simulated &&
									col.Type == ColumnType.DDR &&
									((col.DdrSourceA.HasValue && col.DdrSourceA.Value == switcherIndex) ||
									(col.DdrSourceB.HasValue && col.DdrSourceB.Value == switcherIndex))))
				.FirstOrDefault();
		}

		/// <summary>
		/// Returns the first column whose audio numbers contain the index, or null.
		/// </summary>
		public Column GetColumnByAudioNum(int index)
		{
			return Items.Where(c => c.AudioNums.Contains(index)).FirstOrDefault();
		}

		/// <summary>
		/// Rebinds the collection change event. This may not be desireable and the switcher.columns should be watched on its own!
		/// </summary>
		public void UpdateColumn(int index)
		{
			// Raises a Reset for the whole collection rather than a per-item change, so bound
			// views refresh every item; out-of-range indexes do nothing.
			if (index >= 0 && index < this.Count) {
				var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
				OnCollectionChanged(args);
			}
		}

		/// <summary>
		/// Create Custom Short Name in column.
		/// </summary>
		public void CreateColumnShortName(int index, string newName)
		{
			// Here index is the position in the collection, not ColumnIndex; indexes at or past
			// Count are ignored.
			if (index < this.Count) {
				this.Items[index].CustomShortName = newName;
			}
		}

		/// <summary>
		/// Create Custom Long Name in column.
		/// </summary>
		public void CreateColumnLongName(int index, string newName)
		{
			if (index < this.Count) {
				this.Items[index].CustomLongName = newName;
			}
		}

		/// <summary>
		/// Counts columns of the given type in this instance.
		/// </summary>
		public int CountOfType(ColumnType ct)
		{
			int count = 0;
			foreach (Column c in this.Items) {
				if (c.Type == ct) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Unique Index of type
		/// </summary>
		public int GetIndexOfFromType(Column Col)
		{
			// Gives the column's position among singleton columns of its type, or -1 if absent;
			// the second hardware column yields 1.
			var lst_of_col_w_same_type = GetColumnList().Where(col => col.Type == Col.Type).ToList();
			int index_of_same_col = lst_of_col_w_same_type.IndexOf(Col);

			return index_of_same_col;
		}

		/// <summary>
		/// All three overloads return ColumnIndex, or -1 when no column is found.
		/// </summary>
		public int GetColumnNumber(Column col)
		{
			if (col == null) {
				return -1;
			}

			return col.ColumnIndex;
		}

		public int GetColumnNumber(string columnName)
		{
			Column col = GetColumnByName(columnName);
			if (col == null) {
				return -1;
			}
			return col.ColumnIndex;
		}

		public int GetColumnNumber(SwitcherColumn column)
		{
			// The enum value's name is used as the column name.
			return this.GetColumnNumber(column.ToString());
		}

		[System.Diagnostics.DebuggerStepThrough()]
		public Column GetColumnByName(string columnName)
		{
			// ColumnType.Count acts as a wildcard that matches any type.
			return GetColumnByName(columnName, ColumnType.Count);
		}

		public Column GetColumnByName(string columnName, ColumnType type)
		{
			// The name Sound, in any case, returns the audio column from MyColumns regardless of
			// the type filter.
			if (!String.IsNullOrEmpty(columnName)
				 && columnName.Equals("Sound", StringComparison.OrdinalIgnoreCase)) {
				return MyColumns.Where(col => col.Type == ColumnType.Audio).FirstOrDefault();
			}
			var col = columnName == null ? null : this.Items
                .Where(col =>
                (type == ColumnType.Count && col.AnswersToName(columnName))
             || (type == col.Type && col.AnswersToName(columnName))
             ).FirstOrDefault();

			// If nothing answers to black in any case, the singleton's Black column is returned,
			// so a filtered list can still resolve it.
			if (col == null && !string.IsNullOrEmpty(columnName) && columnName.Equals("black", StringComparison.OrdinalIgnoreCase)) {
				col = ColumnList.GetColumnList().GetColumnByName("Black");
			}
			return col;
		}

		public Column GetColumnByCustomLongName(string columnName)
		{
			if (String.IsNullOrEmpty(columnName))
				return null;
			// When no audio column exists, only the other columns are searched.
			Column audioCol = MyColumns.Where(col => col.Type == ColumnType.Audio).FirstOrDefault();
			// The audio column is matched first against its custom long name, ignoring case.
			if (audioCol != null && columnName.Equals(audioCol.CustomLongName, StringComparison.OrdinalIgnoreCase)) {
				return audioCol;
			}
			// The remaining columns are compared case-insensitively through lower-casing both
			// sides.
			return this.Items.Where(col => col.CustomLongName.ToLower().Equals(columnName.ToLower())).FirstOrDefault();
		}

		public Column GetColumnByCustomShortName(string columnName)
		{
			if (String.IsNullOrEmpty(columnName))
				return null;
			// Same pattern as the long-name lookup, using custom short names.
			Column audioCol = MyColumns.Where(col => col.Type == ColumnType.Audio).FirstOrDefault();
			if (audioCol != null && columnName.Equals(audioCol.CustomShortName, StringComparison.OrdinalIgnoreCase)) {
				return audioCol;
			}
			return this.Items.Where(col => col.CustomShortName.ToLower().Equals(columnName.ToLower())).FirstOrDefault();
		}

		/// <summary>
		/// Matches a switcher module id ignoring case, checking the audio column in MyColumns
		/// first; a null or empty id returns null.
		/// </summary>
		public Column GetColumnByInternalSwitcherModuleId(string int_swit_mod_name)
        {
            if (!string.IsNullOrEmpty(int_swit_mod_name))
            {
                Column audioCol = MyColumns.Where(col => col.Type == ColumnType.Audio).FirstOrDefault();
                if (audioCol != null && int_swit_mod_name.Equals(audioCol.SwitcherModuleId, StringComparison.OrdinalIgnoreCase))
                {
                    return MyColumns.Where(col => col.Type == ColumnType.Audio).FirstOrDefault();
                } else
                {
                    return this.Items.Where(col => col.SwitcherModuleId.ToLower().Equals(int_swit_mod_name.ToLower())).FirstOrDefault();
                }
            }

			return null;
		}

		/// <summary>
		/// Id comparison ignores case; a null or empty id returns null.
		/// </summary>
		public Column GetColumnById(string id)
		{
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			return this.Items.Where(col => col.Id.ToLower().Equals(id.ToLower())).FirstOrDefault();
		}

        /// <summary>
        /// Returns column with stored index on switcher
        /// </summary>
        public Column GetColumnByColumnIndex(int index)
        {
            // Returns the first column with that ColumnIndex, so -1 gives Black and -3 gives
            // Blank.
            return this.Items.Where(col => col.ColumnIndex.Equals(index)).FirstOrDefault();
        }

        /// <summary>
        /// Returns column with stored index on switcher
        /// </summary>
        public Column GetColumnByColumnIndex(string index)
        {
            // The text is converted with ControlsHelper.ToInteger before the same lookup.
            int new_ind = ControlsHelper.ToInteger(index);
            return this.Items.Where(col => col.ColumnIndex.Equals(new_ind)).FirstOrDefault();
        }

        public Column GetColumnDDRTransitionType(string int_swit_mod_name)
		{
			// Only raw DDR columns are searched, by module id ignoring case.
			return this.Items.Where(Col => Col.Type == ColumnType.RawDdr).Where(col => col.SwitcherModuleId.ToLower().Equals(int_swit_mod_name.ToLower())).FirstOrDefault();
		}

		public List<Column> GetColumnByType(ColumnType Type)
		{
			return this.Items.Where(col => col.Type == Type).ToList();
		}

		/// <summary>
		/// Get Ordered by type Column List.
		/// </summary>
		public List<Column> GetOrderedColumnByType(List<ColumnType> OrderedTypes)
		{
			// Concatenates columns type by type in the given order, keeping collection order
			// within each type; a type listed twice appears twice.
			List<Column> returnList = new List<Column>();

			foreach (ColumnType type in OrderedTypes) {
				returnList.AddRange(this.Items.Where(col => col.Type == type));
			}
			return returnList;
		}
		#endregion

		[System.Diagnostics.DebuggerStepThrough()]
		public static ColumnList GetColumnList()
		{
			// Lazy singleton: the null check is repeated inside InvokeIfNecessary so only one list
			// is built, then the list is registered with WPF collection synchronization using the
			// shared lock object.
			if (_ColumnListSingleton == null) {
				NetUtilities.InvokeIfNecessary(() => {
					if (_ColumnListSingleton == null) {
						_ColumnListSingleton = ConstructColumnList();
						BindingOperations.EnableCollectionSynchronization(_ColumnListSingleton, ColumnListLockObject);
					}
				});
			}

			return _ColumnListSingleton;
		}

		/// <summary>
		/// Returns list of ColumnList of all Column with ColumnType
		/// </summary>
		public static ColumnList GetColumnList(ColumnType ctype)
		{
			// Builds a new list holding the singleton's columns of one type, with NumColumns
			// counted; it is not registered for synchronization.
			var columnList = GetColumnList();
			var colList = new ColumnList();
			foreach (Column col in columnList) {
				if (col.Type == ctype) {
					colList.Add(col);
					colList.NumColumns++;
				}
			}
			return colList;
		}

		/* Events and EventHandlers */
		public static void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only fetches the singleton, which builds it if needed.
			ColumnList columnList = GetColumnList();
		}



        /// <summary>
        /// Maps a ColumnIndex to a tee source made of a source type and the column's position among
        /// columns of its type; the third hardware column gives PhysicalInputs with index 2.
        /// </summary>
        public static TeeSource GetTeeSourceBySwitcherNumber(int switcherNumber)
        {
            ColumnList columnList = GetColumnList();
            var column = columnList.FirstOrDefault(x => x.ColumnIndex == switcherNumber);
            if(column == null)
            {
                return null;
            }
            var list = columnList.Where(x => x.Type == column.Type).ToList();
            if (!list.Contains(column))
            {
                return null;
            }

            int switcherTypeIndex = list.IndexOf(column);

            // Colors marks an unmapped type, so column types other than the four listed return
            // null.
            TeeSourceType sourceType = TeeSourceType.Colors;

            switch (column.Type)
            {
                case ColumnType.HardwareInput:
                    sourceType = TeeSourceType.PhysicalInputs;
                    break;
                case ColumnType.DDR:
                    sourceType = TeeSourceType.SimulatedInputs;
                    break;
                case ColumnType.Network:
                    sourceType = TeeSourceType.NetworkInput;
                    break;
                case ColumnType.FrameBuffer:
                    sourceType = TeeSourceType.Previews;
					break;
            }
            if (sourceType == TeeSourceType.Colors)
            {
                return null;
            }

            return new TeeSource(sourceType, switcherTypeIndex);
        }

        /// <summary>
        /// Builds the page cache once from the configured button order, resolving each name to a
        /// column by id ignoring case; unknown names leave null entries, and an empty source makes
        /// it rebuild on every call.
        /// </summary>
        public Dictionary<int, List<Column>> GetSwitcherBtnColumnListPages()
        {
            if (SwitcherBtnPages.Count == 0)
            {
                SwitcherBtnPages = SwitcherInputs.ListOfInputSwitcherBtnOrder
                    .ToDictionary(kp => kp.Key,
                    kp => kp.Value.Select(name => GetColumnList().Where(Col => name.ToLower().Equals(Col.Id.ToLower())).FirstOrDefault()).ToList());
            }

            return SwitcherBtnPages;
        }

        /* flatten the SwitcherBtnPages dictionary */
        public List<Column> GetFlattenSwitcherBtnColumnListPages()
        {
            // Concatenates the pages in dictionary order, so a column on several pages appears
            // several times and null entries are kept.
            return GetSwitcherBtnColumnListPages()
                .SelectMany(x => x.Value)
                .ToList();
        }

        public List<Column> GetSwitcherBtnColumnListForPage(Switcher.SwitBtnPage pg, Boolean IsSimpleUI = false)
        {
            var pgDict = GetSwitcherBtnColumnListPages();
            // The page number is checked against the page count and then used as a key, so page
            // keys are expected to run from 0 upward; the cached list itself is returned.
            if (pgDict == null || (int)pg >= pgDict.Count)
                return new List<Column>();

            return pgDict[(int)pg];
        }

        /// <summary>
        /// Lists every page whose column list contains the column, casting each key to a page.
        /// </summary>
        public List<Switcher.SwitBtnPage> GetSwitBtnPagesWhereColumnExist(Column col)
        {
            List<Switcher.SwitBtnPage> listPages = new List<Switcher.SwitBtnPage>();

            foreach (var kp in GetSwitcherBtnColumnListPages())
            {
                if (kp.Value.Contains(col))
                {
                    listPages.Add((Switcher.SwitBtnPage)kp.Key);
                }
            }
            return listPages;
        }

        /// <summary>
        /// Returns the column's position on the page, or -1 when the page number is out of range or
        /// the column is not on it.
        /// </summary>
        public int GetIndexOfColumnFromPage(Switcher.SwitBtnPage pg, Column col)
        {
            var pgDict = GetSwitcherBtnColumnListPages();
            if ((int)pg < pgDict.Count)
            {
                return pgDict[(int)pg].IndexOf(col);
            }

            return -1;
        }

    }
}
