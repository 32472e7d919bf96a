/*
 * Models one numbered preset slot, stored on disk as an XML file and a thumbnail image under the
 * session directory in presets\<save name>\Preset<index>. It raises property change notifications
 * so a bound view can show the slot's name, highlight state and thumbnail. Setting Index or
 * PresetSaveName rebuilds both file paths, reloads the thumbnail and, for the name, reads the
 * display name back from the session attributes. Save, load and the clear methods act on those
 * same paths, so every path-based member returns null or does nothing useful until the name is
 * non-empty and the index is zero or more.
 */
using Components.UI.Config;
using FrameWork.Win32Utilities;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Xml;
using System.Xml.Linq;

namespace Components.UI.VideoControls.PresetDock
{
   public class MemPreset : INotifyPropertyChanged
   {
      public event PropertyChangedEventHandler PropertyChanged;

      static public readonly string EmptyThumbUri;
      public string ThumbExtension { get; set; }
      public const string PresetExtension = "emem";
      public const string XmlExtension = "xml";
      static BitmapImage _emptyBitmap = null;
      static object _lockObject = new object();

      /// <summary>
      /// Builds the shared placeholder image once, before any instance exists, decoded at a small
      /// height; freezing it lets every instance and any thread reuse the same object.
      /// </summary>
      static MemPreset()
      {
         EmptyThumbUri = @"pack://application:,,,/Components.UI.VideoControls;component/Images/Empty.png";

         if (_emptyBitmap == null)
         {
            lock (_lockObject)
            {
               if (_emptyBitmap == null)
               {
                  _emptyBitmap = new BitmapImage();
                  _emptyBitmap.BeginInit();
                  _emptyBitmap.UriSource = new Uri(EmptyThumbUri);
                  _emptyBitmap.DecodePixelHeight = 8;
                  _emptyBitmap.CacheOption = BitmapCacheOption.OnLoad;
                  _emptyBitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                  _emptyBitmap.EndInit();
                  _emptyBitmap.Freeze();
               }
            }
         }
      }

      private string _PresetSaveName;

      /// <summary>
      /// Index is assigned before PresetSaveName so that the display-name key built in the
      /// PresetSaveName setter already uses the right index.
      /// </summary>
      public MemPreset(int index, string presetSaveName, string ext = "png")
      {
         Index = index;
         ThumbExtension = ext;
         PresetSaveName = presetSaveName;
      }

      private int _Index = -1;
      public int Index
      {
         get { return _Index; }
         set
         {
            if (_Index != value)
            {
               _Index = value;

               // With no token RefreshThumbnail reaches no await, so the returned task has already
               // finished and the thumbnail is updated before these notifications are raised.
               using (RefreshThumbnail())
               {
                  NotifyPropertyChanged("SavedThumbFilename");
                  NotifyPropertyChanged("SavedXmlFileName");
               }
            }
         }
      }

      public string PresetSaveName
      {
         get { return _PresetSaveName; }
         set
         {
            if (_PresetSaveName != value)
            {
               _PresetSaveName = value;

               using (RefreshThumbnail())
               {
                  // The key joins save name and one-based index, so save name "Cam" at index 2
                  // reads attribute "Cam3"; assigning DisplayName also writes that value back to
                  // the session.
                  DisplayName = SessionHandler.GetSessionHandler().GetAttribute(PresetSaveName + DisplayIndexString, "mem_preset_display_names");

                  NotifyPropertyChanged("SavedThumbFilename");
                  NotifyPropertyChanged("SavedXmlFileName");
               }
            }
         }
      }

      private string _DisplayName = "";

      public string DisplayName
      {
         get { return _DisplayName; }
         set
         {
            if (_DisplayName != value)
            {
               _DisplayName = value;
               SessionHandler.GetSessionHandler().SetAttribute(PresetSaveName + DisplayIndexString, _DisplayName, "mem_preset_display_names", false);

               NotifyPropertyChanged("DisplayName");
            }
         }
      }

      /// <summary>
      /// One-based text of Index, so index 0 gives "1"; the file names below keep the zero-based
      /// index.
      /// </summary>
      public virtual string DisplayIndexString
      {
         get { return (_Index + 1).ToString(); }
      }


      /// <summary>
      /// Full thumbnail path, built by plain string joining: save name "A", index 3 and extension
      /// png give the session directory followed by presets\A\Preset3.png.
      /// </summary>
      public string SavedThumbFilename
      {
         get
         {
            if (string.IsNullOrEmpty(this.PresetSaveName) || this.Index < 0)
            {
               return null;
            }

            return SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + this.PresetSaveName + "\\Preset" + this.Index.ToString() + "." + ThumbExtension;
         }

      }
      public string SavedXmlFilename
      {
         get
         {
            if (string.IsNullOrEmpty(this.PresetSaveName) || this.Index < 0)
            {
               return null;
            }

            return SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + this.PresetSaveName + "\\Preset" + this.Index.ToString() + ".xml";
         }

      }

      private bool _IsContextMenuOpen;
      public bool IsContextMenuOpen
      {
         get
         {
            return _IsContextMenuOpen;
         }
         set
         {
            if (value == _IsContextMenuOpen)
            {
               return;
            }
            _IsContextMenuOpen = value;
            NotifyPropertyChanged("IsContextMenuOpen");
         }
      }

      private bool _IsHighlighted;
      public bool IsHighlighted
      {
         get { return _IsHighlighted; }

         set
         {
            if (_IsHighlighted != value)
            {
               _IsHighlighted = value; NotifyPropertyChanged("IsHighlighted");
            }
         }
      }

      private string _DefaultThumbUri = "";

      public string DefaultThumbUri
      {
         get { return _DefaultThumbUri; }
         set { _DefaultThumbUri = value; }
      }

      static object lockme = new object();
      private BitmapImage _ThumbnailImage;
      public BitmapImage ThumbnailImage
      {
         get { return _ThumbnailImage; }
      }
      /// <summary>
      /// Picks an image source and assigns _ThumbnailImage, falling back to the shared placeholder.
      /// If the thumbnail file is missing, it uses DefaultThumbUri when forced or when the XML file
      /// exists, and otherwise marks the slot for the placeholder. Passing a token loads the image
      /// on a worker thread through LoadImage; without one the image is decoded on the calling
      /// thread.
      /// </summary>
      public async Task RefreshThumbnail(bool forceDefaultThumbnail = false, CancellationToken? cts = null, Action action = null)
      {
         string uri = SavedThumbFilename;
         bool rethinkEmpty = false;

         if (string.IsNullOrEmpty(this.PresetSaveName) || this.Index < 0 || !File.Exists(SavedThumbFilename))
         {
            if (forceDefaultThumbnail || File.Exists(SavedXmlFilename))
            {

               uri = DefaultThumbUri;
            }
            else
            {
               rethinkEmpty = true;
            }
         }

         // An empty uri skips everything, so an invalid slot with no forced default keeps its
         // current image and raises no notification.
         if (!string.IsNullOrEmpty(uri))
         {
            if (uri.StartsWith("file://"))
            {
               uri = uri.Substring("file://".Length);
               if (string.IsNullOrEmpty(uri))
                  return;
            }

            if (rethinkEmpty || string.IsNullOrEmpty(uri) || !File.Exists(uri))
            {
               _ThumbnailImage = _emptyBitmap;
            }
            else
            {
               // Paths with invalid characters or no extension are rejected before a Uri is built,
               // and the method returns without notifying.
               if (uri.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || string.IsNullOrEmpty(Path.GetExtension(uri)))
               {
                  Utilities.FrameworkDebugOutput(uri + " invalid characters in path", "PRESET.THUMBNAIL");
                  return;
               }
               if (File.Exists(uri))
               {
                  try
                  {
                     if (cts.HasValue)
                     {
                        BitmapImage loadedImage = await LoadImage(uri, cts.Value, action);
                        if (loadedImage != null)
                        {
                           _ThumbnailImage = loadedImage;
                           _ThumbnailImage.Freeze();
                        }
                        else
                        {
                           // A null result means the load was cancelled or failed, so the
                           // placeholder is shown.
                           _ThumbnailImage = _emptyBitmap;
                           NotifyPropertyChanged("ThumbnailImage");
                           NotifyPropertyChanged("IsEmpty");
                        }
                     }
                     else
                     {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(uri);
                        // OnLoad reads the whole file during EndInit so the file is not left open,
                        // and IgnoreImageCache makes a thumbnail rewritten at the same path load
                        // again instead of coming from the cache.
                        image.DecodePixelHeight = 90;
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        image.EndInit();
                        _ThumbnailImage = image;

                        _ThumbnailImage.Freeze();
                     }
                  }
                  catch (Exception e)
                  {
                     // Also catches the cancellation from Task.Run when the token is cancelled
                     // before LoadImage starts, which leaves the placeholder in place.
                     Trace.WriteLine(e.Message, "RefreshThumbnail");
                     _ThumbnailImage = _emptyBitmap;
                     NotifyPropertyChanged("ThumbnailImage");
                     NotifyPropertyChanged("IsEmpty");

                  }
               }
               else
               {
                  Utilities.FrameworkDebugOutput(uri + " does not exists", "PRESET.THUMBNAIL");
                  return;
               }

            }
            NotifyPropertyChanged("ThumbnailImage");
            NotifyPropertyChanged("IsEmpty");

         }
      }

      /// <summary>
      /// Decodes the image on a thread pool thread and freezes it so the caller's thread can use
      /// it; returns null when cancellation is requested before decoding or when decoding throws.
      /// </summary>
      private static async Task<BitmapImage> LoadImage(string url, CancellationToken ct, Action action)
      {
         return await Task.Run(() =>
         {
            BitmapImage image = new BitmapImage();
            if (ct.IsCancellationRequested)
            {
               return null;
            }

            image.BeginInit();
            image.DecodePixelHeight = 90;
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            image.UriSource = new Uri(url);
            try
            {
               image.EndInit();
               image.Changed += (s, e) =>
               {
                  if (ct.IsCancellationRequested)
                  {
                     return;
                  }
                  action();
               };
               image.Freeze();
            }
            catch (Exception ex)
            {
               Trace.WriteLine(ex.Message, "LoadImage");
               image = null;
            }
            return image;
         }, ct);
      }


      /// <summary>
      /// Wraps the element in a new document and writes it to the slot's XML path, creating the
      /// folder first; failures, including a slot with no path, are reported through the
      /// notification system rather than thrown.
      /// </summary>
      public void SaveXmlToPreset(XElement elementToSave)
      {
         try
         {
            // Create a document and save it
            XDocument xmlOut = new XDocument(elementToSave);

            string directory = Path.GetDirectoryName(SavedXmlFilename);
            if (!Directory.Exists(directory))
            {
               Directory.CreateDirectory(directory);
            }

            xmlOut.Save(SavedXmlFilename);

            NotifyPropertyChanged("IsEmpty");
         }
         catch
         {
            NotificationSystem.Instance.AddMessage("MemPreset failed to save to: " + this.SavedXmlFilename, false, false);
         }
      }
      /// <summary>
      /// Returns null when the file is missing or zero-length, or after a load error, which is also
      /// reported; the file is parsed with XmlDocument and then read into an XElement through an
      /// XmlNodeReader.
      /// </summary>
      public XElement LoadXmlFromPreset()
      {
         try
         {
            XElement xElement = null;
            if (File.Exists(SavedXmlFilename) && new FileInfo(SavedXmlFilename).Length != 0)
            {
               XmlDocument doc = new XmlDocument();
               doc.Load(SavedXmlFilename);
               xElement = XElement.Load(new XmlNodeReader(doc));
            }
            return xElement;
         }
         catch
         {
            NotificationSystem.Instance.AddMessage("MemPreset failed to load from: " + this.SavedXmlFilename, false, false);
         }
         return null;
      }

      /// <summary>
      /// Deleting the custom thumbnail makes RefreshThumbnail fall back to DefaultThumbUri if the
      /// XML file exists, or else to the placeholder; errors are ignored.
      /// </summary>
      public void LoadDefaultThumb()
      {
         try
         {
            if (File.Exists(SavedThumbFilename))
            {
               File.Delete(SavedThumbFilename);
            }

            using (RefreshThumbnail())
            {
            }
         }
         catch
         {

         }
      }


      /// <summary>
      /// Once both files are gone RefreshThumbnail finds neither, so it sets the placeholder;
      /// clearing DisplayName also writes an empty name to the session.
      /// </summary>
      public virtual void Clear()
      {
         try
         {
            if (File.Exists(SavedXmlFilename))
            {
               File.Delete(SavedXmlFilename);
            }

            if (File.Exists(SavedThumbFilename))
            {
               File.Delete(SavedThumbFilename);
            }

            using (RefreshThumbnail())
            {
               NotifyPropertyChanged("SavedThumbFilename");
               NotifyPropertyChanged("SavedXmlFileName");
               NotifyPropertyChanged("IsEmpty");
               DisplayName = "";
            }
         }
         catch
         {
            NotificationSystem.Instance.AddMessage("Failed to Clear Preset From Disk", PriorityLevel.EMERGENCY, false, false);
         }
      }

      object objClear = new object();
      /// <summary>
      /// Deletes both files under a per-instance lock and sets the placeholder field directly, so
      /// no ThumbnailImage or IsEmpty notification is raised; only the DisplayName change notifies.
      /// </summary>
      public void QuickClear()
      {
         lock (objClear)
         {
            try
            {
               if (File.Exists(SavedXmlFilename))
               {
                  File.Delete(SavedXmlFilename);
               }

               if (File.Exists(SavedThumbFilename))
               {
                  File.Delete(SavedThumbFilename);
               }

               _ThumbnailImage = _emptyBitmap;
               DisplayName = "";
            }
            catch
            {
               NotificationSystem.Instance.AddMessage("Failed to Clear Preset From Disk", PriorityLevel.EMERGENCY, false, false);
            }
         }
      }

      public async Task QuickClearAsync()
      {
         try
         {
            if (File.Exists(SavedXmlFilename))
            {

               // Truncate empties the file on open, and FileShare.Delete lets File.Delete succeed
               // while this handle is still open.
               using (FileStream fileStream = new FileStream(SavedXmlFilename, FileMode.Truncate, FileAccess.Write, FileShare.Delete, 4096, true))
               {
                  await fileStream.FlushAsync();
                  File.Delete(SavedXmlFilename);
               }
            }

            if (File.Exists(SavedThumbFilename))
            {
               using (FileStream fileStream = new FileStream(SavedThumbFilename, FileMode.Truncate, FileAccess.Write, FileShare.Delete, 4096, true))
               {
                  await fileStream.FlushAsync();
                  File.Delete(SavedThumbFilename);
               }
            }

            _ThumbnailImage = _emptyBitmap;
            DisplayName = "";
         }
         catch (IOException)
         {
         }
      }


      protected void NotifyPropertyChanged(string property)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(property));
         }
      }

      public bool HasFile
      {
         // This is true when the XML file exists.
         get { return (File.Exists(SavedXmlFilename)); }
      }

      /// <summary>
      /// True when the slot has no path or its XML file does not exist, so a thumbnail alone does
      /// not count as content; the setter ignores the value.
      /// </summary>
      public virtual bool IsEmpty
      {
         get
         {
            return (string.IsNullOrEmpty(SavedXmlFilename) || !File.Exists(SavedXmlFilename));
         }
         protected set { return; }
      }

   }
}
