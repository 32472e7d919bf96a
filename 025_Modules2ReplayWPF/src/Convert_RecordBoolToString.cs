/*
 * Maps a recording flag to one of two display strings taken from the application's resources, in
 * one direction only, through a shared instance.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
	public class Convert_RecordBoolToString : IValueConverter
	{
		/// <summary>
		/// Both strings are read once, when the type is first used, so later changes to these
		/// resources are not seen. Application.Current must exist by then, and a missing or
		/// non-string resource leaves the field null. Static initializers run in textual order, so
		/// both strings are set before ms_instance is built.
		/// </summary>
		static string ms_txt_recording_on = Application.Current.Resources["txt_recording_on"] as string;
		static string ms_txt_recording_off = Application.Current.Resources["txt_recording_off"] as string;

		static Convert_RecordBoolToString ms_instance = new Convert_RecordBoolToString();

		// -------------------------------------------------------------------
		private Convert_RecordBoolToString()
		{

		}

		// -------------------------------------------------------------------
		public static Convert_RecordBoolToString Instance
		{
			get
			{
				return ms_instance;
			}
		}

		// -------------------------------------------------------------------
		public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			if(value != null)
			{
				// A non-null value must be a boxed bool, or the cast throws.
				if((bool)value)
					return ms_txt_recording_on;
				else
					return ms_txt_recording_off;
			}

			return null;
		}

		// -------------------------------------------------------------------
		public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			return null;
		}
	}
}
