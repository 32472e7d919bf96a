/*
 * Removes clips from the DDR's presets and drives the clip list's context menu. RemoveItems
 * deletes clips inside a change block, repeating the pass until ChangedAndSync succeeds, then
 * restores the selection, restarts playback if the playing clip is gone and regenerates
 * thumbnails. OnContextMenuOpened sets each menu item's visibility from the selected clips' types
 * and from feature settings, and rebuilds the angle, share and send-to entries every time the menu
 * opens. The other handlers split a clip at the playhead, open alias and comment dialogs for the
 * selected clip, and check the submenu entry that matches the selection's shared audio level or
 * duration. Several handlers also forward the action to the macro system through
 * SendShortcutToMacro.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Components.UI.Config;
using Components.UI.DDR.Models;
using Components.UI.DDR.Playlist;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Localization;

namespace Components.UI.DDR
{    
	public partial class DDR
	{
		/// <summary>
		/// Each clip is removed from its own Preset, which need not be the current preset.
		/// Afterwards the current preset's selection and playback are repaired.
		/// </summary>
		internal void RemoveItems(ClipModel[] clips, bool updatePlayhead = true)
		{

			// A missing model, missing current preset or null array makes the call a silent no-op.
			if (Model == null || Model.CurrentPreset == null || clips == null)
				return;

			// Snapshot of the nullable key/value pair; at the end its Key regenerates the
			// thumbnail of its Value.
			var presetToUpdate = _presetToUpdate;

			// Loading stays true for the whole removal. The finally block resets it so an
			// exception cannot leave the preset marked as loading.
			Model.CurrentPreset.Loading = true;

			bool presetUpdateNeeded = false;

			// The wrap panel's HoldOn is raised for the removal and cleared in the same finally
			// block.
			var debugOverlayPanelLocal = GetWrapPanel();
			if (debugOverlayPanelLocal != null)
			{
				debugOverlayPanelLocal.HoldOn = true;
			}

			// Set only if the current preset's selected clip is one of those removed. Otherwise
			// prevSelected is used to reselect the same object after indices shift.
			int? prevSelectedIndex = null;
			var prevSelected = Model.CurrentPreset.SelectedClip;
			
		
			try
			{
				// The whole pass repeats until ChangedAndSync returns true. On a repeat, the
				// Contains check skips clips that were already removed.
				using ( var change = new Components.UI.DDR.Models.RootViewModel.ChangeBlock(Model.AllDDRs) ) 
				{
					do 
					{
						foreach (var clip in clips)
						{
							var preset = clip.Preset;
							if (preset.Clips.Contains(clip))
							{
								// Only the first match is recorded, and only before that clip
								// leaves the list, so the index is still its old position.
								if (!prevSelectedIndex.HasValue && preset == Model.CurrentPreset && clip == Model.CurrentPreset.SelectedClip )
									prevSelectedIndex = Model.CurrentPreset.SelectedClipIndex;

								// Removal goes by index, so IndexOf has to be taken before
								// RemoveClip.
								int lcIndex = preset.Clips.IndexOf(clip);
								preset.RemoveClip(lcIndex);
								// Removing index 0 of the current preset changes its first clip,
								// so its thumbnail is flagged for regeneration.
								if (lcIndex == 0 && preset == Model.CurrentPreset)
								{
									presetUpdateNeeded = true;
								}
							}
						}
					} while( !Model.AllDDRs.Owner.ChangedAndSync(change) );
				}
			}
			finally
			{
				Model.CurrentPreset.Loading = false;

				if (debugOverlayPanelLocal != null)
				{
					debugOverlayPanelLocal.HoldOn = false;
				}
			}

			// Display indices and the playlist are refreshed only after every removal is done.
			Model.CurrentPreset.UpdateDisplayIndices(false);

			Model.UpdatePlaylist(Model.CurrentPreset);

			if (prevSelectedIndex.HasValue)
			{
				// Clamps to the new last index. For example, a selected index of 4 with 3 clips
				// left gives Min(4, 2) = 2. With 0 clips left the result is -1, and it stays -1
				// because the check below needs Count > 0.
				int selectIndex = Math.Min(prevSelectedIndex.Value, Model.CurrentPreset.Clips.Count - 1);
				if (selectIndex >= Model.CurrentPreset.Clips.Count)
					selectIndex--;
				if (selectIndex < 0 && Model.CurrentPreset.Clips.Count > 0)
					selectIndex = 0;

				Model.CurrentPreset.SelectedClipIndex = selectIndex;

			}
			else
			{
				// The same clip object is reassigned, because removals before it may have changed
				// its index.
				Model.CurrentPreset.SelectedClip = prevSelected;
			}

			// If nothing is playing, or the playing clip was removed from its preset, the first
			// clip is selected when nothing is, and the selected clip starts playing.
			if (Model.PlayingPreset == null || Model.PlayingClip == null || !Model.PlayingPreset.Clips.Contains(Model.PlayingClip))
			{
				if (Model.CurrentPreset.SelectedClip == null && Model.CurrentPreset.Clips.Count > 0)
					Model.CurrentPreset.SelectedClipIndex = 0;

				if (Model.CurrentPreset.SelectedClip != null)
					Model.Play(Model.CurrentPreset.SelectedClip, true);
			}

			//if we removed the first element of the preset, we need to update the preset thumbnail
			if (presetUpdateNeeded)
			{
				// The thumbnail is regenerated for the dock's selected preset, not for
				// Model.CurrentPreset.
				GenerateThumbnailForPreset(Preset_Dock.SelectedPreset);
			}

			if (presetToUpdate.HasValue)
			{
				presetToUpdate.Value.Key.GenerateThumbnailForPreset(presetToUpdate.Value.Value);
			}
		}

		#region context menus

		#region ContextMenu


		/// <summary>
		/// Acts only when exactly one item is selected. The split macro is sent even when SplitClip
		/// changes nothing.
		/// </summary>
		private void OnDDRMenuSplit(object sender, RoutedEventArgs e)
		{
			if (this.MyListBox.SelectedItems.Count != 1)
				return;
			
			this.SplitClip(this.MyListBox.SelectedItems[0] as ClipModel);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.ShortcutsPrefix}_split");
		}

		/// <summary>
		/// Works only when the clip is flagged as playing while the model is not playing. A copy of
		/// the clip is inserted right after it, and the two meet at the playhead. For example, with
		/// CurrentTime 4, the original gets ClipOut 4 and the copy gets ClipIn 4.
		/// </summary>
		private void SplitClip(ClipModel clip)
		{
			if (clip.IsPlaying && !Model.IsPlaying)
			{
				var returnedClips = this.AddFiles(Model.PlayingPreset.Clips.IndexOf(clip) + 1, true,false, new ClipDataObject(clip));
				if (returnedClips.Count() > 0)
				{
					ClipModel nextClip = returnedClips[0];
					clip.ClipOut = Model.PlayingPreset.CurrentTime;
					nextClip.ClipIn = Model.PlayingPreset.CurrentTime;
				}
			}
		}

		/// <summary>
		/// Opened, fixes menus visibility contextualization.
		/// </summary>

		private void OnContextMenuOpened(object sender, RoutedEventArgs e)
		{
			// SelectedItem is the primary selection. areTransitions is true if any selected clip
			// is a transition.
			var selectedItem = MyListBox.SelectedItem as ClipModel;
			var selectedItems = MyListBox.SelectedItems.Cast<ClipModel>();
			var areTransitions = selectedItems.Any(c => c.Type == DirectoryProperties.ShortcutType.transition);

			this.TransitionSetDurationMenuItem.Visibility = selectedItem != null && areTransitions ? Visibility.Visible : Visibility.Collapsed;

			// Still duration is offered only when no transition is selected and every selected
			// clip is a graphic or a title.
			this.StillSetDurationMenuItem.Visibility = selectedItem != null && !areTransitions
													&& selectedItems.All(x => x.Type == DirectoryProperties.ShortcutType.graphic || x.Type == DirectoryProperties.ShortcutType.title) ? Visibility.Visible : Visibility.Collapsed;

			this.SetSpeedMenuItem.Visibility = selectedItem != null && (selectedItem.Type == DirectoryProperties.ShortcutType.video || selectedItem.Type == DirectoryProperties.ShortcutType.disk) ? Visibility.Visible : Visibility.Collapsed;
			
			this.audioLevelMenuItem.Visibility = selectedItem != null && (selectedItem.Type == DirectoryProperties.ShortcutType.video 
																     || selectedItem.Type == DirectoryProperties.ShortcutType.disk 
																	 || selectedItem.Type == DirectoryProperties.ShortcutType.transition) ? Visibility.Visible : Visibility.Collapsed;

			this.SplitMenuItem.Visibility = selectedItem != null && (selectedItem.Type == DirectoryProperties.ShortcutType.video || selectedItem.Type == DirectoryProperties.ShortcutType.disk) ? Visibility.Visible : Visibility.Collapsed;
			this.ThumbnailMenuItem.Visibility = selectedItem != null && selectedItem.Type == DirectoryProperties.ShortcutType.video ? Visibility.Visible : Visibility.Collapsed;

			this.editTitleMenuItem.Visibility = selectedItem != null && selectedItem.Type == DirectoryProperties.ShortcutType.title ? Visibility.Visible : Visibility.Collapsed;

			// Shown when at least one selected clip is not a transition.
			var visibility = MyListBox.SelectedItems.Count > 0 && MyListBox.SelectedItems.Cast<ClipModel>().Any(x => !x.IsTransition) ? Visibility.Visible : Visibility.Collapsed;

			if (this.addToPublishMenuItem != null)
			{
				this.addToPublishMenuItem.Visibility = visibility;
			}
			
			if (this.addToBuffersMenuItem != null)
			{
				// Offered only for a single selected graphic or title.
				this.addToBuffersMenuItem.Visibility = MyListBox.SelectedItems.Count == 1 && selectedItem != null && (selectedItem.Type == DirectoryProperties.ShortcutType.graphic || selectedItem.Type == DirectoryProperties.ShortcutType.title) ? Visibility.Visible : Visibility.Collapsed;
			}

			#region Select Angle menus
			// The angle submenu is emptied and hidden on every open, then refilled further down
			// only when a clip is selected.
			this.SelectAngleMenuItem.Visibility = Visibility.Collapsed;
			this.SelectAngleMenuItem.Items.Clear();
			#endregion

			#region Import Menu
			// This uses the SelectedItems property, not the list box's collection. Import is
			// enabled if any clip needs transcoding, and cancel is shown if any clip is
			// transcoding.
			if (SelectedItems == null)
			{
				this.importMenuItem.IsEnabled = false;
				this.CancelTranscodeMenuItem.Visibility = Visibility.Collapsed;
			}
			else
			{
				this.importMenuItem.IsEnabled = SelectedItems.Any(x => x.ShouldTranscode);
				this.CancelTranscodeMenuItem.Visibility = SelectedItems.Any(x => x.IsTranscoding) ? Visibility.Visible : Visibility.Collapsed;
			}
			#endregion

			#region Figure 3Play Menu visibility
			// The section is skipped unless the setting is exactly "true". With no clip selected,
			// the entries are shown and their submenu is populated.
			if (FrameWork.Versions.CLR.Access.Setting("/features/enable_shared_playlists_to_tc").Equals("true"))//don't bother with this entire chunk if 3play load playlist option ins't enabled
			{
				if (selectedItem != null)//hide whole section if we right clicked on clip
				{
					this.Load3PlayPlaylistSeparator.Visibility = Visibility.Collapsed;
					this.Load3PlayPlaylistMenuItem.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.Load3PlayPlaylistSeparator.Visibility = Visibility.Visible;
					this.Load3PlayPlaylistMenuItem.Visibility = Visibility.Visible;

					SharedPlaylistAccess.PopulateMenu(this.Load3PlayPlaylistMenuItem, this.DDR_SharedPlaylistLoadRequest);
				}
			}
			#endregion

			// Everything below needs a primary selected clip.
			if (selectedItem == null)
				return;

			#region Select Angles

			var angles = GetAngles(selectedItem);

			int ccnt = 0;
			foreach (var angle in angles)
			{
				try
				{
					var mi = new MenuItem();
					mi.Header = angle.Title;
					mi.IsCheckable = true;
					// The angle whose path matches the clip's path, ignoring case, is checked.
					// Angles whose file does not exist are shown disabled.
					mi.IsChecked = string.Compare(selectedItem.Path,angle.Path,true) == 0;
					mi.IsEnabled = File.Exists(angle.Path);

					// Copies the counter so each handler keeps its own index instead of the loop's
					// final value.
					int temp_cnt = ccnt;

					mi.Click += (c, d) =>
					{
						// The click applies the angle index locally and then sends the same index
						// to the macro system.
						SelectAngleIndexHandler(this, new ShortcutEventArgs("", temp_cnt));
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_select_angle_index", temp_cnt);
					};

					this.SelectAngleMenuItem.Items.Add(mi);

					ccnt++;

				}
				catch { }
			}

			// The submenu is shown only if at least one angle was returned.
			if (angles.Count > 0)
			{
				this.SelectAngleMenuItem.Visibility = Visibility.Visible;
			}

			#endregion

			#region Service menus
			// The entries added on the previous open are removed first, so reopening the menu does
			// not stack duplicates.
			if (this.addToPublishMenuItem != null && this.MyListBox.ContextMenu != null && this.MyListBox.ContextMenu.Items != null)
			{
				this.MyListBox.ContextMenu.Items.Remove(this.addToPublishMenuItem);
				this.MyListBox.ContextMenu.Items.Remove(this.addToBuffersMenuItem);
			}

			if (this.MyListBox.ContextMenu != null)
			{
				var menu = this.MyListBox.ContextMenu;

				// A new share item is created and appended to the end of the menu on each open.
				this.addToPublishMenuItem = new MenuItem();
				addToPublishMenuItem.Header = LocalizedString.GetStringResource("AddToShareQueue");
				addToPublishMenuItem.Click += this.Share_Click;
				this.addToPublishMenuItem.Tag = null;

				menu.Items.Add(this.addToPublishMenuItem);
			}

			#endregion

			#region Macros
			// The event triggers item is hidden only when the macros setting is exactly "false".
			if (FrameWork.Versions.CLR.Access.Setting("/features/enable_macros").Equals("false") && this.MyListBox.ContextMenu != null)
			{
				this.eventTriggersMenuItem.Visibility = Visibility.Collapsed;
			
			}

			#endregion

			#region Framebuffers
			if (FrameWork.Versions.CLR.Access.Setting("/features/supports_framebuffers").Equals("true") && this.MyListBox.ContextMenu != null)
			{
				var menu = this.MyListBox.ContextMenu;
				var overlaySwitchers = new List<string>();
				// Collects the long names of the overlay switcher columns. No columns means no
				// Send To menu.
				foreach (Column c in Components.UI.Switcher.ColumnList.GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType.Overlay))
				{
					overlaySwitchers.Add(c.CustomLongName);
				}

				if (overlaySwitchers.Count > 0)
				{
					this.addToBuffersMenuItem = new MenuItem();
					this.addToBuffersMenuItem.Header = LocalizedString.GetStringResource("SendTo");

					// The item is disabled while the selected clip is a transition, through a
					// binding that inverts IsTransition.
					this.addToBuffersMenuItem.SetBinding(UIElement.IsEnabledProperty,new Binding("Model.CurrentPreset.SelectedClip.IsTransition") { Source = this, Converter = new BooleanInverterConverter() });

					menu.Items.Add(this.addToBuffersMenuItem);

					for (int i = 0; i < overlaySwitchers.Count; i++)
					{
						var overlaySwitcher = overlaySwitchers[i];
						var item = new MenuItem();
						item.Header = overlaySwitcher;
						item.Click += OnDDRMenuSendToOverlay;
						this.addToBuffersMenuItem.Items.Add(item);
						// Tag holds the overlay's position in the list, so OnDDRMenuSendToOverlay
						// can tell which overlay was clicked.
						item.Tag = i;
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Returns null when there is no model; otherwise defers to the model.
		/// </summary>
		private List<Angle> GetAngles(ClipModel clip)
		{
			if (Model == null)
				return null;

			return Model.GetAngles(clip);
		}


		/// <summary>
		/// The dialog's value is bound two-way to the named property of the selected clip, so edits
		/// write straight to the clip. The popup is centred on the clip's panel and closes on a
		/// click away, because StaysOpen is false.
		/// </summary>
		private void OpenRenameDialog(ClipPanel grid, string propertyName)
		{
			if (grid == null)
				return;

			var dialog = new RenameDialog();

			dialog.SetBinding(RenameDialog.FieldValueProperty, new Binding(propertyName) { Source = this.Model.CurrentPreset.SelectedClip, Mode = BindingMode.TwoWay });


			var popup = new Popup();
			popup.PlacementTarget = grid;
			popup.Child = dialog;
			popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
			popup.AllowsTransparency = false;
			popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Scroll;
			popup.StaysOpen = false;
			popup.IsOpen = true;

			// Reactivates the main window after the popup closes.
			popup.Closed += (ss, ee) =>
			{
				if (Application.Current != null && Application.Current.MainWindow != null)
					Application.Current.MainWindow.Activate();
			};

		}

		private void OnDDRMenuRename(object sender, RoutedEventArgs e)
		{
			if (Model == null || Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
				return;

			// Edits the clip's Alias; the comment handler below edits Comment instead.
			OpenRenameDialog(this.GetRootPanelFromItem(this.Model.CurrentPreset.SelectedClip), nameof(ClipModel.Alias));
			
		}

		private void OnDDRMenuComment(object sender, RoutedEventArgs e)
		{
			if (Model == null || Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
				return;

			OpenRenameDialog(this.GetRootPanelFromItem(this.Model.CurrentPreset.SelectedClip), nameof(ClipModel.Comment));
		}
		
		/// <summary>
		/// Opens a dialog for the first selected clip and applies the result to every selected
		/// clip.
		/// </summary>
		private void OnDDRMenuFileInfo(object sender, RoutedEventArgs e)
		{
			#region With Comment - new code

			var selection = MyListBox.SelectedItems.Cast<ClipModel>();

			if (selection.Count() < 1)
				return;

			var firstSelect = selection.First();

			var grid = this.GetRootPanelFromItem(firstSelect);

			// The dialog is placed at the panel's right edge in screen coordinates. For example, a
			// panel at (100, 50) with width 200, in a window at (300, 100), gives left 600 and top
			// 150.
			var position = grid.TransformToAncestor(Application.Current.MainWindow)
			                  .Transform(new Point(0, 0));

			var left = position.X + grid.ActualWidth + Application.Current.MainWindow.Left;
			var top = position.Y + Application.Current.MainWindow.Top;

			var vm = new CommentDisplayNameDialogModel(firstSelect.Alias, firstSelect.Comment);
			vm = (CommentDisplayNameDialogModel)Framework.UI.DialogModel.OpenDialog(vm, Application.Current.MainWindow, ClickAwayMode.MouseClick, new Point(left,top));

			// Only an explicit false cancels; a null DialogResult still applies the values.
			if (vm.DialogResult.HasValue && vm.DialogResult.Value == false) 
				return;

				foreach (var clip in selection)
				{
					clip.Alias = vm.DisplayName;
					clip.Comment = vm.Comment;
					// The macro is sent only for clips whose info is loaded. A null comment is
					// sent as an empty string.
					if (clip.InfoLoaded)
					{
						var shortcutArgs = new ShortcutEventArgs();
						shortcutArgs.ShortcutName = clip.Preset.DDR.ShortcutsPrefix + "_set_clip_comment";

						if (string.IsNullOrEmpty(clip.Tag))
						{//only index values in the case if there is not a tag, otherwise macro will do retagging when index changes
							shortcutArgs.SetValue("clip_index", clip.Preset.Clips.IndexOf(clip));
						}

						shortcutArgs.SetValue("comment", clip.Comment ?? string.Empty);

						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutArgs.ShortcutName, shortcutArgs);
					}
				}

			#endregion
		}

        void OpenAudioLevelList(object sender, RoutedEventArgs e)
        {
			// The audio level item is looked up by name among the context menu's items.
			var audioLevelItem = this.MyListBox.ContextMenu == null || this.MyListBox.ContextMenu.Items == null ? null : this.MyListBox.ContextMenu.Items.Cast<Control>().FirstOrDefault(x => x.Name == "audioLevelMenuItem") as MenuItem;
			if (audioLevelItem == null)
				return;

			var audioLevelSubItems = audioLevelItem.Items;

			foreach (MenuItem mi in audioLevelSubItems )
			{
				mi.IsChecked = false;
			}

			var categorizedLevels = this.MyListBox.SelectedItems.Cast<ClipModel>()
			                                .GroupBy(x => x.AudioLevel);

			// A box is checked only if every selected clip has the same level. Both sides are
			// formatted with "#.00", so 0.5 becomes ".50" and 1 becomes "1.00", and levels are
			// matched to two decimals.
			if (categorizedLevels.Count() == 1)
			{
				var audioLevel = categorizedLevels.First().Key.ToString("#.00");

				var selectedMenu = audioLevelSubItems.Cast<MenuItem>().FirstOrDefault(x => Convert.ToDouble(x.Tag).ToString("#.00") == audioLevel);
				if (selectedMenu != null)
				{
					selectedMenu.IsChecked = true;
				}
			}
		}

		/// <summary>
		/// Only entries with a Tag are unchecked. An entry is checked only when all selected clips
		/// share one duration equal to its Tag as a double, compared without rounding.
		/// </summary>
		private void OpenTransitionDurationMenu(object sender, RoutedEventArgs e)
		{
			foreach (MenuItem mi in TransitionSetDurationMenuItem.Items.OfType<MenuItem>())
			{
				if (mi.Tag != null)
					mi.IsChecked = false;
			}

			var categorizedDurations = this.MyListBox.SelectedItems.Cast<ClipModel>()
											.GroupBy(x => x.Duration);

			if (categorizedDurations.Count() == 1)
			{
				var duration = categorizedDurations.First().Key;

				var selectedMenu = TransitionSetDurationMenuItem.Items.OfType<MenuItem>().FirstOrDefault(x => Convert.ToDouble(x.Tag) == duration);
				if (selectedMenu != null)
				{
					selectedMenu.IsChecked = true;
				}
			}
		}

		/// <summary>
		/// Works the same way as the transition duration menu, but on the still duration items.
		/// </summary>
		private void OpenStillDurationMenu(object sender, RoutedEventArgs e)
		{
			foreach (MenuItem mi in StillSetDurationMenuItem.Items.OfType<MenuItem>())
			{
				if (mi.Tag != null)
					mi.IsChecked = false;
			}

			var categorizedDurations = this.MyListBox.SelectedItems.Cast<ClipModel>()
											.GroupBy(x => x.Duration);

			if (categorizedDurations.Count() == 1)
			{
				var duration = categorizedDurations.First().Key;

				var selectedMenu = StillSetDurationMenuItem.Items.OfType<MenuItem>().FirstOrDefault(x => Convert.ToDouble(x.Tag) == duration);
				if (selectedMenu != null)
				{
					selectedMenu.IsChecked = true;
				}
			}


		}

		#endregion

		#endregion
	}
}
