namespace Framework.UI.Video.Switcher.DisplaySettings
{
	/// <summary>
	/// The native window handles of the switcher display (display_settings switcher_windows_type).
	/// </summary>
	public class SwitcherWindows : ViewModel
	{
		#region members
		private long _HwndPreviews;
		private long _HwndContainer;
		#endregion //members

		public SwitcherWindows( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		/// <summary>The engine has given the previews' window handle (022's switcher window starts the help on it).</summary>
		public event System.EventHandler<System.IntPtr> HwndPreviewsUpdated;

		/// <summary>The engine has given the container's window handle.</summary>
		public event System.EventHandler<System.IntPtr> HwndContainerUpdated;

		#region multiplexer properties

		[VmBinding]
		public long HwndPreviews
		{
			get { return _HwndPreviews; }
			set
			{
				if (value == _HwndPreviews) return;
				_HwndPreviews = value;
				NotifyPropertyChanged(nameof(HwndPreviews));
				HwndPreviewsUpdated?.Invoke(this, (System.IntPtr)value);
			}
		}

		[VmBinding]
		public long HwndContainer
		{
			get { return _HwndContainer; }
			set
			{
				if (value == _HwndContainer) return;
				_HwndContainer = value;
				NotifyPropertyChanged(nameof(HwndContainer));
				HwndContainerUpdated?.Invoke(this, (System.IntPtr)value);
			}
		}

		#endregion //multiplexer properties
	}
}
