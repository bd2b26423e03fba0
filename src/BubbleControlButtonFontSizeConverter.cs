/*
 * Converts a double bound value to one 0.9 times as large for a double target, so a height of 20
 * becomes 18. Any other target type or value type throws NotImplementedException, and converting
 * back always throws.
 */
using System;
using System.Windows.Data;

namespace Evritra.Voice.BubbleNotification
{
    public class BubbleControlButtonFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(double))
            {
                throw new NotImplementedException();
            }
            double height;

            if(value is double)
            {
                height = (double)value;
            }
            else
            {
                throw new NotImplementedException();
            }
            
            return height * 0.9;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
