// Replacement for Components.UI.Config's directory table (DirectoryProperties), written from its callers.
using System.Collections.Generic;
using System.IO;

namespace Components.UI.Config
{
    /// <summary>
    /// The folders that the product uses for each kind of content, in order of preference
    /// (ConfigParser fills it from the &lt;directories&gt; of the configuration). A folder is given
    /// with its trailing separator, so callers may append a name to it.
    /// </summary>
    public static class DirectoryProperties
    {
        /// <summary>
        /// The kinds of folders. The media browser's categories are single bits that callers
        /// combine into flags (017's FileBrowser.ValidateCategoryEnum gives 9158783, the 13 bits
        /// of the categories it shows; its 11 older categories, which it refuses, take the other
        /// bits below 24). Flags that are no category of their own lie in bits 24 to 28. Every
        /// other kind of folder sets bit 30 and is numbered in bits 24 to 29, clear of the
        /// category bits, so that no category flags hold it and no category test (which masks
        /// single bits such as Still's) takes it for one. The values are this build's own.
        /// </summary>
        [System.Flags]
        public enum ShortcutType
        {
            None = 0,
            VideoClip = 1 << 0,
            xdDevered = 1 << 1,
            Still = 1 << 2,
            AudioClip = 1 << 3,
            TitleSchedule = 1 << 4,
            MediaBrowserRecents = 1 << 5,
            MediaBrowserDuDocs = 1 << 6,
            Review = 1 << 7,
            Import = 1 << 8,
            Grabs = 1 << 9,
            Scans = 1 << 10,
            Motions = 1 << 11,
            Masters = 1 << 12,
            Timelines = 1 << 13,
            PanelLights = 1 << 14,
            Other = 1 << 15,
            MDocs = 1 << 16,
            Aux = 1 << 17,
            Graphics = 1 << 18,
            xdMasterClipLinksProj = 1 << 19,
            Audios = 1 << 20,
            Captures = 1 << 21,
            Patterns = 1 << 22,
            xdCGProj = 1 << 23,
            Any = 1 << 24,
            EveryCamera = 1 << 25,
            EveryScreen = 1 << 26,
            RecentLocations = (1 << 27) | EveryScreen,
            Videolibraries = 1 << 28,
            ExportedFiles = 1 << 29,
            Root = 1 << 30,
            CONFIG = Root + (1 << 24),
            Addon = CONFIG + (1 << 24),
            TemplateAnimationStore = Addon + (1 << 24),
            TemplateAnimationBuffer = TemplateAnimationStore + (1 << 24),
            SessionDirs = TemplateAnimationBuffer + (1 << 24),
            Media_Explorer = SessionDirs + (1 << 24),
            Media = Media_Explorer + (1 << 24),
            Video = Media + (1 << 24),
            Transitions = Video + (1 << 24),
            LiveSets = Transitions + (1 << 24),
            OverlayEffects = LiveSets + (1 << 24),
            AnimationStores = OverlayEffects + (1 << 24),
            FramebufferAnimations = AnimationStores + (1 << 24),
            Borders = FramebufferAnimations + (1 << 24),
            LensFlares = Borders + (1 << 24),
            AnimatedTitleEffects = LensFlares + (1 << 24),
            OfxPlugins = AnimatedTitleEffects + (1 << 24),
            ProjectFiles = OfxPlugins + (1 << 24),
            Photoshop = ProjectFiles + (1 << 24),
            EffectPresets = Photoshop + (1 << 24),
            Flares = EffectPresets + (1 << 24),
            Virtual_sets = Flares + (1 << 24),
            Snippets = Virtual_sets + (1 << 24),
            Projects = Snippets + (1 << 24),
            PlayActions = Projects + (1 << 24),
            Memory = PlayActions + (1 << 24),
            Macros = Memory + (1 << 24),
            Library = Macros + (1 << 24),
            COMPANY = Library + (1 << 24),
            Backgrounds = COMPANY + (1 << 24),
            Background_3play = Backgrounds + (1 << 24),
            Animations = Background_3play + (1 << 24),
            static_current = Animations + (1 << 24),
            Visual = static_current + (1 << 24),
            Stream = Visual + (1 << 24),
            IFR_CONFIG_FILE_DIR = Stream + (1 << 24),
            Config = IFR_CONFIG_FILE_DIR + (1 << 24),
            // The audio folders are the media browser's audio category (025 adds Audio to the
            // browser's category flags, 017 heads that category with it).
            Audio = AudioClip,
            Alpha = Config + (2 << 24),
            // The sessions folder (the configuration's tag "sessions"); 029 names it SessionFiles.
            Sessions = Alpha + (1 << 24),
            SessionFiles = Sessions,
            NDIE_MASTER = Sessions + (1 << 24),
            Custom = NDIE_MASTER + (1 << 24),
            holoset_projects = Custom + (1 << 24),
            // The media browser's categories under the names that 051's MediaBrowser gives them;
            // web pages are among the other files.
            videoFiles = VideoClip,
            stillFiles = Still,
            audioFiles = AudioClip,
            websiteFiles = Other,
            // 017's FileBrowser's names for the categories: its clips, titles and recent folders;
            // the user's own media locations, which it adds as Volumes, removes as CSSShortcuts and
            // renames as USERCREATED, and which its controller keeps as MediaBrowserRecents; and
            // StillStore, for which it loads the clips' capture folder.
            Videos = VideoClip,
            TITLES = TitleSchedule,
            RecentFolders = RecentLocations,
            MyMediaLocations = MediaBrowserRecents,
            Volumes = MediaBrowserRecents,
            CSSShortcuts = MediaBrowserRecents,
            USERCREATED = MediaBrowserRecents,
            StillStore = VideoClip,
            // 036's: no category (UNDEFINED) of the pictures that come with a PNG; titles browsed
            // as CG files (with the CG projects) or, where animated titles are off, as titles
            // alone (CGFiles_LIMITED, LnkXML).
            UNDEFINED = None,
            CGFiles = TitleSchedule | xdCGProj,
            CGFiles_LIMITED = TitleSchedule,
            LnkXML = TitleSchedule,
            // 005's folder of watermark graphics; 030's live sets.
            GraphicsDirectory = Graphics,
            LiveSet = LiveSets,
            // 046's folders: live-input previews, lens flares, frame templates, the default
            // folder, the session folder and effects.
            PreviewSource = holoset_projects + (1 << 24),
            VSELensFlares = PreviewSource + (1 << 24),
            FrameTemplate = VSELensFlares + (1 << 24),
            Default = FrameTemplate + (1 << 24),
            SessionFolder = Default + (1 << 24),
            Effect = SessionFolder + (1 << 24),
            // The launchers' names for kinds above (039, 060).
            Session = Sessions,
            SESSIONROOT = Sessions,
            Clips = VideoClip,
            Stills = Still,
            Image = Still,
            SoundAndMusic = AudioClip,
            Title = TitleSchedule,
            Macro = Macros,
            PSDParts = Photoshop,
            XD_CONFIG = CONFIG,
            Effects = Effect,
            Masks = Effect + (1 << 24),
            Preset = Masks + (1 << 24),
            Browse = Preset + (1 << 24),
            Extra = Browse + (1 << 24),
            SavedStreamsShortcut = Extra + (1 << 24),
            Backups = SavedStreamsShortcut + (1 << 24),
            // The live text projects (039 reads them under both names).
            ExportDir = Backups + (1 << 24),
            LT_Projects = ExportDir,
            // The speed edit projects (039 reads them under both names).
            ReviewDir = ExportDir + (1 << 24),
            SE_Projects = ReviewDir,
            // 060's names: its sessions folder, its configuration folder, and the folders for
            // DataLink data, watch folders and the App Desktop.
            XDSessions = Sessions,
            SessionBrowserPath = Sessions,
            COMMON_CONFIGURATION = CONFIG,
            COMMON_DATA = ReviewDir + (1 << 24),
            WatchFolder = COMMON_DATA + (1 << 24),
            WatchFolderLiveData = WatchFolder + (1 << 24),
            VirtualDesktop = WatchFolderLiveData + (1 << 24),
            // The user's documents folder, where 060 keeps its session presets.
            UserDocuments = VirtualDesktop + (1 << 24),
            // 002's still snapshots (its App points them at C:\Media\Stills): the grabs kind; and
            // the title images that its new sessions offer (the last number that bits 24 to 29
            // give).
            SNAPSHOT = Grabs,
            NewSessionHlcBackgroundImages = UserDocuments + (1 << 24),
            // Kinds past the 63 that bit 30 numbers set bit 31 instead, numbered in bits 24 to 30
            // the same way (still clear of the category bits). 040's: the frame buffers' media
            // folder, the shortcut (macro) folders, and the kinds of source item a frame buffer
            // takes from the clipboard; 028's: the folder shared by every session of the
            // machine. 028's ActiveSession is the folder that holds the sessions' own folders.
            FrameBufferMedia = unchecked((int)0x80000000) + (1 << 24),
            ShortCuts = FrameBufferMedia + (1 << 24),
            NDIVideoSender = ShortCuts + (1 << 24),
            VideoSourceNdi = NDIVideoSender + (1 << 24),
            VideoSourceScreenCapture = VideoSourceNdi + (1 << 24),
            SharedSystem = VideoSourceScreenCapture + (1 << 24),
            ActiveSession = Sessions,
            // The DDR's clip kinds and content flags (027 names each kind in several ways): video,
            // still and title clips are the media browser's categories, audio and transitions the
            // folder kinds; fades, stingers, filters, sources and shows are kinds of their own.
            NONE = None,
            MEDIA = VideoClip,
            Clip = VideoClip,
            video = VideoClip,
            disk = VideoClip,
            STILL = Still,
            // 061's grabs go to the stills' capture folders under this name (their fallback is
            // Stills\Capture).
            Desktop = Still,
            StillImage = Still,
            graphic = Still,
            TITLE = TitleSchedule,
            Titles = TitleSchedule,
            title = TitleSchedule,
            AUDIO = Audio,
            TRANS = Transitions,
            Transition = Transitions,
            transition = Transitions,
            // Past 040's and 028's kinds with bit 31 set.
            Still2 = SharedSystem + (1 << 24),
            Fade = Still2 + (1 << 24),
            Stinger = Fade + (1 << 24),
            Filter = Stinger + (1 << 24),
            Source = Filter + (1 << 24),
            ShortcutShow = Source + (1 << 24),
            COMPONENT = ShortcutShow + (1 << 24),
            // The folders of NDI source thumbnails (031's NDISourceModel).
            NdiSource = COMPONENT + (1 << 24),
            // 021's asset categories (MyMedia): video, image and audio files are the media
            // browser's categories; animations the motions; the graphics, data, scroll, newsroom
            // and preset kinds are kinds of their own (no folder or filter for them here).
            VideoExtensions = VideoClip,
            ImageExtensions = Still,
            AudioExtensions = AudioClip,
            GFXAnimationExtensions = Motions,
            PaintCGAppAnimationExtensions = NdiSource + (1 << 24),
            PaintCGAppVectorExtensions = PaintCGAppAnimationExtensions + (1 << 24),
            PaintCGAppPSDExtensions = PaintCGAppVectorExtensions + (1 << 24),
            PaintCGAppBitmapExtensions = PaintCGAppPSDExtensions + (1 << 24),
            DatasetTemplateExtensions = PaintCGAppBitmapExtensions + (1 << 24),
            DatasetExtensions = DatasetTemplateExtensions + (1 << 24),
            ScrollExtensions = DatasetExtensions + (1 << 24),
            NewsroomAssets = ScrollExtensions + (1 << 24),
            PreSettings = NewsroomAssets + (1 << 24),
            // The folder kinds 022 (the switcher module) names: media homes and imports, the
            // engine's modules, data, cache and DataLink watch folders, frame buffers, live sets,
            // shortcuts, sound effects and workspaces.
            AudioImportHome = PreSettings + (1 << 24),
            Cache = AudioImportHome + (1 << 24),
            ClipHome = Cache + (1 << 24),
            ClipImportHome = ClipHome + (1 << 24),
            Data = ClipImportHome + (1 << 24),
            DataLinkWatch = Data + (1 << 24),
            EVSHome = DataLinkWatch + (1 << 24),
            EVSImportHome = EVSHome + (1 << 24),
            FrameBuffer = EVSImportHome + (1 << 24),
            Livesets = FrameBuffer + (1 << 24),
            Modules = Livesets + (1 << 24),
            Shortcuts = Modules + (1 << 24),
            SoundFx = Shortcuts + (1 << 24),
            Workspaces = SoundFx + (1 << 24),
            // The replay product's (025) names. Kinds above under its names: the clips, stills,
            // sessions and grabs, the frame buffers (022's kind), the animation stores, the transition
            // effects and the user's documents; "none" is no kind.
            none = None,
            CLIPS = VideoClip,
            STILLS = Still,
            SESSIONS = Sessions,
            GRAB = Grabs,
            FRAME_BUFFER = FrameBuffer,
            Framebuffers = FrameBuffer,
            Animation_Effect_Stores_Folder = AnimationStores,
            TRANSITION_EFFECTS_DIRECTORY = Transitions,
            Documents = UserDocuments,
            // The media browser's categories that it browses: video and stills for a frame
            // buffer (an animated one takes movies, which are video clips); transition effect
            // files (V2D, and SDF for scratch transitions) are among the other files, animated
            // GIFs among the stills.
            eMAIN_DATA_VIDEO_AND_IMAGE = VideoClip | Still,
            eMAIN_DATA_VIDEO_AND_IMAGE_ANIMATION = VideoClip | Still,
            V2D = Other,
            SDF = Other,
            GIF = Still,
            // The browser has no quick-launch flag: masking it out leaves a kind as it is.
            QuickLaunch = None,
            // Its folders of their own: the recordings' folder (whose path, without its drive,
            // each recording drive shares), the compositions, the sport transition effects and
            // the folder under which exports go.
            Recording_Folder = Workspaces + (1 << 24),
            Compositions = Recording_Folder + (1 << 24),
            SPORTPAK_TRANSITION_EFFECTS_DIRECTORY = Compositions + (1 << 24),
            Export = SPORTPAK_TRANSITION_EFFECTS_DIRECTORY + (1 << 24),
            // The remote-capture apps (043, 049, 058, 011): the sessions folder, and the user's
            // video, picture and music folders that their media browsers show.
            SessionShortcut = Sessions,
            GLOBAL = Sessions,
            eShortcutMetadata = Sessions,
            ShortcutType_Session = Sessions,
            UserVideos = Export + (1 << 24),
            SHARED = UserVideos,
            eShortcutVideo = UserVideos,
            UserPictures = UserVideos + (1 << 24),
            USER = UserPictures,
            eShortcutPictures = UserPictures,
            UserMusic = UserPictures + (1 << 24),
            LOCAL = UserMusic,
            eShortcutMusic = UserMusic,
            // No kind: what GetShortcutType gives for a tag that names none (the remote-capture
            // apps skip it under their names for it).
            eNumShortcutTypes = UserMusic + (1 << 24),
            UnknownShortcut = eNumShortcutTypes,
            eShortcutVirtual = eNumShortcutTypes,
            ShortcutType_Launcher = eNumShortcutTypes
        }

        /// <summary>
        /// Raised (by InvokeDirectoriesSet) once the product has set the folders from its
        /// configuration.
        /// </summary>
        public static event System.EventHandler DirectoriesSet;

        private static bool ms_directoriesSet;

        /// <summary>
        /// True once InvokeDirectoriesSet has been called.
        /// </summary>
        public static bool IsDirectoriesSet()
        {
            return ms_directoriesSet;
        }

        /// <summary>
        /// Marks the folders as set and raises DirectoriesSet with <paramref name="sender"/>.
        /// </summary>
        public static void InvokeDirectoriesSet(object sender)
        {
            ms_directoriesSet = true;
            DirectoriesSet?.Invoke(sender, System.EventArgs.Empty);
        }

        /// <summary>
        /// The kind that a configuration tag names, matched as ConfigParser matches tags (letter
        /// case and underscores aside); eNumShortcutTypes when the tag names none.
        /// </summary>
        public static ShortcutType GetShortcutType(string tag)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                string key = tag.Replace("_", "");
                foreach (string name in System.Enum.GetNames(typeof(ShortcutType)))
                {
                    if (string.Equals(name.Replace("_", ""), key, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return (ShortcutType)System.Enum.Parse(typeof(ShortcutType), name);
                    }
                }
            }
            return ShortcutType.eNumShortcutTypes;
        }

        /// <summary>
        /// The folder that is shared on the network for the kind: its first folder, without a
        /// trailing separator; "" when the kind has none.
        /// </summary>
        public static string GetShareDirectory(ShortcutType type)
        {
            return GetFirstDirectory(type).TrimEnd(Path.DirectorySeparatorChar, '\\');
        }

        /// <summary>
        /// The folder that the replay product's captures of the kind go to: as GetCaptureDirectory.
        /// </summary>
        public static string Get3PlayCaptureDirectory(ShortcutType type)
        {
            return GetCaptureDirectory(type);
        }

        private static readonly object ms_lock = new object();
        private static readonly Dictionary<ShortcutType, List<string>> ms_directories = new Dictionary<ShortcutType, List<string>>();

        /// <summary>
        /// Adds a folder for a kind of content; a folder already listed is not added again.
        /// </summary>
        internal static void AddDirectory(ShortcutType type, string path)
        {
            lock (ms_lock)
            {
                if (!ms_directories.TryGetValue(type, out List<string> paths))
                {
                    paths = new List<string>();
                    ms_directories.Add(type, paths);
                }
                if (!paths.Contains(path))
                {
                    paths.Add(path);
                }
            }
        }

        /// <summary>
        /// Makes <paramref name="path"/> the one folder of the kind (with its trailing separator);
        /// false when no path is given. Every caller gives an empty name, which is not kept.
        /// </summary>
        public static bool SetProperties(ShortcutType type, string path, string name = "")
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()) && !path.EndsWith("\\"))
                path += Path.DirectorySeparatorChar;
            lock (ms_lock)
            {
                ms_directories[type] = new List<string> { path };
            }
            return true;
        }

        /// <summary>
        /// The folders of one session's media: the session's folder in each folder of the kind
        /// SessionDirs (the configuration's tag "session_dirs"), without a trailing separator.
        /// </summary>
        public static string[] GetSessionSearchPaths(string sessionName)
        {
            var paths = new List<string>();
            foreach (string directory in GetDirectories(ShortcutType.SessionDirs))
            {
                paths.Add(Path.Combine(directory, sessionName));
            }
            return paths.ToArray();
        }

        /// <summary>
        /// A copy of the folders of the kind, in order; empty when none are known.
        /// </summary>
        public static List<string> GetDirectories(ShortcutType type)
        {
            lock (ms_lock)
            {
                return ms_directories.TryGetValue(type, out List<string> directories) ? new List<string>(directories) : new List<string>();
            }
        }

        /// <summary>
        /// The folders of the kind, as GetDirectories; <paramref name="name"/> is the kind's name,
        /// as the configuration tags it.
        /// </summary>
        public static List<string> GetDirectories(ShortcutType type, ref string name)
        {
            name = type.ToString();
            return GetDirectories(type);
        }

        /// <summary>
        /// The folder that the session's recordings of the kind go to: "Capture" in its first
        /// folder (recordings and grabs), with its trailing separator; "" when the kind has none.
        /// </summary>
        public static string GetCaptureDirectory(ShortcutType type)
        {
            return SubDirectory(GetFirstDirectory(type), "Capture");
        }

        /// <summary>
        /// The folder that imported media of the kind go to: "Import" in its first folder.
        /// </summary>
        public static string GetImportDirectory(ShortcutType type)
        {
            return SubDirectory(GetFirstDirectory(type), "Import");
        }

        /// <summary>
        /// The folder that the replay product's imports of the kind go to: as GetImportDirectory.
        /// </summary>
        public static string Get3PlayImportDirectory(ShortcutType type)
        {
            return GetImportDirectory(type);
        }

        /// <summary>
        /// The folder that saved streams go to: "Encodings" in the first folder of the clips.
        /// </summary>
        public static string GetSavedStreamsDirectory()
        {
            return SubDirectory(GetFirstDirectory(ShortcutType.VideoClip), "Encodings");
        }

        private static string SubDirectory(string directory, string name)
        {
            return string.IsNullOrEmpty(directory) ? string.Empty : Path.Combine(directory, name) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The capture folders of the kind, without a trailing separator: of its first folder, or
        /// of each of its folders when <paramref name="allDirectories"/>; with
        /// <paramref name="existingOnly"/>, only those that exist.
        /// </summary>
        public static List<string> GetAllRecordDirectories(ShortcutType type, bool allDirectories, bool existingOnly)
        {
            var records = new List<string>();
            foreach (string directory in GetDirectories(type))
            {
                string record = Path.Combine(directory, "Capture");
                if (!records.Contains(record) && (!existingOnly || Directory.Exists(record)))
                {
                    records.Add(record);
                }
                if (!allDirectories)
                {
                    break;
                }
            }
            return records;
        }

        /// <summary>
        /// The capture folders of the video clips (where recordings go), as GetAllRecordDirectories
        /// of VideoClip, whether or not they exist yet.
        /// </summary>
        public static List<string> GetAllRecordDirectories(bool allDirectories)
        {
            return GetAllRecordDirectories(ShortcutType.VideoClip, allDirectories, false);
        }

        /// <summary>
        /// The capture folders of the audio clips (where audio-only recordings go), whether or not
        /// they exist yet.
        /// </summary>
        public static List<string> GetAllRecordDirectoriesForAudio(bool allDirectories)
        {
            return GetAllRecordDirectories(ShortcutType.AudioClip, allDirectories, false);
        }

        /// <summary>
        /// The first folder of the kind, or "" when none is known.
        /// </summary>
        public static string GetFirstDirectory(ShortcutType type)
        {
            List<string> directories = GetDirectories(type);
            return directories.Count > 0 ? directories[0] : string.Empty;
        }

        /// <summary>
        /// The drive (its root, such as "D:\") that holds the first folder of the kind; "" when
        /// none is known.
        /// </summary>
        public static string GetDrive(ShortcutType type)
        {
            string directory = GetFirstDirectory(type);
            return string.IsNullOrEmpty(directory) ? string.Empty : Path.GetPathRoot(directory) ?? string.Empty;
        }

        /// <summary>
        /// The full path of the first file <paramref name="relativePath"/> that exists under a
        /// folder of the kind, or "" when no folder holds it.
        /// </summary>
        public static string GetPathContaining(ShortcutType type, string relativePath)
        {
            foreach (string directory in GetDirectories(type))
            {
                string path = Path.Combine(directory, relativePath);
                if (File.Exists(path))
                {
                    return Path.GetFullPath(path);
                }
            }
            return string.Empty;
        }
    }
}
