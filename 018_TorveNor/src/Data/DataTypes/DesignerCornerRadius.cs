/*
 * Stores four corner radii as a serializable value type. The values come either from one uniform
 * value or from bottom-left, bottom-right, top-left and top-right, in that order. The two
 * operators compare every corner with exact double equality.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public struct DesignerCornerRadius
    {
        /// <summary>
        /// Chaining to this() zero-initializes the struct, which lets the constructor call the
        /// auto-property setters.
        /// </summary>
        public DesignerCornerRadius(double uniformValue)
            : this()
        {
            this.BottomLeft = uniformValue;
            this.BottomRight = uniformValue;
            this.TopLeft = uniformValue;
            this.TopRight = uniformValue;
        }
        public DesignerCornerRadius(double bottomLeft, double bottomRight, double topLeft, double topRight)
            : this()
        {
            this.BottomLeft = bottomLeft;
            this.BottomRight = bottomRight;
            this.TopLeft = topLeft;
            this.TopRight = topRight;
        }

        [DataMember]
        public Double BottomLeft { get; set; }

        [DataMember]
        public Double BottomRight { get; set; }
        
        [DataMember]
        public Double TopLeft { get; set; }

        [DataMember]
        public Double TopRight { get; set; }

        /// <summary>
        /// A NaN corner makes two otherwise identical values unequal, because NaN compares unequal
        /// to itself.
        /// </summary>
        public static bool operator ==(DesignerCornerRadius a, DesignerCornerRadius b)
        {
            return a.BottomLeft == b.BottomLeft && a.BottomRight == b.BottomRight && a.TopLeft == b.TopLeft && a.TopRight == b.TopRight;
        }

        public static bool operator !=(DesignerCornerRadius a, DesignerCornerRadius b)
        {
            return a.BottomLeft != b.BottomLeft || a.TopLeft != b.TopLeft || a.TopRight != b.TopRight || a.BottomRight != b.BottomRight;
        }


    }
}
