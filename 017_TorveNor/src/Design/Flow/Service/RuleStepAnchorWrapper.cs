using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Anchor mapping wrapper for a rule step: the converter mapping of the step's anchor is edited
    /// against the data the step can read, and the anchor's data description is worked out from
    /// whichever mapping (converter or selected path) feeds it.
    /// </summary>
    internal sealed class RuleStepAnchorWrapper : BaseRuleAnchorWrapper
    {
        private readonly RuleStep step;

        /// <summary>
        /// A step whose anchor is not fed by a converter starts with an empty converter mapping.
        /// </summary>
        public RuleStepAnchorWrapper(RuleStep step) : base(step?.AnchorDataMapping as RunConverterInputMapping)
        {
            this.step = step ?? throw new ArgumentNullException(nameof(step));
        }

        [PropertyHidden]
        internal RuleStep Step => step;

        public override DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
        {
            return step.GetRuleStepInputs() ?? new DataDescription[0];
        }

        public override DataDescription GetDataDescriptionForMapping(object rawMapping)
        {
            switch (rawMapping)
            {
                case RunConverterInputMapping converter:
                    return RuleUtilities.GetConverterAnchorOutput(converter.ConverterFlowId);
                case SelectValueInputMapping selectValue:
                    return selectValue.GetDataDescription(GetDataDescriptionsForStep(DataDescriptionType.Read));
                default:
                    // Only converter and selected-path anchors have a known output.
                    throw new ArgumentException("Only RunConverterInputMapping and SelectValueInputMapping are supported", nameof(rawMapping));
            }
        }
    }
}
