/*
 * Keeps four edge values in two sets. Left, Right, Top and Bottom are bound to input_settings;
 * UiLeft, UiRight, UiTop, UiBottom and IsUiEnabled are bound to input_settings_ui. ApplyUiValues
 * ties the sets together: while IsUiEnabled is true the bound edges copy the UI edges, and while
 * it is false they are forced to 0. The setters call one another, and the equality guard at the
 * top of each setter is what ends the chain.
 */
using Components.UI.Shortcuts;

namespace Framework.UI.Video
{
	public class Limit:ViewModel
	{
		private float _Left;
		private float _Right;
		private float _Top;
		private float _Bottom;
		private float _UiLeft;
		private float _UiRight;
		private float _UiTop;
		private float _UiBottom;
		private bool _IsUiEnabled;

		public Limit(RootViewModel owner, ViewModel parent) : base(owner, parent)
		{ }

		[VmBinding("Left", typeof(FrameWork.Data.Switcher.input_settings.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Left
		{
			get { return _Left; }
			set 
			{
				// This guard ends the recursion below: ApplyUiValues assigns Left again, and that
				// second assignment finds an equal value and returns.
				if(value == _Left)
				{
					return;
				}

				_Left = value;
				NotifyPropertyChanged("Left");

				// With IsUiEnabled true, Left = 5 copies 5 into UiLeft; the UiLeft setter's
				// ApplyUiValues writes 5 back to Left, which is equal, so nothing loops. With
				// IsUiEnabled false, Left = 5 is stored and ApplyUiValues then sets it back to 0,
				// so a nonzero edge never persists.
				if (IsUiEnabled)
				{
					UiLeft = Left;
				}

				// This also re-applies the other three edges, so every setter leaves all four
				// bound edges consistent with the UI state.
				ApplyUiValues();
			}
		}

		[VmBinding("Right", typeof(FrameWork.Data.Switcher.input_settings.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Right
		{
			get { return _Right; }
			set 
			{
				if(value == _Right)
				{
					return;
				}

				_Right = value;
				NotifyPropertyChanged("Right");

				if (IsUiEnabled)
				{
					UiRight = Right;
				}

				ApplyUiValues();
			}
		}

		[VmBinding("Top", typeof(FrameWork.Data.Switcher.input_settings.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Top
		{
			get { return _Top; }
			set 
			{
				if(value == _Top)
				{
					return;
				}

				_Top = value;
				NotifyPropertyChanged("Top");

				if (IsUiEnabled)
				{
					UiTop = Top;
				}

				ApplyUiValues();
			}
		}

		[VmBinding("Bottom", typeof(FrameWork.Data.Switcher.input_settings.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Bottom
		{
			get { return _Bottom; }
			set 
			{
				if(value == _Bottom)
				{
					return;
				}

				_Bottom = value;
				NotifyPropertyChanged("Bottom");

				if (IsUiEnabled)
				{
					UiBottom = Bottom;
				}

				ApplyUiValues();
			}
		}

		[VmBinding("Left", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		[ShortcutsSuffix("_left")]
		[ShortcutsStateSuffix("_left")]
		public float UiLeft
		{
			get { return _UiLeft; }
			set 
			{
				if(value == _UiLeft)
				{
					return;
				}

				_UiLeft = value;
				NotifyPropertyChanged("UiLeft");

				ApplyUiValues();
			}
		}

		[VmBinding("Right", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		[ShortcutsSuffix("_right")]
		[ShortcutsStateSuffix("_right")]
		public float UiRight
		{
			get { return _UiRight; }
			set 
			{
				if(value == _UiRight)
				{
					return;
				}

				_UiRight = value;
				NotifyPropertyChanged("UiRight");

				ApplyUiValues();
			}
		}

		[VmBinding("Top", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		[ShortcutsSuffix("_top")]
		[ShortcutsStateSuffix("_top")]
		public float UiTop
		{
			get { return _UiTop; }
			set 
			{
				if(value == _UiTop)
				{
					return;
				}

				_UiTop = value;
				NotifyPropertyChanged("UiTop");

				ApplyUiValues();
			}
		}

		[VmBinding("Bottom", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		[ShortcutsSuffix("_bottom")]
		[ShortcutsStateSuffix("_bottom")]
		public float UiBottom
		{
			get { return _UiBottom; }
			set 
			{
				if(value == _UiBottom)
				{
					return;
				}

				_UiBottom = value;
				NotifyPropertyChanged("UiBottom");

				ApplyUiValues();
			}
		}

		[VmBinding("Enabled", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		[ShortcutsSuffix("_is_enabled")]
		[ShortcutsStateSuffix("_is_enabled")]
		public bool IsUiEnabled
		{
			get { return _IsUiEnabled; }
			set 
			{
				if(value == _IsUiEnabled)
				{
					return;
				}

				// Turning this off zeroes all four bound edges through ApplyUiValues but keeps the
				// Ui values, so turning it back on restores them.
				_IsUiEnabled = value;
				NotifyPropertyChanged("IsUiEnabled");

				ApplyUiValues();
			}
		}

		/// <summary>
		/// Each assignment goes through a property setter, so it notifies and may re-enter this
		/// method; equal values stop the re-entry.
		/// </summary>
		protected void ApplyUiValues()
		{
			Left	= IsUiEnabled ? UiLeft		: 0f;
			Right	= IsUiEnabled ? UiRight		: 0f;
			Top		= IsUiEnabled ? UiTop		: 0f;
			Bottom	= IsUiEnabled ? UiBottom	: 0f;
		}
	}
}
