/*
 * Holds one display LUT entry of the switcher display settings: an id, a name and a file path,
 * each bound by VmBinding to the same-named field of the lut_type builder and given a custom
 * default through Fc4Default. Every setter ignores a value equal to the current one and raises a
 * change notification only on a real change.
 */
using System;


namespace Framework.UI.Video.Switcher.DisplaySettings
{
	public class DisplayLut : ViewModel
	{
		#region members
		private String _Id;
		private string _Name;
		private string _FilePath;
		#endregion //members
	
		public DisplayLut( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		public override void Init()
		{
			base.Init();
		}

		#region multiplexer properties

		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "00000000-0000-0000-0000-000000000001")]
		[VmBinding("Id", typeof(FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder))]
		public string IdStr
		{
			get { return _Id; }
			set
			{
				if (value == _Id) return;
				_Id = value;
				NotifyPropertyChanged(nameof(IdStr));
			}
		}
		 
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
		[VmBinding("Name", typeof(FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder))]
		public string Name
		{
			get { return _Name; }
			set
			{
				if (value == _Name) return;
				_Name = value;
				NotifyPropertyChanged(nameof(Name));
			}
		}
		 
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "None")]
		[VmBinding("FilePath", typeof(FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder))]
		public string FilePath
		{
			get { return _FilePath; }
			set
			{
				if (value == _FilePath) return;
				_FilePath = value;
				NotifyPropertyChanged(nameof(FilePath));
			}
		}
		#endregion //multiplexer properties
		
		/// <summary>
		/// Passes false to the base whatever isNewViewModel holds, so the base reset always runs as
		/// it does for an existing view model.
		/// </summary>
		public override void RestoreDefaults(bool isNewViewModel = false)
		{
			base.RestoreDefaults(false);
		}
	}
}
