/*
 * Connects the remote-capture window to the capture card's hardware sources. It forwards a fixed
 * set of window messages to the preview mouse handler, and passes genlock state to the clock
 * resource and the notification system. It groups the card's SDI channels under each Quadlink
 * source into m_CardInputChannelInfoList and m_CardOutputChannelInfoList, then subscribes to
 * format-change events. Those events clear other outputs' selections that clash with a
 * video-and-alpha pair or a 12G neighbour. The source-changed overrides fall back to an SDI
 * source, adjust quality, drop duplicate output selections and then call the base handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.External;


namespace LorraVel
{
    using Application = System.Windows.Application;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : RemoteCaptureWindow
	{
		#region Keyboard and Mouse Event Handlers and Code

		/// <summary>
		/// Static hook, so the window is looked up through the application's Window property rather
		/// than passed in. handled is reset first so that messages outside the six listed ids go on
		/// to default processing untouched; only the listed ids reach OnPreviewWindowMouseMessage,
		/// which may set handled.
		/// </summary>
		private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			handled = false;
			// Messages can arrive before the application or its main window exists, or after they
			// are gone; returning zero with handled false leaves them to default processing.
			if (Application.Current == null || Application.Current.MainWindow == null)
			{
				return IntPtr.Zero;
			}
			MainWindow window = ((RemoteCaptureApp)Application.Current).Window as MainWindow;
			if (window == null)
			{
				return IntPtr.Zero;
			}
			if (msg == 512 || msg == 513 || msg == 3026
				|| msg == 515 || msg == 516 || msg == 3024)
			{
				return window.OnPreviewWindowMouseMessage(msg, wParam, lParam, ref handled);
			}

			return IntPtr.Zero;
		}

		public virtual void OnLogoMouseLeave(object sender, MouseEventArgs e)
		{
		}

		public virtual void OnLogoMouseEnter(object sender, MouseEventArgs e)
		{
		}

		#endregion Keyboard and Mouse Event Handlers and Code

		/// <summary>
		/// The event may be raised off the UI thread, and FindResource needs the dispatcher, so the
		/// update is marshalled. Nothing happens when the TheClockUpdater resource is missing or is
		/// not a TimeClient.
		/// </summary>
		private void OnGenlockTypeGenlockStatusChanged(object sender, EventArgs e)
		{
			GenlockInput genlock = sender as GenlockInput;
			if (genlock == null)
			{
				return;
			}
			NetUtilities.BeginInvokeIfNecessary(() =>
			{
				TimeClient clockUpdater = FindResource("TheClockUpdater") as TimeClient;
				if (clockUpdater != null)
				{
					clockUpdater.IsGenlockFrameLocked = genlock.GenlockStatusLocked;
				}
			});
		}

		/// <summary>
		/// Only a wait that ended in timeout posts a message; a change back to false posts nothing.
		/// </summary>
		private void OnGenlockTypeGenlockWaitChanged(object sender, EventArgs e)
		{
			GenlockInput genlock = sender as GenlockInput;
			if (genlock == null)
			{
				return;
			}
			NetUtilities.BeginInvokeIfNecessary(() =>
			{
				if (genlock.GenlockWaitTimeout)
				{
					NotificationSystem.Instance.AddMessage("No Genlock reference detected.", PriorityLevel.None, false, false);
				}
			});
		}

		/// <summary>
		/// The CLR shutdown runs on a thread-pool task, so this returns at once and the cursor
		/// reset is not held up behind it.
		/// </summary>
		void ForceExit()
		{
			System.Threading.Tasks.Task.Run(() => Framework.Utilities.CLR.CLRManager.ExitCLRManager());

			Mouse.OverrideCursor = null;   //  Restore the mouse cursor.
		}

		/// <summary>
		/// Runs only while the list exists and is still empty, so later calls add no duplicate
		/// groups. Each Quadlink input gets one card_channel_info naming its SDI channels; the
		/// HasMatroxLE4Card and HasDeltacastCard branches match channels differently.
		/// </summary>
		private void ConfigureExtInputSources()
		{
			if (m_CardInputChannelInfoList != null && m_CardInputChannelInfoList.Count == 0)
			{
				// The two lists split the brand's non-null inputs by whether the name contains
				// "Quadlink", so no input appears in both.
				List<VideoInput> quadlinkInputs = m_App.ExtInputSettings.VideoInputs.Where(x => x != null && x.Manufacturer == _CardBrand && x.Name.Contains("Quadlink")).ToList();
				List<VideoInput> sdiInputs = m_App.ExtInputSettings.VideoInputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();
				_numDeltacastInputs = m_App.HasDeltacastOrMatroxCard ? sdiInputs.Count : 0;

				for (int x = 0; x < quadlinkInputs.Count; x++)
				{
					var quadInput = quadlinkInputs[x].Name;
					card_channel_info info = new card_channel_info();
					info.QuadlinkChannelName = quadInput;
					if (m_App.HasMatroxLE4Card)
					{
						// The named group repeats, and Captures keeps every repetition rather than
						// only the last one. For example, "(1, 2,3)" yields "1", "2" and "3".
						var channel_idx = Regex.Matches(quadInput, @"\(\s*(?<num>\d+)\s*(\,\s*(?<num>\d+)\s*)*\)")
						.Cast<Match>()
						.SelectMany(m => m.Groups["num"].Captures.Cast<Capture>()).Select(x => x.Value).ToArray();

						for (int i = 0; i < sdiInputs.Count; i++)
						{
							var sdiInputName = sdiInputs[i].Name;
							// Only the last character is compared, so a name ending in "12" is
							// treated as channel "2".
							var channelIdx = sdiInputName.Substring(sdiInputName.Length - 1, 1);
							// Search the list of channel indeices to make sure that this idx lives in
							bool idxExists = channel_idx.Where(x => x == channelIdx).Any();
							int inputNo;
							// Matching is by string equality against the captured digits. A name
							// whose last character is not a digit fails TryParse and is skipped.
							if (Int32.TryParse(channelIdx, out inputNo))
							{
								if (idxExists)
								{
									if (info.SDIChannelNames == null)
									{
										info.SDIChannelNames = new List<string>();
									}

									info.SDIChannelNames.Add(sdiInputs[i].Name);
								}
							}
						}
					}
					else if (m_App.HasDeltacastCard)
					{
						// The first Quadlink takes SDI positions 0–3, and any later one takes
						// positions 4–7. A name is added only when its parsed channel number
						// equals position + 1, so position 2 needs a name for channel 3.
						var startIdx = x == 0 ? 0 : 4;
						for (int y = startIdx; y < 4 + startIdx; y++)
						{
							if (sdiInputs.Count > 0 && y < sdiInputs.Count)
							{
								int deltaCastInput;
								var sdiInput = sdiInputs[y].Name;
								var deltacastChannelIdx = sdiInput.Substring(sdiInput.Length - 1, 1);
								// Names ending in G carry their digit seven characters from the
								// end. For example, "1 - 12G" has length 7, so index 0 gives "1".
								if (deltacastChannelIdx == "G" || deltacastChannelIdx == "g")
								{
									deltacastChannelIdx = sdiInput.Substring(sdiInput.Length - 7, 1);
								}
								bool conversionSucceeded = Int32.TryParse(deltacastChannelIdx, out deltaCastInput);
								// break ends the scan for this Quadlink at the first unparsable or
								// out-of-range number, so later positions in its window are not
								// checked.
								if (!conversionSucceeded || deltaCastInput > sdiInputs.Count)
								{
									break;
								}
								if (info.SDIChannelNames == null)
								{
									info.SDIChannelNames = new List<string>();
								}
								if (deltaCastInput == y + 1)
								{
									info.SDIChannelNames.Add(sdiInputs[y].Name);
								}
							}
						}
					}
					// The group is stored even when no channel matched; SDIChannelNames then stays
					// null.
					m_CardInputChannelInfoList.Add(info);
				}

				// Input format events are subscribed only when HasDeltacast12GCard is set, whereas
				// outputs always subscribe.
				if (m_App.HasDeltacast12GCard)
				{
					AttachExtInFormatChangedEvents();
				}
			}
		}

		/// <summary>
		/// Each call adds one handler per SDI input. The run-once guard in ConfigureExtInputSources
		/// is what keeps a handler from being attached twice.
		/// </summary>
		private void AttachExtInFormatChangedEvents()
		{
			List<VideoInput> sdiInputs = m_App.ExtInputSettings.VideoInputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();
			for (int x = 0; x < sdiInputs.Count; x++)
			{
				Input input = sdiInputs[x];
				if (input != null)
				{
					input.FormatNoChanged += OnExtInputFormatNoChanged;
				}
			}
		}

		/// <summary>
		/// Output grouping follows the parenthesised-number scheme for every card type. The
		/// run-once guard also limits AttachExtOutFormatChangedEvents to a single call.
		/// </summary>
		private void ConfigureExtOutputSources()
		{
			if (m_CardOutputChannelInfoList != null && m_CardOutputChannelInfoList.Count == 0)
			{
				List<VideoOutput> quadlinkOutputs = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && x.Name.Contains("Quadlink")).ToList();
				List<VideoOutput> sdiOutputs = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();
				_numDeltacastOutputs = m_App.HasDeltacastOrMatroxCard ? sdiOutputs.Count : 0;

				for (int x = 0; x < quadlinkOutputs.Count; x++)
				{
					var quadOutput = quadlinkOutputs[x].Name;
					var channel_idx = Regex.Matches(quadOutput, @"\(\s*(?<num>\d+)\s*(\,\s*(?<num>\d+)\s*)*\)")
						  .Cast<Match>()
						  .SelectMany(m => m.Groups["num"].Captures.Cast<Capture>()).Select(x => x.Value).ToArray();

					card_channel_info info = new card_channel_info();
					info.QuadlinkChannelName = quadOutput;

					for (int i = 0; i < sdiOutputs.Count; i++)
					{
						var sdiOutput = sdiOutputs[i].Name;
						var channelIdx = sdiOutput.Substring(sdiOutput.Length - 1, 1);
						// Without a 12G card, a name ending in "G" keeps "G" as its index, fails
						// TryParse and is left out of every group.
						if (m_App.HasDeltacast12GCard)
						{
							if (channelIdx == "G" || channelIdx == "g")
							{
								channelIdx = sdiOutput.Substring(sdiOutput.Length - 7, 1);
							}
						}
						
						// Search the list of channel indeices to make sure that this idx lives in
						bool idxExists = channel_idx.Where(x => x == channelIdx).Any();
						int inputNo;
						if (Int32.TryParse(channelIdx, out inputNo))
						{
							if (idxExists)
							{
								if (info.SDIChannelNames == null)
								{
									info.SDIChannelNames = new List<string>();
								}

								info.SDIChannelNames.Add(sdiOutputs[i].Name);
							}
						}
					}
					m_CardOutputChannelInfoList.Add(info);
				}

				AttachExtOutFormatChangedEvents();
			}
		}

		/// <summary>
		/// Sets SelectedOutputFormatType from the active outputs of this card brand, matched by
		/// name against its SDI outputs, and returns whether NTSC and PAL are mixed. Example: two
		/// PAL outputs and one NTSC output return true and select PAL. A tie selects NTSC. Outputs
		/// that are neither select PAL with no conflict.
		/// </summary>
		private bool CheckForVideoFormatConflicts()
		{
			bool hasFormatConflicts = false;

			List<ExternalOutputSourceController> activeOutputs = m_App.ExtOutputVideoSourceControllerList.Where(x => x.SelectedSourceDisplayName != "None" && x.CurrentExternalSource != null && (x.CurrentExternalSource as ExternalInputModel).ExtInput.Manufacturer == _CardBrand).ToList();

			// With no active output there is no standard to enforce, so the type is cleared.
			if (activeOutputs.Count == 0)
			{
				SelectedOutputFormatType = FormatType.None;

				return hasFormatConflicts;
			}

			List<VideoOutput> extOutputs = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();

			int numNtscOutputs = 0;
			int numPalOutputs = 0;
			for (int x = 0; x < activeOutputs.Count; x++)
			{
				var extOutput = extOutputs.Where(output => output.Name == activeOutputs[x].SelectedSourceDisplayName).FirstOrDefault();
				if (extOutput != null)
				{
					FormatType videoType = GetVideoStandard(extOutput.FormatNamesList[extOutput.FormatNo]);
					// A single active output decides the type alone, even when that type is None,
					// and can never conflict.
					if (activeOutputs.Count == 1)
					{
						SelectedOutputFormatType = videoType;

						return hasFormatConflicts;
					}

					if (videoType == FormatType.NTSC)
					{
						numNtscOutputs += 1;
					}
					if (videoType == FormatType.PAL)
					{
						numPalOutputs += 1;
					}
				}
			}
			hasFormatConflicts = numNtscOutputs > 0 && numPalOutputs > 0;
			if (hasFormatConflicts)
			{
				SelectedOutputFormatType = numPalOutputs > numNtscOutputs ? FormatType.PAL : FormatType.NTSC;
			}
			else
			{
				SelectedOutputFormatType = numNtscOutputs > 0 ? FormatType.NTSC : FormatType.PAL;
			}

			return hasFormatConflicts;
		}

		private void AttachExtOutFormatChangedEvents()
		{
			List<VideoOutput> sdiOutputs = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();
			for (int x = 0; x < sdiOutputs.Count; x++)
			{
				Input output = sdiOutputs[x];
				if (output != null)
				{
					output.FormatNoChanged += OnExtOutputFormatNoChanged;
				}
			}
		}

		/// <summary>
		/// Classifies by substring, checking NTSC markers before PAL ones. For example, "1080i
		/// 59.94" gives NTSC, "2160p 50p" gives PAL and "1080p 30" gives None.
		/// </summary>
		private FormatType GetVideoStandard(string formatName)
		{
			if (string.IsNullOrEmpty(formatName))
			{
				return FormatType.None;
			}

			if (formatName.Contains("24p") ||
				formatName.Contains("59.94") ||
				formatName.Contains("29.97") ||
				formatName.Contains("60i"))
			{
				return FormatType.NTSC;
			}

			if (formatName.Contains("25p") ||
				formatName.Contains("50p") ||
				formatName.Contains("50i"))
			{
				return FormatType.PAL;
			}

			return FormatType.None;
		}
		/// <summary>
		/// A null source here means the current source is not an ExternalSourceModel. Only a
		/// LorraVelProPlus with a 12G card recovers from it; otherwise the method returns without
		/// calling the base handler.
		/// </summary>
		protected override void ProcessVideoSourceChanged(ExternalInputSourceController controller)
		{
			int videoSwitcherInput = controller.SwitcherIn;

			// Auto-selection of External Switch Input
			ExternalSourceModel currentSource = controller.CurrentExternalSource as ExternalSourceModel;
			if (currentSource == null)
			{
				if (m_App.LorraVelProductType != LorraVelProductType.LorraVelProPlus || !m_App.HasDeltacast12GCard)
				{
					return;
				}

				// Triggered by a card type change event - fall back to the matching SDI source
				controller.SelectedSourceDisplayName = controller.SelectedSourceDisplayName.Replace(" - 12G", "");
				// Stripping the suffix turns, for example, "SDI 1 - 12G" into "SDI 1". The first
				// 2160p30 non-Quadlink video source whose name contains that text is taken; with
				// none found the controller goes to black and the base handler is skipped.
				List<ExternalSourceModel> sdiSources = controller.ExtInputVM.ExtInSourceList.Where(src => src.IsVideoSource && src.InputSourceType == InputSourceType.Org2160p30p && src.Name.Contains(controller.SelectedSourceDisplayName) && !src.Name.Contains("Quadlink")).ToList();
				if (!sdiSources.Any())
				{
					controller.ForceSetToBlack();
					return;
				}
				controller.CurrentExternalSource = sdiSources.FirstOrDefault();
				currentSource = controller.CurrentExternalSource as ExternalSourceModel;
			}

			// The GetType comparison is exact, so a subclass of ExternalInputModel counts as
			// false.
			AdjustQualityForHardwareInputs(videoSwitcherInput, currentSource.GetType() == typeof(ExternalInputModel));

			if (m_App.LorraVelProductType == LorraVelProductType.LorraVelProPlus)
			{
				OnExtInputHardwareSelection(true, controller);
				if (m_App.HasDeltacast12GCard)
				{
					// Each visible input preview showing this same source object may record it
					// unless the source type is Org12G.
					foreach(PreviewWindow previewWindow in m_App.InputPreviewWindows)
					{
						if (previewWindow != null && previewWindow.IsVisible)
						{
							InputVideoPreview inPreview = previewWindow as InputVideoPreview;
							if (inPreview != null && inPreview.NDIRecorderConfig != null)
							{
								if(inPreview.ExtInputVideoSourceController.CurrentExternalSource == controller.CurrentExternalSource)
								{
									if((controller.CurrentExternalSource as ExternalSourceModel).InputSourceType == InputSourceType.Org12G)
									{
										inPreview.NDIRecorderConfig.NDIRecordModel.CanRecord = false;
									}
									else
									{
										inPreview.NDIRecorderConfig.NDIRecordModel.CanRecord = true;
									}
								}
							}
						}
					}
				}
			}

			base.ProcessVideoSourceChanged(controller);
		}

		/// <summary>
		/// Audio changes pass false for every product type, unlike the video path, which is limited
		/// to LorraVelProPlus.
		/// </summary>
		protected override void ProcessAudioSourceChanged(ExternalInputSourceController controller)
		{
			OnExtInputHardwareSelection(false, controller);
			base.ProcessAudioSourceChanged(controller);
		}

		/// <summary>
		/// Once the window is initialised, every other output controller showing a source with the
		/// same Name is set to None and re-processed, so one source stays on a single output. The
		/// controller's InputNum is used as its index in ExtOutputVideoSourceControllerList.
		/// </summary>
		protected override void ProcessOutputVideoSourceChanged(ExternalOutputSourceController controller)
		{
			if (IsWindowInitialized)
			{
				// Ensure that there are no dupes in combo boxes
				List<ExternalOutputSourceController> dupeExternalOutputVideoSourceControllerList = m_App.ExtOutputVideoSourceControllerList.Where(x => x.SelectedSourceDisplayName != "None" 
				&& x.CurrentExternalSource != null && controller.CurrentExternalSource != null
				&& (x.CurrentExternalSource as ExternalInputModel).InputNum != controller.InputNum
				&& controller.SelectedSourceDisplayName != "None"
				&& (x.CurrentExternalSource as ExternalInputModel).Name == (controller.CurrentExternalSource as ExternalInputModel).Name).ToList();
				for (int x = 0; x < dupeExternalOutputVideoSourceControllerList.Count; x++)
				{
					m_App.ExtOutputVideoSourceControllerList[dupeExternalOutputVideoSourceControllerList[x].InputNum].SetExtSourceToNone();
					base.ProcessOutputVideoSourceChanged(m_App.ExtOutputVideoSourceControllerList[dupeExternalOutputVideoSourceControllerList[x].InputNum]);
				}
			}

			if (m_App.LorraVelProductType == LorraVelProductType.LorraVelProPlus)
			{
				ExternalSourceModel currentSource = controller.CurrentExternalSource as ExternalSourceModel;
				// The SDI fallback applies only without SMPTE 2110. With it, a null source goes
				// straight on to OnExtOutputHardwareSelection.
				if (currentSource == null && !m_App.SupportsSmpte2110)
				{
					// First time through - this was triggered by a card type change event
					controller.SelectedSourceDisplayName = controller.SelectedSourceDisplayName.Replace(" - 12G", "");
					List<ExternalSourceModel> sdiSources = controller.ExternalOutSources.Where(src => src.InputSourceType == InputSourceType.Org2160p30p && src.Name.Contains(controller.SelectedSourceDisplayName) && !src.Name.Contains("Quadlink")).ToList();
					if (sdiSources.Any())
					{
						controller.CurrentExternalSource = sdiSources.FirstOrDefault();
						currentSource = controller.CurrentExternalSource as ExternalSourceModel;
					}
					else
					{
						controller.SetExtSourceToNone();
						return;
					}
				}

				OnExtOutputHardwareSelection(true, controller);
			}
			base.ProcessOutputVideoSourceChanged(controller);
		}

		protected override void ProcessOutputAudioSourceChanged(ExternalOutputSourceController controller)
		{
			OnExtOutputHardwareSelection(false, controller);
			base.ProcessOutputAudioSourceChanged(controller);
		}

		/// <summary>
		/// FormatNo is range-checked before indexing the format names. Without SMPTE 2110, the
		/// alpha and 12G neighbours are cleared at once. The 12G clear is also queued on the
		/// dispatcher after up to ten 500 ms waits, about 5 s, for an input preview window to
		/// appear.
		/// </summary>
		private void OnExtOutputFormatNoChanged(object sender, EventArgs e)
		{
			Input extOutput = sender as Input;
			if(extOutput == null)
			{
				return;
			}

			if (extOutput.FormatNo >= 0 && extOutput.FormatNo < extOutput.FormatNamesList.Count())
			{
				var formatName = extOutput.FormatNamesList[extOutput.FormatNo];
				if (!m_App.SupportsSmpte2110)
				{
					int active_count = 0;
					Application.Current.Dispatcher.BeginInvoke(() =>
					{
						while (!m_App.InputPreviewWindows.Any() && active_count++ < 10)
						{
							Thread.Sleep(500);
						}
						ClearExtOutput12gNeighbor(extOutput.Name, formatName);
					});
					ClearExtOutputOnAlphaSelection(extOutput.Name, formatName);
					ClearExtOutput12gNeighbor(extOutput.Name, formatName);
					return;
				}

				ClearExtOutputOnAlphaSelection(extOutput.Name, formatName);
			}
		}

		/// <summary>
		/// Input format changes only drive the 12G neighbour clearing and never touch alpha pairs.
		/// </summary>
		private void OnExtInputFormatNoChanged(object sender, EventArgs e)
		{
			Input extInput = sender as Input;
			if (extInput == null)
			{
				return;
			}

			if (extInput.FormatNo >= 0 && extInput.FormatNo < extInput.FormatNamesList.Count())
			{
				string formatName = extInput.FormatNamesList[extInput.FormatNo];
				ClearExtInput12gNeighbor(extInput.Name, formatName);
			}
		}

		/// <summary>
		/// Relies on each group listing its SDI channels in order. When a channel switches to video
		/// and alpha, the channel just before it is cleared. When it switches away, the channel
		/// just after it is cleared, but only if that channel is itself in video-and-alpha.
		/// </summary>
		private void ClearExtOutputOnAlphaSelection(string extOutput, string formatName)
		{
			// Alpha is only on Deltacast Cards
			if (!m_App.HasDeltacastOrMatroxCard)
			{
				return;
			}

			if (!string.IsNullOrEmpty(formatName) && formatName.Contains("(video and alpha)"))
			{
				// This output references video and alpha signals
				// Remove the "other" alpha reference
				for (int x = 0; x < m_CardOutputChannelInfoList.Count; x++)
				{
					// Groups whose SDIChannelNames is null count as not found. Index 0 has no
					// previous channel, so a group's first channel clears nothing.
					var videoAlphaChannelNameIdx = m_CardOutputChannelInfoList[x].SDIChannelNames?.IndexOf(extOutput) ?? -1;
					// Get video/alpha channel names
					if (videoAlphaChannelNameIdx > 0 && (videoAlphaChannelNameIdx - 1) < m_CardOutputChannelInfoList[x].SDIChannelNames.Count)
					{
						// Example: for group [A, B, C, D] with B set to video and alpha, any
						// output showing A is set to None.
						var removeSource = m_CardOutputChannelInfoList[x].SDIChannelNames[videoAlphaChannelNameIdx - 1];
						NetUtilities.BeginInvokeIfNecessary(() =>
						{
							// Clear selection in UI
							// NOTE: Must Match Source name not display name!!!
							for (int i = 0; i < m_App.ExtOutputVideoSourceControllerList.Count; i++)
							{
								ExternalInputModel externalInput = m_App.ExtOutputVideoSourceControllerList[i].CurrentExternalSource as ExternalInputModel;
								if(externalInput != null && externalInput.ExtInput.Manufacturer == _CardBrand)
								{
									// This compares the source Name, not the combo box display
									// text, as the note above requires.
									if((externalInput as ExternalSourceModel).Name == removeSource)
									{
										m_App.ExtOutputVideoSourceControllerList[i].SetExtSourceToNone();
									}
								}
							}
						});
					}
				}
			}
			else
			{
				// This output does not reference video and alpha signals
				// Remove the video and alpha combined election
				// Get video/alpha channel names
				for (int x = 0; x < m_CardOutputChannelInfoList.Count; x++)
				{
					// Example: A switched to plain video clears B's output when B's current format
					// contains "(video and alpha)".
					var channelNameIdx = m_CardOutputChannelInfoList[x].SDIChannelNames.IndexOf(extOutput);
					if (channelNameIdx >= 0 && channelNameIdx + 1 < m_CardOutputChannelInfoList[x].SDIChannelNames.Count)
					{
						// Get the adjacent channel
						var alphaChannel = m_CardOutputChannelInfoList[x].SDIChannelNames[channelNameIdx + 1];
						NetUtilities.BeginInvokeIfNecessary(() =>
						{
							// Clear selection in UI
							// NOTE: Must Match Source name not display name!!!
							for (int i = 0; i < m_App.ExtOutputVideoSourceControllerList.Count; i++)
							{
								ExternalInputModel externalInput = m_App.ExtOutputVideoSourceControllerList[i].CurrentExternalSource as ExternalInputModel;
								if (externalInput != null && externalInput.ExtInput.Manufacturer == _CardBrand)
								{
									if ((externalInput as ExternalSourceModel).Name == alphaChannel)
									{
										var formatNo = externalInput.ExtInput.FormatNo;
										if (formatNo >= 0 && formatNo < externalInput.ExtInput.FormatNamesList.Count())
										{
											var formatName = externalInput.ExtInput.FormatNamesList[formatNo];
											if (!string.IsNullOrEmpty(formatName) && formatName.Contains("(video and alpha)"))
											{
												m_App.ExtOutputVideoSourceControllerList[i].SetExtSourceToNone();
											}
										}
									}
								}
							}
						});
					}
				}
			}
		}

		/// <summary>
		/// A 2160 format on a 12G output takes its channel digit seven characters from the end. Any
		/// of this brand's output controllers whose source name lacks "12G" and ends in the next
		/// digit is then set to None. For example, "SDI 1 - 12G" clears the non-12G source ending
		/// in "2".
		/// </summary>
		private void ClearExtOutput12gNeighbor(string extOutput, string formatName)
		{
			string channel;
			int channelIdx;

			// 12G only available on Delta 12g
			if (!m_App.HasDeltacast12GCard)
			{
				return;
			}

			if (!string.IsNullOrEmpty(formatName) && formatName.Contains("2160"))
			{
				// This output references 12G signals
				// Remove the "other" 12G reference
				channel = extOutput.Substring(extOutput.Length - 7, 1);
				if (int.TryParse(channel, out channelIdx))
				{
					NetUtilities.BeginInvokeIfNecessary(() =>
					{
						// Clear selection in UI
						// NOTE: Must Match Source name not display name!!!
						for (int i = 0; i < m_App.ExtOutputVideoSourceControllerList.Count; i++)
						{
							ExternalInputModel externalInput = m_App.ExtOutputVideoSourceControllerList[i].CurrentExternalSource as ExternalInputModel;
							if (externalInput != null && externalInput.ExtInput.Manufacturer == _CardBrand)
							{
								if (!(externalInput as ExternalSourceModel).Name.Contains("12G"))
								{
									channel = (externalInput as ExternalSourceModel).Name.Substring((externalInput as ExternalSourceModel).Name.Length - 1, 1);
									int tmpIdx;
									if (int.TryParse(channel, out tmpIdx))
									{
										if (tmpIdx == (channelIdx + 1))
										{
											m_App.ExtOutputVideoSourceControllerList[i].SetExtSourceToNone();
										}
									}
								}
							}
						}
					});
				}
			}
		}

	}
}
