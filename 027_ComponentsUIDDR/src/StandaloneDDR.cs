// Stand-in for the standalone DDR program's host, player engine, timeline and media pool (DDRApp, EngineController, ClipHandle, TrimMemory): that program is not part of this product.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Components.UI.DDR.Models;

namespace Components.UI.DDR
{
    /// <summary>
    /// The standalone DDR program's application, as some DDR shortcut handlers expect to find it.
    /// In this product the running application is the host's, so those handlers find none.
    /// </summary>
    public class DDRApp : Application
    {
        public DDRMainModel MainModel { get; } = new DDRMainModel();
    }

    public class DDRMainModel
    {
        public List<DDRPlayerModel> Players { get; } = new List<DDRPlayerModel>();

        public DDRCache<ClipModel> ClipCache { get; } = new DDRCache<ClipModel>();

        public DDRCache<PresetModel> PresetCache { get; } = new DDRCache<PresetModel>();

        public bool CanPaste { get; set; }
    }

    /// <summary>
    /// One item kept for a later paste.
    /// </summary>
    public class DDRCache<T> where T : class
    {
        private T _item;

        public void Set(T item)
        {
            _item = item;
        }

        public T Get()
        {
            return _item;
        }
    }

    public class DDRPlayerModel
    {
        public DDRPlayer Player { get; } = new DDRPlayer();

        /// <summary>
        /// Loads the clip into the player; without the program's engine nothing is loaded.
        /// </summary>
        public void LoadClip(ClipModel clip)
        {
        }
    }

    public class DDRPlayer
    {
        public double Speed { get; set; }

        /// <summary>
        /// Hands a command to the player's engine; none is here, so it is dropped.
        /// </summary>
        public void AddController(object command)
        {
        }
    }

    public enum ClipPlayerCommand
    {
        Stop,
        Forward,
        Backward
    }

    /// <summary>
    /// Where a pasted clip goes.
    /// </summary>
    public enum DuplicateType
    {
        AfterCurrent,
        BeforeCurrent,
        AtEnd
    }

    public delegate void DuplicateClipCallback(out bool newClipAdded, out int clipIndex);

    public delegate void MoveClipCallback(int num_bytes, out bool newClipAdded);

    /// <summary>
    /// A clip's entry on the standalone program's timeline. Without its engine no entry exists:
    /// the callbacks change the playlist as they are given, and nothing is moved on a timeline.
    /// </summary>
    public class ClipHandle
    {
        private readonly ClipModel _clip;

        public ClipHandle(ClipModel clip)
        {
            _clip = clip;
        }

        public int Id
        {
            get { return _clip.Id; }
        }

        public List<ClipHandle> DuplicatedClipHandles { get; } = new List<ClipHandle>();

        public Task<ClipModel> DuplicateClipOnTimeline(DuplicateClipCallback added)
        {
            added(out bool newClipAdded, out int clipIndex);
            var clips = _clip.Preset == null ? null : _clip.Preset.Clips;
            return Task.FromResult(newClipAdded && clips != null && clipIndex >= 0 && clipIndex < clips.Count ? clips[clipIndex] : null);
        }

        public Task MoveClipOnTimeLine(MoveClipCallback moved, ulong videoEventId, ulong audioEventId)
        {
            moved(0, out bool _);
            return Task.CompletedTask;
        }

        public Task MoveClipOnTimeLine(Action<object> moved, ulong videoEventId, ulong audioEventId)
        {
            moved(this);
            return Task.CompletedTask;
        }

        public void ActivateDuplicateClip()
        {
        }
    }

    /// <summary>
    /// The video or audio part of a clip on the standalone program's timeline.
    /// </summary>
    public class MediaItem
    {
        public MediaItem(string path)
        {
            Path = path;
        }

        public ulong EventId { get; set; }

        public string Path { get; set; }
    }

    public class AudioItemBase : MediaItem
    {
        public AudioItemBase(string path)
            : base(path)
        {
        }

        public double Level { get; set; }
    }

    /// <summary>
    /// The standalone program's information strip.
    /// </summary>
    public class InformationPanel
    {
        public static InformationPanel Current { get; } = new InformationPanel();

        public string Message { get; set; }
    }

    /// <summary>
    /// The standalone program's background processing of its timeline.
    /// </summary>
    public class DistributedPostProcessingService
    {
        private static readonly DistributedPostProcessingService ms_instance = new DistributedPostProcessingService();

        public static DistributedPostProcessingService GetDistributedPostProcessingService()
        {
            return ms_instance;
        }

        public bool IsTimelineUpdating { get; set; }
    }

    /// <summary>
    /// The standalone program's store of recorded media: no event of it is known here.
    /// </summary>
    public static class TrimMemory
    {
        public static class SharedPlaylist
        {
            public static string DefaultMachineName
            {
                get { return Environment.MachineName; }
            }
        }

        public static void ResolveDuplicates()
        {
        }

        public static string GetPathForEventID(ulong eventId)
        {
            return string.Empty;
        }

        public static Dictionary<string, string> GetAvailableEntriesForCopyFilesToDisk()
        {
            return new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// The standalone program's message box.
    /// </summary>
    public static class WPFMessageBox
    {
        public static WPFMessageBoxResult Show(string title, string text, WPFMessageBoxButtons buttons)
        {
            MessageBox.Show(text, title, MessageBoxButton.OK);
            return WPFMessageBoxResult.ok;
        }
    }

    public enum WPFMessageBoxButtons
    {
        ok,
        okCancel
    }

    public enum WPFMessageBoxResult
    {
        ok,
        cancel
    }

    /// <summary>
    /// A clip as sent to an overlay buffer.
    /// </summary>
    public class ClipSerialination
    {
        public ClipSerialination(ClipModel clip)
        {
            Path = clip == null ? null : clip.Path;
            ClipIn = clip == null ? 0 : clip.ClipIn;
            ClipOut = clip == null ? 0 : clip.ClipOut;
        }

        public string Path { get; private set; }

        public double ClipIn { get; private set; }

        public double ClipOut { get; private set; }
    }

    /// <summary>
    /// The player's commands.
    /// </summary>
    public static class EngineController
    {
        public static class Commands
        {
            public static class Extend
            {
                /// <summary>
                /// Play the clip with the id again when it ends.
                /// </summary>
                public class Repeat
                {
                    public Repeat(int clipId)
                    {
                        ClipId = clipId;
                    }

                    public int ClipId { get; private set; }
                }
            }
        }
    }

    /// <summary>
    /// The standalone program's players.
    /// </summary>
    public static class Players
    {
        public const double MinAudioVolume = 0;
    }
}
