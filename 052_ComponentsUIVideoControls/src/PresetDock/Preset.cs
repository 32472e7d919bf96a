using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Components.UI.Config;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// One tile of a PresetDock (Preset0 to Preset19). Its settings are a file that the hosting
    /// tab (I_TabWithPresets) writes and reads: &lt;session folder&gt;\&lt;tab&gt;\PresetN.xml, with
    /// its thumbnail PresetN.png and the preset's media folder PresetN\ beside it. Clicking the
    /// tile selects it in the dock; delete, import, export, copy and rename act on those files.
    /// </summary>
    public class Preset : ButtonBase
    {
        public const string PresetExtension = ".xml";
        public const string ThumbnailExtension = ".png";

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(Preset), new PropertyMetadata(false));

        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
            "IsPlaying", typeof(bool), typeof(Preset), new PropertyMetadata(false));

        public static readonly DependencyProperty NametagProperty = DependencyProperty.Register(
            "Nametag", typeof(string), typeof(Preset), new PropertyMetadata(string.Empty, OnNametagChanged));

        public static readonly DependencyProperty ThumbnailProperty = DependencyProperty.Register(
            "Thumbnail", typeof(ImageSource), typeof(Preset), new PropertyMetadata(null));

        /// <summary>
        /// Whether the preset holds saved content (its owner keeps it, a DDR binds it to its
        /// playlist's Enabled).
        /// </summary>
        public static readonly DependencyProperty ExistsOnDiskProperty = DependencyProperty.Register(
            "ExistsOnDisk", typeof(bool), typeof(Preset), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private I_TabWithPresets m_AncestorTab;
        private bool m_OnRight;

        /// <summary>
        /// Raised after the preset's files were deleted.
        /// </summary>
        public event EventHandler Deleted;

        /// <summary>
        /// Raised before an export copies the preset's file, so the tab can write it first.
        /// </summary>
        public event EventHandler PreviewExport;

        /// <summary>
        /// Raised after a file was imported into the preset, so the tab can load it.
        /// </summary>
        public event EventHandler Imported;

        /// <summary>
        /// Raised by the items of the "shared playlist" menu that the host fills.
        /// </summary>
        public event RoutedEventHandler SharedPlaylistLoadRequest;

        /// <summary>
        /// Fills the "shared playlist" menu each time the context menu opens.
        /// </summary>
        public Action<MenuItem, RoutedEventHandler> populateSharedPlaylistMenuDelegate;

        public Preset()
        {
            var sharedPlaylistMenu = new MenuItem { Header = "Load shared playlist", Tag = this };
            var deleteItem = new MenuItem { Header = "Delete" };
            deleteItem.Click += (s, e) => DeletePreset();
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(sharedPlaylistMenu);
            ContextMenu.Items.Add(deleteItem);
            ContextMenu.Opened += (s, e) =>
            {
                sharedPlaylistMenu.Items.Clear();
                if (populateSharedPlaylistMenuDelegate != null)
                {
                    populateSharedPlaylistMenuDelegate(sharedPlaylistMenu, OnSharedPlaylistClick);
                }
                sharedPlaylistMenu.IsEnabled = sharedPlaylistMenu.Items.Count > 0;
            };
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        /// <summary>
        /// The name shown on the tile.
        /// </summary>
        public string Nametag
        {
            get { return (string)GetValue(NametagProperty); }
            set { SetValue(NametagProperty, value); }
        }

        public ImageSource Thumbnail
        {
            get { return (ImageSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        /// <summary>
        /// The tag of the tab the preset belongs to; the tab's AcceptableTags name the tags it
        /// takes.
        /// </summary>
        public string ParentTag { get; set; }

        /// <summary>
        /// True while DeletePreset runs.
        /// </summary>
        public bool IsDeleting { get; private set; }

        public bool IsOnRight
        {
            get { return m_OnRight; }
        }

        public I_TabWithPresets AncestorTab
        {
            get { return m_AncestorTab; }
        }

        /// <summary>
        /// The name the tab is saved under in the session (its control name, lower case).
        /// </summary>
        public string AncestorTabElement
        {
            get
            {
                var element = m_AncestorTab as FrameworkElement;
                return element == null || string.IsNullOrEmpty(element.Name) ? string.Empty : element.Name.ToLower();
            }
        }

        /// <summary>
        /// The preset's settings file: &lt;session folder&gt;\&lt;tab&gt;\PresetN.xml ("" before a tab
        /// is set).
        /// </summary>
        public string Filename
        {
            get
            {
                string tab = AncestorTabElement;
                if (string.IsNullOrEmpty(tab) || string.IsNullOrEmpty(Name))
                    return string.Empty;
                return Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), tab, Name + PresetExtension);
            }
        }

        public string ThumbnailFilename
        {
            get { return string.IsNullOrEmpty(Filename) ? string.Empty : Path.ChangeExtension(Filename, ThumbnailExtension); }
        }

        public bool HasFile
        {
            get { return !string.IsNullOrEmpty(Filename) && File.Exists(Filename); }
        }

        public bool ExistsOnDisk
        {
            get { return (bool)GetValue(ExistsOnDiskProperty); }
            set { SetValue(ExistsOnDiskProperty, value); }
        }

        /// <summary>
        /// Writes the shown thumbnail as PresetN.png beside the preset's file; with no thumbnail
        /// (or no file name) nothing is written.
        /// </summary>
        public void SaveThumbnailToDisk()
        {
            var image = Thumbnail as BitmapSource;
            string file = ThumbnailFilename;
            if (image == null || string.IsNullOrEmpty(file))
                return;

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = File.Create(file))
                encoder.Save(stream);
        }

        public void DeleteThumbnailFromDisk()
        {
            string file = ThumbnailFilename;
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
                File.Delete(file);
        }

        public void SetAncestorTab(I_TabWithPresets tab)
        {
            m_AncestorTab = tab;
        }

        public void SetOnRight(bool right)
        {
            m_OnRight = right;
            HorizontalContentAlignment = right ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }

        /// <summary>
        /// Shows the saved thumbnail, or none when the preset has no thumbnail file. The file is
        /// read at once, so it can be overwritten afterwards.
        /// </summary>
        public void LoadThumbnailFromDisk()
        {
            string file = ThumbnailFilename;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                Thumbnail = null;
                return;
            }

            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.UriSource = new Uri(file, UriKind.Absolute);
                image.EndInit();
                image.Freeze();
                Thumbnail = image;
            }
            catch
            {
                Thumbnail = null;
            }
        }

        /// <summary>
        /// Deletes the preset's file, thumbnail and media folder, tells the dock (which records
        /// the delete shortcut's state) and raises Deleted.
        /// </summary>
        public void DeletePreset()
        {
            IsDeleting = true;
            try
            {
                DeleteFiles();
                Nametag = string.Empty;
                Thumbnail = null;

                PresetDock dock = FindDock();
                if (dock != null)
                {
                    dock.NotifyPresetDeleted(this);
                    if (dock.SelectedPreset == this)
                        dock.TriggerCurrentPresetDeleted();
                }

                Deleted?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                IsDeleting = false;
            }
        }

        /// <summary>
        /// Copies a preset file (and its thumbnail, when there is one beside it) into this preset
        /// and raises Imported.
        /// </summary>
        public void ImportPath(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || string.IsNullOrEmpty(Filename))
                return;

            Directory.CreateDirectory(Path.GetDirectoryName(Filename));
            File.Copy(path, Filename, true);
            string thumbnail = Path.ChangeExtension(path, ThumbnailExtension);
            if (File.Exists(thumbnail))
                File.Copy(thumbnail, ThumbnailFilename, true);

            LoadThumbnailFromDisk();
            Imported?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Has the tab write the preset (PreviewExport), then copies its file and thumbnail to the
        /// path.
        /// </summary>
        public void ExportToPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            PreviewExport?.Invoke(this, EventArgs.Empty);
            if (!HasFile)
                return;

            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.Copy(Filename, path, true);
            if (File.Exists(ThumbnailFilename))
                File.Copy(ThumbnailFilename, Path.ChangeExtension(path, ThumbnailExtension), true);
        }

        /// <summary>
        /// Makes this preset a copy of another one of the same dock: its file, thumbnail and name.
        /// An empty source empties this preset.
        /// </summary>
        public void CopyFromPreset(Preset source)
        {
            if (source == null || source == this || string.IsNullOrEmpty(Filename))
                return;

            if (!source.HasFile)
            {
                DeletePreset();
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Filename));
            File.Copy(source.Filename, Filename, true);
            if (File.Exists(source.ThumbnailFilename))
                File.Copy(source.ThumbnailFilename, ThumbnailFilename, true);
            Nametag = source.Nametag;
            LoadThumbnailFromDisk();
            Imported?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnClick()
        {
            base.OnClick();
            PresetDock dock = FindDock();
            if (dock != null)
                dock.SetSelectedPreset(this);
        }

        private void DeleteFiles()
        {
            if (string.IsNullOrEmpty(Filename))
                return;

            if (File.Exists(Filename))
                File.Delete(Filename);
            if (File.Exists(ThumbnailFilename))
                File.Delete(ThumbnailFilename);
            string folder = Path.Combine(Path.GetDirectoryName(Filename), Name);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private void OnSharedPlaylistClick(object sender, RoutedEventArgs e)
        {
            SharedPlaylistLoadRequest?.Invoke(sender, e);
        }

        private PresetDock FindDock()
        {
            DependencyObject parent = this;
            while (parent != null && !(parent is PresetDock))
            {
                parent = parent is Visual ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent);
            }
            return parent as PresetDock;
        }

        /// <summary>
        /// A rename by the user is sent to macros through the dock.
        /// </summary>
        private static void OnNametagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var preset = (Preset)d;
            if (preset.IsDeleting)
                return;
            PresetDock dock = preset.FindDock();
            if (dock != null && preset.IsKeyboardFocusWithin)
                dock.SpoofPresetRenamed(preset, e.NewValue as string);
        }
    }
}
