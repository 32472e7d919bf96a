/*
 * Turns named XAML ControlTemplates into switchable workspace layouts inside an ItemsControl, and
 * keeps their menu, shortcut and session state in step. The constructor merges the normal, tall
 * and app-desktop template dictionaries, builds lettered slot items and a presets submenu with
 * rendered thumbnails, and attaches shortcuts. Checking a slot, choosing a preset or picking the
 * app desktop ends in LoadTemplate, which applies the template, restores splitter sizes and
 * creates one IsoMonitorData per ContentPresenter from its Tag. Splitter handlers save sizes under
 * keys built from the slot prefix, the tall or normal mode and the splitter's order. Tall mode
 * follows the area's aspect ratio and is applied in place when the template's tags allow,
 * otherwise by reloading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Modules.UI
{
	public partial class WorkspaceManager : IsoManager
	{
		/// <summary>
		/// One Slot per letter a, b, c and so on, created in the constructor in letter order; a
		/// slot gets a matching menu item in m_slots only when it ends up with a template key.
		/// </summary>
		public List<Slot> InterfaceSlots { get; set; }
		/// <summary>
		/// Raised after the app desktop template is loaded for the screen whose multiview index is
		/// 1, and after the interface app desktop window reports that it closed.
		/// </summary>
		public EventHandler OnInterfaceApplicationDesktopSelected;
		/// <summary>
		/// Bounds of a workspace thumbnail: GetIcon and GetIconFromFile start at
		/// MaxWorkspaceIconWidth, derive the height from m_IconAspect, and shrink both when the
		/// height exceeds this value. With aspect 16/9 the height would be 45, so the box becomes
		/// 62.2 by 35.
		/// </summary>
		public const int MaxWorkspaceIconHeight = 35;
		/// <summary>
		/// Preset items compare a thumbnail's width with this value: an icon at the full width gets
		/// its name stacked above it, and a narrower one sits to the left of its name.
		/// </summary>
		public const int MaxWorkspaceIconWidth = 80;
		/// <summary>
		/// A width divided by height at or below this value counts as tall mode: a 1920 by 1080
		/// area (1.78) is tall, and a 3840 by 1080 area (3.56) is not.
		/// </summary>
		public const double MaxTallAspect = 3.2;
		private bool _isEnabled = true;
		/// <summary>
		/// Optional; HandleDwm does nothing while it is null.
		/// </summary>
		public DwmManager TheDwmManager { get; set; }
		/// <summary>
		/// Setting this pushes the value to each slot menu item; the preset items and the app
		/// desktop item keep their own state.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				_isEnabled = value;
				foreach (MenuItem item in m_slots)
				{
					item.IsEnabled = _isEnabled;
				}
			}
		}
		/// <summary>
		/// Backing value for TallMode, changed only through its setter so that a change can
		/// rearrange the current layout.
		/// </summary>
		private bool _TallMode;
		/// <summary>
		/// Rows and columns the AllGrid UniformGrid had before TryApplyTallModeInPlace first
		/// changed it, so that normal mode can be restored; cleared on each LoadTemplate because a
		/// new template builds a new grid.
		/// </summary>
		private readonly Dictionary<UniformGrid, (int Rows, int Columns)> m_NormalModeCache = new Dictionary<UniformGrid, (int Rows, int Columns)>();
		/// <summary>
		/// TopGrid's first two column widths before the tall widths were applied; null until
		/// captured, and reset together with the cache above on each template load.
		/// </summary>
		private (GridLength First, GridLength Second)? m_NormalTopGridWidths;

		/// <summary>
		/// A mode change first tries TryApplyTallModeInPlace; when the current template carries no
		/// tall tags, the slot's template is reloaded instead, which lets LoadTemplate pick a tall
		/// dictionary entry and the splitter sizes saved for the new mode. Setting the same value
		/// does nothing, so resize events that keep the mode cause no reload.
		/// </summary>
		public bool TallMode
		{
			get
			{
				return _TallMode;
			}
			set
			{
				if (_TallMode != value)
				{
					_TallMode = value;
					// No reload happens while no slot is selected, which covers the call from the
					// constructor before any template is loaded.
					if (SelectedInterfaceSlot != null
						&& !string.IsNullOrEmpty(SelectedInterfaceSlot.TemplateKey)
						&& !TryApplyTallModeInPlace(value))
					{
						LoadTemplate(keepSerializedSources: true, key: SelectedInterfaceSlot.TemplateKey);
					}
				}
			}
		}

		/// <summary>
		/// Template star sizes of the two tracks each splitter separates, captured when a different
		/// template is applied; the double-click reset and preset loads restore from here.
		/// </summary>
		private Dictionary<GridSplitter, Components.UI.Controls.Pair<double, double>> m_splitterDefaults = new Dictionary<GridSplitter, Components.UI.Controls.Pair<double, double>>();
		/// <summary>
		/// Slot menu items in letter order; the item at index i carries the tag 'a' + i.
		/// </summary>
		private List<MenuItem> m_slots = new List<MenuItem>();

		/// <summary>
		/// The ItemsControl whose Template holds the active layout.
		/// </summary>
		public ItemsControl Container
		{
			get
			{
				return m_Interface;
			}
		}

		public MenuItem AppDesktopMenuItem
		{
			get
			{
				return m_AppDesktopMenuItem;
			}
		}

		/// <summary>
		/// The slot is assigned before loading because LoadTemplate reads it back through this
		/// property. Its index is then saved in the session's workspaces section under the manager
		/// name plus "_selectedslot", which LoadSavedSlot reads at start-up.
		/// </summary>
		public Slot SelectedInterfaceSlot
		{
			get
			{
				return m_SelectedSlot;
			}
			set
			{
				m_SelectedSlot = value;
				LoadTemplate(keepSerializedSources: true, key: SelectedInterfaceSlot.TemplateKey);
				session.SetAttribute(m_Name + "_selectedslot", SelectedInterfaceIndex.ToString(), "workspaces", false);
			}
		}

		/// <summary>
		/// Position of the selected slot in InterfaceSlots, compared by reference; -1 when nothing
		/// is selected or the slot is not in the list.
		/// </summary>
		public int SelectedInterfaceIndex
		{
			get
			{
				for (int i = 0; i < InterfaceSlots.Count; i++)
				{
					if (InterfaceSlots[i] == SelectedInterfaceSlot)
					{
						return i;
					}
				}
				return -1;
			}
		}


		/// <summary>
		/// Display index compared with the active displays' MultiviewIndex: 1 for a non-multiview
		/// manager, and for a name like "multiview0" the number after the last 'w' plus 2, which
		/// here gives 2.
		/// </summary>
		private int m_MultiviewIndex { get; set; }

		private ItemsControl m_Interface;
		private MenuItem m_ContextMenu;
		private MenuItem m_PresetsMenu;
		private Slot m_SelectedSlot;
		private MenuItem m_AppDesktopMenuItem;

		private ResourceDictionary m_ResourceDictionary;
		private ResourceDictionary m_TallResourceDictionary;
		private ResourceDictionary m_AppDesktopResourceDictionary;

		private List<string> m_SortedDictionaryKeys = new List<string>();
		private List<string> m_AppDesktopTemplateKeys = new List<string>();

		/// <summary>
		/// Session store for the selected slot and the app desktop flag; splitter sizes go through
		/// GetSessionHandler directly.
		/// </summary>
		private Components.UI.Config.SessionHandler session = Components.UI.Config.SessionHandler.GetSessionHandler();

        /// <summary>
        /// These three flags are read once, when the type is first used, and are true only when the
        /// setting is exactly "true".
        /// </summary>
        public static bool ShowAppDesktop { get; private set; } = FrameWork.Versions.CLR.Access.Setting("/features/desktop_app_as_workspace").Equals("true");
		private static bool m_hideAppDesktopOnInterface { get; set; } = FrameWork.Versions.CLR.Access.Setting("/features/desktop_app_hidden_on_primary_screen").Equals("true");
		private static bool m_workspaceSwitchWarning { get; set; } = FrameWork.Versions.CLR.Access.Setting("/features/desktop_app_workspace_switch_warning").Equals("true");

		/// <summary>
		/// App desktop template key waiting for its screen to become active; LoadAppDesktop
		/// consumes it, and checking a slot discards it.
		/// </summary>
		private string m_AppDesktopTemplateKey { get; set; }

		/// <summary>
		/// Width over height used when rendering thumbnails; it scales both the icon box and the
		/// 1024-wide render surface.
		/// </summary>
		private double m_IconAspect;
		/// <summary>
		/// When true, a selection made here is forwarded to the macro system with
		/// SendShortcutToMacro. Shortcut handlers clear it before checking an item, so the
		/// selection they cause is not sent back, and OnSlotChecked sets it true again when it
		/// finishes.
		/// </summary>
		private bool m_IsSpoofingShortcuts = true;

		/// <summary>
		/// Tags that matched no switcher column, in first-seen order; the tag at position n is
		/// shown on column "bfr" + (n + 1). The list lives as long as the manager, so a tag keeps
		/// its buffer across template loads.
		/// </summary>
		private List<string> m_SourcesNotFound = new List<string>();
		/// <summary>
		/// Gate for the app desktop item, taken from the constructor argument; the menu item,
		/// shortcut selection and LoadSavedSlot all check it.
		/// </summary>
		private bool m_winVersionCheckForAppDesk = true;

		/// <summary>
		/// Manager name; it prefixes session keys, shortcut names and monitor data names, and its
		/// "multiview" or "interface" prefix selects behaviour.
		/// </summary>
		private string m_Name;

		/// <summary>
		/// Returns the key at that position in the template order built in the constructor, or null
		/// for any index outside the list, negative ones included.
		/// </summary>
		private string GetTemplateKeyAtIndex(int index)
		{
			string str = null;
			for (int i = 0; i < m_SortedDictionaryKeys.Count(); i++)
			{
				if (i == index)
				{
					str = m_SortedDictionaryKeys[i];
					break;
				}
			}
			return str;
		}

		/// <summary>
		/// Acts only when a DWM manager is present and the DWM feature is enabled: "true" and
		/// "false" force the state, "auto" turns it on only for a full-screen layout, and any other
		/// value leaves it as it is.
		/// </summary>
		private void HandleDwm(bool isFullScreenPreview)
		{
			if (TheDwmManager != null
			    && FrameWork.Versions.CLR.Access.Setting("/dwm_manager/is_enabled") == "true")
			{
				string enableDwmSetting = FrameWork.Versions.CLR.Access.Setting("/dwm_manager/enable_dwm");

				if (enableDwmSetting == "true")
				{
					TheDwmManager.SetDwm(true);
				}
				else if (enableDwmSetting == "false")
				{
					TheDwmManager.SetDwm(false);
				}
				else if (enableDwmSetting == "auto")
				{
					TheDwmManager.SetDwm(isFullScreenPreview);
				}
			}
		}

		/// <summary>
		/// Applies the template named by key to the interface area and rebuilds the selected slot's
		/// monitor data. With keepSerializedSources true, saved splitter sizes are restored and
		/// each monitor keeps its saved source where that is still valid. With false, used by
		/// preset loads, splitters return to the template defaults and every pane is mapped from
		/// its Tag. SelectedInterfaceSlot must be set and m_Interface must already have a template.
		/// </summary>
		private void LoadTemplate(bool keepSerializedSources, string key)
		{
			// New template instances get new grids, so cached normal-mode values from the previous
			// layout must not be reused.
			m_NormalModeCache.Clear();
			m_NormalTopGridWidths = null;
			ControlTemplate template = null;
			// Lookup order: the tall variant when in tall mode and one exists, then the app
			// desktop dictionary, then the merged normal dictionary.
			if (TallMode && m_TallResourceDictionary != null && m_TallResourceDictionary.Contains(key))
			{
				template = m_TallResourceDictionary[key] as ControlTemplate;
			}
			else if (m_AppDesktopResourceDictionary != null && m_AppDesktopResourceDictionary.Contains(key))
			{
				template = m_AppDesktopResourceDictionary[key] as ControlTemplate;
			}
			else
			{
				template = m_ResourceDictionary[key] as ControlTemplate;
			}

			// Nothing to apply; the current layout and monitor data stay as they are.
			if (template == null)
			{
				return;
			}
			
			// When the same template is applied again, the visual tree is kept with its current,
			// possibly dragged, track sizes, so splitter defaults are captured only for a new
			// template.
			bool isSameTemplate = m_Interface.Template == template;
			// Presenters are collected from the outgoing template before it is replaced, so that
			// their data can still be cleared below.
			List<ContentPresenter> allCPs = Components.UI.Controls.ControlsHelper.FindAllChildren<ContentPresenter>(m_Interface.Template.FindName("TopGrid", m_Interface) as Grid).ToList();
			// A preset load discards the old panes' data rather than carrying it forward.
			if (!keepSerializedSources)
			{
				foreach (ContentPresenter cp in allCPs)
				{
					if (cp.Content is Components.UI.IsoMonitors.IsoMonitorData isoMonitorData)
					{
						isoMonitorData.ClearData();
					}
				}
			}
			
			// ApplyTemplate builds the visual tree now, so FindName below finds TopGrid without
			// waiting for a layout pass.
			m_Interface.Template = template;
			m_Interface.ApplyTemplate();

			// The previous monitor data list is cleaned up before a new empty one replaces it.
			if (SelectedInterfaceSlot.IsoDataList != null)
			{
				foreach (Components.UI.IsoMonitors.IsoMonitorData data in SelectedInterfaceSlot.IsoDataList)
				{
					data.Cleanup();
				}
			}

			Grid topGrid = m_Interface.Template.FindName("TopGrid", m_Interface) as Grid;
			topGrid.SnapsToDevicePixels = true;
			SelectedInterfaceSlot.IsoDataList = new ObservableCollection<Components.UI.IsoMonitors.IsoMonitorData>();

			// i is the splitter's position in FindAllChildren order. Saved sizes are keyed by it,
			// so adding or reordering splitters in a template shifts which saved pair each
			// splitter gets.
			int i = 0;
			foreach (GridSplitter splitter in Components.UI.Controls.ControlsHelper.FindAllChildren<GridSplitter>(topGrid))
			{
				// Removing before adding keeps a single subscription per handler when the same
				// splitter object is visited again after the same template is re-applied.
				splitter.DragDelta -= OnGridSplitterDragDelta;
				splitter.DragDelta += OnGridSplitterDragDelta;

				splitter.DragCompleted -= OnSplitterDragCompleted;
				splitter.DragCompleted += OnSplitterDragCompleted;

				splitter.MouseDoubleClick -= OnSplitterRequestDefaults;
				splitter.MouseDoubleClick += OnSplitterRequestDefaults;

				// Keys look like SavePrefix + "splitter_first_tall_2" for the third splitter in
				// tall mode, so each slot and each mode keeps its own sizes.
				string tallKey = TallMode ? "tall" : "normal";
				string serializedFirstSize = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute(
					SelectedInterfaceSlot.SavePrefix + "splitter_first_" + tallKey + "_" + i, "workspace_splitters");
				string serializedSecondSize = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute(
					SelectedInterfaceSlot.SavePrefix + "splitter_second_" + tallKey + "_" + i, "workspace_splitters");

				// -1 marks "no saved size"; both halves must be present, and only non-negative
				// values are applied.
				double firstSize = -1d;
				double secondSize = -1d;

				Grid parentGrid = splitter.Parent as Grid;

				if (!string.IsNullOrEmpty(serializedFirstSize) && !string.IsNullOrEmpty(serializedSecondSize))
				{
					Framework.UI.FixedConvert.ToDoubleTry(serializedFirstSize, ref firstSize);
					Framework.UI.FixedConvert.ToDoubleTry(serializedSecondSize, ref secondSize);
				}
				
				// A column splitter is one that resizes columns, or resizes automatically while
				// stretched vertically. A right-aligned splitter resizes its own column and the
				// next one; otherwise the pair is the column before it and its own, so a
				// left-aligned splitter in column 2 sizes columns 1 and 2.
				if (splitter.ResizeDirection == GridResizeDirection.Columns || (splitter.ResizeDirection == GridResizeDirection.Auto && splitter.VerticalAlignment == VerticalAlignment.Stretch))
				{
					int col = splitter.HorizontalAlignment == HorizontalAlignment.Right ? Grid.GetColumn(splitter) : Grid.GetColumn(splitter) - 1;
					// Skips splitters whose pair would fall outside the parent's column list.
					if (parentGrid != null && parentGrid.ColumnDefinitions.Count() > col + 1 && col >= 0)
					{
						if (!isSameTemplate)
						{
							m_splitterDefaults[splitter] = new Components.UI.Controls.Pair<double, double>(parentGrid.ColumnDefinitions[col].Width.Value, parentGrid.ColumnDefinitions[col + 1].Width.Value);
						}

						// Saved sizes are applied as star values only when both exist, and a
						// preset load replaces them with the template defaults instead; with no
						// saved pair, the template's sizes stay untouched.
						if (firstSize >= 0 && secondSize >= 0)
						{
							parentGrid.ColumnDefinitions[col].Width = keepSerializedSources ? new GridLength(firstSize, GridUnitType.Star) : new GridLength(m_splitterDefaults[splitter].First, GridUnitType.Star);
							parentGrid.ColumnDefinitions[col + 1].Width = keepSerializedSources ? new GridLength(secondSize, GridUnitType.Star) : new GridLength(m_splitterDefaults[splitter].Second, GridUnitType.Star);
						}
					}
				}
				else
				{
					// Row splitters mirror the column rule: a bottom-aligned splitter pairs its
					// own row with the next one, and any other pairs the row above with its own.
					int row = splitter.VerticalAlignment == VerticalAlignment.Bottom ? Grid.GetRow(splitter) : Grid.GetRow(splitter) - 1;
					if (parentGrid != null && parentGrid.RowDefinitions.Count() > row + 1 && row >= 0) 
					{
						if (!isSameTemplate)
						{
							m_splitterDefaults[splitter] = new Components.UI.Controls.Pair<double, double>(parentGrid.RowDefinitions[row].Height.Value, parentGrid.RowDefinitions[row + 1].Height.Value);
						}

						if (firstSize >= 0 && secondSize >= 0)
						{
							parentGrid.RowDefinitions[row].Height = keepSerializedSources ? new GridLength(firstSize, GridUnitType.Star) : new GridLength(m_splitterDefaults[splitter].First, GridUnitType.Star);
							parentGrid.RowDefinitions[row + 1].Height = keepSerializedSources ? new GridLength(secondSize, GridUnitType.Star) : new GridLength(m_splitterDefaults[splitter].Second, GridUnitType.Star);
						}
					}
				}

				i++;
			}

			i = 0;

			// A layout with exactly one presenter is treated as full screen, both for DWM and for
			// each monitor's flags below.
			bool isFullScreen = Components.UI.Controls.ControlsHelper.FindAllChildren<ContentPresenter>(topGrid).Count() == 1;

			HandleDwm(Components.UI.Controls.ControlsHelper.FindAllChildren<ContentPresenter>(topGrid).Count() == 1);

			// Recounted below: one for each Iso pane that is not a full-screen timecode display.
			m_MonitorsToLoad = 0;

			// Presenters are walked in tree order, except for the "ME Follow" layout, which
			// SortContent reorders; i follows that order and becomes part of each monitor's name.
			List<ContentPresenter> contentControls = Components.UI.Controls.ControlsHelper.FindAllChildren<ContentPresenter>(topGrid).ToList();
			SortContent(key, ref contentControls);
			foreach (ContentPresenter cp in contentControls)
			{
				cp.SnapsToDevicePixels = true;

				// Named from the manager name, the slot's save prefix and the pane's position, so
				// a pane's data depends on where it sits in the sorted list.
				Components.UI.IsoMonitors.IsoMonitorData data = new Components.UI.IsoMonitors.IsoMonitorData(m_Name + "_" + SelectedInterfaceSlot.SavePrefix + i);
				Components.UI.Switcher.Column column = null;

				// An image path survives only in Image mode.
				if (data.IsoMode != Components.UI.IsoMonitors.IsoMode.Image)
				{
					data.ImagePath = null;
				}

				// Scope panes are recognised by their Tag, and their setup always comes from the
				// Tag rather than from saved data.
				bool isScopesWorkspace = "waveform".Equals(cp.Tag) || "vectorscope".Equals(cp.Tag) || "preview_scopes".Equals(cp.Tag);

				// Both fallbacks below reset the pane to following Program with bus defaults;
				// scope panes and preset loads skip this check because their data is rebuilt from
				// the Tag anyway.
				if (!isScopesWorkspace && keepSerializedSources)
				{
					// check if data is correct with what is available on the switcher on this slot
					if (data.IsoMode == Components.UI.IsoMonitors.IsoMode.Iso && data.BusFollowing == Components.UI.IsoMonitors.IsoBus.None && data.IsoSource != Components.UI.IsoMonitors.IsoSource.Clean_Feed && data.IsoSource != Components.UI.IsoMonitors.IsoSource.Custom && 
					    data.SwitcherIoIndex >= 0 && Components.UI.Switcher.ColumnList.GetColumnList().GetColumn(data.SwitcherIoIndex) == null)
					{
						data.ClearData();
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.Program;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.BusDefaults;
					}

					// make sure the picture still exists
					if (data.IsoMode == Components.UI.IsoMonitors.IsoMode.Image && !File.Exists(data.ImagePath))
					{
						data.ClearData();
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.Program;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.BusDefaults;
					}
				}

				// if the workspace is set up for isos and the isos are all on the VideoPath setting or none exist
				// then we can clear iso settings and use dynamic workspaces
				bool shouldMapBusWorkspace = isScopesWorkspace || (!keepSerializedSources ||
				(data.IsoMode == Components.UI.IsoMonitors.IsoMode.Iso && data.SwitcherIoIndex < 0 && data.BusFollowing == Components.UI.IsoMonitors.IsoBus.None && data.IsoSource != Components.UI.IsoMonitors.IsoSource.Custom && data.ImagePath == null));
				// Tag mapping runs for scope panes, for preset loads, for panes whose saved data
				// names no specific source, and for every pane when both dynamic workspaces and
				// context I/O changes are switched off; other panes keep their saved source.
				if (shouldMapBusWorkspace ||
				    (FrameWork.Versions.CLR.Access.Setting("/features/dynamic_workspaces").Equals("false") && FrameWork.Versions.CLR.Access.Setting("/features/iso_context_io_change").Equals("false")))
				{
					if (cp.Tag != null && cp.Tag is String)
					{
						// The Tag is first tried as a switcher column name; if no such column
						// exists, ddr3 and gfx1, and ddr4 and gfx2, stand in for each other,
						// compared without regard to case.
						column = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName(cp.Tag as String);
						if (column == null)
						{
							if (string.Equals("ddr3", (cp.Tag as string), StringComparison.OrdinalIgnoreCase)) {
								column = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName("gfx1");
							}
							else if (string.Equals("ddr4", (cp.Tag as string), StringComparison.OrdinalIgnoreCase)) {
								column = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName("gfx2");
							}
							else if (string.Equals("gfx1", (cp.Tag as string), StringComparison.OrdinalIgnoreCase)) {
								column = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName("ddr3");
							}
							else if (string.Equals("gfx2", (cp.Tag as string), StringComparison.OrdinalIgnoreCase)) {
								column = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName("ddr4");
							}
						}
					}

					// Mapped panes start from cleared data, while the settings-forced path only
					// resets the source.
					if (shouldMapBusWorkspace)
					{
						data.ClearData();
					}
					else
					{
						data.ResetSource();
					}

					// The first matching branch wins: scope tags, bus tags, colour tags starting
					// with "#", "clock", a matched column, and finally a buffer column for any
					// unknown tag.
					if ("waveform".Equals(cp.Tag))
					{
						data.ClearData();
						data.ScopeType = Components.UI.IsoMonitors.ScopeType.Waveform;
					}
					else if ("vectorscope".Equals(cp.Tag))
					{
						data.ClearData();
						data.ScopeType = Components.UI.IsoMonitors.ScopeType.Vectorscope;
					}
					else if ("preview_scopes".Equals(cp.Tag))
					{
						data.ClearData();
						data.ScopeType = Components.UI.IsoMonitors.ScopeType.Both;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.Preview;
					}
					else if ("program".Equals(cp.Tag))
					{
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.Program;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.BusDefaults;
					}
					else if ("program_no_vu".Equals(cp.Tag))
					{
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.Program;
						data.HasVuMeters = false;
						data.HasNoVU = true;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.BusDefaults;
					}
					else if ("preview".Equals(cp.Tag))
					{
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.Preview;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.Preview;
					}
					else if ("me_preview".Equals(cp.Tag))
					{
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.ME_Preview;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.MEPreview;
					}
					else if ("me_follow".Equals(cp.Tag))
					{
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.ME_Follow;
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.MEFollow;
					}
					else if ((cp.Tag is string && ((cp.Tag as string).StartsWith("#"))))
					{
						// The text after "#" must name a member of both IsoBus and IsoColorGroup;
						// it sets the followed bus and, as the colour group's numeric value, the
						// source index.
						data.BusFollowing = (Components.UI.IsoMonitors.IsoBus) Enum.Parse(typeof(Components.UI.IsoMonitors.IsoBus), (cp.Tag as string).Replace("#", ""));
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.BusColors;
						data.IsoSourceIndex = (int) Enum.Parse(typeof (Components.UI.IsoMonitors.IsoColorGroup), (cp.Tag as string).Replace("#", ""));
					}
					else if ("clock".Equals(cp.Tag))
					{
						data.IsoMode = Components.UI.IsoMonitors.IsoMode.Clock;
						data.ScopeType = Components.UI.IsoMonitors.ScopeType.None;
					}
					else if (column != null)
					{
						data.IsoSource = Components.UI.IsoMonitors.IsoSource.IoIndex;
						data.IsoSourceIndex = column.ColumnIndex;
						data.SwitcherIoIndex = column.ColumnIndex;
						data.ScopeType = Components.UI.IsoMonitors.ScopeType.None;
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.None;
					}
					else
					{
						// Unknown tags get buffer columns in first-seen order: the first new tag
						// maps to "bfr1", the second to "bfr2", and a tag seen before reuses its
						// earlier number.
						int currentIndex = 0;
						if (m_SourcesNotFound.Contains(cp.Tag))
						{
							currentIndex = m_SourcesNotFound.IndexOf((string)cp.Tag) + 1;
						}
						else
						{
							currentIndex = m_SourcesNotFound.Count() + 1;
							m_SourcesNotFound.Add(cp.Tag as string);
						}
						Components.UI.Switcher.Column bcolumn = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName("bfr" + currentIndex);

						data.IsoSource = Components.UI.IsoMonitors.IsoSource.IoIndex;
						data.IsoSourceIndex = bcolumn.ColumnIndex;
						data.SwitcherIoIndex = bcolumn.ColumnIndex;
						data.ScopeType = Components.UI.IsoMonitors.ScopeType.None;
						data.BusFollowing = Components.UI.IsoMonitors.IsoBus.None;
					}
				}
				else if (isFullScreen && key.Equals("WorkspaceFullScreen") && (cp.Tag as string).Equals("program_no_vu"))
				{
					// When saved data is kept, a full-screen "WorkspaceFullScreen" layout still
					// hides the VU meters on its "program_no_vu" pane.
					data.HasNoVU = true;
				}

				if (data.IsoMode == Components.UI.IsoMonitors.IsoMode.Iso
				    && !data.IsFullScreenTimecode)
				{
					m_MonitorsToLoad++;
				}

				data.IsFullScreen = isFullScreen;

				// Full-screen panes whose data was mapped from the Tag drop tally borders;
				// full-screen panes with kept user data leave them as saved.
				if (data.IsFullScreen && shouldMapBusWorkspace)
				{
					data.HasTallyBorders = false;
				}

				// The same object is stored on the slot and shown by the presenter through the
				// ItemsControl's ItemTemplate.
				SelectedInterfaceSlot.IsoDataList.Add(data);
				cp.Content = data;
				cp.ContentTemplate = m_Interface.ItemTemplate;
				i++;
			}

			// A template loaded from the normal dictionary may still carry tall tags, so tall
			// adjustments are applied after every load in tall mode. The caches were cleared at
			// the start, so the normal values captured now belong to this template.
			if (TallMode)
			{
				TryApplyTallModeInPlace(true);
			}
		}

		/// <summary>
		/// Reads "Key=Value" pairs separated by ';' from a grid Tag, so "TallRows=3;TallColumns=2"
		/// gives (3, 2). Pairs without exactly one '=' are skipped, and a later duplicate key
		/// overrides an earlier one. Returns null when "TallRows=" is absent or either count is
		/// missing, unparseable or not positive.
		/// </summary>
		private static (int Rows, int Columns)? ParseTallModeTag(string tag)
		{
			if (string.IsNullOrEmpty(tag) || !tag.Contains("TallRows="))
			{
				return null;
			}

			int tallRows = 0;
			int tallColumns = 0;
			foreach (string part in tag.Split(';'))
			{
				string[] kv = part.Split('=');
				if (kv.Length != 2)
				{
					continue;
				}
				if (kv[0].Trim() == "TallRows")
				{
					int.TryParse(kv[1].Trim(), out tallRows);
				}
				if (kv[0].Trim() == "TallColumns")
				{
					int.TryParse(kv[1].Trim(), out tallColumns);
				}
			}

			if (tallRows <= 0 || tallColumns <= 0)
			{
				return null;
			}

			return (tallRows, tallColumns);
		}

		/// <summary>
		/// Returns the first NormalCount value in the same Tag format, such as 4 for
		/// "TallRows=3;TallColumns=2;NormalCount=4". It returns 0 when the tag is empty, the key is
		/// missing or the value does not parse, which TryApplyTallModeInPlace treats as "hide
		/// nothing".
		/// </summary>
		private static int ParseNormalCount(string tag)
		{
			if (string.IsNullOrEmpty(tag))
			{
				return 0;
			}

			foreach (string part in tag.Split(';'))
			{
				string[] kv = part.Split('=');
				if (kv.Length == 2 && kv[0].Trim() == "NormalCount")
				{
					int count;
					int.TryParse(kv[1].Trim(), out count);
					return count;
				}
			}

			return 0;
		}

		/// <summary>
		/// Reads the TallCol0 and TallCol1 star weights from the TopGrid Tag, so
		/// "TallCol0=2;TallCol1=1" gives (2, 1), a two-to-one split. Returns null unless
		/// "TallCol0=" appears and both values end up positive.
		/// </summary>
		private static (double TallCol0, double TallCol1)? ParseTallColTag(string tag)
		{
			if (string.IsNullOrEmpty(tag) || !tag.Contains("TallCol0="))
			{
				return null;
			}

			double tallCol0 = 0d;
			double tallCol1 = 0d;
			foreach (string part in tag.Split(';'))
			{
				string[] kv = part.Split('=');
				if (kv.Length != 2)
				{
					continue;
				}
				if (kv[0].Trim() == "TallCol0")
				{
					Framework.UI.FixedConvert.ToDoubleTry(kv[1].Trim(), ref tallCol0);
				}
				if (kv[0].Trim() == "TallCol1")
				{
					Framework.UI.FixedConvert.ToDoubleTry(kv[1].Trim(), ref tallCol1);
				}
			}

			if (tallCol0 <= 0d || tallCol1 <= 0d)
			{
				return null;
			}

			return (tallCol0, tallCol1);
		}

		/// <summary>
		/// Rearranges the loaded layout for tall or normal mode without reloading, driven entirely
		/// by tags in the template. Returns false, so the TallMode setter reloads, when there is no
		/// TopGrid, no UniformGrid named AllGrid, or AllGrid's Tag has no valid tall row and column
		/// counts. Otherwise it resizes AllGrid, shows or hides extra panes, restacks
		/// ProgramPreviewGrid and reweights TopGrid's columns where their tags allow, and returns
		/// true.
		/// </summary>
		private bool TryApplyTallModeInPlace(bool tallMode)
		{
			Grid topGrid = (m_Interface?.Template?.FindName("TopGrid", m_Interface) as Grid);
			if (topGrid == null)
			{
				return false;
			}

			UniformGrid allGrid = topGrid.FindName("AllGrid") as UniformGrid;
			if (allGrid == null)
			{
				return false;
			}

			var parsed = ParseTallModeTag(allGrid.Tag as string);
			if (parsed == null)
			{
				return false;
			}

			// Normal dimensions are captured the first time this grid is seen, before any tall
			// change, so switching back restores the template's own values.
			if (!m_NormalModeCache.ContainsKey(allGrid))
			{
				m_NormalModeCache[allGrid] = (allGrid.Rows, allGrid.Columns);
			}

			if (tallMode)
			{
				allGrid.Rows = parsed.Value.Rows;
				allGrid.Columns = parsed.Value.Columns;
			}
			else
			{
				// Restore normal mode grid dimensions
				var (normalRows, normalCols) = m_NormalModeCache[allGrid];
				allGrid.Rows = normalRows;
				allGrid.Columns = normalCols;
			}

			// Hide/show panes beyond NormalCount
			int normalCount = ParseNormalCount(allGrid.Tag as string);
			// Children after the first NormalCount are visible only in tall mode: with
			// NormalCount=4 and six children, the fifth and sixth collapse in normal mode.
			if (normalCount > 0)
			{
				List<UIElement> children = allGrid.Children.OfType<UIElement>().ToList();
				for (int i = normalCount; i < children.Count; i++)
				{
					children[i].Visibility = tallMode ? Visibility.Visible : Visibility.Collapsed;
				}
			}

			// Swap ProgramPreviewGrid row/column layout
			var ppg = topGrid.FindName("ProgramPreviewGrid") as Grid;
			// ProgramPreviewGrid needs valid tall counts in its Tag only as a marker. Tall mode
			// stacks program above preview in two equal rows, and normal mode puts preview on the
			// left and program on the right in two equal columns.
			if (ppg != null && ParseTallModeTag(ppg.Tag as string) != null)
			{
				ContentPresenter programCP = ppg.Children.OfType<ContentPresenter>()
					.FirstOrDefault(cp => "program".Equals(cp.Tag as string));
				ContentPresenter previewCP = ppg.Children.OfType<ContentPresenter>()
					.FirstOrDefault(cp => "preview".Equals(cp.Tag as string));

				if (tallMode)
				{
					ppg.RowDefinitions.Clear();
					ppg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
					ppg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
					ppg.ColumnDefinitions.Clear();

					if (programCP != null) { Grid.SetRow(programCP, 0); Grid.SetColumn(programCP, 0); }
					if (previewCP != null) { Grid.SetRow(previewCP, 1); Grid.SetColumn(previewCP, 0); }
				}
				else
				{
					ppg.RowDefinitions.Clear();
					ppg.ColumnDefinitions.Clear();
					ppg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
					ppg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

					if (previewCP != null) { Grid.SetRow(previewCP, 0); Grid.SetColumn(previewCP, 0); }
					if (programCP != null) { Grid.SetRow(programCP, 0); Grid.SetColumn(programCP, 1); }
				}
			}

			// Adjust TopGrid column widths
			var colWidths = ParseTallColTag(topGrid.Tag as string);
			if (colWidths != null && topGrid.ColumnDefinitions.Count >= 2)
			{
				// The original widths are saved once per template load, so that the tall weights
				// can be undone.
				if (!m_NormalTopGridWidths.HasValue)
				{
					m_NormalTopGridWidths = (topGrid.ColumnDefinitions[0].Width, topGrid.ColumnDefinitions[1].Width);
				}

				if (tallMode)
				{
					topGrid.ColumnDefinitions[0].Width = new GridLength(colWidths.Value.TallCol0, GridUnitType.Star);
					topGrid.ColumnDefinitions[1].Width = new GridLength(colWidths.Value.TallCol1, GridUnitType.Star);
				}
				else
				{
					topGrid.ColumnDefinitions[0].Width = m_NormalTopGridWidths.Value.First;
					topGrid.ColumnDefinitions[1].Width = m_NormalTopGridWidths.Value.Second;
				}
			}

			return true;
		}

		/// <summary>
		/// Re-evaluates tall mode on every resize; a missing or zero height is ignored so that it
		/// is never divided by.
		/// </summary>
		private void OnInterfaceAreaSizeChanged(object sender, SizeChangedEventArgs args)
		{
			if (m_Interface == null || double.IsNaN(m_Interface.ActualHeight) || m_Interface.ActualHeight <= 0)
			{
				return;
			}
			TallMode = m_Interface.ActualWidth / m_Interface.ActualHeight <= MaxTallAspect;
		}

		/// <summary>
		/// For the "ME Follow" layout, compared without regard to case, the list becomes exactly
		/// the panes tagged me_preview, me_follow, preview and program, in that order, and panes
		/// with other tags are left out. Any other key leaves the list unchanged.
		/// </summary>
		private void SortContent(string key, ref List<ContentPresenter> ListOfContent)
		{
			if(String.Compare(key, "ME Follow", true) == 0)
			{
				List<ContentPresenter> SortedList = new List<ContentPresenter>();
				SortedList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "me_preview"));
				SortedList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "me_follow"));
				SortedList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "preview"));
				SortedList.Add(ListOfContent.FirstOrDefault(c => (string)c.Tag == "program"));
				ListOfContent = new List<ContentPresenter>(SortedList);
			}
		}

		/// <summary>
		/// A double-click resets the clicked splitter's two tracks to the sizes captured from its
		/// template and saves them under the same keys LoadTemplate reads. The index is found by
		/// walking the splitters in the same order LoadTemplate used; a splitter without captured
		/// defaults is left alone.
		/// </summary>
		private void OnSplitterRequestDefaults(object sender, MouseButtonEventArgs e)
		{
			GridSplitter requestSplitter = sender as GridSplitter;
			int i = 0;
			foreach (GridSplitter splitter in Components.UI.Controls.ControlsHelper.FindAllChildren<GridSplitter>(m_Interface.Template.FindName("TopGrid", m_Interface) as Grid))
			{
				if (requestSplitter == splitter)
				{
					Grid parentGrid = splitter?.Parent as Grid;
					string tallKey = TallMode ? "tall" : "normal";
					if (parentGrid != null)
					{
						if (splitter.ResizeDirection == GridResizeDirection.Columns || (splitter.ResizeDirection == GridResizeDirection.Auto && splitter.VerticalAlignment == VerticalAlignment.Stretch))
						{
							int col = splitter.HorizontalAlignment == HorizontalAlignment.Right ? Grid.GetColumn(splitter) : Grid.GetColumn(splitter) - 1;
							if (parentGrid.ColumnDefinitions.Count() > col + 1 && col >= 0 && m_splitterDefaults.ContainsKey(splitter))
							{
								parentGrid.ColumnDefinitions[col].Width = new GridLength(m_splitterDefaults[splitter].First, GridUnitType.Star);
								parentGrid.ColumnDefinitions[col + 1].Width = new GridLength(m_splitterDefaults[splitter].Second, GridUnitType.Star);

								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + tallKey + "_" + i, parentGrid.ColumnDefinitions[col].Width.Value.ToString(), "workspace_splitters", false);
								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + tallKey + "_" + i, parentGrid.ColumnDefinitions[col + 1].Width.Value.ToString(), "workspace_splitters", false);
							}
						}
						else
						{

							int row = splitter.VerticalAlignment == VerticalAlignment.Bottom ? Grid.GetRow(splitter) : Grid.GetRow(splitter) - 1;
							if (parentGrid.RowDefinitions.Count() > row + 1 && row >= 0 && m_splitterDefaults.ContainsKey(splitter))
							{
								parentGrid.RowDefinitions[row].Height = new GridLength(m_splitterDefaults[splitter].First, GridUnitType.Star);
								parentGrid.RowDefinitions[row + 1].Height = new GridLength(m_splitterDefaults[splitter].Second, GridUnitType.Star);

								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + tallKey + "_" + i, parentGrid.RowDefinitions[row].Height.Value.ToString(), "workspace_splitters", false);
								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + tallKey + "_" + i, parentGrid.RowDefinitions[row + 1].Height.Value.ToString(), "workspace_splitters", false);
							}
						}
					}
				}
				i++;
			}

			// Queued at Background priority so the parent recomputes monitor sizes after the new
			// track sizes have been laid out.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {m_Parent.ProcessMonitorsSizeChange(); }));
		}

		/// <summary>
		/// Saves the dragged splitter's two track sizes once the drag ends. The GridSplitter has
		/// already resized them, so only saving happens here. Keys and track choice follow
		/// LoadTemplate, so the sizes return on the next load in the same mode.
		/// </summary>
		private void OnSplitterDragCompleted(object sender, DragCompletedEventArgs e)
		{
			GridSplitter changeSizeSplitter = sender as GridSplitter;
			Grid topGrid = m_Interface.Template.FindName("TopGrid", m_Interface) as Grid;
			int i = 0;
			foreach (GridSplitter splitter in Components.UI.Controls.ControlsHelper.FindAllChildren<GridSplitter>(topGrid))
			{
				if (changeSizeSplitter == splitter)
				{
					Grid parentGrid = splitter?.Parent as Grid;
					string tallKey = TallMode ? "tall" : "normal";
					if (parentGrid != null)
					{
						if (splitter.ResizeDirection == GridResizeDirection.Columns || (splitter.ResizeDirection == GridResizeDirection.Auto && splitter.VerticalAlignment == VerticalAlignment.Stretch))
						{
							int col = splitter.HorizontalAlignment == HorizontalAlignment.Right ? Grid.GetColumn(splitter) : Grid.GetColumn(splitter) - 1;
							if (parentGrid.ColumnDefinitions.Count() > col + 1 && col >= 0)
							{
								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + tallKey + "_" + i, parentGrid.ColumnDefinitions[col].Width.Value.ToString(), "workspace_splitters", false);
								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + tallKey + "_" + i, parentGrid.ColumnDefinitions[col + 1].Width.Value.ToString(), "workspace_splitters", false);
							}
						}
						else
						{
							int row = splitter.VerticalAlignment == VerticalAlignment.Bottom ? Grid.GetRow(splitter) : Grid.GetRow(splitter) - 1;
							if (parentGrid.RowDefinitions.Count() > row + 1 && row >= 0) 
							{
								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_first_" + tallKey + "_" + i, parentGrid.RowDefinitions[row].Height.Value.ToString(), "workspace_splitters", false);
								Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(SelectedInterfaceSlot.SavePrefix + "splitter_second_" + tallKey + "_" + i, parentGrid.RowDefinitions[row + 1].Height.Value.ToString(), "workspace_splitters", false);
							}
						}
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Sets up the template dictionaries, the template order, slot items, presets and
		/// shortcuts. A numSlots below zero means one slot per template in the merged dictionary. A
		/// failing built-in or user dictionary only posts a temporary notification; the app desktop
		/// dictionary is not guarded.
		/// </summary>
		public WorkspaceManager(ItemsControl interfaceArea, MenuItem contextMenu, double iconAspect, string name, string displayName, IEnumerable<Uri> templateResourcesUris, DwmManager dwmManager, int numSlots, IEnumerable<Uri> userTemplatesUris = null, IEnumerable<Uri> tallResourcesUris = null, Uri appDesktopUri = null, bool winVersionCheckForAppDesk = true)
		{
			// On these product types, the session's new-session marker is set to 2 and saved
			// unless it is 0.
			if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusMetirioMini ||
			    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusVerdiMini ||
			    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusMetirio4K ||
			    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusVerdi4K ||
			    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusVerdiMiniGFX)
			{
				if (session.GetAttribute("value", "mini4k_is_new_session") != "0") //only case where it equals 0 is when they switch to enabling multiview
				{
					session.SetAttribute("value", "2", "mini4k_is_new_session", false);
					session.SaveSession();
				}
			}

			// For "multiview3", the text after the last 'w' is "3", which gives index 5.
			if (name.StartsWith("multiview"))
			{
				m_MultiviewIndex = int.Parse(name.Substring(name.LastIndexOf('w') + 1)) + 2;
			}
			else
			{
				m_MultiviewIndex = 1;
			}

			if (userTemplatesUris == null)
			{
				userTemplatesUris = Enumerable.Empty<Uri>();
			}

			if (tallResourcesUris == null)
			{
				tallResourcesUris = Enumerable.Empty<Uri>();
			}
			
			// Initial mode is taken from the area's current size; no template is reloaded because
			// no slot is selected yet.
			if (!double.IsNaN(interfaceArea.ActualHeight) && interfaceArea.ActualHeight > 0)
			{
				TallMode = interfaceArea.ActualWidth / interfaceArea.ActualHeight <= MaxTallAspect;
			}
			interfaceArea.SizeChanged += OnInterfaceAreaSizeChanged;
			
			TheDwmManager = dwmManager;

			m_Interface = interfaceArea;
			m_ContextMenu = contextMenu;
			InterfaceSlots = new List<Slot>();
			m_Name = name;
			m_ResourceDictionary = new ResourceDictionary();
			m_TallResourceDictionary = new ResourceDictionary();
			m_AppDesktopResourceDictionary = new ResourceDictionary();
			m_winVersionCheckForAppDesk = winVersionCheckForAppDesk;

			// Built-in and user templates are merged into one dictionary. AppendResourceDictionary
			// keeps the first entry for a key, so a built-in template shadows a user template with
			// the same name.
			foreach (Uri uri in templateResourcesUris.Concat(userTemplatesUris))
			{
				try
				{
					ResourceDictionary dict = new ResourceDictionary() { Source = uri };
					AppendResourceDictionary(m_ResourceDictionary, dict);
				}
				catch
				{
					Components.UI.Config.NotificationSystem.Instance.AddMessage("There was an error loading one or more user workspace templates.", Components.UI.Config.PriorityLevel.Temporary);
				}
			}

			// Tall variants live in their own dictionary, and LoadTemplate chooses them only in
			// tall mode.
			foreach (Uri uri in tallResourcesUris)
			{
				try
				{
					ResourceDictionary dict = new ResourceDictionary() { Source = uri };
					AppendResourceDictionary(m_TallResourceDictionary, dict);
				}
				catch
				{
					Components.UI.Config.NotificationSystem.Instance.AddMessage("There was an error loading one or more user workspace templates.", Components.UI.Config.PriorityLevel.Temporary);
				}
			}

			if (appDesktopUri != null)
			{
				ResourceDictionary dict = new ResourceDictionary() { Source = appDesktopUri };
				AppendResourceDictionary(m_AppDesktopResourceDictionary, dict);
			}

			m_IconAspect = iconAspect;

			// Scopes are on unless the setting is "false" in any case. When they are off,
			// templates whose key ends in "Scopes" are left out of the order, and so out of the
			// default slots and the presets.
			bool scopesEnabled = !String.Equals(FrameWork.Versions.CLR.Access.Setting("/features/scopes"), "false", StringComparison.OrdinalIgnoreCase);

			// The built-in resources are also read as plain XML to list the ControlTemplate keys
			// in declaration order, which ResourceDictionary key enumeration does not promise.
			// This order decides the default slot templates and the order of the presets menu.
			foreach (Uri uri in templateResourcesUris)
			{
				StreamResourceInfo info = Application.GetResourceStream(uri);
				var resStream = info?.Stream;
				var sReader = new StreamReader(resStream);
				var dic = XElement.Load(sReader);
				XNamespace xPresentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
				XNamespace xXaml = "http://schemas.microsoft.com/winfx/2006/xaml";
				foreach (var node in dic.Descendants(xPresentation + "ControlTemplate"))
				{
					string nodeKey = node.Attribute(xXaml + "Key")?.Value;
					if (scopesEnabled || !nodeKey.EndsWith("Scopes", StringComparison.Ordinal))
					{
						m_SortedDictionaryKeys.Add(nodeKey);
					}
				}
			}

			// User template keys are appended after the built-in ones, without duplicates, when
			// the template declares no workspace type or when the manager name starts with that
			// type in lower case. A file that cannot be read or parsed is skipped silently.
			foreach (Uri uri in userTemplatesUris)
			{
				try
				{
					using (FileStream userTemplateStream = new FileStream(uri.LocalPath, FileMode.Open))
					foreach (string key in ((ResourceDictionary)XamlReader.Load(userTemplateStream)).Keys)
					{
						if (string.IsNullOrEmpty(GetWorkspaceType(uri.LocalPath, key)) || name.StartsWith(GetWorkspaceType(uri.LocalPath, key).ToLower()))
						{
							if (!m_SortedDictionaryKeys.Contains(key))
							{
								m_SortedDictionaryKeys.Add(key);
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}

			// Keys of the app desktop templates, used below to pick the tag of the app desktop
			// menu item.
			if (appDesktopUri != null)
			{
				StreamResourceInfo info = Application.GetResourceStream(appDesktopUri);
				var resStream = info?.Stream;
				var sReader = new StreamReader(resStream);
				var dic = XElement.Load(sReader);
				XNamespace xPresentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
				XNamespace xXaml = "http://schemas.microsoft.com/winfx/2006/xaml";
				foreach (var node in dic.Descendants(xPresentation + "ControlTemplate"))
				{
					string nodeKey = node.Attribute(xXaml + "Key")?.Value;
					m_AppDesktopTemplateKeys.Add(nodeKey);
				}
			}

			// Dynamic workspaces, on unless the setting is "false", add a header item, lettered
			// thumbnail slots, a presets submenu and per-manager shortcuts.
			if (!FrameWork.Versions.CLR.Access.Setting("/features/dynamic_workspaces").Equals("false"))
			{
					MenuItem mItem = new MenuItem();
					mItem.Header = displayName;
					mItem.Style = (Style)mItem.FindResource("WorkspaceHeaderStyle");
					m_ContextMenu.Items.Add(mItem);
			}

			if (numSlots < 0)
			{
				numSlots = m_ResourceDictionary.Keys.Count;
			}

			for (int slotCount = 0; slotCount < numSlots; slotCount++)
			{
				// Slot 0 is 'a' and slot 2 is 'c'; the letter serves as the slot name, the menu
				// tag and the shortcut value.
				char slotLetter = 'a';
				slotLetter = (char)(slotLetter + (char)slotCount);
				// A new Slot may already carry a template key. With static workspaces, or when
				// that key is empty or not in the merged dictionary, the slot gets the key at its
				// own index.
				InterfaceSlots.Add(new Slot(slotLetter.ToString(), m_Name));
				
				// check assignment was good, if not reset
				if (FrameWork.Versions.CLR.Access.Setting("/features/dynamic_workspaces").Equals("false") || string.IsNullOrEmpty(InterfaceSlots[slotCount].TemplateKey) || m_ResourceDictionary[InterfaceSlots[slotCount].TemplateKey] == null)
				{
					// Slot 'a' of "multiview0" on these product types prefers WorkspaceFullScreen
					// when it is among the listed keys.
					if (slotCount == 0 && name == "multiview0")
					{
						if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusMetirioMini ||
						    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusVerdiMini ||
						    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusMetirio4K ||
						    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusVerdi4K ||
						    FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.GenusVerdiMiniGFX)
						{
							if (m_SortedDictionaryKeys.Contains("WorkspaceFullScreen"))
							{
								InterfaceSlots[slotCount].TemplateKey = "WorkspaceFullScreen";
							}
							else
							{
								InterfaceSlots[slotCount].TemplateKey = GetTemplateKeyAtIndex(slotCount);
							}
						}
						else
						{
							InterfaceSlots[slotCount].TemplateKey = GetTemplateKeyAtIndex(slotCount);
						}
					}
					else
					{
						InterfaceSlots[slotCount].TemplateKey = GetTemplateKeyAtIndex(slotCount);
					}
				}

				// A slot whose index is past the end of the template list has no key and gets no
				// menu item.
				if (InterfaceSlots[slotCount].TemplateKey != null)
				{
					MenuItem menuItem = new MenuItem();
					// Static workspaces show the localized template name, and dynamic ones show
					// the upper-case letter followed by the template's thumbnail.
					if (FrameWork.Versions.CLR.Access.Setting("/features/dynamic_workspaces").Equals("false"))
					{
						menuItem.Header = Framework.UI.Localization.LocalizedString.DoesStringResourceExist(InterfaceSlots[slotCount].TemplateKey) ? Framework.UI.Localization.LocalizedString.GetStringResource(InterfaceSlots[slotCount].TemplateKey) : InterfaceSlots[slotCount].TemplateKey;
					}
					else
					{
						ControlTemplate template = (m_ResourceDictionary[InterfaceSlots[slotCount].TemplateKey] as ControlTemplate);
						UIElement temp = AppendStringToIcon(slotLetter.ToString().ToUpper(), GetIcon(template), Orientation.Horizontal);
						menuItem.Header = temp;
					}
					// OnSlotChecked matches this tag against each Slot's Name to find the slot to
					// select.
					menuItem.Tag = slotLetter.ToString();
					m_ContextMenu.Items.Add(menuItem);

					m_slots.Add(menuItem);
					menuItem.IsCheckable = true;
					menuItem.Click += OnSlotClicked;
					menuItem.Checked += OnSlotChecked;
				}
			}

			// The presets submenu offers every listed key that resolves to a ControlTemplate in
			// the merged dictionary, in template order; choosing one loads it into the current
			// slot.
			if (!FrameWork.Versions.CLR.Access.Setting("/features/dynamic_workspaces").Equals("false"))
			{
				m_PresetsMenu = new MenuItem();
				m_PresetsMenu.Header = Framework.UI.Localization.LocalizedString.GetStringResource("LoadDefault");
				m_ContextMenu.Items.Add(m_PresetsMenu);

				List<MenuItem> tempPresetMenuItem = new List<MenuItem>();
				foreach (string key in m_SortedDictionaryKeys)
				{
					if (m_ResourceDictionary.Contains(key))
					{
						object templateKey = m_ResourceDictionary[key];
						if (templateKey is ControlTemplate)
						{
							MenuItem menuItem = new MenuItem();
							Viewbox icon = GetIcon(templateKey as ControlTemplate);
							string presetName = Framework.UI.Localization.LocalizedString.DoesStringResourceExist(key) ? Framework.UI.Localization.LocalizedString.GetStringResource(key) : key;
                            // In the 16/9 example from the constants, the icon box is 62.2 wide,
                            // so the icon sits to the left of the name; an icon at the full 80
                            // width gets the name stacked above it.
                            menuItem.Header = AppendStringToIcon(presetName, icon, (icon.Width >= MaxWorkspaceIconWidth) ? Orientation.Vertical : Orientation.Horizontal, icon.Width < MaxWorkspaceIconWidth);

							menuItem.Tag = key;
							menuItem.IsCheckable = false;
							menuItem.Click += OnPresetClicked;
							tempPresetMenuItem.Add(menuItem);
						}
					}
				}

				foreach (MenuItem menuItem in tempPresetMenuItem)
				{
					m_PresetsMenu.Items.Add(menuItem);
				}

				// The app desktop item needs the feature flag, an app desktop dictionary, the
				// version check flag, and either a multiview manager or an interface that is not
				// set to hide it.
				if (ShowAppDesktop && appDesktopUri != null)
				{
					if (name.StartsWith("multiview") || !m_hideAppDesktopOnInterface)
					{
						if (m_winVersionCheckForAppDesk)
						{
							m_AppDesktopMenuItem = new MenuItem();
							string appDesktop = Framework.UI.Localization.LocalizedString.DoesStringResourceExist("App_Desktop") ? Framework.UI.Localization.LocalizedString.GetStringResource("App_Desktop") : "App Desktop";
							Viewbox icon = GetIconFromFile(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/AppDesktopIcon.png"));
                            m_AppDesktopMenuItem.Header = AppendStringToIcon(appDesktop, icon, (icon.Width >= MaxWorkspaceIconWidth) ? Orientation.Vertical : Orientation.Horizontal, icon.Width < MaxWorkspaceIconWidth);
							m_AppDesktopMenuItem.IsCheckable = true;

							// The "interface" manager uses the interface app desktop template and
							// every other manager the multiview one; the tag is set only when that
							// key exists in the app desktop dictionary.
							string desktopApp = this.m_Name.Equals("interface") ? "WorkspaceApplicationDesktopInterface" : "WorkspaceApplicationDesktopMultiview";

							foreach(string id in m_AppDesktopTemplateKeys)
							{
								if (id.Equals(desktopApp))
								{
									m_AppDesktopMenuItem.Tag = id;
								}
							}

							m_AppDesktopMenuItem.Checked += OnAppDesktopMenuItemChecked;
							m_AppDesktopMenuItem.Click += OnAppDesktopMenuItemClick;
							m_PresetsMenu.Items.Add(m_AppDesktopMenuItem);
						}
					}
				}

				// Shortcut names carry the manager name, so each manager reacts only to its own;
				// the same names are used when selections are forwarded to macros.
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(m_Name + "_select_workspace", OnSelectDynamicWorkspaceShortcut);
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(m_Name + "_load_default_workspace", OnPresetClickedShortcut);
			}

			// Attached for every manager; OnSelectWorkspaceShortcut checks the manager name inside
			// the value.
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("select_workspace", OnSelectWorkspaceShortcut);
		}

		/// <summary>
		/// A click can only select the app desktop; marking the event handled stops the routed
		/// Click from bubbling further.
		/// </summary>
		private void OnAppDesktopMenuItemClick(object sender, RoutedEventArgs e)
		{
			MenuItem ami = (sender as MenuItem);
			if (ami != null)
			{
				ami.IsChecked = true;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Runs when the app desktop item becomes checked, whether from a click, a shortcut or
		/// LoadSavedSlot.
		/// </summary>
		private void OnAppDesktopMenuItemChecked(object sender, RoutedEventArgs e)
		{
			MenuItem ami = sender as MenuItem;

			if(ami == null || m_AppDesktopResourceDictionary == null)
			{
				return;
			}

			// User selections are forwarded to macros as "appdesktop", the value the
			// select-workspace shortcut handlers accept.
			if (m_IsSpoofingShortcuts)
			{
				string message = "appdesktop";
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(m_Name + "_select_workspace", message);
			}

			// No Unchecked handler is attached to slot items, so unchecking leaves the slot
			// selected and its template returns when a slot is checked again.
			m_slots[SelectedInterfaceIndex].IsChecked = false;

			// Non-interface managers remember the app desktop choice for LoadSavedSlot.
			if (!string.IsNullOrEmpty(m_Name) && !m_Name.Contains("interface"))
			{
				session.SetAttribute(m_Name + "_appdesktop", "true", "workspaces", true);
			}

			// Removing before adding keeps one close subscription however often the interface
			// desktop is chosen.
			if((ami.Tag as string).Equals("WorkspaceApplicationDesktopInterface"))
			{
				Components.UI.VideoControls.AppDesktop.AppDesktopWindow.InterfaceDekstopClosed -= VerdiDesktopWindow_InterfaceDekstopClosed;
				Components.UI.VideoControls.AppDesktop.AppDesktopWindow.InterfaceDekstopClosed += VerdiDesktopWindow_InterfaceDekstopClosed;
			}

			// Loads at once when a display with this manager's multiview index is active;
			// otherwise the key is parked and LoadAppDesktop retries on each launcher update.
			bool isScreeenActive = Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.Any(display => display.MultiviewIndex == m_MultiviewIndex);

			if (isScreeenActive)
			{
				LoadTemplate(true, ami.Tag as string);
				if (m_MultiviewIndex == 1)
				{
					OnInterfaceApplicationDesktopSelected?.Invoke(this, System.EventArgs.Empty);
				}
			}
			else
			{
				Components.UI.VideoControls.AppDesktop.AppDesktopLauncher.TCHDLiveUpdated += LoadAppDesktop;
				m_AppDesktopTemplateKey = ami.Tag as string;
			}

		}

		/// <summary>
		/// Retried on each launcher update until the screen is active; then the parked key, if any,
		/// is loaded once and the handler detaches.
		/// </summary>
		private void LoadAppDesktop(object sender, EventArgs e)
		{
			bool isScreeenActive = Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.Any(display => display.MultiviewIndex == m_MultiviewIndex);
			if (isScreeenActive)
			{
				if (!string.IsNullOrEmpty(m_AppDesktopTemplateKey))
				{
					LoadTemplate(true, m_AppDesktopTemplateKey);
					m_AppDesktopTemplateKey = null;
				}
				Components.UI.VideoControls.AppDesktop.AppDesktopLauncher.TCHDLiveUpdated -= LoadAppDesktop;
			}
		}

		/// <summary>
		/// When the interface app desktop window closes, the selected slot's item is checked again,
		/// or the first item when the selection has no item, so OnSlotChecked reloads a normal
		/// workspace.
		/// </summary>
		private void VerdiDesktopWindow_InterfaceDekstopClosed(object sender, EventArgs e)
		{
			if(SelectedInterfaceIndex >=0 && SelectedInterfaceIndex < m_slots.Count)
			{
				m_slots[SelectedInterfaceIndex].IsChecked = true;
			}
			else
			{
				m_slots[0].IsChecked = true;
			}
			OnInterfaceApplicationDesktopSelected?.Invoke(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Restores the saved selection at start-up by checking a slot item, which goes through
		/// OnSlotChecked and loads its template. A missing, unparseable or too-large index falls
		/// back to slot 'a'. The app desktop is then checked on top when a multiview manager saved
		/// it as chosen, or when "multiview0" has no saved slot.
		/// </summary>
		public void LoadSavedSlot()
		{
			string slot = null;
			if (!string.IsNullOrEmpty(m_Name))
			{
				slot = session.GetAttribute(m_Name + "_selectedslot", "workspaces");
			}

			int res = 0;
			bool resAppDesktop = false;
			if (!string.IsNullOrEmpty(slot))
			{
				int.TryParse(slot, out res);
				if (!string.IsNullOrEmpty(m_Name) && session.GetAttribute(m_Name + "_appdesktop", "workspaces").ToLower().Equals("true") && m_Name.StartsWith("multiview"))
				{
					resAppDesktop = true;
				}
			}
			else if (!string.IsNullOrEmpty(m_Name) && m_Name.StartsWith("multiview0"))
			{
				resAppDesktop = true;
			}

			if(res >= m_slots.Count)
			{
				res = 0;
			}
			m_slots[res].IsChecked = true;

			if(resAppDesktop && ShowAppDesktop && m_winVersionCheckForAppDesk && m_AppDesktopMenuItem != null)
			{
				m_AppDesktopMenuItem.IsChecked = true;
			}
		}

		private void OnLoadDefaultWorkspace(object sender, Components.UI.Shortcuts.ShortcutEventArgs e) { }

		/// <summary>
		/// The value is a slot letter such as "b", which selects m_slots[1], or "appdesktop"; other
		/// values change nothing.
		/// </summary>
		private void OnSelectDynamicWorkspaceShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
		{
			if (!(e.Value is String))
			{
				return;
			}

			string shortcutWorkspaceLetter = e.Value as string;

			if (shortcutWorkspaceLetter != null)
			{
				bool found = false;
				for (int slotCount = 0; !found && slotCount < m_slots.Count; slotCount++)
				{
					char slotLetter = (char)('a' + slotCount);
					if (shortcutWorkspaceLetter == slotLetter.ToString())
					{
						m_IsSpoofingShortcuts = false;
						m_slots[slotCount].IsChecked = true;
						found = true;
					}
				}

				if (shortcutWorkspaceLetter.Equals("appdesktop") && ShowAppDesktop && m_winVersionCheckForAppDesk && m_AppDesktopMenuItem != null)
				{
					m_IsSpoofingShortcuts = false;
					m_AppDesktopMenuItem.IsChecked = true;
				}
			}
		}

		/// <summary>
		/// The value has the form prefix_mode_letter: "x_multiview_b" selects slot 'b' on the
		/// "multiview" or "multiview0" manager, and "x_interface_a" selects slot 'a' on
		/// "interface". A value without '_' is ignored.
		/// </summary>
		private void OnSelectWorkspaceShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
		{
			if (!(e.Value is String))
			{
				return;
			}

			string[] shortcutParts = (e.Value as string).Split('_');

			if (shortcutParts.Count() > 1)
			{
				string shortcutMode = shortcutParts[shortcutParts.Count() - 2];
				string shortcutWorkspaceLetter = shortcutParts.Last();
				if (shortcutMode == m_Name || shortcutMode + "0" == m_Name)
				{
					bool found = false;
					for (int slotCount = 0; !found && slotCount < m_slots.Count; slotCount++)
					{
						char slotLetter = 'a';
						slotLetter = (char)(slotLetter + (char)slotCount);
						if (shortcutWorkspaceLetter == slotLetter.ToString())
						{
							m_IsSpoofingShortcuts = false;
							m_slots[slotCount].IsChecked = true;
							found = true;
						}
					}

					if (shortcutWorkspaceLetter.Equals("appdesktop") && ShowAppDesktop && m_winVersionCheckForAppDesk && m_AppDesktopMenuItem != null)
					{
						m_IsSpoofingShortcuts = false;
						m_AppDesktopMenuItem.IsChecked = true;
					}
				}
			}
		}

		/// <summary>
		/// The click itself cannot uncheck the item: it is set back to checked, except while the
		/// app desktop is checked, when the item is left as the click made it.
		/// </summary>
		private void OnSlotClicked(object sender, RoutedEventArgs e)
		{
			MenuItem mItem = sender as MenuItem;
			if (mItem != null)
			{
				if (m_AppDesktopMenuItem != null)
				{
					if (!m_AppDesktopMenuItem.IsChecked)
					{
						mItem.IsChecked = true;
					}
				}
				else
				{
					mItem.IsChecked = true;
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Warns that the app desktop workspace is being left; true when the user keeps it, which
		/// cancels the switch.
		/// </summary>
		private bool Prompt_AppDesktopChange()
		{
			return MessageBox.Show(Framework.UI.Localization.LocalizedString.GetStringResource("AppDesktopWorkspaceSwitchWarning"), string.Empty,
				MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes;
		}

		/// <summary>
		/// Central slot switch: it can confirm leaving the app desktop, unchecks the other slot
		/// items, and selects the matching Slot, which loads and saves it. It then clears the app
		/// desktop state.
		/// </summary>
		private void OnSlotChecked(object sender, RoutedEventArgs e)
		{
			MenuItem mItem = sender as MenuItem;

			// Choosing to keep the app desktop undoes the check, so the slot item does not stay
			// checked.
			if(m_workspaceSwitchWarning && m_AppDesktopMenuItem != null && m_AppDesktopMenuItem.IsChecked && Prompt_AppDesktopChange())
			{
				if (mItem != null)
				{
					mItem.IsChecked = false;
				}
				return;
			}

			int res = 0;
			int temp = -1;

			// res counts positions and temp records the checked item's index; unchecking the
			// others fires no handler, since only Checked is attached.
			for (int i = 0; i < m_slots.Count(); i++)
			{
				MenuItem item = m_slots[i];

				if (item == mItem)
				{
					if (m_IsSpoofingShortcuts)
					{
						// The slot letter is forwarded, for example index 1 as "b", unless a
						// shortcut caused this selection.
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(m_Name + "_select_workspace", ((char)((int)('a') + i)).ToString());
					}
					temp = res;
				}
				else
				{
					item.IsChecked = false;
				}
				res++;
			}

			foreach (Slot temporarySlot in InterfaceSlots)
			{
				if (((sender as System.Windows.Controls.MenuItem)?.Tag as string) == temporarySlot.Name)
				{
					if (temp >= 0 && temp < InterfaceSlots.Count)
					{
						// A slot whose key is empty or no longer in the merged dictionary is given
						// the key at its index before it is loaded.
						if (string.IsNullOrEmpty(InterfaceSlots[temp].TemplateKey) || m_ResourceDictionary[InterfaceSlots[temp].TemplateKey] == null)
						{
							InterfaceSlots[temp].TemplateKey = GetTemplateKeyAtIndex(temp);
						}
					}
					SelectedInterfaceSlot = temporarySlot;
				}
			}

			// Reset here because the shortcut handlers cleared it before checking the item.
			m_IsSpoofingShortcuts = true;

			if (m_AppDesktopMenuItem != null)
			{
				m_AppDesktopMenuItem.IsChecked = false;

				// Picking a slot cancels any app desktop load still waiting for its screen.
				if(!string.IsNullOrEmpty(m_AppDesktopTemplateKey))
				{
					m_AppDesktopTemplateKey = null;
					Components.UI.VideoControls.AppDesktop.AppDesktopLauncher.TCHDLiveUpdated -= LoadAppDesktop;
				}

				if (!string.IsNullOrEmpty(m_Name) && !m_Name.Contains("interface"))
				{
					session.SetAttribute(m_Name + "_appdesktop", "false", "workspaces", true);
				}
			}
		}

		/// <summary>
		/// The value is a template key; matching preset items are clicked with forwarding off, so
		/// the load is not echoed back to macros.
		/// </summary>
		private void OnPresetClickedShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
		{
			foreach (MenuItem menuItem in m_PresetsMenu.Items)
			{
				if (menuItem.Tag as string == e.Value as string)
				{
					m_IsSpoofingShortcuts = false;
					menuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
					m_IsSpoofingShortcuts = true;
				}
			}
		}

		/// <summary>
		/// Loads the chosen preset into the current slot with keepSerializedSources false, so
		/// splitters return to template sizes and every pane is mapped from its Tag. It then
		/// records the key on the slot and redraws the slot's thumbnail.
		/// </summary>
		private void OnPresetClicked(object sender, RoutedEventArgs e)
		{
			if (m_workspaceSwitchWarning && m_AppDesktopMenuItem != null && m_AppDesktopMenuItem.IsChecked && Prompt_AppDesktopChange())
			{
				return;
			}

			MenuItem menuItem = sender as MenuItem;
			if (menuItem == null || m_ResourceDictionary == null)
			{
				return;
			}
			ControlTemplate template = m_ResourceDictionary[menuItem.Tag] as ControlTemplate;
			LoadTemplate(false, menuItem.Tag as string);

			// Stored on the slot so that a later reselection or reload uses the preset.
			m_SelectedSlot.TemplateKey = menuItem.Tag as string;

			if (m_IsSpoofingShortcuts)
			{
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(m_Name + "_load_default_workspace", menuItem.Tag as string);
			}

			(m_slots[SelectedInterfaceIndex]).Header = AppendStringToIcon(m_SelectedSlot.DisplayName, GetIcon(template), Orientation.Horizontal);

			// When the app desktop was active, re-checking the slot item fires OnSlotChecked,
			// which loads the slot's now-updated key again with saved data kept.
			if (m_AppDesktopMenuItem != null)
			{
				m_AppDesktopMenuItem.IsChecked = false;
				m_slots[SelectedInterfaceIndex].IsChecked = true;
			}
		}

		/// <summary>
		/// Builds a menu header from the name, with '[' and ']' removed, plus an icon; iconFirst
		/// puts the icon before the text, and only that horizontal case aligns left.
		/// </summary>
		private UIElement AppendStringToIcon(string name, UIElement icon, Orientation orientation, bool iconFirst = false)
		{
			string newName = name.Replace("[", "").Replace("]", "");

			TextBlock tBlock = new TextBlock();
			tBlock.VerticalAlignment = VerticalAlignment.Center;
			tBlock.HorizontalAlignment = (iconFirst && orientation == Orientation.Horizontal) ? HorizontalAlignment.Left : HorizontalAlignment.Center;
			tBlock.Text = newName;
			tBlock.Margin = new Thickness(2, 2, 4, 0);

			StackPanel stackPanel = new StackPanel();
			stackPanel.Orientation = orientation;
			stackPanel.HorizontalAlignment = (iconFirst && orientation == Orientation.Horizontal) ? HorizontalAlignment.Left : HorizontalAlignment.Center;
			if (iconFirst)
			{
				stackPanel.Children.Add(icon);
				stackPanel.Children.Add(tBlock);
			}
			else
			{
				stackPanel.Children.Add(tBlock);
				stackPanel.Children.Add(icon);
			}
			return stackPanel;
		}

		/// <summary>
		/// Renders a template as a thumbnail. It applies the template to a 1024-wide control whose
		/// height follows m_IconAspect and replaces each presenter's content with a grey
		/// placeholder: a bar for waveform, a circle for vectorscope. Images, user controls and
		/// text are hidden, and the result is fitted into a Viewbox sized as the constants
		/// describe. Returns null when the template has no TopGrid, and an empty Viewbox when it
		/// has a TopCanvas.
		/// </summary>
		private Viewbox GetIcon(ControlTemplate ct)
		{
			// big icon
			Control templateGridControl = new Control();
			templateGridControl.Width = 1024;
			templateGridControl.Height = templateGridControl.Width / m_IconAspect;
			templateGridControl.Template = ct;
			templateGridControl.ApplyTemplate();
			Grid grid = templateGridControl.Template.FindName("TopGrid", templateGridControl) as Grid;

			if(grid == null)
			{
				return null;
			}

			if (templateGridControl.Template.FindName("TopCanvas", templateGridControl) is Canvas)
			{
				return new Viewbox();
			}

			grid.Background = new SolidColorBrush(Color.FromRgb(110, 110, 110));

			foreach (UIElement element in Components.UI.Controls.ControlsHelper.FindAllChildren<UIElement>(grid))
			{
				if (element is ContentPresenter)
				{
					ContentPresenter cp = (element as ContentPresenter);

					// replace content with fake
					Border border = new Border();
					border.Background = new SolidColorBrush(Color.FromRgb(116, 116, 116));
					border.BorderBrush = new SolidColorBrush(Color.FromRgb(169, 169, 169));
					border.BorderThickness = new Thickness(32);
					border.Margin = new Thickness(12);

					cp.Content = border;

					if (cp.Tag is String && (cp.Tag as string).Equals("waveform", StringComparison.OrdinalIgnoreCase))
					{
						Rectangle rectangle = new Rectangle();
						rectangle.Margin = new Thickness(32, 12, 32, 12);
						rectangle.Fill = new SolidColorBrush(Color.FromRgb(70, 70, 70));
						border.Child = rectangle;
						border.Background = new SolidColorBrush(Color.FromRgb(169, 169, 169));
					}

					if (cp.Tag is String && (cp.Tag as string).Equals("vectorscope", StringComparison.OrdinalIgnoreCase))
					{
						Ellipse ellipse = new Ellipse();
						ellipse.Margin = new Thickness(32, 12, 32, 12);
						ellipse.Fill = new SolidColorBrush(Color.FromRgb(70, 70, 70));
						// MaxWidth follows the ellipse's own height, so it stays a circle instead
						// of stretching.
						ellipse.SetBinding(FrameworkElement.MaxWidthProperty, new Binding("ActualHeight")
						{
							Source = ellipse,
							Mode = BindingMode.OneWay
						});
						border.Child = ellipse;
						border.Background = new SolidColorBrush(Color.FromRgb(169, 169, 169));
					}
				}
				else if (element is Image || element is UserControl || element is TextBlock)
				{
					// Hidden rather than Collapsed keeps their space, so the thumbnail's
					// proportions match the real layout.
					element.Visibility = Visibility.Hidden;
				}
			}

			// small icon
			Viewbox fittedGridContainer = new Viewbox();
			fittedGridContainer.Width = MaxWorkspaceIconWidth;
			fittedGridContainer.Height = fittedGridContainer.Width / m_IconAspect;

			if (fittedGridContainer.Height > MaxWorkspaceIconHeight)
			{
				fittedGridContainer.Width = fittedGridContainer.Width * MaxWorkspaceIconHeight / fittedGridContainer.Height;
				fittedGridContainer.Height = MaxWorkspaceIconHeight;
			}
			fittedGridContainer.Child = templateGridControl;
			return fittedGridContainer;
		}

		/// <summary>
		/// Wraps an image file in a Viewbox sized by the same rule as GetIcon.
		/// </summary>
		private Viewbox GetIconFromFile(Uri uri)
		{
			Image img = new Image();
			BitmapImage bi = new BitmapImage();
			bi.BeginInit();
			bi.UriSource = uri;
			bi.EndInit();
			img.Source = bi;

			Viewbox fittedGridContainer = new Viewbox();
			fittedGridContainer.Width = MaxWorkspaceIconWidth;
			fittedGridContainer.Height = fittedGridContainer.Width / m_IconAspect;

			if (fittedGridContainer.Height > MaxWorkspaceIconHeight)
			{
				fittedGridContainer.Width = fittedGridContainer.Width * MaxWorkspaceIconHeight / fittedGridContainer.Height;
				fittedGridContainer.Height = MaxWorkspaceIconHeight;
			}
			fittedGridContainer.Child = img;
			return fittedGridContainer;
		}

		/// <summary>
		/// Scans a user template file line by line for a line starting with &lt;ControlTemplate
		/// x:Key=" followed by the key, then returns the quoted value on the very next line if that
		/// line starts with &lt;d:wst; for example, &lt;d:wst Type="multiview" /&gt; gives
		/// multiview. The key test is a prefix match, and the flag resets on every other line.
		/// Returns null when no such pair is found.
		/// </summary>
		private static string GetWorkspaceType(String filePath, String key)
		{
			bool locateKeyFlag = false;
			foreach (string temp in File.ReadLines(filePath))
			{
				if (locateKeyFlag)
				{
					if (temp.StartsWith("<d:wst"))
					{
						return temp.Split('=')[1].Split('"')[1];
					}
				}

				if (temp.StartsWith("<ControlTemplate x:Key=\"" + key))
				{
					locateKeyFlag = true;
				}
				else
				{
					locateKeyFlag = false;
				}
			}

			return null;
		}

		/// <summary>
		/// Copies the entries that target lacks. Keys and values are copied into arrays from the
		/// same dictionary, so index i pairs them. An existing key is skipped, so the first
		/// dictionary to define it wins. A failure on one entry posts a notification naming the key
		/// and the loop continues with the next entry.
		/// </summary>
		private void AppendResourceDictionary(ResourceDictionary target, ResourceDictionary dictToAdd)
		{
			try
			{
				object[] keyArray = new object[dictToAdd.Count];
				object[] keyValue = new object[dictToAdd.Count];
				dictToAdd.Keys.CopyTo(keyArray, 0);
				dictToAdd.Values.CopyTo(keyValue, 0);

				for (int i = 0; i < dictToAdd.Count; i++)
				{
					try
					{
						if (!target.Contains(keyArray[i]))
						{
							target.Add(keyArray[i], keyValue[i]);
						}
					}
					catch (Exception)
					{
						Components.UI.Config.NotificationSystem.Instance.AddMessage("There was an error loading " + keyArray[i] + ", make sure it is not a duplicate key!", Components.UI.Config.PriorityLevel.Temporary);
					}
				}
			}
			catch (Exception)
			{
				Components.UI.Config.NotificationSystem.Instance.AddMessage("There was an error loading one or more user workspace templates.", Components.UI.Config.PriorityLevel.Temporary);
			}
		}
	}
}
