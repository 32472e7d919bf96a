/*
 * View model for one external application entry: name, category, process id, window handle, path,
 * running state, layout text, capture and tracking flags, and a nested relearn command. Each
 * bindable setter skips unchanged values and raises NotifyPropertyChanged. The window handle is
 * stored as a 64-bit integer for binding and exposed as an IntPtr through a wrapper property.
 */
using System;
using System.Runtime.InteropServices;

namespace Framework.UI.Video.ExternalApp
{
	public class ExternalApp : ViewModel<FrameWork.Data.ExternalApp.settings.Types.external_app_type.Builder>
	{
		/// <summary>
		/// Nested view model bound as the RelearnCommand child. Both of its properties only store
		/// their value and notify.
		/// </summary>
		public class RelearnCommandType : ViewModel<FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.Builder>
		{
			public RelearnCommandType(RootViewModel owner, ViewModel parent)
				: base(owner, parent)
			{

			}

			private FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum _Type;
			[VmBinding]
			public FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum Type
			{
				get { return _Type; }
				set
				{
					if (_Type == value) { return; }
					_Type = value;
					NotifyPropertyChanged("Type");
				}
			}


			private UInt64 _TimeStamp;
			[VmBinding]
			public UInt64 TimeStamp
			{
				get { return _TimeStamp; }
				set
				{
					if (_TimeStamp == value) { return; }
					_TimeStamp = value;
					NotifyPropertyChanged("TimeStamp");
				}
			}

		}

		public ExternalApp(RootViewModel owner, ViewModel parent) : base(owner, parent)
		{
		}

		/// <summary>
		/// Strings start empty rather than null; a null assigned later is stored as is and
		/// notified.
		/// </summary>
		private string _Name = string.Empty;
		[VmBinding]
		public string Name
		{
			get { return _Name; }
			set
			{
				if (value == _Name) { return; }
				_Name = value;
				NotifyPropertyChanged("Name");
			}
		}
       
        private string _Category = string.Empty;
        [VmBinding]
        public string Category
        {
            get { return _Category; }
            set
            {
                if (value == _Category) { return; }
                _Category = value;
                NotifyPropertyChanged("Category");
            }
        }
   
		private Int32 _ProcessId = 0;
		[VmBinding]
		public Int32 ProcessId
		{
			get { return _ProcessId; }
			set
			{
				if (value == _ProcessId) { return; }
				_ProcessId = value;
				NotifyPropertyChanged("ProcessId");
			}
		}

		
		/// <summary>
		/// Bound under the name WindowHandle, while change notification uses the name
		/// WindowHandleValue.
		/// </summary>
		private Int64 _WindowHandleValue = 0;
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
		/// Not bindable itself and raises no notification of its own; it converts through
		/// WindowHandleValue. Example: a handle of 0x1A2B is stored as 6699. In a 32-bit process, a
		/// stored value outside the Int32 range makes the getter throw OverflowException.
		/// </summary>
		public IntPtr WindowHandle
		{
			get { return new IntPtr(WindowHandleValue); }
			set { this.WindowHandleValue = value.ToInt64(); }
		}


		private string _Path = string.Empty;
		[VmBinding]
		public string Path
		{
			get { return _Path; }
			set
			{
				if (value == _Path) { return; }
				_Path = value;
				NotifyPropertyChanged("Path");
			}
		}

		private bool _IsRunning = false;
		[VmBinding]
		public bool IsRunning
		{
			get { return _IsRunning; }
			set
			{
				if (value == _IsRunning) { return; }
				_IsRunning = value;
				NotifyPropertyChanged("IsRunning");
			}
		}

		private string _LayoutConfig = string.Empty;
		[VmBinding]
		public string LayoutConfig
		{
			get { return _LayoutConfig; }
			set
			{
				if (value == _LayoutConfig) { return; }
				_LayoutConfig = value;
				NotifyPropertyChanged("LayoutConfig");
			}
		}
		private bool _CursorCaptureEnabled = false;
		[VmBinding]
        public bool CursorCaptureEnabled
		{
			get { return _CursorCaptureEnabled; }
			set
			{
				if (value == _CursorCaptureEnabled) { return; }
                _CursorCaptureEnabled = value;
                NotifyPropertyChanged("CursorCaptureEnabled");
			}
		}

		private bool _CaptureMonitor = false;
		[VmBinding]
		public bool CaptureMonitor
		{
			get { return _CaptureMonitor; }
			set
			{
				if (value == _CaptureMonitor) { return; }
				_CaptureMonitor = value;
				NotifyPropertyChanged("CaptureMonitor");
			}
		}

		/// <summary>
		/// Tracking starts enabled, while the other flags start false.
		/// </summary>
		private bool _TrackingEnabled = true;
		[VmBinding]
		public bool TrackingEnabled
		{
			get { return _TrackingEnabled; }
			set
			{
				if (value == _TrackingEnabled) { return; }
				_TrackingEnabled = value;
				NotifyPropertyChanged("TrackingEnabled");
			}
		}

		/// <summary>
		/// Null until assigned; the setter compares by reference.
		/// </summary>
		private RelearnCommandType _RelearnCommand;
		[VmBinding]
		public RelearnCommandType RelearnCommand
		{
			get { return _RelearnCommand; }
			set
			{
				if (_RelearnCommand == value) { return; }
				_RelearnCommand = value;
				NotifyPropertyChanged("RelearnCommand");
			}
		}
	}
}
