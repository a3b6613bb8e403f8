/*
 * One-way binding converter; the cast throws if the bound value is not a bool, and converting back
 * throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ReaderConfig.Core.Services
{
	/// <summary>
	/// Inverts bool values
	/// </summary>
	class InverseBool : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !((bool)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
