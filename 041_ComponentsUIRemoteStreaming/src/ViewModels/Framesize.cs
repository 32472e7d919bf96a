/*
 * A bindable frame width and height whose DisplayName joins them as "WIDTHxHEIGHT", e.g. 1280 and
 * 720 give "1280x720".
 */
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
	public class Framesize : DynamicBindableObject
	{
		public int FrameWidth
		{
			get => GetPropertyValue<int>("FrameWidth");
			// DisplayName is derived from both sizes, so each setter also raises its change
			// notification.
			set { SetPropertyValue("FrameWidth", value); NotifyPropertyChanged("DisplayName"); }
		}

		public int FrameHeight
		{
			get => GetPropertyValue<int>("FrameHeight");
			set { SetPropertyValue("FrameHeight", value); NotifyPropertyChanged("DisplayName"); }
		}

		public string DisplayName => string.Format("{0}x{1}", FrameWidth, FrameHeight);
	}
}
