/*
 * Names nine label anchor positions on a three-by-three grid, serialized by data contract.
 */
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public enum LabelAnchorPoint
    {
        /// <summary>
        /// Each value is row times four plus column, so value / 4 gives the row and value % 4 the
        /// column. For example, BottomCenter = 9 gives row 2, column 1. No member has the value 3
        /// or 7.
        /// </summary>
        [EnumMember]
        TopLeft = 0,
        [EnumMember]
        TopCenter = 1,
        [EnumMember]
        TopRight = 2,
        [EnumMember]
        CenterLeft = 4,
        [EnumMember]
        Center = 5,
        [EnumMember]
        CenterRight = 6,
        [EnumMember]
        BottomLeft = 8,
        [EnumMember]
        BottomCenter = 9,
        [EnumMember]
        BottomRight = 10
    }
}
