/*
 * Nine serializable anchor points, each packing a horizontal alignment into bits 0–1 and a
 * vertical alignment into bits 2–3, so value & 3 gives the horizontal part and value >> 2 the
 * vertical part.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public enum LabelAnchorPoint
    {
        [EnumMember]
        TopLeft = ((int)AnnotationHorizontalAlignment.Left | ((int)AnnotationVerticalAlignment.Top << 2)),
        [EnumMember]
        TopCenter = ((int)AnnotationHorizontalAlignment.Center | ((int)AnnotationVerticalAlignment.Top << 2)),
        [EnumMember]
        TopRight = ((int)AnnotationHorizontalAlignment.Right | ((int)AnnotationVerticalAlignment.Top << 2)),

        /// <summary>
        /// Vertical Center is 1, so this row runs from 4 to 6; CenterRight is 2 | (1 &lt;&lt; 2) =
        /// 6.
        /// </summary>
        [EnumMember]
        CenterLeft = ((int)AnnotationHorizontalAlignment.Left | ((int)AnnotationVerticalAlignment.Center << 2)),
        [EnumMember]
        Center = ((int)AnnotationHorizontalAlignment.Center | ((int)AnnotationVerticalAlignment.Center << 2)),
        [EnumMember]
        CenterRight = ((int)AnnotationHorizontalAlignment.Right | ((int)AnnotationVerticalAlignment.Center << 2)),

        /// <summary>
        /// Bottom is 2, so this row is 8, 9 and 10; values 3, 7 and 11 are not used.
        /// </summary>
        [EnumMember]
        BottomLeft = ((int)AnnotationHorizontalAlignment.Left | ((int)AnnotationVerticalAlignment.Bottom << 2)),
        [EnumMember]
        BottomCenter = ((int)AnnotationHorizontalAlignment.Center | ((int)AnnotationVerticalAlignment.Bottom << 2)),
        [EnumMember]
        BottomRight = ((int)AnnotationHorizontalAlignment.Right | ((int)AnnotationVerticalAlignment.Bottom << 2)),

    };
}
