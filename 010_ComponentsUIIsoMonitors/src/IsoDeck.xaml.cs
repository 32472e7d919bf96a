/*
 * A WPF user control that shows a deck's play and stop state and a cue progress bar, and passes
 * button and mouse presses to an IHasDeck media bin when one is set. Play and stop feedback
 * arrives through Shortcuts state-change subscriptions named after the SwitcherIoName prefix.
 * These subscriptions are added when that property changes or on load, and removed on a change or
 * by Cleanup. The TimeCodeOverlord's TimeChanged event drives ProcessTimeChanged, which throttles
 * redraws with a defer timer and colours the bar by the source's brush level. A clear timer fades
 * the bar out once no visible update has happened for ClearProgressSeconds. Both timers are
 * DispatcherTimers, so all of this work runs on the control's dispatcher thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.DDR.Interfaces;

using FrameWork.Versions.CLR;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Interaction logic for IsoDeck.xaml
    /// </summary>
    public partial class IsoDeck : UserControl
    {
        /// <summary>
        /// Caps how often the bar is redrawn; 1000 / 16 is integer division, giving a 62 ms
        /// throttle window and defer interval rather than 62.5 ms.
        /// </summary>
        public const int ProgressUpdatesPerSecond = 16;
        /// <summary>
        /// Seconds without a visible progress update before the bar is faded out;
        /// ProcessClearProgress also uses it to reschedule the clear timer.
        /// </summary>
        public const int ClearProgressSeconds = 10;
        
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(IsoDeck),
                new PropertyMetadata(""));

        /// <summary>
        /// A change runs SwitcherIoNameChanged, which moves the play/stop subscriptions from the
        /// old prefix to the new one.
        /// </summary>
        public static readonly DependencyProperty SwitcherIoNameProperty =
            DependencyProperty.Register("SwitcherIoName", typeof(string), typeof(IsoDeck),
                new UIPropertyMetadata("", new PropertyChangedCallback(SwitcherIoNameChanged)));

        /// <summary>
        /// While this is null, every deck button and mouse handler does nothing and leaves the
        /// event unhandled.
        /// </summary>
        public static readonly DependencyProperty MediaBinProperty =
            DependencyProperty.Register("MediaBin", typeof(IHasDeck), typeof(IsoDeck),
                new UIPropertyMetadata(null));
        /// <summary>
        /// Backing field for TimeCodeOverlord; its setter moves the TimeChanged subscription when
        /// the source is replaced.
        /// </summary>
        private TimeCodeDisplay _TimeCodeOverlord = null;
        /// <summary>
        /// Time of the last draw whose foreground was at least 1 pixel wide. MinValue means the
        /// first change is never throttled.
        /// </summary>
        private DateTime _LastProgressUpdate = DateTime.MinValue;
        /// <summary>
        /// Lowercased prefix currently subscribed, or null; OnLoaded compares against it so it does
        /// not subscribe twice.
        /// </summary>
        private string _AttachedToState = null;

        /// <summary>
        /// Brushes
        /// </summary>
        private Brush _TenFgdBrush = null;
        private Brush _FiveFgdBrush = null;
        private Brush _NormalFgdBrush = null;

        private Brush _TenBkgdBrush = null;
        private Brush _FiveBkgdBrush = null;
        private Brush _NormalBkgdBrush = null;

        /// <summary>
        /// Timer used to remove the progress once its sufficiently past the cue point
        /// </summary>
        private DispatcherTimer _ClearProgressTimer = null;

        /// <summary>
        /// Timer used to delay updating progress
        /// </summary>
        private DispatcherTimer _DeferProcessTimer = null;
        /// <summary>
        /// Storyboard used when fading out the progress bar
        /// </summary>      
        private Storyboard _FadeOffStoryboard = null;

        public IsoDeck()
        {
            this.InitializeComponent();

            // The six brushes are looked up once here; FindResource throws if any key is missing
            // from the control's resources.
            _TenFgdBrush = (Brush)FindResource("10SecsProgressForegroundBrush");
            _FiveFgdBrush = (Brush)FindResource("5SecsProgressForegroundBrush");
            _NormalFgdBrush = (Brush)FindResource("UIThemeColorBrush");

            _TenBkgdBrush = (Brush)FindResource("10SecsProgressBackgroundBrush");
            _FiveBkgdBrush = (Brush)FindResource("5SecsProgressBackgroundBrush");
            _NormalBkgdBrush = (Brush)FindResource("UIThemeColorDKBrush");

            // Created once and reused; its interval is set each time it is started and adjusted on
            // each tick.
            _ClearProgressTimer = new DispatcherTimer();
            _ClearProgressTimer.Tick += ProcessClearProgress;

            // With the touch product setting, the back and forward buttons are hidden; Hidden
            // keeps their layout space.
            if (Access.Setting("/product/touch").Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                BackButton.Visibility = Visibility.Hidden;
                ForwardButton.Visibility = Visibility.Hidden;
            }
        }

        public string SwitcherIoName
        {
            get { return (string)GetValue(SwitcherIoNameProperty); }
            set { SetValue(SwitcherIoNameProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool ControlsMediaBin
        {
            get { return MediaBin != null; }
        }

        public IHasDeck MediaBin
        {
            get { return (IHasDeck)GetValue(MediaBinProperty); }
            set { SetValue(MediaBinProperty, value); }
        }
        /// <summary>
        /// Provides a source of timecode data
        /// </summary>
        public TimeCodeDisplay TimeCodeOverlord
        {
            get { return _TimeCodeOverlord; }
            set
            {
                // The old source is unsubscribed before the new one is subscribed, so only the
                // current source drives the bar. The new source is drawn at once, though that draw
                // may be deferred by the throttle.
                TimeCodeDisplay OldOverlord = _TimeCodeOverlord;
                _TimeCodeOverlord = value;
                if (OldOverlord != null)
                    OldOverlord.TimeChanged -= OnTimeChanged;
                if (_TimeCodeOverlord != null)
                {
                    _TimeCodeOverlord.TimeChanged += OnTimeChanged;
                    ProcessTimeChanged();
                }
            }
        }
        /// <summary>
        /// Called when play feedback transpires
        /// </summary>
        public void PlayChanged(object sender, FeedbackEventArgs e)
        {
            // Feedback may carry a bool or an int, where any nonzero int counts as true; any other
            // type leaves the button unchecked.
            bool value = false;
            if (e.Value.GetType() == typeof(bool))
            {
                value = (bool)e.Value;
            }
            else if (e.Value.GetType() == typeof(int))
            {
                value = (int)e.Value != 0;
            }
            
            // The Unchecked handler is detached while feedback sets the state; otherwise
            // PlayUnchecked would force the button straight back to checked.
            PlayButton.Unchecked -= PlayUnchecked;
            PlayButton.IsChecked = value;
            PlayButton.Unchecked += PlayUnchecked;
        }
        /// <summary>
        /// Called when stop feedback transpires
        /// </summary>
        public void StopChanged(object sender, FeedbackEventArgs e)
        {
            bool value = false;
            if (e.Value.GetType() == typeof(bool))
            {
                value = (bool)e.Value;
            }
            else if (e.Value.GetType() == typeof(int))
            {
                value = (int)e.Value != 0;
            }
            
            // Same detach-and-reattach pattern as PlayChanged, so stop feedback can uncheck
            // PlayButtonPlaying.
            PlayButtonPlaying.Unchecked -= PlayButtonPlayingUnchecked;
            PlayButtonPlaying.IsChecked = value;
            PlayButtonPlaying.Unchecked += PlayButtonPlayingUnchecked;
        }

        public void Cleanup()
        {
            // Releases the play and stop subscriptions held under the current prefix.
            if (!string.IsNullOrEmpty(SwitcherIoName))
                RemoveFromStates(SwitcherIoName);
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            // Subscribes only if not already attached to this prefix, compared case-insensitively.
            // A load that follows the property callback therefore does not add the handlers twice.
            if (!string.IsNullOrEmpty(SwitcherIoName) && !string.Equals(_AttachedToState, SwitcherIoName, StringComparison.OrdinalIgnoreCase))
                AttachToStates(SwitcherIoName);
        }
        /// <summary>
        /// Called when the timecode source changes its time
        /// </summary>
        private void OnTimeChanged(object sender, TimeDisplayChangedEventArgs args)
        {
            ProcessTimeChanged();
        }

        /// <summary>
        /// Returns false when there is no source or the update was deferred, and true once it was
        /// drawn; the defer timer stops on true or once there is no source.
        /// </summary>
        private bool ProcessTimeChanged(bool deferIfThrottled = true)
        {
            if (TimeCodeOverlord == null)
                return false;

            // Seconds elapsed past the source's minimum; for example, Seconds 25 and minimum 20
            // give 5.
            double progress = TimeCodeOverlord.Seconds - TimeCodeOverlord.CalculatedMinimum;

            // If we are updating more often than wanted then we can just delay, and process the update after a set delay
            if (_LastProgressUpdate + TimeSpan.FromMilliseconds(1000 / ProgressUpdatesPerSecond) > DateTime.Now && progress > 0)
            {
                // The first throttled change creates a timer that retries the draw every 62 ms.
                // Once a retry draws, or the source is gone, the timer is stopped and dropped. A
                // retry that is throttled again restarts the countdown through the else branch.
                if (_DeferProcessTimer == null)
                {
                    // create a timespan based upon how often we want to update progress
                    _DeferProcessTimer = new DispatcherTimer();
                    _DeferProcessTimer.Interval = TimeSpan.FromMilliseconds(1000 / ProgressUpdatesPerSecond);
                    _DeferProcessTimer.Tick += (object obj, EventArgs send) =>
                    {
                        if (TimeCodeOverlord == null || ProcessTimeChanged(false) == true)
                        {
                            _DeferProcessTimer.Stop();
                            _DeferProcessTimer = null;
                        }
                    };
                    _DeferProcessTimer.Start();
                   
                }
                else
                {
                    // Further throttled changes restart the countdown, so a burst of changes leads
                    // to one retry 62 ms after the latest of them.
                    _DeferProcessTimer.Stop();
                    _DeferProcessTimer.Start();
                }
                return false;
            }

            // Without output text or a positive maximum, the bar is hidden instantly. This path
            // still returns true, which ends a pending retry.
            if (string.IsNullOrEmpty(TimeCodeOverlord.OutputString) || TimeCodeOverlord.CalculatedMaximum <= 0)
                ProgressContainer.Opacity = 0;
            else
            {
                // A running or finished fade would keep overriding the opacity set below, so it is
                // removed first. Dropping the reference also marks that no fade is in progress.
                if (_FadeOffStoryboard != null)
                {
                    _FadeOffStoryboard.Remove();
                    _FadeOffStoryboard = null;
                }

                // incase there is no storyboard:
                ProgressContainer.Opacity = 1;

                // For example, progress 5 and maximum 20 give a ratio of 0.25, so the foreground
                // gets a quarter of the background's current width.
                double ratio = progress / TimeCodeOverlord.CalculatedMaximum;

                ProgressForeground.Width = ProgressBackground.ActualWidth * ratio;

                // The source's brush level picks the pair: ten seconds, five seconds, or otherwise
                // the theme's normal brushes.
                if (TimeCodeOverlord.TimecodeBrush == TimecodeBrush.TenSeconds)
                {
                    ProgressForeground.Background = _TenFgdBrush;
                    ProgressBackground.Background = _TenBkgdBrush;
                }
                else if (TimeCodeOverlord.TimecodeBrush == TimecodeBrush.FiveSeconds)
                {
                    ProgressForeground.Background = _FiveFgdBrush;
                    ProgressBackground.Background = _FiveBkgdBrush;
                }
                else // Normal
                {
                    ProgressForeground.Background = _NormalFgdBrush;
                    ProgressBackground.Background = _NormalBkgdBrush;
                }

                // Using some sort of minimum val here is nice because, when paused, this function
                // can transpire when the player is actually a few seconds ahead, and that makes
                // the progess section get stuck ahead of its background by some values. unintentionally.
                if (ProgressForeground.Width >= 1)
                    _LastProgressUpdate = DateTime.Now;

                // The timer is started only when idle. A running timer is not reset here; its next
                // tick reschedules itself from the latest recorded update.
                if (!_ClearProgressTimer.IsEnabled)
                {
                    _ClearProgressTimer.Interval = TimeSpan.FromSeconds(ClearProgressSeconds);
                    _ClearProgressTimer.Start();
                }
            }
            return true;
        }

        private void ProcessClearProgress(object sender, EventArgs args)
        {
            // Fades only when ClearProgressSeconds have passed since the last recorded update.
            // Otherwise it waits for the remainder; for example, an update 4 seconds ago sets the
            // next interval to 6 seconds.
            DateTime time = DateTime.Now;
            if (_LastProgressUpdate + TimeSpan.FromSeconds(ClearProgressSeconds) <= time)
            {
                // The storyboard is kept so that the next drawn update can remove it and show the
                // bar again. The timer then stops until a draw restarts it.
                _FadeOffStoryboard = this.FindResource("FadeOffProgress") as Storyboard;
                if (_FadeOffStoryboard != null)
                    _FadeOffStoryboard.Begin();

                _ClearProgressTimer.Stop();
            }
            else
            {
                _ClearProgressTimer.Interval = TimeSpan.FromSeconds(ClearProgressSeconds) - time.Subtract(_LastProgressUpdate);
            }
        }

        /// <summary>
        /// Marks the event handled only when a media bin exists; otherwise the event keeps routing.
        /// </summary>
        private void BackMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckPrevClip();
                e.Handled = true;
            }
        }

        private void ForwardMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckNextClip();
                e.Handled = true;
            }
        }

        private void PlayButtonPlayingMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckStop();
                e.Handled = true;
            }
        }

        private void PlayMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckPlay();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clicking the label toggles the deck: stop if PlayButton is checked, else play. An
        /// indeterminate (null) state counts as not playing.
        /// </summary>
        private void LabelMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ControlsMediaBin)
            {
                if (PlayButton.IsChecked.HasValue && PlayButton.IsChecked.Value)
                    MediaBin.DeckStop();
                else
                    MediaBin.DeckPlay();

                e.Handled = true;
            }
        }

        private void PlayClick(object sender, RoutedEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckPlay();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The user cannot uncheck the button by clicking; only feedback, with this handler
        /// detached, changes it to false.
        /// </summary>
        private void PlayUnchecked(object sender, RoutedEventArgs e)
        {
            // lets not let the user clean this up
            PlayButton.IsChecked = true;
        }

        private void PlayButtonPlayingUnchecked(object sender, RoutedEventArgs e)
        {
            // lets not let the user clean this up
            PlayButtonPlaying.IsChecked = true;
        }

        private void PlayButtonPlayingClick(object sender, RoutedEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckStop();
                e.Handled = true;
            }
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckPrevClip();
                e.Handled = true;
            }
        }

        private void ForwardClick(object sender, RoutedEventArgs e)
        {
            if (ControlsMediaBin)
            {
                MediaBin.DeckNextClip();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Static callback shared by all instances. It ignores objects that are not an IsoDeck,
        /// unsubscribes the old prefix, then subscribes the new one; empty names are skipped on
        /// either side.
        /// </summary>
        private static void SwitcherIoNameChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            string newIo = e.NewValue as string;
            string oldIo = e.OldValue as string;
            IsoDeck deck = o as IsoDeck;
            if (deck is null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(oldIo))
                deck.RemoveFromStates(oldIo);
            if (!string.IsNullOrEmpty(newIo))
                deck.AttachToStates(newIo);
        }

        /// <summary>
        /// Design mode is skipped. The prefix is lowercased into state names; for example, "Iso1"
        /// subscribes PlayChanged to "iso1_play" and StopChanged to "iso1_stop".
        /// </summary>
        private void AttachToStates(string prefix)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            string prefixLower = prefix.ToLower();
            string playState = prefixLower + "_play";
            string stopState = prefixLower + "_stop";

            Shortcuts.Shortcuts shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.AttachToStateChange(playState, PlayChanged);
            shortcuts.AttachToStateChange(stopState, StopChanged);

            _AttachedToState = prefixLower;
        }

        /// <summary>
        /// Builds the same lowercased names as AttachToStates so the same handlers are removed. It
        /// clears _AttachedToState whatever prefix that field held.
        /// </summary>
        private void RemoveFromStates(string oldPrefix)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            string prefixLower = oldPrefix.ToLower();
            string playState = prefixLower + "_play";
            string stopState = prefixLower + "_stop";

            Shortcuts.Shortcuts shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.RemoveFromStateChange(playState, PlayChanged);
            shortcuts.RemoveFromStateChange(stopState, StopChanged);

            _AttachedToState = null;
        }
    }
}
