/*
 * Builds the frame buffer bin: one FrameBufferItem per framebuffer column, with the animated
 * buffers placed in one grid and then the static ones in another, all stored in m_fbItems keyed by
 * column index. The code treats the key order of m_fbItems as buffer order, so buffer N is the Nth
 * key. Shortcut triggers are routed to an item chosen by an explicit "index" value or by the
 * current selection. A background thread consumes XML "filewatcher" messages queued by
 * AddFc3Message and reports loading or loaded state through UpdateInput and InputLoaded. Another
 * thread waits on one named event per animated buffer to mark it rendered, and buffer XML updates
 * are merged and published as the "frame_buffers" page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.WebBrowser;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.Switcher.PlaybackSettings;
using Framework.UI.Video.WebServer;
using ShortcutHandler = Components.UI.Shortcuts.Shortcuts;

namespace Components.UI.Switcher
{
	/// <summary>
	/// Interaction logic for FrameBufferBin.xaml
	/// </summary>
	public partial class FrameBufferBin : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Read once per process from the "/features/animated_titles" setting. Any value other than
		/// "true" (case ignored) keeps the render-watcher thread from starting.
		/// </summary>
		private static readonly bool _supportsAnimatedTitles = Access.Setting("/features/animated_titles").Equals("true", StringComparison.OrdinalIgnoreCase);
		/// <summary>
		/// Static, so it is shared by every instance. Each constructor run outside design mode
		/// replaces it with a new PlaybackSettings, and the PlaybackSettings property returns the
		/// one created last.
		/// </summary>
		private static PlaybackSettings m_PlaybackSettings;

		/// <summary>
		/// Re-raised from each item's own RequestBufferConfig through OnRequestBufferConfig,
		/// keeping the item as sender.
		/// </summary>
		public event EventHandler<RequestConfigArgs> RequestBufferConfig;

		public ObservableCollection<FrameBufferItem> FrameBuffers { get; set; } = new ObservableCollection<FrameBufferItem>();
		/// <summary>
		/// Keyed by the item's column index. Position in key order is the 1-based buffer number
		/// minus one, so the first key is buffer 1.
		/// </summary>
		private Dictionary<int, FrameBufferItem> m_fbItems = new();
		/// <summary>
		/// Queue between AddFc3Message callers and Fc3ThreadProc, which blocks on Take until a
		/// message arrives.
		/// </summary>
		private BlockingCollection<string> _fcMessages = new BlockingCollection<string>();
		/// <summary>
		/// One auto-reset named event per animated buffer. Slot i matches FrameBuffers[i] because
		/// the animated items are added first.
		/// </summary>
		private WaitHandle[] waitHandles;
		/// <summary>
		/// 1-based position in m_fbItems key order, persisted in the session as "selected_buffer".
		/// </summary>
		private int m_selectedBuffer = 1;

		/// <summary>
		/// Serializes OnLnkXmlUpdated so _lastBufferUpdates and _pageDict are read and rebuilt as
		/// one step.
		/// </summary>
		private object _lockBufferUpdatesList = new object(); //for buffer updates
		/// <summary>
		/// Holds the last wrapped update for each first-child element name. A later update with the
		/// same name replaces the earlier one.
		/// </summary>
		private Dictionary<string, XElement> _lastBufferUpdates = new Dictionary<string, XElement>();
		private PageDictionary _pageDict = new PageDictionary();

		private FramebufferBinServer m_server;
		/// <summary>
		/// Both worker loops test this flag between iterations.
		/// </summary>
		private bool exit = false;

		public FrameBufferBin()
		{
			System.Windows.Application.Current.Exit += (a, b) => exit = true;

			// Started before InitializeComponent and even in design mode. It sits blocked on the
			// queue until AddFc3Message supplies a message.
			new Thread(this.Fc3ThreadProc) { IsBackground = true, Name = "FrameBufferBin FC3 message handler" }.Start();

			if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
				m_PlaybackSettings = new PlaybackSettings();

			InitializeComponent();

			// In design mode construction stops here, so shortcuts, session, disk and Versioning
			// are never touched.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return;

			this.HookShortcutTriggers();

			if (Switcher.process_Incoming_Source_Changes != null)
			{
				Switcher.process_Incoming_Source_Changes.InputChanged += process_Incoming_Source_Changes_InputChanged;
			}

			// Removes any children declared in XAML so only generated items remain.
			if (Animated_UniformGrid.Children.Count > 0) Animated_UniformGrid.Children.Clear();
			if (Static_UniformGrid.Children.Count > 0) Static_UniformGrid.Children.Clear();

			// Every item gets this same folder as its WatchFolder.
			string directory = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.FrameBufferMedia);

			// Animated buffers take the first NumOfFrmBfrsSupportAnim columns, and the first
			// NumOfFrmBfrsSupportHtml of those also get HTML. With 3 animated and 2 HTML, buffers
			// 1 and 2 support both and buffer 3 supports animation only.
			int TrueNumOfFrmBfrsSupportAnim = Versioning.NumOfFrmBfrsSupportAnim;
			int TrueNumOfFrmBfrsSupportHtml = Versioning.NumOfFrmBfrsSupportHtml;

			if (TrueNumOfFrmBfrsSupportAnim != 0)
			{
				AnimatedHeader.Visibility = Visibility.Visible;
				Animated_UniformGrid.Visibility = Visibility.Visible;

				if (TrueNumOfFrmBfrsSupportHtml > 0)
				{
					AnimationHeaderTextblock.Text = "ANIMATION AND HTML";
				}
			}
			else
			{
				AnimatedHeader.Visibility = Visibility.Collapsed;
				Animated_UniformGrid.Visibility = Visibility.Collapsed;
			}

			for (int i = 0; i < TrueNumOfFrmBfrsSupportAnim; i++)
			{
				// Takes the i-th framebuffer column. Its ColumnIndex, not i, selects the
				// PhysicalInputs slot and the dictionary key.
				Column column = ColumnList.GetColumnList(Interfaces.Constants.ColumnType.FrameBuffer)[i];

				// Pads PhysicalInputs with default entries until ColumnIndex is a valid index.
				// With Count 2 and ColumnIndex 4, three entries are added and Count becomes 5.
				while (m_PlaybackSettings.PhysicalInputs.Count - 1 < column.ColumnIndex)
				{
					m_PlaybackSettings.AddDefaultItemToList("PhysicalInputs");
				}

				FrameBufferItem item = new FrameBufferItem(m_PlaybackSettings.PhysicalInputs[column.ColumnIndex], i + 1);
				item.RequestBufferConfig += this.OnRequestBufferConfig;
				item.LnkXmlUpdated += this.OnLnkXmlUpdated;
				item.FBColumn = column;

				if (TrueNumOfFrmBfrsSupportHtml > 0)
				{
					item.SupportsHtml = true;
					// Counting the budget down means only the first HTML-count animated buffers
					// receive SupportsHtml.
					TrueNumOfFrmBfrsSupportHtml--;
				}

				item.SupportsAnimation = true;

				// The negative top and right margins make neighbouring items overlap by one pixel
				// on those sides.
				item.Margin = new Thickness(0, -1, -1, 0);
				item.WatchFolder = directory;

				if (item.FBColumn != null)
				{
					int colindex = item.FBColumn.ColumnIndex;
					item.BufferNumber = i + 1;
					item.AttachToShortcuts();

					// Add throws if two columns share a ColumnIndex, which aborts construction.
					m_fbItems.Add(colindex, item);
					FrameBuffers.Add(item);

					this.Animated_UniformGrid.Children.Add(item);

					// Folder errors are swallowed so an unusable media path does not stop the bin
					// from loading.
					try
					{
						string parentFolder = Path.Combine(item.WatchFolder, "BUFFER " + item.BufferNumber.ToString());
						if (!System.IO.Directory.Exists(parentFolder))
						{
							System.IO.Directory.CreateDirectory(item.WatchFolder);
						}
					}
					catch { }

					// Per-buffer preset folder under the session directory, named by
					// ShortcutsPrefix; creation failures are ignored.
					string presetFolder = SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + item.ShortcutsPrefix.ToString();
					if (!System.IO.Directory.Exists(presetFolder))
					{
						try
						{
							System.IO.Directory.CreateDirectory(presetFolder);
						}
						catch { }
					}

					// Seeds the per-buffer shortcut states so they reflect each item before any of
					// its events fire.
					ShortcutHandler.GetShortcuts().SetState(item.ShortcutsPrefix + "_has_rendered", item.HasRendered);
					ShortcutHandler.GetShortcuts().SetState(item.ShortcutsPrefix + "_is_loading", item.IsLoading);
					ShortcutHandler.GetShortcuts().SetState(item.ShortcutsPrefix + "_filename", item.FbDataItem.Filename ?? "");
				}

			}

			if (Versioning.NumOfFrmBfrs == 0)
			{
				StaticHeader.Visibility = Visibility.Collapsed;
				Static_UniformGrid.Visibility = Visibility.Collapsed;
			}
			else
			{
				StaticHeader.Visibility = Visibility.Visible;
				Static_UniformGrid.Visibility = Visibility.Visible;
			}

			// Static buffers continue the numbering after the animated ones, up to TotalFrmBfrs.
			// With 2 animated and a total of 5, column list entries 2 to 4 become static buffers
			// 3, 4 and 5.
			for (int i = TrueNumOfFrmBfrsSupportAnim; i < Versioning.TotalFrmBfrs; i++)
			{
				Column column = ColumnList.GetColumnList(Interfaces.Constants.ColumnType.FrameBuffer)[i];

				while (m_PlaybackSettings.PhysicalInputs.Count - 1 < column.ColumnIndex)
				{
					m_PlaybackSettings.AddDefaultItemToList("PhysicalInputs");
				}

				FrameBufferItem item = new FrameBufferItem(m_PlaybackSettings.PhysicalInputs[column.ColumnIndex], i + 1);
				item.RequestBufferConfig += this.OnRequestBufferConfig;
				item.LnkXmlUpdated += this.OnLnkXmlUpdated;
				item.FBColumn = column;
				item.SupportsAnimation = false;

				item.Margin = new Thickness(0, -1, -1, 0);
				item.WatchFolder = directory;
				if (item.FBColumn != null)
				{
					int colindex = item.FBColumn.ColumnIndex;
					item.BufferNumber = i + 1;
					item.AttachToShortcuts();

					m_fbItems.Add(colindex, item);
					FrameBuffers.Add(item);

					this.Static_UniformGrid.Children.Add(item);

					try
					{
						string parentFolder = Path.Combine(item.WatchFolder, "BUFFER " + item.BufferNumber.ToString());
						if (!System.IO.Directory.Exists(parentFolder))
						{
							System.IO.Directory.CreateDirectory(item.WatchFolder);
						}
					}
					catch { }

					string presetFolder = SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + item.ShortcutsPrefix.ToString();
					if (!System.IO.Directory.Exists(presetFolder))
					{
						try
						{
							System.IO.Directory.CreateDirectory(presetFolder);
						}
						catch { }
					}

					ShortcutHandler.GetShortcuts().SetState(item.ShortcutsPrefix + "_has_rendered", item.HasRendered);
					ShortcutHandler.GetShortcuts().SetState(item.ShortcutsPrefix + "_is_loading", item.IsLoading);
					ShortcutHandler.GetShortcuts().SetState(item.ShortcutsPrefix + "_filename", item.FbDataItem.Filename ?? "");
				}

			}


			// Restores the selection from the session. A missing or unparsable value becomes 1 and
			// is written back.
			if (!int.TryParse(SessionHandler.GetSessionHandler().GetAttribute("selected_buffer", "framebuffers"), out m_selectedBuffer))
			{
				m_selectedBuffer = 1;
				SessionHandler.GetSessionHandler().SetAttribute("selected_buffer", m_selectedBuffer.ToString(), "framebuffers", true);
			}

			// An out-of-range stored value, such as 7 with 4 buffers, falls back to 1 without
			// rewriting the session.
			if (m_selectedBuffer < 1 || m_selectedBuffer > m_fbItems.Count) m_selectedBuffer = 1;
			ShortcutHandler.GetShortcuts().SetState("framebuffer_select", m_selectedBuffer);

			foreach (var kv in m_fbItems)
			{
				// Compares the column key at the selected 1-based position with the dictionary key.
				kv.Value.IsSelected = (kv.Key == m_fbItems.Keys.ElementAt(m_selectedBuffer - 1));
			}

			// Created only after every item is registered in m_fbItems.
			m_server = new FramebufferBinServer(this, "UI|filewatcher:response");
			
			// The render watcher runs only when the feature setting is on and at least one
			// animated buffer exists.
			if (_supportsAnimatedTitles && TrueNumOfFrmBfrsSupportAnim > 0)
			{
				waitHandles = new WaitHandle[TrueNumOfFrmBfrsSupportAnim];

				for (int i = 0; i < TrueNumOfFrmBfrsSupportAnim; i++)
				{
					// Named events are system-wide, so anything that signals "bufferNrendered" by
					// that name reaches slot N-1 of this array.
					waitHandles[i] = new EventWaitHandle(false, EventResetMode.AutoReset, string.Format("buffer{0}rendered", i + 1));
				}

				new Thread(LiveGfxLoadedThreadProc) { IsBackground = true, Name = "FrameBufferBin LiveGfx Loaded watcher" }.Start();

			}
		}

		public static PlaybackSettings PlaybackSettings
		{
			get { return m_PlaybackSettings; }
		}

		/// <summary>
		/// Polls on the thread pool every 20 ms, up to 1500 checks (30 seconds), for the shortcut
		/// system to initialize. If it never does, no framebuffer shortcuts are attached and
		/// nothing is reported.
		/// </summary>
		private void HookShortcutTriggers()
		{
			Task.Run(() =>
			{
				ShortcutHandler ShortcutsHandler = ShortcutHandler.GetShortcuts();

				// Wait until the shortcuts system is loaded, then hook up the events
				for (int x = 0; x < 30 * 1000; x += 20) // Wait upto 30 seconds
				{
					if (ShortcutHandler.GetShortcuts().IsInitialized)
					{
						// The attach is queued to the UI dispatcher because the handler works with
						// WPF items; the loop breaks as soon as it is queued.
						this.Dispatcher.BeginInvoke(() =>
                        {
                            ShortcutsHandler.AttachToShortcut("framebuffer_add", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_clear", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_speed", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_preset_assign", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_preset_select", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_play", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_stop", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_rehearse", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_select", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_set_line_property", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_set_image_property", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_begin_edit", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_end_edit", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_save_png", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_store_data_preset", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_clear_data_preset", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_rename_data_preset", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_select_data_preset", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_set_layer_enabled", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_set_all_layers_enabled", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_store_anim_preset", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_clear_anim_preset", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_rename_anim_preset", this.OnFBShortcutTrigger);
                            ShortcutsHandler.AttachToShortcut("framebuffer_title_select_anim_preset", this.OnFBShortcutTrigger);

                            ShortcutsHandler.AttachToShortcut("framebuffer_html_runjs", this.OnFBShortcutTrigger);
                        });
						break;
					}
					Thread.Sleep(20);
				}
			});
		}

		/// <summary>
		/// Resolves the target buffer first. An explicit "index" value is 1-based; without one the
		/// current selection, clamped into range, is used. An explicit index outside 1 to Count
		/// drops the trigger, and the valid position is converted to its column key before
		/// dispatching on the shortcut name.
		/// </summary>
		private void OnFBShortcutTrigger(object sender, ShortcutEventArgs e)
		{
			int index = (e.HasValue("index")) ? (int)e.GetValue("index") : -1;
			if (index == -1)
			{
				// With no items, Max(1, Min(0, x)) yields 1, and the range check below then
				// returns.
				m_selectedBuffer = Math.Max(1, Math.Min(m_fbItems.Count, m_selectedBuffer));
				index = m_selectedBuffer;
			}

			if (index < 1 || index > m_fbItems.Count) return;

			int column = m_fbItems.Keys.ElementAt(index - 1);

			if (m_fbItems[column] == null || !m_fbItems.ContainsKey(column)) return;

			switch (e.ShortcutName)
			{
				case "framebuffer_select":

					// The new selection comes from e.Value, not from "index". Values that are not
					// int are ignored.
					if (e.Value != null && e.Value.GetType() == typeof(int))
					{
						index = ((int)e.Value);

						// Reselecting the current buffer does nothing, so it causes no session
						// write and no Serialize call.
						if (index == m_selectedBuffer) break;

						if (index < 1 || index > m_fbItems.Count)
						{
							NotificationSystem.Instance.AddMessage("framebuffer_select: invalid index value.", PriorityLevel.Error);
							break;
						}
						ShortcutHandler ShortcutsHandler = ShortcutHandler.GetShortcuts();

						m_selectedBuffer = index;
						ShortcutsHandler.SetState("framebuffer_select", m_selectedBuffer);

						foreach (var kv in m_fbItems)
						{
							kv.Value.IsSelected = (kv.Key == m_fbItems.Keys.ElementAt(m_selectedBuffer - 1));
						}

						// Uses the same key the constructor reads, so the selection survives a
						// restart.
						SessionHandler.GetSessionHandler().SetAttribute("selected_buffer", m_selectedBuffer.ToString(), "framebuffers", true);

						try
						{
							//Serialize the preset to make sure the latest import is loaded when selecting the layer
							int idx2 = m_fbItems.Keys.ElementAt(index - 1);
							m_fbItems[idx2].Serialize(false);
						}
						catch { }
					}
					break;

				case "framebuffer_add":

					// Loads the file only when the buffer is empty or the path differs according
					// to ComparePaths. The same file is not reloaded.
					string filenameA = e.HasValue("filename") ? (string)e.GetValue("filename") : string.Empty;

					if (m_fbItems[column].FbDataItem != null)
					{
						if (string.IsNullOrEmpty(m_fbItems[column].FbDataItem.Filename) || IoPathUtilities.ComparePaths(m_fbItems[column].FbDataItem.Filename, filenameA) != 0)
						{
							m_fbItems[column].AddFile(filenameA);
						}
					}
					break;

				case "framebuffer_clear":

					m_fbItems[column].ClearSelectedPreset();

					break;

				case "framebuffer_speed":

					// A numeric "speed" wins. Otherwise "speed_name" maps, case-insensitively,
					// slow/s to 0.5, medium/m to 1.0, fast/f to 2.0 and pause/p to 0.0. An unknown
					// name leaves the speed unchanged.
					double speed = e.HasValue("speed") ? (double)e.GetValue("speed") : double.NaN;
					string speedName;


					if (double.IsNaN(speed))
					{
						speedName = (e.HasValue("speed_name") ? (string)e.GetValue("speed_name") : string.Empty).ToLower();

						if (speedName == "slow" || speedName == "s")
						{
							speed = 0.5;
						}
						else if (speedName == "medium" || speedName == "m")
						{
							speed = 1.0;
						}
						else if (speedName == "fast" || speedName == "f")
						{
							speed = 2.0;
						}
						else if (speedName == "pause" || speedName == "p")
						{
							speed = 0.0;
						}
						else break;
					}

					m_fbItems[column].PhysicalInput.UISpeed = (float)speed;

					break;

				case "framebuffer_preset_assign":

					// Defaults are no selection and animation preset 1.
					string filenameB = e.HasValue("filename") ? (string)e.GetValue("filename") : string.Empty;
					bool selectB = e.HasValue("select") ? (bool)e.GetValue("select") : false;
					int animBufferNumber = (e.HasValue("anim_preset")) ? (int)e.GetValue("anim_preset") : 1;
					bool isUrl = Components.UI.WebBrowser.Utilities.IsValidUrl(filenameB);

					// Assigns when the buffer is empty, when the filename is a URL (URLs are
					// always reassigned), or when the path differs. If the same file is already
					// loaded, an explicit anim_preset only switches the animation preset.
					if (m_fbItems[column].FbDataItem != null && (string.IsNullOrEmpty(m_fbItems[column].FbDataItem.Filename) || isUrl || IoPathUtilities.ComparePaths(m_fbItems[column].FbDataItem.Filename, filenameB) != 0))
					{
						m_fbItems[column].PresetAssign(-1, filenameB, selectB, animBufferNumber);
					}
					else if (e.HasValue("anim_preset"))
					{
						m_fbItems[column].SelectAnimPreset(animBufferNumber, true);
					}
					break;

				case "framebuffer_play":
					m_fbItems[column].StartPlay();
					break;

				case "framebuffer_stop":
					m_fbItems[column].StopPlay();
					break;

				case "framebuffer_rehearse":
					m_fbItems[column].RehearsePlay();
					break;

				case "framebuffer_html_runjs":

					// An empty or missing script is ignored.
					string jStr = e.HasValue("script") ? (string)e.GetValue("script") : string.Empty;
					if (!string.IsNullOrEmpty(jStr))
						m_fbItems[column].HtmlExecuteJS(jStr);

					break;

				default:

					// Any other framebuffer_* shortcut is forwarded to the target buffer's own
					// shortcut. The name is rebuilt as "bfr" + number + the rest after
					// "framebuffer".
					if (e.ShortcutName.StartsWith("framebuffer_"))
					{
						string propertyName = Components.UI.Controls.ControlsHelper.RemoveStrFromBeginning(e.ShortcutName, "framebuffer");
						// With index 2 and a propertyName of "_title_begin_edit", the forwarded
						// name is "bfr2_title_begin_edit".
						string shortcutName = string.Format("bfr{0}{1}", index, propertyName);

						ShortcutEventArgs parameters = e.Clone();
						parameters.ShortcutName = shortcutName;
						parameters.CreatedByDelegate = true;

						e.Delegated = true;

						ShortcutHandler.GetShortcuts().TriggerShortcut(shortcutName, parameters, ShortcutProcessing.ExcludeDelegates);
					}
					break;
			}
		}

		/// <summary>
		/// Recursively copies files and subfolders, overwriting existing files. Individual file
		/// copy failures are skipped silently, while errors listing or creating folders propagate
		/// to the caller. An empty source produces an empty destination folder.
		/// </summary>
		public static void CopyFolder(string sourceFolder, string destFolder)
		{
			if (!Directory.Exists(destFolder))
				Directory.CreateDirectory(destFolder);
			string[] files = Directory.GetFiles(sourceFolder);
			foreach (string file in files)
			{
				string name = Path.GetFileName(file);
				string dest = Path.Combine(destFolder, name);
				try
				{
					File.Copy(file, dest, true);
				}
				catch { }
			}
			string[] folders = Directory.GetDirectories(sourceFolder);
			foreach (string folder in folders)
			{
				string name = Path.GetFileName(folder);
				string dest = Path.Combine(destFolder, name);
				CopyFolder(folder, dest);
			}
		}

		/// <summary>
		/// Here index is a 0-based position in key order, unlike the 1-based shortcut index, so
		/// input 0 is buffer 1. An out-of-range index is ignored; otherwise the item is told the
		/// file is loading.
		/// </summary>
		public void UpdateInput(int index, string filename)
		{
			if (index < 0 || index > m_fbItems.Count - 1) return;

			if (index < m_fbItems.Keys.Count())
			{
				int column = m_fbItems.Keys.ElementAt(index);

				if (m_fbItems.ContainsKey(column) && m_fbItems[column] != null)
				{
					m_fbItems[column].FileLoading(filename);
				}
			}
		}

		/// <summary>
		/// Uses the same 0-based mapping as UpdateInput and tells the item the file has finished
		/// loading.
		/// </summary>
		public void InputLoaded(int index, string filename)
		{
			if (index < 0 || index > m_fbItems.Count - 1) return;

			if (index < m_fbItems.Keys.Count())
			{
				int column = m_fbItems.Keys.ElementAt(index);

				if (m_fbItems.ContainsKey(column) && m_fbItems[column] != null)
				{
					m_fbItems[column].FileLoaded(filename);
				}
			}
		}

		/// <summary>
		/// Sets program and preview flags for every buffer column from the switcher's active-source
		/// state. An empty ActiveColumnSources clears both flags on all buffers.
		/// </summary>
		private void process_Incoming_Source_Changes_InputChanged(object sender, InputChangedArgs e)
		{
			if (e == null) return;

			foreach (int key in m_fbItems.Keys)
			{
				if (e.ActiveColumnSources.Count == 0 || e.ActiveColumnSources[key] == SourceActive.Inactive)
				{
					m_fbItems[key].IsOnProgram = false;
					m_fbItems[key].IsOnPreview = false;
				}
				else if ((e.ActiveColumnSources[key] & SourceActive.ActiveOnMain) == SourceActive.ActiveOnMain)
				{
					m_fbItems[key].IsOnProgram = true;
					m_fbItems[key].IsOnPreview = false;
				}
				else if ((e.ActiveColumnSources[key] & SourceActive.ActiveOnPreview) == SourceActive.ActiveOnPreview)
				{
					m_fbItems[key].IsOnProgram = false;
					m_fbItems[key].IsOnPreview = true;
				}
				else if (e.AllStates[eAllSwitcherSources.Preview].First == key)
				{
					m_fbItems[key].IsOnProgram = false;
					m_fbItems[key].IsOnPreview = true;
				}
				else
				{
					m_fbItems[key].IsOnProgram = false;
					m_fbItems[key].IsOnPreview = false;
				}
			}
		}

		/// <summary>
		/// Wraps e.LnkXml in a "buffers" element and stores it under its first child's name. It
		/// then rebuilds the whole page from every stored update and publishes it. Null or empty
		/// updates are ignored.
		/// </summary>
		public void OnLnkXmlUpdated(object sender, UpdateBufferXmlEventArgs e)
		{
			lock (_lockBufferUpdatesList)
			{
				if (e.LnkXml != null)
				{
					XElement xme = new XElement("buffers", e.LnkXml);
					if (xme.Elements().Count() > 0 && xme.Elements().First().Name != null)
					{
						//sorted by source name (Buffer texts and animations, etc)
						_lastBufferUpdates[xme.Elements().First().Name.ToString()] = xme;
						// Carries the selection as it stands at this update; a selection change
						// alone does not republish the page.
						XElement lastbufupdate = new XElement("buffers", new XAttribute("selected_buffer", m_selectedBuffer));
						foreach (var item in _lastBufferUpdates) lastbufupdate.Add(item.Value.Elements());
						_pageDict.UpdatePage("frame_buffers", lastbufupdate.ToString());
					}
				}
			}
		}

		/// <summary>
		/// With no subscriber the request is dropped.
		/// </summary>
		private void OnRequestBufferConfig(object sender, RequestConfigArgs args)
		{
			if (this.RequestBufferConfig != null)
				this.RequestBufferConfig(sender, args);
		}

		/// <summary>
		/// Null messages are ignored. OperationCanceledException closes the queue. Any other
		/// failure, such as adding after CompleteAdding, is swallowed and the message is lost.
		/// </summary>
		public void AddFc3Message(string messageString)
		{
			if (messageString == null) return;

			try
			{
				_fcMessages.Add(messageString);
			}
			catch (OperationCanceledException)
			{
				_fcMessages.CompleteAdding();
				return;
			}
			catch { }

		}

		private void LiveGfxLoadedSafeThreadProc(object state)
		{
			if (waitHandles == null || !_supportsAnimatedTitles) return;

			while (!exit)
			{
				ExceptionLogger.PerformActionAndLogExceptions(LiveGfxLoadedThreadProc, state);
			}

		}
		/// <summary>
		/// Wakes at least every 500 ms to check exit. When "buffer2rendered" is signaled, WaitAny
		/// returns 1 and FrameBuffers[1], which is buffer 2, is marked rendered. If several handles
		/// are signaled at once, the lowest is handled first and the rest on later passes.
		/// </summary>
		private void LiveGfxLoadedThreadProc(object state)
		{
			if (waitHandles == null || !_supportsAnimatedTitles) return;

			while (!exit)
			{
				int index = WaitHandle.WaitAny(waitHandles, 500);
				if (index != WaitHandle.WaitTimeout && index > -1 && index < waitHandles.Length)
				{
					// HasRendered is set from this background thread, not from the UI thread.
					FrameBuffers[index].HasRendered = true;
				}
			}
		}

		private void Fc3SafeThreadProc(object state)
		{
			while (!exit)
			{
				ExceptionLogger.PerformActionAndLogExceptions(Fc3ThreadProc, state);
			}
		}
		/// <summary>
		/// Blocks in Take, then parses each message and ignores any root element not named
		/// "filewatcher". A status containing "loading" (case ignored) routes to UpdateInput, and
		/// anything else to InputLoaded. For example, input="1" with status "Loading" calls
		/// UpdateInput(1, …) for buffer 2. Parse errors and other exceptions are swallowed and the
		/// loop continues.
		/// </summary>
		private void Fc3ThreadProc(object state)
		{
			while (!exit)
			{
				try
				{
					XElement xml = XElement.Parse(_fcMessages.Take());

					if (xml == null || xml.Name != "filewatcher") continue;

					if (xml.Attribute("input") != null || xml.Attribute("filename") != null)
					{
						int inputNumber = -1;
						string fn = xml.Attribute("filename").Value;
						bool loading = false;

						if (xml.Attribute("status") != null && !string.IsNullOrEmpty(xml.Attribute("status").Value))
						{
							loading = xml.Attribute("status").Value.ToLower().Contains("loading");
						}

						if (int.TryParse(xml.Attribute("input").Value, out inputNumber))
						{
							if (loading)
								UpdateInput(inputNumber, fn);
							else
								InputLoaded(inputNumber, fn);
						}
					}
				}
				catch (OperationCanceledException)
				{
					// Closing the queue stops further adds, and the break ends this thread.
					_fcMessages.CompleteAdding();
					break;
				}
				catch { }
			}
		}
	}
}
