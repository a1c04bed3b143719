/*
 * Branch-for-each variant that starts in chunking mode, so each For Each result carries an array
 * of up to OutputListSize items. ResultType is redeclared with its own classification attribute.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|for_each.svg")]
    [AutoRegisterStep("Branch ForEach Step (Chunking)", "Collection", typeof(object), true, new[] { "Flow Management" })]
    public class ChunkingBranchForEachStep : BranchForEachStep
    {
        public ChunkingBranchForEachStep()
        {
            // Going through the setter also raises the base's change events for ResultType,
            // InputData and OutcomeScenarios.
            this.ResultType = ForEachResultType.ListOfItems;
        }

        [PropertyClassification(new[] { "Collection" }, 2)]
        public override ForEachResultType ResultType
        {
            get { return base.ResultType; }
            set { base.ResultType = value; }
        }
    }
}
