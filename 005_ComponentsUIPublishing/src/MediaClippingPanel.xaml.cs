/*
 * Edits the clip of the MediaInfo in the DataContext. A scrubber picks the frame position, buttons
 * set the in- and outpoints, and a check box switches to a still frame spanning the whole
 * duration. A MediaContentReader reads frames on background threads, and the frames reach the UI
 * thread as cloned images. ReaderLock guards the reader, PositionLock guards the latest requested
 * position, and IgnoreUpdates silences the scrubber handler while code moves the scrubber. Enter,
 * the close button or a click outside the panel starts a thumbnail read and raises Closed.
 */
#region

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Publishing.Data;
using Framework.Publishing.Descriptors;
using Modules.UI.Importing;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Framework.UI.Localization.LocalizedString;

#endregion

namespace Components.UI.Publishing;

[SuppressMessage("ReSharper", "HeapView.BoxingAllocation")]
public partial class MediaClippingPanel
{
    /// <summary>
    /// Absolute distance from the scrubber position to the inpoint. NegitiveVisibility is Visible
    /// when the position lies before the inpoint. With InPoint 10 and position 4, this is 6 and the
    /// flag is Visible.
    /// </summary>
    public static readonly DependencyProperty TimeRemainingProperty =
        DependencyProperty.Register(nameof(TimeRemaining), typeof(double), typeof(MediaClippingPanel),
                                    new PropertyMetadata(0.0));

    /// <summary>
    /// Length of the clip, computed as OutPoint minus InPoint; an inpoint of 10 and an outpoint of
    /// 25 give 15.
    /// </summary>
    public static readonly DependencyProperty CurrentTimeProperty =
        DependencyProperty.Register(nameof(CurrentTime), typeof(double), typeof(MediaClippingPanel),
                                    new PropertyMetadata(0.0));

    public static readonly DependencyProperty NegitiveVisibilityProperty =
        DependencyProperty.Register(nameof(NegitiveVisibility), typeof(Visibility), typeof(MediaClippingPanel),
                                    new PropertyMetadata(Visibility.Collapsed));

    // Instance variables
    private bool IgnoreUpdates;

    /// <summary>
    /// Latest frame position requested from the UI thread and read by the frame loop on a worker.
    /// It is accessed only under PositionLock.
    /// </summary>
    private float CachedPosition;

    private MediaInfo MediaInfo;
    /// <summary>
    /// Assigned only under ReaderLock, by the thread that SetMediaInfo starts. A reader that gets
    /// replaced has its resources released.
    /// </summary>
    private MediaContentReader ContentReader;


    public double TimeRemaining
    {
        get
        {
            return (double)GetValue(TimeRemainingProperty);
        }
        set
        {
            SetValue(TimeRemainingProperty, value);
        }
    }

    public double CurrentTime
    {
        get
        {
            return (double)GetValue(CurrentTimeProperty);
        }
        set
        {
            SetValue(CurrentTimeProperty, value);
        }
    }

    public Visibility NegitiveVisibility
    {
        get
        {
            return (Visibility)GetValue(NegitiveVisibilityProperty);
        }
        set
        {
            SetValue(NegitiveVisibilityProperty, value);
        }
    }

    object PositionLock = new();

    /// <summary>
    /// Held while a frame or thumbnail is read, and while the reader is released or replaced.
    /// </summary>
    object ReaderLock = new();

    // Methods
    public MediaClippingPanel()
    {
        if (!DesignerProperties.GetIsInDesignMode(this)) Loaded += OnLoaded;
        InitializeComponent();
    }

    /// <summary>
    /// The thumbnail is read on a worker task, so Closed is raised before MediaInfo.Thumbnail is
    /// assigned.
    /// </summary>
    public void SetThumbnail()
    {
        if (MediaInfo != null) SetThumnailFromReader();
        Closed?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler Closed;

    #region Private Methods

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;

        DataContextChanged += OnDataContextChanged;
        Close_btn.Click += OnCloseButtonClicked;
        Scrubber_sb.ValueChangedByUser += OnScrubberValueChanged;
        SetInputButton_btn.Click += OnSetInpointButtonClicked;
        SetOutpointButton_btn.Click += OnSetOutpointButtonClicked;
        StillFrame_cb.Checked += OnStillFrameChanged;
        StillFrame_cb.Unchecked += OnStillFrameChanged;
        PreviewKeyDown += OnPreviewKeyDown;

        SetMediaInfo();

        // The class handler sees mouse-downs in every window, including handled ones, so a click
        // outside this panel closes it. It is registered once for all panels, and each panel
        // listens only while it is loaded.
        if (!WindowClassHandlerRegistered)
        {
            WindowClassHandlerRegistered = true;
            EventManager.RegisterClassHandler(typeof(Window), MouseDownEvent,
                                              new MouseButtonEventHandler((s, args) => AnyWindowMouseDown?.Invoke(s, args)),
                                              true);
        }

        // The subscribe method removes the handler before adding it, so this first call plus later
        // Loaded events never leave a panel subscribed twice.
        SubscribeWindowMouseDown(this, e);
        Loaded += SubscribeWindowMouseDown;
        Unloaded += UnsubscribeWindowMouseDown;
    }

    private static bool WindowClassHandlerRegistered;
    /// <summary>
    /// Static, so each subscribed panel stays referenced from here until it unloads.
    /// </summary>
    private static event MouseButtonEventHandler AnyWindowMouseDown;

    private void SubscribeWindowMouseDown(object sender, RoutedEventArgs e)
    {
        AnyWindowMouseDown -= OnWindowLostFocus;
        AnyWindowMouseDown += OnWindowLostFocus;
    }

    private void UnsubscribeWindowMouseDown(object sender, RoutedEventArgs e)
    {
        AnyWindowMouseDown -= OnWindowLostFocus;
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Enter with no modifiers closes the panel. Marking the key handled keeps it from reaching
        // the focused child.
        if (e.Key == Key.Enter && Keyboard.Modifiers == ModifierKeys.None)
        {
            OnCloseButtonClicked(sender, e);
            e.Handled = true;
        }
    }

    private void OnSetInpointButtonClicked(object sender, RoutedEventArgs e)
    {
        // Still-frame mode has no clip range, so the in- and outpoint buttons do nothing while it
        // is on.
        if (MediaInfo != null && MediaInfo.ClipAsStill == false)
        {
            MediaInfo.Inpoint = Scrubber_sb.Value;
            Scrubber_sb.InPoint = Scrubber_sb.Value;
            CurrentTime = Scrubber_sb.OutPoint - Scrubber_sb.InPoint;
            TimeRemaining = Math.Abs(Scrubber_sb.Value - Scrubber_sb.InPoint);
            NegitiveVisibility = Scrubber_sb.Value < Scrubber_sb.InPoint ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    private void OnSetOutpointButtonClicked(object sender, RoutedEventArgs e)
    {
        if (MediaInfo != null && MediaInfo.ClipAsStill == false)
        {
            MediaInfo.Outpoint = Scrubber_sb.Value;
            Scrubber_sb.OutPoint = Scrubber_sb.Value;
            CurrentTime = Scrubber_sb.OutPoint - Scrubber_sb.InPoint;
            TimeRemaining = Math.Abs(Scrubber_sb.Value - Scrubber_sb.InPoint);
            NegitiveVisibility = Scrubber_sb.Value < Scrubber_sb.InPoint ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    private void OnWindowLostFocus(object sender, MouseButtonEventArgs e)
    {
        if (IsVisible)
        {
            var mousePosition = Mouse.GetPosition(this);
            // The position is relative to this panel, so anything outside 0 to RenderSize is a
            // click elsewhere. With a width of 300, X = 320 closes the panel.
            if (mousePosition.X < 0 ||
                mousePosition.X > RenderSize.Width ||
                mousePosition.Y < 0 ||
                mousePosition.Y > RenderSize.Height)
                OnCloseButtonClicked(sender, e);
        }
    }

    private void OnSelectorPreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
    {
        StillFrame_cb.IsChecked = !StillFrame_cb.IsChecked.Value;
        ResetInOutpoints(StillFrame_cb.IsChecked.Value);
        e.Handled = true;
    }


    private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
    {
        SetThumbnail();
        // SetThumbnail runs even when the panel is hidden, but the click-away popups are closed
        // only while it is visible.
        if (IsVisible) PopupCloser.CloseAllClickAwayPopups();
    }

    private void OnScrubberValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Skips scrubber moves made by code while IgnoreUpdates is set, so setting up the range
        // does not start frame reads.
        if (IgnoreUpdates) return;

        if (MediaInfo != null)
        {
            CurrentTime = Scrubber_sb.OutPoint - Scrubber_sb.InPoint;
            TimeRemaining = Math.Abs(e.NewValue - Scrubber_sb.InPoint);
            NegitiveVisibility = Scrubber_sb.Value < Scrubber_sb.InPoint ? Visibility.Visible : Visibility.Collapsed;

            MediaInfo.Frameposition = e.NewValue;
            UpdateCurrentFrame();
        }
    }

    private void OnStillFrameChanged(object sender, RoutedEventArgs e)
    {
        // Switching to still spans the scrubber from 0 to the duration. Switching back restores
        // the stored in- and outpoints, which still mode leaves untouched. With a duration of 60,
        // an inpoint of 5 and an outpoint of 20, checking gives 0 to 60 and unchecking gives 5 to
        // 20. The position is reassigned after the range changes.
        IgnoreUpdates = true;
        if (MediaInfo != null)
        {
            var OldInpoint = 0.0;
            var OldOutpoint = MediaInfo.Duration;
            var OldVal = MediaInfo.Frameposition;

            MediaInfo.ClipAsStill = StillFrame_cb.IsChecked.Value;
            if (MediaInfo.ClipAsStill == false)
            {
                OldInpoint = MediaInfo.Inpoint;
                OldOutpoint = MediaInfo.Outpoint;
            }

            Scrubber_sb.InPoint = OldInpoint;
            Scrubber_sb.OutPoint = OldOutpoint;
            Scrubber_sb.Value = OldVal;
        }

        IgnoreUpdates = false;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        SetMediaInfo();
    }

    private void SetMediaInfo()
    {
        // The old reader is released before a new MediaInfo is taken, under the same lock that the
        // frame reads use.
        lock (ReaderLock)
            if (MediaInfo != null &&
                ContentReader != null) ContentReader.ReleaseResources();

        if (DataContext != null &&
            DataContext is MediaInfo)
        {
            MediaInfo = DataContext as MediaInfo;

            // IgnoreUpdates covers these scrubber writes, so they do not reach
            // OnScrubberValueChanged.
            IgnoreUpdates = true;
            Scrubber_sb.Maximum = MediaInfo.Duration;
            StillFrame_cb.IsChecked = MediaInfo.ClipAsStill;
            ResetInOutpoints(MediaInfo.ClipAsStill);
            Scrubber_sb.Value = MediaInfo.Frameposition;
            CurrentTime = Scrubber_sb.OutPoint - Scrubber_sb.InPoint;
            TimeRemaining = Math.Abs(Scrubber_sb.Value - Scrubber_sb.InPoint);
            NegitiveVisibility = Scrubber_sb.Value < Scrubber_sb.InPoint ? Visibility.Visible : Visibility.Collapsed;
            IgnoreUpdates = false;

            // The reader opens the media off the UI thread. A reader whose context was replaced
            // meanwhile is released; otherwise it releases and replaces the one kept before. The
            // frame is cloned and set on the dispatcher because the image is bound from UI elements.
            var mediaInfo = MediaInfo;
            var thread = new System.Threading.Thread(() =>
            {
                // The media is opened before the lock is taken, so a slow open does not hold up
                // frame reads on the current reader.
                var reader = new MediaContentReader(mediaInfo.SourceLocation);
                lock (ReaderLock)
                {
                    if (mediaInfo != MediaInfo)
                    {
                        reader.ReleaseResources();
                        return;
                    }
                    if (ContentReader != null) ContentReader.ReleaseResources();
                    ContentReader = reader;
                    reader.UpdateCurrentFrame((float)mediaInfo.Frameposition);
                }
                // Dispatcher.Invoke blocks this worker until the UI thread has stored the cloned
                // frame.
                if (reader.CurrentFrameSource != null)
                    Dispatcher.Invoke(() =>
                    {
                        return mediaInfo.CurrentFrame = reader.CurrentFrameSource.CloneCurrentValue();
                    });
            }) { IsBackground = true, Priority = System.Threading.ThreadPriority.Lowest };
            thread.Start();
        }
    }

    private void ResetInOutpoints(bool asStill)
    {
        // In normal mode, a negative stored outpoint falls back to the duration, and the outpoint
        // used is written back. With a duration of 42 and an outpoint of -1, both become 42. Still
        // mode writes the duration to MediaInfo.Outpoint as well.
        Scrubber_sb.InPoint = asStill ? 0 : MediaInfo.Inpoint;
        Scrubber_sb.OutPoint = asStill ? MediaInfo.Duration :
                                         MediaInfo.Outpoint < 0 ? MediaInfo.Duration : MediaInfo.Outpoint;
        MediaInfo.Outpoint = Scrubber_sb.OutPoint;
    }

    /// <summary>
    /// Coalesces scrubbing. The position is stored, and unless the reader is mid-read, a task reads
    /// frames until the last one read matches the latest stored position. If positions 1, 2 and 3
    /// arrive while frame 1 is being read, the loop next reads 3 and stops, skipping 2.
    /// currentPosition starts at -1, so any non-negative position gets a first pass.
    /// </summary>
    private void UpdateCurrentFrame()
    {
        SetCachedPosition((float)MediaInfo.Frameposition);
        if (ContentReader != null &&
            ContentReader.IsReadingFrame == false)
        {
            var cachedPosition = 0f;
            var currentPosition = -1f;

            Task.Run(() =>
            {
                while (currentPosition != GetCachedPosition() &&
                       ContentReader != null)
                {
                    cachedPosition = GetCachedPosition();
                    lock (ReaderLock) ContentReader.UpdateCurrentFrame(cachedPosition);
                    Dispatcher.Invoke(() =>
                    {
                        return MediaInfo.CurrentFrame = ContentReader.CurrentFrameSource.CloneCurrentValue();
                    });
                    currentPosition = cachedPosition;
                }
            }).ConfigureAwait(false);
        }
    }

    private void SetThumnailFromReader()
    {
        // Only the read itself holds ReaderLock. The resulting thumbnail is cloned and stored on
        // the UI thread, and nothing is set when the reader has no thumbnail.
        Task.Run(() =>
        {
            if (ContentReader != null)
            {
                lock (ReaderLock) ContentReader.SetThumbnail((float)MediaInfo.Frameposition);
                if (ContentReader.ThumbnailSource != null)
                    Dispatcher.Invoke(() =>
                    {
                        return MediaInfo.Thumbnail = ContentReader.ThumbnailSource.CloneCurrentValue();
                    });
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Locked because the UI thread writes this value while the frame task reads it.
    /// </summary>
    private void SetCachedPosition(float value)
    {
        lock (PositionLock) { CachedPosition = value; }
    }

    private float GetCachedPosition()
    {
        var result = 0f;
        lock (PositionLock) { result = CachedPosition; }
        return result;
    }

    #endregion
}
