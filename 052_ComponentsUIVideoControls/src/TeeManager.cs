// Stand-in for the engine's tee manager and tee settings (video snapshots): the native video engine is not here.
using System;
using Components.UI.VideoControls.Entities;
using Framework.UI.Video.Switcher.Thumbnail;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Asks the engine for a still of a video source. No engine answers here: no file is written
    /// and the callback (path, warning, error, data) is never called.
    /// </summary>
    public class TeeManager
    {
        private static readonly TeeManager ms_instance = new TeeManager();

        public static TeeManager SingletonInstance
        {
            get { return ms_instance; }
        }

        public void TakeSnapshot(Thumbnail.VideoSourceType type, int index, string file, int? width = null, int? height = null,
            bool continuous = false, bool background = false, Action<string, string, string, object> callback = null, object data = null)
        {
        }

        public void TakeSnapshot(TeeSource source, string file, int? width = null, int? height = null,
            bool continuous = false, bool background = false, Action<string, string, string, object> callback = null)
        {
        }
    }

    /// <summary>
    /// The engine's tee settings (which switcher sources it taps, at what quality). No engine is
    /// here, so they are the settings this process has made.
    /// </summary>
    public class SwitcherTeeSettings
    {
        private static readonly SwitcherTeeSettings ms_instance = new SwitcherTeeSettings();

        public static SwitcherTeeSettings Instance
        {
            get { return ms_instance; }
        }
    }
}
