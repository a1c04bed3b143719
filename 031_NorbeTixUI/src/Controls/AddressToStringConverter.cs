/*
 * Turns an Address into a multi-line display string for data binding, with lines for street, city
 * and county, state and postal code, country and coordinates; any other value is passed through
 * unchanged, and converting back always yields null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using TorveNor.ServiceLayer.Services.Organization;


namespace NorbeTix.UI.Controls
{
	public class AddressToStringConverter : IValueConverter
	{
		
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			Address address = value as Address;
			if (address != null)
			{

				// line1 gathers the street lines joined by newlines, skipping empty ones.
				string line1 = string.Empty, line2 = string.Empty, line3 = string.Empty,
					latLong = string.Empty;

				if (!string.IsNullOrEmpty(address.AddressLine1))
					line1 = address.AddressLine1;
				if (!string.IsNullOrEmpty(address.AddressLine2))
					line1 = string.Format("{0}\n{1}", line1, address.AddressLine2);
				if (!string.IsNullOrEmpty(address.AddressLine3))
					line1 = string.Format("{0}\n{1}", line1, address.AddressLine3);

				// With no City, line2 is just County; otherwise it is "City, County".
				if (string.IsNullOrEmpty(address.City))
					line2 = address.County;
				else
					line2 = string.Join(", ", new string[] { address.City, address.County });

				if (string.IsNullOrEmpty(address.State))
					line3 = address.PostalCode;
				else
					line3 = string.Join(", ", new string[] { address.State, address.PostalCode });

				// Coordinates appear only when either differs from 0.0, so a point at exactly 0,0
				// gets no line.
				if (!address.Latitude.Equals(0.0) || !address.Longitude.Equals(0.0))
					latLong = string.Format("{0}, {1}", address.Latitude, address.Longitude);
				// line1 always starts the text, even when empty; every later part is added on its
				// own line only when it is not empty.
				string addressText = line1;

				if (!string.IsNullOrEmpty(line2))
					addressText = string.Format("{0}\n{1}", addressText, line2);
				if (!string.IsNullOrEmpty(line3))
					addressText = string.Format("{0}\n{1}", addressText, line3);
				if (!string.IsNullOrEmpty(address.Country))
					addressText = string.Format("{0}\n{1}", addressText, address.Country);
				if (!string.IsNullOrEmpty(latLong))
					addressText = string.Format("{0}\n{1}", addressText, latLong);
				return addressText;
			}

			// Non-Address values, including null, come back unchanged.
			return value;

		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
