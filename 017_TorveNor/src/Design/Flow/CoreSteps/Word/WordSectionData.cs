/*
 * Holds one section's first-page header and footer text as a serializable, writable item and turns
 * it into entries for the header and footer list that AddHeadersFootersToWord builds. The
 * one-based SectionNumber is converted to a zero-based position, and both entries use the
 * first-page slots of Aspose.Words. It offers the same merge fields as the step, so text typed for
 * a section can use them too.
 */
using Aspose.Words;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
    [Writable]
    [DataContract]
    [ValidationRules]
    public class WordSectionData : IMergeDataProviderStep
    {
        [WritableValue]
        private int sectionNumber;
        [WritableValue]
        private string header;
        [WritableValue]
        private string footer;

        public WordSectionData() { }

        /// <summary>
        /// The rule requires a value above 0, so valid numbers start at 1, the same bound the step
        /// checks before use.
        /// </summary>
        [DataMember]
        [NumberAboveRule(0, "Section Number cannot be less than 1")]
        [PropertyClassification("Section Number", 0)]
        public int SectionNumber
        {
            get { return sectionNumber; }
            set { sectionNumber = value; }
        }

        [DataMember]
        [FlowTextMergeEditorAttribute(isMultiLine: true)]
        [PropertyClassification("Header", 1)]
        public string Header
        {
            get { return header; }
            set { header = value; }
        }

        [DataMember]
        [FlowTextMergeEditorAttribute(isMultiLine: true)]
        [PropertyClassification("Footer", 2)]
        public string Footer
        {
            get { return footer; }
            set { footer = value; }
        }

        public int GetSectionPosition()
        {
            // Section 1 maps to position 0 and section 3 to position 2; a number of 0 would give
            // -1, which the step rejects before calling this.
            return SectionNumber - 1;
        }

        public string GetEntityShortName()
        {
            return StringUtils.SplitCamelCaseString(GetType().Name, false);
        }

        public string GetEntityDescription()
        {
            return null;
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }

        /// <summary>
        /// Always returns exactly two entries, header then footer, at the same position; null texts
        /// are passed through unchanged.
        /// </summary>
        public (int, HeaderFooterType, string)[] GetDataDictionary()
        {
            return new (int, HeaderFooterType, string)[]
            {
                (GetSectionPosition(), HeaderFooterType.HeaderFirst, header),
                (GetSectionPosition(), HeaderFooterType.FooterFirst, footer)
            };
        }

        public DataDescription[] GetMergeData()
        {
            return WordUtility.GetAsposeFieldsMergeData();
        }
    }
}
