// Stand-in for the engine's tee (snapshot) manager and tee settings: the native video engine that grabs stills from its tees is not here.
using System;
using System.Windows;
using Components.UI.VideoControls.Entities;
using Framework.UI.Video.Switcher.Thumbnail;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Takes a still of a source into a file. Without the engine no picture can be grabbed:
    /// every request is answered through its callback with that error and no path, so the
    /// callers' error paths run and nothing waits for ever.
    /// </summary>
    public class TeeManager
    {
        public const string NoEngineError = "No snapshot: the video engine is not running.";

        private static readonly Lazy<TeeManager> _instance = new Lazy<TeeManager>(() => new TeeManager());

        public static TeeManager SingletonInstance => _instance.Value;

        public void TakeSnapshot(Thumbnail.VideoSourceType videoSourceType, int index, string path, Size? size, int compressionLvL, bool forceImageSource, bool deleteExistingFile,
                                 Action<string, string, string, object> completion, object data = null)
        {
            completion?.Invoke(null, null, NoEngineError, data);
        }

        public void TakeSnapshot(Thumbnail.VideoSourceType videoSourceType, int index, string path, int width = 0, bool optimizeforframe = false, bool usemiddle = false,
                                 Action<string, string, string, object> callback = null)
        {
            callback?.Invoke(null, null, NoEngineError, null);
        }

        public void TakeSnapshot(TeeSource source, string path, int width = 0, bool optimizeforframe = false, bool usemiddle = false,
                                 Action<string, string, string, object> callback = null)
        {
            callback?.Invoke(null, null, NoEngineError, null);
        }

        /// <summary>
        /// The forms 027, 061 and 025 call: a still of the given size (or the source's), once or
        /// continuously, in the background or not; answered as the others.
        /// </summary>
        public void TakeSnapshot(Thumbnail.VideoSourceType type, int index, string file, int? width = null, int? height = null,
            bool continuous = false, bool background = false, Action<string, string, string, object> callback = null, object data = null)
        {
            callback?.Invoke(null, null, NoEngineError, data);
        }

        public void TakeSnapshot(TeeSource source, string file, int? width = null, int? height = null,
            bool continuous = false, bool background = false, Action<string, string, string, object> callback = null)
        {
            callback?.Invoke(null, null, NoEngineError, null);
        }

        /// <summary>
        /// The audio latency (milliseconds) of a source's tee, which SendXml hands to the engine;
        /// without the engine both are dropped.
        /// </summary>
        public void SetAudioFormat(TeeSource source, double latencyMillisecs)
        {
        }

        public void SendXml()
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
