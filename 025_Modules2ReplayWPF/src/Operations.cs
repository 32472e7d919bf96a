/*
 * Operations links the replay window, its model and its controller, and turns shortcut and macro
 * events into playback, clip, playlist, tag and publishing actions. Initialized wires it up once
 * the main window exists. It subscribes to model and HUD changes that keep the last time-code
 * entry in step with the active output, registers every shortcut handler through initialized, and
 * builds the publishing window and menu. Text IDs such as "2-15" or "C2-15-3" are parsed by
 * ParseItemIdText and the Find*WithID helpers, and the resulting indices feed the select, copy,
 * delete and set-property paths. Tags are imported from CSV, zipped CSV plus JSON styles, or
 * spreadsheets, and merged into the model's tag collection on the UI thread. When the main window
 * closes, the window, model and controller references are cleared, and handlers that check them
 * return early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using Components.UI.Ext;
using FrameWork.Win32Utilities;


using System.Collections;


using Components.UI.Config;
using Components.UI.FileBrowsers;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.WindowedControls;

using FrameWork.Communication3.CLR;
using FrameWork.Communication4.CLR;

using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Framework.UI.Graphics;
using Framework.UI.Localization;

using Google.ProtocolBuffers;



using System.Collections.ObjectModel;
using System.Data;

using System.Windows.Media;


using Components.UI;
using Components.UI.Controls;
using Components.UI.VideoControls;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using Framework.UI;
using Framework.UI.Video;

using Newtonsoft.Json;
using static Components.UI.Ext.InputSourceComboFormat;


using System.Windows.Threading;

using Google.ProtocolBuffers.Descriptors;

namespace Modules2.Replay.WPF
{
	public partial class Operations
	{
		/// <summary>
		/// Model, window and controller references. OnMainWindowClosed sets them to null, which is
		/// why many handlers test them before use.
		/// </summary>
		private MainModel m_Model;
		private MainWindow m_Window;
		private MainController m_Controller;
		/// <summary>
		/// The publish bin window is created in InitializePublishing and shown from the publish
		/// menu. _PublishWinSet records that its native owner handle has already been assigned.
		/// </summary>
		private PublishBinWindow m_PublishingWindow;
		private bool _PublishWinSet;
		/// <summary>
		/// Static network-input builder and its sync state, shared by every instance and created
		/// lazily in OnExternalMacroShortcutTriggered. All access there happens under
		/// _record_command_lock.
		/// </summary>
		internal static FrameWork.Data.Network.inputs_ui.Builder _inputui;
		internal static StateDataNonblocking<FrameWork.Data.Network.inputs_ui.Builder> _network_inputui_state;

		public Operations(MainController controller)
		{
			// The model is read from the controller here, so the controller must already hold one
			// when Operations is constructed.
			m_Controller = controller;
			m_Model = controller.Model;
		}

		/// <summary>
		/// Shortcuts and publishing are set up only if Application.Current.MainWindow is already a
		/// MainWindow. Otherwise only the model and HUD subscriptions are made.
		/// </summary>
		public void Initialized()
		{
			// Capture the main window
			m_Window = Application.Current.MainWindow as MainWindow;

			// Replay's MainWindow is created after all the Modules2 modules are initialized.
			if (m_Window != null)
			{
				// Removing the handler before adding it keeps a single subscription if Initialized
				// runs more than once.
				m_Window.Closed -= OnMainWindowClosed;
				m_Window.Closed += OnMainWindowClosed;

				this.initialized();
			}

			m_Model.PropertyChanged += OnMainModelPropertyChanged;

			// Subscribes to the HUD of each output that exists at this moment. Outputs added later
			// are not subscribed here.
			for(int i = 0; i < m_Model.NumOutputs; i++)
			{
				m_Model.Output(i).HUD.UpdatedEvent += OnHudModelPropertyChanged;
			}

			if (m_Window != null)
			{
				InitializePublishing();
			}
		}

		/// <summary>
		/// Dropping the references makes handlers that check them stop acting once the window is
		/// gone. The model and HUD subscriptions stay in place.
		/// </summary>
		private void OnMainWindowClosed(object sender, EventArgs e)
		{
			m_Controller = null;
			m_Model = null;
			m_Window = null;
		}

		public MainModel theModel
		{
			get
			{
				return m_Model;
			}
		}

		public MainWindow theWindow
		{
			get
			{
				return m_Window;
			}
		}

		public MainController theController
		{
			get
			{
				return m_Controller;
			}
		}

		/// <summary>
		/// Last HUD item time code written into the time-code settings. UpdateFC4TimeCodeInfo uses
		/// it to skip work when nothing has moved.
		/// </summary>
		private double current_timecode { get; set; }

		private void OnMainModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e == null)
			{
				return;
			}

			// Only a change of active output or of output sync can change which HUD feeds the time
			// code. Other property changes are ignored.
			if ( e.PropertyName == "ActiveOutput" || e.PropertyName == "SynchronizedOutputs")
			{
				UpdateFC4TimeCodeInfo();
			}
		}

		private void OnHudModelPropertyChanged(object sender, EventArgs e)
		{
			UpdateFC4TimeCodeInfo();
		}

		/// <summary>
		/// Applies each external video input's current source to its paired audio input before
		/// subscribing, so the pairing holds even if no change event ever fires. The
		/// remove-then-add keeps one handler per controller across repeated calls.
		/// </summary>
		public void HandleExtInputVideoSourceChanges()
		{
			for (int i = 0; i < theController.ExtInputVideoSourceControllerList.Count; i++)
			{
				ExternalInputSourceController ExtInputController = theController.ExtInputVideoSourceControllerList[i];

				ProcessInputVideoSourceChanged(ExtInputController);
				
				ExtInputController.SelectedSourceChanged -= OnInputVideoSourceChanged;
				ExtInputController.SelectedSourceChanged += OnInputVideoSourceChanged;
			}
		}


		/// <summary>
		/// Same pattern for audio inputs: process the present selection first, then subscribe once.
		/// </summary>
		public void HandleExtInputAudioSourceChanges()
		{
			for (int i = 0; i < theController.ExtInputAudioSourceControllerList.Count; i++)
			{
				ExternalInputSourceController audio_ctrl = theController.ExtInputAudioSourceControllerList[i];

				ProcessInputAudioSourceChanged(audio_ctrl);
				
				audio_ctrl.SelectedSourceChanged -= OnInputAudioSourceChanged;
				audio_ctrl.SelectedSourceChanged += OnInputAudioSourceChanged;
			}
		}

		public void HandleExtAudioTimeCodeControllerSourceChanges()
		{
			if (theController.ExternalAudioTimeCodeController != null)
			{
				theController.ExternalAudioTimeCodeController.SelectedSourceChanged += OnExtAudioTimeCodeControllerSourceChanged;
			}
		}

		/// <summary>
		/// Acts only when the selection is an ExternalInputModel and its source type is not None.
		/// </summary>
		private void OnExtAudioTimeCodeControllerSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ExternalInputSourceController extSourceController = sender as ExternalInputSourceController;

			if (extSourceController == null || extSourceController.CurrentExternalSource == null)
			{
				return;
			}

			ExternalInputModel extModel = extSourceController.CurrentExternalSource as ExternalInputModel;

			InputSourceType inputSourceType = extSourceController.GetSelectedSourceType();

			if (extModel == null || inputSourceType == InputSourceType.None)
			{
				return;
			}

			// For that manufacturer's inputs, the first run of digits in the name is the 1-based
			// hardware input. "Input 3" gives index 2, which is forced to a Line connection. Names
			// without digits are left alone.
			if (extModel.Name.Contains("Input")&& extModel.ExtInput.Manufacturer == "ZennoNia")
			{
				string inputTxt = Regex.Match(extModel.Name, @"\d+").Value;
				if (!String.IsNullOrEmpty(inputTxt))
				{
					int input = Int32.Parse(inputTxt) - 1;
					string connectionType = "Line";
					extSourceController.ForceSetHardwareInputToLine(input, connectionType);
				}
			}
		}

		private void OnInputVideoSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ProcessInputVideoSourceChanged(sender as ExternalInputSourceController);
		}

		private void OnInputAudioSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ProcessInputAudioSourceChanged(sender as ExternalInputSourceController);
		}

		/// <summary>
		/// Makes the audio controller at the same switcher input follow the video selection.
		/// SwitcherIn indexes ExtInputAudioSourceControllerList directly, so that list must hold an
		/// entry for every switcher input used by video.
		/// </summary>
		private void ProcessInputVideoSourceChanged(ExternalInputSourceController video_ctrl)
		{
			int input = video_ctrl.SwitcherIn;

			ExternalInputSourceController audio_ctrl = theController.ExtInputAudioSourceControllerList[input];

			if (audio_ctrl == null )
			{
				return;
			}

			object currentExtSrc = video_ctrl.CurrentExternalSource;

			InputSourceType selectedInputSrcType = video_ctrl.GetSelectedSourceType();

			if (currentExtSrc == null || selectedInputSrcType == InputSourceType.None)
			{
				return;
			}

			// Among audio sources that are follow-enabled FollowInputModel entries, only the first
			// one following this input takes the video's source type.
			if (audio_ctrl.ExtInputVM.ExtInSourceList.Count > 0)
			{
				List<ExternalSourceModel> followerList = audio_ctrl.ExtInputVM.ExtInSourceList.Where(x => x != null && x.GetType() == typeof(FollowInputModel) && x.IsFollow == true).ToList();

				for (int i = 0; i < followerList.Count; i++)
				{

					FollowInputModel followInputModel = followerList[i] as FollowInputModel;

					if (followInputModel != null && followInputModel.FollowingIndex == input )
					{
						followInputModel.InputSourceType = selectedInputSrcType;
						break;
					}
				}
			}

			// Slot 0 of FollowedSourceSelections holds the followed video source. It is replaced
			// only when it differs, and added when the list is empty.
			if (audio_ctrl.FollowedSourceSelections.Count > 0)
			{
				if (audio_ctrl.FollowedSourceSelections[0] != currentExtSrc)
				{
					audio_ctrl.FollowedSourceSelections[0] = currentExtSrc;
			}

			}
			else
			{
				audio_ctrl.FollowedSourceSelections.Add(currentExtSrc);
			}

			// Both sides are reconfigured, because the video change can alter the source type on
			// the audio side.
			ConfigureInputVideoConnectionType(video_ctrl);
			ConfigureInputAudioConnectionType(audio_ctrl);
		}

		/// <summary>
		/// Shared by the initial pass and by later change events. A null controller, no current
		/// source or a None selection does nothing.
		/// </summary>
		private void ProcessInputAudioSourceChanged(ExternalInputSourceController audio_ctrl)
		{

			if (audio_ctrl == null)
			{
				return;
			}

			ExternalSourceModel currentExtSrc = audio_ctrl.CurrentExternalSource as ExternalSourceModel;

			InputSourceType selectedInputSrcType = audio_ctrl.GetSelectedSourceType();

			if (currentExtSrc == null || selectedInputSrcType == InputSourceType.None)
			{
				return;
			}

			ConfigureInputAudioConnectionType(audio_ctrl);
		}


		/// <summary>
		/// Forwards to SetInputSourceComboFormatType, statically imported from
		/// InputSourceComboFormat, only when the current source is an ExternalSourceModel.
		/// </summary>
		private void ConfigureInputAudioConnectionType(ExternalInputSourceController audio_ctrl)
		{
			ExternalSourceModel currentExtSrc = audio_ctrl.CurrentExternalSource as ExternalSourceModel;

			if (currentExtSrc == null)
			{
				return;
			}

			SetInputSourceComboFormatType(audio_ctrl);
		}

		/// <summary>
		/// Video counterpart of ConfigureInputAudioConnectionType, with the same
		/// ExternalSourceModel check.
		/// </summary>
		private void ConfigureInputVideoConnectionType(ExternalInputSourceController video_ctrl)
		{
			ExternalSourceModel currentExtSrc = video_ctrl.CurrentExternalSource as ExternalSourceModel;

			if (currentExtSrc == null)
			{
				return;
			}

			SetInputSourceComboFormatType(video_ctrl);
		}

		/// <summary>
		/// An id containing '-' is read as a clip ID with an optional camera ("2-15-3"); any other
		/// id is read as a plain playlist index ("4"). A clip ID switches the output to clips mode
		/// and renders the clip. A playlist index only switches the output's playlist and mode.
		/// </summary>
		public void SelectOnOutput(string id, int outputIndex)
		{
			if (theWindow == null)
			{
				return;
			}

			if (id.Contains('-'))
			{
				int clipsIndex;
				int clipIndex;
				int cameraAngle;
				if (FindClipWithID(id, out clipsIndex, out clipIndex, out cameraAngle))
				{
					// The parsed camera is 1-based, while angles are 0-based.
					cameraAngle = Math.Max(0, cameraAngle - 1);
					Clip clip = theModel.Clips[clipsIndex][clipIndex];
					PlaybackController playa = theController.Playa(outputIndex);

					// Renders are suppressed while the mode, list and selection change, then
					// RenderClip is issued once. Non-native clips are rendered with angle -1.
					playa.IgnoreRenders = true;
					OutputModel output = theController.Model.Output(outputIndex);
					output.ActiveMode = OutputModel.Mode.eClips;

					output.Clips = theController.Model.Clips[clipsIndex];
					theWindow.SelectClip(clip, cameraAngle, outputIndex);

					playa.IgnoreRenders = false;
					playa.RenderClip(clip, clip.IsNative ? cameraAngle : -1);
				}
			}
			else
			{
				int playlistIndex;
				// A non-numeric playlist index, or one at or past the playlist count, is ignored.
				if (int.TryParse(id, out playlistIndex) && playlistIndex < theModel.Playlists.Count)
				{
					OutputModel output = theModel.Output(outputIndex);
					output.Playlist = theModel.Playlists[playlistIndex];
					output.ActiveMode = OutputModel.Mode.ePlaylist;
				}
			}
		}

		/// <summary>
		/// Jogging a live output first moves it to delayed playback, but only while recording. A
		/// live output that is not recording stays live and is not jogged.
		/// </summary>
		public void JogOutput(double distance, int outputNum)
		{
			OutputModel output = theModel.Output(outputNum);
			if (output != null)
			{
				if (output.ActiveMode == OutputModel.Mode.eLive)
				{
					if (theModel.Recording)
					{
						output.ActiveMode = OutputModel.Mode.eDelayed;
					}
				}
			}

			if (output.ActiveMode != OutputModel.Mode.eLive)
			{
				theController.Playa(outputNum).Jog(distance, false);
			}
		}

		/// <summary>
		/// Converts frames to seconds with the application frame rate: at 50 fps, 5 frames give 0.1
		/// seconds. Negative frame counts jog backward.
		/// </summary>
		public void StepOutput(int numFrames, int outputNum)
		{
			double framesPerSecond = m_Controller.TheApp.Settings.FrameRate;
			double jogSeconds = (1.0 / framesPerSecond) * numFrames;
			JogOutput(jogSeconds, outputNum);
		}

		/// <summary>
		/// position is seconds from the start of the current clip or playlist; speed is a
		/// multiplier clamped to [-2, 2] and sent as a percentage over 100. With a position in
		/// clips or playlist mode, the method returns after cueing. Otherwise only the speed part
		/// applies.
		/// </summary>
		public void PositionPlayOutput(double? position, double? speed, int index)
		{
			OutputModel output = theModel.Output(index);
			PlaybackController playa = theController.Playa(index);

			if(position.HasValue)
			{
				if(output.ActiveMode == OutputModel.Mode.eClips || output.ActiveMode == OutputModel.Mode.ePlaylist)
				{
					// The default of 0/1 leaves the player paused. A player that is playing and
					// meant to be keeps its current speed across the recue.
					int speedNum = 0;
					int speedDem = 1;
					if(playa.IsPlaying() && playa.ShouldBePlaying)
					{
						playa.GetPlaySpeed(out speedNum, out speedDem);
					}

					// Recue goes back to the start, so the position is applied as a forward jog
					// from there. A position of 0 stays at the start.
					playa.Recue(true);

					if(position.Value > 0)
					{
						playa.Jog(position.Value, false);
					}

					if(speed.HasValue)
					{
						// Speed 0.5 becomes 50/100. Speed 3.0 is clamped to 2.0 and becomes
						// 200/100. Speed 0 leaves the player paused unless it was already playing.
						speedNum = (int)(Math.Min(2.0, Math.Max(-2.0, speed.Value)) * 100.0);
						speedDem = 100;
					}

					if(speedNum != 0)
					{
						playa.SetPlaySpeed(speedNum, speedDem);
						playa.Play(false);
					}

					return;
				}
			}

			if(speed.HasValue)
			{
				// A live output accepts only speeds below 1.0, and only while recording, by
				// switching to delayed mode. Any other speed leaves live output untouched.
				if(output.ActiveMode == OutputModel.Mode.eLive)
				{
					if(!theModel.Recording || speed.Value >= 1.0)
					{
						return;
					}

					output.ActiveMode = OutputModel.Mode.eDelayed;
				}

				// Same clamping as above. A zero speed stops the player instead of setting speed
				// 0.
				int speedPercent = (int)(Math.Min(2.0, Math.Max(-2.0, speed.Value)) * 100.0);
				if(speedPercent != 0)
				{
					playa.SetPlaySpeed(speedPercent, 100);
					playa.Play(false);
				}
				else
				{
					playa.Stop();
				}
			}
		}

		/// <summary>
		/// Moves by distance items on the output. Playlists use the player's Skip. Clip lists step
		/// through either the output's clip list or, when the search tab is checked for that
		/// output, the search results view. A zero distance or a missing window does nothing.
		/// </summary>
		public void SkipOutput(int distance, int outputIndex)
		{
			if(theWindow == null || distance == 0)
			{
				return;
			}

			OutputModel output = theModel.Output(outputIndex);
			PlaybackController playa = theController.Playa(outputIndex);
			if(output.ActiveMode == OutputModel.Mode.ePlaylist)
			{
				playa.Skip(distance);
			}
			else if(output.ActiveMode == OutputModel.Mode.eClips)
			{
				// Captured before Stop, so the new clip resumes playing only if playback was
				// active.
				bool shouldPlay = playa.IsPlaying() && playa.ShouldBePlaying;

				if(!theWindow.IsSearchTabChecked[outputIndex])
				{
					Clip currentClip = null;
					int angle;
					// Position of the clip currently flagged on this output; the move is relative
					// to it.
					int changedAt = FindClipOnOutput(output.Clips, outputIndex, out currentClip, out angle);

					if(currentClip == null)
					{
						return;
					}

					playa.Stop();

					// Stepping back by one while 3 or more seconds into the clip restarts the
					// current clip instead of going to the previous one. With InTC 10.0 and the
					// HUD at 14.2, 4.2 seconds have passed, so the clip restarts. At 12.0 the
					// output moves to the previous clip.
					if(-1 == distance && output.HUD.CurrentItemTimecode - currentClip.InTC >= 3.0)
					{
						if(currentClip.IsNative)
						{
							playa.RenderClipAndSeek(currentClip, angle, currentClip.InTC);
						}
						else
						{
							playa.RenderClip(currentClip, angle);
						}

						if(shouldPlay)
						{
							playa.Play(false);
						}

						theWindow.SelectClip(currentClip, angle >= 0 ? angle : 0, outputIndex);
						return;
					}

					// A move past either end is ignored, leaving the player stopped on the current
					// clip.
					changedAt += distance;
					if(0 <= changedAt && changedAt < output.Clips.Count)
					{
						Clip clip = output.Clips[changedAt];
						// Native clips need a camera angle of at least 0, and non-native clips
						// always render with -1. SelectClip still receives 0 in the non-native
						// case.
						if(clip.IsNative && angle < 0)
						{
							angle = 0;
						}
						else if(!clip.IsNative)
						{
							angle = -1;
						}

						playa.RenderClip(clip, angle);

						if(shouldPlay)
						{
							playa.Play(false);
						}

						theWindow.SelectClip(clip, angle >= 0 ? angle : 0, outputIndex);
					}
				}
				else
				{
					// Search results come from a composite collection. Its default view supplies
					// the displayed order used for stepping.
					CompositeCollectionEx<ClipsModel, Clip> searchClips = theWindow.GetSearchCollection(outputIndex);
					if(searchClips == null)
					{
						return;
					}

					playa.Stop();

					ICollectionView searchClipsView = CollectionViewSource.GetDefaultView(searchClips);
					if(searchClipsView == null)
					{
						return;
					}

					int angle;
					Clip currentClip = FindSearchClipOnOutput(searchClips, outputIndex, out angle);

					if(currentClip == null)
					{
						return;
					}

					if(-1 == distance && output.HUD.CurrentItemTimecode - currentClip.InTC >= 3.0)
					{
						if(currentClip.IsNative)
						{
							playa.RenderClipAndSeek(currentClip, angle, currentClip.InTC);
						}
						else
						{
							playa.RenderClip(currentClip, angle);
						}

						if(shouldPlay)
						{
							playa.Play(false);
						}

						theWindow.SelectClip(currentClip, angle >= 0 ? angle : 0, outputIndex);
						return;
					}

					// The view position gives the current clip's place in the displayed order. A
					// move past either end, whether it fails or throws, lands on the last or first
					// item instead.
					bool isValidPos = searchClipsView.MoveCurrentTo(currentClip);
					if(isValidPos)
					{
						int currentPos = searchClipsView.CurrentPosition;
						currentPos += distance;

						try
						{
							isValidPos = false;
							isValidPos = searchClipsView.MoveCurrentToPosition(currentPos);
						}
						catch
						{
						}

						if(!isValidPos)
						{
							if(distance > 0)
							{
								searchClipsView.MoveCurrentToLast();
							}
							else
							{
								searchClipsView.MoveCurrentToFirst();
							}
						}

						Clip clip = searchClipsView.CurrentItem as Clip;
						if(clip != null)
						{
							if(clip.IsNative && angle < 0)
							{
								angle = 0;
							}
							else if(!clip.IsNative)
							{
								angle = -1;
							}

							playa.RenderClip(clip, angle);

							if(shouldPlay)
							{
								playa.Play(false);
							}

							theWindow.SelectClip(clip, angle >= 0 ? angle : 0, outputIndex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of the first clip in model that reports itself on outputNum, or -1.
		/// For a native clip the angle is the current camera of the output's project player, at
		/// least 0. For a non-native clip it stays -1.
		/// </summary>
		public int FindClipOnOutput(ClipsModel model, int outputNum, out Clip clipOnOutput, out int angle)
		{
			clipOnOutput = null;
			angle = -1;

			if(theController != null)
			{
				PlaybackController playa = theController.Playa(outputNum);

				for(int index = 0; index < model.Count; index++)
				{
					Clip clip = model[index];

					if(clip.IsOnOutput(outputNum))
					{
						clipOnOutput = clip;

						if(clip.IsNative)
						{
							ProjectPlayer player = playa.CurrentProject;
							if(player != null)
							{
								angle = player.CurrentCamera;
							}

							if(angle < 0)
							{
								angle = 0;
							}
						}

						return index;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Same search as FindClipOnOutput over any enumerable of clips, returning the clip instead
		/// of its index. Every element must be a Clip, or the foreach cast throws.
		/// </summary>
		public Clip FindSearchClipOnOutput(System.Collections.IEnumerable searchClips, int outputNum, out int angle)
		{
			angle = -1;
			if(theController != null)
			{
				PlaybackController playa = theController.Playa(outputNum);

				foreach(Clip currentClip in searchClips)
				{
					if(currentClip.IsOnOutput(outputNum))
					{
						if(currentClip.IsNative)
						{
							ProjectPlayer player = playa.CurrentProject;
							if(player != null)
							{
								angle = player.CurrentCamera;
							}

							if(angle < 0)
							{
								angle = 0;
							}
						}

						return currentClip;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Splits on spaces and dashes, so "3-12" or "3 12" give list 3 and item 12. A single token
		/// is read as a one-digit list followed by the item, so "312" gives list 3 and item 12. A
		/// lone "3" has no item and returns false. Both outputs stay -1 until parsing succeeds.
		/// </summary>
		public static bool ParseItemIdText(string text, out int listId, out int itemId)
		{
			listId = itemId = -1;
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			string listIndexStr = string.Empty;
			string itemIndexStr = string.Empty;

			string[] ary = text.Split(new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
			if (ary.Length > 1)
			{
				listIndexStr = ary[0];
				itemIndexStr = ary[1];
			}
			else if (ary.Length == 1)
			{
				listIndexStr = ary[0].Substring(0, 1);
				
				if(ary[0].Length > 1)
				{
					itemIndexStr = ary[0].Substring(1);
				}
			}

			return int.TryParse(listIndexStr, out listId) && int.TryParse(itemIndexStr, out itemId);
		}

		/// <summary>
		/// Accepts the same text forms as ParseItemIdText, but the second number is matched against
		/// Clip.ID, not against position. Succeeds only for a list in range and a clip whose ID
		/// matches; the first match wins.
		/// </summary>
		public bool FindClipWithID(string text, out int listIndex, out int clipIndex)
		{
			listIndex = clipIndex = -1;
			if (m_Model == null)
				return false;

			if (!string.IsNullOrEmpty(text))
			{
				string listIndexStr = string.Empty;
				string clipIndexStr = string.Empty;

				string[] ary = text.Split(new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
				if (ary != null && ary.Length > 1)
				{
					listIndexStr = ary[0];
					clipIndexStr = ary[1];
				}
				else if (ary != null && ary.Length == 1)
				{
					listIndexStr = ary[0].Substring(0, 1);
					if (ary[0].Length > 1)
					{
						clipIndexStr = ary[0].Substring(1, ary[0].Length - 1);
					}
				}

				int tempInt = -1;
				if (!int.TryParse(listIndexStr, out tempInt) || tempInt < 0 || tempInt >= m_Model.Clips.Count)
				{
					return false;
				}
				else
				{
					listIndex = tempInt;
					if (string.IsNullOrEmpty(clipIndexStr) || !int.TryParse(clipIndexStr, out tempInt) || tempInt < 0)
					{
						return false;
					}
					else
					{
						ClipsModel newModel = m_Model.Clips[listIndex];
						for (int index = 0; index < newModel.Count; index++)
						{
							if (newModel[index].ID == tempInt)
							{
								clipIndex = index;
								break;
							}
						}
					}
				}
			}
			return listIndex >= 0 && clipIndex >= 0;
		}

		/// <summary>
		/// Like the two-value overload, but leading and trailing 'C' or 'c' are stripped and an
		/// optional third token is a 1-based camera. "C2-15-3" gives list 2, the clip with ID 15
		/// and camera 3. camera stays 1 when missing or outside 0..NumInputs.
		/// </summary>
		public bool FindClipWithID(string text, out int listIndex, out int clipIndex, out int camera)
		{
			listIndex = clipIndex = -1;
			camera = 1;
			if (m_Model == null)
				return false;

			string theString = text.Trim(new char[] { 'C', 'c' });

			if (!string.IsNullOrEmpty(theString))
			{
				string listIndexStr = string.Empty;
				string clipIndexStr = string.Empty;
				string cameraIndexStr = string.Empty;

				string[] ary = theString.Split(new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
				if (ary != null && ary.Length > 2)
				{
					listIndexStr = ary[0];
					clipIndexStr = ary[1];
					cameraIndexStr = ary[2];
				}
				else if (ary != null && ary.Length > 1)
				{
					listIndexStr = ary[0];
					clipIndexStr = ary[1];
				}
				else if (ary != null && ary.Length == 1)
				{
					listIndexStr = ary[0].Substring(0, 1);
					if (ary[0].Length > 1)
					{
						clipIndexStr = ary[0].Substring(1, ary[0].Length - 1);
					}
				}

				int tempInt = -1;
				if (!int.TryParse(listIndexStr, out tempInt) || tempInt < 0 || tempInt >= m_Model.Clips.Count)
				{
					return false;
				}
				else
				{
					listIndex = tempInt;
					if (string.IsNullOrEmpty(clipIndexStr) || !int.TryParse(clipIndexStr, out tempInt) || tempInt < 0)
					{
						return false;
					}
					else
					{
						ClipsModel newModel = m_Model.Clips[listIndex];
						for (int index = 0; index < newModel.Count; index++)
						{
							if (newModel[index].ID == tempInt)
							{
								clipIndex = index;
								break;
							}
						}
					}

					if (!string.IsNullOrEmpty(cameraIndexStr) && int.TryParse(cameraIndexStr, out tempInt))
					{
						if (tempInt >= 0 && tempInt <= m_Model.NumInputs)
						{
							camera = tempInt;
						}
					}
				}
			}
			return listIndex >= 0 && clipIndex >= 0;
		}

		/// <summary>
		/// Accepts "P &lt;name&gt; &lt;index&gt;" with three or more tokens. A single token such as
		/// "PAbc2" is also read: the first character is dropped, the last character is the index
		/// and the middle is the name ("Abc", 2). Returns true only for an index below the playlist
		/// count and a non-empty name.
		/// </summary>
		public bool FindPlaylistWithID(string text, out int listIndex, out string playlistName)
		{
			listIndex = -1;
			playlistName = string.Empty;
			if (m_Model == null)
				return false;

			if (!string.IsNullOrEmpty(text))
			{
				string playlistNameStr = string.Empty;
				string playlistIndexStr = string.Empty;

				string[] ary = text.Split(new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
				if (ary != null && ary.Length > 2)
				{
					if (!ary[0].StartsWith("P", StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}

					playlistNameStr = ary[1];
					playlistIndexStr = ary[2];
				}
				else
				{
					playlistNameStr = ary[0].Substring(1, ary[0].Length - 2);
					playlistIndexStr = ary[0].Substring(ary[0].Length - 1);
				}

				int tempInt = -1;
				if (!int.TryParse(playlistIndexStr, out tempInt) || tempInt < 0 || tempInt >= m_Model.Playlists.Count)
				{
					return false;
				}
				else
				{
					listIndex = tempInt;
					if (!string.IsNullOrEmpty(playlistNameStr))
					{
						playlistName = playlistNameStr;
					}
				}
			}
			return listIndex >= 0 && !string.IsNullOrEmpty(playlistName);
		}

		/// <summary>
		/// Accepts "1-4" or "14" style text: list 1, item position 4. The loop only confirms the
		/// position is below the playlist's item count, so itemPos equals the parsed number when it
		/// is in range.
		/// </summary>
		public bool FindPlaylistWithID(string text, out int listIndex, out int itemPos)
		{
			listIndex = itemPos = -1;
			if (m_Model == null)
				return false;

			if (!string.IsNullOrEmpty(text))
			{
				string listIndexStr = string.Empty;
				string itemPosIndexStr = string.Empty;

				string[] ary = text.Split(new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
				if (ary != null && ary.Length > 1)
				{
					listIndexStr = ary[0];
					itemPosIndexStr = ary[1];
				}
				else if (ary != null && ary.Length == 1)
				{
					listIndexStr = ary[0].Substring(0, 1);

					if (ary[0].Length > 1)
					{
						itemPosIndexStr = ary[0].Substring(1, ary[0].Length - 1);
					}
				}

				int tempInt = -1;
				if (!int.TryParse(listIndexStr, out tempInt) || tempInt < 0 || tempInt >= m_Model.Playlists.Count)
				{
					return false;
				}
				else
				{
					listIndex = tempInt;
					if (string.IsNullOrEmpty(itemPosIndexStr) || !int.TryParse(itemPosIndexStr, out tempInt) || tempInt < 0)
					{
						return false;
					}
					else
					{
						PlaylistModel plModel = m_Model.Playlists[listIndex];
						for (int index = 0; index < plModel.Count; index++)
						{
							if (index == tempInt)
							{
								itemPos = index;
								break;
							}
						}
					}
				}
			}
			return listIndex >= 0 && itemPos >= 0;
		}

		/// <summary>
		/// Strips leading and trailing 'D' or 'd'. Two tokens give list index and camera ("D2-1").
		/// A single token such as "23" takes the list from all but the last character ("2") and the
		/// camera from the second character on ("3"). The list must be below querylistCount and the
		/// camera below NumInputs, so the camera is 0-based here.
		/// </summary>
		public bool FindDelayedTCWithIndex(string text, out int listIndex, out int camera, int querylistCount)
		{
			listIndex = -1;
			camera = 1;

			if (m_Model == null)
			{
				return false;
			}

			string theString = text.Trim(new char[] { 'D', 'd' });

			if (!string.IsNullOrEmpty(text))
			{
				string listIndexStr = string.Empty;
				string cameraIndexStr = string.Empty;

				string[] numberParts = theString.Split(new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
				if (numberParts != null && numberParts.Length > 1)
				{
					listIndexStr = numberParts[0];
					cameraIndexStr = numberParts[1];
				}
				else
				{
					listIndexStr = numberParts[0].Substring(0, numberParts[0].Length - 1);
					cameraIndexStr = numberParts[0].Substring(1);
				}

				int tempInt = -1;

				if (!int.TryParse(listIndexStr, out tempInt) || tempInt < 0 || tempInt >= querylistCount) // Not valid delayed timecode object input
				{
					return false;
				}

				listIndex = tempInt;

				if (string.IsNullOrEmpty(cameraIndexStr) || !int.TryParse(cameraIndexStr, out tempInt) || tempInt < 0 || tempInt >= m_Model.NumInputs) // Not valid camera input for delayed timecode object
				{
					return false;
				}

				camera = tempInt;
			}

			return listIndex >= 0;
		}

		/// <summary>
		/// Builds a playlist item for one camera of a clip and appends it. Non-native clips always
		/// use input 0. A file-backed clip is added only for input 0; a recorded clip uses its
		/// track and the given input, with that input's alias as the name. Returns true when an
		/// item was added.
		/// </summary>
		public bool AddToPlaylist(Clip clip, int input, PlaylistModel playlist)
		{
			if(!clip.IsNative)
			{
				input = 0;
			}

			PlayListItem item = null;

			string id = ""; 

			// A clip with a negative ID gets the localized imported-item label. Other clips get an
			// ID formatted by the event-ID converter with a 1-based input.
			if (clip.ID < 0)
			{
				id = (m_Window.Resources["txt_ImportedPlaylistID"]) as string;
			}
			else
			{
				id = (string)Convert_EventIDToString.Instance.Convert(clip.ID, typeof(string), input + 1, null);
			}
			
			if(!string.IsNullOrEmpty(clip.FilePath))
			{
				if(input == 0)
				{
					item = new PlayListItem(clip.FilePath, clip.FrameRate,
											id, clip.Aliases[0],
											clip.StartTC, clip.EndTC,
											clip.InTC, clip.OutTC);
				}
			}
			else
			{
					item = new PlayListItem(clip.TrackNo, input, clip.FrameRate,
											id, clip.Aliases[input],
											clip.StartTC, clip.EndTC,
											clip.InTC, clip.OutTC);
			}

			if(item != null)
			{
				item.AudioEnabled = clip.AudioEnabled;
				item.AudioVolume = clip.AudioLevel;
				playlist.Add(item);
				return true; 
			}

			return false;
		}

		/// <summary>
		/// Playlist XML yields one item per loadable playlist_item element. Clip XML is routed
		/// through AddToPlaylist with input 0, so each clip contributes at most its first camera.
		/// </summary>
		public void LoadAmpXml(XElement my_xml, PlaylistModel playlist, bool isPlaylistXml)
		{
			if(isPlaylistXml)
			{
				foreach(var e in my_xml.Elements("playlist_item"))
				{
					if(e.Name != "playlist_item")
					{
						continue;
					}

					PlayListItem item = PlayListItem.Load(e);
					if(item != null)
					{
						playlist.Add(item);
					}
				}
			}
			else
			{
				foreach(var e in my_xml.Elements("clip"))
				{
					Clip clip = Clip.Load(e);
					if (clip != null)
						AddToPlaylist(clip, 0, playlist);
				}
			}
		}

		/// <summary>
		/// Resolves each "list-clip[-camera]" ID, then either appends copies to clip list pos or
		/// adds playlist items for the parsed camera. Unresolved IDs are skipped without notice.
		/// </summary>
		public void CopyToClipsWithID(int pos, string[] clipsIDs, bool isPlaylist)
		{
			List<Clip> selectedClips = new List<Clip>();
			List<int> cameraCount = new List<int>();

			int listIndex = -1;
			int clipIndex;
			int cameraAngle = -1;

			foreach (string clipID in clipsIDs)
			{
				if (FindClipWithID(clipID, out listIndex, out clipIndex, out cameraAngle))
				{
					Clip clip = m_Model.Clips[listIndex][clipIndex];
					selectedClips.Add(clip);
					cameraCount.Add(cameraAngle);
				}
			}

			// Copies go to the end of the list. ReSyncID then renumbers from the first inserted
			// position for the number of clips added.
			if (!isPlaylist)
			{
				ClipsModel clips = m_Model.Clips[pos];
				int insertIndex = clips.Count;
				int firstInsert = insertIndex;
				foreach (var clip in selectedClips)
				{
					Clip theClip = new Clip(clip);
					clips.Insert(insertIndex++, theClip);
				}
				clips.ReSyncID(firstInsert, selectedClips.Count);
			}
			else
			{
				PlaylistModel playlist = m_Model.Playlists[pos];

				// Camera numbers from FindClipWithID are 1-based and default to 1, so subtracting
				// one gives input 0 when no camera was given.
				for (int i = 0; cameraCount.Count == selectedClips.Count && i < selectedClips.Count; i++)
				{
					AddToPlaylist(selectedClips[i], cameraCount[i] - 1, playlist);
				}
			}
		}

		/// <summary>
		/// Appends new copies of each resolved playlist item to playlist pos, so source and
		/// destination do not share item instances. Items without a file path are rebuilt from
		/// their recorded track and input.
		/// </summary>
		public void CopyToPlaylistWithID(int pos, string[] playlistIDs)
		{
			List<PlayListItem> playlist = new List<PlayListItem>();

			int listIndex = -1;
			int clipIndex = -1;
			foreach (string playlistID in playlistIDs)
			{
				if (FindPlaylistWithID(playlistID, out listIndex, out clipIndex))
				{
					PlayListItem item = m_Model.Playlists[listIndex][clipIndex];
					playlist.Add(item);
				}
			}

			PlaylistModel destList = m_Model.Playlists[pos];

			int insertPos = destList.Count;
			foreach (var item in playlist)
			{
				PlayListItem pItem = null;
				if (item.FilePath != null)
				{
					pItem = new PlayListItem(item.FilePath, item.FrameRate,
											 item.ID, item.Name,
											 item.StartTimecode, item.EndTimecode,
											 item.InTimecode, item.OutTimecode);
				}
				else
				{
					pItem = new PlayListItem(item.RecordedDesc.m_track_no, item.RecordedDesc.m_input_no, item.FrameRate,
											 item.ID, item.Name,
											 item.StartTimecode, item.EndTimecode,
											 item.InTimecode, item.OutTimecode);
				}

				pItem.AudioEnabled = item.AudioEnabled;
				pItem.AudioVolume = item.AudioVolume;

				pItem.Speed = item.Speed;
				pItem.UseTransition = item.UseTransition;
				pItem.TransitionDuration = item.TransitionDuration;
				pItem.TransitionName = item.TransitionName;
				pItem.TransitionEffectPath = item.TransitionEffectPath;
				pItem.EffectAudioFilePath = item.EffectAudioFilePath;
				pItem.EffectReverseAudioFilePath = item.EffectReverseAudioFilePath;
				pItem.TransitionDefaultLength = item.TransitionDefaultLength;
				pItem.TransitionMultiplier = item.TransitionMultiplier;
				pItem.TransitionReverse = item.TransitionReverse;

				destList.Insert(insertPos++, pItem);
			}
		}

		/// <summary>
		/// Joins with '|', the same separator the import shortcuts split on. Every element must be
		/// a string, or Cast throws.
		/// </summary>
		public string JoinStringWithDelimeter(ArrayList paths)
		{
			return String.Join("|", paths.Cast<string>().ToArray());
		}

		/// <summary>
		/// Chooses the importer by extension. .xlsx goes to the spreadsheet reader only when the
		/// tags_excel feature flag is on; otherwise a notification is shown. .zip is read as a tag
		/// archive only when EnableTagging2023 is on. Everything else is parsed as CSV.
		/// </summary>
		public void ReadTagsFromFile(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				NotificationSystem.Instance.AddMessage("Tags import requires a filename.");
				return;
			}

			if (!File.Exists(filename))
			{
				NotificationSystem.Instance.AddMessage(string.Format("Tags import failed. File does not exist: {0}", filename));
				return;
			}

			string extension = Path.GetExtension(filename);

			// Contains on the lowered extension matches ".xlsx" and ".zip" regardless of case.
			bool isExcelFile = !string.IsNullOrEmpty(extension) && extension.ToLower().Contains("xlsx");
			bool isZipFile = !string.IsNullOrEmpty(extension) && extension.ToLower().Contains("zip");

			if (_supportsExcelTags)
			{
				if (isExcelFile)
				{
					ReadTagsFromExcel(filename);
				}
				else if (theWindow.EnableTagging2023 && isZipFile)
				{
					using (ZipArchive archive = ZipFile.Open(filename, ZipArchiveMode.Read))
					{
						foreach (var entry in archive.Entries)
						{
							// Only entries named after the archive itself are read: "tags.zip"
							// uses "tags.csv" for content and "tags.json" for styles. Names are
							// compared case-insensitively on the full entry path, so files in
							// subfolders are ignored.
							if (entry.FullName.Equals(Path.GetFileNameWithoutExtension(filename) + ".csv", StringComparison.OrdinalIgnoreCase))
							{
								using (Stream stream = entry.Open())
								{
									ReadTagsFromCsv(null, stream);
								}
							}
							else if (entry.FullName.Equals(Path.GetFileNameWithoutExtension(filename) + ".json", StringComparison.OrdinalIgnoreCase))
							{
								using (Stream stream = entry.Open())
								{
									using (StreamReader reader = new StreamReader(stream))
									{
										ReadTagStyles(reader.ReadToEnd());
									}
								}
							}
						}
					}
				}
				else
				{
					ReadTagsFromCsv(filename);
				}
			}
			else if (isExcelFile)
			{
				NotificationSystem.Instance.AddMessage("Tags import: .xlsx file format not supported.");
			}
			else if (theWindow.EnableTagging2023 && isZipFile)
			{
				using (ZipArchive archive = ZipFile.Open(filename, ZipArchiveMode.Read))
				{
					foreach (var entry in archive.Entries)
					{
						if (entry.FullName.Equals(Path.GetFileNameWithoutExtension(filename) + ".csv", StringComparison.OrdinalIgnoreCase))
						{
							using (Stream stream = entry.Open())
							{
								ReadTagsFromCsv(null, stream);
							}
						}
						else if (entry.FullName.Equals(Path.GetFileNameWithoutExtension(filename) + ".json", StringComparison.OrdinalIgnoreCase))
						{
							using (Stream stream = entry.Open())
							{
								using (StreamReader reader = new StreamReader(stream))
								{
									ReadTagStyles(reader.ReadToEnd());
								}
							}
						}
					}
				}
			}
			else
			{
				ReadTagsFromCsv(filename);
			}
		}

		/// <summary>
		/// Reads comma-separated rows, skipping lines that start with '#'. tabCount tracks which
		/// tag tab receives the next row, wrapping modulo the number of tabs. Each row is applied
		/// through InvokeIfNecessary so model changes happen on the UI thread.
		/// </summary>
		private void ReadTagsFromCsvHelper(Microsoft.VisualBasic.FileIO.TextFieldParser parser)
		{
			int tabCount = 0;
			parser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
			parser.CommentTokens = new string[] { "#" };
			parser.Delimiters = new string[] { "," };
			while (!parser.EndOfData)
			{
				string[] fields = parser.ReadFields();
				if (fields == null)
				{
					break;
				}

				NetUtilities.InvokeIfNecessary(() =>
				{
					int TagsListIndex = tabCount % m_Model.TagsCollection.Count;
					Tags curTag = m_Window.CurrentTag;
					curTag = m_Model.TagsCollection[TagsListIndex];

					string name = fields[0];
					int fieldLength = fields.Length - 1;
					// Rows of up to ten values use the grid layout: a numeric first field is a row
					// number, and a non-numeric one names the current tab. Rows with more than ten
					// values carry a whole tab in one line, name first.
					if (fieldLength <= 10)
					{
						if (fieldLength < 10)
						{
							fieldLength = 10;
						}

						int tempInt = 0;
						if (Int32.TryParse(name, out tempInt))
						{
							// Row n writes its values starting at item n * 10, because fieldLength
							// is padded to 10. Row 2 with three values fills items 20, 21 and 22.
							int index = tempInt * fieldLength;
							for (int i = 0; i < fields.Length - 1; i++)
							{
								curTag[index++].Name = fields[i + 1];
							}

							if (index == fieldLength)
							{
								tempInt++;
							}
							// A row numbered 9, the tenth row, completes the tab and advances to
							// the next one.
							if (tempInt == fieldLength - 1)
							{
								tabCount++;
							}
						}
						else
						{
							curTag.Name = (!string.IsNullOrEmpty(name)) ? name : "UNTITLED";
						}
					}
					else
					{
						bool curTagChanged = false;

						if(m_Window.EnableTagging2023)
						{
							// In 2023 mode the tab grows to hold every value in the row. Otherwise
							// values beyond its size are dropped.
							while(curTag.Count < fields.Length - 1)
							{
								curTag.Add(new TagItem(string.Empty, curTag.Count));
								curTagChanged = true;
							}
						}

						for (int i = 0; i < curTag.Count && i + 1 < fields.Length; i++)
						{
							curTag[i].Name = fields[i + 1];
						}

						if (curTag.Count >= fields.Length - 1)
						{
							tabCount++;
						}

						// Pads the tab to a multiple of ten and to at least 100 items: 123 items
						// become 130, and 40 become 100.
						while (curTag.Count % 10 > 0 || curTag.Count < 100)
						{
							curTag.Add(new TagItem(string.Empty, curTag.Count));
							curTagChanged = true;
						}

						if (curTagChanged)
						{
							curTag.TriggerTagsCollectionUpdated();
						}
						
						curTag.Name = (!string.IsNullOrEmpty(name)) ? name : "UNTITLED";
					}

					// When every tab has been filled and more rows remain, a new tab is added so
					// the next row lands there. It is sized to Tags.MinTags in 2023 mode and
					// created with -1 otherwise.
					if (tabCount > m_Model.TagsCollection.Count - 1 && !parser.EndOfData)
					{
						if (theWindow.EnableTagging2023)
						{
							m_Model.AddNewTagsList(Tags.MinTags);
						}
						else
						{
							m_Model.AddNewTagsList(-1);
						}
					}
				});
			}
		}

		/// <summary>
		/// A non-empty filename is parsed directly; otherwise the stream is parsed, as for zip
		/// entries. Any exception from parsing becomes a single notification.
		/// </summary>
		private void ReadTagsFromCsv(string filename, Stream fileStream = null)
		{
			try
			{
				if (!string.IsNullOrEmpty(filename))
				{
					using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(filename))
					{
						ReadTagsFromCsvHelper(parser);
					}
				}
				else
				{
					using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(fileStream))
					{
						ReadTagsFromCsvHelper(parser);
					}
				}
			}
			catch
			{
				NotificationSystem.Instance.AddMessage("Failed to import (.csv) file");
			}
		}

		/// <summary>
		/// Deserializes a JSON array of arrays of TagData, one inner array per tag table, and
		/// applies the styles on the dispatcher. Parse failures are reported here; failures while
		/// styling are reported from inside the dispatched action.
		/// </summary>
		private void ReadTagStyles(string text)
		{
			try
			{
				if (string.IsNullOrEmpty(text))
				{
					return;
				}

				List<List<MainWindow.TagData>> tagStyles = null;

				tagStyles = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<MainWindow.TagData>>>(text);

				if (tagStyles != null)
				{
					m_Window.Dispatcher.BeginInvoke(new Action(() =>
					{
						try
						{

						// The grid is pointed at an empty table while cells are restyled, then
						// rebound to the current tab's table afterward.
						m_Window.TagsDataGrid.ItemsSource = new DataTable("TempTable").DefaultView;

						for (int tableIndex = 0; tableIndex < tagStyles.Count && tableIndex < m_Window.TagsDataTables.Count; tableIndex++)
						{
							for (int tagsIndex = 0; 

								// tag content index is referenced as an index into the tag properties referenced by tag styles, which have a fixed number of columns; this needs to be limited
								// to remain within those bounds. the other two checks are standard bounds checking for corresponding list iterations.
								tagsIndex < tagStyles[tableIndex].Count && tagsIndex < m_Window.TagsDataTables[tableIndex].Rows.Count * Tags.NO_TAGS_COL; 
								
								tagsIndex++)
							{
								MainWindow.TagData tag = tagStyles[tableIndex][tagsIndex];
								// Flat index i maps to row i / NO_TAGS_COL and column i %
								// NO_TAGS_COL. With N columns, index 2N + 3 is row 2, column 3.
								MainWindow.TagData uiTag = m_Window.TagsDataTables[tableIndex].Rows[tagsIndex / Tags.NO_TAGS_COL].ItemArray[tagsIndex % Tags.NO_TAGS_COL] as MainWindow.TagData;

								if (uiTag != null)
								{
									if (tagsIndex < Tags.NO_TAGS_COL)
									{
										// Only entries in the first row set column widths. They
										// are stored as star sizes per table and applied to the
										// grid below.
										MainWindow.TagsDataGridColumnWidthInfo[tableIndex][tagsIndex] = new DataGridLength(tag.ColumnWidthForCerial, DataGridLengthUnitType.Star);
									}

									uiTag.TextColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(tag.TextColorStr));
									uiTag.BgColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(tag.BgColorStr));
									uiTag.TextDecoration = tag.Underline ? TextDecorations.Underline : new TextDecorationCollection();
									uiTag.FontSize = tag.FontSize;
									uiTag.FontStyle = tag.FontStyle;
									uiTag.FontWeight = tag.FontWeight;
									uiTag.Height = tag.Height;
									uiTag.HorizontalTextAlignment = tag.HorizontalTextAlignment;
									uiTag.VerticalTextAlignment = tag.VerticalTextAlignment;
								}
							}
						}

						// Rebinds the grid to the table of the tab currently shown, then restores
						// that table's saved column widths, up to the grid's column count.
						int tableToRender = m_Model.TagsCollection.IndexOf(m_Window.CurrentTag);
						m_Window.TagsDataGrid.ItemsSource = m_Window.TagsDataTables[tableToRender].DefaultView;

						if (m_Model != null)
						{
							if (tableToRender >= 0 && tableToRender < MainWindow.TagsDataGridColumnWidthInfo.Count)
							{
								for (int colIndex = 0; colIndex < Tags.NO_TAGS_COL && colIndex < MainWindow.TagsDataGridColumnWidthInfo[tableToRender].Length && colIndex < m_Window.TagsDataGrid.Columns.Count; colIndex++)
								{
									m_Window.TagsDataGrid.Columns[colIndex].Width = MainWindow.TagsDataGridColumnWidthInfo[tableToRender][colIndex];
								}
							}
						}
						}
						catch
						{
							NotificationSystem.Instance.AddMessage("Failed to import (.json) file");
						}
					}));
				}
			}
			catch
			{
				NotificationSystem.Instance.AddMessage("Failed to import (.json) file");
			}
		}

		/// <summary>
		/// Reads each worksheet into a detached Tags list named after its sheet, then merges the
		/// lists into the model on the UI thread. The file is opened read-only with ReadWrite
		/// sharing, so a spreadsheet still open elsewhere can be read.
		/// </summary>
		private void ReadTagsFromExcel(string filename)
		{
			if (!_supportsExcelTags)
			{
				return;
			}

			if (m_Model == null)
			{
				return;
			}

			if (!File.Exists(filename))
			{
				NotificationSystem.Instance.AddMessage(string.Format("File not found: {0}", filename));
				return;
			}

			try
			{
				List<Tags> newTags = new List<Tags>();

				DocumentFormat.OpenXml.Spreadsheet.Sheets orderedSheets = null;

				using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					using (SpreadsheetDocument package = SpreadsheetDocument.Open(fileStream, false))
					{
						WorkbookPart workbookPart = package.WorkbookPart;
						// Text cells usually store an index into the shared string table. A
						// workbook without one leaves sst null, and such cells fall back to their
						// raw value.
						IEnumerable<SharedStringTablePart> sstParts = workbookPart.GetPartsOfType<SharedStringTablePart>();
						SharedStringTable sst = null;
						if (sstParts != null && sstParts.Count() > 0)
						{
							sst = sstParts.First().SharedStringTable;
						}

						orderedSheets = workbookPart.Workbook.Sheets;

						if (orderedSheets == null || orderedSheets.Count() == 0)
						{
							NotificationSystem.Instance.AddMessage("No sheets found in spreadsheet (.xlsx) file");
						}
						else
						{
							int sheetIndex = 0;
							foreach (WorksheetPart worksheetPart in workbookPart.WorksheetParts)
							{
								Worksheet worksheet = worksheetPart.Worksheet;
								if (worksheet == null)
								{
									continue;
								}

								var rows = worksheet.Descendants<Row>().ToList();
								// Cell count is rows × columns. In 2023 mode the last row's
								// 1-based RowIndex is used instead, so empty rows in between still
								// get slots. With only rows 1 and 5 present, this gives 5 ×
								// NO_TAGS_COL rather than 2 × NO_TAGS_COL.
								int totalCellCount = rows.Count * Tags.NO_TAGS_COL;

								if (m_Window.EnableTagging2023 && rows.Count > 0)
								{
									uint lastRowIndex = uint.Parse(rows[rows.Count - 1].RowIndex);
									if (lastRowIndex > 0)
									{
										int spreadSheetRecordedTagCount = (int)(lastRowIndex * Tags.NO_TAGS_COL);
										if (spreadSheetRecordedTagCount > 0)
										{
											totalCellCount = spreadSheetRecordedTagCount;
										}
									}
								}

								var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();
								// WorksheetParts are enumerated in package order. The sheet name
								// is found by matching the part's relationship ID against the
								// workbook's Sheet entries.
								string partRelationshipId = workbookPart.GetIdOfPart(worksheetPart);
								var sheet = sheets.FirstOrDefault(s => s.Id.HasValue &&s.Id.Value == partRelationshipId );

								Tags curTags = null;
								if (sheet != null)
								{
									curTags = new Tags(sheet.Name ?? "Untitled", sheetIndex, (m_Window.EnableTagging2023) ? totalCellCount : Tags.MinTags);
								}
								else
								{
									curTags = new Tags("Untitled", sheetIndex, (m_Window.EnableTagging2023) ? totalCellCount : Tags.MinTags);
								}
								
								sheetIndex++;
								curTags.Modified = true;
								List<Cell> cellList = new List<Cell>();

								if (m_Window.EnableTagging2023 && totalCellCount > curTags.Count)
								{
									for (int index = curTags.Count; index < totalCellCount; index++)
									{
										curTags.Add(new TagItem(string.Empty, index));
									}
								}

								foreach (Row row in rows)
								{
									if (row.Elements<Cell>().Count() > 0)
									{
										cellList.AddRange(row.Elements<Cell>());
									}
								}

								// Legacy mode reads a fixed number of rows, Tags.MinTags /
								// Tags.NO_TAGS_ROW. 2023 mode reads up to the last row index
								// present.
								int rowCount = (m_Window.EnableTagging2023) ? rows.Count : Tags.MinTags / Tags.NO_TAGS_ROW;

								if (m_Window.EnableTagging2023 && rows.Count > 0)
								{
									uint lastRowIndex = uint.Parse(rows[rows.Count - 1].RowIndex);
									if (lastRowIndex > 0)
									{
										rowCount = (int)lastRowIndex;
									}
								}

								for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
								{
									for (int colIndex = 0; colIndex < Tags.NO_TAGS_COL; colIndex++)
									{
										// The column index maps to a letter starting at A, and
										// rows are 1-based: colIndex 2, rowIndex 0 gives "C1".
										// Missing cells give empty names.
										string cellAddress = string.Format("{0}{1}", (char)('A' + colIndex), rowIndex + 1); // Row 1-based
										string value = string.Empty;
										Cell cell = cellList.Where(c => c.CellReference == cellAddress).FirstOrDefault();
										if (cell != null)
										{
											value = CellValueToString(sst, cell);

											if (value == null)
											{
												value = string.Empty;
											}
										}

										curTags[rowIndex * Tags.NO_TAGS_ROW + colIndex].Name = value;
									}
								}

								newTags.Add(curTags);
							}
						}
					}
				}

				// The merge runs only when at least one sheet was read. Sheets are matched to
				// extracted lists by name, in workbook order.
				if (newTags.Count > 0 && orderedSheets != null)
				{
					NetUtilities.InvokeIfNecessary(() =>
					{
						// The first tab is selected before the contents and counts of tabs change.
						m_Window.CurrentTag = m_Model.TagsCollection.First();

						if (m_Window.EnableTagging2023)
						{
							int xlsxIndex = 0;

							foreach (Sheet sheet in orderedSheets)
							{
								Tags extractedTag = newTags.FirstOrDefault(s => s.Name == sheet.Name);

								if (extractedTag != null)
								{
									// if applicable, load into existing tag table
									if (xlsxIndex < m_Model.TagsCollection.Count)
									{
										// The k-th matched sheet in workbook order overwrites tab
										// k, growing it when the sheet has more items. A sheet
										// whose name matches no extracted list does not advance
										// xlsxIndex.
										Tags toModifyTag = m_Model.TagsCollection[xlsxIndex];
										xlsxIndex++;

										bool curTagChanged = false;

										while (toModifyTag.Count < extractedTag.Count)
										{
											toModifyTag.Add(new TagItem(string.Empty, toModifyTag.Count));
											curTagChanged = true;
										}

										toModifyTag.Name = extractedTag.Name;
										for (int tagIndex = 0; tagIndex < toModifyTag.Count && tagIndex < extractedTag.Count; tagIndex++)
										{
											toModifyTag[tagIndex].Name = extractedTag[tagIndex].Name;
										}

										if (curTagChanged)
										{
											toModifyTag.TriggerTagsCollectionUpdated();
										}
									}
									// otherwise, create a new one
									else
									{
										xlsxIndex++;

										// prepad
										while (extractedTag.Count < Tags.MinTags)
										{
											extractedTag.Add(new TagItem(string.Empty, extractedTag.Count));
										}

										// Sheets beyond the existing tabs become new tabs, padded
										// to at least MinTags before creation.
										m_Model.AddNewTagsList(extractedTag.Count);
										Tags newTag = m_Model.TagsCollection[m_Model.TagsCollection.Count - 1];

										newTag.Name = extractedTag.Name;
										for (int tagIndex = 0; tagIndex < extractedTag.Count; tagIndex++)
										{
											newTag[tagIndex].Name = extractedTag[tagIndex].Name;
										}
									}
								}
							}
						}
						else
						{
							// Legacy mode resets the collection to exactly DEFAULT_NUM_TAG_TABS
							// tabs. It gives the first three tabs their localized default names
							// and clears every item before the spreadsheet data is copied in.
							while (m_Model.TagsCollection.Count > MainModel.DEFAULT_NUM_TAG_TABS)
							{
								m_Model.TagsCollection.Remove(m_Model.TagsCollection.Last());
							}

							while (m_Model.TagsCollection.Count < MainModel.DEFAULT_NUM_TAG_TABS)
							{
								m_Model.AddNewTagsList(-1);
							}

							List<string> defaultTagName = new List<string>();
							defaultTagName.Add(Application.Current.Resources["txt_DefaultTagsTabName1"] as string);
							defaultTagName.Add(Application.Current.Resources["txt_DefaultTagsTabName2"] as string);
							defaultTagName.Add(Application.Current.Resources["txt_DefaultTagsTabName3"] as string);

							// clears out defaults
							int defaultIndex = 0;

							foreach (Tags tag in m_Model.TagsCollection)
							{
								if (defaultIndex < defaultTagName.Count())
								{
									tag.Name = defaultTagName[defaultIndex];
								}

								foreach (TagItem t in tag)
								{
									t.Name = string.Empty;
								}

								defaultIndex++;
							}

							defaultIndex = 0;

							// replaces with data from spreadsheet
							foreach (Sheet sheet in orderedSheets)
							{
								// Each matched sheet fills the next tab in workbook order and is
								// removed from newTags. The loop below therefore handles only
								// lists whose names matched no sheet entry.
								Tags curTag = newTags.FirstOrDefault(s => s.Name == (string)sheet.Name);
								if (curTag != null)
								{
									if (defaultIndex < m_Model.TagsCollection.Count)
									{
										Tags temp = m_Model.TagsCollection[defaultIndex];
										temp.Name = curTag.Name;

										for (int index = 0; index < curTag.Count; index++)
										{
											// Items are replaced by the spreadsheet's TagItem
											// instances rather than renamed.
											temp[index] = curTag[index];
										}
									}
									else
									{
										m_Model.TagsCollection.Add(curTag);
									}

									newTags.Remove(curTag);
									defaultIndex++;
								}
							}

							foreach (Tags curTag in newTags)
							{
								if (defaultIndex < m_Model.TagsCollection.Count)
								{
									Tags temp = m_Model.TagsCollection[defaultIndex];
									temp.Name = curTag.Name;

									for (int index = 0; index < curTag.Count; index++)
									{
										temp[index] = curTag[index];
									}
								}
								else
								{
									m_Model.TagsCollection.Add(curTag);
								}

								defaultIndex++;
							}
						}
					});
				}
			}
			catch
			{
				NotificationSystem.Instance.AddMessage("Failed to import spreadsheet (.xlsx) file");
			}
		}

		/// <summary>
		/// Returns the cell's display text. Shared-string cells are looked up by index in the
		/// table, inline strings use their inner text, and anything else uses its raw value.
		/// Returns null when the cell has no value.
		/// </summary>
		private static string CellValueToString(SharedStringTable sst, Cell cell)
		{
			if (cell == null)
			{
				return null;
			}

			if (cell.DataType != null && cell.DataType == CellValues.SharedString && sst != null)
			{
				int index = int.Parse(cell.CellValue.Text);
				return sst.ChildElements[index].InnerText;
			}
			else if (cell.DataType != null && cell.DataType == CellValues.InlineString)
			{
				return cell.InnerText;
			}
			else if (cell.CellValue != null)
			{
				return cell.CellValue.Text;
			}

			return null;
		}

		/// <summary>
		/// Records a paste into the active data grid for undo; composite grids are skipped. undoPos
		/// gets each added item's current index in the current clip or playlist model (-1 if
		/// absent). syncPos is passed through unchanged.
		/// </summary>
		public void AddToUndoList(int syncPos, List<Clip> clipsAdded, List<PlayListItem> playlistItems, bool isPlaylistItem)
		{
			// Get active datagrid
			// ISearchComposite, TagSearch, PlaylistDataGrid, UsbDataGrid, ClipsDataGrid
			ReplayDataGrid datagrid = m_Window.GetActiveDataGrid();

			if (datagrid == null)
			{
				return;
			}

			// Composite datagrids excluded from undo/redo
			//   ISearchComposite, TagSearch, PlaylistDataGrid, UsbDataGrid
			if (datagrid.UsingCompositeCollection)
			{
				return;
			}

			List<int> undoPos = new List<int>();
			List<SerializedClipItemHolder> undoList = new List<SerializedClipItemHolder>();
			// The same holder serves as both the undo snapshot in undoList and the redo model.
			SerializedClipItemHolder redoModel = isPlaylistItem ? new SerializedClipItemHolder(m_Window.GetCurrentPlaylistModel()) : new SerializedClipItemHolder(m_Window.GetCurrentClipsModel());

			if (redoModel == null)
			{
				return;
			}

			if (!isPlaylistItem)
			{
				undoList.Add(redoModel);

				foreach (Clip clip in clipsAdded)
				{
					ClipsModel clips = redoModel.ModelObject as ClipsModel;
					if (clips != null)
					{
						int idx = clips.IndexOf(clip);
						undoPos.Add(idx);
					}
				}
			}
			else
			{
				undoList.Add(redoModel);

				foreach (PlayListItem playitem in playlistItems)
				{
					PlaylistModel playlist = redoModel.ModelObject as PlaylistModel;
					if (playlist != null)
					{
						int idx = playlist.IndexOf(playitem);
						undoPos.Add(idx);
					}
				}
			}


			if (m_Window.UndoRedo != null)
			{
				// The snapshot is serialized before it is handed to the undo collection.
				UndoRedo.UndoState<SerializedClipItemHolder>.Serialize(undoList);
				m_Window.UndoRedo.AddToUndoCollectionPaste(datagrid, undoList, redoModel, undoPos, syncPos, isPlaylistItem);
			}
		}

		/// <summary>
		/// For each recorded input, creates a link in
		/// Documents\&lt;session&gt;\Capture.&lt;drive&gt; that points at the folder holding that
		/// input's clips for track_no. No link is created if that path already exists. Any
		/// exception ends the loop without notice.
		/// </summary>
		public void CreateLinkForRecordedClips(int track_no)
		{
			string link_name_source = String.Empty;

			string sessionName = SessionHandler.GetSessionHandler().GetSessionName();

			string documentsPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Documents);

			try
			{
				for (int index = 0; index < m_Model.NumRecordedInputs; index++)
				{
					bool IsFormatted;
					string full_path = m_Window.GetRecordPath(index, out IsFormatted);

					if (!string.IsNullOrEmpty(full_path))
					{
						// A formatted record path is a format string that takes the track number.
						// Otherwise the file name is built from the 1-based stream number and the
						// track.
						if (IsFormatted)
						{
							link_name_source = string.Format(full_path, track_no);
						}
						else
						{
							link_name_source = Path.Combine(full_path, string.Format("Zennonia_ReplayX_Stream{0}_Track{1}.mov", (index + 1), track_no));
						}

						string clip_folder = new System.IO.FileInfo(link_name_source).Directory.FullName;

						if (string.IsNullOrEmpty(clip_folder))
						{
							// An empty folder ends the method, skipping any remaining inputs.
							return;
						}

						string drive_letter = System.IO.Path.GetPathRoot(clip_folder);

						// The drive letter is the part of the root before the volume separator,
						// lowercased. A clip folder on "D:\Rec" gives "Capture.d".
						string link_name_path = System.IO.Path.Combine(documentsPath, System.IO.Path.Combine(sessionName, string.Format("Capture.{0}", drive_letter.Split(Path.VolumeSeparatorChar)[0].ToLower())));

						if (!Directory.Exists(link_name_path))
						{
							App.CreateLink(clip_folder, link_name_path);
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Asks for confirmation once, then removes every tag tab except index through RemoveTab
		/// with confirmation suppressed. Each removal is reported to the macro system as a
		/// delete_tab shortcut.
		/// </summary>
		public void RemoveOtherTabs(int index)
		{
			if (m_Model.TagsCollection.Count <= index)
			{
				return;
			}

			string messageStr = m_Window.Resources["txt_AllOtherTabsWarning"] as string;
			// Names longer than nine characters are cut to nine plus "...": "Highlights2024"
			// becomes "Highlight...".
			messageStr = string.Format(messageStr, Regex.Replace(m_Model.TagsCollection[index].Name, @"^(.{9}).+", @"$1..."));
			if (!ConfirmationMessageBox(null, "txt_Delete", messageStr))
			{
				return;
			}

			// Walks from the last tab down, so removals do not shift indices still to be visited.
			for (int i = m_Model.TagsCollection.Count - 1; i >= 0; i--)
			{
				if (index != i)
				{
					if (RemoveTab(i, "tagslist", true))
					{
						ShortcutEventArgs args = new ShortcutEventArgs();
						args.ShortcutName = "delete_tab";
						args.SetValue("type", "tagslist");
						args.SetValue("tab_index", i);
						Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
					}
				}
			}
		}

		/// <summary>
		/// Removes the tab whose ID property equals index, after confirmation unless spoofShortcut
		/// is set, then renumbers later tabs. A playlist can be removed only when there are more
		/// than three. Clip lists are never removed. Tag tabs 0 to 2 are protected unless
		/// EnableTagging2023 is on. A tab control holding one tab or none keeps it.
		/// </summary>
		public bool RemoveTab(object index, string type, bool spoofShortcut)
		{
			TabControl controlToUse = null;
			bool removable = false;

			// index may arrive as a boxed int or as a string. A non-numeric value makes
			// Int32.Parse throw.
			int intIndex = Int32.Parse(index.ToString());
			if (intIndex < 0)
			{
				return false;
			}

			if (type == "playlist")
			{
				if (m_Model.Playlists.Count > 3)
				{
					removable = true;
				}

				controlToUse = m_Window.PlaylistTab;
			}
			else if (type == "clipslist")
			{
				controlToUse = m_Window.ClipsTab;
				return false; // Clipslist removal is not supported
			}
			else if (type == "tagslist")
			{
				if (((intIndex != 0) && (intIndex != 1) && (intIndex != 2)) || theWindow.EnableTagging2023)
				{
					removable = true;
				}
				controlToUse = m_Window.TagsTab;
			}

			if (controlToUse == null || !removable)
			{
				return false;
			}

			IList list = null;

			if (controlToUse.ItemsSource != null)
			{
				list = controlToUse.ItemsSource as IList;
			}
			else if (controlToUse.Items != null)
			{
				list = controlToUse.Items as IList;
			}

			if (list == null || list.Count <= 1)
			{
				return false;
			}

			string tagName = "";
			if (type == "playlist")
			{
				if (m_Model.Playlists.Count > intIndex && m_Model.Playlists[intIndex] != null)
				{
					tagName = m_Model.Playlists[intIndex].Name;
				}
				else
				{
					return false;
				}
			}
			else if (type == "clipslist")
			{
				if (m_Model.Clips.Count > intIndex && m_Model.Clips[intIndex] != null)
				{
					tagName = m_Model.Clips[intIndex].Name;
				}
				else
				{
					return false;
				}
			}
			else
			{
				if (m_Model.TagsCollection.Count > intIndex && m_Model.TagsCollection[intIndex] != null)
				{
					tagName = m_Model.TagsCollection[intIndex].Name;
				}
				else
				{
					return false;
				}
			}

			bool confirmed = false;
			if (!spoofShortcut)
			{
				string messageStr = m_Window.Resources["txt_TabNameWarning"] as string;
				messageStr = string.Format(messageStr, Regex.Replace(tagName, @"^(.{12}).+", @"$1..."));
				confirmed = ConfirmationMessageBox(null, "txt_Delete", messageStr);
			}

			if (spoofShortcut || confirmed)
			{
				foreach (object control in list)
				{
					// Matches on each item's ID property rather than its position. Items without
					// an ID property are skipped.
					PropertyInfo idProperty = control.GetType().GetProperty("ID");
					if (null != idProperty)
					{
						// Use the idIndex
						index = idProperty.GetValue(control, null);
						if (intIndex == Int32.Parse(index.ToString()))
						{
							list.Remove(control);
							break;
						}
					}
				}
				ReSyncIDOnRemoveTab(intIndex, type);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Resets a tag tab after confirmation. Items at or beyond Tags.MinTags are removed from
		/// the end down and the rest are blanked. The tab's data table is then rebuilt, and the
		/// grid is rebound when that tab is shown.
		/// </summary>
		public void ResetTab(int index)
		{
			if (m_Model.TagsCollection.Count <= index)
			{
				return;
			}

			string messageStr = m_Window.Resources["txt_ResetTabWarning"] as string;
			messageStr = string.Format(messageStr, Regex.Replace(m_Model.TagsCollection[index].Name, @"^(.{13}).+", @"$1..."));
			if (!ConfirmationMessageBox(null, "txt_Reset", messageStr))
			{
				return;
			}

			Tags tags = m_Model.TagsCollection[index];
			for (int i = tags.Count - 1; i >= 0; i--)
			{
				if (i >= Tags.MinTags)
				{
					tags.RemoveAt(i);
				}
				else
				{
					tags[i].Name = "";
				}
			}

			m_Window.EditTagsDataTables(tags.ID, null, tags);
			if (m_Window.CurrentTag.ID == index)
			{
				m_Window.TagsDataGrid.ItemsSource = m_Window.TagsDataTables[tags.ID].DefaultView;
			}
		}

		/// <summary>
		/// After the tab at pos is removed, renumbers every following list so IDs match positions
		/// again. The list now at pos gets ID pos, the next one pos + 1, and so on.
		/// </summary>
		private void ReSyncIDOnRemoveTab(int pos, string type)
		{
			if (m_Model == null)
			{
				return;
			}

			if (type == "playlist")
			{
				for (int i = pos; i < m_Model.Playlists.Count; i++)
				{
					PlaylistModel playitem = m_Model.Playlists[i];
					if (playitem != null)
					{
						playitem.ID = pos++;
					}
				}
			}
			else if (type == "tagslist")
			{
				for (int i = pos; i < m_Model.TagsCollection.Count; i++)
				{
					Tags tags = m_Model.TagsCollection[i];
					if (tags != null)
					{
						tags.ID = pos++;
						// Outside 2023 mode, untitled tag tabs are renamed from their new ID minus
						// two: ID 5 becomes "UNTITLED(3)".
						if (!theWindow.EnableTagging2023 && tags.Name.StartsWith("UNTITLED"))
						{
							tags.Name = string.Format("UNTITLED({0})", tags.ID - 2);
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows a modal two-button dialog owned by the main window. When messageKey is empty and
		/// processedString is not, processedString is shown with wrapping; otherwise the resource
		/// for messageKey is shown. Returns true only when the confirm button was clicked.
		/// </summary>
		private bool ConfirmationMessageBox(string messageKey, string confirmKey, string processedString = null)
		{
			CustomizableDialog confirmationDialog = new CustomizableDialog();
			confirmationDialog.Focusable = true;

			confirmationDialog.Dialog_Title.Content = m_Window.Resources["txt_ProductName"] as string;

			confirmationDialog.Dialog_Message.TextWrapping = TextWrapping.NoWrap;
			if (string.IsNullOrEmpty(messageKey) && !string.IsNullOrEmpty(processedString))
			{
				confirmationDialog.Dialog_Message.Text = processedString;
				confirmationDialog.Dialog_Message.TextWrapping = TextWrapping.Wrap;
			}
			else
			{
				confirmationDialog.Dialog_Message.Text = m_Window.Resources[messageKey] as string;
			}

			confirmationDialog.Button_1.Content = m_Window.Resources["txt_Cancel"] as string;
			confirmationDialog.Button_1.IsCancel = true;

			confirmationDialog.Button_2.Content = m_Window.Resources[confirmKey] as string;
			confirmationDialog.Button_2.IsDefault = true;

			// The confirm button finds its enclosing Window and sets DialogResult to true, which
			// closes the dialog. Cancelling or closing leaves the result false.
			confirmationDialog.Button_2.Click += (zender, ee) => { ((FrameworkElement)zender).FindSpecificParentOrTemplatedParentAndDoAction<Window>((window) => { window.DialogResult = true; }); };

			confirmationDialog.Width = 400;
			confirmationDialog.Height = 200;
			confirmationDialog.BorderVisibility = Visibility.Visible;
			confirmationDialog.DialogAlignment = HorizontalAlignment.Left;

			confirmationDialog.Owner = m_Window;
			Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(confirmationDialog);

			bool? result = confirmationDialog.ShowDialog();
			return result.GetValueOrDefault();
		}

		/// <summary>
		/// Writes the active output's current item time code and frame rate into the last time-code
		/// settings entry, with timer ID 1. It does so only when the time code differs from the
		/// last value written.
		/// </summary>
		public void UpdateFC4TimeCodeInfo()
		{
			if (m_Model == null)
			{
				return;
			}

			int activeOutput = m_Model.ActiveOutput;

			HeadsUpDisplayModel activeHud = m_Model.Output(activeOutput).HUD;
			if (activeHud == null)
			{
				return;
			}

			if (current_timecode != activeHud.CurrentItemTimecode)
			{
				// Guarantees at least one entry exists before the last one is updated.
				while (m_Model.TimeCodeSettings.Entries.Count <= 0)
				{
					m_Model.TimeCodeSettings.AddDefaultItemToList("Entries");
				}

				if (m_Model.TimeCodeSettings.Entries.Count > 0)
				{
					int j = m_Model.TimeCodeSettings.Entries.Count - 1;

					// The time code in seconds is multiplied by 10,000,000,000 and stored as a
					// 64-bit integer, so 1.5 seconds gives 15,000,000,000.
					double msec = (activeHud.CurrentItemTimecode)*10000000000;

					m_Model.TimeCodeSettings.Entries[j].TimerID = 1;
					m_Model.TimeCodeSettings.Entries[j].Timecode = Convert.ToInt64(msec);
					m_Model.TimeCodeSettings.Entries[j].FrameRate = activeHud.CurrentItemFrameRate;
				}

				current_timecode = activeHud.CurrentItemTimecode;
			}
		}

		/// <summary>
		/// Names starting with "prev" or "out1" map to output 0, and names starting with "prog" or
		/// "out2" map to output 1. Any other name falls back to 0.
		/// </summary>
		public static int GetOutputIndexForShortcut(string shortcutName)
		{
			int outputIndex = 0;

			if (shortcutName.StartsWith("prev") || shortcutName.StartsWith("out1"))
			{
				outputIndex = 0;
			}
			else if (shortcutName.StartsWith("prog") || shortcutName.StartsWith("out2"))
			{
				outputIndex = 1;
			}

			return outputIndex;
		}

		public static string[] SwitcherShortcutPrefixesForOutputs { get { return ms_switcherShortcutPrefixesForOutputs; } }

		/// <summary>
		/// Sets a property on the clip whose ID matches itemId in the list named by id. modelUsed
		/// reports the list touched, or null when the id does not parse or the list is out of
		/// range. A negative list id selects the active output's clip list.
		/// </summary>
		public void SetClipItemProperty(string id, string propertyName, object value, ref ClipsModel modelUsed)
		{
			modelUsed = null;

			int listId = -1;
			int itemId = -1;
			if (!ParseItemIdText(id, out listId, out itemId))
			{
				return;
			}

			OutputModel output = m_Model.Output(m_Model.ActiveOutput);
			if (listId < 0)
			{
				modelUsed = output.Clips;
				listId = m_Model.Clips.IndexOf(modelUsed);
			}
			else if (0 <= listId && listId < m_Model.Clips.Count)
			{
				modelUsed = m_Model.Clips[listId];
			}

			if (modelUsed == null)
			{
				return;
			}

			for (int index = 0; index < modelUsed.Count; index++)
			{
				if (modelUsed[index].ID == itemId)
				{
					SetItemProperty<Clip>(modelUsed[index], propertyName, value);
					break;
				}
			}
		}

		/// <summary>
		/// Same as SetClipItemProperty for playlists, except that the item part of the id is a
		/// position in the playlist, not an item ID.
		/// </summary>
		public void SetPlaylistItemProperty(string id, string propertyName, object value, ref PlaylistModel modelUsed)
		{
			modelUsed = null;

			int listId = -1;
			int itemId = -1;
			if (!ParseItemIdText(id, out listId, out itemId))
			{
				return;
			}

			OutputModel output = m_Model.Output(m_Model.ActiveOutput);
			if (listId < 0)
			{
				modelUsed = output.Playlist;
			}
			else if (0 <= listId && listId < m_Model.Playlists.Count)
			{
				modelUsed = m_Model.Playlists[listId];
			}

			if (modelUsed == null || itemId < 0 || modelUsed.Count <= itemId)
			{
				return;
			}

			SetItemProperty<PlayListItem>(modelUsed[itemId], propertyName, value);
		}

		/// <summary>
		/// After a successful set, the item's IDataErrorInfo indexer is evaluated for that property
		/// and the result is discarded.
		/// </summary>
		public void SetItemProperty<T>(T item, string propertyName, object value) where T : IDataErrorInfo
		{
			if (!SetProperty(item, propertyName, value))
			{
				return;
			}

			_ = item[propertyName];
		}

		/// <summary>
		/// Resolves "Name" to a property of obj, or "Name[i]" to element i of a list-valued
		/// property. In the indexed case obj is replaced by the list itself and propertyInfo
		/// becomes its Item indexer, so callers pass index as the indexer argument. "Aliases[1]" on
		/// a clip yields the Aliases list, its Item indexer and index 1.
		/// </summary>
		private bool FindPropertyInfo(ref object obj, string propertyName, out PropertyInfo propertyInfo, out Type propertyType, out int index)
		{
			propertyInfo = null;
			propertyType = null;
			index = -1;

			if (propertyName.EndsWith("]"))
			{
				Match props = Regex.Match(propertyName, @"(.*)\[(\d+)\]$");
				if (!props.Success || props.Groups.Count != 3 || !int.TryParse(props.Groups[2].Value, out index) || index < 0)
				{
					return false;
				}

				propertyName = props.Groups[1].Value;
			}

			propertyInfo = obj.GetType().GetProperty(propertyName);
			if (propertyInfo == null)
			{
				return false;
			}

			propertyType = propertyInfo.PropertyType;
			// Without an index, or when the property is not an IList, the property itself is
			// returned.
			if (index < 0 || !typeof(IList).IsAssignableFrom(propertyType))
			{
				return true;
			}

			try
			{
				PropertyInfo itemInfo = propertyType.GetProperty("Item");
				if (itemInfo == null)
				{
					itemInfo = typeof(IList).GetProperty("Item");

					if (itemInfo == null)
					{
						return false;
					}
				}

				ParameterInfo[] theParams = itemInfo.GetIndexParameters();
				obj = propertyInfo.GetValue(obj, null);
				propertyInfo = itemInfo;
				// Arrays report their element type; other lists use the indexer's declared type.
				propertyType = propertyType.HasElementType ? propertyType.GetElementType() : itemInfo.PropertyType;
			}
			catch (Exception e)
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("FindPropertyInfo exception caught: {0}\nStack Trace: {1}", e.Message, e.StackTrace));
				return false;
			}

			return true;
		}

		/// <summary>
		/// When value's runtime type differs from the property type, it is converted with
		/// Convert.ChangeType, so "5" can set an int property. Any failure, including a failed
		/// conversion, is logged and returns false.
		/// </summary>
		public bool SetProperty(object obj, string propertyName, object value)
		{
			PropertyInfo propertyInfo;
			Type propertyType;
			int itemIndex;
			if (!FindPropertyInfo(ref obj, propertyName, out propertyInfo, out propertyType, out itemIndex))
			{
				return false;
			}

			if (!propertyInfo.CanWrite)
			{
				return false;
			}

			try
			{
				if (propertyType != value.GetType())
				{
					if (!(value is IConvertible))
					{
						FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("SetProperty value is not of IConvertible type: {0}={1} ({2})", propertyName, value.ToString(), value.GetType().ToString()));
					}
					value = Convert.ChangeType(value, propertyType);
				}

				propertyInfo.SetValue(obj, value, itemIndex < 0 ? null : new object[] { itemIndex });
			}
			catch (Exception e)
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("SetProperty exception caught: {0}\nStack Trace: {1}", e.Message, e.StackTrace));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads a property, or a list element for "Name[i]", resolved the same way as in
		/// SetProperty.
		/// </summary>
		public bool GetProperty(object obj, string propertyName, out object value)
		{
			value = null;

			PropertyInfo propertyInfo;
			Type propertyType;
			int itemIndex;
			if (!FindPropertyInfo(ref obj, propertyName, out propertyInfo, out propertyType, out itemIndex))
			{
				return false;
			}

			if (!propertyInfo.CanRead)
			{
				return false;
			}

			try
			{
				value = propertyInfo.GetValue(obj, itemIndex < 0 ? null : new object[] { itemIndex });
			}
			catch (Exception e)
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("SetProperty exception caught: {0}\nStack Trace: {1}", e.Message, e.StackTrace));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Removes the first clip whose ID equals the item part of id from the addressed list.
		/// </summary>
		public void DeleteClipItem(string id)
		{
			int listId = -1;
			int itemId = -1;
			if (!ParseItemIdText(id, out listId, out itemId))
			{
				return;
			}

			ClipsModel modelUsed = null;
			OutputModel output = m_Model.Output(m_Model.ActiveOutput);
			if (listId < 0)
			{
				modelUsed = output.Clips;
			}
			else if (0 <= listId && listId < m_Model.Clips.Count)
			{
				modelUsed = m_Model.Clips[listId];
			}

			if (modelUsed == null)
			{
				return;
			}

			for (int index = 0; index < modelUsed.Count; index++)
			{
				if (modelUsed[index].ID == itemId)
				{
					modelUsed.RemoveAt(index);
					break;
				}
			}
		}

		/// <summary>
		/// Removes the playlist item at the parsed position. Out-of-range positions are ignored.
		/// </summary>
		public void DeletePlaylistItem(string id)
		{
			int listId = -1;
			int itemId = -1;
			if (!ParseItemIdText(id, out listId, out itemId))
			{
				return;
			}

			PlaylistModel modelUsed = null;
			OutputModel output = m_Model.Output(m_Model.ActiveOutput);
			if (listId < 0)
			{
				modelUsed = output.Playlist;
			}
			else if (0 <= listId && listId < m_Model.Playlists.Count)
			{
				modelUsed = m_Model.Playlists[listId];
			}

			if (modelUsed == null || itemId < 0 || modelUsed.Count <= itemId)
			{
				return;
			}

			modelUsed.RemoveAt(itemId);
		}

		/// <summary>
		/// Registers every shortcut this class handles. Most names are fixed. The
		/// per-recorded-input "net1", "net2"… shortcuts and the per-output "out1_", "out2_"…
		/// prefixes take their counts from the window and model at this moment.
		/// </summary>
		private void initialized()
		{
			Shortcuts subscriber = Shortcuts.GetShortcuts();
			subscriber.AttachToShortcut("select-collection", OnSelectCollectionTriggered);
			subscriber.AttachToShortcut("select-tags-collection", OnSelectTagsCollectionTriggered);

			subscriber.AttachToShortcut("play-clip-with-id", OnPlayClipWithIDTriggered);
			subscriber.AttachToShortcut("share_add_clip_with_id", OnShareAddClipWithIDTriggered);

			foreach (var prefix in SwitcherShortcutPrefixesForOutputs)
			{
				subscriber.AttachToShortcut(prefix + "_loop", OnToggleLoopTriggered);
			}

			subscriber.AttachToShortcut("ext", OnExternalMacroShortcutTriggered);

			for (int input = 0; input < m_Window.NumRecordedInputs; input++)
			{
				string netPrefix = "net" + (input + 1).ToString();
				// net shortcuts are declared as dynamic before a handler is attached to them.
				subscriber.AddDynamicShortcut(netPrefix);
				subscriber.AttachToShortcut(netPrefix, OnExternalMacroShortcutTriggered);
			}

			subscriber.AttachToShortcut("gpi", OnExternalMacroShortcutTriggered);

			subscriber.AttachToShortcut("import_file_clipslist", OnImportFileClipslistTriggered);
			subscriber.AttachToShortcut("import_file_playlist", OnImportFilePlaylistTriggered);
			subscriber.AttachToShortcut("import_file_music", OnImportFileMusicTriggered);

			subscriber.AttachToShortcut("add_new_tab", OnAddNewTabShortcutTriggered);
			subscriber.AttachToShortcut("delete_tab", OnDeleteTabShortcutTriggered);

			subscriber.AttachToShortcut("add_to_clips_tab", OnAddClipsToTabTriggered);
			subscriber.AttachToShortcut("add_to_playlist_tab", OnAddClipsToTabTriggered);

			subscriber.AttachToShortcut("create_clip_with_metadata", OnCreateClipWithMetadataTriggered);

			subscriber.AttachToShortcut("goto_clip_tab", OnGotoTabTriggered);
			subscriber.AttachToShortcut("goto_playlist_tab", OnGotoTabTriggered);

			subscriber.AttachToShortcut("grab_still", OnGrabStillShortcutTriggered);

			subscriber.AttachToShortcut("set_item_prop", OnSetItemPropTriggered);
			subscriber.AttachToShortcut("move_item", OnMoveItemTriggered);
			subscriber.AttachToShortcut("delete_item", OnDeleteItemTriggered);

			subscriber.AttachToShortcut("edit_tags", OnEditTagsShortcutTriggered);

			subscriber.AttachToShortcut("toggle_cam_column_1", OnCameraToglledVisibilityShortcurtTriggered);
			subscriber.AttachToShortcut("toggle_cam_column_2", OnCameraToglledVisibilityShortcurtTriggered);
			subscriber.AttachToShortcut("toggle_cam_column_3", OnCameraToglledVisibilityShortcurtTriggered);
			subscriber.AttachToShortcut("toggle_cam_column_4", OnCameraToglledVisibilityShortcurtTriggered);
			subscriber.AttachToShortcut("toggle_cam_column_5", OnCameraToglledVisibilityShortcurtTriggered);
			subscriber.AttachToShortcut("toggle_cam_column_6", OnCameraToglledVisibilityShortcurtTriggered);
			subscriber.AttachToShortcut("toggle_cam_column_7", OnCameraToglledVisibilityShortcurtTriggered);
			subscriber.AttachToShortcut("toggle_cam_column_8", OnCameraToglledVisibilityShortcurtTriggered);

			subscriber.AttachToShortcut("preset_account_toggle", OnPresetAccountToggle);
			subscriber.AttachToShortcut("preset_account_enable", OnPresetAccountEnable);
			subscriber.AttachToShortcut("preset_account_disable", OnPresetAccountDisable);

			for (int index = 0; index < m_Model.NumOutputs; index++)
			{
				string prefix = "out" + (index + 1) + "_";

				subscriber.AttachToShortcut(prefix + "clip_select", OnOutputClipSelectTriggered);
				subscriber.AttachToShortcut(prefix + "clip_move", OnOutputClipMoveTriggered);
				subscriber.AttachToShortcut(prefix + "position_play", OnOutputPositionPlayTriggered);
				subscriber.AttachToShortcut(prefix + "jog", OnOutputJogTriggered);
				subscriber.AttachToShortcut(prefix + "goto-timecode", OnOutputGotoTimecodeTriggered);
				subscriber.AttachToShortcut(prefix + "step", OnOutputStepTriggered);
			}
			subscriber.AttachToShortcut("set_airsend_autoplay", OnSetAirsendAutoplayTriggered);

			subscriber.AttachToShortcut("keyframe_ptz_reset", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_toggle", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_next", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_previous", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_delete_all", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_save", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_ptz", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_discard", OnKfUpdate);
			subscriber.AttachToShortcut("keyframe_ptz_offset", OnKfUpdate);
		}

		/// <summary>
		/// Prefixes for the loop shortcuts "prev_loop" and "prog_loop", which
		/// GetOutputIndexForShortcut maps to outputs 0 and 1.
		/// </summary>
		private static string[] ms_switcherShortcutPrefixesForOutputs = new string[] { "prev", "prog" };

		// Flag: Supporting spreadsheets
		private static readonly bool _supportsExcelTags = FrameWork.Versions.CLR.Access.Setting("/features/tags_excel").Equals("true", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Serializes access to the static _inputui builder and its sync state in
		/// OnExternalMacroShortcutTriggered.
		/// </summary>
		private static object _record_command_lock = new object();

		/// <summary>
		/// Creates the publish bin window centred on the primary display and sets the two publish
		/// toggle buttons from the publishing state. It then subscribes to publishing events that
		/// keep them current.
		/// </summary>
		private void InitializePublishing()
		{
			// Create the publishing window
			double screenTop    = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
			double screenLeft   = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
			double windowWidth  = 796d;
			double windowHeight = 396d;

			// Position is the display centre minus half the window size. On a 1920 × 1080 display
			// at 0,0, the window is placed at left 562, top 342.
			double centerY = screenTop  + DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2.0f;
			double centerX = screenLeft + DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width  / 2.0f;

			centerY -= windowHeight / 2.0f;
			centerX -= windowWidth  / 2.0f;

			Point windowLocation = new Point(centerX, centerY);

			m_PublishingWindow = new PublishBinWindow()
			{
				Left           = windowLocation.X,
				Top            = windowLocation.Y,
				Width          = windowWidth,
				Height         = windowHeight,
				AllowsTransparency = false,
				Topmost        = false,
			};

			m_PublishingWindow.Owner = Application.Current.MainWindow;

			// Wire the publish button to open the publish bin window
			m_Window.Publish_Toggle_button.IsChecked = PublishingServices.IsProcessing;
			m_Window.Publish_gear.IsChecked          = PublishingServices.IsProcessingItems;

			if (m_PublishingWindow != null)
			{
				m_Window.Publish_Toggle_button.Click += m_PublishingWindow.OnPublishButtonClicked;
			}

			m_Window.Publish_gear_toggle.Click += OnPublishGearButtonClicked;

			// Of the three publishing handlers, only the account-error one posts its update
			// through the dispatcher.
			PublishingServices.ProcessingItemsChanged += (object sender, EventArgs args) =>
			{
				m_Window.Publish_gear.IsChecked = PublishingServices.IsProcessingItems;

				m_Window.Publish_gear.InvalidateVisual();

				// After the gear state changes, the process's main window is redrawn through
				// WindowDragger.RedrawWindow with the flags given.
				WindowDragger.RedrawWindow(
					System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle,
					IntPtr.Zero,
					IntPtr.Zero,
					1409u
				);
			};

			PublishingServices.ProcessingStateChanged += (object sender, EventArgs args) =>
			{
				m_Window.Publish_Toggle_button.IsChecked = PublishingServices.IsProcessing;
			};

			PublishingServices.AccountErrorsChanged += (object sender, EventArgs args) =>
			{
				m_Window.Dispatcher.BeginInvoke(new Action(() => {

				m_Window.publish_error_control.Visibility = PublishingServices.HasAccountErrors ? Visibility.Visible : Visibility.Collapsed;

				}));
			};
		}

		/// <summary>
		/// Rebuilds the publish menu each time the gear is clicked, so it lists the current
		/// accounts and sites.
		/// </summary>
		private void OnPublishGearButtonClicked(object sender, RoutedEventArgs e)
		{
			GenerateMenuItems();
		}

		private void GenerateMenuItems()
		{
			// Click handlers are detached from the old items before the menu is cleared.
			foreach (var child in m_Window.PublishConfiguration_menu.Items)
			{
				if (child is MenuItem)
				{
					(child as MenuItem).Click -= OnOpenPublishWindowButtonClicked;
				}
			}

			m_Window.PublishConfiguration_menu.Items.Clear();

			var bin = new MenuItem();
			bin.Name = "publish_bin";
			bin.Header = LocalizedString.GetStringResource("ExportMediaEllipsis");
			bin.Click += OnOpenPublishWindowButtonClicked;
			m_Window.PublishConfiguration_menu.Items.Add(bin);

			m_Window.PublishConfiguration_menu.Items.Add(new Separator { IsHitTestVisible = false });
			
			// Takes a copy of the accounts, so later changes to AccountManager.Accounts do not
			// affect the menu being built.
			IList<Account> accounts = new List<Account>(AccountManager.Accounts);

			foreach (var preset in accounts)
			{
				var menuItem = new PresetAccountMenuItem() { DataContext = preset };
				menuItem.Margin = new Thickness(-16, -1, -20, -1);

				// Edits a copy of the account made by serializing and reloading it. Only when the
				// dialog returns true is the copy serialized back into the account, so cancelling
				// leaves the account unchanged.
				menuItem.OnConfigureEventHandler = (object sender, RoutedEventArgs args) =>
				{
					Site site           = SiteManager.Find(preset.SiteID);

					// Open light bulb to manage account settings dialog
					var screenTop    = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
					var screenLeft   = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
					var windowWidth  = 390;
					var windowHeight = 234;

					var centerY = screenTop  + DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2.0f;
					var centerX = screenLeft + DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width  / 2.0f;

					centerY -= windowHeight / 2.0f;
					centerX -= windowWidth  / 2.0f;

					var windowLocation = new Point(centerX, centerY);

					if (site != null)
					{
						DialogModel dialogModel = null;

						// Create dialog model based on site type
						var clonedPreset = new Account();
						clonedPreset.Reload(preset.Serialize());

						clonedPreset.IsAuthenticated = true;
						clonedPreset.IsAuthorized    = true;
						clonedPreset.SelectedEncodingGroup = preset.SelectedEncodingGroup;
						clonedPreset.SelectedEncoding = preset.SelectedEncoding;

						if (preset.SelectedEncoding != null)
						{
							// The selected encoding is looked up by name inside the copy's
							// encoding group, so it refers to an entry of that group.
							clonedPreset.SelectedEncoding = clonedPreset.SelectedEncodingGroup.Collection
							.Where(item => item.Name == preset.SelectedEncoding.Name).FirstOrDefault();
						}

						// The dialog type depends on the site kind: SMTP is checked first, then
						// sites that are neither export nor FTP plugins get the preset dialog,
						// then export plugins get file copy, then FTP plugins get FTP.
						if (site.Metadata.SMTPSupported)
						{
							dialogModel = new SMTPConfigurationDialogModel(site, clonedPreset);
						}
						else if (!site.IsExportPlugin && !site.IsFTPPlugin)
						{
							dialogModel = new PresetConfigurationDialogModel(site, clonedPreset, true);
						}
						else if (site.IsExportPlugin)
						{
							dialogModel = new FilecopyConfigurationDialogModel(site, clonedPreset);
						}
						else if (site.IsFTPPlugin)
						{
							dialogModel = new FtpConfigurationDialogModel(site, clonedPreset);
						}

						// If user clicks OK, capture the new settings and update the preset
						if (DialogModel.OpenDialog(dialogModel, Application.Current.MainWindow, ClickAwayMode.Close, windowLocation).DialogResult.GetValueOrDefault() == true)
						{
							XElement settings = clonedPreset.Serialize();
							preset.Reload(settings);

							AccountManager.TriggerAccountsPropertyChanged();
							PublishingServices.Save();
						}
					}
				};

				menuItem.OnDeletedEventHandler = (object sender, RoutedEventArgs args) =>
				{
					// If there's a preset chosen and another preset using it, this protects against deletion from token file.
					var site = SiteManager.Find(preset.SiteID);
					// For a regular plugin site, the token is deleted only when this is the last
					// account for the site. Web-authenticated sites first ask through a browser
					// prompt and pass its answer as the last DeleteToken argument. Other sites
					// delete by user name.
					if( site != null && site.IsRegularPlugin)
						if( AccountManager.Accounts.Where(item => item.SiteName == site.Name).ToList().Count == 1)
					{
						var dir  = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
						var path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir.Name, site.AppLocation));
						var plugin = new Plugin();
                        
						if (site.Metadata.UseWebAuthentication) 
						{
							var dialogModel = new BrowserPrompt();
							var dialogResult = DialogModel.OpenDialog(dialogModel, Application.Current.MainWindow, ClickAwayMode.Close).DialogResult.GetValueOrDefault();
							if (dialogResult)
							{
								plugin.DeleteToken(path, preset.ID.ToString(), true);
							}
							else
							{
								plugin.DeleteToken(path, preset.ID.ToString(), false);
							}
						}
						else
						{
							plugin.DeleteToken(path, preset.UserName, false);
						}
                    }

					// The account is removed and the settings saved whether or not a token was
					// deleted, and the menu is rebuilt.
					AccountManager.Accounts.Remove(preset);
					PublishingServices.Save();
					GenerateMenuItems();
				};

				m_Window.PublishConfiguration_menu.Items.Add(menuItem);
			}

			// A read-only default export account is added to AccountManager and saved whenever
			// there are no accounts or none has the default export ID. It uses the "M4V (H.264)"
			// group at "5 Mbps" when those presets exist.
			if (accounts.Count == 0 || AccountManager.Find(PublishingServices.DefaultExportID) == null)
			{
				var defaultAccount = new Account()
				{
					PresetName          = "Export Media File",
					IsDefault           = true,
					IsReadOnly          = true,
					ID                  = PublishingServices.DefaultExportID,	
				};
				defaultAccount.RemoteMediaLocation = Path.GetFullPath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Export) + "/Export");
				defaultAccount.SiteName             = "Transcode";
				defaultAccount.SiteID               = new Guid("ABF11F03-D5B5-4B85-BCB7-EA4451D95579");
				defaultAccount.IsReadOnly           = true;
				defaultAccount.IsAuthenticated      = true;
				defaultAccount.IsAuthorized         = true;
				defaultAccount.IsDefault            = true;
				defaultAccount.RemoteMediaLocation  = PublishingServices.DefaultExportLocation;
				defaultAccount.CanSetMediaType  = true;
				defaultAccount.SelectedEncodingGroup = PublishingServices.RenderPresets.Where(item => item != null && item.Name == "M4V (H.264)").FirstOrDefault();

				if (defaultAccount.SelectedEncodingGroup != null)
				{
					defaultAccount.SelectedEncoding = defaultAccount.SelectedEncodingGroup.Collection
					.Where(selection => selection.Name == "5 Mbps").FirstOrDefault();
				}

				var defaultPresetItem = new PresetAccountMenuItem() { DataContext = defaultAccount };
				defaultPresetItem.Margin = new Thickness(-16, -1, -20, -1);

				// Uses the same copy-and-commit editing as the other accounts, always with the
				// file copy dialog. On OK, the edited location also becomes the default export
				// location.
				defaultPresetItem.OnConfigureEventHandler = (object sender, RoutedEventArgs args) =>
				{
					// Open light bulb to manage account settings dialog
					var screenTop    = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
					var screenLeft   = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
					var windowWidth  = 390;
					var windowHeight = 234;

					var centerY = screenTop  + DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2.0f;
					var centerX = screenLeft + DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width  / 2.0f;

					centerY -= windowHeight / 2.0f;
					centerX -= windowWidth  / 2.0f;

					var windowLocation = new Point(centerX, centerY);

					// Create dialog model based on site type
					var clonedPreset = new Account();
					clonedPreset.Reload(defaultAccount.Serialize());

					clonedPreset.IsReadOnly    = false;
					clonedPreset.PresetName    = defaultAccount.PresetName;
					clonedPreset.RemoteMediaLocation = defaultAccount.RemoteMediaLocation;
					clonedPreset.SelectedEncodingGroup = defaultAccount.SelectedEncodingGroup;

					if (defaultAccount.SelectedEncodingGroup != null && defaultAccount.SelectedEncoding != null)
					{
						clonedPreset.SelectedEncoding = defaultAccount.SelectedEncoding;
					}

					// Filecopy Account
					var dialogModel = new FilecopyConfigurationDialogModel(null, clonedPreset);

					// If user clicks OK, capture the new settings and update the preset
					if (DialogModel.OpenDialog(dialogModel, Application.Current.MainWindow, ClickAwayMode.Close, windowLocation).DialogResult.GetValueOrDefault() == true)
					{
						XElement settings = clonedPreset.Serialize();

						PublishingServices.DefaultExportLocation = clonedPreset.RemoteMediaLocation;

						defaultAccount.Reload(settings);
						
						AccountManager.TriggerAccountsPropertyChanged();
						PublishingServices.Save();
					}
				};
				
				AccountManager.Accounts.Add(defaultAccount);
				
				AccountManager.TriggerAccountsPropertyChanged();
				PublishingServices.Save();

				// With no other accounts, the default account is appended after the separator.
				// Otherwise it is placed first in the menu.
				if (accounts.Count == 0) 
				{
					m_Window.PublishConfiguration_menu.Items.Add(defaultPresetItem);
				} 
				else 
				{
						m_Window.PublishConfiguration_menu.Items.Insert(0, defaultPresetItem);
				}
			}

			m_Window.PublishConfiguration_menu.Items.Add(new Separator { IsHitTestVisible = false });

			MenuItem newPreset = new MenuItem();
			newPreset.Header = LocalizedString.GetStringResource("NewPreset");
			newPreset.IsCheckable = false;

			// Opens the sub-menu on hover and swallows left clicks on the header, so clicking it
			// does not close the menu.
			newPreset.MouseEnter += (object sender, System.Windows.Input.MouseEventArgs args) => 
			{ 
				if(!newPreset.IsSubmenuOpen) 
				{
					newPreset.IsSubmenuOpen = true;
				}
			};

			newPreset.PreviewMouseLeftButtonDown += (object sender, System.Windows.Input.MouseButtonEventArgs args) =>
			{
				args.Handled = true;
			};

			var publishSites = new List<Site>(SiteManager.Sites);
			
			// Sites are listed by name, case-insensitively. Each export plugin is then inserted at
			// the top with a separator after it.
			publishSites.Sort((left, right) => string.Compare(left.Name, right.Name, true));

			foreach (var site in publishSites)
			{
				MenuItem newMenu = new MenuItem();
				newMenu.Header = string.Format("{0} ...", site.Name);
				newMenu.Click += (object sender, RoutedEventArgs args) =>
				{
					var preset = new Account();
					preset.PresetName = GetUniquePresetName(site.Name);
					preset.SiteID     = site.Identifier;
					preset.SiteName   = site.Name;

					// Media type is Both when the site takes clips and stills, otherwise Clip when
					// it takes clips, otherwise Still.
					preset.CanSetMediaType = site.Formats.ClipsSupported && site.Formats.StillsSupported;
					preset.MediaType = preset.CanSetMediaType ? MediaType.Both : site.Formats.ClipsSupported ? MediaType.Clip : MediaType.Still;

					// Open light bulb to manage account settings dialog
					var screenTop    = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
					var screenLeft   = (double)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
					var windowWidth  = 390;
					var windowHeight = 234;
					var centerY      = screenTop  + (int)((float)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2.0f);
					var centerX      = screenLeft + (int)((float)DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width  / 2.0f);

					centerY -= windowHeight / 2.0f;
					centerX -= windowWidth  / 2.0f;

					DialogModel dialogModel = null;
					var windowLocation      = new Point(centerX, centerY);
					
					if (site.Metadata.ExportSupported || site.Metadata.FTPSupported || site.Metadata.SMTPSupported)
					{
						// Export, FTP and SMTP sites start from the "same as source" render group
						// when one exists, using its first encoding.
						var renderPresetGroup = PublishingServices.RenderPresets.Where(pSet => pSet.Name.ToLower() == "same as source").FirstOrDefault();
						
						if (renderPresetGroup != null)
						{
							preset.SelectedEncodingGroup = renderPresetGroup;
							preset.SelectedEncoding      = renderPresetGroup.Collection[0];
						}
						
						if (site.Metadata.ExportSupported)
						{
							preset.RemoteMediaLocation = PublishingServices.DefaultExportLocation;
							dialogModel = new FilecopyConfigurationDialogModel(site, preset);
						}   
						else if (site.Metadata.SMTPSupported)
						{
							// The SMTP dialog is shifted a further half of 360 × 480 from the
							// already centred point.
							centerY -= 480 / 2.0f;
							centerX -= 360 / 2.0f;
							windowLocation = new Point(centerX, centerY);

							dialogModel = new SMTPConfigurationDialogModel(site, preset);
						}
						else if (site.Metadata.FTPSupported)
						{
							dialogModel = new FtpConfigurationDialogModel(site, preset);
						}
					}
					else 
					{
						dialogModel = new PresetConfigurationDialogModel(site, preset, true);
					}

					// If user clicks OK, capture the preset, otherwise discard
					if (DialogModel.OpenDialog(dialogModel, Application.Current.MainWindow, ClickAwayMode.Close, windowLocation).DialogResult.GetValueOrDefault() == true && preset.IsAuthenticated)
					{
						// Reached only when the dialog returns true and the preset ended up
						// authenticated; only then is the new account added. It becomes a default
						// account when auto-upload is on for a media type the site supports.
						bool autoStillUpload = QueueManager.AutoUploadStills && site.Formats.StillsSupported;
						bool autoClipUpload  = QueueManager.AutoUploadClips && site.Formats.ClipsSupported;

						preset.IsDefault = autoStillUpload | autoClipUpload;

						PublishingServices.AddAccount(site.Identifier, ref preset);
					}
				};

				if (site.IsExportPlugin) 
				{
					newPreset.Items.Insert(0, newMenu);
					newPreset.Items.Insert(1, new Separator { IsHitTestVisible = false });
				}
				else
				{
					newPreset.Items.Add(newMenu);
				}
			}

			m_Window.PublishConfiguration_menu.Items.Add(newPreset);
		}
		
		/// <summary>
		/// Returns "&lt;site&gt; Preset", or else the first of "&lt;site&gt; Preset 1",
		/// "&lt;site&gt; Preset 2"… that no account uses yet.
		/// </summary>
		private string GetUniquePresetName(string siteName)
		{
			int increment = 1;
			string presetName = siteName + " Preset";

			var accounts = AccountManager.Accounts;
			bool isUnique = accounts.Where(account => account.PresetName == presetName).FirstOrDefault() != null;
			while (isUnique)
			{
				presetName = string.Format("{0} Preset {1}", siteName, increment++);
				isUnique = accounts.Where(account => account.PresetName == presetName).FirstOrDefault() != null;
			}
			
			return presetName;
		}

		/// <summary>
		/// On first use, the publish window's native owner is set to the main window's switcher
		/// handle, when the main window provides one. The window is then shown with the current
		/// item selected, and the publish popup is closed.
		/// </summary>
		private void OnOpenPublishWindowButtonClicked(object sender, RoutedEventArgs e)
		{
			if (!_PublishWinSet)
			{
				IntPtr hwnd = IntPtr.Zero;
				ControlsHelper.IHasSwitcherHwnd mainWindow = System.Windows.Application.Current.MainWindow as ControlsHelper.IHasSwitcherHwnd;
				if (mainWindow != null)
				{
					hwnd = mainWindow.GetSwitcherHandle();
				}
				SetWindowOwner(hwnd, m_PublishingWindow);
				_PublishWinSet = true;
			}

			m_PublishingWindow.SelectCurrentItem();
			m_PublishingWindow.Visibility = Visibility.Visible;
			m_Window.PublishPopup.IsOpen = false;

			System.Windows.Input.Keyboard.Focus(m_PublishingWindow);
		}

		/// <summary>
		/// Sets Window's non-public _ownerHandle field by reflection, so a WPF window can be owned
		/// by a native handle. A zero handle changes nothing.
		/// </summary>
		private void SetWindowOwner(IntPtr handle, Window window)
		{
			if (handle == IntPtr.Zero)
			{
				return;
			}

			typeof(Window).InvokeMember("_ownerHandle",
				BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.SetField | BindingFlags.Instance,
				null,
				window,
				new object[] { handle }
			);
			var owner = window.Owner; // trigger update
		}

		/// <summary>
		/// Key-frame shortcuts act only while pan and scan is enabled on the window.
		/// </summary>
		private void OnKfUpdate(object sender, ShortcutEventArgs e)
		{
			if (m_Window == null) return;
			if (!m_Window.EnablePanAndScan) return;

			switch (e.ShortcutName)
			{
				case ("keyframe_ptz_reset"):
					m_Window.ResetPtz();
					break;
				case ("keyframe_toggle"):
					m_Window.ToggleKeyframe();
					break;
				case ("keyframe_next"):
					m_Window.NextKeyframe();
					break;
				case ("keyframe_previous"):
					m_Window.PrevKeyframe();
					break;
				case ("keyframe_delete_all"):
					m_Window.DeleteAllKeyframes(null);
					break;
				case ("keyframe_save"):
					m_Window.SavekeyFrames();
					break;
				case ("keyframe_discard"):
					m_Window.DiscardKeyframes();
					break;
				case ("keyframe_ptz"):
					OnKeyFramePTZ(false, e);
					break;
				case ("keyframe_ptz_offset"):
					OnKeyFramePTZ(true, e);
					break;
			}
		}

		/// <summary>
		/// pan, tilt and zoom arrive as integer percentages and are scaled to fractions, so pan 25
		/// becomes 0.25; missing values count as 0. offset chooses between moving to those values
		/// and updating the offsets.
		/// </summary>
		private void OnKeyFramePTZ(bool offset, ShortcutEventArgs args)
		{
			double panAmount = 0.0;
			double tltAmount = 0.0;
			double zmAmount = 0.0;

			int? pan = args.GetValue("pan") as int?;
			if (pan.HasValue)
			{
				panAmount = pan.Value / 100.0;
			}

			int? tilt = args.GetValue("tilt") as int?;
			if (tilt.HasValue)
			{
				tltAmount = tilt.Value / 100.0;
			}

			int? zoom = args.GetValue("zoom") as int?;
			if (zoom.HasValue)
			{
				zmAmount = zoom.Value / 100.0;
			}

			if (!offset)
			{
				PtzController.PanTiltZoom(panAmount, tltAmount, zmAmount, false, false);
			}
			else
			{
				PtzController.UpdatePtzOffsets(panAmount, tltAmount, zmAmount);
			}
		}

		/// <summary>
		/// Flips IsDefault on the account whose ID is the GUID in the shortcut value. A value that
		/// does not parse becomes the empty GUID, and nothing changes.
		/// </summary>
		private void OnPresetAccountToggle(object sender, ShortcutEventArgs e)
		{
			Guid guid = new Guid();

			try
			{
				guid = new Guid(e.Value as string);
			}
			catch
			{
			}

			if(guid != new Guid())
			{
				var searchResults = AccountManager.Accounts.Where(x => x.ID == guid);
				if (searchResults.Any())
				{
					searchResults.First().IsDefault = !searchResults.First().IsDefault;
				}
			}
		}

		/// <summary>
		/// Enables the account with the GUID in the value. When the value is not a GUID, it enables
		/// the first disabled account whose preset name equals the value.
		/// </summary>
		private void OnPresetAccountEnable(object sender, ShortcutEventArgs e)
		{
			Guid guid = new Guid();

			try
			{
				guid = new Guid(e.Value as string);
			}
			catch
			{
			}

			if (guid != new Guid())
			{
				var searchResults = AccountManager.Accounts.Where(x => x.ID == guid);
				if (searchResults.Any())
				{
					searchResults.First().IsDefault = true;
				}
			}
			else
			{
				var searchResults = AccountManager.Accounts.Where(x => x.PresetName == e.Value as string && x.IsDefault == false);
				if(searchResults.Any())
				{
					searchResults.First().IsDefault = true;
				}
			}
		}

		/// <summary>
		/// Mirror of OnPresetAccountEnable: disables by GUID, or else the first enabled account
		/// with that preset name.
		/// </summary>
		private void OnPresetAccountDisable(object sender, ShortcutEventArgs e)
		{
			Guid guid = new Guid();

			try
			{
				guid = new Guid(e.Value as string);
			}
			catch
			{
			}

			if (guid != new Guid())
			{
				var searchResults = AccountManager.Accounts.Where(x => x.ID == guid);
				if (searchResults.Any())
				{
					searchResults.First().IsDefault = false;
				}
			}
			else
			{
				var searchResults = AccountManager.Accounts.Where(x => x.PresetName == e.Value as string && x.IsDefault == true);
				if (searchResults.Any())
				{
					searchResults.First().IsDefault = false;
				}
			}
		}

		/// <summary>
		/// A bool value sets tag editing; any other value toggles it. The resolved mode is written
		/// back into e.Value.
		/// </summary>
		private void OnEditTagsShortcutTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Window == null)
			{
				return;
			}

			bool newMode;
			if (e.Value is bool)
			{
				newMode = (bool)e.Value;
			}
			else
			{
				newMode = !m_Window.IsEditingTags;
			}

			e.Value = newMode;

			m_Window.IsEditingTags = newMode;
			m_Window.SetTagEditMode(newMode);
		}

		/// <summary>
		/// Switches the active output's clip list or playlist to index, depending on its mode.
		/// Other modes, and indices past the end, are ignored.
		/// </summary>
		private void OnSelectCollectionTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Model == null)
			{
				return;
			}

			if (!(e.Value is int))
			{
				return;
			}

			int index = (int)e.Value;
			OutputModel output = m_Model.Output(m_Model.ActiveOutput);
			var mode = output.ActiveMode;

			if (mode == OutputModel.Mode.eClips)
			{
				ObservableCollection<ClipsModel> clips = m_Model.Clips;
				if (index < clips.Count)
				{
					output.Clips = clips[index];
				}
			}
			else if (mode == OutputModel.Mode.ePlaylist)
			{
				ObservableCollection<PlaylistModel> playlists = m_Model.Playlists;
				if (index < playlists.Count)
				{
					output.Playlist = playlists[index];
				}
			}
		}

		/// <summary>
		/// Shows the tag tab at index when it exists.
		/// </summary>
		private void OnSelectTagsCollectionTriggered(object sender, ShortcutEventArgs e)
		{

			if ((m_Window == null) || (m_Model == null))
			{
				return;
			}

			if (!(e.Value is int))
			{
				return;
			}

			int index = (int)e.Value;

			if ((index >= 0) && (m_Model.TagsCollection != null) && (index < m_Model.TagsCollection.Count))
				m_Window.CurrentTag = m_Model.TagsCollection[index];
		}


			/// <summary>
			/// Selects and plays the clip with the given ID on the active output. The camera
			/// defaults to the first recorded input, or 0, and is replaced by the "camera" value
			/// only when the window reports that camera as recording. After playback starts, the
			/// clip is reported back as "parentID-ID".
			/// </summary>
			private void OnPlayClipWithIDTriggered(object sender, ShortcutEventArgs args)
		{
			if (m_Window == null || m_Model == null || m_Controller == null)
			{
				return;
			}

			string id = args.GetValue("id") as string;
			if (string.IsNullOrEmpty(id))
			{
				return;
			}

			int camera = (m_Window.RecordedInputs.Count > 0) ? m_Window.RecordedInputs[0] : 0;

			int? globalVariableCamera = args.GetValue("camera") as int?;
			if (globalVariableCamera != null && m_Window.IsRecordingCamera(globalVariableCamera.Value))
			{
				camera = globalVariableCamera.Value;
			}

			int listIndex;
			int clipIndex;
			if (FindClipWithID(id, out listIndex, out clipIndex))
			{
				Clip clip = m_Model.Clips[listIndex][clipIndex];

				PlaybackController playa = m_Controller.GetActivePlaya();
				playa.IgnoreRenders = true;

				OutputModel output = m_Model.Output(m_Model.ActiveOutput);
				output.ActiveMode = OutputModel.Mode.eClips;

				output.Clips = m_Model.Clips[listIndex];
				m_Window.SelectClip(clip, camera);

				playa.IgnoreRenders = false;
				playa.RenderClip(clip, clip.IsNative ? camera : -1);
				playa.Play(true);

				Shortcuts.GetShortcuts().SetAndSendState("play-clip-with-id", $"{clip.ParentID}-{clip.ID}");
			}
		}

		private void OnShareAddClipWithIDTriggered(object sender, ShortcutEventArgs args)
		{
			if (m_Window == null || m_Controller == null)
			{
				return;
			}

			string id = args.GetValue("clipid") as string;
			if (string.IsNullOrEmpty(id))
			{
				return;
			}

			// cameras is a '|' list of 1-based numbers converted to 0-based, so "1|3" gives 0 and
			// 2. Zero, negative and non-numeric entries are dropped, and nothing is shared without
			// at least one valid camera.
			List<int> cameras = new List<int>();
			var celays = args.GetValue("cameras") as string;
			if (string.IsNullOrEmpty(celays))
			{
				return;
			}

			string[] camsplit = celays.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			if (camsplit == null || camsplit.Length == 0)
			{ 
				return; 
			}

			int temp = 0;
			foreach (var i in camsplit)
			{
				if (int.TryParse(i, out temp))
					if (temp > 0)
						cameras.Add(temp - 1);
			}

			if (cameras.Count == 0)
			{ 
				return; 
			}

			List<string> comments = new List<string>();
			string commentstring = args.GetValue("comments") as string;
			if (!string.IsNullOrEmpty(commentstring))
			{
				// Comments are split on '|' keeping empty entries, so "a||b" yields three
				// comments.
				string[] rowsplit = commentstring.Split(new char[] { '|' });
				if (rowsplit != null && rowsplit.Length != 0)
				{
					foreach (var row in rowsplit)
					{
						comments.Add(row);
					}
				}
			}

			int listIndex,   clipIndex;
			if (FindClipWithID(id, out listIndex, out clipIndex))
			{
				Clip clip = m_Model.Clips[listIndex][clipIndex];
				if (clip != null)
				{
					theWindow.AddItemToSocialMedia(clip, cameras, comments.Count == 0 ? null : comments);
				}
			}
		}

		/// <summary>
		/// Sets or toggles looping on the output named by the shortcut. The loop state reported
		/// afterward comes from the active player, which may belong to a different output.
		/// </summary>
		private void OnToggleLoopTriggered(object sender, ShortcutEventArgs args)
		{
			if (m_Controller == null)
			{
				return;
			}

			PlaybackController playback = m_Controller.Playa(GetOutputIndexForShortcut(args.ShortcutName));
			if (playback == null)
			{
				return;
			}

			bool loopOnOff;

			if (args.Value is bool)
			{
				loopOnOff = (bool)args.Value;
			}
			else
			{
				loopOnOff = !playback.GetLoop();
			}

			playback.SetLoop(loopOnOff);

			Shortcuts.GetShortcuts().SetState("loop", m_Controller.GetActivePlaya().GetLoop());
		}

		/// <summary>
		/// Forwards an external macro as an "ext" XML element with one attribute per dictionary
		/// entry. A "netN" shortcut sends it as a command to switcher input N-1 through the network
		/// input state. "gpi" and "ext" send it through the Xml object.
		/// </summary>
		private void OnExternalMacroShortcutTriggered(object sender, ShortcutEventArgs args)
		{
			if (args.Value != null && args.Value.GetType() == typeof(Dictionary<string, object>))
			{
				XElement macroextXml = new XElement("ext");
				foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)args.Value)
				{
					macroextXml.SetAttributeValue(pair.Key, pair.Value);
				}


				using (Xml xml = new Xml(macroextXml.ToString()))
				{
					if (args.ShortcutName.ToLower().StartsWith("net"))
					{
						int input = 0;
						// Only the single character after "net" is read: "net2" gives input 2 and
						// switcher input 1, and "net12" gives input 1.
						int.TryParse(args.ShortcutName.Substring(3, 1), out input);

						// The builder and state are created once and shared. Syncing before adding
						// picks up pending state, and Changed marks the new command for sending.
						lock (_record_command_lock)
						{
							if (_inputui == null)
							{
								_inputui = FrameWork.Data.Network.inputs_ui.CreateBuilder();
							}

							if (_network_inputui_state == null)
							{
								_network_inputui_state = new StateDataNonblocking<FrameWork.Data.Network.inputs_ui.Builder>("Network.inputs_ui", _inputui);
							}

							if (_network_inputui_state.SyncNeeded())
							{
								_network_inputui_state.Sync();
							}

							FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type.Builder ndi_send_command = FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type.CreateBuilder();
							ndi_send_command.SetSwitcherInput(input - 1);
							ndi_send_command.SetCommand(macroextXml.ToString());

							_inputui.NdiSendCommandList.Add(ndi_send_command.Build());
							_network_inputui_state.Changed();
						}
					}
					else if (args.ShortcutName.ToLower() == "gpi")
					{
						xml.Send("gpi|0:command");
					}
					else if (args.ShortcutName.ToLower() == "ext")
					{
						xml.Send("macroext|0:command");
					}
				}
			}
		}

		/// <summary>
		/// Value is a '|' list of file paths, imported into the current clip list.
		/// </summary>
		private void OnImportFileClipslistTriggered(object sender, ShortcutEventArgs e)
		{
			if (e.Value is string)
			{
				string str = e.Value.ToString();
				if (!string.IsNullOrEmpty(str))
				{
					string[] strAry = str.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
					if (strAry == null || strAry.Length == 0)
					{
						return;
					}

					m_Window.GetCurrentClipsModel().import_clips(new ArrayList(strAry), false);
				}
			}
		}

		/// <summary>
		/// Same as the clip-list import, but into the current playlist.
		/// </summary>
		private void OnImportFilePlaylistTriggered(object sender, ShortcutEventArgs e)
		{
			if (e.Value is string)
			{
				string str = e.Value.ToString();
				if (!string.IsNullOrEmpty(str))
				{
					string[] strAry = str.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
					if (strAry == null || strAry.Length == 0)
					{
						return;
					}
					m_Window.GetCurrentPlaylistModel().import_clips(new ArrayList(strAry), false);
				}
			}
		}

		/// <summary>
		/// Imports the music file if it is not imported yet, then sets it as the music track of the
		/// current playlist.
		/// </summary>
		private void OnImportFileMusicTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Model == null || m_Controller == null || m_Window == null) 
			{
				return;
			}

			if (e.Value is string)
			{
				string str = e.Value.ToString();
				if (!string.IsNullOrEmpty(str))
				{
					MusicFileModel musicfile = m_Model.GetMusicFileModel(str, false);
					if (musicfile == null)
					{ 
						return; 
					}

					if (!musicfile.Imported)
					{
						m_Controller.GetMusicController().Import(new string[] { str });
					}

					// Set import music on to this playlist
					m_Window.GetCurrentPlaylistModel().MusicTrack.FileModel = musicfile;
				}
			}
		}

		/// <summary>
		/// Appends a playlist or tag tab and names it from tab_name; other types are ignored. Tag
		/// tabs are created with -1 as their size argument.
		/// </summary>
		private void OnAddNewTabShortcutTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Model == null)
			{
				return;
			}

			string type = e.GetValue("type") as string;
			if (string.IsNullOrEmpty(type))
			{
				return;
			}

			string name = e.GetValue("tab_name") as string;

			if (type == "playlist")
			{
				m_Model.AddNewPlaylist();
				int numTabs = m_Model.Playlists.Count;
				PlaylistModel newPlaylist = m_Model.Playlists[numTabs - 1];
				if (newPlaylist != null)
				{
					newPlaylist.Name = name;
				}

			}
			else if (type == "tagslist")
			{
				m_Model.AddNewTagsList(-1);
				int numTabs = m_Model.TagsCollection.Count;
				Tags tags = m_Model.TagsCollection[numTabs - 1];
				if (tags != null)
				{
					tags.Name = name;
				}
			}
		}

		/// <summary>
		/// An index that is missing or out of range stays -1, which RemoveTab rejects. Confirmation
		/// is always skipped.
		/// </summary>
		private void OnDeleteTabShortcutTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Model == null)
			{
				return;
			}

			string type = e.GetValue("type") as string;
			if (string.IsNullOrEmpty(type))
			{
				return;
			}

			int index = -1;

			int numTabsMax = -1;
			if (type == "clipslist")
			{
				numTabsMax = m_Model.Clips.Count;
			}
			else if (type == "playlist")
			{
				numTabsMax = m_Model.Playlists.Count;
			}
			else if (type == "tagslist")
			{
				numTabsMax = m_Model.TagsCollection.Count;
			}

			int? tabIndex = e.GetValue("tab_index") as int?;
			if (tabIndex != null && tabIndex >= 0 && tabIndex < numTabsMax)
			{
				index = tabIndex.Value;
			}

			m_Controller.Ops.RemoveTab(index, type, true);
		}

		/// <summary>
		/// Creates a clip on the active output's list, only while recording. The in point comes
		/// from inpoint, raised to at least the recording's current time. The out point comes from
		/// outpoint or, if absent, from the elapsed recording time. A single comment names every
		/// camera; several comments name cameras in order.
		/// </summary>
		private void OnCreateClipWithMetadataTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Window == null || m_Model == null || m_Controller == null)
			{
				return;
			}

			if (m_Model.Recording)
			{
				OutputModel output = m_Model.Output(m_Model.ActiveOutput);
				if (output == null)
				{
					return;
				}

				double frameRate = m_Controller.TheApp.Settings.FrameRate;

				string inpoint = e.GetValue("inpoint") as string;
				if (string.IsNullOrEmpty(inpoint))
				{
					return;
				}

				double clipIn = TimeCodeUtilities.ConvertStringToSeconds(inpoint, frameRate);

				int activeCamera;
				double currentTime;
				double elapsedTime;
				m_Model.GetRecordingStatus(out activeCamera, out currentTime, out elapsedTime);

				string aliases = e.GetValue("comments") as string;
				if (string.IsNullOrEmpty(aliases))
				{
					return;
				}

				string[] aliasesAry = aliases.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				if (aliasesAry == null)
				{
					return;
				}

				double clipOut;
				string outpoint = e.GetValue("outpoint") as string;
				if (string.IsNullOrEmpty(outpoint))
				{
					clipOut = elapsedTime;
				}
				else
				{
					clipOut = TimeCodeUtilities.ConvertStringToSeconds(outpoint, frameRate);
				}

				Clip newClip = new Clip(activeCamera, frameRate, currentTime, Double.MaxValue, Math.Max(currentTime, clipIn), clipOut);
				if (aliasesAry.Length == 1)
				{
					for (int cameraIndex = 0; cameraIndex < newClip.Aliases.Count; cameraIndex++)
					{
						newClip.Aliases[cameraIndex] = aliasesAry[0];
					}
				}
				else
				{
					for (int inputIndex = 0; inputIndex < aliasesAry.Length && inputIndex < newClip.Aliases.Count; inputIndex++)
					{
						newClip.Aliases[inputIndex] = aliasesAry[inputIndex];
					}
				}

				// The new clip is appended and renumbered on its own, then reported to the
				// controller with the output's live camera.
				output.Clips.Add(newClip);
				output.Clips.ReSyncID(output.Clips.Count - 1, 1);

				m_Controller.ClipAdded(newClip, output.LiveCamera);

				ShowClipCreationMessage(newClip);
			}
		}

		private void ShowClipCreationMessage(Clip clip)
		{
			string clipID = string.Format("{0}-{1}", clip.ParentID, clip.ID);
			string notifMessage = string.Format("Created Clip {0}", clipID);
			NotificationSystem.Instance.AddMessage(notifMessage, PriorityLevel.eRequest);
		}

		/// <summary>
		/// add_to_playlist_tab copies playlist items into playlist tab_index. add_to_clips_tab
		/// copies clips into clip tab tab_index, or into playlist tab_index when type is
		/// "playlist". item_id holds '|'-separated IDs.
		/// </summary>
		private void OnAddClipsToTabTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Model == null)
			{
				return;
			}

			bool isPlaylistItem = e.ShortcutName == "add_to_playlist_tab" ? true : false;

			int index = -1;

			int numTabsMax = (isPlaylistItem || (e.GetValue("type") as string) == "playlist") ? m_Model.Playlists.Count : m_Model.Clips.Count;

			int? tabIndex = e.GetValue("tab_index") as int?;
			if (tabIndex != null && tabIndex >= 0 && tabIndex < numTabsMax)
			{
				index = tabIndex.Value;
			}

			if (index < 0)
			{
				return;
			}

			string itemID = e.GetValue("item_id") as string;
			if (string.IsNullOrEmpty(itemID))
			{
				return;
			}

			string[] selectedItemStringID = itemID.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			if (selectedItemStringID == null)
			{
				return;
			}

			string itemType = e.GetValue("type") as string;
			if (string.IsNullOrEmpty(itemType) && !isPlaylistItem)
			{
				return;
			}

			if (!isPlaylistItem)
			{
				CopyToClipsWithID(index, selectedItemStringID, itemType == "playlist");
			}
			else
			{
				CopyToPlaylistWithID(index, selectedItemStringID);
			}
		}

		/// <summary>
		/// Selects tab index on the clips or playlist tab control. The value must be numeric, or
		/// Int32.Parse throws.
		/// </summary>
		private void OnGotoTabTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Model == null || m_Window == null)
			{
				return;
			}

			bool isPlaylistItem = e.ShortcutName == "goto_playlist_tab" ? true : false;

			int index = Int32.Parse(e.Value.ToString());

			TabControl tabControl = isPlaylistItem ? theWindow.PlaylistTab : theWindow.ClipsTab;

			if (tabControl != null)
			{
				tabControl.SelectedIndex = index;
			}
		}

		private void OnGrabStillShortcutTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Controller == null)
			{
				return;
			}

			m_Controller.GrabStill();
		}

		/// <summary>
		/// The output shortcuts from here on map their name prefix to an output with
		/// GetOutputIndexForShortcut and ignore values of the wrong type.
		/// </summary>
		private void OnOutputClipSelectTriggered(object sender, ShortcutEventArgs e)
		{
			string id = e.Value as string;
			if (!string.IsNullOrEmpty(id))
			{
				SelectOnOutput(id, GetOutputIndexForShortcut(e.ShortcutName));
			}
		}

		private void OnOutputClipMoveTriggered(object sender, ShortcutEventArgs e)
		{
			var jogDistance = e.Value as int?;
			if (jogDistance != null)
			{
				SkipOutput(jogDistance.Value, GetOutputIndexForShortcut(e.ShortcutName));
			}
		}

		private void OnOutputPositionPlayTriggered(object sender, ShortcutEventArgs e)
		{
			var position = e.GetValue("position") as double?;
			var speed = e.GetValue("speed") as double?;
			if (position != null || speed != null)
			{
				PositionPlayOutput(position, speed, GetOutputIndexForShortcut(e.ShortcutName));
			}
		}

		private void OnOutputJogTriggered(object sender, ShortcutEventArgs e)
		{
			double? jogValue = e.Value as double?;
			if (jogValue != null)
			{
				JogOutput(jogValue.Value, GetOutputIndexForShortcut(e.ShortcutName));
			}
		}

		private void OnOutputGotoTimecodeTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Window == null)
			{
				return;
			}

			string shortcutValue = e.Value as string;
			if (!string.IsNullOrEmpty(shortcutValue))
			{
				m_Window.GoToTimeCode(shortcutValue, GetOutputIndexForShortcut(e.ShortcutName));
			}
		}

		private void OnOutputStepTriggered(object sender, ShortcutEventArgs e)
		{
			int? stepFrames = e.Value as int?;
			if (stepFrames != null)
			{
				StepOutput(stepFrames.Value, GetOutputIndexForShortcut(e.ShortcutName));
			}
		}

		private void OnSetAirsendAutoplayTriggered(object sender, ShortcutEventArgs e)
		{
			bool? autoplayValue = e.Value as bool?;
			if (autoplayValue != null && SerializedSettings.Instance != null)
			{
				SerializedSettings.Instance.AirPlayAutoPlay = autoplayValue.Value;
			}
		}

		/// <summary>
		/// Sets one property, prop = value, on clip or playlist items: on the item in item_id, or
		/// on every selected row when no ID is given. A clip's ID cannot be set this way.
		/// </summary>
		private void OnSetItemPropTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Model == null || m_Window == null)
			{
				return;
			}

			string listType = e.GetValue("type") as string;
			if (string.IsNullOrEmpty(listType) || (listType != "clipslist" && listType != "playlist"))
			{
				return;
			}

			string[] propertyNameList = new string[] { e.GetValue("prop") as string };
			if (string.IsNullOrEmpty(propertyNameList[0]))
			{
				return;
			}

			object[] valueList = new object[] { e.GetValue("value") };
			if (valueList[0] == null)
			{
				return;
			}

			string itemID = e.GetValue("item_id") as string;

			// For playlists, TransitionIndex is expanded into the seven transition properties of
			// the transition at that index, applied in order.
			if (listType == "playlist" && propertyNameList[0] == "TransitionIndex")
			{
				int transitionIndex;
				try
				{
					transitionIndex = (int)Convert.ChangeType(valueList[0], typeof(int));

					bool useTransition = false;
					string transitionName = null;
					string transitionPath = null;
					string effectPath = null;
					string reversePath = null;
					double length = 0.0;
					double multiplier = 0.0;

					if (!m_Window.GetPlaylistTransitionAtIndex(transitionIndex, ref useTransition, ref transitionName, ref transitionPath, ref effectPath, ref reversePath, ref length, ref multiplier))
					{
						return;
					}

					propertyNameList = new string[] { "UseTransition", "TransitionName", "TransitionEffectPath", "EffectAudioFilePath", "EffectReverseAudioFilePath", "TransitionDefaultLength", "TransitionMultiplier" };
					valueList = new object[] { useTransition, transitionName, transitionPath, effectPath, reversePath, length, multiplier };
				}
				catch
				{
					return;
				}
			}
			else if (listType == "clipslist" && propertyNameList[0] == "ID")
			{
				return;
			}

			ClipsModel clipsModelUsed = null;
			List<Clip> selectedClips = null;

			PlaylistModel playlistModelUsed = null;
			List<PlayListItem> selectedPlaylistItems = null;

			int maxItemsAffected = 0;
			for (int index = 0; index < propertyNameList.Length; index++)
			{
				string propertyName = propertyNameList[index];
				object value = valueList[index];

				if (!string.IsNullOrEmpty(itemID))
				{
					switch (listType)
					{
						case "clipslist":
							SetClipItemProperty(itemID, propertyName, value, ref clipsModelUsed);
							break;
						case "playlist":
							SetPlaylistItemProperty(itemID, propertyName, value, ref playlistModelUsed);
							break;
					}

					maxItemsAffected = Math.Max(maxItemsAffected, 1);
				}
				else
				{
					int numItemsAffected = 0;
					switch (listType)
					{
						case "clipslist":
							if (selectedClips == null)
							{
								// The selection is fetched once and reused for every property in
								// the list.
								selectedClips = m_Window.GetSelectedDataGridItems<Clip, ClipsModel>(ref clipsModelUsed);
							}

							selectedClips.ForEach((Clip clip) =>
							{
								numItemsAffected++;
								SetItemProperty<Clip>(clip, propertyName, value);
							});
							break;
						case "playlist":
							if (selectedPlaylistItems == null)
							{
								selectedPlaylistItems = m_Window.GetSelectedDataGridItems<PlayListItem, PlaylistModel>(ref playlistModelUsed);
							}

							selectedPlaylistItems.ForEach((PlayListItem clip) =>
							{
								numItemsAffected++;
								SetItemProperty<PlayListItem>(clip, propertyName, value);
							});
							break;
					}

					maxItemsAffected = Math.Max(maxItemsAffected, numItemsAffected);
				}
			}

			// After playlist changes, end times are recomputed from the first item, and players
			// showing that playlist reload it.
			if (playlistModelUsed != null)
			{
				playlistModelUsed.UpdateEndsAt(0);

				for (int outputIndex = 0; outputIndex < m_Model.NumOutputs; outputIndex++)
				{
					OutputModel output = m_Model.Output(outputIndex);
					if (output.ActiveMode == OutputModel.Mode.ePlaylist && output.Playlist == playlistModelUsed)
					{
						m_Controller.Playa(outputIndex).RefreshProject();
					}
				}
			}
		}

		/// <summary>
		/// With no item_id, moves the selected playlist rows to position pos, clamped to the grid's
		/// rows. Clip lists, and calls that give an item ID, do nothing.
		/// </summary>
		private void OnMoveItemTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Window == null)
			{
				return;
			}

			string listType = e.GetValue("type") as string;
			if (string.IsNullOrEmpty(listType))
			{
				return;
			}

			object val = e.GetValue("pos");
			if (e.GetValue("pos") == null)
			{
				return;
			}

			int dirParam = 0;
			try
			{
				if (val.GetType() != typeof(int))
				{
					dirParam = (int)Convert.ChangeType(val, typeof(int));
				}
				else
				{
					dirParam = (int)val;
				}
			}
			catch
			{
				return;
			}

			string itemID = e.GetValue("item_id") as string;
			if (string.IsNullOrEmpty(itemID))
			{
				ReplayDataGrid senderDataGrid = null;
				switch (listType)
				{
					case "clipslist":
						break;
					case "playlist":
						senderDataGrid = m_Window.GetSelectedDataGrid<PlayListItem>();
						break;
				}

				if (senderDataGrid != null && senderDataGrid.Items.Count > 0)
				{
					if (dirParam < 0)
					{
						dirParam = 0;
					}
					else if (dirParam >= senderDataGrid.Items.Count)
					{
						dirParam = senderDataGrid.Items.Count - 1;
					}

					// The destination row may have no container yet when the grid is virtualized;
					// scrolling to it generates one.
					DataGridRow destRow = senderDataGrid.ItemContainerGenerator.ContainerFromIndex(dirParam) as DataGridRow;
					if (destRow == null)
					{
						senderDataGrid.ScrollIntoView(senderDataGrid.Items[dirParam]);
						destRow = senderDataGrid.ItemContainerGenerator.ContainerFromIndex(dirParam) as DataGridRow;
					}

					ReplayDataGrid.DragDropData dragData = senderDataGrid.GetDragDropData(dirParam >= 0);
					if (dragData != null)
					{
						senderDataGrid.TransferData(dragData, destRow, null, false);
					}
				}
			}
		}

		/// <summary>
		/// Deletes the item in item_id when one is given, otherwise every selected row, then
		/// refocuses. A selection ending at lastIndex 7, with 3 rows removed and index 5, refocuses
		/// min(3, 5) = 3.
		/// </summary>
		private void OnDeleteItemTriggered(object sender, ShortcutEventArgs e)
		{
			if (m_Window == null)
			{
				return;
			}

			string listType = e.GetValue("type") as string;
			if (string.IsNullOrEmpty(listType))
			{
				return;
			}

			string itemID = e.GetValue("item_id") as string;
			if (!string.IsNullOrEmpty(itemID))
			{
				switch (listType)
				{
					case "clipslist":
						DeleteClipItem(itemID);
						break;
					case "playlist":
						DeletePlaylistItem(itemID);
						break;
				}
			}
			else
			{
				int index = -1;
				int region = -1;
				int numItemsAffected = 0;
				int lastIndex = 0;

				ClipsModel modelBeingUsed = null;
				switch (listType)
				{
					case "clipslist":
						index = m_Window.GetSelectedDataGridSelectionIndex<Clip>(ref lastIndex, ref region);
						m_Window.GetSelectedDataGridItems<Clip, ClipsModel>(ref modelBeingUsed).ForEach((Clip clip) =>
						{
							numItemsAffected++;
							modelBeingUsed.Remove(clip);
						});

						m_Window.ResetSelectedDataGridFocus<Clip>(Math.Min(lastIndex - numItemsAffected - 1, index), region);
						break;
					case "playlist":
						PlaylistModel playlistModelUsed = null;
						index = m_Window.GetSelectedDataGridSelectionIndex<PlayListItem>(ref lastIndex, ref region);
						m_Window.GetSelectedDataGridItems<PlayListItem, PlaylistModel>(ref playlistModelUsed).ForEach((PlayListItem clip) =>
						{
							numItemsAffected++;
							playlistModelUsed.Remove(clip);
						});

						m_Window.ResetSelectedDataGridFocus<PlayListItem>(Math.Min(lastIndex - numItemsAffected - 1, index), region);
						break;
				}
			}
		}

		/// <summary>
		/// The shortcut's last character is the 1-based camera, so "toggle_cam_column_3" updates
		/// camera index 2. The value is parsed as a bool.
		/// </summary>
		private void OnCameraToglledVisibilityShortcurtTriggered(object sender, ShortcutEventArgs e)
		{
			if (e.Value != null)
			{
				int index = int.Parse(e.ShortcutName.Last().ToString()) - 1;

				theWindow.CamVisibility[index] = bool.Parse(e.Value.ToString());

				theWindow.CameraAngleToggleButtons[index].IsChecked = theWindow.CamVisibility[index];
			}
		}
	}
}
