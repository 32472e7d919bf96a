/*
 * Models object tracking on a physical input: a tracker colour, constraints, tolerance,
 * smoothness, minimum size, a preview source and a Limit. These are bound to input_settings, and
 * the Limit is bound to input_settings_ui as well. As in the matte model, IsUiEnabled and
 * IsColorPicking are WPF dependency properties whose changes set IsModuleEnabled through
 * ObjTrckPropProc, and IsModuleEnabled writes back to IsUiEnabled. Here the write-back is
 * synchronous, there is no activity check, and the enable state is mirrored to and from a
 * "_tracking_is_enabled" shortcut.
 */
using System;
using System.Windows;
using Components.UI.Shortcuts;
using FrameWork.Versions.CLR;

namespace Framework.UI.Video
{
	public class ObjectTracking : ViewModel
	{
		/// <summary>
		/// A colour subclass that overwrites the Red, Green and Blue defaults after base.Init runs.
		/// </summary>
		public class TrackerColor : Color
		{
			public TrackerColor(RootViewModel owner, ViewModel parent) : base(owner, parent)
			{ }

			public override void Init()
			{
				base.Init();
				
				SetDefault("Red", 0.78431374f);
				SetDefault("Green", 0.5372549f);
				SetDefault("Blue", 0.46666667f);
			}
		}
		/// <summary>
		/// Defaults to false; WPF calls ObjTrckDependencyPropertyChanged only when the value
		/// changes.
		/// </summary>
		public static readonly DependencyProperty IsUiEnabledProperty =
			DependencyProperty.Register("IsUiEnabled", typeof(bool), typeof(ObjectTracking), new UIPropertyMetadata(false, ObjTrckDependencyPropertyChanged));
		public static readonly DependencyProperty IsColorPickingProperty =
			DependencyProperty.Register("IsColorPicking", typeof(bool), typeof(ObjectTracking), new UIPropertyMetadata(false, ObjTrckDependencyPropertyChanged));

		private bool _IsModuleEnabled;
		private TrackerColor _Color;
		private Constraints _Constraints;
		private float _ToleranceC;
		private float _Smoothness;
		private float _MinimumSize;
		private FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum _Preview;
		private Limit _Limit;

		public ObjectTracking(RootViewModel owner, ViewModel parent)
			: base(owner, parent)
		{}

		public bool IsUiEnabled
		{
			get
			{
				return (bool)GetValue(IsUiEnabledProperty);
			}

			set
			{
				// This setter goes through NetUtilities.InvokeIfNecessary, while IsColorPicking
				// wraps its getter instead and sets its value directly.
				NetUtilities.InvokeIfNecessary(() => SetValue(IsUiEnabledProperty, value));
			 }
		}

		public bool IsColorPicking
		{
			get
			{
				return NetUtilities.InvokeIfNecessary<bool>(() => (bool)GetValue(IsColorPickingProperty));
			}
			set
			{
				SetValue(IsColorPickingProperty, value);
			}
		}

		[VmBinding("Enabled", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool IsModuleEnabled
		{
			get { return _IsModuleEnabled; }
			set 
			{ 
				if(value == _IsModuleEnabled)
				{
					return;
				}

				_IsModuleEnabled = value;
				NotifyPropertyChanged("IsModuleEnabled");

				// Unlike the matte model, this runs immediately. While picking is in progress,
				// IsUiEnabled is left alone so it can be restored when picking ends. When called
				// from ObjTrckPropProc the values already agree, so SetValue raises no callback
				// and the recursion stops.
				if (!IsColorPicking)
				{
					IsUiEnabled = IsModuleEnabled;
				}
			}
		}

		[VmBinding("Color", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[ShortcutPrefixModifier("_trackercolor")]
		public TrackerColor Color
		{
			get { return _Color; }
			set
			{
				if (value == _Color)
				{
					return;
				}

				_Color = value;
				NotifyPropertyChanged("Color");
			}
		}

		[VmBinding("Constraints", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[ShortcutPrefixModifier("_constraints")]
		public Constraints Constraints
		{
			get { return _Constraints; }
			set
			{
				if (value == _Constraints)
				{
					return;
				}

				_Constraints = value;
				NotifyPropertyChanged("Constraints");
			}
		}

		[VmBinding("ToleranceC", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.226f)]
		[ShortcutsSuffix("_tolerance_c")]
		[ShortcutsStateSuffix("_tolerance_c")]
		public float ToleranceC
		{
			get { return _ToleranceC; }
			set
			{
				if (value == _ToleranceC)
				{
					return;
				}

				_ToleranceC = value;
				NotifyPropertyChanged("ToleranceC");
			}
		}

		[VmBinding("Smoothness", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.21f)]
		[ShortcutsSuffix("_smoothness")]
		[ShortcutsStateSuffix("_smoothness")]
		public float Smoothness
		{
			get { return _Smoothness; }
			set
			{
				if (value == _Smoothness)
				{
					return;
				}

				_Smoothness = value;
				NotifyPropertyChanged("Smoothness");
			}
		}

		[VmBinding("MinimumSize", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.02f)]
		[ShortcutsSuffix("_minimum_size")]
		[ShortcutsStateSuffix("_minimum_size")]
		public float MinimumSize
		{
			get { return _MinimumSize; }
			set
			{
				if (value == _MinimumSize)
				{
					return;
				}

				_MinimumSize = value;
				NotifyPropertyChanged("MinimumSize");
			}
		}

		[VmBinding("Preview", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.INPUT)]
		public FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum Preview
		{
			get { return _Preview; }
			set
			{
				if (value == _Preview)
				{
					return;
				}

				_Preview = value;
				NotifyPropertyChanged("Preview");
			}
		}

		/// <summary>
		/// Uses the same "_constraints" prefix modifier as Constraints.
		/// </summary>
		[VmBinding("Limit", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[VmBinding("Limit", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.Builder))]
		[ShortcutPrefixModifier("_constraints")]
		public Limit Limit
		{
			get { return _Limit; }
			set 
			{
				if(value == _Limit)
				{
					return;
				}

				_Limit = value;
				NotifyPropertyChanged("Limit");
			}
		}

		protected static void ObjTrckDependencyPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as ObjectTracking)?.ObjTrckPropProc(e);
		}

		protected void ObjTrckPropProc(DependencyPropertyChangedEventArgs e)
		{
			// If we're color-picking, we should force the UiEnabled state to off.
			// If we stop picking, the module returns to its previously-set enabled state.
			// If we're not color-picking, then the module is enabled iff the UI is enabled.
			if ((e.Property.Name == "IsUiEnabled" || e.Property.Name == "IsColorPicking"))
			{
				// Example: with IsUiEnabled true and IsColorPicking false the result is true.
				// Setting IsColorPicking true gives false and disables the module, but
				// IsModuleEnabled's setter skips the write-back, so IsUiEnabled stays true.
				// Clearing IsColorPicking then re-enables the module.
				var isEnabled = IsUiEnabled && !IsColorPicking;

				if (IsModuleEnabled != isEnabled)
				{
					IsModuleEnabled = isEnabled;
				}

				// Picking turns SpoofChangesAsShortcuts off on the tracker colour, and it comes
				// back on when picking ends.
				Color.SpoofChangesAsShortcuts = !IsColorPicking;

				// Only UI enable changes are published to the shortcut state, not picking changes;
				// unlike the matte model, the prefix is not filtered here.
				if (e.Property.Name == "IsUiEnabled")
				{
					Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_tracking_is_enabled", IsUiEnabled);
				}
			}
		}

		protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
		{
			base.ProcessShortcutsPrefixChanged(newValue, oldValue);

			// Registers for any non-null prefix, including an empty one or "inputsettings", and
			// runs again with the new prefix on each prefix change.
			if (ShortcutsPrefix != null)
			{
				Shortcuts.GetShortcuts().AddShortcut(ShortcutsPrefix + "_tracking_is_enabled", typeof(bool), typeof(bool));
				Shortcuts.GetShortcuts().AttachToShortcut(ShortcutsPrefix + "_tracking_is_enabled", (s, args) =>
					{
						// A bool is taken as is; a string enables only when it equals "true"
						// ignoring case; other value types are ignored.
						if (args.Value is bool)
						{
							IsUiEnabled = (bool)args.Value;
						}
						else if (args.Value is string)
						{
							IsUiEnabled = ((string)args.Value).Equals("true", StringComparison.OrdinalIgnoreCase);
						}
					});
			}
		}
	}
}
