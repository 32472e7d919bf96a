using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.AudioMixer;
using Framework.UI.Video.AutoColor;
using Components.UI.Ext;
using Framework;


using System.Windows;
using System.Windows.Controls;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// View model for one input's settings. Each property is a WPF dependency property, so bindings
	/// update when it is set.
	/// </summary>
	public class InputConfigViewModel : ExtInputConfigViewModel
	{

		#region PreviewWindowModel
		/// <summary>
		/// PreviewWindowModel Dependency Property
		/// </summary>
		public static readonly DependencyProperty PreviewWindowModelProperty =
			DependencyProperty.Register("PreviewWindowModel", typeof(PreviewWindowModel), typeof(InputConfigViewModel),
				new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the previewwindowmodel property.
		/// </summary>
		public PreviewWindowModel PreviewWindowModel
		{
			get { return (PreviewWindowModel)GetValue(PreviewWindowModelProperty); }
			set { SetValue(PreviewWindowModelProperty, value); }
		}

		#endregion

		#region InputVolumeController

		/// <summary>
		/// Defines InputVolumeController property 
		/// </summary>
		public static readonly DependencyProperty InputVolumeControllerProperty =
			DependencyProperty.Register("InputVolumeController", typeof(AudioMixerVolumeController), typeof(InputConfigViewModel),
				new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the InputVolumeController property.
		/// </summary>
		public AudioMixerVolumeController InputVolumeController
		{
			get { return (AudioMixerVolumeController)GetValue(InputVolumeControllerProperty); }
			set { SetValue(InputVolumeControllerProperty, value); }
		}

		#endregion

		#region PhysicalInput
		/// <summary>
		/// PhysicalInput Dependency Property
		/// </summary>
		public static readonly DependencyProperty PhysicalInputProperty =
			DependencyProperty.Register("PhysicalInput", typeof(PhysicalInput), typeof(InputConfigViewModel),
				new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the PhysicalInput property.
		/// </summary>
		public PhysicalInput PhysicalInput
		{
			get { return (PhysicalInput)GetValue(PhysicalInputProperty); }
			set { SetValue(PhysicalInputProperty, value); }
		}

		#endregion

		#region TimecodeInput
		/// <summary>
		/// TimecodeInput Dependency Property
		/// </summary>
		public static readonly DependencyProperty TimecodeInputProperty =
			DependencyProperty.Register("TimecodeInput", typeof(TimecodeInputConfig), typeof(InputConfigViewModel),
				new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the TimecodeInput property.
		/// </summary>
		public TimecodeInputConfig TimecodeInput
		{
			get { return (TimecodeInputConfig)GetValue(TimecodeInputProperty); }
			set { SetValue(TimecodeInputProperty, value); }
		}

		#endregion


		#region RoutingMask

		/// <summary>
		/// Defines RoutingMaskController property 
		/// </summary>
		public static readonly DependencyProperty RoutingMaskProperty =
			DependencyProperty.Register("RoutingMaskController", typeof(AudioMixerRoutingController), typeof(InputConfigViewModel),
				new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets the RoutingMaskController property.
		/// </summary>
		public AudioMixerRoutingController RoutingMaskController
		{
			get { return (AudioMixerRoutingController)GetValue(RoutingMaskProperty); }
			set { SetValue(RoutingMaskProperty, value); }
		}

		#endregion

		#region Reset

		/// <summary>
		/// Clears the state shown by the view so it can be reused for another input.
		/// InputVolumeController and TimecodeInput are left as they are.
		/// </summary>
		public override void Reset()
		{
			Title = string.Empty;
			PreviewWindowModel = null;
			Procamp = null;
			AutoColor = null;
			VULevel = null;
			PhysicalInput = null;
			this.RoutingMaskController = null;
		}

		#endregion
	}
}
