/*
 * Pairs one header setting with one footer setting as a serializable, persisted object. The two
 * category attributes place Header first and Footer second in the property editor, and each is
 * edited inline through EmbeddedEditor. Unlike the step's properties, these setters store the
 * value without raising any change notification.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    [Writable]
    [DataContract]
    [ValidationRules]
    [CategoryClassification(0, new[]{ "Header" })]
    [CategoryClassification(1, new[]{ "Footer" })]
    public class ExcelWorksheetHeaderFooterData
    {
        [WritableValue]
        private ExcelHeaderData header;
        [WritableValue]
        private ExcelFooterData footer;

        [PropertyClassification(new []{"Header"}, "Header", 0 )]
        [EmbeddedEditor]
        [DataMember]
        public ExcelHeaderData Header
        {
            get { return header; }
            set
            {
                header = value;
            }
        }

        [PropertyClassification(new []{"Footer"}, "Footer", 1 )]
        [EmbeddedEditor]
        [DataMember]
        public ExcelFooterData Footer
        {
            get { return footer; }
            set
            {
                footer = value;
            }
        }
    }
}
