/*
 * A WPF control that shows one DDR's clips for its current preset and drives playback through a
 * DDRModel, which it loads asynchronously when DDRIndex is set. The Model setter fills empty
 * preset names and binds many shortcut names, built from ShortcutsPrefix, to handlers that select,
 * add, remove, copy, paste and play clips. Most user actions also send a prefixed shortcut to the
 * macro system, so automation sees the same edits. Clip edits run inside ChangeBlock loops while
 * the items panel's HoldOn is set; afterwards display indices, layout and scrolling are refreshed.
 * Drag and drop and the clipboard carry clips in a custom format, a file drop list and the source
 * DDRIndex. Static cut state lets a cut in one control be completed by a paste in another.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using FrameWork.Versions.CLR;
using Components.UI.Config;
using Components.UI.DDR.Models;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Framework.UI;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher.Interfaces;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Components.UI.DDR.Interfaces;
using Framework.UI.Localization;

namespace Components.UI.DDR
{
	using Shortcuts = Components.UI.Shortcuts.Shortcuts;
	using ClipDataObject = DDR.ClipDataObject;
	using NearEndPlaylistEventArgs = DDR.NearEndPlaylistEventArgs;
	using PresetDataObject = DDR.PresetDataObject;

	public partial class DDR_HLC : UserControl, INotifyPropertyChanged, IHasDeck, IDDRSwitchedOnOffMain
	{
		#region OutputCheck if is this DDR on the OUTPUT or not :
		/// <summary>
		/// Explicit interface member that forwards to the element's own Tag; the DDRIndex setter
		/// later copies Tag into Model.Name with an 'as string' cast, so a non-string Tag gives a
		/// null name.
		/// </summary>
		object IDDRSwitchedOnOffMain.Tag
		{
			get
			{
				return this.Tag;
			}
			set
			{
				this.Tag = value;
			}
		}

		/// <summary>
		/// Index accepted by the DDRIndex setter; it keeps its default when the setter returns
		/// early in design mode or on a non-Director product type.
		/// </summary>
		private int _ddrIndex;

		#endregion

		#region UI Elements

		/// <summary>
		/// Cached "Elapsed_Time_bkg" element from the playing clip's panel; UpdateTimeElipseUI
		/// reuses it until the playing clip's panel changes, so FindName is not called on every
		/// time tick.
		/// </summary>
		FrameworkElement _bgPanel;

		/// <summary>
		/// Panel that _bgPanel was found in, used to tell when the cached element belongs to a
		/// different clip.
		/// </summary>
		ClipPanel _bgPanelClip;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised from DP_ClipCurrentTimeChanged when autoplay is on, looping is off and playback
		/// is within TransitionSpeed of the playing preset's end.
		/// </summary>
		public event EventHandler<NearEndPlaylistEventArgs> NearEndOfPlaylist;

		/// <summary>
		/// Raised just before and just after the modal clip info dialog in OnDDRMenuFileInfo.
		/// </summary>
		public event EventHandler PopupOpening;
		public event EventHandler PopupClosing;

		/// <summary>
		/// Last value given to ContentTypes, kept so that a model assigned later through the Model
		/// setter also receives it.
		/// </summary>
		protected string _contentTypes = null;

		private string _shortcutsPrefix = null;

		/// <summary>
		/// Snapshot of the selected clips, taken by the "_cache_currently_selected_clips" shortcut
		/// or by DDRModel_ClipsAddStarted; the "_remove_currently_cached_clips" handler removes
		/// these clips, DDRModel_ClipsAdded restores them as the selection, and ClearCutItems
		/// discards them.
		/// </summary>
		private ClipModel[] _cachedItems;
		/// <summary>
		/// Static, so every DDR control shares it: the clips marked by the last Cut, which a paste
		/// in any control removes from _ddrToCut.
		/// </summary>
		private static ClipModel[] _itemsToCut;
		private static DDR_HLC _ddrToCut;
		/// <summary>
		/// Shared thumbnail generator; clip panels are queued on it when their visual is
		/// initialized and whenever the model reports a thumbnail change.
		/// </summary>
		private ThumbnailGenerator _thg;

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Lead time, in the same units as ProjectTime, subtracted from ProjectDuration to decide
		/// when NearEndOfPlaylist fires; the default is 1.0.
		/// </summary>
		public static readonly DependencyProperty TransitionSpeedProperty =
	DependencyProperty.Register("TransitionSpeed", typeof(double), typeof(DDR_HLC), new PropertyMetadata(1.0));

		/// <summary>
		/// Change callback for ClipCurrentTime, which the constructor binds two-way to
		/// PlayingPreset.CurrentTime, so it runs on every playback time update. Example: with
		/// ProjectDuration 60 and TransitionSpeed 1, the first update at ProjectTime 59 or later
		/// sets IsAutoPlaying and raises NearEndOfPlaylist. The flag then stays true, so later
		/// ticks do not raise the event again until DDRSwitchedOffMain clears it.
		/// </summary>
		static void DP_ClipCurrentTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var ddr = d as DDR_HLC;
			if (ddr == null)
				return; //Wait for DDrWindow ...
			// Progress and the end check apply only while the viewed preset is the playing one and
			// a clip is playing.
			if (ddr.Model == null ||
				ddr.Model.CurrentPreset != ddr.Model.PlayingPreset ||
				ddr.Model.PlayingClip == null)
				return;

			if (ddr.Model.PlayingPreset.AutoPlayEnabled &&
				ddr.Model.PlayingPreset.LoopEnabled == false &&
				ddr.Model.IsAutoPlaying == false &&
				ddr.Model.IsPlaying &&
				ddr.Model.PlayingPreset.ProjectTime >= ddr.Model.PlayingPreset.ProjectDuration - ddr.TransitionSpeed)
			{
				// The flag is set before the event is raised, so handlers and later ticks see
				// autoplay as already started.
				ddr.Model.IsAutoPlaying = true;
				ddr.NearEndOfPlaylist(ddr, new NearEndPlaylistEventArgs());
			}
			// Negative times are clamped to 0 before the progress bar is updated.
			ddr.UpdateTimeElipseUI(Math.Max(0, Convert.ToDouble(e.NewValue)));
		}
		#endregion

		#region Properties

		/// <summary>
		/// The model lives in DataContext, so the getter returns null whenever DataContext holds
		/// anything other than a DDRModel.
		/// </summary>
		public DDRModel Model
		{
			get { return this.DataContext as DDRModel; }
			set
			{
				this.DataContext = value;
				if (value != null)
				{
					// A non-null model gets empty preset names filled and shortcut handlers
					// attached under the current ShortcutsPrefix. The prefix is read at this
					// point, so it must be set before the model for the handlers to use it.
					UpdatePresets();
					AttachHandlersToShortcuts();
					if (_contentTypes != null)
					{
						Model.UpdateContentTypes(_contentTypes);
						// HasPlayback is false only for still image content.
						this.Model.HasPlayback = Model.ContentTypes != DirectoryProperties.ShortcutType.StillImage;
					}
				}
			}
		}

		/// <summary>
		/// Normalizes the presets in items, which defaults to all of Model.Presets; startIndex
		/// offsets generated names so a sub-range is numbered by its position in the full list.
		/// Example: an unnamed item at i 0 with startIndex 3 is named "4".
		/// </summary>
		private void UpdatePresets(IList<PresetModel> items = null, int startIndex = 0)
		{
			if (Model == null)
				return;
			if (items == null)
				items = Model.Presets;

			for (int i = 0; i < items.Count; i++)
			{
				int globalIndex = i + startIndex;

				var item = items[i];
				// Runs only when the first preset of the model is visited: if no preset is
				// enabled, the preset at position i of Model.Presets is enabled, which with the
				// default arguments is the first preset.
				if (item == Model.Presets[0])
				{
					if (!Model.Presets.Any(x => x.Enabled))
						Model.Presets[i].Enabled = true;
				}
				// Generated names are 1-based, so globalIndex 0 becomes "1".
				if (string.IsNullOrEmpty(item.Name))
					item.Name = (globalIndex + 1).ToString();
			}
		}

		/// <summary>
		/// Setting the index fetches the DDRModel for it asynchronously; everything in the callback
		/// runs on the UI thread, where the model is configured and assigned to this control.
		/// </summary>
		public int DDRIndex
		{
			get
			{
				return _ddrIndex;
			}
			set
			{
				// Design mode and non-Director product types leave the control without a model and
				// with the index unchanged.
				if (DesignerProperties.GetIsInDesignMode(this))
				{
					return;
				}

				
				if (Access.ProductType() != FrameWork.Versions.Base.CLR.ProductType.Director)
				{
					return;
				}

				_ddrIndex = value;
				AllDDRsModel.GetModelAsync(value, 1, true, ddrModel =>
				{
					// A request to switch off main is handled on the UI thread and acts only while
					// the model reports being on output.
					ddrModel.DDRSwitchedOffMainRequested += delegate(object c, EventArgs d)
					{
						Framework.UI.NetUtilities.InvokeIfNecessary(() =>
						{
							if (ddrModel.IsCurrentlyOnOutput)
							{
								DDRSwitchedOffMain();
							}
						});
					};

					Framework.UI.NetUtilities.InvokeIfNecessary(() =>
					{
						// Content types and HasPlayback are applied directly to the new model
						// because the Model setter applies them only when _contentTypes is
						// non-null.
						ddrModel.UpdateContentTypes(this.ContentTypes);
						ddrModel.HasPlayback = ddrModel.ContentTypes != DirectoryProperties.ShortcutType.StillImage;
						Model = ddrModel;
						// The model's name comes from Tag, and the DDR index is copied into the
						// model as well.
						Model.Name = Tag as string;
						Model.DDRIndex = value;
						if (!string.IsNullOrEmpty(ShortcutsPrefix))
							Model.ShortcutPrefix = ShortcutsPrefix;

						//Set Presets Autoplay on folowing condition!
						if (string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute("has_loaded_ddr_" + ddrModel.ShortcutPrefix)))
						{
							// A session attribute keyed by the shortcut prefix records the first
							// load of this DDR in the session; only that first load forces
							// autoplay on for every preset, and later loads keep the stored
							// autoplay flags.
							foreach (var preset in ddrModel.Presets)
								preset.AutoPlayEnabled = true;
							SessionHandler.GetSessionHandler().SetAttribute("has_loaded_ddr_" + ddrModel.ShortcutPrefix, true.ToString(), false);
						}
						
						// These model events drive thumbnail refresh, the progress bar and
						// scrolling on clip change, and holding the layout and restoring the
						// selection around clip adds.
						Model.ThumbnailChanged += this.ClipThumbnailChanged;
						Model.PlayingClipChanging += this.DDRModel_PlayingClipChanging;
						Model.ClipsAddStarted += this.DDRModel_ClipsAddStarted;
						Model.ClipsAdded += this.DDRModel_ClipsAdded;

						// The playlist is rebuilt for the playing preset, then DataContext is set
						// to the same model again.
						ddrModel.UpdatePlaylist(ddrModel.PlayingPreset);
						this.DataContext = ddrModel;

						var columns = Components.UI.Switcher.ColumnList.GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR).OrderBy(x=>x.ColumnIndex).ToList();
						if (columns != null && Model.DDRIndex < columns.Count)
						{
							var myColumn = columns[Model.DDRIndex];
						}
					});
				});
			}
		}

		/// <summary>
		/// The value is stored even without a model, so a model assigned later still receives it.
		/// </summary>
		public string ContentTypes
		{
			get { return _contentTypes; }
			set
			{
				_contentTypes = value;
				if (Model != null)
				{
					Model.UpdateContentTypes(value);
					this.Model.HasPlayback = Model.ContentTypes != DirectoryProperties.ShortcutType.StillImage;
				}
			}
		}

		/// <summary>
		/// Prefix for every shortcut name this control sends or handles; for example, a prefix
		/// "ddr1" gives "ddr1_play". It is ignored in design mode, and the change notification is
		/// raised only when the value differs.
		/// </summary>
		public string ShortcutsPrefix
		{
			get
			{
				return _shortcutsPrefix;
			}
			set
			{
				if (DesignerProperties.GetIsInDesignMode(this))
				{
					return;
				}
				if (_shortcutsPrefix != value)
				{
					_shortcutsPrefix = value;
					if (Model != null)
						Model.ShortcutPrefix = value;
					NotifyPropertyChanged("ShortcutsPrefix");
				}
			}
		}

		/// <summary>
		/// CLR wrapper for TransitionSpeedProperty.
		/// </summary>
		public double TransitionSpeed
		{
			get { return (double)GetValue(TransitionSpeedProperty); }
			set { SetValue(TransitionSpeedProperty, value); }
		}

		/// <summary>
		/// The ListBoxItem item that was last right clicked, which will be used for context-menu commands.
		/// </summary>
		public ClipModel PlaylistItemRightClicked { get; set; }

		/// <summary>
		/// Uses reference comparison: assigning the same instance raises nothing, while a new
		/// sequence with equal contents still notifies. MyListBox_SelectionChanged assigns a lazy
		/// Cast over the list box's live SelectedItems, so reads reflect the current selection.
		/// </summary>
		public IEnumerable<ClipModel> SelectedItems
		{
			get
			{
				return _selectedItems;
			}
			set
			{
				if (System.Object.ReferenceEquals(_selectedItems, value))
					return;
				_selectedItems = value;
				NotifyPropertyChanged("SelectedItems");
			}
		}

		/// <summary>
		/// False when no model is set.
		/// </summary>
		public bool HasPlayback
		{
			get
			{
				return Model != null && Model.HasPlayback;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// The thumbnail generator is fetched before InitializeComponent, so it is already
		/// available to ItemVisual_Initialized.
		/// </summary>
		public DDR_HLC()
		{
			_thg = ThumbnailGenerator.Instance;
			InitializeComponent();
			// The binding path is relative to DataContext, so it resolves only once a DDRModel is
			// set; from then on each PlayingPreset.CurrentTime update runs
			// DP_ClipCurrentTimeChanged.
			this.SetBinding(ClipCurrentTimeProperty, new System.Windows.Data.Binding { Path = new PropertyPath("PlayingPreset.CurrentTime"), Mode = BindingMode.TwoWay });
		}
		#endregion

		#region Internal functions

		/// <summary>
		/// Acts as stop-or-rewind depending on whether the playing clip is paused. A running clip
		/// is paused. For a paused clip on the viewed preset in multi-clip mode, if it is not the
		/// first clip, the selection moves to index 0, or the selected clip plays when the index is
		/// already 0. If it is the first clip, or in single-clip mode, playback seeks to the clip's
		/// ClipIn. When another preset is viewed, that preset becomes the playing one and its
		/// selected clip starts.
		/// </summary>
		private void TransportStop()
		{
			if (Model == null)
				return;

			//Check where play should be started!
			if (Model.PlayingPreset != null && Model.PlayingPreset.PlayingClip != null &&  Model.PlayingPreset.PlayingClip.IsPaused)
			{
				bool selectClip = false;
				if (Model.CurrentPreset == Model.PlayingPreset)
				{
					if (!Model.PlayingPreset.SingleClipEnabled)
					{
						if (Model.PlayingPreset.Clips[0] != Model.PlayingPreset.PlayingClip)
						{
							if (Model.PlayingPreset.SelectedClipIndex != 0)
							{
								Model.PlayingPreset.SelectedClipIndex = 0;
							}
							else
							{
								Model.Play(Model.PlayingPreset.SelectedClip);
							}
						}
						else
						{
							UpdateTime(Model.PlayingPreset.PlayingClip.ClipIn);
						}
					}
					else
					{
						UpdateTime(Model.PlayingPreset.PlayingClip.ClipIn);
					}
				}
				else
				{
					Model.PlayingPreset = Model.CurrentPreset;
					if (Model.PlayingPreset != null)
						Model.Play(Model.PlayingPreset.SelectedClip, true); //Ignore RecDisplay
				}
			}
			else
			{
				Model.Pause();
			}
		}

		/// <summary>
		/// Seeks within the playing preset; each caller here has already checked that PlayingPreset
		/// is non-null.
		/// </summary>
		private void UpdateTime(double time)
		{
			Model.Seek(Model.PlayingPreset, time, true);
		}

		/// <summary>
		/// Finds the "LayoutRoot" ClipPanel inside the item container that the list box generated
		/// for the clip.
		/// </summary>
		internal ClipPanel GetRootPanelFromItem(ClipModel clip)
		{
			if (clip == null)
				return null;

			return MyListBox.ItemContainerGenerator.ContainerFromItem(clip).FindChild<ClipPanel>("LayoutRoot");
		}

		/// <summary>
		/// Sets the playing clip's ProgressWidth to the elapsed fraction of the clip times the
		/// width of the background element.
		/// </summary>
		private void UpdateTimeElipseUI(double time)
		{
			if (Model == null || Model.CurrentPreset != Model.PlayingPreset || Model.PlayingClip == null)
				return;

			var panel = GetRootPanelFromItem(Model.PlayingClip);
			if (panel == null)
				return;

			if (_bgPanel == null || panel != _bgPanelClip)
			{
				_bgPanel = panel.FindName("Elapsed_Time_bkg") as FrameworkElement;
				_bgPanelClip = panel;
			}
			if (_bgPanel == null)
				return;

			// Example: ClipIn 2, CalculatedDuration 10, time 7 and width 200 give 200 × 5 / 10 =
			// 100. Times before ClipIn give 0, and a duration of 0 or less gives 0.
			Model.PlayingClip.ProgressWidth = Model.PlayingClip.CalculatedDuration <= 0
				? 0
				: (_bgPanel.ActualWidth * (Math.Max(0, time - Model.PlayingClip.ClipIn) / Model.PlayingClip.CalculatedDuration));
		}

		/// <summary>
		/// Resolves any element inside a clip item to its "LayoutRoot" ClipPanel, either the sender
		/// itself or its nearest matching ancestor. The panel is returned only if its templated
		/// parent is a ContentPresenter holding a ClipModel; otherwise the result is null.
		/// </summary>
		private ClipPanel FindRootPanel(object sender)
		{
			if (!(sender is DependencyObject))
				return null;

			var panel = (sender is ClipPanel && (sender as ClipPanel).Name == "LayoutRoot")
				   ? sender as ClipPanel
				   : (sender as DependencyObject).FindSpecificParent<ClipPanel>(p => p.Name == "LayoutRoot");
			if (panel == null || !(panel.TemplatedParent is ContentPresenter) || !((panel.TemplatedParent as ContentPresenter).Content is ClipModel))
				return null;
			return panel;
		}

		/// <summary>
		/// Reads the ClipModel from the ContentPresenter that templates the panel found by
		/// FindRootPanel.
		/// </summary>
		internal ClipModel FindItemFromVisual(object sender)
		{
			var panel = FindRootPanel(sender);
			if (panel == null)
				return null;

			var templatedParent = panel.TemplatedParent as ContentPresenter;
			if (templatedParent != null)
				return templatedParent.Content as ClipModel;
			return null;
		}

		/// <summary>
		/// Queues thumbnail generation when a clip panel is created. Panels that already have a
		/// thumbnail are skipped, as are clips flagged to ignore thumbnails on load and clips with
		/// no path or no existing file.
		/// </summary>
		private void ItemVisual_Initialized(object sender, EventArgs e)
		{
			var rootpanel = sender as ClipPanel;
			if (rootpanel == null)
				return;

			var clip = FindItemFromVisual(sender);
			if (clip == null)
				return;

			if (rootpanel.HasThumbnail || clip.IgnoreThumbnailOnLoad || string.IsNullOrEmpty(clip.Path) || !clip.FileExists)
				return;

			_thg.Add(rootpanel, clip);
		}

		private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
		#endregion


		#region Item Interaction Event Handlers

		#region Selection

		/// <summary>
		/// A clip that was already selected when pressed with no modifiers; on mouse up the
		/// selection collapses to it. Deferring this keeps a multi-selection intact when the press
		/// turns into a drag.
		/// </summary>
		private ClipModel _selectingItemOnMouseUp;
		/// <summary>
		/// Anchor for shift range selection; each selection change resets it to null, and each
		/// non-shift click sets it to the clicked clip's index.
		/// </summary>
		private int? _shiftSelectionStartIndex;
		/// <summary>
		/// One-shot flag: the next SendSelectionToMacro call sends nothing and clears it. The add
		/// methods set it so that the selection change caused by adding clips is not reported.
		/// </summary>
		private bool _sendSelectionToMacroDisabled = false;
		private IEnumerable<ClipModel> _selectedItems;

		/// <summary>
		/// A double click plays or previews the clip; a single click prepares deferred or shift
		/// selection. Either way, the press position is recorded for drag detection.
		/// </summary>
		private void LayoutRoot_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var panel = FindRootPanel(sender);
			var clip = FindItemFromVisual(sender);

			if (clip != null)
			{
				// Double click: a bound transition is previewed when the model supports
				// transitions; any other valid clip is played and reported to macros as
				// "_play_file".
				if (e.ClickCount > 1)
				{
					if (Model != null && Model.SupportsTransiton && clip.IsBoundTransition)
					{
						Model.PreviewTransition(clip);
						return;
					}
					else if (Model != null && clip.IsValid)
					{
						if (Model.PreviewingTransition)
							Model.EndPreviewTransition();

                        Boolean ClicledClipIsNeigbourOfPlayingClip = false;

                        // While the viewed preset is playing another clip, a clip on a side where
                        // the playing clip's list neighbour is a transition is reached by
                        // skipping. Example: playing display index 4 with a transition next in the
                        // list, a double click on display index 6 calls Skip(2) instead of playing
                        // the clip directly.
                        if (Model.SupportsTransiton &&
                            Model.PlayingPreset == Model.CurrentPreset &&
                            Model.IsPlaying &&
                            Model.PlayingClip != clip)
                        {
                            // Check if clicked clip is a neighbour of the Playing clip:
                            int playingClipIndex = Model.PlayingPreset.Clips.IndexOf(Model.PlayingClip);

                            // If Double clicked clip is right neighbour:
                            if ((clip.DisplayIndex > Model.PlayingClip.DisplayIndex
                                    && Model.PlayingPreset.Clips.Count > playingClipIndex + 1
                                    && Model.PlayingPreset.Clips[playingClipIndex + 1].IsTransition )
                                ||
                                // Or last is left neighbour:
                                (clip.DisplayIndex < Model.PlayingClip.DisplayIndex
                                    && playingClipIndex > 0
                                    && Model.PlayingPreset.Clips[playingClipIndex - 1].IsTransition ))
                            {
                                // Skip Transition
                                Model.Skip(clip.DisplayIndex - Model.PlayingClip.DisplayIndex);

                                // Don't play target clip.
                                ClicledClipIsNeigbourOfPlayingClip = true;
                            }
                        }

                        if (!ClicledClipIsNeigbourOfPlayingClip)
                        {
                            if (Model.PlayingClip != null &&
                                Model.PlayingClip == clip)
                            {
                                // Double clicking the playing clip seeks the playing preset to 0
                                // and then plays the clip again.
                                Model.Seek(Model.PlayingPreset, 0, true);
                            }
                            else
                            {
                                // Any other clip first makes the viewed preset the playing one.
                                Model.PlayingPreset = Model.CurrentPreset;
                            }
                            Model.Play(clip, false);
                        }

						if (string.IsNullOrEmpty(clip.Path) || !clip.FileExists)
							return;

						// Only clips with an existing file are reported to macros.
						ShortcutEventArgs sc_args = new ShortcutEventArgs();
						sc_args.ShortcutName = ShortcutsPrefix + "_play_file";
						sc_args.SetValue("path", clip.Path);
						var p = clip.Path.ToLower();
						// "index" is the clip's position among the clips in the current preset
						// that have the same path, compared case-insensitively. Example: the
						// second of three copies of one file sends 1.
						sc_args.SetValue(
							"index",
							Model.CurrentPreset.Clips.
								Where(
									x => (x.Path ?? string.Empty).ToLower() == p).
								ToList().
								IndexOf(clip));
						Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_play_file", sc_args);
						return;
					}
					return;
				}
				else if (Keyboard.Modifiers == ModifierKeys.None)
				{
					// Selection is deferred to mouse up, so a drag can still carry the whole
					// current selection.
					if (MyListBox.SelectedItems.Contains(clip))
						_selectingItemOnMouseUp = clip;
				}
				else if (Keyboard.Modifiers == ModifierKeys.Shift)
				{
					// Range selection runs from the anchor (or the selected clip index, at least
					// 0) to the clicked clip, inclusive, in either direction. Example: anchor 5
					// and a click on 2 set SelectedIndex to 2, which replaces the selection, and
					// then add clips 2 through 5.
					int startIndex = _shiftSelectionStartIndex.HasValue ? _shiftSelectionStartIndex.Value : Math.Max(0, Model.CurrentPreset.SelectedClipIndex);
					_shiftSelectionStartIndex = startIndex;
					int endIndex = Model.CurrentPreset.Clips.IndexOf(clip);

					int temp = endIndex;
					if (startIndex > endIndex)
					{
						endIndex = startIndex;
						startIndex = temp;
					}

					// Setting SelectedIndex raises SelectionChanged, which resets the anchor to
					// null. The anchor is saved and restored so repeated shift clicks extend from
					// the same start.
					var lastShiftSelectionStartIndex = _shiftSelectionStartIndex;

					MyListBox.SelectedIndex = temp;
					for (int i = startIndex; i <= endIndex; ++i)
					{
						MyListBox.SelectedItems.Add(Model.CurrentPreset.Clips[i]);
					}

					_shiftSelectionStartIndex = lastShiftSelectionStartIndex;
				}

				// Every non-shift click moves the anchor to the clicked clip.
				if (Keyboard.Modifiers != ModifierKeys.Shift)
				{
					_shiftSelectionStartIndex = Model.CurrentPreset.Clips.IndexOf(clip);
				}
			}

			// Marks the press for MyListBox_MouseMove, which starts a drag once the pointer moves
			// far enough while the button is held.
			_mouseDown = true;
			_mouseDownPos = e.GetPosition(this.MyListBox);
			var item = MyListBox.ItemContainerGenerator.ContainerFromItem(clip) as ListViewItem;
			if (item == null)
				return;
			FocusManager.SetFocusedElement(MyListBox, item);
		}

		/// <summary>
		/// Remembered for context menu commands.
		/// </summary>
		private void LayoutRoot_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			PlaylistItemRightClicked = FindItemFromVisual(sender);
		}

		/// <summary>
		/// Catches a click on the "Add_Button" inside a bound transition's preset view and opens
		/// the transition file browser. The event is marked handled so the list does not process
		/// the click.
		/// </summary>
		private void LayoutRoot_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var panel = FindRootPanel(sender);
			var clip = FindItemFromVisual(sender);

			if (panel != null && clip != null && clip.IsBoundTransition)
			{
				var preset = panel.FindChild<Onyx_TransitionPreset>("ThePresetItself");
				if (preset != null && preset.IsMouseOver)
				{
					var opt = preset.FindChild<OnyxToggleButton>("Add_Button");
					if (opt != null && opt.IsMouseOver)
					{
						e.Handled = true;
						OpenTransitionFilebrowser(preset);
					}
				}
			}
		}

		/// <summary>
		/// Completes the selection deferred at mouse down, ends the press and reports the resulting
		/// selection.
		/// </summary>
		void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_selectingItemOnMouseUp != null)
			{
				ClipModel tempSelectedItem = _selectingItemOnMouseUp;

				MyListBox.SelectedItems.Clear();
				MyListBox.SelectedItem = tempSelectedItem;
			}
			_selectingItemOnMouseUp = null;
			_mouseDown = false;

			SendSelectionToMacro();
		}

		/// <summary>
		/// Reports the selection as list indices, each followed by "|"; for example, clips at 0 and
		/// 3 give "0|3|". An empty selection sends "-2" and sets the state to an empty string.
		/// Nothing is sent when the preset has no clips or the one-shot disabled flag is set; in
		/// both cases the flag is cleared.
		/// </summary>
		private void SendSelectionToMacro()
		{
			if (_sendSelectionToMacroDisabled || Model == null || Model.CurrentPreset == null || Model.CurrentPreset.Clips.Count() == 0)
			{
				_sendSelectionToMacroDisabled = false;
				return;
			}

			var selectedItems = SelectedItems;
			var argstrings = (selectedItems == null || selectedItems.Count() < 1) ? string.Empty :
				SelectedItems.Select(x => Model.CurrentPreset.Clips.IndexOf(x)).Aggregate("", (ret, x) => ret = ret + x.ToString() + "|");
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_select_clips", string.IsNullOrEmpty(argstrings) ? "-2" : argstrings);
			Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_select_clips", argstrings);
		}
		#endregion


		#region Dragging/Dropping


		/// <summary>
		/// True from a left press on an item until mouse up, a release seen during a move, or the
		/// start of a drag.
		/// </summary>
		private bool _mouseDown;
		private Point _mouseDownPos;
		/// <summary>
		/// Panels of the clips being dragged, marked IsDragging while in flight. The marks are
		/// cleared after the drag unless it was a move onto a DDR, where the originals are removed
		/// instead.
		/// </summary>
		private ClipPanel[] _draggingItems;
		/// <summary>
		/// Preset index under the cursor during a drag, set by Canvas_DragOver and used by Drop as
		/// the insert position; null when the cursor is not over a recorded item half.
		/// </summary>
		internal int? _dropIndex = null;
		/// <summary>
		/// Bounds of the realized item panels relative to the list; built on drag enter, rebuilt
		/// after each auto scroll step, and cleared by ClearBumpers.
		/// </summary>
		private KeyValuePair<ClipPanel, Rect>[] _itemsBounds = null;
		private ScrollViewer _scrollViewer = null;
		/// <summary>
		/// Time of the last auto scroll step, used to limit scrolling to one step per 50 ms.
		/// </summary>
		private DateTime _lastAutoScrollTime;
		/// <summary>
		/// Static, so a drop on any DDR control is visible to the control that started the drag; it
		/// is cleared before DoDragDrop and set by Drop.
		/// </summary>
		private static bool _dropOnDDR;
		/// <summary>
		/// Boxed count of clips added through the ClipDataObject overload of AddFiles whose next
		/// thumbnail change should first borrow a thumbnail from a matching clip;
		/// ClipThumbnailChanged decrements it.
		/// </summary>
		private object _lookForSimilarThumbnailReferenceCount = 0;

		/// <summary>
		/// Starts a drag once the pointer has moved 10 pixels or more on either axis from the press
		/// while the left button is held. DoDragDrop blocks until the drop completes, and the press
		/// state is cleared afterwards.
		/// </summary>
		private void MyListBox_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_mouseDown)
				return;

			if (Mouse.LeftButton != MouseButtonState.Pressed)
			{
				_mouseDown = false;
				return;
			}

			Point mousePos = e.GetPosition(MyListBox);
			// Example: a press at (100, 50) and a move to (105, 58) stays below 10 on both axes,
			// so no drag starts yet.
			if (Math.Abs(_mouseDownPos.X - mousePos.X) < 10 &&
				Math.Abs(_mouseDownPos.Y - mousePos.Y) < 10)
				return;

			_draggingItems = new ClipPanel[MyListBox.SelectedItems.Count];
			int index = -1;
			foreach (var item in MyListBox.SelectedItems)
			{
				++index;
				var rootpanel = GetRootPanelFromItem(item as ClipModel);
				if (rootpanel != null)
					rootpanel.IsDragging = true;
				_draggingItems[index] = rootpanel;
			}
			_dropIndex = null;

			// Holding Ctrl offers Copy; otherwise the drag offers Move.
			bool isCopying = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
			SendSelectionToMacro();
			ShortcutEventArgs sa = new ShortcutEventArgs();
			// Value 1 sets bit 0x1, which the "_copy_selected" handler treats as the automation
			// flag.
			sa.ShortcutName = ShortcutsPrefix + "_copy_selected";
			sa.Value = 1;
			Shortcuts.GetShortcuts().SendShortcutToMacro(sa.ShortcutName, sa);
			// Caches the current selection in _cachedItems through the shortcut handler, so a
			// later "_remove_currently_cached_clips" can take out the originals.
			Shortcuts.GetShortcuts().TriggerShortcut(ShortcutsPrefix + "_cache_currently_selected_clips");
			_dropOnDDR = false;
			DataObject dataobject = CreateObjectData(true);
			var result = DragDrop.DoDragDrop(this, dataobject, isCopying ? DragDropEffects.Copy : DragDropEffects.Move);
			_selectingItemOnMouseUp = null;
			_mouseDown = false;

			// A Move that landed on a DDR control removes the cached originals; otherwise the drag
			// marks are cleared. A move within the same DDR is returned by Drop as Copy, so this
			// branch does not run for it and Drop performs the removal itself.
			if (_dropOnDDR && result == DragDropEffects.Move)
			{
				Shortcuts.GetShortcuts().TriggerShortcut(ShortcutsPrefix + "_remove_currently_cached_clips", new ShortcutEventArgs { ShortcutName = ShortcutsPrefix + "_remove_currently_cached_clips" }, ShortcutProcessing.Background, true);
			}
			else if (_draggingItems != null)
			{
				foreach (var item in _draggingItems)
				{
					if (item != null)
						item.IsDragging = false;
				}
				_draggingItems = null;
			}
			return;
		}

		/// <summary>
		/// Orders the selected clips by display index, with bound transitions placed 0.1 after a
		/// clip that shares their index. Example: a clip at 3 and its bound transition at 3 sort as
		/// 3 and 3.1.
		/// </summary>
		private DataObject CreateObjectData(bool automation = false)
		{
			return CreateObjectData(MyListBox.SelectedItems.Cast<ClipModel>().OrderBy(x => x.DisplayIndex + (x.IsBoundTransition ? 0.1 : 0)), automation);
		}

		/// <summary>
		/// Packs the clips three ways: the custom clip format, a file drop list of their non-empty
		/// paths, and the source DDRIndex, which Drop and PasteItems use to recognise same-DDR
		/// moves and cut sources.
		/// </summary>
		private DataObject CreateObjectData(IEnumerable<ClipModel> clips, bool automation = false)
		{
			DataObject data = new DataObject();
			data.SetData("ZennoNia.IxteZo.Clip", clips.Select(clip => new ClipDataObject(clip, automation)).ToArray());

			// The file drop list is added only when at least one clip has a path.
			string[] filenames = clips.Where(clip => !string.IsNullOrEmpty(clip.Path)).Select(clip => clip.Path).ToArray();
			if (filenames.Length > 0)
			{
				var filedroplist = new StringCollection();
				filedroplist.AddRange(filenames);
				data.SetFileDropList(filedroplist);
			}

			data.SetData("DDRIndex", DDRIndex);
			return data;
		}

		private DataObject CreatePresetObjectData(PresetModel preset)
		{
			DataObject data = new DataObject();
			data.SetData("ZennoNia.IxteZo.Preset", new PresetDataObject(preset));
			data.SetData("DDRIndex", DDRIndex);
			return data;
		}

		/// <summary>
		/// The dragGrid overlay is shown for the whole drag, and item bounds are built only once
		/// per drag.
		/// </summary>
		private void MyListBox_DragEnter(object sender, DragEventArgs e)
		{
			dragGrid.Visibility = Visibility.Visible;
			if (_itemsBounds != null)
				return;

			CreateItemsBounds();
		}

		/// <summary>
		/// Finds the first realized item by hit testing at x 10 and y 0, 10, 20, 30 and 40. It then
		/// records the bounds of each realized container from that index onward and stops after the
		/// first whose top lies below the list's visible height. If no hit is found, _itemsBounds
		/// stays null and drag-over computes no drop index.
		/// </summary>
		private void CreateItemsBounds()
		{
			HitTestResult htResult = null;
			for (int i = 0; i < 5; ++i)
			{
				htResult = VisualTreeHelper.HitTest(MyListBox, new Point(10, 10 * i));
				if (htResult != null)
					break;
			}

			if (htResult == null)
				return;

			// startIndex stays 0 when the hit is not inside an item.
			var listBoxItem = GetListViewItemFromEvent(null, htResult.VisualHit);
			int startIndex = 0;
			if (listBoxItem != null)
			{
				var item = listBoxItem.Content as ClipModel;
				if (item != null)
					startIndex = Model.CurrentPreset.Clips.IndexOf(item);
			}

			List<KeyValuePair<ClipPanel, Rect>> list = new List<KeyValuePair<ClipPanel, Rect>>();
			for (int i = startIndex; i < Model.CurrentPreset.Clips.Count; ++i)
			{
				var clip = Model.CurrentPreset.Clips[i];
				ListViewItem listItem = MyListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
				if (listItem == null)
					continue;

				var bounds = listItem.TransformToAncestor(MyListBox).TransformBounds(new Rect(0.0, 0.0, listItem.ActualWidth, listItem.ActualHeight));
				var ownpanel = listItem.FindChild<ClipPanel>("LayoutRoot");
				if (ownpanel != null)
				{
					list.Add(new KeyValuePair<ClipPanel, Rect>(ownpanel, bounds));
				}

				if (bounds.Top > MyListBox.ActualHeight)
					break;
			}
			_itemsBounds = list.ToArray();
		}

		/// <summary>
		/// Walks up the visual tree from the hit element and stops at the list box, returning the
		/// first ListViewItem found or null.
		/// </summary>
		private ListViewItem GetListViewItemFromEvent(object sender, object originalSource)
		{
			if (originalSource is DependencyObject)
			{
				DependencyObject dependencyObject;
				for (dependencyObject = originalSource as DependencyObject; dependencyObject != null && dependencyObject != MyListBox; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
				{
					ListViewItem ownerContainer = dependencyObject as ListViewItem;
					if (ownerContainer != null)
					{
						return ownerContainer;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gives the list keyboard focus on any press, so context menu and keyboard commands target
		/// it.
		/// </summary>
		private void MyListBox_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is ListView)
				(sender as ListView).Focus();
		}

		/// <summary>
		/// Double clicking empty list space, where the pointer is directly over a ScrollViewer or
		/// over nothing, opens the add dialog; double clicks on items are left to the item
		/// handlers.
		/// </summary>
		private void MyListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var d = e.MouseDevice.DirectlyOver;
			if (d != null && !(d is ScrollViewer))
				return;

			this.AddClicked(this.MyListBox, null);
		}
		#endregion

		#region Adding clips

		/// <summary>
		/// Delegates to the model with its last argument set to true; a null index is passed
		/// through unchanged.
		/// </summary>
		public ClipModel AddFile(PresetModel preset, string path, int? index)
		{
			if (Model == null)
				return null;

			return Model.AddFile(preset, path, index, true);
		}

		public ClipModel AddFile(string path, int? index)
		{
			if (Model == null || Model.CurrentPreset == null)
				return null;

			return AddFile(Model.CurrentPreset, path, index);
		}

		/// <summary>
		/// Add a new clip to the specified index in the List.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="spoofShortcut"></param>
		/// <param name="fromMove"></param>
		/// <param name="clips"></param>
		public ClipModel[] AddFiles(int? index, bool spoofShortcut, bool fromMove, params ClipDataObject[] clips)
		{
			// Adds the clip data in order, starting at index and moving one slot forward per clip
			// added, so a pasted group keeps its order. It returns an empty array when there is no
			// model, preset or data, or when the preset is already Loading, which keeps adds from
			// overlapping.
			if (Model == null || Model.CurrentPreset == null || clips == null)
				return new ClipModel[0];
			if (Model.CurrentPreset.Loading)
				return new ClipModel[0];
			Model.CurrentPreset.Loading = true;

			var wrapPanel = GetWrapPanel();
			if (wrapPanel != null)
				wrapPanel.HoldOn = true;

			List<ClipModel> addedClips = new List<ClipModel>();

			// The body repeats while ChangedAndSync returns false for the change block.
			using (var change = new RootViewModel.ChangeBlock(Model.AllDDRs))
			{
				do
				{
					foreach (var clipData in clips)
					{
						// Each clip raises the counter, so its first thumbnail change may copy an
						// existing thumbnail while the real one is generated.
						lock (_lookForSimilarThumbnailReferenceCount)
						{
							_lookForSimilarThumbnailReferenceCount = (int)_lookForSimilarThumbnailReferenceCount + 1;
						}


						var addedClip = AddFile(clipData.Path, index);
						if (addedClip != null)
						{
							// Ids are carried only when fromMove is set and the data still has
							// one, which lets Drop find the playing clip again by Id after a
							// same-DDR move.
							if (fromMove)
							{
								if (clipData.Id.HasValue)
									addedClip.Id = clipData.Id.Value;
							}
							// Copies the remaining stored clip properties onto the new clip.
							clipData.SetToClip(addedClip);

							addedClips.Add(addedClip);
							// Only clips that were actually added advance the index. Example:
							// index 2 with three clips, the second of which fails, places the
							// other two at 2 and 3.
							if (index.HasValue)
								index = index == null ? null : (int?)(index.Value + 1);
						}
					}

					if (spoofShortcut)
						SendAddClipsToMacro(clips.Select(x => x.Path).ToArray());

					// Keeps the selection change caused by this add from being reported to macros.
					_sendSelectionToMacroDisabled = true;
					Model.CurrentPreset.Loading = false;
					Model.UpdatePlaylist(Model.CurrentPreset);
					// Selects the added clips, reapplies layout and scrolls to them.
					MultipleClipsAddDone(addedClips);
				} while (!Model.AllDDRs.Owner.ChangedAndSync(change));
			}

			return addedClips.ToArray();
		}

		/// <summary>
		/// Add a new clip to the specified index in the List.
		/// (Generated for example from the file browser)
		/// </summary>
		/// <param name="index"></param>
		/// <param name="spoofShortcut"></param>
		/// <param name="autoClipForTransitions"></param>
		/// <param name="collection"></param>
		/// <param name="loaded"></param>
        public ClipModel[] AddFiles(int? index, bool spoofShortcut, bool autoClipForTransitions, StringCollection collection, Action loaded = null)
        {
			// Copies the collection into an array for the string overload.
			string[] files = new string[collection.Count];
			collection.CopyTo(files, 0);
			return AddFiles(index, spoofShortcut, autoClipForTransitions, files, loaded);
		}
        /// <summary>
        /// Path overload: adds the paths inside the change block and marks them JustAdded, then
        /// asks the preset to load clip info. Loading stays true until the load callback runs, so
        /// other adds are rejected in the meantime. The loaded action runs after selection and
        /// layout have been updated.
        /// </summary>
        public ClipModel[] AddFiles(int? index, bool spoofShortcut, bool autoClipForTransitions, string[] files, Action loaded= null)
		{
			if (Model == null || Model.CurrentPreset == null || (files == null || files.Length < 1))
				return new ClipModel[0];
			if (Model.CurrentPreset.Loading)
				return new ClipModel[0];
			Model.CurrentPreset.Loading = true;

			var wrapPanel = GetWrapPanel();
			if (wrapPanel != null)
				wrapPanel.HoldOn = true;

			List<ClipModel> addedClips = new List<ClipModel>();
			using (var change = new RootViewModel.ChangeBlock(Model.AllDDRs))
			{
				do
				{
					foreach (var file in files)
					{
						var addedClip = AddFile(file, index);
						if (addedClip != null)
						{
							addedClips.Add(addedClip);
							addedClip.JustAdded = true;
							if (index.HasValue)
								index = index == null ? null : (int?)(index.Value + 1);
						}
					}
				} while (!Model.AllDDRs.Owner.ChangedAndSync(change));
			}
			_sendSelectionToMacroDisabled = true;
			// Selection, layout and the macro selection report wait for the clip info load, and
			// the Loading flag is cleared only in this callback.
			Model.CurrentPreset.LoadClipsInfo(addedClips, clips =>
			{
				MultipleClipsAddDone(clips, autoClipForTransitions);
				Model.CurrentPreset.Loading = false;
                if (loaded != null)
					loaded();
			});
			// Title clips get Duration 100 right after being added, without waiting for the info
			// callback.
			foreach (var clip in addedClips)
			{
				if (clip.Type == DirectoryProperties.ShortcutType.Title)
				{
					clip.Duration = 100;
				}
			}
			// Reports the full list of paths passed in, including any that were not added.
			if (spoofShortcut)
				SendAddClipsToMacro(files);

			return addedClips.ToArray();
		}
		#endregion

		#region Scrolling / Positioning Files

		/// <summary>
		/// Depth-first search that returns the first visual of type T, checking each child before
		/// its subtree.
		/// </summary>
		private static T GetVisualChild<T>(DependencyObject parent) where T : Visual
		{
			T child = default(T);
			int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < numVisuals; i++)
			{
				Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
				child = v as T;
				if (child == null)
				{
					child = GetVisualChild<T>(v);
				}
				if (child != null)
				{
					break;
				}
			}
			return child;
		}

		/// <summary>
		/// The list's DDRItemsPanel under its ItemsPresenter, or null when the template is not
		/// applied yet.
		/// </summary>
		private DDRItemsPanel GetWrapPanel()
		{
			var presenter = GetVisualChild<ItemsPresenter>(MyListBox);
			if (presenter != null)
			{
				return GetVisualChild<DDRItemsPanel>(presenter);
			}
			return null;
		}

		/// <summary>
		/// Skips scrolling while the preset is loading, when nothing is selected, or when the
		/// selected item is taller than the list.
		/// </summary>
		private void ScrollToSelectedItem(int? index = null)
		{
			if ((Model != null && Model.CurrentPreset != null && Model.CurrentPreset.Loading) || MyListBox.SelectedItem == null)
				return;

			var item = MyListBox.ItemContainerGenerator.ContainerFromItem(MyListBox.SelectedItem) as ListViewItem;
			if (item != null && MyListBox.ActualHeight < item.ActualHeight)
				return;

			var wrapPanel = GetWrapPanel();

			if (wrapPanel == null)
				return;

			// A focused selected container takes priority; otherwise the given index, or failing
			// that SelectedIndex, is scrolled to.
			foreach (var w in MyListBox.SelectedItems)
			{
				if (w is ClipModel)
				{
					var itemContainer = MyListBox.ItemContainerGenerator.ContainerFromItem(w) as ListViewItem;
					if (itemContainer != null && itemContainer.IsFocused)
					{
						index = Model.CurrentPreset.Clips.IndexOf(w as ClipModel);
						break;
					}
				}
			}
			wrapPanel.ScrollToItemIndex(index.HasValue ? (int)index : MyListBox.SelectedIndex);
		}

		/// <summary>
		/// Any selection change drops the pending deferred selection and the shift anchor. Only an
		/// empty selection is reported here; other selections are reported on mouse up or by the
		/// code that makes them.
		/// </summary>
		private void MyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_selectingItemOnMouseUp = null;
			_shiftSelectionStartIndex = null;

			SelectedItems = MyListBox.SelectedItems.Cast<ClipModel>();

			ScrollToSelectedItem();
			if (MyListBox.SelectedItems.Count < 1)
			{
				SendSelectionToMacro();
			}
		}

		private void MyListBox_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			ScrollToSelectedItem();
		}
		#endregion

		/// <summary>
		/// Handle to the ClipCurrentTime property
		/// </summary>
		public static readonly DependencyProperty ClipCurrentTimeProperty =
			DependencyProperty.Register("ClipCurrentTime", typeof(double), typeof(DDR_HLC), new PropertyMetadata(DP_ClipCurrentTimeChanged));

		#endregion

		#region Internal updates
		/// <summary>
		/// Joins paths with a trailing "|", for example "a.mov|b.mov|", which the "_add_clips"
		/// handler splits while discarding empty entries.
		/// </summary>
		private void SendAddClipsToMacro(params string[] files)
		{
			if (files == null)
				return;
			string fils = files.Aggregate("", (ret, x) => ret = ret + x + "|");
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_add_clips", fils);
		}

		/// <summary>
		/// The last clip becomes SelectedItem, which replaces the selection, and then every added
		/// clip joins it. Clips that already have a container refresh all their bound properties.
		/// Display indices are updated before HoldOn is released and the panel is arranged.
		/// </summary>
		private void MultipleClipsAddDone(IEnumerable<ClipModel> clips, bool autoClipForTransitions = false)
		{
			MyListBox.SelectedItem = clips.LastOrDefault();
			foreach (var c in clips)
			{
				if (MyListBox.ItemContainerGenerator.ContainerFromItem(c) != null)
					c.NotifyAllProperties();
				MyListBox.SelectedItems.Add(c);
			}

			Model.CurrentPreset.UpdateDisplayIndices();

			var wrapPanel = GetWrapPanel();
			if (wrapPanel != null)
				wrapPanel.HoldOn = false;

			UpdateItemsLayout(true);
			ScrollToSelectedItem();
			SendSelectionToMacro();
		}

		/// <summary>
		/// With all true the whole panel is arranged; otherwise only its children are rearranged.
		/// </summary>
		private void UpdateItemsLayout(bool all = false)
		{
			var myItemsPresenter = GetVisualChild<ItemsPresenter>(MyListBox);
			if (myItemsPresenter != null)
			{
				var myCanvas = GetVisualChild<DDRItemsPanel>(myItemsPresenter);
				if (myCanvas != null)
				{
					if (all)
						myCanvas.Arrange();
					else
						myCanvas.ArrangeChildren();
				}
			}
		}
		#endregion

		#region Drag & Drop

		/// <summary>
		/// Each drag-over sets the allowed effect, auto scrolls, and recomputes the drop index and
		/// insertion highlights. Example: for an item 100 wide at left 0, x 30 lies in the left
		/// half and gives index i, while x 70 lies in the right half and gives i + 1; the right
		/// half is 5 px wider so the gap between items also counts.
		/// </summary>
		private void Canvas_DragOver(object sender, DragEventArgs e)
		{
			e.Handled = true;
			e.Effects = CheckDragOver(e.Data, e.AllowedEffects);
			if (e.Effects == DragDropEffects.None)
				return;

			if (_itemsBounds == null)
				return;

			Point position = e.GetPosition(MyListBox);

			int autoScrollDelta = 0;
			if (_scrollViewer == null)
				_scrollViewer = GetScrollviewer(MyListBox);

			// Within 50 ms of the last step there is no scrolling. Otherwise the bottom 20% of the
			// list scrolls down by 10 and the top 20% scrolls up by 10 unless already at the top,
			// and bounds are rebuilt after each step.
			if ((DateTime.Now - _lastAutoScrollTime).TotalMilliseconds > 50.0)
			{
				if (position.Y > MyListBox.ActualHeight * 0.8)
				{
					autoScrollDelta = 10;
				}
				else if (position.Y < MyListBox.ActualHeight * 0.2)
				{
					if (_scrollViewer.VerticalOffset != 0)
						autoScrollDelta = -10;
				}
			}

			if (autoScrollDelta != 0)
			{
				_scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset + autoScrollDelta);
				_lastAutoScrollTime = DateTime.Now;
				CreateItemsBounds();
			}

			_dropIndex = null;
			for (int i = 0; i < _itemsBounds.Length; ++i)
			{
				var pair = _itemsBounds[i];
				bool leftResult = new Rect(pair.Value.Left, pair.Value.Top, pair.Value.Width / 2.0, pair.Value.Height).Contains(position);
				bool rightResult = new Rect(pair.Value.Left + (pair.Value.Width / 2.0), pair.Value.Top, pair.Value.Width / 2.0 + 5, pair.Value.Height).Contains(position);

				// The insertion marker shows on both sides of a gap: the left half of item i also
				// lights the right bumper of item i − 1, and the right half lights the left bumper
				// of item i + 1.
				pair.Key.LeftBumber = leftResult || (i > 0 && _itemsBounds[i - 1].Key.RightBumper);
				pair.Key.RightBumper = rightResult;

				int? index = null;
				if (leftResult)
					index = i;
				else if (rightResult)
					index = i + 1;
				if (i > 0 & leftResult)
					_itemsBounds[i - 1].Key.RightBumper = true;
				if (i < _itemsBounds.Length - 1 & rightResult)
					_itemsBounds[i + 1].Key.LeftBumber = true;

				// Maps the bounds position back to a preset index through the panel's clip,
				// because the recorded bounds may start past index 0. The right half of the last
				// recorded item gives an index equal to the array length and leaves _dropIndex
				// unset.
				if (index.HasValue && Model != null && Model.CurrentPreset != null && index.Value < _itemsBounds.Length)
				{
					var c = FindItemFromVisual(_itemsBounds[index.Value].Key);
					_dropIndex = Model.CurrentPreset.Clips.IndexOf(c);
					if (_dropIndex.HasValue && _dropIndex.Value < 0)
						_dropIndex = null;
				}
			}
		}

		/// <summary>
		/// Leaving hides the overlay and clears bumpers and bounds, so the next drag enter rebuilds
		/// them.
		/// </summary>
		private void dragGrid_DragLeave(object sender, DragEventArgs e)
		{
			e.Handled = true;
			ClearBumpers();
		}

		private void dragGrid_Drop(object sender, DragEventArgs e)
		{
			e.Handled = true;
			e.Effects = Drop(e.Data, e.AllowedEffects);
			ClearBumpers();
		}

		private void dragGrid_MouseDown(object sender, EventArgs e)
		{
			ClearBumpers();
		}

		/// <summary>
		/// Clip data accepts whatever effects the source allows, plain files only Copy, and
		/// anything else is refused.
		/// </summary>
		internal DragDropEffects CheckDragOver(IDataObject data, DragDropEffects allowedEffects)
		{
			if (data.GetDataPresent("ZennoNia.IxteZo.Clip"))
				return allowedEffects;

			if (data.GetDataPresent(DataFormats.FileDrop))
				return DragDropEffects.Copy;

			return DragDropEffects.None;
		}

		/// <summary>
		/// Depth-first search for the first element whose exact type is ScrollViewer.
		/// </summary>
		private ScrollViewer GetScrollviewer(FrameworkElement fe)
		{
			if (fe == null)
				return null;
			if (fe.GetType() == typeof(ScrollViewer))
				return (ScrollViewer)fe;

			ScrollViewer retVal = null;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(fe); i++)
			{
				var c = VisualTreeHelper.GetChild(fe, i) as FrameworkElement;
				retVal = GetScrollviewer(c);
				if (retVal != null)
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Also clears _itemsBounds, so the next drag builds fresh bounds.
		/// </summary>
		private void ClearBumpers()
		{
			dragGrid.Visibility = Visibility.Collapsed;

			if (_itemsBounds == null)
				return;
			foreach (var item in _itemsBounds)
				item.Key.RightBumper = item.Key.LeftBumber = false;
			_itemsBounds = null;
		}

		/// <summary>
		/// Sets the static drop flag for the drag source, then inserts at _dropIndex. Clip data
		/// from this same DDR dropped as Move is handled as a move: the NLE is locked, Ids are
		/// kept, the cached originals are removed through the shortcut, and the playing clip is
		/// found again by Id.
		/// </summary>
		public DragDropEffects Drop(IDataObject data, DragDropEffects effects)
		{
			_dropOnDDR = true;
			var retVal = DragDropEffects.None;
			if (data.GetDataPresent("ZennoNia.IxteZo.Clip"))
			{
				ClipDataObject[] datas = (data.GetData("ZennoNia.IxteZo.Clip") as ClipDataObject[]);

				// Clip data from other DDRs, or dropped as Copy, has its Ids cleared so the pasted
				// clips are new.
				bool fromMove = (effects == DragDropEffects.Move) && data.GetDataPresent("DDRIndex") && ((int)data.GetData("DDRIndex")) == this.DDRIndex;
				if (!fromMove)
				{
					foreach (var cdo in datas)
					{
						if (cdo != null)
							cdo.Id = null;
					}
				}
				

				ClipModel playingClip = null;
				try
				{
					if (fromMove)
					{
						Model.LockNLE();

						playingClip = (this.Model.PlayingPreset == null ? null : this.Model.PlayingPreset.PlayingClip);
					}

					// With clip data this calls the ClipDataObject overload, whose third parameter
					// is fromMove, so Ids are copied only when they survived the clearing above.
					bool autoClipForTransitions = (effects == DragDropEffects.Move);
					this.AddFiles(_dropIndex, false, autoClipForTransitions, datas);

					if (fromMove)
					{
						Shortcuts.GetShortcuts().TriggerShortcut(ShortcutsPrefix + "_remove_currently_cached_clips", new ShortcutEventArgs { ShortcutName = ShortcutsPrefix + "_remove_currently_cached_clips" }, ShortcutProcessing.Background, true);
					
						if (Model.PlayingPreset != null && playingClip != null)
						{
							Model.PlayingPreset.PlayingClip = Model.PlayingPreset.Clips.FirstOrDefault(clip => clip.Id == playingClip.Id);
						}
					}
				}
				finally
				{
					if (fromMove)
					{
						Model.UnlockNLE();
						Model.UpdatePlaylist(Model.PlayingPreset);
					}
				}

				retVal = effects;
				// A same-DDR move is returned as Copy, so the drag source does not remove the
				// cached clips a second time.
				if (fromMove)
					retVal = DragDropEffects.Copy;
			}
			else if (data.GetDataPresent(DataFormats.FileDrop))
			{
				// External files are always inserted as copies.
				this.AddFiles(_dropIndex, false, false, (string[])data.GetData(DataFormats.FileDrop));
				retVal = DragDropEffects.Copy;
			}

			// Reports the paste to macros; without a drop index the selection is first reported as
			// "-2" and the paste index is sent as null.
			if (retVal != DragDropEffects.None)
			{
				if (!_dropIndex.HasValue)
					Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_select_clips", "-2"); //send -2 for nothing selected.

				Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_paste_selected", _dropIndex.HasValue ? _dropIndex.Value : (int?)null);
			}

			return retVal;
		}

		/// <summary>
		/// Marks the DDR as on output and, when the playing preset has autoplay on and is not
		/// already autoplaying, starts playback.
		/// </summary>
		public void DDRSwitchedOnMain(bool extendPlay)
		{
			if (Model == null)
				return;

			Model.IsCurrentlyOnOutput = true;


			if (Model.PlayingPreset == null ||
				!Model.PlayingPreset.AutoPlayEnabled ||
				Model.IsAutoPlaying)
			{
				return;
			}
			// An extended play in multi-clip mode restarts the playing preset from 0 and ends the
			// extended state.
			if (Model.IsPerformingExtendedPlay && !Model.PlayingPreset.SingleClipEnabled)
			{
				Model.Seek(Model.PlayingPreset, 0, true);
				Model.IsPerformingExtendedPlay = false;
			}

			// If a bound transition is selected and nothing is playing or the clip is paused, the
			// selection steps back one, so playback starts on the clip before the transition.
			if (Model.CurrentPreset != null && Model.CurrentPreset.SelectedClip != null &&
				Model.CurrentPreset.SelectedClip.IsBoundTransition)
			{
				if (Model.PlayingClip == null ||
					Model.PlayingClip.IsPaused)
				{
					Model.CurrentPreset.SelectedClipIndex--;
				}
			}

			TransportPlay();
		}

		/// <summary>
		/// Acts only while the DDR is on output: clears the output and autoplay flags and returns
		/// unless autoplay or activated autoplay applies. Without extendPlay it runs TransportStop.
		/// </summary>
		public void DDRSwitchedOffMain(bool extendPlay = false)
		{
			bool autoPlayInActivated = false;

			if (Model != null)
			{
				//If currently is not on the Output there is no 
				//need to do all this things of "switching off output"
				if (!Model.IsCurrentlyOnOutput)
					return;

				bool isAutoplaying = Model.IsAutoPlaying;
				autoPlayInActivated = Model.AutoPlayInActivated;

				Model.IsCurrentlyOnOutput = false;
				Model.IsAutoPlaying = false;
				Model.AutoPlayInActivated = false;
			}

			if (Model == null || Model.PlayingPreset == null ||
				Model.PlayingPreset.AutoPlayEnabled == false && autoPlayInActivated == false)
				return;

			// Extended play continues only if the model is playing at this moment.
			Model.IsPerformingExtendedPlay = extendPlay && Model.IsPlaying;
			if (extendPlay == false)
				TransportStop();

			//This is because of TOUCHDOWN (it is here just to be safe & do not exceptions)
			if (Model == null || Model.PlayingPreset == null || Model.PlayingClip == null)
				return;


			if (Model.IsPerformingExtendedPlay == false)
			{
				// When activated autoplay has passed the clip's safe out point, single-clip mode
				// is on, or the preset's end is reached, the transport steps forward one clip and
				// pauses there.
				if ((autoPlayInActivated && Model.PlayingPreset.CurrentTime >= Model.PlayingClip.SafeClipOut) ||
					Model.PlayingPreset.SingleClipEnabled || 
					Model.PlayingPreset.ProjectTime >= Model.PlayingPreset.ProjectDuration)
				{
					if (autoPlayInActivated && !Model.PlayingPreset.SingleClipEnabled)
						Model.UpdatePlaylist(Model.PlayingPreset); //Update Playlist we are Fast ...
					Model.DoTransport(1, true);
					Model.Pause();
				}
			}
		}
		#endregion

		#region Interface Implementations

		/// <summary>
		/// Deck commands map to the transport methods; deck previous and next pass transition
		/// false, while the UI buttons pass true.
		/// </summary>
		public void DeckPrevClip()
		{
			TransportBackward(false);
		}

		public void DeckNextClip()
		{
			TransportForward(false);
		}

		public void DeckStop()
		{
			TransportStop();
		}

		public void DeckPlay()
		{
			TransportPlay();
		}

		public double Maximum { get { return this.TheTimeCodeDisplay.Maximum; } }

		public double Minimum { get { return this.TheTimeCodeDisplay.Minimum; } }

		public double FrameRate { get { return this.TheTimeCodeDisplay.FrameRate; } }

		/// <summary>
		/// No warning brush is supplied.
		/// </summary>
		public System.Windows.Media.Brush WarningColor { get { return null; } }

		public TimeCodeDisplay MasterTimeCodeDisplay
		{
			get { return this.TheTimeCodeDisplay; }
		}

		/// <summary>
		/// Thumbnail of the playing clip's panel, or null when there is no playing clip, the preset
		/// is empty, or no panel is realized.
		/// </summary>
		public System.Windows.Media.ImageSource Thumbnail
		{
			get
			{
				if (Model == null || Model.CurrentPreset == null ||
					Model.CurrentPreset.Clips.Count <= 0 || Model.PlayingClip == null)
					return null;
				ClipPanel panel = GetRootPanelFromItem(Model.PlayingClip);
				return (panel == null) ? null : panel.Thumbnail;
			}
		}

		/// <summary>
		/// Get TimeCodeDisplay for DDR if it has Playback (Nedds to be included because of IHasDeck interface)
		/// </summary>
		public TimeCodeDisplay GetTimeCodeDisplay()
		{
			// Returns null for DDRs without playback, such as still image DDRs.
			return this.HasPlayback ? TheTimeCodeDisplay : null;
		}
		#endregion

		// This is called each time when the model changes the Clip's Thumbnail
		private void ClipThumbnailChanged(object sender, DDRModel.ClipThumbnailEventArgs e)
		{
			// Handles the model's ThumbnailChanged event: it notifies Thumbnail, then refreshes
			// the clip's panel.
			NotifyPropertyChanged("Thumbnail");

			ClipPanel panel = GetRootPanelFromItem(e.Clip);
			if (panel == null)
				return;

			// With NotReload set, an existing thumbnail is kept.
			if (e.NotReload && panel.HasThumbnail)
				return;
			panel.HasThumbnail = false;

			bool needsSimilarThumbnail = false;
			// While the counter from AddFiles is above zero, the thumbnail is borrowed from
			// another clip with the same ThumbnailPath (first match, which ends the search) or
			// otherwise from the last clip with the same Path, so a copy shows a picture at once.
			lock (_lookForSimilarThumbnailReferenceCount)
			{
				if ((int)_lookForSimilarThumbnailReferenceCount > 0)
				{
					_lookForSimilarThumbnailReferenceCount = (int)_lookForSimilarThumbnailReferenceCount - 1;
					needsSimilarThumbnail = true;
				}
			}

			if (needsSimilarThumbnail)
			{
				ClipModel similarClip = null;
				foreach (ClipModel c in MyListBox.Items.Cast<ClipModel>())
				{
					if (c == e.Clip)
						continue;
					if (!string.IsNullOrEmpty(c.ThumbnailPath) && c.ThumbnailPath == e.Clip.ThumbnailPath)
					{
						similarClip = c;
						break;
					}
					if (c.Path == e.Clip.Path)
						similarClip = c;
				}

				if (similarClip != null)
				{
					ClipPanel similarPanel = GetRootPanelFromItem(similarClip);
					if (similarPanel != null)
					{
						panel.Thumbnail = similarPanel.Thumbnail;
					}
				}
			}

			// The clip is always queued for regeneration afterwards.
			_thg.Add(panel, e.Clip);
		}

		private void DDRModel_PlayingClipChanging(object sender, EventArgs e)
		{
			// Progress is drawn at the playing clip's ClipIn, which gives a width of 0.
			var time = (Model != null && Model.PlayingPreset != null && Model.PlayingPreset.PlayingClip != null) ?
				Model.PlayingPreset.PlayingClip.ClipIn : 0;
			UpdateTimeElipseUI(time);

			// Scrolling is skipped when no preset is playing.
			if (Model != null && Model.PlayingPreset != null)
				this.ScrollToIndex(Model.PlayingPreset.Clips.IndexOf(Model.PlayingPreset.PlayingClip));
			NotifyPropertyChanged("Thumbnail");
		}

		/// <summary>
		/// Nothing scrolls while the pointer is over the list. It also needs a realized first
		/// container and at least one item fitting across the scroll viewer, using 133 when the
		/// container width is 0, before the wrap panel scrolls to the index.
		/// </summary>
		public void ScrollToIndex(int ind)
		{
			if (_scrollViewer == null)
				_scrollViewer = GetScrollviewer(MyListBox);

			if (MyListBox.IsMouseOver)
				return;

			if (ind < 0 || MyListBox.Items.Count == 0 || _scrollViewer == null)
				return;

			var item = MyListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;

			if (item == null)
				return;

			double itemHeight = item.ActualHeight;
			int itemWidth = (int)item.ActualWidth;

			if (itemWidth == 0)
				itemWidth = 133;

			int itemsInVerticalLine = (int)(_scrollViewer.ActualWidth / itemWidth);
			if (itemsInVerticalLine < 1)
				return;
			var wrapPanel = GetWrapPanel();
			if (wrapPanel != null)
				wrapPanel.ScrollToItemIndex(ind);
		}

		/// <summary>
		/// HoldOn suspends the panel's layout during the add; CacheSelection also snapshots the
		/// selection for DDRModel_ClipsAdded.
		/// </summary>
		private void DDRModel_ClipsAddStarted(object sender, DDRModel.ClipsAddStartEventArgs e)
		{
			var wrapPanel = GetWrapPanel();
			if (wrapPanel != null)
			{
				wrapPanel.HoldOn = true;
			}

			if (e.CacheSelection)
				_cachedItems = MyListBox.SelectedItems.Cast<ClipModel>().ToArray();
		}

		/// <summary>
		/// Restores the cached selection by removing current items that are not cached and adding
		/// cached items that are missing, so items in both stay selected without change events.
		/// </summary>
		private void DDRModel_ClipsAdded(object sender, DDRModel.ClipsAddedEventArgs e)
		{
			if (Model == null || Model.CurrentPreset == null)
				return;

			var wrapPanel = GetWrapPanel();
			if (e.RetrieveSelection && _cachedItems != null)
			{
				var currentItems = MyListBox.SelectedItems.Cast<ClipModel>().ToArray();
				var items = _cachedItems.ToList();
				foreach (var item in currentItems)
				{
					if (items.Contains(item))
						items.Remove(item);
					else
						MyListBox.SelectedItems.Remove(item);
				}
				foreach (var item in items)
					MyListBox.SelectedItems.Add(item);

				_cachedItems = null;
			}
			if (wrapPanel != null)
				wrapPanel.HoldOn = false;

			UpdateItemsLayout(true);
			ScrollToSelectedItem();
		}

		#region EventHandlers
		/// <summary>
		/// UI handler: plays, then reports "_play" to macros.
		/// </summary>
		private void TransportPlay(object sender, EventArgs e)
		{
			TransportPlay();
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_play", null);
		}

		private void TransportPlay()
		{
			if (Model == null)
				return;
			Model.TransportPlay();
		}

		private void TransportStop(object sender, EventArgs e)
		{
			TransportStop();
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_stop", null);
		}

		private void TransportBackward(object sender, EventArgs e)
		{
			TransportBackward(true);
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_back", null);
		}

		/// <summary>
		/// Moves one clip back through DoTransport; the UI buttons pass transition true and deck
		/// calls pass false.
		/// </summary>
		private void TransportBackward(Boolean transition = false)

		{
			Model.DoTransport(-1, transition: transition);
		}

		private void TransportForward(object sender, EventArgs e)
		{
			TransportForward(true);
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_forward", null);
		}

		private void TransportForward(Boolean transition = false)
		{
			Model.DoTransport(+1, transition: transition);
		}

		/// <summary>
		/// Removes the selected clips, then reports the removal to macros.
		/// </summary>
		private void OnDDRMenuDelete(object sender, RoutedEventArgs e)
		{
			if (Model == null || Model.CurrentPreset == null || Model.CurrentPreset.Clips == null)
				return;

			RemoveItems(MyListBox.SelectedItems.Cast<ClipModel>().ToArray());
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_remove_currently_selected_clips", null);
		}

		/// <summary>
		/// Does nothing with an empty selection.
		/// </summary>
		private void OnDDRMenuCut(object sender, RoutedEventArgs e)
		{
			if (MyListBox.SelectedItems.Count < 1)
				return;

			// Clip data is put on the clipboard here and again by the copy below with the same
			// selection.
			Clipboard.SetDataObject(CreateObjectData());

			OnDDRMenuCopy(sender, e);
			// _itemsToCut and _ddrToCut are static, so a cut on one DDR can be completed by a
			// paste on another; CopyItems clears them and the clip cache first, which is why they
			// are set after the copy.
			Shortcuts.GetShortcuts().TriggerShortcut(ShortcutsPrefix + "_cache_currently_selected_clips");
			_itemsToCut = MyListBox.SelectedItems.Cast<ClipModel>().ToArray();
			_ddrToCut = this;

			//This highkights the Cutted Clips with gray background!
			foreach (var clip in _itemsToCut)
			{
				var rootpanel = GetRootPanelFromItem(clip);
				if (rootpanel != null)
					rootpanel.IsDragging = true;
			}
		}

		private void OnDDRMenuCopy(object sender, RoutedEventArgs e)
		{
			CopyItems();
		}

		private void OnDDRMenuPaste(object sender, RoutedEventArgs e)
		{
			PasteItems(null);
		}

		/// <summary>
		/// Removes each clip from its own preset, which may differ from the viewed one, inside a
		/// change block with layout held.
		/// </summary>
		private void RemoveItems(ClipModel[] clips, Boolean updatePlayhead = true)
		{
			if (Model == null || Model.CurrentPreset == null || clips == null)
				return;

			Model.CurrentPreset.Loading = true;
			var wrapPanel = GetWrapPanel();
			if (wrapPanel != null)
				wrapPanel.HoldOn = true;

			int? selIndex = null;
			ClipModel selItem = Model.CurrentPreset.SelectedClip;

			try
			{
				using (var change = new RootViewModel.ChangeBlock(Model.AllDDRs))
				{
					do
					{
						foreach (var c in clips)
						{
							var preset = c.Preset;
							if (preset.Clips.Contains(c))
							{
								// The selected index is remembered only when the removed clip is
								// the selected clip of the viewed preset.
								if (selIndex == null && preset == Model.CurrentPreset && c == Model.CurrentPreset.SelectedClip)
									selIndex = Model.CurrentPreset.SelectedClipIndex;

								var index = preset.Clips.IndexOf(c);
								preset.RemoveClip(index);
							}
						}
					} while (!Model.AllDDRs.Owner.ChangedAndSync(change));
				}
			}
			finally
			{
				// Loading and HoldOn are released in finally even if a removal throws.
				Model.CurrentPreset.Loading = false;
				if (wrapPanel != null)
					wrapPanel.HoldOn = false;
			}

			Model.CurrentPreset.UpdateDisplayIndices();
			Model.UpdatePlaylist(Model.CurrentPreset);

			//Change Selection after all stuff is done:
			if (selIndex != null)
			{
				// The selection moves to the same index clamped to the new count. Example:
				// removing the selected clip at 4 from 5 clips selects 3; an emptied preset gets
				// -1.
				var newIndex = Math.Min((int)selIndex, Model.CurrentPreset.Clips.Count - 1);
				if (newIndex >= Model.CurrentPreset.Clips.Count)
					--newIndex;
				if (newIndex < 0 && Model.CurrentPreset.Clips.Count > 0)
					newIndex = 0;
				Model.CurrentPreset.SelectedClipIndex = newIndex;
			}
			else
				Model.CurrentPreset.SelectedClip = selItem;


			// When nothing is playing and the viewed preset is the playing one, the new selection
			// is cued by Play with its second argument true; the playlist shortcut passes
			// updatePlayhead false.
			if (updatePlayhead && !Model.IsPlaying && Model.CurrentPreset == Model.PlayingPreset)
				Model.Play(Model.CurrentPreset.SelectedClip, true);
		}

		/// <summary>
		/// Accepts double, int or string values, with strings converted by FixedConvert. Only
		/// selected still images and stingers get both Duration and ClipOut set. The shortcut is
		/// always forwarded to macros, even when nothing changed.
		/// </summary>
		private void SetDurationHandler(ShortcutEventArgs e)
		{
			bool update = false;
			double? durationToSet = null;
			if (e.Value != null)
			{
				if (e.Value.GetType() == typeof(double) || e.Value.GetType() == typeof(int))
					durationToSet = System.Convert.ToDouble(e.Value);
				if (e.Value.GetType() == typeof(string))
					durationToSet = Framework.UI.FixedConvert.ToDouble((string)e.Value);
			}

			if (durationToSet != null)
			{
				foreach (var item in MyListBox.SelectedItems)
				{
					var clipModel = item as ClipModel;
					if (clipModel.Type == DirectoryProperties.ShortcutType.StillImage || clipModel.Type == DirectoryProperties.ShortcutType.Stinger)
					{
						clipModel.Duration = durationToSet.Value;
						clipModel.ClipOut = durationToSet.Value;
						update = true;
					}
				}
			}

			if (Model != null && update)
			{
				Model.ResetRecordUpdateTimer();
				Model.UpdatePlaylist(Model.PlayingPreset);
			}
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_set_duration", e);
		}

		/// <summary>
		/// Unmarks the cut clips and clears the static cut state along with this control's cache.
		/// </summary>
		private void ClearCutItems()
		{
			_cachedItems = null;
			if (_itemsToCut == null)
				return;

			foreach (var clip in _itemsToCut)
			{
				var rootpanel = GetRootPanelFromItem(clip);
				if (rootpanel != null)
					rootpanel.IsDragging = false;
			}
			_itemsToCut = null;
			_ddrToCut = null;
		}

		/// <summary>
		/// Copying clears any pending cut first, so a copy made after a cut cancels the removal of
		/// the cut clips.
		/// </summary>
		private void CopyItems(Boolean automation = false)
		{
			ClearCutItems();
			Clipboard.SetDataObject(CreateObjectData(automation));
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_copy_selected", null);
		}

		/// <summary>
		/// Without an index, the paste goes after the last selected clip in display order, or else
		/// after the selected clip. Example: a selection at 2 and 5 gives index 6. Clip data takes
		/// priority over a file list.
		/// </summary>
		private void PasteItems(int? index)
		{
			if (!index.HasValue && Model != null && Model.CurrentPreset != null)
			{
				if (SelectedItems != null && SelectedItems.Count() > 0)
				{
					var last = SelectedItems.OrderBy(x => x.DisplayIndex + (x.IsBoundTransition ? 0.1 : 0)).Last();
					index = Model.CurrentPreset.Clips.IndexOf(last) + 1;
				}
				else if (Model.CurrentPreset.SelectedClip != null)
					index = Model.CurrentPreset.SelectedClipIndex + 1;
			}

			
			if (Clipboard.ContainsData("ZennoNia.IxteZo.Clip"))
			{
				this.AddFiles(index, false, false, Clipboard.GetData("ZennoNia.IxteZo.Clip") as ClipDataObject[]);
			}
			else if (Clipboard.ContainsFileDropList())
				this.AddFiles(index, false, false, Clipboard.GetFileDropList());
			Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_paste_selected", index.HasValue ? index.Value : (int?)null);

			// Completing a cut removes the originals from the source DDR, triggers the removal
			// under the source DDR's own shortcut prefix, taken from the DDRIndex stored with the
			// clipboard data, then clears the cut marks and clip cache on the source.
			if (_itemsToCut != null && _ddrToCut != null)
			{
				// Starts with this control's prefix and switches to the source DDR's prefix when
				// the clipboard holds a DDRIndex within range.
				var shortcutsPrefix = ShortcutsPrefix;
				if (Clipboard.ContainsData("DDRIndex"))
				{
					var ddrIndex = (int)Clipboard.GetData("DDRIndex");
					if (Model != null && ddrIndex >= 0 && ddrIndex < Model.AllDDRs.DDRs.Count)
						shortcutsPrefix = Model.AllDDRs.DDRs[ddrIndex].ShortcutsPrefix;
				}
				// The originals are removed only after the paste, so pasting into the same DDR
				// still reads the original clip data.
				_ddrToCut.RemoveItems(_itemsToCut);
				Shortcuts.GetShortcuts().TriggerShortcut(shortcutsPrefix + "_remove_currently_cached_clips", new ShortcutEventArgs { ShortcutName = shortcutsPrefix + "_remove_currently_cached_clips" }, ShortcutProcessing.Background, true);
				_ddrToCut.ClearCutItems();
			}
		}

		/// <summary>
		/// Opens a modal dialog filled from the first selected clip and applies the returned alias
		/// and comment to every selected clip. Only an explicit false DialogResult discards the
		/// changes.
		/// </summary>
		private void OnDDRMenuFileInfo(object sender, RoutedEventArgs e)
		{
			var items = MyListBox.SelectedItems.Cast<ClipModel>();
			if (items.Count() < 1)
				return;

			var first = items.First();
			var ret = GetRootPanelFromItem(first);
			var dialog = new CommentDisplayNameDialogModel(first.Alias, first.Comment);
			if (PopupOpening != null)
				PopupOpening(this, EventArgs.Empty);
			dialog = DialogModel.OpenDialog(dialog, Application.Current.MainWindow, ClickAwayMode.Normal, null) as CommentDisplayNameDialogModel;
			if (PopupClosing != null)
				PopupClosing(this, EventArgs.Empty);
			if (dialog.DialogResult != false)
			{
				foreach (var item in items)
				{
					item.Alias = dialog.DisplayName;
					item.Comment = dialog.Comment;
					// Clips with loaded info report the comment under their own DDR's prefix;
					// clip_index is sent only when the clip has no Tag.
					if (item.InfoLoaded)
					{
						ShortcutEventArgs sa = new ShortcutEventArgs();
						sa.ShortcutName = item.Preset.DDR.ShortcutsPrefix + "_set_clip_comment";
						if (string.IsNullOrEmpty(item.Tag))
							sa.SetValue("clip_index", item.Preset.Clips.IndexOf(item));
						sa.SetValue("comment", item.Comment ?? string.Empty);
						Shortcuts.GetShortcuts().SendShortcutToMacro(sa.ShortcutName, sa);
					}
				}
			}
		}

		/// <summary>
		/// Binds each prefixed shortcut to a handler on the model. The prefix is captured now, so
		/// later ShortcutsPrefix changes do not move these handlers.
		/// </summary>
		public void AttachHandlersToShortcuts()
		{
			var sc = Shortcuts.GetShortcuts();
			var px = ShortcutsPrefix;

			Model.AttachToShortcut(px + "_play", TransportPlay);
			// The stop binding also gives a predicate and a state getter: the predicate passes
			// when the state is not a clip or the clip is paused, and the state is the playing
			// clip.
			Model.AttachToShortcut(px + "_stop",
				TransportStop,
				clip => !(clip is ClipModel) || (clip as ClipModel).IsPaused,
				() => Model.PlayingClip,
				1000);
			Model.AttachToShortcut(px + "_back", TransportBackward);
			Model.AttachToShortcut(px + "_forward", TransportForward);
            Model.AttachToShortcut(px + "_remove_currently_selected_clips", (c, d) => OnDDRMenuDelete(null, null));
			Model.AttachToShortcut(px + "_play_toggle", (c, d) =>
			{
				if (Model == null)
					return;
				if (Model.IsPlaying)
					Model.Pause();
				else
					Model.Play();
			});
			Model.AttachToShortcut(px + "_set_duration", (sender, e) => SetDurationHandler(e));
			// Splits the "|"-separated paths, trims them and keeps only existing files before
			// adding them; the predicate lets it run only while the current preset is not Loading.
			Model.AttachToShortcut(px + "_add_clips",
				(sender, e) =>
				{
					if (e.Value == null || !(e.Value is string))
						return;
					this.AddFiles(null, false, false, e.Value.ToString().Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(filename => filename.Trim()).Where(filename => !string.IsNullOrEmpty(filename) && File.Exists(filename)).ToArray());
				},
				(state) => state is PresetModel && !(state as PresetModel).Loading,
				() => Model.CurrentPreset);

			// Looks up clips in the current preset by "tag", or by "path" with ComparePaths when
			// no tag is given.
			Func<ShortcutEventArgs, ClipModel[]> FindClips = (args) =>
			{
				var tag = args.HasValue("tag") ? args.GetValue("tag") as string : "";
				var path = args.HasValue("path") ? args.GetValue("path") as string : "";
				int? index = args.HasValue("index") ? args.GetValue("index") as int? : (int?)null;


				ClipModel[] tagClips = null;
				if (!string.IsNullOrEmpty(tag))
				{
					tagClips = Model.CurrentPreset.Clips.Where(x => x.Tag == tag).ToArray();
				}
				else
					tagClips = Model.CurrentPreset.Clips.Where(x => Framework.UI.IoPathUtilities.ComparePaths(x.Path, path) == 0).ToArray();
				if (tagClips != null && tagClips.Length > 0)
				{
					// A null index keeps all matches, -1 keeps the last one, an in-range index
					// keeps that one, and anything else gives an empty array. Example: three
					// matches with index 1 give the second.
					tagClips =
						index == null ? tagClips :
							index == -1 ? new[] { tagClips.Last() } :
							tagClips.Length > index && index >= 0 ? new[] { tagClips[(int)index] } : new ClipModel[0];
				}
				return tagClips;
			};
			// Sets one field on the clips listed in "clip_index", which can be a single index or
			// "|"-separated indices. -1 means the selected clip, and unparsable or out-of-range
			// entries are skipped. The value is read from fieldName.
			Action<ShortcutEventArgs, string, Action<ClipModel, object>> SetClipProperty = (args, fieldName, Set) =>
			{
				if (Model == null || Model.CurrentPreset == null || Set == null)
					return;

				List<ClipModel> clips = new List<ClipModel>();
				if (args.HasValue("clip_index"))
				{
					var indexString = args.GetValue("clip_index") as string;

					if (!string.IsNullOrEmpty(indexString))
					{
						List<string> indices = new List<string>();
						if (indexString.Contains('|'))
						{
							indices = indexString.Split('|').ToList();
						}
						else
						{
							indices.Add(indexString);
						}

						foreach (string index in indices)
						{
							int i = -1;
							if (int.TryParse(index, out i))
							{
								if (i >= 0 && i < Model.CurrentPreset.Clips.Count)
								{
									clips.Add(Model.CurrentPreset.Clips[i]);
								}
								else if (i == -1)
								{
									clips.Add(Model.CurrentPreset.SelectedClip);
								}
							}
						}
					}
				}

				var value = args.GetValue(fieldName);
				foreach (var c in clips)
					Set(c, value);
			};

			// Plays the first matching clip; otherwise adds the path with its tag and sets
			// SelectOnAdd and PlayOnAdd, so the new clip is selected and played once it is added.
			Model.AttachToShortcut(px + "_play_file",
				(sender, e) =>
				{
					if (Model == null || Model.PlayingPreset == null)
						return;

					var path = e.HasValue("path") ? e.GetValue("path") as string : "";
					var items = FindClips(e) ?? new ClipModel[0];

					if (items.Length != 0)
					{
						Model.Play(items[0], false);
					}
					else if (!string.IsNullOrEmpty(path))
					{
						var c = this.AddFile(path, null);
						if (c == null)
							return;
						c.Tag = e.HasValue("tag") ? e.GetValue("tag") as string : "";
						c.SelectOnAdd = true;
						c.PlayOnAdd = true;
					}
				});
			// Selects the matching clips, adding the path as a new tagged clip when nothing
			// matches, and then reports the selection.
			Model.AttachToShortcut(px + "_select_file",
				(sender, e) =>
				{
					if (Model == null || Model.CurrentPreset == null)
						return;

					var items = FindClips(e) ?? new ClipModel[0];
					var path = e.HasValue("path") ? e.GetValue("path") as string : "";

					if (items.Length < 1 && !string.IsNullOrEmpty(path))
					{
						var c = this.AddFile(path, null);
						if (c == null)
							return;
						c.Tag = e.HasValue("tag") ? e.GetValue("tag") as string : "";
						items = new[] { c };
					}
					MyListBox.SelectedItems.Clear();
					foreach (var item in items)
						MyListBox.SelectedItems.Add(item);
					SendSelectionToMacro();
				});
			Model.AttachToShortcut(px + "_set_clip_tag",
				(sender, e) =>
				{
					SetClipProperty(e, "clip_tag", (clip, value) => clip.Tag = value as string);
				});
			Model.AttachToShortcut(px + "_set_clip_alias",
				(sender, e) =>
				{
					SetClipProperty(e, "alias", (clip, value) => clip.Alias = value as string);
				});
			Model.AttachToShortcut(px + "_set_clip_comment",
				(sender, e) =>
				{
					SetClipProperty(e, "comment", (clip, value) => clip.Comment = value as string);
				});
			Model.AttachToShortcut(px + "_select_clip",
				(sender, e) =>
				{
					if (Model == null || Model.CurrentPreset == null)
						return;

					// Negative ints count from the end: -1 with 5 clips selects index 4.
					// Non-negative in-range values select directly.
					if (e.Value is int && (int)e.Value < 0 && Model.CurrentPreset.Clips.Count >= Math.Abs((int)e.Value))
						Model.CurrentPreset.SelectedClipIndex = Model.CurrentPreset.Clips.Count + ((int)e.Value);

					
					int val = 0;
					if (ShortcutEventArgs.GetValueAsInteger(e, out val) && val >= 0 && val < Model.CurrentPreset.Clips.Count)
					{
						Model.CurrentPreset.SelectedClipIndex = val;
					}
				});

			// "-1" selects every clip, "-2" selects none, and anything else is read as
			// "|"-separated indices, with the list switched to Extended selection first.
			Model.AttachToShortcut(px + "_select_clips",
				(sender, e) =>
				{
					if (Model == null || Model.CurrentPreset == null)
						return;

					var items = new List<ClipModel>();
					if (e.Value is string && ("-1").Equals((string)e.Value))
					{
						foreach (var clp in Model.CurrentPreset.Clips)
						{
							items.Add(clp);
						}
					}
					else if (e.Value is string && (("-2").Equals((string)e.Value)))
					{
						//Multiselect none!
					}
					else
					{
						string[] indices = new string[0];
						if (e.Value is string && !string.IsNullOrEmpty((string)e.Value))
							indices = ((string)e.Value).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

						MyListBox.SelectionMode = System.Windows.Controls.SelectionMode.Extended;

						foreach (var index in indices)
						{
							int i = -1;
							int.TryParse(index, out i);
							if (i >= 0 && i < Model.CurrentPreset.Clips.Count)
							{
								items.Add(Model.CurrentPreset.Clips[i]);
							}
						}
					}
					MyListBox.SelectedItems.Clear();
					foreach (var item in items)
						MyListBox.SelectedItems.Add(item);
					SendSelectionToMacro();
				});

			// Selects every clip whose Tag equals one of the "|"-separated tags; empty tags are
			// skipped.
			Model.AttachToShortcut(px + "_select_clips_by_tag",
				(sender, e) =>
				{
					if (Model == null || Model.CurrentPreset == null)
						return;

					var items = new List<ClipModel>();
					string[] tags = new string[0];
					if (e.Value is string && !string.IsNullOrEmpty((string)e.Value))
						tags = ((string)e.Value).Split(new[] { '|' }, StringSplitOptions.None);

					MyListBox.SelectionMode = System.Windows.Controls.SelectionMode.Extended;

					foreach (var tag in tags)
					{
						if (!string.IsNullOrEmpty(tag))
						{
							for (int i = 0; i < Model.CurrentPreset.Clips.Count; ++i)
							{
								if (Model.CurrentPreset.Clips[i].Tag == tag)
								{
									items.Add(Model.CurrentPreset.Clips[i]);
								}
							}
						}
					}
					MyListBox.SelectedItems.Clear();
					foreach (var item in items)
						MyListBox.SelectedItems.Add(item);
					SendSelectionToMacro();
				});

			// A negative value moves to the last clip. Otherwise the value must be below the clip
			// count; the clip is selected in the playing preset and played.
			Model.AttachToShortcut(px + "_move_playhead_to_clip",
				(sender, e) =>
				{
					if (Model == null || Model.PlayingPreset == null)
						return;

					int val = 0;
					if (ShortcutEventArgs.GetValueAsInteger(e, out val) && val < Model.PlayingPreset.Clips.Count && Model.PlayingPreset.Clips.Count > 0)
					{
						if (val < 0)
							val = Model.PlayingPreset.Clips.Count - 1;

						Model.PlayingPreset.SelectedClipIndex = val;
						Model.Play(Model.PlayingPreset.SelectedClip);
					}
				});
			Model.AttachToShortcut(px + "_copy_selected",
				(sender, e) =>
				{
					try
					{
						// Bit 0x1 of an int value marks the clipboard data as automation.
						CopyItems((e.Value is int && ((int)(e.Value) & 0x1) == 0x1));
					}
					catch { }
				});
			Model.AttachToShortcut(px + "_paste_selected",
				(sender, e) =>
				{
					// -2 appends after the last clip (or uses 10000000 when there is no preset),
					// -1 inserts at 0, other ints pass through, and a non-int value pastes at the
					// default position.
					int? index = e.Value as int?;
					PasteItems(index == -2 ? (Model != null && Model.CurrentPreset != null ? Model.CurrentPreset.Clips.Count : 10000000) : index == -1 ? 0 : index);
				});
			Model.AttachToShortcut(px + "_publish_selected_clips",
				(c, d) =>
				{
					if (Model == null || Model.CurrentPreset == null)
						return;
					var sc_mgr = Shortcuts.GetShortcuts();
					var sessionName = SessionHandler.GetSessionHandler().GetSessionName();
					foreach (var it in MyListBox.SelectedItems)
					{
						var item = it as ClipModel;
						// Sends "share_add" for each selected clip with its path, in and out
						// points, title and comment. An out point of 0 is sent as -1, and asstill
						// is true for still images and stingers.
						double outPoint = item.ClipOut;
						if (outPoint == 0)
							outPoint = -1;
						ShortcutEventArgs sa = new ShortcutEventArgs();
						sa.SetValue("filename", item.Path);
						sa.SetValue("inpoint", item.ClipIn);
						sa.SetValue("outpoint", outPoint);
						sa.SetValue("title", item.Alias);
						sa.SetValue("comment", item.Comment);
						sa.SetValue("asstill", false);
						if (item.Type == DirectoryProperties.ShortcutType.StillImage || item.Type == DirectoryProperties.ShortcutType.Stinger)
							sa.SetValue("asstill", true);
						sc_mgr.TriggerShortcut("share_add", sa, false);
					}
				});

			Model.AttachToShortcut(px + "_select_preset",
				(sender, e) =>
				{
					if (Model == null)
						return;
					if (e.HasValue("index"))
						return;

					// Selects a preset by an integer value; a request carrying an "index" value is
					// ignored.
					int index = System.Convert.ToInt32(e.Value);
					if (index >= 0 && index < Model.Presets.Count)
						Model.CurrentPreset = Model.Presets[index];
				},
				time =>
				{
					// The predicate requires the current preset to be idle with its clip info
					// loaded, and at least 80 ms to have passed since the DateTime produced by the
					// state getter.
					return !Model.CurrentPreset.Loading && Model.CurrentPreset.ClipsInfoLoaded && (DateTime.Now - (DateTime)time).TotalMilliseconds >= 80;
				},
				() => DateTime.Now);

			// A null value toggles autoplay; any other value is converted to bool.
			Model.AttachToShortcut(px + "_autoplay_mode_toggle",
				(sender, e) =>
				{
					if (Model == null || Model.CurrentPreset == null)
						return;
					var isEnabled = Model.CurrentPreset.AutoPlayEnabled;
					if (e.Value == null)
						isEnabled = !isEnabled;
					else
						isEnabled = System.Convert.ToBoolean(e.Value);
					Model.CurrentPreset.AutoPlayEnabled = isEnabled;
				});
			Model.AttachToShortcut(px + "_loop_mode_toggle",
				(sender, e) =>
				{
					if (Model == null || Model.CurrentPreset == null)
						return;
					var isEnabled = Model.CurrentPreset.LoopEnabled;
					if (e.Value == null)
						isEnabled = !isEnabled;
					else
						isEnabled = System.Convert.ToBoolean(e.Value);
					Model.CurrentPreset.LoopEnabled = isEnabled;
				});
			// Puts the preset at the given index on the clipboard in the preset format.
			Model.AttachToShortcut(px + "_copy_preset",
				(sender, e) =>
				{
					if (Model == null)
						return;
					try
					{
						int index = System.Convert.ToInt32(e.Value);
						Clipboard.SetDataObject(CreatePresetObjectData(Model.Presets[index]));
					}
					catch { }
				});

			Model.AttachToShortcut(px + "_paste_preset",
				(sender, e) =>
				{
					if (Model == null)
						return;
					try
					{
						int index = System.Convert.ToInt32(e.Value);
						if (Clipboard.ContainsData("ZennoNia.IxteZo.Preset"))
						{
							PresetDataObject cdo = Clipboard.GetData("ZennoNia.IxteZo.Preset") as PresetDataObject;
							if (cdo != null)
							{
								DDRItemsPanel wrapPanel = null;

								// Layout is held only when pasting into the selected preset. The
								// completion callback updates display indices on the UI thread and
								// then releases and arranges the panel.
								if (index == Model.SelectedPresetIndex)
								{
									wrapPanel = GetWrapPanel();
								}

								if (wrapPanel != null)
								{
									wrapPanel.HoldOn = true;
								}
								cdo.SetToPreset(Model, Model.Presets[index], () =>
								{
									NetUtilities.InvokeIfNecessary(() =>
									{
										Model.Presets[index].UpdateDisplayIndices();
										
										if (wrapPanel != null)
										{
											wrapPanel.HoldOn = false;
											wrapPanel.Arrange();
										}
									});
								});
							}
						}
					}
					catch { }
				});

			Model.AttachToShortcut(px + "_remove_from_playlist", (sender, e) =>
			{
				if (Model == null)
					return;
				try
				{
					// "playlists" is a comma list of preset indices; "index" and "indices" are
					// joined into one comma list of clip indices.
					int[] playlists = e.HasValue("playlists") ?
						((string)e.GetValue("playlists")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray() : new int[0];
					string[] indices = ((e.HasValue("index") ? ((object)e.GetValue("index")).ToString() : string.Empty) +
							(e.HasValue("indices") ? "," + ((object)e.GetValue("indices"))?.ToString() : string.Empty))
							.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

					// A true "current" flag adds the current preset's index when it is not already
					// listed.
					if (e.HasValue("current") && e.GetValue("current") is bool &&
						Model.Presets.IndexOf(Model.CurrentPreset) >= 0 && (bool)e.GetValue("current") &&
						!playlists.Contains(Model.Presets.IndexOf(Model.CurrentPreset)))
						playlists = playlists.Union(new[] { Model.Presets.IndexOf(Model.CurrentPreset) }).ToArray();
					foreach (var playlist in playlists)
					{
						List<ClipModel> items = new List<ClipModel>();
						if (playlist >= 0 && playlist < Model.Presets.Count)
						{
							var p = Model.Presets[playlist];
							foreach (var index in indices)
							{
								int i;
								if (int.TryParse(index, out i))
								{
									// A negative clip index means the last clip. Example: index
									// "-1" with indices "0,2" on 5 clips removes clips 4, 0 and 2.
									if (i < 0)
										i = p.Clips.Count - 1;
									if (i >= 0 && i < p.Clips.Count)
										items.Add(p.Clips[i]);
								}
							}
							// The current preset goes through RemoveItems without cueing the
							// playhead; other presets have their clips removed directly.
							if (p == Model.CurrentPreset)
								RemoveItems(items.ToArray(), false);
							else
								foreach (var item in items)
								{
									var indexOf = p.Clips.IndexOf(item);
									if (indexOf >= 0)
										p.RemoveClip(indexOf);
								}
						}
					}

				}
				catch { }
			});

			// Snapshot of the selection that the next "_remove_currently_cached_clips" takes out,
			// used by drags and cuts.
			Model.AttachToShortcut(px + "_cache_currently_selected_clips", (c, d) =>
			{
				_cachedItems = MyListBox.SelectedItems.Cast<ClipModel>().ToArray();
			});

			// Removes the snapshot and clears it, so repeated triggers remove nothing more.
			Model.AttachToShortcut(px + "_remove_currently_cached_clips", (c, d) =>
			{
				if (_cachedItems == null || _cachedItems.Length < 1)
					return;

				RemoveItems(_cachedItems);
				_cachedItems = null;
			});
		}
		#endregion

		/// <summary>
		/// File browser callback: errors are shown as notifications, and the chosen files are
		/// inserted after the last selected clip, with transitions weighted 0.5 when ordering.
		/// </summary>
		private void OnFolderSelected(object browser, Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController.FileBrowserChangedEventArgs args)
		{
			try
			{
				if (!string.IsNullOrEmpty(args.Error))
					NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + args.Error, PriorityLevel.Error);
				int? index = null;
				if (MyListBox.SelectedItems.Count > 0 && Model != null && Model.CurrentPreset != null)
					index = Model.CurrentPreset.Clips.IndexOf(MyListBox.SelectedItems.Cast<ClipModel>().OrderBy(item => item.DisplayIndex + (item.IsTransition ? 0.5 : 0f)).Last()) + 1;
				string[] fileNames = args.ListOfAssets.Select(asset => asset.Filename).ToArray();
				if (fileNames.Length > 0)
				{
					// A bound transition at the insert slot is stepped over, so the new files go
					// after it; they are added with macro reporting and autoClipForTransitions on.
					if (index.HasValue)
						if (index < Model.CurrentPreset.Clips.Count && Model.CurrentPreset.Clips[(int)index].IsBoundTransition)
							index = index + 1;
					AddFiles(index, true, true, fileNames);
				}
			}
			catch (Exception) { }
		}
	}
}
