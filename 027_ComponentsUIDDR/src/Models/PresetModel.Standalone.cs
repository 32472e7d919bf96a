using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Components.UI.Config;

namespace Components.UI.DDR.Models
{
    /// <summary>
    /// The preset calls of the standalone DDR's shortcut handlers (DDR.ShortcutHandlers.cs), on this DDR's
    /// presets.
    /// </summary>
    public partial class PresetModel
    {
        /// <summary>
        /// The frame of the playing clip that a frame step or scrub asks to show.
        /// </summary>
        public int TimecodeOverrideOffset { get; set; }

        /// <summary>
        /// Frames in a second of the session.
        /// </summary>
        public int FrameInSec
        {
            get { return (int)Math.Round(SwitcherProperties.Framerate > 0 ? SwitcherProperties.Framerate : 30); }
        }

        public ClipModel PreloadedClip { get; set; }

        /// <summary>
        /// Playback resumes once a waiting file transfer has ended.
        /// </summary>
        public bool isPlayAfterFileTransfer { get; set; }

        /// <summary>
        /// While set, a selected clip is only shown, not played.
        /// </summary>
        public bool IsSelectionOnlyMode { get; set; }

        public ClipModel FocusedClip
        {
            get { return SelectedClip; }
        }

        public ClipModel GetClipFromFile(string file)
        {
            return Clips.FirstOrDefault(x => string.Compare(x.Path, file, true) == 0);
        }

        /// <summary>
        /// Reloads the info of the clips of the file and sends the playlist again.
        /// </summary>
        public void Rebuild_Playlist(string file)
        {
            var clips = Clips.Where(x => string.Compare(x.Path, file, true) == 0).ToArray();
            foreach (var clip in clips) clip.InfoLoaded = false;
            LoadClipsInfo(clips, loaded => UpdatePlaylist(null));
        }

        /// <summary>
        /// Copies of the clips, put after the clip where (at the end when it is no clip of this
        /// preset).
        /// </summary>
        public ClipModel[] Duplicate(ClipModel where, ClipModel[] clips, DuplicateType type)
        {
            int index = Clips.IndexOf(where);
            index = type == DuplicateType.AtEnd || index < 0 ? Clips.Count : type == DuplicateType.BeforeCurrent ? index : index + 1;
            var copies = clips.Select(clip =>
            {
                var xml = new XElement("clip");
                clip.GetXML(xml);
                var copy = InsertDefaultClip(Math.Min(index++, Clips.Count), Clips);
                copy.SetXML(xml);
                copy.VideoItem = clip.VideoItem;
                copy.AudioItem = clip.AudioItem;
                return copy;
            }).ToArray();
            LoadClipsInfo(copies, loaded => UpdatePlaylist(null));
            return copies;
        }

        /// <summary>
        /// The copied clips' files stay where they are: the playlist refers to them, so there is
        /// nothing to copy.
        /// </summary>
        public Task CopyFilesToDisk(ClipModel where, ClipModel[] clips, string presetName)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// A copy of the preset (its clips and settings), outside any DDR.
        /// </summary>
        public PresetModel Clone()
        {
            var xml = new XElement("preset");
            GetXML(xml);
            var copy = new PresetModel(Owner, null);
            copy.SetXML(xml);
            return copy;
        }

        /// <summary>
        /// Takes the clips of the preset that was copied.
        /// </summary>
        public void CopyCacheToClips(PresetModel cached)
        {
            if (cached == null) return;
            var xml = new XElement("preset");
            cached.GetXML(xml);
            SetXML(xml);
            LoadClipsInfo(Clips.ToArray(), loaded => UpdatePlaylist(null));
        }

        /// <summary>
        /// The preset is saved with its DDR (every change is written to the session).
        /// </summary>
        public void Save()
        {
            Changed();
        }

        /// <summary>
        /// Loads a playlist that another machine shares into this preset.
        /// </summary>
        public Task Load_from_Next_Play(string machine, int presetIndex, string playlist = null, string clipFormat = null, string isPlaylistShared = null)
        {
            return Task.Run(() =>
            {
                var clips = string.IsNullOrEmpty(playlist) ? null : SharedPlaylistAccess.GetPlaylistContents(machine, playlist);
                if (clips == null) return;
                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    foreach (var shared in clips)
                    {
                        var clip = AddDefaultClip(Clips);
                        clip.Path = shared.Path;
                        clip.Alias = shared.Name;
                        clip.StartTime = shared.StartTime;
                        clip.ClipIn = shared.InTime - shared.StartTime;
                        clip.ClipOut = shared.OutTime - shared.StartTime;
                        clip.Keyframes = shared.Keyframes;
                    }
                    LoadClipsInfo(Clips.ToArray(), loaded => UpdatePlaylist(null));
                });
            });
        }
    }
}
