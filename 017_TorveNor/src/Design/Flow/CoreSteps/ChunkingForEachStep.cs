/*
 * Turns ForEachStep into a step that always produces a list of items: the constructor sets
 * ResultType to ListOfItems, and everything else is inherited from ForEachStep.
 */
using System.Xml.Serialization;
using TorveNor.AttributeProcessing;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Elements;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|for_each.svg")]
    [AutoRegisterStep("ForEach Step (Chunking)", "Collection", typeof(object), true, new string[] { "Flow Management", "Iteration" })]
    public class ChunkingForEachStep : ForEachStep
    {
        public ChunkingForEachStep()
        {
            // Always set listOfItems mode
            this.ResultType = ForEachResultType.ListOfItems;
        }

        // Re-declared only to file the property under the Data classification with order 1. Reads
        // and writes pass straight through to the base property, so the value the constructor sets
        // can still be changed later.
        [PropertyClassification(new string[] { "Data" }, 1)]
        public override ForEachResultType ResultType 
        {
            get => base.ResultType;
            set => base.ResultType = value;
        }
    }

}
