/*
 * Grabs still JPEGs from the aux feed, every input and both outputs, and hands the aux image to
 * AddStill. CaptureStill rebuilds display names from the preview models, advances the model's file
 * number and creates a folder named after the capture. It then asks TakeSnapshot for one image per
 * name. TakeSnapshot queues a Thumbnail item in the switcher thumbnail settings with a named wait
 * handle, and records the handle and its callbacks per output path. A single background task polls
 * the pending handles, runs the callbacks when one is signalled, and exits when none remain.
 */
using Components.UI.Config;
using Components.UI.Shortcuts;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.Switcher.Thumbnail;
using Thumbnail = Framework.UI.Video.Switcher.Thumbnail.Thumbnail;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

#nullable enable

namespace Modules2.Replay.WPF
{
	public class CaptureStillController
	{
		/// <summary>
		/// Holds paths imported into the session by AddStill. A path is removed again when
		/// AddToSession is off and an existing clip for it is found.
		/// </summary>
		public List<String> StillsMarkedForExport { get; set; } = new List<string>();

		private CaptureStillModel m_Model;

		private int       m_NumInputs;
		private int       m_NumOutputs;
		private string[]? m_Names;

		/// <summary>
		/// Guards only the lazy creation of _switcherThumbnail.
		/// </summary>
		private object _switcherThumbnailLock = new object();
		private ThumbnailSettings? _switcherThumbnail;

		private Dictionary<string, KeyValuePair<Action<string, string, string, object>, object>> _listOfGrabCallbacks
			= new Dictionary<string, KeyValuePair<Action<string, string, string, object>, object>>();

		/// <summary>
		/// Pending captures keyed by output file path, each holding the wait handle for its
		/// thumbnail request and the callbacks to run once it is signalled. Locking this dictionary
		/// also guards m_thumbnail_thread.
		/// </summary>
		private Dictionary<string, KeyValuePair<EventWaitHandle, List<Action<string, string, string, object>>>> m_thumbnail_capturing
			= new Dictionary<string, KeyValuePair<EventWaitHandle, List<Action<string, string, string, object>>>>();

		/// <summary>
		/// True while the background polling task runs; read and written only under the
		/// m_thumbnail_capturing lock.
		/// </summary>
		bool m_thumbnail_thread = false;

		public CaptureStillController(CaptureStillModel model, string xmlServerName, int numInputs, int numOutputs)
		{
			m_Model = model;
			m_NumInputs = numInputs;
			m_NumOutputs = numOutputs;
		}

		public void CaptureStill()
		{
			UpdateNames();
			// Without names there is nothing to capture, and the file number is not advanced.
			if(m_Names == null || m_Names.Length < 1)
				return;

			// Increment the number
			m_Model.IncreaseFileNum();
			// The folder is the full path with its extension removed. For example, Grabs\Show.jpg
			// gives the folder Grabs\Show and the prefix Show for each file inside it.
			string folderPath = Path.ChangeExtension(m_Model.FullPath, null);
			if(!Directory.Exists(folderPath)) {
				try {
					Directory.CreateDirectory(folderPath);
				}
				catch {
					NotificationSystem.Instance.AddMessage("Could not Create Grab Still Directory", false, false);
					return;
				}
			}
			var filename = Path.GetFileName(folderPath);

			// Save the images
			for(int i = 0; i < m_Names!.Length; i++) {
				// For example, an input named Cam 1 is saved as Grabs\Show\Show (Cam 1).jpg.
				string pathName = Path.Combine(folderPath, filename + " (" + m_Names[i] + ").jpg");
				Thumbnail.VideoSourceType type;
				int row = 0;
				bool addStill = false;

				// Index 0 is the aux grab. It takes whichever output is not active, is written to
				// the full path itself rather than into the folder, and is the only image passed
				// to AddStill.
				if(i == 0) {
					// Do Aux
					type = m_Model.MainModel!.ActiveOutput == 0 ? Thumbnail.VideoSourceType.OUTPUT_B : Thumbnail.VideoSourceType.OUTPUT_A;
					pathName = m_Model.FullPath;
					addStill = true;
				}
				else if(i > m_NumInputs) {
					// Output indices follow the inputs; index m_NumInputs+1 is output A and the
					// next index is output B.
					if(i - m_NumInputs - 1 == 0) {
						// Do Output A
						type = Thumbnail.VideoSourceType.OUTPUT_A;
					}
					else {
						// Do Output B
						type = Thumbnail.VideoSourceType.OUTPUT_B;
					}
				}
				else {
					// Do Inputs
					type = Thumbnail.VideoSourceType.INPUTS;
					// Name index 1 is the first input, so the input row is zero-based.
					row = i - 1;
				}

				// The callback runs on the polling task, so AddStill is posted to the UI
				// dispatcher.
				TakeSnapshot(type, row, pathName, null, null, true, m_Model.Deinterlace, (_path, warning, error, data) => {
					if(addStill && Application.Current != null) {
						Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () => {
							AddStill(_path);
						});
					}
				});
			}
		}

		/// <summary>
		/// Returns true when a new thumbnail request was queued. Returns false when no Thumbnail
		/// item could be added, or when a capture for the same path is already pending; in that
		/// case the callback is attached to the pending capture.
		/// </summary>
		public bool TakeSnapshot(
			Thumbnail.VideoSourceType videoType,
			int rowNumber,
			string filename,
			int? xres,
			int? yres,
			bool filterBlack,
			bool defield,
			Action<string, string, string, object>? callback,
			object? data = null)
		{
			#region Prepare Thumbnail Settings

			lock(_switcherThumbnailLock) {
				if(_switcherThumbnail == null)
					// Initialize the Thumbnail Settings if there is no existing one
					_switcherThumbnail = new ThumbnailSettings();
			}

			if(_switcherThumbnail == null) {
				return false;
			}

			#endregion Prepare Thumbnail Settings

			#region Check Concurrent Captures

			// A fresh GUID names the wait handle, and the same name is set on the Thumbnail item,
			// tying the handle to this request.
			string eventName = Guid.NewGuid().ToString();

			lock(m_thumbnail_capturing) {
				// Check capture for this path is already in use
				if(m_thumbnail_capturing.ContainsKey(filename)) {
					if(callback != null) {
						var capture = m_thumbnail_capturing[filename];
						capture.Value.Add(callback);
					}
					return false;
				}

				// Create event
				var ruleEveryone = new System.Security.AccessControl.EventWaitHandleAccessRule(
					new System.Security.Principal.SecurityIdentifier(
						System.Security.Principal.WellKnownSidType.BuiltinUsersSid,
						null),
					System.Security.AccessControl.EventWaitHandleRights.Synchronize | System.Security.AccessControl.EventWaitHandleRights.Modify,
					System.Security.AccessControl.AccessControlType.Allow);
				bool result;
				// Manual-reset and initially unsignalled, so once set it stays signalled until the
				// polling task checks it.
				EventWaitHandle waitEvent = new EventWaitHandle(false, EventResetMode.ManualReset, eventName, out result);

				List<Action<string, string, string, object>> list = new List<Action<string, string, string, object>>();
				if(callback != null)
					list.Add(callback);
				m_thumbnail_capturing[filename] = new KeyValuePair<EventWaitHandle, List<Action<string, string, string, object>>>(waitEvent, list);
			}

			// Each attempt adds a default Thumbnail item and fills it in, and the loop repeats
			// while ChangedAndSync returns false. Missing resolutions become -1, and a negative
			// row leaves the item's row number unchanged.
			using(var chg = new RootViewModel.ChangeBlock(_switcherThumbnail)) {
				do {
					var thumbnail = _switcherThumbnail.AddDefaultItemToList(nameof(ThumbnailSettings.Thumbnails)) as Thumbnail;
					if(thumbnail == null)
						return false;

					thumbnail.EventName = eventName;
					thumbnail.Path = filename;
					thumbnail.XRes = xres ?? -1;
					thumbnail.YRes = yres ?? -1;
					thumbnail.VideoType = videoType;
					if(rowNumber >= 0)
						thumbnail.VideoRowNumber = rowNumber;
				} while(!_switcherThumbnail.ChangedAndSync(chg));
			}

			// Only one polling task runs at a time; later requests rely on the running task to
			// pick up their entries.
			lock(m_thumbnail_capturing) {
				if(m_thumbnail_thread)
					return true;
				else
					m_thumbnail_thread = true;
			}

			Task.Run(() => {
				var currentPair = new KeyValuePair<string, KeyValuePair<EventWaitHandle, List<Action<string, string, string, object>>>>();
				int nextIndex = 0;
				while(true) {
					lock(m_thumbnail_capturing) {
						// The task ends under the same lock TakeSnapshot uses to check the flag,
						// so a request added after the dictionary empties starts a new task.
						if(m_thumbnail_capturing.Count < 1) {
							m_thumbnail_thread = false;
							break;
						}
						// The modulo keeps nextIndex within the current count, which shrinks as
						// captures complete.
						currentPair = m_thumbnail_capturing.ElementAt(nextIndex % m_thumbnail_capturing.Count);
					}

					// Each pending capture is polled for 100 ms. A capture that has not signalled
					// is removed and re-added, and the next pass moves on to another entry. There
					// is no timeout, so a capture that never signals stays queued.
					bool eventReceived = currentPair.Value.Key.WaitOne(100);

					lock(m_thumbnail_capturing) {
						m_thumbnail_capturing.Remove(currentPair.Key);
						if(!eventReceived) {
							m_thumbnail_capturing.Add(currentPair.Key, currentPair.Value);
							// After the entry is removed and re-added, nextIndex steps forward
							// modulo the count, so with more than one entry the next pass looks at
							// a different one.
							nextIndex = (nextIndex + 1) % m_thumbnail_capturing.Count;
							continue;
						}
					}

					// Callbacks receive the path as their first argument and null for the other
					// three, and run on this task outside the lock.
					foreach(var callback in currentPair.Value.Value)
						callback(currentPair.Key, null, null, null);

					currentPair.Value.Key.Dispose();
					currentPair.Value.Value.Clear();
				}
			});

			return true;

			#endregion Check Concurrent Captures
		}

		/// <summary>
		/// Strips every character that is invalid in a file name, since these names become part of
		/// the still file names.
		/// </summary>
		private string CleanUpName(string name)
		{
			Char[] charArray = Path.GetInvalidFileNameChars();
			foreach(char c in charArray) {
				if(name.Contains(c))
					name = name.Replace(c.ToString(), "");
			}
			return name;
		}

		/// <summary>
		/// Rebuilds the name for each capture slot into m_Names. Returns false without touching
		/// m_Names when there are no preview models. Otherwise it returns true only if the names
		/// differ from the previous set in length or in any entry.
		/// </summary>
		private bool UpdateNames()
		{
			var models = m_Model.PreviewWindowModels;
			if(models == null)
				return false;

			// Create a blank list
			string[] names = new string[1 + m_NumInputs + m_NumOutputs];
			names[0] = "AUX";

			// Defaults are filled through InvokeIfNecessary because they read a resource from the
			// main window.
			NetUtilities.InvokeIfNecessary(() => {
				for(int i = 1; i < names.Length; i++) {
					if(i - 1 < m_NumInputs) {
						if(Application.Current != null && Application.Current.MainWindow != null) {
							var defaultInputPreviewName = Application.Current.MainWindow.Resources["txt_DefaultInputPreviewName"] as string;
							// Input defaults use the resource as a format string with the
							// one-based index.
							names[i] = String.Format(defaultInputPreviewName!, i);
						}
						else {
							names[i] = i.ToString();
						}
					}
					else {
						names[i] = String.Empty;
					}
				}
			});

			// Set values in the list to the names in the models.
			foreach(var pair in models) {
				// Numeric keys are zero-based input indices, so key 0 fills names[1].
				if(int.TryParse(pair.Key, out int value)) {
					names[value + 1] = CleanUpName(pair.Value.Name);
					continue;
				}

				// Any other key is an output: A maps to the first output slot, and every other key
				// maps to the second.
				value = pair.Key == "A" ? 0 : 1;
				names[m_NumInputs + value + 1] = CleanUpName(pair.Value.Name);
			}

			// Handle duplicate names.
			foreach(var nameGroup in names
				.Select((name, i) => {
					return new { i, name };
				}).GroupBy((item) => {
					return item.name.ToLowerInvariant();
				}).Where(nameGroup => {
					return nameGroup.Count() > 1;
				})
			) {
				foreach(var item in nameGroup) {
					if(item.i < m_NumInputs + 1)
						names[item.i] = string.Format("{0} {1}", item.name, item.i);
					else
						names[item.i] = string.Format("{0} {1}", item.name, item.i - m_NumInputs - 1 == 0 ? "A" : "B");
				}
			}

			if(m_Names == null || names.Length != m_Names.Length) {
				m_Names = names;
				return true;
			}

			for(int i = 0; i < m_Names.Length; i++) {
				if(m_Names[i] != names[i]) {
					m_Names = names;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Runs on the UI thread and counts the still. With AddToSession on, it imports the file
		/// into the current clips model. With it off, it refreshes the titles of the last clip with
		/// the same path in each clip list. Either way it then triggers the share_add shortcut for
		/// the file.
		/// </summary>
		private void AddStill(string filePath)
		{
			if(Application.Current == null)
				return;

			var mainWindow = Application.Current.MainWindow as MainWindow;
			if(mainWindow == null)
				return;

			m_Model.NumStillsCaptured++;
			string clipTitle = Path.GetFileNameWithoutExtension(filePath);

			if(m_Model.AddToSession) {
				var paths = new System.Collections.ArrayList();
				paths.Add(filePath);
				StillsMarkedForExport.Add(filePath);
				mainWindow.GetCurrentClipsModel().import_clips(paths, false);

			}
			else {
				// Check if program or preview is playing this new still.
				foreach(var clipsModel in mainWindow.GetMainModel.Clips) {
					Clip? clip = null;
					// Searches from the end, so the latest matching clip in each list is used.
					for(int i = clipsModel.Count - 1; i >= 0; i--) {
						if(clipsModel[i].FilePath == filePath) {
							clip = clipsModel[i];
							break;
						}
					}
					if(clip != null) {
						if(StillsMarkedForExport.Contains(filePath))
							StillsMarkedForExport.Remove(filePath);

						// One title per alias is overwritten with the file name without its
						// extension.
						for(int i = 0; i < clip.Aliases.Count; i++)
							clip.Titles[i] = clipTitle;

						clip.TriggerTitlesUpdate();
					}
				}
			}

			// The share request marks the file as a still with zero in and out points, and uses
			// the file name for both title and comment.
			var shortcuts = Shortcuts.GetShortcuts();
			var args = new ShortcutEventArgs();
			args.SetValue("filename", filePath);
			args.SetValue("title", clipTitle);
			args.SetValue("comment", clipTitle);
			args.SetValue("inpoint", 0.0);
			args.SetValue("outpoint", 0.0);
			args.SetValue("asstill", true);
			shortcuts.TriggerShortcut("share_add", args);
		}
	}
}
