using TorveNor.Utilities.Data;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Data contract sent to the rule editor and monitor; every flag and text here is set by the
    /// producer, and nothing in this class keeps the Has* flags in step with the matching Info
    /// strings.
    /// </summary>
    [DataContract]
    public sealed class RuleStepDisplayData
    {
        public RuleStepDisplayData()
        {
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string ParentGroupId { get; set; }

        /// <summary>
        /// Position of a rule table row in the order the rows are evaluated, counted from 1; set
        /// by RuleFilterHelper before filtering, so it stays the same whatever is shown.
        /// </summary>
        [DataMember]
        public int ExecutionNumber { get; set; }

        /// <summary>
        /// Position of a row in the current sort of the rule table; 0 until a sort sets it.
        /// </summary>
        [DataMember]
        public double Order { get; set; }

        [DataMember]
        public RuleStepType StepType { get; set; }

        [DataMember]
        public string AnchorInfo { get; set; }

        [DataMember]
        public Boolean HasAnchor { get; set; }

        [DataMember]
        public Boolean HasConverterFlow { get; set; }

        [DataMember]
        public string VerbInfo { get; set; }

        [DataMember]
        public Boolean HasVerb { get; set; }

        [DataMember]
        public string ValueInfo { get; set; }

        [DataMember]
        public Boolean HasValue { get; set; }

        [DataMember]
        public ValidationIssue [] ValidationIssues { get; set; }

        [DataMember]
        public Boolean HasActions { get; set; }

        [DataMember]
        public RuleActionDisplayData [] TrueActions { get; set; }

        [DataMember]
        public RuleActionDisplayData [] FalseActions { get; set; }

        [DataMember]
        public Boolean CanSetRuleResultInfo { get; set; }

        [DataMember]
        public Boolean HasRuleResultInfo { get; set; }

        [DataMember]
        public string RuleResultInfo { get; set; }

        [DataMember]
        public string RuleFalseResultInfo { get; set; }

        /// <summary>
        /// Results reported for the false branch, kept apart from RuleTrueResult so each branch can
        /// be shown on its own.
        /// </summary>
        [DataMember]
        public RuleOutputDisplayData [] RuleFalseResult { get; set; }

        [DataMember]
        public RuleOutputDisplayData [] RuleTrueResult { get; set; }

        [DataMember]
        public Boolean HasMultipleResultData { get; set; }

        /// <summary>
        /// Used alongside HasMultipleResultData; this class does not check that the two agree.
        /// </summary>
        [DataMember]
        public RuleOutputDisplayData [] StepResults { get; set; }

        [DataMember]
        public Boolean IsIgnored { get; set; }

        [DataMember]
        public Boolean EvaluateWithNot { get; set; }

        // Step list information
        [DataMember]
        public Boolean IsListStep { get; set; }

        [DataMember]
        public string ListAllGroupId { get; set; }

        [DataMember]
        public Boolean IsEnumeratorChild { get; set; }

        // Value editing
        [DataMember]
        public string EditableDataType { get; set; }

        [DataMember]
        public string EditableMappingType { get; set; }

        [DataMember]
        public string EditableDataValue { get; set; }

        [DataMember]
        public RuleType RuleType { get; set; }

        [DataMember]
        public RuleOutputVisibility OutputVisibility { get; set; }

        /// <summary>
        /// The first page of rows of an external data table; set on the root only.
        /// </summary>
        [DataMember]
        public TorveNor.Design.Flow.RuleExternalData.ExternalDataRuleDataSet ExternalDataSet { get; set; }

        [DataMember]
        public Boolean CanChangeOutputData { get; set; }

        [DataMember]
        public RuleOutputDisplayData [] RuleMissingDataResult { get; set; }

        /// <summary>
        /// The anchor's value resolved against the rule's current data, shown beside the anchor.
        /// </summary>
        [DataMember]
        public string ResolvedAnchorData { get; set; }

        [DataMember]
        public RuleActionDisplayData [] MissingDataActions { get; set; }

        /// <summary>
        /// The default outputs of a truth table row, shown next to its StepResults.
        /// </summary>
        [DataMember]
        public RuleOutputDisplayData [] DefaultResults { get; set; }

        [DataMember]
        public Boolean HasNoMatchOutcome { get; set; }

        /// <summary>
        /// The title of the table column a condition step sits in: its anchor and verb, e.g.
        /// "Amount is greater than".
        /// </summary>
        public string GetColumnName()
        {
            return string.Join(" ", AnchorInfo, VerbInfo).Trim();
        }
    }
}
