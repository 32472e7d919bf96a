/*
 * Preset thumbnail control whose Path drives all of its state. Each change of Path runs
 * OnPathChanged, which reads audio file names and a duration from effect or transition XML files,
 * then UpdateIcon loads the sibling .png through a static per-path image cache. IsFade and IsCut
 * force Path to empty and show fixed images in its place. PropertyChanged is raised by hand for
 * ThumbnailSource and TransitionName alongside the dependency-property notifications.
 */
using Framework.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.IO;

namespace Components.UI.VideoControls
{
  /// <summary>
  /// Interaction logic for Onyx_Preset.xaml
  /// </summary>
  public partial class Onyx_Preset : UserControl, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler? PropertyChanged;

    #region Constructors
    public Onyx_Preset()
    {
      InitializeComponent();
    }
    #endregion
    #region Overrides and static resources
    /// <summary>
    /// These images are shared by every instance; DefaultThumbnailSource and FadeThumbnailSource
    /// load the same Fade.png.
    /// </summary>
    public static BitmapImage DefaultLivesetThumbnailSource = new(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/2 Layer.png", UriKind.Absolute));
    public static BitmapImage DefaultThumbnailSource = new(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/Fade.png", UriKind.Absolute));
    public static BitmapImage CutThumbnailSource = new(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/Cut.png", UriKind.Absolute));
    public static BitmapImage FadeThumbnailSource = new(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/Fade.png", UriKind.Absolute));
    public static BitmapImage FadeDisabledThumbnailSource = new(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/FadeDisabled.png", UriKind.Absolute));
    /// <summary>
    /// These plain fields back IsFade and IsCut, so changing those properties raises no change
    /// notification.
    /// </summary>
    private bool _isFade, _isCut;
    /// <summary>
    /// The static HasCut flag picks the starting thumbnail for every instance initialized while it
    /// is set.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      if (HasCut)
      {
        ThumbnailSource = CutThumbnailSource;
      }
      else
      {
        ThumbnailSource = DefaultThumbnailSource;
      }
      OnPropertyChanged("ThumbnailSource");
    }
    #endregion

    #region Dependency Properties

    public ImageSource? ThumbnailSource
    {
      get { return (ImageSource)GetValue(ThumbnailSourceProperty); }
      set { SetValue(ThumbnailSourceProperty, value); }
    }
    /// <summary>
    /// _isFade is assigned before Path is cleared, so GetObjValue already forces the empty string;
    /// setting false restores neither the old path nor the old image.
    /// </summary>
    public bool IsFade
    {
      get { return _isFade; }
      set
      {
        _isFade = value;
        if (value == true)
        {
          Path = "";
          ThumbnailSource = FadeDisabledThumbnailSource;
        }
      }
    }
    public bool IsCut
    {
      get { return _isCut; }
      set
      {
        _isCut = value;
        if (value == true)
        {
          Path = "";
          ThumbnailSource = CutThumbnailSource;
        }
      }
    }

    public bool IsPlaceHolder
    {
      get { return (bool)GetValue(IsPlaceHolderProperty); }
      set { SetValue(IsPlaceHolderProperty, value); }
    }

    public string Path
    {
      get { return (string)GetValue(PathProperty); }
      set { SetValue(PathProperty, GetObjValue(value)); }
    }
    /// <summary>
    /// While IsFade or IsCut is true, Path can only ever store an empty string, whatever value is
    /// passed in.
    /// </summary>
    private object GetObjValue(string value)
    {
      if (this.IsFade)
        return string.Empty;
      if (this.IsCut)
        return string.Empty;
      return value;
    }
    /// <summary>
    /// The icon sits beside the preset with a .png extension, e.g. "D:\fx\wipe.trans" gives
    /// "D:\fx\wipe.png"; a null or empty Path gives null.
    /// </summary>
    public string? ThumbnailPath
    {
      get
      {
        if (string.IsNullOrEmpty(this.Path))
          return null;
        return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Path), $"{System.IO.Path.GetFileNameWithoutExtension(this.Path)}{IconExtension}");
      }
    }
    public const string IconExtension = ".png";

    // Using a DependencyProperty as the backing store for HasAudio.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty HasAudioProperty =
        DependencyProperty.Register("HasAudio", typeof(bool), typeof(Onyx_Preset), new UIPropertyMetadata(false));

    public bool HasAudio
    {
      get { return (bool)GetValue(HasAudioProperty); }
      set { SetValue(HasAudioProperty, value); }
    }

    public string? AudioPathFwd { get; set; }

    public string? AudioPathRev { get; set; }

    public double Duration { get; set; }

    /// <summary>
    /// Runs only when Path actually changes; audio paths and Duration are reset first, so a path
    /// that is not XML keeps the defaults: empty audio paths and 1.0 seconds.
    /// </summary>
    protected static void OnPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      Onyx_Preset? thumb = o as Onyx_Preset;
      if (thumb == null) return;

      thumb.AudioPathFwd = string.Empty;
      thumb.AudioPathRev = string.Empty;
      thumb.Duration = 1.0d;

      if (!string.IsNullOrEmpty(thumb.Path))
      {
        // The trailing backslash makes attribute values relative to the preset's folder, e.g.
        // "D:\fx\" plus "wipe.wav".
        string? dirPath = System.IO.Path.GetDirectoryName(thumb.Path) + "\\";
        string extension = System.IO.Path.GetExtension(thumb.Path);

        if (!string.IsNullOrEmpty(extension))
        {
          // A case-insensitive substring test, so ".effect", ".trans" and ".transition" all take
          // the XML path.
          if (extension.ToLower().Contains("effect") || extension.ToLower().Contains("trans"))
          {
            try
            {
              XElement? mML = null;
              // Missing or zero-length files are skipped, so XElement.Load is never asked to parse
              // an empty file.
              if (File.Exists(thumb.Path) && (new FileInfo(thumb.Path)).Length > 0)
                mML = XElement.Load(thumb.Path);

              if (mML != null)
              {
                // Every audio element is visited, so a later element's file names overwrite an
                // earlier one's.
                foreach (XElement elem in mML.Descendants("audio"))
                {
                  if (elem.Attribute("file_name") != null && !string.IsNullOrEmpty(elem.Attribute("file_name")!.Value))
                  {
                    thumb.AudioPathFwd = $"{dirPath}{elem.Attribute("file_name")!.Value}";
                  }
                  if (elem.Attribute("file_name_rev") != null && !string.IsNullOrEmpty(elem.Attribute("file_name_rev")!.Value))
                  {
                    thumb.AudioPathRev = $"{dirPath}{elem.Attribute("file_name_rev")!.Value}";
                  }
                }
                foreach (XElement elem in mML.Descendants("duration"))
                {
                  if (elem.Attribute("seconds") != null && !string.IsNullOrEmpty(elem.Attribute("seconds")!.Value))
                  {
                    double d = 1.0d;
                    if (FixedConvert.ToDoubleTry(elem.Attribute("seconds")!.Value, ref d))
                      thumb.Duration = d;
                  }
                }
              }
              // HasAudio is only ever raised here; a new path without audio does not lower it.
              if (!string.IsNullOrEmpty(thumb.AudioPathFwd) || !string.IsNullOrEmpty(thumb.AudioPathRev))
              {
                thumb.HasAudio = true;
              }
            }
            catch
            {
            }
          }
        }
      }
      // Runs for every path change, including empty or unreadable ones, so the icon always follows
      // the current Path.
      thumb.UpdateIcon();
      thumb.OnPropertyChanged("TransitionName");
    }
    
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Keyed by the exact path string, and entries stay for the life of the process, so a file
    /// replaced on disk at the same path keeps returning its first image.
    /// </summary>
    private static Dictionary<string, ImageSource> _cachedImages = new Dictionary<string, ImageSource>();

    /// <summary>
    /// Fade takes priority over cut, then a cached or newly loaded file image, then the default
    /// thumbnail.
    /// </summary>
    public static ImageSource? GetThumbnailSource(string? thumbnailPath, bool fade = false, bool cut = false, bool placeHolder = false)
    {
      if (fade)
      {
        return Onyx_Preset.FadeDisabledThumbnailSource;
      }
      if (cut)
      {
        return Onyx_Preset.CutThumbnailSource;
      }

      ImageSource thumbnailSource;
      // UNC, null, empty or missing paths get the default image and are not cached.
      if (!Framework.UI.IoPathUtilities.PathIsUNC(thumbnailPath) && !string.IsNullOrEmpty(thumbnailPath) && System.IO.File.Exists(thumbnailPath))
      {
        if (Onyx_Preset._cachedImages.ContainsKey(thumbnailPath))
          return Onyx_Preset._cachedImages[thumbnailPath];
        try
        {
          BitmapImage bitmapImage = new BitmapImage();
          bitmapImage.BeginInit();
          bitmapImage.CacheOption = BitmapCacheOption.None;
          // IgnoreImageCache makes WPF read the file instead of reusing its own URI-keyed cache,
          // which leaves _cachedImages as the only reuse.
          bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
          bitmapImage.UriSource = new Uri(thumbnailPath);
          bitmapImage.EndInit();
          Onyx_Preset._cachedImages.Add(thumbnailPath, bitmapImage);
          thumbnailSource = bitmapImage;
        }
        catch
        {
          // A failed load is not cached, so the same path is tried again on the next call.
          thumbnailSource = Onyx_Preset.DefaultThumbnailSource;
        }
      }
      else
        return Onyx_Preset.DefaultThumbnailSource;
      return thumbnailSource;
    }
    /// <summary>
    /// ThumbnailPath and IsPlaceHolder are captured at call time, while IsFade and IsCut are read
    /// only when the delegate runs.
    /// </summary>
    private void UpdateIcon()
    {
      string? thumbnailPath = this.ThumbnailPath;
      bool isPlaceHolder = IsPlaceHolder;
      Framework.UI.NetUtilities.BeginInvokeIfNecessary(() => this.ThumbnailSource = Onyx_Preset.GetThumbnailSource(thumbnailPath, this.IsFade, this.IsCut, isPlaceHolder));
    }

    // Using a DependencyProperty as the backing store for IsPlaceHolder.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsPlaceHolderProperty =
        DependencyProperty.Register("IsPlaceHolder", typeof(bool), typeof(Onyx_Preset), new UIPropertyMetadata(false,
            new PropertyChangedCallback(DP_IsPlaceHolderChanged), null));

    /// <summary>
    /// With a null default and OnPathChanged as its callback, setting the same path again does not
    /// reload the XML.
    /// </summary>
    public static readonly DependencyProperty PathProperty =
    DependencyProperty.RegisterAttached("Path", typeof(string), typeof(Onyx_Preset), new UIPropertyMetadata(null, new PropertyChangedCallback(OnPathChanged)));
    /// <summary>
    /// Static initializers run in text order, so this image must be declared before
    /// ThumbnailSourceProperty uses it as its default value.
    /// </summary>
    public static BitmapImage PlaceHolderThumbnailSource = new(new Uri("pack://application:,,,/Components.UI.VideoControls;component/Images/PlaceHolder.png", UriKind.Absolute));
    public static readonly DependencyProperty ThumbnailSourceProperty =
          DependencyProperty.Register("ThumbnailSource", typeof(ImageSource), typeof(Onyx_Preset), new UIPropertyMetadata(PlaceHolderThumbnailSource));

    /// <summary>
    /// Static and shared by every instance; only OnInitialized reads it.
    /// </summary>
    public static bool HasCut = false;
    protected virtual void OnIsPlaceHolderChanged()
    {
      this.UpdateIcon();
    }

    private static void DP_IsPlaceHolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((Onyx_Preset)d).OnIsPlaceHolderChanged();
    }
    #endregion
  }
}
