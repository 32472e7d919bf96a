using System;
using System.Windows.Data;

using Framework.UI;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Scales a 0..1 fraction to a 0..100 percentage and back, e.g. 0.25 becomes 25 and 25 becomes
    /// 0.25.
    /// </summary>
    public class FloatToPercentageConverter : System.Windows.Data.IValueConverter
    {
        //the double value to display if the float that we are converting is equal to 0
        public double ValueOnZero { get; set; }

        public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            if (value != null)
            {
                double Value;

                //handle the casting types for both inputs.
                if (value is float)
                    Value = (((float)value) * 100d);
                else
                    Value = (((double)value) * 100);

                //return ValueOnZero if we are at exactly 0.
                if (Value == 0)
                    return ValueOnZero;

                // Any non-float input is unboxed as double, so an int or string value throws an
                // invalid cast.
                return FixedConvert.ToDouble(Value);
            }

            return null;
        }

        /// <summary>
        /// The reverse path never substitutes for ValueOnZero, so a displayed ValueOnZero converts
        /// back to ValueOnZero / 100 rather than to 0.
        /// </summary>
        public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            if (value != null)
            {
                double Value;

                //handle the casting types for both inputs.
                if (value is float)
                    Value = ((float)value) / 100d;
                else
                    Value = ((double)value) / 100;

                return FixedConvert.ToDouble(Value);
            }

            return null;
        }
    }
}
