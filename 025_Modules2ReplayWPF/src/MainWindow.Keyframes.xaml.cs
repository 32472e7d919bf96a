/*
 * Drives keyframe editing on the active output's preview: stepping between keyframes, toggling,
 * clearing, saving and discarding them. Each button handler does its action and then sends a named
 * shortcut to the macro system. Most actions start from the main model's active output and its
 * current preview, and they do nothing when there is no preview. Mouse input over the output goes
 * to the shared PTZ controller. The file also fills in macro variables, builds the playlist import
 * menu item, releases the disposable helpers and reads the padding of the tags grid cells.
 */
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.PTZ;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video.DataLink;
using Framework.UI.Video.WebServer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace Modules2.Replay.WPF
{
	public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
	{
		/// <summary>
		/// Starts at 4 and is replaced in TagsDataGrid_Loaded by the top plus bottom padding of the
		/// first column's cell style.
		/// </summary>
		private static double m_TagsCellPadding = 4d;

		public static RoutedCommand AddToSocialMediaCommand = new RoutedCommand();
		public static RoutedCommand KeyframeUpdateCommand = new RoutedCommand();

		private static float _DefaultOutputGaindB = 20f;

		/// <summary>
		/// The labels are resolved once, when the type initializes. The value -1 means "follow
		/// controlled output", and 0 and 1 pick output A or B.
		/// </summary>
		private static readonly KeyValuePair<string, int>[] phonesDestList = new KeyValuePair<string, int>[]
		{
			new KeyValuePair<string, int>(LocalizedString.GetStringResource("FollowControlledOutput"), -1),
			new KeyValuePair<string, int>(LocalizedString.GetStringResource("OutputA"), 0),
			new KeyValuePair<string, int>(LocalizedString.GetStringResource("OutputB"), 1)
		};

		public static Dictionary<int, DataGridLength[]> TagsDataGridColumnWidthInfo { get; set; } = new Dictionary<int, DataGridLength[]>();

		/// <summary>
		/// Scaled by 8, so a 2-pixel 3D border gives 16. The height adds the caption height on top
		/// of that.
		/// </summary>
		private static readonly int DEVMODE_WINDOWBORDER_WIDTH = System.Windows.Forms.SystemInformation.Border3DSize.Width * 8;
		private static readonly int DEVMOVE_WINDOWBORDER_HEIGHT = System.Windows.Forms.SystemInformation.Border3DSize.Height * 8 + System.Windows.Forms.SystemInformation.CaptionHeight;

		/// <summary>
		/// Read once, when the type initializes. The case-insensitive compare accepts "TRUE" too,
		/// and any other value counts as false.
		/// </summary>
		private static readonly bool _supportsExcelTags = FrameWork.Versions.CLR.Access.Setting("/features/tags_excel").Equals("true", StringComparison.OrdinalIgnoreCase);

		public static readonly DependencyProperty HasTagsExportProperty =
			DependencyProperty.Register("HasTagsExport", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets whether rendering of Clip angle previews is enabled.
		/// </summary>
		public static readonly DependencyProperty RenderClipAnglePreviewsProperty =
			DependencyProperty.Register("RenderClipAnglePreviews", typeof(bool), typeof(MainWindow), new UIPropertyMetadata(true, OnRenderClipAnglePreviewsChanged));

		public MainModel GetMainModel
		{
			get { return m_main_model; }
		}

		/// <summary>
		/// The combo text is mapped back to the enum through its description. Only eSystemclock
		/// becomes "system_time", and every other source is sent as "embedded_input". source_num
		/// carries the enum's integer value.
		/// </summary>
		private void ProductionClockSourceSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if (comboBox == null || comboBox.SelectedItem == null)
			{
				return;
			}

			ClockSourceType clockSource = ProductionClockModel.GetValueFromDescription<ClockSourceType>(comboBox.SelectedItem.ToString());
			int sourceNum = (int)clockSource;
			string source = clockSource == ClockSourceType.eSystemclock ? "system_time" : "embedded_input";

			XElement update = new XElement("master_clock_update");
			update.Add(new XAttribute("source", source), new XAttribute("source_num", sourceNum));

			// With no current master timecode, the selection change sends nothing and has no
			// effect.
			if (Framework.UI.Video.MasterTimecode.CurrentMasterTimecode != null)
			{
				Framework.UI.Video.MasterTimecode.CurrentMasterTimecode.SendXmlString("UI:command", update.ToString());
			}
		}

		private void TimecodeReferenceCheckboxClick(object sender, RoutedEventArgs e)
		{
			_ = sender;
			_ = e;
		}

		/// <summary>
		/// Navigation is blocked while the active player renders to file. A null player does not
		/// block it.
		/// </summary>
		public void PrevKeyframe()
		{
			PlaybackController playa = m_controller_main.GetActivePlaya();
			if (playa != null && playa.IsRenderingToFile)
			{
				return;
			}

			OutputVideoPreview preview = m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput;
			if (preview != null)
			{
				preview.SelectPreviousKeyframe();
			}
		}

		public void NextKeyframe()
		{
			PlaybackController playa = m_controller_main.GetActivePlaya();
			if (playa != null && playa.IsRenderingToFile)
			{
				return;
			}

			OutputVideoPreview preview = m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput;
			if (preview != null)
			{
				preview.SelectNextKeyframe();
			}
		}

		/// <summary>
		/// The action runs first, and then its shortcut name goes to the macro system so that
		/// macros bound to it also fire.
		/// </summary>
		private void PrevKeyframeButton_Click(object sender, RoutedEventArgs e)
		{
			PrevKeyframe();

			// send shortcut to Macro
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_previous";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		private void NextKeyframeButton_Click(object sender, RoutedEventArgs e)
		{
			NextKeyframe();

			// send shortcut to Macro
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_next";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		/// <summary>
		/// Does nothing in live mode. On a selected keyframe it removes it, and otherwise it adds
		/// one. The toggle button is then set to match the new state.
		/// </summary>
		public void ToggleKeyframe()
		{
			if (GetMainModel?.Output(GetMainModel.ActiveOutput).ActiveMode == OutputModel.Mode.eLive)
			{
				return;
			}

			OutputVideoPreview preview = m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput;
			if (preview == null)
			{
				return;
			}

			if (preview.IsKeyframeSelected())
			{
				preview.RemoveKeyframe();
				SetRemoveKeyframeBtnState(false);
				return;
			}

			preview.SetKeyframe();
			SetRemoveKeyframeBtnState(true);
		}

		/// <summary>
		/// Uses the given grid, or the active grid when none is given. Playlist grids clear their
		/// selected items. For clip grids, native clips are cleared only for the selected angles,
		/// and other clips are cleared completely.
		/// </summary>
		public void DeleteAllKeyframes(ReplayDataGrid dg = null)
		{
			if (dg == null)
			{
				dg = GetActiveDataGrid();
			}

			if (dg == null)
			{
				return;
			}

			if (dg.IsPlaylist)
			{
				List<PlayListItem> items = DataGridUtils.GetSelectedPlaylistItems(dg);
				if (items != null && items.Count > 0)
				{
					items.ForEach(x => x.ClearAllKeyFrames());
				}
			}
			else
			{
				foreach (SelectedClip selected in DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media))
				{
					Clip clip = selected.Clip;
					if (clip.IsNative)
					{
						foreach (int angle in selected.Angles)
						{
							clip.ClearAllKeyFrames(angle);
						}
						continue;
					}

					clip.ClearAllKeyFrames();
				}
			}
		}

		public void ResetPtz()
		{
			if (m_main_model.Output(m_main_model.ActiveOutput).CurrentOutput == null)
			{
				return;
			}

			PtzController.CenterPtz();
		}

		public void SetRemoveKeyframeBtnState(bool value)
		{
			KeyframeToggleButton.IsChecked = value;
		}

		/// <summary>
		/// Needs an active collection and pan-and-scan enabled. The cache is dumped before the PTZ
		/// interaction is marked complete.
		/// </summary>
		public void SavekeyFrames()
		{
			IKeyframeCollection collection = GetActiveCollection();
			if (collection == null || !EnablePanAndScan)
			{
				return;
			}

			KeyframeCollection.DumpCache(collection);
			PtzController.PTZComplete();
		}

		public void DiscardKeyframes()
		{
			IKeyframeCollection collection = GetActiveCollection();
			if (collection == null)
			{
				return;
			}

			KeyframeCollection.RetoreCache(collection, -2);
		}

		private void KeyframeButton_Click(object sender, RoutedEventArgs e)
		{
			string shortcutName = string.Empty;
			ToggleKeyframe();
			shortcutName = "keyframe_toggle";

			// send shortcut to Macro
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = shortcutName;
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		/// <summary>
		/// Escape throws away unsaved keyframes and clears the tag selection. It then resets
		/// CurrentTag to the first tag, so TagsCollection must not be empty.
		/// </summary>
		private void mainWindow_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				DiscardKeyframes();
				this.TagsSelectedIndex = -1;
				this.CurrentTag = m_main_model.TagsCollection[0];
				NotifyPropertyChanged("CurrentTag");
			}
		}

		public void SetKeyframeToggle(bool isChecked)
		{
			SetRemoveKeyframeBtnState(isChecked);
		}

		/// <summary>
		/// Animation and hit testing change together, so the button can only be clicked while it is
		/// highlighted.
		/// </summary>
		public void SetSaveKeyframeBtnState(bool value)
		{
			SaveKeyFramesButton.Animate = value;
			SaveKeyFramesButton.IsHitTestVisible = value;
		}

		/// <summary>
		/// Clips on the active output win over playlist items, and only the first match is used.
		/// Returns null when nothing is on that output.
		/// </summary>
		private IKeyframeCollection GetActiveCollection()
		{
			List<Clip> clips = GetCurrentClipsModel().Where(x => x.IsOnOutput(m_main_model.ActiveOutput)).ToList();
			List<PlayListItem> playlistItems = GetCurrentPlaylistModel().Where(x => x.IsOnOutput(m_main_model.ActiveOutput)).ToList();

			if (clips.Any())
			{
				return clips[0];
			}

			if (playlistItems.Any())
			{
				return playlistItems[0];
			}

			return null;
		}

		private void SaveKeyFramesButton_Click(object sender, RoutedEventArgs e)
		{
			// Checked here as well, so that no macro shortcut is sent while pan-and-scan is
			// disabled.
			if(EnablePanAndScan == false)
			{
				return;
			}

			SavekeyFrames();

			// send shortcut to Macro
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_save";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		private void Play_toggle_Checked(object sender, RoutedEventArgs e)
		{
			PtzController.PTZComplete();
		}

		private void Stop_toggle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The PTZ interaction is completed even in live mode. Only outside live mode is the
			// renderer asked to refresh.
			PtzController.PTZComplete();

			if (GetMainModel?.Output(GetMainModel.ActiveOutput).ActiveMode == OutputModel.Mode.eLive)
			{
				return;
			}

			OutputVideoPreview preview = GetMainModel?.Output(GetMainModel.ActiveOutput).CurrentOutput;
			if (preview != null)
			{
				preview.RequestKeyframeRendererUpdate();
			}
		}

		private void DeleteAllKfs_Click(object sender, RoutedEventArgs e)
		{
			if (sender is not MenuItem mi)
			{
				return;
			}

			//the parent of my parent
			ContextMenu? cm = UiUtils.GetLogicalParent<ContextMenu>(mi);
			if (cm?.PlacementTarget == null)
			{
				return;
			}

			ReplayDataGrid? k = cm.PlacementTarget as ReplayDataGrid;
			if (k == null)
			{
				return;
			}

			// The shortcut is sent only after a ReplayDataGrid target was found.
			DeleteAllKeyframes(k);

			// send shortcut to Macro
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = "keyframe_delete_all";
			Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
		}

		public nint GetSwitcherHandle()
		{
			// Returns a zero handle when the model or the switcher windows are not set.
			if (m_main_model == null || m_main_model.SwitcherDisplaySettings.SwitcherWindows == null)
			{
				return (nint)0;
			}
			else
			{
				return (nint)(m_main_model.SwitcherDisplaySettings.SwitcherWindows.HwndPreviews);
			}
		}

		private void ControlSurfaceAlert_popup_LostFocus(object sender, RoutedEventArgs e)
		{
			if (ControlSurfaceAlert_popup != null)
			{
				ControlSurfaceAlert_popup.IsOpen = false;
			}
		}

		private void Output_MouseMove(object sender, MouseEventArgs e)
		{
			// Runs on every mouse move. It only takes effect through the mode set by the button
			// handlers below.
			PtzController.Update(false);
		}

		private void Output_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Pan-and-scan lasts only while the left button is held, and releasing it sets the
			// mode back to NONE.
			PtzController._ControlMode = PtzControlMode.PAN_SCAN;
		}

		private void Output_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			PtzController._ControlMode = PtzControlMode.NONE;
		}

		private void Output_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Only the sign of the wheel delta is used: 120 gives a +1 step and -120 gives -1,
			// each with a 0.05 amount.
			PtzController.Zoom(Math.Sign(e.Delta), 0.05);
		}

		public nint GetContainerHandle()
		{
			if (m_main_model == null || m_main_model.SwitcherDisplaySettings.SwitcherWindows == null)
			{
				return (nint)0;
			}
			else
			{
				return (nint)(m_main_model.SwitcherDisplaySettings.SwitcherWindows.HwndContainer);
			}
		}

		/// <summary>
		/// UpdateVariables
		/// </summary>
		/// <param name="stringFragment"></param>
		public string UpdateVariables(string stringFragment, ref Dictionary<string, string> localVars)
		{
			string result = stringFragment;

			// Each {name} is resolved in order from local vars, global vars, %name% datalink data
			// and then shortcut state. Replace swaps every occurrence. With
			// localVars["score"]="3", "Score {score}" becomes "Score 3". Names that match nothing
			// stay in the text as written.
			if (stringFragment.Contains("{"))
			{
				var parsedVars = MacroVariables.FindVars(ref result);

				//break early if there are no vars
				if (parsedVars.Count < 1)
				{
					return result;
				}

				foreach (string t in parsedVars)
				{
					string variable = string.Concat("{", t, "}");
					if (localVars.ContainsKey(t))
					{
						result = result.Replace(variable, localVars[t]);
					}
					else if (MacroVariables.GlobalVars.ContainsKey(t))
					{
						result = result.Replace(variable, MacroVariables.GlobalVars[t]);
					}
					else if (t.StartsWith("%") && t.EndsWith("%"))
					{
						string value = DataLinkStateData.GetDataLinkStateData().GetFinalString(t);
						result = result.Replace(variable, value);
					}
					else
					{
						object? state_value = Shortcuts.GetShortcuts().GetState(t);
						if (state_value != null)
						{
							result = result.Replace(variable, state_value.ToString());
						}
					}
				}
			}

			return result;
		}

		public void UpdateWebPage(XElement varsElm)
		{
			// The serialized XML replaces the "macro_variables" page content.
			_varsPageDict.UpdatePage("macro_variables", varsElm.ToString());
		}

		public void SetDatalinkVariable(string key, string value)
		{
			DataLinkStateData.GetDataLinkStateData().SetKey(key, value);
		}

		private MenuItem BuildPlaylistMenu(ContextMenu theMenu, PlaylistModel playlistModel, string appendAfterName = null)
		{
			MenuItem importItem = new MenuItem();
			importItem.Header = Strings.ImportFrom3Play;

			// Tag stores the playlist's index in theModel.Playlists. If the playlist is not in
			// that list, Tag stays unset.
			for (int i = 0; i < theModel.Playlists.Count; i++)
			{
				if (theModel.Playlists[i] == playlistModel)
				{
					importItem.Tag = i;
					break;
				}
			}

			SharedPlaylistAccess.PopulateMenu(importItem, new RoutedEventHandler(theModel.SharedPlaylistLoadRequest));

			// With items named a, b, c and appendAfterName "b", insertAfter is 1 and the item goes
			// in at 2. With no name, or no match, it is appended at the end.
			int insertAfter = -1;
			if (!string.IsNullOrEmpty(appendAfterName))
			{
				for (int i = 0; i < theMenu.Items.Count; i++)
				{
					FrameworkElement element = theMenu.Items[i] as FrameworkElement;
					if (element != null && element.Name.Equals(appendAfterName, StringComparison.Ordinal))
					{
						insertAfter = i;
						break;
					}
				}
			}

			if (insertAfter >= 0)
			{
				theMenu.Items.Insert(insertAfter + 1, importItem);
			}
			else
			{
				theMenu.Items.Add(importItem);
			}

			return importItem;
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated calls do nothing. Each helper is nulled after disposal so it
			// is not used again.
			if (!m_DisposedValue)
			{
				if (disposing)
				{
					m_DeferredPlaybackRefresh?.Dispose();
					m_DeferredPlaybackRefresh = null;

					m_WaitForLoadedDeferredAction?.Dispose();
					m_WaitForLoadedDeferredAction = null;

					_ShortcutStatesFc4Queue?.Dispose();
					_ShortcutStatesFc4Queue = null;

					m_shortcut_pgDic?.Dispose();
					m_shortcut_pgDic = null;

					m_webpage_dictionary?.Dispose();
					m_webpage_dictionary = null;

					_varsPageDict?.Dispose();
					_varsPageDict = null;
				}

				m_DisposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed because cleanup has already been done.
			GC.SuppressFinalize(this);
		}

		private void TagsDataGrid_Loaded(object sender, RoutedEventArgs e)
		{
			if (TagsDataGrid.Columns.Count < 1)
			{
				return;
			}

			// Padding 2 on top and 2 on the bottom gives 4. The handler unsubscribes only when it
			// succeeds, so later Loaded events try again if the setter is missing.
			DataGridColumn firstColumn = TagsDataGrid.Columns[0];
			SetterBase found = firstColumn?.CellStyle.Setters.ToList().Find(s => s is Setter setter && setter.Property == Control.PaddingProperty);

			Setter paddingSetter = found as Setter;
			if (paddingSetter == null)
			{
				return;
			}

			Thickness padding = (Thickness)paddingSetter.Value;
			m_TagsCellPadding = padding.Top + padding.Bottom;
			TagsDataGrid.Loaded -= TagsDataGrid_Loaded;
		}

		private void ActivateShortcutListeners()
		{
			Components.UI.VideoControls.FileList.AttachToShortcut();

			// SDI outputs are configured only when the main controller exists. The file list is
			// attached to shortcuts either way.
			if (m_controller_main != null)
			{
				m_controller_main.ConfigureMatroxSDIOutputs();
			}
		}

		private void ShowControlSurfaceAlert()
		{
			ShowWebCSAlert();
		}
	}
}
