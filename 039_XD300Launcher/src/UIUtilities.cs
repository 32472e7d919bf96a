/*
 * Supplies three singleton value converters that turn bound values into Visibility. Two compare a
 * product type string with "3Play" and give opposite results for every input, including null. The
 * third hides camera choices numbered above the input count of the main window's configuration.
 * Each has a private constructor and a static Instance, and ConvertBack returns null, so nothing
 * is converted back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Framework.UI.Admin;

namespace XD300_Launcher
{
//-----------------------------------------------------------------------------------------------------
/// <summary>
///     Shows an element only for the "3Play" product type.
/// </summary>
//---------------------------------------------------------------------------------------------------------
	public class Convert_Is3PlayForVisibility : IValueConverter
	{
		/// <summary>
		/// Created once when the class is first used; the private constructor keeps this the only
		/// instance.
		/// </summary>
		private static Convert_Is3PlayForVisibility ms_instance = new Convert_Is3PlayForVisibility();

		public static Convert_Is3PlayForVisibility Instance
		{
			get
			{
				return ms_instance;
			}
		}
		public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
		{
			// Non-string or null values count as not 3Play. The match is exact and case-sensitive,
			// so "3play" is hidden.
			string szConTp = value as string;
			if( szConTp == null )
			{
				return Visibility.Collapsed;
			}
			if( "3Play" == szConTp )
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
		{
			return null;
		}

		private Convert_Is3PlayForVisibility()
		{ 
		}
		//End Of Class
	}

//-----------------------------------------------------------------------------------------------------
/// <summary>
///     Hides an element for the "3Play" product type.
/// </summary>
//---------------------------------------------------------------------------------------------------------
	public class Convert_IsIxtezoForVisibility : IValueConverter
	{
		private static Convert_IsIxtezoForVisibility ms_instance = new Convert_IsIxtezoForVisibility();

		public static Convert_IsIxtezoForVisibility Instance
		{
			get
			{
				return ms_instance;
			}
		}
		public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
		{
			// Anything but the exact string "3Play", including null or a non-string, is shown.
			string szConTp = value as string;
			if (szConTp == null)
			{
				return Visibility.Visible;
			}
			if ("3Play" != szConTp)
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
		{
			return null;
		}

		private Convert_IsIxtezoForVisibility()
		{
		}
		//End Of Class
	}

//-----------------------------------------------------------------------------------------------------
/// <summary>
///     Hides a camera choice above the configured number of inputs.
/// </summary>
//---------------------------------------------------------------------------------------------------------
	public class Cvt_CamChoiceForVis : IValueConverter
	{
		private static Cvt_CamChoiceForVis ms_instance = new Cvt_CamChoiceForVis();

		public static Cvt_CamChoiceForVis Instance
		{
			get
			{
				return ms_instance;
			}
		}
		public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
		{
			// If the app, main window, config or value is missing, the result is Visible, so the
			// choice is shown whenever the limit cannot be checked.
			App app = Application.Current as App;
			if (app == null)
			{
				return Visibility.Visible;
			}
			MainWindow mw = app.MainWindow as MainWindow;
			if (mw == null)
			{
				return Visibility.Visible;
			}
			ThreePlayBaseConfig baseConfig = mw.ProductConfig as ThreePlayBaseConfig;
			if (baseConfig == null)
			{
				return Visibility.Visible;
			}
			string szChoice = value as string;
			if (szChoice == null)
			{
				return Visibility.Visible;
			}
			// The value must be a decimal integer string; anything else makes int.Parse throw.
			// E.g. with NumInputs 4, "4" is shown and "5" is collapsed.
			int selection = int.Parse(szChoice);
			int maxChannels = baseConfig.NumInputs;
			if (selection > maxChannels)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
		{
			return null;
		}

		private Cvt_CamChoiceForVis()
		{
		}
		//End Of Class
	}
}
