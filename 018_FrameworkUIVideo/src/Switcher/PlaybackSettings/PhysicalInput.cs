/*
 * Drives playback of one physical input's effect from the UI, through commands and properties
 * bound to the playback_settings data plus one UI speed field. Playing is not stored on its own:
 * the Speed setter derives IsPlaying from whether Speed is non-zero, and turning IsPlaying on
 * derives Speed from UISpeed, so the two stay in step. Play, Rehearse and Stop act only through
 * Position, IsRehearsePlay and IsPlaying or Speed. When IsPlaying falls while IsRehearsePlay is
 * still set, StopRehearse waits on a worker thread and then resets the input through Stop on the
 * dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Components.UI.Config;
using Framework.UI.Commands;

using static FrameWork.Data.Switcher.playback_settings.Types.physical_input_type;
using static FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types;


namespace Framework.UI.Video.Switcher.PlaybackSettings
{
	public class PhysicalInput : ViewModel
	{
		#region members
		private bool _isPlaying;
		private bool _isRehearsePlay;
		private double _frameRate =  SwitcherProperties.Framerate;
		private Visibility _speedVisibility = Visibility.Collapsed; // possible list: Hidden = 1, Collapsed = 2, Visible = 0
		private Visibility _percentVisibility = Visibility.Collapsed; // possible list: Hidden = 1, Collapsed = 2, Visible = 0
		private float _InPoint;
		private float _OutPoint;
		private playback_enum _PlaybackType;
		private float _Position;
		private float _Speed;
		private string _EffectName;
		private effect_status_enum _EffectStatus;
		private float _UISpeed;
		#endregion //members
	
		public PhysicalInput( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region public methods

		public ICommand TogglePlayCommand => new DelegateCommand(TogglePlay);
		public void TogglePlay()
		{

			// Only play_once inputs toggle; for any other playback type the command does nothing.
			if (PlaybackType != playback_enum.play_once) return;
			if (IsPlaying)
			{
				Stop();
			}
			else
			{
				Play();
			}

		}
		public ICommand PlayCommand => new DelegateCommand(Play);
		public void Play()
		{
			// A null or empty effect name leaves every property untouched.
			if( String.IsNullOrEmpty(EffectName))
			{
				return;
			}
			Position = 0.0f;
			// Cleared before IsPlaying turns on, so when this run stops the IsPlaying setter does
			// not take the rehearse path.
			IsRehearsePlay = false;
			IsPlaying = true;
		}

		public ICommand RehearseCommand => new DelegateCommand(Rehearse);
		public void Rehearse()
		{ 
			// Unlike Play, rehearsing needs no effect name, but an input that is already playing
			// is left as it is.
			if (IsPlaying) return;

			IsRehearsePlay = true;
			Position = 0.0f;
			IsPlaying = true;
		}

		public ICommand StopCommand => new DelegateCommand(Stop);
		public void Stop()
		{
			// Clearing IsRehearsePlay first keeps the drop of IsPlaying, caused by setting Speed
			// to 0, from starting StopRehearse.
			IsRehearsePlay = false;
			Speed = 0.0f;
			Position = 0.0f;
		}

		public ICommand StopRehearseCommand => new DelegateCommand(StopRehearse);

		#endregion //public methods

		#region private methods

		// this function is needed in order to make sure that the playback
		// is stopped when it reaches its end.
		private void StopRehearse()
		{
			// Each second the worker posts a read of IsRehearsePlay && IsPlaying to the
			// dispatcher, so the state is read on the dispatcher thread rather than on the worker.
			System.Threading.Tasks.Task.Run(() =>
			{
				bool wait = true;
				while (wait)
				{
					System.Threading.Thread.Sleep(1000);
					Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
					{
						wait = IsRehearsePlay && IsPlaying;
					}));
				}
				// After polling ends, the final check and the reset also run on the dispatcher;
				// Stop then puts Speed and Position back to 0.
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
				{
					if (IsRehearsePlay && !IsPlaying)
					{
						IsRehearsePlay = false;
						Stop();
					}
				}));
			});
		}

		#endregion //private methods

		#region public properties
		public double FrameRate
		{
			get{ return _frameRate; }
			set
			{
				if(value != _frameRate)
				{
					_frameRate = value;
					NotifyPropertyChanged(nameof(FrameRate));
				}
			}
		}

		public bool IsPlaying
		{
			get { return _isPlaying; }
			set
			{
				if(value != _isPlaying)
				{
					// The old value is kept so the rehearse branch below can pick out a change
					// from true to false.
					var oldValue = _isPlaying;
					_isPlaying = value;
					NotifyPropertyChanged(nameof(IsPlaying));
					if (_isPlaying)
					{
						// UISpeed is clamped to at least 0.01 before it is inverted, so Speed
						// stays finite and non-zero: UISpeed 2 gives Speed 0.5, and UISpeed 0 or a
						// negative value gives 100. Setting Speed re-enters this setter with true,
						// which returns at once.
						var speedVal = Math.Max(.01f, UISpeed);
						Speed = 1.0f / speedVal;
					}

					if (IsRehearsePlay)
					{
						if(oldValue && !_isPlaying)
						{
							StopRehearse();
						}
					}
				}
			}
		}

		public bool IsRehearsePlay
		{
			get { return _isRehearsePlay; }
			set
			{
				if (value != _isRehearsePlay)
				{
					_isRehearsePlay = value;
					NotifyPropertyChanged(nameof(IsRehearsePlay));
				}
			}
		}

		public Visibility SpeedVisibility
		{
			get { return _speedVisibility; }
			set
			{
				if (value != _speedVisibility)
				{
					_speedVisibility = value;
					NotifyPropertyChanged(nameof(SpeedVisibility));
				}
			}
		}

		public Visibility PercentVisibility
		{
			get { return _percentVisibility; }
			set
			{
				if (value != _percentVisibility)
				{
					_percentVisibility = value;
					NotifyPropertyChanged(nameof(PercentVisibility));
				}
			}
		}

		#endregion //public properties

		#region multiplexer properties

		[VmBinding("InPoint", typeof(Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0f)]
		public float InPoint
		{
			get { return _InPoint; }
			set
			{
				if (value == _InPoint) return;
				_InPoint = value;
				NotifyPropertyChanged(nameof(InPoint));
			}
		}
		 
		[VmBinding("OutPoint", typeof(Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1.0f)]
		public float OutPoint
		{
			get { return _OutPoint; }
			set
			{
				if (value == _OutPoint) return;
				_OutPoint = value;
				NotifyPropertyChanged(nameof(OutPoint));
			}
		}
		 
		[VmBinding("PlaybackType", typeof(Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, playback_enum.play_once)]
		public playback_enum PlaybackType
		{
			get { return _PlaybackType; }
			set
			{
				if (value == _PlaybackType) return;
				_PlaybackType = value;
				NotifyPropertyChanged(nameof(PlaybackType));
			}
		}
		 
		[VmBinding("Position", typeof(Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0f)]
		public float Position
		{
			get { return _Position; }
			set
			{
				if (value == _Position) return;
				_Position = value;
				NotifyPropertyChanged(nameof(Position));
			}
		}
		 
		[VmBinding("Speed", typeof(Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0f)]
		public float Speed
		{
			get { return _Speed; }
			set
			{
				if (value == _Speed) return;
				_Speed = value;
				NotifyPropertyChanged(nameof(Speed));
				// Any non-zero speed, negative included, counts as playing, and Speed 0 turns
				// playing off.
				IsPlaying = Speed != 0.0f;
			}
		}

		[VmBinding("EffectName", typeof(Builder))]
		public string EffectName
		{
			get { return _EffectName; }
			set
			{
				if (value == _EffectName) return;
				_EffectName = value;
				NotifyPropertyChanged(nameof(EffectName));
			}
		}
		 
		[VmBinding("EffectStatus", typeof(Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, effect_status_enum.eff_status_none)]
		public effect_status_enum EffectStatus
		{
			get { return _EffectStatus; }
			set
			{
				if (value == _EffectStatus) return;
				_EffectStatus = value;
				NotifyPropertyChanged(nameof(EffectStatus));
			}
		}

		/// <summary>
		/// This is the only member bound to the UI data; the other bound properties map to the main
		/// physical_input_type builder.
		/// </summary>
		[VmBinding("Uispeed", typeof(FrameWork.Data.Switcher.playback_settings_ui.Types.physical_input_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1.0f)]
		public float UISpeed
		{
			get { return _UISpeed; }
			set
			{
				if (value == _UISpeed)
				{
					return;
				}

				_UISpeed = value;
				NotifyPropertyChanged(nameof(UISpeed));

				// A new UI speed takes effect at once only while playing, and is otherwise read at
				// the next start; UISpeed 4 while playing sets Speed to 0.25.
				if (IsPlaying)
				{
					var speedVal = Math.Max(.01f, UISpeed);
					Speed = 1.0f / speedVal;
				}
			}
		}
		#endregion //multiplexer properties
	}
}
