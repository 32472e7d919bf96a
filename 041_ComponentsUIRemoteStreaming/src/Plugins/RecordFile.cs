/*
 * Recording plugin that turns a connection preset into a file URL for an MP4 capture on disk.
 * GenerateBroadcastUrl takes the file name and folder from the preset, makes sure the folder
 * exists and expands DataLink keys through the data provider. It then adds a numbered suffix so an
 * existing file is not reused. A null preset gives an empty string, and failures give the marker
 * "#ERROR#".
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;

using Components.UI.Config;
using Components.UI.RemoteStreaming.Items;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.VideoControls;

using Framework.UI.Localization;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;

namespace Components.UI.RemoteStreaming.Plugins
{
    /// <summary>
    /// Save Stream File on disk
    /// </summary>
    public sealed class RecordFile : Plugin
    {
        /// <summary>
        /// Fallback capture folder, chosen once in the constructor; it stays null if construction
        /// throws.
        /// </summary>
        private string _default_path;
        private DataLinkDataProvider _dtp;

        public override string Name => "File Capture";
        public override bool IsTCDefault => true;
        public override string UsernameLabel => "File Name";
        public override string PasswordLabel => "Destination";
        public override bool IsRecorder => true;
        public override bool AllowMultiChannelSelections => false;
        public override Guid Identifier => new Guid("88C0F39B-8069-415C-AE0F-D8C889E46F5D");
        public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }
        public override string OptionName => LocalizedString.GetStringResource("UseSessionClipsSlashCaptureFolder");

        /// <summary>
        /// Every failure here is swallowed, which can leave _dtp or _default_path null. The default
        /// folder depends on the product type reported by Access.
        /// </summary>
        public RecordFile()
        {
            try
            {
                _dtp = new DataLinkDataProvider();
                SelectableItemCollection = new ObservableCollection<SelectableItem>();

                if (Access.ProductType() == ProductType.StreamerPro)
                {
                    _default_path = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "ZennoNia"));
                }
                else
                {
                    _default_path = DirectoryProperties.GetSavedStreamsDirectory();
                }

            }
            catch
            {
            }
        }

        public override string GenerateBroadcastUrl(StreamConnectionPreset preset)
        {
            if (preset == null)
            {
                return String.Empty;
            }

            const string extension = "mp4";
            string filename = !String.IsNullOrEmpty(preset.FileName) ? preset.FileName : String.Format("VideoFile_{0}", DateTime.Now.ToFileTime());
            // An empty RecordPath or a true Option both select the default folder.
            string recordPath = String.IsNullOrEmpty(preset.RecordPath) || preset.Option ? _default_path : preset.RecordPath;
            string resultPath = Path.GetFullPath(String.Format("{0}/{1}.{2}", recordPath, String.Format("VideoFile_{0}", DateTime.Now.ToFileTime()), extension));

            // Test output directory first
            try
            {
                if (!Directory.Exists(recordPath)) { Directory.CreateDirectory(recordPath); }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("Unable to create a directory for the given path", PriorityLevel.Alert, false, false);
                // If the folder can't be created, the user gets an alert and the caller receives
                // the marker string instead of a URL.
                return "#ERROR#";
            }

            // Extra Processing; DataLink keys MUST be processed manually
            try
            {
                // Any exception in this block is swallowed, leaving resultPath at the "VideoFile_"
                // name built above.
                if (ContainsDataLinkKey(filename))
                {
                    string linkedFilename = _dtp.GetFinalString(filename);
                    // If the resolved name has bad characters, each one from InvalidChars becomes
                    // '-', e.g. "Show: A/B" turns into "Show- A-B".
                    if (!IsValidFilePath(recordPath, linkedFilename))
                    {
                        foreach (var chr in InvalidChars)
                        {
                            linkedFilename = linkedFilename.Replace(chr, '-');
                        }
                    }
                    filename = linkedFilename;
                    resultPath = IncrementFilename(recordPath, filename, extension);
                }
                else if (IsValidFilePath(recordPath, filename))
                {
                    resultPath = IncrementFilename(recordPath, filename, extension);
                }
                else
                {
                    // A plain name with invalid characters is rejected outright rather than
                    // repaired.
                    return "#ERROR#";
                }
            }
            catch { }

            // When the path does not parse as an absolute URI, the key text is cut from the name
            // and a file-scheme string is built from the folder instead.
            if (!Uri.TryCreate(resultPath, UriKind.Absolute, out _))
            {
                filename = CleanupFilename(filename);
                return Path.GetFullPath(String.Format("file://{0}/{1}.{2}", recordPath, filename, extension));
            }

            return "file://" + resultPath;
        }

        private bool ContainsDataLinkKey(string name)
        {
            // Only an even, non-zero count of '%' counts as containing keys. "%Title%_take" has 2
            // (true); "50%" has 1 and "%a%b%" has 3 (both false).
            int count = name.Where(chr => chr == '%').Count();
            return (count != 0) && (count % 2 == 0);
        }

        private string CleanupFilename(string name)
        {
            // Removes everything from the character before the first '%' through the last '%',
            // then trims. For "Show %Key%", start is 4 and finish is 8, so the 6 characters "
            // %Key%" go and "Show" remains. With no '%', or one at index 0, start is below zero
            // and the name is returned as is.
            int start = name.IndexOf('%') - 1;
            int finish = name.LastIndexOf('%') - 1;

            if (start < 0) { return name; }
            return name.Remove(start, finish - start + 2).Trim();
        }

        private bool IsValidFilePath(string recordPath, string filename)
        {
            // Rejects blank names and any character invalid in a file name. It then probes for the
            // first free "name (n).mp4", as IncrementFilename does, and reports whether that path
            // parses as an absolute URI; any exception gives false.
            if (String.IsNullOrEmpty(filename) || String.IsNullOrWhiteSpace(filename) ) { return false; }

            foreach (var chr in filename)
            {
                if (Path.GetInvalidFileNameChars().Contains(chr)) { return false; }
            }

            const string extension = "mp4";
            string name = !String.IsNullOrEmpty(filename) ? filename : String.Format("VideoFile_{0}", DateTime.Now.ToFileTime());
            string path = String.IsNullOrEmpty(recordPath) ? _default_path : recordPath;
            int attempt = 1;

            try
            {
                string ext = Path.GetFullPath(String.Format("{0}/{1}.{2}", path, name, extension));
                while (File.Exists(ext))
                {
                    ext = Path.GetFullPath(String.Format("{0}/{1} ({2}).{3}", path, name, attempt++, extension));
                }

                return Uri.TryCreate(ext, UriKind.Absolute, out _);
            }
            catch { }

            return false;
        }

        private string IncrementFilename(string directory, string filename, string extension)
        {
            int attempt = 1;
            // With clip.mp4 and clip (1).mp4 present, the loop yields clip (2).mp4; only the
            // suffixed form carries the counter.
            var result = Path.GetFullPath(String.Format("{0}/{1}.{2}", directory, filename, extension));
            while (File.Exists(result))
            {
                result = Path.GetFullPath(String.Format("{0}/{1} ({2}).{3}", directory, filename, attempt++, extension));
            }

            return result;
        }

        /// <summary>
        /// Union of file-name and path invalid characters, used to repair names produced from
        /// DataLink keys.
        /// </summary>
        public static char[] InvalidChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray<char>();
    }
}
