using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MelraRel
{
    /// <summary>
    /// Shows the element only when the state has the physicalMake flag. Hidden keeps the element's
    /// layout space. The value must be a TerminalType, and any other type throws on the cast.
    /// </summary>
    public class TerminalStateStateVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = (UnitStateConst.TerminalType)value;
            return state.HasFlag(UnitStateConst.TerminalType.physicalMake) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The converters support one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class TerminalStateStateBrushConverter : IValueConverter
    {

        /// <summary>
        /// Convert from UnitStateConst.TerminalType$ to Brush.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = (UnitStateConst.TerminalType)value;
            Brush convState = Brushes.White;

            // disableState is compared exactly and checked first, so it wins over any flags.
            // logicalEnable then gives light green, and everything else gives white.
            if (state == UnitStateConst.TerminalType.disableState)
            {
                convState = Brushes.LightGray;
            }
            else if (state.HasFlag(UnitStateConst.TerminalType.logicalEnable))
            {
                convState = new SolidColorBrush(Color.FromRgb(136, 255, 136));
            }

            return convState;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
