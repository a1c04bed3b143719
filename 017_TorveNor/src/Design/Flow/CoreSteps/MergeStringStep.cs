/*
 * Merge step whose merged text is passed through StringUtils.GetAsciiText before output; the merge
 * itself comes from MergeStringStepBase. Its MergeText property matches the HTML merge step's,
 * differing only in the flag given to FlowTextMergeEditor.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Merge To Plain String", "Data", "Text")]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    public sealed class MergeStringStep : MergeStringStepBase
    {
        #region Properties
        [EmptyStringRule]
        [FlowTextMergeEditor (false) ]
        [PropertyClassification(0, "Merge Text", "Merge")]
        public string MergeText
        {
            get
            {
                return this.mergeText;
            }
            // An unchanged value returns at once, so no change events fire and the mappings are
            // not rebuilt.
            set
            {
                if (this.mergeText == value)
                {
                    return;
                }

                this.mergeText = value;

                this.OnPropertyChanged("MergeText");
                this.OnPropertyChanged("InputData");

                this.RefreshMappings();
            }
        }

        #endregion

        protected override string TransformString(string rawMergedString)
        {
            return StringUtils.GetAsciiText(rawMergedString, false, true, true);
        }

    }
}
