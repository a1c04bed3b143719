using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.DataTypes
{
    /// <summary>
    /// Designer radius implementation. 
    /// Implements the properties and methods defined in the Radius class to provide
    /// a Radius type that is optimized for use in the component model.
    /// Radius is the data type of the Radius property within Border class.
    /// </summary>
    [DataContract]
    public struct DesignerCornerRadius
    {



        /// <summary>
        /// DesignerCornerRadius
        /// DesignerCornerRadius class constructor which set BottomLeft, BottomRight, 
        ///	TopLeft and TopRight Radius equal to the passed uniformRadius parameter
        /// </summary>
        /// <param name="uniformValue">uniform Radius length</param>
        public DesignerCornerRadius(double uniformValue) : this()
        {
            // The this() call zeroes the struct first, which the auto-property setters need before
            // they can be assigned in a constructor.
            BottomLeft = uniformValue;
            BottomRight = uniformValue;
            TopLeft = uniformValue;
            TopRight = uniformValue;
        }

        /// <summary>
        /// DesignerCornerRadius
        /// DesignerCornerRadius class constructor which set BottomLeft, BottomRight, 
        ///	TopLeft and TopRight radius values based on passed parameters
        /// </summary>
        /// <param name="bottomLeft">value for BottomLeft radius</param>
        /// <param name="bottomRight">value for BottomRight radius</param>
        /// <param name="topLeft">value for TopLeft radius</param>
        /// <param name="topRight">value for TopRight radius</param>
        public DesignerCornerRadius(double bottomLeft, double bottomRight, double topLeft, double topRight) : this()
        {
            // The argument order is bottomLeft, bottomRight, topLeft, topRight. It differs from
            // the order the properties are declared in.
            BottomLeft = bottomLeft;
            BottomRight = bottomRight;
            TopLeft = topLeft;
            TopRight = topRight;
        }

        #region Data
        /// <summary>
        /// BottomLeft field
        /// </summary>
        [DataMember]
        public double BottomLeft { get; set; }

        /// <summary>
        /// BottomRight field
        /// </summary>
        [DataMember]
        public double BottomRight { get; set; }

        /// <summary>
        /// TopLeft field
        /// </summary>
        [DataMember]
        public double TopLeft { get; set; }

        /// <summary>
        /// TopRight field
        /// </summary>
        [DataMember]
        public double TopRight { get; set; }
        #endregion Data



        /// <summary>
        /// Compares two Radius instances for exact match
        /// Equality is defined as the equality of all sub-properties
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the instances are equal
        /// </returns>
        /// <param name="a">First instance of Radius for comparison</param>
        /// <param name="b">Second instance of  Radius for comparison</param>
        public static bool operator ==(DesignerCornerRadius a, DesignerCornerRadius b)
        {
            // Exact double comparison, so values that differ only by rounding are unequal. NaN in
            // any corner is never equal.
            return  a.BottomLeft == b.BottomLeft && 
                    a.BottomRight== b.BottomRight &&
                    a.TopLeft == b.TopLeft && 
                    a.TopRight == b.TopRight;
        }

        /// <summary>
        /// Compares two Radius instances for exact mismatch
        /// Equality is defined as the equality of all sub-properties
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the instances are not equal
        /// </returns>
        /// <param name="a">First instance of Radius for comparison</param>
        /// <param name="b">Second instance of  Radius for comparison</param>
        public static bool operator !=(DesignerCornerRadius a, DesignerCornerRadius b)
        {
            // The logical inverse of ==. The order of the checks does not change the result.
            return ( a.BottomLeft != b.BottomLeft || 
                     a.TopLeft != b.TopLeft || 
                     a.TopRight != b.TopRight) ||
                     a.BottomRight != b.BottomRight;
        }
    }
}
