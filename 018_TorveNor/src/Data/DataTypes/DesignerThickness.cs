/*
 * A serializable value type holding four edge lengths. It is built either from one uniform length
 * or from top, right, bottom and left, in that order, and equality compares all four edges
 * exactly.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public struct DesignerThickness
    {
        /// <summary>
        /// this() clears the auto-property backing fields, which a struct constructor must do
        /// before it calls the setters.
        /// </summary>
        public DesignerThickness(double uniformLength)
            : this()
        {
            this.Bottom = uniformLength;
            this.Left = uniformLength;
            this.Right = uniformLength;
            this.Top = uniformLength;
        }
        public DesignerThickness(double top, double right, double bottom, double left)
            : this() 
        {
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
            this.Left = left;
        }

        [DataMember]
        public Double Bottom { get; set; }
        [DataMember]
        public Double Left { get; set; }
        [DataMember]
        public Double Right { get; set; }
        [DataMember]
        public Double Top { get; set; }

        public static bool operator ==(DesignerThickness a, DesignerThickness b)
        {
            return a.Bottom == b.Bottom && a.Left == b.Left && a.Top == b.Top && a.Right == b.Right;
        }

        public static bool operator !=(DesignerThickness a, DesignerThickness b)
        {
            // Any differing edge makes this true. A NaN edge does too, since NaN never equals
            // itself.
            return a.Bottom != b.Bottom ||
                a.Left != b.Left ||
                a.Top != b.Top || 
                a.Right != b.Right;
        }
    }
}
