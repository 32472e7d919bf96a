// Stand-in for the engine's tee (snapshot) manager: the native video engine that grabs stills from its tees is not here.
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
    }
}
