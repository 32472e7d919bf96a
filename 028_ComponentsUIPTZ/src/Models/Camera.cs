// A PTZ camera, as Config, MemPreset and Connection use it (025's CameraViewModel has the same members under another base).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Framework.UI;
using Framework.UI.Video;

using Components.UI.PTZ.Constants;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls.PresetDock;

using static FrameWork.Data.PTZ.config.Types;

namespace Components.UI.PTZ.Models
{
	/// <summary>
	/// One PTZ camera of the engine state "PTZ.config" (an entry of Config.Cameras): one per switcher
	/// input column, in the order of Config.InputColumns. It holds the camera's protocol, connection,
	/// enabled state and tally, and its preset docks: each preset's thumbnail and metadata live on
	/// disk at a path made from the camera's identity (GlobalId). A preset's save and recall go out
	/// as the camera's "save_preset" and "select_preset" shortcuts (ptz_&lt;column&gt;_...), for the
	/// camera controller that drives the device.
	/// </summary>
	public partial class Camera : ViewModel<camera.Builder>
	{
		/// <summary>The id of the NDI protocol: an NDI camera is known by its source name.</summary>
		public static readonly string NDI_PROTOCOL_ID = "84D4B708-6C3B-4CF4-8D38-07A47B086BBC";

		/// <summary>
		/// The ids of the PTZ protocol generations that 010's PTZ set-up labels (PTZ1, PTZ2, PTZ3,
		/// PTZUHD) in the engine's protocol list; 025's camera view model knows them by the same ids.
		/// </summary>
		public static readonly string PTZ1_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA0";
		public static readonly string PTZ2_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA1";
		public static readonly string PTZ3_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA3";
		public static readonly string PTZUHD_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA2";

		private bool _preventPTZCommands;

		/// <summary>
		/// Set when the user picks no protocol ("None" in 010's PTZ set-up): the camera then takes
		/// no PTZ commands.
		/// </summary>
		public bool PreventPTZCommands
		{
			get { return _preventPTZCommands; }
			set
			{
				if (value == _preventPTZCommands)
					return;
				_preventPTZCommands = value;
				NotifyPropertyChanged("PreventPTZCommands");
				NotifyPropertyChanged("PTZ");
			}
		}

		/// <summary>The camera takes PTZ commands: it has a known protocol and they are not turned off.</summary>
		public bool PTZ
		{
			get { return !_preventPTZCommands && Protocol != null; }
		}

		/// <summary>An NDI camera: the NDI protocol or an NDI connection (as GlobalId tells them).</summary>
		public bool NDI
		{
			get { return _protocolId == NDI_PROTOCOL_ID || (_connection != null && _connection.Type == connection_type_enum.connection_ndi); }
		}

		private string _protocolId = string.Empty;
		private Connection _connection;
		private bool _enabled;
		private bool _connected;
		private bool _flip;
		private bool _tallyProgram;
		private bool _tallyPreview;
		private int _inputIndex;
		private bool _selected;
		private MemPreset _lastPreset;

		public Camera(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		/// <summary>The PTZ settings the camera belongs to.</summary>
		public Config Model
		{
			get { return _parent as Config; }
		}

		/// <summary>The camera's place in Config.Cameras (also its place in Config.InputColumns); -1 before it is listed.</summary>
		public int Index
		{
			get
			{
				var model = Model;
				return model?.Cameras == null ? -1 : model.Cameras.IndexOf(this);
			}
		}

		/// <summary>"ptz_&lt;column id&gt;_", set by SetShortcutPrefix.</summary>
		public string ShortcutPrefix { get; private set; }

		/// <summary>The switcher column the camera belongs to.</summary>
		public Column Column { get; set; }

		/// <summary>The preset pages of the camera (one page of Config.NUM_PRESETS_PER_PAGE presets).</summary>
		public MemPresetDockModel[] MemPresetDockModels { get; private set; }

		[VmBinding]
		public string ProtocolId
		{
			get { return _protocolId; }
			set
			{
				if (value == _protocolId)
					return;
				_protocolId = value ?? string.Empty;
				NotifyPropertyChanged("ProtocolId");
				NotifyPropertyChanged("Protocol");
				UpdateThumbnailPaths();
			}
		}

		/// <summary>The protocol of ProtocolId among the model's protocols, or null.</summary>
		public Protocol Protocol
		{
			get { return Model?.Protocols?.FirstOrDefault(p => p.Id == _protocolId); }
		}

		[VmBinding]
		public Connection Connection
		{
			get { return _connection; }
			set
			{
				if (value == _connection)
					return;
				_connection = value;
				NotifyPropertyChanged("Connection");
			}
		}

		[VmBinding("Enabled")]
		public bool IsEnabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled)
					return;
				_enabled = value;
				NotifyPropertyChanged("IsEnabled");
				SendToMacros(Commands.SetEnabled, value);
			}
		}

		[VmBinding("Connected")]
		public bool IsConnected
		{
			get { return _connected; }
			set
			{
				if (value == _connected)
					return;
				_connected = value;
				NotifyPropertyChanged("IsConnected");
			}
		}

		[VmBinding]
		public bool Flip
		{
			get { return _flip; }
			set
			{
				if (value == _flip)
					return;
				_flip = value;
				NotifyPropertyChanged("Flip");
				SendToMacros(Commands.SetFlipped, value);
			}
		}

		/// <summary>The switcher's tally of the camera's source (Config.UpdateTally copies it from TallyObject).</summary>
		internal Tally TallyObject { get; set; }

		[VmBinding]
		public bool TallyProgram
		{
			get { return _tallyProgram; }
			set
			{
				if (value == _tallyProgram)
					return;
				_tallyProgram = value;
				NotifyPropertyChanged("TallyProgram");
				if (value)
					UpdateDatalink(null);
			}
		}

		[VmBinding]
		public bool TallyPreview
		{
			get { return _tallyPreview; }
			set
			{
				if (value == _tallyPreview)
					return;
				_tallyPreview = value;
				NotifyPropertyChanged("TallyPreview");
				if (value)
					UpdateDatalink(null);
			}
		}

		/// <summary>The switcher input (0-based) whose picture the camera gives.</summary>
		[VmBinding]
		public int InputIndex
		{
			get { return _inputIndex; }
			set
			{
				if (value == _inputIndex)
					return;
				_inputIndex = value;
				NotifyPropertyChanged("InputIndex");
				SendToMacros(Commands.SetInput, value);
			}
		}

		/// <summary>The camera is the selected one (Config.CameraIndex).</summary>
		public bool IsSelected
		{
			get { return _selected; }
			set
			{
				if (value == _selected)
					return;
				_selected = value;
				NotifyPropertyChanged("IsSelected");
			}
		}

		/// <summary>
		/// Names the camera's shortcuts after its column ("cam1" gives "ptz_cam1_"), makes its preset
		/// page and hooks the preset requests: the gear edits the alias and comment, save stores the
		/// pose on the camera (with Shift held, only the thumbnail is retaken), load recalls it (an
		/// empty slot stores instead). The enable, input and flip commands of the column are attached.
		/// </summary>
		public void SetShortcutPrefix(string col_name)
		{
			string prefix = "ptz_" + col_name + "_";
			if (prefix == ShortcutPrefix && MemPresetDockModels != null)
				return;
			ShortcutPrefix = prefix;

			MemPresetDockModels = new MemPresetDockModel[Config.NUM_PRESET_PAGES];
			for (int page = 0; page < MemPresetDockModels.Length; page++)
			{
				int first = page * Config.NUM_PRESETS_PER_PAGE;
				var model = new MemPresetDockModel(ShortcutPrefix + page, string.Empty, Config.NUM_PRESETS_PER_PAGE,
					(index, saveName) => new MemPreset(first + index, saveName, this), ShortcutPrefix + "preset" + page);
				model.MemPresetGearRequest += (sender, e) =>
				{
					if (e.MemPreset is MemPreset mp)
						EditComment(mp);
				};
				model.MemPresetSaveRequest += (sender, e) =>
				{
					if (!(e.MemPreset is MemPreset mp))
						return;
					if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != System.Windows.Input.ModifierKeys.Shift)
						SaveHWPreset(mp.Index);
					mp.SaveSnapshot();
				};
				model.MemPresetLoadRequest += (sender, e) =>
				{
					if (!(e.MemPreset is MemPreset mp))
						return;
					if (mp.IsEmpty)
					{
						SaveHWPreset(mp.Index);
						mp.SaveSnapshot();
					}
					else
					{
						CallHWPreset(mp.Index);
					}
					_lastPreset = mp;
					UpdateDatalink(mp);
				};
				MemPresetDockModels[page] = model;
			}

			var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
			if (shortcuts != null)
			{
				shortcuts.AttachToShortcut(ShortcutPrefix + Commands.SetEnabled, (s, e) =>
				{
					try { IsEnabled = Convert.ToBoolean(e.Value); } catch { }
				});
				shortcuts.AttachToShortcut(ShortcutPrefix + Commands.SetInput, (s, e) =>
				{
					try { InputIndex = Convert.ToInt32(e.Value); } catch { }
				});
				shortcuts.AttachToShortcut(ShortcutPrefix + Commands.SetFlipped, (s, e) =>
				{
					try { Flip = Convert.ToBoolean(e.Value); } catch { }
				});
			}

			UpdateThumbnailPaths();
		}

		/// <summary>Opens the alias/comment dialog for a preset and keeps what it holds when it is accepted.</summary>
		internal void EditComment(MemPreset preset)
		{
			var dlg = new CommentDialogModel(preset.Alias, preset.Comment)
			{
				Header = string.Format(CultureInfo.InvariantCulture, "PTZ {0} preset {1}", Column?.Id ?? (Index + 1).ToString(CultureInfo.InvariantCulture), preset.Index + 1)
			};
			dlg = (CommentDialogModel)DialogModel.OpenDialog(dlg, System.Windows.Application.Current?.MainWindow);
			if (dlg.DialogResult != true)
				return;
			preset.Alias = dlg.Alias;
			preset.Comment = dlg.Comment;
		}

		/// <summary>Asks the camera controller to move the camera to a stored preset.</summary>
		public void CallHWPreset(int n)
		{
			TriggerCommand(Commands.SelectPreset, n);
		}

		/// <summary>Asks the camera controller to store the camera's pose as a preset.</summary>
		public void SaveHWPreset(int n)
		{
			TriggerCommand(Commands.SavePreset, n);
		}

		private void TriggerCommand(string command, object value)
		{
			if (string.IsNullOrEmpty(ShortcutPrefix))
				return;
			Shortcuts.Shortcuts.GetShortcuts()?.TriggerShortcut(ShortcutPrefix + command, value);
		}

		private void SendToMacros(string command, object value)
		{
			if (string.IsNullOrEmpty(ShortcutPrefix))
				return;
			var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
			if (shortcuts == null)
				return;
			shortcuts.SetState(ShortcutPrefix + command, value);
			shortcuts.SendShortcutToMacro(ShortcutPrefix + command, value);
		}

		#region Datalink

		/// <summary>
		/// Publishes the alias and comment of the camera's current preset to the data link: "PTZ PGM
		/// Alias/Comment" while the camera is on program, "PTZ PREV ..." while it is on preview. The
		/// preset is the one given, else the last one recalled; a camera on neither publishes nothing.
		/// </summary>
		internal void UpdateDatalink(MemPreset from_preset = null)
		{
			if (from_preset != null)
				_lastPreset = from_preset;
			var model = Model;
			if (model == null || !(TallyProgram || TallyPreview))
				return;
			var preset = _lastPreset;
			string alias = preset?.Alias ?? string.Empty;
			string comment = preset?.Comment ?? string.Empty;
			if (TallyProgram)
			{
				model.DataLinkStateData.SetKey("PTZ PGM Alias", alias);
				model.DataLinkStateData.SetKey("PTZ PGM Comment", comment);
			}
			if (TallyPreview)
			{
				model.DataLinkStateData.SetKey("PTZ PREV Alias", alias);
				model.DataLinkStateData.SetKey("PTZ PREV Comment", comment);
			}
		}

		/// <summary>
		/// The camera's identity on disk, the folders of its preset thumbnails: the protocol id, then
		/// for a serial camera its port and chain index, for an IP camera its address and port, for an
		/// NDI camera its index and source name (kept in the IP address). MemPreset skips empty parts
		/// and a part equal to the camera's index. Null without a protocol or connection.
		/// </summary>
		public string[] GlobalId
		{
			get
			{
				if (string.IsNullOrEmpty(_protocolId) || _connection == null)
					return null;
				if (_protocolId == NDI_PROTOCOL_ID || _connection.Type == connection_type_enum.connection_ndi)
				{
					return new[]
					{
						NDI_PROTOCOL_ID,
						Index.ToString(CultureInfo.InvariantCulture),
						_connection.IP?.Address ?? string.Empty
					};
				}
				if (_connection.Type == connection_type_enum.connection_ip)
				{
					return new[]
					{
						_protocolId,
						_connection.IP?.Address ?? string.Empty,
						_connection.IP == null ? string.Empty : _connection.IP.Port.ToString(CultureInfo.InvariantCulture)
					};
				}
				return new[]
				{
					_protocolId,
					_connection.Serial?.Port ?? string.Empty,
					_connection.Serial == null ? string.Empty : _connection.Serial.ChainIndex.ToString(CultureInfo.InvariantCulture)
				};
			}
		}

		#endregion

		#region Preset thumbs

		/// <summary>Re-resolves every preset's thumbnail and metadata (the camera's identity changed).</summary>
		internal void UpdateThumbnailPaths()
		{
			if (MemPresetDockModels == null)
				return;
			foreach (var dock in MemPresetDockModels)
			{
				if (dock == null)
					continue;
				foreach (var preset in dock.MemPresets.OfType<MemPreset>())
					preset.UpdateThumbnail();
			}
			UpdateDatalink(null);
		}

		/// <summary>
		/// The camera's presets for the "ptz_presets" web page: one page of presets, each with its
		/// index and thumbnail file ("" when it has none); 16 empty entries before the page exists.
		/// </summary>
		internal XElement GetXmlPage()
		{
			if (MemPresetDockModels != null && MemPresetDockModels.Length >= 1 && MemPresetDockModels[0] != null)
			{
				return new XElement("presets", MemPresetDockModels[0].MemPresets.Select((preset, index) =>
					new XElement("preset",
						new XAttribute("index", index),
						new XAttribute("thumbnail", preset != null ? GetExistingThumbnailPath(preset.DefaultThumbUri) : string.Empty))));
			}
			return new XElement("presets", Enumerable.Range(0, Config.NUM_PRESETS_PER_PAGE).Select(index =>
				new XElement("preset",
					new XAttribute("index", index),
					new XAttribute("thumbnail", string.Empty))));
		}

		/// <summary>The file of a thumbnail URI ("file://" dropped) when it exists, else "".</summary>
		internal static string GetExistingThumbnailPath(string thumbnail_path)
		{
			if (string.IsNullOrEmpty(thumbnail_path))
				return string.Empty;
			if (thumbnail_path.StartsWith("file://", StringComparison.Ordinal))
				thumbnail_path = thumbnail_path.Substring("file://".Length);
			try
			{
				return File.Exists(thumbnail_path) ? thumbnail_path : string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}

		#endregion
	}
}
