/*
 * Models one border preset file as a bindable thumbnail item, with its title, selection, number
 * and load or error state. Assigning Filename resets the state, derives Title from the path and
 * calls CheckStream, then queues the item with ThumbnailGenerator. CheckStream looks for a stream
 * on the file whose name starts with DefaultBorderFilename. If none is found, it polls once a
 * second through a one-shot timer, with IsLoading set, until the stream appears or the retries run
 * out and HasError is set. Every state change is announced through PropertyChanged.
 */
using Framework.UI;
using ThumbnailGenerator = Components.UI.FileBrowsers.ThumbnailGenerator;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using static Framework.UI.AlternateStreams;
using System.Windows;

namespace Components.UI.VideoControls
{
  public class BorderPreset : IThumbnail, INotifyPropertyChanged
  {
    private string _filename;

    /// <summary>
    /// Raised when the preset is set
    /// </summary>
    public event EventHandler<SetEventArgs> Set;

    public BorderPreset()
    {
    }

    /// <summary>
    /// Gets or sets the file
    /// </summary>
    public string Filename
    {
      get
      {
        return _filename;
      }

      set
      {
        // Assigning the current path again returns here, so it neither rechecks the stream nor
        // queues a new thumbnail.
        if (_filename == value)
          return;

        // Any poll still running for the previous file is stopped before the new path is stored;
        // CheckStream repeats this reset.
        if (_isLoadingTimer != null)
        {
          _isLoadingTimer.Dispose();
          _isLoadingTimer = null;
        }

        IsLoading = false;
        HasError = false;

        _filename = value;

        OnPropertyChanged("Path");

        try
        {
          // For example, "D:\borders\Frame.png" gives the title "Frame"; a null or empty path
          // gives "".
          Title = string.IsNullOrEmpty(value) ? "" : Path.GetFileNameWithoutExtension(value);

          CheckStream();
        }
        catch
        {
          // Any exception from deriving the title or from CheckStream blanks the title, and the
          // finally block then leaves it blank.
          Title = "";
        }
        finally
        {
          // A non-empty path to a file that does not exist shows the localized "NoBordersLoaded"
          // text in place of the file name.
          if (!FileExists && !string.IsNullOrEmpty(Title))
            Title = Framework.UI.Localization.LocalizedString.GetStringResource("NoBordersLoaded");
        }

        // The item is queued on every real change, including a change to an empty path.
        ThumbnailGenerator.Add(this);
      }
    }

    /// <summary>
    /// Gets or sets the path to the thumbnail
    /// </summary>
    public string ThumbnailFile
    {
      // Alias for Filename, so the thumbnail path and the preset file are always the same value.
      get
      {
        return _filename;
      }

      set
      {
        Filename = value;
      }
    }

    private ImageSource _iconImageSource;

    /// <summary>
    /// Gets or sets the source of the icon image
    /// </summary>
    public ImageSource IconImageSource
    {
      get
      {
        return _iconImageSource;
      }
      set
      {
        if (value != _iconImageSource)
        {
          _iconImageSource = value;
          OnPropertyChanged("IconImageSource");
        }
      }
    }

    /// <summary>
    /// Fixed IThumbnail answers: thumbnails may be cached, and no custom rendering is offered.
    /// </summary>
    public bool CacheThumbnails
    {
      get
      {
        return true;
      }
    }

    public bool HasCustomRender
    {
      get
      {
        return false;
      }
    }

    public bool CustomRender(int xres, int yres)
    {
      return false;
    }

    public static string DefaultBorderFilename { get; set; }

    /// <summary>
    /// Returns true only when the streams listed for the path include one whose name starts with
    /// DefaultBorderFilename; any exception, such as a null DefaultBorderFilename, yields false.
    /// </summary>
    private bool FindStream(string path)
    {
      try
      {
        var nt = FileStreamSearcher.GetStreams(path);

        if (nt != null)
        {
          if (nt.Any(x => x.StartsWith(DefaultBorderFilename)))
            return true;
        }
      }
      catch { }

      return false;
    }

    private bool _isLoading;

    public bool IsLoading
    {
      get
      {
        return _isLoading;
      }
      set
      {
        if (_isLoading == value)
          return;

        _isLoading = value;
        OnPropertyChanged("IsLoading");
      }
    }

    private bool _hasError;

    public bool HasError
    {
      get
      {
        return _hasError;
      }
      set
      {
        if (_hasError == value)
          return;

        _hasError = value;
        OnPropertyChanged("HasError");
      }
    }

    private bool _isSelected;

    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        if (_isSelected == value)
          return;

        _isSelected = value;
        OnPropertyChanged("IsSelected");
      }
    }

    private string _title;

    /// <summary>
    /// Gets or sets the title
    /// </summary>
    public string Title
    {
      get
      {
        return _title;
      }
      set
      {
        if (_title == value)
          return;
        _title = value;
        OnPropertyChanged("Title");
      }
    }

    private int _number;

    /// <summary>
    /// Gets or sets the number
    /// </summary>
    public int Number
    {
      get
      {
        return _number;
      }
      set
      {
        if (_number == value)
          return;
        _number = value;
        OnPropertyChanged("Number");
      }
    }

    private bool _fileExists;

    public bool FileExists
    {
      get
      {
        return _fileExists;
      }
      // Unlike the other properties, this setter raises no PropertyChanged.
      set
      {
        _fileExists = value;
      }
    }

    private System.Threading.Timer _isLoadingTimer;

    /// <summary>
    /// Existence is checked synchronously; polling starts only for an existing file whose stream is
    /// not yet present.
    /// </summary>
    public void CheckStream()
    {
      if (_isLoadingTimer != null)
      {
        _isLoadingTimer.Dispose();
        _isLoadingTimer = null;
      }

      IsLoading = false;
      HasError = false;

      var value = Filename;

      FileExists = File.Exists(value);

      if (!string.IsNullOrEmpty(value))
      {
        if (FileExists)
        {
          if (!FindStream(value))
          {
            IsLoading = true;
            int loadTry = 0;
            System.Threading.Timer timer = null;
            // The timer is created disabled, so _isLoadingTimer already holds it before its first
            // callback can run.
            timer = new System.Threading.Timer((c) =>
            {
              // A callback from a timer that has since been replaced or cleared does nothing, so
              // only the newest poll updates state.
              if (timer != _isLoadingTimer)
                return;

              if (FindStream(value))
              {
                timer.Dispose();
                // The state change is marshalled through InvokeIfNecessary and checked again
                // there, because CheckStream may have started a new poll in the meantime.
                NetUtilities.InvokeIfNecessary(() =>
                {
                  if (timer != _isLoadingTimer)
                    return;
                  _isLoadingTimer = null;
                  IsLoading = false;
                });
                return;
              }

              loadTry++;

              // Each failed callback counts one try, so the error is raised on the 16th failed
              // check, about 16 seconds after polling starts.
              if (loadTry > 15)
              {
                timer.Dispose();
                NetUtilities.InvokeIfNecessary(() =>
                {
                  if (timer != _isLoadingTimer)
                    return;
                  _isLoadingTimer = null;
                  IsLoading = false;
                  HasError = true;
                });
                return;
              }

              try
              {
                // Each callback schedules exactly one more after 1000 ms; the catch covers a timer
                // disposed concurrently by CheckStream or the Filename setter.
                timer.Change(1000, -1);
              }
              catch (ObjectDisposedException)
              {
              }
            }, null, -1, -1);
            _isLoadingTimer = timer;
            timer.Change(1000, -1);
          }
        }
      }
    }

    /// <summary>
    /// Event raised when a property is changed on a component
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises this object's PropertyChanged event.
    /// </summary>
    /// <param name="name">The name of the property that changed.</param>
    protected void OnPropertyChanged(string name)
    {
      if (PropertyChanged == null)
        return;

      PropertyChanged(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Raises Set with the given popup; it is a no-op when there are no handlers.
    /// </summary>
    public void OnSet(Popup popup)
    {
      if (Set != null)
      {
        Set(this, new SetEventArgs
        {
          Popup = popup
        });
      }
    }

    public class SetEventArgs : EventArgs
    {
      public Popup Popup { get; set; }
    }
  }
}
