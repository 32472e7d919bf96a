using System.Collections.Generic;
using Google.ProtocolBuffers;
using Framework.UI;
using SB = System.Windows;
using FrameWork.Communication4.CLR;
using FrameWork.Data.HardwareAssets;
using FrameWork.Data.Switcher;

namespace Framework.UI.Video
{
	/// <summary>
	/// <para>Class declaration for SettingsUI::RootViewModel.</para>
	/// </summary>
	public class SettingsUI : RootViewModel<settings_ui.Builder>
	{
		/// <summary>
		/// The setters below compare by reference. Editing items inside the same list raises no
		/// notification, so assign a new list to notify.
		/// </summary>
		private List<VideoSourceDesc> _VideoSources;
		private List<AudioIoDesc> _AudioInputs;
		private List<AudioIoDesc> _AudioOutputs;

		/// <summary>
		/// <para>Initializes a new instance of the <see cref="SettingsUI"/> class.</para>
		/// </summary>
		/// <param name="fc4name">The name to use when communicating with
		/// FrameControl.</param>
		public SettingsUI(string fc4name) : base(fc4name)
		{
		}

		/// <summary>
		/// <para>Binding for the Video Source descriptions.</para>
		/// </summary>
		[VmBinding("VideoSourcesList")]
        public List<VideoSourceDesc> VideoSources
		{
			get
			{
				return _VideoSources;
			}
			set
			{
				// Bound to the back-end field VideoSourcesList.
				if (value == _VideoSources)
					return;
				_VideoSources = value;
				NotifyPropertyChanged("VideoSources");
            }
        }

		/// <summary>
		/// <para>Binding for the Audio Input descriptions.</para>
		/// </summary>
		[VmBinding("AudioInputsList")]
        public List<AudioIoDesc> AudioInputs
		{
			get
			{
				return _AudioInputs;
			}
			set
			{
				// Bound to the back-end field AudioInputsList.
				if (value == _AudioInputs)
					return;
				_AudioInputs = value;
				NotifyPropertyChanged("AudioInputs");
            }
        }

		/// <summary>
		/// <para>Binding for the Audio Output descriptions.</para>
		/// </summary>
		[VmBinding("AudioOutputsList")]
        public List<AudioIoDesc> AudioOutputs
		{
			get
			{
				return _AudioOutputs;
			}
			set
			{
				// Bound to the back-end field AudioOutputsList.
				if (value == _AudioOutputs)
					return;
				_AudioOutputs = value;
				NotifyPropertyChanged("AudioOutputs");
            }
        }		
    }
}
