
/*
 * Holds a rectangle as four integer edges, left, right, top and bottom, each bound by VmBinding
 * with a custom default of 0. Setters store the number as given, ignore a value equal to the
 * current one and notify bindings only on a real change; nothing here ties one edge to another.
 */
namespace Framework.UI.Video.Switcher.DisplaySettings
{
	public class Region : ViewModel
	{
		#region members
		private int _Left;
		private int _Right;
		private int _Top;
		private int _Bottom;
		#endregion //members
	
		public Region( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region multiplexer properties

		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
		public int Left
		{
			get { return _Left; }
			set
			{
				if (value == _Left) return;
				_Left = value;
				NotifyPropertyChanged(nameof(Left));
			}
		}
		 
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
		public int Right
		{
			get { return _Right; }
			set
			{
				if (value == _Right) return;
				_Right = value;
				NotifyPropertyChanged(nameof(Right));
			}
		}
		 
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
		public int Top
		{
			get { return _Top; }
			set
			{
				if (value == _Top) return;
				_Top = value;
				NotifyPropertyChanged(nameof(Top));
			}
		}
		 
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
		public int Bottom
		{
			get { return _Bottom; }
			set
			{
				if (value == _Bottom) return;
				_Bottom = value;
				NotifyPropertyChanged(nameof(Bottom));
		}
	}

		#endregion //multiplexer properties
	}
}
