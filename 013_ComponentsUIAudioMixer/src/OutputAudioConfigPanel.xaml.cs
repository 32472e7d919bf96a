/*
 * A WPF panel that configures one output stream. Setting AudioStream rebinds LayoutRoot's
 * DataContext to the new stream. It also decides, from two feature settings and the stream id,
 * whether the external output routing section is shown. User choices of routing source, routing
 * format and AGC are sent to macros as shortcuts named from the stream id, while compressor and EQ
 * changes tick their own enable checkboxes. The close button raises RequestClose to its
 * subscribers.
 */
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using FrameWork.Versions.CLR;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.AudioMixer
{
    /// <summary> 
    /// Interaction logic for OutputAudioConfigPanel.xaml
    /// </summary> 
    public partial class OutputAudioConfigPanel : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// OnAudioMixerChanged is empty, so setting AudioMixer only stores the value.
        /// </summary>
        public static readonly DependencyProperty AudioMixerProperty = DependencyProperty.Register("AudioMixer", typeof(AudioMixer4), typeof(OutputAudioConfigPanel), new PropertyMetadata(null, OnAudioMixerChanged));

        public static readonly DependencyProperty AudioStreamProperty = DependencyProperty.Register("AudioStream", typeof(OutputStream), typeof(OutputAudioConfigPanel), new PropertyMetadata(null, OnAudioStreamChanged));

        public static readonly DependencyProperty OutputSourceControllerProperty = DependencyProperty.Register("OutputSourceController", typeof(ExternalOutputSourceController), typeof(OutputAudioConfigPanel), new UIPropertyMetadata(null));

        public AudioMixer4 AudioMixer
        {
            get { return (AudioMixer4)GetValue(AudioMixerProperty); }
            set { SetValue(AudioMixerProperty, value); }
        }

        public OutputStream AudioStream
        {
            get { return (OutputStream)GetValue(AudioStreamProperty); }
            set { SetValue(AudioStreamProperty, value); }
        }

        public ExternalOutputSourceController OutputSourceController
        {
            get { return (ExternalOutputSourceController)GetValue(OutputSourceControllerProperty); }
            set { SetValue(OutputSourceControllerProperty, value); }
        }

        #endregion DependencyProperties

        /// <summary>
        /// Inside this callback AudioStream already returns the new value. Example: with the
        /// feature on and the all-outputs setting off, id "master" or "aux1" shows routing, "aux2"
        /// hides it, and "Master" also hides it because the comparison is case-sensitive.
        /// </summary>
        public static void OnAudioStreamChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            OutputAudioConfigPanel panel = sender as OutputAudioConfigPanel;

            if (panel == null) return;

            bool featureEnabled = (Access.Setting("/features/audio_outputs_out_to_ext").Equals("true"));
            bool isFeatureTargetAll = (Access.Setting("/features/audio_outputs_out_to_ext_all_outputs").Equals("true"));

            // A null new stream matches no stream id, so only the all outputs setting can show routing.
            bool showOutputRouting = featureEnabled && (isFeatureTargetAll || panel.AudioStream?.Id == "master" || panel.AudioStream?.Id == "aux1");

            panel.ExtOutputContainer.Visibility = showOutputRouting ? Visibility.Visible : Visibility.Collapsed;

            // LayoutRoot's bindings follow the new stream, and a null stream clears its
            // DataContext.
            panel.LayoutRoot.DataContext = args.NewValue;
        }

        public static void OnAudioMixerChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
        }

        public event EventHandler RequestClose;

        #region Constructor 

        public OutputAudioConfigPanel()
        {
            InitializeComponent();

            // AudioStream still has its default null here, so the real DataContext arrives later
            // through OnAudioStreamChanged.
            this.LayoutRoot.DataContext = this.AudioStream;

            // This shows the container whenever the feature is on, whatever the stream;
            // OnAudioStreamChanged later replaces it with the stream-specific rule.
            if (Access.Setting("/features/audio_outputs_out_to_ext").Equals("true"))
            {
                this.ExtOutputContainer.Visibility = Visibility.Visible;
            }
        }

        #endregion Constructor 

        #region Event Handlers
     
        void OnCompDeltaChanged(object sender, EventArgs e)
        {
            // Any compressor adjustment ticks the enable checkbox, so an adjusted compressor ends
            // up enabled.
            this.CompressorEnabledCheckbox.IsChecked = true;
        }

        void OnEqDeltaChanged(object sender, EventArgs e)
        {
            // Likewise, any EQ adjustment ticks the EQ enable checkbox.
            this.EqEnabledCheckbox.IsChecked = true;
        }

        void OnNoiseGateDeltaChanged(object sender, EventArgs e)
        {
        }

        private void OnThresholdChanged(object sender, EventArgs e)
        {

        }
        
        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            if (this.RequestClose != null)
            {
                // The close button is passed as sender, not the panel.
                this.RequestClose.Invoke(sender, EventArgs.Empty);
            }
        }

        void OnAudioRoutingSourceChangedByUser(object sender, EventArgs e)
        {
            ComboBox combo = sender as ComboBox;

            // With no selection, nothing is sent.
            if (combo == null || combo.SelectedItem == null)
                return;

            var externalInputModel = combo.SelectedItem as ExternalInputModel;
            
            // A selected item that is not an ExternalInputModel, such as a placeholder entry,
            // sends "None" as the destination.
            string name = "None";

            if (externalInputModel != null)
            {
                name = externalInputModel.Name;
            }

            // The id is lowercased, so "Master" produces the shortcut "master_audio_destination".
            var prefix = this.AudioStream.Id.ToLower();

            var shortcutName = $"{prefix}_audio_destination";

            var eventArgs = new ShortcutEventArgs();

            eventArgs.SetValue("destination_name", name);

            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutName, eventArgs);
            
        }

        void OnAudioRoutingFormatChangedByUser(object sender, EventArgs e)
        {
            ComboBox combo = sender as ComboBox;

            if (combo == null || combo.SelectedItem == null)
                return;

            // Items that are not strings, or are empty strings, are ignored.
            var formatName = combo.SelectedItem as string;

            if (string.IsNullOrEmpty(formatName))
                return;

            // Lowercased as in the routing source handler, so "Aux1" produces "aux1_audio_format".
            var prefix = this.AudioStream.Id.ToLower();

            var shortcutName = $"{prefix}_audio_format";

            var eventArgs = new ShortcutEventArgs();

            eventArgs.SetValue("format_name", formatName);

            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutName, eventArgs);
        }

        void OnAgcEnabledClicked(object sender, RoutedEventArgs e)
        {
            if (this.AudioStream != null)
            {
                CheckBox button = sender as CheckBox;
                // Unlike the routing shortcuts, the id is not lowercased here, so "Master" gives
                // "Master_is_agc_enabled". An indeterminate (null) checkbox state is sent as
                // false.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Id + "_is_agc_enabled", button.IsChecked ?? default(bool));
            }
        }

        #endregion Event Handlers
    }
}
