/*
 * Turns three bound numbers into a left and right margin that marks a band inside a width; the top
 * and bottom stay zero.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Helper
{
    /// <summary>
    /// Margin = [maxwidth][startoffet][rightoffset]
    /// </summary>
    public class PercentageMarginConverter : IMultiValueConverter
    {
        /// <summary>
        /// Marks a missing input; any value equal to it, or fewer than three inputs, yields a zero
        /// margin.
        /// </summary>
        public static readonly double PMCNull = Double.MinValue;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var _requestVal = values.Select(x => System.Convert.ToDouble(x)).ToArray();

            if ((_requestVal.Length < 3) || _requestVal.Any(x => x == PMCNull))
            {
                return new Thickness(0, 0, 0, 0);
            }

            // The start and end values are fractions of this width when zero or positive. A
            // negative start is an absolute offset, and a negative end is an absolute band length.
            var maxWidth = _requestVal[0];

            // startoffset
            var st = _requestVal[1] >= 0 ? maxWidth * _requestVal[1] : Math.Abs(_requestVal[1]);

            // endoffset
            var edp = _requestVal[2] >= 0 ? maxWidth * (1 - _requestVal[2]) : maxWidth - (st + Math.Abs(_requestVal[2]));

            // Keeps the band at least one unit wide. With width 200, start 0.5 and end 0.5, the
            // margins are 100 and 100, and the right margin is cut to 99.
            if (edp > (maxWidth - (st + 1)))
                edp = maxWidth - (st + 1);

            return new Thickness(st, 0, edp, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
