/*
 * Turns grid state into background brushes: from a per-row flag list plus the row, from a single
 * bool, or from whether a clip keyed by the converter parameter is marked for export. The brushes
 * live in static fields shared by all instances, and every converter is one-way, so ConvertBack
 * throws.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
namespace Modules2.Replay.WPF
{
    public class DataGridRowIndexHighlightConverter : IMultiValueConverter
    {
        private static SolidColorBrush m_RowDefaultColor = new((Color)ColorConverter.ConvertFromString("#FF1C1C1C"));
        private static SolidColorBrush m_RowHighlightColor = new(Color.FromRgb(7, 73, 0));

        /// <summary>
        /// values[0] should be a List&lt;bool&gt; and values[1] the DataGridRow. Only rows 0 to 9
        /// can be highlighted, and a list too short for the row gives the default. For example, row
        /// 3 with [false, false, false, true] is highlighted, while row 12 always gets the default.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                return m_RowDefaultColor;


            if (values[1] is DataGridRow row)
            {
                int rowIndex = row.GetIndex();
                if (rowIndex < 10)
                {
                    if (values[0] is List<bool> rowStatus && rowStatus.Count > rowIndex)
                    {
                        if (rowStatus[rowIndex] == false)
                            return m_RowDefaultColor;
                        else
                            return m_RowHighlightColor;
                    }
                }

                return m_RowDefaultColor;

            }

            return m_RowDefaultColor;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class DataGridBoolToColumnHighlightConverter : IValueConverter
    {

        private static SolidColorBrush m_RowDefaultColor = new((Color)ColorConverter.ConvertFromString("#FF1C1C1C"));
        private static SolidColorBrush m_RowHighlightColor = new(Color.FromRgb(7, 73, 0));

        /// <summary>
        /// Only a boxed true gives the highlight brush; false, null or any other type gives the
        /// default.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool isIndex11 && isIndex11)
                return m_RowHighlightColor;
            return m_RowDefaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ClipsMarkedForExportBrushConverter : IValueConverter
    {
        /// <summary>
        /// These brushes are resolved from the main window's resources no later than the first use
        /// of this class, so the window and both resources must exist by then.
        /// </summary>
        private static SolidColorBrush m_QueuedColor = (SolidColorBrush)Application.Current.MainWindow.FindResource("UIOkBrush");
        private static SolidColorBrush m_ExportedColor = (SolidColorBrush)Application.Current.MainWindow.FindResource("UIForegroundIconLOBrush");
        private static SolidColorBrush m_NeutralColor = new(Colors.Transparent);

        /// <summary>
        /// A present key with a null or empty value gives the exported brush, and any other value
        /// gives the queued brush. For example, parameter "3" with {3: ""} gives the exported
        /// brush, while an unparsable parameter or an absent key gives transparent.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var sourceDictionary = value as Dictionary<int, string>;
            if (sourceDictionary != null && int.TryParse(parameter as string, out int key) && sourceDictionary.ContainsKey(key))
            {
                if (string.IsNullOrEmpty(sourceDictionary[key]))
                    return m_ExportedColor;
                else
                    return m_QueuedColor;
            }

            return m_NeutralColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
