/*
 * Root view model for external input settings, holding separately bound lists of video and audio
 * inputs. Each list starts empty.
 */
using Framework.UI;


namespace Framework.UI.Video.External
{
	public class InputSettings : RootViewModel<FrameWork.Data.Ext.Input.input_settings.Builder>
	{
		public InputSettings(string fcName)
			: base(fcName)
		{
		}

		[VmBinding("VideoInputsList")]
		public ThreadSafeObservableCollection<VideoInput> VideoInputs
		{
			get;
			set;
		}= new ThreadSafeObservableCollection<VideoInput>();
		
		[VmBinding("AudioInputsList")]
		public ThreadSafeObservableCollection<AudioInput> AudioInputs
		{
			get;
			set;
		} = new ThreadSafeObservableCollection<AudioInput>();
	}
}
