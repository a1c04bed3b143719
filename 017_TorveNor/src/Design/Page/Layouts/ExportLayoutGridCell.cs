using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// One cell of an export grid: its content, spans, colours, border widths and padding. A custom renderer, when set, draws the cell instead of its content.
    /// </summary>
    [DataContract]
    public class ExportLayoutGridCell
    {
        [DataMember]
        public ExportElement Content { get; set; }

        [DataMember]
        public int RowSpan { get; set; }

        [DataMember]
        public int ColumnSpan { get; set; }

        [DataMember]
        public ExportColor BackgroundColor { get; set; }

        [DataMember]
        public ExportColor BorderColor { get; set; }

        [DataMember]
        public double BorderLeftThickness { get; set; }

        [DataMember]
        public double BorderRightThickness { get; set; }

        [DataMember]
        public double BorderTopThickness { get; set; }

        [DataMember]
        public double BorderBottomThickness { get; set; }

        [DataMember]
        public double PaddingLeft { get; set; }

        [DataMember]
        public double PaddingRight { get; set; }

        [DataMember]
        public double PaddingTop { get; set; }

        [DataMember]
        public double PaddingBottom { get; set; }

        /// <summary>
        /// Draws the cell in a PDF export in place of its content's renderer; not serialized.
        /// </summary>
        public IPDFRenderer CustomRenderer { get; set; }
    }
}
