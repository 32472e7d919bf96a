/*
 * Drives the hardware encoder for one stream controller. It turns the controller's selected stream
 * and record presets into one encoder output configuration plus one muxer per preset, and it later
 * closes and removes those muxers. StartStreaming sets up everything at once, while
 * StartSingleStream adds a single muxer and configures the output only when the controller is not
 * yet streaming. The two stop methods close muxers inside switcher change blocks. Two status
 * handlers watch each muxer, push a running frame count to the UI, and on codec errors start a
 * background thread that calls StopSingleStream, which may wait and then restart the same preset
 * through StartSingleStream.
 */
using System;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using Data = FrameWork.Data;
using FrameWork.Versions.CLR;

using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Video;
using Framework.UI.Video.HardwareCodecs.Switcher;
using Framework.UI.Localization;
using FrameWork.Win32Utilities;

using FrameWork.Communication3.CLR;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.RemoteStreaming.Plugins;
using Components.UI.Config;
using System.IO;
using Components.UI.VideoControls;

using StreamController = Components.UI.RemoteStreaming.StreamController;

namespace Components.UI.RemoteStreaming
{
    /// <summary>
    /// One instance serves one StreamController at a time. The muxer lists, _controller and the
    /// framerate fields are set by the start methods and then read by the stop methods and the
    /// status handlers, so a start must run before either of those.
    /// </summary>
    public class GPUStreamer
    {
        const string pipe_prefix = "\\\\.\\pipe\\gpustream";
        const int SWITCHER_RECORD_START_TIMEOUT = 30000;
        /// <summary>
        /// Minimum running time, in seconds of controller timecode, that a non-SRT stream must
        /// exceed before StopSingleStream restarts it. The comparison is strict, so a stream that
        /// ran exactly 30 s is not restarted.
        /// </summary>
        const int MIN_STREAM_TIME_FOR_RESTART = 30;
        const int MIN_SRT_STREAM_TIME_FOR_RESTART = 15;
        /// <summary>
        /// Default delay in milliseconds before StopSingleStream restarts a stream. The wait is
        /// slept in 500 ms steps so AbortRestart is polled along the way; 30000 ms is 60 polls.
        /// </summary>
        const int RESTART_WAIT_TIME = 30000;
        /// <summary>
        /// Shorter restart delay for RecordFile presets: 5000 ms, or 10 polls of AbortRestart.
        /// </summary>
        const int FILE_RESTART_WAIT_TIME = 5000;
        const int SRT_RESTART_WAIT_TIME = 30000;
        /// <summary>
        /// Metadata string built once in the constructor and attached to the stream muxers, and to
        /// record muxers created by StartSingleStream.
        /// </summary>
        private string SystemMetaData;
        /// <summary>
        /// Controller passed to the most recent StartStreaming or StartSingleStream call. The
        /// status handlers and SelectedAudioOutput read it, so they need a start to have run first.
        /// </summary>
        private StreamController _controller;
        /// <summary>
        /// Framerate chosen at start, after clamping to the switcher's rate. The handlers reuse it
        /// in every frame-count message, and StartSingleStream keeps the previous values when the
        /// controller is already streaming.
        /// </summary>
        private int framerateNumerator;
        private int framerateDenominator;

        /// <summary>
        /// Localized, user-facing reason the last start failed. Both start methods reset it to
        /// empty on entry, and a non-empty value after a false return explains the failure.
        /// </summary>
        public string Error
        {
            get;
            set;
        }

        /// <summary>
        /// True only while StopSingleStream waits to restart a stream and while it calls
        /// StartSingleStream again.
        /// </summary>
        public bool InRestart
        {
            get;
            set;
        }

        /// <summary>
        /// Polled every 500 ms during the restart wait in StopSingleStream. Setting it cancels a
        /// pending restart within about half a second. Both start methods clear it on entry.
        /// </summary>
        public bool AbortRestart
        {
            get;
            set;
        }

        /// <summary>
        /// Re-entrancy flag for the start methods. A call that finds it set returns false at once.
        /// Every exit path after it is set clears it again.
        /// </summary>
        public bool InStart
        {
            get;
            set;
        }

        public bool IsEncoding
        {
            get;
            set;
        }

        public bool IsFFmpegRunning {
			get;
			set;
		}

        /// <summary>
        /// Audio output index of the first switcher output, whatever this controller's Index is. It
        /// reads 0 when there is no output or the first entry is null, and it needs _controller to
        /// have been set by a start.
        /// </summary>
        public int SelectedAudioOutput
        {
            get
            {
                if (_controller.GetSwitcherRecordInstance().Outputs.Count > 0 && _controller.GetSwitcherRecordInstance().Outputs[0] != null)
                {
                    return _controller.GetSwitcherRecordInstance().Outputs[0].AudioOutputIndex;
                }

                return 0;
            }
        }

        private struct searchStrings
        {
            public string cSearch1;
            public string cSearch2;
            public string ErrorString;
        }

        /// <summary>
        /// Pairs each muxer added for a streaming preset with that preset. StopSingleStream matches
        /// entries by filename, and the stream status handler uses the pairs to find which preset
        /// failed.
        /// </summary>
        private List<Tuple<RecordOutput.Muxer, StreamConnectionPreset>> _StreamMuxers = new List<Tuple<RecordOutput.Muxer, StreamConnectionPreset>>();
        /// <summary>
        /// Same pairing for record-file presets, matched by the preset's ResolvedRecordPath.
        /// </summary>
        private List<Tuple<RecordOutput.Muxer, StreamConnectionPreset>> _RecordMuxers = new List<Tuple<RecordOutput.Muxer, StreamConnectionPreset>>();
        /// <summary>
        /// Muxers whose codec error has already been handled. They stay here until StopSingleStream
        /// closes them, so a repeated CodecError notification for the same muxer does not start a
        /// second recovery thread.
        /// </summary>
        private List<Tuple<RecordOutput.Muxer, StreamConnectionPreset>> _PendingMuxers = new List<Tuple<RecordOutput.Muxer, StreamConnectionPreset>>();
        /// <summary>
        /// Internal error text passed to PostStopAPIExec as a failed/not-failed flag and shown as a
        /// critical notice when no restart happens. The start methods reset it.
        /// </summary>
        private string _error = string.Empty;

		private static searchStrings[] ErrorList = new searchStrings[]
		{
			new searchStrings { cSearch1 = "Video encoding failed", cSearch2 = null, ErrorString = "VideoEncodingFailed" },
		    new searchStrings { cSearch1 = "RTMP_Connect0, failed to connect socket.", cSearch2 = "10061", ErrorString = "ConnectionRefusedByServer"},
		    new searchStrings { cSearch1 = "RTMP_Connect0, failed to connect socket.", cSearch2 = "10060", ErrorString = "ConnectionToServerTimedOut"},
			new searchStrings { cSearch1 = "RTMP_Connect0, failed to connect socket.", cSearch2 = null, ErrorString = "CannotConnectToRTMPServer" },
			new searchStrings { cSearch1 = "RTMP_Connect0, SOCKS negotiation failed.", cSearch2 = null, ErrorString = "CannotConnectToRTMPServer" },
			new searchStrings { cSearch1 = "RTMP_Connect0, failed to create socket.", cSearch2 = null, ErrorString = "CannotConnectToRTMPServer" },
			new searchStrings { cSearch1 = "Setting socket timeout to", cSearch2 = "failed!", ErrorString = null },
			new searchStrings { cSearch1 = "Setting socket send buffer to size", cSearch2 = "failed!", ErrorString = null },
			new searchStrings { cSearch1 = "Setting socket TCP_NODELAY to", cSearch2 = "failed!", ErrorString = null },
			new searchStrings { cSearch1 = "TLS_Connect failed", cSearch2 = null, ErrorString = "CannotConnectPeriodTLSConnectFailed" },
			new searchStrings { cSearch1 = "handshake failed.", cSearch2 = null, ErrorString = "CannotConnectPeriodHandshakeFailed" },
			new searchStrings { cSearch1 = "RTMP connect failed", cSearch2 = null, ErrorString = "CannotConnectPeriodRTMPConnectToServerFailed" },
			new searchStrings { cSearch1 = "wrong pubUser & pubPasswd for publisher auth", cSearch2 = null, ErrorString = "AuthenticationFailedPeriodWrongCredentials" },
			new searchStrings { cSearch1 = "need to set pubUser & pubPasswd for publisher auth", cSearch2 = null, ErrorString = "AuthenticationRequired" },
			new searchStrings { cSearch1 = "Authentication failed: wrong password", cSearch2 = null, ErrorString = null },
			new searchStrings { cSearch1 = "Authentication failed: no such user", cSearch2 = null, ErrorString = null },
			new searchStrings { cSearch1 = "Authentication failed: unknown auth mode:", cSearch2 = null, ErrorString = null },
			new searchStrings { cSearch1 = "PublisherAuth, Authentication failed", cSearch2 = null, ErrorString = "AuthenticationFailedPeriodWrongCredentials" },
			new searchStrings { cSearch1 = "rtmp server sent error", cSearch2 = null, ErrorString = null },
			new searchStrings { cSearch1 = "rtmp server requested close", cSearch2 = null, ErrorString = null },
			new searchStrings { cSearch1 = "RTMP send error", cSearch2 = null, ErrorString = "ConnectionLostPeriodAborted" },
			new searchStrings { cSearch1 = "RTMP_ReadPacket, failed to read RTMP packet header", cSearch2 = null, ErrorString = "CantReadFromRTMPServerPeriodConnectionLost" },
			new searchStrings { cSearch1 = "authentication failed.", cSearch2 = null, ErrorString = "RTMPServerSaysAuthenticationFailed" },
			new searchStrings { cSearch1 = "Property:", cSearch2 = "No such application.", ErrorString = "RTMPServerSaysNoSuchApplication" },
			new searchStrings { cSearch1 = "NetStream.Publish.Failed", cSearch2 = null, ErrorString = "RTMPPublishFailedPeriodCheckAccountSettings" },
			new searchStrings { cSearch1 = "NetStream.Publish.Denied", cSearch2 = null, ErrorString = "RTMPPublishDeniedPeriodPossibleDuplicateMBRStreamIDsPeriodCheckAccountSettings" },
			new searchStrings { cSearch1 = "Problem accessing the DNS", cSearch2 = null, ErrorString = "StreamingColonProblemAccessingTheDNSPeriod" },
			new searchStrings { cSearch1 = "No such file or directory", cSearch2 = null, ErrorString = null },
			new searchStrings { cSearch1 = "Selected ratecontrol mode is not supported by the QSV runtime.", cSearch2 = null, ErrorString = null},
			new searchStrings { cSearch1 = "Error while opening encoder for output", cSearch2 = null, ErrorString = "EncoderSettingsErrorPeridoMayBeBitrateCommaWidthCommaOrHeight" },
			new searchStrings { cSearch1 = "Unknown error", cSearch2 = null, ErrorString = null }
		};



		/// <summary>
		/// ctor
		/// </summary>
		public GPUStreamer()
        {
            IsEncoding = false;
            InStart = false;

			// Joins the product name, the version id with the build number appended after a dash,
			// the computer name and the OS description, using two spaces between fields and a
			// fixed trailing token.
			SystemMetaData = string.Format("{0}  {1}  {2}  {3}  selroto.com",
				Access.Setting("/product/verbose_name"),
				Access.Setting("/product/version_id") + "-" + BuildNumber.GetBuildNumber(),
				NetworkUtilities.GetComputerName(),
                RuntimeInformation.OSDescription);
		}

        // lock used to protect StopStreaming code
        private static readonly object stopLockObject = new object();

        /// <summary>
        /// Builds the whole encoder setup for the controller's selected presets in three stages. It
        /// first validates and resolves the record paths and stream URLs, then derives the
        /// resolution and framerate, and then rebuilds the output's muxer list inside a switcher
        /// change block. It returns false with Error set on any failure and true after NumStreams
        /// is set to the number of presets.
        /// </summary>
        public bool StartStreaming(StreamController controller)
        {
            // Clears both error fields so that a value left over from a previous run cannot make
            // this start fail at the Error check below.
            _error = string.Empty;
            Error = string.Empty;
            string strMessage = string.Empty;
            _controller = controller;

            AbortRestart = false;

            // Both lists come from the controller's current selection; the first holds stream
            // presets and the second record presets.
            List<StreamConnectionPreset> lstStreamPresets = controller.GetSelectedItems(eItemType.StreamItems);
            List<StreamConnectionPreset> lstRecordPresets = controller.GetSelectedItems(eItemType.RecordItems);
            // With nothing selected, the method fails before InStart is touched, so no reset of
            // that flag is needed on this path.
            if(lstStreamPresets.Count == 0 && lstRecordPresets.Count == 0)
            {
                Error = LocalizedString.GetStringResource("NothingToStreamPleaseCheckYourSelectedStreamSettings");
                return false;
            }

            if (InStart)
            {
                return false;
            }

            InStart = true;

            string strSelectedStreamsNames = String.Empty;

            // Clears every record path first, so that if the loop below stops early on an invalid
            // name, later presets keep an empty path rather than one left from an earlier run.
            foreach (StreamConnectionPreset itm in lstRecordPresets)
                itm.ResolvedRecordPath = String.Empty;

            foreach(StreamConnectionPreset itm in lstRecordPresets)
            {
				// GenerateBroadcastUrl returns a fixed marker string for an invalid record
				// filename. On that marker the loop stops, Error is set, and the method returns
				// false after the temporary files are cleaned up.
				string strBroadcastUrl = itm.GenerateBroadcastUrl();
				if (strBroadcastUrl == "#ERROR#")
				{
					itm.ResolvedRecordPath = String.Empty;
					Error = LocalizedString.GetStringResource("RecordFilenameIsInvalid");
					break;
				}

				if (strBroadcastUrl.StartsWith("file://"))
				{
					strBroadcastUrl = strBroadcastUrl.Replace("file://", "");
				}

				// Only when several record presets are selected, each path is created as an empty
				// file, so it exists on disk while the URLs of the remaining presets are
				// generated. Failures to create it are ignored.
				if (lstRecordPresets.Count > 1)
				{
					// make sure saving location exists and create file. to make sure that
					// filename is unique and does not belong to other output file
					try
					{
                        File.Create(strBroadcastUrl).Close();
                    }
					catch { }
				}

				Utilities.FrameworkDebugOutput($"record file: {strBroadcastUrl}", "STREAM" + controller.Index);

				itm.ResolvedRecordPath = strBroadcastUrl;
                // Builds the display list for the start notification. A record name is followed by
                // ", " when there is more than one record preset or any stream preset, and by " "
                // otherwise. For example, record "A" with stream "B" gives "A, B ".
                strSelectedStreamsNames += itm.Name;
                if (lstRecordPresets.Count > 1 || lstStreamPresets.Count > 0)
                {
                    strSelectedStreamsNames += ", ";
                }
                else
                {
                    strSelectedStreamsNames += " ";
                }
            }

            // Removes the placeholder files created above, using the resolved paths, so no empty
            // files remain before the muxers open them. Errors during deletion are ignored.
            if (lstRecordPresets.Count > 1)
			{
				//Delete all files since they were just made to make sure file was unique
				foreach (StreamConnectionPreset itm in lstRecordPresets)
				{
					try
					{
						if (!string.IsNullOrEmpty(itm.ResolvedRecordPath) && File.Exists(itm.ResolvedRecordPath))
						{
							File.Delete(itm.ResolvedRecordPath);
						}
					}
					catch { }
				}
			}

			// Catches the invalid record filename case from the loop, after the placeholder
			// cleanup has run.
			if (!string.IsNullOrEmpty(Error))
            {
                InStart = false;
                return false;
            }

            // Stream presets are validated through the controller. If validation fails, the
            // controller's own error text is used when present, and otherwise a generic missing
            // URL or stream id message.
            if (lstStreamPresets.Count > 0)
            {
                // it might happen that in process of building stream arguments something did not go right
                // so validate arguments here and avoid leaving stream in unknown state
                if (!controller.StreamArgumentsValid())
                {
                    if (!string.IsNullOrEmpty(controller.Error))
                    {
                        Error = controller.Error;
                    }
                    else
                    {
                        Error = LocalizedString.GetStringResource("MissingOrInvalidBroadcastURLorStreamID");
                    }
                    InStart = false;
                    return false;
                }

                if (controller.SelectedProfile.Profile == H264Profile.HevcMain ||controller.SelectedProfile.Profile == H264Profile.HevcMain10)
                {
                    foreach (StreamConnectionPreset item in lstStreamPresets)
                    {
                        if ((item.Plugin is SRTPlugin) == false)
                        {
                            if (((item.Plugin is CustomPlugin) == false) ||
                                (item.GenerateBroadcastUrl().ToLower().StartsWith("srt://") == false))
                            {
                                Error = LocalizedString.GetStringResource("RTMPDoesNotAllowHEVC");
                                InStart = false;
                                return false;
                            }
                        }
                    }
                }

                // Stream names use ", " after each name only when more than one stream preset is
                // selected. Two streams "B" and "C" give "B, C, ".
                foreach (StreamConnectionPreset item in lstStreamPresets)
                {
                    strSelectedStreamsNames += item.Name;
                    if (lstStreamPresets.Count > 1)
                    {
                        strSelectedStreamsNames += ", ";
                    }
                    else
                    {
                        strSelectedStreamsNames += " ";
                    }
                }
            }

            // Caps the profile's frame size at the switcher's session resolution. For example, a
            // 1920x1080 profile on a 1280x720 session becomes 1280x720, and the user is told the
            // resolution was limited.
            int xres = controller.SelectedProfile.Framesize.FrameWidth;
            int yres = controller.SelectedProfile.Framesize.FrameHeight;
            if (xres > SwitcherProperties.XRes)
            {
                xres = SwitcherProperties.XRes;
            }

            if (yres > SwitcherProperties.YRes)
            {
                yres = SwitcherProperties.YRes;
            }

            if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
            {
                strMessage = LocalizedString.GetStringResource("StreamingResolutionHasBeenLimitedToSession");
                NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Important);
            }

			//Round width and height up to nearest multiple of 8
			//Resolution needs to be at least as large as requested since it will affect CHROMA graphics
			xres = (xres + 7) & ~7;
			// Adding 7 and masking the low three bits rounds each size up to a multiple of 8, so
			// the encoded frame is never smaller than requested. For example, 1366 becomes 1368
			// and 1080 stays 1080. The result is only logged when it differs from the profile.
			yres = (yres + 7) & ~7;
			if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
			{
				Utilities.FrameworkDebugOutput($"adjusted resolution: xres={xres} yres={yres}", "STREAM" + controller.Index);
			}

			// Stores the profile framerate in the instance fields that the status handlers reuse
			// for every frame-count message.
			framerateNumerator = _controller.SelectedProfile.Framerate.Numerator;
	        framerateDenominator = _controller.SelectedProfile.Framerate.Denominator;

            // A full start always begins the timecode at zero with no offset carried over from an
            // earlier run.
            _controller.Timecode.FrameCount = 0;
	        _controller.Timecode.FrameCountOffset = 0;

            // Only when the switcher has published its properties is a profile rate above the
            // switcher rate replaced. For example, a 60/1 profile on a 30000/1001 session becomes
            // 30000/1001. Slower rates are kept, and the comparison is done as a double division.
            if (SwitcherProperties.PropertiesSet == true)
            {
                if (((double)framerateNumerator / (double)framerateDenominator) > SwitcherProperties.Framerate)
                {
                    framerateNumerator = SwitcherProperties.FramerateNumerator;
                    framerateDenominator = SwitcherProperties.FramerateDenominator;
                }
            }

            // The timecode keeps the same framerate the encoder is given, so time derived from
            // frame counts matches the stream.
            _controller.Timecode.FramerateN = framerateNumerator;
	        _controller.Timecode.FramerateD = framerateDenominator;

            // Tells the UI that this controller's stream starts at frame 0 and at the chosen
            // framerate. The handlers send the same message shape on every frame-count change.
            using (Xml xa = new Xml(new XElement("stream", 
	            new XAttribute("id", _controller.Index),
	            new XAttribute("no_frames", _controller.Timecode.FrameCount),
	            new XAttribute("frame_rate_n", framerateNumerator),
	            new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
	        {
                xa.Send("UI|streaming:response");
	        }

            // Both selection lists are non-empty here in total, so the plural "starting streams"
            // message is the one shown, followed by the names in quotes.
            if (lstRecordPresets.Count + lstStreamPresets.Count > 0)
            {
                strMessage = LocalizedString.GetStringResource("StartingStreamsWithPresets") + " \"" + strSelectedStreamsNames + "\"";
            }
            else
            {
                strMessage = LocalizedString.GetStringResource("StartingStreamWithPreset") + " \"" + strSelectedStreamsNames + "\"";
            }
            NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Low);

            // All output and muxer edits go through a change block on the switcher record
            // instance. The do/while reruns the whole body until ChangedAndSync reports true,
            // which is why the body clears and rebuilds the muxer lists on every pass instead of
            // appending to them.
            using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
            {
                try
                {
                    do
                    {
                        // Grows the Outputs list until it has an entry at this controller's Index.
                        // For example, Index 2 with one existing output adds two outputs. Each new
                        // entry gets video and audio output index 0.
                        while (controller.GetSwitcherRecordInstance().Outputs.Count <= controller.Index)
                        {
                            RecordOutput outputItem = controller.GetSwitcherRecordInstance().AddDefaultItemToList("Outputs") as RecordOutput;
                            if (outputItem != null)
                            {
                                outputItem.VideoOutputIndex = 0;
                                outputItem.AudioOutputIndex = 0;
                            }
                        }

                        // The output at the controller's Index is the single encoder that all
                        // muxers of this start are attached to.
                        RecordOutput output = controller.GetSwitcherRecordInstance().Outputs[controller.Index];

                        // update audio settings
                        if (string.Compare(Access.Setting("/features/is_mds"), "true", true) == 0)
                        {
                            // The setting is compared with "true" ignoring case. Only then are AGC
                            // and a full-scale level applied to the output's audio.
                            output.AudioSettings.AGC = controller.IsAGCEnabled;
                            output.AudioSettings.LevelDB = (float)AudioUtilities.RatioToDB(1);   //full scale
                        }

                        // Audio bitrate is multiplied by 1000; for example, 128 becomes 128000.
                        output.AudioCodecSettings.NumChannels = controller.SelectedProfile.AudioChannels;
                        output.AudioCodecSettings.Bitrate = controller.SelectedProfile.AudioBitrate * 1000;
                        output.AudioCodecSettings.SampleRate = controller.SelectedProfile.SampleRate;

                        string strProfile = "unknown";

                        // Maps the profile to the encoder's codec profile. A value outside these
                        // five cases leaves CodecProfile as it was and logs "unknown".
                        switch (controller.SelectedProfile.Profile)
                        {
                            case H264Profile.Baseline:
                                strProfile = "Baseline";
                                output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_baseline;
                                break;

                            case H264Profile.Main:
                                strProfile = "Main";
                                output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_main;
                                break;

                            case H264Profile.High:
                                strProfile = "High";
                                output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_high;
                                break;

                            case H264Profile.HevcMain:
                                strProfile = "HevcMain";
                                output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_hevc_main;
                                break;
                            case H264Profile.HevcMain10:
                                strProfile = "HevcMain10";
                                output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_hevc_main10;
                                break;
                        }

                        // configuration
                        output.VideoCodecSettings.KeyframeRate = controller.SelectedProfile.KeyInterval;

                        //NOTE - only Baseline suuports framerate fractions
                        output.VideoCodecSettings.Framerate.N = framerateNumerator;
                        // Numerator and denominator are passed through unchanged, so a fractional
                        // rate such as 30000/1001 reaches the encoder as is.
                        output.VideoCodecSettings.Framerate.D = framerateDenominator;

                        // Uses the clamped, multiple-of-8 size computed above, not the raw profile
                        // size.
                        output.VideoCodecSettings.XRes = xres;
                        output.VideoCodecSettings.YRes = yres;

                        // Frames no larger than 720x576 take the switcher's aspect ratio, so
                        // 720x480 gets the session's aspect. Anything larger, such as 1280x720,
                        // gets 0, which the existing note marks as square.
                        if (xres <= 720 && yres <= 576)
                        {
                            output.VideoCodecSettings.AspectRatio = (float)SwitcherProperties.AspectRatioDouble;
                        }
                        else
                        {
                            output.VideoCodecSettings.AspectRatio = 0.0f; //square
                        }

						output.VideoCodecSettings.Progressive = controller.SelectedProfile.IsProgressive;

						// Video bitrate is multiplied by 1000; for example, 4500 becomes 4500000.
						output.VideoCodecSettings.AverageBitrate = controller.SelectedProfile.VideoBitrate * 1000;

                        // In qsvenc the muxer ratecontrol type is CRF when the encoder is configured for
                        // VBR and we need to ensure that only one "replica"/node is used for the max bitrate 
                        // to be respected. 
                        if (controller.SelectedProfile.CodecMode == EncoderMode.VBR)
                        {
                            // Under VBR the maximum is twice the average: 4500 gives 9000000.
                            // Under any other mode, 0 is written.
                            output.VideoCodecSettings.MaxBitrate = controller.SelectedProfile.VideoBitrate * 1000 * 2;
                        }
                        else
                        {
                            output.VideoCodecSettings.MaxBitrate = 0;
                        }

                        Utilities.FrameworkDebugOutput($"Start Streaming at {output.VideoCodecSettings.XRes}x{output.VideoCodecSettings.YRes}, {output.VideoCodecSettings.Framerate.N}/{output.VideoCodecSettings.Framerate.D} fps. VideoBitrate: {controller.SelectedProfile.VideoBitrate} Profile: {strProfile} Keyframes: {output.VideoCodecSettings.KeyframeRate} Rate Control: {((controller.SelectedProfile.CodecMode == EncoderMode.VBR) ? "VBR" : "CBR")}", "STREAM" + controller.Index);

                        // Both local lists and the output's muxer list are emptied before the
                        // muxers are added, so a rerun of the change-block body does not leave
                        // duplicate or stale muxers.
                        _RecordMuxers.Clear();
                        _StreamMuxers.Clear();
                        output.Clear(nameof(output.Muxers));

                        // Add Stream Muxers
                        lstStreamPresets.ForEach(Item =>
                        {
                            // The generated command line becomes the muxer's filename.
                            // StopSingleStream later finds this muxer by generating the command
                            // line again, so that generation must give the same string for the
                            // same preset.
                            string strBroadcastUrl = controller.GenerateStreamCommandLine(Item);
                            Utilities.FrameworkDebugOutput("commandline: " + strBroadcastUrl, "STREAM" + controller.Index);

                            // Add to Encoder and setup for earlier and muxer errors
                            RecordOutput.Muxer recordMuxerItem = output.AddDefaultItemToList(nameof(output.Muxers)) as RecordOutput.Muxer;

                            // A muxer that cannot be created is skipped silently: it is not
                            // tracked in _StreamMuxers and gets no handler.
                            if (recordMuxerItem != null)
                            {
                                _StreamMuxers.Add(new Tuple<RecordOutput.Muxer, StreamConnectionPreset>(recordMuxerItem, Item));
                                // The handler is attached before the settings are written, so the
                                // muxer's status changes, including frame counts and codec errors,
                                // reach H264_Status_PropertyChanged from the start.
                                recordMuxerItem.Status.PropertyChanged += H264_Status_PropertyChanged;
                                if (strBroadcastUrl.ToLower().StartsWith("srt://"))
                                {
                                    recordMuxerItem.MuxerSettings.Format = Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_mpegts;
                                }
                                else
                                {
                                    recordMuxerItem.MuxerSettings.Format = Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_flv;
                                }
                                // Stream muxers carry the system metadata string built in the
                                // constructor.
                                recordMuxerItem.MuxerSettings.Metadata = SystemMetaData;
                                recordMuxerItem.Filename = strBroadcastUrl;
                            }
                        });

						// Add Record Muxers
						lstRecordPresets.ForEach(Item =>
                        {
                            string strBroadcastUrl = Item.ResolvedRecordPath;

							RecordOutput.Muxer recordMuxerItem = output.AddDefaultItemToList(nameof(output.Muxers)) as RecordOutput.Muxer;
							if (recordMuxerItem != null)
							{
								// Record muxers are tracked separately and watched by the file
								// handler, which applies its own restart rule.
								_RecordMuxers.Add(new Tuple<RecordOutput.Muxer, StreamConnectionPreset>(recordMuxerItem, Item));
								recordMuxerItem.Status.PropertyChanged += H264_File_Status_PropertyChanged;
								// Record muxers always write the MP4 container.
								recordMuxerItem.MuxerSettings.Format = Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_mp4;
								recordMuxerItem.Filename = strBroadcastUrl;
							}
						});
                    }
                    while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                }
                catch (Exception x)
                {
                    // Any exception while editing the output fails the start. The exception
                    // message becomes Error, and InStart is cleared so a later start can proceed.
                    Utilities.FrameworkDebugOutput("StartStream: " + x.Message, "STREAM" + controller.Index);
                    Error = x.Message;
                    InStart = false;
                    return false;
                }
            }

            // NumStreams counts selected presets, not muxers that were actually created.
            controller.NumStreams = lstRecordPresets.Count + lstStreamPresets.Count;
            InStart = false;
            return true;
        }

        /// <summary>
        /// Closes every muxer this instance tracks for the controller, empties the output's muxer
        /// list, and marks the controller as not streaming. It then calls the post-stop hook of the
        /// controller's selected stream presets.
        /// </summary>
        public void StopStreaming(StreamController controller)
        {
            Utilities.FrameworkDebugOutput("StopStreaming (all)", "STREAM" + controller.Index);

            // Encoding is flagged off before any muxer is touched.
            IsEncoding = false;

            HashSet<string> newlyRecordedFiles = new HashSet<string>();

            string strMessage = LocalizedString.GetStringResource("StoppingAllStreams");
            NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Low);

            // The output is read before the lock and used for the final clear. It requires an
            // output at the controller's Index, as created by a start.
            RecordOutput output = controller.GetSwitcherRecordInstance().Outputs[controller.Index];

            // The lock object is static, so stops on different controllers, and on different
            // GPUStreamer instances, run one after another.
            lock (stopLockObject)
            {
                // Stream muxers are closed in their own change block. Each one's filename is
                // cleared, its handler is detached, and its state is set to closed. Errors on
                // single muxers are logged and skipped.
                using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
                {
                    do
                    {
                        _StreamMuxers.ForEach(Item =>
                        {
                            try
                            {
                                Item.Item1.Filename = string.Empty;
                                // Detaching before the state change means the closing state is not
                                // reported to this class's handler.
                                Item.Item1.Status.PropertyChanged -= H264_Status_PropertyChanged;
                                Item.Item1.Status.State = Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_closed;
                            }
                            catch (Exception x)
                            {
                                Utilities.FrameworkDebugOutput("StopStream: error closing stream muxer item. " + x.Message, "STREAM" + controller.Index);
                            }
                        });
                    }
                    while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                }

                // Record muxers are closed the same way in a second block, using their own
                // handler.
                using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
                {
                    do
                    {
                        _RecordMuxers.ForEach(Item =>
                        {
                            try
                            {
                                if (Item != null)
                                {
                                    // The recorded filename is collected before it is cleared.
                                    string newFilename = Item.Item1.Filename;
                                    newlyRecordedFiles.Add(newFilename);
                                    Item.Item1.Filename = string.Empty;
                                    Item.Item1.Status.PropertyChanged -= H264_File_Status_PropertyChanged;
                                    Item.Item1.Status.State = Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_closed;
                                }
                            }
                            catch (Exception x)
                            {
                                Utilities.FrameworkDebugOutput("StopStream: error closing file muxer item. " + x.Message, "STREAM" + controller.Index);
                            }
                        });
                    }
                    while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                }

                try
                {
                    // Only after both closing blocks have synced are the lists and the output's
                    // muxers removed, so the closed states are committed before the muxers
                    // disappear.
                    using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
                    {
                        do
                        {
                            Utilities.FrameworkDebugOutput("StopStreaming: delete muxer lists.", "STREAM" + controller.Index);
                            _RecordMuxers.Clear();
                            _StreamMuxers.Clear();
                            output.Clear(nameof(output.Muxers));
                        }
                        while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                    }
                }
                catch (Exception x)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error getting muxer count. " + x.Message, "STREAM" + controller.Index);
                }
            }

            // Reset unconditionally, even if some closing steps failed and were only logged.
            controller.NumStreams = 0;
            controller.IsStreaming = false;

            List<StreamConnectionPreset> lstStreamPresets = null;
            // Each controller index maps to its own selection list: 0 for main, 1 for aux and 2
            // for aux2. Any other index leaves the list null and skips the hook calls.
            if (controller.Index == 0)
            {
                lstStreamPresets = controller.GetSelectedMainItems(eItemType.StreamItems);
            }
            if (controller.Index == 1)
            {
                lstStreamPresets = controller.GetSelectedAuxItems(eItemType.StreamItems);
            }
            if (controller.Index == 2)
            {
                lstStreamPresets = controller.GetSelectedAux2Items(eItemType.StreamItems);
            }
            if (lstStreamPresets != null)
            {
                foreach (StreamConnectionPreset itm in lstStreamPresets)
                {
                    // The post-stop hook runs for every selected non-record preset that has a
                    // plugin. It is told whether _error is non-empty.
                    if (itm.Plugin != null && !(itm.Plugin is RecordFile))
                    {
                        Utilities.FrameworkDebugOutput($"Call PostStopAPIExec for {itm.Name}", "STREAM" + controller.Index);
                        itm.PostStopAPIExec(!string.IsNullOrEmpty(_error));
                    }
                }
            }

            foreach (string filename in newlyRecordedFiles)
            {
                //can't find muxer entry for this file, but can find entry in list of selected record items, so
                //this must hre the output of a file stream
                if (!string.IsNullOrEmpty(filename))
                {
                    output = controller.GetSwitcherRecordInstance().Outputs[controller.Index];
                }
            }
        }

        /// <summary>
        /// Adds one muxer for one preset without touching the other muxers of the controller. When
        /// the controller is not streaming yet, it also configures the output, as StartStreaming
        /// does. With restart true it keeps the running timecode by moving the current frame count
        /// into the offset, and it skips the keyframe warning. It returns true after incrementing
        /// NumStreams and marking the controller as streaming.
        /// </summary>
        public bool StartSingleStream(StreamConnectionPreset preset, StreamController controller, bool restart = false)
        {
            _error = string.Empty;
            Error = string.Empty;
            string strMessage = string.Empty;
            _controller = controller;

            AbortRestart = false;

            // A missing preset or plugin returns false without setting Error and before InStart is
            // raised.
            if (preset == null || preset.Plugin == null)
            {
                return false;
            }

            if (InStart)
            {
                return false;
            }

            InStart = true;

            // Stream presets are validated here, and record presets are resolved to a path in the
            // else branch.
            if ((preset.Plugin is RecordFile) == false)
            {
                string outputPath = preset.GenerateBroadcastUrl();

                // A preset's own error message is copied to Error, but the start only fails if the
                // URL checks below also fail.
                if (!string.IsNullOrEmpty(preset.ErrorMessage))
                {
                    Error = preset.ErrorMessage;
                }

                if (string.IsNullOrEmpty(outputPath) ||
                    outputPath.StartsWith("http") ||
                    ((!outputPath.Contains("rtmp://") && !outputPath.Contains("rtmps://") && !outputPath.Contains("srt://")) ||
                    (!outputPath.Contains("localhost") && !outputPath.Contains("srt://") && string.IsNullOrEmpty(preset.StreamID))))
                {
                    if (!string.IsNullOrEmpty(controller.Error))
                    {
                        Error = controller.Error;
                    }
                    else
                    {
                        Error = LocalizedString.GetStringResource("MissingOrInvalidBroadcastURLorStreamID");
                    }

                    InStart = false;
                    return false;
                }

                if (controller.SelectedProfile.Profile == H264Profile.HevcMain ||
                    controller.SelectedProfile.Profile == H264Profile.HevcMain10)
                {
                    if ((preset.Plugin is CustomPlugin) && preset.GenerateBroadcastUrl().ToLower().StartsWith("rtmp://"))
                    {
                        Error = LocalizedString.GetStringResource("RTMPDoesNotAllowHEVC");
                        InStart = false;
                        return false;
                    }
                    else if ((preset.Plugin is CustomPlugin) == false && (preset.Plugin is SRTPlugin) == false)
                    {
                        Error = LocalizedString.GetStringResource("RTMPDoesNotAllowHEVC");
                        InStart = false;
                        return false;
                    }
                }
            }
            else
            {
                string strBroadcastUrl = preset.GenerateBroadcastUrl();

				// The same invalid-filename marker as in StartStreaming. Here it fails at once and
				// clears the preset's path.
				if (strBroadcastUrl == "#ERROR#")
				{
					preset.ResolvedRecordPath = String.Empty;
					Error = LocalizedString.GetStringResource("RecordFilenameIsInvalid");
					InStart = false;
					return false;
				}

				if (strBroadcastUrl.StartsWith("file://"))
                {
                    strBroadcastUrl = strBroadcastUrl.Replace("file://", "");
                }

				//don't open file here, wait until last possible second to reserve filename in muxer
                Utilities.FrameworkDebugOutput($"record file: {strBroadcastUrl}", "STREAM" + controller.Index);
                // No placeholder file is created here, unlike the multi-record path in
                // StartStreaming.
                preset.ResolvedRecordPath = strBroadcastUrl;
            }
            int xres = controller.SelectedProfile.Framesize.FrameWidth;
            int yres = controller.SelectedProfile.Framesize.FrameHeight;
            // When the controller is already streaming, the running output's size and rate stay in
            // place. xres and yres are left at the raw profile size and are not written anywhere,
            // and the framerate fields keep their earlier values.
            if (controller.IsStreaming == false)
            {
                if (xres > SwitcherProperties.XRes)
                {
                    xres = SwitcherProperties.XRes;
                }

                if (yres > SwitcherProperties.YRes)
                {
                    yres = SwitcherProperties.YRes;
                }

                if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
                {
                    strMessage = LocalizedString.GetStringResource("StreamingResolutionHasBeenLimitedToSession");
                    NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Important);
                }

                //Round width and height up to nearest multiple of 8
                //Resolution needs to be at least as large as requested since it will affect CHROMA graphics
                xres = (xres + 7) & ~7;
                yres = (yres + 7) & ~7;
				if (xres != controller.SelectedProfile.Framesize.FrameWidth || yres != controller.SelectedProfile.Framesize.FrameHeight)
				{
					Utilities.FrameworkDebugOutput($"adjusted resolution: xres={xres} yres={yres}", "STREAM" + controller.Index);
				}

				// The clamping and rounding repeat the rules of StartStreaming: for example, a
				// 60/1 profile on a 30000/1001 switcher becomes 30000/1001, and 1366 wide rounds
				// to 1368.
				framerateNumerator = _controller.SelectedProfile.Framerate.Numerator;
                framerateDenominator = _controller.SelectedProfile.Framerate.Denominator;

                if (SwitcherProperties.PropertiesSet == true)
                {
                    if (((double)framerateNumerator / (double)framerateDenominator) > SwitcherProperties.Framerate)
                    {
                        framerateNumerator = SwitcherProperties.FramerateNumerator;
                        framerateDenominator = SwitcherProperties.FramerateDenominator;
                    }
                }

            }

            // A fresh start zeroes both counters. A restart makes the frames counted so far the
            // new offset, so the handlers keep adding to the previous total.
            if (restart == false)
            {
                _controller.Timecode.FrameCount = 0;
                _controller.Timecode.FrameCountOffset = 0;
            }
            else
            {
                // Example: if the stream had reached 9000 frames, the offset becomes 9000 and the
                // count 0. The first update reporting 150 frames then sets the count to 9150.
                _controller.Timecode.FrameCountOffset = _controller.Timecode.FrameCount;
                _controller.Timecode.FrameCount = 0;
            }

            _controller.Timecode.FramerateN = framerateNumerator;
            _controller.Timecode.FramerateD = framerateDenominator;

            // Announces the new frame count and framerate to the UI. On a restart the frame count
            // sent is 0.
            using (Xml xa = new Xml(new XElement("stream",
                new XAttribute("id", _controller.Index),
                new XAttribute("no_frames", _controller.Timecode.FrameCount),
                new XAttribute("frame_rate_n", framerateNumerator),
                new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
            {
                xa.Send("UI|streaming:response");
            }

            strMessage = LocalizedString.GetStringResource("StartingStreamWithPreset") + " \"" + preset.Name + "\"";

            NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Low);

            // The body runs inside a change block and is rerun until ChangedAndSync reports true.
            using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
            {
                do
                {
                    try
                    {
                        // Outputs[controller.Index] may not exist yet here. It is read again after
                        // the loop that adds missing outputs.
                        RecordOutput output = controller.GetSwitcherRecordInstance().Outputs.Count > controller.Index ? controller.GetSwitcherRecordInstance().Outputs[controller.Index] : null;

                        // Need first Output to have audio and video configured before a muxer can be added
                        if (_controller.IsStreaming == false)
                        {
                            // The output must exist and have audio and video configured before a
                            // muxer can be attached, so this setup runs only for the first preset
                            // on an idle controller.
                            while (controller.GetSwitcherRecordInstance().Outputs.Count <= controller.Index)
                            {
                                RecordOutput outputItem = controller.GetSwitcherRecordInstance().AddDefaultItemToList("Outputs") as RecordOutput;
                                if (outputItem != null)
                                {
                                    outputItem.VideoOutputIndex = 0;
                                    outputItem.AudioOutputIndex = 0;
                                }
                            }

                            // Output is read again after missing outputs have been added.
                            output = controller.GetSwitcherRecordInstance().Outputs[controller.Index];

                            output.AudioCodecSettings.NumChannels = controller.SelectedProfile.AudioChannels;
                            output.AudioCodecSettings.Bitrate = controller.SelectedProfile.AudioBitrate * 1000;
                            output.AudioCodecSettings.SampleRate = controller.SelectedProfile.SampleRate;

                            string strProfile = "unknown";

                            switch (controller.SelectedProfile.Profile)
                            {
                                case H264Profile.Baseline:
                                    strProfile = "Baseline";
                                    output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_baseline;
                                    break;
                                case H264Profile.Main:
                                    strProfile = "Main";
                                    output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_main;
                                    break;
                                case H264Profile.High:
                                    strProfile = "High";
                                    output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_high;
                                    break;
                                case H264Profile.HevcMain:
                                    strProfile = "HevcMain";
                                    output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_hevc_main;
                                    break;
                                case H264Profile.HevcMain10:
                                    strProfile = "HevcMain10";
                                    output.VideoCodecSettings.CodecProfile = Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_hevc_main10;
                                    break;
                            }

                            //NOTE - only Baseline suuports framerate fractions
                            output.VideoCodecSettings.Framerate.N = framerateNumerator;
                            output.VideoCodecSettings.Framerate.D = framerateDenominator;

                            output.VideoCodecSettings.XRes = xres;
                            output.VideoCodecSettings.YRes = yres;

                            if (xres <= 720 && yres <= 576)
                            {
                                output.VideoCodecSettings.AspectRatio = (float)SwitcherProperties.AspectRatioDouble;
                            }
                            else
                            {
                                output.VideoCodecSettings.AspectRatio = 0.0f; //square
                            }

							output.VideoCodecSettings.Progressive = controller.SelectedProfile.IsProgressive;

							output.VideoCodecSettings.AverageBitrate = controller.SelectedProfile.VideoBitrate * 1000;

                            // In qsvenc the muxer ratecontrol type is CRF when the encoder is configured for
                            // VBR and we need to ensure that only one "replica"/node is used for the max bitrate 
                            // to be respected. 
                            if (controller.SelectedProfile.CodecMode == EncoderMode.VBR)
                            {
                                output.VideoCodecSettings.MaxBitrate = controller.SelectedProfile.VideoBitrate * 1000 * 2;
                            }
                            else
                            { 
                                output.VideoCodecSettings.MaxBitrate = 0;
                            }

                            Utilities.FrameworkDebugOutput($"Start Streaming at {output.VideoCodecSettings.XRes}x{output.VideoCodecSettings.YRes}, {output.VideoCodecSettings.Framerate.N}/{output.VideoCodecSettings.Framerate.D} fps. VideoBitrate: {controller.SelectedProfile.VideoBitrate} Profile: {strProfile} Keyframes: {output.VideoCodecSettings.KeyframeRate} Rate Control: {((controller.SelectedProfile.CodecMode == EncoderMode.VBR)? "VBR" : "CBR")}", "STREAM" + _controller.Index);
                        }

                        // When the output was already configured and no output existed at this
                        // Index, output is still null at this point; the resulting exception is
                        // caught below and fails the start.
                        if ((preset.Plugin is RecordFile) == false)
                        {
                            // The warning appears only on a fresh start, when the output's
                            // keyframe rate differs from the preset's. Restarts stay quiet.
                            if ((restart == false) &&
                                (output.VideoCodecSettings.KeyframeRate != preset.KeyframeRate))
                            {
                                strMessage = LocalizedString.GetStringResource("KeyframeMismatchMessage");
                                // The localized template takes the preset name as {0} and the
                                // output's keyframe rate as {1}.
                                strMessage = string.Format(strMessage, preset.Name, output.VideoCodecSettings.KeyframeRate);
                                NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Important);
                            }

                            // The command line stored as the filename must match the one
                            // StopSingleStream regenerates, or that stop will not find this muxer.
                            string strBroadcastUrl = controller.GenerateStreamCommandLine(preset);
                            Utilities.FrameworkDebugOutput("commandline: " + strBroadcastUrl, "STREAM" + controller.Index);

                            // Add to Encoder and setup for earlier and muxer errors
                            RecordOutput.Muxer recordMuxerItem = output.AddDefaultItemToList(nameof(output.Muxers)) as RecordOutput.Muxer;
                            if (recordMuxerItem != null)
                            {
                                // The new muxer is added to the existing lists rather than
                                // replacing them, so the muxers of other presets keep running.
                                _StreamMuxers.Add(new Tuple<RecordOutput.Muxer, StreamConnectionPreset>(recordMuxerItem, preset));
                                recordMuxerItem.Status.PropertyChanged += H264_Status_PropertyChanged;
                                if (strBroadcastUrl.ToLower().StartsWith("srt://"))
                                {
                                    recordMuxerItem.MuxerSettings.Format = Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_mpegts;
                                }
                                else
                                { 
                                    recordMuxerItem.MuxerSettings.Format = Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_flv;
                                }
                                recordMuxerItem.Filename = strBroadcastUrl;
                            }
                            
                        }
                        else
                        {
                            string strBroadcastUrl = preset.ResolvedRecordPath;

                           RecordOutput.Muxer recordMuxerItem = output.AddDefaultItemToList(nameof(output.Muxers)) as RecordOutput.Muxer;
                            if (recordMuxerItem != null)
                            {
                                _RecordMuxers.Add(new Tuple<RecordOutput.Muxer, StreamConnectionPreset>(recordMuxerItem, preset));
                                recordMuxerItem.Status.PropertyChanged += H264_File_Status_PropertyChanged;
                                recordMuxerItem.MuxerSettings.Format = Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_mp4;
                                // Unlike StartStreaming, a record muxer added here also carries
                                // the metadata string.
                                recordMuxerItem.MuxerSettings.Metadata = SystemMetaData;
                                recordMuxerItem.Filename = strBroadcastUrl;
                            }
						}
                    }
                    catch (Exception x)
                    {
                        // Failures inside the change block return false with the exception text as
                        // Error, and InStart is cleared.
                        Utilities.FrameworkDebugOutput("StartSingleStream: " + x.Message, "STREAM" + controller.Index);
                        Error = x.Message;
                        InStart = false;
                        return false;
                    }
                }
                while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
            }

            // Counts one more active preset; StopSingleStream decrements it again.
            controller.NumStreams++;
            controller.IsStreaming = true;
            InStart = false;

            return true;
        }

        /// <summary>
        /// Closes and removes the muxer of one preset, keeps the controller timecode continuous for
        /// any muxers still running, runs the post-stop hook, and then either restarts the preset
        /// after a delay or recalculates IsStreaming. Restarting requires restart true, no
        /// AbortRestart, and a running time above 30 s, or 15 s for SRT. It returns true only when
        /// the restart succeeds.
        /// </summary>
        public bool StopSingleStream(StreamConnectionPreset preset, StreamController controller, bool restart = true)
        {
            Utilities.FrameworkDebugOutput("StopStreaming - restart = " + restart.ToString() , "STREAM" + controller.Index);

            IsEncoding = false;

            HashSet<string> newlyRecordedFiles = new HashSet<string>();

            string strMessage = LocalizedString.GetStringResource("StoppingStream") + " \"" + preset.Name + "\"";
            NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Low);

            // Requires an output at the controller's Index; it is read before the lock.
            RecordOutput output = controller.GetSwitcherRecordInstance().Outputs[controller.Index];

            // Frame count of the muxer being stopped, taken just after its state is set to closed.
            // Used below to realign the timecode.
            long numberOfFramesRecorded = 0;

            // Shares the static lock with StopStreaming, so single and full stops never edit the
            // muxer lists at the same time.
            lock (stopLockObject)
            {
                // The command line is regenerated and compared with each muxer's filename to find
                // the one that belongs to this preset.
                string outputPath = controller.GenerateStreamCommandLine(preset);
                int streamItemIndex = -1;
                try
                {
                    // we might have multiple muxers per controller, find muxer with proper output path set
                    using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
                    {
                        do
                        {
                            foreach (Tuple<RecordOutput.Muxer, StreamConnectionPreset> item in _StreamMuxers)
                            {
                                if (item != null && item.Item1.Filename == outputPath)
                                {
                                    item.Item1.Filename = string.Empty;
                                    item.Item1.Status.PropertyChanged -= H264_Status_PropertyChanged;
                                    item.Item1.Status.State = Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_closed;
                                    // The first matching stream muxer is closed. Its filename is
                                    // cleared and its handler is detached before the state is set,
                                    // so the closing state does not reach the error handler.
                                    numberOfFramesRecorded = item.Item1.Status.NumFrames;
                                    streamItemIndex = _StreamMuxers.IndexOf(item);
                                    break;
                                }
                            }

                            // once muxer is closed remove muxer preset from pending collection so next muxer object can use it
                            if (streamItemIndex >= 0 && _PendingMuxers.Count > 0)
                            {
                                // Removing the closed pair from _PendingMuxers lets a later error
                                // on a new muxer for this preset be handled again.
                                _PendingMuxers.Remove(_StreamMuxers[streamItemIndex]);
                            }
                        }
                        while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                    }
                }
                catch (Exception x)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error finding stream preset. " + x.Message, "STREAM" + controller.Index);
                }

                // An index of -1 means no stream muxer matched, and the record muxers are searched
                // next.
                Utilities.FrameworkDebugOutput("StopStream: itemIndex (stream) " + streamItemIndex, "STREAM" + controller.Index);
                // delete muxer
                try
                {
                    if (streamItemIndex >= 0)
                    {
                        using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
                        {
                            do
                            {
                                int muxerIndex = 0;
                                // Removes only the first muxer in closed or error state on the
                                // output, one per change-block pass. The loop index is logged, and
                                // it equals the muxer count when nothing was removed.
                                for (muxerIndex = 0; muxerIndex < output.Muxers.Count; muxerIndex++)
                                {
                                    if (output.Muxers[muxerIndex].Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_closed ||
                                        output.Muxers[muxerIndex].Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_error)
                                    {
                                        output.RemoveFromList(muxerIndex, nameof(output.Muxers));
                                        break;
                                    }
                                }

                                Utilities.FrameworkDebugOutput("StopStream: delete output muxer " + muxerIndex, "STREAM" + controller.Index);
                            }
                            while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                        }
                        
                        // The bounds check keeps RemoveAt in range if the list changed size after
                        // the index was taken.
                        if (streamItemIndex <= _StreamMuxers.Count - 1)
                        {
                            Utilities.FrameworkDebugOutput("StopStream: delete stream muxer " + streamItemIndex, "STREAM" + controller.Index);
                            _StreamMuxers.RemoveAt(streamItemIndex);
                        }
                    }
                }
                catch (Exception x)
                {
                    Utilities.FrameworkDebugOutput("StopStream: error removing stream muxer. " + x.Message, "STREAM" + controller.Index);
                }

                // The record search runs only when no stream muxer matched. It matches filenames
                // against the preset's ResolvedRecordPath instead of a command line.
                if (streamItemIndex == -1)
                {
                    int fileItemIndex = -1;
                    try
                    {
                        // we might have multiple muxers per controller, find muxer with proper output path set
                        using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
                        {
                            do
                            {
                                // Reset on every pass of the change block so a rerun starts from a
                                // clean search.
                                fileItemIndex = -1;
                                foreach (Tuple<RecordOutput.Muxer, StreamConnectionPreset> item in _RecordMuxers)
                                {
                                    if (item != null && item.Item1.Filename == preset.ResolvedRecordPath)
                                    {
                                        string newFilename = item.Item1.Filename;
                                        newlyRecordedFiles.Add(newFilename);
                                        item.Item1.Filename = string.Empty;
                                        item.Item1.Status.PropertyChanged -= H264_File_Status_PropertyChanged;
                                        item.Item1.Status.State = Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_closed;
                                        numberOfFramesRecorded = item.Item1.Status.NumFrames;
                                        fileItemIndex = _RecordMuxers.IndexOf(item);
                                        break;
                                    }
                                }

                                // once muxer is closed remove muxer preset from pending collection so next muxer object can use it
                                if (fileItemIndex >= 0 && _PendingMuxers.Count > 0)
                                {
                                    // As for stream muxers, the closed pair leaves the pending set
                                    // so a future error can be handled.
                                    _PendingMuxers.Remove(_RecordMuxers[fileItemIndex]);
                                }
                            }
                            while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                        }
                    }
                    catch (Exception x)
                    {
                        Utilities.FrameworkDebugOutput("StopStream: error finding file preset. " + x.Message, "STREAM" + controller.Index);
                    }

                    Utilities.FrameworkDebugOutput("StopStream: itemIndex (file) " + fileItemIndex, "STREAM" + controller.Index);
                    // delete muxer
                    try
                    {
                        if (fileItemIndex >= 0)
                        {
                            using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(controller.GetSwitcherRecordInstance()))
                            {
                                do
                                {
                                    int muxerIndex = 0;
                                    for (muxerIndex = 0; muxerIndex < output.Muxers.Count; muxerIndex++)
                                    {
                                        if (output.Muxers[muxerIndex].Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_closed ||
                                            output.Muxers[muxerIndex].Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_error)
                                        {
                                            // Removes the first closed or errored muxer from the
                                            // output, one per pass.
                                            output.RemoveFromList(muxerIndex, nameof(output.Muxers));
                                            break;
                                        }
                                    }

                                    Utilities.FrameworkDebugOutput("StopStream: delete output muxer " + muxerIndex, "STREAM" + controller.Index);
                                }
                                while (controller.GetSwitcherRecordInstance().ChangedAndSync(cb) == false);
                            }

                            if (fileItemIndex <= _RecordMuxers.Count - 1)
                            {
                                Utilities.FrameworkDebugOutput("StopStream: delete record muxer " + fileItemIndex, "STREAM" + controller.Index);
                                _RecordMuxers.RemoveAt(fileItemIndex);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        Utilities.FrameworkDebugOutput("StopStream: error removing file muxer. " + x.Message, "STREAM" + controller.Index);
                    }
                }

                // Decremented even when no muxer matched. A count that falls to 0 or below is
                // clamped to 0 and ends streaming.
                controller.NumStreams--;
                if (controller.NumStreams <= 0)
                {
                    controller.NumStreams = 0;
                    controller.IsStreaming = false;
                }
            }

            // When other muxers still run, the largest frame count among the output's muxers is
            // found. If the stopped muxer was ahead of all of them, the offset is rebased so that
            // the next handler update continues the total without a jump.
            if (controller.NumStreams > 0)
            {
                //force an appropriate time for any remaining streaming endpoints
                long maxFrames = 0;
                foreach (RecordOutput.Muxer mux in output.Muxers)
                {
                    if (mux.Status.NumFrames > maxFrames)
                    {
                        maxFrames = mux.Status.NumFrames;
                    }
                }

                // Example: the count is 5000 from the stopped muxer and the remaining muxers are
                // at 3000. After the short sleep the offset becomes 2000 and the count 0, so the
                // next update at 3001 frames yields 5001.
                if (maxFrames < numberOfFramesRecorded)
                {
                    //allow microsecond changes to propagate before recalculating
                    Thread.Sleep(250);

					_controller.Timecode.FrameCountOffset = _controller.Timecode.FrameCount - maxFrames;
                    _controller.Timecode.FrameCount = 0;
                }
            }

            Utilities.FrameworkDebugOutput("StopStream - restart check time: " + controller.Timecode.CurrentTime, "STREAM" + controller.Index);
            // The restart decision uses the timecode time read here, after any rebasing above.
            double runningTimeInSeconds = controller.Timecode.CurrentTime;

            // The post-stop hook runs only for non-record presets that have a plugin. It is told
            // whether _error is non-empty.
            if (preset.Plugin != null && !(preset.Plugin is RecordFile))
            {
                Utilities.FrameworkDebugOutput($"Call PostStopAPIExec for {preset.Name}", "STREAM" + controller.Index);
                preset.PostStopAPIExec(!string.IsNullOrEmpty(_error));
            }

            foreach (string filename in newlyRecordedFiles)
            {
                //can't find muxer entry for this file, but can find entry in list of selected record items, so
                //this must hre the output of a file stream
                if (!string.IsNullOrEmpty(filename))
                {
                    output = controller.GetSwitcherRecordInstance().Outputs[controller.Index];
                }
            }

            bool bRet = false;
            int delay = MIN_STREAM_TIME_FOR_RESTART;
            string broadcastUrl = _controller.GenerateStreamCommandLine(preset);
            if (broadcastUrl.ToLower().Contains("srt://") || (preset.Plugin is SRTPlugin))
            {
                delay = MIN_SRT_STREAM_TIME_FOR_RESTART;
            }

            // for few problems RTMP codec will retry itself
            if (AbortRestart == false &&
                restart == true &&
                runningTimeInSeconds > delay)
            {
                // InRestart stays true for the whole wait and the StartSingleStream call, and is
                // cleared afterwards whether or not the restart succeeded.
                InRestart = true;

                // The controller is marked as streaming during the wait even though the muxer is
                // already closed.
                controller.IsStreaming = true;
                // Wait selection: 30000 ms by default, 5000 ms for a RecordFile plugin, and 30000
                // ms again for SRT. The SRT check is made last, so it wins.
                int waitTime = RESTART_WAIT_TIME;

                if (preset.Plugin != null && preset.Plugin is RecordFile)
                {
                    waitTime = FILE_RESTART_WAIT_TIME;
                }

                if (broadcastUrl.ToLower().Contains("srt://") || (preset.Plugin is SRTPlugin))
                {
                    waitTime = SRT_RESTART_WAIT_TIME;
                }

                // Sleeps in 500 ms steps and stops early once AbortRestart is set. A 5000 ms wait
                // is 10 steps.
                while (!AbortRestart && waitTime > 0)
                {
                    Thread.Sleep(500);
                    waitTime -= 500;
                }

                if (AbortRestart == false)
                {
                    // The restart goes through StartSingleStream with restart true, which carries
                    // the frame count over into the offset. Its result sets both IsStreaming and
                    // the return value.
                    controller.IsStreaming = bRet = StartSingleStream(preset, controller, true);
                }
                InRestart = false;
            }
            else
            {
                // adjust is streaming flag
                bool bIsStreaming = false;

                // Without a restart, the controller counts as streaming only if some remaining
                // stream or record muxer reports the open state.
                foreach (Tuple<RecordOutput.Muxer, StreamConnectionPreset> item in _StreamMuxers)
                {
                    if (item.Item1.Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_open)
                    {
                        bIsStreaming = true;
                        break;
                    }
                }

                foreach (Tuple<RecordOutput.Muxer, StreamConnectionPreset> item in _RecordMuxers)
                {
                    if (item.Item1.Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_open)
                    {
                        bIsStreaming = true;
                        break;
                    }
                }

                controller.IsStreaming = bIsStreaming;
                bRet = false;

                // The internal error text, if any, is shown as a critical notice only on this
                // no-restart path.
                if (string.IsNullOrEmpty(_error) == false)
                {
                    NotificationSystem.Instance.AddMessage(_error, PriorityLevel.Critical);
                }
            }

            return bRet;
        }


		/// <summary>
		/// Status handler for stream muxers. NumFrames updates raise the controller's total frame
		/// count and tell the UI. State changes are logged. A CodecError finds the failed preset,
		/// notifies the user, and starts a background recovery through StopSingleStream.
		/// CodecMessage values are shown as low-priority localized notices.
		/// </summary>
		private void H264_Status_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only status objects of muxers are handled; any other sender is ignored.
            if (sender is RecordOutput.Muxer.StatusType Status)
            {
                if (e.PropertyName == "NumFrames")
                {
                    // The total is offset plus this muxer's frames, and it only ever increases; a
                    // zero or smaller value is ignored. With offset 9000 and 120 frames, a count
                    // of 9050 becomes 9120, while a muxer reporting 40 leaves it at 9120.
                    if (Status.NumFrames != 0 && (_controller.Timecode.FrameCountOffset + Status.NumFrames) > _controller.Timecode.FrameCount)
                    {
                        _controller.Timecode.FrameCount = _controller.Timecode.FrameCountOffset + Status.NumFrames;

                        // The same message shape as at start, now carrying the new total frame
                        // count.
                        using (Xml xa = new Xml(new XElement("stream",
                                                new XAttribute("id", _controller.Index),
                                                new XAttribute("no_frames", _controller.Timecode.FrameCount),
                                                new XAttribute("frame_rate_n", framerateNumerator),
                                                new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
                        {
                            xa.Send("UI|streaming:response");
                        }
                    }
                }
                else if (e.PropertyName == "State")
                {
                    Utilities.FrameworkDebugOutput($"state: {Status.State}", "STREAM" + _controller.Index);
                }
                else if (e.PropertyName == "CodecError")
                {
                    Utilities.FrameworkDebugOutput($"stream error: {Status.CodecError}", "STREAM" + _controller.Index);

                    StreamConnectionPreset preset = null;

                    // Takes the first stream muxer in error state that is not already pending, and
                    // marks it pending before checking its filename. A muxer whose filename no
                    // longer matches its preset's command line stays pending but is not treated as
                    // the failed one.
                    foreach (Tuple<RecordOutput.Muxer, StreamConnectionPreset> item in _StreamMuxers)
                    {
                        if (item.Item1.Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_error &&
                            _PendingMuxers.Contains(item) == false)
                        {
                            _PendingMuxers.Add(item);
                            string outputPath = _controller.GenerateStreamCommandLine(item.Item2);
                            // The filename must equal the command line generated for the paired
                            // preset, the same match StopSingleStream relies on.
                            if (item.Item1.Filename == outputPath)
                            {
                                preset = item.Item2;
                                Utilities.FrameworkDebugOutput($"found stream preset {preset.Name}", "STREAM" + _controller.Index);
                                break;
                            }
                        }
                    }                    

                    if (preset != null)
                    {
                        string strMessage = string.Empty;
                        string strPrefix = LocalizedString.GetStringResource("StreamingChannel");
                        string strError = Status.CodecError;

                        // An error text not starting with "[" is treated as a localization key.
                        // Bracketed or empty texts are shown raw after "Codec error -".
                        if (string.IsNullOrEmpty(strError) == false && strError.StartsWith("[") ==  false)
                        {
                            strError = LocalizedString.GetStringResource(Status.CodecError);
                            // The channel number shown is Index + 1, so the main controller (Index
                            // 0) appears as channel 1.
                            strMessage = string.Format("{0} {1}: {2}", strPrefix, _controller.Index + 1, strError);
                        }
                        else
                        {
                            strMessage = string.Format("{0} {1}: Codec error - {2}", strPrefix, _controller.Index + 1, strError);
                        }

                        // A retry happens only if the preset is still selected for this
                        // controller's slot; indexes outside 0 to 2 keep retry true.
                        bool retry = true;
                        if (_controller.Index == 0)
                        {
                            // don't retry if this preset is not part of the controller
                            retry = retry && preset.IsSelectedForMain;
                        }
                        else if (_controller.Index == 1)
                        {
                            retry = retry && preset.IsSelectedForAux;
                        }
                        else if (_controller.Index == 2)
                        {
                            retry = retry && preset.IsSelectedForAux2;
                        }

						NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Critical);

                        // Recovery runs on a background STA thread because StopSingleStream may
                        // sleep up to 30 s while waiting to restart, which would otherwise block
                        // the thread that raised this event.
                        Thread thdRecover = new Thread(new ThreadStart(
                                () =>
                                {
                                    bool restarted = StopSingleStream(preset, _controller, retry);
                                    // The selection changes run on the application dispatcher.
                                    // Controllers' NumStreams are summed over all controllers in
                                    // the configuration.
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                                    {
                                        int streamCount = 0;
                                        foreach(StreamController controller in StreamingConfiguration.StreamControllerCollection)
                                        {
                                            streamCount += controller.NumStreams;
                                        }

                                        // When the preset was not restarted and some stream is
                                        // still active anywhere, the preset is deselected for this
                                        // controller's slot. The change is bracketed by
                                        // DisableSelectionChangedEvent.
                                        if (restarted == false && streamCount > 0)
                                        {
                                            preset.DisableSelectionChangedEvent = true;
                                            if (_controller.Index == 0)
                                            {
                                                preset.IsSelectedForMain = false;
                                            }
                                            if (_controller.Index == 1)
                                            {
                                                preset.IsSelectedForAux = false;
                                            }
                                            if (_controller.Index == 2)
                                            {
                                                preset.IsSelectedForAux2 = false;
                                            }
                                            preset.DisableSelectionChangedEvent = false;
                                        }
                                    }));
                                }
                                ));
                        thdRecover.IsBackground = true;
                        thdRecover.Name = "GPUStreamer:StopStreaming";
                        thdRecover.SetApartmentState(ApartmentState.STA);
                        thdRecover.Start();                                                                   
                    }
                    else
                    {
                        // A CodecError for which no matching, not yet pending muxer was found is
                        // only logged.
                        Utilities.FrameworkDebugOutput("preset not found. can't stop it.", "STREAM" + _controller.Index);
                    }
                }
                else if (e.PropertyName == "CodecMessage")
                {
                    // The codec message is used as a localization key and shown at low priority.
                    string strMessage = LocalizedString.GetStringResource(Status.CodecMessage);
                    NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Low);
                }
            }
		}

        /// <summary>
        /// Status handler for record muxers. Frame counts and state are handled as for streams. A
        /// CodecError restarts the recording only when the error text contains the
        /// insufficient-bandwidth phrase and the preset is still selected for this controller.
        /// </summary>
        private void H264_File_Status_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is RecordOutput.Muxer.StatusType Status)
            {
                if (e.PropertyName == "NumFrames")
                {
                    if (Status.NumFrames != 0 && (_controller.Timecode.FrameCountOffset + Status.NumFrames) > _controller.Timecode.FrameCount)
                    {
                        _controller.Timecode.FrameCount = _controller.Timecode.FrameCountOffset + Status.NumFrames;

                        using (Xml xa = new Xml(new XElement("stream",
                                                new XAttribute("id", _controller.Index),
                                                new XAttribute("no_frames", _controller.Timecode.FrameCount),
                                                new XAttribute("frame_rate_n", framerateNumerator),
                                                new XAttribute("frame_rate_d", framerateDenominator)).ToString()))
                        {
                            xa.Send("UI|streaming:response");
                        }
                    }
                }
                else if (e.PropertyName == "State")
                {
                    Utilities.FrameworkDebugOutput($"state: {Status.State}", "STREAM" + _controller.Index);
                }
                else if (e.PropertyName == "CodecError")
                {
                    Utilities.FrameworkDebugOutput($"record error: {Status.CodecError}", "STREAM" + _controller.Index);

                    StreamConnectionPreset preset = null;

                    // Finds the first errored, not yet pending record muxer, marks it pending, and
                    // matches its filename against the preset's resolved record path.
                    foreach (Tuple<RecordOutput.Muxer, StreamConnectionPreset> item in _RecordMuxers)
                    {
                        if (item.Item1.Status.State == Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_error &&
                            _PendingMuxers.Contains(item) == false)
                        {
                            _PendingMuxers.Add(item);
                            string outputPath = item.Item2.ResolvedRecordPath;
                            if (item.Item1.Filename == outputPath)
                            {
                                preset = item.Item2;
                                Utilities.FrameworkDebugOutput($"found record preset {preset.Name}", "STREAM" + _controller.Index);
                                break;
                            }
                        }
                    }

                    if (preset != null)
                    {

                        string strMessage = string.Empty;
                        string strPrefix = LocalizedString.GetStringResource("StreamingChannel");
                        string strError = string.Empty;

                        // This is the only error text that asks for a restart of the recording;
                        // any other error stops it for good.
                        bool bRestartOnError = Status.CodecError.Contains("Insufficient bandwidth for stream");

                        strError = Status.CodecError;
                        // Non-bracketed errors are localized. For bracketed ones the raw text is
                        // shown, or "Drive may be slow" when it is the bandwidth error.
                        if (string.IsNullOrEmpty(Status.CodecError) == false && Status.CodecError.StartsWith("[") == false)
                        {
                            strError = LocalizedString.GetStringResource(Status.CodecError);
                            strMessage = string.Format("{0} {1}: {2}", strPrefix, _controller.Index + 1, strError);
                        }
                        else
                        {
                            strMessage = string.Format("{0} {1}: Codec error - {2}", strPrefix, _controller.Index + 1, Status.CodecError);
                            if (bRestartOnError)
                            {
                                strMessage = string.Format("{0} {1}: Codec error - {2}", strPrefix, _controller.Index + 1, "Drive may be slow");
                            }
                        }

                        NotificationSystem.Instance.AddMessage(strMessage, PriorityLevel.Critical);

                        // The restart flag is also cleared when the preset is no longer selected
                        // for this controller's slot.
                        if (_controller.Index == 0)
                        {
                            // don't retry if this preset is not part of the controller
                            bRestartOnError = bRestartOnError && preset.IsSelectedForMain;
                        }
                        else if (_controller.Index == 1)
                        {
                            bRestartOnError = bRestartOnError && preset.IsSelectedForAux;
                        }
                        else if (_controller.Index == 2)
                        {
                            bRestartOnError = bRestartOnError && preset.IsSelectedForAux2;
                        }

                        // Same background recovery as for streams. StopSingleStream waits 5 s
                        // before restarting a record preset unless its command line or plugin is
                        // SRT, and afterwards the preset is deselected if it did not restart while
                        // other streams remain.
                        Thread thdRecover = new Thread(new ThreadStart(
                                () =>
                                {
                                    bool restarted = StopSingleStream(preset, _controller, bRestartOnError);
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                                    {
                                        int streamCount = 0;
                                        foreach (StreamController controller in StreamingConfiguration.StreamControllerCollection)
                                        {
                                            streamCount += controller.NumStreams;
                                        }

                                        if (restarted == false && streamCount > 0)
                                        {
                                            preset.DisableSelectionChangedEvent = true;
                                            if (_controller.Index == 0)
                                            {
                                                preset.IsSelectedForMain = false;
                                            }
                                            if (_controller.Index == 1)
                                            {
                                                preset.IsSelectedForAux = false;
                                            }
                                            if (_controller.Index == 2)
                                            {
                                                preset.IsSelectedForAux2 = false;
                                            }
                                            preset.DisableSelectionChangedEvent = false;
                                        }
                                    }));
                                }
                                ));
                        thdRecover.IsBackground = true;
                        thdRecover.Name = "GPUStreamer:StopStreaming";
                        thdRecover.SetApartmentState(ApartmentState.STA);
                        thdRecover.Start();
                    }
                    else
                    {
                        Utilities.FrameworkDebugOutput("preset not found. can't stop it.", "STREAM" + _controller.Index);
                    }
                }
            }
        }
    }
}
