/*
 * Holds procamp adjustment values as dependency properties on a DpRecorder, which is built with or
 * without a save name passed to the base. Every property change callback forwards a copy of its
 * change arguments to the DataChanged delegate. A change to Enabled first invokes EnableChanged
 * with empty arguments. Consumers attach to these two public delegate fields rather than to
 * events, so assigning with = replaces any handler already attached.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Components.UI.Shortcuts;

namespace Components.UI.VideoControls
{
	public class ProcampData : DpRecorder
	{
		/// <summary>
		/// Plain delegate fields: any code holding the object can invoke or clear them, and both
		/// are null until a handler is added.
		/// </summary>
		public EventHandler EnableChanged;
		public DependencyPropertyChangedEventHandler DataChanged;

		public ProcampData(String saveName)
			: base(saveName)
		{
		}

		public ProcampData()
		{
		}

		/// <summary>
		/// WPF calls the registered callbacks only when the effective value changes, so setting a
		/// property to its current value raises neither EnableChanged nor DataChanged.
		/// </summary>
		public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(Boolean), typeof(ProcampData), new UIPropertyMetadata(false, OnEnableChanged));
		/// <summary>
		/// Defaults: brightness, hue and both offsets start at 0; contrast, saturation and both
		/// gains start at 1; YColor starts at gray 50, 50, 50. ClearValue returns a property to
		/// these values.
		/// </summary>
		public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(0.0, OnDataChanged));
		public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(1.0, OnDataChanged));
		public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(1.0, OnDataChanged));
		public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(0.0, OnDataChanged));
		public static readonly DependencyProperty UGainProperty = DependencyProperty.Register("UGain", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(1.0, OnDataChanged));
		public static readonly DependencyProperty VGainProperty = DependencyProperty.Register("VGain", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(1.0, OnDataChanged));
		public static readonly DependencyProperty UOffsetProperty = DependencyProperty.Register("UOffset", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(0.0, OnDataChanged));
		public static readonly DependencyProperty VOffsetProperty = DependencyProperty.Register("VOffset", typeof(Double), typeof(ProcampData), new UIPropertyMetadata(0.0, OnDataChanged));
		public static readonly DependencyProperty YColorProperty = DependencyProperty.Register("YColor", typeof(Color), typeof(ProcampData), new UIPropertyMetadata(Color.FromRgb(50, 50, 50), OnDataChanged));

		/// <summary>
		/// Gets or sets if the Procamp is enabled
		/// </summary>
		public Boolean Enabled
		{
			get { return (Boolean)GetValue(EnabledProperty); }
			set { SetValue(EnabledProperty, value); }
		}

		/// <summary>
		/// Gets or sets the the brightness of the procamp effect
		/// </summary>
		public Double Brightness
		{
			get { return (Double)GetValue(BrightnessProperty); }
			set { SetValue(BrightnessProperty, value); }
		}

		/// <summary>
		/// Gets or sets the the contrast of the procamp effect
		/// </summary>
		public Double Contrast
		{
			get { return (Double)GetValue(ContrastProperty); }
			set { SetValue(ContrastProperty, value); }
		}


		/// <summary>
		/// Gets or sets the the saturation of the procamp effect
		/// </summary>
		public Double Saturation
		{
			get { return (Double)GetValue(SaturationProperty); }
			set { SetValue(SaturationProperty, value); }
		}

		/// <summary>
		/// Gets or sets the the hue of the procamp effect
		/// </summary>
		public Double Hue
		{
			get { return (Double)GetValue(HueProperty); }
			set { SetValue(HueProperty, value); }
		}
		public Double UGain
		{
			get { return (Double)GetValue(UGainProperty); }
			set { SetValue(UGainProperty, value); }
		}
		public Double VGain
		{
			get { return (Double)GetValue(VGainProperty); }
			set { SetValue(VGainProperty, value); }
		}
		public Double UOffset
		{
			get { return (Double)GetValue(UOffsetProperty); }
			set { SetValue(UOffsetProperty, value); }
		}
		public Double VOffset
		{
			get { return (Double)GetValue(VOffsetProperty); }
			set { SetValue(VOffsetProperty, value); }
		}

		/// <summary>
		/// Gets or sets the the Y component of the YUV linear luma input color
		/// </summary>
		public Color YColor
		{
			get { return (Color)GetValue(YColorProperty); }
			set { SetValue(YColorProperty, value); }
		}

		/// <summary>
		/// Listeners of both delegates see EnableChanged before DataChanged for the same Enabled
		/// change. The arguments are rebuilt from Property, OldValue and NewValue before being
		/// passed on.
		/// </summary>
		private static void OnEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ProcampData data = d as ProcampData;

			if (data.EnableChanged != null)
			{
				data.EnableChanged(data, EventArgs.Empty);
			}

			DependencyPropertyChangedEventArgs arg = new DependencyPropertyChangedEventArgs(e.Property, e.OldValue, e.NewValue);

			if (data.DataChanged != null)
			{
				data.DataChanged(data, arg);
			}
		}

		/// <summary>
		/// Shared by every property except Enabled. The delegate receives the ProcampData as sender
		/// and a new arguments value copied from the original, so listeners tell which property
		/// changed through arg.Property.
		/// </summary>
		private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DependencyPropertyChangedEventArgs arg = new DependencyPropertyChangedEventArgs(e.Property, e.OldValue, e.NewValue);
			ProcampData data = d as ProcampData;

			if (data.DataChanged != null)
			{
				data.DataChanged(data, arg);
			}
		}
	}
}
