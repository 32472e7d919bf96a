/*
 * Keeps one slot of a preset bin: it saves and loads the slot's XML state and thumbnail in a
 * per-preset folder under the session directory, with files named by the slot Index, and raises
 * PropertyChanged so the UI can bind to it. Filename falls back to the saved XML path whenever it
 * is empty, so a slot can be rebuilt from disk after a restart. The three clear methods delete the
 * backing file and thumbnail before resetting the display fields. SetDirectThumbnailFileAsync
 * decodes a small thumbnail on a worker thread, freezes it, and assigns it as the icon. LockMe
 * guards the file saves and deletes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services;
using Components.UI.FileBrowsers;

namespace Components.UI.Switcher
{
    public class CompDataItem : IBinDataItem, IThumbnail, INotifyPropertyChanged
    {
        /// <summary>
        /// Status is not set by the constructor, so it starts at Nada, the first and default value;
        /// the clear methods are the only code here that change it, setting Deleted.
        /// </summary>
        public enum CompItemStatus
        {
            /// <summary>
            /// NOTHING DATA STATE
            /// </summary>
            Nada,

            /// <summary>
            /// Assume this is a new state
            /// </summary>
            New,

            /// <summary>
            /// Assume this is an updated state
            /// </summary>
            Updated,

            /// <summary>
            /// This should be set when cleared
            /// </summary>
            Deleted
        }

        private string _filename = string.Empty;
        private string _PresetSaveName;
        private string _alias = string.Empty;
        private string _thumbnailFile = string.Empty;
        private string _toolTipText = string.Empty;
        private bool _animateMe = false;
        /// <summary>
        /// Backing field for HasConfigure, not for any title property.
        /// </summary>
        private bool _isTitle = true;
        private bool _hasAdd = true;
        private bool _hasClear = true;
        private int _index;
        private ImageSource _iconImageSource;


        /// <summary>
        /// Public and settable, so callers can swap in a shared lock object to serialize file work
        /// across several items.
        /// </summary>
        public object LockMe { get; set; } = new object();

        /// <summary>
        /// The PresetSaveName setter runs here, but no handler can be attached yet, so its
        /// notifications reach nobody.
        /// </summary>
        public CompDataItem(string presetSaveName)
        {
            IsSaving = false;
            PresetSaveName = presetSaveName;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IBinDataItem Members

        public CompItemStatus Status { get; set; }

        public string Filename
        {
            get
            {
                // Loads from file so the view is rehydrated when the app stops and starts
                if (string.IsNullOrEmpty(_filename))
                {
                    // Assigning through the setter raises a Filename notification from inside the
                    // getter. If SavedXmlFilename is null (no preset name or a negative Index),
                    // _filename goes from "" to null with one notification, and later reads
                    // reassign null without another.
                    Filename = SavedXmlFilename;
                }
                return _filename;
            }
            set
            {
                if (value != _filename)
                {
                    _filename = value;
                    NotifyPropertyChanged("Filename");
                }
            }
        }

        public string PresetSaveName
        {
            get { return _PresetSaveName; }
            // No equality check, and no notification for PresetSaveName itself; only the two paths
            // derived from it are announced as changed.
            set
            {
                _PresetSaveName = value;
                NotifyPropertyChanged("SavedThumbFilename");
                NotifyPropertyChanged("SavedXmlFilename");
            }
        }

        public string SavedThumbFilename
        {
            get
            {
                // Index 0 is valid and only negatives are rejected. No separator is added after
                // GetDirectory's result, so with "C:\S\" and preset "Show" at Index 3 the path is
                // "C:\S\presets\Show\3.png".
                if (string.IsNullOrEmpty(PresetSaveName) || Index < 0)
                    return null;
                return
                    SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + PresetSaveName + @"\" +
                    Index + ".png";
            }
        }

        public string SavedXmlFilename
        {
            get
            {
                // Same path rule as the thumbnail, with the ".compbinitem" extension: Index 3
                // gives "...\presets\Show\3.compbinitem".
                if (string.IsNullOrEmpty(PresetSaveName) || Index < 0)
                    return null;
                return
                    SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + PresetSaveName + @"\" +
                    Index + ".compbinitem";
            }
        }

        /// <summary>
        /// Any failure, such as a null path or a missing preset folder, is reported to the
        /// notification system and not rethrown, so callers cannot tell a failed save from a good
        /// one.
        /// </summary>
        public void SaveXmlToPreset(XElement elementToSave)
        {
            try
            {
                lock (LockMe)
                {
                    XDocument x = new XDocument(elementToSave);
                    x.Save(SavedXmlFilename);
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("MemPreset failed to save to: " + SavedXmlFilename, false,
                    false);
            }
        }

        /// <summary>
        /// The file is parsed as an XmlDocument and then read into an XElement through an
        /// XmlNodeReader. This takes no lock, and any failure, such as a missing file, is reported
        /// and turned into a null return.
        /// </summary>
        public XElement LoadXmlFromPreset()
        {
            try
            {
                XmlDocument handleLoad = new XmlDocument();
                handleLoad.Load(SavedXmlFilename);
                return XElement.Load(new XmlNodeReader(handleLoad));
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("MemPreset failed to load from: " + SavedXmlFilename, false,
                    false);
            }
            return null;
        }

        public string Alias
        {
            get { return _alias; }
            set
            {
                if (value != _alias)
                {
                    _alias = value;
                    NotifyPropertyChanged("Alias");
                }
            }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                if (value != _index)
                {
                    _index = value;
                    NotifyPropertyChanged("Index");
                }
            }
        }

        public string ThumbnailFile
        {
            get { return _thumbnailFile; }
            set
            {
                if (value != _thumbnailFile)
                {
                    _thumbnailFile = value;
                    NotifyPropertyChanged("ThumbnailFile");
                }
                // Runs on every set, even when the value is unchanged or empty, so each clear
                // queues this item with the thumbnail generator again; exceptions from it are
                // reported at High priority.
                try
                {
                    ThumbnailGenerator.Add(this);
                }
                catch (Exception ex)
                {
                    NotificationSystem.Instance.AddMessage("BinThumbnailGenerator Exception: " + ex.Message, PriorityLevel.High,
                        false, false);
                }
            }
        }

        /// <summary>
        /// These members return fixed answers: no caching, no custom rendering, no transcoding, and
        /// the two setters discard their values.
        /// </summary>
        public bool CacheThumbnails
        {
            get { return false; }
        }

        public bool HasCustomRender
        {
            get { return false; }
        }

        public bool CustomRender(int xres, int yres)
        {
            return false;
        }

        public bool NeedsTranscode
        {
            get { return false; }
            set { }
        }

        public bool IsTranscoding
        {
            get { return false; }
            set { }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set
            {
                if (value != _toolTipText)
                {
                    _toolTipText = value;
                    NotifyPropertyChanged("ToolTipText");
                }
            }
        }

        public ImageSource IconImageSource
        {
            get { return _iconImageSource; }
            set
            {
                if (value != _iconImageSource)
                {
                    _iconImageSource = value;
                    NotifyPropertyChanged("IconImageSource");
                }
            }
        }

        public bool HasConfigure
        {
            get { return _isTitle; }
            set
            {
                if (value != _isTitle)
                {
                    _isTitle = value;
                    NotifyPropertyChanged("HasConfigure");
                }
            }
        }

        public bool HasAdd
        {
            get { return _hasAdd; }
            set
            {
                if (value != _hasAdd)
                {
                    _hasAdd = value;
                    NotifyPropertyChanged("HasAdd");
                }
            }
        }

        public bool HasClear
        {
            get { return _hasClear; }
            set
            {
                if (value != _hasClear)
                {
                    _hasClear = value;
                    NotifyPropertyChanged("HasClear");
                }
            }
        }

        /// <summary>
        /// Files are deleted before their properties are reset, because the paths are lost after
        /// the reset. An empty Filename is read as SavedXmlFilename, so this also deletes the saved
        /// preset XML, and a later read of Filename fills it again.
        /// </summary>
        public void Clear()
        {
            lock (LockMe)
            {
                if (File.Exists(Filename))
                    File.Delete(Filename);
                Status = CompItemStatus.Deleted;
                Filename = string.Empty;
                IconImageSource = null;
                ToolTipText = LocalizedString.GetStringResource("Empty");
                if (File.Exists(ThumbnailFile))
                    File.Delete(ThumbnailFile);
                ThumbnailFile = string.Empty;
                Alias = string.Empty;
                AnimateSelection = false;
                // "Clear" is not a property name; listeners can use it to tell a full clear apart
                // from the single field changes above.
                NotifyPropertyChanged("Clear");
            }
        }

        /// <summary>Clear async model is now recommended</summary>
        public void QuickClear()
        {

            // Same steps and order as Clear, but without the final "Clear" notification.
            lock (LockMe)
            {
                if (File.Exists(Filename))
                    File.Delete(Filename);
                Status = CompItemStatus.Deleted;
                Filename = string.Empty;
                IconImageSource = null;
                ToolTipText = LocalizedString.GetStringResource("Empty");
                if (File.Exists(ThumbnailFile))
                   File.Delete(ThumbnailFile);
                ThumbnailFile = string.Empty;
                Alias = string.Empty;
                AnimateSelection = false;
                
            }
        }

        /// <summary>
        /// Clears the file and the thumbnail file to ensure things get cleared up on both sides
        /// </summary>
        public async Task QuickClearAsync()
        {
            //If exists delete when task complete, we can free up the UI now onwards
            if (File.Exists(Filename))
            {
                try
                {
                    // FileMode.Truncate empties the file to zero length, and FileShare.Delete lets
                    // File.Delete succeed while this handle is still open. Only IOException is
                    // swallowed; other exceptions, such as access denied, propagate to the caller.
                    using (var stream = new FileStream(Filename, FileMode.Truncate, FileAccess.Write, FileShare.Delete, 4096, true))
                    {
                        await stream.FlushAsync();
                        lock (LockMe)
                        {
                            File.Delete(Filename);
                        }
                    }
                }
                catch (IOException)
                {
                    //Silently swallow the error
                }
            }

            // These resets run after any await above, so on a continuation, and outside LockMe,
            // unlike the synchronous clears.
            Status = CompItemStatus.Deleted;
            Filename = string.Empty;
            IconImageSource = null;
            ToolTipText = LocalizedString.GetStringResource("Empty");

            //If exists delete when task complete, we can free up the UI now onwards
            if (File.Exists(ThumbnailFile))
            {
                try
                {
                    // Same truncate-then-delete sequence as the main file; the delete must come
                    // before ThumbnailFile is emptied below, because the path is lost after that.
                    using (var stream = new FileStream(ThumbnailFile, FileMode.Truncate, FileAccess.Write, FileShare.Delete, 4096, true))
                    {
                        await stream.FlushAsync();
                        lock (LockMe)
                        {
                            File.Delete(ThumbnailFile);
                        }
                    }
                }
                catch (IOException)
                {
                    //Silently swallow the error, it can be used by another async event
                }
            }

            ThumbnailFile = string.Empty;
            Alias = string.Empty;
            AnimateSelection = false;
        }

        /// <summary>
        /// No equality check, so every assignment raises a notification, even setting false when
        /// the value is already false.
        /// </summary>
        public bool AnimateSelection
        {
            get { return _animateMe; }
            set
            {
                _animateMe = value;
                NotifyPropertyChanged("AnimateSelection");
            }
        }

        /// <summary>
        /// Plain flag with no notification; the constructor sets it to false.
        /// </summary>
        public bool IsSaving { get; set; }

        #endregion

        /// <summary>
        /// Raises the pseudo-property "Update" so bound listeners can refresh without any field
        /// changing.
        /// </summary>
        internal void UpdateRequest()
        {
            NotifyPropertyChanged("Update");
        }

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// When ct is null nothing happens at all. The path is written to the backing field
        /// directly, so neither a ThumbnailFile notification nor ThumbnailGenerator.Add is
        /// triggered.
        /// </summary>
        public async Task SetDirectThumbnailFileAsync(string filePath, CancellationToken? ct, Action action)
        {
            if (ct != null)
            {
                _thumbnailFile = filePath;
                Task<BitmapImage> imageTask = LoadImage(filePath, ct.Value, action);
                await imageTask;

                if (!imageTask.IsCompleted) return;

                var result = imageTask.Result;
                // A null result means the load was cancelled inside LoadImage or the image failed
                // to decode; the icon is then left unchanged.
                if (result == null) return;

                IconImageSource = result;
                IconImageSource.Freeze();

                // The callback runs only if cancellation was not requested while the icon was
                // being set.
                if (!ct.Value.IsCancellationRequested) action?.Invoke();
            }
        }
        
        /// <summary>
        /// Runs on the thread pool. If the token is cancelled before the work starts, Task.Run
        /// cancels the task and awaiting it throws OperationCanceledException to the caller.
        /// </summary>
        private static async Task<BitmapImage> LoadImage(string url, CancellationToken ct, Action action)
        {
            return await Task.Run(() =>
            {
                var bitmap = new BitmapImage();

                if (ct.IsCancellationRequested) return null;
                bitmap.BeginInit();
                // Only the height is set, so WPF scales the decoded width to keep the aspect
                // ratio; a 1920x1080 source decodes to 160x90.
                bitmap.DecodePixelHeight = 90;
                // OnLoad reads the whole image at EndInit, so the file is not held open afterwards
                // and can be deleted by the clear methods.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Bypasses WPF's image cache, so a file replaced at the same path is decoded again
                // instead of showing the old picture.
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(url);

                try
                {
                    if (ct.IsCancellationRequested) return null;
                    bitmap.EndInit();

                    // The handler is attached before Freeze and skips the callback once
                    // cancellation is requested.
                    bitmap.Changed += (s, e) =>
                    {
                        if (ct.IsCancellationRequested) return;
                        action();
                    };

                    // Freezing makes the bitmap usable from the UI thread even though it was built
                    // on a worker thread.
                    bitmap.Freeze();
                }
                catch (Exception ex)
                {
                    // Decode failures are written to the trace under the "LoadImage" category, and
                    // the method returns null instead of throwing.
                    System.Diagnostics.Trace.WriteLine(ex.Message, "LoadImage");
                    bitmap = null;
                }

                return bitmap;

            }, ct);
        }
    }
}
