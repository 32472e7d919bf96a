/*
 * Exposes the switcher's playback settings as one root view model over two state sources, the main
 * playback_settings data and its UI data, named by the default constants or by the caller.
 * PhysicalInputs maps to PhysicalList in both, so each PhysicalInput can draw fields from either
 * source; its UI speed comes from the UI data.
 */
using System.Collections.ObjectModel;


namespace Framework.UI.Video.Switcher.PlaybackSettings
{
	public class PlaybackSettings : RootViewModel
	{
		#region members

		private const string FC4NAME = "Switcher.playback_settings";
		private const string UIFC4NAME = "Switcher.playback_settings.UI";
		private ObservableCollection<PhysicalInput> _PhysicalInputs;

		#endregion //members

		public PlaybackSettings() : base(new IVmStateData[] {
			new VmStateData<FrameWork.Data.Switcher.playback_settings.Builder>(FC4NAME),
			new VmStateData<FrameWork.Data.Switcher.playback_settings_ui.Builder>(UIFC4NAME) }) { }
		public PlaybackSettings(string fcName, string uiFcName) : base(new IVmStateData[] {
			new VmStateData<FrameWork.Data.Switcher.playback_settings.Builder>(fcName),
			new VmStateData<FrameWork.Data.Switcher.playback_settings_ui.Builder>(uiFcName) }) { }

		#region multiplexer properties

		[VmBinding("PhysicalList", typeof(FrameWork.Data.Switcher.playback_settings.Builder))]
		[VmBinding("PhysicalList", typeof(FrameWork.Data.Switcher.playback_settings_ui.Builder))]
		public ObservableCollection<PhysicalInput> PhysicalInputs
		{
			get { return _PhysicalInputs; }
			set
			{
				if (value == _PhysicalInputs) return;
				_PhysicalInputs = value;
				NotifyPropertyChanged(nameof(PhysicalInputs));
			}
		}
		#endregion //multiplexer properties
	}
}
