/*
 * Serializable style settings for matrix intersection templates, in three levels: an abstract base
 * holding the four margins, a table style that adds border, background, column count and
 * alternating cell backgrounds, and a cell style that adds text attributes, alignment, sizing and
 * wrapping. Each class inherits every member of the one above it. The KnownType attribute on each
 * base names its direct subclass, so the DataContract serializer accepts a derived instance stored
 * where the base type is declared.
 */
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix.IntersectionTemplate
{
    /// <summary>
    /// TemplateStyle lists only TableTemplateStyle as a known type, and TableTemplateStyle lists
    /// CellTemplateStyle, so the chain of attributes covers both derived levels.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TableTemplateStyle))]
    public abstract class TemplateStyle
    {
        [DataMember]
        public int MarginLeft { get; set; }
        [DataMember]
        public int MarginRight { get; set; }
        [DataMember]
        public int MarginTop { get; set; }
        [DataMember]
        public int MarginBottom { get; set; }

        protected TemplateStyle()
        {

        }
    }

    [DataContract]
    [KnownType(typeof(CellTemplateStyle))]
    public class TableTemplateStyle : TemplateStyle
    {
        [DataMember]
        public bool HasBorder { get; set; }
        [DataMember]
        public DesignerColor Border { get; set; }
        [DataMember]
        public int BorderThickness { get; set; }
        
        /// <summary>
        /// These per-side flags are serialized separately from HasBorder, so each side keeps its
        /// own value whatever HasBorder holds.
        /// </summary>
        [DataMember]
        public bool HasLeftBorder { get; set; }
        [DataMember]
        public bool HasTopBorder { get; set; }
        [DataMember]
        public bool HasRightBorder { get; set; }
        [DataMember]
        public bool HasBottomBorder { get; set; }

        [DataMember]
        public bool HasBackground { get; set; }
        [DataMember]
        public DesignerColor Background { get; set; }

        [DataMember]
        public int Columns { get; set; }

        [DataMember]
        public bool UseCellsAlternatedBackground { get; set; }
        [DataMember]
        public DesignerColor CellsNormalBackground { get; set; }
        [DataMember]
        public DesignerColor CellsAlternateBackground { get; set; }
    }


    [DataContract]
    public class CellTemplateStyle : TableTemplateStyle
    {
        [DataMember]
        public LabelAttributes TextAttributes { get; set; }

        [DataMember]
        public TemplateHorizontalAlignment HorizontalAlignment { get; set; }
        [DataMember]
        public TemplateVerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Width, MinWidth, Height and TextMaxChars are nullable, so an unset value serializes as
        /// null rather than as zero.
        /// </summary>
        [DataMember] 
        public double? Width { get; set; }
        [DataMember]
        public LengthType WidthLengthType { get; set; }
        [DataMember]
        public double? MinWidth { get; set; }

        [DataMember]
        public double? Height { get; set; }

        [DataMember]
        public int? TextMaxChars { get; set; }
        [DataMember]
        public TextWrapping TextWrapping { get; set; }
    }
}
