/*
 * Supplies value converters and a validation rule for WPF bindings. Most converters are
 * private-constructor singletons reached through a static Instance or Inst property, and they map
 * a bound value plus an optional converter parameter to visibility, display text, widths or
 * numbers. ConvertBack returns null or UnsetValue where there is no reverse mapping. Some
 * converters read shared state from the application's MainWindow or from application resources.
 * EventIDConverter turns a tab and clip pair into text and back, and ClipIdValidation then checks
 * the parsed pair against the static MainModel, which must be assigned first.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
   /// <summary>
   /// Shows an element only when the bound count equals the integer in the converter parameter,
   /// e.g. parameter "2" with a count of 2 gives Visible, and a count of 3 gives Collapsed.
   /// </summary>
   public class Convert_NumRecordedInputsToVisibility : System.Windows.Data.IValueConverter
   {
      private Convert_NumRecordedInputsToVisibility ()
      {
      }

      public static Convert_NumRecordedInputsToVisibility Instance
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         // The parameter is parsed from its text form, so both a string from XAML and a boxed int
         // work; a null or non-numeric parameter throws.
         int  ParamValue = System.Int32.Parse (param.ToString ());

         // The bound value must be a boxed int; unboxing any other type throws.
         int ValueInt = (int)value;

         return ParamValue == ValueInt ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static Convert_NumRecordedInputsToVisibility ms_instance =
            new Convert_NumRecordedInputsToVisibility();
      #endregion Member Data

   }
   /// <summary>
   /// Shows an element when the camera ID in the parameter appears among the first
   /// NumRecordedInputs entries of the main window's RecordedInputs list.
   /// </summary>
   public class Cvt_CamNumRecordedToVis : System.Windows.Data.IValueConverter
   {
      private Cvt_CamNumRecordedToVis ()
      {
      }

      public static Cvt_CamNumRecordedToVis Instance
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         int  CamID = System.Int32.Parse (param.ToString ());

         MainWindow Win = System.Windows.Application.Current.MainWindow as MainWindow;
         // When the application's main window is not a MainWindow, the element defaults to
         // visible.
         if (Win == null)
            return System.Windows.Visibility.Visible;

         System.Collections.ObjectModel.ObservableCollection <int> RecordedInputs = Win.RecordedInputs;
         int  NumRecordedInputs = Win.NumRecordedInputs;
         // Only the first NumRecordedInputs entries count, even if the collection holds more; e.g.
         // with entries 4, 1, 7 and a count of 2, camera 7 is collapsed. The count must not exceed
         // the collection size, or indexing throws.
         for (int  I = 0 ; I < NumRecordedInputs ; I++)
         {
            if (RecordedInputs[I] == CamID)
               return System.Windows.Visibility.Visible;
         }

         return System.Windows.Visibility.Collapsed;
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static Cvt_CamNumRecordedToVis ms_instance =
            new Cvt_CamNumRecordedToVis();
      #endregion Member Data

   }
   /// <summary>
   /// Turns a zero-based index into one-based display text using the parameter as a composite
   /// format string, e.g. index 0 with format "Cam {0}" gives "Cam 1".
   /// </summary>
   public class Cvt_StrIdx_StrNum : System.Windows.Data.IValueConverter
   {
      private Cvt_StrIdx_StrNum ()
      {
      }

      public static Cvt_StrIdx_StrNum Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         int idx_value = (int) value;
         string TxtFormat = (string)param;
         return string.Format (TxtFormat, idx_value + 1);
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static Cvt_StrIdx_StrNum ms_instance =
            new Cvt_StrIdx_StrNum();
      #endregion Member Data

   }
   /// <summary>
   /// Turns a one-based number into a zero-based index returned as a boxed int, e.g. 3 becomes 2.
   /// </summary>
   public class Cvt_Num_To_Idx : System.Windows.Data.IValueConverter
   {
      private Cvt_Num_To_Idx ()
      {
      }

      public static Cvt_Num_To_Idx Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         int num_value = (int) value;
         return num_value - 1;
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static Cvt_Num_To_Idx ms_instance =
            new Cvt_Num_To_Idx();
      #endregion Member Data

   }

   /// <summary>
   /// Formats a count of seconds as hours, minutes and seconds with localized suffixes from
   /// application resources, leaving out leading zero parts.
   /// </summary>
   public class Cvt_Seconds_To_HMS : System.Windows.Data.IValueConverter
   {
      private Cvt_Seconds_To_HMS ()
      {
      }

      public static Cvt_Seconds_To_HMS Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         long  TotalSec;
         // Accepts a boxed long or double, and a double is floored to whole seconds, e.g. 59.9
         // becomes 59. Any other type, including a boxed int, yields a fixed text message instead
         // of a time.
         System.Nullable <long> SecLong = value as System.Nullable <long>;
         if (SecLong.HasValue)
            TotalSec = SecLong.Value;
         else
         {
            System.Nullable <double> SecDouble = value as System.Nullable <double>;
            if (SecDouble.HasValue)
               TotalSec = (long) System.Math.Floor (SecDouble.Value);
            else
               return "Who? Never heard of him. Consult your directory.";
         }

         // Worked example: 3725 seconds gives 5 seconds and 62 minutes, which then split into 1
         // hour and 2 minutes, shown as 1, 2 and 5 with their suffixes.
         long  ReturnSec = TotalSec % 60;
         long  ReturnMin = TotalSec / 60;
         long  ReturnHours = ReturnMin / 60;
         ReturnMin %= 60;

         var TimeString = new System.Text.StringBuilder ();
         if (ReturnHours > 0)
         {
            TimeString.Append (ReturnHours);
            TimeString.Append (' ');
            TimeString.Append (ms_txt_h_suffix);
            TimeString.Append (' ');
         }
         // Minutes are printed whenever hours are, so 3605 seconds shows a zero-minute part
         // between hours and seconds; seconds are always printed, even when zero.
         if (ReturnMin > 0 || ReturnHours > 0)
         {
            TimeString.Append (ReturnMin);
            TimeString.Append (' ');
            TimeString.Append (ms_txt_m_suffix);
            TimeString.Append (' ');
         }
         TimeString.Append (ReturnSec);
         TimeString.Append (' ');
         TimeString.Append (ms_txt_s_suffix);

         return TimeString.ToString ();
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static string ms_txt_h_suffix =
            System.Windows.Application.Current.Resources ["txt_hours_suffix"] as string;
      /// <summary>
      /// The suffix texts are read once, when the type is initialized, so the application and its
      /// resources must exist by the first use of Inst, and later resource changes are not picked
      /// up.
      /// </summary>
      private static string ms_txt_m_suffix =
            System.Windows.Application.Current.Resources ["txt_minutes_suffix"] as string;
      private static string ms_txt_s_suffix =
            System.Windows.Application.Current.Resources ["txt_seconds_suffix"] as string;

      private static Cvt_Seconds_To_HMS ms_instance =
            new Cvt_Seconds_To_HMS();
      #endregion Member Data

   }
   /// <summary>
   /// Formats a minute count as hours and minutes with resource suffixes, e.g. 125 gives 2 hours
   /// and 5 minutes; minutes are always shown, hours only when nonzero.
   /// </summary>
   public class Cvt_Minutes_To_HM : System.Windows.Data.IValueConverter
   {
      private Cvt_Minutes_To_HM ()
      {
      }

      public static Cvt_Minutes_To_HM Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         // The value must be a boxed long; an int or a double throws on unboxing.
         long  TotalMin = (long)value;
         // A negative count is shown as the txt_unknown_disk_time resource text.
         if (TotalMin >= 0)
         {
            long  ReturnMin = TotalMin % 60;
            long  ReturnHours = TotalMin / 60;

            var TimeString = new System.Text.StringBuilder ();
            if (ReturnHours > 0)
            {
               TimeString.Append (ReturnHours);
               TimeString.Append (' ');
               TimeString.Append (ms_txt_h_suffix);
               TimeString.Append (' ');
            }
            TimeString.Append (ReturnMin);
            TimeString.Append (' ');
            TimeString.Append (ms_txt_m_suffix);

            return TimeString.ToString ();
         }
         else
            return ms_txt_unknown;
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static string ms_txt_h_suffix =
            System.Windows.Application.Current.Resources ["txt_hours_suffix"] as string;
      private static string ms_txt_m_suffix =
            System.Windows.Application.Current.Resources ["txt_minutes_suffix"] as string;
      private static string ms_txt_unknown =
            System.Windows.Application.Current.Resources ["txt_unknown_disk_time"] as string;

      private static Cvt_Minutes_To_HM ms_instance =
            new Cvt_Minutes_To_HM();
      #endregion Member Data

   }

   /// <summary>
   /// Tests the mask in the parameter against the bound state and returns a fixed color string when
   /// any of its bits are set, or null otherwise.
   /// </summary>
   public class Cvt_ItemState_To_Style : System.Windows.Data.IValueConverter
   {
      private Cvt_ItemState_To_Style ()
      {
      }

      public static Cvt_ItemState_To_Style Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         if (param == null)
            return null;

         int  StateBit = System.Int32.Parse (param.ToString ());
         int  ItemState = (int)value;
         // The parameter is a mask, not a bit number: "6" matches states that have bit 1 or bit 2
         // set.
         if ((ItemState & StateBit) != 0)
            return "#FF733030";

         return null;
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static Cvt_ItemState_To_Style ms_instance =
            new Cvt_ItemState_To_Style();
      #endregion Member Data

   }
   /// <summary>
   /// Unlike the style converter, the parameter here is a bit number that is shifted into a mask,
   /// e.g. "3" tests the value 8; the result is the int 1 when that bit is set and 0 otherwise.
   /// </summary>
   public class Cvt_ItemState_To_NoMediaBorder : System.Windows.Data.IValueConverter
   {
      private Cvt_ItemState_To_NoMediaBorder ()
      {
      }

      public static Cvt_ItemState_To_NoMediaBorder Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         if (param == null)
            return null;

         int  StateBitNum = System.Int32.Parse (param.ToString ());
         int  StateBit = 1 << StateBitNum;
         int  ItemState = (int)value;
         if ((ItemState & StateBit) != 0)
            return 1;

         return 0;
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static Cvt_ItemState_To_NoMediaBorder ms_instance =
            new Cvt_ItemState_To_NoMediaBorder();
      #endregion Member Data

   }
   /// <summary>
   /// Builds a menu label from a page name and an index, e.g. the name "Intro" with index 2 gives
   /// "Page 2 - Intro".
   /// </summary>
   public class Cvt_PlaylistItem_To_MenuItem : System.Windows.Data.IValueConverter
   {
      private Cvt_PlaylistItem_To_MenuItem ()
      {
      }

      public static Cvt_PlaylistItem_To_MenuItem Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         // Exact type checks reject anything but a string value and a boxed int parameter, so a
         // parameter written as text in XAML is a string and yields null.
         if (value == null || value.GetType () != typeof (string) ||
             param == null || param.GetType () != typeof (int))
            return null;

         string  PageName = (string) value;
         int  PageIndex = (int) param;
         return string.Format ("Page {0} - {1}", PageIndex, PageName);
      }

      public object ConvertBack(object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return null;
      }

      // ------------------------------------------------------------ 
      #region Member Data 

      private static Cvt_PlaylistItem_To_MenuItem ms_instance =
            new Cvt_PlaylistItem_To_MenuItem();
      #endregion Member Data

   }

   /// <summary>
   /// Maps PreviewWindowHorizontalOrientation to true only for Flipped, to false for its other
   /// members, and to null for input of another type.
   /// </summary>
   public class PreviewWindowHorizontalOrientationBoolConverter : System.Windows.Data.IValueConverter
   {
      public object Convert (object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return value != null && value is PreviewWindowHorizontalOrientation ? 
                 ((PreviewWindowHorizontalOrientation) value) == (PreviewWindowHorizontalOrientation.Flipped) : 
                 null;
      }

      public object ConvertBack (object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         return value != null && value is bool ? 
                 (PreviewWindowHorizontalOrientation)((bool)value ? 1 : 0) : 
                 null;
      }
   }

   /// <summary>
   /// Shows an element only when the bound enum value equals the member named by the string
   /// parameter. Null input, a non-enum value or a name the enum does not define returns
   /// UnsetValue, so the binding uses its fallback.
   /// </summary>
   public class EnumToVisibilityConverter : System.Windows.Data.IValueConverter
   {
      public object Convert (object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         if (value == null || param == null)
            return System.Windows.DependencyProperty.UnsetValue;

         var type = value.GetType ();

         if (!type.IsEnum)
            return System.Windows.DependencyProperty.UnsetValue;

         var paramString = param as string;
         if (paramString == null || !System.Enum.IsDefined (type, paramString))
            return System.Windows.DependencyProperty.UnsetValue;

         return System.Enum.Parse (type, paramString).Equals (value) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
      }

      /// <summary>
      /// Any non-null value, true or false, converts back to the enum member named by the
      /// parameter, provided the target type is an enum that defines that name.
      /// </summary>
      public object ConvertBack (object value, System.Type TargetType, object param, System.Globalization.CultureInfo Culture)
      {
         if (value == null || param == null || !TargetType.IsEnum)
            return System.Windows.DependencyProperty.UnsetValue;

         var paramString = param as string;
         if (paramString == null || !System.Enum.IsDefined (TargetType, paramString))
            return System.Windows.DependencyProperty.UnsetValue;

         return System.Enum.Parse (TargetType, paramString);
      }
   }

   /// <summary>
   /// Joins a tab ID and a clip ID into display text such as "2-3", and parses edited text back
   /// into the pair of ints.
   /// </summary>
   public class EventIDConverter : System.Windows.Data.IMultiValueConverter
   {
      private EventIDConverter ()
      {
      }

      public static EventIDConverter Inst
      {
         get
         {
            return ms_instance;
         }
      }

      public object Convert(object[] values, System.Type targetType,
                                              object parameter, System.Globalization.CultureInfo culture)
      {
         // Fewer than two bound values give null rather than a partial ID.
         if (values.Length < 2)
            return null;

         // First value is the tab ID (or -1 if the custom clip).
         // Second value is the clip ID.
         return string.Format("{0}-{1}", values[0], values[1]);
      }

      public object[] ConvertBack(object value, System.Type[] targetTypes,
                                                 object parameter, System.Globalization.CultureInfo culture)
      {
         string clip_id_txt = value as string;
         if (string.IsNullOrEmpty(clip_id_txt))
            return null;

         // Can get like c1 or 2-3
         string[] entries = clip_id_txt.Split(new char[] { ' ', '-' }, System.StringSplitOptions.RemoveEmptyEntries);
         // A single token is read as one leading digit for the tab plus an optional clip number
         // after it, e.g. "25" gives tab 2 and clip 5, and "4" gives tab 4 with clip -1.
         if (entries.Length == 1)
         {
            int cl_tab = (int)System.Char.GetNumericValue(entries[0], 0);
            if (cl_tab < 0)
               return null;

            int cl_clip = -1;
            if (entries[0].Length > 1)
            {
               // Get second character onwards
               bool success = int.TryParse(entries[0].Substring(1), out cl_clip);
               if (!success)
                  return null;
            }

            return new object[] { cl_tab, cl_clip };
         }
         else if (entries.Length > 1)
         {
            // First value is the tab ID.
            int cl_tab = -1;
            // With two or more tokens split on spaces and dashes, only the first two are used,
            // e.g. "2 - 3" gives tab 2 and clip 3, and "1-2-9" ignores the 9.
            bool success_tab = int.TryParse(entries[0], out cl_tab);
            if (!success_tab)
               return null;

            // Second value is the clip ID.
            int cl_clip = -1;
            bool success_clip = int.TryParse(entries[1], out cl_clip);
            if (!success_clip)
               return null;

            return new object[] { cl_tab, cl_clip };
         }
         else
            return null;
      }

      // ------------------------------------------------------------
      #region Member Data

      private static EventIDConverter ms_instance =
            new EventIDConverter();
      #endregion Member Data

   }

   /// <summary>
   /// Validates the tab and clip pair produced by EventIDConverter; the base constructor arguments
   /// make it run after conversion and also on target updates.
   /// </summary>
   public class ClipIdValidation : ValidationRule
   {
      public ClipIdValidation () :
            base(System.Windows.Controls.ValidationStep.ConvertedProposedValue, true)
      {
      }

      public override System.Windows.Controls.ValidationResult Validate (object value, System.Globalization.CultureInfo cultureInfo)
      {
         // Until ms_MainModel is assigned, every value fails validation.
         if (ms_MainModel == null)
            return new System.Windows.Controls.ValidationResult(false,
                  "Cannot validate");

         // The cast expects an object array, so a value of another type throws here instead of
         // failing validation.
         object[] tabAndClip = (object[])value;
         if (tabAndClip == null || tabAndClip.Length != 2)
            return new System.Windows.Controls.ValidationResult(false,
                  "Cannot validate");

         int cl_tab = (int)tabAndClip[0];
         int cl_clip = (int)tabAndClip[1];
         // The tab ID must index into MainModel.Clips, e.g. with 3 entries only 0 to 2 pass.
         if (cl_tab < 0 || ms_MainModel.Clips.Count <= cl_tab)
            return new System.Windows.Controls.ValidationResult(false,
                  "Tab ID out of range");

         // Clip -1 is accepted because the converter yields it for a bare tab digit; other
         // negatives fail, and the clip has no upper bound check.
         if (cl_clip < 0 && cl_clip != -1)
            return new System.Windows.Controls.ValidationResult(false,
                  "Clip ID out of range");

         return System.Windows.Controls.ValidationResult.ValidResult;
      }

      /// <summary>
      /// Shared by all rule instances, and must be set from outside before any value can pass
      /// validation.
      /// </summary>
      public static MainModel  ms_MainModel = null;
   }


   /// <summary>
   /// Picks a tab item width from MainWindow resources. The bound bool says whether dual mode is
   /// on, and the parameter is 0 for a non-playlist tab or 1 for a playlist tab.
   /// </summary>
   public class TabSizeConverter : System.Windows.Data.IValueConverter
   {
      public object Convert(object value, System.Type targetType,
                                               object parameter, System.Globalization.CultureInfo culture)
      {
         MainWindow Win = System.Windows.Application.Current.MainWindow as MainWindow;
         if (Win == null)
            return null;

         // Get width of the tabs when in dual mode (extra narrow to fit two side by side)
         System.Nullable<double> CL_WidthDefaultDual = Win.Resources["double_CLDefaultDualModeTabItemWidth"] as System.Nullable<double>;
         System.Nullable<double> PL_WidthDefaultDual = Win.Resources["double_PLDefaultDualModeTabItemWidth"] as System.Nullable<double>;
         System.Nullable<double> WidthDefault = Win.Resources["double_DefaultTabItemWidth"] as System.Nullable<double>;

         // Is dual mode
         bool is_dual = bool.Parse(value.ToString());

         // Is playlist
         int is_playlist = int.Parse(parameter.ToString());


         // Outside dual mode, or with a parameter other than 0 or 1, the default width is
         // returned; e.g. dual mode with parameter 1 yields the playlist dual width.
         if (is_playlist == 0 && is_dual)
            return CL_WidthDefaultDual;
         else if (is_playlist == 1 && is_dual)
            return PL_WidthDefaultDual;

         return WidthDefault;
      }

      public object ConvertBack(object value, System.Type targetType,
                                                   object parameter, System.Globalization.CultureInfo culture)
      {
         throw new System.NotSupportedException();
      }
   }
}
