/*
 * Builds a Thickness that reserves room for a bubble's arrow on one side, from a multi-binding
 * that carries a double arrow dimension and a ContentAlignment orientation. The values are matched
 * by type rather than by position, and the first value of each type wins. A missing value or a
 * target other than Thickness throws NotImplementedException. Both back conversions always throw.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evritra.Voice.BubbleNotification
{
    public class BubbleControlMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Thickness))
            {
                throw new NotImplementedException("Target type is not valid!");
            }
            if (!values.Any(v => v is double))
            {
                throw new NotImplementedException("Missing double value (arrow dimension)");
            }
            if (!values.Any(v => v is ContentAlignment))
            {
                throw new NotImplementedException("Missing orientation value!");
            }
            var arrowDimension = (double)values.First(v => v is double);
            var orientation = values.First(v => v is ContentAlignment) as ContentAlignment?;
            Thickness converted;
            // The arrow size goes on the side the orientation names. With a dimension of 10,
            // MiddleLeft gives left 10 and TopCenter gives top 10. BottomCenter and every
            // alignment not listed here, such as TopLeft, fall to the default and get bottom 10.
            switch (orientation)
            {
                case ContentAlignment.BottomCenter:
                default:
                    converted = new Thickness(0, 0, 0, arrowDimension);
                    break;
                case ContentAlignment.MiddleLeft:
                    converted = new Thickness(arrowDimension, 0, 0, 0);
                    break;
                case ContentAlignment.TopCenter:
                    converted = new Thickness(0, arrowDimension, 0, 0);
                    break;
                case ContentAlignment.MiddleRight:
                    converted = new Thickness(0, 0, arrowDimension, 0);
                    break;
            }

            return converted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
