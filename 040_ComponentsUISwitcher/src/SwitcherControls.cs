// Small view helpers of the switcher panes (the frame-buffer radio button, column name converters, the column list for bindings, the clipboard item of a frame buffer).
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Components.UI.Config;

namespace Components.UI.Switcher
{
    /// <summary>A frame-buffer choice in a bin; its DataContext is the bin item.</summary>
    public class FBRadioButton : RadioButton
    {
    }

    /// <summary>A short name on two lines: the words after the first go on the second line ("DDR 1" gives "DDR\n1").</summary>
    public class ColumnShortNameToMultilineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name = value as string;
            if (string.IsNullOrEmpty(name))
                return name;
            int space = name.IndexOf(' ');
            return space < 0 ? name : name.Substring(0, space) + Environment.NewLine + name.Substring(space + 1).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.Replace(Environment.NewLine, " ");
        }
    }

    /// <summary>A switcher button's label: the short name on two lines, or the column number when the name is empty.</summary>
    public class ColumnNumberToMultilineShortNameConverter : IValueConverter
    {
        private readonly ColumnShortNameToMultilineConverter _shortName = new ColumnShortNameToMultilineConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name = value as string;
            if (string.IsNullOrEmpty(name) && parameter is string number && int.TryParse(number, out int index))
                return (index + 1).ToString(culture);
            return _shortName.Convert(name, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _shortName.ConvertBack(value, targetType, parameter, culture);
        }
    }

    /// <summary>Gives bindings the column list ("ColumnList[id].CustomLongName") through an ObjectDataProvider.</summary>
    public class ColumnListSource
    {
        public ColumnList ColumnList => ColumnList.GetColumnList();
    }

    /// <summary>A clip put on the clipboard by the DDRs, which a frame buffer can take.</summary>
    public interface IFrameBufferClipboardItem
    {
        string Path { get; set; }

        DirectoryProperties.ShortcutType Type { get; set; }
    }

    /// <summary>
    /// The speed a keyer's speed control shows: the selected preset's own speed when it has one,
    /// else the keyer's transition speed (values: the model, the selected preset, the preset's
    /// speed, the transition's speed). One-way: the control sets the speed through the model.
    /// </summary>
    public class SpeedConverter : IMultiValueConverter
    {
        public static readonly SpeedConverter Instance = new SpeedConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;
            double? presetSpeed = values.Length > 2 ? ToDouble(values[2]) : null;
            if (values.Length > 1 && values[1] != null && presetSpeed.HasValue)
                return presetSpeed.Value;
            double? transitionSpeed = values.Length > 3 ? ToDouble(values[3]) : null;
            return transitionSpeed.HasValue ? (object)transitionSpeed.Value : Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static double? ToDouble(object value)
        {
            if (value is double d)
                return d;
            if (value is float f)
                return f;
            if (value is int n)
                return n;
            return null;
        }
    }
}
