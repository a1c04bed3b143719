using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Organization;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Converter from AddressType to Visibility
	/// Used mostly for more compact notation in the xaml code
	/// </summary>
	public class AddressTypeToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Collapses elements only for ContactInfoType.Address; null values, other kinds and other
		/// target types stay Visible. A non-null value that is not a ContactInfoType throws on the
		/// cast.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null && targetType == typeof(Visibility))
			{
				ContactInfoType typeValue = (ContactInfoType)value;

				if (typeValue == ContactInfoType.Address)
				{
					return Visibility.Collapsed;
				}
			}
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
