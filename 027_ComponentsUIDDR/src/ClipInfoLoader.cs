/*
 * Fills in clip metadata for DDR clips: duration, frame rate, start time, type and audio. Stills,
 * titles and transitions are filled in locally. Other media is queued, or handed straight to one
 * of a fixed pool of Client objects. Each client sends a path list over the messaging layer and
 * writes the reply back onto the ClipModel objects; on HLC it instead probes each path through the
 * shared info player on a background task. A 100 ms timer drains the queue of single adds into
 * batches, and DoesFileExist probes UNC paths on abortable tasks that a sweeper timer cuts off
 * after 100 ms.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using Framework.UI;
using Components.UI.DDR.Models;
using Components.UI.Config;
using Components.UI.Switcher;
using Components.UI.Controls;
using System.Xml.XPath;
using Components.UI.Services;
using System.Globalization;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace Components.UI.DDR
{
	class ClipInfoLoader
	{
		/// <summary>
		/// Polls the spool; Thread stops it while working and restarts it afterwards, so callbacks
		/// never overlap.
		/// </summary>
		Timer _timer;
		/// <summary>
		/// Size of the client pool; the static constructor drops it to 1 on HLC, so only one client
		/// drives the single shared info player.
		/// </summary>
		static readonly int MAX_RESPONSE_TARGETS = 4;
		Client[] _clients;
		/// <summary>
		/// Video extensions with a leading dot. ProcessXml checks the lower-cased extension of a
		/// clip the reply rejected against this list to decide ShouldTranscode.
		/// </summary>
		static string[] _video_file_exts;
		static readonly bool _isHlcPlayback = Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.HLC;
		/// <summary>
		/// Bits per second above which AddClip posts a high-bitrate notice; a 104,857,600-byte file
		/// lasting 2 s gives 419,430,400 bits/s and triggers it.
		/// </summary>
		public const int MAX_FILE_BITRATE = 335544320;

		public static ClipInfoLoader Instance { get; private set; }

		/// <summary>
		/// Runs after the static field initializers, so _isHlcPlayback is already set. Instance is
		/// created last because the constructor sizes the client pool from MAX_RESPONSE_TARGETS.
		/// </summary>
		static ClipInfoLoader()
		{
			if (_isHlcPlayback)
				MAX_RESPONSE_TARGETS = 1;

			try
			{
				var uri = new Uri("pack://application:,,,/Components.UI.DDR;component/Resources/default_file_types.xml", UriKind.Absolute);
				using (var stream = Application.GetResourceStream(uri).Stream)
				{
					var document = XElement.Load(stream);

					// Keeps only extension elements that have both attributes and type video; a
					// suffix of mp4 becomes .mp4. Any error reading the resource is ignored.
					_video_file_exts =
						document.Elements("extension")
							.Where(x => x.Attribute("type") != null && x.Attribute("suffix") != null && x.Attribute("type").Value == "video")
							.Select(x => "." + x.Attribute("suffix").Value)
							.ToArray();
				}
			}
			catch { }

			Instance = new ClipInfoLoader();
		}

		/// <summary>
		/// Clips queued by Add(ClipModel), each paired with its path at queue time; the reply is
		/// matched against this stored path. AddToSpool and Thread both lock on this list.
		/// </summary>
		List<KeyValuePair<ClipModel, string>> _inSpool = new();

		private ClipInfoLoader()
		{
			_clients = new Client[MAX_RESPONSE_TARGETS];
			for (var i = 0; i < _clients.Length; ++i)
				_clients[i] = new Client();

			// First tick after 100 ms, then every 100 ms while resumed.
			_timer = new Timer(Thread, null, 100, 100);
		}

		/// <summary>
		/// Takes the whole spool as one batch and blocks this thread-pool thread, retrying every
		/// 100 ms, until a client accepts it.
		/// </summary>
		void Thread(object state)
		{
			// pause timer
			_timer.Change(Timeout.Infinite, Timeout.Infinite);

			try
			{
				KeyValuePair<ClipModel, string>[] clips = null;
				// Swapping the list out under the lock lets Add keep queueing while the batch is
				// being sent.
				lock(_inSpool)
				{
					clips = _inSpool.ToArray();
					_inSpool.Clear();
				}

				if (clips.Length < 1)
					return;

				// Wait until one client is ready
				while (!CreateClient(clips, null))
					System.Threading.Thread.Sleep(100);
			}
			finally
			{
				// Resume timer
				_timer.Change(100, 100);
			}
		}

		/// <summary>
		/// Marks a transition as TRANS, not valid and info-loaded, then reads its audio paths and
		/// duration from its XML file; the built-in fade path stops after the marking. The audio
		/// and duration sections fail independently, so a bad audio section does not stop the
		/// duration from being read.
		/// </summary>
		void SetupTransition(ClipModel trans)
		{
			if (trans == null || !trans.FileExists)
				return;

			trans.Type = DirectoryProperties.ShortcutType.TRANS;
			trans.IsValid = false;
			trans.InfoLoaded = true;

			if (string.IsNullOrEmpty(trans.Path))
				return;

			try
			{
				if (trans.Path == "fade")
					return;

				var document = XElement.Load(trans.Path);

				try
				{
					// Find the info section that contains the trans audio data
					var infoTag = document.XPathSelectElement("./info/audio");

					// Pull information from info section of file
					if (infoTag != null)
					{
						// Missing attributes become empty strings, which HasAudio below treats as
						// no audio.
						trans.TransitionAudioPath = infoTag.Attribute("file_name") != null ? (string)infoTag.Attribute("file_name") : "";
						trans.TransitionRevAudioPath = infoTag.Attribute("file_name_rev") != null ? (string)infoTag.Attribute("file_name_rev") : "";

						// If this is a local file path, then relative paths have to be made absolute
						if (!string.IsNullOrEmpty(trans.TransitionAudioPath) && !Path.IsPathRooted(trans.TransitionAudioPath))
							trans.TransitionAudioPath = Path.Combine(Path.GetDirectoryName(trans.Path), trans.TransitionAudioPath);

						// Same rule for the reverse file: with the transition at C:\t\wipe.xml, a
						// file_name_rev of rev.wav becomes C:\t\rev.wav.
						if (!string.IsNullOrEmpty(trans.TransitionRevAudioPath) && !Path.IsPathRooted(trans.TransitionRevAudioPath))
							trans.TransitionRevAudioPath = Path.Combine(Path.GetDirectoryName(trans.Path), trans.TransitionRevAudioPath);

						trans.HasAudio = !string.IsNullOrEmpty(trans.TransitionAudioPath);
					}
					else
					{
						trans.TransitionAudioPath = "";
						trans.TransitionRevAudioPath = "";
						trans.HasAudio = false;
					}
				}
				catch { }

				try
				{
					var durationTag = document.XPathSelectElement("./info/duration");

					if (durationTag != null && durationTag.Attribute("seconds") != null)
						trans.TransitionDuration = durationTag.Attribute("seconds").Value.ToDouble();
				}
				catch { }
			}
			catch { }
		}

		/// <summary>
		/// Transitions are set up at once; other existing files are queued for the next timer tick,
		/// with no completion callback.
		/// </summary>
		public void Add(ClipModel clip)
		{
			if (clip == null || !clip.FileExists)
				return;

			if (ClipModel.IsFileTransition(clip.Path))
			{
				SetupTransition(clip);
				return;
			}

			AddToSpool(new ClipModel[] { clip });
		}

		void AddToSpool(IEnumerable<ClipModel> clips)
		{
			// Files that no longer exist are dropped before queuing.
			clips = clips.Where(x => x.FileExists);

			// Critical section
			lock(_inSpool)
				_inSpool.AddRange(clips.Select(clip => new KeyValuePair<ClipModel, string>(clip, clip.Path)));
		}

		/// <summary>
		/// Stills and titles are filled in locally with defStillsDuration; only the rest go to a
		/// client. Returns false when every client is busy or, on HLC, the info player is not yet
		/// there, in which case nothing was sent and finished is not called.
		/// </summary>
		public bool Add(IEnumerable<ClipModel> clips, Action finished, double defStillsDuration = 5)
		{
			// Fills in a still or title without asking the player. It keeps an existing nonzero
			// duration, or a recording's duration, and marks the clip valid only if the DDR
			// accepts every flag of the type.
			void addFunc(ClipModel clip, DirectoryProperties.ShortcutType type, double duration)
			{
				// Use the default trim of the file
				clip.IsTitle = (type & DirectoryProperties.ShortcutType.TITLE) == DirectoryProperties.ShortcutType.TITLE;
				if (clip.Duration == 0 && !clip.IsRecording)
					clip.Duration = duration;
				clip.Framerate = SwitcherProperties.Framerate;
				clip.Type = type;
				clip.HasAudio = false;
				clip.IsValid = (clip.Preset.DDR.ContentTypes & type) == type;
				clip.InfoLoaded = true;
				clip.JustAdded = false;
			}

			foreach (var clip in clips)
			{
				if (ClipModel.IsFileTransition(clip.Path))
				{
					SetupTransition(clip);
				}
				else
				{
					// The extension test ignores case; any other extension is left for a client.
					var ext = clip.Path.GetFileExtension().ToLower();

					if (ext == ".jpg" || ext == ".png" || ext == ".gif")
						addFunc(clip, DirectoryProperties.ShortcutType.STILL, defStillsDuration);
					else if (ext == ".cgxml" || ext == ".cgxml2")
						addFunc(clip, DirectoryProperties.ShortcutType.TITLE, defStillsDuration);
				}
			}

			// Stills and titles were just marked InfoLoaded, so only clips still lacking info, and
			// no transitions, are sent. If none remain, finished runs at once on the calling
			// thread.
			var clipsToLoad =
				clips
				.Where(x => !ClipModel.IsFileTransition(x.Path) && !x.InfoLoaded)
				.Select(clip => new KeyValuePair<ClipModel, string>(clip, clip.Path))
				.ToArray();

			if (clipsToLoad.Length < 1)
			{
				if (finished != null)
					finished();
				return true;
			}

			return CreateClient(clipsToLoad, finished);
		}

		/// <summary>
		/// Hands the whole batch to the first idle client; false means all are busy, or on HLC
		/// that the info player is not yet there.
		/// </summary>
		bool CreateClient(KeyValuePair<ClipModel, string>[] clips, Action finished)
		{
			// Locking the pool keeps two callers from picking the same idle client before SendList
			// sets Busy.
			lock (_clients)
			{
				if (_clients.All(client => client.Busy))
					return false;

				var client = _clients.First(x => !x.Busy);

				if (!client.SendList(clips, finished))
					return false;
			}

			return true;
		}

		#region Add Clip
		/// <summary>
		/// Writes parsed reply values onto the clip. While the preset is loading, the fields are
		/// set directly and select or play on add is not handled. Otherwise the fields are set
		/// through InvokeIfNecessary, followed by any pending select or play, and each flag is
		/// cleared once used.
		/// </summary>
		public static void AddClip(ClipModel clip, double duration, double framerate, double startTime, DirectoryProperties.ShortcutType cat, bool hasAudio)
		{
			if (clip == null || !clip.FileExists)
				return;

			Action setFields = () =>
			{
				clip.IsTitle = (cat & DirectoryProperties.ShortcutType.TITLE) == DirectoryProperties.ShortcutType.TITLE;
				if (clip.Duration == 0 && !clip.IsRecording)
					clip.Duration = duration;
				clip.Framerate = framerate;
				clip.StartTime = startTime;
				clip.Type = cat;
				clip.HasAudio = hasAudio;
				// NONE, which means the reply had no type attribute, is never valid.
				clip.IsValid = cat != DirectoryProperties.ShortcutType.NONE && (clip.Preset.DDR.ContentTypes & cat) == cat;
				clip.InfoLoaded = true;
				clip.JustAdded = false;
			};

			if (clip.Preset.Loading)
			{
				setFields();
			}
			else
			{
				NetUtilities.InvokeIfNecessary(() =>
				{
					setFields();

					if (clip.SelectOnAdd)
					{
						clip.SelectOnAdd = false;
						if (clip.Preset.SelectedClip == clip)
							clip.Preset.OnSelectClip(clip, null);
						else
							clip.Preset.SelectedClip = clip;
					}

					if (clip.PlayOnAdd)
					{
						clip.PlayOnAdd = false;
						clip.Preset.DDR.Play(clip, false, false, false, false);
					}
				});
			}

			NetUtilities.InvokeIfNecessary(() =>
			{
				// The bitrate check skips UNC paths and recordings, and any file error is ignored.
				if (!clip.Path.PathIsUNC() && !clip.IsRecording)
				{
					try
					{
						FileInfo file = new(clip.Path);
						// File size in bits divided by duration in seconds; see MAX_FILE_BITRATE
						// for a worked value.
						long bitrateBitsPerSecond = (long)((file.Length * 8) / duration);

						if (file != null && bitrateBitsPerSecond > MAX_FILE_BITRATE)
							NetUtilities.InvokeIfNecessary(() => NotificationSystem.Instance.AddMessage(clip.Alias + " has extremely high bitrate.  DDR performance may be affected.", false, false));
					}
					catch { }
				}
			});
		}
		#endregion

		/// <summary>
		/// UNC paths whose last probe found no file; DoesFileExist answers false for these without
		/// probing again. Holds at most 100 entries, with the oldest dropped first.
		/// </summary>
		static List<string> _notAvialablePaths = new List<string>();

		/// <summary>
		/// Running UNC probes with their start times, scanned by the sweeper timer.
		/// </summary>
		static ConcurrentDictionary<AbortableTask<object>, DateTime> _pathCheckTasks = new ConcurrentDictionary<AbortableTask<object>, DateTime>();
		/// <summary>
		/// Sweeper: aborts any path probe running longer than 100 ms, and runs again 30 ms later
		/// while probes remain.
		/// </summary>
		static Timer _pathCheckTimer = new Timer((c) =>
		{
			_pathCheckTimer.Change(Timeout.Infinite, Timeout.Infinite);

			lock (_pathCheckTasks)
			{
				foreach (var p in _pathCheckTasks.ToArray())
				{
					if ((DateTime.Now - p.Value).TotalMilliseconds > 100)
					{
						p.Key.Abort();
						_pathCheckTasks.TryRemove(p.Key, out _);
					}
				}

				if (!_pathCheckTasks.IsEmpty)
					_pathCheckTimer.Change(30, Timeout.Infinite);
			}
		}, null, Timeout.Infinite, Timeout.Infinite);

		/// <summary>
		/// Calls action with whether path exists. Empty gives false, fade in any case gives true,
		/// and local paths get File.Exists, all synchronously. UNC paths are probed on an
		/// AbortableTask so a slow share does not hold up the caller, and action then runs on that
		/// task.
		/// </summary>
		public static void DoesFileExist(string path, Action<bool> action)
		{
			if (action == null)
				return;

			if (string.IsNullOrEmpty(path))
			{
				action(false);
				return;
			}
			else if (string.Compare(path, "fade", true) == 0)
			{
				action(true);
				return;
			}
			else if (!path.PathIsUNC())
			{
				action(File.Exists(path));
				return;
			}

			bool update;
			lock (_notAvialablePaths)
				update = !_notAvialablePaths.Contains(path);

			if (update)
			{
				// The task receives itself as its state so it can remove its own entry when done.
				var task = new AbortableTask<object>((key) =>
				{
					bool f = new FileInfo(path).Exists;
					if (!f)
					{
						lock (_notAvialablePaths)
						{
							if (!_notAvialablePaths.Contains(path))
								_notAvialablePaths.Add(path);
							// At 101 entries the oldest is removed, keeping at most 100.
							if (_notAvialablePaths.Count > 100)
								_notAvialablePaths.RemoveAt(0);
						}
					}

					lock (_pathCheckTasks)
						_pathCheckTasks.Remove((key as AbortableTask<object>) ?? throw new NullReferenceException("key"), out var _);

					action(f);
				});
				var pair = new KeyValuePair<AbortableTask<object>, DateTime>(task, DateTime.Now);

				// Critial Section
				lock (_pathCheckTasks)
					_pathCheckTasks.Add(pair);

				task.StartVoid(pair.Key);

				// Arms the sweeper to check this probe after 30 ms.
				_pathCheckTimer.Change(30, Timeout.Infinite);
			}
			else
			{
				action(false);
			}
		}

		/// <summary>
		/// Owns one response channel. Busy stays set from SendList until the reply is processed, so
		/// each client handles one batch at a time.
		/// </summary>
		private class Client : CommunicationsServerInterface
		{
			private Server m_server;
			Guid _id;
			Action _finished;
			string _responseTarget;
			KeyValuePair<ClipModel, string>[][] _groupedList;
			bool _grouped;			

			public event EventHandler Done;
			public bool Busy { get; set; }

			public Client()
			{
				_id = Guid.NewGuid();
				// Unique per client, so each reply reaches the client that asked.
				_responseTarget = string.Format("playback|import:response:{0}", _id);
				m_server = new Server(_responseTarget, this);
			}

			/// <summary>
			/// When many clips share paths, only the distinct paths are sent; grouping is used if
			/// the distinct count is under 60% of the clip count. Ten clips over five paths (5 &lt;
			/// 6) send five paths, with one answer per group. Ten clips over seven paths (7 ≥ 6)
			/// send all ten, and the batch is kept as a single group.
			/// </summary>
			public bool SendList(KeyValuePair<ClipModel, string>[] clips, Action finished)
			{
				// With no info player nothing is sent, the client is left not busy and false is
				// returned.
				if (_isHlcPlayback && DDRModel._info_player == null)
					return false;

				Busy = true;
				_grouped = false;
				_finished = finished;

				// group by path
				var grouped = clips.GroupBy(y => y.Value);
				_groupedList = grouped.Select(x => x.ToArray()).ToArray();

				if (_groupedList.Length < clips.Length * .6)
				{
					_grouped = true;
				}
				else
				{
					_groupedList = new[] { clips };
				}

				// The order of these paths sets the order ProcessXml expects in the reply.
				var paths = _grouped ? grouped.Select(x => x.Key) : clips.Select(x => x.Value);

				if (_isHlcPlayback)
				{
					var node = new XElement("clips_loaded_list");
					var state = DDRModel._info_player.State;

					// Probes off the caller's thread and feeds the built list straight into
					// ProcessXml, so Busy and finished are handled as for a messaged reply.
					Task.Run(() =>
					{
						// The info player signals this event instead of being polled
						var are = new AutoResetEvent(false);

						foreach (var path in paths)
						{
							if (DDRModel._info_player.State.FileName != path)
							{
								are.Reset();
								state.AddWaitEvent(are);
								DDRModel._info_player.FileName = path;

								int tick = 0;

								// Waits in 50 ms steps until the player reports this path with a
								// known media type, for at most 101 steps (about 5 s). At steps
								// 20, 30 up to 100, the file name is cleared and set again to
								// restart the load.
								do
								{
									bool signaled = are.WaitOne(50);

									if (state.FileName == path && state.MediaType != FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Types.e_media_type.media_type_unknown)
										break;

									if (signaled) // info event is signaled asynchronously
									{
										are.Reset();
										state.AddWaitEvent(are);
									}

									if (tick++ > 9 && (tick % 10) == 0)
									{
										DDRModel._info_player.FileName = string.Empty;
										DDRModel._info_player.FileName = path;
									}
								}
								while (tick <= 100 && !NetUtilities.ApplicationExited);
							}

							// A path that timed out still gets an entry holding whatever the
							// player state then contains, so the path comparison in ProcessXml
							// decides its validity.
							node.Add(new XElement("clip",
										new XAttribute("path", state.FileName),
										new XAttribute("duration", state.Duration / 10_000_000.0),
										new XAttribute("start_tc", 0),
										new XAttribute("type", state.MediaType.ToString().RemoveStrFromBeginning("media_type_")),
										new XAttribute("frame_rate", state.FrameRate.N / (float)state.FrameRate.D)));
						}

						ProcessXml(node);
					});
				}
				else
				{
					SendList(paths);
				}

				return true;
			}

			private void SendList(IEnumerable<string> paths)
			{
				// The stills duration is fixed at 5 here, unlike the local defStillsDuration.
				var xml =
					new XElement("load_clips_list",
						new XAttribute("response_name", _responseTarget),
						new XAttribute("duration_stills", 5),
						new XAttribute("boost_audio_level", false),
						from path in paths
						select new XElement("clip",
							new XAttribute("path", path ?? string.Empty)));
				Send(xml.ToString());
			}

			private void Send(string xml)
			{
				new Xml(xml)
					.Send("playback|import:command");
			}

			public override void ProcessXml(Xml p_msg)
			{
				ProcessXml(XElement.Parse(p_msg.GetDataString()));
			}

			/// <summary>
			/// Walks _groupedList alongside the reply's clip elements by index: one element per
			/// group when grouped, one per clip otherwise. An element with an error, no path, or a
			/// path other than the one queued marks the clip invalid; matching ones go through
			/// AddClip. The finally block always frees the client and calls finished and Done, even
			/// for an unrelated message name or a short reply.
			/// </summary>
			public void ProcessXml(XElement xml)
			{
				try
				{
					// Numbers in the reply are read under a fixed en-US culture on this thread.
					System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
					if (xml.Name != "clips_loaded_list")
						return;

					var clips = xml.Elements("clip").ToArray();

					var ni = 0;

					// Iterate through the paths in the stream. 
					// Will only process one at time once for each group
					foreach (var clipGroup in _groupedList)
					{
						// Iterate through the group's members
						foreach( var clipGroupMember in clipGroup)
						{
							var clip = clipGroupMember.Key;

							// A reply shorter than expected leaves the remaining clips untouched.
							if (ni >= clips.Length)
								return;

							var clipXml = clips[ni];

							if (!_grouped)
							{
								ni++;
							}

							if (clipXml.Attribute("error") != null || clipXml.Attribute("path") == null || (string)clipXml.Attribute("path") != clipGroupMember.Value)
							{
								if (clip.Preset.Loading)
								{
									clip.IsValid = false;
									clip.InfoLoaded = true;
								}
								else
								{
									NetUtilities.InvokeIfNecessary(() =>
									{
										clip.IsValid = false;
										clip.InfoLoaded = true;
									});
								}

								if (!string.IsNullOrEmpty(clip.Path))
								{
									// Checks existence asynchronously. A video file that exists
									// but failed to load, and has no transcode alternate stream,
									// is flagged for transcoding.
									DoesFileExist(clip.Path, exists =>
									{
										if (!exists)
											return;

										try
										{
											var ext = Path.GetExtension(clip.Path);
											if (!string.IsNullOrEmpty(ext) && _video_file_exts.Contains(ext.ToLower()))
											{
												var transcode = AlternateStreams.GetWelledexStreamPath(clip.Path, "WELLEDEX_Transcode");
												if (string.IsNullOrEmpty(transcode))
													clip.ShouldTranscode = true;
											}
										}
										catch { }
									});
								}
							}
							else
							{
								double duration = 0;
								if (clipXml.Attribute("duration") != null)
									duration = clipXml.Attribute("duration").Value.ToDouble();

								double startTime = 0;
								if (clipXml.Attribute("start_tc") != null)
									startTime = clipXml.Attribute("start_tc").Value.ToDouble();

								bool hasAudio = false;
								if (clipXml.Attribute("has_audio") != null)
									hasAudio = (bool)clipXml.Attribute("has_audio");

								// A missing type stays NONE, which AddClip marks invalid; any
								// unlisted type counts as MEDIA.
								DirectoryProperties.ShortcutType cat = DirectoryProperties.ShortcutType.NONE;
								if (clipXml.Attribute("type") != null)
								{
									switch ((string)clipXml.Attribute("type"))
									{
										case "audio": cat = DirectoryProperties.ShortcutType.AUDIO; break;
										case "still": cat = DirectoryProperties.ShortcutType.STILL; break;
										case "title": cat = DirectoryProperties.ShortcutType.TITLE; break;
										default: cat = DirectoryProperties.ShortcutType.MEDIA; break;
									}
								}

								// Stills keep the switcher frame rate, whatever the reply says.
								double framerate = SwitcherProperties.Framerate;
								if (cat != DirectoryProperties.ShortcutType.STILL && clipXml.Attribute("frame_rate") != null)
									framerate = clipXml.Attribute("frame_rate").Value.ToDouble();

								AddClip(clip, duration, framerate, startTime, cat, hasAudio);
							}
						}

						// Moves to the next reply element once per group. When ungrouped there is
						// only one group, so this runs once after the last clip.
						ni++;
					}
				}
				finally
				{
					// cleanup
					_groupedList = null;
					_grouped = false;

					Busy = false;
					if (_finished != null)
						_finished();
					if (Done != null)
						Done(this, null);
				}
			}
		}
	}
}
