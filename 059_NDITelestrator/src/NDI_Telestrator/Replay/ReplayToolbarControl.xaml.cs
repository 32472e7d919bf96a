/*
 * A WPF replay toolbar that turns button clicks and shuttle-slider movement into XML shortcut
 * messages. Each message is a shortcuts root holding one shortcut element with a name and
 * sometimes a value, and it is queued through ShortcutClient.AddSendMsg. If ShortcutClient is
 * null, the message is dropped. ActiveOutput chooses the name prefix: 0 gives prev, dsk1 or out1,
 * and any other value gives prog, dsk2 or out2. While the shuttle thumb is dragged, a timer
 * resends its value. On release the slider is animated back to zero with sending suppressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;

namespace NDI_Telestrator.Replay
{
    /// <summary>
    /// Interaction logic for ReplayToolbarControl.xaml
    /// </summary>
    public partial class ReplayToolbarControl : UserControl
    {
        /// <summary>
        /// Created on first use by StartJogTimer. It keeps jogging while the thumb is held still,
        /// because a stationary thumb raises no ValueChanged events.
        /// </summary>
        private DispatcherTimer _jogTimer;
        /// <summary>
        /// Set true on mouse release or capture loss and cleared on the next capture. It stops
        /// ValueChanged from sending jogs for code-driven changes such as the return-to-zero
        /// animation.
        /// </summary>
        private bool _ignoreUpdate = false;

        /// <summary>
        /// Receiver for every outgoing message. The default is null, which silently disables
        /// sending.
        /// </summary>
        public static readonly DependencyProperty ShortcutClientProperty = DependencyProperty.Register(
            "ShortcutClient",
            typeof(ShortcutClient),
            typeof(ReplayToolbarControl),
            new UIPropertyMetadata(null));

        public ShortcutClient ShortcutClient
        {
            get { return (ShortcutClient)GetValue(ShortcutClientProperty); }
            set { SetValue(ShortcutClientProperty, value); }
        }

        /// <summary>
        /// Selects the output the toolbar targets. The default 0 maps to the preview and
        /// first-output names.
        /// </summary>
        public static readonly DependencyProperty ActiveOutputProperty = DependencyProperty.Register(
            "ActiveOutput",
            typeof(int),
            typeof(ReplayToolbarControl),
            new UIPropertyMetadata(0));

        public int ActiveOutput
        {
            get { return (int)GetValue(ActiveOutputProperty); }
            set { SetValue(ActiveOutputProperty, value); }
        }

        public ReplayToolbarControl()
        {
            InitializeComponent();
        }

        private void OnReplaySliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider me = sender as Slider;
            if (me == null || _ignoreUpdate)
            {
                return;
            }

            // The template track is needed to ask whether the thumb is being dragged. Without it,
            // no jog is sent.
            Track slider = me.Template.FindName("PART_Track", me) as Track;
            if (slider == null || slider.Thumb == null)
            {
                return;
            }

            // Every accepted change sends one jog immediately and (re)starts the repeat timer.
            Jog(me.Value);
            StartJogTimer();

            // A change made without dragging, such as a track click, stops the timer straight
            // away, so only that single jog goes out.
            if (!slider.Thumb.IsDragging && _jogTimer != null)
            {
                _jogTimer.Stop();
            }
        }

        private void OnDispatchTimerTick(object sender, EventArgs e)
        {
            // Resends the current offset every 100 ms, so holding the thumb at, say, 0.5 keeps
            // jogging at that rate.
            double offset = ReplayShuttleSlider.Value;
            Jog(offset);
        }

        private void OnReplayShuttleSliderPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_jogTimer != null)
            {
                _jogTimer.Stop();
            }

            _ignoreUpdate = true;
        }

        private void OnReplayShuttleSliderGotMouseCapture(object sender, MouseEventArgs e)
        {
            _ignoreUpdate = false;
        }

        private void OnReplayShuttleSliderLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (_jogTimer != null)
            {
                _jogTimer.Stop();
            }

            _ignoreUpdate = true;

            // Animate to slider zero position
            Duration duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            // Runs a 300 ms animation from the current value down to 0. FillBehavior.Stop releases
            // the property when the animation ends, and the local value of 0 set next is then what
            // remains.
            ReplayShuttleSlider.BeginAnimation(Slider.ValueProperty,
                new System.Windows.Media.Animation.DoubleAnimation(
                    ReplayShuttleSlider.Value,
                    0,
                    duration,
                    System.Windows.Media.Animation.FillBehavior.Stop));

            ReplayShuttleSlider.Value = 0;
        }

        private void OnReplayMoveClipPositionClicked(object sender, RoutedEventArgs e)
        {
            Button me = sender as Button;
            if (me == null)
            {
                return;
            }

            // The button's Tag must hold a number string, parsed with the current culture; a null
            // or non-numeric Tag throws.
            double offset = double.Parse(me.Tag.ToString());
            SetClipPosition(offset);
        }

        private void OnPlayToggleClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton me = sender as ToggleButton;
            if (me == null)
            {
                return;
            }

            string target = (ActiveOutput == 0) ? "prev" : "prog";
            // A null IsChecked counts as play. For example, ActiveOutput 1 with the button checked
            // gives "prog_play".
            string state = (me.IsChecked ?? true) ? "play" : "stop";
            string buttonName = string.Format("{0}_{1}", target, state);

            XElement root = new XElement("shortcuts");

            root.Add(
                new XElement("shortcut",
                    new XAttribute("name", buttonName)
                )
            );

            if (this.ShortcutClient != null)
            {
                this.ShortcutClient.AddSendMsg(root.ToString());
            }
        }

        private void OnDskToggleButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleButton me = sender as ToggleButton;
            if (me == null)
            {
                return;
            }

            // The toggle's state is ignored; every click sends a take for dsk1 or dsk2.
            string target = (ActiveOutput == 0) ? "dsk1" : "dsk2";
            string state = "take";
            string buttonName = string.Format("{0}_{1}", target, state);

            XElement root = new XElement("shortcuts");

            root.Add(
                new XElement("shortcut",
                    new XAttribute("name", buttonName)
                )
            );

            if (this.ShortcutClient != null)
            {
                this.ShortcutClient.AddSendMsg(root.ToString());
            }
        }


        private void Jog(double offset)
        {
            string target = (ActiveOutput == 0) ? "prev" : "prog";
            string state = "jog";
            string buttonName = string.Format("{0}_{1}", target, state);

            XElement root = new XElement("shortcuts");

            // With ActiveOutput 0 and offset -0.5, this builds a shortcut element named "prev_jog"
            // with value "-0.5". XAttribute writes the double in XML invariant form.
            root.Add(
               new XElement("shortcut",
                   new XAttribute("name", buttonName), 
                   new XAttribute("value", offset)
                )
            );

            if (this.ShortcutClient != null)
            {
                this.ShortcutClient.AddSendMsg(root.ToString());
            }
        }

        /// <summary>
        /// Safe to call repeatedly: Tick is wired only when the timer is created, and later calls
        /// just reset the interval and restart it.
        /// </summary>
        public void StartJogTimer()
        {
            if (_jogTimer == null)
            {
                _jogTimer = new DispatcherTimer();
                _jogTimer.Tick += this.OnDispatchTimerTick;
            }

            _jogTimer.Interval = TimeSpan.FromMilliseconds(100);
            _jogTimer.Start();
        }

        private void SetClipPosition(double value)
        {
            // The fixed buttons use the out1 or out2 names with a jog suffix, carrying the Tag
            // offset as the value.
            string target = (ActiveOutput == 0) ? "out1" : "out2";
            string state = "jog";
            string buttonName = string.Format("{0}_{1}", target, state);

            XElement root = new XElement("shortcuts");

            root.Add(
               new XElement("shortcut",
                   new XAttribute("name", buttonName),
                   new XAttribute("value", value)
                )
            );

            if (this.ShortcutClient != null)
            {
                this.ShortcutClient.AddSendMsg(root.ToString());
            }
        }
    }
}
