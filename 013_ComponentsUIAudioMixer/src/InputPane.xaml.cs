/*
 * A WPF control for one mixer input stream, showing its fader and VU meter and its solo, mute,
 * talk and talkback buttons. Apart from solo, which is toggled here, the handlers forward the
 * bound Input's current value to the macro system. Each shortcut name is built from
 * Input.ShortcutsPrefix plus a suffix. Feature settings read in the constructor widen the fader
 * and hide a logo. Once the control is loaded, IP sources are subscribed to changes of their
 * greyed display name. RenderVus pushes the current fader level into the fader control and returns
 * that control's render result.
 */
using Components.UI.Shortcuts;
using FrameWork.Versions.CLR;
using Components.UI.Macros;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Concurrent;
using Components.UI.Switcher;
using System.Drawing;
using System.Windows.Media.Animation;
using Components.UI.Services;
using FrameWork.Communication3.CLR;



namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Interaction logic for InputPane.xaml
    /// </summary>
    public partial class InputPane : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Input must be set before Loaded fires, because InputPane_Loaded and every handler
        /// dereference it without a null check.
        /// </summary>
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register("Input", typeof(InputStream), typeof(InputPane));

        public InputStream Input
        {
            get { return (InputStream)this.GetValue(InputProperty); }
            set { this.SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Defaults to 64; the constructor raises it to 92 when the wide fader feature is on.
        /// </summary>
        public static readonly DependencyProperty InputFaderWidthProperty = DependencyProperty.Register("InputFaderWidth", typeof(int), typeof(InputPane), new PropertyMetadata(64));

        public double FaderActualHeight
        {
            get { return Fader.ActualHeight; }
        }

        public int InputFaderWidth
        {
            get { return (int)GetValue(InputFaderWidthProperty); }
            set { SetValue(InputFaderWidthProperty, value); }
        }

        System.Windows.Media.Brush DefaultLabelBrush;
        System.Windows.Media.Brush GraniteGrey;

        public InputPane()
        {
            InitializeComponent();

            // This check ignores case, but the one below does not, so a setting of "True" works
            // here and not there.
            if (Access.Setting("/features/wide_mixer_faders").Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                this.InputFaderWidth = 92;
            }

            if (Access.Setting("/features/live_call_connect").Equals("true"))
            {
                this.SkypeLogo.Visibility = Visibility.Collapsed;
            }

            DefaultLabelBrush = this.Label.Foreground;
            this.GraniteGrey = new BrushConverter().ConvertFromString("#FF676767") as System.Windows.Media.Brush;

            Loaded += InputPane_Loaded;
        }

        private void InputPane_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Input.IsIpSource)
            {
                // Unsubscribing first keeps the handler attached only once if Loaded fires again,
                // for example after the control is removed and re-added to the visual tree.
                this.Input.DisplayNameGreyedChanged -= OnDisplayNameGredChanged;
                this.Input.DisplayNameGreyedChanged += OnDisplayNameGredChanged;
                // Applies the current state at once instead of waiting for the first change event.
                ProcessInputStreamDisplayName();
            }
        } 

               

        protected void OnGearClicked(object sender, RoutedEventArgs args)
        {
            // PlacementTarget is null when the sender is not a FrameworkElement.
            AudioConfigRequestEventArgs eventArgs = new AudioConfigRequestEventArgs()
            {
                PlacementTarget = sender as FrameworkElement,
                AudioStream = this.Input
            };

            this.Input.TriggerConfigRequest(eventArgs);
        }

        public int RenderVus()
        {
            // The level is synced before UpdateRender so that this render pass uses the current
            // fader value.
            this.Fader.SyncGrayscaleVuRender(this.Input.FaderLevelDb);
            return this.Fader.UpdateRender();
        }

        void OnSoloClicked(object sender, RoutedEventArgs e)
        {
            // This sends the solo state as it was before the toggle below.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.Input.ShortcutsPrefix + "_solo", this.Input.Solo);

            //Check to see if we are holding down the Control key
            bool useMultiSelect = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            //We have to send the control key state prior to sending the solo state to inform the C4 whether we are trying to
            //batch set the solo state or not.
            this.Input.MultiselectActive = useMultiSelect;
            this.Input.Solo = !this.Input.Solo;

            //If we are holding down the Control key we send the audiomixer_solo shortcut with this input's id
            if (useMultiSelect)
            {
                // With Ctrl held, the shortcut carries the input's id instead of its solo state.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("audiomixer_solo", this.Input.Id);
            }
            else
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.Input.ShortcutsPrefix + "_solo", this.Input.Solo);
            }
        }

        void OnMuteClicked(object sender, RoutedEventArgs e)
        {
            // Mute is not toggled here; the current Input.Mute value is sent as it is.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.Input.ShortcutsPrefix + "_mute", this.Input.Mute);
        }

        /// <summary>
        /// Below 200 height units the solo_talk element collapses; for example, 180 collapses it
        /// and 200 shows it.
        /// </summary>
        protected void OnSizeChanged(object sender, SizeChangedEventArgs e)

        {   if (this.ActualHeight < 200)
            {
                this.solo_talk.Visibility = System.Windows.Visibility.Collapsed; ;
            }
            else
            {
                this.solo_talk.Visibility = System.Windows.Visibility.Visible;
            }
        }

        void OnDisplayNameGredChanged(object o, System.EventArgs e)
        {
            ProcessInputStreamDisplayName();
        }

        void ProcessInputStreamDisplayName()
        {   
            bool myreturn = this.Input.DisplayNameGreyed;
        }

        private void OnVolumeChanged(object sender, DpEventArgs e)
        {
            // The fader level in dB is sent whichever property the event args name.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.Input.ShortcutsPrefix + "_volume", this.Input.FaderLevelDb);
        }

        void OnTalkbackClicked(object sender, RoutedEventArgs e)
        {
            // Sends the current talkback flag under the prefix plus "_skype_talkback".
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.Input.ShortcutsPrefix + "_skype_talkback", this.Input.SkypeTalkback);
        }

        void OnTalkClicked(object sender, RoutedEventArgs e)
        {
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.Input.ShortcutsPrefix + "_talk", this.Input.Talk);
        }

    }

}
