/*
 * Holds the configuration of one external input as a WPF DependencyObject so views can bind to it.
 * It covers titles, grab and record locations, network output, recorders, source controllers,
 * audio metering, procamp and auto color. The three name properties share the DP_Changed callback.
 * It raises NameChangedEvent with the property name and, for the display name, copies the value
 * into the shared HwInputList entry at InputNum. Changing the video source controller raises
 * ExternalInputSourceControllerChanged. SaveState and LoadState persist only the display name.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Windows;
using Components.UI.Switcher;
using Framework.UI.Video.Network.Output;

namespace Components.UI.Ext
{
	/// <summary>
	/// Summary description for ExtInputConfigViewModel.
	/// </summary>
	public class ExtInputConfigViewModel : DependencyObject
	{
		/// <summary>
		/// Raised from OnExternalInputSourceControllerChanged with the new video controller as
		/// sender, not this view model; changes to the audio controller do not raise it.
		/// </summary>
		public event EventHandler ExternalInputSourceControllerChanged;

        /// <summary>
        ///Title
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register
            ("Title", typeof(String), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Cleared to empty by Reset.
        /// </summary>
        public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		
		/// <summary>
		///Grab Folder
		/// </summary>
		public static readonly DependencyProperty GrabFolderProperty = DependencyProperty.Register
			("GrabFolder", typeof(String), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(string.Empty));

		/// <summary>
		/// Cleared by Reset, while GrabFileName, RecordFolder and RecordFileName keep their values
		/// there.
		/// </summary>
		public string GrabFolder
		{
			get { return (string)GetValue(GrabFolderProperty); }
			set { SetValue(GrabFolderProperty, value); }
		}

        /// <summary>
        ///Grab FileName Format
        /// </summary>
        public static readonly DependencyProperty GrabFileNameProperty = DependencyProperty.Register
            ("GrabFileName", typeof(String), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(string.Empty));

        public string GrabFileName
        {
            get { return (string)GetValue(GrabFileNameProperty); }
            set { SetValue(GrabFileNameProperty, value); }
        }

        /// <summary>
        ///Record Folder
        /// </summary>
        public static readonly DependencyProperty RecordFolderProperty = DependencyProperty.Register
            ("RecordFolder", typeof(String), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(string.Empty));

        public string RecordFolder
        {
            get { return (string)GetValue(RecordFolderProperty); }
            set { SetValue(RecordFolderProperty, value); }
        }

        /// <summary>
        ///Record FileName Format
        /// </summary>
        public static readonly DependencyProperty RecordFileNameProperty = DependencyProperty.Register
            ("RecordFileName", typeof(String), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(string.Empty));

        public string RecordFileName
        {
            get { return (string)GetValue(RecordFileNameProperty); }
            set { SetValue(RecordFileNameProperty, value); }
        }

        /// <summary>
        /// Network Output
        /// </summary>
        public static readonly DependencyProperty NetworkOutputConfigProperty = DependencyProperty.Register
            ("NetworkOutput", typeof(Output), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// The backing field is NetworkOutputConfigProperty, but it is registered under the name
        /// "NetworkOutput", matching this wrapper, which is the name bindings use.
        /// </summary>
        public Output NetworkOutput
        {
            get { return (Output)GetValue(NetworkOutputConfigProperty); }
            set { SetValue(NetworkOutputConfigProperty, value); }
        }

        /// <summary>
        /// Recorder
        /// </summary>
        public static readonly DependencyProperty RecorderProperty = DependencyProperty.Register
            ("Recorder", typeof(Recorder), typeof(ExtInputConfigViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Default is null; nothing in this class sets or clears it, including Reset.
        /// </summary>
        public Recorder Recorder
        {
            get { return (Recorder)GetValue(RecorderProperty); }
            set { SetValue(RecorderProperty, value); }
        }

        /// <summary>
        /// NDIRecorder
        /// </summary>
        public static readonly DependencyProperty NDIRecorderProperty = DependencyProperty.Register
            ("NDIRecorder", typeof(NDIRecorder), typeof(ExtInputConfigViewModel), new PropertyMetadata(null));

        public NDIRecorder NDIRecorder
        {
            get { return (NDIRecorder)GetValue(NDIRecorderProperty); }
            set { SetValue(NDIRecorderProperty, value); }
        }
        /// <summary>
        ///Instance id
        /// </summary>
        public static readonly DependencyProperty InputNumberProperty = DependencyProperty.Register
            ("InputNum", typeof(int), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(-1));

        /// <summary>
        /// Defaults to -1. DP_Changed uses the current value to choose the HwInputList entry, so
        /// set it before HWInputDisplayName or before LoadState.
        /// </summary>
        public int InputNum
        {
            get { return (int)GetValue(InputNumberProperty); }
            set { SetValue(InputNumberProperty, value); }
        }

        /// <summary>
        /// Only this controller property has a change callback, so only video controller changes
        /// notify ExternalInputSourceControllerChanged.
        /// </summary>
        public static readonly DependencyProperty ExtInputVideoSourceControllerProperty = DependencyProperty.Register
                ("ExtInputVideoSourceController", typeof(ExternalInputSourceController), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null, OnExternalInputSourceControllerChanged));

        /// <summary>
        /// External Input source controller
        /// </summary>
        public ExternalInputSourceController ExtInputVideoSourceController
        {
            get { return (ExternalInputSourceController)GetValue(ExtInputVideoSourceControllerProperty); }
            set { SetValue(ExtInputVideoSourceControllerProperty, value); }
        }

        /// <summary>
        /// Registered without a callback; changing it raises no event.
        /// </summary>
        public static readonly DependencyProperty ExtInputAudioSourceControllerProperty = DependencyProperty.Register
                ("ExtInputAudioSourceController", typeof(ExternalInputSourceController), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// External Input source controller
        /// </summary>
        public ExternalInputSourceController ExtInputAudioSourceController
        {
            get { return (ExternalInputSourceController)GetValue(ExtInputAudioSourceControllerProperty); }
            set { SetValue(ExtInputAudioSourceControllerProperty, value); }
        }

        public static readonly DependencyProperty ExtOutputVideoSourceControllerProperty = DependencyProperty.Register
            ("ExtOutputVideoSourceController", typeof(ExternalOutputSourceController), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// External Ouput Source Controller - Video
        /// </summary>
        public ExternalOutputSourceController ExtOutputVideoSourceController
        {
            get { return (ExternalOutputSourceController)GetValue(ExtOutputVideoSourceControllerProperty); }
            set { SetValue(ExtOutputVideoSourceControllerProperty, value); }
        }

        public static readonly DependencyProperty ExtOutputAudioSourceControllerProperty = DependencyProperty.Register
            ("ExtOutputAudioSourceController", typeof(ExternalOutputSourceController), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// External Ouput Source Controller - Audio
        /// </summary>
        public ExternalOutputSourceController ExtOutputAudioSourceController
        {
            get { return (ExternalOutputSourceController)GetValue(ExtOutputAudioSourceControllerProperty); }
            set { SetValue(ExtOutputAudioSourceControllerProperty, value); }
        }

        /// <summary>
        /// AlphaMatteSourceInput
        /// </summary>
        public static readonly DependencyProperty AlphaMatteSourceInputProperty = DependencyProperty.Register
            ("AlphaMatteSourceInput", typeof(AlphaMatteSourceInput), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        public AlphaMatteSourceInput AlphaMatteSourceInput
        {
            get { return (AlphaMatteSourceInput)GetValue(AlphaMatteSourceInputProperty); }
            set { SetValue(AlphaMatteSourceInputProperty, value); }
        }

        /// <summary>
        /// One bool per entry, held in an observable collection so bound views see item changes;
        /// Reset sets the whole collection to null.
        /// </summary>
        public static readonly DependencyProperty ShowClippingWarningProperty = DependencyProperty.Register
          ("ShowClippingWarning", typeof(ObservableCollection<bool>), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        public ObservableCollection<bool> ShowClippingWarning
        {
            get { return (ObservableCollection<bool>)GetValue(ShowClippingWarningProperty); }
            set { SetValue(ShowClippingWarningProperty, value); }
        }

        public static readonly DependencyProperty VULevelProperty = DependencyProperty.Register
            ("VULevel", typeof(Framework.UI.Video.AudioMixer.VuLevel), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// Cleared to null by Reset.
        /// </summary>
        public Framework.UI.Video.AudioMixer.VuLevel VULevel
        {
            get { return (Framework.UI.Video.AudioMixer.VuLevel)GetValue(VULevelProperty); }
            set { SetValue(VULevelProperty, value); }
        }

        /// <summary>
        /// Defaults to index 0 and binds two-way by default, so a bound selector writes back
        /// without declaring Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedVuLabelIndexProperty = DependencyProperty.Register
            ("SelectedVuLabelIndex", typeof(int), typeof(ExtInputConfigViewModel), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int SelectedVuLabelIndex
        {
            get { return (int)GetValue(SelectedVuLabelIndexProperty); }
            set { SetValue(SelectedVuLabelIndexProperty, value); }
        }

        /// <summary>
        /// The field is named InputStreamProperty but is registered as "AudioStream", matching the
        /// wrapper below.
        /// </summary>
        public static readonly DependencyProperty InputStreamProperty = DependencyProperty.Register
            ("AudioStream", typeof(Framework.UI.Video.AudioControl.InputStream), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        public Framework.UI.Video.AudioControl.InputStream AudioStream
        {
            get { return (Framework.UI.Video.AudioControl.InputStream)GetValue(InputStreamProperty); }
            set { SetValue(InputStreamProperty, value); }
        }

        public static readonly DependencyProperty ProcampProperty = DependencyProperty.Register
            ("Procamp", typeof(Framework.UI.Video.Procamp), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// Cleared to null by Reset.
        /// </summary>
        public Framework.UI.Video.Procamp Procamp
        {
            get { return (Framework.UI.Video.Procamp)GetValue(ProcampProperty); }
            set { SetValue(ProcampProperty, value); }
        }

        public static readonly DependencyProperty AutoColorProperty = DependencyProperty.Register
            ("AutoColor", typeof(Framework.UI.Video.AutoColor.InputAutoColorConfig), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// Cleared to null by Reset.
        /// </summary>
        public Framework.UI.Video.AutoColor.InputAutoColorConfig AutoColor
        {
            get { return (Framework.UI.Video.AutoColor.InputAutoColorConfig)GetValue(AutoColorProperty); }
            set { SetValue(AutoColorProperty, value); }
        }

        /// <summary>
        /// HW Input Display Name
        /// </summary>
        public static readonly DependencyProperty HWInputDisplayNameProperty = DependencyProperty.Register(
            "HWInputDisplayName", typeof(string), typeof(ExtInputConfigViewModel), new PropertyMetadata("", DP_Changed));

        /// <summary>
        /// Default is empty; this is the only value SaveState writes, and every change also updates
        /// HwInputList via DP_Changed.
        /// </summary>
        public string HWInputDisplayName
        {
            get { return (string)GetValue(HWInputDisplayNameProperty); }
            set { SetValue(HWInputDisplayNameProperty, value); }
        }

        /// <summary>
        /// ConnectionFormatName
        /// </summary>
        public static readonly DependencyProperty ConnectionFormatNameProperty = DependencyProperty.Register(
            "ConnectionFormatName", typeof(string), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(string.Empty, DP_Changed));

        public string ConnectionFormatName
        {
            get { return (string)GetValue(ConnectionFormatNameProperty); }
            set { SetValue(ConnectionFormatNameProperty, value); }
        }

        /// <summary>
        /// Input Audio Type Name
        /// </summary>
        public static readonly DependencyProperty InputAudioTypeNameProperty = DependencyProperty.Register(
            "InputAudioTypeName", typeof(string), typeof(ExtInputConfigViewModel), new UIPropertyMetadata(string.Empty, DP_Changed));

        public string InputAudioTypeName
        {
            get { return (string)GetValue(InputAudioTypeNameProperty); }
            set { SetValue(InputAudioTypeNameProperty, value); }
        }

        /// <summary>
        /// Signature used by NameChangedEvent, carrying the changed property name.
        /// </summary>
        public delegate void NameChangeHandler(object sender, NameChangeEventArgs data);

        /// <summary>
        /// Raised for changes to HWInputDisplayName, ConnectionFormatName and InputAudioTypeName.
        /// </summary>
        public event NameChangeHandler NameChangedEvent;

        /// <summary>
        /// WPF invokes this only when the effective value of one of the three name properties
        /// changes, so assigning the same string again does nothing.
        /// </summary>
        private static void DP_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExtInputConfigViewModel indata = d as ExtInputConfigViewModel;

            if (e.Property.Equals(HWInputDisplayNameProperty) || e.Property.Equals(ConnectionFormatNameProperty) || e.Property.Equals(InputAudioTypeNameProperty))
            {
                // DependencyProperty.ToString returns the registered name, so listeners receive
                // for example "ConnectionFormatName".
                indata.OnChanged(e.Property.ToString());
                
                if (e.Property.Equals(HWInputDisplayNameProperty))
                {
                    HwInputList ilist = HwInputList.Instance;
                    // GrowToIndex is called with the same InputNum right before the indexer uses
                    // it to store the new display name.
                    ilist.GrowToIndex(indata.InputNum);
                    ilist[indata.InputNum].DisplayName = indata.HWInputDisplayName;
                }
            }
        }

        /// <summary>
        /// Raises NameChangedEvent with this view model as sender; no subscribers means no call.
        /// </summary>
        protected void OnChanged(string property)
        {
            if (NameChangedEvent != null)
            {
                NameChangedEvent(this, new NameChangeEventArgs(property));
            }
        }

        /// <summary>
        /// Save the ext input config row to the XML file
        /// </summary>
        /// <returns>the element to add to the parent</returns>
        public virtual XElement SaveState()
        {
            // Example: a display name of "Cam 1" yields <input_config_row name="Cam 1" />; a null
            // name is written as an empty attribute, so the attribute is always present.
            return new XElement("input_config_row",
                                   new XAttribute("name", HWInputDisplayName ?? string.Empty)
                               );
        }

        /// <summary>
        /// Load the ext input config row from the XML element
        /// </summary>
        /// <param name="element">the element to read from</param>
        public virtual void LoadState(XElement element)
        {
            // A null element leaves the current state unchanged.
            if ( element == null )
            {
                return;
            }

            // A missing attribute keeps the current name; assigning goes through DP_Changed, so
            // loading a different name also raises NameChangedEvent and updates HwInputList.
            if (element.Attribute("name") != null)
            {
                HWInputDisplayName = element.Attribute("name").Value;
            }
        }

        /// <summary>
        /// Clear the Local variables
        /// </summary>
        public virtual void Reset()
        {
            // Clears only these display and metering values; controllers, recorders, InputNum,
            // record settings and the name properties keep their values.
            Title = string.Empty;
            GrabFolder = string.Empty;
            VULevel = null;
            ShowClippingWarning = null;
            AudioStream = null;
            Procamp = null;
            AutoColor = null;
        }

        private static void OnExternalInputSourceControllerChanged(DependencyObject obj,
                                                             DependencyPropertyChangedEventArgs prop)
        {
            // The type test guards the cast below, since WPF passes the owner as a plain
            // DependencyObject.
            if (obj is ExtInputConfigViewModel)
            {
                ExtInputConfigViewModel senderObj = obj as ExtInputConfigViewModel;
                if (senderObj.ExternalInputSourceControllerChanged != null)
                {
                    // The new video controller is read back from the property and passed as
                    // sender, with empty args.
                    senderObj.ExternalInputSourceControllerChanged(senderObj.ExtInputVideoSourceController, EventArgs.Empty);
                }
            }           
        }
	}

    /// <summary>
    /// Name change event argument
    /// </summary>
    public class NameChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Property for notifying a change to the property
        /// </summary>
        public string Property { get; set; }
        /// <summary>
        /// Stores the name of the property that changed, as passed by OnChanged.
        /// </summary>
        public NameChangeEventArgs(string prop) : base()
        {
            Property = prop;
        }
    }
}
