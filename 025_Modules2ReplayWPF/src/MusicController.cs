using System;
using System.Collections.ObjectModel;
using System.Linq;
using Processing.FileReader.Main.CLR;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Reads the music files of the session's music list: each file is opened with the engine's
    /// media reader, which gives its duration.
    /// </summary>
    public class MusicController
    {
        private readonly ObservableCollection<MusicFileModel> m_MusicFiles;

        public MusicController(ObservableCollection<MusicFileModel> musicFiles)
        {
            m_MusicFiles = musicFiles;
        }

        /// <summary>
        /// Imports the given paths that stand in the music list and are not imported yet. A file
        /// that the reader cannot open stays not imported (and keeps any saved duration).
        /// </summary>
        public void Import(string[] paths)
        {
            if (paths == null || m_MusicFiles == null)
                return;

            foreach (string path in paths)
            {
                MusicFileModel model = m_MusicFiles.FirstOrDefault(file => string.Equals(file.Path, path, StringComparison.OrdinalIgnoreCase));
                if (model == null || model.Imported || string.IsNullOrEmpty(path))
                    continue;

                Reader reader = new Reader(path, (sender, e) => OnReaderInitialized(model, sender as Reader));
            }
        }

        private static void OnReaderInitialized(MusicFileModel model, Reader reader)
        {
            if (reader == null)
                return;
            try
            {
                if (!reader.Error())
                {
                    model.Duration = reader.Duration();
                    model.Imported = true;
                }
            }
            finally
            {
                reader.Dispose();
            }
        }
    }
}
