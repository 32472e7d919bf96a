/*
 * Models a DskModel's TBar as a WPF element whose dependency properties hold the position and take
 * state, and which raises take, auto-take, position and rehearsal events for listeners. The
 * Position and IsTaking callbacks keep ShowProgressIndicator in step, and the end of a take
 * applies any transition the owning DskModel has put on hold. A rehearsal auto-take hooks Alt key
 * release on the main window so that releasing Alt ends the rehearsal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.UI.Switcher.Interfaces.Models;

namespace Components.UI.Switcher.Models
{
    internal class DskTBar : FrameworkElement, ITBar
    {
        /// <summary>
        /// Changing IsTaking recomputes ShowProgressIndicator and, when a take ends, applies any
        /// transition the DskModel put on hold.
        /// </summary>
        public static DependencyProperty IsTakingProperty = DependencyProperty.Register("IsTaking", typeof(bool), typeof(DskTBar), new PropertyMetadata(new PropertyChangedCallback(DP_IsTakingChanged)));
        static void DP_IsTakingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DskTBar tbar = d as DskTBar;
            // The indicator shows only mid-travel and not while taking: Position 0.5 with taking
            // turning false gives true, while Position 0 or 1 gives false either way.
            tbar.SetValue(ShowProgressIndicatorProperty, tbar.Position > 0 && tbar.Position < 1 && !(bool)e.NewValue);
            // The hold flag is cleared first, so a later end of take does not repeat the update
            // unless the flag is set again; the finally makes sure changes resume even if
            // UpdateTransition throws.
            if ((bool)e.NewValue == false && tbar.Dsk._isTransitionOnHold)
            {
                tbar.Dsk._isTransitionOnHold = false;
                tbar.Dsk.SuspendChanges();
                try
                {
                    tbar.Dsk.UpdateTransition(tbar.Dsk.PresetIndex, false);
                }
                finally
                {
                    tbar.Dsk.ResumeChanges();
                }
            }
        }

        private bool _isReverse;
        public event EventHandler StatusChanged;
        public event EventHandler<TBarEventArgs> TakePushed;
        public event EventHandler<TBarEventArgs> AutoTakePushed;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler RehearsalStopped;

        protected internal DskTBar(DskModel dsk)
        {
            Dsk = dsk;
        }

        /// <summary>
        /// Keeps AltUp from being attached to the main window more than once; StopRehearsal resets
        /// it.
        /// </summary>
        private bool _keyupAttached;

        public DskModel Dsk
        {
            get; private set;
        }

        public bool HasTaken
        {
            get
            {
                return (bool)this.GetValue(HasTakenProperty);
            }
            set
            {
                SetValue(HasTakenProperty, value);
            }
        }

        public bool IsTaking
        {
            get
            {
                return (bool)this.GetValue(IsTakingProperty);
            }
            set
            {
                SetValue(IsTakingProperty, value);
            }
        }

        public bool IsReverse { get => _isReverse; set => _isReverse = value; }

        public double Position
        {
            get
            {
                return (double)this.GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }
        /// <summary>
        /// Applies the same indicator rule as the IsTaking callback, using the new position and the
        /// current IsTaking, then reports the old and new values to PositionChanged subscribers.
        /// </summary>
        static void DP_PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DskTBar tbar = d as DskTBar;
            tbar.SetValue(ShowProgressIndicatorProperty, (double)e.NewValue > 0 && (double)e.NewValue < 1 && !tbar.IsTaking);
            PositionChangedEventArgs args = new PositionChangedEventArgs((double)e.OldValue, (double)e.NewValue);
            if (tbar.PositionChanged != null)
                tbar.PositionChanged(tbar, args);
        }

        protected virtual void OnStatusChanged()
        {
            if (StatusChanged == null) return;
            StatusChanged(this, new EventArgs());
        }

        protected virtual void OnTakePushed(bool createdByDelegate = false, bool? dir_value = null)
        {
            if (TakePushed == null) return;
            TakePushed(this, new TBarEventArgs(this, Dsk) { CreatedByDelegate = createdByDelegate, DirectionalValue = dir_value });
        }

        /// <summary>
        /// With no AutoTakePushed subscribers it returns before hooking the key handler, so
        /// Alt-release tracking starts only when someone listens.
        /// </summary>
        protected virtual void OnAutoTakePushed(bool rehearsal, bool createdByDelegate = false, bool? dir_value = null, double? transition_speed = null)
        {
            if (AutoTakePushed == null) return;

            // The first rehearsal hooks Alt release on the main window; later rehearsals skip
            // re-adding while the handler is still attached.
            if(rehearsal && !_keyupAttached)
            {
                Keyboard.AddKeyUpHandler(Application.Current.MainWindow, AltUp);
                _keyupAttached = true;
            }

            AutoTakePushed(this, new TBarEventArgs(this, Dsk) { Rehearsal = rehearsal, CreatedByDelegate = createdByDelegate, DirectionalValue = dir_value, TransitionSpeed = transition_speed });
        }

        protected internal void Take(bool createdByDelegate = false, bool? dir_value = null)
        {
            OnTakePushed(createdByDelegate, dir_value);
        }

        /// <summary>
        /// Unhooks the key handler and clears the flag so the next rehearsal hooks it again, then
        /// notifies RehearsalStopped listeners.
        /// </summary>
        private void StopRehearsal()
        {
            Keyboard.RemoveKeyUpHandler(Application.Current.MainWindow, AltUp);
            _keyupAttached = false;

            RehearsalStopped?.Invoke(this, new EventArgs());
        }

        private void AltUp(object sender, KeyEventArgs e)
        {
            // WPF reports a released Alt as Key.System with the actual key in SystemKey, so both
            // checks are needed.
            if(e.Key == Key.System)
            {
                if(e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    StopRehearsal();
                }
            }
        }

        /// <summary>
        /// A rehearsal value of true also starts Alt-release tracking through OnAutoTakePushed.
        /// </summary>
        protected internal void TakeAuto(bool rehearsal, bool createdByDelegate = false, bool? dir_value = null, double? transition_speed = null)
        {
            OnAutoTakePushed(rehearsal, createdByDelegate, dir_value, transition_speed);
        }

        /// <summary>
        /// The Position callback keeps ShowProgressIndicator current; HasTaken has no callback and
        /// only stores its value.
        /// </summary>
        public static DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(double), typeof(DskTBar), new PropertyMetadata(new PropertyChangedCallback(DP_PositionChanged)));
        public static DependencyProperty HasTakenProperty = DependencyProperty.Register("HasTaken", typeof(bool), typeof(DskTBar));
        /// <summary>
        /// Set by the Position and IsTaking callbacks from the current position and take state.
        /// </summary>
        public static readonly DependencyProperty ShowProgressIndicatorProperty = DependencyProperty.Register("ShowProgressIndicator", typeof(bool), typeof(DskTBar));
    }
}
