using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.DataTypes
{
    /// <summary>
    /// Designer thickness implementation. 
    /// Implements the properties and methods defined in the Thickness class to provide
    /// a thickness type that is optimized for use in the component model.
    /// Thickness is the data type of things like padding and margin properties.
    /// </summary>
    [DataContract]
    public struct DesignerThickness
    {



        /// <summary>
        /// Thickness is a four-double structure which is convenient for shorthand
        /// conversions within layout markup and pull storage infrequently used properties
        /// outside of the UIElement object itself. This constructor
        /// allows specification of a uniform length on all sides.
        /// </summary>
        public DesignerThickness(double uniformLength) : this()
        {
            // The this() call zeroes the struct first, which the auto-property setters need before
            // they can be assigned in a constructor.
            Bottom = uniformLength;
            Left = uniformLength;
            Right = uniformLength;
            Top = uniformLength;
        }

        /// <summary>
        /// Thickness is a four-double structure which is convenient for shorthand
        /// conversions within layout markup and pull storage infrequently used properties
        /// outside of the UIElement object itself. This constructor
        /// allows specification of lengths on each side.
        /// </summary>
        /// <param name="top">Top side</param>
        /// <param name="right">Right side</param>
        /// <param name="bottom">Bottom side</param>
        /// <param name="left">Left side</param>
        public DesignerThickness(double top, double right, double bottom, double left) : this()
        {
            // The argument order is top, right, bottom, left, going clockwise from the top.
            // Swapping arguments silently moves the margins.
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
        }



        #region Data
        /// <summary>
        /// Bottom edge.
        /// </summary>
        [DataMember]
        public double Bottom { get; set; }

        /// <summary>
        /// Left edge.
        /// </summary>
        [DataMember]
        public double Left { get; set; }

        /// <summary>
        /// Right edge.
        /// </summary>
        [DataMember]
        public double Right { get; set; }

        /// <summary>
        /// Top edge.
        /// </summary>
        [DataMember]
        public double Top { get; set; }
        #endregion Data




        /// <summary>
        /// Compares two Thickness instances for exact match
        /// <seealso cref="System.Window.Thickness"/> for a description
        /// of how two Thicknesses are considered equal
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the instances are equal
        /// </returns>
        /// <param name="a">First instance of Thickness for comparison</param>
        /// <param name="b">Second instance of Thickness for comparison</param>
        public static bool operator ==(DesignerThickness a, DesignerThickness b)
        {
            // Exact double comparison on all four edges. NaN on any edge is never equal.
            return  a.Bottom == b.Bottom &&
                    a.Left == b.Left &&
                    a.Top == b.Top &&
                    a.Right == b.Right;
        }

        /// <summary>
        /// Compares two Thickness instances for exact mismatch
        /// <seealso cref="System.Window.Thickness"/> for a description
        /// of how two Thicknesses are considered equal
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the instances are not equal
        /// </returns>
        /// <param name="a">First instance of Thickness for comparison</param>
        /// <param name="b">Second instance of Thickness for comparison</param>
        public static bool operator !=(DesignerThickness a, DesignerThickness b)
        {
            // The logical inverse of ==. The order of the checks does not change the result.
            return ( a.Bottom != b.Bottom ||
                     a.Left != b.Left ||
                     a.Top != b.Top) || 
                     a.Right!= b.Right;
        }
    }
}
