/*
 * Provides a WPF panel for editing one InputStream of an AudioMixer4: gain, pan, equalizer,
 * compressor, noise gate, voice isolation, routing, follow sources, delay, display name, and
 * external source and format. When AudioStream is set, it becomes the DataContext of LayoutRoot,
 * so bound controls edit the stream directly. Most code-behind handlers also report each finished
 * edit as a macro shortcut, named from the stream's Id or ShortcutsPrefix. The follow-source menu
 * and the stream's FollowSources collection are kept in step both ways, and each sync detaches the
 * opposite handler while it runs so the two do not trigger each other. A DispatcherTimer repaints
 * the faders while the panel is visible, and feature settings read once in the constructor decide
 * which sections are shown.
 */
namespace Components.UI.AudioMixer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Components.UI.Controls;
    using Components.UI.Ext;
    using Components.UI.Ext.Controls;
    using Components.UI.Macros;
    using Components.UI.Services;
    using Components.UI.Services.Helpers;
    using Components.UI.Services.Interfaces.Constants;
    using Components.UI.Services.Interfaces.Entities;
    using Components.UI.Switcher;
    using Components.UI.Styles;
    using Components.UI.Switcher.Entities;
    using Components.UI.WindowedControls;
    using DispatcherTimer = System.Windows.Threading.DispatcherTimer;
    using Framework.UI;
    using Framework.UI.Video;
    using Framework.UI.Video.External;
    using AudioInput = Framework.UI.Video.External.AudioInput;
    using Components.UI.Shortcuts;    //For ShortcutEventArgs

    using static Components.UI.Config.AudioProperties;
    /// <summary>
    /// Interaction logic for AudioConfigPanel.xaml
    /// </summary>
    public partial class AudioConfigPanel : UserControl
    {
        /// <summary>
        /// Width given to the audio source combo when the current NDI source has a web control URL,
        /// which leaves room for the extra web controls.
        /// </summary>
        private const double SHOWING_WEB_RTC_CONTROLS_WIDTH = 245.0;
        /// <summary>
        /// Narrower combo width used when no web control URL is present. It is also the default
        /// value of AudioSourceComboWidth.
        /// </summary>
        private const double NOT_SHOWING_WEB_RTC_CONTROLS_WIDTH = 180.0;

        /// <summary>
        /// Drives the fader repaint loop started in the constructor; it runs while the panel is
        /// loaded.
        /// </summary>
        private DispatcherTimer _RenderTimer;

        /// <summary>
        /// Backing store for Mask. The constructor assigns a fresh MaskedViewModel2d, so the null
        /// default is replaced before InitializeComponent runs.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(MaskedViewModel2d), typeof(AudioConfigPanel), new PropertyMetadata(null));
        /// <summary>
        /// This property is an object of type 'AudioMixer' that describes the base (parent) 'AudioMixer'.
        /// </summary>
        /// <seealso cref="Components.UI.AudioMixer.AudioMixer4"/>
        public static readonly DependencyProperty AudioMixerProperty =
            DependencyProperty.Register("AudioMixer", typeof(AudioMixer4), typeof(AudioConfigPanel),
                new PropertyMetadata(null, OnAudioMixerChanged));
        /// <summary>
        /// This property indentifies the current 'AudioStream' to be controlled by the panel.
        /// </summary>
        public static readonly DependencyProperty AudioStreamProperty =
            DependencyProperty.Register("AudioStream", typeof(InputStream), typeof(AudioConfigPanel),
                new PropertyMetadata(null, OnAudioStreamChanged));
        ///<summary>
        /// Backing store for the InputSourceController property.
        /// </summary>
        /// <seealso cref="ExternalInputSourceController"/>
        public static readonly DependencyProperty InputSourceControllerProperty =
            DependencyProperty.Register("InputSourceController", typeof(ExternalInputSourceController), typeof(AudioConfigPanel), new UIPropertyMetadata(null));
        /// <summary>
        /// Property for the current output source controller object that handles output audio sources.
        /// </summary>
        public static readonly DependencyProperty OutputSourceControllerProperty =
             DependencyProperty.Register("OutputSourceController", typeof(ExternalOutputSourceController), typeof(AudioConfigPanel), new UIPropertyMetadata(null));

        /// <summary>
        /// True when the current external source is an NDISourceModel with a non-empty
        /// WebControlUrl. It is recomputed in OnLoaded and after a user picks an NDI source.
        /// </summary>
        public static readonly DependencyProperty IsShowingWebRtcControlsProperty =
            DependencyProperty.Register(nameof
                (IsShowingWebRtcControls), typeof(bool), typeof(AudioConfigPanel), new PropertyMetadata(false));

        /// <summary>
        /// Kept in step with IsShowingWebRtcControls: 245 when web controls show and 180 otherwise.
        /// </summary>
        public static readonly DependencyProperty AudioSourceComboWidthProperty =
            DependencyProperty.Register(nameof
                (AudioSourceComboWidth), typeof(double), typeof(AudioConfigPanel), new PropertyMetadata(NOT_SHOWING_WEB_RTC_CONTROLS_WIDTH));

        /// <summary>
        /// Event raised when a UI "close" operation has completed.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Builds the panel, starts the fader repaint timer, and applies feature settings before
        /// any stream is attached.
        /// </summary>
        public AudioConfigPanel()
        {
            this.Mask = new MaskedViewModel2d();
            InitializeComponent();
            // OnAudioStreamChanged replaces this DataContext whenever AudioStream is assigned, so
            // bindings always resolve against the current stream.
            LayoutRoot.DataContext = this.AudioStream;
            _RenderTimer = new DispatcherTimer();
            // 33 ms gives roughly 30 fader repaints per second.
            _RenderTimer.Interval = TimeSpan.FromMilliseconds(33);
            _RenderTimer.Tick += this.OnTick;
            _RenderTimer.Start();
            // The timer is stopped on unload and restarted in OnLoaded, so a hidden or detached
            // panel does not keep ticking indefinitely.
            this.Unloaded += (s, a) => _RenderTimer.Stop();
            // These feature checks use case-sensitive Equals, so only the exact lowercase "true"
            // or "false" changes visibility. The touch setting further down is the only one
            // compared case-insensitively.
            if (FrameWork.Versions.CLR.Access.Setting("/features/audio_inputs_out_to_ext").Equals("true"))
            {
                this.ExtOutputContainer.Visibility = Visibility.Visible;
            }

            if (FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_gain_knobs").Equals("false"))
            {
                this.GainKnobsGrid.Visibility = Visibility.Collapsed;
            }

            // The audio automation setting is read twice. When it is "false", it collapses both
            // the focus macro controls and the automation info.
            if (FrameWork.Versions.CLR.Access.Setting("/features/audio_automation").Equals("false"))
            {
                this.FocusMacrosStack.Visibility = Visibility.Collapsed;
            }

            if (FrameWork.Versions.CLR.Access.Setting("/features/audio_automation").Equals("false"))
            {
                this.AutomationInfo.Visibility = Visibility.Collapsed;
            }

            // On touch products, all seven EQ sliders get the same raised mouse sensitivity of
            // 4.35.
            if (FrameWork.Versions.CLR.Access.Setting("/product/touch").Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                this.EQSlider_1.MouseSensitivity = 4.35;
                this.EQSlider_2.MouseSensitivity = 4.35;
                this.EQSlider_3.MouseSensitivity = 4.35;
                this.EQSlider_4.MouseSensitivity = 4.35;
                this.EQSlider_5.MouseSensitivity = 4.35;
                this.EQSlider_6.MouseSensitivity = 4.35;
                this.EQSlider_7.MouseSensitivity = 4.35;
            }

            // refresh controls in NeuralVoiceIsolationChannels based on NoChannels

            for (int i = 0; i < this.NeuralVoiceIsolationChannels.Children.Count; i++)
            {
                // The index i counts every child of NeuralVoiceIsolationChannels, but only
                // OnyxToggleButton children are shown, hidden or bound.
                var currentElement = this.NeuralVoiceIsolationChannels.Children[i] as OnyxToggleButton;
                if (currentElement != null)
                {
                    // Example: with NoChannels = 4, children 0 to 3 are shown and bound, and any
                    // later toggle buttons are collapsed.
                    if (i < Components.UI.Config.AudioProperties.NoChannels)
                    {
                        currentElement.Visibility = Visibility.Visible;
                        // Produces a path such as IsNeuralVoiceIsolationEnabledChannel[2]. The
                        // binding has no explicit source, so it resolves against the element's
                        // DataContext, which is the current stream.
                        Binding binding = new Binding($"{nameof(InputStream.IsNeuralVoiceIsolationEnabledChannel)}[{i}]");
                        currentElement.SetBinding(ToggleButton.IsCheckedProperty, binding);
                    }
                    else
                    {
                        currentElement.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// The Mask, AudioMixer, AudioStream, controller, and WebRTC properties below are plain CLR
        /// wrappers over their dependency properties. Their change logic lives only in the
        /// registered callbacks.
        /// </summary>
        public MaskedViewModel2d Mask
        {
            get { return (MaskedViewModel2d)this.GetValue(MaskProperty); }
            set { this.SetValue(MaskProperty, value); }
        }

        public AudioMixer4 AudioMixer
        {
            get { return (AudioMixer4)GetValue(AudioMixerProperty); }
            set { SetValue(AudioMixerProperty, value); }
        }

        public InputStream AudioStream
        {
            get { return (InputStream)GetValue(AudioStreamProperty); }
            set { SetValue(AudioStreamProperty, value); }
        }

        public ExternalInputSourceController InputSourceController
        {
            get { return (ExternalInputSourceController)GetValue(InputSourceControllerProperty); }
            set { SetValue(InputSourceControllerProperty, value); }
        }

        public ExternalOutputSourceController OutputSourceController
        {
            get { return (ExternalOutputSourceController)GetValue(OutputSourceControllerProperty); }
            set { SetValue(OutputSourceControllerProperty, value); }
        }
        public bool IsShowingWebRtcControls
        {
            get { return (bool)GetValue(IsShowingWebRtcControlsProperty); }
            set { SetValue(IsShowingWebRtcControlsProperty, value); }
        }

        public double AudioSourceComboWidth
        {
            get { return (double)GetValue(AudioSourceComboWidthProperty); }
            set { SetValue(AudioSourceComboWidthProperty, value); }
        }

        /// <summary>
        /// Moves event subscriptions from the old stream to the new one and rebinds LayoutRoot.
        /// Only the FollowSources subscription is added here; the display-name and selected-source
        /// handlers are attached later in OnLoaded.
        /// </summary>
        public static void OnAudioStreamChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            AudioConfigPanel panel = sender as AudioConfigPanel;
            if (panel == null)
            {
                return;
            }
            InputStream oldStream = args.OldValue as InputStream;
            InputStream newStream = args.NewValue as InputStream;

            if (oldStream != null)
            {
                // Detaching from the old stream stops a stream that is no longer shown from
                // driving the follow menu or the name box of this panel.
                oldStream.FollowSources.CollectionChanged -= (sender as AudioConfigPanel).OnFollowSourcesChanged;
                oldStream.DisplayNameGreyedChanged -= panel.OnDisplayNameGreyChanged;
                if (oldStream.ConfigExternalInputSourceController != null)
                {
                    // The controller handler is removed only when the old stream still has a
                    // controller, because the event is reached through that controller.
                    oldStream.ConfigExternalInputSourceController.SelectedSourceChanged -= panel.ConfigExtInpSrcCtrlr_SelectedSourceChanged;
                }
            }
            if (newStream != null)
            {
                newStream.FollowSources.CollectionChanged += (sender as AudioConfigPanel).OnFollowSourcesChanged;
            }
            // Uses args.NewValue, so a null stream clears the DataContext and leaves the bound
            // controls without a source.
            panel.LayoutRoot.DataContext = args.NewValue;
            return;
        }

        /// <summary>
        /// By the time this callback runs, panel.AudioMixer already holds the new mixer. Its
        /// ConfigDataContext is cleared, and the follow menu is rebuilt from the new mixer's
        /// columns.
        /// </summary>
        public static void OnAudioMixerChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            AudioConfigPanel panel = sender as AudioConfigPanel;
            if (panel == null)
            {
                return;
            }

            if(panel.AudioMixer != null)
            {
                panel.AudioMixer.ConfigDataContext = null;
            }

            panel.InitFollowCombo();
        }

        /// <summary>
        /// Runs when the panel becomes loaded. It restarts the repaint timer, refreshes external
        /// sources, resyncs follow checks, fixes the selected tab, and attaches stream-specific
        /// handlers.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            this._RenderTimer.Start();
            InputSourceController?.RefreshSourceList(RefreshReqComingFrom.UI);
            this.UpdateFollowUiFromDataContext();

            // If the selected tab is missing or hidden (for example, collapsed by a feature
            // setting), the first visible TabItem is selected instead. If none is visible, the
            // selection stays as it was.
            if (!(this.TheTabControl.SelectedItem is FrameworkElement) || (this.TheTabControl.SelectedItem as FrameworkElement).Visibility != Visibility.Visible)
            {
                foreach (TabItem tabItem in this.TheTabControl.Items)
                {
                    if (tabItem.Visibility == Visibility.Visible)
                    {
                        this.TheTabControl.SelectedItem = tabItem;
                        break;
                    }
                }
            }

            if (this.AudioStream != null)
            {
                if (this.AudioStream.IsIpSource)
                {
                    // Removing the handler before adding it keeps repeated Loaded events from
                    // subscribing the same handler more than once. The same pattern is used for
                    // SelectedSourceChanged below.
                    this.AudioStream.DisplayNameGreyedChanged -= this.OnDisplayNameGreyChanged;
                    this.AudioStream.DisplayNameGreyedChanged += this.OnDisplayNameGreyChanged;
                    if (this.IsVisible)
                    {
                        var ctrlr = this.AudioStream.ConfigExternalInputSourceController;
                        if (ctrlr != null)
                        {
                            // When the source is already set to "Follow Video Source", the stream
                            // takes the video name and the name box follows the greyed state, just
                            // as it does after a later selection change.
                            if (!string.IsNullOrEmpty(ctrlr.SelectedSourceDisplayName) &&
                                ctrlr.SelectedSourceDisplayName.FastEquals("Follow Video Source"))
                            {
                                this.ProcessInputStreamDisplayName();
                                this.AudioStream.EnableUseVideoName = true;
                            }

                            ctrlr.SelectedSourceChanged -= this.ConfigExtInpSrcCtrlr_SelectedSourceChanged;
                            ctrlr.SelectedSourceChanged += this.ConfigExtInpSrcCtrlr_SelectedSourceChanged;
                        }
                    }
                }

                // Ids are lowercased before the prefix test, so "DDR1" and "ddr1" both show the
                // delay grid. Visibility is written only when it actually changes.
                if (this.AudioStream.Id.ToLower().StartsWith("ddr"))
                {
                    if (this.DDR_Delay_Content_Grid.Visibility != Visibility.Visible)
                    {
                        this.DDR_Delay_Content_Grid.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (this.DDR_Delay_Content_Grid.Visibility != Visibility.Collapsed)
                    {
                        this.DDR_Delay_Content_Grid.Visibility = Visibility.Collapsed;
                    }
                }
            }

            if (this.InputSourceController != null)
            {
                // Only an NDISourceModel has a WebControlUrl. Any other source type gives null,
                // which hides the web controls and uses the 180 width.
                string webUrl = (this.InputSourceController.CurrentExternalSource as NDISourceModel)
                    ?.WebControlUrl;
                this.IsShowingWebRtcControls = !string.IsNullOrEmpty(webUrl);
                this.AudioSourceComboWidth = this.IsShowingWebRtcControls
                    ? SHOWING_WEB_RTC_CONTROLS_WIDTH
                    : NOT_SHOWING_WEB_RTC_CONTROLS_WIDTH;
            }
        }

        /// <summary>
        /// Keeps the name box and EnableUseVideoName in line with the controller's source choice.
        /// "Follow Video Source" hands naming to the video and applies the greyed state; any other
        /// choice makes the box editable and turns video naming off.
        /// </summary>
        private void ConfigExtInpSrcCtrlr_SelectedSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var controller = sender as ExternalInputSourceController;
            if (controller != null)
            {
                if (controller.SelectedSourceDisplayName.FastEquals("Follow Video Source"))
                {
                    ProcessInputStreamDisplayName();
                    this.AudioStream.EnableUseVideoName = true;
                }
                else
                {
                    this.AudioNameTextBox3.IsReadOnly = false;
                    this.AudioNameTextBox3.IsEnabled = true;
                    this.AudioStream.EnableUseVideoName = false;
                }
            }
        }

        /// <summary>
        /// Resets input trim. When the current external source has an AudioInput, that input
        /// restores its own gain defaults; otherwise the two gain knobs are zeroed directly. In
        /// both cases the stream's own gain defaults are then restored.
        /// </summary>
        protected void OnGainDefaultsResetClick(object sender, RoutedEventArgs args)
        {
            if (InputSourceController?.CurrentExternalSource is ExternalSourceModel)
            {
                var extSrc = (ExternalSourceModel)InputSourceController.CurrentExternalSource;
                if (extSrc.CurrentAudioInput is AudioInput)
                {
                    ((AudioInput)extSrc.CurrentAudioInput).RestoreGainDefaults();
                }
                else
                {
                    this.GainKnob1.Value = 0.0;
                    this.GainKnob2.Value = 0.0;
                }
            }
            else
            {
                this.GainKnob1.Value = 0.0;
                this.GainKnob2.Value = 0.0;
            }

            this.AudioStream.RestoreGainDefaults();
        }

        /// <summary>
        /// Fills the follow menu with switcher columns as checkable items. Nothing is done until a
        /// mixer is set, because the header bindings need the mixer's ColumnListSource.
        /// </summary>
        private void InitFollowCombo()
        {
            if (this.AudioMixer == null)
            {
                return;
            }
            // The check handler is detached while the menu is refilled, so that building items
            // does not rewrite the stream's FollowSources.
            this.FollowCombo.ChecksChanged -= this.OnFollowChecksChanged;
            SourceHelper.FillHierarchicalComboWithSources(
                this.FollowCombo.Combo,
                source =>
                {
                    SourceHelper.FillResult result = new SourceHelper.FillResult();

                    // Since && binds tighter than ||, a source is skipped when it is not an
                    // IColumn, when it is a FrameBuffer column and frame buffers are unsupported,
                    // or when it is a Matte column regardless of version.
                    if (!(source is Components.UI.Switcher.Interfaces.Entities.IColumn) ||
                        (Versioning.Supports_FrameBuffers == false &&
                            ((Components.UI.Switcher.Column)source).Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.FrameBuffer ||
                            ((Components.UI.Switcher.Column)source).Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Matte))
                    {
                        result.Ignore = true;
                    }

                    return result;
                },
                category => category.Tag is Components.UI.Switcher.Interfaces.Constants.ColumnType && (Components.UI.Switcher.Interfaces.Constants.ColumnType)category.Tag == Components.UI.Switcher.Interfaces.Constants.ColumnType.Matte,
                (source) =>
                {
                    // Each header binds to ColumnList[id].CustomLongName on the mixer's column
                    // list source, so renamed columns update in the menu without a refill. For
                    // example, column id 7 binds to "ColumnList[7].CustomLongName".
                    Binding displayBinding = new Binding("ColumnList[" + ((Column)source).Id + "].CustomLongName");
                    displayBinding.Source = this.AudioMixer.ColumnListSource;
                    return new Dictionary<DependencyProperty, Binding> { { HeaderedItemsControl.HeaderProperty, displayBinding } };
                });
            this.FollowCombo.ChecksChanged += this.OnFollowChecksChanged;
        }

        /// <summary>
        /// A change to the stream's collection made elsewhere is mirrored back into the menu
        /// checks.
        /// </summary>
        private void OnFollowSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateFollowUiFromDataContext();
        }

        private void OnFollowChecksChanged(object sender, EventArgs e)
        {
            StringBuilder sbFollow = new StringBuilder("");
            foreach (var item in this.FollowCombo.Combo.Items)
            {
                if (((MenuItem)item).IsChecked)
                {
                    if (((FrameworkElement)item).Tag is Column)
                    {
                        if (sbFollow.Length > 0)
                        {
                            sbFollow.Append('|');
                        }
                        sbFollow.Append(((((FrameworkElement)item).Tag) as Column).ColumnIndex);
                    }
                }
            }
            // Rewrites FollowSources from the menu. The collection handler is detached first, so
            // the Clear and Add calls do not trigger UpdateFollowUiFromDataContext and rewrite the
            // checks mid-edit.
            if (this.AudioStream != null)
            {
                InputStream stream = this.AudioStream;
                stream.FollowSources.CollectionChanged -= this.OnFollowSourcesChanged;
                // SendFollowChanges stays false while the collection is cleared and refilled, so
                // intermediate states are not propagated by the stream.
                stream.SendFollowChanges = false;
                stream.FollowSources.Clear();
                List<MenuItem> checksList = new List<MenuItem>();

                foreach (var item in this.FollowCombo.Combo.Items)
                {
                    if (((MenuItem)item).IsChecked)
                    {
                        if (((FrameworkElement)item).Tag is Column)
                        {
                            checksList.Add(item as MenuItem);
                        }
                    }
                }

                // The flag is raised just before the last Add. With three checked columns, for
                // example, the first two adds run with false and the third with true.
                foreach (MenuItem item in checksList)
                {
                    var fEl = (FrameworkElement)item;
                    if (fEl == checksList.Last())
                    {
                        stream.SendFollowChanges = true;
                    }
                    Column column = fEl.Tag as Column;
                    if (column != null)
                    {
                        stream.FollowSources.Add(column.ColumnIndex);
                    }
                }

                // Raising the flag again covers the case where nothing is checked and the loop
                // never ran. The collection handler is then reattached.
                stream.SendFollowChanges = true;
                stream.FollowSources.CollectionChanged += this.OnFollowSourcesChanged;
                //send shortcut to macro here
                StringBuilder sbFollowCsv;
                {
                    sbFollowCsv = new StringBuilder();
                    // Maps the stored column indices back to column Ids and joins them with '|'.
                    // For example, indices for columns with Ids cam1 and cam3 give "cam1|cam3",
                    // and an empty selection sends an empty string.
                    foreach (int sourceIndex in stream.FollowSources)
                    {
                        Column column = ColumnList.GetColumnList().GetColumnByColumnIndex(sourceIndex);
                        if (column != null)
                        {
                            if (sbFollowCsv.Length > 0)
                            {
                                sbFollowCsv.Append('|');
                            }
                            sbFollowCsv.Append(column.Id);
                        }
                    }
                    Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.ShortcutsPrefix}_follow_sources", sbFollowCsv.ToString());
                }
            }
        }

        /// <summary>
        /// Sets each menu item's check from whether its column index is in the stream's
        /// FollowSources. Items without a Column tag are unchecked. The check handler is detached
        /// during the sync so this does not echo back into the stream.
        /// </summary>
        public void UpdateFollowUiFromDataContext()
        {
            if (this.AudioStream != null)
            {
                this.FollowCombo.ChecksChanged -= this.OnFollowChecksChanged;
                InputStream stream = this.AudioStream;
                foreach (var item in this.FollowCombo.Combo.Items)
                {
                    MenuItem menuItem = item as MenuItem;
                    if (menuItem != null)
                    {
                        Column column = (((FrameworkElement)item).Tag as Column);
                        menuItem.IsChecked = column != null ? stream.FollowSources.Contains(column.ColumnIndex) : false;
                    }
                }
                this.FollowCombo.ChecksChanged += this.OnFollowChecksChanged;
            }
        }

        /// <summary>
        /// Moving a compressor control turns the compressor checkbox on, so an edit is never made
        /// to a bypassed compressor.
        /// </summary>
        private void OnCompDeltaChanged(object sender, EventArgs e)
        {
            this.CompressorEnabledCheckbox.IsChecked = true;
        }

        /// <summary>
        /// Same rule for the equalizer: any EQ change ticks its enable checkbox.
        /// </summary>
        private void OnEqDeltaChanged(object sender, EventArgs e)
        {
            this.EqEnabledCheckbox.IsChecked = true;
        }

        /// <summary>
        /// Enables the noise gate and records that as a macro step if it was off, then sends the
        /// slider's level as a float.
        /// </summary>
        private void OnNoiseGateDeltaChanged(object sender, EventArgs e)
        {
            if (this.AudioStream != null)
            {
                if (!this.AudioStream.IsNoiseGateEnabled)
                {
                    this.AudioStream.IsNoiseGateEnabled = true;
                    this.RecordShortcutForEnableNoiseGate(true);
                }
                var slider = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.Id}_noisegate_level", (float)slider.Value);
            }
        }

        private void OnFocusMacrosClicked(object sender, RoutedEventArgs e)
        {
            // The focus macro handlers report changes only when the stream has MacroData. Without
            // it, they do nothing.
            if (this.AudioStream != null && this.AudioStream.MacroData != null)
            {
                var checkbox = sender as CheckBox;
                Shortcuts.GetShortcuts().SendShortcutToMacro(
                    $"{this.AudioStream.ShortcutsPrefix}_macro_data_is_enabled",
                    checkbox.IsChecked.GetValueOrDefault());
            }
        }

        private void OnThresholdChanged(object sender, EventArgs e)
        {
            if (this.AudioStream != null && this.AudioStream.MacroData != null)
            {
                var slider = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro(
                    $"{this.AudioStream.ShortcutsPrefix}_macro_data_threshold",
                    (float)slider.Value);
            }
        }

        private void OnMacroDelayChanged(object sender, EventArgs e)
        {
            if (this.AudioStream != null && this.AudioStream.MacroData != null)
            {
                var slider = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro(
                    $"{this.AudioStream.ShortcutsPrefix}_macro_data_delay",
                    (int)slider.Value);
            }
        }

        /// <summary>
        /// Sends the on and off events separately, and only the ones that differ from their
        /// original selection, so an unchanged event produces no shortcut.
        /// </summary>
        private void OnFocusMacrosEventsChanged(object sender, EventArgs e)
        {
            if (this.AudioStream != null && this.AudioStream.MacroData != null)
            {
                var eventBtn = sender as EventButton;
                if (eventBtn != null)
                {
                    if (eventBtn.SelectedOnEvent != eventBtn.OriginalSelectedOnEvent)
                    {
                        Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.ShortcutsPrefix}_macro_data_onevent", eventBtn.SelectedOnEvent);
                    }
                    if (eventBtn.SelectedOffEvent != eventBtn.OriginalSelectedOffEvent)
                    {
                        Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.ShortcutsPrefix}_macro_data_offevent", eventBtn.SelectedOffEvent);
                    }
                }
            }
        }

        private void OnHwGearClicked(object sender, EventArgs e)
        {
            this.AudioMixer.OpenHardwareConfig();
        }

        /// <summary>
        /// Reports the trim in dB as held by the external AudioInput, not the raw control value.
        /// Sources without an AudioInput send nothing.
        /// </summary>
        private void OnGainLeftDeltaChanged(object sender, EventArgs e)
        {
            if (InputSourceController?.CurrentExternalSource is ExternalSourceModel)
            {
                var currentExternalAudioInput = (InputSourceController.CurrentExternalSource as ExternalSourceModel).CurrentAudioInput;
                if (currentExternalAudioInput is AudioInput)
                {
                    var value = (currentExternalAudioInput as AudioInput).AudioGainDbLeft;
                    Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.Id}_audio_trim_left", value);
                }
            }
        }

        private void OnGainRightDeltaChanged(object sender, EventArgs e)
        {
            if (InputSourceController?.CurrentExternalSource is ExternalSourceModel)
            {
                var currentExternalAudioInput = (InputSourceController.CurrentExternalSource as ExternalSourceModel).CurrentAudioInput;
                if (currentExternalAudioInput is AudioInput)
                {
                    var value = (currentExternalAudioInput as AudioInput).AudioGainDbRight;
                    Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.Id}_audio_trim_right", value);
                }
            }
        }

        /// <summary>
        /// Repaints the four gain faders, plus four more when the mixer has over four channels. It
        /// does nothing while the panel is hidden.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            if (this.IsVisible)
            {
                // The timer is stopped during the repaint and restarted afterward, so the next 33
                // ms interval is measured from the end of the repaint.
                this._RenderTimer.Stop();
                this.Gain0Fader.UpdateRender();
                this.Gain1Fader.UpdateRender();
                this.Gain2Fader.UpdateRender();
                this.Gain3Fader.UpdateRender();

                if (AudioMixer4.NumChannels > 4)
                {
                    this.Gain4Fader.UpdateRender();
                    this.Gain5Fader.UpdateRender();
                    this.Gain6Fader.UpdateRender();
                    this.Gain7Fader.UpdateRender();
                }
                this._RenderTimer.Start();
            }
        }

        /// <summary>
        /// Resets the Pan0 property to its default. The second argument is passed as false here and
        /// in RequestPan1Default.
        /// </summary>
        private void RequestPan0Default(object sender, EventArgs e)
        {
            if (this.AudioStream != null)
            {
                this.AudioStream.RestoreDefault("Pan0", false);
            }
        }

        private void RequestPan1Default(object sender, EventArgs e)
        {
            if (this.AudioStream != null)
            {
                this.AudioStream.RestoreDefault("Pan1", false);
            }
        }

        /// <summary>
        /// Takes every digit in the sender's Name as the routing index. For example,
        /// "RoutingReset2" gives 2, and a name without digits fails TryParse and changes nothing.
        /// The index must be inside RoutingMasks.
        /// </summary>
        private void OnRoutingResetClicked(object sender, RoutedEventArgs e)
        {
            int routingIndex;
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && element.Name != null)
            {
                if (int.TryParse(new string(element.Name.ToCharArray().Where(c => char.IsDigit(c)).ToArray()), out routingIndex)
                    && this.AudioStream != null && routingIndex >= 0 && routingIndex < this.AudioStream.RoutingMasks.Count)
                {
                    // Reset puts back AudioMixer4.DefaultRoutingMatrix, while
                    // OnRoutingClearClicked below writes 0 for the same row.
                    this.AudioStream.RoutingMasks[routingIndex] = AudioMixer4.DefaultRoutingMatrix;
                }
            }
        }

        private void OnRoutingClearClicked(object sender, RoutedEventArgs e)
        {
            int routingIndex;
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && element.Name != null)
            {
                if (int.TryParse(new string(element.Name.ToCharArray().Where(c => char.IsDigit(c)).ToArray()), out routingIndex)
                    && this.AudioStream != null && routingIndex >= 0 && routingIndex < this.AudioStream.RoutingMasks.Count)
                {
                    this.AudioStream.RoutingMasks[routingIndex] = 0;
                }
            }
        }

        /// <summary>
        /// Forwards the clicked element as the sender of RequestClose. Nothing happens if no one is
        /// subscribed.
        /// </summary>
        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            if (this.RequestClose != null)
            {
                this.RequestClose(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reports a user-picked external source as a macro shortcut "&lt;id&gt;_audio_source" with
        /// the source name under "source_name". Items that are not an ExternalSourceModel are
        /// ignored.
        /// </summary>
        private void OnAudioSourceChangedByUser(object sender, EventArgs e)
        {
            var srcMenu = sender as ExtSourcesMenu;
            if (srcMenu == null || srcMenu.SelectedItem == null)
            {
                return;
            }

            var selected = srcMenu.SelectedItem as ExternalSourceModel;
            if (selected == null)
            {
                return;
            }

            // For an NDI pick, the web control state is recomputed from the controller's
            // CurrentExternalSource, not from the clicked item.
            if (selected is NDISourceModel)
            {
                string webUrl = (this.InputSourceController.CurrentExternalSource as NDISourceModel)
                    ?.WebControlUrl;
                this.IsShowingWebRtcControls = !string.IsNullOrEmpty(webUrl);
                this.AudioSourceComboWidth = this.IsShowingWebRtcControls
                    ? SHOWING_WEB_RTC_CONTROLS_WIDTH
                    : NOT_SHOWING_WEB_RTC_CONTROLS_WIDTH;
            }

            // The Id is lowercased here and in the other source, format, and destination
            // shortcuts. For example, Id "Input3" gives "input3_audio_source".
            string id = this.AudioStream.Id.ToLower();
            string shortcut = string.Format("{0}{1}", id, "_audio_source");
            ShortcutEventArgs eventArgs = new ShortcutEventArgs();
            eventArgs.SetValue("source_name", selected.Name);
            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, eventArgs);
        }

        /// <summary>
        /// Sends "&lt;id&gt;_audio_format" with the selected item as a string. A selection that is
        /// not a string sends a null format_name.
        /// </summary>
        private void OnAudioFormatChangedByUser(object sender, EventArgs e)
        {
            var fmtCombo = sender as ComboBox;
            if (fmtCombo == null || fmtCombo.SelectedItem == null)
            {
                return;
            }

            string id = this.AudioStream.Id.ToLower();
            string shortcut = string.Format("{0}{1}", id, "_audio_format");
            ShortcutEventArgs eventArgs = new ShortcutEventArgs();
            eventArgs.SetValue("format_name", fmtCombo.SelectedItem as String);
            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, eventArgs);
        }

        /// <summary>
        /// Sends "&lt;id&gt;_audio_destination". Any selection that is not an ExternalInputModel is
        /// reported as "None".
        /// </summary>
        private void OnAudioRoutingSourceChangedByUser(object sender, EventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo == null || combo.SelectedItem == null)
            {
                return;
            }

            string destName = "None";
            var selectedSource = combo.SelectedItem as ExternalInputModel;
            if (selectedSource != null)
            {
                destName = selectedSource.Name;
            }

            string id = this.AudioStream.Id.ToLower();
            string shortcut = string.Format("{0}{1}", id, "_audio_destination");
            ShortcutEventArgs eventArgs = new ShortcutEventArgs();
            eventArgs.SetValue("destination_name", destName);
            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, eventArgs);
        }

        /// <summary>
        /// Uses the same "_audio_format" shortcut and key as OnAudioFormatChangedByUser, but takes
        /// the name from an ExternalSourceModel and ignores other items.
        /// </summary>
        private void OnAudioRoutingFormatChangedByUser(object sender, EventArgs e)
        {
            var fmtCombo = sender as ComboBox;
            if (fmtCombo == null || fmtCombo.SelectedItem == null)
            {
                return;
            }
            var selectedFormat = fmtCombo.SelectedItem as ExternalSourceModel;
            if (selectedFormat == null)
            {
                return;
            }
            string id = this.AudioStream.Id.ToLower();
            string shortcut = string.Format("{0}{1}", id, "_audio_format");
            ShortcutEventArgs eventArgs = new ShortcutEventArgs();
            eventArgs.SetValue("format_name", selectedFormat.Name);
            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, eventArgs);
        }

        /// <summary>
        /// Refreshes the external source list each time the drop-down opens, so newly appeared
        /// sources are listed.
        /// </summary>
        private void OnSourcesDropDownOpened(object sender, EventArgs e)
        {
            InputSourceController?.RefreshSourceList(RefreshReqComingFrom.UI);
        }

        /// <summary>
        /// Runs when a binding pushes a new value into the name box. It acts only while visible and
        /// in "Follow Video Source" mode.
        /// </summary>
        private void AudioDisplayName_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (this.IsVisible && (this.AudioStream != null)
                && (this.AudioStream.ConfigExternalInputSourceController != null)
                && this.AudioStream.ConfigExternalInputSourceController.SelectedSourceDisplayName.FastEquals("Follow Video Source"))
            {
                var txtClickSelTxtBx = sender as TextBox;

                if (txtClickSelTxtBx != null)
                {
                    Column column = ColumnList.GetColumnList().GetColumnById(this.AudioStream.Id);

                    if (column != null)
                    {
                        // If the text matches the video column's long name (ignoring case), the
                        // box is greyed and locked. Any other text clears DisplayNameGreyed and
                        // unlocks the box.
                        if (column.CustomLongName.Equals(txtClickSelTxtBx.Text, System.StringComparison.OrdinalIgnoreCase))
                        {
                            // This makes the text box readonly and the color of the text into grey text.
                            txtClickSelTxtBx.IsReadOnly = true;
                            txtClickSelTxtBx.IsEnabled = false;
                            return;
                        }
                        else
                        {
                            if (this.AudioStream.DisplayNameGreyed)
                            {
                                this.AudioStream.DisplayNameGreyed = false;
                            }
                            txtClickSelTxtBx.IsReadOnly = false;
                            txtClickSelTxtBx.IsEnabled = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to the stream's greyed flag changing by reapplying it to the name box.
        /// </summary>
        private void OnDisplayNameGreyChanged(object o, EventArgs e)
        {
            this.ProcessInputStreamDisplayName();
        }

        /// <summary>
        /// Mirrors DisplayNameGreyed onto AudioNameTextBox3: greyed means read-only and disabled,
        /// otherwise editable. The stream must be non-null when this is called.
        /// </summary>
        private void ProcessInputStreamDisplayName()
        {
            if (this.AudioStream.DisplayNameGreyed)
            {
                // This makes the text box readonly and the color of the text into grey text.
                this.AudioNameTextBox3.IsReadOnly = true;
                this.AudioNameTextBox3.IsEnabled = false;
                return;
            }
            else
            {
                this.AudioNameTextBox3.IsReadOnly = false;
                this.AudioNameTextBox3.IsEnabled = true;
                return;
            }
        }

        /// <summary>
        /// Applies only to IP sources with a mixer attached. It triggers
        /// "&lt;id&gt;_use_video_name" with true, then refreshes the mixer's display name and the
        /// box state.
        /// </summary>
        private void McCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.AudioMixer != null && this.AudioStream != null && this.AudioStream.IsIpSource)
            {
                Shortcuts.GetShortcuts().TriggerShortcut($"{this.AudioStream.Id}_use_video_name", true);
                this.AudioMixer.UpdateDisplayName(this.AudioStream);
                this.ProcessInputStreamDisplayName();
            }
        }

        /// <summary>
        /// The same sequence as the checked handler, but triggers the shortcut with false.
        /// </summary>
        private void McCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.AudioMixer != null && this.AudioStream != null && this.AudioStream.IsIpSource)
            {
                Shortcuts.GetShortcuts().TriggerShortcut($"{this.AudioStream.Id}_use_video_name", false);
                this.AudioMixer.UpdateDisplayName(this.AudioStream);
                this.ProcessInputStreamDisplayName();
            }
        }

        /// <summary>
        /// Triggers "&lt;id&gt;_name" with the edited text, then has the mixer refresh the stream's
        /// display name and reapplies the greyed state.
        /// </summary>
        private void OnDisplayNameFinishedEditing(object sender, FinishedEditingEventArgs e)
        {
            if (this.AudioStream != null)
            {
                var scus = sender as ClickAwayTextBox;
                Shortcuts.GetShortcuts().TriggerShortcut($"{this.AudioStream.Id}_name", scus.Text);
                this.AudioMixer.UpdateDisplayName(this.AudioStream);
                this.ProcessInputStreamDisplayName();
            }
        }

        /// <summary>
        /// Sends the delay slider value as a float under "&lt;id&gt;_audio_latency".
        /// </summary>
        private void OnAudioDelayFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (this.AudioStream != null)
            {
                var scus = sender as TextSlider;
                Shortcuts.GetShortcuts().TriggerShortcut($"{this.AudioStream.Id}_audio_latency", (float)scus.Value);
            }
        }

        /// <summary>
        /// Sends the pan knob value as a float when editing finishes. Pan 0 and pan 1 use separate
        /// shortcut names.
        /// </summary>
        private void OnPan0FinishedEditing(object sender, EventArgs e)
        {
            if (this.AudioStream != null)
            {
                var scus = sender as RangeAnimator;
                Shortcuts.GetShortcuts().TriggerShortcut($"{this.AudioStream.Id}_pan_0", (float)scus.Value);
            }
        }

        private void OnPan1FinishedEditing(object sender, EventArgs e)
        {
            if (this.AudioStream != null)
            {
                var scus = sender as RangeAnimator;
                Shortcuts.GetShortcuts().TriggerShortcut($"{this.AudioStream.Id}_pan_1", (float)scus.Value);
            }
        }

        /// <summary>
        /// Sends the final trim value from the external AudioInput when editing finishes. It uses
        /// the same shortcut names as the delta handlers above.
        /// </summary>
        private void OnGainLeftFinishedEditing(object sender, EventArgs e)
        {
            if (InputSourceController?.CurrentExternalSource is ExternalSourceModel)
            {
                var currentExternalAudioInput = (InputSourceController.CurrentExternalSource as ExternalSourceModel).CurrentAudioInput;
                if (currentExternalAudioInput is AudioInput)
                {
                    var value = (currentExternalAudioInput as AudioInput).AudioGainDbLeft;
                    Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.Id}_audio_trim_left", value);
                }
            }
        }

        private void OnGainRightFinishedEditing(object sender, EventArgs e)
        {
            if (InputSourceController?.CurrentExternalSource is ExternalSourceModel)
            {
                var currentExternalAudioInput = (InputSourceController.CurrentExternalSource as ExternalSourceModel).CurrentAudioInput;
                if (currentExternalAudioInput is AudioInput)
                {
                    var value = (currentExternalAudioInput as AudioInput).AudioGainDbRight;
                    Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.AudioStream.Id}_audio_trim_right", value);
                }
            }
        }

        /// <summary>
        /// Maps the knob name's last digit, 1 to 5, to the zero-based "_cl_knob_0" to "_cl_knob_4".
        /// For example, a name ending in 3 sends "_cl_knob_2". Any other last character leaves the
        /// suffix empty.
        /// </summary>
        private void OnCompressorKnobFinishedEditing(object sender, EventArgs e)
        {
            if (this.AudioStream != null)
            {
                var scus = sender as RangeAnimator;
                float scusValue = (float)scus.Value;
                int clKnobNum = (int)char.GetNumericValue(scus.Name[scus.Name.Length - 1]);
                string knowShortcut = "";
                switch (clKnobNum)
                {
                    case 1:
                        knowShortcut = "_cl_knob_0";
                        break;
                    case 2:
                        knowShortcut = "_cl_knob_1";
                        break;
                    case 3:
                        knowShortcut = "_cl_knob_2";
                        break;
                    case 4:
                        knowShortcut = "_cl_knob_3";
                        break;
                    case 5:
                        knowShortcut = "_cl_knob_4";
                        break;
                }

                // Enables the compressor and records that step before sending the knob value, so a
                // replayed macro turns it on first.
                if (!this.AudioStream.Compressor.IsEnabled)
                {
                    this.AudioStream.Compressor.IsEnabled = true;
                    this.RecordShortcutForEnableCompressor(true);
                }

                Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Compressor.ShortcutsPrefix + knowShortcut, scusValue);
            }
        }

        private void OnEnableCompressorClicked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            this.RecordShortcutForEnableCompressor(chk.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Records the compressor enable state under the compressor's own ShortcutsPrefix.
        /// </summary>
        private void RecordShortcutForEnableCompressor(bool value)
        {
            if (this.AudioStream != null)
            {
                Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Compressor.ShortcutsPrefix + "_enable_compressor", value);
            }
        }

        private void OnEqSliderFinishedEditing(object sender, EventArgs e)
        {
            if (this.AudioStream != null)
            {
                var scus = sender as RangeAnimator;
                float scusValue = (float)scus.Value;
                // Converts the name's last digit to a zero-based index. For example, EQSlider_7
                // gives "_eq_slider_6".
                int eqSliderNum = (int)char.GetNumericValue(scus.Name[scus.Name.Length - 1]) - 1;
                string eqSliderIndex = "_eq_slider_" + eqSliderNum.ToString();
                
                // As with the compressor, a disabled EQ is switched on and recorded before the
                // slider value is sent.
                if (!this.AudioStream.Eq.IsEnabled) 
                {
                    this.AudioStream.Eq.IsEnabled = true;
                    this.RecordShortcutForEnableEq(true);
                }              
                Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Eq.ShortcutsPrefix + eqSliderIndex, scusValue);
            }
        }

        private void OnEnableEqClicked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            this.RecordShortcutForEnableEq(chk.IsChecked.GetValueOrDefault());
        }

        private void RecordShortcutForEnableEq(bool value)
        {
            if (this.AudioStream != null)
            {
                Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Eq.ShortcutsPrefix + "_enable_equalizer", value);
            }
        }

        private void OnEnableNoiseGateClicked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            this.RecordShortcutForEnableNoiseGate(chk.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// The noise gate and voice isolation enable shortcuts are keyed by the stream Id, while
        /// the compressor and EQ use their own prefixes.
        /// </summary>
        private void RecordShortcutForEnableNoiseGate(bool value)
        {
            if (this.AudioStream != null)
            {
                Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Id + "_enable_noisegate", value);
            }
        }

        private void OnEnableNeuralVoiceIsolationGateClicked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            this.RecordShortcutForEnableNeuralVoiceIsolationGate(chk.IsChecked.GetValueOrDefault());
        }

        private void RecordShortcutForEnableNeuralVoiceIsolationGate(bool value)
        {
            if (this.AudioStream != null)
            {
                Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Id + "_enable_voiceisolation", value);
            }
        }

        /// <summary>
        /// Toggles voice isolation for one channel, first enabling the stream-level isolation and
        /// recording that if it was off.
        /// </summary>
        private void OnNeuralVoiceIsolationChannelClicked(object sender, RoutedEventArgs e)
        {
            if (this.AudioStream != null)
            {
                // Turn On Master InputStream NVI IsEnabled if not already
                if (!this.AudioStream.IsNeuralVoiceIsolationEnabled)
                {
                    this.AudioStream.IsNeuralVoiceIsolationEnabled = true;
                    this.RecordShortcutForEnableNeuralVoiceIsolationGate(true);
                }

                // Parse Channel Number to Change Channel Setting
                var slider = sender as OnyxToggleButton;
                var numberStr = slider.Content as string;   // e.g. "Channel 01" "Channel 02" "Channel 03" "Channel 04"
                var clChNum = (int)char.GetNumericValue(numberStr[numberStr.Length - 1]) - 1;  // 0, 1, 2, 3
                // The channel index comes from the button's last content character, so this
                // handles at most ten channels, 0 to 9.
                this.AudioStream.IsNeuralVoiceIsolationEnabledChannel[clChNum] = slider.IsChecked.GetValueOrDefault();

                // Send Shortcut Change
                Shortcuts.GetShortcuts().SendShortcutToMacro(
                    this.AudioStream.ShortcutsPrefix + "_voiceisolation_channel",
                    this.AudioStream.NeuralVoiceIsolationEnabledChannelAsMask);
            }
        }


        /// <summary>
        /// Sends "&lt;id&gt;_follow" with the checkbox state. On checking, the menu is resynced so
        /// it shows the stream's current follow sources.
        /// </summary>
        private void OnFollowClicked(object sender, RoutedEventArgs e)
        {
            if (this.AudioStream != null)
            {
                var chk = sender as CheckBox;
                Shortcuts.GetShortcuts().SendShortcutToMacro(this.AudioStream.Id + "_follow", chk.IsChecked.GetValueOrDefault());
                if (chk.IsChecked.GetValueOrDefault())
                {
                    this.UpdateFollowUiFromDataContext();
                }
            }
        }

        /// <summary>
        /// Acts only for an NDI source. It asks the host to close the panel, then opens the web
        /// control URL through the shell on the dispatcher.
        /// </summary>
        private void OnWebControlClicked(object sender, RoutedEventArgs e)
        {
            var src = InputSourceController.CurrentExternalSource as NDISourceModel;
            if (src != null)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                Framework.UI.NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    string webUrl = src.WebControlUrl;
                    try
                    {
                        // An empty URL, a relative or unparsable one, or any scheme other than
                        // http or https throws. The catch then shows a notification instead of
                        // launching anything.
                        if (string.IsNullOrEmpty(webUrl))
                        {
                            throw new ArgumentException();
                        }
                        Uri webUri;
                        if (!Uri.TryCreate(webUrl, UriKind.Absolute, out webUri)
                            || (webUri.Scheme != Uri.UriSchemeHttp && webUri.Scheme != Uri.UriSchemeHttps))
                        {
                            throw new ArgumentException();
                        }
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = webUri.AbsoluteUri,
                            UseShellExecute = true
                        });
                    }
                    catch (Exception)
                    {
                        // The message depends on whether a URL was obtained. A failure from
                        // Process.Start also lands here and reports the address.
                        if (string.IsNullOrEmpty(webUrl))
                        {
                            Config.NotificationSystem.Instance.
                                AddMessage("Unable to obtain the Web control URL address");
                        }
                        else
                        {
                            Config.NotificationSystem.Instance.AddMessage(
                                "Unable to open address: " + webUrl);
                        }
                    }
                });
            }
        }
    }
}
