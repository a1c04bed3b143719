/*
 * Holds the settings of one header or footer part as plain data for both the configuration store
 * and DataContract serialization. PartType decides which other properties the editor shows: the
 * text and its format flag for a text part, and the image for an image part. The text attributes
 * appear only while FormatText is on.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    /// <summary>
    /// One part (left, center or right) of an Excel header or footer: either merged text, optionally
    /// formatted, or an image.
    /// </summary>
    [Writable]
    [DataContract]
    public class ExcelHeaderFooterSection
    {
        /// <summary>
        /// The private fields carry WritableValue for the configuration store, while the properties
        /// carry DataMember, so both stored forms share the same backing values.
        /// </summary>
        [WritableValue]
        private ExcelHeaderFooterPartType partType;

        [WritableValue]
        private string sectionText;

        [WritableValue]
        private bool formatText;

        [WritableValue]
        private ExcelTextAttributes textAttributes;

        [WritableValue]
        private ImageInfo sectionImage;

        [DataMember]
        [PropertyClassification("Type", 0)]
        public ExcelHeaderFooterPartType PartType
        {
            get { return partType; }
            set { partType = value; }
        }

        /// <summary>
        /// The text is edited with the flow merge editor, so it may hold merged flow values.
        /// </summary>
        [DataMember]
        [PropertyClassification("Text", 1)]
        [PropertyHiddenByValue("PartType", ExcelHeaderFooterPartType.Text, false)]
        [FlowTextMergeEditorAttribute(true)]
        public string SectionText
        {
            get { return sectionText; }
            set { sectionText = value; }
        }

        [DataMember]
        [PropertyClassification("Format Text", 2)]
        [PropertyHiddenByValue("PartType", ExcelHeaderFooterPartType.Text, false)]
        public bool FormatText
        {
            get { return formatText; }
            set { formatText = value; }
        }

        /// <summary>
        /// Its visibility depends on FormatText rather than directly on PartType.
        /// </summary>
        [DataMember]
        [PropertyClassification("Text Attributes", 3)]
        [PropertyHiddenByValue("FormatText", true, false)]
        [EmbeddedEditor]
        public ExcelTextAttributes TextAttributes
        {
            get { return textAttributes; }
            set { textAttributes = value; }
        }

        [DataMember]
        [PropertyClassification("Image", 4)]
        [PropertyHiddenByValue("PartType", ExcelHeaderFooterPartType.Image, false)]
        public ImageInfo SectionImage
        {
            get { return sectionImage; }
            set { sectionImage = value; }
        }
    }
}
