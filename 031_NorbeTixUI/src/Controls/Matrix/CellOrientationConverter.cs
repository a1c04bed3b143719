using System;
using System.Globalization;
using System.Windows.Controls;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// Maps a CellOrientation to a panel Orientation for bindings.
    /// </summary>
    public class CellOrientationConverter: System.Windows.Data.IValueConverter
    {

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not a CellOrientation give Vertical.
            Orientation orientation = Orientation.Vertical;
            if (value is CellOrientation)
            {
                orientation = ToOrientationAlignment((CellOrientation)value);
            }

            return orientation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not an Orientation give Vertical.
            CellOrientation orientation = CellOrientation.Vertical;
            if (value is Orientation)
            {
                orientation = FromOrientationAlignment((Orientation) value);
            }

            return orientation;
        }

        #endregion

        /// <summary>
        /// Convert the CellOrientation to Orientation
        /// </summary>
        /// <param name="orientation">CellOrientation value</param>
        /// <returns>Orientation value</returns>
        public static Orientation ToOrientationAlignment(CellOrientation orientation)
        {
            Orientation returnOrientation = Orientation.Vertical;

            // Only Horizontal maps to Horizontal; every other CellOrientation maps to Vertical.
            if (orientation == CellOrientation.Horizontal)
                returnOrientation = Orientation.Horizontal;

            return returnOrientation;
        }

        /// <summary>
        /// Convert the Orientation to CellOrientation
        /// </summary>
        /// <param name="orientation">Orientation value</param>
        /// <returns>CellOrientation value</returns>
        public static CellOrientation FromOrientationAlignment(Orientation orientation)
        {
            CellOrientation returnOrientation = CellOrientation.Vertical;

            // Horizontal maps back to Horizontal and Vertical to Vertical, so any other CellOrientation
            // does not come back unchanged.
            if (orientation == Orientation.Horizontal)
                returnOrientation = CellOrientation.Horizontal;
            
            return returnOrientation;
        }
    }
}
