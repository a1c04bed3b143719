/*
 * Holds one labeled numeric segment of a chart, serializable through data contract attributes,
 * plus a variant that also carries a color. Line charts build arrays of these segments from
 * decimal series.
 */
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public class SegmentData
    {
        private string label;
        private decimal value;
        /// <summary>
        /// Segments start unemphasized, as when line charts build them from plain values.
        /// </summary>
        private bool emphasized = false;

        [DataMember]
        public string Label
        {
            get { return label; }
            set { this.label = value; }
        }

        [DataMember]
        public decimal Value
        {
            get { return value; }
            set { this.value = value; }
        }

        [DataMember]
        public bool Emphasized
        {
            get { return emphasized; }
            set { this.emphasized = value; }
        }

        public override string ToString()
        {
            // A segment labeled "A" with value 3 prints "Segment A : 3"; a null label leaves that
            // slot empty.
            return string.Format("Segment {0} : {1}", this.Label, this.Value);
        }
    }

    /// <summary>
    /// Same as our regular SegmentData class, but with a color!
    /// </summary>
    [DataContract]
    public class SegmentDataWithColor : SegmentData
    {
        private DesignerColor _color;

        [DataMember]
        public DesignerColor Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }
    }
}
