using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Processing.FileReader.Main.CLR;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Brings media files into a clips list or a playlist: each file is opened with the engine's
    /// media reader for its frame rate and length, then added as a file clip (or playlist item)
    /// from its in to its out point. A file that the reader cannot open is left out.
    /// </summary>
    public class ImportController
    {
        private readonly ClipsModel m_Clips;
        private readonly PlaylistModel m_Playlist;

        public ImportController(ClipsModel clips)
        {
            m_Clips = clips;
        }

        public ImportController(PlaylistModel playlist)
        {
            m_Playlist = playlist;
        }

        /// <summary>
        /// Imports whole files, appended at the end of the list.
        /// </summary>
        public void import_clips(ArrayList paths, bool boostAudioLevel)
        {
            List<FileBrowserHelper.Asset> assets = new List<FileBrowserHelper.Asset>();
            foreach (object path in paths ?? new ArrayList())
            {
                if (path is string file && !string.IsNullOrEmpty(file))
                    assets.Add(new FileBrowserHelper.Asset { Filename = file });
            }
            Import(assets, -1, boostAudioLevel);
        }

        /// <summary>
        /// Imports browser assets, each from its in point to its out point where they are set.
        /// </summary>
        public void import_clips(List<FileBrowserHelper.Asset> assets, bool boostAudioLevel)
        {
            Import(assets, -1, boostAudioLevel);
        }

        /// <summary>
        /// Imports whole files into the playlist before the item that plays at the given playlist
        /// time (at the end when the time is past the last item).
        /// </summary>
        public void import_clips(ArrayList paths, double in_timecode, bool boostAudioLevel)
        {
            int index = -1;
            if (m_Playlist != null)
            {
                double start = 0.0;
                for (int i = 0; i < m_Playlist.Count; i++)
                {
                    double end = start + m_Playlist[i].Duration;
                    if (in_timecode < end)
                    {
                        index = i;
                        break;
                    }
                    start = end;
                }
            }

            List<FileBrowserHelper.Asset> assets = new List<FileBrowserHelper.Asset>();
            foreach (object path in paths ?? new ArrayList())
            {
                if (path is string file && !string.IsNullOrEmpty(file))
                    assets.Add(new FileBrowserHelper.Asset { Filename = file });
            }
            Import(assets, index, boostAudioLevel);
        }

        private void Import(List<FileBrowserHelper.Asset> assets, int insertIndex, bool boostAudioLevel)
        {
            if (assets == null)
                return;

            foreach (FileBrowserHelper.Asset asset in assets)
            {
                if (asset == null || string.IsNullOrEmpty(asset.Filename))
                    continue;

                double frameRate, length;
                if (!ReadMedia(asset.Filename, out frameRate, out length))
                    continue;

                double inPoint = Math.Max(0.0, asset.InPoint ?? 0.0);
                double outPoint = asset.OutPoint.HasValue && asset.OutPoint.Value > inPoint ? Math.Min(asset.OutPoint.Value, length) : length;
                string name = !string.IsNullOrEmpty(asset.Name) ? asset.Name : Path.GetFileNameWithoutExtension(asset.Filename);

                if (m_Clips != null)
                {
                    Clip clip = new Clip(asset.Filename, frameRate, 0.0, length, inPoint, outPoint, name);
                    if (boostAudioLevel)
                        clip.AudioLevel += MainModel.RecordedAudioLevelOffset;
                    m_Clips.Add(clip);
                    m_Clips.ReSyncID(m_Clips.Count - 1, 1);
                }
                else if (m_Playlist != null)
                {
                    string id = (m_Playlist.Count + 1).ToString();
                    PlayListItem item = new PlayListItem(asset.Filename, frameRate, id, name, 0.0, length, inPoint, outPoint);
                    if (boostAudioLevel)
                        item.AudioVolume += MainModel.RecordedAudioLevelOffset;
                    if (insertIndex >= 0 && insertIndex <= m_Playlist.Count)
                        m_Playlist.Insert(insertIndex++, item);
                    else
                        m_Playlist.Add(item);
                }
            }
        }

        /// <summary>
        /// The file's frame rate (frames a second) and length (seconds) from the media reader;
        /// false when the file cannot be read.
        /// </summary>
        private static bool ReadMedia(string path, out double frameRate, out double length)
        {
            double rate = 0.0, duration = 0.0;
            bool ok = false;
            if (File.Exists(path))
            {
                // The reader reports once it has opened the file; the import waits for that.
                using (System.Threading.ManualResetEventSlim opened = new System.Threading.ManualResetEventSlim(false))
                {
                    Reader reader = new Reader(path, (sender, e) =>
                    {
                        Reader media = sender as Reader;
                        if (media != null && !media.Error())
                        {
                            long denominator = media.FrameRate_D();
                            rate = denominator != 0 ? (double)media.FrameRate_N() / denominator : 0.0;
                            duration = media.Duration();
                            ok = duration > 0.0 || media.IsStill();
                        }
                        opened.Set();
                    });
                    opened.Wait(TimeSpan.FromSeconds(10));
                    reader.Dispose();
                }
            }
            frameRate = rate;
            length = duration;
            return ok;
        }
    }
}
