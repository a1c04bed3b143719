/*
 * Provides a chunking variant of the branch for-each step, registered under the Flow Management
 * and Branching categories. It differs from BranchForEachStep only by starting with ResultType set
 * to ListOfItems and by showing ResultType in the Collection property group.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
	[EmbeddedElement]
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|for_each.svg")]
	[AutoRegisterStep("Branch ForEach Step (Chunking)", "Collection", typeof(object), true, new string[] { "Flow Management", "Branching" })]
	public class ChunkingBranchForEachStep : BranchForEachStep
	{
		public ChunkingBranchForEachStep()
			: base()
		{
			// This is only the starting value. The override below keeps a setter that writes
			// through to the base property, so it can still be changed.
			this.ResultType = ForEachResultType.ListOfItems;
		}

		[PropertyClassification(new string[] { "Collection" }, 2)]
		public override ForEachResultType ResultType { get => base.ResultType; set => base.ResultType = value; }
	}
}
