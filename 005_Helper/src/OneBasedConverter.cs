/*
 * Shifts integer bindings by baseValue: Convert adds it and ConvertBack subtracts it, so an index
 * of 0 shows as 1 and typing 1 stores 0. ZeroBasedConverter flips the sign and shifts by -1
 * instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Helper
{
    public class OneBasedConverter : IValueConverter
    {
        protected virtual int baseValue { get { return 1; } }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (System.Convert.ToInt32(value) + baseValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (System.Convert.ToInt32(value) - baseValue);
        }
    }

    public class ZeroBasedConverter : OneBasedConverter
    {
        protected override int baseValue { get { return -1; } }
    }
}
