/*
 * A serializable layout node that frames one Content element with margin, border and padding and
 * is drawn by the shared HtmlBorderRenderer. Margins and paddings are set per side. The border has
 * one BorderThickness and one BorderColor, which apply only to the sides whose flag is set.
 * BackgroundColor and CanBeSplit are passed to the renderer as data.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// An element framed by margin, border lines on the chosen sides and padding, from the outside in.
    /// </summary>
    [DataContract]
    public class ExportLayoutBorder : ExportLayout
    {
        [DataMember]
        public ExportElement Content { get; set; }

        [DataMember]
        public ExportColor BackgroundColor { get; set; }

        [DataMember]
        public ExportColor BorderColor { get; set; }

        [DataMember]
        public double BorderThickness { get; set; }

        /// <summary>
        /// The four side flags are independent, so any mix is valid data, including no border at
        /// all with a nonzero thickness.
        /// </summary>
        [DataMember]
        public bool HasLeftBorder { get; set; }

        [DataMember]
        public bool HasRightBorder { get; set; }

        [DataMember]
        public bool HasTopBorder { get; set; }

        [DataMember]
        public bool HasBottomBorder { get; set; }

        [DataMember]
        public double MarginLeft { get; set; }

        [DataMember]
        public double MarginRight { get; set; }

        [DataMember]
        public double MarginTop { get; set; }

        [DataMember]
        public double MarginBottom { get; set; }

        [DataMember]
        public double PaddingLeft { get; set; }

        [DataMember]
        public double PaddingRight { get; set; }

        [DataMember]
        public double PaddingTop { get; set; }

        [DataMember]
        public double PaddingBottom { get; set; }

        [DataMember]
        public bool CanBeSplit { get; set; }

        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlBorderRenderer.Instance; }
        }
    }
}
