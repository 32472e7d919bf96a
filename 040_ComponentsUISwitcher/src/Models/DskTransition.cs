/*
 * Holds the transition settings of a DskModel, namely effect file, source, speed, duration,
 * direction and ping-pong, as WPF properties, and reports edits through the Changed event. Most
 * setters and property callbacks funnel into OnChange, which recomputes PlaybackDuration and
 * raises Changed unless the model is loading or nobody listens. Such skipped changes are
 * remembered, so PropagateChange can raise them later. When the model has a shortcuts service, the
 * effect, reverse, ping-pong and source selections are mirrored into its state.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Framework.UI;

namespace Components.UI.Switcher.Models
{
    internal class DskTransition : FrameworkElement, Interfaces.Models.ITransition
    {
        /// <summary>
        /// The default speed is taken from the Seconds default of SpeedComboControl, so both start
        /// equal; changes go through OnChange.
        /// </summary>
        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(double), typeof(DskTransition), new PropertyMetadata(VideoControls.SpeedComboControl.SecondsProperty.DefaultMetadata.DefaultValue, new PropertyChangedCallback(DP_SpeedChanged)));
        public static readonly DependencyProperty ReverseProperty = DependencyProperty.Register("Reverse", typeof(bool), typeof(DskTransition), new PropertyMetadata(new PropertyChangedCallback(DP_ReverseChanged)));
        public static readonly DependencyProperty PingPongProperty = DependencyProperty.Register("PingPong", typeof(bool), typeof(DskTransition), new PropertyMetadata(new PropertyChangedCallback(DP_PingPongChanged)));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(double), typeof(DskTransition), new PropertyMetadata(1.0));
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(DskTransition));
        /// <summary>
        /// The default "Fade" is also the name shown whenever EffectPath resolves to a fade.
        /// </summary>
        public static readonly DependencyProperty EffectNameProperty = DependencyProperty.Register("EffectName", typeof(string), typeof(DskTransition), new PropertyMetadata("Fade"));
        public static readonly DependencyProperty PlaybackDurationProperty = DependencyProperty.Register("PlaybackDuration", typeof(double), typeof(DskTransition), new PropertyMetadata(1.0));

        private string _effectPath;
        public DskTransition(DskModel dsk)
        {
            Dsk = dsk;
        }

        public event EventHandler<Interfaces.Models.TransitionChangeEventArgs> Changed;

        public DskModel Dsk
        {
            get; private set;
        }

        public string EffectPath
        {
            get
            {
                return _effectPath;
            }
            protected internal set
            {
                // Resolves the path through IoPathUtilities.FindFilePathAmongDrives and keeps the
                // given value when that returns null.
                value = IoPathUtilities.FindFilePathAmongDrives(value) ?? value;

                if(Dsk.ShortcutsService != null)
                {
                    // The effect counts as a fade when the path is empty, has no file name (for
                    // example it ends in a separator), or its base name is exactly "Fade"; a path
                    // ending in Wipe.xml gives EffectName "Wipe" and the non-fade shortcut state.
                    bool fade = string.IsNullOrEmpty(value) || string.IsNullOrEmpty(System.IO.Path.GetFileName(value)) || System.IO.Path.GetFileNameWithoutExtension(value).Equals("Fade");
                    this.EffectName = fade ? (string)EffectNameProperty.DefaultMetadata.DefaultValue : System.IO.Path.GetFileNameWithoutExtension(value);
                    Dsk.ShortcutsService.UpdateState(Dsk, "select_fade", fade, true);
                    Dsk.ShortcutsService.UpdateState(Dsk, "select_saved_nonfade_transition", !fade, true);
                }
                // Shortcut state above is refreshed even for an unchanged path; only a real change
                // marks the change unhandled and calls OnChange.
                if (_effectPath == value)
                    return;
                _handledChange = false;
                _effectPath = value;
                OnChange();
            }
        }

        public string EffectName
        {
            get
            {
                return (string)GetValue(EffectNameProperty);
            }
            set
            {
                SetValue(EffectNameProperty, value);
            }
        }

        public string AudioPathFwd
        {
            get { return _audiopathfwd; }
            protected internal set 
            { _audiopathfwd = value; }
        }

        public string AudioPathRev
        {
            get { return _audiopathrev; }
            protected internal set { _audiopathrev = value; }
        }

        public double Duration
        {
            get
            {
                return (double)GetValue(DurationProperty);
            }
            set
            {
                SetValue(DurationProperty, value);
            }
        }

        public double PlaybackDuration
        {
            get
            {
                return (double)GetValue(PlaybackDurationProperty);
            }
            set
            {
                SetValue(PlaybackDurationProperty, value);
            }
        }

        public double Speed
        {
            get
            {
                return (double)GetValue(SpeedProperty);
            }
            set
            {
                SetValue(SpeedProperty, value);
            }
        }

        /// <summary>
        /// Interface callers get Speed scaled by Duration; for example, Speed 0.5 and Duration 2
        /// give 1.0.
        /// </summary>
        double Interfaces.Models.ITransition.Speed => this.Speed * this.Duration;

        private int _sourceIndex = -1;
        public int SourceIndex
        {
            get
            {
                return _sourceIndex;
            }
            // Calls OnChange on every assignment, even when the index is unchanged.
            set
            {
                _sourceIndex = value;
                OnChange();
            }
        }

        public string SourceName { get; protected internal set; }

        public bool Reverse
        {
            get
            {
                return (bool)GetValue(ReverseProperty);
            }
            set
            {
                SetValue(ReverseProperty, value);
            }
        }

        public bool PingPong
        {
            get
            {
                return (bool)GetValue(PingPongProperty);
            }
            set
            {
                SetValue(PingPongProperty, value);
            }
        }

        private static void DP_SourceIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DskTransition).OnChange();
        }

        private static void DP_SpeedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DskTransition).OnChange();
        }

        /// <summary>
        /// Suspends the model's changes while the shortcut state and OnChange run, and resumes them
        /// in finally even if either throws.
        /// </summary>
        private static void DP_ReverseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as DskTransition;
            s.Dsk.SuspendChanges();
            try {
                if (s.Dsk.ShortcutsService != null)
                {
                    s.Dsk.ShortcutsService.UpdateState(s.Dsk, "toggle_reverse", (bool)e.NewValue, false);
                }
                s.OnChange();
            } finally { s.Dsk.ResumeChanges(); }
        }

        /// <summary>
        /// Follows the same pattern as Reverse, mirrored into the toggle_autoreverse state.
        /// </summary>
        private static void DP_PingPongChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as DskTransition;
            s.Dsk.SuspendChanges();
            try
            {
                if (s.Dsk.ShortcutsService != null)
                {
                    s.Dsk.ShortcutsService.UpdateState(s.Dsk, "toggle_autoreverse", (bool)e.NewValue, false);
                }
                s.OnChange();
            } finally { s.Dsk.ResumeChanges(); }
        }

        public bool IsLoading
        {
            get
            {
                return (bool)GetValue(IsLoadingProperty);
            }
            set
            {
                SetValue(IsLoadingProperty, value);
            }
        }

        /// <summary>
        /// False when the last change could not be raised (model loading or no subscribers) or a
        /// new effect path is pending; PropagateChange uses it to retry.
        /// </summary>
        bool _handledChange = false;
        private string _audiopathfwd;
        private string _audiopathrev;

        /// <summary>
        /// Re-raises a change only if one is outstanding and Switcher.bFinishedLoading is set, so
        /// repeated calls do nothing after a successful raise.
        /// </summary>
        public void PropagateChange()
        {
            if (_handledChange == false && Switcher.bFinishedLoading)
                OnChange();
        }

        protected internal void OnChange()
        {
            // A skipped change leaves _handledChange false, so PropagateChange can deliver it
            // later.
            if (Dsk.IsLoading || Changed == null)
            {
                _handledChange = false;
                return;
            }
            // Updated only when both inputs are numbers, otherwise the previous value is kept; for
            // example, Duration 2 and Speed 0.75 give 1.5.
            if(!double.IsNaN(this.Duration) && !double.IsNaN(this.Speed))
                this.PlaybackDuration = this.Duration * this.Speed;
            Changed(this, new Interfaces.Models.TransitionChangeEventArgs(this, Dsk));
            _handledChange = true;
        }

        /// <summary>
        /// Only mirrors the source name and column into the shortcuts service when one exists;
        /// SourceName and SourceIndex are left as they are.
        /// </summary>
        internal void SetSourceInternalName(string sourceName, int colIndex)
        {
            if (Dsk.ShortcutsService != null)
            {
                Dsk.ShortcutsService.UpdateState(Dsk, "select_named_input", sourceName, false);
                Dsk.ShortcutsService.UpdateState(Dsk, "select", colIndex, false);
            }
        }
    }
}
