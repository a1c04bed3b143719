using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Design.Flow.RuleTable
{
    /// <summary>
    /// One column of a rule table: the data (anchor) every rule in the column is checked against.
    /// The anchor is picked from the rule's inputs by path, or produced by a converter flow.
    /// </summary>
    [Writable]
    public class RuleTableHeader : IDataConsumer
    {
        [WritableValue]
        private string id;

        [WritableValue]
        private IInputMapping anchorDataMapping;

        /// <summary>
        /// Parameterless constructor for storage; the rule is set again after loading.
        /// </summary>
        public RuleTableHeader()
        {
            this.id = Guid.NewGuid().ToString();
        }

        public RuleTableHeader(Rule rule) : this()
        {
            this.Rule = rule;
        }

        public string Id
        {
            get { return this.id; }
        }

        /// <summary>
        /// The rule the header belongs to; not stored with the header.
        /// </summary>
        public Rule Rule { get; set; }

        public IInputMapping AnchorDataMapping
        {
            get { return this.anchorDataMapping; }
            set { this.anchorDataMapping = value; }
        }

        /// <summary>
        /// The anchor data, when one is picked: for a path, the rule input it leads to; for a
        /// converter flow, the flow's output.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                var anchorData = this.GetAnchorData();
                return anchorData == null ? new DataDescription[0] : new[] { anchorData };
            }
        }

        /// <summary>
        /// Null when no anchor is picked yet.
        /// </summary>
        public DataDescription GetAnchorData()
        {
            if (this.anchorDataMapping is SelectValueInputMapping selectValue)
            {
                if (!selectValue.HasValue() || this.Rule == null)
                {
                    return null;
                }
                return selectValue.GetDataDescription(this.Rule.GetFlowInputs() ?? new DataDescription[0]);
            }
            if (this.anchorDataMapping is RunConverterInputMapping converter)
            {
                return RuleUtilities.GetConverterAnchorOutput(converter.ConverterFlowId);
            }
            return null;
        }
    }
}
