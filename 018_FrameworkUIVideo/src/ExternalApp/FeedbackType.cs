/*
 * View models for feedback from external applications. The FeedbackType root holds a list of
 * AppType entries, and each AppType holds a window handle and a list of RectType caller
 * rectangles. The collections are null until assigned, and their setters notify only when a
 * different collection instance is assigned.
 */
using System;
using System.Collections.ObjectModel;

namespace Framework.UI.Video.ExternalApp
{
	public class AppType : ViewModel<FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Builder>
	{
		/// <summary>
		/// One caller rectangle. Every setter skips unchanged values, and no range is checked on
		/// any field.
		/// </summary>
		public class RectType : ViewModel<FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type.Builder>
		{
			public RectType(RootViewModel owner, ViewModel parent)
				: base(owner, parent) 
			{

			}

			/// <summary>
			/// CallerIndex starts at -1, while Left, Top, Width and Height start at 0.
			/// </summary>
			private int _callerIndex = -1;
			[VmBinding]
			public int CallerIndex
			{
				get { return _callerIndex; }
				set 
				{
					if (value == _callerIndex) { return; }
					_callerIndex = value;
					NotifyPropertyChanged("CallerIndex");
				}
			}

			private int _left;
			[VmBinding]
			public int Left
			{
				get { return _left; }
				set
				{
					if (value == _left) { return; }
					_left = value;
					NotifyPropertyChanged("Left");
				}
			}

			private int _top;
			[VmBinding]
			public int Top
			{
				get { return _top; }
				set
				{
					if (value == _top) { return; }
					_top = value;
					NotifyPropertyChanged("Top");
				}
			}

			private int _width;
			[VmBinding]
			public int Width
			{
				get { return _width; }
				set
				{
					if (value == _width) { return; }
					_width = value;
					NotifyPropertyChanged("Width");
				}
			}

			private int _height;
			[VmBinding]
			public int Height
			{
				get { return _height; }
				set
				{
					if (value == _height) { return; }
					_height = value;
					NotifyPropertyChanged("Height");
				}
			}
		}
	
		public AppType(RootViewModel owner, ViewModel parent) : base(owner, parent) 
		{
		}

		/// <summary>
		/// Bound under the name WindowHandle; notifications use WindowHandleValue.
		/// </summary>
		private Int64 _WindowHandleValue;
		[VmBinding("WindowHandle")]
		public Int64 WindowHandleValue
		{
			get { return _WindowHandleValue; }
			set
			{
				if (value == _WindowHandleValue) { return; }
				_WindowHandleValue = value;
				NotifyPropertyChanged("WindowHandleValue");
			}
		}

		/// <summary>
		/// Converts to and from the 64-bit stored value, as in ExternalApp. In a 32-bit process, a
		/// stored value outside the Int32 range makes the getter throw OverflowException.
		/// </summary>
		public IntPtr WindowHandle
		{
			get { return new IntPtr(WindowHandleValue); }
			set { this.WindowHandleValue = value.ToInt64(); }
		}

		/// <summary>
		/// Bound as CallersList.
		/// </summary>
		private ObservableCollection<RectType> _callers;
		[VmBinding("CallersList")]
		public ObservableCollection<RectType> Callers
		{
			get { return _callers; }
			set
			{
				if (value == _callers) { return; }
				_callers = value;
				NotifyPropertyChanged("Callers");
			}
		}
	}

    public class FeedbackType : RootViewModel<FrameWork.Data.ExternalApp.settings.Types.feedback_type.Builder>
    {
        public FeedbackType(string fc4name) : base(fc4name)
        {
        }

		/// <summary>
		/// Bound as AppsList.
		/// </summary>
		private ObservableCollection<AppType> _appsList;
		[VmBinding("AppsList")]
		public ObservableCollection<AppType> Apps
		{
			get { return _appsList; }
			set
			{
				if (value == _appsList) { return; }
				_appsList = value;
				NotifyPropertyChanged("Apps");
			}
		}
    }
}
