using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.Ext;
using Components.UI.FileBrowsers;
using Components.UI.Macros;
using Components.UI.PTZ;
using Components.UI.Publishing;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using FrameWork.Data.CLR;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Modules2.Replay.WPF;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
	{
	


		#region Application window mode related code

		private void SetupReplayContainers()
		{
			Display caseInTheaterDisplay = DisplayManager.AttachedDisplays.Where(disp => disp.IsCaseDisplay()).FirstOrDefault();

			Display[] displays = new Display[]
			{
				DisplayManager.PrimaryDisplay,
				DisplayManager.MultiviewDisplays.Count > 0 ? DisplayManager.MultiviewDisplays[0] : null,
				DisplayManager.MultiviewDisplays.Count > 1 ? DisplayManager.MultiviewDisplays[1] : null,
				DisplayManager.MultiviewDisplays.Count > 2 ? DisplayManager.MultiviewDisplays[2] : null,
				caseInTheaterDisplay
			};

			Grid[] containers = new Grid[]
				{
					ReplayMainGrid,
					VgaContainer,
					VgaContainer2,
					VgaContainer3,
					CaseDisplayContainer
				};

			// Null slots sort first with Double.MinValue and are then removed, so each list holds
			// only real displays in order of left, top, right edge and bottom edge.
			List<Display> displaysLeftASC = displays.OrderBy(disp => disp == null ? Double.MinValue : disp.CurrentDisplayMode.Left).ToList();
			List<Display> displaysTopASC = displays.OrderBy(disp => disp == null ? Double.MinValue : disp.CurrentDisplayMode.Top).ToList();
			// Despite the name, this list is ascending by right edge, so Last() below picks the
			// display reaching furthest right.
			List<Display> displaysLeftDSC = displays.OrderBy(disp => disp == null ? Double.MinValue : ((disp.CurrentDisplayMode.Left + disp.CurrentDisplayMode.Width))).ToList();
			List<Display> displaysTopDSC = displays.OrderBy(disp => disp == null ? Double.MinValue : ((disp.CurrentDisplayMode.Top + disp.CurrentDisplayMode.Height))).ToList();

			displaysLeftASC.RemoveAll(item => item == null);
			displaysTopASC.RemoveAll(item => item == null);
			displaysLeftDSC.RemoveAll(item => item == null);
			displaysTopDSC.RemoveAll(item => item == null);

			// Dividing by the DPI divisor turns device pixels into logical units. For example,
			// Left 3840 on a display with divisor 2 gives logical left 1920.
			double SmallestLogicalLeft	= (displaysLeftASC[0].CurrentDisplayMode.Left / displaysLeftASC[0].GetDPIDivisor());
			double SmallestLogicalTop	= (displaysTopASC[0].CurrentDisplayMode.Top / displaysTopASC[0].GetDPIDivisor());

			var displayRightMostLogically	= displaysLeftDSC.Last();
			double LargestLogicalRight = (displayRightMostLogically.CurrentDisplayMode.Left / displayRightMostLogically.GetDPIDivisor()) + (displayRightMostLogically.CurrentDisplayMode.Width / displayRightMostLogically.GetDPIDivisor());
			
			var displayBottomMostLogically	= displaysTopDSC.Last();
			double LargestLogicalBottom = (displayBottomMostLogically.CurrentDisplayMode.Top / displayBottomMostLogically.GetDPIDivisor()) + (displayBottomMostLogically.CurrentDisplayMode.Height / displayBottomMostLogically.GetDPIDivisor());
			
			// The window spans the bounding box of all displays. For example, displays from 0 to
			// 1920 and from 1920 to 3840 logically give a width of 3840.
			double WindowLogicalWidth	= LargestLogicalRight - SmallestLogicalLeft;
			double WindowLogicalHeight	= LargestLogicalBottom - SmallestLogicalTop;

			// SetWindowPos takes device pixels, so the logical bounds are scaled back by the
			// primary display's DPI percent. For example, 150 gives 1.5.
			float primaryScaleratio = (float)Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.CurrentDPI.Value / 100.0f;

			// With no native handle yet, the WPF properties are set in logical units. Once a
			// handle exists, the native call positions the window directly.
			IntPtr windowHwnd = GetParentHwnd();
			// Position is set in a lazy fashion, since GetBounds() will not function unless the control is being displayed in a window <- Possibly untrue if we are on a separate display.
			if (windowHwnd == IntPtr.Zero)
			{
				Left = SmallestLogicalLeft;
				Top = SmallestLogicalTop;
				Width = WindowLogicalWidth;
				Height = WindowLogicalHeight;
			}
			else
			{
				// RTLS-10934 - It seems the position is not set up properly at 
				// first application start.
				WindowManager.SetWindowPos(windowHwnd, 0, (int)((SmallestLogicalLeft) * primaryScaleratio), (int)((SmallestLogicalTop) * primaryScaleratio), (int)(WindowLogicalWidth * primaryScaleratio), (int)(WindowLogicalHeight * primaryScaleratio), 0);
			}


			// The displays and containers arrays are parallel, so slot i of one matches slot i of
			// the other. Both must keep the same order and length.
			for(int i = 0; i < displays.Count(); i++)
			{
				if(displays[i] == null || !displays[i].IsAttached)
				{
					containers[i].Visibility		= Visibility.Collapsed;

					continue;
				}
				else
				{
					// The grid column is the display's rank from left to right among the non-null
					// displays.
					Grid.SetColumn(containers[i], displaysLeftASC.IndexOf(displays[i]));
					
					containers[i].Visibility		= Visibility.Visible;
					containers[i].VerticalAlignment		= VerticalAlignment.Top;
					containers[i].HorizontalAlignment	= HorizontalAlignment.Left;

					Thickness newMargin				= new Thickness(0);
					// Vertical offset is the display's logical top relative to the topmost
					// display, so a display at the topmost position gets 0.
					newMargin.Top					= (displays[i].CurrentDisplayMode.Top / displays[i].GetDPIDivisor()) - SmallestLogicalTop;
					double newLeftMargin			= 0.0;

					int currDisplayIdx				= displaysLeftASC.IndexOf(displays[i]);

					// The leftmost display gets no left margin. Every other display is offset by
					// the gap after the nearest attached display to its left.
					if(currDisplayIdx > 0)
					{
						Display k = null;
						for(int currentDisplayIndex = currDisplayIdx - 1; currentDisplayIndex >= 0; currentDisplayIndex--)
						{
							if(displaysLeftASC[currentDisplayIndex] != null && displaysLeftASC[currentDisplayIndex].IsAttached)
							{
								k = displaysLeftASC[currentDisplayIndex];
								break;
							}
						}

						if(k != null)
						{
							// This is the gap between this display's logical left and the right
							// edge of display k. It is 0 when the displays touch and negative when
							// they overlap.
							newLeftMargin				= (displaysLeftASC[currDisplayIdx].CurrentDisplayMode.Left / displaysLeftASC[currDisplayIdx].GetDPIDivisor()) - ((k.CurrentDisplayMode.Left / k.GetDPIDivisor()) + (k.CurrentDisplayMode.Width / k.GetDPIDivisor()));
						}
					}
					
					double newWidth					= displays[i].CurrentDisplayMode.Width / displays[i].GetDPIDivisor();
					double newHeight				= displays[i].CurrentDisplayMode.Height / displays[i].GetDPIDivisor();
				
					newMargin.Left					= newLeftMargin;
					containers[i].Margin			= newMargin;
					// Reassigning an equal Width would not raise a change, so an unchanged size is
					// nudged by 0.01 to make sure layout runs again for the container.
					containers[i].Width				= containers[i].Width	== newWidth ? newWidth + 0.01	: newWidth;
					containers[i].Height			= containers[i].Height	== newHeight ? newHeight + 0.01 : newHeight;
				}
			}
		}

		/// <summary>
		/// Layout is forced to finish before measuring the containers, so they are placed against
		/// the window's current size.
		/// </summary>
		private void AdjustDisplaySizes()
		{
			InvalidateMeasure();
			InvalidateVisual();
			UpdateLayout();
			SetupReplayContainers();
		}

		private bool IsInWindowMode()
		{
			return WindowStyle != WindowStyle.None;
		}

		private void ToggleWindowMode()
		{
			SetWindowMode(!IsInWindowMode());

		}

		/// <summary>
		/// The window is always borderless, non-resizable and Normal here. Window mode differs only
		/// by the extra size handler, and IsInWindowMode tests WindowStyle, which this line has
		/// just set to None.
		/// </summary>
		private void SetWindowMode(bool windowMode)
		{
			// Both handlers are detached while sizes are recomputed, so the resize done here does
			// not re-enter them. Adding them again after the change also prevents a handler from
			// being attached twice.
			SizeChanged -= OnSizeChanged;
			SizeChanged -= OnWindowModeSizeChanged;
			WindowStartupLocation	= WindowStartupLocation.Manual;
			ResizeMode				= ResizeMode.NoResize;
			WindowStyle				= WindowStyle.None;
			WindowState				= WindowState.Normal;

			AdjustDisplaySizes();
			
			SizeChanged += OnSizeChanged;
			if (windowMode)
			{
				SizeChanged += OnWindowModeSizeChanged;
			}

			InvalidateMeasure();
			InvalidateVisual();
			UpdateLayout();
			UpdatePreviewMonitors(true, true);
						
			// A multiview workspace menu is enabled only when that multiview display exists, is
			// attached, reports display modes, and the window is not in window mode.
			foreach(int key in m_VgaWorkspacesMenuDictionary.Keys)
			{
				bool enabled = false;
				if (DisplayManager.MultiviewDisplays.Count > key)
				{
					enabled = DisplayManager.MultiviewDisplays[key].IsAttached && DisplayManager.MultiviewDisplays[key].SupportedDisplayModes != null && !IsInWindowMode();
				}

				foreach(MenuItem item in m_VgaWorkspacesMenuDictionary[key])
				{
					item.IsEnabled = enabled;
				}
			}
		}


		#endregion


		#region Application behavior related code and general helper functions

		private void NotifyPropertyChanged(string property)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		private void RefreshFilter()
		{
			// Matches are rebuilt as a side effect of the filter predicate, so they are cleared
			// before the view filters again.
			m_SearchMatches.Clear();
			CompositeCollectionEx<ClipsModel, Clip> searchCollection = GetCurrentSearchCollection();

			if (searchCollection != null)
			{
				RefreshFilter(CollectionViewSource.GetDefaultView(searchCollection) as ListCollectionView);
			}

			SelectSearchResults();
		}

		private void SelectSearchResults()
		{
			ReplayDataGrid dataGrid = m_clip_spreadsheets[m_main_model.ActiveOutput];

			if (dataGrid == null)
			{
				return;
			}

			bool isClipOutput = GetCurrentOutputActiveMode() == OutputModel.Mode.eClips;

			//If there is something to select do that 
			//else return to original state 
			if (m_SearchMatches.Count > 0)
			{
				dataGrid.SelectAndFocusCells(m_SearchMatches, isClipOutput);
			}
			else
			{
				ClearUniversalTextBinding();
			}
		}

		private void RefreshFilter(ICollectionView view)
		{
			ListCollectionView listView = view as ListCollectionView;

			if (listView == null)
			{
				return;
			}

			// Assigning Filter makes the view run ClipsFilter over every item, and that fills
			// m_SearchMatches.
			listView.Filter = new Predicate<object>(ClipsFilter);
		}

		/// <summary>
		/// A clip passes if any search word is a substring of any alias, ignoring case. Every
		/// matching alias index is recorded once as an angle. With no search words, nothing passes.
		/// </summary>
		private bool ClipsFilter(object item)
		{
			Clip item_clip = (Clip)item;
			SelectedClip match = null;

			foreach (string filterWord in m_FilterTextWords)
			{
				for (int i = 0; i < item_clip.Aliases.Count; ++i)
					{
					if (item_clip.Aliases[i].ToLowerInvariant().Contains(filterWord.ToLowerInvariant()))
					{
						if (match == null)
						{
							match = new SelectedClip
							{
								Clip = null,
								Angles = new List<int>()
							};
						}

						match.Clip = item_clip;

						if (!match.Angles.Contains(i))
						{
							match.Angles.Add(i);
						}
					}
				}
			}

			if (match != null)
			{
				m_SearchMatches.Add(match);
				return true;
			}

			return false;
		}

		private int OutputIndexFromPreviewWindow(OutputVideoPreview previewWindow)
		{
			if (previewWindow == null)
			{
				return 0;
			}
			// Any tag other than "A", including null, maps to output 1.
			return previewWindow.Tag as string == "A" ? 0 : 1;
		}

		private int OutputIndexFromPreviewWindowModel(PreviewWindowModel previewWindowModel)
		{
			if (previewWindowModel == null)
			{
				return 0;
			}

			return previewWindowModel.SwitcherId == "A" ? 0 : 1;
		}

		private string OutputLabelForPreviewWindow(int index)
		{
			return index == 0 ? "A" : "B";
		}

		/// <summary>
		/// Switch and cue the assigned angle of the first selected clip
		/// </summary>
		public void SwitchClipAngle(int angle, bool bForceRestart)
		{
			OutputModel.Mode currentOutputMode = GetCurrentOutputActiveMode();

			int actualOutput = m_main_model.ActiveOutput;

			if (currentOutputMode == OutputModel.Mode.eClips)
			{
				DataGrid dataGrid = m_clip_spreadsheets[actualOutput];

				// Angle columns start at m_clip_column_offset_media. A negative angle or a column
				// past the end is ignored.
				int col = this.m_clip_column_offset_media + angle;

				//Skip if there are no items in the datagrid to select
				if (dataGrid.Items.Count == 0 || col >= dataGrid.Columns.Count || col < m_clip_column_offset_media)
				{
					return;
				}

				//Skip if the to be selected column is not visible
				if (dataGrid.Columns[col].Visibility != Visibility.Visible)
				{
					return;
				}

				ClipsModel clips = GetCurrentClipsModel();

				//Select and Cue first assigned clip to the requested angle.
				for (int i = 0; i < clips.Count; i++)
				{
					if (clips[i].IsOnOutput(actualOutput))
					{
						// The recue flag is set only for the duration of the forced selection, so
						// that selection alone sees it.
						m_recue_on_selected_angle_change = bForceRestart;
						ForceSelectRow(dataGrid, i, col);
						m_recue_on_selected_angle_change = false;
						break;
					}
				}
			}
			else if (currentOutputMode == OutputModel.Mode.eLive || currentOutputMode == OutputModel.Mode.eDelayed)
			{
				//Switch live source if the angle requested is a camera (I.E. not media)
				if (IsRecordingCamera(angle))
				{
					m_main_model.Output(actualOutput).LiveCamera = angle;
				}
			}
			else if (currentOutputMode == OutputModel.Mode.ePlaylist)
			{
				if (!IsRecordingCamera(angle))
				{
					return;
				}
				
				PlaybackController activePlayback = m_controller_main.GetActivePlaya();

				if (activePlayback == null || !activePlayback.ProjectActive)
				{
					return;
				}

				// Update the model
				ItemPlayer	clip		= activePlayback.CurrentProject.GetCurrentItem();
				clip?.UpdateCameraAngle(angle);

				PlaylistModel pl					= m_main_model.Output(actualOutput).Playlist;
				// Every output playing the same playlist is refreshed, so all of them pick up the
				// new angle.
				for (int i = 0; i < m_main_model.NumOutputs; i++)
				{
					OutputModel op = m_main_model.Output(i);
					if (OutputModel.Mode.ePlaylist == op.ActiveMode && m_main_model.Output(i).Playlist == pl)
					{
						// Refresh the player to get the updated camera angle.
						m_controller_main.Playa(i).RefreshProject();
					}
				}
			}

		}

		private void TogglePlayback()
		{
			// We don't want to focus on the search textbox, or a media browser
			if (m_OpenedPopups.Count > 0 || m_MediaBrowser != null)
			{
				return;
			}

			PlaybackController activePlayback = m_controller_main.GetActivePlaya();

			// Cannot toggle the playback without an active project
			if (activePlayback == null)
			{
				return;
			}

			if (activePlayback.IsStopped())
			{
				//Play current item
				Shortcuts.GetShortcuts().TriggerShortcut("play");
			}
			else
			{
				//Stop (Pause) current item
				Shortcuts.GetShortcuts().TriggerShortcut("stop");
			}
		}

		private void GotoLastActiveClipsTab()
		{
			// Activate Clips tab only if search tab was activated
			if (IsSearchTabChecked[m_main_model.ActiveOutput] && LastActiveClipsTab >= 0)
			{
				m_clip_spreadsheets[m_main_model.ActiveOutput].ItemsSource = m_main_model.Clips[m_LastActiveClipsTab];
				ClipsTab.SelectedIndex = m_LastActiveClipsTab;
			}
		}

		private List<string> GetSearchWords(string filterText)
		{
			// To differentiate between whitespace and continuous whitespace and more than one phrases surrounded by quotes
			RegexOptions searchOptions = RegexOptions.IgnoreCase;

			// A quoted phrase becomes one token without its quotes, and any other run of
			// non-whitespace becomes its own token. For example, ab "c d" gives ab and c d.
			Regex splitter = new Regex("\"(?<token>.*?)\"|(?<token>\\S+)", searchOptions);

			return splitter.Matches(filterText).Cast<Match>().Where(m => m.Groups["token"].Success).Select(m => m.Groups["token"].Value).ToList();
		}

		private void RearrangeClipItems(ClipsModel clips, ReplayDataGrid dg)
		{
			// This is done only from EVERYTHING tab
			// Get current selection
			List<SelectedClip> selectedClips = DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media);

			Clip changedClip = dg.CurrentCell.Item as Clip;

			// CurrentCell.Item is read before the validity check. An invalid cell returns here,
			// before changedClip is used.
			if (!dg.CurrentCell.IsValid)
			{
				return;
			}
			// CurrentCell.Item may not represent a clip. It could be a Screen, for example.
			if (selectedClips.FindIndex(o => o.Clip == changedClip) < 0)
			{
				return;
			}
			// Changed item may not be a clip.
			int changedIndex = clips.IndexOf(changedClip);
			if (changedIndex < 0)
			{
				return;
			}
			//Find the index of the first item whose ID is bigger than item ID
			int pos = -1;
			int originalItemId =  clips[changedIndex].ID;
			for (int i = 0; i < clips.Count; i++)
			{

				// pos is where the changed clip lands so that IDs stay ascending. The index is
				// lowered by one past changedIndex, because the clip's removal during Move shifts
				// later items up.
				if (i != changedIndex && clips[changedIndex].ID <= clips[i].ID)
				{
					pos = (i < changedIndex)?i: i-1;
					break;
				}
			}
			// If we don't find a clip with id bigger than our current item, we should move to the last item.
			if (pos < 0)
			{
				pos = clips.Count - 1;
			}
			if (dg.CurrentCell.Item != selectedClips[0].Clip)
			{
				//ID field is changed, set original ID value back.
				selectedClips[0].Clip.ID = originalItemId;
			}
			bool? insertAbove = null;
			foreach (SelectedClip clip in selectedClips)
			{
				int itemPos		= clips.IndexOf(clip.Clip);
				if (insertAbove.HasValue)
				{
					// When a later clip sits on the other side of pos from the first clip, the
					// insert point steps back one place so the block stays contiguous.
					if (insertAbove.Value != (itemPos > pos))
					{
						//The drag direction is changed, switch back the insertion position
						if (insertAbove.Value)
						{
							if (pos > 0)
								pos--;
						}
						else
						{
							if (pos + 1 < clips.Count)
								pos++;
						}

					}
				}
				else
				{
					insertAbove = (itemPos > pos);

				}
					
				//Insert All clips above the index or below
				//Move to pos
				if (itemPos != pos)
				{
					clips.Move(itemPos, pos);
				}
				//Move the insert position down for the next clip to insert.
				if (insertAbove.Value)
				{
					if (pos + 1 < clips.Count)
						pos++;
				}
			}
			ReSyncClipID(pos, selectedClips, insertAbove);
		}


		private void RearrangeClipItemsFromSearchMode(ClipsModel dstClips, ReplayDataGrid dg)
		{
			// Assuming at this point only changedClip is from SearchTab
			// Get current selection
			List<SelectedClip> selectedClips = DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media);

			Clip changedClip = dg.CurrentCell.Item as Clip;

			if (!dg.CurrentCell.IsValid)
			{
				return;
			}
			//Find the index of the first item whose ID is bigger than item ID
			int pos = -1;
			// This assumes the clip from the search tab is already in dstClips.
			// OnSearchClipEventIDChanged adds it before calling here.
			int originalItemId = changedClip.ID;
			int changedIndex = dstClips.IndexOf(changedClip);
			for (int i = 0; i < dstClips.Count; i++)
			{
				if (i != changedIndex && dstClips[changedIndex].ID <= dstClips[i].ID)
				{
					pos = (i < changedIndex) ? i : i - 1;
					break;
				}
			}
			// If we don't find a clip with id bigger than our current item, we should move to the last item.
			if (pos < 0)
			{
				pos = dstClips.Count - 1;
			}
			if (dg.CurrentCell.Item != selectedClips[0].Clip)
			{
				//ID field is changed, set original ID value back.
				selectedClips[0].Clip.ID = originalItemId;
			}
			bool? insertAbove = null;
			foreach (SelectedClip clip in selectedClips)
			{
				int itemPos = dstClips.IndexOf(clip.Clip);
				if (insertAbove.HasValue)
				{
					if (insertAbove.Value != (itemPos > pos))
					{
						// The drag direction is changed, switch back the insertion position
						if (insertAbove.Value)
						{
							if (pos > 0)
								pos--;
						}
						else
						{
							if (pos + 1 < dstClips.Count)
								pos++;
						}

					}
				}
				else
				{
					insertAbove = itemPos > pos;

				}

				//Insert All clips above the index or below
				//Move to pos
				if (itemPos != pos)
				{
					dstClips.Move(itemPos, pos);
				}
				//Move the insert position down for the next clip to insert.
				if (insertAbove.Value)
				{
					if (pos + 1 < dstClips.Count)
						pos++;
				}
			}
			ReSyncClipID(pos, selectedClips, dstClips, insertAbove);
		}





		private void ReSyncClipID(int insertPos, List<SelectedClip> selectedClips, bool? insertAbove)
		{
			ClipsModel clips		= GetCurrentClipsModel();

			if (clips == null)
			{
				return;
			}

			// After inserting all of them, resync ID
			int beginID				= selectedClips[0].Clip.ID;
			for (int i = 0; i < selectedClips.Count(); i++)
			{
				selectedClips[i].Clip.ID = beginID;
				beginID++;
			}
			if (insertAbove == true)
			{
				insertPos--;
			}
			for (int i = insertPos + 1; i < clips.Count; i++)
			{
				if (clips[i].ID <= clips[i - 1].ID)
				{
					clips[i].ID = clips[i - 1].ID + 1;
				}
			}
		}

		private void ReSyncClipID(int insertPos, List<SelectedClip> selectedClips, ClipsModel dstClips, bool? insertAbove)
		{
			// After inserting all of them, resync ID
			int beginID				= selectedClips[0].Clip.ID;
			for (int i = 0; i < selectedClips.Count(); i++)
			{
				selectedClips[i].Clip.ID = beginID;
				beginID++;
			}
			if (insertAbove == true)
			{
				insertPos--;
			}
			for (int i = insertPos + 1; i < dstClips.Count; i++)
			{
				if (dstClips[i].ID <= dstClips[i - 1].ID)
				{
					dstClips[i].ID = dstClips[i - 1].ID + 1;
				}
			}
		}

		private void OnSearchClipEventIDChanged(ClipsModel dstClips, Clip changedClip, ReplayDataGrid dg, int changedColumn)
		{
			CompositeCollectionEx<ClipsModel, Clip>  searchCollection = GetCurrentSearchCollection();
			if (searchCollection == null || searchCollection.Count == 0)
			{
				return;
			}
			List<SelectedClip> selectedClips = DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media);
			//Remove items from Filtered Collection
			foreach (SelectedClip clip in selectedClips)
			{
				Clip clipItem = clip.Clip;
				// The selected clips leave the search collection and are appended to dstClips with
				// changedClip first, so the later reordering treats it as the anchor.
				searchCollection.Remove(clipItem);
			}

			if (selectedClips.Count > 0)
			{
				dstClips.Add(changedClip);
			}
			foreach (SelectedClip clip in selectedClips)
			{
				Clip clipItem = clip.Clip;
				if (clipItem != changedClip)
				{
					dstClips.Add(clipItem);
				}
			}
			List<Clip> AllSelectedClips = selectedClips.Where(item => item.Clip != changedClip).Select(item => item.Clip).ToList();
			AllSelectedClips.Insert(0, changedClip);
			dg.SelectAndFocusCells(AllSelectedClips, true, changedColumn);
			// A negative ID hands the numbering to ReSyncID on dstClips. Otherwise the clips are
			// reordered by the entered ID.
			if (changedClip.ID < 0)
			{
				//Set the ID to max ID
				int itemIndex = dstClips.IndexOf(changedClip);
				dstClips.ReSyncID(itemIndex, selectedClips.Count);
			}
			else
			{
				//Resync the clips according to selected clips
				RearrangeClipItemsFromSearchMode(dstClips, dg);
				dg.UpdateLayout();
			}
			// The cell is looked up again after the reorder, because rows may have moved.
			m_BoundDataGridCell = dg.GetCell(changedClip, changedColumn, true);
			if (m_BoundDataGridCell != null)
			{
				m_BoundDataGridCell.Focus();
			}
		}

		private void ApplyUniversalTextBinding(FrameworkElement element, BindingBase binding, object context, bool isReadOnly)
		{
			object nativeElement	= null;
			string propertyPath		= string.Empty;

			// If we have no binding, but we have an element then try to make a binding with the element Text Property.
			if(binding == null)
			{
				if(element is TextSlider || element is TextBlock)
				{
					nativeElement	= element;
					propertyPath	= "Text";
				}

				if(nativeElement != null)
				{
					binding			= new Binding(propertyPath)
										{
											Source				= nativeElement,
											Mode				= isReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
											UpdateSourceTrigger	= UpdateSourceTrigger.Explicit
										};
				}
			}
			// Otherwise, if we need to be readOnly, but the binding is not set as such, make a new binding to ensure Read-Only control.
			else if(isReadOnly && binding is Binding)
			{
				Binding sourceBinding	= (binding as Binding);
				binding					= new Binding()
											{
												Path		= sourceBinding.Path,
												Mode		= isReadOnly ? BindingMode.OneWay : sourceBinding.Mode		// In case we are readonly, but should be two-way, we can keep two-way, as it will be queued and ignored.
											};
			}

			// The old binding is always cleared first. With no usable binding, the text box is
			// left unbound.
			ClearUniversalTextBinding();

			if(binding != null)
			{
				BindingOperations.SetBinding(UniversalTextBox, ComboBox.TextProperty, binding);
				UniversalTextBox.DataContext	= context;
				UniversalTextBox.IsReadOnly		= isReadOnly;
			}
		}

		private void ClearUniversalTextBinding()
		{
			BindingExpressionBase b = BindingOperations.GetBindingExpression(UniversalTextBox, ComboBox.TextProperty);
			if (b == null)
			{
				b = BindingOperations.GetMultiBindingExpression(UniversalTextBox, ComboBox.TextProperty);
			}
			// Clear the validation error, so the Next binding will not have the same error
			if (b != null)
			{
				// Clearing validation before removing the binding stops an error from showing on
				// the next binding.
				Validation.ClearInvalid(b);
			}
			BindingOperations.ClearBinding(UniversalTextBox, ComboBox.TextProperty);

			m_BoundDataGrid			= null;
			m_BoundDataGridCell		= null;
			m_BoundObject			= null;
			m_BoundColumnIndex		= -1;
		}

		private void BindUniversalTextToCurrentCell(DataGrid dg)
		{
			bool isCurrentCellBound					= false;
			DataGridCell currentCell				= null;

			if(!dg.CurrentCell.IsValid)
			{
				// An invalid current cell counts as handled, so it does not clear the existing
				// binding below.
				isCurrentCellBound					= true;
			}
			else if(dg.CurrentCell.Column is DataGridBoundColumn)
			{
				DataGridBoundColumn boundColumn		= dg.CurrentCell.Column as DataGridBoundColumn;
		
				ApplyUniversalTextBinding(null, boundColumn.Binding, dg.CurrentCell.Item, boundColumn.IsReadOnly);
				
				isCurrentCellBound					= true;
			}
			else if(dg.CurrentCell.Column is DataGridTemplateColumn)
			{
				DataGridCell cell					= dg.GetCell(dg.CurrentCell.Item, dg.CurrentCell.Column.DisplayIndex, true);
				
				if(cell != null)
				{
					FrameworkElement nativeControl		= null;
					DependencyProperty propertyPath		= null;

					// Make a universal binding from the first usable child we see in the template.
					// Eventually, this should probably be handled based on keyboard focus events.
					// For now, it is handled by clicking or selecting a cell in a data grid.

					TextSlider slider					= cell.GetVisualChild<TextSlider>();

					if(slider != null)
					{
						nativeControl					= slider;
						propertyPath					= TextSlider.TextProperty;
					}
					else
					{
						TextBlock textBlock				= cell.GetVisualChild<TextBlock>();

						if(textBlock != null)
						{
							nativeControl				= textBlock;
							propertyPath				= TextBlock.TextProperty;
						}
					}

					// A TextSlider reuses its own Binding with its own data item. A TextBlock
					// looks for a MultiBinding and uses the row item as the context.
					if(nativeControl is TextSlider)
					{
						BindingExpression be			= nativeControl.GetBindingExpression(propertyPath);
						if(be != null)
						{
							ApplyUniversalTextBinding(null, be.ParentBinding, be.DataItem, dg.CurrentCell.Column.IsReadOnly);
						}
						else
						{
							ApplyUniversalTextBinding(nativeControl, null, null, dg.CurrentCell.Column.IsReadOnly);
						}

						isCurrentCellBound				= true;
					}
					else if(nativeControl is TextBlock)
					{
						MultiBindingExpression bb			= BindingOperations.GetMultiBindingExpression(nativeControl, propertyPath);
						if(bb != null)
						{ 
							ApplyUniversalTextBinding(null, bb.ParentMultiBinding, dg.CurrentCell.Item, dg.CurrentCell.Column.IsReadOnly);
						}
						else
						{
							ApplyUniversalTextBinding(nativeControl, null, null, dg.CurrentCell.Column.IsReadOnly);
						}
						
						isCurrentCellBound						= true;
					}


					currentCell								= cell;
				}
			}

			if (dg.CurrentCell.IsValid)
			{
				m_BoundDataGrid			= dg;
				m_BoundDataGridCell		= currentCell;
				m_BoundObject			= dg.CurrentCell.Item;
				m_BoundColumnIndex		= dg.CurrentCell.Column.DisplayIndex;
			}

			if(!isCurrentCellBound)
			{
				ClearUniversalTextBinding();
			}
		}

		private void ClearUniversalTextCellValidation()
		{
			if (m_BoundDataGridCell == null)
			{
				return;
			}

			FrameworkElement nativeControl			= null;
			DependencyProperty propertyPath			= null;

			TextSlider slider						= m_BoundDataGridCell.GetVisualChild<TextSlider>();

			if(slider != null)
			{
				nativeControl						= slider;
				propertyPath						= TextSlider.ValueProperty;
			}
			else
			{
				TextBlock textBlock					= m_BoundDataGridCell.GetVisualChild<TextBlock>();

				if(textBlock != null)
				{
					nativeControl					= textBlock;
					propertyPath					= TextBlock.TextProperty;
				}
			}

			if(nativeControl == null)
			{
				return;
			}

			BindingExpressionBase be				= nativeControl.GetBindingExpression(propertyPath);
			if (be == null)
			{
				be = BindingOperations.GetMultiBindingExpression(nativeControl, propertyPath);
			}

			if(be == null)
			{
				return;
			}

			Validation.ClearInvalid(be);
		}

		private void AddToTextEntries(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			// Add the new text entry to the top of the list,
			if (m_UniversalTextEntries != null && m_UniversalTextEntries.Count >= 0)
			{
				m_UniversalTextEntries.Insert(0, text);
			}

			// Make the list never more than 10 entries long by removing the last entry, 
			// if we just inserted an entry that made the list longer than 10.
			if (m_UniversalTextEntries.Count > 10)
			{
				m_UniversalTextEntries.RemoveAt(m_UniversalTextEntries.Count - 1);
			}
		}

		private void TagsExitDisplayNameEditMode(TextBox textBox, bool IsEscPressed)
		{	
			// Only text boxes whose name ends in "Text" are reset to the stored tag name.
			if(!textBox.Name.EndsWith("Text"))
			{
				return;
			}

			// textBox.Clear() has some undesirable side-effects.
			textBox.Text		= m_current_tag[TagsSelectedIndex].Name;
		}	
			
		#endregion		
	}
}
