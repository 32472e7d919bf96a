/*
 * Models a per-input matte keyer: chroma and luma tolerances, smoothness, luma-key and ultra
 * flags, a colour, spill suppression and a garbage-matte crop, all bound to switcher state through
 * VmBinding. Two WPF dependency properties, IsUiEnabled and IsColorPicking, drive the bound
 * IsModuleEnabled flag through MattePropProc. IsModuleEnabled feeds back into IsUiEnabled on the
 * dispatcher. The class also registers a "_matte_is_enabled" shortcut that sets IsUiEnabled, and
 * it reports UI enable changes through the "_toggle_livematte" shortcut state and the
 * IsUiEnabledChanged event.
 */
using System;
using System.Windows;
using Components.UI.Shortcuts;
using FrameWork.Versions.CLR;

namespace Framework.UI.Video
{
	public class Matte : ViewModel
	{
		/// <summary>
		/// A colour subclass whose only change is to overwrite the Red, Green and Blue defaults
		/// after base.Init runs.
		/// </summary>
		public class MatteColor : Color
		{
			public MatteColor(RootViewModel owner, ViewModel parent) : base(owner, parent)
			{ }

			public override void Init()
			{
				base.Init();

				SetDefault("Red", 0.32941177f);
				SetDefault("Green", 0.50980395f);
				SetDefault("Blue", 0.21176471f);
			}
		}

		/// <summary>
		/// Both dependency properties default to false and route changes through
		/// MatteDependencyPropertyChanged; WPF calls it only when the effective value changes.
		/// </summary>
		public static readonly DependencyProperty IsUiEnabledProperty =
			DependencyProperty.Register("IsUiEnabled", typeof(bool), typeof(Matte), new UIPropertyMetadata(false, MatteDependencyPropertyChanged));

		public static readonly DependencyProperty IsColorPickingProperty =
			DependencyProperty.Register("IsColorPicking", typeof(bool), typeof(Matte), new UIPropertyMetadata(false, MatteDependencyPropertyChanged));

		private bool _IsModuleEnabled;
		private MatteColor _Color;
		private SpillSuppression _SpillSuppression;
		private Cropping _GarbageMatte;
		private float _ToleranceC;
		private float _ToleranceY;
		private float _Smoothness;
		private bool _IsLuminanceKey;
		private bool _IsUltra;

		public event EventHandler IsUiEnabledChanged;

		public Matte(RootViewModel owner, ViewModel parent)
			: base(owner, parent)
		{
			// Must be true for MattePropProc to act; while it is false, every change to the two
			// dependency properties is reverted to the default.
			IsActive = true;
		}

		public bool IsUiEnabled
		{
			get { return (bool)GetValue(IsUiEnabledProperty); }
			set { SetValue(IsUiEnabledProperty, value); }
		}

		public bool IsColorPicking
		{
			get { return (bool)GetValue(IsColorPickingProperty); }
			set { SetValue(IsColorPickingProperty, value); }
		}

		[VmBinding("Enabled")]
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

				// The write-back to IsUiEnabled is queued on the application dispatcher at Normal
				// priority instead of running now, so IsColorPicking is read when the queued
				// action runs, not at assignment. This requires Application.Current to exist.
				System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => 
				{
					if (!IsColorPicking)
					{
						// When the change came from MattePropProc the value already matches, so
						// this assignment raises no further callback and the loop ends.
						IsUiEnabled = IsModuleEnabled;
					}
				}));
			}
		}

		[VmBinding]
		[ShortcutPrefixModifier("_mattecolor")]
		public MatteColor Color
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

		[VmBinding]
		public SpillSuppression SpillSuppression
		{
			get { return _SpillSuppression; }
			set
			{
				if (value == _SpillSuppression)
				{
					return;
				}

				_SpillSuppression = value;
				NotifyPropertyChanged("SpillSuppression");
			}
		}

		[VmBinding]
		[ShortcutPrefixModifier("_garbagematte")]
		public Cropping GarbageMatte
		{
			get { return _GarbageMatte; }
			set
			{
				if (value == _GarbageMatte)
				{
					return;
				}

				_GarbageMatte = value;
				NotifyPropertyChanged("GarbageMatte");
			}
		}

		[VmBinding]
		[ShortcutsSuffix("_tolerance_c")]
		[ShortcutsStateSuffix("_tolerance_c")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.226f)]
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

		[VmBinding]
		[ShortcutsSuffix("_tolerance_y")]
		[ShortcutsStateSuffix("_tolerance_y")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float ToleranceY
		{
			get { return _ToleranceY; }
			set
			{
				if (value == _ToleranceY)
				{
					return;
				}

				_ToleranceY = value;
				NotifyPropertyChanged("ToleranceY");
			}
		}

		[VmBinding]
		[ShortcutsSuffix("_smoothness")]
		[ShortcutsStateSuffix("_smoothness")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.21f)]
		public float Smoothness
		{
			get
			{
				return _Smoothness;
			}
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

		[VmBinding("LuminanceKey")]
		[ShortcutsSuffix("_is_lumakey")]
		[ShortcutsStateSuffix("_is_lumakey")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool IsLuminanceKey
		{
			get { return _IsLuminanceKey; }
			set
			{
				if (value == _IsLuminanceKey)
				{
					return;
				}

				_IsLuminanceKey = value;
				NotifyPropertyChanged("IsLuminanceKey");
			}
		}

		[VmBinding("UseLivematteUltra")]
		[ShortcutsSuffix("_is_ultra")]
		[ShortcutsStateSuffix("_is_ultra")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool IsUltra
		{
			get { return _IsUltra; }
			set
			{
				if (value == _IsUltra)
				{
					return;
				}

				_IsUltra = value;
				NotifyPropertyChanged("IsUltra");
			}
		}

		public bool IsActive{ get; set; }
		/// <summary>
		/// The _matte_is_enabled shortcut has to be managed by matte_instance when it's in main, not here.  
		/// </summary>
		public bool ExcludeFromShortcutRegistration { get; set; }

		protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
		{
			// When this flag is set, neither the base prefix handling nor the "_matte_is_enabled"
			// registration runs.
			if (ExcludeFromShortcutRegistration)
			{
				return;
			}

			base.ProcessShortcutsPrefixChanged(newValue, oldValue);

			// Since && binds tighter than ||, this reads as: prefix present and (reentrancy
			// setting on or parent not a SimulatedInput), or insert-mode setting on. Each setting
			// matches only the exact string "true".
			if (ShortcutsPrefix != null && (
				String.Equals(FrameWork.Versions.CLR.Access.Setting("/features/reentrancy"), "true")	||
				_parent.GetType() != typeof(SimulatedInput))											||
				String.Equals(FrameWork.Versions.CLR.Access.Setting("/features/insert_mode_matte_is_enabled"), "true"))
			{
				// A null or empty newValue, or the prefix "inputsettings", registers nothing.
				if (newValue != null && !String.IsNullOrEmpty(newValue) && (newValue != "inputsettings"))
				{
					Shortcuts.GetShortcuts().AddShortcut(ShortcutsPrefix + "_matte_is_enabled", typeof(bool), typeof(bool));
					Shortcuts.GetShortcuts().AttachToShortcut(ShortcutsPrefix + "_matte_is_enabled", (s, args) =>
						{
							// Accepts a bool, or a string compared case-insensitively with "true",
							// so "TRUE" enables and any other text disables; other value types are
							// ignored.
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

		/// <summary>
		/// Static because dependency property callbacks are registered statically; it forwards to
		/// the instance and ignores senders that are not a Matte.
		/// </summary>
		protected static void MatteDependencyPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as Matte)?.MattePropProc(e);
		}

		protected void MattePropProc(DependencyPropertyChangedEventArgs e)
		{
			if (!IsActive)
			{
				// Restoring the default runs this callback once more, and that pass sets the same
				// default again; WPF raises no callback for an unchanged value, so it stops there.
				SetValue(e.Property, e.Property.DefaultMetadata.DefaultValue);
				return;
			}

			// If we're color-picking, we should force the UiEnabled state to off.
			// If we stop picking, the module returns to its previously-set enabled state.
			// If we're not color-picking, then the module is enabled iff the UI is enabled.
			if ((e.Property.Name == "IsUiEnabled" || e.Property.Name == "IsColorPicking"))
			{
				// Trace: UI on and not picking gives true. When picking starts the result is
				// false, so the module turns off while IsUiEnabled stays true, because the queued
				// write-back skips during picking. When picking stops, true is restored from
				// IsUiEnabled.
				var isEnabled = IsUiEnabled && !IsColorPicking;

				if (IsModuleEnabled != isEnabled)
				{
					IsModuleEnabled = isEnabled;
				}

				// SpoofChangesAsShortcuts on the matte colour is true exactly when no colour
				// picking is in progress.
				Color.SpoofChangesAsShortcuts = !IsColorPicking;

				// We need to flip on the livematte interface shortcut as long as it's the property that
				// changed and that it's supposed to notify out
				if (e.Property.Name == "IsUiEnabled" && !String.IsNullOrEmpty(ShortcutsPrefix) && (ShortcutsPrefix != "inputsettings"))
				{
					// Only IsUiEnabled changes, not picking changes, update this shortcut state,
					// and only for a non-empty prefix other than "inputsettings", which matches
					// the registration filter.
					Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_toggle_livematte", IsUiEnabled, String.Empty, true);
					
					// Command Center needs to know when we have our livematte flipped on
					// If everything has always worked this could have been accomplished with a
					// binding on the properties, but that's not the case so we have to explicitly
					// notify out
					if (IsUiEnabledChanged != null)
					{
						IsUiEnabledChanged(this, EventArgs.Empty);
					}
				}
			}
		}
	}
}
