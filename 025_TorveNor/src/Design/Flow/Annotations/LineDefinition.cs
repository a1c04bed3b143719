/*
 * One series of a multi-line chart, holding segment data, a label, a colour and a line width.
 * These are plain data-contract properties that raise no change events. LinesChartStep asks for an
 * array of these, as "Line Data", whenever its style is neither of the simple series styles.
 */
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public class LineDefinition
    {
        [DataMember]
        public SegmentData[] SegmentData
        {
            get
            {
                return _segmentData;
            }
            set
            {
                _segmentData = value;
            }
        }

        private SegmentData[] _segmentData;

        [DataMember]
        public string LineLabel
        {
            get
            {
                return lineLabel;
            }
            set
            {
                lineLabel = value;
            }
        }

        private string lineLabel;

        [DataMember]
        public DesignerColor LineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                lineColor = value;
            }
        }

        private DesignerColor lineColor;

        [DataMember]
        public int LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }

        private int lineWidth;

        public override string ToString()
        {
            // A null label still gives "Series: ". A label "Sales" gives "Series: Sales".
            return "Series: " + LineLabel;
        }
    }
}
