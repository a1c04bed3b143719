using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ProjectConversion.RuleImport;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// Shared settings for all imported rule kinds; the category and property attributes set how
    /// the fields are grouped and ordered in the property editor.
    /// </summary>
    [DataContract]
    [CategoryClassification(0, new[] {"INFO"})]
    [CategoryClassification(1, new[] {"Settings"})]
    public abstract class BaseConvertedRule
    {
        protected const string INFO_CATEGORY = "INFO";
        protected const string SETTINGS_CATEGORY = "Settings";

        /// <summary>
        /// The Name of the rule
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] {INFO_CATEGORY}, "Rule Name", 1)]
        public string RuleName { get; set; }

        /// <summary>
        /// The Description of the rule
        /// </summary>
        [DataMember]
        [RichTextInputEditor]
        [PropertyClassification(new[] { INFO_CATEGORY }, "Description", 2)]
        public string Description { get; set; }

        /// <summary>
        /// The Begin Date - use this to control when the rules are in 'effect'
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { INFO_CATEGORY }, "Begin Date", 3)]
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// The End Date - use this to control when the rules are no longer in 'effect'
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { INFO_CATEGORY }, "End Date", 4)]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The Unique Identifier - This is the ID you will use to 'call' this rule within a flow
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Rule Id", 0)]
        public string RuleId { get; set; }

        /// <summary>
        /// The Folder this rule sits in - This is important for how rules might call each other.
        /// </summary>
        [FolderPickerEditor]
        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Folder", 1)]
        public string FolderId { get; set; }

        /// <summary>
        /// This defines what data this rule expects/needs to get successful results back.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Input Data", 2)]
        public DataDefinition[] InputData { get; set; } = new DataDefinition[0];

        /// <summary>
        /// This defines the multiple exit ramps for this rule (such as 'success' 'no results found' 'invalid input')
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Output Data", 3)]
        public OutcomeDefinition[] OutputData { get; set; } = new OutcomeDefinition[0];

        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Rule Type", 7)]
        public RuleType RuleType { get; set; } = RuleType.MultipleDataRuleValueOutput;

        [DataMember]
        [PropertyClassification(new[] { SETTINGS_CATEGORY }, "Rule Behavior", 8)]
        public virtual string RuleBehavior { get; set; }

        public virtual ElementType GetBasicElementType()
        {
            return ElementType.Rule;
        }

        // Copies identity, dates, rule type and inputs onto the target rule; inputs become an empty array
        // when none are given. Subclasses call this before adding their own steps, as the
        // statement lookup relies on rule.InputData.
        public virtual void ConfigureRule(Rule rule)
        {
            rule.Id = this.RuleId;
            rule.Name = this.RuleName;
            rule.BeginDate = this.BeginDate;
            rule.EndDate = this.EndDate;
            rule.RuleType = this.RuleType;
            rule.InputData = ArrayUtilities.IsNotEmpty(this.InputData)
                ? RuleCreator.CleanUpInputs(this.InputData)
                : new DataDescription[0];
        }
    }
}
