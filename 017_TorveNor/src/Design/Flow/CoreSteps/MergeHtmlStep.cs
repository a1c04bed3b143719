/*
 * Merge step whose merged text is HTML-decoded before output. The merging itself and the mergeText
 * field come from MergeStringStepBase; this class supplies only the editable merge text and the
 * TransformString override.
 */
using System.Web;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Merge To HTML", "Data", "Text")]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    public sealed class MergeHtmlStep : MergeStringStepBase
    {
        #region Properties
        [EmptyStringRule]
        [FlowTextMergeEditor (true) ]
        [PropertyClassification(0, "Merge Text", "Merge")]
        public string MergeText
        {
            get
            {
                return this.mergeText;
            }
            set
            {
                // Returning early on an unchanged value avoids raising change events and
                // rebuilding mappings for nothing; on a real change, InputData is signalled before
                // RefreshMappings runs.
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
            // Entities in the merged text such as &amp;amp; or &amp;lt; become literal characters;
            // no ASCII conversion is done here.
            return HttpUtility.HtmlDecode(rawMergedString);
        }
    }
}
