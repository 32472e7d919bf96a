/*
 * Root view model for external output settings, typed on the Output input_settings builder. It
 * holds bound lists of video and audio outputs, each created empty, and one genlock child.
 */
namespace Framework.UI.Video.External
{
	public class OutputSettings : RootViewModel<FrameWork.Data.Ext.Output.input_settings.Builder>
	{
		public OutputSettings(string fcName) : base(fcName)
		{
		}

		[VmBinding("VideoOutputsList")]
		public ThreadSafeObservableCollection<VideoOutput> VideoOutputs
		{
			get;
			set;
		} = new ThreadSafeObservableCollection<VideoOutput>();

		[VmBinding("AudioOutputsList")]
		public ThreadSafeObservableCollection<AudioOutput> AudioOutputs
		{
			get;
			set;
		} = new ThreadSafeObservableCollection<AudioOutput>();

        /// <summary>
        /// Null until assigned. The setter ignores the same reference and otherwise notifies under
        /// the name GenlockType.
        /// </summary>
        private GenlockInput _GenlockType;
        [VmBinding("GenlockType")]
        public GenlockInput GenlockType
        {
            get { return _GenlockType; }
            set
            {
                if (_GenlockType == value) { return; }
                _GenlockType = value;
                NotifyPropertyChanged("GenlockType");
            }
        }



	}
}
