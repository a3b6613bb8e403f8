/*
 * Binding converter that returns true when the bound int equals the integer parsed from the string
 * ConverterParameter, for example value 1 with "1". The cast and Parse throw on other types or
 * non-numeric text, and it converts one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ReaderConfig.Core.Services
{
    class IntIsEqual : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Int32 intValue = (Int32)value;
            Int32 selectThis = Int32.Parse((string)parameter);

            if (intValue == selectThis)
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
