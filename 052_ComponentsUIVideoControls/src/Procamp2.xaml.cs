/*
 * Code-behind for a video adjustment panel that turns edits on its sliders and color picker into
 * named shortcut messages. Each slider handler marks the bound Procamp as UI-enabled, then sends
 * the slider value under Procamp.ShortcutsPrefix plus a fixed suffix. The color picker channels
 * send under the WhiteBalance prefix instead. When a Procamp is bound, the control subscribes to
 * its PropertyChanged, so changes to UOffset or VOffset recompute the YColor preview. The Loaded
 * handler runs its body once per instance: it hides optional sections based on feature settings
 * and opens the gate that the color picker handlers check.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

using Framework.UI;
using Framework.UI.Video;
using FrameWork.Versions.CLR;

using Components.UI.Shortcuts;
using Components.UI.Controls;

namespace Components.UI.VideoControls
{
	public partial class Procamp2 : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Changing this property moves the PropertyChanged subscription from the old Procamp to
		/// the new one in ProcampChanged; a null value leaves the control listening to no Procamp
		/// at all.
		/// </summary>
		public static readonly DependencyProperty ProcampProperty = DependencyProperty.Register("Procamp", typeof(Procamp), typeof(Procamp2), new UIPropertyMetadata(null, ProcampChanged));

		/// <summary>
		/// Preview color that ProcessUVOffset both reads and overwrites; it starts as white.
		/// </summary>
		public static readonly DependencyProperty YColorProperty = DependencyProperty.Register("YColor", typeof(Color), typeof(Procamp2), new UIPropertyMetadata(Colors.White));

		public EventHandler ProcampEnableChanged;

		/// <summary>
		/// Set on the first Loaded and never cleared, so feature settings are read once per
		/// instance and color picker channel changes are dropped until then.
		/// </summary>
		private bool m_SessionLoaded;

		public Procamp Procamp
		{
			get { return (Procamp)GetValue(ProcampProperty); }
			set { SetValue(ProcampProperty, value); }
		}

		public Color YColor
		{
			get { return (Color)GetValue(YColorProperty); }
			set { SetValue(YColorProperty, value); }
		}

		public Procamp2()
		{
			InitializeComponent();

			// Subscribed for the control's lifetime; the handler itself filters on visibility,
			// focus and restore state.
			EyeDropper.PropertyChanged += EyeDropper_PropertyChanged;
		}

		private void OnLoaded(Object sender, EventArgs e)
		{
			// In a design surface the settings lookup is skipped, so both optional sections stay
			// visible.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// The two checks differ: Y balance is shown only when its setting is exactly "true",
			// while the advanced section is hidden only when its setting is exactly "false", so
			// any other value hides the first and shows the second.
			if (!m_SessionLoaded)
			{
				// Use Y settings
				if (!Access.Setting("/features/y_balance").Equals("true"))
				{
					Y_Balance.Visibility = Visibility.Collapsed;
				}

				// 2D Colorspace (advanced procamp)
				if (Access.Setting("/features/advanced_procamp").Equals("false"))
				{
					AdvancedProcAmpExpander.Visibility = Visibility.Collapsed;
				}

				m_SessionLoaded = true;
			}
		}

		/// <summary>
		/// Sends only when the edit actually changed the value and a Procamp is bound. Setting
		/// IsUiEnabled before sending means the first adjustment also switches the effect on. With
		/// ShortcutsPrefix "X" this sends "X_brightness" with the slider value. The other slider
		/// handlers repeat these steps with their own suffix.
		/// </summary>
		private void TextSliderBrightnessFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_brightness", textslider.Value);
			}
		}

		private void TextSliderContrastFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_contrast", textslider.Value);
			}
		}

		private void TextSliderSaturationFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_saturation", textslider.Value);
			}
		}

		private void TextSliderHueFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_hue", textslider.Value);
			}
		}

		/// <summary>
		/// The per-channel brightness sliders map to offset shortcuts (_roffset, _goffset,
		/// _boffset), and the per-channel contrast sliders map to gain shortcuts (_rgain, _ggain,
		/// _bgain).
		/// </summary>
		private void TextSliderBrightnessRedFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_roffset", textslider.Value);
			}
		}

		private void TextSliderBrightnessGreenFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_goffset", textslider.Value);
			}
		}

		private void TextSliderBrightnessBlueFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_boffset", textslider.Value);
			}
		}

		private void TextSliderContrastRedFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_rgain", textslider.Value);
			}
		}

		private void TextSliderContrastGreenFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_ggain", textslider.Value);
			}
		}

		private void TextSliderContrastBlueFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_bgain", textslider.Value);
			}
		}

		/// <summary>
		/// This handler only sends the shortcut; if the Procamp's UOffset or VOffset then changes,
		/// ProcampPropertyChanged refreshes YColor.
		/// </summary>
		private void TextSliderUOffsetFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_uoffset", textslider.Value);
			}
		}

		private void TextSliderVOffsetFinishedEditing(Object sender, TextSliderFinishedEditingEventArgs e)
		{
			if (e.ValueChanged && Procamp != null)
			{
				if (!Procamp.IsUiEnabled)
				{
					Procamp.IsUiEnabled = true;
				}
				TextSlider textslider = sender as TextSlider;
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.ShortcutsPrefix + "_voffset", textslider.Value);
			}
		}

		/// <summary>
		/// Nothing is sent before the first Loaded, or when either Procamp or its WhiteBalance is
		/// null. Unlike the sliders, the channel handlers do not set IsUiEnabled.
		/// </summary>
		private void OnColorPickerRedChannelChanged(Object sender, Single value)
		{
			if (m_SessionLoaded && Procamp != null && Procamp.WhiteBalance != null)
			{
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.WhiteBalance.ShortcutsPrefix + "_red", value);
			}
		}

		private void OnColorPickerGreenChannelChanged(Object sender, Single value)
		{
			if (m_SessionLoaded && Procamp != null && Procamp.WhiteBalance != null)
			{
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.WhiteBalance.ShortcutsPrefix + "_green", value);
			}
		}

		private void OnColorPickerBlueChannelChanged(Object sender, Single value)
		{
			if (m_SessionLoaded && Procamp != null && Procamp.WhiteBalance != null)
			{
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Procamp.WhiteBalance.ShortcutsPrefix + "_blue", value);
			}
		}

		/// <summary>
		/// Marks the UI enabled on any slider delta without sending a shortcut.
		/// </summary>
		private void OnTSDeltaChanged(Object sender, EventArgs e)
		{
			if (Procamp != null && !Procamp.IsUiEnabled)
			{
				Procamp.IsUiEnabled = true;
			}
		}

		private void OnEyeDropperMouseUp(Object sender, MouseButtonEventArgs e)
		{
			Procamp.IsUiEnabled = true;
		}

		/// <summary>
		/// Asks WhiteBalance to restore the named channel, with false as the second argument; the
		/// red, green and blue handlers differ only in the channel name.
		/// </summary>
		private void OnProcampRequestRedDefault(Object sender, EventArgs args)
		{
			Procamp.WhiteBalance.RestoreDefault("Red", false);
		}

		private void OnProcampRequestGreenDefault(Object sender, EventArgs args)
		{
			Procamp.WhiteBalance.RestoreDefault("Green", false);
		}

		private void OnProcampRequestBlueDefault(Object sender, EventArgs args)
		{
			Procamp.WhiteBalance.RestoreDefault("Blue", false);
		}

		/// <summary>
		/// Reads YColor as Y, U and V in the range 0..1 and folds them into one weighted luma y. It
		/// then replaces chroma with 0.502 minus each offset, converts back to RGB and clamps each
		/// channel. The byte cast truncates: with white input and zero offsets, y is 0.9217, r is
		/// about 0.99999 and becomes 254, g is about 0.9998 and becomes 254, and b is about 1.0021,
		/// which clamps to 1 and gives 255. The result is written back to YColor, so each call
		/// starts from the previous output.
		/// </summary>
		private void ProcessUVOffset()
		{
			Double Y = YColor.R / 255.0;
			Double U = YColor.G / 255.0;
			Double V = YColor.B / 255.0;

			Double y = 0.183 * Y + 0.614 * U + 0.062 * V + 0.0627;
			Double u = 0.502 - Procamp.UOffset;
			Double v = 0.502 - Procamp.VOffset;

			Double r = 1.16414 * (y - 0.0627) - 0.0011 * (u - 0.502) + 1.7923 * (v - 0.502);
			Double g = 1.1639 * (y - 0.0627) - 0.2131 * (u - 0.502) - 0.5342 * (v - 0.502);
			Double b = 1.1666 * (y - 0.0627) + 2.1131 * (u - 0.502) - 0.0001 * (v - 0.502);

			// Clamping to 0..1 keeps the byte casts below within 0..255.
			if (r > 1.0)
			{
				r = 1.0;
			}
			if (r < 0.0)
			{
				r = 0.0;
			}
			if (g > 1.0)
			{
				g = 1.0;
			}
			if (g < 0.0)
			{
				g = 0.0;
			}
			if (b > 1.0)
			{
				b = 1.0;
			}
			if (b < 0.0)
			{
				b = 0.0;
			}

			YColor = Color.FromRgb((Byte)(r * 255.0), (Byte)(g * 255.0), (Byte)(b * 255.0));
		}

		private void ProcampPropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			// Names are compared ignoring case; all other Procamp property changes are ignored
			// here.
			if (e.PropertyName.Equals("UOffset", StringComparison.OrdinalIgnoreCase)
				|| e.PropertyName.Equals("VOffset", StringComparison.OrdinalIgnoreCase))
			{
				// The recompute writes YColor, a dependency property of this control, and goes
				// through NetUtilities.InvokeIfNecessary rather than being called directly.
				NetUtilities.InvokeIfNecessary(new Action(delegate
				{
					ProcessUVOffset();
				}));
			}
		}

		private static void ProcampChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			Procamp2 procamp = o as Procamp2;

			// Unhooking the old value first keeps a replaced Procamp from still driving this
			// control's YColor.
			if (e.OldValue != null && e.OldValue is Procamp)
			{
				(e.OldValue as Procamp).PropertyChanged -= procamp.ProcampPropertyChanged;
			}

			if (procamp.Procamp != null)
			{
				procamp.Procamp.PropertyChanged += procamp.ProcampPropertyChanged;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for the given name; with no subscribers nothing happens.
		/// </summary>
		private void NotifyPropertyChanged(String property)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		#region Color Picker Procamp

		/// <summary>
		/// Only eye dropper color channel changes count, and only while the control is visible and
		/// focused and the Procamp is not restoring defaults, so a defaults restore does not switch
		/// the UI on.
		/// </summary>
		private void EyeDropper_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			if (IsVisible && IsFocused && !Procamp.IsRestoringDefaults)
			{
				if (e.PropertyName.Equals("EyeDropColorR")
					|| e.PropertyName.Equals("EyeDropColorG")
					|| e.PropertyName.Equals("EyeDropColorB"))
				{
					// Trigger UI enabled
					Procamp.IsUiEnabled = true;
				}
			}
		}

		#endregion
	}
}
