/*
 * Builds a popup panel of volume controls for the mixer outputs, the effects bus and the first
 * playlist's music track, and keeps a small set of configuration popups tied to it. The
 * constructor restores the VU scale type from the session before the XAML loads, then fills
 * AudioContent in order: input slots, output slots, the effects slot and the playlist slot. Each
 * slot pairs a header ContentControl with a VolumeControl that is registered with the audio mixer.
 * Mouse button presses and releases inside the panel, and closing the panel, decide whether the
 * config popups stay open. Playlist volume changes refresh every output currently playing that
 * playlist.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;

using Components.UI.Config;
using Components.UI.VideoControls;


namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The little hanging thingy that encapsulates some stuffs...
    /// </summary>
    public partial class AudioPanel : Popup
    {
        /// <summary>
        /// Section name under which this panel's attributes are read from and written to the
        /// session handler.
        /// </summary>
        public static readonly string SessionSerializationName = "AudioPanel";
        /// <summary>
        /// VU meter marking scale for the panel, defaulting to dBVU when nothing valid was
        /// persisted; it is written back to the session when the markings combo box changes.
        /// </summary>
        public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register(
            "ScaleType",
            typeof(VuScaleType),
            typeof(AudioPanel),
            new PropertyMetadata(VuScaleType.dBVU));

        private MainWindow m_ParentWindow;
        private MainModel m_MainModel;
        private MainController m_MainController;
        /// <summary>
        /// Child popups that are force-closed when the panel closes and re-evaluated on every mouse
        /// button event; only InputConfigPopup is added.
        /// </summary>
        private List<Popup> m_ConfigPopups = new List<Popup>();

        public AudioPanel(MainWindow parentWindow)
        {
            App app = Application.Current as App;
            m_ParentWindow = parentWindow;
            m_MainModel = app.Model;
            m_MainController = app.Controller;

            // Loads the persisted value
            string storedScaleType = SessionHandler.GetSessionHandler().GetAttribute("ScaleType", SessionSerializationName);

            // An empty or missing attribute leaves the dependency property at its registered
            // default.
            if (!string.IsNullOrEmpty(storedScaleType))
            {
                try
                {
                    // Parsing ignores case, so a stored "dbvu" still matches dBVU; an unknown name
                    // throws and is swallowed, keeping the default.
                    ScaleType = (VuScaleType)Enum.Parse(typeof(VuScaleType), storedScaleType, true);
                }
                catch { }
            }

            // The scale type is set before InitializeComponent, so XAML bindings to ScaleType see
            // the restored value on first load.
            InitializeComponent();
            InitVolumeControls();

            m_ConfigPopups.Add(InputConfigPopup);
            // Closing the panel closes its config popups too, since they are separate popups that
            // would otherwise stay on screen.
            this.Closed += delegate (object sender, EventArgs e)
            {
                foreach (Popup popup in m_ConfigPopups)
                {
                    popup.IsOpen = false;
                }
            };
        }
        public MainWindow ParentWindow
        {
            get
            {
                return m_ParentWindow;
            }
        }

        public ObservableCollection<PlaylistModel> Playlists
        {
            get
            {
                return m_MainModel.Playlists;
            }
        }

        public VuScaleType ScaleType
        {
            get
            {
                return (VuScaleType)GetValue(ScaleTypeProperty);
            }

            set
            {
                SetValue(ScaleTypeProperty, value);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // Every preview button down and up in the panel, left or right, runs the same check on
            // the child popups.
            DetectMouseLeaveForChildPopup(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            DetectMouseLeaveForChildPopup(e);
        }

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);

            DetectMouseLeaveForChildPopup(e);
        }

        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonUp(e);

            DetectMouseLeaveForChildPopup(e);
        }

        /// <summary>
        /// Each config popup stays open only while the mouse is over it, so a click anywhere else
        /// in the panel closes it, and a click inside it keeps it open.
        /// </summary>
        private void DetectMouseLeaveForChildPopup(MouseButtonEventArgs e)
        {
            m_ConfigPopups.ForEach(delegate (Popup popup)
            {
                popup.IsOpen = popup.IsMouseOver;
            });
        }

        /// <summary>
        /// Header text comes from string resources, with built-in format strings used when a
        /// resource is missing or empty; the controls are appended to AudioContent in the order
        /// they are created here.
        /// </summary>
        private void InitVolumeControls()
        {
            AudioMixer audioMixer = m_MainController.GetAudioMixer();
            string inputVolumeHeader = TryFindResource("txt_InputVolumeControl") as string;

            if (string.IsNullOrEmpty(inputVolumeHeader))
            {
                inputVolumeHeader = "{0}";
            }

            string outputVolumeHeader = TryFindResource("txt_OutputVolumeControl") as string;

            if (string.IsNullOrEmpty(outputVolumeHeader))
            {
                outputVolumeHeader = "Out {0}";
            }

            string effectsVolumeHeader = TryFindResource("txt_EffectsVolumeControl") as string;

            if (string.IsNullOrEmpty(effectsVolumeHeader))
            {
                effectsVolumeHeader = "Effects";
            }

            // Adds the input VU meters.
            for (int i = 0; i < m_MainModel.NumInputs; i++)
            {
                // Input headers are numbered from 1, so with the fallback "{0}" input 0 reads "1"
                // and input 1 reads "2".
                string header = string.Format(inputVolumeHeader, i + 1);
                int mixerVuNum = audioMixer.GetMixerInputNum(i);

                AddInputVolumeControl(header, i, AudioMixer.MixerVuType.InputVu, mixerVuNum);
            }

            // Adds the output VU meters.
            for (int j = 0; j < m_MainModel.NumOutputs; j++)
            {
                // Output 0 is labelled A and every later output B; with the fallback format the
                // first two read "Out A" and "Out B".
                string header = string.Format(outputVolumeHeader, j == 0 ? "A" : "B");
                int mixerVuNum = audioMixer.GetMixerOutputNum(j);

                AddAudioMixerVolumeControl(header, true, j, AudioMixer.MixerVuType.OutputVu, mixerVuNum);
            }

            int mixerFxVuNum = audioMixer.GetMixerFxNum();
 
            // The effects bus is built with output set to false and the mixer's effects number,
            // and its meter is registered as an input-type VU.
            AddAudioMixerVolumeControl(effectsVolumeHeader, false, mixerFxVuNum, AudioMixer.MixerVuType.InputVu, mixerFxVuNum);
            AddPlaylistVolumeControl();
        }

        private void AddInputVolumeControl(string header, int num, AudioMixer.MixerVuType mixerVuType, int mixerVuNum)
        {
            IVolumeController volumeController = null;

            if (volumeController == null)
            {
                return;
            }

            ContentControl headerSlot = new ContentControl();
            headerSlot.Content = new InputConfigData(header, volumeController, InputConfigPopup);
            headerSlot.ContentTemplate = (DataTemplate)TryFindResource("VolumeControlHeaderWithConfig");
            VolumeControl volume = CreateVolumeControl(volumeController, mixerVuType, mixerVuNum);

            // The volume control is made of 2 slots: one for the header and the other for the volume
            ContentControl volumeControlSlot = new ContentControl();
            volumeControlSlot.Content = new VolumeControlSlotData(headerSlot, volume);
            volumeControlSlot.ContentTemplate = (DataTemplate)TryFindResource("VolumeControlSlotTemplate");

            AudioContent.Children.Add(volumeControlSlot);
        }

        /// <summary>
        /// Builds a header without a config button plus a volume control backed by the audio mixer
        /// at the given channel, then appends the pair to AudioContent.
        /// </summary>
        private void AddAudioMixerVolumeControl(string header, bool output, int num, AudioMixer.MixerVuType mixerVuType, int mixerVuNum)
        {
            AudioMixerVolumeController volumeController = new AudioMixerVolumeController(m_MainController.GetAudioMixer(), output, num);

            ContentControl headerSlot = new ContentControl();
            headerSlot.Content = new InputConfigData(header, volumeController, null);
            headerSlot.ContentTemplate = (DataTemplate)TryFindResource("VolumeControlHeaderWithoutConfig");
            VolumeControl volume = CreateVolumeControl(volumeController, mixerVuType, mixerVuNum);

            // The volume control is made of 2 slots: one for the header and the other for the volume
            ContentControl volumeControlSlot = new ContentControl();
            volumeControlSlot.Content = new VolumeControlSlotData(headerSlot, volume);
            volumeControlSlot.ContentTemplate = (DataTemplate)TryFindResource("VolumeControlSlotTemplate");

            AudioContent.Children.Add(volumeControlSlot);
        }

        /// <summary>
        /// Adds the music-track control for the first playlist in the model; it has no VU meter and
        /// listens for volume changes so the affected outputs can refresh.
        /// </summary>
        private void AddPlaylistVolumeControl()
        {
            PlaylistVolumeController volumeController = new PlaylistVolumeController();
            volumeController.Playlist = Playlists[0];

            ContentControl headerSlot = new ContentControl();
            headerSlot.Content = new InputConfigData(string.Empty, volumeController, null);
            headerSlot.ContentTemplate = (DataTemplate)TryFindResource("PlaylistVolumeControlHeader");

            // UnknownVuType with number -1 marks this control as having no mixer meter, which
            // collapses its VU display in CreateVolumeControl.
            VolumeControl volume = CreateVolumeControl(volumeController, AudioMixer.MixerVuType.UnknownVuType, -1);
            volume.VolumeChanged += new RoutedEventHandler(OnPlaylistVolumeChanged);

            // The volume control is made of 2 slots: one for the header and the other for the volume
            ContentControl volumeControlSlot = new ContentControl();
            volumeControlSlot.Content = new VolumeControlSlotData(headerSlot, volume);
            volumeControlSlot.ContentTemplate = (DataTemplate)TryFindResource("MusicTrackVolumeControlSlotTemplate");

            AudioContent.Children.Add(volumeControlSlot);
        }

        /// <summary>
        /// Creates a VolumeControl with slider, mute and text shown, and a VU meter only when the
        /// meter type is known, then registers it with the audio mixer.
        /// </summary>
        private VolumeControl CreateVolumeControl(IVolumeController controller, AudioMixer.MixerVuType mixerVuType, int mixerVuNum)
        {
            VolumeControl volume = new VolumeControl();

            volume.Controller = controller;
            volume.MixerVuType = mixerVuType;
            volume.MixerVuNum = mixerVuNum;
            volume.VuMeterVisibility = mixerVuType != AudioMixer.MixerVuType.UnknownVuType ? Visibility.Visible : Visibility.Collapsed;
            volume.SliderVisibility = Visibility.Visible;
            volume.MuteVisibility = Visibility.Visible;
            volume.TextVisibility = Visibility.Visible;

            AudioMixer mixer = m_MainController.GetAudioMixer();

            // Register each VuMeter once the conrol is created, so the VU mixer is set at the right value
            mixer.AddVU(volume);

            return volume;
        }

        /// <summary>
        /// Opens or closes the config popup named in the button's InputConfigData; an indeterminate
        /// (null) checked state, a missing button or a data context of another type does nothing.
        /// </summary>
        private void ToggleConfigButton(ToggleButton button)
        {
            if (button == null || button.IsChecked == null || button.DataContext == null)
            {
                return;
            }

            InputConfigData configData = button.DataContext as InputConfigData;

            if (configData == null)
            {
                return;
            }

            configData.ConfigPopup.DataContext = null;

            if (button.IsChecked.Value)
            {
                // When checked, the popup is bound to the button and given the header data as its
                // DataContext so its template can reach the header text and controller.
                UiUtils.BindPopupToToggleButton(button, configData.ConfigPopup);

                if (configData.ConfigPopup != null)
                {
                    configData.ConfigPopup.DataContext = configData;
                }
            }
            else
            {
                UiUtils.UnbindPopupToToggleButton(button, configData.ConfigPopup);
            }
        }

        /// <summary>
        /// Runs after the playlist slider changes; a playlist with no items needs no refresh.
        /// </summary>
        private void OnPlaylistVolumeChanged(object sender, RoutedEventArgs e)
        {
            VolumeControl volume = sender as VolumeControl;

            if (volume == null)
            {
                return;
            }

            PlaylistVolumeController volumeController = volume.Controller as PlaylistVolumeController;

            if (volumeController == null)
            {
                return;
            }

            PlaylistModel playlist = volumeController.Playlist;

            if (playlist.Count == 0)
            {
                return;
            }

            // Outputs are walked from index 0 until Output returns null, so the loop covers
            // however many outputs the model exposes.
            for (int i = 0; m_MainModel.Output(i) != null; i++)
            {
                OutputModel output = m_MainModel.Output(i);

                // If the output is playing that specific playlist...
                if (output.ActiveMode == OutputModel.Mode.ePlaylist && output.Playlist == playlist)
                {
                    // Refresh the playlist so the datalinks reflect the changes made
                    m_MainController.Playa(i).RefreshProject();
                }
            }
        }

        private void OnConfigButtonToggled(object sender, RoutedEventArgs e)
        {
            ToggleConfigButton(sender as ToggleButton);
        }

        private void OnClosePopupClicked(object sender, RoutedEventArgs e)
        {
            UiUtils.CloseParentPopup<DependencyObject>(sender as DependencyObject);
        }

        /// <summary>
        /// Persists the current ScaleType under this panel's session section whenever the VU
        /// markings selection changes.
        /// </summary>
        private void OnVuMarkingsComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            // The enum values correspond to the combobox indices, no need to use SelectedIndex
            SessionHandler.GetSessionHandler().SetAttribute("ScaleType", ScaleType.ToString(), SessionSerializationName, false);
        }

        /// <summary>
        /// Data context for a header template: the label, the controller behind the slot, and the
        /// config popup, which is null for headers without a config button.
        /// </summary>
        private class InputConfigData
        {
            public InputConfigData(string headerText, IVolumeController controller, Popup configPopup)
            {
                HeaderText = headerText;
                Controller = controller;
                ConfigPopup = configPopup;
            }

            public string HeaderText
            {
                get;
                set;
            }

            public IVolumeController Controller
            {
                get;
                set;
            }

            public Popup ConfigPopup
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Data context for the slot templates, holding the header element and the volume element
        /// that the template places side by side.
        /// </summary>
        private class VolumeControlSlotData
        {
            public VolumeControlSlotData(FrameworkElement header, FrameworkElement volumeControl)
            {
                Header = header;
                Volume = volumeControl;
            }

            public FrameworkElement Header
            {
                get;
                set;
            }

            public FrameworkElement Volume
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Exposes a playlist's music track as a volume controller, with a fixed range of -60 to 20
        /// and a default of 0.
        /// </summary>
        private class PlaylistVolumeController : ObservableObject, IVolumeController
        {
            private PlaylistModel m_Playlist;

            public double MinimumVolume
            {
                get
                {
                    return -60;
                }
            }

            public double MaximumVolume
            {
                get
                {
                    return 20;
                }
            }

            public double DefaultVolume
            {
                get
                {
                    return 0;
                }
            }

            public double CurrentVolume
            {
                get
                {
                    // With no playlist set, volume reads as 0, mute reads as on, and writes to
                    // either property are ignored.
                    if (m_Playlist == null)
                    {
                        return 0;
                    }

                    return m_Playlist.MusicTrack.Volume;
                }
                set
                {
                    if (m_Playlist == null)
                    {
                        return;
                    }

                    m_Playlist.MusicTrack.Volume = value;
                }
            }

            public bool Mute
            {
                get
                {
                    // Mute is the inverse of the music track's IsEnabled flag, so muting disables
                    // the track rather than changing its volume.
                    return m_Playlist == null || !m_Playlist.MusicTrack.IsEnabled;
                }
                set
                {
                    if (m_Playlist == null)
                    {
                        return;
                    }

                    m_Playlist.MusicTrack.IsEnabled = !value;;
                }
            }

            public bool CanChangeVolume
            {
                get
                {
                    // The slider can only be moved while the track is enabled.
                    return !Mute;
                }
            }

            public bool IsVolumeChanging
            {
                get
                {
                    return Playlist.IsMusicTrackChanging;
                }
                set
                {
                    Playlist.IsMusicTrackChanging = value;
                }
            }

            public PlaylistModel Playlist
            {
                get
                {
                    return m_Playlist;
                }

                set
                {
                    if (m_Playlist == value)
                    {
                        return;
                    }

                    // The PropertyChanged subscription moves from the old track to the new one, so
                    // changes from a replaced playlist no longer reach this controller.
                    if (m_Playlist != null)
                    {
                        m_Playlist.MusicTrack.PropertyChanged -= new PropertyChangedEventHandler(OnPlaylistMusicTrackChanged);
                    }

                    m_Playlist = value;

                    if (m_Playlist != null)
                    {
                        m_Playlist.MusicTrack.PropertyChanged += new PropertyChangedEventHandler(OnPlaylistMusicTrackChanged);
                    }

                    // All properties that depend on the playlist are announced, because swapping
                    // the playlist changes their values together.
                    OnPropertyChanged("Playlist");
                    OnPropertyChanged("CurrentVolume");
                    OnPropertyChanged("Mute");
                    OnPropertyChanged("CanChangeVolume");
                }
            }

            /// <summary>
            /// Translates music track property names into this controller's names: Volume becomes
            /// CurrentVolume, and IsEnabled becomes Mute and CanChangeVolume.
            /// </summary>
            private void OnPlaylistMusicTrackChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "Volume":
                        OnPropertyChanged("CurrentVolume");
                        break;

                    case "IsEnabled":
                        OnPropertyChanged("Mute");
                        OnPropertyChanged("CanChangeVolume");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Chooses between two item templates for a ComboBox, one for the closed selection box and one
    /// for the entries in the drop-down list.
    /// </summary>
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectedTemplate { get; set; }
        public DataTemplate DropDownTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ContentPresenter owner = container as ContentPresenter;

            // Without a ContentPresenter there is no way to tell where the item is shown, so the
            // base selector decides.
            if (owner == null)
            {
                return base.SelectTemplate(item, container);
            }

            // Determines whether this cell is part of the ComboBox header
            if (owner.TemplatedParent is ComboBox)
            {
                return SelectedTemplate;
            }
            else
            {
                return DropDownTemplate;
            }
        }
    }
}
