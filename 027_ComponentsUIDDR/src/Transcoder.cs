/*
 * Converts media clips to .mov copies in a Transcoded folder beside each source, using a
 * transcoding service supplied later through the service resolver, and remembers each result per
 * session and in a side stream of the source. Add reuses an earlier result or groups clips by
 * lower-cased source path in m_items and queues the path in m_list; CheckForTranscode hands one
 * queued path at a time to Transcode, whose tasks start conversions one after another. Progress
 * events end in FinishTranscode, which updates the clips, stores the result, frees a slot and
 * calls CheckForTranscode again. Shared state is guarded by m_lock.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR.Models;
using Components.UI.DDR.QuickTimeStubs;
using Components.UI.FileBrowsers;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Framework.UI;
using Framework.UI.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;


namespace Components.UI.DDR
{
    /// <summary>
    /// Single shared instance built by the static constructor; the private constructor ties it to
    /// the application's exit event and to the service resolver.
    /// </summary>
    public class Transcoder
    {
        public static Transcoder Instance { get; private set; }

        /// <summary>
        /// Stays null until the service resolver reports a transcoding service; CheckForTranscode
        /// starts nothing while it is null, so queued paths wait in m_list until then.
        /// </summary>
        private ITranscodingService m_transcoder = null;

        /// <summary>
        /// Set under m_lock when the application exits; Transcode checks it and starts no new
        /// conversion afterwards.
        /// </summary>
        private bool m_exit = false;

        /// <summary>
        /// Marker stored in the session map and in the side stream for sources the service could
        /// not convert, so FindTranscodedFile reports them as not supported instead of offering
        /// them again.
        /// </summary>
        private static readonly string NOT_SUPPORTED_STRING = "[not supported]";

        /// <summary>
        /// Limit on entries in m_processes: CheckForTranscode dequeues nothing at this count, and a
        /// queued task waits for FinishTranscode to free a slot.
        /// </summary>
        private const int NUM_CONCURRENT_TRANSCODERS = 4;

        static Transcoder()
        {
            Instance = new Transcoder();
        }


        /// <summary>
        /// Guards every collection below as well as m_transcoder and m_exit; every wait on an event
        /// happens after it is released.
        /// </summary>
        private object m_lock = new Object();

        /// <summary>
        /// Lower-cased source path to converted file path, or to the not-supported marker, for
        /// sources resolved in this run; consulted before the side stream on disk.
        /// </summary>
        private SortedDictionary<string, string> m_sessionTranscodes = new SortedDictionary<string, string>();

        /// <summary>
        /// Lower-cased source path to every clip waiting on that source; an entry lives from Add
        /// until FinishTranscode, Cancel, CancelAll or a failed start removes it, and
        /// FindTranscodedFile returns null while it exists.
        /// </summary>
        private SortedDictionary<string, List<ClipModel>> m_items = new SortedDictionary<string, List<ClipModel>>();

        /// <summary>
        /// Paths not yet started: the key is the lower-cased source path, the value the path as
        /// found on disk, which is read and used to name the output. Being sorted,
        /// CheckForTranscode takes them in key order, not in the order added.
        /// </summary>
        private SortedDictionary<string, string> m_list = new SortedDictionary<string, string>();

        /// <summary>
        /// Per DDR index, total duration of clips whose conversion finished without error since
        /// nothing was last running; GetProgressByDDR counts it as done work, and CheckForTranscode
        /// clears it when m_processes becomes empty.
        /// </summary>
        private SortedDictionary<int, double> m_completed = new SortedDictionary<int, double>(); // by DDR

        /// <summary>
        /// One entry per conversion the service accepted, added after BeginTranscoding succeeds and
        /// removed in FinishTranscode.
        /// </summary>
        private List<ProcessState> m_processes = new List<ProcessState>();

        /// <summary>
        /// A running conversion: lower-cased source and destination paths for matching in Cancel
        /// and in naming, the service item, whether Cancel asked for it, and an event set when
        /// FinishTranscode is done so the exit handler can wait on it.
        /// </summary>
        private class ProcessState
        {
            public string Source;
            public string Destination;
            public bool Canceled = false;
            public IImportableItem TranscodeItem;
            public ManualResetEvent Event;
        }

        /// <summary>
        /// Set by FinishTranscode when a slot frees; a queued task that found all slots taken
        /// resets it and then waits on it.
        /// </summary>
        private AutoResetEvent _probeAndTranscodeTaskUnlock = new AutoResetEvent(false);
        /// <summary>
        /// Tasks built by Transcode, one per source; only the head is started, and each task's
        /// continuation removes it and starts the next, so probing and starting run for one path at
        /// a time.
        /// </summary>
        private Queue<Task> _probeAndTranscodeTaskQueue = new Queue<Task>();
        private object _probeAndTranscodeLock = new Object();

        public event EventHandler IsTranscodingChanged;
        /// <summary>
        /// Mirrors whether m_processes is non-empty; CheckForTranscode updates it and raises
        /// IsTranscodingChanged only when the value flips.
        /// </summary>
        public bool IsTranscoding { get; set; } = false;

        private Transcoder()
        {
            // The exit handler is attached through the application dispatcher; on exit it sets
            // m_exit, cancels every running item and then blocks until each process's event is set
            // by FinishTranscode.
            Application.Current.Dispatcher.InvokeAsync(() => {
                Application.Current.Exit += (e, a) => {
                    List<ManualResetEvent> waits = new List<ManualResetEvent>();
                    // Events are collected under the lock but waited on outside it, because
                    // FinishTranscode takes m_lock before its finally block sets them.
                    lock (m_lock)
                    {
                        m_exit = true;

                        foreach (ProcessState state in m_processes)
                        {
                            if (state.Event != null)
                            {
                                waits.Add(state.Event);
                            }

                            if (state.TranscodeItem != null)
                            {
                                state.TranscodeItem.Cancel();
                            }
                        }
                    }

                    foreach (ManualResetEvent wait in waits)
                    {
                        wait.WaitOne();
                    }
                };
            });

            // The service may arrive after clips were already queued, so the callback calls
            // CheckForTranscode to start them.
            ServiceResolver.AddServiceNotifier<ITranscodingService>((ITranscodingService service) =>
            {
                lock (m_lock)
                {
                    m_transcoder = service;
                }

                CheckForTranscode();
            });
          
            // Makes sure the session's Clips\Import folder exists; any failure is ignored and does
            // not stop construction.
            string importDir = Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), @"Clips\Import");
            try
            {
                if (!Directory.Exists(importDir))
                {
                    Directory.CreateDirectory(importDir);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// True unless the source is marked not supported in the session map or its side stream;
        /// the found path itself is discarded.
        /// </summary>
        public bool SupportsTranscoding(string path)
        {
            bool not_supported = false;
            string transcoded = FindTranscodedFile(path, out not_supported);
            return !not_supported;
        }

        /// <summary>
        /// Returns the converted file for a source, or null when none exists, when it is still
        /// queued or running, or when it is marked not supported (then not_supported is true). The
        /// path is lower-cased first; the session map is tried before the side stream, and a hit
        /// from the stream is cached.
        /// </summary>
        public string FindTranscodedFile(string path, out bool not_supported)
        {
            not_supported = false;

            if (string.IsNullOrEmpty(path)) { return null; }

            path = path.ToLower();
            string transcoded = null;
            lock (m_lock)
            {
                // While a source is queued or converting there is no finished file to return yet.
                if (m_processes.Any(x => x.Source.ToLower() == path) || m_items.ContainsKey(path))
                {
                    return null;
                }

                //check the session transcodes to see if the file was already recently transcoded
                if (m_sessionTranscodes.ContainsKey(path))
                {
                    if (m_sessionTranscodes[path] == NOT_SUPPORTED_STRING)
                    {
                        not_supported = true;
                        return null;
                    }

                    transcoded = m_sessionTranscodes[path];
                }
            }

            //need to check the actual file alt stream
            if (string.IsNullOrEmpty(transcoded) || !File.Exists(transcoded))
            {
                transcoded = null;

                try
                {
                    // Line one of the stream is the absolute destination or the marker; line two
                    // is the destination relative to the source folder, starting with a dot.
                    string alt_path = AlternateStreams.GetWelledexStreamPath(path, "WELLEDEX_Transcode");
                    if (!string.IsNullOrEmpty(alt_path))
                    {
                        using (var fs = API.NativeMethods.CreateFileStream(alt_path, FileAccess.Read, FileMode.Open, FileShare.Read))
                        {
                            if (fs != null)
                            {
                                using (var sr = new StreamReader(fs))
                                {
                                    transcoded = sr.ReadLine();

                                    if (transcoded == NOT_SUPPORTED_STRING)
                                    {
                                        lock (m_lock)
                                        {
                                            m_sessionTranscodes[path] = NOT_SUPPORTED_STRING;
                                        }
                                        not_supported = true;
                                        transcoded = null;
                                    }
                                    else
                                    {
                                        var relative = sr.ReadLine();
                                        var dir = Path.GetDirectoryName(path);
                                        // The relative line is joined to the source's current
                                        // folder, so the result follows a moved folder, e.g.
                                        // source d:\new\a.mxf with line .\Transcoded\a.mov gives
                                        // d:\new\Transcoded\a.mov.
                                        if (!string.IsNullOrEmpty(dir) && !string.IsNullOrEmpty(relative) && relative.StartsWith("."))
                                        {
                                            transcoded = dir.TrimEnd(@"\") + relative.Substring(1);
                                        }
                                    }

                                    // Only a file that exists is cached and returned; otherwise
                                    // the result is null.
                                    if (!string.IsNullOrEmpty(transcoded) && File.Exists(transcoded))
                                    {
                                        lock (m_lock)
                                        {
                                            m_sessionTranscodes[path] = transcoded;
                                        }
                                    }
                                    else
                                    {
                                        transcoded = null;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            return transcoded;
        }

        /// <summary>
        /// Prepares a clip: a not-supported source clears ShouldTranscode, an earlier result
        /// replaces clip.Path, and a source with both index and preview streams needs nothing.
        /// Otherwise the clip is marked as transcoding and joined to any list already waiting on
        /// the same path; a new path is also queued in m_list, and CheckForTranscode may start it.
        /// </summary>
        public void Add(ClipModel clip)
        {
            if (clip == null || string.IsNullOrEmpty(clip.Path) || !clip.FileExists) { return; }

            string path = clip.Path.ToLower();
            string extension = path.GetFileExtension();

            bool not_supported = false;
            var transcoded = FindTranscodedFile(path, out not_supported);
            if (not_supported)
            {
                clip.ShouldTranscode = false;
                return;
            }

            if (!string.IsNullOrEmpty(transcoded))
            {
                clip.Path = transcoded;
                clip.ShouldTranscode = false;
                return;
            }

            bool hasVideoIndex = false;
            bool hasPreview = false;
            using (var sourceInfo = new RecordingFileInfo(path, false))
            {
                hasVideoIndex = sourceInfo.HasVideoIndexStream();
                // The preview stream is checked only when an index stream exists.
                hasPreview = hasVideoIndex && sourceInfo.HasPreviewStream();
            }

            if (hasVideoIndex && hasPreview)
            {
                clip.ShouldTranscode = false;
                return;
            }

            clip.IsTranscoding = true;
            lock (m_lock)
            {
                if (m_items.ContainsKey(path))
                {
                    var current = m_items[path];
                    if (!current.Contains(clip))
                    {
                        current.Add(clip);
                    }
                }
                else
                {
                    string[] files = null;
                    try
                    {
                        // The folder search yields the file name as stored on disk, which m_list
                        // keeps as the value; if the search fails, clip.Path as given is used.
                        files = Directory.GetFiles(Path.GetDirectoryName(clip.Path), Path.GetFileName(clip.Path));
                    }
                    catch 
                    {
                    }


                    List<ClipModel> items = new List<ClipModel>();
                    items.Add(clip);
                    m_items[path] = items;
                    m_list.Add(path, (files != null && files.Length > 0) ? files[0] : clip.Path);
                }
            }

            CheckForTranscode();
        }

        /// <summary>
        /// Detaches a transcoding clip from its source; when no clip is left waiting, Cancel stops
        /// the running conversion or drops the queued path, and the entry is removed.
        /// </summary>
        public void Remove(ClipModel clip)
        {
            if (clip == null || string.IsNullOrEmpty(clip.Path)) { return; }

            string path = clip.Path.ToLower();
            lock (m_lock)
            {
                if (!clip.IsTranscoding) { return; }
                if (m_items.ContainsKey(path))
                {
                    var items = m_items[path];
                    if (items.Contains(clip))
                    {
                        items.Remove(clip);
                    }

                    if (items.Count < 1)
                    {
                        Cancel(path);
                        m_items.Remove(path);
                    }
                }
            }
        }

        /// <summary>
        /// A running conversion matched by source or destination is marked Canceled, which
        /// suppresses the error notice in FinishTranscode, and asked to cancel; its clips are left
        /// for FinishTranscode. Otherwise a queued path is dropped from m_items and m_list and its
        /// clips stop transcoding.
        /// </summary>
        public void Cancel(string path)
        {
            if (string.IsNullOrEmpty(path)) { return; }
            path = path.ToLower();

            lock (m_lock)
            {
                foreach (var p in m_processes)
                {
                    if (p.Source == path || p.Destination == path)
                    {
                        if (p.TranscodeItem != null)
                        {
                            p.Canceled = true;
                            p.TranscodeItem.Cancel();
                            return;
                        }
                    }
                }

                if (m_items.ContainsKey(path))
                {
                    var items = m_items[path];
                    m_items.Remove(path);
                    m_list.Remove(path);

                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            item.IsTranscoding = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets every waiting clip so it can be queued again, empties both queues and asks each
        /// running item to cancel; with m_items emptied, FinishTranscode finds no clips left to
        /// update for those sources.
        /// </summary>
        public void CancelAll()
        {
            lock (m_lock)
            {
                foreach (var item in m_items)
                {
                    foreach (var p in item.Value)
                    {
                        p.ShouldTranscode = true;
                        p.IsTranscoding = false;
                        p.TranscodeProgress = 0;
                    }
                }

                m_items.Clear();
                m_list.Clear();

                foreach (var p in m_processes)
                {
                    if (p.TranscodeItem != null)
                    {
                        p.TranscodeItem.Cancel();
                    }
                }
            }
        }


        /// <summary>
        /// Replaces path with its converted file when one exists and the clip is not transcoding;
        /// otherwise path is left unchanged.
        /// </summary>
        public void ReplaceDuplicatePath(ClipModel clip, ref string path)
        {
            if (clip == null || clip.IsTranscoding || string.IsNullOrEmpty(path)) { return; }
            
            bool not_supported = false;
            string transcoded_path = FindTranscodedFile(path, out not_supported);
            if (!string.IsNullOrEmpty(transcoded_path))
            {
                path = transcoded_path;
            }
        }

        /// <summary>
        /// Joins a clip not yet marked to the list already waiting on its path, so it receives
        /// progress and the final path with the others; nothing happens when the path is not
        /// waiting.
        /// </summary>
        public void UpdateTranscodingInfo(ClipModel clip)
        {
            if (clip == null || clip.IsTranscoding || string.IsNullOrEmpty(clip.Path)) { return; }

            string path = clip.Path.ToLower();
            lock (m_lock)
            {
                if (m_items.ContainsKey(path))
                {
                    m_items[path].Add(clip);
                    clip.IsTranscoding = true;
                }
            }
        }

        /// <summary>
        /// Moves at most one path from m_list to Transcode per call, and only when a service exists
        /// and fewer than four processes run. It is called after Add, when the service appears,
        /// after a failed start and after each finish, which keeps the queue moving; the finally
        /// block recomputes IsTranscoding and clears m_completed once nothing runs.
        /// </summary>
        private void CheckForTranscode()
        {
            KeyValuePair<string, string>? itemPath = null;

            try
            {
                lock (m_lock)
                {
                    if (m_transcoder == null || m_processes.Count >= NUM_CONCURRENT_TRANSCODERS) { return; }

                    if (m_list.Count < 1) { return; }
                    else
                    {
                        itemPath = m_list.First();
                        m_list.Remove(itemPath.Value.Key);
                    }
                }

                if (itemPath != null)
                {
                    Transcode(itemPath.Value);
                }
            }
            finally
            {
                lock (m_lock)
                {
                    bool transcoding = m_processes.Count > 0;
                    if (transcoding != IsTranscoding)
                    {
                        if (!transcoding)
                        {
                            m_completed.Clear();
                        }

                        IsTranscoding = transcoding;
                        IsTranscodingChanged?.Invoke(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Percent done for one DDR, weighted by duration: total is m_completed plus the first
        /// clip's Duration of each waiting source with a clip on this DDR; done is m_completed
        /// plus, per running source, Duration times TranscodeProgress / 100. Example: 60 finished,
        /// 40 running at 50, 100 queued gives 80 of 200, so 40. transcoding is true when any such
        /// source waits.
        /// </summary>
        internal double GetProgressByDDR(int ddrIndex, out bool transcoding)
        {
            lock (m_lock)
            {
                double durationFinished = 0.0;
                if (m_completed.ContainsKey(ddrIndex))
                {
                    durationFinished = m_completed[ddrIndex];
                }

                var itemsInProgress = (from item in m_items where item.Value.Any(x => x.Preset.DDR.DDRIndex == ddrIndex) select item.Value.FirstOrDefault()).ToArray();
                transcoding = itemsInProgress.Any();

                var totalDuration = durationFinished + itemsInProgress.Sum(x => x == null ? 0 : x.Duration);
                var totalFinished = durationFinished + m_processes.Select(p => new { path = p.Source.ToLower(), p }).Where(c => m_items.ContainsKey(c.path) && m_items[c.path].Any(x => x.Preset.DDR.DDRIndex == ddrIndex)).Select(c => m_items[c.path].FirstOrDefault()).Sum(x => x == null ? 0 : (x.Duration * (x.TranscodeProgress / 100.0)));

                return totalDuration == 0.0 ? 0.0 : (totalFinished / totalDuration) * 100;
            }
        }

        // This function must not throw exception!!!
        private void Transcode(KeyValuePair<string, string> path)
        {
            // Output always goes to a Transcoded subfolder of the source folder; folder creation
            // errors are ignored here.
            var dir = Path.Combine(Path.GetDirectoryName(path.Value), "Transcoded");
            lock (m_lock)
            {
                try
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
                catch { }
            }

            List<ClipModel> list = null;
            bool error = false;
            bool onlyPreview = false;
            lock (m_lock)
            {
                if (m_exit)
                {
                    return;
                }

                if (m_items.ContainsKey(path.Key))
                {
                    list = m_items[path.Key];
                }
                else
                {
                    return;
                }
            }

            bool force_copy = false;
            // A source without an index stream makes the service force a copy; the flag goes to
            // both CreateTranscoder and BeginTranscoding.
            using (var fileInfo = new RecordingFileInfo(path.Value, false))
            {
                force_copy = !fileInfo.HasVideoIndexStream();
            }

            // Runs only when it reaches the head of _probeAndTranscodeTaskQueue, so each path's
            // slot check, naming and start happen after the previous task ended.
            Task probeAndTranscodeTask = new Task(() =>
            {
                bool waitForUnlock = false;

                lock (m_lock)
                {
                    if (m_processes.Count >= NUM_CONCURRENT_TRANSCODERS)
                    {
                        waitForUnlock = true;
                    }
                }

                if (waitForUnlock)
                {
                    // When all slots are busy the task blocks until FinishTranscode sets the
                    // event; Reset first drops a signal left from an earlier finish.
                    _probeAndTranscodeTaskUnlock.Reset();
                    _probeAndTranscodeTaskUnlock.WaitOne();
                }

                string dpath;
                int i = 0;
                lock (m_lock)
                {
                    // The source may have been canceled while this task waited.
                    if (!m_items.ContainsKey(path.Key))
                    {
                        return;
                    }

                    do
                    {
                        // The destination name gets " (n) " inserted before the extension until no file of
                        // that name exists and no running conversion writes to it, e.g. "clip.mov", then
                        // "clip (1) .mov", then "clip (2) .mov";
                        // the trailing space before ".mov" is part of the name.
                        dpath = Path.Combine(dir, Path.GetFileNameWithoutExtension(path.Value) + (i == 0 ? string.Empty : " (" + i + ") ") + ".mov");
                        i++;
                    }
                    while(File.Exists(dpath) || m_processes.Any(p => p.Destination == dpath.ToLower()));
                }

                // The service signals this handle once its item is ready; with no signal within
                // 5000 ms the start counts as failed.
                EventWaitHandle we = new EventWaitHandle(false, EventResetMode.AutoReset);
                IImportableItem tritem = m_transcoder.CreateTranscoder(path.Value, dpath, force_copy, we);

                bool timeout = false;
                if (tritem != null)
                {
                    timeout = !we.WaitOne(5000);
                }

                we.Close();
                we = null;

                // On a failed start the clips are released and flagged to be offered again, and
                // the next queued path is started.
                if (timeout || tritem == null || !tritem.BeginTranscoding(force_copy))
                {
                    error = true;
                    lock (m_lock)
                    {
                        m_items.Remove(path.Key);
                    }

                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            item.IsTranscoding = false;
                            item.ShouldTranscode = true;
                        }
                    }

                    CheckForTranscode();

                    return;
                }

                // When the service's target is the source itself, only a preview was made:
                // FinishTranscode keeps each clip's path and stores no result.
                onlyPreview = string.Compare(path.Key, tritem.TargetLocation, true) == 0;

                var process = new ProcessState { Source = path.Key, Destination = dpath.ToLower(), TranscodeItem = tritem, Event = new ManualResetEvent(false) };

                lock (m_lock)
                {
                    m_processes.Add(process);
                }

                // Each report copies the shared clip list under the lock and sets the truncated
                // percentage on every clip; a negative value marks an error. An error or 100 calls
                // FinishTranscode, and -100, or an error with no output file, counts as not
                // supported.
                tritem.ProgressChanged += (s, e) =>
                {
                    List<ClipModel> l = null;
                    double progress = tritem.Progress;

                    if (progress < 0)
                    {
                        error = true;
                    }
                    else
                    {
                        List<ClipModel> snapshot;
                        lock (m_lock)
                        {
                            snapshot = list.ToList();
                        }

                        foreach (var item in snapshot)
                        {
                            item.TranscodeProgress = (int)progress;
                        }
                    }

                    if (error || progress >= 100)
                    {
                        FinishTranscode(l, path, tritem, process, error, onlyPreview, progress == -100 || (error && !File.Exists(process.Destination)));
                    }
                };
            });

            // Removes this task from the head and starts the next one; the continuation runs
            // however the task ends, including its early returns.
            probeAndTranscodeTask.ContinueWith(t => {
                lock (_probeAndTranscodeTaskQueue)
                {
                    if (_probeAndTranscodeTaskQueue.Count >= 1)
                    {
                        _probeAndTranscodeTaskQueue.Dequeue();
                    }

                    if (_probeAndTranscodeTaskQueue.Count >= 1)
                    {
                        _probeAndTranscodeTaskQueue.Peek().Start();
                    }
                }
            });

            // Only a task that lands in an empty queue is started here; later ones wait for the
            // continuation of the task ahead of them.
            lock (_probeAndTranscodeTaskQueue)
            {
                _probeAndTranscodeTaskQueue.Enqueue(probeAndTranscodeTask);

                if (_probeAndTranscodeTaskQueue.Count == 1)
                {
                    _probeAndTranscodeTaskQueue.First().Start();
                }
            }
        }

        /// <summary>
        /// Completes one conversion: takes the source's clips out of m_items, removes the process
        /// and wakes a task waiting for a slot, then updates the clips. On success or not-supported
        /// the result goes to the session map and the side stream and the thumbnail is copied; on
        /// error the output is deleted and a warning shown unless Cancel asked for it.
        /// </summary>
        private void FinishTranscode(List<ClipModel> list, KeyValuePair<string, string> pathkv, IImportableItem tritem, ProcessState process, bool error, bool onlyPreview, bool not_supported)
        {
            try
            {
                string dpath = tritem.TargetLocation;

                // A missing or zero-length output turns even a 100 percent report into an error.
                error |= !File.Exists(dpath) || (new FileInfo(dpath).Length == 0);

                bool canceled = false;
                lock (m_lock)
                {
                    if (m_items.ContainsKey(pathkv.Key))
                    {
                        list = m_items[pathkv.Key];
                        m_items.Remove(pathkv.Key);
                    }

                    canceled = process.Canceled;
                    m_processes.Remove(process);

                    _probeAndTranscodeTaskUnlock.Set();
                }

                if (list != null)
                {
                    foreach (var item in list)
                    {
                        item.SelectOnAdd = false;

                        if (!error && !onlyPreview)
                        {
                            item.Path = dpath;
                        }

                        item.IsTranscoding = false;
                        // A failed clip may be queued again, except when the source is not
                        // supported.
                        item.ShouldTranscode = error && !not_supported;
                        item.TranscodeProgress = 0;
                    }

                    if (!error && list.Count > 0)
                    {
                        lock (m_lock)
                        {
                            // The first clip's Duration is added once per distinct DDR among the
                            // clips, e.g. three clips on two DDRs with Duration 30 add 30 to each
                            // of the two indices.
                            foreach (var item in from x in list group x by x.Preset.DDR into g select g)
                            {
                                if (m_completed.ContainsKey(item.Key.DDRIndex))
                                {
                                    m_completed[item.Key.DDRIndex] += list.First().Duration;
                                }
                                else
                                {
                                    m_completed.Add(item.Key.DDRIndex, list.First().Duration);
                                }
                            }
                        }
                    }
                }

                if (not_supported || (!onlyPreview && !error))
                {
                    //store the ref to the transcoded version in the session cache
                    try
                    {
                        lock (m_lock)
                        {
                            m_sessionTranscodes[pathkv.Key] = not_supported ? NOT_SUPPORTED_STRING : dpath;
                        }

                        // The stream name is the source path plus ':' on NTFS, an alternate data
                        // stream, or plus '.' elsewhere, a sibling file; e.g. d:\clips\a.mxf with
                        // output d:\clips\Transcoded\a.mov gets the relative line
                        // .\Transcoded\a.mov.
                        using (var fs = API.NativeMethods.CreateFileStream(string.Format("{0}{1}WELLEDEX_Transcode", pathkv.Value, (Framework.UI.IoPathUtilities.DriveIsNTFS(pathkv.Value, true) ? ":" : ".")),
                                FileAccess.Write, FileMode.Create, FileShare.Read))
                        {
                            if (fs != null)
                            {
                                using (StreamWriter sw = new StreamWriter(fs))
                                {
                                    if (not_supported)
                                    {
                                        sw.WriteLine(NOT_SUPPORTED_STRING);
                                    }
                                    else
                                    {
                                        sw.WriteLine(dpath);
                                        var parentdir = Path.GetDirectoryName(pathkv.Value);
                                        if (!string.IsNullOrEmpty(parentdir))
                                        {
                                            sw.WriteLine("." + dpath.Substring(parentdir.TrimEnd(@"\").Length));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        // The source's thumbnail, named the same way, is copied byte for byte to
                        // the output; a missing thumbnail is ignored.
                        using (FileStream inThumb = API.NativeMethods.CreateFileStream(pathkv.Key + (IoPathUtilities.DriveIsNTFS(pathkv.Key, true) ? ":WELLEDEX_Thumbnail" : ".Thumbnail"),
                            FileAccess.Read, FileMode.Open, FileShare.Read))
                        {
                            if (inThumb != null)
                            {
                                using (FileStream outThumb = API.NativeMethods.CreateFileStream(dpath + (IoPathUtilities.DriveIsNTFS(dpath, true) ? ":WELLEDEX_Thumbnail" : ".Thumbnail"),
                                    FileAccess.Write, FileMode.Create, FileShare.Read))
                                {
                                    if (outThumb != null)
                                    {
                                        byte[] data = new byte[inThumb.Length];
                                        inThumb.Read(data, 0, data.Length);
                                        outThumb.Write(data, 0, data.Length);
                                    }
                                }
                            }
                        }
                    }
                    catch { }

                }

                if (error)
                {
                    //NOTIFY FOR ERROR
                    if (!canceled)
                    {
                        NotificationSystem.Instance.AddMessage(string.Format(Strings.TranscodeError, pathkv.Value), PriorityLevel.Warning, false, false);
                    }

                    int count = 0;
                    // Deletion is retried after 500 ms pauses, at most four attempts in all; a
                    // preview-only run keeps dpath, which is the source, and deletes only the
                    // .preview file.
                    do
                    {
                        try
                        {
                            if (!onlyPreview && File.Exists(dpath))
                            {
                                File.Delete(dpath);
                            }

                            if (File.Exists(dpath + ".preview"))
                            {
                                File.Delete(dpath + ".preview");
                            }

                            break;
                        }
                        catch
                        {
                            Thread.Sleep(500);
                        }
                    } while (count++ < 3);
                }
            }
            finally
            {
                // Set even when an exception occurred above, so the exit handler never waits
                // forever on this process.
                if (process != null && process.Event != null)
                {
                    process.Event.Set();
                }

                CheckForTranscode();
            }
        }
    }
}
