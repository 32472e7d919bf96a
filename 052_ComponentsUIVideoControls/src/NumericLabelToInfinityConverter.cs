/*
 * One-way binding converter that shows values longer than three characters as an infinity sign.
 */
using System;
using System.Windows.Data;

namespace Components.UI.VideoControls
{
  [ValueConversion(typeof(string), typeof(string))]
  public class NumericLabelToInfinityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Length is counted on the string form, so 999 stays "999", 1000 becomes "∞", and "-123"
      // also becomes "∞".
      if (value != null && value.ToString()!.Length > 3)
        return "∞";
      if (value != null)
        return value.ToString()!;
      // A null value yields the integer 0, not a string.
      return 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
      throw new NotSupportedException();
  }
}
