namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Contains rule ID to process and extracted rule inputs mapped to current values
    /// </summary>
    public interface IFormRule
    {
        /// <summary>
        /// Id of this petition for rule
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Rule ID to process
        /// </summary>
        string RuleId { get; }
        
        /// <summary>
        /// Rule inputs and their current values
        /// </summary>
        FormCustomRuleInput[] RuleInputs { get; }

        /// <summary>
        /// Names that cause this rule to be evaluated.
        /// </summary>
        string[] Triggers { get; }

        /// <summary>
        /// Refreshes the rule inputs from the current form values.
        /// </summary>
        void UpdateFormRuleData();
    }
}
