/*
 * Adapts a rule table header's anchor converter mapping to the rule anchor editor. Input
 * descriptions come from the owning rule, and the mapping's output is described by its converter
 * flow.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Edit
{
	internal sealed class RuleTableHeaderAnchorConverterMappingWrapper : BaseRuleAnchorWrapper
	{
		[PropertyHidden]
		internal RuleTableHeader RuleTableHeader { get; }
		
		private readonly Rule rule;

		/// <summary>
		/// A header whose anchor mapping is not a RunConverterInputMapping passes null to the base.
		/// </summary>
		public RuleTableHeaderAnchorConverterMappingWrapper(Rule rule, RuleTableHeader ruleTableHeader) : base(ruleTableHeader.AnchorDataMapping as RunConverterInputMapping)
		{
			this.rule = rule;
			RuleTableHeader = ruleTableHeader;
		}

		public override DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
		{
			// Descriptions come from the whole rule, not only from this header.
			return this.rule.GetAllDataDescriptions(dataDescriptionType);
		}

		public override DataDescription GetDataDescriptionForMapping(object rawMapping)
		{
			RunConverterInputMapping mapping = rawMapping as RunConverterInputMapping;
			if (mapping != null) return RuleUtilities.GetConverterAnchorOutput(mapping.ConverterFlowId);

			// Any other mapping type, null included, throws ArgumentException.
			throw new System.ArgumentException("Only RunConverterInputMapping type is supported", nameof(rawMapping));
		}
	}
}
