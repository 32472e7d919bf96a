/*
 * Provides a WPF panel that loads and saves timecode settings in the "timecode_config" session
 * section, pushes start and end times into MasterTimecode.CurrentMasterTimecode, and reports
 * subtract-twelve-hours and close actions through TcConfigUpdate. LoadTimecode resets the cached
 * flags, reads the session and sets the controls, and SaveTimecode writes the controls back.
 * OnLoaded hides feature-gated controls once and shows the automatic stacks from the flags
 * LoadTimecode set. The checkbox and time handlers keep the m_ flags in step with the controls,
 * and TcC_AutoSettings hands out the four auto record/stream flags. Event codes are even
 * constants, with bit 0 set for the on state when a toggle is reported.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Ext.Controls;

using Framework.UI.Video;
using Versions = FrameWork.Versions;

using OldSessionHandler = Components.UI.Config.SessionHandler;

namespace Modules.UI
{
	/// <summary>
	/// Interaction logic for TimecodeConfig.xaml
	/// </summary>
	public partial class TimecodeConfig : UserControl
	{
		public TimecodeConfig()
		{
			InitializeComponent() ;
			// The setting is compared to exactly "false", so any other value leaves the external
			// timecode pane visible.
			if ( Versions.CLR.Access.Setting( "/features/ltc" ).Equals( "false" ) )
			{
				TheExternalTimeCodePane.Visibility = Visibility.Hidden ;
			}

			Loaded += OnLoaded ;
		}

		#region Dependency Properties

		// External Input Audio Source controller
		public ExternalInputSourceController ExternalAudioTimeCodeController {
			get { return (ExternalInputSourceController)GetValue( ExternalAudioTimeCodeControllerProperty ) ; }
			set { SetValue( ExternalAudioTimeCodeControllerProperty, value ) ; }
		}// ExternalAudioTimeCodeController
		public static readonly DependencyProperty ExternalAudioTimeCodeControllerProperty =
		   DependencyProperty.Register( "ExternalAudioTimeCodeController", 
												typeof( ExternalInputSourceController ), 
												typeof( TimecodeConfig ), 
												new PropertyMetadata( null ) ) ;


		// TimecodeController
		public TimecodeController TimecodeController {
			get { return (TimecodeController)GetValue( TimecodeControllerProperty ) ; }
			set { SetValue( TimecodeControllerProperty, value ) ; }
		}// TimecodeController
		public static readonly DependencyProperty TimecodeControllerProperty =
		   DependencyProperty.Register( "TimecodeController", 
												typeof( TimecodeController ), 
												typeof( TimecodeConfig ), 
												new PropertyMetadata( null ) ) ;
		#endregion Dependency Properties


		#region Event Registration

		public event EventHandler<TcConfigEventArgs> TcConfigUpdate ;
		#endregion Event Registration

		#region Member Variables

		const string SESSION = "timecode_config" ;

		/// <summary>
		/// Codes are even so that bit 0 stays free for an on/off state. Only TCC_CLOSE and
		/// TCC_SUBTRACT_ONOFF are fired in this class; the other codes are not sent here.
		/// </summary>
		public const int TCC_CLOSE = 2 ;
		public const int TCC_SUBTRACT_ONOFF = 4 ;
		public const int TCC_LTC_ONOFF = 6 ;
		public const int TCC_REC_START_ONOFF = 8 ;
		public const int TCC_STRM_START_ONOFF = 10 ;
		public const int TCC_REC_END_ONOFF = 12 ;
		public const int TCC_STRM_END_ONOFF = 14 ;

		/// <summary>
		/// Set when the first non-design Loaded pass finishes; until then TcC_CheckboxChanged
		/// ignores every checkbox change, and the one-time setup in OnLoaded has not run.
		/// </summary>
		bool     m_loaded ;
		/// <summary>
		/// Cached enable and auto flags: LoadTimecode sets them from the session, the handlers
		/// update them, and OnLoaded and TcC_AutoSettings read them.
		/// </summary>
		bool     m_startEnabled ;
		bool     m_endEnabled ;
		bool     m_recStart ;
		bool     m_recEnd ;
		bool     m_strmStart ;
		bool     m_strmEnd ;
		#endregion Member Variables


		#region Public Methods

		public void LoadTimecode()
		{// Loads all the saved timecode settings, and puts them in effect
			long time ;
			int  tmp ;
			bool cfg ;
			
			// Resetting first means that an auto flag not read, because the feature is off, is
			// false rather than left over from an earlier load.
			m_startEnabled = m_endEnabled = false ;
			m_recStart = m_recEnd = false ;
			m_strmStart = m_strmEnd = false ;

			OldSessionHandler sh = OldSessionHandler.GetSessionHandler() ;

			// Get the start and end time
			time = 0 ;
			// On a missing or unparsable value TryParse yields 0, so the field shows zero; a
			// stored "3600" gives 1:00:00.
			long.TryParse( sh.GetAttribute( "start_time", SESSION ), out time ) ;
			StartTime_field.Time = TimeSpan.FromSeconds( time ) ;
			time = 0 ;
			long.TryParse( sh.GetAttribute( "end_time", SESSION ), out time ) ;
			EndTime_field.Time = TimeSpan.FromSeconds( time ) ;

			// Of these timecodes are they active?
			bool.TryParse( sh.GetAttribute( "start_time_enabled", SESSION ), out m_startEnabled ) ;
			// bool.TryParse accepts the "True"/"False" strings that bool.ToString writes in
			// SaveTimecode; anything else gives false.
			StartTimecodeEnabled.IsChecked = m_startEnabled ;
			bool.TryParse( sh.GetAttribute( "end_time_enabled", SESSION ), out m_endEnabled ) ;
			EndTimecodeEnabled.IsChecked = m_endEnabled ;

			// 12 hour offset count pressed?
			cfg = false ;
			bool.TryParse( sh.GetAttribute( "subtract_enabled", SESSION ), out cfg ) ;
			// The box shows ticked only when the feature is "true", but the stored value alone
			// decides the event below.
			Subtract12Checkbox.IsChecked = cfg && Versions.CLR.Access.Setting( "/features/subtract_twelve_hours_from_timecode" ).Equals( "true" ) ;

			// (the subtraction offset, and indication of 'pressed or not' explains why these values below)
			tmp = TCC_SUBTRACT_ONOFF ;
			// A stored "True" gives 4|1 = 5, and "False" or a missing value gives 4. This event is
			// sent even when the feature hides the checkbox.
			if ( cfg ) tmp |= 1 ;
			FireEvent( tmp ) ;

		

				// Get the auto record/stream settings
				cfg = false ;
				// The auto record/stream values are only read from the session when the
				// auto_record_and_stream feature is "true"; otherwise the flags stay false
				// from the reset above. SaveTimecode uses the same condition, so reads and writes
				// always match.
				if (Versions.CLR.Access.Setting("/features/auto_record_and_stream").Equals("true"))
				{
					bool.TryParse(sh.GetAttribute("rec_start_enabled", SESSION), out m_recStart);
					AutoRecordStart.IsChecked = m_recStart;
					bool.TryParse(sh.GetAttribute("rec_end_enabled", SESSION), out m_recEnd);
					AutoRecordEnd.IsChecked = m_recEnd;
					bool.TryParse(sh.GetAttribute("strm_start_enabled", SESSION), out m_strmStart);
					AutoStreamStart.IsChecked = m_strmStart;
					bool.TryParse(sh.GetAttribute("strm_end_enabled", SESSION), out m_strmEnd);
					AutoStreamEnd.IsChecked = m_strmEnd;
				}

			}// LoadTimcode
		public void SaveTimecode()
		{// Saves down the session values
			// IsChecked.Value below needs each checkbox to hold true or false; a null state throws
			// InvalidOperationException.
			SessionHandler sh = SessionHandler.GetSessionHandler() ;
			// Whole seconds, as LoadTimecode reads them back (long.TryParse).
			sh.SetAttribute( "start_time", ((long)StartTime_field.Time.TotalSeconds).ToString(), SESSION ) ;
			// An end time of 1:30.7 is stored as "90", losing the fraction.
			sh.SetAttribute( "end_time", ((long)EndTime_field.Time.TotalSeconds).ToString(), SESSION ) ;
			sh.SetAttribute( "start_time_enabled", StartTimecodeEnabled.IsChecked.Value.ToString(), SESSION ) ;
			sh.SetAttribute( "end_time_enabled", EndTimecodeEnabled.IsChecked.Value.ToString(), SESSION ) ;
			sh.SetAttribute( "subtract_enabled", Subtract12Checkbox.IsChecked.Value.ToString(), SESSION ) ;
            if (Versions.CLR.Access.Setting("/features/auto_record_and_stream").Equals("true"))
            {
                sh.SetAttribute("rec_start_enabled", AutoRecordStart.IsChecked.Value.ToString(), SESSION);
                sh.SetAttribute("rec_end_enabled", AutoRecordEnd.IsChecked.Value.ToString(), SESSION);
                sh.SetAttribute("strm_start_enabled", AutoStreamStart.IsChecked.Value.ToString(), SESSION);
                sh.SetAttribute("strm_end_enabled", AutoStreamEnd.IsChecked.Value.ToString(), SESSION);
            }
		}// SaveTimecode
		/// <summary>
		/// Returns the cached flags, not the checkbox states. They reflect the last LoadTimecode
		/// plus any auto checkbox changes made after the panel loaded.
		/// </summary>
		public void TcC_AutoSettings( out bool startRecord, out bool endRecord, out bool startStream, out bool endStream )
		{// Return stored state
			startRecord = m_recStart ;
			endRecord = m_recEnd ;
			startStream = m_strmStart ;
			endStream = m_strmEnd ;
		}// TcC_AutoSettings
		#endregion Public Methods


		#region Private Methods

		void OnLoaded( object sender, RoutedEventArgs e )
		{// One off run of the subordinate controls to refresh with previousy stored values....

			// In the designer nothing here runs, so m_loaded stays false.
			if (Application.Current != null && Application.Current.MainWindow != null && DesignerProperties.GetIsInDesignMode( Application.Current.MainWindow )) return ;

			// Runs on every Loaded, ahead of the once-only guard, so the source list is refreshed
			// each time the panel is loaded again.
			ExternalAudioTimeCodeController?.RefreshSourceList() ;

			if ( m_loaded ) return ;

			// Determine if 12hr toggle is available
			if ( !Versions.CLR.Access.Setting( "/features/subtract_twelve_hours_from_timecode" ).Equals( "true" ) )
			{
				Subtract12Checkbox.Visibility = System.Windows.Visibility.Hidden ;
			}

			// Timecode_grid follows the checkbox, so it is hidden whenever the subtract feature is
			// not "true".
			if (Subtract12Checkbox.Visibility == Visibility.Hidden)
			{
				Timecode_grid.Visibility = Visibility.Hidden;
			}

			if (Versions.CLR.Access.Setting("/features/auto_record_and_stream").Equals("true"))
			{
				// These flags come from LoadTimecode, so the stacks match the saved state only if
				// it ran before the first Loaded.
				if (m_startEnabled)
				{
					Start_Automatic_stack.Visibility = Visibility.Visible;
				}
				if (m_endEnabled)
				{
					End_Automatic_stack.Visibility = Visibility.Visible;
				}
			}

			m_loaded = true ;
		}// OnLoaded

		void OnSourceComboOpened( object sender, EventArgs e )
		{
			ExternalAudioTimeCodeController?.RefreshSourceList() ;
		}// OnSourceComboOpened

		void TcC_Close( object sender, RoutedEventArgs e )
		{
			FireEvent( TCC_CLOSE ) ;
		}// TcC_Close

		void TcC_CheckboxChanged( object sender, RoutedEventArgs e )
		{
			int code, val ;

			CheckBox cb = sender as CheckBox ;
			// Until the first Loaded pass, values put on the boxes, for example by an early
			// LoadTimecode, raise no event and change no flag here.
			if ( cb == null || cb.Name == null || !m_loaded ) return ;

			if ( cb.IsChecked.Value ) val = 1 ; else val = 0 ;

			code = 0 ;

			// Dispatch is by control name, so renaming a checkbox drops its handling. Only the
			// subtract box yields an event code; the auto boxes just update their flags and leave
			// code at 0.
			if ( cb.Name == "Subtract12Checkbox" )
			{
				code = TCC_SUBTRACT_ONOFF ;
			}
			else if ( cb.Name == "AutoRecordStart" )
			{
				m_recStart = val == 1 ;
			}
			else if ( cb.Name == "AutoRecordEnd" )
			{
				m_recEnd = val == 1 ;
			}
			else if ( cb.Name == "AutoStreamStart" )
			{
				m_strmStart = val == 1 ;
			}
			else if ( cb.Name == "AutoStreamEnd" )
			{
				m_strmEnd = val == 1 ;
			}

			if ( code != 0 )
			{
				// Subtract ticked gives 4|1 = 5; unticked gives 4|0 = 4.
				code |= val ;
				FireEvent( code ) ;
			}

		}// TcC_CheckboxChanged

		void TcC_StartTimeSetByUser( object sender, EventArgs e )
		{
			// If the box was unticked, ticking it hands the update to its checked-change handling.
			// If it was already ticked, the new time goes straight to the master timecode.
			if ( !StartTimecodeEnabled.IsChecked.Value )
			{
				StartTimecodeEnabled.IsChecked = true ;
			}
			else
			{
				MasterTimecode.CurrentMasterTimecode.StartTime = StartTime_field.Time ;
			}
			m_startEnabled = true ;
		}// TcC_StartTimeSetByUser

		void TcC_EndTimeSetByUser( object sender, EventArgs e )
		{
			if ( !EndTimecodeEnabled.IsChecked.Value )
			{
				EndTimecodeEnabled.IsChecked = true ;
			}
			else
			{
				MasterTimecode.CurrentMasterTimecode.EndTime = EndTime_field.Time ;
			}
			m_endEnabled = true ;
		}// TcC_EndTimeSetByUser

		void StartTimeCheckedChanged( object sender, RoutedEventArgs e )
		{
			if ( StartTimecodeEnabled.IsChecked.Value )
			{
				MasterTimecode.CurrentMasterTimecode.StartTime = StartTime_field.Time ;
				m_startEnabled = true ;
				if (Versions.CLR.Access.Setting("/features/auto_record_and_stream").Equals("true"))
				{
					Start_Automatic_stack.Visibility = Visibility.Visible;
				}
			}
			else
			{
				// TimeSpan.MinValue is written in place of a time while the start is disabled, and
				// the stack is hidden whatever the feature setting.
				MasterTimecode.CurrentMasterTimecode.StartTime = TimeSpan.MinValue ;
				m_startEnabled = false ;
				Start_Automatic_stack.Visibility = Visibility.Hidden;
			}
		}// StartTimeCheckedChanged

		void EndTimeCheckedChanged( object sender, RoutedEventArgs e )
		{
			if ( EndTimecodeEnabled.IsChecked.Value )
			{
				MasterTimecode.CurrentMasterTimecode.EndTime = EndTime_field.Time ;
				m_endEnabled = true ;
				if (Versions.CLR.Access.Setting("/features/auto_record_and_stream").Equals("true"))
				{ 
					End_Automatic_stack.Visibility = Visibility.Visible;
				}
			}
			else
			{
				// Mirrors the start handler: MinValue is written in place of the end time, and the
				// end stack is hidden.
				MasterTimecode.CurrentMasterTimecode.EndTime = TimeSpan.MinValue ;
				m_endEnabled = false ;
				End_Automatic_stack.Visibility = Visibility.Hidden;
			}
		}// EndTimeCheckedChanged

		void FireEvent( int ec )
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			EventHandler<TcConfigEventArgs> handler = TcConfigUpdate ;
			if ( handler != null )
			{
				handler( this, new TcConfigEventArgs( ec ) ) ;
			}
		}// FireEvent
		#endregion Private Methods

	}// class TimecodeConfig




	
	#region Event Classes

	public class TcConfigEventArgs : System.EventArgs
	{
		/// <summary>
		/// Event code passed to FireEvent: one of the TCC_ constants, with bit 0 set when a toggle
		/// is turned on.
		/// </summary>
		public readonly int whatEvent;

		public TcConfigEventArgs( int x )
		{ whatEvent = x ; }

		/// <summary>
		/// The closing code (TCC_CLOSE) and the mask that drops the on/off bit before comparing.
		/// </summary>
		public enum TcConfigOps
		{
			ClosePanel = TimecodeConfig.TCC_CLOSE,
			/// <summary>
			/// 5 &amp; 0xFE = 4 and 4 &amp; 0xFE = 4, so both subtract states match
			/// TCC_SUBTRACT_ONOFF; 2 &amp; 0xFE stays 2, matching ClosePanel.
			/// </summary>
			ClosingMask = 0xFE,
		}

	}// class TcConfigEventArgs
	#endregion Event Classes
}// Modules.UI
