/*
 * Code-behind for a transport bar that exposes playback state, timecode, frame rate, duration and
 * speed as dependency properties for the XAML to bind. A change to CurrentItemTimeCode is
 * converted from 100-nanosecond units to seconds and pushed into TheTimeCodeDisplay. A change to
 * FrameRateN or FrameRateD recomputes FrameRate. The play and stop handlers first restore the
 * sender's checked state from its binding, then raise PlayCheckedEvent or StopCheckedEvent for the
 * host to act on.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Framework.UI;

using Controls = Components.UI.Controls;
using Config  = Components.UI.Config;

namespace Components.UI.RemoteCapture
{
	/// <summary>
	/// Interaction logic for TransportControl.xaml
	/// </summary>
	public partial class TransportControl : UserControl
	{
		public static readonly DependencyProperty IsPlayingProperty;
		public static readonly DependencyProperty IsStoppedProperty;
		public static readonly DependencyProperty IsLoopEnabledProperty;
		public static readonly DependencyProperty IsAutoPlayEnabledProperty;
		public static readonly DependencyProperty CurrentItemTimeCodeProperty;
		public static readonly DependencyProperty FrameRateNProperty;
		public static readonly DependencyProperty FrameRateDProperty;
		public static readonly DependencyProperty ShowFullAutoPlayButtonProperty;
		public static readonly DependencyProperty FrameRateProperty;
		public static readonly DependencyProperty DurationProperty;
		public static readonly DependencyProperty SpeedProperty;
		public static readonly DependencyProperty CountDownProperty;
		public static readonly DependencyProperty WarningColorEnabledProperty;
		public static readonly DependencyProperty IsWarningColorOnProperty;

		/// <summary>
		/// Registers each property once for the type. The booleans default to false, except
		/// IsWarningColorOn, WarningColorEnabled and CountDown, which default to true; Speed
		/// defaults to 100.
		/// </summary>
		static TransportControl()
		{
			PropertyMetadata TruePlccm = new UIPropertyMetadata(false);//default boolean (false)
			IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(TransportControl), TruePlccm);
			PropertyMetadata FalsePlccm = new UIPropertyMetadata(false);//default boolean (false)
			IsStoppedProperty = DependencyProperty.Register("IsStopped", typeof(bool), typeof(TransportControl), FalsePlccm);
			PropertyMetadata FalsePlccm2 = new UIPropertyMetadata(false);//default boolean (false)
			IsLoopEnabledProperty = DependencyProperty.Register("IsLoopEnabled", typeof(bool), typeof(TransportControl), FalsePlccm2);
			PropertyMetadata FalsePlccm3 = new UIPropertyMetadata(false);//default boolean (false)
			IsAutoPlayEnabledProperty = DependencyProperty.Register("IsAutoPlayEnabled", typeof(bool), typeof(TransportControl), FalsePlccm3);
			// Only CurrentItemTimeCode, FrameRateN and FrameRateD have change callbacks; the other
			// properties are plain storage read by bindings.
			PropertyMetadata CurrentItemTimeCodeChangedlCallBack = new UIPropertyMetadata(new PropertyChangedCallback(OnCurrentTimeTCChanged));
			CurrentItemTimeCodeProperty = DependencyProperty.Register("CurrentItemTimeCode", typeof(long), typeof(TransportControl), CurrentItemTimeCodeChangedlCallBack);
			// The default is the int 0, which matches the registered int type as WPF requires.
			PropertyMetadata frameRateNMetadata = new PropertyMetadata(0, new PropertyChangedCallback(FrameRateChangedCallBack));
			FrameRateNProperty = DependencyProperty.Register("FrameRateN", typeof(int), typeof(TransportControl), frameRateNMetadata);
			PropertyMetadata frameRateDMetadata = new PropertyMetadata(0, new PropertyChangedCallback(FrameRateChangedCallBack));
			FrameRateDProperty = DependencyProperty.Register("FrameRateD", typeof(int), typeof(TransportControl), frameRateDMetadata);
			
			PropertyMetadata SFalsePlccm = new UIPropertyMetadata(false);//default boolean (false)
			ShowFullAutoPlayButtonProperty = DependencyProperty.Register("ShowFullAutoPlayButton", typeof(bool), typeof(TransportControl), SFalsePlccm);

			// The (double) casts are needed because a default value must match the registered
			// double type, or registration throws.
			PropertyMetadata FramerateChangedlCallBack = new PropertyMetadata((double)(0));
			FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(TransportControl), FramerateChangedlCallBack);
			PropertyMetadata DurationChangedlCallBack = new UIPropertyMetadata((double)(0));
			DurationProperty = DependencyProperty.Register("Duration", typeof(double), typeof(TransportControl), DurationChangedlCallBack);

			PropertyMetadata SpeedChangedlCallBack = new UIPropertyMetadata((double)(100));
			SpeedProperty = DependencyProperty.Register("Speed", typeof(double), typeof(TransportControl), SpeedChangedlCallBack);
			
			IsWarningColorOnProperty = DependencyProperty.Register("IsWarningColorOn", typeof(bool), typeof(TransportControl), new PropertyMetadata(true));
			
			WarningColorEnabledProperty =  DependencyProperty.Register("WarningColorEnabled", typeof(bool), typeof(TransportControl), new PropertyMetadata(true));
			CountDownProperty =  DependencyProperty.Register("CountDown", typeof(bool), typeof(TransportControl), new PropertyMetadata(true));
		}

		/// <summary>
		/// Both events are raised with the control as sender, and the control itself never changes
		/// IsPlaying or IsStopped in response.
		/// </summary>
		public event EventHandler PlayCheckedEvent;
		public event EventHandler StopCheckedEvent;

		public TransportControl()
		{
			this.InitializeComponent();
			DesignerProperties.GetIsInDesignMode( (DependencyObject) this);
		}

		#region -- properties --
		public bool IsPlaying
		{
			get { return (bool)GetValue(IsPlayingProperty); }
			set { SetValue(IsPlayingProperty, value); }
		}

		public bool IsStopped
		{
			get { return (bool)GetValue(IsStoppedProperty); }
			set 
			{ 
				SetValue(IsStoppedProperty, value);
			}
		}

		public bool IsLoopEnabled
		{
			get { return (bool)GetValue(IsLoopEnabledProperty); }
			set { SetValue(IsLoopEnabledProperty, value); }
		}

		public bool IsAutoPlayEnabled
		{
			get { return (bool)GetValue(IsAutoPlayEnabledProperty); }
			set { SetValue(IsAutoPlayEnabledProperty, value); }
		}

		public long CurrentItemTimeCode
		{
			get { return (long)GetValue(CurrentItemTimeCodeProperty); }
			set
			{
				SetValue(CurrentItemTimeCodeProperty, value);
			}
		}

		public int FrameRateN
		{
			get { return (int)GetValue(FrameRateNProperty); }
			set
			{
				SetValue(FrameRateNProperty, value);
			}
		}

		public int FrameRateD
		{
			get { return (int)GetValue(FrameRateDProperty); }
			set
			{
				SetValue(FrameRateDProperty, value);
				
			}
		}

		public bool ShowFullAutoPlayButton
		{
			get { return (bool)GetValue(ShowFullAutoPlayButtonProperty); }
			set { SetValue(ShowFullAutoPlayButtonProperty, value); }
		}

		public double FrameRate
		{
			get { return (double)GetValue(FrameRateProperty); }
			set
			{
				SetValue(FrameRateProperty, value);
			}
		}

		public double Duration
		{
			get { return (double)GetValue(DurationProperty); }
			set
			{
				SetValue(DurationProperty, value);
			}
		}

		public double Speed
		{
			get { return (double)GetValue(SpeedProperty); }
			set { SetValue(SpeedProperty, value); }
		}

		public bool Countdown
		{
			get { return (bool)GetValue(CountDownProperty); }
			set { SetValue(CountDownProperty, value); }
		}

		public bool IsWarningColorOn
		{
			get { return (bool)GetValue(IsWarningColorOnProperty); }
			set { SetValue(IsWarningColorOnProperty, value); }
		}

		public bool WarningColorEnabled
		{
			get { return (bool)GetValue(WarningColorEnabledProperty); }
			set { SetValue(WarningColorEnabledProperty, value); }
		}

		#endregion

		#region -- methods  --

		private void UpdateTimeCodeDisplay()
		{
            // For example, 25,000,000 becomes 2.5 seconds.
            TheTimeCodeDisplay.Seconds = FixedConvert.ToDouble(this.CurrentItemTimeCode) / 10000000.0; //HundredNanoSeconds
		}


		/// <summary>
		/// Re-reads the bound source value into the sender's IsChecked, undoing the toggle the
		/// click just made. The button then shows the bound state until the bound source changes. A
		/// sender that is not a FrameworkElement, or has no IsChecked binding, is ignored.
		/// </summary>
		private void CancelBoundUntoggle(object sender, RoutedEventArgs e)// bug fix in wpf related to togglebutton ischecked binds
		{
			FrameworkElement fwe = sender as FrameworkElement;
			if(fwe == null) return;
			System.Windows.Data.BindingExpression be = fwe.GetBindingExpression(ToggleButton.IsCheckedProperty);
			if(be == null) return;
			be.UpdateTarget();
		}

		private void PlayMouseDown(object sender, RoutedEventArgs e)
		{
			// The checked state is restored before the event is raised. Any change the host makes
			// to the bound source inside its handler is therefore shown afterwards rather than
			// being overwritten.
			CancelBoundUntoggle( sender, e ); 
			if (this.PlayCheckedEvent != null)
			{
				this.PlayCheckedEvent(this, new EventArgs());
			}
			// Marking the event handled keeps it from routing on to other handlers.
			e.Handled = true;
		}

		private void StopMouseDown(object sender, RoutedEventArgs e)
		{
			CancelBoundUntoggle( sender, e ); 
			if(this.StopCheckedEvent != null)
			{
				this.StopCheckedEvent(this, new EventArgs());
			}
			e.Handled = true;
		}
		#endregion

		#region -- callbacks and event handlers--

		/// <summary>
		/// Runs on every CurrentItemTimeCode change, including those made by bindings that call
		/// SetValue without going through the CLR setter.
		/// </summary>
		static void OnCurrentTimeTCChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TransportControl tc = d as TransportControl;
			if (tc == null) return;

			tc.UpdateTimeCodeDisplay();
		}

		/// <summary>
		/// Shared by FrameRateN and FrameRateD. With N at 0 it falls back to
		/// Config.SwitcherProperties.Framerate; otherwise FrameRate is N divided by D in floating
		/// point, so 30000 and 1001 give about 29.97. Setting FrameRate does not re-enter here,
		/// because that property has no callback.
		/// </summary>
		static void FrameRateChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

			TransportControl tc = d as TransportControl;
			if (tc == null) return;

            tc.FrameRate = tc.FrameRateN == 0 ? Config.SwitcherProperties.Framerate : (double)tc.FrameRateN / (double)tc.FrameRateD ;
		}
		#endregion

	}
}
