/*
 * Tracks a frame count, an offset count and a rational frame rate, and derives seconds and frames
 * per second from them. Each derived value returns 0 instead of dividing when a needed part is
 * zero. A change notification for the count or either frame rate part also notifies CurrentTime
 * and Framerate, so bound views refresh.
 */
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
	public sealed class StreamingTimecode : DynamicBindableObject
	{
		public double CurrentTime
		{
			// Seconds are frames times denominator over numerator: 300 frames at 30000/1001 give
			// 300*1001/30000 = 10.01.
			get { return (FrameCount != 0 && FramerateD != 0 && FramerateN != 0) ? (double)((double)(FrameCount * FramerateD) / (double)FramerateN) : 0; }
		}

		public double OffsetTime
		{
			get { return (FrameCountOffset != 0 && FramerateD != 0 && FramerateN != 0) ? (double)((double)(FrameCountOffset * FramerateD) / (double)FramerateN) : 0; }
		}
		
		public double Framerate
		{
			get { return (FramerateD != 0 && FramerateN != 0) ? ((double)FramerateN / (double)FramerateD) : 0; }
		}

		public long FrameCount
		{
			get => GetPropertyValue<long>("FrameCount");
			set => SetPropertyValue("FrameCount", value);
		}
		public long FrameCountOffset
		{
			get => GetPropertyValue<long>("FrameCountOffset");
			set => SetPropertyValue("FrameCountOffset", value);
		}
		public int FramerateN
		{
			get => GetPropertyValue<int>("FramerateN");
			set => SetPropertyValue("FramerateN", value);
		}
		public int FramerateD
		{
			get => GetPropertyValue<int>("FramerateD");
			set => SetPropertyValue("FramerateD", value);
		}

		public StreamingTimecode()
		{
			FrameCount = 0;
			FramerateD = 1001;
			FramerateN = 30000;
			FrameCountOffset = 0;
		}

		/// <summary>
		/// The extra notifications use names outside the checked three, so the recursion stops
		/// after one level.
		/// </summary>
		protected override void NotifyPropertyChanged(string propertyName)
		{
			base.NotifyPropertyChanged(propertyName);
			if (string.Compare(propertyName, "FrameCount") == 0
				|| string.Compare(propertyName, "FramerateN") == 0
				|| string.Compare(propertyName, "FramerateD") == 0)
			{
				NotifyPropertyChanged("CurrentTime");
				NotifyPropertyChanged("Framerate");
			}
		}
	}
}
