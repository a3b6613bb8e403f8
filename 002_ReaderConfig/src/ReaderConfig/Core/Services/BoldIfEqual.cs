/*
 * Binding converter that returns Bold when the bound int equals the integer parsed from the string
 * ConverterParameter; for example, value 2 with "2" gives Bold and 3 gives None. A non-int value
 * or non-numeric parameter throws, and ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ReaderConfig.Core.Services
{
    class BoldIfEqual : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Int32 intValue = (Int32)value;
            Int32 selectThis = Int32.Parse((string)parameter);

            if (intValue == selectThis)
            {
                return (FontAttributes.Bold);
            }
            else
            {
                return (FontAttributes.None);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
