/*
 * Keeps the single PTZ configuration model: it lists cameras, one per switcher input column, and
 * keeps their tally state in step with switcher settings. It tracks which camera is selected
 * through a bit-flag shortcut state, and can follow the preview row. It also exposes presets
 * through IPresetService and publishes a "ptz_presets" XML page. The static constructor builds
 * InputColumns, creates the instance, sizes its Cameras list and hooks switcher events. Camera
 * indexes into InputColumns and Cameras therefore line up position for position.
 */
using FrameWork.Versions.CLR;

using Framework.UI;
using Framework.UI.Video;

using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.PTZ.Constants;

using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;

using System.Xml.Linq;
using Framework.UI.Video.WebServer;

namespace Components.UI.PTZ.Models
{
	public class Config : RootViewModel<FrameWork.Data.PTZ.config.Builder>, IPresetService
	{
		/// <summary>
		/// Set from the "/features/virtual_ptz" setting each time an instance is built outside
		/// design mode; true only when the setting is exactly "true".
		/// </summary>
		public static bool SupportsVirtualPTZ { get; private set; }

		ObservableCollection<Protocol> _protocols;
		[VmBinding("ProtocolsList")]
		public ObservableCollection<Protocol> Protocols
		{
			get { return _protocols; }
			set
			{
				if (value == _protocols)
					return;

				_protocols = value;
				NotifyPropertyChanged("Protocols");
			}
		}

		ObservableCollection<Camera> _cameras;
		[VmBinding("CamerasList")]
		public ObservableCollection<Camera> Cameras
		{
			get { return _cameras; }
			set
			{
				if (value == _cameras)
					return;

				_cameras = value;
				NotifyPropertyChanged("Cameras");
			}
		}

		public const int NUM_PRESET_PAGES = 1;
		public const int NUM_PRESETS_PER_PAGE = 16;
		/// <summary>
		/// Source, VideoSource and Color columns merged without duplicates and sorted by
		/// ColumnIndex; position i here is the input of Cameras[i].
		/// </summary>
		public static Column[] InputColumns { get; private set; }

		Framework.UI.Video.DataLink.DataLinkStateData _dataLink;
		/// <summary>
		/// Fetched on first use and cached. The static constructor reaches it before Singleton is
		/// set.
		/// </summary>
		internal Framework.UI.Video.DataLink.DataLinkStateData DataLinkStateData
		{
			get
			{
				if (_dataLink == null)
					_dataLink = Framework.UI.Video.DataLink.DataLinkStateData.GetDataLinkStateData();

				return _dataLink;
			}
		}

		/// <summary>
		/// Uses reference equality against InputColumns and returns the array position, or null
		/// when the column is not an input column.
		/// </summary>
		public static int? GetCameraIndex(Column col)
		{
			for (int i = 0; i < InputColumns.Length; i++)
			{
				if (col == InputColumns[i])
					return i;
			}

			return null;
		}

		public static Camera GetCamera(Column col)
		{
			var index = GetCameraIndex(col);
			// A null index makes both lifted comparisons false, so an unknown column yields null
			// rather than throwing.
			if (index >= 0 && index < Singleton.Cameras.Count)
				return Singleton.Cameras[index.Value];

			return null;
		}

		public static Config Singleton { get; private set; }
		public static SettingsUI switcherSettings = new SettingsUI("Switcher.settings_ui");

		/// <summary>
		/// Runs once, before any static member is used, so Singleton and InputColumns are ready
		/// together.
		/// </summary>
		static Config()
		{
			InputColumns = Switcher.ColumnList.GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType.Source)
				.Union(Switcher.ColumnList.GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType.VideoSource))
				.Union(Switcher.ColumnList.GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType.Color))
				.OrderBy(x => x.ColumnIndex)
				.ToArray();

			var cameraCount = InputColumns.Length;

			// Loads the model from "PTZ.config"; the instance constructor also registers it as the
			// IPresetService.
			var config = new Config("PTZ.config");

			// Starts the four program/preview alias and comment data link keys as empty strings.
			config.DataLinkStateData.SetKey("PTZ PGM Alias", string.Empty);
			config.DataLinkStateData.SetKey("PTZ PGM Comment", string.Empty);
			config.DataLinkStateData.SetKey("PTZ PREV Alias", string.Empty);
			config.DataLinkStateData.SetKey("PTZ PREV Comment", string.Empty);

			// Groups the list resizing and per-camera resets below into one change block on the
			// model.
			using (new RootViewModel.ChangeBlock(config))
			{
				for (int i = 0; i < cameraCount; i++)
				{
					// Grows the list one default camera at a time. Each camera gets InputIndex i
					// and the lower-cased column Id as its shortcut prefix; for example, a column
					// Id of "IN3" gives the prefix "in3".
					if (config.Cameras.Count <= i)
						config.AddDefaultItemToList("Cameras", null);

					if (config.Cameras.Count > i)
					{
						config.Cameras[i].InputIndex = i;
						config.Cameras[i].SetShortcutPrefix(InputColumns[i].Id.ToLower());
					}
				}
				// Drops trailing cameras until the count equals the number of input columns, e.g.
				// 10 saved cameras with 8 columns removes entries 8 and 9.
				while (config.Cameras.Count > cameraCount)
					config.RemoveFromList(cameraCount, "Cameras");

				// Tallies are cleared here and recomputed by UpdateTally once Singleton is set.
				foreach (var c in config.Cameras)
				{
					c.IsEnabled = true;
					c.TallyPreview = false;
					c.TallyProgram = false;
					c.Column = InputColumns[c.Index];
				}
			}

			Singleton = config;

			// Any switcher settings change re-reads tally for every camera through the Singleton.
			switcherSettings.DataChanged += UpdateTallyStatic;

			config.UpdateTally();

			// If no switcher pane exists yet, waits for the pane list to change; otherwise hooks
			// the first pane at once.
			ServiceResolver.AddServiceNotifier<ISwitcherPanesCollection>(service => {

				if (service.Count < 1)
					service.ListChanged += Service_ListChanged;
				else
					Service_ListChanged(null, null);
			});
		}

		/// <summary>
		/// Attaches source A/B change handlers to the first pane, then unsubscribes from
		/// ListChanged so they are attached only once.
		/// </summary>
		static void Service_ListChanged(object sender, EventArgs e)
		{
			var panes = ServiceResolver.ResolveService<ISwitcherPanesCollection>();

			if (panes == null || panes.Count < 1 || panes[0] == null)
				return;

			panes.ListChanged -= Service_ListChanged;

			panes[0].SourceAChanged += u;
			panes[0].SourceBChanged += u;
		}

		static void UpdateTallyStatic(object sender, EventArgs e)
		{
			Singleton.UpdateTally();
		}

		/// <summary>
		/// Leaves cameras untouched when switcher settings or their video sources are missing. It
		/// also skips cameras whose Index has no input column, and those whose column index is
		/// beyond the video source count.
		/// </summary>
		internal void UpdateTally()
		{
			if (switcherSettings == null || switcherSettings.VideoSources == null)
				return;

			foreach (var camera in Cameras)
			{
				if (camera.Index < 0 || camera.Index >= InputColumns.Length)
					continue;

				var col = InputColumns[camera.Index];
				if (col.ColumnIndex >= switcherSettings.VideoSources.Count)
					continue;

				// Binds a tally object once per camera, matching the video source whose
				// DefaultName equals the column Id, ignoring case; later calls reuse it.
				if (camera.TallyObject == null)
				{
					var source = switcherSettings.VideoSources.FirstOrDefault(x => string.Compare(x.DefaultName, col.Id, true) == 0);
					if (source != null)
						camera.TallyObject = source.Tally;
				}

				if (camera.TallyObject != null)
				{
					camera.TallyProgram = camera.TallyObject.IsOnProgram;
					camera.TallyPreview = camera.TallyObject.IsOnPreview;
				}
			}
		}

		/// <summary>
		/// Selected camera position, -1 for none.
		/// </summary>
		int _cameraIndex = -1;[VmBinding]
		public int CameraIndex
		{
			get { return _cameraIndex; }
			set
			{
				if (value == _cameraIndex)
					return;

				// Clears IsSelected on the old camera before the index changes, so at most one
				// camera stays marked as selected.
				if (SelectedCamera != null)
					SelectedCamera.IsSelected = false;
				_cameraIndex = value;
				if (SelectedCamera != null)
					SelectedCamera.IsSelected = true;

				NotifyPropertyChanged("CameraIndex");
				NotifyPropertyChanged("SelectedCamera");

				// Publishes the selection as a single bit, e.g. index 3 gives 2^3 = 8. For -1, Pow
				// gives 0.5, which Convert rounds to even, so the value is 0.
				Shortcuts.Shortcuts.GetShortcuts().SetState("ptzs_delegate_flags", Convert.ToInt64(Math.Pow(2, value)));
			}
		}
		/// <summary>
		/// Null when CameraIndex is -1 or past the end of Cameras.
		/// </summary>
		public Camera SelectedCamera
		{
			get
			{
				if (_cameraIndex >= 0 && _cameraIndex < Cameras.Count)
					return Cameras[_cameraIndex];
				return null;
			}
		}

		bool _followPreview;[VmBinding]
		public bool FollowPreview
		{
			get { return _followPreview; }
			set
			{
				if (value == _followPreview)
					return;

				_followPreview = value;
				// Sets the shortcut state and also sends the value to the macro system.
				Shortcuts.Shortcuts.GetShortcuts().SetState(Commands.FollowPreview, value);
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Commands.FollowPreview, value);
				NotifyPropertyChanged("FollowPreview");
			}
		}

		/// <summary>
		/// Only the static constructor creates an instance here. It subscribes to preview row and
		/// delegate flag state changes.
		/// </summary>
		public Config(string fc4name) : base(fc4name)
		{
			if (!DesignerProperties.GetIsInDesignMode(this))
				SupportsVirtualPTZ = !string.IsNullOrEmpty(Access.Setting("/features/virtual_ptz")) && Access.Setting("/features/virtual_ptz") == "true";

			Shortcuts.Shortcuts.GetShortcuts().AttachToStateChange("main_b_row_named_input", PreviewRowChanged);
			Shortcuts.Shortcuts.GetShortcuts().AttachToStateChange("ptzs_delegate_flags", DelegateChanged);

			ServiceResolver.Register<IPresetService>(this);
		}

		public override void Init()
		{
			base.Init();

			// A shortcut with no value toggles FollowPreview; any other value is converted to
			// bool, and conversion errors are swallowed.
			Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(Commands.FollowPreview, (s, e) =>
			{
				try
				{
					if (e.Value == null)
						FollowPreview = !FollowPreview;
					else
						FollowPreview = Convert.ToBoolean(e.Value);
				}
				catch { }
			});
		}

		/// <summary>
		/// When FollowPreview is on, selects the camera fed by the named input on the preview row.
		/// </summary>
		void PreviewRowChanged(object sender, FeedbackEventArgs fb)
		{
			if (!FollowPreview || Cameras.Count < 1)
				return;

			string feedback = null;
			try { feedback = (string)fb.Value; }
			catch { return; }

			if (feedback == null)
				return;

			if (!feedback.StartsWith("input", StringComparison.OrdinalIgnoreCase))
				return;

			// Reads "inputN" as 1-based: "input5" parses to 5 and matches the first enabled camera
			// with InputIndex 4.
			int index;
			if (!int.TryParse(feedback.Remove(0, "input".Length), out index))
				return;

			for (int s = 0; s < Cameras.Count; s++)
			{
				if (Cameras[s].IsEnabled && Cameras[s].InputIndex == index - 1)
				{
					CameraIndex = s;
					// Selects the camera, then triggers the delegate flags shortcut with the same
					// single-bit value that CameraIndex set.
					Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("ptzs_delegate_flags", Convert.ToInt64(Math.Pow(2, s)));
					return;
				}
			}
		}

		/// <summary>
		/// Accepts int or long flag values only; any other type leaves feedback at -1 and the
		/// handler returns.
		/// </summary>
		void DelegateChanged(object sender, FeedbackEventArgs fb)
		{
			long feedback = -1;
			try
			{
				if (fb.Value is int)
					feedback = Convert.ToInt64((int)fb.Value);
				else if (fb.Value is long)
					feedback = Convert.ToInt64((long)fb.Value);
			}
			catch { return; }

			if (feedback < 0)
				return;

			var cam_index = -1;
			// When several bits are set, the highest camera position wins. For example, 10 (bits 1
			// and 3) selects camera 3, and 0 or bits past Cameras.Count give -1, so no camera is
			// selected.
			for (int s = 0; s < Cameras.Count; s++)
			{
				if (((long)Math.Pow(2, s) & feedback) > 0)
					cam_index = s;
			}

			CameraIndex = cam_index;
		}

		Framework.UI.Video.WebServer.PageDictionary _PageDictionary;
		/// <summary>
		/// Assigning a non-null dictionary republishes the preset page at once; UpdateXmlPage goes
		/// through Singleton.
		/// </summary>
		public Framework.UI.Video.WebServer.PageDictionary PageDictionary
		{
			get
            {
				return _PageDictionary;
            }
			set
            {
				_PageDictionary = value;

				if (value == null)
					return;

				UpdateXmlPage();
            }
		}

		/// <summary>
		/// Flattens every preset from each camera's dock models. With must_have_name, presets with
		/// a null or empty Alias are left out.
		/// </summary>
		public IPreset[] GetPresets(bool must_have_name)
		{
			List<IPreset> presets = new List<IPreset>();
			foreach (var camera in Cameras)
			{
				// One source object per camera, shared by all of that camera's presets.
				IPresetSource source = new _Source()
				{
					SwitcherId = camera?.Column?.Id,
					ShortcutPrefix = camera.ShortcutPrefix,
				};

				for (int i = 0; i < camera.MemPresetDockModels.Length; i++)
				{
					foreach (MemPreset preset in camera.MemPresetDockModels[i].MemPresets)
					{
						if (must_have_name && string.IsNullOrEmpty(preset.Alias))
							continue;

						presets.Add(new _Preset
						{
							Index = preset.Index,
							Alias = preset.Alias,
							Comment = preset.Comment,
							Source = source,
						});
					}
				}
			}
			return presets.ToArray();
		}

		private void UpdateXmlPageInternal()
        {
			if (PageDictionary == null)
				return;
			// Builds inputs/input elements carrying index, column_index and column_id, plus each
			// camera's own XML. Null attributes for cameras without a column are omitted by LINQ
			// to XML.
			PageDictionary.UpdatePage("ptz_presets", new XElement("inputs", Cameras.Select(camera => new XElement("input",
							new XAttribute("index", camera.Index),
							camera.Column == null ? null : new XAttribute("column_index", camera.Column.ColumnIndex),
							camera.Column == null ? null : new XAttribute("column_id", camera.Column.Id),
							camera.GetXmlPage()
						))).ToString());
		}
		internal static void UpdateXmlPage()
        {
			if (Singleton == null)
				return;
			Singleton.UpdateXmlPageInternal();
		}

		/// <summary>
		/// Called when the first pane's A or B source changes; refreshes every camera's data link
		/// with no specific preset.
		/// </summary>
		internal static void u(object s, SourceChangeArgs args)
		{
			foreach (var camera in Singleton.Cameras)
				camera.UpdateDatalink(null);
		}

		class _Source : IPresetSource
		{
			public string SwitcherId { get; internal set; }
			public string ShortcutPrefix { get; internal set; }
		}

		class _Preset : IPreset
		{
			public int Index { get; internal set; }
			public string Alias { get; internal set; }
			public string Comment { get; internal set; }
			public IPresetSource Source { get; internal set; }
		}
	}
}
