/*
 * Hosts a clip-player control that binds to a DDRModel, lays out its clip list and switcher-row
 * menu in the constructor, and mirrors the playing clip onto control-surface LCD displays. A
 * DispatcherTimer tick builds an 80-character line (clip name, two timecodes, comment) and queues
 * a shortcut update only when the text differs from what was last sent, with SurfacePlayaFlag bits
 * choosing which displays get it. Setting DDRIndex fetches the model asynchronously, and the Model
 * setter swaps DataContext and event handlers. DDRSwitchedOnMain and DDRSwitchedOffMain respond to
 * this source going on or off program: the first starts autoplay, and the second pauses near the
 * clip or playlist end.
 */
using System;
using System.Collections.Concurrent;

#region Using Directives

using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Components.UI.Controls;
using Components.UI.DDR.Models;
using Components.UI.DDR.Interfaces;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;

using Framework.UI.Video;

using Framework.UI;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using FrameWork.Data.CLR;
using System.Windows.Data;
using System.Xml.Linq;
using Components.UI.Controls.Utilities;
using FrameWork.Versions.CLR;
using System.Media;

using Framework.UI.Localization;


#endregion

namespace Components.UI.DDR
{
	public partial class DDR : UserControl, IHasDeck, Components.UI.VideoControls.PresetDock.I_TabWithPresets, INotifyPropertyChanged, Components.UI.DDR.Interfaces.IDDRSwitchedOnOffMain
	{
		public DDR()
		{
			_onLeftSide = true;

			SkinnyPresetDockMouseHitWidth = 95;  // 30 is for the width of the preset down the left side
			WidePresetDockMouseHitWidth = 140;  // 30 is for the width of the preset down the left side
			_presetDockHitWidth = 200;  // 30 is for the width of the preset down the left side

			// Queue of file-path batches; each item is one array of paths.
			_addFilesQueue = new BlockingCollection<string[]>();

			_lookForSimilarThumbnailReferenceCount = 0;
			_lcdTimer = new DispatcherTimer();


			// The capacities match the LCD line layout: 14 for the name, 13 and 12 for the two
			// timecodes, 40 for the comment and 1 separating space, which is 80 in total.
			_sbLcdTimer = new StringBuilder(80);
			_sbTimeCode1 = new StringBuilder(13);
			_sbTimeCode2 = new StringBuilder(12);
			_sbClipName = new StringBuilder(14);
			_sbClipComment = new StringBuilder(40);

			// The DataContext stays null until the Model setter assigns the model, so the
			// PlayingPreset bindings below resolve only once a model arrives.
			DataContext = null;

			InitializeComponent();
			// In the designer the constructor stops after InitializeComponent and skips all
			// runtime wiring, shortcuts and surface setup.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			SurfacePlayaFlag = SurfaceDisplay.None;

			// The clip list is taken out of the grid and the loading indicator is shown while the
			// playlist is not yet populated.
			if (PlaylistGrid.Children.Contains(MyListBox))
			{
				PlaylistGrid.Children.Remove(MyListBox);
			}
			ThePlaylistLoadingIndicator.Visibility = Visibility.Visible;


			if (!HasPresetDock)
			{
				ThePresetDockGrid.Visibility = Visibility.Collapsed;
				PresetDock_Slideout.Visibility = Visibility.Collapsed;   //currently not supported

				Clip_Player.Margin = new Thickness(0);
			}

			SetValue(Is4x2TransitionListProperty, false);

			// Builds the list's items panel in code: fixed 178 by 144 tiles with a 10-unit right
			// margin, hosted by DDRItemsPanel as the items host.
			FrameworkElementFactory ListWrapPanel = new FrameworkElementFactory(typeof(DDRItemsPanel));
			ListWrapPanel.SetValue(Panel.IsItemsHostProperty, true);
			ListWrapPanel.SetValue(VirtualizingWrapPanel.ItemWidthProperty, 178d);
			ListWrapPanel.SetValue(VirtualizingWrapPanel.ItemHeightProperty, 144d);
			ListWrapPanel.SetValue(Panel.MarginProperty, new Thickness(0, 0, 10, 0));
			ItemsPanelTemplate ListTemplate = new ItemsPanelTemplate();
			ListTemplate.VisualTree = ListWrapPanel;
			MyListBox.ItemsPanel = ListTemplate;

			// These paths are relative to the DataContext, which is the model. The time values are
			// OneWay and only display, while ClipIn and ClipOut are TwoWay, so edits here write
			// back to the playing clip.
			this.SetBinding(ClipCurrentTimeProperty, new Binding { Path = new PropertyPath("PlayingPreset.CurrentTime"), Mode = BindingMode.OneWay });
			this.SetBinding(PlaylistCurrentTimeProperty, new Binding { Path = new PropertyPath("PlayingPreset.ProjectTime"), Mode = BindingMode.OneWay });
			this.SetBinding(ClipCurrentEmbeddedTimeProperty, new Binding { Path = new PropertyPath("PlayingPreset.CurrentEmbeddedTime"), Mode = BindingMode.OneWay});
			this.SetBinding(ClipClipInProperty, new Binding { Path = new PropertyPath("PlayingPreset.PlayingClip.ClipIn"), Mode = BindingMode.TwoWay});
			this.SetBinding(ClipClipOutProperty, new Binding { Path = new PropertyPath("PlayingPreset.PlayingClip.ClipOut"), Mode = BindingMode.TwoWay});

			// Menu index 0 is the program row. Source columns follow from index 1 and are sorted
			// by DefaultName, so the column at array position i gets menu index i + 1.
			AutoPlaySwitcherRowCombobox.AddMenuItem(LocalizedString.GetStringResource("PgmAllCaps"), null, true, null, 0);
			var dataProvider = TryFindResource("TheColumnListSource") as ObjectDataProvider;
			var columnArray = ColumnList.GetColumnList().Where(x => x.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Source)
						.OrderBy(x => x.DefaultName).ToArray();

			for (int i = 0; i < columnArray.Length; i++)
			{
				var item = AutoPlaySwitcherRowCombobox.AddMenuItem(columnArray[i].DefaultName, null, true, null, i + 1);
				// The header starts as DefaultName but is then bound through the data provider to
				// the column's CustomLongName, so a renamed column updates the menu text.
				item.SetBinding(MenuItem.HeaderProperty, new Binding("ColumnList[" + columnArray[i].Id + "].CustomLongName")
				{
					Source = dataProvider
				});
			}


			//ControlSurface
			Components.UI.Shortcuts.Shortcuts theShortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
			// Both LCD states start as empty strings, and the media delegate states of every
			// surface feed one handler, OnControlSurfaceMediaDelegateStateChanged.
			theShortcuts.SetState("lcd_media_gemini", string.Empty);
			theShortcuts.SetState("lcd_media2_gemini", string.Empty);
			theShortcuts.AttachToStateChange("media_delegate", OnControlSurfaceMediaDelegateStateChanged);
			theShortcuts.AttachToStateChange("media2_delegate", OnControlSurfaceMediaDelegateStateChanged);

			Switcher.Switcher.GeminiChanged += (s, e) =>
			{
				// Flags are set here only while no display bit is set yet, so a repeated connect
				// event does not redo this.
				if (e.GeminiConnected == GeminiEventArgs.Geminis.Gemini && SurfacePlayaFlag == SurfaceDisplay.None)
				{
					SetGeminiFlags();
				}
			};
			theShortcuts.AttachToStateChange("flexdual_media_delegate", OnControlSurfaceMediaDelegateStateChanged);
			// On connect, the display thread starts, the cached info is blanked and the flag is
			// raised. Then the current delegate selection is replayed, preferring the live
			// shortcut state and falling back to _flexDualSelectedDDR when that state is null.
			theShortcuts.AttachToShortcut("flexdual_connected", (s, e) =>
			{
				StartGeminiFlexMediaDisplayThread();
				ResetFlexDualMediaInfo();
				FlexDualConnected = true;
				
				string selectedDdr = theShortcuts.GetState("flexdual_media_delegate") as string;
				if (selectedDdr != null)
				{
					OnControlSurfaceMediaDelegateStateChanged(null,
								new FeedbackEventArgs { ShortcutName = "flexdual_media_delegate", Value = selectedDdr });
				}
				else if (!String.IsNullOrEmpty(_flexDualSelectedDDR))
				{
					OnControlSurfaceMediaDelegateStateChanged(null,
								new FeedbackEventArgs { ShortcutName = "flexdual_media_delegate", Value = _flexDualSelectedDDR });
				}
			});
			// Values start as String.Empty rather than null, because the tick only compares and
			// resends when the stored value is non-null.
			_shortcutGemini1 = new ShortcutEventArgs();
			_shortcutGemini1.ShortcutName = "lcd_media_gemini";
			_shortcutGemini1.Value = String.Empty;
			_shortcutGemini1.IsLogged = false;
			_shortcutGemini2 = new ShortcutEventArgs();
			_shortcutGemini2.ShortcutName = "lcd_media2_gemini";
			_shortcutGemini2.Value = String.Empty;
			_shortcutGemini2.IsLogged = false;
			_shortcutFlexDualMediaLcdInfo = new ShortcutEventArgs();
			_shortcutFlexDualMediaLcdInfo.ShortcutName = "flexdual_media_lcd_info";
			_shortcutFlexDualMediaLcdInfo.IsLogged = false;

			// Puts the keyed fields into a known empty state before the first tick compares
			// against them.
			ResetFlexDualMediaInfo();

			theShortcuts.AttachToShortcut("flexdual_media_lcd_info_reset", (sender, e) =>
			{
				ResetFlexDualMediaInfo();
			});

			_lcdTimer.Interval = TimeSpan.FromMilliseconds(_interval);
			// Runs only while a surface is connected and a model exists. The builders are filled,
			// compared against the last sent values and cleared at the end of each tick, so
			// nothing carries over to the next tick.
			_lcdTimer.Tick += (timerSender, timerArgs) =>
				{
					if ((GeminiConnected || FlexDualConnected) && Model != null)
					{
						_sbClipName.Append(Model.PlayingClip == null ? string.Empty : Model.PlayingClip.DisplayIndex.ToString()).Append(" ").
							Append(Model.PlayingClip == null ? string.Empty : Model.PlayingClip.Alias);
						_sbTimeCode1.Append(TheTimeCodeDisplay.OutputString);
						_sbTimeCode2.Append(TimeCodeDisplay2.OutputString);
						// Both literal backslash-r-backslash-n sequences and real line breaks
						// become spaces, so a comment stays on one LCD row.
						_sbClipComment.Append("Comment: ").
							Append(Model.PlayingClip == null ? string.Empty :
								(string.IsNullOrEmpty(Model.PlayingClip.Comment) ? string.Empty :
									Model.PlayingClip.Comment.Replace("\\r\\n", " ").Trim().
										Replace(Environment.NewLine, " ").Replace("\n", " ")));
						// The name and comment are cut or padded by byte length and the timecodes
						// padded by characters, which gives 14 + 1 + 13 + 12 + 40 = 80 characters
						// when each piece fits.
						_sbLcdTimer.Append(ControlsHelper.TruncateAndPadRightByteLength(_sbClipName.ToString(), 14)).Append(" ").
							Append(_sbTimeCode1.ToString().PadRight(13)).Append(_sbTimeCode2.ToString().PadRight(12)).
							Append(ControlsHelper.TruncateAndPadRightByteLength(_sbClipComment.ToString(), 40));
						// Each Gemini display is refreshed only if its bit is set and the
						// truncated line differs from the value last queued; the same args object
						// is reused and re-added.
						if ((SurfacePlayaFlag & SurfaceDisplay.GeminiMediaDisplay1) == SurfaceDisplay.GeminiMediaDisplay1)
						{
							string s1 = _shortcutGemini1.Value as string;
							if (s1 != null && ControlsHelper.FastNotEquals(s1,
								ControlsHelper.Truncate(_sbLcdTimer.ToString(), 80)))
							{
								_shortcutGemini1.Value = ControlsHelper.Truncate(_sbLcdTimer.ToString(), 80);
								_lcdDisplayBlkColl.Add(_shortcutGemini1);
							}
						}
						if ((SurfacePlayaFlag & SurfaceDisplay.GeminiMediaDisplay2) == SurfaceDisplay.GeminiMediaDisplay2)
						{
							string s2 = _shortcutGemini2.Value as string;
							if (s2 != null && ControlsHelper.FastNotEquals(s2,
								ControlsHelper.Truncate(_sbLcdTimer.ToString(), 80)))
							{
								_shortcutGemini2.Value = ControlsHelper.Truncate(_sbLcdTimer.ToString(), 80);
								_lcdDisplayBlkColl.Add(_shortcutGemini2);
							}
						}
						// FlexDual keeps separate keyed fields. A change in any compared field
						// triggers one update that rewrites all of them, including the countdown
						// timer, which is not compared.
						if ((SurfacePlayaFlag & SurfaceDisplay.FlexDualMediaDisplay) == SurfaceDisplay.FlexDualMediaDisplay)
						{
							string s1 = _shortcutFlexDualMediaLcdInfo.GetValue(clip_id_and_name) as string;
							string s2 = _shortcutFlexDualMediaLcdInfo.GetValue(clip_timecode) as string;
							string s3 = _shortcutFlexDualMediaLcdInfo.GetValue(clip_playback_speed) as string;
							string s4 = _shortcutFlexDualMediaLcdInfo.GetValue(clip_audio_level) as string;
							string s6 = _shortcutFlexDualMediaLcdInfo.GetValue(clip_preset) as string;
							string s7 = _shortcutFlexDualMediaLcdInfo.GetValue(clip_comment) as string;
							// A field whose stored value is null never triggers an update by
							// itself.
							if ((s1 != null && ControlsHelper.FastNotEquals(s1, _sbClipName.ToString())) ||
								(s2 != null && ControlsHelper.FastNotEquals(s2, TheTimeCodeDisplay.OutputString)) ||
								(s3 != null && ControlsHelper.FastNotEquals(s3,
									Model.PlayingClip == null ? string.Empty : Model.PlayingClip.Speed.ToString())) ||
								(s4 != null && ControlsHelper.FastNotEquals(s4,
									Model.PlayingClip == null ? string.Empty : AudioUtilities.RatioToDB(Model.PlayingClip.AudioLevel).ToString())) ||
								(s6 != null && ControlsHelper.FastNotEquals(s6,
									Model.PlayingClip == null ? string.Empty : Model.PlayingClip.Preset.Name)) ||
								(s7 != null && ControlsHelper.FastNotEquals(s7, _sbClipComment.ToString())))
							{
								_shortcutFlexDualMediaLcdInfo.SetValue(clip_id_and_name, _sbClipName.ToString());
								_shortcutFlexDualMediaLcdInfo.SetValue(clip_playback_speed,
									Model.PlayingClip == null ? string.Empty : Model.PlayingClip.Speed.ToString());
								_shortcutFlexDualMediaLcdInfo.SetValue(clip_audio_level,
									Model.PlayingClip == null ? string.Empty : Convert.ToInt32(AudioUtilities.RatioToDB(Model.PlayingClip.AudioLevel)).ToString());
								_shortcutFlexDualMediaLcdInfo.SetValue(clip_preset,
									Model.PlayingClip == null ? string.Empty : Model.PlayingClip.Preset.Name);
								_shortcutFlexDualMediaLcdInfo.SetValue(clip_timecode, _sbTimeCode1.ToString());
								_shortcutFlexDualMediaLcdInfo.SetValue(clip_count_down_timer, _sbTimeCode2.ToString());
								_shortcutFlexDualMediaLcdInfo.SetValue(clip_comment, _sbClipComment.ToString());
								_lcdDisplayBlkColl.Add(_shortcutFlexDualMediaLcdInfo);
							}
						}
						// Clears all five builders in one statement so the next tick appends to
						// empty buffers.
						_sbLcdTimer.Length = _sbClipComment.Length = _sbTimeCode1.Length = _sbTimeCode2.Length = _sbClipName.Length = 0;
					}
				};
		}

		/// <summary>
		/// Finalizer: drops the thread reference, stops the LCD timer and marks the display queue
		/// complete so nothing more can be added.
		/// </summary>
		~DDR()
		{
			if (_threadhGeminiFlexMediaDisplay != null)
			{
				_threadhGeminiFlexMediaDisplay = null;
			}

			if (_lcdTimer != null)
			{
				if (_lcdTimer.IsEnabled)
				{
					_lcdTimer.Stop();
				}
				_lcdTimer = null;
			}

			if (_lcdDisplayBlkColl != null)
			{
				_lcdDisplayBlkColl.CompleteAdding();
			}
		}

		private void ResetFlexDualMediaInfo()
		{
			// Blanking the fields makes the next tick see a difference against any non-empty data
			// and resend the full set.
			_shortcutFlexDualMediaLcdInfo.SetValue(clip_id_and_name, string.Empty);
			_shortcutFlexDualMediaLcdInfo.SetValue(clip_playback_speed, string.Empty);
			_shortcutFlexDualMediaLcdInfo.SetValue(clip_audio_level, string.Empty);
			_shortcutFlexDualMediaLcdInfo.SetValue(clip_timecode, string.Empty);
			_shortcutFlexDualMediaLcdInfo.SetValue(clip_count_down_timer, string.Empty);
			_shortcutFlexDualMediaLcdInfo.SetValue(clip_comment, string.Empty);
			// The debug line uses a placeholder name when no model is attached yet.
			var s = (Model != null ? Model.Name : "DDR(ModelNotReady)") + ":" + "ResetFlexDualMediaInfo" + ":" + String.Empty + ":" + String.Empty;
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(s, "DDR.Surface.Lcd");
		}

		#region Properties
		public DDRModel Model
		{
			get { return _Model; }
			set
			{
				// Handlers are taken off the old model before the swap so it no longer drives this
				// control.
				if (Model != null)
				{
					Model.Presets.CollectionChanged -= Presets_CollectionChanged;
					Model.SelectionChanged -= Model_SelectionChanged;
				}

				_Model = value;

				// Assigning the DataContext retargets the constructor's PlayingPreset bindings to
				// the new model.
				DataContext = value;

				if (value != null)
				{
					// Setup our list of presets
					UpdatePresets(null, 0);
					value.Presets.CollectionChanged += Presets_CollectionChanged;

					AttachHandlersToShortcuts();

					Model.SelectionChanged += Model_SelectionChanged;
				}

				NotifyPropertyChanged("Model");
			}
		}

		void Model_SelectionChanged(object sender, DDRModel.SelectionChangedEventArgs e)
		{
			//if its me who caused selection changed, no need to set
			if (e.Caller == this)
			{
				return;
			}

			MyListBox.SelectItems(e.Clips);
		}

		public int DDRIndex
		{
			get
			{
				return _ddrIndex;
			}
			set
			{
				// In the designer or on the Canvas product type the index is ignored and no model
				// is requested.
				if (DesignerProperties.GetIsInDesignMode(this))
				{
					return;
				}

				if (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Canvas)
				{
					return;
				}

				_ddrIndex = value;
				// The preset dock's preset count is passed along when requesting the model.
				int num_presets = Preset_Dock.NumPresets;
				// The model arrives asynchronously through the callback, so Model may still be
				// null after this setter returns. AttachModel takes it on the UI thread and hands it
				// this control's name, content types, index and shortcut prefix.
				Models.AllDDRsModel.GetModelAsync(value, num_presets, false, model =>
				{
					AttachModel(value, model);
				});
			}
		}

		/// <summary>
		/// A display bit is added only when this model's name matches the DDR chosen for that LCD,
		/// but the display timer is started whenever Gemini is connected, whether or not a name
		/// matched.
		/// </summary>
		private void SetGeminiFlags()
		{
			if (GeminiConnected)
			{
				if (Model != null && ControlsHelper.FastEquals(Model.Name, _geminiLcd1SelSurfDdr, true))
				{
					SurfacePlayaFlag |= (SurfaceDisplay.GeminiMediaDisplay1);
				}
				StartGeminiFlexDisplayTimer();
			}

			if (GeminiConnected)
			{
				if (Model != null && ControlsHelper.FastEquals(Model.Name, _geminiLcd2SelSurfDdr, true))
				{
					SurfacePlayaFlag |= (SurfaceDisplay.GeminiMediaDisplay2);
				}
				StartGeminiFlexDisplayTimer();
			}

		}

		/// <summary>
		/// Handles simulated-input changes for a column: only FieldOffsetRound is read, and it
		/// switches the column between IDLE and DDR.
		/// </summary>
		private void DDRIncSimInpDataChanged(object? sender, SimulatedInputDataChangedEventArgs e)
		{
			if (sender is not SimulatedInputData data)
			{
				return;
			}
			Column column = data.TheeColumn;
			Dictionary<eSimInpDataChanged, IValueWrapper> changedDataDictionary = e.DataChanged;

			if (changedDataDictionary.TryGetWrappedValue(eSimInpDataChanged.FieldOffsetRound,
					out ValueWrapper<string>? fieldOffsetValueWrapper))
			{
				double fieldOffsetVal = Convert.ToDouble(fieldOffsetValueWrapper.Value.Split(',')[0]);
				// Reset to Idle if disabled for, must be AFTER DDR updates
				if (column.DdrActiveSource != Column.ActiveSource.IDLE && fieldOffsetVal < 0.5)
				{
					column.DdrActiveSource = Column.ActiveSource.IDLE;
				}
				else if (column.DdrActiveSource != Column.ActiveSource.DDR && fieldOffsetVal >= 0.5)
				{
					column.DdrActiveSource = Column.ActiveSource.DDR;
				}
			}
		}
		
		public string ShortName { get; set; }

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

				// Only a real change is propagated, to the model when one exists and to Transport,
				// and then raised as a notification.
				if (_shortcutsPrefix != value)
				{
					_shortcutsPrefix = value;
					if (Model != null)
					{
						Model.ShortcutPrefix = value;
					}
					Transport.ShortcutsPrefix = value;


					NotifyPropertyChanged("ShortcutsPrefix");
				}
			}
		}

		public string ContentTypes
		{
			get { return _contentTypes; }
			set
			{
				// The model is updated only if it already exists; the value is also kept in
				// _contentTypes.
				_contentTypes = value;

				if (Model != null)
				{
					Model.UpdateContentTypes(value);
				}

				// Case-insensitive test: "Clips,Stills" turns embedded timecode on, while null or
				// "Stills" turns it off.
				this.ShowEmbeddedTimecode = ((value ?? "").ToLower().Contains("clips"));
			}
		}

		#region OnLeftSide
		public bool OnLeftSide
		{
			get { return _onLeftSide; }
			set
			{
				// Only a change to false calls ShiftToRight; changing back to true just stores the
				// flag.
				if (_onLeftSide == value)
				{
					// nothing is being changed.
					return;
				}

				_onLeftSide = value;

				if (!value)
				{
					ShiftToRight();
				}
			}
		}
		#endregion

		#region HasPresetDock
		public bool HasPresetDock
		{
			get
			{
				// The setting is read on every call. Only the literal "false", in any case,
				// disables the dock, so a missing setting leaves it on.
				return !string.Equals(Access.Setting("/features/preset_docks"), "false", StringComparison.OrdinalIgnoreCase);
			}
		}
		#endregion

		#region CanPlayVideo

		public bool CanPlayVideo { get; set; }

		#endregion

		#region IsReadyForShortcuts

		public bool IsReadyForShortcuts { get; set; }
		#endregion

		#region SuppressAutoScroll
		public bool SuppressAutoScroll { get; set; }
		#endregion

		#region TransitionButton
		public ToggleButton? TransitionButton { get; set; }
		#endregion

		#region PlaylistItemRightClicked

		public ClipModel? PlaylistItemRightClicked { get; set; }
		#endregion

		#endregion
		#region private
		/// <summary>
		/// Focus is applied once, after a 100 ms background-priority delay, and only after the
		/// control has loaded; the timer stops itself after the first tick.
		/// </summary>
		public void FocusListBox()
		{
			if (m_Loaded)
			{
				DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(100.0) };
				timer.Tick += delegate (object tickSender, EventArgs args)
				{
					MyListBox.Focus();
					Keyboard.Focus(MyListBox);
					((DispatcherTimer)tickSender).Stop();
				};
				timer.Start();
			}
		}
		#endregion

		#region public
		/// <summary>
		/// Called when this source goes on program. Playback starts only if the playing preset has
		/// autoplay enabled and autoplay is not already running.
		/// </summary>
		public void DDRSwitchedOnMain(bool extendPlay)
		{
			if (Model == null)
			{
				return;
			}
			Model.IsCurrentlyOnOutput = true;

			// if we're NOT autoplaying, we won't do a thing.
			if (Model.PlayingPreset == null || !Model.PlayingPreset.AutoPlayEnabled || Model.IsAutoPlaying)
			{
				return;
			}

			// Returning from extended play in playlist mode restarts the preset from 0 and ends
			// the extended play.
			if (Model.IsPerformingExtendedPlay && !Model.PlayingPreset.SingleClipEnabled)
			{
				Model.Seek(Model.PlayingPreset, 0, true);
				Model.IsPerformingExtendedPlay = false;
			}
			else if (!Model.IsPerformingExtendedPlay || !Model.PlayingPreset.SingleClipEnabled)
			{
				// In playlist mode, a scrub position within 3 divided by FrameRate of the out
				// point counts as finished, so playback restarts from 0 instead of at the end.
				if (Math.Abs(ScrubBar.Value - ScrubBar.OutPoint) <= 3/ TheTimeCodeDisplay.FrameRate && !Model.PlayingPreset.SingleClipEnabled)
				{
					Model.Seek(Model.PlayingPreset, 0, true);
				}
			}

			if (Model.CurrentPreset != null)
			{
				if (Model.CurrentPreset.SelectedClip != null)
				{
					// If the selected clip is a bound transition and nothing is playing or the
					// clip is paused, the selection steps back one clip before playing.
					if (Model.CurrentPreset.SelectedClip.IsBoundTransition)
					{
						if (Model.PlayingClip == null || Model.PlayingClip.IsPaused)
						{
							Model.CurrentPreset.SelectedClipIndex--;
						}
					}
				}
			}
			// The extended-play flag is set just before TransportPlay.
			Model.IsPerformingExtendedPlay = extendPlay;
			//do it together
			TransportPlay();
		}

		/// <summary>
		/// Entry for going off program. Calls are ignored without an autoplaying preset, while
		/// autoplay-in is active, or within 200 ms of the last handled switch-off.
		/// </summary>
		public void DDRSwitchedOffMain(bool extendPlay = false)
		{
			lock (this)
			{
				if (Model == null || Model.PlayingPreset == null || !Model.PlayingPreset.AutoPlayEnabled || Model.AutoPlayInActivated ||
					(DateTime.Now - _lastOffMainHandled).TotalMilliseconds < 200)
				{
					return;
				}
			}
			DDRSwitchedOffMain(extendPlay && !Model.AutoPlayInActivated, false);
		}

		/// <summary>
		/// Does the switch-off work. When me is true the control treats itself as on program, and
		/// the output flag is not recomputed from the switcher.
		/// </summary>
		public void DDRSwitchedOffMain(bool extendPlay, bool me)
		{
			ClipModel? autoPlayClip;

			// The pending autoplay clip is taken and cleared under the lock, so one switch-off
			// consumes it once.
			lock (this)
			{
				autoPlayClip = _autoPlayClip;
				_autoPlayClip = null;

				if (Model != null && Model.AutoPlayInActivated)
				{
					_lastOffMainHandled = DateTime.Now;
				}
			}

			var aiManuallyOff = false;
			if (Model != null)
			{
				// The output state is read before it is recomputed below, so it reflects being on
				// program before this switch-off.
				var onProgram = me || Model.IsCurrentlyOnOutput;

				aiManuallyOff = Model.AutoPlayInActivated;

				if (!me)
				{
					Model.IsCurrentlyOnOutput = (Model.MainSwitcherPane != null) && (Model.ColumnIndex == Model.MainSwitcherPane.ColumnIndexOnProgramRow);
				}

				// All autoplay flags are cleared, whether or not this source was on program.
				Model.IsAutoPlaying = false;

				Model.AutoPlayInActivated = false;
				Model.AutoPlayOutActivated = false;

				if (!onProgram)
				{
					return;
				}
			}


			if (Model == null || Model.PlayingPreset == null)
			{
				return;
			}

			// Extended play continues only if it was requested and the model is still playing.
			Model.IsPerformingExtendedPlay = extendPlay && Model.IsPlaying;

			// If we're playing while ending and NOT doing a single clip then this needs to stop playing.
			if (!Model.IsPerformingExtendedPlay && Model.PlayingPreset.SingleClipEnabled)
			{
				TransportStop();
			}

			if (Model == null || Model.PlayingPreset == null || Model.PlayingClip == null)
			{
				return;
			}

			if (!aiManuallyOff)
			{
				Model.SwitchOffAutoplay(true);
			}
			if (!Model.IsPerformingExtendedPlay)
			{
				// This estimates the transition length from the base speed, floored at 0.1, scaled
				// by preset and clip speed percentages. For example, speed 1.0, preset 100 and
				// clip 50 give 1.0 × 1.0 × 0.5 = 0.5.
				double estimated_transition =
					Math.Max(0.1, (Model.AutoPlayInActivated) ? Model.ShowONTransitionSpeed : Model.TransitionSpeed) *
					(Model.PlayingPreset.Speed / 100.0) * (Model.AutoPlayInActivated ? Model.PlayingPreset.ShowOnReplaySpeed / 100.0 : 1.0) *
					(Model.PlayingClip.Speed / 100.0);

				//this is for the project play time
				if ((!Model.PlayingPreset.SingleClipEnabled || Model.PlayingPreset.CurrentTime >= Model.PlayingPreset.PlayingClip.SafeClipOut - estimated_transition)
					&& (Model.PlayingPreset.SingleClipEnabled || Model.PlayingPreset.ProjectTime >= Model.PlayingPreset.ProjectDuration - estimated_transition))
				{
					if (aiManuallyOff && !Model.PlayingPreset.SingleClipEnabled)
					{
						Model.UpdatePlaylist(Model.PlayingPreset);
					}
					if (Model.PlayingPreset.SingleClipEnabled || aiManuallyOff)
					{
						Model.DoTransport(1, true, false, autoPlayClip);
					}
					Model.Pause();
				}
			}
		}

		public Components.UI.Controls.TimeCodeDisplay GetTimeCodeDisplay()
		{
			return TheTimeCodeDisplay;
		}

		public void RefreshOutput()
		{
		}

		// This is to provide IHasDeck.Contains - which is used by PresetDock_Slideout - which ... isn't yet supported.
		public bool Contains(ClipModel pli)
		{
			return false;
		}
		/// <summary>
		/// Pushes the playing preset to the model's playlist update; without a model it does
		/// nothing.
		/// </summary>
		public void SendXMLList()
		{
			if (Model == null)
			{
				return;
			}
			Model.UpdatePlaylist(Model.PlayingPreset);
		}

		public void UpdateTimeCode(double time)
		{
			ScrubBar.Minimum = 0;
		}
		#endregion public

		#region Static Methods
		/// <summary>
		/// Returns null for a null item or when its DataContext is not a ClipModel.
		/// </summary>
		public static ClipModel? GetClipFromListViewItem(ListViewItem? item)
		{
			if (item == null)
			{
				return null;
			}

			return item.DataContext as ClipModel;
		}

		/// <summary>
		/// The wrappers below read and write dependency properties, so bindings and styles can
		/// target them.
		/// </summary>
		public bool SupportsAutoPlayFeature
		{
			get { return (bool)GetValue(SupportsAutoPlayFeatureProperty); }
			set { SetValue(SupportsAutoPlayFeatureProperty, value); }
		}

		public bool HasAutoplay
		{
			get { return (bool)GetValue(HasAutoplayProperty); }
			set { SetValue(HasAutoplayProperty, value); }
		}

		public bool SkipTransitionEnabled
		{
			get { return (bool)GetValue(SkipTransitionEnabledProperty); }
			set { SetValue(SkipTransitionEnabledProperty, value); }
		}

		public IEnumerable<ClipModel> SelectedItems
		{
			get { return (IEnumerable<ClipModel>)GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		public bool ShowEmbeddedTimecode
		{
			get { return (bool)GetValue(ShowEmbeddedTimecodeProperty); }
			set { SetValue(ShowEmbeddedTimecodeProperty, value); }
		}

		public bool MultiSelect
		{
			get { return (bool)GetValue(MultiSelectProperty); }
			set { SetValue(MultiSelectProperty, value); }
		}

		public bool WasPlayingBeforeDragAndDrop { get; set; }
		public double CurrentPlayTimeBeforeDragAndDrop { get; set; }
		public double PassedTimeUntilDragAndDrop { get; set; }
		public string? CurrentPlayingClipAlias { get; set; }
		#endregion //Static methods

		#region Overrides

		/// <summary>
		/// Ctrl+A with the list focused sends this instance's prefixed select-clips shortcut to the
		/// macro system with value "-1"; the base handler runs first.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && Keyboard.FocusedElement == MyListBox)
			{
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().
					SendShortcutToMacro(ShortcutsPrefix + "_select_clips", "-1");
			}
		}

		#endregion //Overrides
	}
}
