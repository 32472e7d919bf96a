/*
 * Root view model for external application settings. It exposes the ExternalApp entries, bound as
 * ExternalAppsList, which are null until assigned and notify only when a different collection
 * instance is set.
 */
using System.Collections.ObjectModel;

namespace Framework.UI.Video.ExternalApp
{
	public class ExternalAppSettings : RootViewModel<FrameWork.Data.ExternalApp.settings.Builder>
	{
		public ExternalAppSettings(string fc4name) : base(fc4name)
		{
		}

		private ObservableCollection<ExternalApp> _ExternalApps;
        [VmBinding("ExternalAppsList")]
		public ObservableCollection<ExternalApp> ExternalApps
		{
			get { return _ExternalApps; }
			set
			{
				if (_ExternalApps == value) { return; }
				_ExternalApps = value;
				NotifyPropertyChanged("ExternalApps");
			}
		}
	}
}
