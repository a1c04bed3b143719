/*
 * Builds a BitmapImage from raw image bytes or from a relative URI string. Other inputs give null,
 * and ConvertBack always gives null.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace NorbeTix.UI.XamlConverters
{
    public class ImageConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is byte[])
                {
                    byte[] bytes = value as byte[];
                    if (bytes == null) return value;        
                    MemoryStream stream = new MemoryStream(bytes);
                    BitmapImage img = new BitmapImage();
                    img.SetSource(stream);
                    return img;
                }
                else if (value is string)
                {
                    // The string is always read as a relative URI, so an absolute one makes the
                    // Uri constructor throw and falls into the catch.
                    return new BitmapImage(new Uri((string) value, UriKind.Relative));
                }
                else return null;
            }
            catch
            {
                // On any failure while building the image, the original value goes back to the
                // binding instead of an exception.
                return value;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
