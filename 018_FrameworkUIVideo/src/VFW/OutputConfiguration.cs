/*
 * Video output configuration as a root view model whose Outputs collection of VideoSettings binds
 * to OutputsList of output_configuration.Builder and notifies only when the collection reference
 * changes.
 */
using FrameWork.Data.VFW.Render.Settings;
using Framework.UI.Video.Launcher;
using System.Collections.ObjectModel;

namespace Framework.UI.Video.VFW
{
	public class OutputConfiguration : RootViewModelEvent<output_configuration.Builder>
	{
		[VmBinding("OutputsList")]
		public ObservableCollection<VideoSettings> Outputs
		{
			get { return _Outputs; }
			set
			{
				if (value == _Outputs) return;

				_Outputs = value;
				NotifyPropertyChanged("Outputs");
			}
		}
		private ObservableCollection<VideoSettings> _Outputs;

		public OutputConfiguration(string fc4name) : base(fc4name) { }
	}
}
